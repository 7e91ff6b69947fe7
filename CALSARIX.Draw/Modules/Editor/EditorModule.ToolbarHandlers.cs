/*
 * Runs the editor's font toolbar and the color picker it opens, and holds the selection helpers
 * and arrow-key nudging used across the editor. A foreground or background color click opens a
 * non-modal picker. Its starting state comes from the active rich-edit control, from the
 * selection, or from the stored graphics colors. The command is stored in lastToolbarCommand, and
 * ColorPicker_Closing later reads it to choose between pen and fill. Other font commands go to
 * TextTool, or fall back to textControlModule. Selection state lives both on model nodes and on
 * their canvas objects, so the select and unselect helpers update both.
 */
#region Imports

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Editor.Gui;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.ClrPicker;
using WinForms = System.Windows.Forms;
using CALSARIX.Draw.Rendering.WindowLessRichEdit;
using CALSARIX.Draw.Chemistry;
#endregion

namespace CALSARIX.Draw
{
namespace Modules.Editor
{
    #region EditorModule

    public partial class EditorModule : GenericEditorModule, IEditor, IFolderKeeper, IMoleculeRendererHolder
    {
        #region EditorToolBar

        #region

        #region FontToolBar_ButtonClick
        /// <summary>
        /// Handles every font toolbar command; sender is kept on the picker so the button that was
        /// clicked can be recolored when the picker closes.
        /// </summary>
        internal void FontToolBar_ButtonClick(object sender, string cmd)
        {
            // The command is kept in a field rather than passed along, because the picker is
            // non-modal and its Closing handler runs later and needs it to tell foreground from
            // background.
            lastToolbarCommand = cmd;

            MyColorPicker cp;
            ArrayList selected = (ArrayList)this.Selection.Clone();

            // Three color commands and the symbol command are named by constants; anything else
            // falls through to the formula and font handling at the end.
            if (lastToolbarCommand == FGCOLOR)
            {
                // The picker's two mode flags depend on what kind of content is involved: text or
                // bonds without graphics allow the multi-color mode, and graphics without text or
                // bonds allow the single-color mode.
                bool have_text_or_bond = (have_text || have_bonds);
                bool can_choose_multi_colors = (have_text_or_bond && !have_graphics);
                bool can_choose_single_color = (have_graphics && !have_text_or_bond);

                // The constructor also gets the preference foreground color, and the picker is
                // placed at the mouse cursor with Manual start position so the Location set below
                // is honoured.
                cp = new MyColorPicker(can_choose_multi_colors, can_choose_single_color, true, this.prefs.ForeColor);
                cp.Tag = sender;

                cp.Owner = GetTopForm();
                cp.StartPosition = FormStartPosition.Manual;
                cp.Location = Cursor.Position;
                cp.MainWindow = GetTopForm();
                // The initial state is picked by the first case that applies. Text with a TextTool
                // present comes from the rich-edit format, colored selected objects from the
                // selection, plain graphics from the stored graphics foreground color, and
                // anything else gets None.
                if (have_text && !have_colored_fg && FindTool(typeof(TextTool)) != null)
                {
                    // pick color from text format, whether the text is selected or not
                    IMyRichEditCtrl ctrl = GetActiveControl();
                    if (ctrl != null)
                    {
                        // If the active control reports automatic color, the picker opens on Auto.
                        // Otherwise it opens on the control's current color. With no active
                        // control the picker's state is left unset here.
                        if (ctrl.IsAutoColorPick())
                            cp.whatIsSelected = MyColorPicker.WhatIsSelected.Auto;
                        else
                        {
                            Color selected_color;
                            ctrl.GetColorPick(out selected_color);
                            cp.whatIsSelected = MyColorPicker.WhatIsSelected.Color;
                            cp.selectedColor = selected_color;
                        }
                    }
                }
                else if (have_colored_fg && !have_text)
                {
                    // false asks for the foreground color of the selection; the background branch
                    // below passes true.
                    Color selected_color = GetSelectionColor(false);
                    cp.selectedColor = selected_color;
                    // Color.Empty means no single color could be read from the selection. A color
                    // with alpha 0 counts as transparent; for example an ARGB of (0, 255, 0, 0)
                    // gives Transparent, not red.
                    if (cp.selectedColor == Color.Empty)
                        cp.whatIsSelected = MyColorPicker.WhatIsSelected.None;
                    else if (selected_color.A == 0)
                        cp.whatIsSelected = MyColorPicker.WhatIsSelected.Transparent;
                    else
                        cp.whatIsSelected = MyColorPicker.WhatIsSelected.Color;
                }
                else if (!have_text && !have_colored_fg)
                {
                    // The stored graphics foreground color is used when nothing colored or textual
                    // is involved; alpha 0 again means Transparent, and only an opaque value is
                    // copied into selectedColor.
                    if (this.graphicsFGColor.A == 0)
                        cp.whatIsSelected = MyColorPicker.WhatIsSelected.Transparent;
                    else
                    {
                        cp.whatIsSelected = MyColorPicker.WhatIsSelected.Color;
                        cp.selectedColor = this.graphicsFGColor;
                    }
                }
                else
                    cp.whatIsSelected = MyColorPicker.WhatIsSelected.None;

                // Fills the picker's contents using the cursor position as the anchor. Grab focus
                // on the drawing panel is locked next and stays locked until ColorPicker_Closing
                // unlocks it.
                cp.PopulateControl(Cursor.Position.X, Cursor.Position.Y);

                ((MoleculeRendererContainer)DrawingPanel).LockGrabFocus();

                // The picker is modeless, so this call returns at once and the color is applied
                // only when the window closes.
                cp.Show();
                cp.Activate();
                // The Closing handler does all of the applying, so each picker opened here needs
                // this subscription for its choice to reach the drawing.
                cp.Closing += (ColorPicker_Closing);
            }
            else if (lastToolbarCommand == BGCOLOR)
            {

                // Background uses different mode flags from foreground: multi-color for text
                // without graphics, single-color for colored-background objects without text, and
                // the preference back color.
                cp = new MyColorPicker(have_text && !have_graphics, have_colored_bg && !have_text, true, this.prefs.BackColor);
                cp.Tag = sender;

                cp.Owner = GetTopForm();
                cp.StartPosition = FormStartPosition.Manual;
                cp.Location = Cursor.Position;
                cp.MainWindow = GetTopForm();
                // Same order of cases as the foreground branch, but reading the rich-edit back
                // color, the selection's background color (true), and the stored graphics
                // background color.
                if (have_text && !have_colored_bg && FindTool(typeof(TextTool)) != null)
                {
                    // pick color from text format, whether the text is selected or not
                    IMyRichEditCtrl ctrl = GetActiveControl();
                    if (ctrl != null)
                    {
                        // Auto means the text has no explicit back color; otherwise the control's
                        // current back color becomes the picker's starting color.
                        if (ctrl.IsAutoBackColorPick())
                            cp.whatIsSelected = MyColorPicker.WhatIsSelected.Auto;
                        else
                        {
                            Color selected_color;
                            ctrl.GetBackColorPick(out selected_color);
                            cp.whatIsSelected = MyColorPicker.WhatIsSelected.Color;
                            cp.selectedColor = selected_color;
                        }
                    }
                }
                else if (have_colored_bg && !have_text)
                {
                    // true asks GetSelectionColor for the fill color of the selection rather than
                    // the pen color.
                    Color selected_color = GetSelectionColor(true);
                    cp.selectedColor = selected_color;
                    if (cp.selectedColor == Color.Empty)
                        cp.whatIsSelected = MyColorPicker.WhatIsSelected.None;
                    else if (selected_color.A == 0)
                        cp.whatIsSelected = MyColorPicker.WhatIsSelected.Transparent;
                    else
                        cp.whatIsSelected = MyColorPicker.WhatIsSelected.Color;
                }
                else if (!have_text && !have_graphics)
                {
                    // This case needs neither text nor graphics, which differs from the foreground
                    // branch, and uses the stored graphics background color; alpha 0 maps to
                    // Transparent.
                    if (this.graphicsBGColor.A == 0)
                        cp.whatIsSelected = MyColorPicker.WhatIsSelected.Transparent;
                    else
                    {
                        cp.whatIsSelected = MyColorPicker.WhatIsSelected.Color;
                        cp.selectedColor = this.graphicsBGColor;
                    }
                }
                else
                    cp.whatIsSelected = MyColorPicker.WhatIsSelected.None;

                cp.PopulateControl(Cursor.Position.X, Cursor.Position.Y);

                ((MoleculeRendererContainer)DrawingPanel).LockGrabFocus();

                cp.Show();
                cp.Activate();
                cp.Closing += (ColorPicker_Closing);
            }
            else if (lastToolbarCommand == LINESTYLE)
            {
            }
            else if (lastToolbarCommand == LINETHICKNESS)
            {
            }
            else if (lastToolbarCommand == SYMBOL)
            {
                // The symbol button is passed as sender; insertSymbolMenu_ItemClicked casts it to
                // SymbolDropDownMenuItem to read the characters it inserts.
                insertSymbolMenu_ItemClicked(SymbolButton, null);
            }
            else if (lastToolbarCommand == ARROWSTYLE)
            {
            }
            else
            {
                // The "formula" command works on every selected object when anything is selected,
                // and otherwise on the single current text.
                if (lastToolbarCommand == "formula")
                {
                    if (this.Selection.Count > 0)
                    {
                        CALSARIX.Draw.Modules.Editor.Tools.TextTool.DoFormulaCommand_SelectedObjects(this);
                    }
                    else
                    {
                        CALSARIX.Draw.Modules.Editor.Tools.TextTool.DoFormulaCommand_Single(this);
                    }
                }
                else
                {
                    // For other font commands, a text selection inside the active rich-edit
                    // control wins over a selection of drawing objects. If neither exists the
                    // single-text path is tried. Whenever TextTool reports false, the command goes
                    // to textControlModule instead.
                    IMyRichEditCtrl ctrl = this.GetActiveControl();
                    if (ctrl != null && ctrl.GetSelLength() > 0)           //select from text edit
                    {
                        if (!TextTool.DoFontCommand_Single(this, lastToolbarCommand))
                            textControlModule.DoFontCommand_Empty(lastToolbarCommand);
                    }
                    else if (this.Selection.Count > 0)                     //select a text object
                    {
                        if (!TextTool.DoFontCommand_SelectedObjects(this, lastToolbarCommand))
                            textControlModule.DoFontCommand_Empty(lastToolbarCommand);
                    }
                    else
                    {
                        if (!TextTool.DoFontCommand_Single(this, lastToolbarCommand))
                            textControlModule.DoFontCommand_Empty(lastToolbarCommand);
                    }
                }
            }

            // The canvas is redrawn after every command, including the branches that do nothing
            // and the pickers that were just opened.
            this.Renderer.Refresh();
        }

