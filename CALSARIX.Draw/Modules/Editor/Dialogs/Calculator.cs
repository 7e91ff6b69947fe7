/*
 * Shows computed chemical properties for the editor's selection, or for the whole drawing, in a
 * WinForms dialog: polar surface area, ALogP, stereo and axial stereo counts, hydrogen donors and
 * acceptors, composition, formula weight, exact mass and formula. On load it restores the saved
 * checkbox and decimal-place choices, subscribes to renderer updates and computes once. LoadData()
 * builds a cloned molecule and counts the bonds leaving a selection, then hands both to
 * LoadData(Molecule, int). That overload generates one molfile string and fills each box through a
 * getter that calls CaldaDexAPIIO and turns failures into placeholder text. The blocked-connection
 * count is passed to CaldaDexAPIIO before the mass-related calls and reset to 0 after them, both
 * there and in the decimal-place handlers, which recompute from _LastProcessedMolString. Copy and
 * Add to Canvas output the checked values as plain text or as an RTF text object, and closing
 * saves the choices and unhooks the events.
 */
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Editor.Properties;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    /// <summary>
    /// Computes properties for the selection, or for the whole drawing when nothing is selected.
    /// With "Calculate As You Draw" off it recomputes on renderer content updates. With it on it
    /// recomputes the whole drawing on undo state changes and ignores the selection.
    /// </summary>
    public class Calculator : Form
    {
        /// <summary>
        /// Set once by the constructor. Every computation reads the selection, molecule, renderer
        /// and undo manager through it, and the event handlers subscribe to its renderer and undo
        /// manager.
        /// </summary>
        EditorModule Editor;

        /// <summary>
        /// The molfile the decimal-place handlers recompute from; Renderer_AfterContentsUpdate also
        /// compares against it.
        /// </summary>
        private string _LastProcessedMolString = string.Empty;
        /// <summary>
        /// Mirrors the toolbar toggle, but only while the editor has tabs. It decides which handler
        /// recomputes: Renderer_AfterContentsUpdate when false, UndoManager_StateChanged when true.
        /// </summary>
        private bool _CalculateAsYouDraw;
        /// <summary>
        /// Full precision by default; the decimal counts apply only once a combo box picks a
        /// number.
        /// </summary>
        private bool _FullEM = true;
        /// <summary>
        /// Used only while _FullEM is false. The exact mass combo handler overwrites it with the
        /// digits parsed from the chosen item.
        /// </summary>
        private int _DecimalPlacesEM = 2;
        /// <summary>
        /// Same pair of fields for formula weight, set by the formula weight combo handler and read
        /// by GetMolecularWeight.
        /// </summary>
        private bool _FullFW = true;
        private int _DecimalPlacesFW = 2;

        /// <summary>
        /// Bonds from the current selection to atoms outside it, with double bonds counted twice; 0
        /// for the whole drawing.
        /// </summary>
        private int _numConnections;

        /// <summary>
        /// Only builds the controls and stores the editor. Nothing is computed until the Load event
        /// runs Calculator_Load.
        /// </summary>
        public Calculator(EditorModule editor)
        {
            InitializeComponent();
            Editor = editor;
        }

        /// <summary>
        /// Blanks all ten result boxes with one placeholder. _LastProcessedMolString,
        /// _numConnections and the decimal settings are left as they are, so a later combo change
        /// can still recompute from the previous molfile.
        /// </summary>
        private void ClearData()
        {
            string NotAvailable = "Not Available";
            _FormulaWeightTextBox.Text = NotAvailable;
            _FormulaTextBox.Text = NotAvailable;
            // Add to Canvas reads the formula from Tag, so it is reset along with the text.
            _FormulaTextBox.Tag = NotAvailable;
            _ExactMassTextBox.Text = NotAvailable;
            _CompositionTextBox.Text = NotAvailable;
            _PSATextBox.Text = NotAvailable;
            _AlogPTextBox.Text = NotAvailable;
            _HDonorCountTextBox.Text = NotAvailable;
            _HAcceptorCountTextBox.Text = NotAvailable;
            _StereoCenterTextBox.Text = NotAvailable;
            _AxialStereoCountTextBox.Text = NotAvailable;

        }
        /// <summary>
        /// Entry point for an on-demand computation. It may prompt about arrows, then builds the
        /// molecule from the selection or the whole drawing and delegates to LoadData(Molecule,
        /// int).
        /// </summary>
        private void LoadData()
        {
            // When this returns true nothing is computed or cleared.
            if (Editor.WarnOneToManyNoBasisSelected(Editor.Selection))
            {
                return;
            }
            // The arrow check runs before the selection is read, so a conversion done here is
            // already part of the molecule computed below.
            if (Editor.Molecule.CanConvertGraphicalArrowToChemicalArrow(true))
            {
                // The prompt is owned by the editor's integrator window cast to Form, so it
                // appears over the main application rather than over this dialog.
                DialogResult dlgResult = MessageBox.Show((Form)(object)Editor.Integrator, "The structure contains a graphical arrow.\nDo you want to convert the graphical arrow to a chemical reaction arrow before invoking the calculator?", string.Empty, MessageBoxButtons.YesNoCancel);
                // Yes converts inside an undo block. No keeps the graphical arrow and continues.
                // Cancel stops without computing.
                if (dlgResult == DialogResult.Yes)
                {
                    // The undo block is opened before the conversion so that the new arrow and its
                    // default settings can be undone in one step.
                    Editor.BeginUndoBlock("Converting graphical arrow to chemistry arrow");
                    var arrow = Editor.Molecule.ConvertGraphicalArrowToChemicalArrow(true);
                    // A null result aborts the undo block, so no empty undo step is left.
                    if (arrow != null)
                    {
                        Editor.SetGraphicObjectDefaults(arrow);
                        Editor.EndUndoBlock();
                        // Redraws so the converted arrow shows before the values are computed.
                        Editor.Renderer.Refresh();
                    }
                    else
                        Editor.AbortUndoBlock();
                }
                else if (dlgResult == DialogResult.Cancel)
                {
                    return;
                }
            }
            var selections = Editor.Selection;
            // The wait cursor object lives for this block and is disposed when the block ends,
            // including when the computation throws.
            using (new CWaitCursor())
            {
                ArrayList selection = Editor.Selection;
                // Reset so a whole-drawing computation does not reuse a previous selection's
                // count, which the decimal-place handlers also read.
                _numConnections = 0;
                Molecule molecule;
                // A non-empty selection is turned into its own molecule. The connection count
                // needs both that copy and the whole drawing, because atoms are matched between
                // them.
                if (selection.Count > 0)
                {
                    // Cloned because LoadData may convert abbreviations on it. The connection
                    // count is taken against the editor's own drawing.
                    molecule = Editor.GetSelectionAsMolecule(selection).Clone() as Molecule;
                    _numConnections = GetNumberofConnections(molecule, Editor.Molecule); 
                }
                else
                {
                    // Nothing selected: the whole drawing is cloned and _numConnections stays 0,
                    // so no blocked connections are passed on.
                    molecule = Editor.Molecule.Clone() as Molecule;
                }
                if (molecule != null || !molecule.IsEmpty())
                {
                    // _numConnections is passed explicitly and is also kept in the field for the
                    // decimal-place handlers to reapply later.
                    LoadData(molecule, _numConnections);
                }
            }

        }

        /// <summary>
        /// Any failure is logged and yields 0, so the properties are computed as if no bond were
        /// blocked.
        /// </summary>
        private int GetNumberofConnections(Molecule selectedMolecule, Molecule wholeMolecule)
        {
            int numConnections = 0;
            try
            {
                // Two steps: translate each selected atom to the idNumber of its match in the
                // whole drawing, then count the bonds from those atoms to atoms outside that id
                // list.
                int[] selectedAtoms = GetSelectedAtoms(selectedMolecule, wholeMolecule);
                numConnections = NumConnectionsOutsideSelection(wholeMolecule, selectedAtoms);
            }
            catch (Exception ex) { Log.Error(ex); }
            return numConnections;
        }

        /// <summary>
        /// Sums bond weights from each listed atom in wholeMol to neighbours that are not listed. A
        /// null or empty list gives 0 without touching the molecule.
        /// </summary>
        private static int NumConnectionsOutsideSelection(Molecule wholeMol, int[] selectedAtoms)
        {
            int count = 0;
            if (selectedAtoms == null)
                return count;
            if (selectedAtoms.Length == 0)
                return count;
            try
            {
                int length = selectedAtoms.Length;
                for (int i = 0; i < length; i++)
                {
                    Atom atom = GetAtom(wholeMol, selectedAtoms[i]);
                    // If GetAtom found no atom this throws. The exception is rethrown and
                    // GetNumberofConnections logs it and reports 0.
                    foreach (Bond b in atom.Bonds)
                    {
                        // Null bonds and bonds without atoms are skipped rather than treated as
                        // failures.
                        if ((b != null) && (b.Atoms != null) && (b.Atoms.Count > 0))
                        {
                            foreach (Atom a in b.Atoms)
                            {
                                // The atom itself is excluded by idNumber, and any neighbour whose
                                // idNumber is in the list is inside the selection, so only bonds
                                // that cross the selection boundary count.
                                if (a != null && a.idNumber != atom.idNumber && !IsSelectedAtom(selectedAtoms, a))
                                {
                                    // DOUBLE adds 2 and every other order adds 1. Example: a
                                    // selected atom with one single and one double bond to
                                    // unselected atoms gives 3. A bond between two selected atoms
                                    // adds nothing.
                                    if (b.Order == Bond.BondTypeEnum.DOUBLE)
                                    {
                                        count += 2;
                                    }
                                    else
                                    {
                                        count++;
                                    }

                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return count;
        }
        /// <summary>
        /// Linear search by idNumber; returns null when no atom has it.
        /// </summary>
        private static Atom GetAtom(Molecule wholeMol, int p)
        {
            Atom atm = null;

            // Scans Atoms in order and stops at the first hit, so with duplicate idNumbers the
            // earliest atom is used.
            foreach (Atom a in wholeMol.Atoms)
            {
                if (a.idNumber == p)
                {
                    atm = a;
                    break;
                }
            }
            return atm;
        }

        /// <summary>
        /// Linear membership test of the atom's idNumber against the id array. Cost grows with
        /// selection size times neighbour count, which is acceptable for interactive selections.
        /// </summary>
        private static bool IsSelectedAtom(int[] selectedAtoms, Atom atm)
        {
            bool result = false;
            try
            {
                for (int i = 0; i < selectedAtoms.Length; i++)
                {
                    if (selectedAtoms[i] == atm.idNumber)
                    {
                        result = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Maps each atom of the selection copy to the idNumber of its match in the whole drawing.
        /// </summary>
        private int[] GetSelectedAtoms(Molecule selectedMolecule, Molecule wholeMolecule)
        {
            // An empty or missing selection gives null, which NumConnectionsOutsideSelection
            // counts as 0.
            if (selectedMolecule == null || selectedMolecule.Atoms == null || selectedMolecule.Atoms.Count <= 0)
                return null;
            // Sized from AtomCount before matching. Every slot not filled by a match keeps the
            // default 0.
            int[] selectedAtoms = new int[selectedMolecule.AtomCount];
            try
            {
                int i = 0;
                // Null atoms in the selection copy are skipped and leave no entry, which also
                // moves later matches one slot forward.
                foreach (Atom atm in selectedMolecule.Atoms)
                {
                    if (atm != null)
                    {
                        foreach (Atom atom in wholeMolecule.Atoms)
                        {
                            // Atoms are matched by name and exact x and y, not by idNumber, and z
                            // is not compared. The first match in the whole drawing wins, so two
                            // same-named atoms at one position both map to it.
                            if ((atom != null) && (atm.Name == atom.Name) && (atm.Xyz.x == atom.Xyz.x) && (atm.Xyz.y == atom.Xyz.y))
                            {
                                // i advances only on a match, so slots for selected atoms without
                                // a match keep the default 0 at the end of the array.
                                selectedAtoms[i] = atom.idNumber;
                                i++;
                                break;
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure part way through is logged and the partly filled array is still
                // returned, so counting goes ahead on the atoms matched so far.
                Log.Error(ex);
            }
            return selectedAtoms;
        }

        /// <summary>
        /// Thin wrapper over CaldaDexAPIIO. The code treats the value as lasting across calls,
        /// which is why every nonzero set in this class is followed by a reset to 0.
        /// </summary>
        private void SetNumBlockedConnections(int numConn)
        {
            CaldaDexAPIIO.SetNumBlockedConnections(numConn);
        }

        /// <summary>
        /// Shared computation. Callers are the parameterless LoadData, UndoManager_StateChanged and
        /// the live-mode toggle, and the last two rely on the default of 0 blocked connections.
        /// </summary>
        private void LoadData(Molecule molecule, int numConn = 0)
        {
            try
            {
                // This converts abbreviations on the molecule passed in, which is why every caller
                // passes a clone and not Editor.Molecule itself.
                if (molecule.HasAbbreviationToConvert())
                    molecule.ConvertSequenceRepresentationOnExport();

                // One molfile string serves every string-based getter. GetMolecularWeight may also
                // keep it as _LastProcessedMolString for later decimal-place changes.
                string molfilestring = MoleculeIO.GenerateMolfileString(molecule);

                // Blocked connections tell CaldaDexAPIIO how many bonds leave the selection. Only
                // the weight, formula, mass and composition calls below run while the value is
                // set, and sequences skip it.
                if (!molecule.HasSequence() && numConn > 0)
                    SetNumBlockedConnections(numConn);
               
                // Weight is computed first, and it is the only getter that can let an exception
                // through, so a "PT" failure there leaves every later box with its previous text.
                _FormulaWeightTextBox.Text = GetMolecularWeight(molfilestring);
                // Assigned to Rtf, not Text, because GetMolecularFormula returns a full RTF
                // document that carries the subscripts.
                _FormulaTextBox.Rtf = GetMolecularFormula(molfilestring);
                _ExactMassTextBox.Text = GetMolecularMass(molfilestring);
                _CompositionTextBox.Text = GetMolecularComposition(molfilestring);

                // The reset must come after those four calls and before the PSA, logP, donor,
                // acceptor and stereo calls, which therefore run with no blocked connections. It
                // also keeps the next computation from inheriting the count.
                if (numConn > 0)
                    SetNumBlockedConnections(0);

                // Reactions use the Molecule overloads, other structures the molfile-string
                // overloads. Axial stereo always works on the Molecule.
                if (!molecule.IsReaction())
                {
                    _PSATextBox.Text = GetPolarSurfaceArea(molfilestring);
                    _AlogPTextBox.Text = GetAlogP(molfilestring);
                    _HDonorCountTextBox.Text = GetHDonors(molfilestring);
                    _HAcceptorCountTextBox.Text = GetHAcceptors(molfilestring);
                    _StereoCenterTextBox.Text = GetStereoCount(molfilestring);
                    _AxialStereoCountTextBox.Text = GetAxialStereoCount(molecule);
                }
                else
                {
                    _PSATextBox.Text = GetPolarSurfaceArea(molecule);
                    _AlogPTextBox.Text = GetAlogP(molecule);
                    _HDonorCountTextBox.Text = GetHDonors(molecule);
                    _HAcceptorCountTextBox.Text = GetHAcceptors(molecule);
                    _StereoCenterTextBox.Text = GetStereoCount(molecule);
                    _AxialStereoCountTextBox.Text = GetAxialStereoCount(molecule);
                }

            }
            catch (Exception ex)
            {
                // Only messages containing "PT" are reported. After any other failure, boxes not
                // yet reached keep their earlier text.
                if (ex != null && ex.Message.Contains("PT"))
                {
                    MessageBox.Show("Customized PTable is not in correct format. Contact Administrator !!", "PTable customization", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

        }

        /// <summary>
        /// Counts wedge and hash bonds around the atoms that CaldaDexAPIIO reports as axial stereo
        /// atoms. It returns the count as text, or "Not available" for an empty molecule or on any
        /// exception.
        /// </summary>
        private string GetAxialStereoCount(Molecule molecule)
        {
            try
            {
                int count = 0;
                if (molecule == null || molecule.IsEmpty())
                    return "Not available";

                // A null list would throw on Count, and the catch below turns that into "Not
                // available".
                List<int> indices = CaldaDexAPIIO.GetAxialStereoAtoms(molecule);

                // Indices from the API are used as positions in molecule.Atoms, and any past the
                // end are skipped.
                if (indices.Count > 0)
                {
                    foreach (int i in indices)
                    {
                        if (molecule.Atoms.Count > i)
                        {
                            Atom atom = (Atom)molecule.Atoms[i];
                            if (atom.Bonds != null)
                            {
                                foreach (Bond b in atom.Bonds)
                                {
                                    if (b != null)
                                    {
                                        // Counts wedge and hash bonds, not atoms. One listed atom
                                        // with two wedge bonds adds 2, and a wedge bond joining
                                        // two listed atoms is counted from both ends.
                                        if (b.Stereo == Bond.StereoBondTypeEnum.UP || b.Stereo == Bond.StereoBondTypeEnum.DOWN)
                                        {
                                            count += 1;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                // No listed atoms, or none with wedge or hash bonds, gives "0" rather than the
                // placeholder.
                return count.ToString();
            }
            catch { return "Not available"; }
        }
        /// <summary>
        /// Picks the full-precision or the fixed-decimal overload from _FullFW and
        /// _DecimalPlacesFW. The same method serves LoadData and the formula weight combo handler.
        /// </summary>
        private string GetMolecularWeight(string molString)
        {
            try
            {
                bool result = false;
                string formulaweight = string.Empty;
                if (_FullFW)
                {
                    result = CaldaDexAPIIO.GetMolecularWeight(molString, out formulaweight);
                }
                else
                {
                    // Example: choosing "3 decimal places" sets _FullFW false and _DecimalPlacesFW
                    // to 3, so this overload is called with 3.
                    result = CaldaDexAPIIO.GetMolecularWeight(molString, _DecimalPlacesFW, out formulaweight);
                }
                // The first successful weight, and every one in live mode, sets the cached molfile
                // used by the decimal-place handlers. Otherwise later calls leave it to
                // Renderer_AfterContentsUpdate.
                if (result && (_CalculateAsYouDraw || string.IsNullOrEmpty(_LastProcessedMolString)))
                {
                    _LastProcessedMolString = molString;
                }
                // A false result replaces whatever the out parameter held with the placeholder, so
                // partial output is never shown.
                if (!result)
                    formulaweight = "Not available";
                return formulaweight;
            }
            catch (Exception ex)
            {
                // Messages containing "PT" are rethrown so LoadData can show the PTable message.
                // Every other getter turns all failures into "Not available", so that message
                // appears only when this call fails that way.
                if (ex != null && ex.Message.Contains("PT"))
                {
                    throw ex;
                }
                return "Not available";
            }
        }
        /// <summary>
        /// Same overload choice as GetMolecularWeight, driven by _FullEM and _DecimalPlacesEM. It
        /// never updates the cached molfile and swallows every exception, including "PT" ones.
        /// </summary>
        private string GetMolecularMass(string molString)
        {
            try
            {
                bool result;
                string exactmass = string.Empty;
                if (_FullEM)
                {
                    result = CaldaDexAPIIO.GetMolecularMass(molString, out exactmass);
                }
                else
                {
                    result = CaldaDexAPIIO.GetMolecularMass(molString, _DecimalPlacesEM, out exactmass);
                }
                if (!result)
                    exactmass = "Not available";
                return exactmass;
            }
            catch { return "Not available"; }
        }
        /// <summary>
        /// Composition has no precision option. A false result or any exception gives the
        /// placeholder.
        /// </summary>
        private string GetMolecularComposition(string molString)
        {
            try
            {
                string composition = string.Empty;
                if (!CaldaDexAPIIO.GetMolecularComposition(molString, out composition))
                    composition = "Not available";
                return composition;
            }
            catch { return "Not available"; }
        }
        /// <summary>
        /// On success the formula is converted to RTF and Tag is updated by ConvertToRTFFormat. On
        /// a false result the out value is returned unconverted and Tag keeps its previous value.
        /// </summary>
        private string GetMolecularFormula(string molString)
        {
            try
            {
                string formula = string.Empty;
                if (CaldaDexAPIIO.GetMolecularFormula(molString, out formula))
                {
                    // Applies subscripts to digit runs and stores the header-free fragment in Tag
                    // for Add to Canvas.
                    formula = ConvertToRTFFormat(formula);
                }
                return formula;
            }
            catch
            {
                // Tag is set too, so Add to Canvas uses the placeholder.
                _FormulaTextBox.Tag = "Not available";
                // The placeholder is wrapped as full RTF because LoadData assigns the result to
                // the Rtf property.
                return CookRtf("Not available", true, _FormulaTextBox.Font);
            }
        }
        /// <summary>
        /// The Molecule overloads that follow are used only for reactions. They share the rule that
        /// an empty or null out value becomes "Not available".
        /// </summary>
        private string GetPolarSurfaceArea(Molecule molecule)
        {
            try
            {
                string psa = string.Empty;
                // Only an empty or null result gives "Not available"; the returned flag is
                // ignored.
                var result = CaldaDexAPIIO.GetPolarSurfaceArea(molecule, out psa);
                if (string.IsNullOrEmpty(psa))
                    psa = "Not available";
                return psa;
            }
            catch { return "Not available"; }
        }
        /// <summary>
        /// Reaction variant of ALogP. The flag in result is not read; only the out string matters.
        /// </summary>
        private string GetAlogP(Molecule molecule)
        {
            try
            {
                string alogp = string.Empty;
                var result = CaldaDexAPIIO.GetAlogP(molecule, out alogp);
                if (string.IsNullOrEmpty(alogp))
                    alogp = "Not available";
                return alogp;
            }
            catch { return "Not available"; }
        }
        /// <summary>
        /// Reaction variant of the donor count, with the same empty-means-unavailable rule.
        /// </summary>
        private string GetHDonors(Molecule molecule)
        {
            try
            {
                string h_donor = string.Empty;
                var result = CaldaDexAPIIO.GetNumDonors(molecule, out h_donor);
                if (string.IsNullOrEmpty(h_donor))
                    h_donor = "Not available";
                return h_donor;
            }
            catch { return "Not available"; }
        }
        /// <summary>
        /// Reaction variant of the acceptor count, with the same empty-means-unavailable rule.
        /// </summary>
        private string GetHAcceptors(Molecule molecule)
        {
            try
            {
                string h_accept = string.Empty;
                var result = CaldaDexAPIIO.GetNumAcceptors(molecule, out h_accept);
                if (string.IsNullOrEmpty(h_accept))
                    h_accept = "Not available";
                return h_accept;
            }
            catch { return "Not available"; }
        }
        /// <summary>
        /// Reaction variant of the stereo count. An empty molecule gives the placeholder before the
        /// API is called.
        /// </summary>
        private string GetStereoCount(Molecule molecule)
        {
            try
            {
                int stereo = 0;
                if (molecule == null || molecule.IsEmpty())
                    return "Not available";
                // The returned flag is not checked; the out value is shown as it comes back.
                var result = CaldaDexAPIIO.GetStereoCount(molecule, out stereo);
                return stereo.ToString();
            }
            catch { return "Not available"; }
        }
        /// <summary>
        /// Non-reaction overloads start here. Unlike the others, this PSA call returns its value
        /// directly instead of through an out parameter.
        /// </summary>
        private string GetPolarSurfaceArea(string molfilestring)
        {
            try
            {
                string psa = string.Empty;
                // Only an empty or null result gives "Not available".
                psa = CaldaDexAPIIO.GetPolarSurfaceArea(molfilestring);
                if (string.IsNullOrEmpty(psa))
                    psa = "Not available";
                return psa;
            }
            catch { return "Not available"; }
        }
        /// <summary>
        /// String variant of ALogP, with the same empty-means-unavailable rule as its Molecule
        /// twin.
        /// </summary>
        private string GetAlogP(string molfilestring)
        {
            try
            {
                string alogp = string.Empty;
                var result = CaldaDexAPIIO.GetAlogP(molfilestring, out alogp);
                if (string.IsNullOrEmpty(alogp))
                    alogp = "Not available";
                return alogp;
            }
            catch { return "Not available"; }
        }
        /// <summary>
        /// String variant of the donor count.
        /// </summary>
        private string GetHDonors(string molfilestring)
        {
            try
            {
                string h_donor = string.Empty;
                var result = CaldaDexAPIIO.GetNumDonors(molfilestring, out h_donor);
                if (string.IsNullOrEmpty(h_donor))
                    h_donor = "Not available";
                return h_donor;
            }
            catch { return "Not available"; }
        }
        /// <summary>
        /// String variant of the acceptor count.
        /// </summary>
        private string GetHAcceptors(string molfilestring)
        {
            try
            {
                string h_accept = string.Empty;
                var result = CaldaDexAPIIO.GetNumAcceptors(molfilestring, out h_accept);
                if (string.IsNullOrEmpty(h_accept))
                    h_accept = "Not available";
                return h_accept;
            }
            catch { return "Not available"; }
        }
        /// <summary>
        /// String variant of the stereo count. There is no empty check here, so an empty molecule
        /// is left to the API.
        /// </summary>
        private string GetStereoCount(string molfilestring)
        {
            try
            {
                int stereo = 0;
                // The returned flag is not checked; the out value is shown as it comes back.
                var result = CaldaDexAPIIO.GetStereoCount(molfilestring, out stereo);
                return stereo.ToString();
            }
            catch { return "Not available"; }
        }
        /// <summary>
        /// Turns a space-separated formula from the API into RTF with subscripted counts. It also
        /// stores the form that Add to Canvas later reuses in _FormulaTextBox.Tag.
        /// </summary>
        private string ConvertToRTFFormat(string formula)
        {
            // A formula containing '[' is shown as plain text without subscripts, and Tag keeps
            // the raw string.
            if (formula.Contains("["))
            {
                _FormulaTextBox.Tag = formula;
                return CookRtf(formula, true, _FormulaTextBox.Font);
            }

            // An empty formula skips the conversion and is returned as is, leaving Tag unchanged.
            if (!string.IsNullOrEmpty(formula))
            {
                string formulaRtf = string.Empty;
                // Splitting on single spaces means two adjacent spaces produce an empty token,
                // which adds only "\nosupersub ".
                var parts = formula.Split(' ');
                int Num = 0, j = 0;

                // Numeric tokens are copied unchanged. In any other token, the first run of digits
                // becomes a subscript. Tokens are joined without spaces. Example: "C6 H12 O6"
                // gives "C\sub 6\nosupersub H\sub 12\nosupersub O\sub 6\nosupersub ". A digit-free
                // token such as "Cl" just gets "\nosupersub " appended.
                foreach (var item in parts)
                {
                    // Stand-alone numbers are copied without subscript, such as a leading
                    // multiplier token "2".
                    if (int.TryParse(item, out Num))
                    {
                        formulaRtf += item;
                        // j is advanced in both branches, so parts[j] is always the current item.
                        j++;
                    }
                    else
                    {
                        // Only the first digit run is found, but Replace substitutes every
                        // occurrence of that run in the token. Example: "X1Y1" gives "X\sub
                        // 1\nosupersub Y\sub 1\nosupersub ".
                        var value = System.Text.RegularExpressions.Regex.Match(item, @"\d+").Value;
                        if (!string.IsNullOrEmpty(value))
                            formulaRtf += parts[j].Replace(value, "\\sub " + value + "\\nosupersub ");
                        else
                            formulaRtf += parts[j] + "\\nosupersub ";
                        j++;
                    }
                }
                // Tag keeps the fragment without the RTF header, and Add to Canvas cooks it again
                // without one.
                _FormulaTextBox.Tag = formulaRtf;
                // The shown document gets a header built from the dialog's own font, 9.75 pt in
                // the designer, which gives \fs19.
                formula = CookRtf(formulaRtf, true, _FormulaTextBox.Font);
            }

            return formula;
        }
        /// <summary>
        /// Builds RTF from a fragment that uses \sub and \nosupersub. With fullrtf it wraps the
        /// fragment in a document with a one-font table and the font's style and size.
        /// </summary>
        private string CookRtf(string formula, bool fullrtf, Font f)
        {
            StringBuilder CookedRtf = new StringBuilder();
            if (fullrtf)
            {
                // Without fullrtf the result is a bare fragment meant to sit inside another RTF
                // document.
                CookedRtf.Append("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fswiss\\fcharset0 " + f.Name);
                CookedRtf.Append(";}}\\uc1\\pard\\f0");
                if (f.Bold)
                {
                    CookedRtf.Append("\\b");
                }
                if (f.Underline)
                {
                    CookedRtf.Append("\\ul");
                }
                if (f.Italic)
                {
                    CookedRtf.Append("\\i");
                }
                // \fs counts half points and the cast truncates. Example: 9.75 pt gives (int)19.5
                // = 19.
                CookedRtf.Append("\\fs" + (int)(f.Size * 2) + " ");
            }

            // \dn6 lowers each subscript and \dn0 after \nosupersub restores the baseline. The
            // second Replace collapses a doubled \dn6 when the input already carried one.
            formula = formula.Replace("\\sub ", "\\sub \\dn6 ");
            formula = formula.Replace("\\sub \\dn6 \\dn6 ", "\\sub \\dn6 ");
            // Every \nosupersub gains \dn0, so text after a subscript returns to the baseline even
            // without a following \sub.
            formula = formula.Replace("\\nosupersub ", "\\nosupersub \\dn0 ");
            CookedRtf.Append(formula);
            if (fullrtf)
            {
                CookedRtf.Append("}");
            }
            return CookedRtf.ToString();
        }
        /// <summary>
        /// Public hook for the editor to reattach the renderer subscription. It does nothing in
        /// live mode, where undo state changes drive the updates.
        /// </summary>
        public void HookEvents(EditorModule editor)
        {
            // Subscribes only while live mode is off and the form is not disposed.
            if (!_CalculateAsYouDraw && !IsDisposed)
                editor.Renderer.AfterContentsUpdate += Renderer_AfterContentsUpdate;
        }
        /// <summary>
        /// Live-mode handler, subscribed by the toggle and removed on toggle-off or close. It
        /// passes a clone because LoadData may convert abbreviations in place.
        /// </summary>
        public void UndoManager_StateChanged(object sender, StateChangedEventArgs e)
        {
            // Always computes the whole drawing with no blocked connections. Boxes are cleared
            // only when the editor reports empty.
            if (_CalculateAsYouDraw && !IsDisposed)
            {
                if (Editor.Molecule != null && !Editor.Molecule.IsEmpty())
                {
                    LoadData(Editor.Molecule.Clone() as Molecule);
                }
                else if (Editor.IsEmpty)
                {
                    ClearData();
                }
            }
        }

        /// <summary>
        /// Restores the checkbox and combo choices, resets the formula Tag, subscribes to renderer
        /// updates and computes once when live mode is off.
        /// </summary>
        private void Calculator_Load(object sender, EventArgs e)
        {
            if (Settings.Default.CalculatorSelectionsAsString != null)
            {
                // The setting is what String.Join writes for a Dictionary in
                // Calculator_FormClosing. Example: "[_CheckBoxPSA, True];[_CheckBoxALogP, False]"
                // yields "_CheckBoxPSA" and "True" after the split and bracket stripping. Only
                // controls placed directly in _MainPanel are matched.
                var val = Settings.Default.CalculatorSelectionsAsString.Split(';');
                foreach (var k in val)
                {
                    // Each entry is split on its first comma, so the name is everything before it
                    // and the value is the text up to the next comma.
                    var pair1 = k.Split(',')[0].Replace('[', ' ').Trim();
                    var pair2 = k.Split(',')[1].Replace(']', ' ').Trim();
                    foreach (var c in _MainPanel.Controls)
                    {
                        if (c is CheckBox)
                        {
                            if ((c as CheckBox).Name == pair1)
                            {
                                (c as CheckBox).Checked = Convert.ToBoolean(pair2);
                            }
                        }
                    }
                }
            }
            // The else branch runs only when no dropdown setting was ever saved; a saved but
            // unmatched entry leaves the combos as the designer set them.
            if (Settings.Default.CalculatorDropDownIndexesAsString != null)
            {
                var val = Settings.Default.CalculatorDropDownIndexesAsString.Split(';');
                foreach (var k in val)
                {
                    // Setting SelectedIndex raises SelectedIndexChanged, which sets the
                    // decimal-place fields. It recomputes nothing yet because the cached molfile
                    // is still empty at load.
                    var pair1 = k.Split(',')[0].Replace('[', ' ').Trim();
                    var pair2 = k.Split(',')[1].Replace(']', ' ').Trim();
                    // Matching by Name means a renamed combo silently loses its saved index.
                    foreach (Control c in _MainPanel.Controls)
                    {
                        if (c is ComboBox)
                        {
                            if ((c as ComboBox).Name == pair1)
                            {
                                (c as ComboBox).SelectedIndex = Convert.ToInt16(pair2);
                            }
                        }
                    }
                }
            }
            else
            {
                // Without saved indexes both boxes start at "Full".
                _ExactMassComboBox.SelectedIndex = 0;
                _FormulaWeightComboBox.SelectedIndex = 0;
            }

            // Placeholder for Add to Canvas in case it is used before any formula is computed.
            _FormulaTextBox.Tag = "Not Available";
            // Calculator_FormClosed removes this subscription.
            Editor.Renderer.AfterContentsUpdate += new EventHandler(Renderer_AfterContentsUpdate);
            // Renderer updates are subscribed unconditionally, but Renderer_AfterContentsUpdate
            // itself returns while live mode is on.
            if (!_CalculateAsYouDraw)
                LoadData();
        }

        /// <summary>
        /// Renderer-driven recompute for non-live mode. It decides whether the content really
        /// changed before calling the prompting LoadData().
        /// </summary>
        public void Renderer_AfterContentsUpdate(object sender, EventArgs e)
        {
            // The molecule built here is used only for the comparison. LoadData() rebuilds its own
            // from the selection and may prompt about arrows.
            if (!_CalculateAsYouDraw && !IsDisposed)
            {
                ArrayList selection = Editor.Selection;
                Molecule molecule;
                // Lines containing this token are ignored when comparing molfiles.
                string selTracker = "ACCL";
                if (selection.Count > 0)
                    molecule = Editor.GetSelectionAsMolecule(selection).Clone() as Molecule;
                else
                    molecule = Editor.Molecule.Clone() as Molecule;
                // With no open tabs or an empty editor, every box is blanked and nothing is
                // computed.
                if (!Editor.HasTabs || Editor.IsEmpty)
                {
                    ClearData();
                    return;
                }
                if (molecule != null && !molecule.IsEmpty() && !string.IsNullOrEmpty(molecule.MolfileString))
                {
                    // Lines containing "ACCL" are dropped from both molfiles before comparing, so
                    // a change confined to those lines triggers no recompute. The cached string
                    // changes only when a recompute happens.
                    if (string.IsNullOrEmpty(_LastProcessedMolString) || RemoveLinesContainingToken(_LastProcessedMolString, selTracker) != RemoveLinesContainingToken(molecule.MolfileString, selTracker))
                    {
                        // The cache takes the renderer's MolfileString, not the string LoadData
                        // generates. Because it is now non-empty, GetMolecularWeight leaves it
                        // unchanged outside live mode.
                        _LastProcessedMolString = molecule.MolfileString;
                        LoadData();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a normalized copy of a molfile for comparison only. The returned text always ends
        /// with a newline, and an empty input gives just one newline.
        /// </summary>
        private string RemoveLinesContainingToken(string value, string token)
        {
            string newText = string.Empty;
            
            // Splits on '\n' only, so CRLF input keeps '\r' on each line, but both strings take
            // the same path. Example: "a\nACCL 1\nb" becomes "a" + NewLine + "b" + NewLine.
            List<string> stringList = new List<string>(value.Split('\n'));
            // A token match anywhere in a line drops the whole line.
            stringList.RemoveAll(str => str.Contains(token));
            stringList.ForEach(str =>
            {
                newText += str + Environment.NewLine;
            });
            return newText;
        }
        /// <summary>
        /// Handles the Calculate As You Draw toggle: it updates the icon, adds or removes the undo
        /// subscription and recomputes once in the new mode.
        /// </summary>
        private void _CalculateAsYouDrawButton_CheckStateChanged(object sender, EventArgs e)
        {
            // With no tabs the button still toggles, but _CalculateAsYouDraw and the subscription
            // stay as they were.
            if (Editor.HasTabs)
            {
                _CalculateAsYouDraw = _CalculateAsYouDrawButton.Checked;
                if (_CalculateAsYouDrawButton.Checked)
                {
                    _CalculateAsYouDrawButton.Image = Resources.success;
                    // Subscribed only while checked. The -= below and in Calculator_FormClosed
                    // remove it by delegate equality.
                    Editor.UndoManager.StateChanged += new StateChangedEventHandler(UndoManager_StateChanged);
                    if (Editor.Molecule != null || !Editor.Molecule.IsEmpty())
                    {
                        // Switching on computes the whole drawing at once, ignoring any selection
                        // and passing no blocked connections.
                        LoadData(Editor.Molecule.Clone() as Molecule);
                    }
                }
                else
                {
                    _CalculateAsYouDrawButton.Image = Resources.power_icon;
                    Editor.UndoManager.StateChanged -= new StateChangedEventHandler(UndoManager_StateChanged);
                    if (Editor.Molecule != null || !Editor.Molecule.IsEmpty())
                    {
                        // Switching off goes back to the selection-aware path, which may show the
                        // arrow prompt.
                        LoadData();
                    }
                }
            }
        }

        /// <summary>
        /// Reparses the chosen precision and recomputes only the formula weight box from the cached
        /// molfile, leaving the other boxes untouched.
        /// </summary>
        private void _FormulaWeightComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The first digit run in the item text is the decimal count: "3 decimal places" gives
            // 3, and "Full" has no digits and selects full precision. Items must keep that
            // wording.
            var decimalPlace = System.Text.RegularExpressions.Regex.Match(_FormulaWeightComboBox.Text, @"\d+").Value;
            if (!string.IsNullOrEmpty(decimalPlace))
            {
                // Item texts hold single digits 0 to 6, so the parsed value always fits in Int16.
                _DecimalPlacesFW = Convert.ToInt16(decimalPlace);
                _FullFW = false;
            }
            else
            {
                _FullFW = true;
            }
            // Before any successful weight computation the cache is empty and only the precision
            // fields change, which is the case during Calculator_Load.
            if (!string.IsNullOrEmpty(_LastProcessedMolString))
            {
                // Blocked connections are reapplied around this single call because LoadData reset
                // them to 0. It reuses the cached molfile and _numConnections as last set.
                if (_numConnections > 0)
                    SetNumBlockedConnections(_numConnections);
                _FormulaWeightTextBox.Text = GetMolecularWeight(_LastProcessedMolString);
                if (_numConnections > 0)
                    SetNumBlockedConnections(0);
            }
        }

        /// <summary>
        /// Mirror of the formula weight handler for exact mass. It reparses precision and
        /// recomputes only the exact mass box.
        /// </summary>
        private void _ExactMassComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var decimalPlace = System.Text.RegularExpressions.Regex.Match(_ExactMassComboBox.Text, @"\d+").Value;
            if (!string.IsNullOrEmpty(decimalPlace))
            {
                // Example: "0 decimal place" yields 0 and turns full precision off, while "Full"
                // turns it back on and keeps the last count.
                _DecimalPlacesEM = Convert.ToInt16(decimalPlace);
                _FullEM = false;
            }
            else
            {
                _FullEM = true;
            }
            if (!string.IsNullOrEmpty(_LastProcessedMolString))
            {
                // Same bracketing of blocked connections as in the formula weight handler.
                if (_numConnections > 0)
                    SetNumBlockedConnections(_numConnections);
                _ExactMassTextBox.Text = GetMolecularMass(_LastProcessedMolString);
                if (_numConnections > 0)
                    SetNumBlockedConnections(0);
            }
        }

        /// <summary>
        /// Unhooks from the renderer and the undo manager, clears the editor's running flag and
        /// disposes the form, which makes the IsDisposed checks in the handlers true from then on.
        /// </summary>
        private void Calculator_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (Editor.Renderer != null)
            {
                Editor.Renderer.AfterContentsUpdate -= Renderer_AfterContentsUpdate;
                // Mirrors the subscription made when live mode was switched on.
                if (_CalculateAsYouDraw)
                {
                    Editor.UndoManager.StateChanged -= UndoManager_StateChanged;
                }
            }
            // Cleared here rather than in FormClosing, so the flag stays set while settings are
            // being saved.
            Editor.IsCalculatorRunning = false;
            base.Dispose();
        }
        /// <summary>
        /// Close raises FormClosing, which saves settings, and then FormClosed, which unhooks and
        /// disposes.
        /// </summary>
        private void _CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Builds one RTF document holding every checked value, one per paragraph, and drops it
        /// onto the canvas as a text object at the pointer.
        /// </summary>
        private void _AddtoCanvasButton_Click(object sender, EventArgs e)
        {
            if (Editor.HasTabs)
            {
                // Same header as CookRtf, but with the renderer's initial text font rather than
                // the dialog font. The fixed order of values below is independent of the dialog
                // layout.
                StringBuilder coookedRTF = new StringBuilder();
                // The font comes from the renderer's preferences so the pasted text matches new
                // text on the canvas.
                Font formulaFont = Editor.Renderer.prefs.TextControlInitialFont;
                coookedRTF.Append("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fswiss\\fcharset0 " + formulaFont.Name);
                coookedRTF.Append(";}}\\uc1\\pard\\f0");
                if (formulaFont.Bold)
                {
                    coookedRTF.Append("\\b");
                }
                if (formulaFont.Underline)
                {
                    coookedRTF.Append("\\ul");
                }
                if (formulaFont.Italic)
                {
                    coookedRTF.Append("\\i");
                }
                // Same half-point conversion as CookRtf. Example: 12 pt gives \fs24.
                coookedRTF.Append("\\fs" + (int)(formulaFont.Size * 2) + " ");

                // Set by any checked box. The document is always built, but only placed when this
                // is true.
                bool togenerate = false;
                if (_CheckBoxPSA.Checked)
                {
                    togenerate = true;
                    // Box text is inserted as is, so placeholders are pasted too. Each entry ends
                    // with \par to start a new paragraph.
                    coookedRTF.Append("PSA: " + _PSATextBox.Text + "\\par ");
                }

                if (_CheckBoxALogP.Checked)
                {
                    togenerate = true;
                    coookedRTF.Append("ALogP: " + _AlogPTextBox.Text + "\\par ");
                }

                if (_CheckBoxStereoCenterCnt.Checked)
                {
                    togenerate = true;
                    coookedRTF.Append("Stereo Center Count: " + _StereoCenterTextBox.Text + "\\par ");
                }

                if (_AxialStereoCheckBox.Checked)
                {
                    togenerate = true;
                    coookedRTF.Append("Axial Stereo Count: " + _AxialStereoCountTextBox.Text + "\\par ");
                }
                if (_CheckBoxHAcceptorCnt.Checked)
                {
                    togenerate = true;
                    coookedRTF.Append("Hydrogen Acceptor Count: " + _HAcceptorCountTextBox.Text + "\\par ");
                }

                if (_CheckBoxHDonorCnt.Checked)
                {
                    togenerate = true;
                    coookedRTF.Append("Hydrogen Donor Count: " + _HDonorCountTextBox.Text + "\\par ");
                }

                if (_CheckboxComposition.Checked)
                {
                    togenerate = true;
                    coookedRTF.Append("Composition: " + _CompositionTextBox.Text + "\\par ");
                }

                if (_CheckBoxFormulaWeight.Checked)
                {
                    togenerate = true;
                    coookedRTF.Append("Formula Weight: " + _FormulaWeightTextBox.Text + "\\par ");
                }

                if (_CheckBoxExactMass.Checked)
                {
                    togenerate = true;
                    coookedRTF.Append("Exact Mass: " + _ExactMassTextBox.Text + "\\par ");
                }
                if (_CheckBoxMolFormula.Checked)
                {
                    togenerate = true;
                    // The formula comes from the Tag fragment cooked without a header, so it nests
                    // in this document.
                    coookedRTF.Append("Molecular Formula: " + CookRtf((string)_FormulaTextBox.Tag, false, _FormulaTextBox.Font) + "\\par ");
                }

                // Closes the document opened by the header.
                coookedRTF.Append("}");

                // When no box is checked the document is discarded and the drawing is unchanged.
                if (togenerate)
                {
                    // One undo block covers appending the text and switching tools, so the paste
                    // undoes in one step.
                    Editor.BeginUndoBlock("pasting Calculator values");
                    // Anchored at the current mouse position in canvas coordinates. Start and end
                    // are separate clones of the same point.
                    Point p = Editor.DrawingPanel.PointToClient(Control.MousePosition);
                    // Screen pixels are converted to drawing coordinates through the renderer's
                    // objectx and objecty, so the text lands under the pointer at any zoom.
                    Point3d pt = new Point3d(Editor.Renderer.objectx(p.X), Editor.Renderer.objecty(p.Y));
                    Point3d[] coords = new Point3d[] { pt.Clone(), pt.Clone() };
                    // AutoResizeFlag lets the text object take its size from its RTF content
                    // instead of the two identical anchor points.
                    GraphicsSkText textobj = new GraphicsSkText();
                    textobj.Coords = coords;
                    textobj.AutoResizeFlag = true;
                    textobj.rtf_text = coookedRTF.ToString();
                    // The text object is wrapped in a new Molecule so it can be added through the
                    // same append path as a dropped structure.
                    Molecule mol = new Molecule(Editor);
                    mol.AddChild(textobj);
                    ArrayList new_mols;
                    Point3d ptEndPre;
                    // Appends the wrapper to the editor. The new molecules it reports are handed
                    // to the hover tool so the placed text can follow the pointer.
                    StructureHoverTool.AppendStructureToEditor(mol, Editor, out new_mols, out ptEndPre);
                    Editor.Renderer.Refresh();
                    GenericEditorTool prior_tool = Editor.GenericTool;
                    // The previous tool is handed to the hover tool, which becomes the active
                    // tool.
                    Editor.GenericTool = new StructureHoverTool(prior_tool, mol, new_mols, p.X, p.Y);
                    Editor.EndUndoBlock("pasting Calculator values");
                }
            }
        }

        /// <summary>
        /// Copies the checked values to the clipboard as plain text, in the same order as Add to
        /// Canvas, one per line.
        /// </summary>
        private void _CopyButton_Click(object sender, EventArgs e)
        {
            // Only when at least one box is checked does the clipboard change.
            bool isSelected = false;
            StringBuilder copiedValues = new StringBuilder();
            if (_CheckBoxPSA.Checked)
            {
                isSelected = true;
                copiedValues.Append("PSA: " + _PSATextBox.Text + Environment.NewLine);
            }

            if (_CheckBoxALogP.Checked)
            {
                isSelected = true;
                copiedValues.Append("ALogP: " + _AlogPTextBox.Text + Environment.NewLine);
            }

            if (_CheckBoxStereoCenterCnt.Checked)
            {
                isSelected = true;
                copiedValues.Append("Stereo Center Count: " + _StereoCenterTextBox.Text + Environment.NewLine);
            }

            if (_AxialStereoCheckBox.Checked)
            {
                isSelected = true;
                copiedValues.Append("Axial Stereo Count: " + _AxialStereoCountTextBox.Text + Environment.NewLine);
            }

            if (_CheckBoxHAcceptorCnt.Checked)
            {
                isSelected = true;
                copiedValues.Append("Hydrogen Acceptor Count: " + _HAcceptorCountTextBox.Text + Environment.NewLine);
            }

            if (_CheckBoxHDonorCnt.Checked)
            {
                isSelected = true;
                copiedValues.Append("Hydrogen Donor Count: " + _HDonorCountTextBox.Text + Environment.NewLine);
            }

            if (_CheckboxComposition.Checked)
            {
                isSelected = true;
                copiedValues.Append("Composition: " + _CompositionTextBox.Text + Environment.NewLine);
            }

            if (_CheckBoxFormulaWeight.Checked)
            {
                isSelected = true;
                copiedValues.Append("Formula Weight: " + _FormulaWeightTextBox.Text + Environment.NewLine);
            }

            if (_CheckBoxExactMass.Checked)
            {
                isSelected = true;
                copiedValues.Append("Exact Mass: " + _ExactMassTextBox.Text + Environment.NewLine);
            }
            if (_CheckBoxMolFormula.Checked)
            {
                isSelected = true;
                // Copies the RichTextBox plain text, so subscripts become ordinary digits. As the
                // last entry it has no trailing newline.
                copiedValues.Append("Molecular Formula: " + _FormulaTextBox.Text);
            }

            if (isSelected)
            {
                // The clipboard is left untouched when nothing is checked.
                Clipboard.SetText(copiedValues.ToString());
            }
        }
        private void _CalculateAsYouDrawButton_MouseEnter(object sender, EventArgs e)
        {
            this.Focus();
        }

        /// <summary>
        /// Saves the checkbox states and combo indexes as Dictionary strings that Calculator_Load
        /// parses back.
        /// </summary>
        private void Calculator_FormClosing(object sender, FormClosingEventArgs e)
        {
            Dictionary<string, bool> formValues = new Dictionary<string, bool>();
            Dictionary<string, int> dropDownValues = new Dictionary<string, int>();
            // Only direct children of _MainPanel are saved, so the Calculate As You Draw toggle,
            // which sits on the toolstrip, is not remembered between sessions.
            foreach (Control k in _MainPanel.Controls)
            {
                if (k is CheckBox)
                {
                    var ck = k as CheckBox;
                    formValues.Add(ck.Name, ck.Checked);
                }
                else if (k is ComboBox)
                {
                    var cm = k as ComboBox;
                    dropDownValues.Add(cm.Name, cm.SelectedIndex);
                }

            }

            // Dictionary.Add throws on a repeated name, so control names in _MainPanel must stay
            // unique. Calculator_Load parses these strings back.
            Settings.Default.CalculatorSelectionsAsString = String.Join(";", formValues);
            Settings.Default.CalculatorDropDownIndexesAsString = String.Join(";", dropDownValues);
            // Save writes to the user settings store at once, so the choices survive even if the
            // editor closes abnormally later.
            Settings.Default.Save();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only on an explicit dispose. The base call releases the
            // form's window and child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out every control and wires the event handlers. It must run before any
        /// field below is used, which is why the constructor calls it first.
        /// </summary>
        private void InitializeComponent()
        {
            this._MainPanel = new System.Windows.Forms.Panel();
            this._AxialStereoCheckBox = new System.Windows.Forms.CheckBox();
            this._AxialStereoCountTextBox = new System.Windows.Forms.TextBox();
            this._AxialStereoCountLabel = new System.Windows.Forms.Label();
            this._CheckBoxHDonorCnt = new System.Windows.Forms.CheckBox();
            this._FormulaTextBox = new System.Windows.Forms.RichTextBox();
            this._CheckBoxMolFormula = new System.Windows.Forms.CheckBox();
            this._CheckboxComposition = new System.Windows.Forms.CheckBox();
            this._CheckBoxExactMass = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this._ExactMassTextBox = new System.Windows.Forms.TextBox();
            this._CheckBoxFormulaWeight = new System.Windows.Forms.CheckBox();
            this._FormulaWeightTextBox = new System.Windows.Forms.TextBox();
            this._CheckBoxHAcceptorCnt = new System.Windows.Forms.CheckBox();
            this._CheckBoxPSA = new System.Windows.Forms.CheckBox();
            this._CheckBoxALogP = new System.Windows.Forms.CheckBox();
            this._CheckBoxStereoCenterCnt = new System.Windows.Forms.CheckBox();
            this._CompositionTextBox = new System.Windows.Forms.TextBox();
            this._ExactMassComboBox = new System.Windows.Forms.ComboBox();
            this._FormulaWeightComboBox = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this._StereoCenterTextBox = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this._HDonorCountTextBox = new System.Windows.Forms.TextBox();
            this._HAcceptorCountTextBox = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this._PSATextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this._AlogPTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this._AddtoCanvasButton = new System.Windows.Forms.Button();
            this._CloseButton = new System.Windows.Forms.Button();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this._CalculateAsYouDrawButton = new System.Windows.Forms.ToolStripButton();
            this._CopyButton = new System.Windows.Forms.Button();
            this._MainPanel.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _MainPanel
            // 
            this._MainPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._MainPanel.BackColor = System.Drawing.SystemColors.Control;
            this._MainPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._MainPanel.Controls.Add(this._AxialStereoCheckBox);
            this._MainPanel.Controls.Add(this._AxialStereoCountTextBox);
            this._MainPanel.Controls.Add(this._AxialStereoCountLabel);
            this._MainPanel.Controls.Add(this._CheckBoxHDonorCnt);
            this._MainPanel.Controls.Add(this._FormulaTextBox);
            this._MainPanel.Controls.Add(this._CheckBoxMolFormula);
            this._MainPanel.Controls.Add(this._CheckboxComposition);
            this._MainPanel.Controls.Add(this._CheckBoxExactMass);
            this._MainPanel.Controls.Add(this.label4);
            this._MainPanel.Controls.Add(this._ExactMassTextBox);
            this._MainPanel.Controls.Add(this._CheckBoxFormulaWeight);
            this._MainPanel.Controls.Add(this._FormulaWeightTextBox);
            this._MainPanel.Controls.Add(this._CheckBoxHAcceptorCnt);
            this._MainPanel.Controls.Add(this._CheckBoxPSA);
            this._MainPanel.Controls.Add(this._CheckBoxALogP);
            this._MainPanel.Controls.Add(this._CheckBoxStereoCenterCnt);
            this._MainPanel.Controls.Add(this._CompositionTextBox);
            this._MainPanel.Controls.Add(this._ExactMassComboBox);
            this._MainPanel.Controls.Add(this._FormulaWeightComboBox);
            this._MainPanel.Controls.Add(this.label6);
            this._MainPanel.Controls.Add(this.label8);
            this._MainPanel.Controls.Add(this._StereoCenterTextBox);
            this._MainPanel.Controls.Add(this.label14);
            this._MainPanel.Controls.Add(this.label9);
            this._MainPanel.Controls.Add(this.label7);
            this._MainPanel.Controls.Add(this._HDonorCountTextBox);
            this._MainPanel.Controls.Add(this._HAcceptorCountTextBox);
            this._MainPanel.Controls.Add(this.label12);
            this._MainPanel.Controls.Add(this._PSATextBox);
            this._MainPanel.Controls.Add(this.label2);
            this._MainPanel.Controls.Add(this._AlogPTextBox);
            this._MainPanel.Controls.Add(this.label5);
            this._MainPanel.Location = new System.Drawing.Point(2, 29);
            this._MainPanel.Name = "_MainPanel";
            this._MainPanel.Size = new System.Drawing.Size(350, 278);
            this._MainPanel.TabIndex = 0;
            // 
            // _AxialStereoCheckBox
            // 
            this._AxialStereoCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._AxialStereoCheckBox.AutoSize = true;
            this._AxialStereoCheckBox.Checked = true;
            this._AxialStereoCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this._AxialStereoCheckBox.Location = new System.Drawing.Point(330, 87);
            this._AxialStereoCheckBox.Name = "_AxialStereoCheckBox";
            this._AxialStereoCheckBox.Size = new System.Drawing.Size(15, 14);
            this._AxialStereoCheckBox.TabIndex = 60;
            this._AxialStereoCheckBox.TabStop = false;
            this._AxialStereoCheckBox.UseVisualStyleBackColor = true;
            // 
            // _AxialStereoCountTextBox
            // 
            this._AxialStereoCountTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._AxialStereoCountTextBox.BackColor = System.Drawing.Color.White;
            this._AxialStereoCountTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._AxialStereoCountTextBox.Location = new System.Drawing.Point(141, 84);
            this._AxialStereoCountTextBox.Name = "_AxialStereoCountTextBox";
            this._AxialStereoCountTextBox.ReadOnly = true;
            this._AxialStereoCountTextBox.Size = new System.Drawing.Size(182, 20);
            this._AxialStereoCountTextBox.TabIndex = 58;
            // 
            // _AxialStereoCountLabel
            // 
            this._AxialStereoCountLabel.AutoSize = true;
            this._AxialStereoCountLabel.Location = new System.Drawing.Point(1, 86);
            this._AxialStereoCountLabel.Name = "_AxialStereoCountLabel";
            this._AxialStereoCountLabel.Size = new System.Drawing.Size(94, 13);
            this._AxialStereoCountLabel.TabIndex = 59;
            this._AxialStereoCountLabel.Text = "Axial Stereo Count";
            this._AxialStereoCountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _CheckBoxHDonorCnt
            // 
            this._CheckBoxHDonorCnt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._CheckBoxHDonorCnt.AutoSize = true;
            this._CheckBoxHDonorCnt.Checked = true;
            this._CheckBoxHDonorCnt.CheckState = System.Windows.Forms.CheckState.Checked;
            this._CheckBoxHDonorCnt.Location = new System.Drawing.Point(329, 139);
            this._CheckBoxHDonorCnt.Name = "_CheckBoxHDonorCnt";
            this._CheckBoxHDonorCnt.Size = new System.Drawing.Size(15, 14);
            this._CheckBoxHDonorCnt.TabIndex = 57;
            this._CheckBoxHDonorCnt.TabStop = false;
            this._CheckBoxHDonorCnt.UseVisualStyleBackColor = true;
            // 
            // _FormulaTextBox
            // 
            this._FormulaTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._FormulaTextBox.BackColor = System.Drawing.Color.White;
            this._FormulaTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._FormulaTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._FormulaTextBox.Location = new System.Drawing.Point(141, 240);
            this._FormulaTextBox.Name = "_FormulaTextBox";
            this._FormulaTextBox.ReadOnly = true;
            this._FormulaTextBox.Size = new System.Drawing.Size(182, 26);
            this._FormulaTextBox.TabIndex = 10;
            this._FormulaTextBox.Text = "";
            // 
            // _CheckBoxMolFormula
            // 
            this._CheckBoxMolFormula.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._CheckBoxMolFormula.AutoSize = true;
            this._CheckBoxMolFormula.Checked = true;
            this._CheckBoxMolFormula.CheckState = System.Windows.Forms.CheckState.Checked;
            this._CheckBoxMolFormula.Location = new System.Drawing.Point(329, 245);
            this._CheckBoxMolFormula.Name = "_CheckBoxMolFormula";
            this._CheckBoxMolFormula.Size = new System.Drawing.Size(15, 14);
            this._CheckBoxMolFormula.TabIndex = 56;
            this._CheckBoxMolFormula.TabStop = false;
            this._CheckBoxMolFormula.UseVisualStyleBackColor = true;
            // 
            // _CheckboxComposition
            // 
            this._CheckboxComposition.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._CheckboxComposition.AutoSize = true;
            this._CheckboxComposition.Checked = true;
            this._CheckboxComposition.CheckState = System.Windows.Forms.CheckState.Checked;
            this._CheckboxComposition.Location = new System.Drawing.Point(329, 165);
            this._CheckboxComposition.Name = "_CheckboxComposition";
            this._CheckboxComposition.Size = new System.Drawing.Size(15, 14);
            this._CheckboxComposition.TabIndex = 55;
            this._CheckboxComposition.TabStop = false;
            this._CheckboxComposition.UseVisualStyleBackColor = true;
            // 
            // _CheckBoxExactMass
            // 
            this._CheckBoxExactMass.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._CheckBoxExactMass.AutoSize = true;
            this._CheckBoxExactMass.Checked = true;
            this._CheckBoxExactMass.CheckState = System.Windows.Forms.CheckState.Checked;
            this._CheckBoxExactMass.Location = new System.Drawing.Point(329, 218);
            this._CheckBoxExactMass.Name = "_CheckBoxExactMass";
            this._CheckBoxExactMass.Size = new System.Drawing.Size(15, 14);
            this._CheckBoxExactMass.TabIndex = 54;
            this._CheckBoxExactMass.TabStop = false;
            this._CheckBoxExactMass.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(1, 138);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(116, 13);
            this.label4.TabIndex = 50;
            this.label4.Text = "Hydrogen Donor Count";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _ExactMassTextBox
            // 
            this._ExactMassTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._ExactMassTextBox.BackColor = System.Drawing.Color.White;
            this._ExactMassTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._ExactMassTextBox.Location = new System.Drawing.Point(141, 214);
            this._ExactMassTextBox.Name = "_ExactMassTextBox";
            this._ExactMassTextBox.ReadOnly = true;
            this._ExactMassTextBox.Size = new System.Drawing.Size(95, 20);
            this._ExactMassTextBox.TabIndex = 8;
            // 
            // _CheckBoxFormulaWeight
            // 
            this._CheckBoxFormulaWeight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._CheckBoxFormulaWeight.AutoSize = true;
            this._CheckBoxFormulaWeight.Checked = true;
            this._CheckBoxFormulaWeight.CheckState = System.Windows.Forms.CheckState.Checked;
            this._CheckBoxFormulaWeight.Location = new System.Drawing.Point(329, 191);
            this._CheckBoxFormulaWeight.Name = "_CheckBoxFormulaWeight";
            this._CheckBoxFormulaWeight.Size = new System.Drawing.Size(15, 14);
            this._CheckBoxFormulaWeight.TabIndex = 52;
            this._CheckBoxFormulaWeight.TabStop = false;
            this._CheckBoxFormulaWeight.UseVisualStyleBackColor = true;
            // 
            // _FormulaWeightTextBox
            // 
            this._FormulaWeightTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._FormulaWeightTextBox.BackColor = System.Drawing.Color.White;
            this._FormulaWeightTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._FormulaWeightTextBox.Location = new System.Drawing.Point(141, 188);
            this._FormulaWeightTextBox.Name = "_FormulaWeightTextBox";
            this._FormulaWeightTextBox.ReadOnly = true;
            this._FormulaWeightTextBox.Size = new System.Drawing.Size(95, 20);
            this._FormulaWeightTextBox.TabIndex = 6;
            // 
            // _CheckBoxHAcceptorCnt
            // 
            this._CheckBoxHAcceptorCnt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._CheckBoxHAcceptorCnt.AutoSize = true;
            this._CheckBoxHAcceptorCnt.Checked = true;
            this._CheckBoxHAcceptorCnt.CheckState = System.Windows.Forms.CheckState.Checked;
            this._CheckBoxHAcceptorCnt.Location = new System.Drawing.Point(330, 113);
            this._CheckBoxHAcceptorCnt.Name = "_CheckBoxHAcceptorCnt";
            this._CheckBoxHAcceptorCnt.Size = new System.Drawing.Size(15, 14);
            this._CheckBoxHAcceptorCnt.TabIndex = 51;
            this._CheckBoxHAcceptorCnt.TabStop = false;
            this._CheckBoxHAcceptorCnt.UseVisualStyleBackColor = true;
            // 
            // _CheckBoxPSA
            // 
            this._CheckBoxPSA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._CheckBoxPSA.AutoSize = true;
            this._CheckBoxPSA.Checked = true;
            this._CheckBoxPSA.CheckState = System.Windows.Forms.CheckState.Checked;
            this._CheckBoxPSA.Location = new System.Drawing.Point(329, 9);
            this._CheckBoxPSA.Name = "_CheckBoxPSA";
            this._CheckBoxPSA.Size = new System.Drawing.Size(15, 14);
            this._CheckBoxPSA.TabIndex = 47;
            this._CheckBoxPSA.TabStop = false;
            this._CheckBoxPSA.UseVisualStyleBackColor = true;
            // 
            // _CheckBoxALogP
            // 
            this._CheckBoxALogP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._CheckBoxALogP.AutoSize = true;
            this._CheckBoxALogP.Checked = true;
            this._CheckBoxALogP.CheckState = System.Windows.Forms.CheckState.Checked;
            this._CheckBoxALogP.Location = new System.Drawing.Point(329, 35);
            this._CheckBoxALogP.Name = "_CheckBoxALogP";
            this._CheckBoxALogP.Size = new System.Drawing.Size(15, 14);
            this._CheckBoxALogP.TabIndex = 48;
            this._CheckBoxALogP.TabStop = false;
            this._CheckBoxALogP.UseVisualStyleBackColor = true;
            // 
            // _CheckBoxStereoCenterCnt
            // 
            this._CheckBoxStereoCenterCnt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._CheckBoxStereoCenterCnt.AutoSize = true;
            this._CheckBoxStereoCenterCnt.Checked = true;
            this._CheckBoxStereoCenterCnt.CheckState = System.Windows.Forms.CheckState.Checked;
            this._CheckBoxStereoCenterCnt.Location = new System.Drawing.Point(330, 61);
            this._CheckBoxStereoCenterCnt.Name = "_CheckBoxStereoCenterCnt";
            this._CheckBoxStereoCenterCnt.Size = new System.Drawing.Size(15, 14);
            this._CheckBoxStereoCenterCnt.TabIndex = 49;
            this._CheckBoxStereoCenterCnt.TabStop = false;
            this._CheckBoxStereoCenterCnt.UseVisualStyleBackColor = true;
            // 
            // _CompositionTextBox
            // 
            this._CompositionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._CompositionTextBox.BackColor = System.Drawing.Color.White;
            this._CompositionTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._CompositionTextBox.Location = new System.Drawing.Point(141, 162);
            this._CompositionTextBox.Name = "_CompositionTextBox";
            this._CompositionTextBox.ReadOnly = true;
            this._CompositionTextBox.Size = new System.Drawing.Size(182, 20);
            this._CompositionTextBox.TabIndex = 5;
            // 
            // _ExactMassComboBox
            // 
            this._ExactMassComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._ExactMassComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._ExactMassComboBox.FormattingEnabled = true;
            this._ExactMassComboBox.Items.AddRange(new object[] {
            "Full",
            "0 decimal place",
            "1 decimal place",
            "2 decimal places",
            "3 decimal places",
            "4 decimal places",
            "5 decimal places",
            "6 decimal places"});
            this._ExactMassComboBox.Location = new System.Drawing.Point(239, 214);
            this._ExactMassComboBox.Name = "_ExactMassComboBox";
            this._ExactMassComboBox.Size = new System.Drawing.Size(84, 21);
            this._ExactMassComboBox.TabIndex = 9;
            this._ExactMassComboBox.SelectedIndexChanged += new System.EventHandler(this._ExactMassComboBox_SelectedIndexChanged);
            // 
            // _FormulaWeightComboBox
            // 
            this._FormulaWeightComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._FormulaWeightComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._FormulaWeightComboBox.FormattingEnabled = true;
            this._FormulaWeightComboBox.Items.AddRange(new object[] {
            "Full",
            "0 decimal place",
            "1 decimal place",
            "2 decimal places",
            "3 decimal places",
            "4 decimal places",
            "5 decimal places",
            "6 decimal places"});
            this._FormulaWeightComboBox.Location = new System.Drawing.Point(239, 188);
            this._FormulaWeightComboBox.Name = "_FormulaWeightComboBox";
            this._FormulaWeightComboBox.Size = new System.Drawing.Size(84, 21);
            this._FormulaWeightComboBox.TabIndex = 7;
            this._FormulaWeightComboBox.SelectedIndexChanged += new System.EventHandler(this._FormulaWeightComboBox_SelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(1, 242);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(93, 13);
            this.label6.TabIndex = 32;
            this.label6.Text = "Molecular Formula";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(1, 216);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(62, 13);
            this.label8.TabIndex = 34;
            this.label8.Text = "Exact Mass";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _StereoCenterTextBox
            // 
            this._StereoCenterTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._StereoCenterTextBox.BackColor = System.Drawing.Color.White;
            this._StereoCenterTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._StereoCenterTextBox.Location = new System.Drawing.Point(141, 58);
            this._StereoCenterTextBox.Name = "_StereoCenterTextBox";
            this._StereoCenterTextBox.ReadOnly = true;
            this._StereoCenterTextBox.Size = new System.Drawing.Size(182, 20);
            this._StereoCenterTextBox.TabIndex = 2;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(1, 60);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(103, 13);
            this.label14.TabIndex = 41;
            this.label14.Text = "Stereo Center Count";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(1, 164);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(64, 13);
            this.label9.TabIndex = 35;
            this.label9.Text = "Composition";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(1, 190);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(81, 13);
            this.label7.TabIndex = 33;
            this.label7.Text = "Formula Weight";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _HDonorCountTextBox
            // 
            this._HDonorCountTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._HDonorCountTextBox.BackColor = System.Drawing.Color.White;
            this._HDonorCountTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._HDonorCountTextBox.Location = new System.Drawing.Point(141, 136);
            this._HDonorCountTextBox.Name = "_HDonorCountTextBox";
            this._HDonorCountTextBox.ReadOnly = true;
            this._HDonorCountTextBox.Size = new System.Drawing.Size(182, 20);
            this._HDonorCountTextBox.TabIndex = 4;
            // 
            // _HAcceptorCountTextBox
            // 
            this._HAcceptorCountTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._HAcceptorCountTextBox.BackColor = System.Drawing.Color.White;
            this._HAcceptorCountTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._HAcceptorCountTextBox.Location = new System.Drawing.Point(141, 110);
            this._HAcceptorCountTextBox.Name = "_HAcceptorCountTextBox";
            this._HAcceptorCountTextBox.ReadOnly = true;
            this._HAcceptorCountTextBox.Size = new System.Drawing.Size(182, 20);
            this._HAcceptorCountTextBox.TabIndex = 3;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(1, 8);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(96, 13);
            this.label12.TabIndex = 39;
            this.label12.Text = "Polar Surface Area";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _PSATextBox
            // 
            this._PSATextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._PSATextBox.BackColor = System.Drawing.Color.White;
            this._PSATextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._PSATextBox.Location = new System.Drawing.Point(141, 6);
            this._PSATextBox.Name = "_PSATextBox";
            this._PSATextBox.ReadOnly = true;
            this._PSATextBox.Size = new System.Drawing.Size(182, 20);
            this._PSATextBox.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(1, 34);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(39, 13);
            this.label2.TabIndex = 28;
            this.label2.Text = "ALogP";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _AlogPTextBox
            // 
            this._AlogPTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._AlogPTextBox.BackColor = System.Drawing.Color.White;
            this._AlogPTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._AlogPTextBox.Location = new System.Drawing.Point(141, 32);
            this._AlogPTextBox.Name = "_AlogPTextBox";
            this._AlogPTextBox.ReadOnly = true;
            this._AlogPTextBox.Size = new System.Drawing.Size(182, 20);
            this._AlogPTextBox.TabIndex = 1;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(1, 112);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(130, 13);
            this.label5.TabIndex = 31;
            this.label5.Text = "Hydrogen Acceptor Count";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _AddtoCanvasButton
            // 
            this._AddtoCanvasButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._AddtoCanvasButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.AddtoCanvas;
            this._AddtoCanvasButton.Location = new System.Drawing.Point(2, 312);
            this._AddtoCanvasButton.Name = "_AddtoCanvasButton";
            this._AddtoCanvasButton.Size = new System.Drawing.Size(105, 23);
            this._AddtoCanvasButton.TabIndex = 11;
            this._AddtoCanvasButton.Text = "Add to Canvas";
            this._AddtoCanvasButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._AddtoCanvasButton.UseVisualStyleBackColor = true;
            this._AddtoCanvasButton.Click += new System.EventHandler(this._AddtoCanvasButton_Click);
            // 
            // _CloseButton
            // 
            this._CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CloseButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Close_16x16;
            this._CloseButton.Location = new System.Drawing.Point(277, 312);
            this._CloseButton.Name = "_CloseButton";
            this._CloseButton.Size = new System.Drawing.Size(75, 23);
            this._CloseButton.TabIndex = 13;
            this._CloseButton.Text = "Close";
            this._CloseButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CloseButton.UseVisualStyleBackColor = true;
            this._CloseButton.Click += new System.EventHandler(this._CloseButton_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._CalculateAsYouDrawButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(355, 31);
            this.toolStrip1.TabIndex = 42;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // _CalculateAsYouDrawButton
            // 
            this._CalculateAsYouDrawButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._CalculateAsYouDrawButton.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._CalculateAsYouDrawButton.CheckOnClick = true;
            this._CalculateAsYouDrawButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.power_icon;
            this._CalculateAsYouDrawButton.ImageTransparentColor = System.Drawing.Color.Gray;
            this._CalculateAsYouDrawButton.Name = "_CalculateAsYouDrawButton";
            this._CalculateAsYouDrawButton.Size = new System.Drawing.Size(146, 28);
            this._CalculateAsYouDrawButton.Text = "Calculate As You Draw";
            this._CalculateAsYouDrawButton.ToolTipText = "Turn ON/OFF to calculate the values as you draw in canvas";
            this._CalculateAsYouDrawButton.CheckStateChanged += new System.EventHandler(this._CalculateAsYouDrawButton_CheckStateChanged);
            this._CalculateAsYouDrawButton.MouseEnter += new System.EventHandler(this._CalculateAsYouDrawButton_MouseEnter);
            // 
            // _CopyButton
            // 
            this._CopyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._CopyButton.BackColor = System.Drawing.SystemColors.Control;
            this._CopyButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.copy_16x16;
            this._CopyButton.Location = new System.Drawing.Point(108, 312);
            this._CopyButton.Name = "_CopyButton";
            this._CopyButton.Size = new System.Drawing.Size(75, 23);
            this._CopyButton.TabIndex = 12;
            this._CopyButton.Text = "Copy";
            this._CopyButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CopyButton.UseVisualStyleBackColor = true;
            this._CopyButton.Click += new System.EventHandler(this._CopyButton_Click);
            // 
            // Calculator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._CloseButton;
            this.ClientSize = new System.Drawing.Size(355, 337);
            this.Controls.Add(this._MainPanel);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this._CopyButton);
            this.Controls.Add(this._CloseButton);
            this.Controls.Add(this._AddtoCanvasButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(371, 376);
            this.Name = "Calculator";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Calculator";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Calculator_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Calculator_FormClosed);
            this.Load += new System.EventHandler(this.Calculator_Load);
            this._MainPanel.ResumeLayout(false);
            this._MainPanel.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Controls created by InitializeComponent. The names of the CheckBox and ComboBox fields
        /// inside _MainPanel are the keys stored in settings, so renaming one drops its saved
        /// state.
        /// </summary>
        private System.Windows.Forms.Panel _MainPanel;
        private System.Windows.Forms.CheckBox _CheckboxComposition;
        private System.Windows.Forms.CheckBox _CheckBoxExactMass;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RichTextBox _FormulaTextBox;
        private System.Windows.Forms.TextBox _ExactMassTextBox;
        private System.Windows.Forms.CheckBox _CheckBoxFormulaWeight;
        private System.Windows.Forms.TextBox _FormulaWeightTextBox;
        private System.Windows.Forms.CheckBox _CheckBoxHAcceptorCnt;
        private System.Windows.Forms.CheckBox _CheckBoxPSA;
        private System.Windows.Forms.CheckBox _CheckBoxALogP;
        private System.Windows.Forms.CheckBox _CheckBoxStereoCenterCnt;
        private System.Windows.Forms.TextBox _CompositionTextBox;
        /// <summary>
        /// Both combos list "Full" and then 0 to 6 decimal places, so index 0 is full precision and
        /// index n+1 means n places. Saved indexes depend on that order.
        /// </summary>
        private System.Windows.Forms.ComboBox _ExactMassComboBox;
        private System.Windows.Forms.ComboBox _FormulaWeightComboBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox _StereoCenterTextBox;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox _HDonorCountTextBox;
        private System.Windows.Forms.TextBox _HAcceptorCountTextBox;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox _PSATextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox _AlogPTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button _AddtoCanvasButton;
        private System.Windows.Forms.Button _CloseButton;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton _CalculateAsYouDrawButton;
        private System.Windows.Forms.Button _CopyButton;
        private System.Windows.Forms.CheckBox _CheckBoxMolFormula;
        private System.Windows.Forms.CheckBox _CheckBoxHDonorCnt;
        /// <summary>
        /// Axial stereo controls. The checkbox is read by Copy and Add to Canvas, and the text box
        /// is filled by GetAxialStereoCount for reactions and other structures alike.
        /// </summary>
        private System.Windows.Forms.CheckBox _AxialStereoCheckBox;
        private System.Windows.Forms.TextBox _AxialStereoCountTextBox;
        private System.Windows.Forms.Label _AxialStereoCountLabel;

        #endregion
    }
}
