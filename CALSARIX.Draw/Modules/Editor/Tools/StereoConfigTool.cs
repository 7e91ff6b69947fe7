/*
 * Adds stereo configuration entries to the atom popup menu and carries them out: switching wedge
 * bonds off, inverting them, or assigning R or S through a script run on a molfile. For R or S,
 * each fragment touched by the selection is copied and written as a V3000 molfile, with the
 * selected atoms marked in an XMDLDRAW/STEREO collection. The result is read back, moved onto the
 * original position and merged into the canvas molecule in place of that fragment. When the script
 * message shows a second count above the first, the new stereo atoms are checked with a CIP
 * perception script. Atoms it reports as undefined are highlighted in a modal message dialog,
 * which an ok_message command closes. noneStereoCenters and fragParents live across calls and are
 * cleared at the start of each R or S run.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Timers;


using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Dialogs;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Tool for setting the stereo configuration of atoms.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public class StereoConfigTool : EditorTool
    {
        //************************************
        //** Constructor                    **
        //************************************
        //***********************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="w"></param>
        public StereoConfigTool(GenericEditorModule editor, Widget w) :
            base(editor, w) 
        {
            // init commands handled by other widgets that I should be aware of
            string[] handlerUpdateableCmds =
                    {
                        MESSAGEDIALOG
                    };

            // READ Scripts here
            try
            {
                // The script texts are static and set on every construction, so all instances
                // share the last values. SetToRS picks SETTORSCRPT or SETTOSSCRPT by command, and
                // handleError runs PERCEIVECIPSSCRPT.
                SETTORSCRPT = "CALSARIXDrawSetRorS(\"R\");\n";
                SETTOSSCRPT = "CALSARIXDrawSetRorS(\"S\");\n";
                PERCEIVECIPSSCRPT = "CALSARIXDrawPerceiveCentersForCIP();\n";
            }
            catch (Exception e)
            {
                Console.WriteLine("Unable to read script: " + e.Message);
            }
            

            try
            {
                // cheshSupport is used only by handleError. If creating it throws, it stays null,
                // handleError skips the perception run, and no atoms are highlighted.
                if(cheshSupport == null)
                    cheshSupport = new CheshireSupport(Editor, null);
            }
            catch (Exception e)
            {
                Utils.Log.Error(e, "Unable to get Cheshire");
            }

            // Registering MESSAGEDIALOG lets handleError later fetch the message dialog widget
            // with GetUpdateableWidget(MESSAGEDIALOG).
            UpdateableCmds = handlerUpdateableCmds;
        }


        /// <summary>
        /// GetHandledObjectTypes - get targets this guy handles
        /// </summary>
        public override NodeProperty[] HandledObjectTypes
        {
            get { return toolObjectTypes; }
        }

        internal static NodeProperty[] toolObjectTypes =
        {
            Chemistry.Atom.OTYPE
        };
      
        /// <summary>
        /// These stay empty until the first StereoConfigTool is constructed.
        /// </summary>
        public static string SETTORSCRPT = String.Empty;
        public static string SETTOSSCRPT = String.Empty;
        public static string PERCEIVECIPSSCRPT = String.Empty;

        /// <summary>
        /// These menu names are compared against DrawMenuItem.MenuName in AddMenuItemsToPopup and
        /// ActionPerformed.
        /// </summary>
        public const string SETTOR = "setToR";
        public const string SETTOS = "setToS";
        public const string INVERT = "invert";
        public const string OFF = "off";

        public const string STEREOCONFIG = "stereoconfig";
        public const string MESSAGEDIALOG = "messagedialog";
        public const string OKMESSAGE = "ok_message";

        /// <summary>
        /// Set by handleError when the message dialog is shown, and used by closeDialog to end it.
        /// </summary>
        internal PropertiesDialog currentDialog = null;
        private CheshireSupport cheshSupport;
        // May contain entires to dispose
        [CleanupHint(CleanupHint.Hint.ClearList)]
        private ArrayList noneStereoCenters = new ArrayList();

        // May contain entires to dispose
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private System.Collections.Hashtable fragParents = null;

        //************************************
        //** CanvasObjectStateChangeListener **
        //************************************
        //***********************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="currentMenuItems"></param>
        /// <param name="ev"></param>
        /// <param name="canvasObject"></param>
        public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject,  CALSARIX.Draw.Rendering.Canvas canvas)
        {
            // Atoms come from an atom or fragment selection. With only fragments selected the atom
            // entry is null, so no menu is shown. With no selection and no child object, every
            // atom of the molecule is used.
            ArrayList selectedAtoms = null;
            Molecule mol = ((MoleculeRenderer)canvas).Molecule;
            if (selectedObjectsHash[Atom.OTYPE] != null || selectedObjectsHash[Fragment.OTYPE] != null)
            {
                selectedAtoms = (System.Collections.ArrayList)selectedObjectsHash[Atom.OTYPE];
            }
            else if (childObject == null && selectedObjectsHash.Count <= 0)
            {
                if (mol.AtomCount > 0)
                    selectedAtoms = mol.Atoms;
            }

            // Nothing is shown for an empty atom list or when CheckForReagentFragment returns
            // true.
            if (currentMenuItems != null && selectedAtoms != null && selectedAtoms.Count > 0 && !CheckForReagentFragment())
            {
                ClearActiveMenuItems();

                for (int singleMenuIndex=0;  singleMenuIndex < currentMenuItems.Count; singleMenuIndex++)
                {
                    System.ComponentModel.Component menuComponent = (System.ComponentModel.Component)currentMenuItems[singleMenuIndex];
                    string actualMenuName = string.Empty;
                    if (menuComponent is DrawMenuItem)
                        actualMenuName = ((DrawMenuItem)menuComponent).MenuName;

                    // check for polymer . Not sure how we come up with actual clicking on shape
                    // of atom but to do that , we start with this tool and need to continue here
                    // with the check
                    bool hasPolymers = false;
                    // An atom named "Pol" or a multi-end atom marks the selection as polymer,
                    // which keeps this menu item out of the active items below.
                    for(int atomIndex = 0; atomIndex < selectedAtoms.Count; atomIndex++)
                    {
                        Atom singleAtom = (Atom)selectedAtoms[atomIndex];
                        if ("Pol".Equals((String)singleAtom.GetProperty(Atom.NAME)) || singleAtom.MultiEndAtom)
                        {
                            hasPolymers = true;
                        }
                    }

                    // Inside a submenu, the set-to-R and set-to-S entries are disabled when any
                    // fragment holding a selected atom is a 3D structure; other sub-entries keep
                    // their state.
                    if ((menuComponent as ToolStripMenuItem).HasDropDownItems)
                    {
                        foreach (DrawMenuItem dmi in (menuComponent as ToolStripMenuItem).DropDown.Items)
                        {
                            actualMenuName = dmi.MenuName;
                            if (actualMenuName.Equals(SETTOS) || actualMenuName.Equals(SETTOR))
                            {
                                // Stereo_Config on 3D structure
                                if (ThreeDSelected(selectedAtoms))
                                    dmi.Enabled = false;
                                else
                                    dmi.Enabled = true;
                            }
                        }
                    }

                    // Stereo_Config is not allowed on polymers
                    if (!hasPolymers && !IxlarixTool.IsIxlarixGenericGroup(selectedAtoms))
                        AddToActiveMenuItems(menuComponent, Atom.OTYPE);
                }

                // The menu opens at the mouse position for mouse events and at 0,0 otherwise.
                if (ev is System.Windows.Forms.MouseEventArgs)
                {
                    DisplayMenuItems(((System.Windows.Forms.MouseEventArgs)ev).X, ((System.Windows.Forms.MouseEventArgs)ev).Y, false);
                }
                else
                {
                    DisplayMenuItems(0, 0, false);
                }
            }
        }//end AddMenuItemsToPopup
        /// <summary>
        /// Clicks are forwarded unchanged to ActionPerformed.
        /// </summary>
        public override void menuItem_click(object sender, EventArgs e)
        {
            ActionPerformed(sender, e);
        }

        //*******************************
        //** ActionListener INTERFACE **
        //*******************************
        //****************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ActionPerformed(Object sender, System.EventArgs e)
        {

            // Without an atom selection, the command applies to every atom of the canvas molecule.
            ArrayList selectedAtoms = (ArrayList)selectedObjectsHash[Atom.OTYPE];
            MoleculeRenderer tmpcanvas = (CALSARIX.Draw.Rendering.MoleculeRenderer)TheCanvas;
            Molecule molecule = tmpcanvas.Molecule;
            if (selectedAtoms == null)
            {
                selectedAtoms = molecule.Atoms;
            }

            if (sender is DrawMenuItem)
            {
                string actionCommand = ((DrawMenuItem)sender).MenuName;
                if (actionCommand.Equals(OFF))
                {
                    // OFF empties the stereo type of every bond touching a selected atom, inside
                    // one undo block when an editor exists. A bond shared by two selected atoms is
                    // simply visited twice.
                    if (Editor != null)
                        Editor.BeginUndoBlock("set stereoconfiguration off");

                    for (int atomIndex = 0; atomIndex < selectedAtoms.Count; atomIndex++)
                    {
                        ArrayList adjacentBonds = ((Atom)selectedAtoms[atomIndex]).Bonds;
                        if (adjacentBonds != null)
                        {
                            for (int k = 0, bondsCount = adjacentBonds.Count; k < bondsCount; k++)
                            {
                                Bond b = (Bond)adjacentBonds[k];
                                b.Stereo = Bond.StereoBondTypeEnum.Empty;
                                b.SetSgroupChangedFlagExplicitely();
                            } // end for
                        }
                    } // end if
                    if (Editor != null)
                        Editor.EndUndoBlock();
                } // end if
                else if (actionCommand.Equals(INVERT))
                {
                    if (Editor != null)
                        Editor.BeginUndoBlock("invert stereoconfiguration");

                    for (int atomIndex = 0; atomIndex < selectedAtoms.Count; atomIndex++)
                    {
                        Atom atom = (Atom)selectedAtoms[atomIndex];
                        ArrayList adjacentBonds = atom.Bonds;
                        if (adjacentBonds != null)
                        {
                            for (int bondIndex = 0, bondsCount = adjacentBonds.Count; bondIndex < bondsCount; bondIndex++)
                            {
                                Bond currentBond = (Bond)adjacentBonds[bondIndex];
                                var stereoType = currentBond.Stereo;
                                if (stereoType == Bond.StereoBondTypeEnum.DOWN || stereoType == Bond.StereoBondTypeEnum.UP)
                                {
                                    // Only wedges whose first atom is this atom are flipped, UP to
                                    // DOWN and DOWN to UP. For example, an UP bond starting at
                                    // atom A flips when it is reached through A, but not through
                                    // its other atom. So a bond flips at most once, even when both
                                    // ends are selected.
                                    if (currentBond.AtomCount > 0 && Object.ReferenceEquals(atom, currentBond.GetAtom(0)))
                                    {
                                        if (stereoType == Bond.StereoBondTypeEnum.DOWN)
                                        {
                                            currentBond.Stereo = Bond.StereoBondTypeEnum.UP;
                                        }//end if
                                        else if (stereoType == Bond.StereoBondTypeEnum.UP)
                                        {
                                            currentBond.Stereo = Bond.StereoBondTypeEnum.DOWN;
                                        }//end if
                                    }//end if
                                }//end if
                            }//end for
                        }//end if
                    }//end for
                    if (Editor != null)
                        Editor.EndUndoBlock();
                } // end else if
                else if (actionCommand.Equals(SETTOS) || actionCommand.Equals(SETTOR))
                {
                    if (Editor != null)
                        Editor.BeginUndoBlock(actionCommand.Equals(SETTOS) ? "set stereoconfiguration to S" : "set stereoconfiguration to R");

                    // SetToRS replaces the affected fragments. Afterwards the XMDLDRAW/STEREO
                    // marker collection is removed from the canvas molecule, so the marking of
                    // selected atoms does not stay in the drawing.
                    SetToRS(actionCommand, molecule, selectedAtoms);

                    tmpcanvas.Molecule.RemoveCollection("XMDLDRAW", "STEREO");
                    TheCanvas.UpdateContents();
                    // stereo_config change the molecule richly
                    if (Editor != null)
                    {
                        Editor.EndUndoBlock();
                    }
                }
            }//end if

            // The canvas is refreshed and the formatting toolbar hidden after every menu item,
            // including names that match no branch.
            TheCanvas.UpdateContents();
            TheCanvas.ParentComponent.Refresh();
            this.Editor.HideFormattingToolbar();
        }
        /// <summary>
        /// Returns true at the first fragment holding any of the atoms that is a 3D structure. Null
        /// input gives no fragments and false.
        /// </summary>
        private bool ThreeDSelected(ArrayList atoms)
        {
            ArrayList frags = GetFragments(atoms);

            if (frags != null)
            {
                foreach (Fragment frag in frags)
                {
                    if (frag.IsThreeDStructure)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Works in three phases: compute a replacement molecule for each fragment, remove the
        /// originals, then merge the replacements and restore parent links. A fragment whose
        /// calculation fails or returns an empty molfile is left untouched, because only recorded
        /// fragments are removed.
        /// </summary>
        private void SetToRS(string command, Molecule molecule, ArrayList atoms)
        {
            ArrayList frags = GetFragments(atoms);
            // A molecule could contain many fragments.

            if (frags != null)
            {
                ArrayList outmols = new ArrayList();
                ArrayList srcmols = new ArrayList();
                ArrayList replacedFrags = new ArrayList();
                // fragParents maps the first atom of each replacement molecule to the non-molecule
                // parents of the fragment it replaces. It is filled below and emptied once the
                // parents are reattached.
                if (fragParents != null)
                    fragParents.Clear();

                bool someBondsAdded = false;
                ArrayList allNewStereoSgroupAtoms = new ArrayList();
                // noneStereoCenters is cleared on each run. handleError fills it only when
                // someBondsAdded is set; otherwise every new stereo atom goes to the absolute
                // stereo group.
                noneStereoCenters.Clear();

                for (int fragIndex = 0; fragIndex < frags.Count; fragIndex++)
                {
                    Fragment currentFragment = frags[fragIndex] as Fragment;
                    // The original chemical center is kept so the result can be moved back to the
                    // same place.
                    Point3d currentOrigin = currentFragment.ChemicalCenter;

                    // Parents of every type except Molecule are collected. The fragment is
                    // destroyed below, and these links must be restored to its replacement.
                    ArrayList parentSuperAtoms = new ArrayList();
                    foreach (NodeProperty parentType in currentFragment.ParentsTypes)
                    {
                        if (parentType != Molecule.OTYPE)
                        {
                            ArrayList parentOfType = currentFragment.GetParentsOfType(parentType);
                            if (parentOfType != null)
                                parentSuperAtoms.AddRange(parentOfType);
                        }
                    }

                    // The fragment is processed in a separate molecule with stereo rebuilt and
                    // data sgroups added, so the calculation sees only this fragment. The
                    // temporary sketch sgroup is removed again from the result after it is read.
                    Molecule cpyMol = new Molecule(Editor);
                    cpyMol.AddMolecule(currentFragment, false);
                    cpyMol.RebuildAndUpdateStereo(true);
                    cpyMol.CreateDataSgroupForConfigLabels();
                    Molecule actMol = cpyMol;
                    actMol.CreateTemporaryDataSgroupForSketchFeature();
                    string molfileforcalc;

                    // The molfile carries the passed atoms in the XMDLDRAW/STEREO collection.
                    molfileforcalc = MoleculeIO.GenerateV3000MolfileStringWithCollection(cpyMol, atoms, "XMDLDRAW/STEREO", Atom.OTYPE, false, Editor.Renderer.prefs.molPrefs);
                    string errmsg = string.Empty;
                    bool success;
                    try
                    {
                        // The calculation and the fetch of its target happen under one lock on the
                        // shared access object, so the target read belongs to this call. Any
                        // exception counts as failure with an empty result.
                        lock (Editor.EditorCheshireAccess.SyncRootInstance)
                        {
                            string script_to_execute = command.Equals(SETTOS) ? SETTOSSCRPT : SETTORSCRPT;
                            success = Editor.EditorCheshireAccess.calcStructureInstance(script_to_execute, molfileforcalc, out errmsg);
                            molfileforcalc = Editor.EditorCheshireAccess.GetTargetInstance();
                        }
                    }
                    catch { success = false; molfileforcalc = String.Empty; }

                    // errmsg is read as "a/b ...", where b is the text between the first slash and
                    // the first space. If b exceeds a, someBondsAdded is set. For "2/3 x" the
                    // difference is 1 and the flag is set; for "3/3 x" it is not.
                    if (errmsg.Length > 0)
                    {
                        string comparetoR = errmsg.Substring(0, errmsg.IndexOf("/"));
                        if (int.Parse(errmsg.Substring(errmsg.IndexOf("/") + 1, errmsg.IndexOf(" ") - (errmsg.IndexOf("/") + 1))) - int.Parse(comparetoR) > 0)
                            someBondsAdded = true;
                    }
                    if (success && molfileforcalc.Length > 0)
                    {
                        actMol = Editor.MolIO.ReadMoleculeFromString(molfileforcalc);
                        actMol.RemoveTemporaryDataSgroupForSketchFeature();

                        // Atoms left in the returned XMDLDRAW/STEREO collection are gathered
                        // across all fragments for the perception check and the absolute stereo
                        // group at the end.
                        Collection collection = actMol.GetCollection("XMDLDRAW", "STEREO");
                        if (collection != null)
                        {
                            ArrayList atmList = collection.GetChildrenOfType(Atom.OTYPE).Clone() as ArrayList;
                            if (atmList != null)
                                allNewStereoSgroupAtoms.AddRange(atmList);
                        }

                        Point3d mol_origin = actMol.ChemicalCenter;
                        // After Subtract, currentOrigin is used as the shift from the result's
                        // center back to the original one. An original center of (5,2) and a
                        // result center of (1,1) move the result by (4,1).
                        currentOrigin.Subtract(mol_origin);
                        actMol.Translate(currentOrigin.x, currentOrigin.y);

                        // add to list
                        outmols.Add(actMol);
                        srcmols.Add(cpyMol);
                        replacedFrags.Add(currentFragment);
                        // Parent nodes are flagged while they are without the fragment. The flag
                        // is cleared when the new fragment is added back to them.
                        if (parentSuperAtoms.Count > 0)
                        {
                            if (fragParents == null)
                                fragParents = new System.Collections.Hashtable();

                            for (int i = 0; i < parentSuperAtoms.Count; i++)
                            {
                                ((Node)parentSuperAtoms[i]).alwaysLiveAfterLosingChild = true;
                            }
                            // The first atom of the replacement is the key, because after merging
                            // its Fragment parent is the new fragment to attach.
                            fragParents.Add(actMol.GetAtom(0), parentSuperAtoms);
                        }
                    }//end if
                }//end for k

                // Atoms and bonds of each copy that the canvas molecule also holds are removed
                // from the canvas molecule. Highlights, collections and stereo groups are removed
                // from the copy instead. Lists are walked backwards, and the index is rechecked,
                // because removal can shrink them.
                for (int k = srcmols.Count - 1; k >= 0; k--)
                {
                    Molecule srcMol = srcmols[k] as Molecule;

                    if (srcMol.ChildrenTypes != null)
                    {
                        foreach (NodeProperty childKey in srcMol.ChildrenTypes)
                        {
                            ArrayList listOfType = srcMol.GetChildrenOfType(childKey);
                            if (listOfType != null)
                            {
                                for (int childIndex = listOfType.Count - 1; childIndex >= 0; childIndex--)
                                {
                                    if (childIndex < listOfType.Count)
                                    {
                                        Node currentChild = listOfType[childIndex] as Node;
                                        if (molecule.HasChild(currentChild))
                                        {
                                            if (currentChild is Atom || currentChild is Bond)
                                            {
                                                molecule.RemoveChild(currentChild);
                                            }
                                            else if (currentChild is HighlightInfo || currentChild is Collection || currentChild is StereoGroup)
                                            {
                                                srcMol.RemoveChild(currentChild);
                                            }
                                        }//end if
                                    }
                                }//end for
                            }
                        }//end foreach
                    }
                    srcMol.DestroyAllChildren();// remove everything from the cpy mol
                    srcMol.Destroy();   // that includes all derived data
                }//end for

                // Only fragments that got a replacement are detached from their parents and
                // destroyed, in reverse order.
                for (int k = frags.Count - 1; k >= 0; k--)
                {
                    Fragment destFrag = frags[k] as Fragment;
                    if (!replacedFrags.Contains(destFrag))
                        continue;
                    destFrag.RemoveFromParents();   // remove relation to parent
                    destFrag.DestroyOnly();
                }//end for

                // Each replacement is merged into the canvas molecule with AddMolecule.
                // Afterwards, both the replacement and the molecule returned by the merge are
                // emptied of children.
                for (int k = outmols.Count - 1; k >= 0; k--)
                {
                    if (k < outmols.Count)
                    {
                        Molecule newMol = outmols[k] as Molecule;
                        Molecule mergedMol = molecule.AddMolecule(newMol);

                        newMol.RemoveAllChildren();
                        mergedMol.RemoveAllChildren();
                    }
                }

                // Each stored parent gets the fragment that now holds the key atom. Entries whose
                // key atom has no fragment are skipped.
                if (fragParents != null)
                {
                    System.Collections.IDictionaryEnumerator en = fragParents.GetEnumerator();
                    while (en.MoveNext())
                    {
                        Atom entryKey = (Atom)en.Entry.Key;
                        ArrayList entryValue = ((System.Collections.ArrayList)(en.Entry.Value));
                        Fragment frag = entryKey.GetParent(Fragment.OTYPE) as Fragment;
                        if (frag != null && entryValue != null)
                        {
                            foreach (Node entryValue_unbox in entryValue)
                            {
                                if (entryValue_unbox.alwaysLiveAfterLosingChild)
                                {
                                    entryValue_unbox.alwaysLiveAfterLosingChild = false;
                                }
                                entryValue_unbox.AddChild(frag);
                            }
                        }//end if
                    }
                    fragParents.Clear();
                }

                // Conflicts between stereo groups are resolved once for the whole molecule, after
                // all merges.
                StereoGroup.ResolveStereoGroupConflicts(molecule);

                // handleError runs only when some fragment's message showed the second count above
                // the first, and it may block in a modal dialog.
                if (someBondsAdded)
                    handleError(allNewStereoSgroupAtoms);

                // Each new stereo atom not reported as undefined is flagged as changed and added
                // to the absolute stereo group.
                if (allNewStereoSgroupAtoms != null)
                {
                    foreach (Atom atm in allNewStereoSgroupAtoms)
                    {
                        if (noneStereoCenters == null || !noneStereoCenters.Contains(atm))
                        {
                            atm.SetSgroupChangedFlagExplicitely();
                            atm.AddToAbsStereoGroup(true);
                        }
                    }
                }
            }//end if
        }

        /// <summary>
        /// Collects the distinct fragments of the atoms in first-seen order, skipping atoms without
        /// a fragment. Null input gives null; an empty list gives an empty list.
        /// </summary>
        private ArrayList GetFragments(ArrayList atoms)
        {
            if (atoms == null)
            {
                return null;
            }

            ArrayList frags = new ArrayList();
            foreach (Atom a in atoms)
            {
                Fragment f = a.Fragment;
                if (f != null)
                {
                    if (!frags.Contains(f))
                        frags.Add(f);
                }
            }
            return frags;
        }

        /// <summary>
        /// Runs the CIP perception script over the canvas molecule with the given atoms marked,
        /// then parses its message into the atoms without a defined center.
        /// </summary>
        public virtual void handleError(ArrayList selectedAtoms)
        {
            this.noneStereoCenters.Clear();
            if (selectedAtoms != null)
            {
                // get IMolConfiguration from cheshire -> IMolStereoModel not implemented in calc structure, GetStereoAtomList and get stereo class via script
                // or get fragment and the call calc structure for molecule config
                string molfileforcalc = MoleculeIO.GenerateV3000MolfileStringWithCollection(Editor.Molecule, selectedAtoms, "XMDLDRAW/STEREO", Atom.OTYPE, true, Editor.Renderer.prefs.molPrefs);

                string abortmessage = null;
                if (cheshSupport != null)
                {
                    abortmessage = cheshSupport.runCheshire(Editor.Molecule, molfileforcalc, PERCEIVECIPSSCRPT, false);
                }

                if (abortmessage != null)
                {
                    // Each space-separated element is read as an integer between the first "O" and
                    // ":", followed by a label after ":". For "O3:N" the index is 3-1=2 and the
                    // label is "N", so the third passed atom is recorded. Labels N, U and ? are
                    // recorded and others ignored. Empty elements and indices outside the list are
                    // dropped.
                    string[] atoms = abortmessage.Split(' ');
                    int atomindex = -1;
                    string stereo = null;

                    foreach (string element in atoms)
                    {
                        if (element != null && element.Length > 0)
                        {
                            atomindex = int.Parse(element.Substring(element.IndexOf(@"O") + 1, element.IndexOf(":") - (element.IndexOf(@"O") + 1))) - 1;

                            stereo = element.Substring(element.IndexOf(":") + 1, element.Length - (element.IndexOf(":") + 1));
                            if (String.Intern(stereo) == String.Intern("N") || String.Intern(stereo) == String.Intern("U") || String.Intern(stereo) == String.Intern("?"))
                            {
                                if (atomindex >= 0 && atomindex < selectedAtoms.Count)
                                {
                                    noneStereoCenters.Add(selectedAtoms[atomindex]);
                                }
                            }
                        }
                    }
                }
            }

            // While the dialog is open, the found atoms are highlighted with a dot width of 0.1.
            // ShowDialog blocks until closeDialog or the user ends it, and then the width is set
            // back to 0.0.
            if (this.noneStereoCenters != null && this.noneStereoCenters.Count > 0)
            {
                this.Editor.Molecule.AddHighlightChildren(this.noneStereoCenters, false);
                this.Editor.Renderer.Preferences.AtomHighlightDotWidth = 0.1d;

                TheCanvas.UpdateContents();
                TheCanvas.ParentComponent.Refresh();
                // Without a widget registered for MESSAGEDIALOG, no dialog is shown and the width
                // is reset at once.
                Widget widget = GetUpdateableWidget(MESSAGEDIALOG);

                if (widget != null)
                {
                    this.currentDialog = (PropertiesDialog)widget.Component;
                    currentDialog.ShowDialog();
                }
                this.Editor.Renderer.Preferences.AtomHighlightDotWidth = 0.0d;
            }
        }

        //*************************************
        //** CommandListener INTERFACE       **
        //** if anybody else sends such a   **
        //** command performed, get ready   **
        //*************************************
        //***********************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="ce"></param>
        public override void CommandPerformed(CommandEventArgs ce)
        {           
            String cmd = ce.Command;
            // Only ok_message is acted on; it closes the open dialog.
            if (OKMESSAGE.Equals(cmd))
            {
                closeDialog();
            }
        }

        private void closeDialog()
        {
            // Acts only on a visible dialog. Focus returns to the editor form first, and the atoms
            // highlighted by handleError are unhighlighted after hiding.
            if (this.currentDialog != null && this.currentDialog.Visible)
            {
                (Editor.Integrator as Form).Focus();
                this.currentDialog.DialogResult = DialogResult.Cancel; // ends ShowDialog; under Mono, Hide() alone leaves the editor disabled
                this.currentDialog.Hide();
                ((MoleculeRenderer)this.TheCanvas).Molecule.RemoveHighlightChildren(this.noneStereoCenters);
            }
        }
    }//end class
}//end namespace
