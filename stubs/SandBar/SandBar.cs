// Stands in for TD.SandBar (commercial toolbar/menu library): only the types and members the editor
// calls, built on WinForms ToolStrip. Each item wraps a ToolStripItem that is what really shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace TD.SandBar
{
    public enum AutoToggleType { None, Checked }
    public enum ToolBarOverflow { None, Hide, AddRemove }
    public interface IPopupMenuHost { }

    public class ToolBarItemEventArgs : EventArgs
    {
        public ToolBarItemEventArgs(ToolbarItemBase item) { Item = item; }
        public ToolbarItemBase Item { get; }
    }

    /// <summary>Base of all items; Strip is the WinForms item shown for it.</summary>
    public abstract class ToolbarItemBase : Component
    {
        internal readonly ToolStripItem Strip;
        internal ToolStripSeparator Separator;
        internal ToolbarItemBaseCollection Collection;
        bool visible = true, enabled = true;
        Color foreColor = Color.Empty;

        protected ToolbarItemBase(ToolStripItem strip) { Strip = strip; strip.Tag = this; }

        public event EventHandler Activate;
        public virtual string Text { get => Strip.Text; set => Strip.Text = value; }
        public object Tag { get; set; }
        public string ToolTipText { get => Strip.ToolTipText; set => Strip.ToolTipText = value; }
        public Color ForeColor { get => foreColor; set { foreColor = value; Strip.ForeColor = value; } }
        public bool Visible { get => visible; set { visible = Strip.Visible = value; if (Separator != null) Separator.Visible = value; } }
        public bool Enabled { get => enabled; set => enabled = Strip.Enabled = value; }
        public Rectangle ButtonBounds => Strip.Bounds;
        public ToolBar ToolBar => Strip.Owner as ToolBar;
        public void Invalidate() => Strip.Invalidate();

        public bool BeginGroup
        {
            get => Separator != null;
            set
            {
                if (value == (Separator != null)) return;
                if (value)
                {
                    Separator = new ToolStripSeparator { Visible = visible };
                    var owner = Collection?.Target;
                    if (owner != null) owner.Insert(owner.IndexOf(Strip), Separator);
                }
                else { Separator.Owner?.Items.Remove(Separator); Separator.Dispose(); Separator = null; }
            }
        }

        /// <summary>Raises Activate, then the owning toolbar's ButtonClick, as a click does.</summary>
        public void PerformActivate() => OnActivate(EventArgs.Empty);

        protected virtual void OnActivate(EventArgs e)
        {
            Activate?.Invoke(this, e);
            ToolBar?.OnButtonClick(new ToolBarItemEventArgs(this));
        }

        internal void Clicked(object sender, EventArgs e) => OnActivate(e);
        internal bool HasActivate => Activate != null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Collection?.Remove(this);
                Separator?.Dispose();
                Strip.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public abstract class ImageItemBase : ToolbarItemBase
    {
        protected ImageItemBase(ToolStripItem strip) : base(strip) { strip.ImageScaling = ToolStripItemImageScaling.None; }
        public Image Image { get => Strip.Image; set => Strip.Image = value; }
    }

    public abstract class ButtonItemBase : ImageItemBase
    {
        bool isChecked;
        protected ButtonItemBase(ToolStripItem strip) : base(strip) { }
        public AutoToggleType AutoToggle { get; set; }
        public bool Checked { get => isChecked; set { isChecked = value; ShowChecked(value); } }
        internal abstract void ShowChecked(bool value);

        protected override void OnActivate(EventArgs e)
        {
            if (AutoToggle == AutoToggleType.Checked) Checked = true;
            base.OnActivate(e);
        }
    }

    public class ButtonItem : ButtonItemBase
    {
        public ButtonItem() : base(new ToolStripButton()) { Strip.Click += Clicked; }
        internal override void ShowChecked(bool value) => ((ToolStripButton)Strip).Checked = value;
    }

    /// <summary>A toolbar button with a drop-down of menu items (a split button).</summary>
    public class DropDownMenuItem : ButtonItemBase
    {
        public DropDownMenuItem() : base(new SplitStrip())
        {
            var s = (SplitStrip)Strip;
            Items = new MenuItemBase.MenuItemCollection(s.DropDownItems);
            // The button part activates the item; one nobody listens to opens its menu instead.
            s.ButtonClick += (o, e) => { if (HasActivate || AutoToggle == AutoToggleType.Checked) Clicked(o, e); else s.ShowDropDown(); };
        }
        public MenuItemBase.MenuItemCollection Items { get; }
        public void Remove(ToolbarItemBase item) => Items.Remove(item);
        internal override void ShowChecked(bool value) { ((SplitStrip)Strip).Checked = value; Strip.Invalidate(); }

        class SplitStrip : ToolStripSplitButton
        {
            internal bool Checked;
            // Mono hands the mouse over in toolbar coordinates but tests them against an arrow whose top is 0,
            // so only the top row's arrow opened its menu; the arrow is tested as Mono means it.
            MouseEventArgs Down(MouseEventArgs e) => new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y - Bounds.Y, e.Delta);
            protected override void OnMouseDown(MouseEventArgs e) => base.OnMouseDown(Down(e));
            protected override void OnMouseUp(MouseEventArgs e) => base.OnMouseUp(Down(e));
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                if (!Checked) return;
                var r = ButtonBounds; r.Width -= 1; r.Height -= 1;
                using (var b = new SolidBrush(Color.FromArgb(50, SystemColors.Highlight))) e.Graphics.FillRectangle(b, r);
                e.Graphics.DrawRectangle(SystemPens.Highlight, r);
            }
        }
    }

    public abstract class MenuItemBase : ImageItemBase
    {
        protected MenuItemBase(ToolStripMenuItem strip) : base(strip) { Items = new MenuItemCollection(strip.DropDownItems); }
        public MenuItemCollection Items { get; }

        public class MenuItemCollection : ToolbarItemBaseCollection
        {
            internal MenuItemCollection(ToolStripItemCollection target) : base(target) { }
            public new MenuButtonItem this[int index] => base[index] as MenuButtonItem;
            public MenuButtonItem Add(string text) { var m = new MenuButtonItem(text); Add(m); return m; }
        }
    }

    public class MenuButtonItem : MenuItemBase
    {
        public MenuButtonItem() : base(new MenuStripItem()) { ((MenuStripItem)Strip).Item = this; Strip.Click += (o, e) => { if (!HasChildren) Clicked(o, e); }; }
        public MenuButtonItem(string text) : this() { Text = text; }
        public bool Checked { get => ((ToolStripMenuItem)Strip).Checked; set => ((ToolStripMenuItem)Strip).Checked = value; }
        public bool HasChildren => Items.Count > 0;
        /// <summary>The item's area in the coordinates its owner-drawn content is painted in.</summary>
        public Rectangle ButtonInnerBounds => new Rectangle(Point.Empty, Strip.Size);

        class MenuStripItem : ToolStripMenuItem
        {
            internal MenuButtonItem Item;
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                var r = SandBarManager.CurrentRenderer;
                if (r == null) return;
                var st = (Selected ? DrawItemState.Selected : 0) | (Checked ? DrawItemState.Checked : 0) | (Enabled ? 0 : DrawItemState.Disabled);
                var m = Owner as ToolStripDropDownMenu;
                int margin = m == null ? 0 : (m.ShowImageMargin ? m.ImageScalingSize.Width + 8 : 0) + (m.ShowCheckMargin ? m.ImageScalingSize.Width + 8 : 0);
                r.DrawMenuItem(e.Graphics, Item, m as IPopupMenuHost, margin, st, false);
            }
        }
    }

    public class ComboBoxItem : ToolbarItemBase
    {
        public ComboBoxItem() : base(new ToolStripComboBox()) { }
        public ComboBox ComboBox => ((ToolStripComboBox)Strip).ComboBox;
        public ComboBox.ObjectCollection Items => ComboBox.Items;
        public ComboBoxStyle DropDownStyle { get => ComboBox.DropDownStyle; set => ComboBox.DropDownStyle = value; }
        public int MinimumControlWidth { get => Strip.Width; set => Strip.Width = value; }
        public override string Text { get => ComboBox.Text; set => ComboBox.Text = value; }
    }

    public class ControlContainerItem : ToolbarItemBase
    {
        public ControlContainerItem(Control control) : base(new ToolStripControlHost(control)) { }
        public Control ContainedControl => ((ToolStripControlHost)Strip).Control;
    }

    /// <summary>The items of a toolbar or menu, kept in step with the WinForms item collection.</summary>
    public class ToolbarItemBaseCollection : IEnumerable<ToolbarItemBase>
    {
        readonly List<ToolbarItemBase> list = new List<ToolbarItemBase>();
        internal readonly ToolStripItemCollection Target;
        internal ToolbarItemBaseCollection(ToolStripItemCollection target) { Target = target; }

        public int Count => list.Count;
        public ToolbarItemBase this[int index] => list[index];
        public int IndexOf(ToolbarItemBase item) => list.IndexOf(item);
        public bool Contains(ToolbarItemBase item) => list.Contains(item);
        public int Add(ToolbarItemBase item) { Insert(list.Count, item); return list.Count - 1; }
        public void AddRange(ToolbarItemBase[] items) { foreach (var i in items) Add(i); }

        public void Insert(int index, ToolbarItemBase item)
        {
            item.Collection?.Remove(item);
            list.Insert(index, item);
            item.Collection = this;
            int at = index + 1 < list.Count ? Target.IndexOf(list[index + 1].Separator ?? list[index + 1].Strip) : Target.Count;
            if (item.Separator != null) Target.Insert(at++, item.Separator);
            Target.Insert(at, item.Strip);
        }

        public void Remove(ToolbarItemBase item)
        {
            if (!list.Remove(item)) return;
            item.Collection = null;
            Target.Remove(item.Strip);
            if (item.Separator != null) Target.Remove(item.Separator);
        }

        public void RemoveAt(int index) => Remove(list[index]);
        public void Clear() { foreach (var i in list.ToArray()) Remove(i); }
        public IEnumerator<ToolbarItemBase> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ToolBar : ToolStrip
    {
        public delegate void ButtonClickEventHandler(object sender, ToolBarItemEventArgs e);
        public event ButtonClickEventHandler ButtonClick;
        internal bool WantVisible = true;

        public ToolBar()
        {
            Items = new ToolbarItemBaseCollection(base.Items);
            Guid = Guid.NewGuid();
        }

        public new ToolbarItemBaseCollection Items { get; }
        public Guid Guid { get; set; }
        /// <summary>The row of its container the toolbar is placed in (lower rows first).</summary>
        public int DockLine { get; set; }
        public int DockOffset { get; set; }
        /// <summary>
        /// Closable, DrawActionsButton and AddRemoveButtonsVisible are only stored in this stub, so
        /// no close or actions button is ever drawn, unlike SandBar's toolbars, which draw these
        /// buttons as the settings ask.
        /// </summary>
        public bool Closable { get; set; } = true;
        public bool DrawActionsButton { get; set; } = true;
        public bool AddRemoveButtonsVisible { get; set; } = true;
        ToolBarOverflow overflow = ToolBarOverflow.Hide;
        public ToolBarOverflow Overflow { get => overflow; set { overflow = value; CanOverflow = value != ToolBarOverflow.None; } }
        protected virtual int RightPadding => 0;
        protected override Padding DefaultPadding { get { var p = base.DefaultPadding; p.Right += RightPadding; return p; } }

        public new ToolbarItemBase GetItemAt(Point point) => base.GetItemAt(point)?.Tag as ToolbarItemBase;
        internal void OnButtonClick(ToolBarItemEventArgs e) => ButtonClick?.Invoke(this, e);
        protected override void SetVisibleCore(bool value) { WantVisible = value; base.SetVisibleCore(value); }
    }

    /// <summary>A docking edge holding toolbars in rows (a ToolStripPanel).</summary>
    public class ToolBarContainer : ToolStripPanel
    {
        SandBarManager manager;
        public Guid Guid { get; set; } = Guid.NewGuid();
        public SandBarManager Manager
        {
            get => manager;
            set { manager?.Containers.Remove(this); manager = value; if (value != null && !value.Containers.Contains(this)) value.Containers.Add(this); }
        }

        internal IEnumerable<ToolBar> ToolBars => Controls.OfType<ToolBar>();
        // Mono's ToolStripPanel turns vertical on a side dock but leaves its toolbars horizontal (and sets
        // Orientation only after OnDockChanged), so the toolbars are turned as they are laid out.
        bool Vertical => Dock == DockStyle.Left || Dock == DockStyle.Right;
        void Orient(ToolStrip t) { if (t.LayoutStyle <= ToolStripLayoutStyle.VerticalStackWithOverflow) t.LayoutStyle = Vertical ? ToolStripLayoutStyle.VerticalStackWithOverflow : ToolStripLayoutStyle.HorizontalStackWithOverflow; }
        protected override void OnDockChanged(EventArgs e) { base.OnDockChanged(e); Arrange(); }

        /// <summary>Lays the toolbars out again in rows by DockLine, then DockOffset.</summary>
        internal void Arrange() => PerformLayout();

        // Mono's ToolStripPanel does not keep Join's location: it lays its toolbars, hidden ones too, out by its own
        // rules, so they overlap in one row or fall below its height. The container places them itself: one row per
        // DockLine holding its visible toolbars, each at its DockOffset or after the one before; it is as deep as its rows.
        protected override void OnLayout(LayoutEventArgs e)
        {
            bool across = !Vertical;
            int at = 0, depth = 0, end = 0, line = int.MinValue;
            foreach (var b in ToolBars.Where(b => b.WantVisible).OrderBy(b => b.DockLine).ThenBy(b => b.DockOffset).ToList())
            {
                if (b.DockLine != line) { at += depth; depth = end = 0; line = b.DockLine; }
                Orient(b);
                var s = b.PreferredSize;
                int off = Math.Max(b.DockOffset, end);
                b.Bounds = across ? new Rectangle(off, at, s.Width, s.Height) : new Rectangle(at, off, s.Width, s.Height);
                end = off + (across ? s.Width : s.Height);
                depth = Math.Max(depth, across ? s.Height : s.Width);
            }
            Size = across ? new Size(Width, at + depth) : new Size(at + depth, Height);
        }
    }

    /// <summary>Paints menu items; Office2003RendererWithOwnerDraw adds owner-drawn content.</summary>
    public class Office2003Renderer
    {
        /// <summary>
        /// The body is empty in this stub, so a menu item gets only the WinForms painting and
        /// whatever a subclass adds, unlike SandBar's Office2003Renderer, which paints the whole
        /// item in its Office 2003 style.
        /// </summary>
        public virtual void DrawMenuItem(Graphics graphics, MenuButtonItem item, IPopupMenuHost host, int marginWidth, DrawItemState state, bool drawSpecial) { }
    }

    public class SandBarManager : Component
    {
        internal readonly List<ToolBarContainer> Containers = new List<ToolBarContainer>();
        internal static Office2003Renderer CurrentRenderer;
        Office2003Renderer renderer;
        public Form OwnerForm { get; set; }
        public bool EnableContextMenu { get; set; } = true;
        public Office2003Renderer Renderer { get => renderer; set => CurrentRenderer = renderer = value; }

        public ToolBar[] GetToolBars() => Containers.SelectMany(c => c.ToolBars).ToArray();

        /// <summary>Takes a toolbar out of this manager's containers; one placed elsewhere (a templates window) stays.</summary>
        public void RemoveToolbar(ToolBar toolBar) { if (toolBar.Parent is ToolBarContainer c && Containers.Contains(c)) c.Controls.Remove(toolBar); }

        /// <summary>The toolbar layout as XML: one Toolbar element per toolbar with its container.</summary>
        public string GetLayout()
        {
            var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-16\"?><Layout>");
            foreach (var c in Containers)
                foreach (var b in c.ToolBars)
                    sb.AppendFormat("<Toolbar Guid=\"{0}\" DockLine=\"{1}\" DockOffset=\"{2}\" Visible=\"{3}\" Container=\"{4}\" />", b.Guid, b.DockLine, b.DockOffset, b.WantVisible, c.Guid);
            return sb.Append("</Layout>").ToString();
        }

        /// <summary>Moves each named toolbar into its container, row and offset and sets its visibility.</summary>
        public void SetLayout(string layout)
        {
            var doc = new XmlDocument();
            doc.LoadXml(layout.Substring(Math.Max(0, layout.IndexOf("<Layout"))));
            var bars = GetToolBars();
            foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("Toolbar"))
            {
                var bar = bars.FirstOrDefault(b => b.Guid.ToString() == e.GetAttribute("Guid"));
                if (bar == null) continue;
                var c = Containers.FirstOrDefault(k => k.Guid.ToString() == e.GetAttribute("Container"));
                if (c != null && bar.Parent != c) { bar.Parent?.Controls.Remove(bar); c.Controls.Add(bar); }
                if (int.TryParse(e.GetAttribute("DockLine"), out int line)) bar.DockLine = line;
                if (int.TryParse(e.GetAttribute("DockOffset"), out int off)) bar.DockOffset = off;
                if (bool.TryParse(e.GetAttribute("Visible"), out bool vis)) bar.Visible = vis;
            }
            foreach (var c in Containers) c.Arrange();
        }
    }
}
