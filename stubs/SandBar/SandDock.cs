// Stands in for TD.SandDock (commercial docking library): only the types and members the editor
// calls. A DockContainer shows its DockControls as tabs, grouped in layout systems stacked by a
// SplitLayoutSystem; documents go into one DocumentContainer filling the manager's DockSystemContainer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TD.SandDock
{
    public enum DockSituation { None, Docked, Document, Floating }
    public enum DockSide { Top, Bottom, Left, Right, None }
    public enum WindowOpenMethod { OnActiveControl, OnScreenActivate, OnScreenSelect }

    public class DockControlEventArgs : EventArgs
    {
        public DockControlEventArgs(DockControl dockControl) { DockControl = dockControl; }
        public DockControl DockControl { get; }
    }

    public class DockControlClosingEventArgs : DockControlEventArgs
    {
        public DockControlClosingEventArgs(DockControl dockControl) : base(dockControl) { }
        public bool Cancel { get; set; }
    }

    public delegate void DockControlEventHandler(object sender, DockControlEventArgs e);
    public delegate void DockControlClosingEventHandler(object sender, DockControlClosingEventArgs e);

    public class SandDockManager : Component
    {
        internal readonly List<DockContainer> Containers = new List<DockContainer>();
        DockControl active;

        /// <summary>The product activation of the library itself; nothing to do here.</summary>
        public static void ActivateProduct(string licenseKey) { }

        public Form OwnerForm { get; set; }
        Control system;
        /// <summary>Where documents go; with EnableEmptyEnvironment the (empty) document area appears at once.</summary>
        public Control DockSystemContainer { get => system; set { system = value; if (value != null && EnableEmptyEnvironment) _ = Documents; } }
        public bool EnableEmptyEnvironment { get; set; }
        public bool IntegralClose { get; set; }
        public event EventHandler ActiveTabbedDocumentChanged;
        public event DockControlEventHandler DockControlActivated;

        public DockControl ActiveTabbedDocument => active;
        public DockContainer[] GetDockContainers() => Containers.ToArray();
        public DockControl[] GetDockControls() => Containers.SelectMany(c => c.Controls.OfType<DockControl>()).ToArray();
        /// <summary>
        /// This stub finds a control's situation from its type alone, so it never reports Floating
        /// or None, whereas SandDock reports the actual situation of each control, including
        /// floating windows.
        /// </summary>
        public DockControl[] GetDockControls(DockSituation situation) =>
            GetDockControls().Where(d => (d is TabbedDocument ? DockSituation.Document : DockSituation.Docked) == situation).ToArray();
        public DockControl FindControl(Guid guid) => GetDockControls().FirstOrDefault(d => d.Guid == guid) ?? closed.FirstOrDefault(d => d.Guid == guid);
        internal readonly List<DockControl> closed = new List<DockControl>();

        internal DocumentContainer Documents
        {
            get
            {
                var dc = Containers.OfType<DocumentContainer>().FirstOrDefault();
                if (dc == null)
                {
                    dc = new DocumentContainer { Dock = DockStyle.Fill, Manager = this };
                    if (DockSystemContainer != null) { DockSystemContainer.Controls.Add(dc); dc.BringToFront(); }
                }
                return dc;
            }
        }

        internal void Activated(DockControl c)
        {
            DockControlActivated?.Invoke(this, new DockControlEventArgs(c));
            if (c is TabbedDocument && c != active) { active = c; ActiveTabbedDocumentChanged?.Invoke(this, EventArgs.Empty); }
        }

        internal void Closed(DockControl c)
        {
            if (c != active) return;
            var next = GetDockControls(DockSituation.Document).FirstOrDefault();
            if (next != null) next.Activate();
            else { active = null; ActiveTabbedDocumentChanged?.Invoke(this, EventArgs.Empty); }
        }
    }

    public class DockControl : UserControl
    {
        SandDockManager manager;
        internal ControlLayoutSystem LastLayout;
        static bool arranging;

        public Guid Guid { get; set; } = Guid.NewGuid();
        public string TabText { get; set; }
        public string ToolTipText { get; set; }
        public bool AllowClose { get; set; } = true;
        public bool ShowOptions { get; set; } = true;
        public ControlLayoutSystem LayoutSystem { get; internal set; }
        public SandDockManager Manager { get => manager ?? (Parent as DockContainer)?.Manager; set => manager = value; }
        public event DockControlClosingEventHandler Closing;
        internal string Caption => string.IsNullOrEmpty(TabText) ? Text : TabText;

        public void Open() => Open(WindowOpenMethod.OnActiveControl);

        public void Open(WindowOpenMethod method)
        {
            if (LayoutSystem == null)
            {
                Manager?.closed.Remove(this);
                var target = LastLayout != null && LastLayout.Container != null ? LastLayout
                    : this is TabbedDocument && Manager != null ? Manager.Documents.TargetLayout : null;
                target?.Controls.Add(this);
            }
            if (LayoutSystem != null) Activate();
        }

        /// <summary>Selects this control's tab, shows it and raises the manager's events.</summary>
        public void Activate()
        {
            if (LayoutSystem == null) { Open(); return; }
            LayoutSystem.SelectedControl = this;
            (Parent as DockContainer)?.PerformLayout();
            Manager?.Activated(this);
        }

        /// <summary>Raises Closing; unless cancelled, takes the tab away (a document is disposed). False when cancelled.</summary>
        public bool Close()
        {
            var e = new DockControlClosingEventArgs(this);
            Closing?.Invoke(this, e);
            if (e.Cancel) return false;
            var mgr = Manager;
            LastLayout = LayoutSystem ?? LastLayout;
            LayoutSystem?.Controls.Remove(this);
            Parent?.Controls.Remove(this);
            if (this is TabbedDocument) Dispose(); else mgr?.closed.Add(this);
            mgr?.Closed(this);
            return true;
        }

        /// <summary>Moves this control into a layout system of its own on the given side of its container.</summary>
        public void Split(DockSide side)
        {
            var container = Parent as DockContainer;
            if (container == null || LayoutSystem == null) return;
            var own = new ControlLayoutSystem();
            var root = container.LayoutSystem;
            root.SplitMode = side == DockSide.Left || side == DockSide.Right ? Orientation.Vertical : Orientation.Horizontal;
            root.Add(own, side == DockSide.Top || side == DockSide.Left ? 0 : root.LayoutSystems.Count);
            own.Controls.Add(this);
            Activate();
        }

        internal void Arrange(Rectangle bounds, bool show)
        {
            arranging = true;
            try { Bounds = bounds; Visible = show; } finally { arranging = false; }
        }

        /// <summary>Show() from outside opens the control's tab.</summary>
        protected override void SetVisibleCore(bool value)
        {
            if (value && !arranging && Parent is DockContainer && (LayoutSystem == null || LayoutSystem.SelectedControl != this)) { Open(); return; }
            base.SetVisibleCore(value);
        }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Parent?.Invalidate(); }
    }

    public class TabbedDocument : DockControl { }
    public class DockableWindow : DockControl { }

    public abstract class LayoutSystemBase
    {
        internal DockContainer Container;
        internal SplitLayoutSystem Parent;
        internal Rectangle Bounds;
        public SizeF WorkingSize { get; set; } = new SizeF(250, 400);
        internal abstract void Attach(DockContainer container);
        internal abstract void Arrange(Rectangle bounds);
        internal abstract IEnumerable<ControlLayoutSystem> Leaves { get; }
    }

    public class SplitLayoutSystem : LayoutSystemBase
    {
        internal readonly List<LayoutSystemBase> LayoutSystems = new List<LayoutSystemBase>();
        public Orientation SplitMode { get; set; } = Orientation.Horizontal;
        public SplitLayoutSystem() { }
        public SplitLayoutSystem(SizeF workingSize, Orientation splitMode, LayoutSystemBase[] layoutSystems)
        {
            WorkingSize = workingSize; SplitMode = splitMode;
            foreach (var l in layoutSystems) Add(l, LayoutSystems.Count);
        }

        internal void Add(LayoutSystemBase l, int index) { l.Parent = this; LayoutSystems.Insert(index, l); if (Container != null) l.Attach(Container); }
        internal override IEnumerable<ControlLayoutSystem> Leaves => LayoutSystems.SelectMany(l => l.Leaves);
        internal override void Attach(DockContainer container) { Container = container; foreach (var l in LayoutSystems) l.Attach(container); }

        /// <summary>Horizontal stacks its parts top to bottom, Vertical side by side, sized by WorkingSize.</summary>
        internal override void Arrange(Rectangle r)
        {
            Bounds = r;
            var parts = LayoutSystems.Where(l => l.Leaves.Any(x => x.Controls.Count > 0)).ToList();
            if (parts.Count == 0) parts = LayoutSystems.Take(1).ToList();
            bool stack = SplitMode == Orientation.Horizontal;
            float total = parts.Sum(p => stack ? p.WorkingSize.Height : p.WorkingSize.Width), done = 0;
            int length = stack ? r.Height : r.Width;
            foreach (var p in parts)
            {
                int a = (int)(length * done / total);
                done += stack ? p.WorkingSize.Height : p.WorkingSize.Width;
                int b = (int)(length * done / total);
                p.Arrange(stack ? new Rectangle(r.X, r.Y + a, r.Width, b - a) : new Rectangle(r.X + a, r.Y, b - a, r.Height));
            }
            foreach (var p in LayoutSystems.Except(parts)) p.Arrange(Rectangle.Empty);
        }
    }

    /// <summary>A group of DockControls shown as tabs; the selected one fills the area under the tab strip.</summary>
    public class ControlLayoutSystem : LayoutSystemBase
    {
        internal const int StripHeight = 22;
        internal readonly List<Rectangle> Tabs = new List<Rectangle>();
        internal Rectangle CloseBox;
        public ControlLayoutSystem() { Controls = new DockControlCollection(this); }
        public ControlLayoutSystem(SizeF workingSize, DockControl[] controls, DockControl selectedControl) : this()
        {
            WorkingSize = workingSize;
            foreach (var c in controls) Controls.Add(c);
            SelectedControl = selectedControl;
        }

        public DockControlCollection Controls { get; }
        public DockControl SelectedControl { get; set; }
        internal override IEnumerable<ControlLayoutSystem> Leaves { get { yield return this; } }

        internal override void Attach(DockContainer container)
        {
            Container = container;
            foreach (var c in Controls.ToList()) if (c.Parent != container) container.Controls.Add(c);
        }

        internal override void Arrange(Rectangle r)
        {
            Bounds = r; Tabs.Clear(); CloseBox = Rectangle.Empty;
            if (SelectedControl == null || !Controls.Contains(SelectedControl)) SelectedControl = Controls.FirstOrDefault();
            int x = r.X;
            var font = Container.Font;
            foreach (var c in Controls)
            {
                int w = TextRenderer.MeasureText(c.Caption ?? "", font).Width + (c == SelectedControl && c.AllowClose ? 30 : 14);
                Tabs.Add(new Rectangle(x, r.Y, w, StripHeight));
                if (c == SelectedControl && c.AllowClose) CloseBox = new Rectangle(x + w - 18, r.Y + 4, 14, 14);
                x += w;
                c.Arrange(new Rectangle(r.X, r.Y + StripHeight, r.Width, Math.Max(0, r.Height - StripHeight)), c == SelectedControl && r.Height > 0);
            }
        }

        internal void Paint(Graphics g)
        {
            if (Bounds.Height <= 0 || Controls.Count == 0) return;
            g.FillRectangle(SystemBrushes.ControlDark, Bounds.X, Bounds.Y, Bounds.Width, StripHeight);
            for (int i = 0; i < Tabs.Count && i < Controls.Count; i++)
            {
                var t = Tabs[i]; var c = Controls[i]; bool sel = c == SelectedControl;
                g.FillRectangle(sel ? SystemBrushes.Window : SystemBrushes.Control, t.X, t.Y + 2, t.Width - 1, t.Height - 2);
                TextRenderer.DrawText(g, c.Caption ?? "", Container.Font, new Rectangle(t.X + 7, t.Y + 2, t.Width - 7, t.Height - 2), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
                if (sel && CloseBox != Rectangle.Empty)
                {
                    g.DrawLine(SystemPens.ControlText, CloseBox.X + 3, CloseBox.Y + 3, CloseBox.Right - 4, CloseBox.Bottom - 4);
                    g.DrawLine(SystemPens.ControlText, CloseBox.Right - 4, CloseBox.Y + 3, CloseBox.X + 3, CloseBox.Bottom - 4);
                }
            }
        }
    }

    public class DockControlCollection : IEnumerable<DockControl>
    {
        readonly List<DockControl> list = new List<DockControl>();
        readonly ControlLayoutSystem owner;
        internal DockControlCollection(ControlLayoutSystem owner) { this.owner = owner; }

        public int Count => list.Count;
        public DockControl this[int index] => list[index];
        public int IndexOf(DockControl c) => list.IndexOf(c);
        public bool Contains(DockControl c) => list.Contains(c);

        public void Add(DockControl c)
        {
            if (c.LayoutSystem == owner) return;
            c.LayoutSystem?.Controls.Remove(c);
            list.Add(c);
            c.LayoutSystem = owner;
            if (owner.Container != null && c.Parent != owner.Container) owner.Container.Controls.Add(c);
            owner.Container?.PerformLayout();
        }

        public void Remove(DockControl c)
        {
            if (!list.Remove(c)) return;
            c.LayoutSystem = null;
            if (owner.SelectedControl == c) owner.SelectedControl = list.FirstOrDefault();
            owner.Container?.PerformLayout();
            owner.Container?.Invalidate();
        }

        public void SetChildIndex(DockControl c, int index)
        {
            if (!list.Remove(c)) return;
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), c);
            owner.Container?.PerformLayout();
            owner.Container?.Invalidate();
        }

        public IEnumerator<DockControl> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>An area holding DockControls (its direct children) arranged by its LayoutSystem.</summary>
    public class DockContainer : ContainerControl
    {
        SandDockManager manager;
        SplitLayoutSystem layout;

        public DockContainer()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            LayoutSystem = new SplitLayoutSystem(new SizeF(250, 400), Orientation.Horizontal, new LayoutSystemBase[] { new ControlLayoutSystem() });
        }

        public int ContentSize { get; set; }
        public SandDockManager Manager
        {
            get => manager;
            set { manager?.Containers.Remove(this); manager = value; if (value != null && !value.Containers.Contains(this)) value.Containers.Add(this); }
        }

        public SplitLayoutSystem LayoutSystem
        {
            get => layout;
            set { layout = value; value.Attach(this); PerformLayout(); Invalidate(); }
        }

        internal ControlLayoutSystem TargetLayout =>
            (Manager?.ActiveTabbedDocument?.LayoutSystem is ControlLayoutSystem l && l.Container == this ? l : null) ?? layout.Leaves.First();

        public LayoutSystemBase GetLayoutSystemAt(Point p) => layout.Leaves.FirstOrDefault(l => l.Bounds.Contains(p));

        /// <summary>The control whose tab is under the point, or null.</summary>
        public DockControl GetWindowAt(Point p)
        {
            foreach (var l in layout.Leaves)
                for (int i = 0; i < l.Tabs.Count && i < l.Controls.Count; i++)
                    if (l.Tabs[i].Contains(p)) return l.Controls[i];
            return null;
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is DockControl d && d.LayoutSystem == null) layout.Leaves.First().Controls.Add(d);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            layout?.Arrange(ClientRectangle);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (var l in layout.Leaves) l.Paint(e.Graphics);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) return;
            var l = layout.Leaves.FirstOrDefault(x => x.CloseBox.Contains(e.Location));
            if (l != null) { l.SelectedControl?.Close(); return; }
            GetWindowAt(e.Location)?.Activate();
        }
    }

    public class DocumentContainer : DockContainer { }
}
