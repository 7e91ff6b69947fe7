/*
 * Provides four menu-driven editor actions. A Window menu lists the visible DrawApp windows and
 * cycles through them. Insert Picture hands an image to a picture-box placement tool. Align moves
 * the selected fragments and free-standing shapes onto a shared edge inside one undo block. An
 * abstract menu base lists add-in file-system providers. The Window and provider menus rebuild
 * their drop-down items on every popup, so each listing shows the state at the moment it opens.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Editor.EditorControl.actions;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    /// <summary>
    /// Window menu: one entry per open editor window (the current one checked); choosing an entry
    /// brings that window to the front. The action itself switches to the next window.
    /// </summary>
    public class WindowMenuAction : EditorAction, IMenuPopupListener
    {
        public WindowMenuAction(GenericEditorModule editor, Widget w) : base(editor, w) { }

        public ToolStripMenuItem MenuItem { get; set; }

        /// <summary>
        /// Builds a fresh list on every read and keeps only windows that are neither disposed nor
        /// hidden. It is empty when the integrator is not a DrawApp or there is no instance list.
        /// </summary>
        private ArrayList Windows
        {
            get
            {
                DrawApp app = Editor.Integrator as DrawApp;
                ArrayList all = app != null && app.drawInstanceList != null ? app.drawInstanceList.Instances : null;
                ArrayList open = new ArrayList();
                if (all != null)
                    foreach (DrawApp d in all)
                        if (!d.IsDisposed && d.Visible) open.Add(d);
                return open;
            }
        }

        public override void ActionPerformed(object sender, EventArgs e)
        {
            ArrayList windows = Windows;
            // With fewer than two windows there is nothing to switch to.
            if (windows.Count < 2) return;
            // If the current window is not in the list, IndexOf gives -1 and (-1 + 1) % n selects
            // the first window. With three windows and the current one at index 2, (2 + 1) % 3 = 0
            // wraps back to the first.
            int i = windows.IndexOf(Editor.Integrator);
            ((DrawApp)windows[(i + 1) % windows.Count]).Activate();
        }

        /// <summary>Lists the open windows under the menu item.</summary>
        public void MenuPopup(object sender, EventArgs e)
        {
            if (MenuItem == null) return;
            // Clearing first stops entries from piling up over repeated popups.
            MenuItem.DropDownItems.Clear();
            foreach (DrawApp d in Windows)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(d.Text) { Tag = d, Checked = d == Editor.Integrator };
                // The handler reads the window from the clicked item's Tag rather than from the
                // loop variable.
                item.Click += (s, a) => ((DrawApp)((ToolStripMenuItem)s).Tag).Activate();
                MenuItem.DropDownItems.Add(item);
            }
            // Enabled only when two or more windows are listed, the same threshold ActionPerformed
            // uses.
            MenuItem.Enabled = MenuItem.DropDownItems.Count > 1;
        }

        /// <summary>Drops the entry of a window that closed.</summary>
        public void RemoveItem(DrawApp app)
        {
            if (MenuItem == null) return;
            // The loop runs backwards so that RemoveAt does not shift items that have not been
            // checked yet.
            for (int i = MenuItem.DropDownItems.Count - 1; i >= 0; i--)
                if (MenuItem.DropDownItems[i].Tag == app) MenuItem.DropDownItems.RemoveAt(i);
        }
    }

    /// <summary>
    /// Insert > Picture: the image given in Image (e.g. pasted), else one chosen from a file, is
    /// placed on the drawing as a picture box.
    /// </summary>
    public class InsertPictureAction : EditorAction
    {
        public InsertPictureAction(GenericEditorModule editor, Widget w) : base(editor, w) { }

        public Image Image { get; set; }

        public override void ActionPerformed(object sender, EventArgs e)
        {
            Image image = Image;
            // A preset Image skips the file dialog altogether.
            if (image == null)
            {
                using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Pictures|*.bmp;*.png;*.gif;*.jpg;*.jpeg;*.tif;*.tiff;*.emf;*.wmf|All|*.*" })
                {
                    if (dlg.ShowDialog(Editor.Integrator as Form) != DialogResult.OK) return;
                    // A file that fails to load is reported and no tool is installed.
                    try { image = Image.FromFile(dlg.FileName); }
                    catch (Exception ex)
                    {
                        MessageBox.Show(Editor.Integrator as Form, ex.Message, "Insert Picture", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
            }
            // The action only installs the placement tool; the picture box is created through that
            // tool.
            Editor.GenericTool = new GraphicsRectanglePictureBoxTool(image, Editor, null);
        }
    }

    /// <summary>
    /// Format > Align: lines up the selected structures and shapes (two or more) on a common
    /// left, centre, right, top, middle or bottom edge, as one undo step.
    /// </summary>
    public class AlignmentOptionsAction : EditorAction
    {
        /// <summary>
        /// The order is significant: indexes 0–2 are horizontal modes and 3–5 vertical ones. Edge,
        /// the target rule, the translation axis and the radio layout all rely on it.
        /// </summary>
        private static readonly string[] modes = { "Left", "Center", "Right", "Top", "Middle", "Bottom" };
        /// <summary>
        /// Starts at 0, so Left is preselected the first time the dialog opens.
        /// </summary>
        private int lastMode;

        public AlignmentOptionsAction(GenericEditorModule editor, Widget w) : base(editor, w) { }

        /// <summary>The separately movable objects of the selection: fragments and shapes outside fragments.</summary>
        private static ArrayList Objects(ArrayList selection)
        {
            ArrayList r = new ArrayList();
            if (selection == null) return r;
            foreach (object o in selection)
            {
                Node n = o as Node;
                // Atoms and bonds are skipped because they move with their fragment.
                if (n == null || n is Atom || n is Bond) continue;
                // Shapes that sit inside a fragment, and Sgroups, are left out so that nothing
                // moves twice. Contains drops duplicates.
                if (n is Fragment || (n is ChemGraphicsObject && n.GetParent(Fragment.OTYPE) == null && !(n is Sgroup)))
                    if (!r.Contains(n)) r.Add(n);
            }
            return r;
        }

        /// <summary>
        /// Uses the same two-object threshold that ActionPerformed checks.
        /// </summary>
        public static bool shouldActivate(ArrayList selection) { return Objects(selection).Count > 1; }

        private BoundingBox Box(Node n)
        {
            // its own canvas objects (a node drawn by nothing has no list) and those of its atoms, bonds and other children
            BoundingBox box = Editor.Renderer.CalcFragmentCanvasBoundingBox(n);
            foreach (CanvasObject co in Editor.Renderer.GetCanvasObjectsForNode(n) ?? new System.Collections.Generic.List<CanvasObject>())
                box.IncorporateBoundingBox(co.BBox);
            // A box with an infinite bound yields null, and that object is then ignored both when
            // computing the target and when moving.
            return box.HasInfiniteBound ? null : box;
        }

        public override void ActionPerformed(object sender, EventArgs e)
        {
            ArrayList objects = Objects(Editor.Selection);
            if (objects.Count < 2) return;
            int mode = AskMode();
            if (mode < 0) return;
            lastMode = mode;
            ArrayList boxes = new ArrayList();
            foreach (Node n in objects) boxes.Add(Box(n));
            BoundingBox first = null;
            foreach (BoundingBox b in boxes) if (b != null) { first = b; break; }
            // If no object has a usable box, nothing changes.
            if (first == null) return;
            // The target edge: the outermost edge of all for left/right/top/bottom, the mean centre for the middles.
            double target = 0; int count = 0;
            foreach (BoundingBox b in boxes)
            {
                if (b == null) continue;
                double v = Edge(b, mode);
                // The first usable value seeds the target; the later values narrow it or are
                // summed.
                if (count == 0) target = v;
                else if (mode == 0) target = Math.Min(target, v);
                else if (mode == 2) target = Math.Max(target, v);
                else if (mode == 3) target = Math.Min(target, v);
                else if (mode == 5) target = Math.Max(target, v);
                else target += v;
                count++;
            }
            // Middle modes take the mean of the centres. With centres at 10 and 30 the target is
            // 20, so a box spanning 0–20 moves by 20 - 10 = 10.
            if (mode == 1 || mode == 4) target /= count;
            // A single undo block lets one undo restore every moved object.
            Editor.BeginUndoBlock("align " + modes[mode].ToLower());
            for (int i = 0; i < objects.Count; i++)
            {
                BoundingBox b = (BoundingBox)boxes[i];
                if (b == null) continue;
                // For Left with box lefts of 5 and 12, the target is 5, so the second object moves
                // by -7 and the first by 0.
                double d = target - Edge(b, mode);
                // Modes below 3 shift along x only; the others shift along y only.
                if (mode < 3) ((Node)objects[i]).Translate(d, 0); else ((Node)objects[i]).Translate(0, d);
            }
            Editor.EndUndoBlock();
            // Canvas objects are revalidated after all the translations so that the redraw uses
            // the new positions.
            Editor.Renderer.ValidateAllObjects();
            Editor.Renderer.Refresh();
        }

        private static double Edge(BoundingBox b, int mode)
        {
            switch (mode)
            {
                case 0: return b.Left;
                case 1: return (b.Left + b.Right) / 2;
                case 2: return b.Right;
                case 3: return Math.Min(b.Top, b.Bottom);   // y runs down the canvas: the top edge is the smaller y
                case 4: return (b.Top + b.Bottom) / 2;
                default: return Math.Max(b.Top, b.Bottom);
            }
        }

        /// <summary>Asks which alignment to use; -1 on cancel.</summary>
        private int AskMode()
        {
            using (Form f = new Form { Text = "Align", FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(220, 150), ShowInTaskbar = false })
            {
                RadioButton[] radios = new RadioButton[modes.Length];
                for (int i = 0; i < modes.Length; i++)
                {
                    // i / 3 picks the column and i % 3 the row. Left, Center and Right go at x =
                    // 15 and Top, Middle and Bottom at x = 115, with rows at y = 10, 38 and 66.
                    radios[i] = new RadioButton { Text = modes[i], Location = new Point(15 + 100 * (i / 3), 10 + 28 * (i % 3)), AutoSize = true, Checked = i == lastMode };
                    f.Controls.Add(radios[i]);
                }
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(50, 115) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(135, 115), Width = 75 };
                f.Controls.Add(ok); f.Controls.Add(cancel);
                f.AcceptButton = ok; f.CancelButton = cancel;
                // Closing or cancelling the dialog returns -1, and the caller then leaves lastMode
                // and the drawing unchanged.
                if (f.ShowDialog(Editor.Integrator as Form) != DialogResult.OK) return -1;
                // The radios share one container, so checking one clears the others; the index of
                // the checked one is the mode.
                for (int i = 0; i < radios.Length; i++) if (radios[i].Checked) return i;
                return -1;
            }
        }
    }

    /// <summary>
    /// A menu listing the storage places of add-in file-system providers (e.g. a cloud); choosing
    /// one runs the action (set by the subclass) with that provider.
    /// </summary>
    public abstract class DynamicMenuIOFromCloud : IDynamicMenu
    {
        /// <summary>
        /// Assigned by the subclass. If it is null, the `as` cast in Item_Click yields null and
        /// clicks do nothing.
        /// </summary>
        protected EditorAction action;
        protected readonly EditorModule editor;

        protected DynamicMenuIOFromCloud(GenericEditorModule editor, Widget w)
        {
            this.editor = (EditorModule)editor;
        }

        public void Popup(object sender, EventArgs e)
        {
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            if (menu == null) return;
            menu.DropDownItems.Clear();
            // With no providers, a disabled "[no item]" entry keeps the submenu from being empty.
            if (editor.FileSystemProviders != null)
                foreach (FileSystemProvider p in editor.FileSystemProviders)
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(p.Name) { Tag = p };
                    item.Click += Item_Click;
                    menu.DropDownItems.Add(item);
                }
            if (menu.DropDownItems.Count == 0)
                menu.DropDownItems.Add(new ToolStripMenuItem("[no item]") { Enabled = false });
        }

        private void Item_Click(object sender, EventArgs e)
        {
            IFileSystemProviderHolder holder = action as IFileSystemProviderHolder;
            if (holder == null) return;
            // The chosen provider is swapped in only for this one run. The finally block restores
            // the previous provider even if the action throws, so the action keeps its own
            // provider afterwards.
            FileSystemProvider old = holder.Provider;
            holder.Provider = (FileSystemProvider)((ToolStripMenuItem)sender).Tag;
            try { action.PerformAction(sender, e); }
            finally { holder.Provider = old; }
        }
    }
}
