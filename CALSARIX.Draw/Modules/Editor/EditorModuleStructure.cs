/*
 * Detects atoms whose valence is exceeded, asks the user what to do, and can lower double or
 * triple bonds to repair them. It also measures a molecule's bounding box with a reusable
 * off-screen renderer and fits or centres a structure within the document and the view. The
 * valence path runs from GetExceededValenceAtoms to DoValenceChange to ReduceBondOrder, which
 * calls itself again on atoms that are still invalid. AdjustStructureToDocument measures through
 * GetStructureBoundingBox, then shows the resizing dialog or applies the stored ScaleFit
 * preference, and finally recentres the view, moves the molecule or zooms. The PageSettings setter
 * keeps ruler unit, margins, grid and scroll bars in step with the page.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor {
    /// <summary>
    /// Inner Class EditorModule
    /// 
    /// Document extension to include the code related to
    /// the structures.
    /// 
    /// </summary>
    public partial class EditorModule : IMoleculeRendererHolder, IEditor, IFolderKeeper {
        #region features

        /// <summary>
        /// Returns true only when every atom passed in ends up passing ValenceCheck(false). If any
        /// passed atom cannot be matched to an atom of mol, or the bond-order candidates do not
        /// cover every matched atom, it returns false and changes nothing. Each pass lowers at most
        /// one bond per atom, then recurses on atoms that are still invalid.
        /// </summary>
        private static bool ReduceBondOrder(Molecule mol, ICollection invalidValences) {
            bool suceeded = false;
            if (mol != null && mol.AtomCount > 0 && invalidValences != null && invalidValences.Count > 0) {
                // Holds mol's own atom objects that correspond to the passed atoms, so bond edits
                // land on mol even when the passed atoms belong to another molecule instance.
                ArrayList mappedAtoms = new ArrayList();
                //map current mol atoms using compared to invalid atoms to prevent rerendering was done before calling
                foreach (Atom a in invalidValences) {
                    foreach (Atom molAtom in mol.Atoms) {
                        // A match needs equal name, equal bond count, equal coordinates, and both
                        // atoms still failing the valence check; the break keeps only the first
                        // matching atom of mol.
                        if (molAtom.Name == a.Name && molAtom.BondCount == a.BondCount && !molAtom.ValenceCheck(false) && !a.ValenceCheck(false) && molAtom.Xyz.Equals(a.Xyz)) {
                            mappedAtoms.Add(molAtom); break;
                        }
                    }
                }
                // One unmatched atom aborts the whole reduction, so a partial fix is never
                // applied.
                if (mappedAtoms.Count == invalidValences.Count) {
                    ArrayList atoms = new ArrayList(GetAtomsWithPossibleBondOrderChange(mappedAtoms));
                    // Requires every matched atom to be a candidate for a bond-order change;
                    // otherwise nothing is modified and false is returned.
                    if (atoms.Count == mappedAtoms.Count) {
                        // Bonds are tried in three tiers per atom: first a multiple bond to
                        // another invalid candidate (one change helps both atoms), then a multiple
                        // bond to an outside atom that crosses abbreviation Sgroup boundaries,
                        // then any multiple bond to an outside atom.
                        foreach (Atom atom in atoms) {
                            if (!atom.ValenceCheck(false)) {
                                bool changedBond = false;
                                foreach (Bond b in atom.Bonds) {
                                    if (b.Order == Bond.BondTypeEnum.DOUBLE || b.Order == Bond.BondTypeEnum.TRIPLE) {
                                        Atom otheratom = b.GetOtherAtom(atom);
                                        if (atoms.Contains(otheratom) && !otheratom.ValenceCheck(false)) {
                                            switch (b.Order) {
                                                // Lowering a double bond to single also clears its
                                                // stereo marking; a triple bond becomes double and
                                                // keeps its stereo value.
                                                case Bond.BondTypeEnum.DOUBLE: b.Order = Bond.BondTypeEnum.SINGLE; b.Stereo = Bond.StereoBondTypeEnum.Empty; break;
                                                case Bond.BondTypeEnum.TRIPLE: b.Order = Bond.BondTypeEnum.DOUBLE; break;
                                            }
                                            changedBond = true;
                                            // Stops after the first changed bond, so each atom
                                            // loses at most one bond order per pass.
                                            break;
                                        }
                                    }
                                }
                                if (!changedBond) {
                                    foreach (Bond b in atom.Bonds) {
                                        if (b.Order == Bond.BondTypeEnum.DOUBLE || b.Order == Bond.BondTypeEnum.TRIPLE) {
                                            Atom otheratom = b.GetOtherAtom(atom);
                                            // Admits the bond when the two atoms have different
                                            // abbreviation parents, or when this atom has no
                                            // abbreviation parent at all.
                                            if (otheratom.GetAbbrevSgroupParent() != atom.GetAbbrevSgroupParent() || atom.GetAbbrevSgroupParent() == null) {
                                                if (!atoms.Contains(otheratom)) {
                                                    switch (b.Order) {
                                                        case Bond.BondTypeEnum.DOUBLE: b.Order = Bond.BondTypeEnum.SINGLE; b.Stereo = Bond.StereoBondTypeEnum.Empty; break;
                                                        case Bond.BondTypeEnum.TRIPLE: b.Order = Bond.BondTypeEnum.DOUBLE; break;
                                                    }
                                                    changedBond = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                // Last resort that ignores abbreviation grouping and takes the
                                // first multiple bond to an atom outside the candidate set.
                                if (!changedBond) {
                                    foreach (Bond b in atom.Bonds) {
                                        if (b.Order == Bond.BondTypeEnum.DOUBLE || b.Order == Bond.BondTypeEnum.TRIPLE) {
                                            Atom otheratom = b.GetOtherAtom(atom);
                                            if (!atoms.Contains(otheratom)) {
                                                switch (b.Order) {
                                                    case Bond.BondTypeEnum.DOUBLE: b.Order = Bond.BondTypeEnum.SINGLE; b.Stereo = Bond.StereoBondTypeEnum.Empty; break;
                                                    case Bond.BondTypeEnum.TRIPLE: b.Order = Bond.BondTypeEnum.DOUBLE; break;
                                                }
                                                changedBond = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // After the pass, matched atoms still failing the check are collected. For
                        // example, an atom needing two bond reductions gets one here and lands in
                        // missed, so the recursive call lowers the second.
                        ArrayList missed = new ArrayList();
                        foreach (Atom a in mappedAtoms) {
                            if (!a.ValenceCheck(false)) {
                                missed.Add(a);
                            }
                        }
                        if (missed.Count != 0) {
                            // The recursive result decides success; it is false if remapping or
                            // the candidate check fails on the smaller set.
                            suceeded = ReduceBondOrder(mol, missed);
                        }
                        else {
                            suceeded = true;
                        }
                    }
                }
            }
            return suceeded;
        }

        /// <summary>
        /// Returns DialogResult.Ignore without any UI when the PromptInvalidValence preference is
        /// off, there is no Molecule, or the collection is null or empty. Otherwise it highlights
        /// the offending atoms, shows ValenceWarningForm, and acts on Cancel (undo) or Retry
        /// (reduce bond order). Any other result is returned unchanged.
        /// </summary>
        public DialogResult DoValenceChange(ICollection invalidValences) {
            DialogResult result = DialogResult.Ignore;
            if (this.Renderer?.Preferences != null && this.Renderer.Preferences.PromptInvalidValence && Molecule != null && invalidValences != null && invalidValences.Count > 0) {
                bool canReduce = false;
                ICollection atomsWithPossibleBondOrderChange = GetAtomsWithPossibleBondOrderChange(invalidValences);
                // Reduction is offered only when every invalid atom is a candidate for a
                // bond-order change.
                if (atomsWithPossibleBondOrderChange != null && atomsWithPossibleBondOrderChange.Count == invalidValences.Count) {
                    canReduce = true;
                }
                Molecule molReduced = null;
                if (canReduce) {
                    // Only whether this returns a molecule is used, to enable the reduce button;
                    // the actual change is made later on Molecule by ReduceBondOrder.
                    molReduced = GetMoleculeWithReducedBondOrder(Molecule, invalidValences);
                }
                // The selection is replaced by the invalid atoms, and Refresh runs before the
                // modal dialog so the highlighting is visible behind it.
                UnselectAll();
                foreach (Atom a in invalidValences) {
                    SelectObject(a);
                }
                Refresh();
                ValenceWarningForm f = new ValenceWarningForm();
                // The undo choice is enabled only when the current molecule reports itself
                // undoable.
                f.EnableUndo(Molecule.Undoable);
                f.EnableReduceBondOrder(molReduced != null);
                f.ShowDialog(this);
                result = f.DialogResult;
                switch (f.DialogResult) {
                    case DialogResult.Cancel:
                        // undo action occured
                        if (UndoManager.Running) {
                            // An open undo block is closed first so the following Undo acts on a
                            // complete block.
                            EndUndoBlock();
                        }
                        //undo also gets ride of the cancel undo!!! that way you cannot see it in the undo list
                        if (UndoManager.CanUndo) {
                            UndoManager.Undo();
                            foreach (Atom a in invalidValences) {
                                if (a != null && a.Molecule == Molecule) {
                                    // Only atoms still belonging to the current molecule are
                                    // reset, so later valence checks on them start fresh.
                                    a.ResetValenceCheck();
                                }
                            }
                        }
                        break;
                    case DialogResult.Retry:
                        // The boolean result is discarded; the caller still receives Retry whether
                        // or not every atom was repaired.
                        ReduceBondOrder(Molecule, invalidValences);
                        foreach (Atom a in invalidValences) {
                            if (a != null && a.Molecule == Molecule) {
                                a.ResetValenceCheck();
                            }
                        }
                        break;
                }
                // Contents are updated and the view refreshed for every dialog outcome, including
                // Ignore.
                Renderer.UpdateContents();
                Refresh();
            }
            return result;
        }

        /// <summary>
        /// Wraps a single node in a list for the collection overload; a null node yields null.
        /// </summary>
        public ICollection GetExceededValenceAtoms(Node from) {
            ICollection ret = null;
            if (from != null) {
                ArrayList textSelected = new ArrayList {from};
                ret = GetExceededValenceAtoms(textSelected);
            }
            return ret;
        }

        /* returns the list of the atoms that exceeded there valence
         */
        public ICollection GetExceededValenceAtoms(ICollection from) {
            // Returns null rather than an empty list when no atom qualifies, so callers must test
            // for null.
            ArrayList ret = null;
            // Without renderer preferences the check counts as disabled.
            bool performValenceCheck = this.Renderer?.Preferences != null ? this.Renderer.Preferences.PromptInvalidValence : false;
            // _lastCheckValencePreferenceState persists between calls; whenever the
            // PromptInvalidValence setting differs from the previous call, every atom of Molecule
            // has its valence check reset.
            if (_lastCheckValencePreferenceState != performValenceCheck) {
                if (Molecule.AtomCount > 0) {
                    foreach (Atom atom in Molecule.Atoms) {
                        atom.ResetValenceCheck();
                    }
                }
                _lastCheckValencePreferenceState = performValenceCheck;
            }

            // Makes two passes: first atoms listed directly, then the atoms at both ends of listed
            // bonds. Bond-end atoms already collected are not added again.
            if (performValenceCheck && from != null && from.Count > 0) {
                foreach (object o in from) {
                    if (o is Atom) {
                        Atom atom = o as Atom;
                        bool add = false;
                        ArrayList p = atom.GetAbbrevSgroupParents();
                        // Despite its name, add set to true excludes the atom: atoms inside any
                        // collapsed abbreviation Sgroup (ExpandedFlag false) are never reported.
                        if (p != null && p.Count > 0) {
                            foreach (Sgroup parent in p) {
                                if (!parent.ExpandedFlag) {
                                    add = true;
                                }
                            }
                        }

                        // The memory variant of the check is used here, which is why the reset
                        // above matters when the preference changes.
                        if (!add && !atom.ValenceCheckWithMemory(false)) {
                            if (ret == null)
                                ret = new ArrayList();
                            ret.Add(atom);
                        }
                    }
                }

                foreach (object o in from) {
                    if (o is Bond) {
                        Bond bond = o as Bond;
                        if (bond.AtomCount > 0) {
                            foreach (Atom atom in bond.Atoms) {
                                // Example: from holds bond A–B, A sits in a collapsed abbreviation
                                // and B exceeds its valence; the result is {B}.
                                if (ret == null || !ret.Contains(atom)) {
                                    bool add = false;
                                    ArrayList p = atom.GetAbbrevSgroupParents();
                                    if (p != null && p.Count > 0) {
                                        foreach (Sgroup parent in p) {
                                            if (!parent.ExpandedFlag) {
                                                add = true;
                                            }
                                        }
                                    }
                                    if (!add && !atom.ValenceCheckWithMemory(false)) {
                                        if (ret == null)
                                            ret = new ArrayList();
                                        ret.Add(atom);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the boundingbox of the displayed molecule
        /// without expensive sequence rendering.
        /// </summary>
        /// <returns></returns>
        internal BoundingBox GetStructureBoundingBoxNoSequence(Molecule mol) {
            // Sequence view is switched off on the shared prefs while measuring; the flag is left
            // false afterwards whatever its earlier value.
            prefs.TemporaryTurnOffSequenceView = true;
            BoundingBox bbox = GetStructureBoundingBox(mol);
            prefs.TemporaryTurnOffSequenceView = false;
            return bbox;
        }

        /// <summary>
        /// Gets the BoundingBox of a molecule, use this instead of Molecule.RecalculateBBox() to take into account display 4.0 mode
        /// </summary>
        /// <param name="mol"></param>
        /// <returns></returns>
        internal BoundingBox GetStructureBoundingBox(Molecule mol) {
            // if the renderer has not been defined create one
            if (_privateRenderer == null) {
                // _privateRenderer is created on first use and then kept across calls, so
                // measuring never disturbs the main Renderer's contents.
                _privateRenderer = new MoleculeRenderer(prefs, this);
                _privateRenderer.InitializeRenderers();
                _privateRenderer.ParentComponent = Renderer.ParentComponent;
                _privateRenderer.Type = Canvas.MainEditorType;
            }
            else {
                // On reuse, the parent component is taken again from the main renderer if the
                // stored one was disposed, and the current prefs are reapplied before Reset.
                if (_privateRenderer.ParentComponent.IsDisposed)
                    _privateRenderer.ParentComponent = Renderer.ParentComponent;
                // set the new prefs and update the renderers
                _privateRenderer.prefs = prefs;
                _privateRenderer.Reset();
            }
            // The scale is copied from the main renderer so the returned box is in the same units
            // as the display.
            _privateRenderer.OverallScale = Renderer.ActualSizeScale;
            // Sequence view is suppressed only while the molecule is added; the flag is cleared
            // again before the box is requested.
            _privateRenderer.prefs.TemporaryTurnOffSequenceView = true;
            // add the molecule to the renderer
            if (mol != null) {
                _privateRenderer.AddMolecule(mol);
            }
            _privateRenderer.prefs.TemporaryTurnOffSequenceView = false;
            // The renderer is reset and cleared after measuring so the molecule does not stay
            // attached to it between calls. A null mol measures an empty renderer.
            BoundingBox bbox = _privateRenderer.GetStructureBoundingBox();
            _privateRenderer.Reset();
            _privateRenderer.Clear();
            return bbox;
        }

        //we need to move the molecule in the center of the document before rendering
        //because DG might crash
        internal bool AdjustStructureToDocument(Molecule mol, bool DoTranslation, bool allowcancel) {
            // Returns false only when the user cancels the resizing dialog; every other path,
            // including an infinite bounding box, returns true. A molecule other than the
            // document's Molecule is measured with the private renderer, and the current one with
            // the main Renderer.
            Canvas c = Renderer;
            BoundingBox bbox;
            if (mol != Molecule) {
                if (mol.HasSequence()) {
                    mol.CenterSequence();
                }
                bbox = GetStructureBoundingBox(mol);
                // An infinite bound from the renderer is replaced by the molecule's own BBox edges
                // when that box is not empty.
                if(bbox.HasInfiniteBound) {
                    if (!mol.BBox.IsEmpty) {
                        bbox.Left = mol.BBox.Left;
                        bbox.Right = mol.BBox.Right;
                        bbox.Bottom = mol.BBox.Bottom;
                        bbox.Top = mol.BBox.Top;
                    }
                }
            }
            else {
                bbox = Renderer.GetStructureBoundingBox();
            }
            if (bbox != null) {
                // An infinite width or height leaves the molecule and view untouched.
                if (Double.IsInfinity(bbox.Width) || Double.IsInfinity(bbox.Height)) {
                    //FIX MAY GET ALL OUT OF WHACK ADJUSTING STRUCTURE TO DOCUMENT
                    return true; // this may be the chemdraw bug
                }
            }
            Point3d center;
            if (bbox != null) {
                center = bbox.Center;
            }
            else {
                center = new Point3d(0, 0);
            }
            // minwidth and minheight are the visible window extent in object units; the document
            // extents are inches times OBJECTUNITSPERINCH.
            double minwidth = c.objectdistance(c.width);
            double minheight = c.objectdistance(c.height);
            double documentwidthinobjectspace = c.DocumentWidth * Canvas.OBJECTUNITSPERINCH;
            double documentheightinobjectspace = c.DocumentHeight * Canvas.OBJECTUNITSPERINCH;
            // The dialog or stored scaling applies only when the structure is wider or taller than
            // the document.
            if (bbox.Width > documentwidthinobjectspace || bbox.Height > documentheightinobjectspace) {
                //offer the choice to ScaleStructureToFit or default values
                ResizingDialog rsd = new ResizingDialog();
                // The fit ratio targets 80% of the document and takes the smaller axis ratio.
                // Example: a box twice the document width gives 0.8/2 = 0.4; if the height ratio
                // is 0.3, ratio becomes 0.3.
                double newdocwidth = c.DocumentWidth * Canvas.OBJECTUNITSPERINCH * .8;
                double newdocheight = c.DocumentHeight * Canvas.OBJECTUNITSPERINCH * .8;
                double ratio = 1;
                if (bbox.Width > newdocwidth) {
                    ratio = newdocwidth / bbox.Width;
                }
                if (bbox.Height > newdocheight) {
                    double ratio2 = newdocheight / bbox.Height;
                    if (ratio2 < ratio) {
                        ratio = ratio2;
                    }
                }
                // Below 0.2 (more than five times the 80% area) fitting and scaling the settings
                // are disabled in the dialog.
                if (ratio < .2) {
                    rsd.UseSettingsCheckBox.Enabled = false;
                    rsd.FitDocument.Enabled = false;
                }
                else {
                    rsd.UseSettingsCheckBox.Enabled = true;
                    rsd.FitDocument.Enabled = true;
                }
                // With allowcancel the control box and cancel button are shown and OK moves right
                // to make room; otherwise there is no way to back out.
                if (allowcancel) {
                    rsd.ControlBox = true;//show a way to quit out of an blow up structure
                    rsd.cancelButton.Visible = true;
                    rsd.OK.Location = new System.Drawing.Point(167, 235);
                }
                else {
                    rsd.ControlBox = false;
                    rsd.cancelButton.Visible = false;
                    rsd.OK.Location = new System.Drawing.Point(129, 235);
                }
                // prefs.ResizeDialog decides whether the user is asked, or the stored ScaleFit
                // choice is applied silently in the else branch.
                if (prefs.ResizeDialog) {
                    if (rsd.ShowDialog(this) == DialogResult.Cancel) {
                        return false;
                    }
                    // Remembering the choice turns the dialog off for later calls and copies that
                    // setting into ResizePreferences.
                    if (rsd.rememberMyChoice) {
                        prefs.ResizeDialog = !rsd.rememberMyChoice;
                        ResizePreferences.ResizeDialog = prefs.ResizeDialog;
                    }

                    switch (rsd.Result) {
                        case ResizingDialog.ResultType.ExtendCanvas:
                            // The page grows to fit the box: width is whole inches plus one,
                            // height whole inches truncated. Example: 9.4 by 12.7 inches gives 10
                            // by 12.
                            mol.SetPaperKind(PageSettings,
                                              (int)(bbox.Width / Canvas.OBJECTUNITSPERINCH) + 1,
                                              (int)(bbox.Height / Canvas.OBJECTUNITSPERINCH)
                                              );
                            Renderer.Refresh(); // necessary for update of area
                            if (rsd.rememberMyChoice) {
                                prefs.ScaleFit = DisplayPreferences.ScaleType.ExtendCanvas;
                                ResizePreferences.ScaleFit = DisplayPreferences.ScaleType.ExtendCanvas;
                            }
                            // Disposed here because this case returns before the common dispose
                            // below.
                            rsd.Dispose();
                            rsd = null;
                            // Sequence molecules are only shifted so that a negative bottom or
                            // left edge moves to zero. Other molecules go through
                            // TranslateMoltoCenterDoc when the box is smaller than the window or
                            // larger than the document.
                            if (mol.HasSequence()) {
                                if (bbox.Bottom < 0 || bbox.Left < 0 || bbox.Top > documentheightinobjectspace || bbox.Right > documentwidthinobjectspace) {
                                    double dl = 0;
                                    double db = 0;
                                    if (bbox.Bottom < 0) {
                                        db = -bbox.Bottom;
                                    }
                                    if (bbox.Left < 0) {
                                        dl = -bbox.Left;
                                    }
                                    if (bbox.Top > documentheightinobjectspace) {
                                        db = -bbox.Bottom;
                                    }
                                    if (bbox.Right > documentwidthinobjectspace) {
                                        dl = -bbox.Left;
                                    }
                                    mol.Translate(dl, db);
                                }
                            }
                            else {
                                if (bbox.Width < minwidth || bbox.Height < minheight || bbox.Width > documentwidthinobjectspace || bbox.Height > documentheightinobjectspace) {
                                    //then it is too big, shrink to fit or reset settings
                                    TranslateMoltoCenterDoc(c, mol, bbox, documentwidthinobjectspace, documentheightinobjectspace);
                                }

                            }
                            ZoomDocTo100Percent = true; //could be nice to give this choice to the user
                            // Returning here skips the re-measure and the final view positioning
                            // below.
                            return true;
                        case ResizingDialog.ResultType.DoNotScale:
                            if (rsd.rememberMyChoice) {
                                prefs.ScaleFit = DisplayPreferences.ScaleType.DoNotScale;
                                ResizePreferences.ScaleFit = DisplayPreferences.ScaleType.DoNotScale;
                            }
                            break;
                        case ResizingDialog.ResultType.ScaleToFit:
                            // Scales around the box's left/top corner by ratio; display
                            // preferences are scaled too only when that checkbox is enabled and
                            // checked.
                            ScaleSketchAction.ScaleSketch(mol, Renderer.Preferences, bbox.Left, bbox.Top, ratio, true, false);
                            if (rsd.UseSettingsCheckBox.Enabled && rsd.UseSettingsCheckBox.Checked) {
                                ScaleSketchAction.ScalePreferences(this.prefs, ratio, true);
                                PreferencesModified = true;
                                prefs = prefs;
                            }
                            if (rsd.rememberMyChoice) {
                                prefs.ScaleFit = DisplayPreferences.ScaleType.ScaleToFit;
                                ResizePreferences.ScaleFit = DisplayPreferences.ScaleType.ScaleToFit;
                            }
                            break;
                        case ResizingDialog.ResultType.ScaleToStdBondLength:
                            // Rescales so bonds match the preferred standard bond length,
                            // regardless of the computed ratio.
                            mol.ScaleModeBondLengthTo(prefs.StandardBondLength); //resize to a document
                            if (rsd.rememberMyChoice) {
                                prefs.ScaleFit = DisplayPreferences.ScaleType.ScaleToStdBondLength;
                                ResizePreferences.ScaleFit = DisplayPreferences.ScaleType.ScaleToStdBondLength;
                            }
                            break;
                    }
                    
                    // The box is measured again after scaling, except for the document's own
                    // Molecule, which keeps the earlier box; large sequence structures are
                    // measured without rendering.
                    if (mol != Molecule) {
                        if (mol.IsLargeSequenceStructure())
                            bbox = Renderer.GetStructureBoundingBoxWithoutRendering(mol);
                        else
                            bbox = GetStructureBoundingBox(mol);
                    }
                    if (bbox != null) {
                        center = bbox.Center;
                    }
                    else {
                        center = new Point3d(0, 0);
                    }
                    if (rsd.rememberMyChoice) {
                        // Saves the remembered choice to the preferences file so it survives the
                        // session.
                        PreferencesAction.SavePreferencesSettings(ResizePreferences, PreferencesPathFileName);
                    }
                    rsd.Dispose();
                    rsd = null;
                }
                else {
                    // No dialog is shown; DoNotScale has no case here and falls through to the
                    // re-measure unchanged.
                    switch (prefs.ScaleFit) {
                        case DisplayPreferences.ScaleType.ExtendCanvas:
                            mol.SetPaperKind(PageSettings,
                                              (int)(bbox.Width / Canvas.OBJECTUNITSPERINCH) + 1,
                                              (int)(bbox.Height / Canvas.OBJECTUNITSPERINCH)
                                              );
                            Renderer.Refresh(); // necessary for update of area
                            if (mol.HasSequence()) {
                                if (bbox.Bottom < 0 || bbox.Left < 0 || bbox.Top > documentheightinobjectspace || bbox.Right > documentwidthinobjectspace) {
                                    double dl = 0;
                                    double db = 0;
                                    if (bbox.Bottom < 0) {
                                        db = -bbox.Bottom;
                                    }
                                    if (bbox.Left < 0) {
                                        dl = -bbox.Left;
                                    }
                                    if (bbox.Top > documentheightinobjectspace) {
                                        db = -bbox.Bottom;
                                    }
                                    if (bbox.Right > documentwidthinobjectspace) {
                                        dl = -bbox.Left;
                                    }
                                    mol.Translate(dl, db);
                                }
                            }
                            else {
                                if (bbox.Width < minwidth || bbox.Height < minheight || bbox.Width > documentwidthinobjectspace || bbox.Height > documentheightinobjectspace) {
                                    //then it is too big, shrink to fit or reset settings
                                    TranslateMoltoCenterDoc(c, mol, bbox, documentwidthinobjectspace, documentheightinobjectspace);
                                }

                            }
                            ZoomDocTo100Percent = true; //could be nice to give this choice to the user
                            return true;
                        case DisplayPreferences.ScaleType.ScaleToFit:
                            ScaleSketchAction.ScaleSketch(mol, Renderer.Preferences, bbox.Left, bbox.Top, ratio, true, false);
                            // rsd was created but never shown, so this reads the enabled state set
                            // by the ratio test and the dialog's default checked state.
                            if (rsd.UseSettingsCheckBox.Enabled && rsd.UseSettingsCheckBox.Checked) {
                                ScaleSketchAction.ScalePreferences(prefs, ratio, true);
                                PreferencesModified = true;
                                prefs = prefs;
                            }
                            break;
                        case DisplayPreferences.ScaleType.ScaleToStdBondLength:
                            mol.ScaleModeBondLengthTo(prefs.StandardBondLength); //resize to a document
                            break;
                    }
                    if (mol != Molecule) {
                        if (mol.IsLargeSequenceStructure())
                            bbox = Renderer.GetStructureBoundingBoxWithoutRendering(mol);
                        else
                            bbox = GetStructureBoundingBox(mol);
                    }
                    if (bbox != null) {
                        center = bbox.Center;
                    }
                    else {
                        center = new Point3d(0, 0);
                    }
                }
            }
            // Final positioning has three cases: a box smaller than the window on both axes, a box
            // that fits inside the document, and anything larger, which is handled by zooming.
            if (bbox.Width < minwidth && bbox.Height < minheight) {
                //If the point 0, 0 is on the screen then put 0, 0 in the middle of the window
                //otherwise, put the center of the doc in the center of the window
                Point3d pos = c.CenterOfDisplay;
                // Screen positions of the document's origin and far corner decide, per axis,
                // whether pos is set to the document midpoint.
                float x0 = c.screenx(0);
                float y0 = c.screeny(0);
                float xw = c.screenx(c.DocumentWidth * Canvas.OBJECTUNITSPERINCH);
                float yh = c.screeny(c.DocumentHeight * Canvas.OBJECTUNITSPERINCH);
                if (x0 >= 0 && xw <= c.width) {
                    pos.x = c.DocumentWidth * Canvas.OBJECTUNITSPERINCH / 2;
                }
                if (y0 >= 0 && yh <= c.height) {
                    pos.y = c.DocumentHeight * Canvas.OBJECTUNITSPERINCH / 2;
                }
            }
            else if (bbox.Width < documentwidthinobjectspace && bbox.Height < documentheightinobjectspace) {
                //all the molecule is in the document
                // make it visible
                if (bbox.Bottom < 0 || bbox.Left < 0 || bbox.Top > documentheightinobjectspace || bbox.Right > documentwidthinobjectspace) {
                    // Moves the molecule back inside the document when an edge sticks out, then
                    // centres the view on the page middle.
                    double dl = 0;
                    double db = 0;
                    if (bbox.Bottom < 0) {
                        db = -bbox.Bottom;
                    }
                    if (bbox.Left < 0) {
                        dl = -bbox.Left;
                    }
                    if (bbox.Top > documentheightinobjectspace) {
                        db = -bbox.Bottom;
                    }
                    if (bbox.Right > documentwidthinobjectspace) {
                        dl = -bbox.Left;
                    }
                    mol.Translate(dl, db);
                }
                Point3d pt = new Point3d(c.DocumentWidth * Canvas.OBJECTUNITSPERINCH / 2,
                                          c.DocumentHeight * Canvas.OBJECTUNITSPERINCH / 2);
                c.CenterOfDisplay = pt;
                // Cleared so the final translation does not move the molecule again after the
                // page-centred placement.
                DoTranslation = false;
            }
            else {
                //scale the molecule to make is possible to display it all
                double newwidth = c.objectdistance(c.width);
                // Zoom is the smaller of window/box per axis. Example: window 1000 units by 800,
                // box 2500 by 1000 gives min(0.4, 0.8) = 0.4.
                newwidth = newwidth / bbox.Width;
                double newheight = c.objectdistance(c.height);
                newheight = newheight / bbox.Height;
                c.MatrixHelper.ControlZoom = (float)Math.Min(newwidth, newheight);
                // this causes setting Needs Saving
                UpdateNeedsSavingState(null, null);
                Point3d p = bbox.Center;
                c.CenterOfDisplay = p;
            }
            // When still requested, the molecule is moved to the centre of the page or object
            // area.
            if (DoTranslation) {
                TranslateMolToCenter(c, mol, bbox);
            }
            return true;
        }

        /// <summary>
        /// Shifts a box with negative bottom or left to zero and centres the view on the document
        /// middle. Example: Left −30, Bottom 10 gives dl 30, db 0.
        /// </summary>
        private void TranslateMoltoCenterDoc(Canvas c, Molecule mol, BoundingBox bb, double documentwidthinobjectspace, double documentheightinobjectspace) {
            double dl = 0;
            double db = 0;
            if (bb.Bottom < 0) {
                db = -bb.Bottom;
            }
            if (bb.Left < 0) {
                dl = -bb.Left;
            }
            if (bb.Top > documentheightinobjectspace) {
                db = -bb.Bottom;
            }
            if (bb.Right > documentwidthinobjectspace) {
                dl = -bb.Left;
            }
            mol.Translate(dl, db);
            Point3d pt = new Point3d(c.DocumentWidth * Canvas.OBJECTUNITSPERINCH / 2,
                                              c.DocumentHeight * Canvas.OBJECTUNITSPERINCH / 2);
            c.CenterOfDisplay = pt;
        }

        /// <summary>
        /// Targets the centre of MatrixHelper's page rectangle, switching per axis to the object
        /// rectangle centre when the box or the page is larger. Without MatrixHelper it uses
        /// CenterOfDisplay. Example: page 0..800 gives px 400; box centre 350 gives dx 50.
        /// </summary>
        private void TranslateMolToCenter(Canvas c, Molecule mol, BoundingBox bbox) {
            if (c != null && mol != null) {
                float px = (float)c.CenterOfDisplay.x;
                float py = (float)c.CenterOfDisplay.y;

                // centering was broken when displaying atom labels,
                // center calculations now have to be based
                // on the controlling rectangle and not
                // the control rectangle
                if (c.MatrixHelper != null) {
                    px = (c.MatrixHelper.PageRectangle.Right + c.MatrixHelper.PageRectangle.Left) / 2.0f;
                    if (bbox.Width > c.MatrixHelper.PageRectangle.Width
                        || c.MatrixHelper.PageRectangle.Width > c.MatrixHelper.ObjectRectangle.Width) {
                        px = (c.MatrixHelper.ObjectRectangle.Right + c.MatrixHelper.ObjectRectangle.Left) / 2.0f;
                    }
                    py = (c.MatrixHelper.PageRectangle.Top + c.MatrixHelper.PageRectangle.Bottom) / 2.0f;
                    if (bbox.Height > c.MatrixHelper.PageRectangle.Height
                        || c.MatrixHelper.PageRectangle.Height > c.MatrixHelper.ObjectRectangle.Height) {
                        py = (c.MatrixHelper.ObjectRectangle.Top + c.MatrixHelper.ObjectRectangle.Bottom) / 2.0f;
                    }
                }

                double dx = px - bbox.Center.x;
                double dy = py - bbox.Center.y;
                mol.Translate(dx, dy);
                // if mol is an EntityPart of the document then save modification to document
                // In fact this always work for model created in the document
                if (mol.IsAModel) {
                    // Model molecules also record the shift through SaveCenteringDeltaValue.
                    mol.SaveCenteringDeltaValue(dx, dy);
                }
            }
        }

        /// <summary>
        /// puts the structure in the document so that is completely visible
        /// </summary>
        public void MakeAllStructureVisible() {
            // Zoom only ever shrinks the view: OverallScale is multiplied by z only when z is
            // below 1 and non-zero. Example: w 0.5 and h 0.8 halve the scale. The view is then
            // centred on the structure, with per-axis overrides when both structure and document
            // fit in the window.
            Canvas c = Renderer;
            if (c != null) {
                // get the max width of the molecule
                BoundingBox bbox = c.GetStructureBoundingBox();

                // if there is a structure
                if (!Double.IsInfinity(bbox.Width)
                    && !Double.IsInfinity(bbox.Height)) {
                    // determine the zoom for the width and height
                    double w = c.objectdistance(c.width) / bbox.Width;
                    // These ratios are how much of the box fits in the window on each axis.
                    double h = c.objectdistance(c.height) / bbox.Height;
                    // get the zoom level needed
                    double z = Math.Min(w, h);
                    // scale the view by the min of the two factors
                    if (z != 0.0 && z < 1.0) {
                        c.OverallScale *= z;
                        // this causes setting Needs Saving
                        UpdateNeedsSavingState(null, null);
                    }
                    // put the center of the structure to be the center of the
                    // control area
                    Point3d p = new Point3d(bbox.Center);

                    // now allow for options on the shifting
                    // shift the view to the center if width or height is > document width or height
                    double docobjectwidth = Renderer.DocumentWidth * Canvas.OBJECTUNITSPERINCH;
                    // When a small structure sits in a document smaller than the window, that axis
                    // is centred on half the window; y uses a negative offset, matching the
                    // fallback below.
                    double docobjectheight = Renderer.DocumentHeight * Canvas.OBJECTUNITSPERINCH;
                    if (
                        bbox.Width < docobjectwidth &&
                        docobjectwidth < c.objectdistance(Renderer.width)
                            ) //particular case of a very small structure in a lrge doc
                        p.x = c.objectdistance(c.width / 2);
                    if (
                        bbox.Height < docobjectheight &&
                        docobjectheight < c.objectdistance(Renderer.height)
                            ) //particular case of a very small structure in a lrge doc
                        p.y = -c.objectdistance(c.height / 2);
                    c.CenterOfDisplay = p;
                }
                else {
                    //FIX MAY GET ALL OUT OF WHACK UPON READING MOLECULE ON CreateFromMolFile
                    Point3d p = c.CenterOfDisplay;
                    // Without a finite structure box, the view centre becomes half the window
                    // width and minus half its height.
                    p = new Point3d(c.objectdistance(c.width / 2),
                        -c.objectdistance(c.height / 2));
                    c.CenterOfDisplay = p;
                }
            }
        }

        /// <summary>
        /// Use the papersize width and height to determine the unit of the ruler
        /// </summary>
        /// <param name="papersize"></param>
        internal void SetRulerUnitFromPaperSize(PaperSize papersize) {
            // if either width or height is a multiple of 1/4 inch use
            // the inch
            if ((papersize.Width % 25 == 0) || (papersize.Height % 25 == 0)) {
                // PaperSize dimensions are in hundredths of an inch, so a multiple of 25 is a
                // quarter inch. Example: 850 wide gives inches; 827 by 1169 gives 2 and 19 as
                // remainders, so centimetres.
                RulerUnit = Units.Inch;
            }
            else {
                RulerUnit = Units.Cm;
            }
        }

        /// <summary>
        /// Sets rulerunit, rulermargins, grid center and adjust scrollbars
        /// </summary>
        /// <param name="value"></param>
        public override PageSettings PageSettings {
            get {
                return base.PageSettings;
            }
            set {
                try {
                    // The base value is set first because the steps below read PaperSize back
                    // through this.PageSettings.
                    base.PageSettings = value;
                    // set ruler unit
                    PaperSize papersize = this.PageSettings.PaperSize;
                    SetRulerUnitFromPaperSize(papersize);
                    RulerMargins = value.Margins;
                    // The grid is recentred only when the renderer and its grid exist.
                    if (this.Renderer != null && this.Renderer.GridRenderer != null) {
                        // make sure the grid has a point at 0, 0
                        this.Renderer.GridRenderer.ResetCenter();
                    }
                    // If InvalidPrinterException is thrown, the remaining steps are skipped and
                    // the exception is swallowed.
                    AdjustScrollBarsIfNeeded();
                    RefreshRulers();
                }
                catch (InvalidPrinterException) {
                    // printer is not valid
                    // do nothing here the page size is already set
                }
            }
        }
        #endregion
    }
}
