/*
 * Sets the side chain orientation (up, down or alternate) of expanded sequence abbreviations in
 * the selected fragments from a context menu. AddMenuItemsToPopup offers a menu item only when a
 * selected fragment holds an expanded sequence abbreviation and the structure view is in use, and
 * it calls UpdateMenuItemChecked. UpdateMenuItemChecked reads the stored orientation from the
 * sgroups, checks the matching submenu entry and sets the three orientation flags. menuItem_click
 * treats those flags as the current state, updates them and calls FlipFullSequence and/or
 * SideChainAlternate inside one undo block. Both of those methods reset the side chain markers,
 * store the new orientation on the fragment and flip residues through FlipSequenceAbbrev.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Using a GUI, the user can change the side chain orientation of
    /// expanded sequence abbreviations in the selected fragments.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SidechainOrientationTool : EditorTool, IToolKeeper
    {
        private const string STEREO = "stereo";
        /// <summary>
        /// Menu names matched against DrawMenuItem.MenuName; their upper-case forms are compared
        /// with stored orientation strings such as "UP".
        /// </summary>
        private const string alternate = "alternate";
        private const string up = "up";
        private const string down = "down";

        /// <summary>
        /// The orientation flags are shared by every method here; whenever one is set, the handlers
        /// clear the others, and the start state is up.
        /// </summary>
        private bool IsAlternate = false;
        private bool IsUp = true;
        private bool IsDown = false;
        /// <summary>
        /// Empty array handed out by HandledObjectTypes.
        /// </summary>
        internal static readonly NodeProperty[] toolObjectTypes = {};
        internal GenericEditorTool tool;
        /// <summary>
        /// Last orientation string read in UpdateMenuItemChecked; it is reset to "UP" for each
        /// fragment, so the last fragment decides.
        /// </summary>
        private string strSideChain = string.Empty;
        public SidechainOrientationTool(GenericEditorModule editor, Widget w) : base(editor, w) { }

        /// <summary>
        /// Stores the flag-selected orientation on each selected fragment and clears old side chain
        /// markers. It then walks the sequence abbreviations in sequence order, setting the marker
        /// on the first one. In alternate mode it flips every other residue; otherwise it unflips
        /// any flipped residue.
        /// </summary>
        private void SideChainAlternate()
        {
            try
            {
                var fragments = (selectedObjectsHash[Fragment.OTYPE] as ArrayList);
                // Supplies CheckMarks, which is run on each sgroup before it is tested as a
                // sequence abbreviation.
                var estGenerator = GenericEditor.GetTool(typeof(ExpandContractAbbreviationTool)) as ExpandContractAbbreviationTool;
                for (int i = 0, iLen = fragments.Count; i < iLen; i++)
                {
                    var fragment = (Fragment)fragments[i];
                    // Precedence is down, then alternate, then up; NONE is stored only if all
                    // three flags are false.
                    if (IsDown)
                    {
                        fragment.SideChainOrientation = SideChainOrientationEnum.DOWN;
                    }
                    else if (IsAlternate)
                    {
                        fragment.SideChainOrientation = SideChainOrientationEnum.ALTERNATE;
                    }
                    else if (IsUp)
                    {
                        fragment.SideChainOrientation = SideChainOrientationEnum.UP;
                    }
                    else
                    {
                        fragment.SideChainOrientation = SideChainOrientationEnum.NONE;
                    }

                    // Clears the markers left by an earlier call so that only one sgroup per
                    // fragment ends up marked.
                    var sGroups = fragment.GetChildrenOfType(Sgroup.OTYPE);
                    if (sGroups != null)
                    {
                        for (int j = 0; j < sGroups.Count; j++)
                        {
                            Sgroup sGroup = sGroups[j] as Sgroup;
                            if (sGroup != null)
                            {
                                if (sGroup.IsSideChain)
                                {
                                    if (sGroup.Type == "DAT")
                                    {
                                        // A DAT-type marker sgroup is removed outright, and the
                                        // break stops this reset pass, so side chain sgroups after
                                        // it keep their marker.
                                        sGroup.Destroy();
                                        break;
                                    }
                                    sGroup.IsSideChain = false;
                                    sGroup.SideChainOrientation = string.Empty;
                                }
                            }
                        }
                        // Get list of sgroups sorted by sequence ID, but if those are all zero, sort by Number
                        IOrderedEnumerable<Sgroup> sequenceAbbrevsSorted = sGroups.OfType<Sgroup>().Where(s => s.SequenceID != 0).OrderBy(r => r.SequenceID);
                        // OrderBy never returns null, so the Any test does the work: if all
                        // SequenceIDs are zero, e.g. 0, 0, 0, the filtered list is empty and the
                        // order falls back to Number.
                        if (sequenceAbbrevsSorted == null || !sequenceAbbrevsSorted.Any())
                        {
                            sequenceAbbrevsSorted = sGroups.OfType<Sgroup>().OrderBy(s => s.Number);
                        }
                        // In alternate mode this is true when the next residue should be flipped,
                        // i.e. the previous one was left unflipped.
                        bool residueTowardsUp = true;
                        bool firstSeqAbbvFound = false;
                        foreach(Sgroup sGroup in sequenceAbbrevsSorted)
                        {
                            estGenerator.CheckMarks(sGroup);
                            if (sGroup.IsSequenceAbbreviation())
                            {
                                // Only the first abbreviation in sorted order carries IsSideChain
                                // and the orientation string, which is where UpdateMenuItemChecked
                                // reads it back.
                                if (!firstSeqAbbvFound)
                                {
                                    firstSeqAbbvFound = true;
                                    sGroup.IsSideChain = true;
                                    sGroup.SideChainOrientation = fragment.SideChainOrientation.ToString();
                                }
                                if (!IsAlternate)
                                {
                                    // Outside alternate mode every flipped residue is returned to up.
                                    if (sGroup.FlipResidue)
                                    {
                                        sGroup.FlipSequenceAbbrev();
                                    }
                                }
                                else if (residueTowardsUp)
                                {
                                    // Trace for residues A, B, C, all unflipped: A is flipped and
                                    // the flag turns false; B hits the last branch and stays; C is
                                    // flipped again. The result is flipped, unflipped, flipped.
                                    if (!sGroup.FlipResidue)                          
                                    {
                                        // If FlipSequenceAbbrev returns false, the flag stays true
                                        // and the next residue is tried instead.
                                        if (sGroup.FlipSequenceAbbrev())
                                        {
                                            residueTowardsUp = false;
                                        }
                                    }
                                    else
                                    {
                                        // A residue that is already flipped counts as the flip at
                                        // this position, so the next residue should stay
                                        // unflipped.
                                        residueTowardsUp = false;
                                    }
                                }
                                else if (!residueTowardsUp && sGroup.FlipResidue)
                                {
                                    // Two flipped residues in a row: the second is unflipped so
                                    // that neighbours alternate.
                                    sGroup.FlipSequenceAbbrev();
                                    residueTowardsUp = true;
                                }
                                else
                                {
                                    // Unflipped residue after a flipped one is left as is; the
                                    // next residue will be flipped.
                                    residueTowardsUp = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SideChainOrientationTool: SideChainDisplay");
            }
        }

        /// <summary>
        /// Stores the orientation on each selected fragment (down, alternate, otherwise up), clears
        /// the markers, and then calls FlipSequenceAbbrev on every sequence abbreviation. The click
        /// handler uses this both to turn an up sequence down and a down one back up.
        /// </summary>
        private void FlipFullSequence()
        {
            try
            {
                var estGenerator = GenericEditor.GetTool(typeof(ExpandContractAbbreviationTool)) as ExpandContractAbbreviationTool;
                var fragments = (selectedObjectsHash[Fragment.OTYPE] as ArrayList);
                // A missing or empty fragment list skips all work.
                if (fragments != null && fragments.Count > 0)
                {
                    for (int i = 0, iLen = fragments.Count; i < iLen; i++)
                    {
                        var frag = (Fragment)fragments[i];
                        if (IsDown)
                        {
                            frag.SideChainOrientation = SideChainOrientationEnum.DOWN;
                        }
                        else if (IsAlternate)
                        {
                            frag.SideChainOrientation = SideChainOrientationEnum.ALTERNATE;
                        }
                        else
                        {
                            // Unlike SideChainAlternate there is no NONE case; anything that is
                            // neither down nor alternate is stored as UP.
                            frag.SideChainOrientation = SideChainOrientationEnum.UP;
                        }
                        var sGroups = frag.GetChildrenOfType(Sgroup.OTYPE);
                        if (sGroups != null)
                        {
                            for (int j = 0; j < sGroups.Count; j++)
                            {
                                Sgroup sGroup = sGroups[j] as Sgroup;
                                if (sGroup != null)
                                {
                                    if (sGroup.IsSideChain)
                                    {
                                        // Same reset as in SideChainAlternate: a DAT marker is
                                        // destroyed and ends the pass.
                                        if (sGroup.Type == "DAT")
                                        {
                                            sGroup.Destroy();
                                            break;
                                        }
                                        sGroup.IsSideChain = false;
                                        sGroup.SideChainOrientation = string.Empty;
                                    }
                                }
                            }
                            var firstSeqAbbvFound = false;
                            // Walks sgroups in child order, not sorted by sequence ID or Number,
                            // so the marker lands on the first sequence abbreviation in that
                            // order.
                            foreach (Sgroup group in sGroups)
                            {
                                estGenerator.CheckMarks(group);
                                if (group.IsSequenceAbbreviation())
                                {
                                    if (!firstSeqAbbvFound)                          
                                    {
                                        firstSeqAbbvFound = true;
                                        group.IsSideChain = true;
                                        group.SideChainOrientation = frag.SideChainOrientation.ToString();
                                    }
                                    // Every sequence abbreviation is flipped, whatever its current
                                    // FlipResidue state.
                                    group.FlipSequenceAbbrev();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SideChainOrientationTool: FlipFullSequence");
            }
        }

        /// <summary>
        /// For each offered menu item, searches the selected fragments for an expanded sequence
        /// abbreviation. When one is found, the item's check marks are refreshed and the item is
        /// made active. The menu is then shown at event_Renamed's X and Y.
        /// </summary>
        public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas)
        {
            // Remove items from active menu items
            ClearActiveMenuItems();

            foreach (DrawMenuItem item in currentMenuItems)
            {
                // No need to enable context menu if sequence view is shown 
                if (Editor.Molecule.SequenceView == Molecule.SequenceViewEnum.StructureView || !Editor.Renderer.prefs.ShowSequenceView )
                {
                    // check for all sgroup objects
                    var fragments = (selectedObjectsHash[Fragment.OTYPE] as ArrayList);
                    if (fragments != null)
                    {
                        for (int i = 0, iLen = fragments.Count; i < iLen; i++)
                        {
                            Fragment frag = (Fragment)fragments[i];
                            if (frag != null)
                            {
                                var sGroups = frag.GetChildrenOfType(Sgroup.OTYPE);
                                if (sGroups != null)
                                {
                                    // enable extended menu item if found an expanded sequence abbreviation item
                                    // only if sequenceview is not shown or view mode is edit Mode 
                                    foreach (Sgroup sGroup in sGroups)
                                    {
                                        // Only expanded sequence abbreviations qualify; contracted
                                        // ones do not make the menu available.
                                        if (sGroup.ExpandedFlag &&
                                            sGroup.IsSequenceAbbreviation())
                                        {
                                            if (Editor.Molecule.SequenceView == Molecule.SequenceViewEnum.StructureView || !Editor.Renderer.prefs.ShowSequenceView)
                                            {
                                                // Check for highlighted objects and try to set menu's check status appropriately
                                                UpdateMenuItemChecked(item, selectedObjectsHash[Fragment.OTYPE] as ArrayList);
                                                AddToActiveMenuItems(item, Sgroup.OTYPE);
                                                // The break leaves only the sgroup loop, so the item
                                                // can be added again for a later fragment that also
                                                // qualifies.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Display menu with performing extended menu operation as well
            DisplayMenuItems(event_Renamed.X, event_Renamed.Y, false);
        }

        /// <summary>
        /// Uses selectedObjs only for the null test and reads the fragments from
        /// selectedObjectsHash. For each fragment it takes the orientation from the first marked
        /// sgroup, or from an imported "SIDECHAIN:" field description, and defaults to "UP".
        /// </summary>
        public override void UpdateMenuItemChecked(ToolStripMenuItem item, ArrayList selectedObjs)
        {
            // Check for the highlighted objects and if we find upon which
            // the new is based we set the checked state appropriately.
            if (item is DrawMenuItem && selectedObjs != null)
            {
                var fragments = (selectedObjectsHash[Fragment.OTYPE] as ArrayList);
                if (fragments != null)
                {
                    for (int i = 0, iLen = fragments.Count; i < iLen; i++)
                    {
                        Fragment frag = (Fragment)fragments[i];
                        if (frag != null)
                        {
                            // Default when no sgroup carries an orientation.
                            strSideChain = up.ToUpper();
                            // Now find all the shape menu or set fetch from sgroups
                            // sidechains property.
                            var sGroups = frag.GetChildrenOfType(Sgroup.OTYPE);
                            if (sGroups != null)
                            {
                                foreach (Sgroup sGroup in sGroups)
                                {
                                    if (sGroup.IsSideChain)
                                    {
                                        strSideChain = sGroup.SideChainOrientation;
                                        break;
                                    }
                                    // Try to figure out if we got it from a
                                    // TEXT type sgroup with a fieldname of Sidechain:, this is
                                    // the way a sidechain is orientation is represented on import.
                                    if (!string.IsNullOrEmpty(sGroup.FieldDescription) && 
                                        sGroup.FieldDescription.Contains("SIDECHAIN:"))
                                    {
                                        // Takes the text after the last colon, trimmed; for
                                        // example "SIDECHAIN: DOWN" gives "DOWN".
                                        string sideChainValue = sGroup.FieldDescription.Substring(sGroup.FieldDescription.LastIndexOf(":") + 1).Trim();
                                        if (!string.IsNullOrEmpty(sideChainValue))
                                        {
                                            strSideChain = sideChainValue;
                                            break;
                                        }
                                    }
                                }
                            }
                            // Check for the correct shape menu item to be checked
                            var innerItems = item.DropDown.Items;
                            if (innerItems != null)
                            {
                                foreach (DrawMenuItem si in innerItems)
                                {
                                    string miname = si.MenuName;
                                    if (miname.Equals(alternate))
                                    {
                                        si.Checked = (strSideChain == alternate.ToUpper()) ? true : false;
                                        // Flags change only for the entry that becomes checked; if
                                        // the stored string matches no entry, the flags keep their
                                        // earlier values.
                                        if (si.Checked)
                                        {
                                            IsAlternate = true;
                                            IsDown = IsUp = false;
                                        }
                                    }
                                    else if (miname.Equals(down))
                                    {
                                        si.Checked = (strSideChain == down.ToUpper()) ? true : false;
                                        if (si.Checked)
                                        {
                                            IsDown = true;
                                            IsAlternate = IsUp = false;
                                        }
                                    }
                                    else if (miname.Equals(up))
                                    {
                                        si.Checked = (strSideChain == up.ToUpper()) ? true : false;
                                        if (si.Checked)
                                        {
                                            IsUp = true;
                                            IsAlternate = IsDown = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// User has clicked a side chain orientation menu item.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        public override void menuItem_click(System.Object source, System.EventArgs e)
        {
            // Choosing the option that is already active changes nothing, but the undo block,
            // refresh and toolbar hiding still run.
            if (source is DrawMenuItem)
            {
                if (Editor != null)
                {
                    // Groups all fragment and sgroup changes of this click into one undo step.
                    Editor.BeginUndoBlock("side chain display");
                }
                var miname = ((DrawMenuItem)source).MenuName;
                // The `!IsAlternate` test relies on the flags having been set by
                // UpdateMenuItemChecked when the menu was built.
                if (miname.Equals(alternate) && !IsAlternate)
                {
                    IsAlternate = true;
                    if (IsDown)
                    {
                        // Both Alternate and Down can't be true
                        // so first up the sequence and
                        // then do down shape.
                        IsDown = false;
                        // Down to alternate: with IsDown cleared, the full flip turns the sequence
                        // back up, and the alternate pass then flips every other residue.
                        FlipFullSequence();
                        SideChainAlternate();
                    }
                    else
                    {
                        IsUp = false;
                       
                        // Up to alternate: the sequence is already up, so only the alternate pass
                        // is needed.
                        SideChainAlternate();
                    }
                }
                else if (miname.Equals(up) && !IsUp)
                {
                    IsUp = true;
                    if (IsDown)
                    {
                        // Both up and down can't be true
                        // so first do up and then perform the 
                        // down flip everything
                        IsDown = false;
                        // Down to up: with IsUp set and IsDown cleared, the full flip stores UP
                        // and turns every residue back.
                        FlipFullSequence();
                       
                    }
                    else
                    {
                        IsAlternate = false;
                        // Alternate to up: SideChainAlternate with IsAlternate false unflips each
                        // flipped residue and stores UP.
                        SideChainAlternate();
                    }
                }
                else if (miname.Equals(down) && !IsDown)
                {
                    // IsDown is set before either call, so both calls store DOWN on the fragments.
                    IsDown = true;                 
                    if (IsAlternate)
                    {
                        // First perform down and then do alternate shape
                        IsAlternate = false;
                        // Alternate to down: this pass first unflips the alternating residues so
                        // that the full flip below turns all of them down together.
                        SideChainAlternate();
                    }
                    FlipFullSequence();
                    // Clearing IsUp after the flips does not affect them, since IsDown already
                    // takes precedence there.
                    IsUp = false;
                }

                if (Editor != null)
                {
                    // Closes the undo block opened above before redrawing.
                    Editor.EndUndoBlock();
                    Editor.Renderer.Refresh();

                    Editor.HideFormattingToolbar();

                }
            }
        }
        /// <summary>
        /// Gets an array of node properties that the tool can manipulate.
        /// </summary>
        public override CALSARIX.Draw.Nodes.NodeProperty[] HandledObjectTypes
        {
            get
            {
                // The array is empty, so no node types are reported.
                return toolObjectTypes;
            }
        }

        /// <summary>
        /// Gets or sets the generic editor tool kept by this tool.
        /// </summary>
        public GenericEditorTool GenericTool
        {
            // Plain access to the kept GenericEditorTool, with no checks on get or set.
            get { return tool; }
            set { tool = value; }
        }
    }
}
