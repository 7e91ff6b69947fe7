/*
 * Three editor actions, each configured by its widget's mode attribute, each enabling its menu
 * item on popup and applying a change when performed. FillOpacityAction and SmoothAction set a
 * flag on the selected graphics nodes, either transparency on shapes or smoothing on splines and
 * polygons. Each does this inside one undo block and then refreshes the renderer, and a menu item
 * named after a mode overrides the configured one. AllPurposeDrawingToolChainStyleAction switches
 * the all-purpose drawing tool's combined slot between its chain and multi-bond sub-tools, and
 * marks the matching menu item checked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class FillOpacityAction : EditorAction, IMenuPopupListener
    {
        /// <summary>
        /// Parsed from the widget's mode attribute; it stays Empty when no widget is given.
        /// </summary>
        private Mode mode;


        public FillOpacityAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            if (w != null)
            {
                var val = w.GetAttributeValue("mode");
                // The parse ignores case, so "transparent" gives Mode.Transparent; a value that
                // names no member throws here.
                mode = (Mode) Enum.Parse(typeof (Mode), val, true);
            }
        }

        private ToolStripMenuItem menuItem;
        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }

            set
            {
                menuItem = value;
            }
        }
        /// <summary>
        /// True as soon as one selected GraphicsShape would change: an opaque shape in Transparent
        /// mode or a transparent one in Opaque mode. Nodes that are not shapes are skipped, and
        /// with mode Empty the method always returns false.
        /// </summary>
        public bool IsEnabledActions()
        {
            foreach (Node o in Editor.Selection)
            {
                if (o is GraphicsShape)
                {
                    GraphicsShape s = o as GraphicsShape;
                    if ((s.Transparent == false && mode == Mode.Transparent) || (s.Transparent == true && mode == Mode.Opaque))
                    {
                        return true;

                    }
                }
            }
            return false;
        }

        public void MenuPopup(object sender, System.EventArgs e)
        {
            // Also requires open tabs; the short-circuit stops IsEnabledActions from running when
            // there are none.
            menuItem.Enabled = Editor.HasTabs && IsEnabledActions();
        }

        public override void ActionPerformed(object sender, EventArgs action)
        {
            var selection = Editor.Selection;
            Mode m = mode;
            // A DrawMenuItem named Opaque or Transparent overrides the configured mode for this
            // call; any other sender keeps it.
            if (sender is DrawMenuItem && (sender as DrawMenuItem).MenuName.Equals("Opaque"))
            {
                m = Mode.Opaque;
            }
            else if (sender is DrawMenuItem && (sender as DrawMenuItem).MenuName.Equals("Transparent"))
            {
                m = Mode.Transparent;
            }
            // All changes fall inside one undo block labelled opaque/transparent, which is closed
            // before the repaint.
            Editor.BeginUndoBlock("opaque/transparent");
            foreach (Node n in selection)
            {
                // Every GraphicsShape in the selection gets the target state and an AgeUp call,
                // including shapes already in that state.
                if (n is GraphicsShape)
                {
                    (n as GraphicsShape).Transparent = (m == Mode.Transparent);
                    (n as GraphicsShape).AgeUp();
                }
            }
            Editor.EndUndoBlock();
            Editor.Renderer.Refresh();
        }

        /// <summary>
        /// Empty is the default when no widget sets a mode; neither enabling test matches it.
        /// </summary>
        public enum Mode
        {
            Empty,
            Opaque,
            Transparent
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class AllPurposeDrawingToolChainStyleAction : EditorAction, IMenuPopupListener
    {
        /// <summary>
        /// Looked up from the editor on first use and then cached.
        /// </summary>
        private AllPurposeDrawingTool apdt;

        private bool zigzag = true;
        private ToolStripMenuItem menuItem;

        public AllPurposeDrawingToolChainStyleAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            string val = w.GetAttributeValue("mode");
            // Only a value equal to zigzag, ignoring case, selects chain mode; any other value,
            // including a missing one, selects multi-bond mode.
            zigzag = "zigzag".Equals(val, StringComparison.InvariantCultureIgnoreCase);
        }

        public override void ActionPerformed(object sender, EventArgs e)
        {
            if (apdt == null)
                apdt = (AllPurposeDrawingTool)Editor.GetTool(typeof(AllPurposeDrawingTool));
            if (zigzag)
            {
                // Points the tool's combined slot at its chain sub-tool; the else branch points it
                // at the multi-bond sub-tool.
                apdt.multiBond_or_chainTool = apdt.chainTool;
            }
            else
            {
                apdt.multiBond_or_chainTool = apdt.multiBondTool;
            }
        }

        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }

            set
            {
                menuItem = value;
            }
        }

        public void MenuPopup(object sender, System.EventArgs e)
        {
            if (apdt == null)
                apdt = (AllPurposeDrawingTool)Editor.GetTool(typeof(AllPurposeDrawingTool));
            // The item stays disabled if the editor has no such tool.
            menuItem.Enabled = (apdt != null);
            if (apdt != null)
            {
                if (zigzag)
                {
                    // A slot not yet set counts as chain, so by default the zigzag item shows
                    // checked and the multi-bond item unchecked.
                    menuItem.Checked = (apdt.multiBond_or_chainTool == null || apdt.multiBond_or_chainTool == apdt.chainTool);
                }
                else
                {
                    menuItem.Checked = (apdt.multiBond_or_chainTool != null && apdt.multiBond_or_chainTool == apdt.multiBondTool);
                }
            }
        }
    }
    [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class SmoothAction : EditorAction, IMenuPopupListener
    {
        /// <summary>
        /// Parsed like FillOpacityAction's mode; it stays Empty when there is no widget.
        /// </summary>
        private Mode mode;


        public SmoothAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            if (w != null)
            {
                string val = w.GetAttributeValue("mode");
                mode = (Mode)Enum.Parse(typeof(Mode), val, true);
            }
        }

        private ToolStripMenuItem menuItem;
        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }

            set
            {
                menuItem = value;
            }
        }
        /// <summary>
        /// Looks only at splines and polygons, reading Poly_Smoothed through GraphicsObject; true
        /// if at least one would change under the current mode.
        /// </summary>
        public bool IsEnabledActions()
        {
            foreach (Node o in Editor.Selection)
            {
                if (o is GraphicsSpline || o is GraphicsPolygon)
                {
                    GraphicsObject poly = o as GraphicsObject;
                    if ((poly.Poly_Smoothed == false && mode == Mode.Smooth) || (poly.Poly_Smoothed == true && mode == Mode.Unsmooth))
                    {
                        return true;

                    }
                }
            }
            return false;
        }

        public void MenuPopup(object sender, System.EventArgs e)
        {
            menuItem.Enabled = Editor.HasTabs && IsEnabledActions();
        }

        public override void ActionPerformed(object sender, EventArgs action)
        {
            var selection = Editor.Selection;
            Mode m = mode;
            // Menu items named Smooth and Unsmooth override the configured mode for this call.
            if (sender is DrawMenuItem && (sender as DrawMenuItem).MenuName.Equals("Smooth"))
            {
                m = Mode.Smooth;
            }
            else if (sender is DrawMenuItem && (sender as DrawMenuItem).MenuName.Equals("Unsmooth"))
            {
                m = Mode.Unsmooth;
            }
            Editor.BeginUndoBlock("smooth/Unsmooth");
            foreach (Node n in selection)
            {

                // Only splines and polygons are changed; other selected nodes are left untouched.
                if ((n is GraphicsSpline) || (n is GraphicsPolygon))
                {
                    (n as GraphicsObject).Poly_Smoothed = (m == Mode.Smooth);
                }
            }
            // Closes the smooth/Unsmooth undo block before repainting.
            Editor.EndUndoBlock();
            Editor.Renderer.Refresh();
        }

        public enum Mode
        {
            Empty,
            Smooth,
            Unsmooth
        }
    }
}
