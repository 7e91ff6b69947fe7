/*
 * Implements the editor's atom drawing tool. A release on empty canvas, or on the object held in
 * pickedAtom, runs CreateOrUpdateAtom. That method adds or relabels an atom from the atom tool
 * strip's selected text. When the text is not a valid element or atom list, it falls back to a
 * stored template and then to a bare abbreviation label. InterpreteAtomProperties parses the text
 * into shared isotope, charge, radical and hydrogen fields, which AddAtom, UpdateAtom and
 * UpdateAtoms read straight after parsing. Event handlers pass their target to the editing code
 * through pressed, pickedAbbrev, currentatom and currentPos, and pressing an R-group adds a new
 * member fragment.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;


using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Utils;
using Preferences = CALSARIX.Draw.Renderer.Preferences;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class NewAtomTool : AtomAddingTool
    {
        /// <summary>
        /// Undo-block titles used by the editing methods below: strUndoAtomNameChange for
        /// relabelling in UpdateAtom and UpdateAtoms, strUndoNewAtomInsert for AddAtom,
        /// strUndoNewAbbrev for both CreateAbbrev overloads and strUndoAddTemplate for AddTemplate.
        /// </summary>
        readonly string strUndoAtomNameChange = "change atom type";
        readonly string strUndoNewAtomInsert = "insert atom";
		readonly string strUndoNewAbbrev = "add new abbreviation";
        readonly string strUndoAddTemplate = "add template";

        /// <summary>
        /// Set by either MousePressed overload and cleared by the matching release, so a release
        /// that arrives without a press handled by this tool does nothing.
        /// </summary>
        private bool pressed;
        /// <summary>
        /// When true, Init and CleanUp may reinitialise the atom tool strip. It is set to false
        /// around each such reset, so a reentrant Init or CleanUp during the reset skips the reset
        /// branch. ResetDuringInit can also set it from outside.
        /// </summary>
        private bool resetAtom = true;
        /// <summary>
        /// Filled lazily by InitTemplateStore from Editor.TemplateStore the first time typed text
        /// has to be looked up as a template.
        /// </summary>
        internal TemplateStore templateStore = null;

        /// <summary>
        /// Superatom abbreviation picked by the last object release. The relabelling and
        /// abbreviation methods convert it into a plain atom before editing and then set it back to
        /// null. Every press clears it.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private Sgroup pickedAbbrev = null;
        /// <summary>
        /// Atom under the pointer at the last object press. Drag handling compares later atoms with
        /// it to find a bond that starts at the pressed atom.
        /// </summary>
        private Atom TracepickedAtom;

        /// <summary>
        /// Object kinds this tool handles, as returned by HandledObjectTypes: atoms, Sgroups and
        /// R-groups.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.NoChange)]
        public Nodes.NodeProperty[] toolObjectTypes =
            new Nodes.NodeProperty[] { Atom.OTYPE, Sgroup.OTYPE, Rgroup.OTYPE };

        /// <summary>
        /// Object-space point of the last release on empty canvas. CreateOrUpdateAtom and
        /// Apply_Click place a new atom or abbreviation here.
        /// </summary>
        private Point3d currentPos;
        /// <summary>
        /// Atom that the next CreateOrUpdateAtom or Apply_Click relabels. When it is null and no
        /// abbreviation is picked, a new item is placed at currentPos instead.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private Atom currentatom = null;

        internal bool ResetAtom { get => resetAtom; set => resetAtom = value; }

        public NewAtomTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        /// <summary>
        /// Lets an outside caller switch the tool-strip reset in Init and CleanUp on or off before
        /// the tool is initialised.
        /// </summary>
        internal override void ResetDuringInit(bool b)
        {
         
            ResetAtom = b;

        }
        /// <summary>
        /// Makes sure the atom tool strip is showing and optionally resets it, then runs the base
        /// initialisation and returns its result.
        /// </summary>
        public override bool Init()
        {
            if (!Editor.AtomToolStrip.Visible)
            {
                Editor.AtomToolStrip.Show();
            }
            
            // resetAtom is dropped to false for the duration of the strip reset, so if the strip's
            // Init calls back into this tool the reset is not started again. It is restored to
            // true afterwards.
            if (resetAtom == true)
            {
                resetAtom = false;
                Editor.AtomToolStrip.Init();
                resetAtom = true;
            }
            return base.Init();
        }

        /// <summary>
        /// Re-initialising is the same as initialising: the strip is shown and reset again under
        /// the same resetAtom rule.
        /// </summary>
        public override bool ReInit()
        {
            return Init();
        }

        /// <summary>
        /// Runs base cleanup first. It then resets the atom tool strip on exit only when the editor
        /// preference asks for it and resetAtom is true, using the same temporary false guard as
        /// Init.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            if (Editor.prefs.AutoResetAtomToolStripToCOnToolExit && resetAtom == true)
            {
                resetAtom = false;
                Editor.AtomToolStrip.Init();
                resetAtom = true;
            }
            
        }

        /// <summary>
        /// Arrow-key moves handled by Editor.MoveWithArrowKey take precedence. Because ||
        /// short-circuits, the base handler only sees the key when that call returns false.
        /// </summary>
        public override bool KeyDown(KeyEventArgs ev, Canvas canvas)
        {
            return Editor.MoveWithArrowKey(ev, canvas) || base.KeyDown(ev, canvas);
        }

        /// <summary>
        /// Routes a key press on an object to the canvas overload when the object has a canvas, so
        /// arrow keys behave the same over objects. Otherwise the base object handler runs.
        /// </summary>
        public override bool KeyDown(KeyEventArgs ev, CanvasObject canvasObj)
        {
            Canvas canvas = canvasObj.TheCanvas;
            if (canvas != null)
                return KeyDown(ev, canvas);

            return base.KeyDown(ev, canvasObj);
        }

        /// <summary>
        /// A press on empty canvas marks the press, forgets any picked abbreviation and clears the
        /// selection, so the following release adds a fresh item at the release point.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, Canvas canvas)
        {
            pressed = true;
            pickedAbbrev = null;
            Editor.UnselectAll();
            canvas.Refresh();

            return base.MousePressed(e, canvas);
        }

        /// <summary>
        /// Restores the tracing bond state during a drag over empty canvas.
        /// </summary>
        public override bool MouseDragged(MouseEventArgs e, Canvas canvas)
        {
            bool tracing1 = Editor.RestoreTracingBond();

            bool retVal = base.MouseDragged(e, canvas);
            // The restore result and the base result are both computed before this line, and |
            // reports true if either is true.
            return tracing1 | retVal;
        }

        /// <summary>
        /// While dragging over an object, restores the tracing bond. When the pointer is over a
        /// different atom that is bonded to the atom pressed at the start, it also passes both
        /// atoms to Editor.ChangeTracingBond.
        /// </summary>
        public override bool MouseDragged(MouseEventArgs e, CanvasObject o)
        {
            bool tracing1 = Editor.RestoreTracingBond();

            bool tracing2 = false;
            if (o.RenderedObject is Atom && o.RenderedObject != TracepickedAtom)
            {
                Atom a = (Atom)o.RenderedObject;
                if (a != TracepickedAtom && a.HasBondToAtom(TracepickedAtom))
                {
                    tracing2 = true;
                    Editor.ChangeTracingBond(a, TracepickedAtom);
                }
            }
            bool retVal = base.MouseDragged(e, o);

            // All three values are already computed, so the non-short-circuit | just reports true
            // if any step handled the drag.
            return tracing1 | tracing2 | retVal;
        }

        /// <summary>
        /// A press on an object records the pressed atom for bond tracing and clears the selection.
        /// For a non-right click on an R-group, it also adds a new R-group member built from the
        /// tool strip's selected symbol.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, CanvasObject o)
        {
            // if we get a mouse down event, then clear the moused over atom..
            Editor.ClearTracingBond();

            // Only atoms replace TracepickedAtom; a press on an Sgroup or R-group leaves the
            // previous value in place.
            if (o.RenderedObject is Atom)
            {
                TracepickedAtom = o.RenderedObject as Atom;
            }
            pressed = true;
            pickedAbbrev = null;
            Canvas canvas = o.TheCanvas;
            Editor.UnselectAll();


            // Right clicks on an R-group skip member creation and drop to the generic handling
            // below.
            if (o.RenderedObject is Rgroup && e.Button != MouseButtons.Right)
            {
                Rgroup rgroup = (Rgroup)o.RenderedObject;
                string symbol = Editor.AtomToolStrip.selectedButton.Symbol;
                // The selected button's symbol must be an element symbol the periodic table knows.
                // Typed extras such as charge or hydrogen count are not parsed on this path.
                int atype = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(symbol);
                // An unknown symbol falls through to the base handling without adding an atom.
                if (atype == -1) return base.MousePressed(e, o);
                // The new atom, its attachment points, its arrangement and its R-group membership
                // are recorded as one undo step.
                Editor.BeginUndoBlock("Add rgroup member");
                // The atom is created at the origin. Its final place comes from
                // ArrangeFragmentInRgroup when an RGroupTool exists.
                Atom a = Atom.AddAtom(this.Editor.Molecule, null, new Point3d());
                a.SetProperty(Atom.NAME, symbol);
                a.SetProperty(Atom.TYPE, atype);
             
                // The new atom's parent Fragment is what becomes the R-group member. It receives
                // as many attachment points as the R-group has attachments, tied to the new atom.
                Fragment frag = a.GetParent(Fragment.OTYPE) as Fragment;
                Rgroup.AddAttachmentPointsToFrag(frag, rgroup.AttachmentCount, a);
                // arrange the fragment structure in relation to the rgroup.
                RGroupTool rtool = Editor.GetTool(typeof(RGroupTool)) as RGroupTool;
                // Without an RGroupTool in the editor, the fragment is still added to the R-group
                // and simply stays where it was created.
                if (rtool != null)
                    rtool.ArrangeFragmentInRgroup(frag, rgroup);
                Rgroup.AddFragmentToRgroup(rgroup, frag);
              
                Editor.EndUndoBlock();
                canvas.Refresh();
                // The base press handler still runs after the undo block, but its result is
                // ignored and the press is reported as handled.
                base.MousePressed(e, o);
                return true;
            }
            // Presses on atoms, Sgroups, or R-groups with the right button only refresh and defer
            // to the base handler.
            canvas.Refresh();

            return base.MousePressed(e, o);
        }

        /// <summary>
        /// A release on empty canvas clears the tracing bond. For a press this tool saw with a
        /// non-right button, it places a new atom, template or abbreviation at the release point
        /// via CreateOrUpdateAtom.
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
        {
            Editor.ClearTracingBond();

            if (!pressed)
                return false;

            // pressed is cleared before the button test, so a right-button press is consumed
            // without creating anything.
            pressed = false;

            if (e.Button != MouseButtons.Right)
            {
                // arrow keys/shifting
                MoleculeRenderer renderer = (MoleculeRenderer)canvas;
                // Screen coordinates are converted to object space with the canvas mapping.
                // currentatom is cleared so CreateOrUpdateAtom takes its add-at-position path.
                this.currentPos = new Point3d(canvas.objectx(e.X), canvas.objecty(e.Y));
                currentatom = null;

                // if this is a control click, then change the atom symbol.
                if ((Control.ModifierKeys & Keys.Control) != 0 &&
                    Editor.AtomToolStrip.selectedButton.Symbol != null &&
                    Editor.AtomToolStrip.selectedButton.Symbol.Length > 0)
                {
                    // Control releases and plain releases both end in the same CreateOrUpdateAtom
                    // call and report true.
                    CreateOrUpdateAtom();
                    return true;
                }

                CreateOrUpdateAtom();
            }
            return true;
        }

        /// <summary>
        /// A release on an object only acts when this tool saw the press and the released object is
        /// the one held in pickedAtom. It then relabels that atom, or the abbreviation, with the
        /// tool strip's symbol.
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject)
        {
            Editor.ClearTracingBond();

            bool retVal = false;
            if (pressed && canvasObject != null && pickedAtom == canvasObject.RenderedObject)
            {
                // Reagent fragments are left alone: false is returned before pressed is cleared.
                if (Editor.CheckForReagentFragment(pickedAtom))
                {
                    return false;
                }

                // arrow keys/shifting
                pressed = false;

                // Right-button releases clear pressed but change nothing and return false.
                if (e.Button != MouseButtons.Right)
                {
                    Canvas canvas = canvasObject.TheCanvas;
                    MoleculeRenderer renderer = (MoleculeRenderer)canvas;

                    // GetRenderedAtom yields the atom behind the object. A null result sends the
                    // code to the Sgroup check.
                    Atom a = canvasObject.GetRenderedAtom();
                    if (a == null)
                    {
                        // When the object is not an atom, only a superatom-style Sgroup qualifies.
                        // Sequence abbreviations and leaving groups are excluded, matching the
                        // filter in ObjectEntered.
                        Sgroup b = canvasObject.GetRenderedSgroup();
                        if (b != null && !b.IsSequenceAbbreviation() && !b.IsLeavingGroup())
                        {
                            pickedAbbrev = b;
                        }
                    }
                    // currentatom takes the rendered atom, which is null when an abbreviation was
                    // picked; CreateOrUpdateAtom then works from pickedAbbrev. Control and plain
                    // releases take the same path.
                    if (a != null || pickedAbbrev != null)
                    {
                        // if this is a control click, then change the atom symbol.
                        if ((Control.ModifierKeys & Keys.Control) != 0)
                        {
                            currentatom = a;
                            CreateOrUpdateAtom();
                            retVal = true;
                            return retVal;
                        }

                        currentatom = a;
                        CreateOrUpdateAtom();
                        retVal = true;
                        return retVal;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Shorthand for the label including the implicit hydrogen suffix.
        /// </summary>
        private string GetAtomSymbol(Atom atom)
        {
            return GetAtomSymbol(atom, true);
        }

        /// <summary>
        /// Builds the text label an atom shows: mass-number prefix, element or atom-list label,
        /// optional H count, charge and radical marks. CreateOrUpdateAtom compares it
        /// case-insensitively with the typed symbol, so typing 'oh' on an atom labelled 'OH'
        /// changes nothing.
        /// </summary>
        private string GetAtomSymbol(Atom atom, bool includeHydrogens)
        {
            // create the atom string
            string symbol;
            // Atoms that carry an atom list show the list label instead of their name.
            string atomname = atom.Name;

            // check for atom list
            if (atom.AtomNameList != null)
                atomname = atom.AtomListLabel;

            // get special marking
            if (atom.Isotope != 0)
            {
                int isotope = atom.Isotope;
                int mass;
                // Isotope values 100 and 200 print the plain computed mass for the type; any other
                // nonzero value is added to it. For example, a computed mass of 12 with Isotope 1
                // gives the prefix '13'.
                if (isotope == 100 || isotope == 200)
                {
                    mass = this.Editor.EditorModulePtable.InstanceAtomTypeCalcMass(atom.Type);
                    symbol = mass.ToString();
                }
                else
                {
                    mass = isotope + this.Editor.EditorModulePtable.InstanceAtomTypeCalcMass(atom.Type);
                    symbol = mass.ToString();
                }

                // The mass number goes before the name, so '13' and 'C' give '13C'.
                symbol += atomname;
            }
            else
            {
                symbol = atomname;
            }

            // add the hydrogens
            if (includeHydrogens)
            {
                // Implicit hydrogens are shown only when NeedsHydrogenLabel allows it. One
                // hydrogen adds 'H' and more add the count as well, so 3 gives 'H3'.
                int hnum = atom.ImplicitHydrogenCount;
                if (hnum > 0 && NeedsHydrogenLabel(atom))
                {
                    symbol += 'H';
                    if (hnum > 1) // H3
                        symbol += hnum;
                }
            }

            // add the charge
            if (atom.Charge != 0)
            {
                // The charge magnitude is written only when it is above 1, followed by the sign.
                // So -1 gives '-', +2 gives '2+', and an 'O' with charge -2 reads 'O2-'.
                int charge = atom.Charge;
                if (atom.Charge > 1 || atom.Charge < -1)
                    symbol += System.Math.Abs(atom.Charge);
                if (atom.Charge > 0)
                    symbol += '+';
                else
                    symbol += '-';
            }
            // add the radical

            if (atom.Radical != 0)
            {
                // Radical marks depend on the renderer mode. In Ixlarix mode, diradicals and
                // triplet diradicals append '2.' and monoradicals append '1.'. Otherwise a
                // diradical appends ':', a monoradical '.', a triplet '^^', and any other value
                // ':'.
                if (Editor.Renderer.Mode == Preferences.ApplicationMode.Ixlarix)
                {
                    int rad = atom.Radical;
                    switch (rad)
                    {
                        case Atom.DIRADICAL:
                        case Atom.TRIPLETDIRADICAL:
                            symbol += "2.";
                            break;

                        case Atom.MONORADICAL:
                            symbol += "1.";
                            break;

                        default:
                            symbol += string.Empty + (radical - 1) + '.';
                            break;
                    }
                }
                else
                {
                    int rad = atom.Radical;
                    switch (rad)
                    {
                        case Atom.DIRADICAL:
                            symbol += ':';
                            break;

                        case Atom.MONORADICAL:
                            symbol += '.';
                            break;

                        case Atom.TRIPLETDIRADICAL:
                            symbol += "^^";
                            break;

                        default:
                            symbol += ':';
                            break;
                    }
                }
            }


            return symbol;
        }

        /// <summary>
        /// Decides whether the H count is shown. An explicit HydrogenCount always shows it. Atoms
        /// whose display is OFF defer to the renderer preference: All shows every atom, bit 1 shows
        /// non-carbon atoms (type not 6) and bit 2 shows atoms with fewer than two bonds. Otherwise
        /// the atom's own setting applies: ALL always, HETERO for non-carbons, HETEROTERMINAL for
        /// non-carbons or terminal atoms.
        /// </summary>
        private bool NeedsHydrogenLabel(Atom a)
        {
            bool retVal = false;
            if (a.HydrogenCount != 0)
                // hydrogen count, then definitely display it
                retVal = true;
            else
            if (a.DisplayHydrogens == Atom.HDisplayEnum.OFF)
            {
                // default, then it must be set on the level of the editor.
                if (Editor.Renderer.prefs.HydrogenDisplayMode == Preferences.HydrogenDisplayMode.All)
                    retVal = true;
                else
                // first bit: non carbon atom
                // second bit: terminal atom
                if ((((int)Editor.Renderer.prefs.HydrogenDisplayMode & 1) == 1 && (a.Type != 6))
                    || (((int)Editor.Renderer.prefs.HydrogenDisplayMode & 2) == 2 && (a.BondCount < 2)))
                {
                    // For example, with only bit 2 set, a carbon with one bond qualifies and a
                    // carbon with two bonds does not. With only bit 1 set, a carbon never
                    // qualifies here.
                    retVal = true;
                }
            }
            else
            // which hydrogens to display is set at the atom level
            if (a.DisplayHydrogens == Atom.HDisplayEnum.ALL ||
                ((a.DisplayHydrogens == Atom.HDisplayEnum.HETERO || a.DisplayHydrogens == Atom.HDisplayEnum.HETEROTERMINAL) && a.Type != 6) ||
                (a.DisplayHydrogens == Atom.HDisplayEnum.HETEROTERMINAL && a.BondCount < 2))
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Replaces a collapsed abbreviation with one new type 6 atom at the abbreviation's centre.
        /// The atom joins the abbreviation's molecule and fragment, and each bond under the
        /// abbreviation is recreated between its outside atom and the new atom. The abbreviation is
        /// then destroyed. Callers run this inside their own undo block and then null pickedAbbrev.
        /// </summary>
        private Atom ConvertAbbreviationIntoAtom(Sgroup abbrev)
        {
            Atom atom = new Atom(Editor);
            atom.Type = 6;

            Molecule molecule = (Molecule)abbrev.GetParent(Molecule.OTYPE);
            if (molecule != null)
            {
                molecule.AddChild(atom);
            }

            Fragment fragment = (Fragment)abbrev.GetParent(Fragment.OTYPE);
            if (fragment != null)
            {
                fragment.AddChild(atom);
            }

            // move bonds.
            ArrayList abbrevBonds = abbrev.GetChildrenOfType(Bond.OTYPE);
            if (abbrevBonds != null)
            {
                // For each bond, the end lying inside the abbreviation is swapped for the new
                // atom, while the outside atom keeps its place (index 0 or 1) in the new bond.
                foreach (Bond bond in abbrevBonds)
                {
                    Atom abbrevAtom;
                    Bond addedBond;
                    if (bond.GetAtom(0).HasParent(abbrev))
                    {
                        abbrevAtom = bond.GetAtom(1);
                        addedBond = Edit.AddBond(molecule, atom, abbrevAtom, bond.Order);
                    }
                    else
                    {
                        abbrevAtom = bond.GetAtom(0);
                        addedBond = Edit.AddBond(molecule, abbrevAtom, atom, bond.Order);
                    }
                    // The new bond takes over the old bond's properties and its membership in
                    // every other Sgroup. The abbreviation itself is skipped, since it is
                    // destroyed below.
                    addedBond.CopyProperties(bond);
                    ArrayList sgroups = bond.GetParentsOfType(Sgroup.OTYPE);
                    if (sgroups != null)
                    {
                        foreach (Sgroup sgroup in sgroups)
                        {
                            if (sgroup != abbrev)
                                sgroup.AddChild(addedBond);
                        }
                    }
                }
            }

            // The centre is read before the abbreviation is destroyed.
            Point3d pos = abbrev.GetCenterPosition();
            atom.Xyz = pos;

            // free the abbreviation..
            abbrev.Destroy();

            return atom;
        }

        /// <summary>
        /// Applies the tool strip's selected symbol at the current target. With an atom or picked
        /// abbreviation it relabels, trying UpdateAtom, then a stored template via UpdateToAbbrev,
        /// then a new abbreviation label via CreateAbbrev. With neither, it adds, trying AddAtom,
        /// then a template via AddAbbrev, then CreateAbbrev at currentPos. Rings are then
        /// re-perceived, the view refreshed, and the new item optionally selected.
        /// </summary>
        private void CreateOrUpdateAtom()
        {
            MoleculeRenderer renderer = (MoleculeRenderer)TheCanvas;
            Atom a = null;

            string symbol = Editor.AtomToolStrip.selectedButton.Symbol;
            Sgroup sg = null;
            // We are already over an atom so an update is requested.
            if (currentatom != null || pickedAbbrev != null)
            {
                // Typing the label the target already shows does nothing. Atoms compare
                // case-insensitively against GetAtomSymbol, while abbreviations compare their text
                // exactly, so 'cooh' on a 'COOH' abbreviation still proceeds.
                if (currentatom != null && GetAtomSymbol(currentatom).ToUpper().Equals(symbol.ToUpper()) ||
                    pickedAbbrev != null && pickedAbbrev.Text.Equals(symbol))
                {
                    // nothing to be done
                    return;
                }

                // change the atom name
                if (!UpdateAtom(currentatom, symbol))
                {
                    // UpdateAtom returns false on text that is neither a valid element
                    // specification nor an atom list, or that fails a check such as a hydrogen
                    // count not matching the free valence. The text is then looked up as a
                    // template.
                    sg = UpdateToAbbrev(currentatom, symbol);

                    // When the template comes back as an expanded abbreviation, its Sgroup is
                    // destroyed inside the reopened undo block and sg is nulled, so the selection
                    // step below skips it.
                    if (sg != null && sg.ExpandedFlag)
                    {
                        Editor.ReOpenUndoBlock("House keeping: Removing abbrevation");
                        sg.Destroy();
                        sg = null;
                        Editor.EndUndoBlock();
                    }
                    else if (sg == null)
                    {
                        // No template matched, so the target gets an abbreviation label carrying
                        // the typed text; an unknown name such as 'Xyz' becomes a collapsed
                        // superatom.
                        sg = CreateAbbrev(currentatom, symbol);
                    }
                }
                else
                    a = currentatom;
            }
            else // otherwise, add a new atom to the molecule if appropriable.
            {
                // AddAtom returns null when the text is empty, unknown, fails its hydrogen,
                // isotope or charge check, or is an atom list with no valid member. The text is
                // then tried as a template and finally as a bare abbreviation at currentPos.
                a = AddAtom(renderer, this.currentPos, symbol);
                if (a == null)
                {
                    sg = AddAbbrev(currentPos, symbol);

                    if (sg != null && sg.ExpandedFlag)
                    {
                        Editor.ReOpenUndoBlock("House keeping: Removing abbrevation");
                        sg.Destroy();
                        sg = null;
                        Editor.EndUndoBlock();
                    }
                    else if (sg == null)
                    {
                        sg = CreateAbbrev(currentPos, symbol);
                    }
                }
            }

            // repercieve the rings to see if anything changed, like an aromatic ring.
            this.Editor.Molecule.FindRings();
            this.Editor.Molecule.MakeRingsAromatic();

            Editor.Renderer.Refresh();

            // if selected dragged item
            if (Editor.Renderer.prefs.SelectLastDrawnItems)
            {
                // The new selection replaces the old one. It is the atom when one was added or
                // relabelled; otherwise the abbreviation, or for an expanded one its inner atoms
                // and bonds.
                if (a != null)	// normal atom - most likely
                {
                    Editor.UnselectAll();
                    Editor.SelectObject(a);
                }
                else if (sg != null) // sgroup
                {
                    Editor.UnselectAll();

                    if (sg.ExpandedFlag)
                    {
                        // expanded abbreviation
                        // select all atoms and bonds that were inside
                        ArrayList list;

                        list = sg.Atoms;
                        if (list != null)
                        {
                            foreach (Atom atm in list)
                                Editor.SelectObject(atm);
                        }

                        list = sg.InsideBonds;
                        if (list != null)
                        {
                            foreach (Bond bnd in list)
                                Editor.SelectObject(bnd);
                        }
                    }
                    else
                        // selects the abbreviation itself
                        Editor.SelectObject(sg);
                }
            }
        }

        /// <summary>
        /// Empty text maps to type 0. Otherwise the type found by InterpreteAtomProperties is used,
        /// falling back to a plain periodic-table lookup that gives -1 for unknown text. The parse
        /// also refreshes the shared isotope, charge, radical and hydrogen fields that callers read
        /// next.
        /// </summary>
        private int SymbolToType(string symbol)
        {
            if (symbol.Length <= 0)
                return 0;
            int atype = InterpreteAtomProperties(symbol);
            if (atype < 0)
                atype = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(symbol);
            return atype;
        }
        /// <summary>
        /// Batch form of UpdateAtom: each Atom in objects is checked and relabelled with the same
        /// parsed symbol, and lone pairs are not touched. The first failing check returns false,
        /// with earlier atoms already changed. The result reflects the last atom processed, and a
        /// list without atoms returns true for any non-null symbol.
        /// </summary>
        public bool UpdateAtoms(ArrayList objects, string symbol)
        {
            int atype = SymbolToType(symbol);
            string origSymbol = symbol;

            #region loop for each type
            foreach (object o in objects)
            {
                if (o is Atom)
                {
                    Atom atom = (Atom)o;
                    if (atype >= 0)
                    {
                        // check for free valence
                        if (hydrogenNum >= 0)
                        {
                            int freevalence = 0;
                            if (atom != null)
                            {
                                // For an atom, FreeValence(atype) gives the hydrogens that would
                                // fit, and the typed count must match it exactly.
                                freevalence = atom.FreeValence(atype);
                            }
                            else if (pickedAbbrev != null)
                            {
                                // For a picked abbreviation, free valence is the valence
                                // PTable.Valence gives for its bond count, minus that bond count.
                                int v = 0;
                                freevalence = PTable.Valence(atype, 0, 0, pickedAbbrev.BondCount, 0, ref v);
                                freevalence -= pickedAbbrev.BondCount;
                            }
                            if (freevalence != hydrogenNum)
                            {
                                return false;
                            }

                        }

                        // check for isotope value, may retrieve from DB later.
                        if (isotope != 0)
                        {
                            // The typed isotope must lie between the table's minimum and maximum
                            // for the type, inclusive.
                            int minisotope = this.Editor.EditorModulePtable.InstanceAtomTypeCalcIsoMin(atype);
                            int maxisotope = this.Editor.EditorModulePtable.InstanceAtomTypeCalcIsoMax(atype);
                            if (isotope < minisotope || isotope > maxisotope)
                            {
                                return false;
                            }
                        }

                        // check for charge, may retrieve from DB later.
                        if (charge != 0)
                        {
                            // Positive charge is capped at the type number or 15, whichever is
                            // smaller, and negative charge at -15. So atype 3 allows up to +3 and
                            // atype 20 allows up to +15.
                            int maxcharge = atype < 15 ? atype : 15;
                            if (charge > maxcharge || charge < -15)
                            {
                                return false;
                            }
                        }

                        // A picked abbreviation is converted inside the undo block, so one undo
                        // restores the abbreviation together with the old label.
                        Editor.BeginUndoBlock(strUndoAtomNameChange);

                        if (pickedAbbrev != null)
                        {
                            atom = ConvertAbbreviationIntoAtom(pickedAbbrev);
                            pickedAbbrev = null;
                        }

                        // An atom with an R-group label loses its second attachment before it
                        // becomes an ordinary element.
                        if (atom.RGroupLabel != null && atom.RGroupLabel.Length > 0)
                            atom.DeleteSecondAttachment();
                        // The stored name is the table's canonical symbol for the type, not the
                        // typed text, and any atom-list properties are removed.
                        symbol = this.Editor.EditorModulePtable.InstanceGetAtomSymbolFromType(atype);
                        atom.SetProperty(Atom.NAME, symbol);
                        atom.SetProperty(Atom.TYPE, atype);
                        atom.RemoveProperty(Atom.ATOMLISTLOGIC);
                        atom.RemoveProperty(Atom.ATOMNAMELIST);

                      
                        // Isotope 0 clears an existing isotope. Charge and radical are always
                        // overwritten, so a plain symbol resets them to zero.
                        if (isotope != 0)
                        {
                            int mass = this.Editor.EditorModulePtable.InstanceAtomTypeCalcMass(atype);
                            SetIsotope(atom, isotope, mass);
                        }
                        else
                        {
                            atom.Isotope = 0;
                        }

                        atom.Charge = charge;
                        atom.Radical = radical;
                      
                        // An explicit H count turns hydrogen display on for this atom, with
                        // automatic placement.
                        if (hydrogenNum >= 0)
                        {
                            atom.DisplayHydrogens = Atom.HDisplayEnum.ALL;
                            atom.HPosition = Atom.HPositionEnum.AUTO;
                        }

                        // The valence check runs after the undo block closes, and any atoms over
                        // their valence go to Editor.DoValenceChange.
                        Editor.EndUndoBlock();
                        Editor.Renderer.ValidateFoundationObject(atom);

                        // check for exceeded valence.
                        ICollection exceedads = Editor.GetExceededValenceAtoms(atom);
                        this.TheCanvas.UpdateContents();
                        if (exceedads != null && exceedads.Count > 0)
                            Editor.DoValenceChange(exceedads);
                    }
                    else
                    {
                        // recognize special list (e.g. [N,O] or NOT[N,O])
                        symbol = origSymbol.Trim();
                        bool logic = false;
                        if (symbol.StartsWith("NOT"))
                        {
                            logic = true;
                            symbol = symbol.Substring(3).Trim();
                        }

                        // Members unknown to the table (type not above 0) are dropped, and the
                        // rest are kept in canonical spelling. If none remain, symbol becomes null
                        // and the call reports false.
                        if (symbol.StartsWith("[") && symbol.EndsWith("]"))
                        {
                            symbol = symbol.Substring(1, symbol.Length - 2);
                            string[] atomNames = symbol.Split(',');
                            ArrayList atomnamelist = new ArrayList();
                            foreach (string atmNam in atomNames)
                            {
                                string strnew = atmNam.Trim();
                                int typ = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(strnew);
                                if (typ > 0)
                                {
                                    strnew = Editor.EditorModulePtable.InstanceGetAtomSymbolFromType(typ);
                                    atomnamelist.Add(strnew);
                                }
                            }
                            if (atomnamelist.Count > 0)
                            {
                                Editor.BeginUndoBlock(strUndoAtomNameChange);

                                if (pickedAbbrev != null)
                                {
                                    atom = ConvertAbbreviationIntoAtom(pickedAbbrev);
                                    pickedAbbrev = null;
                                }

                                if (atom.RGroupLabel != null && atom.RGroupLabel.Length > 0)
                                    atom.DeleteSecondAttachment();

                                // Atom lists are named 'L' and carry the member list and the NOT
                                // flag as properties. The returned check then uses the atom's list
                                // label.
                                atom.SetProperty(Atom.ATOMLISTLOGIC, logic);
                                atom.SetProperty(Atom.ATOMNAMELIST, atomnamelist);
                                atom.SetProperty(Atom.NAME, "L");

                                Editor.EndUndoBlock();
                                Editor.Renderer.ValidateFoundationObject(atom);

                                symbol = atom.AtomListLabel;
                            }
                            else
                                symbol = null;

                        }
                        else
                            symbol = null;
                    }
                }

            }

            #endregion
            return symbol != null;
        }
        /// <summary>
        /// Relabels one atom, or the picked abbreviation, from typed text; false means the text was
        /// rejected and nothing changed. Element text is checked for hydrogen count against free
        /// valence, isotope range and charge range before any edit, while atom-list text becomes an
        /// 'L' atom. Unlike UpdateAtoms, it also assigns lonepairs and lonepairstyle.
        /// </summary>
        private bool UpdateAtom(Atom atom, string symbol)
        {
            // convert to atom type so taht we can actually check for atom properties
            int atype = SymbolToType(symbol);

            #region normal atom symboles
            if (atype >= 0)
            {
                // check for free valence
                if (hydrogenNum >= 0)
                {
                    int freevalence = 0;
                    if (atom != null)
                    {
                        // Example: if FreeValence reports 2 for the new type but the text ends in
                        // a single 'H', hydrogenNum 1 does not match and false is returned.
                        freevalence = atom.FreeValence(atype);
                    }
                    else if (pickedAbbrev != null)
                    {
                        int v = 0;
                        // For a picked abbreviation: if PTable.Valence gives 4 for a bond count of
                        // 1, free valence is 3 and only an H3 suffix passes.
                        freevalence = PTable.Valence(atype, 0, 0, pickedAbbrev.BondCount, 0, ref v);
                        freevalence -= pickedAbbrev.BondCount;
                    }

                    if (freevalence != hydrogenNum)
                        {
                            return false;
                        }
                }

                // check for isotope value, may retrieve from DB later.
                if (isotope != 0)
                {
                    // Isotope bounds are inclusive. A value outside them rejects the text before
                    // any edit is made.
                    int minisotope = this.Editor.EditorModulePtable.InstanceAtomTypeCalcIsoMin(atype);
                    int maxisotope = this.Editor.EditorModulePtable.InstanceAtomTypeCalcIsoMax(atype);
                    if (isotope < minisotope || isotope > maxisotope)
                    {
                        return false;
                    }
                }


                // check for charge, may retrieve from DB later.
                if (charge != 0)
                {
                    // Same charge limits as AddAtom: at most the smaller of atype and 15, at least
                    // -15.
                    int maxcharge = atype < 15 ? atype : 15;
                    if (charge > maxcharge || charge < -15)
                    {
                        return false;
                    }
                }

                Editor.BeginUndoBlock(strUndoAtomNameChange);

                // The abbreviation is turned into an atom first, so the rest of the method edits
                // an Atom even when atom was passed as null.
                if (pickedAbbrev != null)
                {
                    atom = ConvertAbbreviationIntoAtom(pickedAbbrev);
                    pickedAbbrev = null;
                }

                if (atom.RGroupLabel != null && atom.RGroupLabel.Length > 0)
                    atom.DeleteSecondAttachment();
                symbol = this.Editor.EditorModulePtable.InstanceGetAtomSymbolFromType(atype);
                atom.SetProperty(Atom.NAME, symbol);
                atom.SetProperty(Atom.TYPE, atype);
                atom.RemoveProperty(Atom.ATOMLISTLOGIC);
                atom.RemoveProperty(Atom.ATOMNAMELIST);

                if (isotope != 0)
                {
                    int mass = this.Editor.EditorModulePtable.InstanceAtomTypeCalcMass(atype);
                    SetIsotope(atom, isotope, mass);
                }
                else
                {
                    atom.Isotope = 0;
                }

                // Charge, radical and lone pairs are overwritten even when zero, which clears
                // earlier values. AddAtom only sets them when they are nonzero.
                atom.Charge = charge;
                atom.Radical = radical;
                atom.LonePairs = lonepairs;
                atom.LonePairStyle = lonepairstyle;
                if (hydrogenNum >= 0)
                {
                    atom.DisplayHydrogens = Atom.HDisplayEnum.ALL;
                    atom.HPosition = Atom.HPositionEnum.AUTO;

                }

                // Contents are updated before the undo block closes and again after the
                // exceeded-valence lookup.
                this.TheCanvas.UpdateContents();

                Editor.EndUndoBlock();
                Editor.Renderer.ValidateFoundationObject(atom);

                // check for exceeded valence.
                ICollection exceedads = Editor.GetExceededValenceAtoms(atom);
                this.TheCanvas.UpdateContents();
                // Atoms pushed past their valence by the new type go to Editor.DoValenceChange
                // after the undo block has closed.
                if (exceedads != null && exceedads.Count > 0)
                    Editor.DoValenceChange(exceedads);

            }
            #endregion
            #region special atom Symbols
            else
            {
                // recognize special list (e.g. [N,O] or NOT[N,O])
                symbol = symbol.Trim();
                bool logic = false;
                // 'NOT' is matched case-sensitively and the rest is trimmed before the bracket
                // test, so 'NOT[N,O]' and 'NOT [N,O]' both parse.
                if (symbol.StartsWith("NOT"))
                {
                    logic = true;
                    symbol = symbol.Substring(3).Trim();
                }

                if (symbol.StartsWith("[") && symbol.EndsWith("]"))
                {
                    // The brackets are cut off and members are split on commas. Each member is
                    // trimmed, looked up and kept in the table's spelling only if its type is
                    // above 0, so '[N, Xx]' keeps only N when Xx is unknown.
                    symbol = symbol.Substring(1, symbol.Length - 2);
                    string[] atomNames = symbol.Split(',');
                    ArrayList atomnamelist = new ArrayList();
                    foreach (string atmNam in atomNames)
                    {
                        string strnew = atmNam.Trim();
                        int typ = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(strnew);
                        if (typ > 0)
                        {
                            strnew = Editor.EditorModulePtable.InstanceGetAtomSymbolFromType(typ);
                            atomnamelist.Add(strnew);
                        }
                    }
                    // With no valid member, the text is rejected and symbol becomes null.
                    if (atomnamelist.Count > 0)
                    {
                        Editor.BeginUndoBlock(strUndoAtomNameChange);

                        if (pickedAbbrev != null)
                        {
                            atom = ConvertAbbreviationIntoAtom(pickedAbbrev);
                            pickedAbbrev = null;
                        }

                        if (atom.RGroupLabel != null && atom.RGroupLabel.Length > 0)
                            atom.DeleteSecondAttachment();

                        // The list atom is named 'L'; the member list and the NOT flag are stored
                        // as properties.
                        atom.SetProperty(Atom.ATOMLISTLOGIC, logic);
                        atom.SetProperty(Atom.ATOMNAMELIST, atomnamelist);
                        atom.SetProperty(Atom.NAME, "L");

                        Editor.EndUndoBlock();
                        Editor.Renderer.ValidateFoundationObject(atom);

                        symbol = atom.AtomListLabel;
                    }
                    else
                        symbol = null;
                }
                else
                    symbol = null;
            }
            #endregion

            // True when the text was applied. symbol then holds the canonical element symbol or
            // the list label; it is null on rejection.
            return symbol != null;
        }


        /// <summary>
        /// Parses typed text such as '13C', 'NH2' or 'O-' into the shared fields isotope, charge,
        /// radical, atomNam and hydrogenNum, resetting them first. It returns the atom type when
        /// the text carries a hydrogen count or an extra property; otherwise -1, leaving a plain
        /// lookup to the caller. The text must be non-empty; SymbolToType and AddAtom check this
        /// first.
        /// </summary>
        private int InterpreteAtomProperties(string symbol)
        {
            char ch = (symbol)[0];
            int i = 0;
            int atype = -1;

            isotope = 0;
            radical = 0;
            charge = 0;
            atomNam = string.Empty;
            hydrogenNum = -1;

            // A leading digit is read as a mass number followed by a name. If an 'H' follows the
            // name, isotope and name are cleared again, so the result is -1 with no isotope.
            if (Char.IsDigit(ch))
            {   // check if first character is a digit
                if (i < symbol.Length)
                    i = HandleIsotope(symbol, 0);
                if (i < symbol.Length)
                    i = HandleAtomName(symbol, i);
                if (i < symbol.Length && (symbol[i] == 'H' || symbol[i] == 'h'))
                {
                    isotope = 0;
                    atomNam = string.Empty;
                }
            }
            else
            {
                i = HandleAtomName(symbol, 0);

                // Without a leading digit, a name followed by 'H' or 'h' sets hydrogenNum and
                // looks up the name's type. A trailing H alone gives 1; H followed by digits gives
                // that number; any other tail leaves hydrogenNum at -1.
                if (atomNam.Length > 0 && symbol.Length >= (i + 1))
                {
                    if (symbol[i] == 'H' || symbol[i] == 'h')
                    {
                        if (symbol.Length == (i + 1))
                        {
                            hydrogenNum = 1;
                            atype = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(atomNam);
                        }
                        else if (IsInteger(symbol.Substring(i + 1)))
                        {
                            int val = int.Parse(symbol.Substring(i + 1));
                            if (val >= 0)
                            {
                                hydrogenNum = val;
                                atype = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(atomNam);
                            }
                        }
                    }
                }
            }

            // Only text without a hydrogen count goes on to the radical, charge and second radical
            // parse, so a radical mark is accepted before or after the charge.
            if (hydrogenNum < 0)
            {
                if (atomNam.Length > 0)
                {
                    // check remaining length
                    if (i < symbol.Length)
                        i = HandleRadical(symbol, i);
                    if (i < symbol.Length)
                        i = HandleCharge(symbol, i);
                    if (i < symbol.Length)
                        i = HandleRadical(symbol, i);

                    // A type is returned only when the text is longer than the bare name and at
                    // least one of isotope, charge or radical was set. A plain name gives -1 here.
                    if (symbol.Length != atomNam.Length)
                    {
                        if (isotope != 0 || charge != 0 || radical != 0)
                            atype = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(atomNam);
                    }
                }
            }

            return atype;
        }

        /// <summary>
        /// Matches one or more digits and nothing else, so an empty string or a sign fails. It is
        /// used to accept the count after H.
        /// </summary>
        private static Regex _isNumber = new Regex(@"^\d+$");
        public static Boolean IsInteger(string theValue)
        {
            Match m = _isNumber.Match(theValue);
            return m.Success;
        }


        /// <summary>
        /// Adds a new atom at position from typed text, or returns null when the text is empty,
        /// unknown, fails a check, or is an atom list with no valid member. A valid element gets
        /// its name, type and any parsed isotope, charge, radical and H display inside one undo
        /// block; an atom list becomes an 'L' atom.
        /// </summary>
        private Atom AddAtom(MoleculeRenderer renderer, Point3d position, string symbol)
        {
            if (symbol.Length <= 0)
                return null;
            int atype = InterpreteAtomProperties(symbol);
            if (atype < 0)
                atype = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(symbol);

            Atom atom = null;
            if (atype >= 0)
            {

                int offset = 0;
                // check for free valence
                if (hydrogenNum >= 0)
                {
                    // A new atom has no bonds, so the typed H count must equal the valence
                    // PTable.Valence gives for zero bonds. If that is 2, an H3 suffix returns null
                    // and CreateOrUpdateAtom moves on to the template lookup.
                    if (PTable.Valence(atype, 0, 0, 0, 0, ref offset) != hydrogenNum)
                        return null;

                }

                // check for isotope value, may retrieve from DB later.
                if (isotope != 0)
                {
                    int minisotope = this.Editor.EditorModulePtable.InstanceAtomTypeCalcIsoMin(atype);
                    int maxisotope = this.Editor.EditorModulePtable.InstanceAtomTypeCalcIsoMax(atype);
                    if (isotope < minisotope || isotope > maxisotope)
                    {
                        return null;
                    }
                }

                // check for charge, may retrieve from DB later.
                if (charge != 0)
                {
                    // Same limits as relabelling: with atype 8, charges from -15 to +8 pass and +9
                    // returns null.
                    int maxcharge = atype < 15 ? atype : 15;
                    if (charge > maxcharge || charge < -15)
                    {
                        return null;
                    }
                }

                // The atom is created inside the undo block, so one undo removes it along with all
                // its properties.
                Editor.BeginUndoBlock(strUndoNewAtomInsert);

                Atom natom;
                atom = natom = Atom.AddAtom(Editor.Molecule, null, position);

                natom.SetProperty(Atom.NAME, this.Editor.EditorModulePtable.InstanceGetAtomSymbolFromType(atype));
                natom.SetProperty(Atom.TYPE, atype);
                // Unlike UpdateAtom, isotope, charge and radical are only written when nonzero,
                // leaving the new atom's defaults otherwise.
                if (isotope != 0)
                {
                    int mass = this.Editor.EditorModulePtable.InstanceAtomTypeCalcMass(atype);
                    SetIsotope(atom, isotope, mass);
                }
                if (charge != 0)
                {
                    atom.Charge = charge;
                }
                if (radical != 0)
                {
                    atom.Radical = radical;
                }

                if (hydrogenNum >= 0)
                {
                    atom.DisplayHydrogens = Atom.HDisplayEnum.ALL;
                    atom.HPosition = Atom.HPositionEnum.AUTO;
                }

                // The renderer validates the atom before the undo block closes; the
                // exceeded-valence check follows outside it.
                renderer.ValidateFoundationObject(natom);
                Editor.EndUndoBlock();
                // check for exceeded valence.
                ICollection exceedads = Editor.GetExceededValenceAtoms(natom);
                this.TheCanvas.UpdateContents();
                if (exceedads != null && exceedads.Count > 0)
                    Editor.DoValenceChange(exceedads);

            }
            else
            {
                // recognize special list (e.g. [N,O] or NOT[N,O])
                symbol = symbol.Trim();
                bool logic = false;
                if (symbol.StartsWith("NOT"))
                {
                    logic = true;
                    symbol = symbol.Substring(3).Trim();
                }

                if (symbol.StartsWith("[") && symbol.EndsWith("]"))
                {
                    symbol = symbol.Substring(1, symbol.Length - 2);
                    string[] atomNames = symbol.Split(',');
                    ArrayList atomnamelist = new ArrayList();
                    foreach (string atmNam in atomNames)
                    {
                        string strnew = atmNam.Trim();
                        int typ = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(strnew);
                        if (typ > 0)
                        {
                            strnew = Editor.EditorModulePtable.InstanceGetAtomSymbolFromType(typ);
                            atomnamelist.Add(strnew);
                        }
                    }
                    // An atom list without any valid member produces no atom, and null is
                    // returned.
                    if (atomnamelist.Count > 0)
                    {
                        Editor.BeginUndoBlock(strUndoNewAtomInsert);

                        Atom natom;
                        atom = natom = Atom.AddAtom(Editor.Molecule, null, position);

                        natom.SetProperty(Atom.ATOMLISTLOGIC, logic);
                        natom.SetProperty(Atom.ATOMNAMELIST, atomnamelist);
                        natom.SetProperty(Atom.NAME, "L");

                        renderer.ValidateFoundationObject(natom);
                        Editor.EndUndoBlock();
                    }
                    else
                        return null;
                }
                else
                    return null;
            }

            return atom;
        }

        /// <summary>
        /// Fetches the editor's template store on first use. Later calls keep the cached reference
        /// even if Editor.TemplateStore changes.
        /// </summary>
        public virtual void InitTemplateStore()
        {
            if (templateStore == null)
            {
                templateStore = Editor.TemplateStore;
            }
        }

        #region Templates

        /// <summary>
        /// Replaces the given atom (or the picked abbreviation) with the template named by text.
        /// Returns null if no suitable template is found.
        /// </summary>
        /// <param name="atom">The atom where the abbreviation will appear</param>
        /// <param name="text">Abbreviation text.</param>
        /// <returns>The added abbreviation, or null</returns>
        private Sgroup UpdateToAbbrev(Atom atom, string text)
        {
            InitTemplateStore();
            // A missing template is passed on as null, AddTemplate rejects it, and the caller then
            // sees null.
            Molecule tmpl = templateStore.FindTemplateInTree(text, true, true, false);
            return AddTemplate(tmpl, null, atom);
        }
        /// <summary>
        /// Position-based counterpart of UpdateToAbbrev: the found template is placed at pos. The
        /// result is null when no usable template is found.
        /// </summary>
        private Sgroup AddAbbrev(Point3d pos, string text)
        {
            InitTemplateStore();
            Molecule tmpl = templateStore.FindTemplateInTree(text, true, true, false);
            return AddTemplate(tmpl, pos, null);
        }

        /// <summary>
        /// Add a template to the editor canvas. One of the two location 
        /// (point or atom) should be non-null.
        /// </summary>
        /// <param name="template"></param>
        /// <param name="pos"></param>
        /// <param name="atom"></param>
        /// <returns></returns>
        public Sgroup AddTemplate(Molecule template, Point3d pos, Atom atom)
        {
            // Templates that are missing, have no atoms, are reactions or carry R-groups are
            // rejected before any undo block is opened.
            if (template == null ||
                template.AtomCount <= 0 ||
                template.IsReaction() ||
                template.HasRgroup())
            {
                return null;
            }

            Molecule canvasMol = this.Editor.Molecule;
            // Clone the template
            template = template.Copy;

            // Bond lengths are matched to the drawing. A canvas without bonds uses the standard
            // bond length preference; otherwise the canvas's mode bond length is used.
            double rescale = this.Editor.Renderer.Preferences.StandardBondLength;
            if (canvasMol.BondCount > 0)
                rescale = canvasMol.ModeBondLength;
            template.ScaleModeBondLengthTo(rescale);

            // Any highlight information stored with the template is destroyed before insertion.
            HighlightInfo info = (HighlightInfo)template.GetChild(HighlightInfo.OTYPE);
            if (info != null)
                info.Destroy();

            Editor.BeginUndoBlock(strUndoAddTemplate);

            Molecule newFrag = null;
            if (pos != null)
            {
                double x = pos.x;
                double y = pos.y;
                // double.MaxValue in either coordinate marks an unspecified position, and the
                // renderer's object-space origin is used instead.
                if (x == double.MaxValue || y == double.MaxValue)
                {
                    // use center location
                    Canvas renderer = Editor.Renderer;
                    x = renderer.XOriginObj;
                    y = renderer.YOriginObj;
                }
                // The template is placed with x and y as its object-space target in the canvas
                // molecule.
                newFrag = TemplateSupport.AddTemplateToMolecule
                    (canvasMol, template, x, y);
            }
            else if (atom != null || pickedAbbrev != null)
            {
                // At an atom, the template is built around that atom. A picked abbreviation is
                // first turned into an atom and used the same way. Only this branch merges the
                // result through canvasMol.AddMolecule.
                if (atom != null)
                    newFrag = TemplateSupport.CreateTemplateAtAtom(canvasMol, template, atom);
                else if (pickedAbbrev != null)
                {
                    Atom a = ConvertAbbreviationIntoAtom(pickedAbbrev);
                    newFrag = TemplateSupport.CreateTemplateAtAtom(canvasMol, template, a);
                    pickedAbbrev = null;
                }

                newFrag = canvasMol.AddMolecule(newFrag);
            }


            // Any nonzero TypeInAbbreviationInitialDisplay preference makes the new abbreviation
            // start expanded.
            bool expandedFlag = Editor.Renderer.Preferences.TypeInAbbreviationInitialDisplay != 0;
            Sgroup sgroup = CreateSGroup(newFrag, canvasMol, atom, null, template, expandedFlag);
            FinalizeMoleculeAddition(newFrag, sgroup, atom);

            // The temporary container's children are removed before Destroy, so Destroy acts on an
            // emptied container.
            if (newFrag != null)
            {
                // clean up template
                newFrag.RemoveAllChildren();
                newFrag.Destroy();
                newFrag = null;
            }

            // For undo, the Sgroup is also placed under the Fragment of its first atom.
            if (sgroup != null)
            {
                // prepare for undo
                ArrayList affectedAtoms = sgroup.GetChildrenOfType(Atom.OTYPE);
                if (affectedAtoms != null && affectedAtoms.Count > 0)
                {
                    Atom anAtom = (Atom)affectedAtoms[0];
                    if (anAtom != null)
                    {
                        newFrag = (Fragment)anAtom.GetParent(Fragment.OTYPE);

                        if (newFrag != null)
                        {
                            newFrag.AddChild(sgroup);
                        }
                    }
                }
            }

            Editor.EndUndoBlock();

            return sgroup;
        }

        /// <summary>
        /// Builds the abbreviation Sgroup for an inserted template. If the template already holds a
        /// SUP Sgroup covering at least all of its atoms, that Sgroup is moved into canvasMol,
        /// given isExpanded and the template name, and returned. Otherwise a new SUP Sgroup,
        /// numbered one past the canvas's Sgroup count, takes every template atom not in newAtoms
        /// plus the bonds leading out. The result is null when template is null.
        /// </summary>
        public virtual Sgroup CreateSGroup(Molecule template, Molecule canvasMol, Atom targetAtom,
			ArrayList newAtoms, Molecule origTemplate, bool isExpanded)
		{
			Sgroup retVal = null;

            if (template != null)
            {
                Hashtable rgroupMapping = new Hashtable();
                ArrayList templGroups = template.GetChildrenOfType(Sgroup.OTYPE);

                if (templGroups != null)
                {
                    foreach (Sgroup sg in templGroups)
                    {
                        if (sg.Type == "SUP")
                        {
                            // sg.AtomCount at or above the template's atom count means the Sgroup
                            // spans the whole template; a partial one is skipped.
                            int count = template.AtomCount;

                            if (sg.AtomCount >= count)
                            {
                                sg.ExpandedFlag = isExpanded;

                                canvasMol.AddChild(sg);
                                if (origTemplate.Name != null && origTemplate.Name.Length > 0)
                                    sg.Text = origTemplate.Name;

                                return sg;
                            }
                        }
                    }
                }

                ArrayList sgroups = canvasMol.GetChildrenOfType(Sgroup.OTYPE);
                // With 3 Sgroups already on the canvas, the new one gets number 4; with none, it
                // gets 1.
                int sgNumber = 1;
                if (sgroups != null)
                    sgNumber = sgroups.Count + 1;

                retVal = new Sgroup(sgNumber);
                canvasMol.AddChild(retVal);

                retVal.Type = "SUP";
                string name = origTemplate.GetStringProperty(Molecule.NAME);
                // The text is the template name up to its first '.', so 'Boc.t' becomes 'Boc'. A
                // name without a dot is used whole.
                int index = name.IndexOf('.');

                if (index >= 0)
                    name = name.Substring(0, index);

                retVal.Text = name;
                retVal.ExpandedFlag = isExpanded;

                ArrayList atomList = template.GetChildrenOfType(Atom.OTYPE);
                if (atomList != null)
                {
                    for (int i = 0; i < atomList.Count; i++)
                    {
                        Atom atom = (Atom)atomList[i];

                        if (newAtoms == null || (!newAtoms.Contains(atom)))
                        {
                            retVal.AddChild(atom);
                        }

                        ArrayList bonds = atom.GetParentsOfType(Bond.OTYPE);
                        if (bonds != null)
                        {
                            for (int j = 0; j < bonds.Count; j++)
                            {
                                Bond b = (Bond)bonds[j];
                                Atom otherAtom = b.GetOtherAtom(atom);
                                // Only bonds leaving the template, or reaching an atom in
                                // newAtoms, become Sgroup children, each added once. Bonds between
                                // two template atoms outside newAtoms are not added.
                                if (!otherAtom.HasParent(template) ||
                                    (newAtoms != null && (newAtoms.Contains(otherAtom))))
                                {
                                    if (!retVal.HasChild(b))
                                    {
                                        retVal.AddChild(b);
                                    }
                                }
                            }
                        }
                    }
                }


            }
            return retVal;
        }


        /// <summary>
        /// Turns an existing atom, or the picked abbreviation after converting it, into a collapsed
        /// SUP abbreviation labelled with text, with the atom and all its bonds as members. Either
        /// atom or pickedAbbrev must be non-null. Fragments are perceived again before the undo
        /// block closes.
        /// </summary>
        private Sgroup CreateAbbrev(Atom atom, string text)
		{
			// The number is counted before the new Sgroup is added, so it is one past the current
			// count.
			ArrayList sgroups = this.Editor.Molecule.GetChildrenOfType(Sgroup.OTYPE);
			int sgNumber = 1;
			if (sgroups != null)
				sgNumber = sgroups.Count + 1;

			Sgroup sgroup = new Sgroup(sgNumber);

            Editor.BeginUndoBlock(strUndoNewAbbrev);

            this.Editor.Molecule.AddChild(sgroup);

			sgroup.Type = "SUP";
			sgroup.Text = text;
			sgroup.ExpandedFlag = false;

            if (pickedAbbrev != null)
            {
                atom = ConvertAbbreviationIntoAtom(pickedAbbrev);
                pickedAbbrev = null;
            }

			sgroup.AddChild(atom);
            atom.AgeUp();

			ArrayList bonds = atom.Bonds;

			if (bonds != null)
			{
				foreach (Bond bond in bonds)
				{
					sgroup.AddChild(bond);
                    bond.AgeUp();
				}
			}

			Fragment.PerceiveFragments(this.Editor.Molecule);

            Editor.EndUndoBlock();

            return sgroup;
		}

		/// <summary>
		/// Places a new type 6 atom at pos and wraps it in a collapsed SUP abbreviation showing
		/// text. The whole addition is one undo step.
		/// </summary>
		private Sgroup CreateAbbrev(Point3d pos, string text)
		{
            Editor.BeginUndoBlock(strUndoNewAbbrev);

            Atom atom = Atom.AddAtom(Editor.Molecule, null, pos);
			atom.Type = 6;
					
			// The number is taken after the atom is added but before the Sgroup is, so it is still
			// one past the existing Sgroup count.
			ArrayList sgroups = this.Editor.Molecule.GetChildrenOfType(Sgroup.OTYPE);
			int sgNumber = 1;
			if (sgroups != null)
				sgNumber = sgroups.Count + 1;

			Sgroup sgroup = new Sgroup(sgNumber);
			this.Editor.Molecule.AddChild(sgroup);

			sgroup.Type = "SUP";
			sgroup.Text = text;
			sgroup.ExpandedFlag = false;

			sgroup.AddChild(atom);

			Fragment.PerceiveFragments(this.Editor.Molecule);

            Editor.EndUndoBlock();

            return sgroup;
		}

        /// <summary>
        /// Called after template has been inserted into molecule.
        /// </summary>
        /// <param name="template"></param>
        /// <param name="sgroup"></param>
        /// <param name="fuseAtom"></param>
        private void FinalizeMoleculeAddition(Molecule template, Sgroup sgroup, Atom fuseAtom)
		{
			// Fuses the inserted template's atoms into the canvas molecule, then extends sgroup.
			// Fused atoms not bonded to the anchor atom are added, and bonds that lead out of the
			// Sgroup become members. Rings are re-perceived and the view refreshed even when
			// template is null.
			Molecule canvasMol = this.Editor.Molecule;

			ArrayList renderList = new ArrayList(10);
			if (template != null)
			{
				ArrayList atomList = template.GetChildrenOfType(Atom.OTYPE);
				// leftOverAtom ends as the last template atom outside sgroup, and
				// newAtomGSAttachedTo as the last atom bonded to it. Fused atoms bonded to that
				// second atom stay outside the Sgroup.
				Atom leftOverAtom = null;
				Atom newAtomGSAttachedTo = null;
				if (atomList != null)
				{
					for (int i = 0; i < atomList.Count; i++)
					{
						Atom atom = (Atom)atomList[i];
						if ((atom != null) && (sgroup != null) && !atom.HasParent(sgroup))
						{
							leftOverAtom = atom;
						}
					}

					for (int i = 0; i < atomList.Count; i++)
					{
						Atom atom = (Atom)atomList[i];
						if (atom != null)
						{
							if (atom.HasBondToAtom(leftOverAtom))
							{
								newAtomGSAttachedTo = atom;
							}
						}
					}

					// renderList, filled by FuseMolecule, is then read back as a list of atoms.
					canvasMol.FuseMolecule(atomList, -1,  renderList, true, fuseAtom, true);
					
					for (int i = 0; i < renderList.Count; i++)
					{
						Atom atom = (Atom)renderList[i];
						if (atom != null)
						{
							if (!(((newAtomGSAttachedTo != null) && (atom.HasBondToAtom(newAtomGSAttachedTo)))))
							{
								if (!atom.HasParent(sgroup))
								{
									sgroup.AddChild(atom);
								}							
							}
						}
					}
				
					// A bond becomes a member when one end is in the Sgroup and the other is not,
					// each bond once, so the Sgroup ends up holding its crossing bonds.
					ArrayList sgroupAtomList = sgroup.GetChildrenOfType(Atom.OTYPE);

					if (sgroupAtomList != null)
					{
						for (int i = 0; i < sgroupAtomList.Count; i++)
						{
							Atom atom = (Atom)sgroupAtomList[i];
							ArrayList bondList = atom.GetParentsOfType(Bond.OTYPE);
							if (bondList != null)
							{
								for (int j = 0; j < bondList.Count; j++)
								{
									Bond bond = (Bond)bondList[j];
									if ((!bond.GetOtherAtom(atom).HasParent(sgroup)))
									{
										if (!(sgroup.HasChild(bond)))
										{
											sgroup.AddChild(bond);
										}
									}
								}
							}
						}
					}
				}
			}

			// Ring and aromaticity perception run after fusion, then the renderer redraws.
			canvasMol.FindRings();
			canvasMol.MakeRingsAromatic();

			this.Editor.Renderer.Refresh();
		}
        #endregion

        /// <summary>
        /// Highlights any object entered. It returns false for Sgroups that are not SUP, or that
        /// are sequence abbreviations or leaving groups, the same kinds a release will not pick;
        /// all other objects return true.
        /// </summary>
        public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
		{
			canvasObject.Highlight = true;
			Canvas canvas = canvasObject.TheCanvas;
			Sgroup sg  = canvasObject.GetRenderedSgroup();
			if (sg != null)
			{
				if (sg.Type != "SUP" ||	sg.IsSequenceAbbreviation() || sg.IsLeavingGroup())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Clears the highlight and always reports the exit as handled.
		/// </summary>
		public override bool ObjectExited(MouseEventArgs e, CanvasObject canvasObject)
		{
			canvasObject.Highlight = false;
			Canvas canvas = canvasObject.TheCanvas;
			return true;
		}
        /// <summary>
        /// Applies typed abbreviation text directly, without atom or template parsing. The atom or
        /// picked abbreviation from the last release becomes a collapsed abbreviation, or a new one
        /// is placed at currentPos. Selection follows the SelectLastDrawnItems preference, and the
        /// renderer then refreshes.
        /// </summary>
        internal override void Apply_Click(string abbrevText, bool contractChecked)
        {
            Sgroup sg;
            if (currentatom != null || pickedAbbrev != null)
            {
               sg =CreateAbbrev(currentatom, abbrevText);
            }
            else
            {
                sg = CreateAbbrev(currentPos, abbrevText);
            }

            if (Editor.Renderer.prefs.SelectLastDrawnItems && sg != null)
            {
                Editor.UnselectAll();
                Editor.SelectObject(sg);
            }

            Editor.Renderer.Refresh();
            
        }

        /// <summary>
        /// Returns the toolObjectTypes array itself, so changes made to that public array change
        /// what the tool reports it handles.
        /// </summary>
        public override Nodes.NodeProperty[] HandledObjectTypes
        {
            get { return toolObjectTypes; }
        }


    }
}