        #endregion

        /// <summary>
        /// Returns the canvas's selection table, or null when there is no panel, canvas or table
        /// yet, so callers must handle null.
        /// </summary>
        public Hashtable GetSelectedObjectsHash()
        {
            if (DrawingPanel == null || DrawingPanel.RendererCanvas == null || DrawingPanel.RendererCanvas.selObjectsHash == null) return null;
            return DrawingPanel.RendererCanvas.selObjectsHash.Get();
        }

        /// <summary>
        /// Get array containing the selected objects in the drawing canvas
        /// </summary>
        public ArrayList Selection
        {
            // The list is built from the canvas's selection table on each read, and is null when
            // no panel or canvas exists.
            get
            {
                if (DrawingPanel != null && DrawingPanel.RendererCanvas != null)
                    return DrawingPanel.RendererCanvas.selObjectsHash.GetArrayList();
                return null;
            }
        }

        /// <summary>
        /// True only when at least one atom is selected and the number of selected atoms reaches
        /// the molecule's atom count. For example, 5 of 5 atoms gives true, 4 of 5 gives false, and
        /// an empty selection gives false even for a molecule with no atoms.
        /// </summary>
        public bool AllStructureSelected
        {
            get
            {
                int selected_atoms = 0;
                ArrayList sel = this.Selection;
                if (sel != null)
                {
                    // Only Atom nodes are counted; bonds and graphics in the selection do not
                    // affect the result.
                    foreach (Node o in sel)
                    {
                        if (o is Atom)
                            selected_atoms++;
                    }
                }
                if (selected_atoms == 0)
                    return false;
                if (selected_atoms < this.Molecule.AtomCount)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Stops at the first ChemObject found, so the cost depends on where the first chemistry
        /// node sits in the selection.
        /// </summary>
        public bool ChemistrySelected()
        {
            foreach (Node o in this.Selection)
            {
                if (o is ChemObject)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The selection table is keyed by NodeProperty; a missing key, a value that is not an
        /// ArrayList, or no table at all gives null.
        /// </summary>
        public ArrayList GetSelectedObjects(NodeProperty type)
        {
            Hashtable selobjects = GetSelectedObjectsHash();
            if (selobjects == null) return null;
            return selobjects[type] as ArrayList;
        }
        /// <summary>
        /// Selects each node in turn through SelectObject, so null entries are skipped there.
        /// </summary>
        public void SelectObjects(ArrayList objs)
        {
            foreach (Node n in objs)
            {
                this.SelectObject(n);
            }
        }
        /// <summary>
        /// Selection is kept in two places: the model flag on ChemGraphicsObject and each canvas
        /// object the renderer draws for the node. Both are set here.
        /// </summary>
        public void SelectObject(Node node)
        {
            if (node == null) return;

            if (node is ChemGraphicsObject)
                (node as ChemGraphicsObject).Selected = true;
            bool is_graphics_shape = node is CALSARIX.Draw.Chemistry.GraphicsShape;

            // A node can have several canvas objects; each one that is not yet selected and is
            // selectable gets selected.
            var canvasobjects = Renderer.GetCanvasObjectsForNode(node);
            if (canvasobjects != null)
            {
                foreach (CanvasObject o in canvasobjects)
                {
                    if (o != null && !o.Selected && o.Selectable)
                    {
                        if (is_graphics_shape)
                        {
                            // For graphics shapes, the shape's single-selection flag is copied
                            // onto its canvas shape before Select is called on it.
                            CanvasGraphicsShape c = o as CanvasGraphicsShape;
                            if (c != null)
                                c.IsSingleSelected = (node as CALSARIX.Draw.Chemistry.GraphicsShape).IsSingleSelected;
                        }
                        o.Select();
                    }
                }
            }
        }
        /// <summary>
        /// Reverses SelectObject: clears the model flag, then unselects each canvas object that is
        /// currently selected. There is no Selectable check, since unselecting only needs the
        /// object to be selected.
        /// </summary>
        public void UnselectObject(Node node)
        {
            if (node == null) return;

            if (node is ChemGraphicsObject)
                (node as ChemGraphicsObject).Selected = false;

            var canvasobjects = Renderer.GetCanvasObjectsForNode(node);
            if (canvasobjects != null)
            {
                foreach (CanvasObject o in canvasobjects)
                {
                    if (o != null && o.Selected)
                    {
                        o.Unselect();
                    }
                }
            }
        }

        /// <summary>
        /// Unselects all objects on the molecule drawing canvas
        /// </summary>
        public void UnselectAll()
        {
            // Each selected node is cleared in the model and on its canvas objects first; the
            // renderer then clears its own selection and the formatting toolbar is hidden.
            ArrayList sel = this.Selection;
            if (sel != null)
            {
                foreach (Node o in sel)
                {
                    if (o is ChemGraphicsObject)
                        (o as ChemGraphicsObject).Selected = false;

                    var canvasobjects = Renderer.GetCanvasObjectsForNode(o);
                    if (canvasobjects != null)
                    {
                        foreach (CanvasObject canvasObject in canvasobjects)
                        {
                            if (canvasObject != null && canvasObject.Selected)
                            {
                                canvasObject.Unselect();
                            }
                        }
                    }
                }
            }
            if (DrawingPanel != null)
                Renderer.UnselectAll();
            HideFormattingToolbar();
        }

        /// <summary>
        /// Moves the selection by one control pixel per arrow key, or by 100 pixels with Ctrl held.
        /// Returns true only when a move was made inside an undo block, and false for other keys or
        /// when there is nothing to move.
        /// </summary>
        public bool MoveWithArrowKey(KeyEventArgs ev, Canvas canvas)
        {
            // KeyData matches a bare arrow only, because modifiers are part of KeyData. Ctrl plus
            // an arrow is matched through ev.Control and KeyCode, so Shift or Alt plus an arrow
            // returns false.
            if (ev.KeyData == System.Windows.Forms.Keys.Left || ev.KeyData == System.Windows.Forms.Keys.Right || ev.KeyData == System.Windows.Forms.Keys.Up || ev.KeyData == System.Windows.Forms.Keys.Down || ev.Control && ev.KeyCode == System.Windows.Forms.Keys.Left || ev.Control && ev.KeyCode == System.Windows.Forms.Keys.Right || ev.Control && ev.KeyCode == System.Windows.Forms.Keys.Up || ev.Control && ev.KeyCode == System.Windows.Forms.Keys.Down)
            {
                // Expands the selection to all the objects it implies, with true passed as the
                // flag.
                ArrayList selobjs = CALSARIX.Draw.Chemistry.FragmentGroup.GetAllObjectFromSelection(this.Selection, true);
                // The step is measured by mapping the object origin to control coordinates, adding
                // 1 or 100 pixels, and mapping back. With a scale-and-offset mapping, objx and
                // objy are the object distances for that many pixels; at a zoom of 2 control
                // pixels per unit, one arrow press moves 0.5 units and Ctrl moves 50.
                PointF stepPoint = canvas.MatrixHelper.ObjectToControlCoordinate(new PointF(0f, 0f));
                if (ev.Control)
                {
                    stepPoint.X += 100;
                    stepPoint.Y += 100;
                }
                else
                {
                    stepPoint.X += 1;
                    stepPoint.Y += 1;
                }
                PointF to_objectcoord = canvas.MatrixHelper.ControlToObjectCoordinate(stepPoint);
                double objx = to_objectcoord.X, objy = to_objectcoord.Y;
                if (selobjs != null)
                {
                    // All translations for this key press are grouped into one undo step named
                    // "Translate", closed by EndUndoBlock before returning.
                    this.BeginUndoBlock("Translate");
                    ArrayList connectedobjects = null;
                    // Every entry in the expanded list is cast to ChemGraphicsObject here.
                    foreach (ChemGraphicsObject s in selobjs)
                    {
                        CALSARIX.Draw.Chemistry.Fragment parent_fragment = s.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE) as CALSARIX.Draw.Chemistry.Fragment;
                        // An object whose parent fragment or parent fragment group is also in the
                        // list is skipped, so it is not moved by this loop itself; only the
                        // selected parent is translated.
                        if (parent_fragment == null || !selobjs.Contains(parent_fragment))
                        {
                            ArrayList parent_fragmentgroups = s.GetParentsOfType(CALSARIX.Draw.Chemistry.FragmentGroup.OTYPE);
                            if (parent_fragmentgroups != null)
                            {
                                bool go_next = false;
                                foreach (CALSARIX.Draw.Chemistry.FragmentGroup group in parent_fragmentgroups)
                                {
                                    if (selobjs.Contains(group))
                                    {
                                        go_next = true;
                                    }
                                }
                                if (go_next)
                                    continue;
                            }
                            // A bond moves without its end atoms unless they are selected too.
                            // Each unselected end is queued for moving after this loop: its
                            // contracted super-parent Sgroup if it has one, otherwise the atom
                            // itself. An end whose Sgroup is already selected is not queued.
                            if (s is CALSARIX.Draw.Chemistry.Bond)
                            { //if the bond is to be moved
                                if (!selobjs.Contains((s as CALSARIX.Draw.Chemistry.Bond).GetAtom(0))) //but the atom of the bond is not to be moved
                                {
                                    CALSARIX.Draw.Chemistry.Sgroup sgroup = (s as CALSARIX.Draw.Chemistry.Bond).GetAtom(0).GetContractedSuperParent();
                                    if (sgroup == null || !selobjs.Contains(sgroup))
                                    {
                                        // The list is created lazily and holds each atom only
                                        // once, even when two selected bonds share an unselected
                                        // atom, so each is translated once.
                                        if (connectedobjects == null) connectedobjects = new ArrayList();
                                        if (sgroup != null && !connectedobjects.Contains(sgroup))
                                            connectedobjects.Add(sgroup);//then the atom needs to be moved too
                                        else if (sgroup == null && !connectedobjects.Contains((s as CALSARIX.Draw.Chemistry.Bond).GetAtom(0)))
                                            connectedobjects.Add((s as CALSARIX.Draw.Chemistry.Bond).GetAtom(0));
                                    }
                                }
                                // The same check is made for the second end atom; a bond with both
                                // ends unselected queues both.
                                if (!selobjs.Contains((s as CALSARIX.Draw.Chemistry.Bond).GetAtom(1)))//and/or atom 2
                                {
                                    CALSARIX.Draw.Chemistry.Sgroup sgroup = (s as CALSARIX.Draw.Chemistry.Bond).GetAtom(1).GetContractedSuperParent();
                                    if (sgroup == null || !selobjs.Contains(sgroup))
                                    {
                                        if (connectedobjects == null) connectedobjects = new ArrayList();
                                        if (sgroup != null && !connectedobjects.Contains(sgroup))
                                            connectedobjects.Add(sgroup);//then the atom needs to be moved too
                                        else if (sgroup == null && !connectedobjects.Contains((s as CALSARIX.Draw.Chemistry.Bond).GetAtom(1)))
                                            connectedobjects.Add((s as CALSARIX.Draw.Chemistry.Bond).GetAtom(1));

                                    }
                                }
                            }
                            // Left and Right move along x only; Up and Down move along y only.
                            // Left and Up use the negated step, so each key moves in the opposite
                            // direction from its partner.
                            if (ev.KeyData == System.Windows.Forms.Keys.Left || ev.KeyData == System.Windows.Forms.Keys.Right || ev.Control && ev.KeyCode == System.Windows.Forms.Keys.Left || ev.Control && ev.KeyCode == Keys.Right)
                            {
                                double p_x = ev.KeyData == System.Windows.Forms.Keys.Left || ev.Control && ev.KeyCode == System.Windows.Forms.Keys.Left ? -objx : objx;
                                s.Translate(p_x, 0.0);
                            }
                            else
                            {
                                double p_y = ev.KeyData == System.Windows.Forms.Keys.Up || ev.Control && ev.KeyCode == System.Windows.Forms.Keys.Up ? -objy : objy;
                                s.Translate(0, p_y);
                            }
                        }
                    }
                    //for unselected objects connected to a selected object
                    if (connectedobjects != null)
                    {
                        // Queued atoms and Sgroups get the same translation as the selection, so
                        // bonds stay attached to their unselected ends.
                        foreach (ChemObject s in connectedobjects)
                        {
                            if (ev.KeyData == System.Windows.Forms.Keys.Left || ev.KeyData == System.Windows.Forms.Keys.Right || ev.Control && ev.KeyCode == System.Windows.Forms.Keys.Left || ev.Control && ev.KeyCode == Keys.Right)
                            {
                                double p_x = ev.KeyData == System.Windows.Forms.Keys.Left || ev.Control && ev.KeyCode == System.Windows.Forms.Keys.Left ? -objx : objx;
                                s.Translate(p_x, 0.0);
                            }
                            else
                            {
                                double p_y = ev.KeyData == System.Windows.Forms.Keys.Up || ev.Control && ev.KeyCode == System.Windows.Forms.Keys.Up ? -objy : objy;
                                s.Translate(0, p_y);
                            }
                        }
                    }
                    // The undo block is closed once, after both the selected objects and the
                    // queued connected ones have moved.
                    this.EndUndoBlock();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Paints a fixed rectangle of the button's existing image with the chosen color. It draws
        /// into the same Image object and assigns it back so the button shows the new swatch.
        /// Nothing is drawn when colorPickerFG is null.
        /// </summary>
        private void RecolorFGPicker(Color color, ToolStripButton b)
        {
            if (colorPickerFG == null) return;
            Image img = b.Image;
            Graphics g = Graphics.FromImage(img);
            Brush fill = new SolidBrush(color);
            // The brush and Graphics are disposed right after the fill; only the image is kept.
            g.FillRectangle(fill, new Rectangle(0, 23, 32, 32));
            fill.Dispose();
            g.Dispose();
            b.Image = img;
        }

        /// <summary>
        /// Same drawing as RecolorFGPicker, used for the background button, and it also returns
        /// early when colorPickerFG is null.
        /// </summary>
        private void RecolorBGPicker(Color color, ToolStripButton b)
        {
            if (colorPickerFG == null) return;
            Image img = b.Image;
            Graphics g = Graphics.FromImage(img);
            Brush fill = new SolidBrush(color);
            g.FillRectangle(fill, new Rectangle(0, 23, 32, 32));
            fill.Dispose();
            g.Dispose();
            b.Image = img;
        }

        /// <summary>
        /// Applies the closing picker's choice, using lastToolbarCommand to choose foreground or
        /// background. Text in the active rich-edit control is changed when no drawing objects are
        /// selected; otherwise the selected objects are changed inside an undo block. The button
        /// swatch is updated last.
        /// </summary>
        public void ColorPicker_Closing(object sender, CancelEventArgs e)
        {
            MyColorPicker cp = sender as MyColorPicker;
            if (cp == null) return;
            ((MoleculeRendererContainer)DrawingPanel).UnlockGrabFocus();
            Canvas canvas = DrawingPanel.RendererCanvas;

            // A copy of the selection is taken so the later loops go over the objects that were
            // selected when the picker closed.
            ArrayList sel = this.Selection;
            ArrayList selected = (ArrayList)sel.Clone();

            cp.Dispose();

            // The text path needs both an active rich-edit control and an empty object selection;
            // any selected object sends the change to the objects instead.
            CTxtWinHostF ctrl = this.GetActiveControl();
            if (ctrl != null && selected.Count < 1)
            {				//pick color from text edit
                if (cp.DialogResult == DialogResult.OK)
                {
                    if (lastToolbarCommand == FGCOLOR)
                    {
                        //set color to selected text
                        int sel_start, sel_end;
                        // With a text selection the change covers the selected range from the text
                        // services. Otherwise it covers the whole text, passed as start 0 and end
                        // -1.
                        if (ctrl.GetSelLength() > 0)
                        {
                            ctrl.GetTextServices().GetSel(out sel_start, out sel_end);
                            // Only Auto and Color are handled for text; a Transparent or None
                            // choice leaves the text unchanged.
                            if (cp.whatIsSelected == MyColorPicker.WhatIsSelected.Auto)
                            {
                                ctrl.CompleteSetAutoColorPick(true, sel_start, sel_end);
                            }
                            else if (cp.whatIsSelected == MyColorPicker.WhatIsSelected.Color)
                            {
                                ctrl.CompleteSetColorPick(cp.selectedColor, sel_start, sel_end);
                            }
                        }
                        else
                        {
                            //set color to all text
                            if (cp.whatIsSelected == MyColorPicker.WhatIsSelected.Auto)
                            {
                                ctrl.CompleteSetAutoColorPick(true, 0, -1);
                            }
                            else if (cp.whatIsSelected == MyColorPicker.WhatIsSelected.Color)
                            {
                                ctrl.CompleteSetColorPick(cp.selectedColor, 0, -1);
                            }
                        }
                    }
                    else if (lastToolbarCommand == BGCOLOR)
                    {
                        //set color to selected text
                        int sel_start, sel_end;
                        if (ctrl.GetSelLength() > 0)
                        {
                            // Background for text follows the same range rule: the selected range
                            // if there is one, otherwise 0 to -1 for all text.
                            ctrl.GetTextServices().GetSel(out sel_start, out sel_end);
                            if (cp.whatIsSelected == MyColorPicker.WhatIsSelected.Auto)
                            {
                                ctrl.CompleteSetAutoBackColorPick(sel_start, sel_end);
                            }
                            else if (cp.whatIsSelected == MyColorPicker.WhatIsSelected.Color)
                            {
                                ctrl.CompleteSetBackColorPick(cp.selectedColor, true, sel_start, sel_end);
                            }
                        }
                        else
                        {
                            //set color to all text
                            if (cp.whatIsSelected == MyColorPicker.WhatIsSelected.Auto)
                            {
                                ctrl.CompleteSetAutoBackColorPick(0, -1);
                            }
                            else if (cp.whatIsSelected == MyColorPicker.WhatIsSelected.Color)
                            {
                                ctrl.CompleteSetBackColorPick(cp.selectedColor, true, 0, -1);
                            }
                        }
                    }
                }
                // After any text change, or a cancel, editing mode and focus go back to the text
                // host and the clipboard-change handler runs with null arguments.
                canvas.HostInstaller.RestoreEditingMode();
                canvas.HostInstaller.SetFocus();

                HandleClipboardChange(null, null);
            }
            else
            {
                // Changes to the selected objects form one undo step named "color pick". The
                // finally block closes that step even if a setter throws.
                this.BeginUndoBlock("color pick");
                try
                {
                    if (cp.DialogResult == DialogResult.OK)
                    {
                        Color sc = cp.selectedColor;
                        // Auto clears the color to Color.Empty. Foreground clears the pen color on
                        // each ChemGraphicsObject, and atoms also pass sc to
                        // SetColorToAtomsOfMultiEndAtomGroup. Background clears the fill color.
                        if (cp.whatIsSelected == MyColorPicker.WhatIsSelected.Auto)
                        {
                            foreach (object o in selected)
                            {
                                ChemGraphicsObject graphicsObject = o as ChemGraphicsObject;
                                if (graphicsObject != null)
                                {
                                    if (lastToolbarCommand == FGCOLOR)
                                    {
                                        graphicsObject.PenColor = Color.Empty;
                                        if (graphicsObject is Atom)
                                            (graphicsObject as Atom).SetColorToAtomsOfMultiEndAtomGroup(sc);
                                    }
                                    else if (lastToolbarCommand == BGCOLOR)
                                        graphicsObject.FillColor = Color.Empty;
                                }
                            }	//foreach
                        }
                        else if (cp.whatIsSelected == MyColorPicker.WhatIsSelected.Transparent)
                        {
                            // Transparent sets the pen color of any GraphicsObject for foreground.
                            // For background only GraphicsShape objects change: their fill becomes
                            // transparent and their fill style becomes SOLID.
                            foreach (object o in selected)
                            {
                                GraphicsObject graphicsObject = o as GraphicsObject;
                                GraphicsShape shape = o as GraphicsShape;
                                if (graphicsObject != null)
                                {
                                    if (lastToolbarCommand == FGCOLOR)
                                        graphicsObject.PenColor = Color.Transparent;
                                    else if (lastToolbarCommand == BGCOLOR)
                                    {
                                        if (shape != null)
                                        {
                                            shape.FillColor = Color.Transparent;
                                            shape.FillStyle = ChemGraphicsObject.FillStyles.SOLID;
                                        }
                                    }
                                }
                            }	//foreach
                        }
                        else if (cp.whatIsSelected == MyColorPicker.WhatIsSelected.Color)
                        {
                            // Color checks GraphicsSkText first, so text items get their pen or
                            // fill color directly. Otherwise foreground applies to any
                            // ChemGraphicsObject, and atoms pass the color on to
                            // SetColorToAtomsOfMultiEndAtomGroup.
                            foreach (object o in selected)
                            {
                                ChemGraphicsObject graphicsObject = o as ChemGraphicsObject;
                                GraphicsShape shape = o as GraphicsShape;
                                GraphicsSkText skText = o as GraphicsSkText;
                                if (lastToolbarCommand == FGCOLOR)
                                {
                                    if (skText != null)
                                        skText.PenColor = cp.selectedColor;
                                    else if (graphicsObject != null)
                                    {
                                        graphicsObject.PenColor = cp.selectedColor;
                                        if (graphicsObject is Atom)
                                            (graphicsObject as Atom).SetColorToAtomsOfMultiEndAtomGroup(cp.selectedColor);
                                    }
                                }
                                else if (lastToolbarCommand == BGCOLOR)
                                {
                                    // Background colors only GraphicsSkText and GraphicsShape
                                    // objects; other selected objects keep their fill.
                                    if (skText != null)
                                        skText.FillColor = cp.selectedColor;
                                    else if (shape != null)
                                    {
                                        if (shape.FillStyle == ChemGraphicsObject.FillStyles.SOLID)
                                            shape.FillStyle = ChemGraphicsObject.FillStyles.SOLID;
                                        shape.FillColor = cp.selectedColor;
                                    }
                                }
                            }	//foreach
                        }
                    }
                }
                finally
                {
                    // Closes the "color pick" undo block whether or not the picker returned OK, so
                    // a cancelled picker leaves an empty block.
                    EndUndoBlock();
                }
                this.Renderer.Refresh();
            }

            // The toolbar swatch is repainted only when the picker's state is Color, using the
            // button stored in Tag when the picker was opened. Every command other than the
            // foreground color goes to the background painter.
            if (cp.whatIsSelected == MyColorPicker.WhatIsSelected.Color)
            {
                ToolStripButton clrButton = cp.Tag as ToolStripButton;
                if (clrButton != null)
                {
                    if (lastToolbarCommand == FGCOLOR)
                    {
                        RecolorFGPicker(cp.selectedColor, clrButton);
                    }
                    else
                        RecolorBGPicker(cp.selectedColor, clrButton);
                }
            }
        }

        #endregion

        #endregion

        #region Methods

        #region high-level toolbar button methods
        /// <summary>
        /// Inserts the sender's Symbol string through CharacterMapAction one character at a time.
        /// For example, "ab" gives two calls, with "a" and then "b". sender must be a
        /// SymbolDropDownMenuItem; the toolbar path passes SymbolButton with a null e.
        /// </summary>
        protected void insertSymbolMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            CharacterMapAction map = GetAction(typeof(CharacterMapAction)) as CharacterMapAction;
            string fontName = this.textControlModule.GetCurrentFontName();
            // An empty current font name becomes null before it is passed to insertSymbol.
            if (fontName == null || fontName == string.Empty || fontName.Length == 0) fontName = null;
            string symbol = (sender as SymbolDropDownMenuItem).Symbol;
            for (int i = 0; i < symbol.Length; ++i)
            {
                map.insertSymbol(fontName, symbol[i].ToString());
            }
        }

        /// <summary>
        /// This handler and the three below hand the current state of their menu to the matching
        /// Apply method; line thickness also passes true.
        /// </summary>
        protected void lineThicknessMenu_ItemClicked(object sender, System.EventArgs e)
        {
            this.ApplyLineThickness(this.lineThicknessMenu, true);
        }

        protected void fillStyleMenu_ItemClicked(object sender, System.EventArgs e)
        {
            this.ApplyFillStyle(fillStyleMenu.fillStyle);
        }

        protected void lineStyleMenu_ItemClicked(object sender, System.EventArgs e)
        {
            this.ApplyLineStyle(lineStyleMenu);
        }

        protected void arrowStyleMenu_ItemClicked(object sender, System.EventArgs e)
        {
            this.ApplyArrowStyle(arrowStyleMenu);
        }
        #endregion

        #region Tool Handling
        /// <summary>
        /// Returns the first palette tool that is an instance of t, or null if none is. Each item's
        /// tool comes from its Tag, or from GenericTool on a SandBarMultiButton. A MultiTool is
        /// searched for a tool of type t.
        /// </summary>
        internal EditorTool GetCurrentToolInPaletteButton(Type t)
        {
            for (int i = 0; i < paletteBar.Items.Count; ++i)
            {
                TD.SandBar.ToolbarItemBase item = paletteBar.Items[i];
                GenericEditorTool tool = item.Tag as GenericEditorTool;
                if (tool == null && item is SandBarMultiButton)
                    tool = ((SandBarMultiButton)item).GenericTool;
                if (tool is MultiTool)
                    tool = (tool as MultiTool).FindTool(t) as GenericEditorTool;
                // IsInstanceOfType returns false for null, so items without a tool, or a MultiTool
                // that has none of type t, are skipped.
                if (t.IsInstanceOfType(tool))
                    return tool as EditorTool;
            }
            return null;
        }

        /// <summary>
        /// Activates the first palette item whose tooltip text equals the argument exactly; nothing
        /// happens if none matches.
        /// </summary>
        internal void ActivateToolBarButton(string ToolTipText)
        {
            TD.SandBar.ToolbarItemBase r = null;
            for (int i = 0; i < paletteBar.Items.Count; ++i)
            {
                TD.SandBar.ToolbarItemBase item = paletteBar.Items[i];
                if (item.ToolTipText == ToolTipText) { r = item; break; }
            }
            if (r != null) r.PerformActivate();
        }

        /// <summary>
        /// Unlike GetCurrentToolInPaletteButton, the tool is taken from Tag only, with no
        /// GenericTool fallback.
        /// </summary>
        internal SandBarMultiButton GetPaletteButton(Type t)
        {
            SandBarMultiButton r = null;
            for (int i = 0; i < paletteBar.Items.Count; ++i)
            {
                TD.SandBar.ToolbarItemBase item = paletteBar.Items[i];
                GenericEditorTool tool = item.Tag as GenericEditorTool;
                if (tool is MultiTool)
                    tool = (tool as MultiTool).FindTool(t) as GenericEditorTool;
                if (t.IsInstanceOfType(tool))
                {
                    // The search stops at the first matching item even if it is not a
                    // SandBarMultiButton, and in that case null is returned.
                    r = item as SandBarMultiButton;
                    break;
                }
            }
            return r;
        }
        #endregion

        #region TemplateStore
        /// <summary>
        /// Loaded lazily from the TemplateSelectorTool on first read. Any exception while looking
        /// it up is swallowed and leaves the field null, so a later read tries again.
        /// </summary>
        public CALSARIX.Draw.Modules.Editor.Tools.TemplateStore TemplateStore
        {
            get
            {
                if (templateStore == null)
                {
                    try
                    {
                        Type type = typeof(CALSARIX.Draw.Modules.Editor.Tools.TemplateSelectorTool);
                        CALSARIX.Draw.Modules.Editor.Tools.TemplateSelectorTool tool = GetTool(type) as CALSARIX.Draw.Modules.Editor.Tools.TemplateSelectorTool;
                        if (tool != null)
                            templateStore = tool.TemplateStore;
                    }
                    catch { }
                }
                return templateStore;
            }
            // A value set here is returned as is, and a null value makes the next read look the
            // store up again.
            set
            {
                templateStore = value;
            }
        }
        #endregion
        #endregion
    }

    #endregion
}
}
