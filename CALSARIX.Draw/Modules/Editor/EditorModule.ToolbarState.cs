/*
 * Applies style choices (fill, line width, dash, arrow head, bracket shape) to selected drawing
 * objects as single undo steps, and recomputes which toolbar buttons and style menus are enabled
 * and which value each menu shows preselected. Most Apply* entry points funnel into
 * ApplyToObjects, which wraps the change in BeginUndoBlock/EndUndoBlock and then refreshes the
 * renderer. UpdateToolbarState resets its have_* flags and preselected_* fields on every call,
 * reads the canvas selection grouped by object type, and pushes the results to the buttons and
 * menus. At its end it records the selection ages that UpdateCutCopy later compares against to
 * skip needless work. The rest saves preferences, reloads sequence templates, pushes
 * molecule-level colors and fonts down to child objects, and finds atoms whose bond order could be
 * lowered.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Rendering.WindowLessRichEdit;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Utils.Abbreviations;

namespace CALSARIX.Draw.Modules.Editor
{
    /// <summary>
    /// This modules provides a ChemDraw-like drawing panel,
    /// with all its basic tools and commands.
    /// It also handles UNDO/REDO, copy & paste, etc.
    /// 
    /// Usage: declare an instance of this module in your
    /// MainForm, set its .Parent property to your form,
    /// and possibly .DrawingPanelContainer to a subcontainer.
    /// The module will automatically add its toolbuttons
    /// to your form's toolbar and dropdown menu.
    /// </summary>
    public partial class EditorModule : GenericEditorModule, IEditor, IFolderKeeper, IMoleculeRendererHolder
    {
        /// <summary>
        /// Sets the fill style on every fill-capable selected object as one undo step named "fill
        /// style", then redraws the canvas.
        /// </summary>
        internal void ApplyFillStyle(ChemGraphicsObject.FillStyles fillstyle)
        {
            // The loop walks a snapshot of the selection, so if anything changes Selection during
            // the loop, the ArrayList enumerator does not throw InvalidOperationException.
            ArrayList selectionCopy = (ArrayList)Selection.Clone();

            // All fill changes form one undo step; the finally block closes it even if a setter
            // throws, keeping BeginUndoBlock and EndUndoBlock paired.
            BeginUndoBlock("fill style");
            try
            {
                foreach (Node n in selectionCopy)
                {
                    // Only GraphicsShape nodes take a fill; other selected nodes are skipped
                    // silently.
                    if (IsFillStyleChangeable(n))
                    {
                        ((ChemGraphicsObject)n).FillStyle = fillstyle;
                        // A visible fill over a Transparent fill color would show nothing, so such
                        // objects get the preference foreground color; choosing NONE leaves the
                        // stored color alone.
                        if (fillstyle != ChemGraphicsObject.FillStyles.NONE)
                            if (Color.Transparent.Equals((n as ChemGraphicsObject).FillColor))
                                (n as ChemGraphicsObject).FillColor = prefs.ForeColor;
                    }
                }
            }
            finally
            {
                EndUndoBlock();
            }
            // The redraw happens after the undo block is closed, and even when no object was
            // changed.
            Renderer.Refresh();
        }

        /// <summary>
        /// Applies one change to every listed object the test accepts, as one undoable step, then
        /// redraws the canvas. The Apply* methods below share it.
        /// </summary>
        private void ApplyToObjects(string name, ICollection list, Predicate<Node> accepts, Action<ChemGraphicsObject> apply)
        {
            // A null list does nothing at all: no undo block is opened and no refresh happens.
            if (list == null) return;
            BeginUndoBlock(name);
            try
            {
                // Copying into a new ArrayList lets the loop walk a snapshot; the
                // ChemGraphicsObject test runs before the predicate, which is why the cast passed
                // to apply cannot fail.
                foreach (Node n in new ArrayList(list))
                    if (n is ChemGraphicsObject && accepts(n)) apply((ChemGraphicsObject)n);
            }
            finally
            {
                // Closes the undo block even when apply throws, so every BeginUndoBlock here is
                // matched.
                EndUndoBlock();
            }
            // Redraws even when no object was accepted.
            Renderer.Refresh();
        }

        /// <summary>
        /// Line thickness from the toolbar: the chosen width (tenths of a point) goes to the
        /// selected lines, graphics and arrows, and to selected bonds when withBonds is set.
        /// </summary>
        internal void ApplyLineThickness(CALSARIX.Draw.Editor.Gui.LineThicknessDropDownMenuItem menu, bool withBonds)
        {
            // The menu item's known thickness becomes a byte-sized unit count that is written
            // directly into PenWidth.
            byte units = CALSARIX.Draw.Gui.LineThicknessMenu.GetUnitsFromKnownLineThickness(menu.knownLineThickness);
            // IsLineStyleChangeable does not include bonds, so bonds get the new width only when
            // withBonds is set.
            ApplyToObjects("line thickness", Selection, n => IsLineStyleChangeable(n) || (withBonds && n is Bond), o => o.PenWidth = units);
        }

        /// <summary>
        /// Line thickness from a context menu, applied to the objects the menu was opened for.
        /// </summary>
        internal void ApplyLineThickness(CALSARIX.Draw.Gui.LineThicknessMenu menu, ArrayList objects)
        {
            byte units = CALSARIX.Draw.Gui.LineThicknessMenu.GetUnitsFromKnownLineThickness(menu.MyLineThicknessChoice);
            // Unlike the toolbar overload, this one always includes bonds and acts on the list the
            // menu was opened for, not on Selection; a null list does nothing.
            ApplyToObjects("line thickness", objects, n => IsLineStyleChangeable(n) || n is Bond, o => o.PenWidth = units);
        }

        /// <summary>
        /// The toolbar dropdown and the context menu both end in the same private overload, so they
        /// behave alike.
        /// </summary>
        internal void ApplyLineStyle(CALSARIX.Draw.Editor.Gui.LineStyleDropDownMenuItem menu)
        {
            ApplyLineStyle(menu.dashStyle);
        }

        /// <summary>
        /// Context-menu entry point; it forwards the menu's chosen dash style to the shared
        /// overload.
        /// </summary>
        internal void ApplyLineStyle(CALSARIX.Draw.Gui.LineStyleMenu menu)
        {
            ApplyLineStyle(menu.MyLineStyleChoice);
        }

        private void ApplyLineStyle(System.Drawing.Drawing2D.DashStyle style)
        {
            // The dash style goes to PenStyle for GraphicsObject, ReactionArrow and Sgroup nodes
            // only; bonds keep their style.
            ApplyToObjects("line style", Selection, IsLineStyleChangeable, o => o.PenStyle = style);
        }

        /// <summary>
        /// Forwards direction, head style and failed-arrow choice unchanged to the shared overload.
        /// </summary>
        internal void ApplyArrowStyle(CALSARIX.Draw.Editor.Gui.ArrowStyleDropDownMenuItem menu)
        {
            ApplyArrowStyle(menu.MyDirectionChoice, menu.MyArrowStyleChoice, menu.MyFailedArrowChoice);
        }

        /// <summary>
        /// Same forwarding as the dropdown overload, so both menus reach the same logic.
        /// </summary>
        internal void ApplyArrowStyle(CALSARIX.Draw.Gui.ArrowStyleMenu menu)
        {
            ApplyArrowStyle(menu.MyDirectionChoice, menu.MyArrowStyleChoice, menu.MyFailedArrowChoice);
        }

        /// <summary>
        /// Applies an arrow head to the selected lines, arcs, splines and reaction arrows. A
        /// "Mark Reaction" entry (no direction, empty style) sets only the failed-arrow mark.
        /// </summary>
        private void ApplyArrowStyle(ArrowDirType dir, ArrowStyleType style, FailedArrowType failed)
        {
            // Example: direction No with style Empty sets mark, so only FailedArrow is written and
            // the current heads stay. Any other pair, such as No with a filled style, writes
            // ArrowDir and ArrowStyle and leaves FailedArrow untouched.
            bool mark = dir == ArrowDirType.No && style == ArrowStyleType.Empty;
            // The accepted types are listed one by one, so rectangles, ellipses, polygons and
            // brackets never receive arrow heads.
            ApplyToObjects("arrow style", Selection,
                n => n is GraphicsLine || n is GraphicsArc || n is GraphicsCircularArc || n is GraphicsSpline || n is ReactionArrow,
                o => { if (mark) o.FailedArrow = failed; else { o.ArrowDir = dir; o.ArrowStyle = style; } });
        }

        /// <summary>
        /// Sets square or curved brackets on the selected graphics brackets.
        /// </summary>
        internal void ApplyGraphicsBracketStyle(GraphicsBracketRect.BracketStyle style)
        {
            // The cast cannot fail, because the predicate accepts only GraphicsBracketRect
            // objects.
            ApplyToObjects("bracket style", Selection, n => n is GraphicsBracketRect, o => ((GraphicsBracketRect)o).Style = style);
        }

        /// <summary>
        /// Finishes sequence typing in progress (its temporary text box leaves the molecule, as on
        /// a right click) so that the molecule read next holds only the drawn sequence.
        /// </summary>
        internal Molecule GetSequenceMoleculeUpdated()
        {
            SequenceTool tool = GetSequenceToolIfActive();
            // Acts only when the sequence tool is active and in the middle of editing; otherwise
            // the molecule is returned as it stands.
            if (tool != null && tool.Editing)
            {
                tool.EndEditing();
                // Editing is cleared after EndEditing returns, so a later call does not try to end
                // the same edit again.
                tool.Editing = false;
            }
            return Molecule;
        }

        /// <summary>
        /// Returns true if this object's line width can be changed by the user.
        /// Does not consider e.g. bond width, atom frame width.
        /// </summary>
        public static bool IsLineStyleChangeable(Node n)
        {
            // Bonds and atoms do not pass this test; callers that also want bonds test for Bond
            // themselves, as both ApplyLineThickness overloads do.
            return n is GraphicsObject || n is ReactionArrow || n is Sgroup;
        }

        /// <summary>
        /// Returns true if this object's fill style can be changed by the user.
        /// </summary>
        public static bool IsFillStyleChangeable(Node n)
        {
            // Shared by ApplyFillStyle and by the fill-style preselection in UpdateToolbarState,
            // so both agree on which objects have a fill.
            return n is GraphicsShape;
        }

        #region Toolbar Functions - State
        /// <summary>
        /// True if anything is selected for the action.
        /// </summary>
        public bool IsAnythingSelected(SelectionActionType action_type)
        {
            TextTool text_tool = GetTextToolIfActive();
            // While the text tool is editing text, the answer concerns the characters selected in
            // the rich edit control, not the drawing objects.
            if (text_tool != null && text_tool.IsInEditModeAndCanDelete())
            {
                IMyRichEditCtrl ctrl = GetActiveControl();
                if (ctrl != null)
                {
                    // Duplicate is not offered while text is being edited, whatever characters are
                    // selected.
                    if (action_type == SelectionActionType.Duplicate)
                        return false;
                    int start, stop;
                    ctrl.GetSel(out start, out stop);
                    // Example: a bare caret at position 5 gives start 5 and stop 5, so nothing
                    // counts as selected; a range 5 to 9 does.
                    return start != stop;
                }
            }

            // With no active text control, the test falls through to the object selection; a null
            // selection counts as empty.
            var selection = Selection;
            return selection != null && selection.Count > 0;
        }

        private void UpdateCutCopy(bool force)
        {
            if (DrawingPanel != null)
            {
                bool do_copy;
                // The current Enabled state of Cut, or of Copy when there is no Cut button, serves
                // as the cached answer; with neither button there is nothing to update.
                if (mtbButtonCut != null)
                    do_copy = mtbButtonCut.Enabled;
                else if (mtbButtonCopy != null)
                    do_copy = mtbButtonCopy.Enabled;
                else
                    return;

                SelectedObjectsHash selObjHash = DrawingPanel.RendererCanvas.selObjectsHash;
                // Skips work when nothing relevant changed since the last toolbar update: enabled
                // buttons can only turn off after something was unselected, and disabled buttons
                // can only turn on after something was selected. Passing force bypasses both
                // tests.
                if (!force && do_copy && !selObjHash.UnselectedSince(selection_ages[1]))
                    return;
                if (!force && !do_copy && !selObjHash.SelectedSince(selection_ages[1]))
                    return;

                // Cut and Copy are evaluated separately, so each action may apply its own rule in
                // IsAnythingSelected.
                if (mtbButtonCut != null)
                    mtbButtonCut.Enabled = IsAnythingSelected(SelectionActionType.Cut);
                if (mtbButtonCopy != null)
                    mtbButtonCopy.Enabled = IsAnythingSelected(SelectionActionType.Copy);
            }
            else
            {
                // Without a drawing panel, Paste is disabled too; the branch with a panel never
                // touches Paste.
                if (mtbButtonCut != null)
                    mtbButtonCut.Enabled = false;
                if (mtbButtonCopy != null)
                    mtbButtonCopy.Enabled = false;
                if (mtbButtonPaste != null)
                    mtbButtonPaste.Enabled = false;
            }
        }

        /// <summary>
        /// This method is called every time there is a chance that the state of the main 
        /// toolbar must be updated.
        /// It looks at the state of the selections etc. and enables/disables toolbuttons accordingly.
        /// </summary>
        public void UpdateToolbarState()
        {
            if (DrawingPanel != null)
            {
                SelectedObjectsHash selObjHash = DrawingPanel.RendererCanvas.selObjectsHash;
                // The font name, font size and text button combos are refreshed before the flags
                // are reset, so they do not depend on the scan below.
                textControlModule.UpdateFontNameCombo_Appropriate();
                textControlModule.UpdateFontSizeCombo_Appropriate();
                textControlModule.UpdateTextButtons_Appropriate();

                // The flags are fields that keep their values between calls, so each call resets
                // them to keep a previous selection's results from lingering.
                have_graphics = false;
                have_colored_fg = false;
                have_colored_bg = false;
                have_lines = false;
                have_arrows = false;
                have_text = false;
                have_text_full = false;
                have_bonds = false;
                have_equilibrium_arrows = false;
                have_failed_arrows = false;
                // For each preselected_* field, -2 means no object has been seen yet, -1 means the
                // seen objects disagree, and any other value is the one value they all share.
                // Example: two dashed rectangles keep the dash value, and a third solid one turns
                // it into -1.
                preselected_line_thickness = -2;
                preselected_fill_style = -2;
                preselected_line_style = -2;
                preselected_arrow_style = -2;
                preselected_arrow_direction = -2;
                // Set only when the text tool is active; it later turns off the line style and
                // thickness buttons even if graphics are selected.
                bool have_edit_text = false;

                // A null result from the hash is replaced by an empty table, so every later type
                // lookup simply returns null.
                Hashtable selectedObjects = selObjHash.Get() ?? new Hashtable();

                // While the hover tool is the generic tool, this scan is skipped and all flags
                // stay false, but the preselection loops further down still read selectedObjects.
                if (!(this.GenericTool is StructureHoverTool))
                {
                    // An active text tool enables the text controls and the background color
                    // picker whatever is selected.
                    if (FindTool(typeof(TextTool)) != null) //If the Text tool is active then enable all text controls
                    {
                        have_text = have_text_full = true;
                        have_colored_bg = true;
                        have_edit_text = true;
                    }

                    if (selectedObjects != null)
                    {
                        // The table is keyed by each type's OTYPE and holds an ArrayList per type;
                        // a non-null entry marks that type as present in the selection.
                        if (selectedObjects[GraphicsLine.OTYPE] != null ||
                           selectedObjects[GraphicsRectangle.OTYPE] != null ||
                           selectedObjects[GraphicsRoundedRectangle.OTYPE] != null ||
                           selectedObjects[GraphicsArc.OTYPE] != null ||
                           selectedObjects[GraphicsCircularArc.OTYPE] != null ||
                           selectedObjects[GraphicsEllipse.OTYPE] != null ||
                           selectedObjects[GraphicsPolygon.OTYPE] != null ||
                           selectedObjects[GraphicsBracketRect.OTYPE] != null ||
                           selectedObjects[GraphicsSpline.OTYPE] != null)
                        {
                            have_graphics = true;
                            have_colored_fg = true;
                        }

                        if (selectedObjects[Bond.OTYPE] != null)
                        {
                            have_bonds = true;
                        }

                        // Only closed shapes enable the background color here; text objects enable
                        // it in their own check below.
                        if (selectedObjects[GraphicsRectangle.OTYPE] != null ||
                            selectedObjects[GraphicsRoundedRectangle.OTYPE] != null ||
                            selectedObjects[GraphicsEllipse.OTYPE] != null ||
                            selectedObjects[GraphicsPolygon.OTYPE] != null)
                        {
                            have_colored_bg = true;
                        }

                        // Arcs and splines allow the failed-arrow mark but not equilibrium arrows;
                        // plain lines allow both.
                        if (selectedObjects[GraphicsCircularArc.OTYPE] != null ||
                            selectedObjects[GraphicsArc.OTYPE] != null ||
                            selectedObjects[GraphicsSpline.OTYPE] != null)
                        {
                            have_lines = true;
                            have_failed_arrows = true;
                        }
                        if (selectedObjects[GraphicsSpline.OTYPE] != null)
                        {
                            have_lines = true;
                        }
                        if (selectedObjects[GraphicsLine.OTYPE] != null)
                        {
                            have_lines = true;
                            have_equilibrium_arrows = true;
                            have_failed_arrows = true;
                        }
                        // Reaction arrows enable the arrow style button, equilibrium arrows, the
                        // foreground color and the failed-arrow mark.
                        if (selectedObjects[ReactionArrow.OTYPE] != null)
                        {
                            have_arrows = true;
                            have_equilibrium_arrows = true;
                            have_colored_fg = true;
                            have_failed_arrows = true;
                        }

                        // Text objects enable the full text controls (have_text_full), while atom
                        // and Sgroup labels below set only have_text.
                        if (selectedObjects[GraphicsSkText.OTYPE] != null)
                        {
                            have_text = have_text_full = true;
                            have_colored_bg = true;
                        }

                        if (selectedObjects[Atom.OTYPE] != null)
                        {
                            // An atom counts as text only when the renderer shows a label for it;
                            // the first such atom ends the loop, and with no renderer no atom
                            // counts.
                            foreach (Atom atom in (ArrayList)selectedObjects[Atom.OTYPE])
                            {
                                if (Renderer != null && Renderer.HaveVisibleCanvasText(atom))
                                {
                                    have_text = true;
                                    break;
                                }
                            }
                        }

                        if (selectedObjects[Sgroup.OTYPE] != null)
                        {
                            ArrayList sgs = (ArrayList)selectedObjects[Sgroup.OTYPE];
                            foreach (Sgroup sg in sgs)
                            {
                                if (Renderer != null && Renderer.HaveVisibleCanvasText(sg))
                                {
                                    have_text = true;
                                    break;
                                }
                            }
                            // An Sgroup that has bracket points is treated as graphics, which is
                            // what enables the line style and thickness buttons for it.
                            for (int index = 0; index < sgs.Count; index++)
                            {
                                if ((sgs[index] as Sgroup).BracketPointList1 != null)
                                {
                                    have_graphics = true;
                                    have_colored_fg = true;
                                    break;
                                }
                            }
                        }

                        if (selectedObjects[StereoGroup.OTYPE] != null ||
                            selectedObjects[ConfigLabel.OTYPE] != null)
                            have_text = true;

                        // Chemistry objects enable only the foreground color, not the line or fill
                        // controls.
                        if (selectedObjects[ReactionPlus.OTYPE] != null ||
                            selectedObjects[Atom.OTYPE] != null ||
                            selectedObjects[Bond.OTYPE] != null ||
                            selectedObjects[Sgroup.OTYPE] != null ||
                            selectedObjects[Feature3D.OTYPE] != null ||
                            selectedObjects[ConfigLabel.OTYPE] != null)
                            have_colored_fg = true;
                    }
                }

                // Bonds alone do not enable the line style button, because the line style apply
                // path excludes them.
                if (!have_edit_text && (have_graphics || have_lines || have_arrows))
                {
                    if (lineStyleButton != null) lineStyleButton.Enabled = true;
                }
                else
                {
                    if (lineStyleButton != null) lineStyleButton.Enabled = false;
                }

                // The thickness button also accepts bonds, which matches ApplyLineThickness
                // writing PenWidth on bonds.
                if (!have_edit_text && (have_graphics || have_lines || have_bonds || have_arrows))
                {
                    if (lineThicknessButton != null) lineThicknessButton.Enabled = true;
                }
                else
                {
                    if (lineThicknessButton != null) lineThicknessButton.Enabled = false;
                }

                if (FormatPainter != null)
                {
                    FormatPainter.Enabled = EnableFormatPainter();
                }

                // Text alone is enough to enable the foreground color picker.
                if (have_colored_fg || have_text)
                {
                    if (colorPickerFG != null) colorPickerFG.Enabled = true;
                }
                else
                {
                    if (colorPickerFG != null) colorPickerFG.Enabled = false;
                }

                // The background picker and the fill style menu share one flag, so they are always
                // enabled together.
                if (have_colored_bg)
                {
                    if (colorPickerBG != null) colorPickerBG.Enabled = true;
                    if (fillStyleMenu != null) fillStyleMenu.Enabled = true;
                }
                else
                {
                    if (colorPickerBG != null) colorPickerBG.Enabled = false;
                    if (fillStyleMenu != null) fillStyleMenu.Enabled = false;
                }
                // The arrow style button needs lines or reaction arrows; brackets and closed
                // shapes alone leave it off.
                if (have_lines || have_arrows)
                {
                    if (arrowStyleButton != null) arrowStyleButton.Enabled = true;
                }
                else
                {
                    if (arrowStyleButton != null) arrowStyleButton.Enabled = false;
                }

                // have_text_full decides whether all text controls are enabled or only some of
                // them.
                if (have_text)
                    textControlModule.EnableTextControls(have_text_full);
                else
                    textControlModule.DisableTextControls();

                // Each delegate folds one object's value into the preselected_* fields using the
                // -2 and -1 rule described above.
                UTSDelegate getLineStyle = new UTSDelegate(
                    delegate (ChemGraphicsObject graphicsObject)
                    {
                        // Only objects whose line style can change vote on the style; bonds reach
                        // this delegate but contribute only their thickness.
                        if (IsLineStyleChangeable(graphicsObject))
                        {
                            if (preselected_line_style == -2)
                                preselected_line_style = (int)graphicsObject.PenStyle;
                            else if (preselected_line_style != (int)graphicsObject.PenStyle)
                                preselected_line_style = -1;
                        }

                        int thickness = graphicsObject.PenWidth;
                        // A PenWidth of 0 stands for the default, so the matching preference value
                        // in points is multiplied by ten and truncated. Example: 1.5 pt gives 15,
                        // and 0.75 pt gives 7, not 8.
                        if (thickness == 0)
                            if (graphicsObject is Bond)
                                thickness = (int)(Renderer.Preferences.BondLineThicknessWithUnit.NumberInPoint * 10);
                            else if (graphicsObject is ReactionArrow)
                                thickness = (int)(Renderer.Preferences.ArrowShaftThicknessWithUnit.NumberInPoint * 10);
                            else
                                thickness = (int)(Renderer.Preferences.LineThicknessWithUnit.NumberInPoint * 10);
                        if (preselected_line_thickness == -2)
                            preselected_line_thickness = thickness;
                        else if (preselected_line_thickness != thickness)
                            preselected_line_thickness = -1;
                    }
                );
                UTSDelegate getFillStyle = new UTSDelegate(
                    delegate (ChemGraphicsObject graphicsObject)
                    {
                        if (IsFillStyleChangeable(graphicsObject))
                        {
                            if (preselected_fill_style == -2)
                                preselected_fill_style = (int)graphicsObject.FillStyle;
                            else if (preselected_fill_style != (int)graphicsObject.FillStyle)
                                preselected_fill_style = -1;
                        }
                    }
                );

                UTSDelegate getArrowStyle = new UTSDelegate(
                    delegate (ChemGraphicsObject graphicsObject)
                    {
                        // Style and direction are merged separately, so mixed directions give -1
                        // for direction while a shared head style still shows.
                        if (preselected_arrow_style == -2)
                            preselected_arrow_style = (int)graphicsObject.ArrowStyle;
                        else if (preselected_arrow_style != (int)graphicsObject.ArrowStyle)
                            preselected_arrow_style = -1;
                        if (preselected_arrow_direction == -2)
                            preselected_arrow_direction = (int)graphicsObject.ArrowDir;
                        else if (preselected_arrow_direction != (int)graphicsObject.ArrowDir)
                            preselected_arrow_direction = -1;
                        // The failed-arrow value is not merged: the last object visited wins. It
                        // is also not reset at the start, so without arrow-capable objects it
                        // keeps the previous call's value.
                        if (preselected_failed_arrow != (int)graphicsObject.FailedArrow)
                            preselected_failed_arrow = (int)graphicsObject.FailedArrow;
                    }
                );

                // Closed shapes report line and fill, arcs, splines, lines and reaction arrows
                // report line and arrow, and brackets and bonds report line only; the visiting
                // order matters only for the failed-arrow value.
                if (selectedObjects[GraphicsRectangle.OTYPE] != null)
                    foreach (object o in (ArrayList)selectedObjects[GraphicsRectangle.OTYPE])
                    {
                        getLineStyle.Invoke((ChemGraphicsObject)o);
                        getFillStyle.Invoke((ChemGraphicsObject)o);
                    }
                if (selectedObjects[GraphicsRoundedRectangle.OTYPE] != null)
                    foreach (object o in (ArrayList)selectedObjects[GraphicsRoundedRectangle.OTYPE])
                    {
                        getLineStyle.Invoke((ChemGraphicsObject)o);
                        getFillStyle.Invoke((ChemGraphicsObject)o);
                    }
                if (selectedObjects[GraphicsPolygon.OTYPE] != null)
                    foreach (object o in (ArrayList)selectedObjects[GraphicsPolygon.OTYPE])
                    {
                        getLineStyle.Invoke((ChemGraphicsObject)o);
                        getFillStyle.Invoke((ChemGraphicsObject)o);
                    }
                if (selectedObjects[GraphicsEllipse.OTYPE] != null)
                    foreach (object o in (ArrayList)selectedObjects[GraphicsEllipse.OTYPE])
                    {
                        getLineStyle.Invoke((ChemGraphicsObject)o);
                        getFillStyle.Invoke((ChemGraphicsObject)o);
                    }
                if (selectedObjects[GraphicsArc.OTYPE] != null)
                    foreach (object o in (ArrayList)selectedObjects[GraphicsArc.OTYPE])
                    {
                        getLineStyle.Invoke((ChemGraphicsObject)o);
                        getArrowStyle.Invoke((ChemGraphicsObject)o);
                    }
                if (selectedObjects[GraphicsSpline.OTYPE] != null)
                    foreach (object o in (ArrayList)selectedObjects[GraphicsSpline.OTYPE])
                    {
                        getLineStyle.Invoke((ChemGraphicsObject)o);
                        getArrowStyle.Invoke((ChemGraphicsObject)o);
                    }
                if (selectedObjects[GraphicsCircularArc.OTYPE] != null)
                    foreach (object o in (ArrayList)selectedObjects[GraphicsCircularArc.OTYPE])
                    {
                        getLineStyle.Invoke((ChemGraphicsObject)o);
                        getArrowStyle.Invoke((ChemGraphicsObject)o);
                    }
                if (selectedObjects[GraphicsLine.OTYPE] != null)
                    foreach (object o in (ArrayList)selectedObjects[GraphicsLine.OTYPE])
                    {
                        getLineStyle.Invoke((ChemGraphicsObject)o);
                        getArrowStyle.Invoke((ChemGraphicsObject)o);
                    }
                if (selectedObjects[GraphicsBracketRect.OTYPE] != null)
                    foreach (object o in (ArrayList)selectedObjects[GraphicsBracketRect.OTYPE])
                    {
                        getLineStyle.Invoke((ChemGraphicsObject)o);
                    }
                if (selectedObjects[ReactionArrow.OTYPE] != null)
                    foreach (object o in (ArrayList)selectedObjects[ReactionArrow.OTYPE])
                    {
                        getLineStyle.Invoke((ChemGraphicsObject)o);
                        getArrowStyle.Invoke((ChemGraphicsObject)o);
                    }
                if (selectedObjects[Bond.OTYPE] != null)
                    foreach (object o in (ArrayList)selectedObjects[Bond.OTYPE])
                    {
                        getLineStyle.Invoke((ChemGraphicsObject)o);
                    }

                // The -1 and -2 markers are passed on unchanged, so each menu decides how to show
                // a mixed or empty selection.
                if (fillStyleMenu != null)
                    fillStyleMenu.setPreselectedFillStyle(preselected_fill_style);
                if (lineThicknessMenu != null)
                    lineThicknessMenu.setPreselectedLineThickness(preselected_line_thickness);
                if (lineStyleMenu != null)
                    lineStyleMenu.setPreselectedLineStyle(preselected_line_style);
                if (arrowStyleMenu != null)
                {
                    arrowStyleMenu.setPreselectedChoice(preselected_arrow_direction, preselected_arrow_style);
                    // Equilibrium entries follow lines and reaction arrows, while Mark Reaction
                    // also follows arcs and splines.
                    arrowStyleMenu.EnableEquilibriumArrows(have_equilibrium_arrows);
                    arrowStyleMenu.setPreselectedChoiceFArrow(preselected_failed_arrow);
                    arrowStyleMenu.EnableMarkReaction(have_failed_arrows);
                }

                // Taken after all state above is set, so the next UpdateCutCopy measures selection
                // changes from this update.
                selection_ages[1] = selObjHash.GetAge(1);
                selection_ages[0] = selObjHash.GetAge(0);
            }
            else
            {
                // Without a panel, the line thickness and line style menus are disabled too, which
                // the branch with a panel never does; Cut, Copy and Paste are left to
                // UpdateCutCopy.
                if (lineStyleButton != null) lineStyleButton.Enabled = false;
                if (lineThicknessButton != null) lineThicknessButton.Enabled = false;
                if (colorPickerFG != null) colorPickerFG.Enabled = false;
                if (colorPickerBG != null) colorPickerBG.Enabled = false;

                textControlModule.DisableTextControls();

                if (arrowStyleButton != null) arrowStyleButton.Enabled = false;
                if (lineThicknessMenu != null) lineThicknessMenu.Enabled = false;
                if (lineStyleMenu != null) lineStyleMenu.Enabled = false;
                if (fillStyleMenu != null) fillStyleMenu.Enabled = false;
            }
        }

        /// <summary>
        /// Check if format painter can be enabled/disabled.  Disable if: selected objects contains plain text or reaction.  Enable otherwise.
        /// </summary>
        private bool EnableFormatPainter()
        {
            // The tests run in order and stop at the first that holds, so the text scan runs only
            // when the canvas has content and something is selected.
            if (IsEmpty == true || Selection.Count == 0 || IsAnyTextObjectSelected() == true)
            {
                return false;
            }
            else
            {
                // With no chemistry in the selection, the whole molecule on the panel decides;
                // otherwise only the selected part, turned into a molecule, is checked for being a
                // reaction.
                if (ChemistrySelected() == false)
                {
                    //no chemistry object selected, return based on molecule of current drawing panel
                    return !Molecule.IsReaction();
                }
                else
                {
                    //check molecule to be formatted
                    Molecule mol = GetSelectionAsMolecule(Selection);
                    return !mol.IsReaction();
                }
            }
        }

        /// <summary>
        /// Check if any text object is selected.  This function is used to disable FormatPainter
        /// </summary>
        private bool IsAnyTextObjectSelected()
        {
            if (IsEmpty == true || Selection.Count == 0)
                return false;//empty and no selection means false

            int count = Selection.Count;
            for (int i = 0; i < count; i++)
            {
                // An exact type comparison, so only objects whose runtime type is GraphicsSkText
                // itself match; subclasses would not.
                if (Selection[i].GetType().Equals(typeof(CALSARIX.Draw.Chemistry.GraphicsSkText)))
                {
                    return true;
                }
            }

            return false;
        }

        private void OnTextObjectSetFocus(IMyRichEditCtrl sender)
        {
            // in some situations, the framework turns off the other toolbars when the cursor
            // enters a textbox; we react by pretending that the tools are still on
            InvalidateMainPanel();
        }

        private void UpdateWideCanvasButton()
        {
            // Keeps the wide-canvas switch in line with the canvas's own state; nothing happens
            // without the switch or a panel.
            if (ExtendCanvasSwitch != null && DrawingPanel != null)
                ExtendCanvasSwitch.Checked = DrawingPanel.RendererCanvas.WideCanvasEnabled;
        }

        public void UpdatePasteButton()
        {
            // PasteAction.CanPaste decides; without a paste button nothing is updated.
            if (mtbButtonPaste != null)
                mtbButtonPaste.Enabled = PasteAction.CanPaste(this);
        }


        public void HandleClipboardChange(object sender, EventArgs e)
        {
            // A clipboard change only invalidates the main panel; it does not set the paste button
            // here.
            InvalidateMainPanel();
        }

        private void EditorModule_GenericToolChange(GenericEditorTool tool)
        {
            InvalidateMainPanel();
            // The status strip shows the new tool's button tooltip; a tool without a button leaves
            // the previous label.
            if (tool != null && tool.Button != null)
                CurrentToolStatusStripLabel.Text = tool.Button.ToolTipText;
        }
        #endregion

        #region Other Functions

        /// <summary>
        /// Give child objects of specified object same property as its parent unless child object has such property nonempty already.
        /// </summary>
        public void ApplySketchHeaderProperty(Molecule mol)
        {
            // Molecule-level values count only when they differ from the preferences. ToArgb
            // compares the numeric color, so a named color and an identical ARGB color count as
            // equal.
            bool useMolForeColor = !(mol.ForeColor.ToArgb() == Renderer.Preferences.ForeColor.ToArgb());
            bool useMolBackColor = !(mol.FillColor.ToArgb() == Renderer.Preferences.BackColor.ToArgb());
            bool useMolFont = (mol.ChemLabelFont != null && mol.ChemLabelFontString != Renderer.Preferences.ChemLabelFontString);
            ArrayList childTypes = mol.ChildrenTypes;
            if (childTypes != null)
                foreach (NodeProperty nodeType in childTypes)
                {
                    foreach (object obj in mol.GetChildrenOfType(nodeType))
                    {
                        ChemGraphicsObject cgo = obj as ChemGraphicsObject;
                        ChemObject co = obj as ChemObject;
                        if (cgo != null)
                        {
                            // Only children whose own color is Color.Empty inherit, so colors set
                            // explicitly on a child are kept.
                            if (useMolForeColor && cgo.PenColor == Color.Empty)
                                cgo.PenColor = mol.ForeColor;

                            // Text objects never take the molecule's fill color.
                            if (useMolBackColor && cgo.FillColor == Color.Empty && !(obj is GraphicsSkText))
                                cgo.FillColor = mol.FillColor;

                            // Only children without any font property inherit the font. ChemText
                            // and ConfigLabel get two thirds of the size: a 12 pt label font gives
                            // 8.04, truncated to 8.
                            if (useMolFont && co != null && !co.HaveAnyFontProperty())
                            {
                                double fontsz = mol.ChemLabelFont.Size;
                                if (co is ChemText || co is ConfigLabel)
                                    fontsz *= 0.67;
                                co.SetFont(mol.ChemLabelFont.Name, (int)fontsz, mol.ChemLabelFont.Bold, mol.ChemLabelFont.Italic, mol.ChemLabelFont.Underline);
                            }
                        }
                    }// end foreach (Node obj in mol.GetChildrenOfType(nodeType))
                }// end foreach (NodeProperty nodeType in children)

            // Once the values are pushed to the children, the molecule itself keeps no color or
            // font of its own.
            mol.ForeColor = Color.Empty;
            mol.FillColor = Color.Empty;
            mol.ChemLabelFont = null;
        }

        #region Preferences Functions

        /// <summary>
        /// Save the current display preferences to the preferences file.
        /// </summary>
        public void SavePreferenceChange()
        {
            // With no preferences path nothing is saved. FileMode.Create empties an existing file
            // before serializing begins.
            String prefs_file_path = PreferencesPathFileName;
            if (prefs_file_path != null)
                using (Stream str = new FileStream(prefs_file_path, FileMode.Create, FileAccess.Write))
                {
                    XmlSerializer ser = PreferenceConverter.GetXmlSerializer();
                    try
                    {
                        // Callers that get the same serializer instance take turns here. A
                        // serialization exception is logged and not rethrown, while errors from
                        // opening the file are not caught here.
                        lock (ser) { ser.Serialize(str, Renderer.Preferences); }
                    }
                    catch (Exception exc)
                    {
                        Log.Error(exc, "Error while saving preferences");
                    }
                }
        }

        /// <summary>
        /// Refresh generic abbreviations list with specified path/file. User .mol file in application data direction has top priority. 
        /// </summary>
        public void RefreshSequenceToolTemplates(bool ignoreCustomizedTemplateFile)
        {
            // Uses Sgroup.ConfigPath as the template location.
            RefreshSequenceToolTemplates(Sgroup.ConfigPath, ignoreCustomizedTemplateFile);
        }

        /// <summary>
        /// Refresh generic abbreviations list with new path/file. User .mol file in application data direction has top priority.
        /// </summary>
        public void RefreshSequenceToolTemplates(string stringPath, bool ignoreCustomizedTemplateFile)
        {
            StandardAbbreviationLoader sa = null;
            // A null or empty path falls back to Sgroup.ConfigPath.
            var filePath = string.IsNullOrEmpty(stringPath) ? Sgroup.ConfigPath : stringPath;
            if (!ignoreCustomizedTemplateFile)
            {
                var appDataPath = DrawUtil.ApplicationDataPathString;
                var customTemplateFolder = "Custom Sequence Templates";
                var dirSep = System.IO.Path.DirectorySeparatorChar;
                // The folder name is appended directly to the application data path, so that path
                // must already end with a separator to give a valid file location.
                if (System.IO.File.Exists
                        (appDataPath + customTemplateFolder + dirSep + 
                         StandardAbbreviationLoader.SequenceTemplateListfilename))
                {
                    // When the custom file exists, the loader is built from the list file name
                    // alone, and the types from filePath are then added to it.
                    sa = new StandardAbbreviationLoader(StandardAbbreviationLoader.SequenceTemplateListfilename);
                    sa.AddMoreTypes(filePath);
                }
                else
                    sa = new StandardAbbreviationLoader(filePath);
            }
            else
                sa = new StandardAbbreviationLoader(filePath);

            // A loader that found no toolbar types is discarded, keeping the current abbreviations
            // and toolbars as they are.
            if (sa != null && sa.ToolbarTypesCount > 0)
            {
                Sgroup.StandardAbbreviations = sa;

                // Existing abbreviation toolstrip items are cleared before GenericTool.Init runs.
                if (AbbrevationToolbarList != null && AbbrevationToolbarList.Count > 0)
                    foreach (AbbreviationToolStrip abtoolstrip in AbbrevationToolbarList)
                        abtoolstrip.Items.Clear();
                GenericTool.Init();
            }
        }
        #endregion

        #region Grow the canvas
        internal void AdjustScrollBarsIfNeeded()
        {
            // Does nothing when there is no scrollable container.
            if (ScrollableMoleculeRendererContainer != null)
                ScrollableMoleculeRendererContainer.AdjustScrollBarsIfNeeded();
        }
        #endregion

        #region Candidate atom(s) whose bond order will be changed because of its negative hydrogens count.
        /// <summary>
        /// This method will find all atoms with double or triple bond as a candidate of bond order change.
        /// </summary>
        /// <returns>List of atoms with possible structure change after bond order decrease. Returned value will not be null but may have 0 count</returns>
        static private ICollection GetAtomsWithPossibleBondOrderChange(ICollection checkThese)
        {
            // Returns an empty list rather than null for null or empty input; every element of
            // checkThese must be an Atom, or the loop cast throws.
            ArrayList potentialList = new ArrayList();
            if (checkThese != null && checkThese.Count > 0)
            {
                foreach (Atom at in checkThese)
                {
                    //1. count of bonds must be positive;
                    //2. order of bond is triple or double.
                    if (at.BondCount > 0)
                    {
                        foreach (Bond bond in at.Bonds)
                        {
                            if (bond.Order == Bond.BondTypeEnum.DOUBLE || bond.Order == Bond.BondTypeEnum.TRIPLE)
                            {
                                // Example: an atom with one single and one double bond is added at
                                // the double bond, and the break adds each atom at most once.
                                potentialList.Add(at);
                                //no need to check other bonds once find any triple/double bond.
                                break;
                            }
                        }
                    }
                }
            }

            return potentialList;
        }

        static private Molecule GetMoleculeWithReducedBondOrder(Molecule mol, ICollection invalidValences)
        {
            Molecule result = null;
            if (mol != null && invalidValences != null && invalidValences.Count > 0)
            {
                // The reduction is done on mol.Copy, not on mol; the copy is returned only when
                // ReduceBondOrder reports success, and the result is null otherwise, including for
                // a null molecule or an empty invalid-valence list.
                Molecule molCopy = mol.Copy;
                if (ReduceBondOrder(molCopy, invalidValences) == true)
                    result = molCopy;
            }

            return result;
        }
        #endregion

        #endregion
    }
}
