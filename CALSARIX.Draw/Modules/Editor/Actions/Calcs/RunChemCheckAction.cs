/*
 * Drives a step-by-step structure check of the editor's molecule through a modeless
 * RunChemCheckDialog. ActionPerformed saves and clears any existing highlight and shows the
 * dialog. ValidateCheck walks currentLst from currentStep and runs each included command against a
 * molfile snapshot. It stops at the first failure, so ContinueCheck can move on or ReValidateCheck
 * can rerun that check. Failing atoms or bonds are mapped onto the editor molecule by tagging
 * objects with temporary DAT Sgroups holding their index and highlighting the editor objects whose
 * tags match. CloseDialog removes the check highlights and then restores or discards the original
 * ones.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Modules.Editor.Dialogs.RunChemCheck;
using System.Drawing;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Actions.Calcs
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class RunChemCheckAction : ChemistryAction
	{
        #region Private Members
	
            /// <summary>
            /// Set once any step of the current pass has failed. It is folded in from
            /// problemFoundInCurrentStep when ValidateCheck resumes, and at the end it selects
            /// "Check completed" over "Structure is Valid".
            /// </summary>
            private bool problemFound;
            /// <summary>
            /// True while the dialog shows a failure from the step just run. It is cleared before
            /// each step. ReValidateCheck clears it first, so rerunning a failed step does not by
            /// itself mark the pass as having a problem.
            /// </summary>
            private bool problemFoundInCurrentStep;
            private string _molfileString;
            
        #endregion Private Members

        #region internal Members
            /// <summary>
            /// Molfile text of the editor molecule, taken at the start of every ValidateCheck call
            /// and passed to each CaldaDexAPIIO check. It is captured before any temporary
            /// numbering is added during that call.
            /// </summary>
            internal string molfileString
            {
                get
                {
                    return _molfileString;
                }
                set
                {
                    _molfileString = value;
                }
            }
            /// <summary>
            /// Created on first ActionPerformed and reused afterwards; status and failure messages
            /// are written to its ResultString.
            /// </summary>
            internal RunChemCheckDialog runCheckDialog;
            internal bool CheckTypeListChanged;
            /// <summary>
            /// Reset to false on each ActionPerformed. When true, V3000FormatCheck ignores the
            /// persistent collection and CloseDialog drops the original highlighting instead of
            /// restoring it.
            /// </summary>
            [CleanupHint(CleanupHint.Hint.SetNull)]
            internal bool RemoveCollectionOnCheck;
            /// <summary>
            /// Whether the molecule had a collection when the dialog was opened; it is not sampled
            /// again between steps.
            /// </summary>
            internal bool StructureHasCollection;
            /// <summary>
            /// Ordered CheckSettings to run. Excluded entries are skipped, and an entry that is not
            /// a CheckSettings ends the call early.
            /// </summary>
            internal ArrayList currentLst = new ArrayList();
            /// <summary>
            /// Index of the next entry in currentLst to run. ValidateCheck advances it before
            /// running a step, so after a failure it already points past the failing entry.
            /// </summary>
            private int currentStep;
            /// <summary>
            /// Editor objects highlighted by the latest failing atom or bond check; they are
            /// removed before the next step and on close. It may be null when nothing could be
            /// mapped.
            /// </summary>
            private ArrayList highlightedObjects;
            /// <summary>
            /// Clones of the atom and bond lists that were highlighted before the dialog opened;
            /// null when there was no highlight node or the list was empty.
            /// </summary>
            [CleanupHint(CleanupHint.Hint.SetNull)]
            private ArrayList originalHighlightedAtoms;
            [CleanupHint(CleanupHint.Hint.SetNull)]
            private ArrayList originalHighlightedBonds;
        #endregion internal Members

        #region Members

            /// <summary>
            /// Field description that marks the temporary DAT Sgroups used to number atoms or bonds
            /// while check results are mapped back; it is compared case-insensitively.
            /// </summary>
            public const string TEMPDATAFIELD = "OBTAVIK_DRAW_CHECK_TEMP";
            /// <summary>
            /// Passed to GeneralQueryCheck, and also decides whether the CHECK step is labelled
            /// "Query Check" or "Registration Check".
            /// </summary>
            public bool IsCheckQuery = true;

            private bool _isV3000Format;
            /// <summary>
            /// Set by ValidateCheck when the molfile snapshot contains "V3000"; a V3000 molecule
            /// with Rgroups stops the whole pass.
            /// </summary>
            public bool IsV3000Format
            {
                get
                {
                    return _isV3000Format;
                }
                set
                {
                    _isV3000Format = value;
                }
            }
            
        #endregion Members
        
		#region Constructors
        /// <summary>
        /// Reads the CHECK children of the widget's CHECKS node into the editor-wide CheckKindList
        /// and CheckKindDictonary. Both are built only while CheckKindList is still null, so later
        /// instances on the same editor reuse the first list.
        /// </summary>
        public RunChemCheckAction (GenericEditorModule editor, Widget w) : base (editor, w)
		{
            CheckTypeListChanged = true;
            Node checksNode = w.GetChild (XMLControls.CHECKS);
            if (checksNode != null)
            {
                ArrayList checksChildren = checksNode.GetChildrenOfType (XMLControls.CHECK);
                if (checksChildren != null && Editor.CheckKindList == null)
                {
                    Editor.CheckKindList = new ArrayList();
                    Editor.CheckKindDictonary = new Dictionary<string, CheckKind>();
                    foreach (Widget child in checksChildren)
                    {
                        string command = child.GetAttributeValue("command");
                        // Entries without a command are skipped.
                        if (command.Length > 0)
                        {
                            CheckKind checkKind = new CheckKind(command, child.GetAttributeValue("text"), child.GetAttributeValue("load"), child.GetAttributeValue("exec"), DrawUtil.StringToBoolean(child.GetAttributeValue("add")));
                            Editor.CheckKindList.Add(checkKind);
                            // A repeated command still goes into the list, but the dictionary
                            // keeps the first entry for that command.
                            if (!Editor.CheckKindDictonary.ContainsKey(command))
                            {
                                Editor.CheckKindDictonary.Add(command, checkKind);
                            }
                        }
                    }
                }
            }
        }
		#endregion Constructors

		#region Methods

        /// <summary>
        /// Opens the check dialog for a non-empty molecule. The current highlight is copied and
        /// taken off the molecule so that check results start from a plain display. The collection
        /// state is sampled here for the V3000 check.
        /// </summary>
        public override void ActionPerformed (object editor, System.EventArgs action)
		{
            if (Editor.Molecule.IsEmpty())
            {
                return;
            }
            Editor.CheckAbbreviationsAreValid(); // For preview window to work.
            if (Editor.Molecule.HasCollection)
            {
                StructureHasCollection = true;
            }
            else
            {
                StructureHasCollection = false;
            }
            RemoveCollectionOnCheck = false;
            HighlightInfo hiliteNode = Editor.Molecule.GetChild(HighlightInfo.OTYPE) as HighlightInfo;
            if (hiliteNode != null)
            {
                // Clones are kept because RemoveHighlight below takes these same objects out of
                // the live highlight node; an empty list is stored as null.
                originalHighlightedAtoms = hiliteNode.AtomCount > 0 ? hiliteNode.Atoms.Clone() as ArrayList : null;
                originalHighlightedBonds = hiliteNode.BondCount > 0 ? hiliteNode.Bonds.Clone() as ArrayList : null;
                RemoveHighlight(originalHighlightedAtoms);
                RemoveHighlight(originalHighlightedBonds);
            }
            else
            {
                originalHighlightedAtoms = null;
                originalHighlightedBonds = null;
            }
            // The dialog is built once, and FillSettings runs only at creation. Its events are
            // detached while it is set up and attached again after Show.
            if (runCheckDialog == null)
            {
                runCheckDialog = new RunChemCheckDialog();
                runCheckDialog.RemoveEvents();
                runCheckDialog.Owner = Editor.Integrator as Form;
                runCheckDialog.runChemCheckAction = this;
                runCheckDialog.FillSettings();
            }
            else if (runCheckDialog.Visible)
            {
                (Editor.Integrator as Form).Focus();
                // An already visible dialog is hidden and then shown again below, with the editor
                // form as owner.
                runCheckDialog.Hide();
            }
            runCheckDialog.Show(Editor.Integrator as Form);
            runCheckDialog.AddEvents();
        }
        /// <summary>
        /// Resets the pass so the next ValidateCheck starts at the first entry with no recorded
        /// problems, and unticks the persistent-collection box.
        /// </summary>
        internal void InitializeCheck()
        {
            this.problemFound = false;
            this.problemFoundInCurrentStep = false;
            this.currentStep = 0;
            runCheckDialog._persistentcheckBox.Checked = false;
        }
        /// <summary>
        /// Ends a check session: hides the dialog, clears check highlights, resets the highlight
        /// dot width and refreshes. With no active document it only hides the dialog and leaves all
        /// highlights as they are.
        /// </summary>
        internal void CloseDialog()
        {
            if (!IsValidTab())
            {
                runCheckDialog.Hide();
                return;
            }
            if (runCheckDialog != null)
            {
                
                (Editor.Integrator as Form).Focus();
                runCheckDialog.Hide();
            }
            // Removes the highlight left by the last failing check before the original highlight
            // is dealt with.
            if (highlightedObjects != null && highlightedObjects.Count > 0)
            {
                RemoveHighlight(highlightedObjects);
            }
            // Collection kept: the original highlight is added back. Collection removed: original
            // pen colors are cleared, and the molecule's HighlightInfo node plus any HighlightInfo
            // found as a parent of an original atom or bond are destroyed.
            if (!RemoveCollectionOnCheck)
            {
                if (originalHighlightedAtoms != null && originalHighlightedAtoms.Count > 0)
                {
                    AddHighlight(originalHighlightedAtoms);
                }
                if (originalHighlightedBonds != null && originalHighlightedBonds.Count > 0)
                {
                    AddHighlight(originalHighlightedBonds);
                }
            }
            else
            {
                //Re-color
                if (originalHighlightedAtoms != null)
                {
                    foreach (Atom atom in originalHighlightedAtoms)
                    {
                        atom.PenColor = Color.Empty;
                    }
                }
                if (originalHighlightedBonds != null)
                {
                    foreach (Bond bond in originalHighlightedBonds)
                    {
                        bond.PenColor = Color.Empty;
                    }
                }
                //remove hiliteNote on molecule if any.
                HighlightInfo hiliteNode = Editor.Molecule.GetChild(HighlightInfo.OTYPE) as HighlightInfo;
                if (hiliteNode != null)
                {
                    hiliteNode.Destroy();
                }

                if (originalHighlightedAtoms != null)
                {
                    foreach (Atom atom in originalHighlightedAtoms)
                    {
                        HighlightInfo parentHighligthNode = atom.GetParent(HighlightInfo.OTYPE) as HighlightInfo;
                        if (parentHighligthNode != null)
                        {
                            parentHighligthNode.Destroy();
                        }
                    }
                }
                if (originalHighlightedBonds != null)
                {
                    foreach (Bond bond in originalHighlightedBonds)
                    {
                        HighlightInfo parentHighligthNode = bond.GetParent(HighlightInfo.OTYPE) as HighlightInfo;
                        if (parentHighligthNode != null)
                        {
                            parentHighligthNode.Destroy();
                        }
                    }
                }
            }
            //reset Color
            if (originalHighlightedAtoms != null)
            {
                // AgeUp runs on every original atom and bond in both branches.
                foreach (Atom atom in originalHighlightedAtoms)
                {
                    atom.AgeUp();
                }
            }
            if (originalHighlightedBonds != null)
            {
                foreach (Bond bond in originalHighlightedBonds)
                {
                    bond.AgeUp();
                }
            }
            // Failing atom and bond checks raise the dot width to 0.1; it goes back to zero before
            // the final refresh.
            if (Editor.Renderer.Preferences.AtomHighlightDotWidth > 0.0)
            {
                Editor.Renderer.Preferences.AtomHighlightDotWidth = 0;
            }
            Editor.Renderer.Refresh();
        }
        /// <summary>
        /// Returns false, with a prompt in the dialog, only when a SandDockManager exists and has
        /// no active tabbed document; a null Editor or manager counts as valid.
        /// </summary>
        internal bool IsValidTab()
        {
            bool isValidTab = true;
            if (Editor != null && Editor.SandDockManager != null && Editor.SandDockManager.ActiveTabbedDocument == null)
            {
                runCheckDialog.ResultString = "Please Draw/Sketch structure on canvas.";
                isValidTab = false;
            }
            return isValidTab;
        }
        /// <summary>
        /// Destroys every DAT Sgroup whose field description is TEMPDATAFIELD, which undoes
        /// CreateTemporaryNumbering on the same molecule. Type and field are compared
        /// case-insensitively.
        /// </summary>
        private void RemoveTemporaryNumbering(Molecule mol)
        {
            ArrayList objList = mol.GetChildrenOfType(Sgroup.OTYPE);
            if (objList != null)
            {
                for (int i = objList.Count - 1; i >= 0; i--)
                {
                    Sgroup sgroup = objList[i] as Sgroup;
                    if (String.Compare(sgroup.Type, "DAT", true) == 0)
                    {
                        if (String.Compare(sgroup.FieldDescription, TEMPDATAFIELD, true) == 0)
                        {
                            sgroup.Destroy();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tags each child of the given type with a TEMPDATAFIELD DAT Sgroup whose text is the
        /// child's position in GetChildrenOfType. For three atoms the tags are "0", "1" and "2".
        /// Mapping results back relies on the editor molecule and the parsed result structure
        /// listing their objects in the same order.
        /// </summary>
        private void CreateTemporaryNumbering(Molecule mol, Nodes.NodeProperty type)
        {
            ArrayList objList = mol.GetChildrenOfType(type);
            if (objList != null && objList.Count > 0)
            {
                for (int i = 0; i < objList.Count; i++)
                {
                    ChemObject chemObj = objList[i] as ChemObject;
                    AddToData(chemObj, TEMPDATAFIELD, i.ToString(), mol);
                }
            }
        }

        /// <summary>
        /// Creates a DAT Sgroup on mol that carries fieldname and data at a default coordinate, and
        /// links it to chemObject.
        /// </summary>
        private void AddToData(ChemObject chemObject, string fieldname, string data, Molecule mol)
        {
            Sgroup sgroup = new Sgroup();
            mol.AddChild(sgroup);
            sgroup.Type = "DAT";
            sgroup.FieldDescription = fieldname;
            sgroup.DataText = data;
            sgroup.DataCoord = new CALSARIX.Draw.Utils.Point3d();
            // An Sgroup target gets the data Sgroup as its child. Any other object becomes a child
            // of the data Sgroup, which is how TransferHighlight later finds its tag through
            // GetParentsOfType.
            if (chemObject is Sgroup)
            {
                chemObject.AddChild(sgroup);
            }
            else
            {
                sgroup.AddChild(chemObject);
            }

        }
        /// <summary>
        /// Resumes after the step that just failed. problemFoundInCurrentStep stays set, so that
        /// failure counts toward problemFound.
        /// </summary>
        internal void ContinueCheck()
        {
            if (!IsValidTab())
                return;
            ValidateCheck();
        }

        /// <summary>
        /// Reruns the step that just failed against a fresh molfile snapshot.
        /// </summary>
        internal void ReValidateCheck()
        {
            if (!IsValidTab())
                return;
            // ValidateCheck left currentStep one past the failing entry, so stepping back runs the
            // same entry again. Example: entry 1 fails, currentStep is 2, and this sets it to 1.
            currentStep--;
            if (problemFoundInCurrentStep)
            {
                Editor.Renderer.Preferences.AtomHighlightDotWidth = 0;
            }
            problemFoundInCurrentStep = false;
            ValidateCheck();
        }

        /// <summary>
        /// Runs entries of currentLst from currentStep until one fails or the list ends. A failure
        /// writes the check's text and details to the dialog and returns with state kept for
        /// ContinueCheck or ReValidateCheck. Reaching the end reports "Check completed" if any step
        /// of the pass failed. Otherwise it shows a prompt when no included check ran in this call,
        /// or "Structure is Valid".
        /// </summary>
        internal void ValidateCheck()
        {
            if (currentLst == null || currentLst.Count == 0)
            {
                runCheckDialog.ResultString = "Please choose check(s) you want to run in Settings .";
                return;
            }
            bool result = true;
            string resultString = string.Empty;
            bool anyChecksPerformed = false;
            // A failure left by the previous call counts toward the pass result once the user
            // continues past it.
            problemFound = problemFound || problemFoundInCurrentStep;
            // The snapshot is taken fresh on each call, so edits made while the dialog waits on a
            // failure are checked.
            molfileString = Editor.MolfileString;

            // An empty molfile leaves the previous format flag unchanged.
            if (!string.IsNullOrEmpty(molfileString)) //To Determine ValidateCheck's molfileString is v3000 or V2000
            {
                if (molfileString.Contains("V3000"))
                {
                    IsV3000Format = true;
                }
                else
                {
                    IsV3000Format = false;
                }
            }
            // Clears the highlight from the previous failing step before anything else runs.
            if(highlightedObjects != null && highlightedObjects.Count > 0)
            {
                RemoveHighlight(highlightedObjects);
            }

            // Ends the whole pass before any check runs.
            if (Editor.Molecule.HasRgroup() && IsV3000Format)
            {
                runCheckDialog.CompleteCheck();
                runCheckDialog.ResultString = "Check does not support SCSR format with Rgroups.";
                runCheckDialog.Invalidate();
                return;
            }
            
            for (int i = currentStep; i < currentLst.Count; i++)
            {
                // Advanced before the check runs, so a return below leaves it at the next entry.
                currentStep++;
                // Drops the dot marking left by a failure in the preceding step.
                if (problemFoundInCurrentStep)
                {
                    Editor.Renderer.Preferences.AtomHighlightDotWidth = 0;
                }
                problemFoundInCurrentStep = false;
                CheckSettings checkSetting = currentLst[i] as CheckSettings;
                // A non-CheckSettings entry ends the call without a message.
                if (checkSetting == null)
                    return;
                if (checkSetting.Include)
                {
                    anyChecksPerformed = true;
                    switch (checkSetting.Command)
                    {
                        case "CHECK":
                            result = GeneralQueryCheck(out resultString, true, IsCheckQuery);
                            if (!IsCheckQuery)
                            {
                                checkSetting.Text = "Registration Check";
                            }
                            else
                            {
                                checkSetting.Text = "Query Check";
                            }
                            break;
                        case "VALENCECHECK":
                            checkSetting.Text = "Valence Check";
                            result = ValenceCheck(out resultString, true);
                            break;
                        case "ATOMOVERLAP":
                            checkSetting.Text = "Atoms are overlapped";
                            result = AtomOverlapCheck(out resultString, true);
                            break;
                        case "BONDOVERLAP":
                            checkSetting.Text = "Bonds are overlapped";
                            result = BondOverlapCheck(out resultString, true);
                            break;
                        case "V3000CHECK":
                            checkSetting.Text = "Structure needs V3000 molfile format";
                            result = V3000FormatCheck(out resultString, true);
                            break;
                        case "RXNWITHRGROUP":
                            result = CheckRxnWithRgroup(out resultString);
                            break;
                        // An unknown command leaves result true, because any earlier false has
                        // already returned.
                        default:
                            break;
                    }
                }
                else
                {
                    // Excluded entries always pass.
                    result = true;
                }
                // The first failing step stops the loop; the dialog shows the check's Text, a
                // blank line and then the details.
                if (!result)
                {
                    problemFoundInCurrentStep = true;
                    runCheckDialog.ResultString = checkSetting.Text + ":\n\n";
                    runCheckDialog.ResultString += resultString;
                    runCheckDialog.ProgressCheck();
                    // The persistent-collection box is offered only when the V3000 check fails on
                    // a structure whose collection is still kept.
                    if(checkSetting.Command.Equals("V3000CHECK") && StructureHasCollection && !RemoveCollectionOnCheck)
                    { 
                        runCheckDialog._persistentcheckBox.Visible = true;
                    }
                    runCheckDialog.Invalidate();
                    return;
                }
            }

            // Reached only when no step failed in this call.
            runCheckDialog.CompleteCheck();
            if (problemFound)
            {
                runCheckDialog.ResultString = "Check completed";
            }
            else if (!anyChecksPerformed)
            {
                WarnNoCheck();
                return;
            }
            else
            {
                runCheckDialog.ResultString = "Structure is Valid";
            }

            runCheckDialog.Invalidate();

        }

        /// <summary>
        /// Runs the CaldaDexAPIIO general check on the molfile snapshot as a query or registration
        /// check. It passes only when no detail lines come back, whatever the call returns, and any
        /// detail line fails it. An exception fails it, with the exception message as the result
        /// text.
        /// </summary>
        internal bool GeneralQueryCheck(out string resultString, bool ShowResult , bool IsCheckQuery)
        {
            bool result = false;
            string resMsg = string.Empty;
            resultString = string.Empty;
            string[] Details = null;
            try
            {
                result = CaldaDexAPIIO.GeneralQueryCheck(molfileString, Editor.Molecule.IsReaction(), IsCheckQuery, out Details);
                if (Details == null || Details.Length == 0)
                {
                    resultString = resMsg;
                    result = true;
                }
                else
                {
                    // For molecules with 3D features, one fixed message replaces the details.
                    if (Editor.Molecule.Has3dFeature())
                    {
                        resultString = "Check does not support 3D features";
                    }
                    else if (ShowResult)
                    {
                        // Numbers each formatted detail and separates them with blank lines;
                        // semicolons become commas followed by an indented line break. Example:
                        // "Error: bad charge (root)" and "Warning: a;b" give " 1) bad charge", a
                        // blank line, then " 2) a," with "b" on an indented next line.
                        int errCnt = 0;
                        foreach (string theDetail in Details)
                        {
                            string Details1 = GetFormatedresult(theDetail);
                            Details1 = Details1.Replace(";", ",\n      ");
                            errCnt = errCnt + 1;
                            if (errCnt == 1)
                            {
                                resultString = " " + errCnt + ") " + Details1.Trim();
                            }
                            else
                            {
                                resultString = resultString + "\n\n";
                                resultString = resultString + " " + errCnt + ") " + Details1.Trim();
                            }
                        }
                    }
                    result = false;
                }
            }
            catch (Exception ex)
            {
                resultString = ex.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Counts atoms over their valence with CaldaDexAPIIO; an empty molecule passes without a
        /// call. The leading number of the message decides failure, and when it is positive and
        /// ShowResult is set, the offending atoms are highlighted. Exceptions are shown in a
        /// message box, and result keeps the value it had at that point.
        /// </summary>
        internal bool ValenceCheck(out string resultString, bool ShowResult)
        {
            bool result = true;
            string resMsg = string.Empty;
            string atomsOverlap = string.Empty;
            resultString = string.Empty;
            if (Editor.Molecule.IsEmpty())
            {
                return result;
            }
            try
            {
                result = CaldaDexAPIIO.CheckforBadValence(molfileString, Editor.Molecule.IsReaction(), out resMsg, out atomsOverlap);
                if (!String.IsNullOrEmpty(resMsg))
                {
                    // Only the text before the first space is parsed, so "3 atoms ..." yields 3
                    // and gives "Valence exceeded at 3 atom(s).". If parsing fails or gives zero,
                    // the API's own result stands.
                    resMsg = resMsg.Substring(0, resMsg.IndexOf(" "));
                    int invalidAtomsCount = 0;

                    if (Int32.TryParse(resMsg, out invalidAtomsCount) && invalidAtomsCount > 0)
                    {
                        resultString = "Valence exceeded at " + invalidAtomsCount + " atom(s).";
                        if (ShowResult)
                        {
                            // The editor atoms are numbered first because HighlightObjects matches
                            // the returned structure against these tags; the tags are removed
                            // right after.
                            CreateTemporaryNumbering(Editor.Molecule, Atom.OTYPE);
                            highlightedObjects = HighlightObjects(atomsOverlap, Atom.OTYPE);
                            RemoveTemporaryNumbering(Editor.Molecule);
                            // The enlarged dot marking stays until the next step or CloseDialog
                            // sets it back to zero.
                            Editor.Renderer.Preferences.AtomHighlightDotWidth = 0.1;
                        }
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Run Chem Check - Valence Check", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return result;
        }

        /// <summary>
        /// Fails only when ShowResult is set and CaldaDexAPIIO reports overlapping atoms, so with
        /// ShowResult false it passes. The count is the length of the returned index array, and the
        /// returned structure string drives the highlight.
        /// </summary>
        internal bool AtomOverlapCheck(out string resultString, bool ShowResult)
        {
            bool result = true;
            int[] overlapAtoms = null;
            resultString = string.Empty;
            string atomsOverlap = string.Empty;
            try
            {
                overlapAtoms = CaldaDexAPIIO.AtomOverlapCheck(molfileString, Editor.Molecule.IsReaction(), out atomsOverlap);
                if (ShowResult && overlapAtoms != null && overlapAtoms.Length != 0)
                {
                    result = false;
                    resultString = "Overlapping at " + overlapAtoms.Length.ToString() + " atom(s).";
                    CreateTemporaryNumbering(Editor.Molecule, Atom.OTYPE);
                    highlightedObjects = HighlightObjects(atomsOverlap, Atom.OTYPE);
                    RemoveTemporaryNumbering(Editor.Molecule);
                    Editor.Renderer.Preferences.AtomHighlightDotWidth = 0.1;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Run Chem Check - Atom Overlap Check", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return result;
        }

        /// <summary>
        /// Bond counterpart of AtomOverlapCheck, following the same pass and fail rules, with bonds
        /// numbered and highlighted.
        /// </summary>
        internal bool BondOverlapCheck(out string resultString, bool ShowResult)
        {
            bool result = true;
            int[] overlapBonds = null;
            string atomsOverlap = string.Empty;
            resultString = string.Empty;
            // Three-dimensional structures skip the bond overlap check and pass.
            if (Editor.Molecule.IsThreeDStructure)
            {
                resultString = string.Empty;
                return result;
            }
            try
            {
                overlapBonds = CaldaDexAPIIO.BondOverlapCheck(molfileString, Editor.Molecule.IsReaction(), out atomsOverlap);
                if (ShowResult && overlapBonds != null && overlapBonds.Length != 0)
                {
                    result = false;
                    resultString = "Overlapping at " + overlapBonds.Length.ToString() + " bond(s).";
                    CreateTemporaryNumbering(Editor.Molecule, Bond.OTYPE);
                    highlightedObjects = HighlightObjects(atomsOverlap, Bond.OTYPE);
                    RemoveTemporaryNumbering(Editor.Molecule);
                    Editor.Renderer.Preferences.AtomHighlightDotWidth = 0.1;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Run Chem Check - Bond Overlap Check ", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return result;
        }

        /// <summary>
        /// Passes only when the API returns no message and the collection is absent or being
        /// removed; the boolean the API returns is overwritten in both branches. Otherwise the API
        /// text is discarded and rebuilt from the molecule's own flags.
        /// </summary>
        internal bool V3000FormatCheck(out string resultString, bool ShowResult)
        {
            bool result = false;
            string resMsg = string.Empty;
            resultString = string.Empty;
            try
            {
                result = CaldaDexAPIIO.V3000FormatCheck(molfileString, Editor.Molecule.IsReaction(), out resultString);
                if ((!StructureHasCollection || RemoveCollectionOnCheck) && string.IsNullOrEmpty(resultString))
                {
                    result = true;
                }
                else
                {
                    // With ShowResult, each applicable reason gets its own line, so a kept
                    // collection plus Or/Mixed stereo gives two lines. If none of the three flags
                    // holds, the text stays empty.
                    resultString = string.Empty;
                    if (ShowResult)
                    {
                        if (StructureHasCollection && !RemoveCollectionOnCheck)
                        {
                            resultString += "Structure has persistent collection\n" ;
                        }
                        if (Editor.Molecule.HasV3000Stereo)
                        {
                            resultString += "Structure has V3000 specific stereochemistry - Or/Mixed\n";
                        }

                        if(Editor.Molecule.HasV3000ItemNumber)
                        {
                            resultString += "Structure has more than 999 atoms or bonds or sgroups\n";
                        }
                    }
                    else
                    {
                        resultString = "Structure has V3000-specific features";
                    }
                    result = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Run Chem Check - BondOverlapCheck ", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return result;
        }

        /// <summary>
        /// Fails for a reaction that has Rgroups; this step keeps the display Text it was given.
        /// </summary>
        internal bool CheckRxnWithRgroup(out string resultString)
        {
            if (Editor.Molecule.IsReaction() && Editor.Molecule.HasRgroup())
            {
                resultString = "This reaction has Rgroup definition";
                return false;
            }
            else
            {
                resultString = String.Empty;
                return true;
            }
        }

        /// <summary>
        /// Parses the structure string returned by a check and numbers its objects of the given
        /// type the same way as the editor molecule. It then maps the ones under its HighlightInfo
        /// node back to the editor. Returns null when the parsed structure has no highlight node or
        /// no objects of that type in it.
        /// </summary>
        private ArrayList HighlightObjects(string molString, NodeProperty type)
        {
            Molecule molecule = Editor.MolIO.ReadMoleculeFromString(molString);
            // These tags stay on the parsed molecule, which is local to this call.
            CreateTemporaryNumbering(molecule, type);
            HighlightInfo hiliteNode = molecule.GetChild(HighlightInfo.OTYPE) as HighlightInfo;
            if (hiliteNode != null)
            {
                ArrayList InvalidAtomsList = hiliteNode.GetChildrenOfType(type);
                if (InvalidAtomsList != null && InvalidAtomsList.Count > 0)
                {
                    return TransferHighlight(InvalidAtomsList, type);
                }
            }
            return null;
        }

        /// <summary>
        /// For each flagged object, finds its TEMPDATAFIELD parent Sgroup and the editor object
        /// carrying the same tag, collects those, and adds them to the molecule's highlight.
        /// Objects without a matching tag are skipped, so the returned list may be empty.
        /// </summary>
        private ArrayList TransferHighlight(ArrayList objList, NodeProperty type)
        {
            ArrayList highlightedList = new ArrayList();
            foreach (ChemObject chemObj in objList)
            {
                ArrayList parents = chemObj.GetParentsOfType(Sgroup.OTYPE);
                if (parents != null)
                {
                    foreach (Sgroup sgroup in parents)
                    {
                        if (String.Compare(sgroup.Type, "DAT", true) == 0)
                        {
                            if (String.Compare(sgroup.FieldDescription, TEMPDATAFIELD, true) == 0)
                            {
                                // The tag text is the object's index, so "4" finds the editor
                                // object tagged "4".
                                ChemObject chemObject = FindCurrentObject(Editor.Molecule, sgroup.DataText,type);
                                if (chemObject != null)
                                {
                                    highlightedList.Add(chemObject);
                                }
                            }
                        }
                    }
                }
            }
            if (highlightedList.Count > 0)
                AddHighlight(highlightedList);
            return highlightedList;
        }

        /// <summary>
        /// Returns the child of the given type under the first TEMPDATAFIELD DAT Sgroup whose text
        /// equals dataText ignoring case, or null.
        /// </summary>
        private ChemObject FindCurrentObject(Molecule molecule, string dataText, NodeProperty type)
        {
            ArrayList objList = molecule.GetChildrenOfType(Sgroup.OTYPE);
            foreach (Sgroup sgroup in objList)
            {
                if (String.Compare(sgroup.Type, "DAT", true) == 0)
                    if (String.Compare(sgroup.FieldDescription, TEMPDATAFIELD, true) == 0
                        && String.Compare(sgroup.DataText, dataText, true) == 0)
                        return sgroup.GetChild(type) as ChemObject;
            }
            return null;
        }

        /// <summary>
        /// Strips the "Error:" prefix and any "(root)" marker, or the "Warning:" prefix; other
        /// lines pass unchanged. A line that starts with "Warning" but lacks "Warning:" yields an
        /// empty string.
        /// </summary>
        private string GetFormatedresult(string resMsg)
        {
            string result = string.Empty;
            if (resMsg.StartsWith("Error"))
            {
                result = resMsg.Replace("Error:", "");
                if (result.Contains("(root)"))
                {
                    result = result.Replace("(root)", "");
                }
            }
            else if (resMsg.StartsWith("Warning"))
            {
                if (resMsg.Contains("Warning:"))
                {
                    result = resMsg.Replace("Warning:", "");
                }
            }
            else
            {
                result = resMsg;
            }
            return result;
        }

        /// <summary>
        /// Takes each object out of the molecule's HighlightInfo node; it does nothing when the
        /// list is empty or the molecule has no such node.
        /// </summary>
        private void RemoveHighlight(ArrayList objectList)
        {
            if (objectList == null || objectList.Count <= 0)
            {
                return;
            }
            HighlightInfo hiliteNode = Editor.Molecule.GetChild(HighlightInfo.OTYPE) as HighlightInfo;
            if (hiliteNode != null)
            {
                for (int i = objectList.Count - 1; i >= 0; i--)
                {
                    ChemObject chemObject = objectList[i] as ChemObject;
                    hiliteNode.RemoveChild(chemObject);
                }
            }
        }

        /// <summary>
        /// Used when a pass reaches the end without having run any included check in this call.
        /// </summary>
        private void WarnNoCheck()
        {
            runCheckDialog.ResultString = "Please choose check(s) you want to run in Settings tab.";
            runCheckDialog.Invalidate();
        }

        /// <summary>
        /// Adds each object to the molecule's HighlightInfo node, first creating and attaching the
        /// node if the molecule has none.
        /// </summary>
        private void AddHighlight(ArrayList objectList)
        {
            if (objectList == null || objectList.Count <= 0)
            {
                return;
            }
            HighlightInfo hiliteNode = Editor.Molecule.GetChild(HighlightInfo.OTYPE) as HighlightInfo;
            if (hiliteNode == null)
            {
                hiliteNode = new HighlightInfo();
                Editor.Molecule.AddChild(hiliteNode);
            }
            for (int i = objectList.Count - 1; i >= 0; i--)
            {
                ChemObject chemObject = objectList[i] as ChemObject;
                hiliteNode.AddChild(chemObject);
            }
        }

        #endregion Methods
	}
}
