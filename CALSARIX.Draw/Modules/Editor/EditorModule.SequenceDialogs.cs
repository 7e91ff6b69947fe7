/*
 * Shows pop-up details for residues of a sequence and builds expanded structures for them.
 * OpenExpandStructureDialog keeps one hover pop-up and rebuilds its picture and title only when
 * its Tag shows a different unit. OpenViewStructureDialogs replaces any earlier set with one
 * closable pop-up per unit, laid out in a row from the mouse. Both render their picture through
 * GenerateExpandedStructureImage and build their titles from the residue name, its abbreviation
 * and any crosslink or disulfide partner. CloseInformationDialog hides the hover and info pop-ups
 * and clears their Tags, and CloseSequenceViewDialog disposes the view set.
 * GetMultipleAbbrevsExpandedStructure merges several residues' abbreviations into one expanded
 * molecule.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;
using CALSARIX.Draw.HeadlessRenderer;


namespace CALSARIX.Draw.Modules.Editor
{
    public partial class EditorModule : GenericEditorModule, IEditor, IFolderKeeper, IMoleculeRendererHolder
    {
        /// <summary>
        /// Hover pop-up for one residue. The single expandStructureDialog instance is reused across
        /// calls, and its Tag records the unit it currently shows, so moving over the same unit
        /// again only re-shows it and re-highlights the partner residue.
        /// </summary>
        internal void OpenExpandStructureDialog(SequenceUnit unit, MouseEventArgs e)
        {
            //don't reopen when user clicked it to close
            if (expandStructureDialog != null && expandStructureDialog.IsDisposed)
            {
                // While the field still holds a disposed dialog, every later call returns here at
                // once, for any unit.
                return;
            }

            if (expandStructureDialog == null)
            {
                // Created on first use. With ControlBox off the pop-up has no title-bar buttons
                // and is hidden through CloseInformationDialog rather than by the user.
                expandStructureDialog = new SequenceZoomDialog();
                expandStructureDialog.ColorBackGround = false;
                expandStructureDialog.ControlBox = false;
                expandStructureDialog.BackColor = SystemColors.Window;
                expandStructureDialog.ForeColor = Color.MediumBlue;
                expandStructureDialog.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            }

            //avoid refreshing with image/text
            if (expandStructureDialog.Tag != unit)
            {
                // The small variant is requested here; the view dialogs pass true instead.
                expandStructureDialog.Image = GenerateExpandedStructureImage(unit, false);

                // Title part for this residue, e.g. name "C" with display name "Cys" gives
                // "C(Cys)". When the name already equals the display name, the superatom class
                // name is put in brackets instead. A residue without RelatedAbbrev shows its name
                // only.
                string currentDisplay = (unit.Name) + (
                unit.RelatedAbbrev == null ? "" :
                unit.Name != unit.RelatedAbbrev.DisplayName ?
                "(" + unit.RelatedAbbrev.DisplayName + ")" : "(" + Sgroup.GetOriginalSuperAtomClassName(unit.RelatedAbbrev.SuperatomClass) + ")");
                // Crosslinked or disulfide-bonded residues get a title naming both ends of the
                // bond and an empty body text.
                if (unit.IsCrosslinked || unit.GetDisulfide() != null)
                {
                    if (unit.RelatedAbbrev != null)
                    {
                        Disulfide disulfide = unit.GetDisulfide();
                        if (disulfide != null)
                        {
                            // The partner is whichever end of the bond is not this unit.
                            SequenceUnit otherUnit = disulfide.Start == unit ? disulfide.Stop : disulfide.Start;
                            if (otherUnit != null)
                            {
                                string otherDisplay = (otherUnit.Name) + (
                                    otherUnit.Name != otherUnit.RelatedAbbrev.DisplayName ?
                                    "(" + otherUnit.RelatedAbbrev.DisplayName + ")" : "(" + Sgroup.GetOriginalSuperAtomClassName(otherUnit.RelatedAbbrev.SuperatomClass) + ")");

                                // This unit is itself a linker, which may be bonded to two
                                // residues. Its bond list is scanned for an end other than
                                // otherUnit. If there are several, the last one found wins.
                                // Example: linker L bonded to A and B with otherUnit = A gives
                                // "A(...) - L(...) - B(...) link".
                                if (unit.RelatedAbbrev.IsSequenceLinker())
                                {
                                    //e.g. Arg LINK-AQC, we want to append LINK-AQC at the end of Arg - LINK-AQC, and use Arg for first part of the text.
                                    ArrayList links = unit.GetDisulfideList();
                                    SequenceUnit otherPartOfArg = null;
                                    foreach (Disulfide d in links)
                                    {
                                        SequenceUnit endu = d.Start == unit ? d.Stop : d.Start;
                                        if (endu != otherUnit)
                                        {
                                            otherPartOfArg = endu;
                                        }
                                    }
                                    // The partner comes first and the linker second, so the linker
                                    // ends up between its two residues.
                                    expandStructureDialog.Text = otherDisplay + " - " + currentDisplay;
                                    if(otherPartOfArg != null)
                                    {
                                        string otherPartOfArgDisplay = (otherPartOfArg.Name) + (otherPartOfArg.Name != otherPartOfArg.RelatedAbbrev.DisplayName ?
                                        "(" + otherPartOfArg.RelatedAbbrev.DisplayName + ")" : "(" + Sgroup.GetOriginalSuperAtomClassName(otherPartOfArg.RelatedAbbrev.SuperatomClass) + ")");
                                        expandStructureDialog.Text += " - " + otherPartOfArgDisplay + " link";
                                    }
                                    else
                                    {
                                        // The linker has no second residue, so the title ends
                                        // after the partner and the linker.
                                        expandStructureDialog.Text += " link";
                                    }
                                }
                                else if (otherUnit.RelatedAbbrev.IsSequenceLinker())
                                {
                                    //e.g. Arg LINK-AQC, the LINK-AQC is otherUnit, we want to replace LINK-AQC by Arg, and keep the LINK-AQC at the end of text.
                                    ArrayList links = otherUnit.GetDisulfideList();
                                    // Mirror case: the partner is the linker, so its bond list is
                                    // scanned for the residue other than this unit. The hovered
                                    // residue then leads the title and the linker's other residue
                                    // trails it.
                                    SequenceUnit otherPartOfArg = null;
                                    foreach (Disulfide d in links)
                                    {
                                        SequenceUnit endu = d.Start == otherUnit ? d.Stop : d.Start;
                                        if (endu != unit)
                                        {
                                            otherPartOfArg = endu;
                                        }
                                    }
                                    expandStructureDialog.Text = currentDisplay + " - " + otherDisplay;
                                    if (otherPartOfArg != null)
                                    {
                                        string otherPartOfArgDisplay = (otherPartOfArg.Name) + (otherPartOfArg.Name != otherPartOfArg.RelatedAbbrev.DisplayName ?
                                        "(" + otherPartOfArg.RelatedAbbrev.DisplayName + ")" : "(" + Sgroup.GetOriginalSuperAtomClassName(otherPartOfArg.RelatedAbbrev.SuperatomClass) + ")");
                                        expandStructureDialog.Text += " - " + otherPartOfArgDisplay + " link";
                                    }
                                    else
                                    {
                                        expandStructureDialog.Text += " link";
                                    }
                                }
                                else
                                {
                                    // Both ends are Cys, so the bond is labelled a disulfide.
                                    // Ordering by Index puts the lower-position residue first
                                    // whichever end is hovered. Units at Index 3 and 10 give the
                                    // same title from either side. Note the two spaces before the
                                    // label.
                                    if (unit.RelatedAbbrev.IsCysSequence && otherUnit.RelatedAbbrev.IsCysSequence)
                                    {
                                        //CYS - CYS disulfide
                                        if (unit.Index < otherUnit.Index)
                                        {
                                            expandStructureDialog.Text = currentDisplay + " - " + otherDisplay + "  disulfide";
                                        }
                                        else
                                        {
                                            expandStructureDialog.Text = otherDisplay + " - " + currentDisplay + "  disulfide";
                                        }
                                    }
                                    else if (unit.Index < otherUnit.Index)
                                    {
                                        //first unit must be in front of second one, unit list is container, their Index should give us order
                                        expandStructureDialog.Text = currentDisplay + " - " + otherDisplay + "  crosslink";
                                    }
                                    else
                                    {
                                        // Any other pair is labelled a crosslink, using the same
                                        // lower-Index-first order.
                                        expandStructureDialog.Text = otherDisplay + " - " + currentDisplay + "  crosslink";
                                    }
                                }
                            }
                        }
                        else
                        {
                            //fallback
                            expandStructureDialog.Text = currentDisplay + " - crosslink/disulfide";
                        }

                        // Crosslinked residues show no body text; all their information is in the
                        // title.
                        expandStructureDialog.SequenceText = "";
                    }
                }
                else if (unit.IsModified)
                {
                    // A modified residue shows its modification description as the body text.
                    expandStructureDialog.Text = currentDisplay + " - modified";
                    expandStructureDialog.SequenceText = unit.ModificationDescription;
                }
                else
                {
                    expandStructureDialog.Text = currentDisplay;
                    // Index is zero-based, so the first residue (Index 0) shows "Position : 1".
                    expandStructureDialog.SequenceText = "Position : "+(unit.Index + 1);
                }

                // Tag is set only after the content is built, so the next call for this unit skips
                // the rebuild above.
                expandStructureDialog.Tag = unit;
                // The pop-up is placed 24 px right of and 200 px above the cursor. This runs only
                // when the unit changes, so the pop-up stays put while the cursor moves within one
                // residue.
                expandStructureDialog.Location = new Point(Cursor.Position.X + 24, Cursor.Position.Y - 200);
            }

            if (!expandStructureDialog.Visible)
            {
                // Showing it with the main form as owner keeps the pop-up above that window, as
                // WinForms does for owned forms.
                expandStructureDialog.Show(Integrator as Form);
            }

            //also highlight the first object in another chain when crosslinked or disulfide
            Disulfide disu = unit.GetDisulfide();
            // The partner's highlight runs on every call, even when the content was not rebuilt.
            // CloseInformationDialog undoes it through Unhighlight2, using the unit kept in Tag.
            if (disu != null)
            {
                SequenceUnit otherUnit = (disu.Start == unit ? disu.Stop : disu.Start);
                if (otherUnit != null)
                {
                    // If the partner has no canvas object, nothing is highlighted.
                    CanvasObject otherCV = this.Renderer.GetFirstCanvasObjectForNode(otherUnit);
                    if (otherCV != null)
                    {
                        otherCV.Highlight2();
                    }
                }
            }
        }

        public bool IsSequeneViewOpen
        {
            get
            {
                // Only the first dialog in viewStructureDialogs is checked. The others in the set
                // do not affect the result.
                return viewStructureDialog != null && viewStructureDialog.Visible;
            }
        }


        public bool IsSequenceChainEditMode
        {
            get
            {
                // The tool is found by its full type name as a string. Type.GetType returns null
                // for a name it cannot resolve, so renaming or moving the class turns this
                // property to false with no error.
                SequenceEditorTool tool = this.GetTool(Type.GetType("CALSARIX.Draw.Modules.Editor.Tools.SequenceEditorTool")) as SequenceEditorTool;
                return tool != null && tool.ToolType == SequenceEditorTool.SequenceToolTypeEnum.CHAINEDIT;
            }
        }

        /// <summary>
        /// this will make sure we'll only be able to open one same sequence dialog each time, and it'll not affect the code when there's a same one opend already
        /// </summary>
        private SequenceZoomDialog viewStructureDialog => (viewStructureDialogs != null && viewStructureDialogs.Count > 0) ? (viewStructureDialogs[0] as SequenceZoomDialog) : null;

        /// <summary>
        /// Open for each residual to open a different "dialog" for information contained in sequence
        /// </summary>
        /// <param name="seqUnits"></param>
        /// <param name="e"></param>
        internal void OpenViewStructureDialogs(ArrayList seqUnits, MouseEventArgs e)
        {
            // For a null or empty list the method returns before touching anything, so any view
            // dialogs already open stay open.
            if (seqUnits == null || seqUnits.Count <= 0)
            {
                return;
            }

            // Earlier view dialogs are disposed and the list emptied first, so only one set is
            // open at a time.
            if (viewStructureDialogs != null && viewStructureDialogs.Count > 0)
            {
                foreach (SequenceZoomDialog dialog in viewStructureDialogs)
                {
                     if(dialog != null && !dialog.IsDisposed)
                    {
                        dialog.Dispose();
                    }
                }
                viewStructureDialogs.Clear();
            }
            // addedX is the horizontal offset of the next dialog from anchor. Zero marks the first
            // dialog of the set.
            int addedX = 0;
            // anchor starts at the mouse's screen position and is moved to each placed dialog in
            // turn.
            Point anchor = System.Windows.Forms.Control.MousePosition;

            foreach (SequenceUnit unit in seqUnits)
            {
                SequenceZoomDialog viewStructureDialog = new SequenceZoomDialog();
                viewStructureDialog.ColorBackGround = false;
                // Unlike the hover pop-up, each view dialog keeps its title-bar buttons so the
                // user can close it.
                viewStructureDialog.ControlBox = true;
                viewStructureDialog.BackColor = SystemColors.Window;
                viewStructureDialog.ForeColor = Color.MediumBlue;
                viewStructureDialog.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                viewStructureDialogs.Add(viewStructureDialog);
                if (viewStructureDialog.Tag != unit)
                {
                    // Title and body below follow the same rules as in OpenExpandStructureDialog;
                    // only the target dialog differs.
                    viewStructureDialog.Image = GenerateExpandedStructureImage(unit, true);
                    string currentDisplay = (unit.Name) + (
                    unit.RelatedAbbrev == null ? "" :
                    unit.Name != unit.RelatedAbbrev.DisplayName ?
                    "(" + unit.RelatedAbbrev.DisplayName + ")" : "(" + Sgroup.GetOriginalSuperAtomClassName(unit.RelatedAbbrev.SuperatomClass) + ")");
                    if (unit.IsCrosslinked || unit.GetDisulfide() != null)
                    {
                        if (unit.RelatedAbbrev != null)
                        {
                            Disulfide disulfide = unit.GetDisulfide();
                            if (disulfide != null)
                            {
                                SequenceUnit otherUnit = disulfide.Start == unit ? disulfide.Stop : disulfide.Start;
                                if (otherUnit != null)
                                {
                                    if (otherUnit != null)
                                    {
                                        string otherDisplay = (otherUnit.Name) + (
                                            otherUnit.Name != otherUnit.RelatedAbbrev.DisplayName ?
                                            "(" + otherUnit.RelatedAbbrev.DisplayName + ")" : "(" + Sgroup.GetOriginalSuperAtomClassName(otherUnit.RelatedAbbrev.SuperatomClass) + ")");

                                        if (unit.RelatedAbbrev.IsSequenceLinker())
                                        {
                                            //e.g. Arg LINK-AQC, we want to append LINK-AQC at the end of Arg - LINK-AQC, and use Arg for first part of the text.
                                            ArrayList links = unit.GetDisulfideList();
                                            SequenceUnit otherPartOfArg = null;
                                            foreach (Disulfide d in links)
                                            {
                                                SequenceUnit endu = d.Start == unit ? d.Stop : d.Start;
                                                if (endu != otherUnit)
                                                {
                                                    otherPartOfArg = endu;
                                                }
                                            }
                                            viewStructureDialog.Text = otherDisplay + " - " + currentDisplay;
                                            if (otherPartOfArg != null)
                                            {
                                                string otherPartOfArgDisplay = (otherPartOfArg.Name) + (otherPartOfArg.Name != otherPartOfArg.RelatedAbbrev.DisplayName ?
                                                "(" + otherPartOfArg.RelatedAbbrev.DisplayName + ")" : "(" + Sgroup.GetOriginalSuperAtomClassName(otherPartOfArg.RelatedAbbrev.SuperatomClass) + ")");
                                                viewStructureDialog.Text += " - " + otherPartOfArgDisplay + " link";
                                            }
                                            else
                                            {
                                                viewStructureDialog.Text += " link";
                                            }
                                        }
                                        else if (otherUnit.RelatedAbbrev.IsSequenceLinker())
                                        {
                                            //e.g. Arg LINK-AQC, the LINK-AQC is otherUnit, we want to replace LINK-AQC by Arg, and keep the LINK-AQC at the end of text.
                                            ArrayList links = otherUnit.GetDisulfideList();
                                            SequenceUnit otherPartOfArg = null;
                                            foreach (Disulfide d in links)
                                            {
                                                SequenceUnit endu = d.Start == otherUnit ? d.Stop : d.Start;
                                                if (endu != unit)
                                                {
                                                    otherPartOfArg = endu;
                                                }
                                            }
                                            viewStructureDialog.Text = currentDisplay + " - " + otherDisplay;
                                            if (otherPartOfArg != null)
                                            {
                                                string otherPartOfArgDisplay = (otherPartOfArg.Name) + (otherPartOfArg.Name != otherPartOfArg.RelatedAbbrev.DisplayName ?
                                                "(" + otherPartOfArg.RelatedAbbrev.DisplayName + ")" : "(" + Sgroup.GetOriginalSuperAtomClassName(otherPartOfArg.RelatedAbbrev.SuperatomClass) + ")");
                                                viewStructureDialog.Text += " - " + otherPartOfArgDisplay + " link";
                                            }
                                            else
                                            {
                                                viewStructureDialog.Text += " link";
                                            }
                                        }
                                        else
                                        {
                                            if (unit.RelatedAbbrev.IsCysSequence && otherUnit.RelatedAbbrev.IsCysSequence)
                                            {
                                                //CYS - CYS disulfide
                                                if (unit.Index < otherUnit.Index)
                                                {
                                                    viewStructureDialog.Text = currentDisplay + " - " + otherDisplay + "  disulfide";
                                                }
                                                else
                                                {
                                                    viewStructureDialog.Text = otherDisplay + " - " + currentDisplay + "  disulfide";
                                                }
                                            }
                                            else if (unit.Index < otherUnit.Index)
                                            {
                                                //first unit must be in front of second one, unit list is container, their Index should give us order
                                                viewStructureDialog.Text = currentDisplay + " - " + otherDisplay + "  crosslink";
                                            }
                                            else
                                            {
                                                viewStructureDialog.Text = otherDisplay + " - " + currentDisplay + "  crosslink";
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    //fallback
                                    viewStructureDialog.Text = currentDisplay + " - crosslink/disulfide";
                                }

                                viewStructureDialog.SequenceText = "";
                            }
                        }
                    }
                    else if (unit.IsModified)
                    {
                        viewStructureDialog.Text = currentDisplay + " - modified";
                        viewStructureDialog.SequenceText = unit.ModificationDescription;
                    }
                    else
                    {
                        viewStructureDialog.Text = currentDisplay;
                        viewStructureDialog.SequenceText = "Position : " + (unit.Index + 1);
                    }

                    viewStructureDialog.Tag = unit;
                    // Placement below is worked out against the main form's screen bounds.
                    Form my = integrator as Form;
                    // Example for the first dialog: the form is at X = 0 with Width 1000. A click
                    // at X = 700 lies right of the 500 midpoint, so the dialog goes to X = 300 (30
                    // % of the width). A click at X = 400 keeps X = 400. Later dialogs always sit
                    // at anchor.X + addedX.
                    if(addedX == 0)
                    {
                        // if it's the first one  to open, then just do not show it on the main area
                        if (anchor.X > my.Location.X + (my.Width) * 0.5)
                        { 
                            //if the selected unit is in the main area, then it's hiding the window, so we move it to the other side
                            viewStructureDialog.Location = new Point(my.Location.X + (int)(my.Width * 0.3) + addedX, anchor.Y);
                        }
                        else
                        {
                            viewStructureDialog.Location = new Point(anchor.X + addedX, anchor.Y);
                        }
                    }
                    else
                    {
                        viewStructureDialog.Location = new Point(anchor.X + addedX, anchor.Y);
                    }

                    //keep the dialog vertically within the main window
                    if(viewStructureDialog.Location.Y <  my.Location.Y)
                    {
                        viewStructureDialog.Location = new Point(viewStructureDialog.Location.X, my.Location.Y+200);
                    }
                    else if( viewStructureDialog.Location.Y + viewStructureDialog.Height > my.Location.Y + my.Height)
                    {
                        viewStructureDialog.Location = new Point(viewStructureDialog.Location.X, my.Location.Y + 100);
                    }
                    // Count minus the unit's position is the number of dialogs still to place,
                    // this one included. Example: Width 250, three units, first unit: 250 × 3 =
                    // 750. If the form's right edge is at least 750 px right of this dialog, the
                    // next ones are laid side by side 250 px apart. Otherwise they overlap with
                    // small steps.
                    if (viewStructureDialog.Width* (seqUnits.Count - seqUnits.IndexOf(unit)) <= my.Location.X + my.Width - viewStructureDialog.Location.X)
                    {
                        //in this case, the space is enough for other dialog to open all together even we reset the left position
                        addedX = viewStructureDialog.Width;
                    }
                    else
                    {
                        //not enough space, we need to save the left interspace and put the remaining dialogs over the top of previous dialogs
                        if(viewStructureDialog.Location.X <= my.Location.X + my.Width - 100)
                        {
                            //if this left position is available, the next will stick to this position with a small bias
                            addedX = 70;
                        }
                        else
                        {
                            //in this case, the window popup in main area, but the open has new started from the main area and is very close to the right of the main window
                            addedX = 10;
                        }
                        
                    }

                    // The next dialog is placed relative to this one, including any vertical clamp
                    // applied above.
                    anchor = viewStructureDialog.Location;
                }

                if (!viewStructureDialog.Visible)
                {
                    viewStructureDialog.Show(Integrator as Form);
                    // Opening the view set hides the hover and mutation pop-ups. This runs once
                    // for each dialog shown.
                    this.CloseInformationDialog();
                }
            }
        }

        /// <summary>
        /// Disposes the view dialogs and empties their list. With the default false it also closes
        /// the sequence dock window, unless the next tool is a StructureHoverTool.
        /// </summary>
        internal void CloseSequenceViewDialog(bool hideviewStructureDialogsOnly = false)
        {
            if (viewStructureDialogs != null && viewStructureDialogs.Count > 0)
            {
                foreach (SequenceZoomDialog viewStructureDialog in viewStructureDialogs)
                {
                    if (viewStructureDialog != null && viewStructureDialog.Visible)
                    {
                        (Integrator as Form).Focus();

                        viewStructureDialog.Hide();
                        viewStructureDialog.Tag = null;
                        // Tag is cleared before disposal, so a lingering reference no longer
                        // points at the unit.
                        viewStructureDialog.Dispose();
                    }
                }
                viewStructureDialogs.Clear();
            }

            if (!hideviewStructureDialogsOnly)
            {
                if (SequenceModeDockWindow != null && TemplatesAndSequenceDockContainer != null)
                {
                    // The dock window is kept when a StructureHoverTool is coming next. With no
                    // upcoming tool it is closed.
                    if (UpcomingTool == null || !(UpcomingTool is StructureHoverTool))
                    {
                        //legacy code 
                        SequenceModeDockWindow.Close();

                        // The shared templates and sequence container is hidden only in the
                        // classic template style; other styles leave it shown.
                        if (prefs.DefaultTemplateStyle == TemplatesDisplayStyle.Classic)
                        {
                            TemplatesAndSequenceDockContainer.Hide();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pop-up naming the residue a mutated unit came from. It follows the hover pop-up's
        /// pattern: one lazily created instance, a rebuild only when Tag holds a different unit,
        /// and no reopening once the dialog has been disposed.
        /// </summary>
        internal void OpenMutationDialog(SequenceUnit unit, MouseEventArgs e)
        {
            //don't reopen when user clicked it to close
            if (mutationInfoDialog != null && mutationInfoDialog.IsDisposed)
            {
                return;
            }

            if (mutationInfoDialog == null)
            {
                mutationInfoDialog = new InformationDialog();
            }

            //avoid refreshing with image/text
            if (mutationInfoDialog.Tag != unit)
            {
                mutationInfoDialog.Text = unit.Name;

                string displayedMuationLabel = unit.MutatedLabel;

                // A label whose length differs from the unit's name is looked up as a display name
                // within the unit's superatom class and shown as its one-letter name when found.
                // Example: Name "A" with MutatedLabel "Gly" gives "G", if such an abbreviation
                // exists.
                if((unit.Name.Length != unit.MutatedLabel.Length))
                {
                    Abbreviation theMutantAbbrv = Sgroup.GetAbbreviationWithDisplayName(unit.MutatedLabel, unit.RelatedAbbrev.SuperatomClass, true, Molecule);
                    if (theMutantAbbrv != null)
                    {
                        displayedMuationLabel = theMutantAbbrv.GetOneLetterDisplayName();
                    }
                }

                // In three-letter display mode, a short label is replaced by the full display
                // name. The lookup uses the raw MutatedLabel as a one-letter name, not the value
                // computed above. Example: "G" becomes "Gly" when found; otherwise the short label
                // stays.
                if (IsThreeLetterDisplay && displayedMuationLabel.Length < 3)
                {
                    Abbreviation theMutantAbbrv = Sgroup.GetAbbreviationWithOneLetterDisplayName(unit.MutatedLabel, unit.RelatedAbbrev.SuperatomClass, true, Molecule);
                    if (theMutantAbbrv != null)
                    {
                        displayedMuationLabel = theMutantAbbrv.DisplayName;
                    }
                }

                mutationInfoDialog.InformationText = "Mutated from " + displayedMuationLabel;
                mutationInfoDialog.Tag = unit;
                // Placed 24 px right of the cursor at cursor height, and only when the unit
                // changes.
                mutationInfoDialog.Location = new Point(Cursor.Position.X + 24, Cursor.Position.Y);
            }

            if (!mutationInfoDialog.Visible)
            {
                mutationInfoDialog.Show(Integrator as Form);
            }
        }


        /// <summary>
        /// Hides rather than disposes the hover, mutation and chain pop-ups, so their instances are
        /// reused by the open methods. Clearing each Tag makes the next open rebuild its content
        /// even for the same unit.
        /// </summary>
        internal void CloseInformationDialog()
        {
            if (expandStructureDialog != null && expandStructureDialog.Visible)
            {
                // The unit still in Tag is used to undo the partner highlight set by
                // OpenExpandStructureDialog. That is why this must run before Tag is cleared
                // below.
                SequenceUnit prevUnit = expandStructureDialog.Tag as SequenceUnit;
                if (prevUnit != null)
                {
                    Disulfide disulfide = prevUnit.GetDisulfide();
                    if (disulfide != null)
                    {
                        SequenceUnit otherUnit = (disulfide.Start == prevUnit ? disulfide.Stop : disulfide.Start);
                        if (otherUnit != null)
                        {
                            CanvasObject otherCV = this.Renderer.GetFirstCanvasObjectForNode(otherUnit);
                            if (otherCV != null)
                            {
                                otherCV.Unhighlight2();
                            }
                        }
                    }
                }

                (Integrator as Form).Focus();

                expandStructureDialog.Hide();
                expandStructureDialog.Tag = null;
            }

            if (mutationInfoDialog != null && mutationInfoDialog.Visible)
            {
                (Integrator as Form).Focus();

                mutationInfoDialog.Hide();
                mutationInfoDialog.Tag = null;
            }

            // The chain info pop-up is hidden whenever it exists, visible or not.
            if (chainInfoDialog != null)
            {
                (Integrator as Form).Focus();

                chainInfoDialog.Hide();
                chainInfoDialog.Tag = null;
            }

        }

        /// <summary>
        /// Renders a residue's expanded structure as an image. The editor's preferences are copied
        /// into the shared headless renderer on every call, so the picture follows the current
        /// canvas settings. Sequence view is then turned off and stereo labels forced on. A null
        /// unit, or an abbreviation that expands to no molecule, gives null. A unit without an
        /// abbreviation gives a blank 96 × 96 image.
        /// </summary>
        internal Image GenerateExpandedStructureImage(SequenceUnit unit, bool bigImage)
        {
            if (unit == null)
            {
                return null;
            }

            this.Renderer.prefs.CopyTo(this.SequenceHeadlessRenderer.Preferences);
            this.SequenceHeadlessRenderer.Preferences.ShowSequenceView = false;
            this.SequenceHeadlessRenderer.Preferences.DisplayChiralStereoLabels = StereoLabelsDisplayMode.On;

            Image image;

            try
            {
                    if (unit.RelatedAbbrev != null)
                        {
                            Molecule m = GetAbbrevExpandedStructure(unit.RelatedAbbrev, unit);
                            if(m == null)
                            {
                                return null;
                            }
                            // The editor is set as the periodic-table holder of the expanded
                            // molecule before painting.
                            m.PTableHolder = this;
                            // With a main abbreviation the picture is 240 by 260 pixels; without
                            // one it is 480 by 260.
                            if (m.GetMainAbbrev() != null)
                            {
                                if (bigImage)
                                {
                                    image = SequenceHeadlessRenderer.PaintMolecule(m, 240, 260,true);
                                }
                                else
                                {
                                    image = SequenceHeadlessRenderer.PaintMolecule(m, 240, 260, true);
                                }
                            }
                            else
                            {
                                if (bigImage)
                                {
                                    image = SequenceHeadlessRenderer.PaintMolecule(m, 480, 260, true);
                                }
                                else
                                {
                                    image = SequenceHeadlessRenderer.PaintMolecule(m, 480, 260, true);
                                }
                            }
                        }
                    else
                        {
                            image = SequenceHeadlessRenderer.PaintMolecule(new Molecule(), 96, 96, true);
                        }
               
            }
            catch (Exception e)
            {
                // Any failure while expanding or painting is logged and replaced by a blank 96 ×
                // 96 image. The null returns above are not affected by this.
                Log.Error(e, "Error in Molecule Button ");
                image = SequenceHeadlessRenderer.PaintMolecule(new Molecule(), 96, 96, true);
            }

            return image;
        }

        /// <summary>
        /// Builds one molecule from the abbreviations of several units, with every sequence group
        /// expanded. Units without an abbreviation are skipped, so an empty list or a list of such
        /// units yields a clone of an empty molecule.
        /// </summary>
        internal Molecule GetMultipleAbbrevsExpandedStructure(List<SequenceUnit> unitList)
        {
            Molecule tempMolecule = new Molecule();

            foreach (SequenceUnit u in unitList)
            {
                Sgroup abbrev = u.RelatedAbbrev;
                if (abbrev != null)
                {
                    tempMolecule.AddAbbrevSequence(abbrev);
                }
            }
            Molecule clone =  tempMolecule.Clone() as Molecule;
            // The temporary molecule is destroyed once cloned; everything below works on clone.
            tempMolecule.Destroy();

            var sgs = clone.GetChildrenOfType(Sgroup.OTYPE);
            if (sgs != null)
            {
                // The loop walks a copy of the returned list, so it is unaffected if the
                // molecule's child list changes during conversion.
                sgs = sgs.Clone() as ArrayList;
                for (int i = 0; i < sgs.Count; i++)
                {
                    Sgroup sg = sgs[i] as Sgroup;

                    //replace by inline if full expanded
                    Sgroup gp = null;
                    // Only collapsed, unmodified, single-atom sequence abbreviations are converted
                    // to their full form. When conversion returns a different group, the related
                    // unit is pointed at that group.
                    if (sg.IsSequenceAbbreviation() && !(sg.IsSequenceModified) && !sg.ExpandedFlag && sg.AtomCount == 1)
                    {
                        SequenceUnit su = sg.RelatedSeqUnit;
                         gp = Sgroup.ConvertInternalToFullSequence(sg, sg.GetParent(Molecule.OTYPE) as Molecule);

                        if (gp != sg && su != null)
                        {
                            su.RelatedAbbrev = gp;
                        }
                    }

                    // A converted group is expanded and repositioned using the renderer's label
                    // height. An unconverted group that is still collapsed gets the same
                    // treatment. A converted group that is already expanded, or is not a sequence
                    // abbreviation, is left as it is.
                    if (gp != null && gp.IsSequenceAbbreviation() && !gp.ExpandedFlag)
                    {
                        gp.ExpandedFlag = true;
                        gp.RepositionStructureOnExpandContract(true, Renderer.prefs.LabelHeight);
                    }
                    else if (gp == null && !sg.ExpandedFlag)
                    {
                        sg.ExpandedFlag = true;
                        sg.RepositionStructureOnExpandContract(true, Renderer.prefs.LabelHeight);
                    }
                }
                // The children are fetched again to take in groups created by conversion. Any
                // still collapsed are only flagged as expanded, without repositioning.
                sgs = clone.GetChildrenOfType(Sgroup.OTYPE);
                foreach (Sgroup sg in sgs)
                {
                    if (!sg.ExpandedFlag)
                    {
                        sg.ExpandedFlag = true;
                    }
                }

                foreach (Atom a in clone.Atoms)
                {
                    // Atoms outside every sequence group and every leaving group are turned into
                    // star atoms. This runs only when the molecule returned a group list above.
                    if (a.GetSequenceParent() == null && a.GetLeavingSgroupParent() == null)
                    {
                        a.Type = (int)ELEMENTS.STAR;
                    }
                }
            }

            return clone;
        }
    }
}
