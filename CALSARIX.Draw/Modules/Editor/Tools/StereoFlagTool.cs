/*
 * Offers a stereo submenu with abs, and and or entries that set the stereo flag of whole
 * fragments. The menu appears for a fragment selection, or for a canvas with no selection, no
 * child object and no reaction arrow. In both cases it appears only when some bond outside
 * contracted abbreviations is a stereo bond. Before display, the sub-entries are checked to match
 * the mode shared by the affected fragments. A click applies the mode to the selected fragments,
 * or to every fragment not under an Rgroup, inside one undo block. The molecule's UpdateNeeded
 * flag is cleared during the change and set afterwards.
 */
using System;
using System.ComponentModel;
using System.Collections; 
using System.Windows.Forms;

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
    /// Tool for setting the stereo flag of fragments.
    /// </summary>
	[Serializable ]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public class StereoFlagTool : EditorTool
    {
        /// <summary>
        /// Menu names compared with DrawMenuItem.MenuName: stereo is the parent entry and the
        /// others are its sub-entries.
        /// </summary>
        private const string STEREO = "stereo";
        private const string ABS = "abs";
        private const string AND = "and";
        private const string OR = "or";

        //************************************
        //** Constructor                    **
        //************************************
        //***********************************************************************
        /// <summary>
        ///
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="w"></param>
        public StereoFlagTool(GenericEditorModule editor, Widget w) :
            base(editor, w)
        { }


		/// <summary>
		/// GetHandledObjectTypes - get targets this guy handles
		/// </summary>
		/// <returns></returns>
		public override NodeProperty[]  HandledObjectTypes { get{ return toolObjectTypes; } }
		/// <summary>
		/// Empty, so HandledObjectTypes names no object types for this tool.
		/// </summary>
		internal static readonly NodeProperty[] toolObjectTypes =
			{		};
    
    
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
        public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            // Every item is cast to DrawMenuItem, and ev is cast to MouseEventArgs when the menu
            // is displayed.
            if (currentMenuItems != null)
            {
                ClearActiveMenuItems();
                foreach (DrawMenuItem currentStereoItem in currentMenuItems)
                {
                    if (currentStereoItem.MenuName.Equals(STEREO))
                    {
                        Molecule molecule = ((MoleculeRenderer)canvas).Molecule;

                        // With fragments selected, only those fragments are tested and used for
                        // the check marks.
                        if (selectedObjectsHash[Fragment.OTYPE] != null)
                        {
                            ArrayList fragments = selectedObjectsHash[Fragment.OTYPE] as ArrayList;
                            if (HasExplicitStereoBonds(fragments))
                            {
                                UpdateMenuItemChecked(currentStereoItem, selectedObjectsHash[Fragment.OTYPE] as ArrayList);
                                AddToActiveMenuItems(currentStereoItem, Fragment.OTYPE);
                            }
                        }
                        else if (childObject == null && selectedObjectsHash.Count == 0)
                        {
                            // A molecule with a reaction arrow gets no stereo entry when nothing
                            // is selected.
                            ReactionArrow arrow = ReactionSupport.GetArrow(molecule);
                            ArrayList fragments = molecule.GetChildrenOfType(Fragment.OTYPE);
                            if (arrow == null && fragments != null && fragments.Count > 0 && HasExplicitStereoBonds(fragments))
                            {
                                UpdateMenuItemChecked(currentStereoItem, fragments);
                                AddToActiveMenuItems(currentStereoItem, Fragment.OTYPE);
                            }
                        }
                    }
                }
                DisplayMenuItems(((MouseEventArgs)ev).X, ((MouseEventArgs)ev).Y, false);
            }
        } // addMenuItemsToPopup
        /// <summary>
        /// Returns true at the first bond that has at least two atoms, has neither of its first two
        /// atoms under a contracted super parent, and is accepted by IsStereoBond. Null input or
        /// fragments without bonds give false.
        /// </summary>
        private bool HasExplicitStereoBonds(ArrayList frags)
        {
            if (frags != null)
            {
                foreach (Fragment frag in frags)
                {
                    ArrayList bonds = frag.Bonds;
                    if (bonds != null)
                    {
                        foreach (Bond bond in bonds)
                        {
                            if (bond.AtomCount >= 2 && bond.GetAtom(0).GetContractedSuperParent() == null
                                && bond.GetAtom(1).GetContractedSuperParent() == null && bond.IsStereoBond())
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        /* * Refreshes the item given as an argument with its actual state .  If the item state has changed
        * the dropdown get focus away. Be seure to update the item after the dropdown has been shown /
        * @param item 
        * @param selectedObjs the selected objects 
        */
        public override void UpdateMenuItemChecked(ToolStripMenuItem item, ArrayList selectedObjs)
        {
            if (item is DrawMenuItem && selectedObjs != null)
            {
                // commonMode holds the shared StereoMode as an int, or -1 when fragments differ or
                // none is found. For modes 2 and 2 it ends as 2, so only the and entry is checked.
                // For 2 and 3 it becomes -1 and no entry is checked. Nodes that are not fragments
                // are ignored.
                int commonMode = -1;
                foreach (Node node in selectedObjs)
                {
                    if (node is Fragment)
                    {
                        StereoFlag stereo = ((Fragment)node).StereoFlag;
                        if (commonMode < 0)
                            commonMode = (int)stereo.StereoMode;
                        else if (commonMode != (int)stereo.StereoMode)
                        {
                            commonMode = -1;
                            break;
                        }
                    }
                }
                var items = item.DropDown.Items;
                if (items != null)
                {
                    foreach (DrawMenuItem menuItem in items)
                    {
                        string menuItemName = menuItem.MenuName;
                        // Values 1, 2 and 3 check abs, and and or respectively; any other value
                        // leaves all three unchecked.
                        if (menuItemName.Equals(ABS))
                        {
                            menuItem.Checked = (commonMode == 1);
                        }
                        else if (menuItemName.Equals(AND))
                        {
                            menuItem.Checked = (commonMode == 2);
                        }
                        else if (menuItemName.Equals(OR))
                        {
                            menuItem.Checked = (commonMode == 3);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Shows one warning if any fragment, cast to Molecule, has a contracted abbreviation. The
        /// caller applies the mode to all fragments afterward either way.
        /// </summary>
        protected void DisplayInfoDialog(ArrayList fragments)
        {
            if (fragments != null)
            {
                bool contractStereoAbb = false;
                for (int f = 0, fragmentsCount = fragments.Count; f < fragmentsCount; f++)
                {
                    if (((Molecule)fragments[f]).HasContractedAbbreviation())
                    {
                        contractStereoAbb = true;
                    }
                }
                if (contractStereoAbb)
                {
                    MsgBoxExSimple message = new MsgBoxExSimple(Editor.Integrator as Form, "Stereochemistry change will NOT be applied to structure under contracted abbreviation.", "Stereochemistry", 1);
                    message.ShowDialog(Editor);
                }
            }
        }

        public override void menuItem_click(object source, EventArgs e)
        {
            if (source is DrawMenuItem)
            {
                string actionCommand = ((DrawMenuItem)source).MenuName;
                ArrayList fragments = (ArrayList)selectedObjectsHash[Fragment.OTYPE];
                MoleculeRenderer canv = (CALSARIX.Draw.Rendering.MoleculeRenderer)TheCanvas;
                // Without a fragment selection, every fragment of the canvas molecule not under an
                // Rgroup is used. If none qualifies, the list stays null and the undo block opens
                // with no change.
                if (fragments == null)
                {
                    ArrayList molFragments = canv.Molecule.GetChildrenOfType(Fragment.OTYPE);
                    for (int i = 0, molFragmentsCount = molFragments.Count; i < molFragmentsCount; i++)
                    {
                        Fragment fragment = (Fragment)molFragments[i];
                        if (fragment.GetParent(Rgroup.OTYPE) == null)
                        {
                            if (fragments == null)
                            {
                                fragments = new ArrayList();
                            }
                            fragments.Add(fragment);
                        }
                    }
                }
                // UpdateNeeded on the molecule stereo flag is held false while fragments change
                // and set true afterwards, also for names that match no branch.
                MoleculeStereo ms = canv.Molecule.StereoFlag;
                if (ms != null && ms.UpdateNeeded)
                {
                    ms.UpdateNeeded = false;
                }
                DisplayInfoDialog(fragments);
                if (actionCommand.Equals(ABS))
                {
                    this.Editor.BeginUndoBlock("Set stereo to Abs");
                    if (fragments != null)
                    {
                        for (int k = 0, fragmentsCount = fragments.Count; k < fragmentsCount; k++)
                        {
                            ((Fragment)fragments[k]).SetStereo(StereoFlag.StereoModeEnum.Abs);
                        }
                    }
                    this.Editor.EndUndoBlock();
                }
                else if (actionCommand.Equals(AND))
                {
                    this.Editor.BeginUndoBlock("Set stereo to And");
                    StereoGroup.GetGroupList(this.Editor.Molecule, StereoGroup.StereoGroupType.And);
                    if (fragments != null)
                    {
                        for (int k = 0, fragmentsCount = fragments.Count; k < fragmentsCount; k++)
                        {
                            ((Fragment)fragments[k]).SetStereo(StereoFlag.StereoModeEnum.And);
                        }
                    }
                    // And and Or resolve stereo group conflicts after the flags are set; Abs does
                    // not.
                    StereoGroup.ResolveStereoGroupConflicts(this.Editor.Molecule);
                    this.Editor.EndUndoBlock();
                }
                else if (actionCommand.Equals(OR))
                {
                    this.Editor.BeginUndoBlock("Set stereo to Or");
                    StereoGroup.GetGroupList(this.Editor.Molecule, StereoGroup.StereoGroupType.Or);
                    if (fragments != null)
                    {
                        for (int k = 0, fragmentsCount = fragments.Count; k < fragmentsCount; k++)
                        {
                            ((Fragment)fragments[k]).SetStereo(StereoFlag.StereoModeEnum.Or);
                        }
                    }
                    StereoGroup.ResolveStereoGroupConflicts(this.Editor.Molecule);
                    this.Editor.EndUndoBlock();
                }
                if (ms != null && !ms.UpdateNeeded)
                {
                    ms.UpdateNeeded = true;
                }
                this.TheCanvas.UpdateContents();
                this.TheCanvas.ParentComponent.Refresh();
            }
        } // actionPerformed

    }//end class
}//end namespace
