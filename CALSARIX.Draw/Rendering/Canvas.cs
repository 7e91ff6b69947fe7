using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Rendering.WindowLessRichEdit;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering
{
    /// <summary>
    /// The drawing surface: holds the CanvasObjects (painted by layer through Paint(Graphics)),
    /// the object/pixel conversions of its MatrixHelper, the document size and the drawing
    /// primitives the Canvas* objects call. It is not a Control; a container paints it.
    /// Object units are decipoints (720 per inch), y down; line widths are in points.
    /// </summary>
    public class Canvas
    {
        public const float OBJECTUNITSPERINCH = 720f;
        /// <summary>Points to the world units of a Point-sized font at 96 dpi.</summary>
        public const float POINT_SIZE_KLUDGE = 96f / 72f;
        public static RendererType MainEditorType = RendererType.Editor;

        public enum DocumentBorderDisplayStyle { _UNDEFINED, None, Border, Shadow }

        public static DocumentBorderDisplayStyle StringToDocumentBorderDisplayStyle(string s)
        {
            foreach (DocumentBorderDisplayStyle v in Enum.GetValues(typeof(DocumentBorderDisplayStyle)))
                if (string.Equals(v.ToString(), s, StringComparison.OrdinalIgnoreCase)) return v;
            return DocumentBorderDisplayStyle._UNDEFINED;
        }

        readonly ArrayList _objects = new ArrayList();
        CanvasMatrixHelper _matrixHelper;
        internal Control parentComponent;
        SmoothingMode _savedSmooth = SmoothingMode.Default;

        public int width, height;
        public bool printingcanvas;
        public bool DisabledSorting;
        public bool Dragging;
        public float activeDPI = 96f;
        public double DocumentWidth = 8.5, DocumentHeight = 11;
        public DocumentBorderDisplayStyle DocumentBorderDisplay = DocumentBorderDisplayStyle.None;
        public RendererType Type = RendererType.Renderer;
        public Color Background = Color.White;
        public Color Foreground = Color.Black;
        public Color HighlightColor = Color.Blue;
        public Color SelectionColor = Color.Blue;
        public SelectedObjectsHash selObjectsHash;
        public bool AssociatedUI;
        public event EventHandler BackgroundChangedEvent;

        public Canvas() { selObjectsHash = new SelectedObjectsHash(this); }

        #region coordinates
        public CanvasMatrixHelper MatrixHelper
        {
            get { return _matrixHelper; }
            set { _matrixHelper = value; }
        }

        float PixelsPerObjectUnit => _matrixHelper != null ? _matrixHelper.PixelsPerObjectUnit : activeDPI / OBJECTUNITSPERINCH;
        PointF Origin => _matrixHelper != null ? _matrixHelper.ControlOrigin : PointF.Empty;

        public double objectx(double x) => x / PixelsPerObjectUnit + Origin.X;
        public double objecty(double y) => y / PixelsPerObjectUnit + Origin.Y;
        public float screenx(double x) => (float)((x - Origin.X) * PixelsPerObjectUnit);
        public float screeny(double y) => (float)((y - Origin.Y) * PixelsPerObjectUnit);
        public double objectdistance(double pixels) => pixels / PixelsPerObjectUnit;
        public double objectDistX(double pixels) => pixels / PixelsPerObjectUnit;
        public float screendistance(double d) => (float)(d * PixelsPerObjectUnit);
        public static int pixelCoordinate(double v) => (int)Math.Round(v);
        public Point3d GetObjectCoordinate(int x, int y) => new Point3d(objectx(x), objecty(y));
        public Point3d GetObjectCoordinate(MouseEventArgs e) => GetObjectCoordinate(e.X, e.Y);

        /// <summary>The canvas shows object space as it is: no view transform is applied to points.</summary>
        public virtual void TransformPoint2d(Point3d p) { }
        public virtual void TransformCanvasObject(CanvasObject o) { }

        /// <summary>Pixels per object unit: 1 inch of the drawing shows as activeDPI pixels at 100%.</summary>
        public double OverallScale
        {
            get { return PixelsPerObjectUnit; }
            set { if (_matrixHelper != null) _matrixHelper.ControlZoom = (float)(value * _matrixHelper.ControlScale); }
        }
        public double ActualSizeScale => activeDPI / OBJECTUNITSPERINCH;
        public double PageWidthScale => width / (DocumentWidth * OBJECTUNITSPERINCH);
        public double WholePageScale => Math.Min(PageWidthScale, height / (DocumentHeight * OBJECTUNITSPERINCH));
        public double WidthObj => objectdistance(width);
        public double HeightObj => objectdistance(height);
        public double XOriginObj => objectx(width / 2);
        public double YOriginObj => objecty(height / 2);
        public Point3d CenterOfDisplay
        {
            get { return new Point3d(XOriginObj, YOriginObj); }
            set { SetCenterOfDisplay(value); }
        }
        public void SetCenterOfDisplay(Point3d c)
        {
            if (_matrixHelper == null) return;
            _matrixHelper.ControlOrigin = new PointF((float)(c.x - WidthObj / 2), (float)(c.y - HeightObj / 2));
        }
        public bool NeedHScroll => DocumentWidth * OBJECTUNITSPERINCH > WidthObj;
        public bool NeedVScroll => DocumentHeight * OBJECTUNITSPERINCH > HeightObj;
        #endregion

        #region scene
        public ArrayList CanvasObjects => _objects;

        public virtual void Add(CanvasObject o) { Add(o, null); }
        public virtual void Add(CanvasObject o, ObjectRenderer r)
        {
            if (o == null) return;
            if (r != null) o.renderer = r;
            if (o.TheCanvas == null || o.TheCanvas != this) o.TheCanvas = this;
            if (!_objects.Contains(o)) _objects.Add(o);
        }
        public virtual void Remove(CanvasObject o) { _objects.Remove(o); }
        public void Remove(IEnumerable list)
        {
            if (list == null) return;
            foreach (object o in new ArrayList(list as ICollection ?? new ArrayList()))
                if (o is CanvasObject co) Remove(co);
        }

        public ArrayList ObjectsWithTag(string tag) => ObjectsWithTag(tag, false);
        public ArrayList ObjectsWithTag(string tag, bool prefix)
        {
            ArrayList r = new ArrayList();
            foreach (CanvasObject o in _objects)
                if (prefix ? o.HasTagLike(tag) : o.hasTag(tag)) r.Add(o);
            return r;
        }

        public ArrayList FindObjectsContainedBy(CanvasObject region)
        {
            ArrayList r = new ArrayList();
            foreach (CanvasObject o in _objects)
                if (o != region && o.Selectable && o.Points != null && region.Contains(o)) r.Add(o);
            return r;
        }

        /// <summary>
        /// As above: every chemistry object has its own canvas object, so the search always reaches
        /// down the chemistry (the editor asks for that with recursive = true).
        /// </summary>
        public ArrayList FindObjectsContainedBy(CanvasObject region, bool recursive) => FindObjectsContainedBy(region);

        /// <summary>The topmost selectable object under an object-space point, or null; invisible ones count: atoms without a label are hit through their hidden rectangle.</summary>
        public CanvasObject FindObjectUnderMouse(double x, double y, Predicate<CanvasObject> accept = null)
        {
            List<CanvasObject> sorted = SortedObjects();
            for (int i = sorted.Count - 1; i >= 0; i--)
            {
                CanvasObject o = sorted[i];
                if (o.Selectable && (accept == null || accept(o)) && o.BoundingBoxIntersects(x, y) && o.Intersects(x, y)) return o;
            }
            return null;
        }
        public CanvasObject GetObjectUnderMouse(int x, int y) => FindObjectUnderMouse(objectx(x), objecty(y));
        /// <summary>The same for a point in pixels (the editor's tools call it with mouse coordinates).</summary>
        public CanvasObject FindObjectUnderMouse(int x, int y) => GetObjectUnderMouse(x, y);
        /// <summary>The object under the mouse pointer where it is now, or null.</summary>
        public CanvasObject GetObjectUnderMouse()
        {
            if (parentComponent == null || parentComponent.IsDisposed) return null;
            Point p = parentComponent.PointToClient(Control.MousePosition);
            return GetObjectUnderMouse(p.X, p.Y);
        }

        public BoundingBox GetStructureBoundingBox()
        {
            BoundingBox b = new BoundingBox();
            foreach (CanvasObject o in _objects)
            {
                if (!o.Visible || o.RenderedObject == null) continue;
                BoundingBox ob = o.BBox;
                if (ob != null) b.IncorporateBoundingBox(ob);
            }
            return b;
        }

        List<CanvasObject> SortedObjects()
        {
            List<CanvasObject> l = new List<CanvasObject>(_objects.Count);
            foreach (CanvasObject o in _objects) l.Add(o);
            if (!DisabledSorting)
            {
                // a stable sort: equal layers keep their insertion order
                List<KeyValuePair<int, CanvasObject>> k = new List<KeyValuePair<int, CanvasObject>>();
                for (int i = 0; i < l.Count; i++) k.Add(new KeyValuePair<int, CanvasObject>(i, l[i]));
                k.Sort((a, b) => a.Value.CanvasLayer != b.Value.CanvasLayer ? a.Value.CanvasLayer.CompareTo(b.Value.CanvasLayer) : a.Key.CompareTo(b.Key));
                for (int i = 0; i < l.Count; i++) l[i] = k[i].Value;
            }
            return l;
        }

        /// <summary>The canvas objects built for each node (filled by MoleculeRenderer).</summary>
        protected readonly Dictionary<Node, List<CanvasObject>> _nodeObjects = new Dictionary<Node, List<CanvasObject>>();

        public List<CanvasObject> GetCanvasObjectsForNode(Node n)
            => n != null && _nodeObjects.TryGetValue(n, out List<CanvasObject> l) ? l : null;

        public CanvasObject GetFirstCanvasObjectForNode(Node n)
        {
            List<CanvasObject> l = GetCanvasObjectsForNode(n);
            return l != null && l.Count > 0 ? l[0] : null;
        }

        public CanvasObject GetFirstCanvasObjectOfTypeForNode(Node n, Type t)
        {
            List<CanvasObject> l = GetCanvasObjectsForNode(n);
            if (l != null) foreach (CanvasObject o in l) if (t.IsInstanceOfType(o)) return o;
            return null;
        }

        /// <summary>
        /// A point of the drawing area outside the structure: the centre of the emptiest of four
        /// quadrants of the area (divided in xdiv by ydiv cells), at the given fraction of its extent.
        /// </summary>
        public Point3d GetPointInOpenQuadrant(int xdiv, int ydiv, double fraction)
        {
            BoundingBox s = GetStructureBoundingBox();
            double w = WidthObj, h = HeightObj, x0 = XOriginObj - w / 2, y0 = YOriginObj - h / 2;
            if (s.HasInfiniteBound) return new Point3d(x0 + w * fraction, y0 + h / Math.Max(ydiv, 1));
            // right of the structure if there is room, else below it
            double cellW = w / Math.Max(xdiv, 1), cellH = h / Math.Max(ydiv, 1);
            if (x0 + w - s.Right > cellW) return new Point3d(s.Right + cellW * fraction, s.Bottom + cellH * fraction);
            return new Point3d(s.Left + cellW * fraction, s.Top + cellH * fraction);
        }

        /// <summary>
        /// Top-left corner for an object of the given size (object units) placed clear of the
        /// structure: right of it when the drawing area has room, else below it, with a gap of
        /// fraction times the object's size; with no structure, the centre of the drawing area.
        /// </summary>
        public Point3d GetPointInOpenQuadrant(double objWidth, double objHeight, double fraction)
        {
            BoundingBox s = GetStructureBoundingBox();
            double w = WidthObj, h = HeightObj, x0 = XOriginObj - w / 2, y0 = YOriginObj - h / 2;
            if (s.HasInfiniteBound) return new Point3d(x0 + (w - objWidth) / 2, y0 + (h - objHeight) / 2);
            double top = Math.Min(s.Top, s.Bottom), bottom = Math.Max(s.Top, s.Bottom);
            if (x0 + w - s.Right > objWidth * (1 + fraction)) return new Point3d(s.Right + objWidth * fraction, top);
            return new Point3d(s.Left, bottom + objHeight * fraction);
        }

        public void UpdateCachedData_All()
        {
            foreach (CanvasObject o in new ArrayList(CanvasObjects)) o.UpdateCachedData();
        }

        public void Select(CanvasObject o) { o?.Select(); }
        public void Select(IList objects)
        {
            if (objects != null) foreach (object o in new ArrayList(objects)) (o as CanvasObject)?.Select();
        }

        /// <summary>Selected objects copy their live state (e.g. the text of an open text box) into their nodes.</summary>
        public void UpdateCachedData_Selection()
        {
            foreach (CanvasObject o in new ArrayList(_objects)) if (o.Selected) o.UpdateCachedData();
        }

        /// <summary>Tells the selection that it grew / shrank, so that its readers rebuild it.</summary>
        public void MoreSelection() { selObjectsHash.AgeUp(SelectedObjectsHash.AGESLOT_SELECT); }
        public void LessSelection() { selObjectsHash.AgeUp(SelectedObjectsHash.AGESLOT_UNSELECT); }

        /// <summary>True when a parent of the node is selected.</summary>
        public bool HaveSelectedParent(Node n)
        {
            ArrayList types = n?.ParentsTypes;
            if (types == null) return false;
            ArrayList sel = selObjectsHash.GetArrayList();
            foreach (NodeProperty t in types)
            {
                ArrayList parents = n.GetParentsOfType(t);
                if (parents != null) foreach (object p in parents) if (sel.Contains(p)) return true;
            }
            return false;
        }
        public void UnselectAll()
        {
            foreach (CanvasObject o in new ArrayList(_objects)) if (o.Selected) o.Unselect();
        }
        #endregion

        #region state and refresh
        public Control ParentComponent
        {
            get { return parentComponent; }
            set { parentComponent = value; }
        }
        public Cursor Cursor
        {
            get { return parentComponent != null ? parentComponent.Cursor : Cursors.Default; }
            set { if (parentComponent != null) parentComponent.Cursor = value; }
        }
        public bool ShouldSetFocusToNextCreatedRichEdit;
        CHostInstaller _hostInstaller;
        /// <summary>The factory of the rich-text boxes of this canvas, made on first use.</summary>
        public CHostInstaller HostInstaller => _hostInstaller ?? (_hostInstaller = new CInstallerWithFormula());
        /// <summary>Ends text editing in the canvas's text boxes.</summary>
        public void StopEditingMode() { _hostInstaller?.StopEditingMode(); }
        /// <summary>Drops every handler of the text boxes' resize requests.</summary>
        public void ClearResizeRequestHandler() { HostInstaller.ClearResizeRequest(); }
        /// <summary>The text-box object whose rich-edit host is the given one, or null.</summary>
        public CanvasGraphicsSkText FindGraphicsSkTextForHost(IMyRichEditCtrl host)
        {
            if (host == null) return null;
            foreach (CanvasObject o in _objects)
                if (o is CanvasGraphicsSkText t && t.rich_edit != null && ReferenceEquals(t.rich_edit, host)) return t;
            return null;
        }
        public virtual void UpdateContents() { }
        /// <summary>Brings the canvas objects up to date with the model (callers change the model, then refresh) and repaints.</summary>
        public void Refresh() { UpdateContents(); if (parentComponent != null && !parentComponent.IsDisposed) parentComponent.Invalidate(); }
        public void force_refresh() { if (parentComponent != null && !parentComponent.IsDisposed) parentComponent.Refresh(); }
        public void SetBackground(Color c) { Background = c; BackgroundChangedEvent?.Invoke(this, EventArgs.Empty); }

        /// <summary>Paints every object, lowest layer first, in object coordinates on g.</summary>
        public virtual void Paint(Graphics g)
        {
            foreach (CanvasObject o in SortedObjects())
            {
                if (printingcanvas && !o.Selectable && o.RenderedObject == null) continue;
                o.Paint(g);
            }
        }

        public Color ContrastingColor
        {
            get { return ContrastingColorOf(Background); }
        }
        public static Color ContrastingColorOf(Color c)
            => (c.R * 299 + c.G * 587 + c.B * 114) / 1000 > 128 ? Color.Black : Color.White;
        #endregion

        #region editor state and events
        /// <summary>Atom numbers are shown (set by the atom-number actions and tools).</summary>
        public bool DisplayAtomNumber;
        /// <summary>The highest atom number handed out since the numbering was last reset.</summary>
        public int MaxAtomNumberInUse;
        /// <summary>The page is the oversized "wide canvas" paper.</summary>
        public bool WideCanvasEnabled;
        /// <summary>The molecular weight last computed for the status bar, as shown there.</summary>
        public string MolecularWeight;
        /// <summary>Size (points at 100% zoom) and colour of the passing labels tools show while dragging.</summary>
        public float TemporaryUserFeedbackFontSize = 10f;
        public Color TemporaryUserFeedbackFontColor = Color.Blue;

        public event AfterMouseReleaseEventHandler AfterMouseRelease;
        public event EventHandler<DragEventArgs> DragEnterFileEvent, DragDropFileEvent;
        public event EventHandler<MouseEventArgs> MouseWheelScrollZoomEvent;
        /// <summary>Set by the control that shows the canvas: its mouse-up handling and the end of its hover.</summary>
        public Action<MouseEventArgs> HostMouseReleased, HostObjectExited;

        public void FireAfterMouseRelease() { AfterMouseRelease?.Invoke(); }
        /// <summary>Passes a drag-enter (or drop) carrying files to the listeners; false when it carries none.</summary>
        public bool FireDragFileEvent(DragEventArgs e, bool drop)
        {
            if (e?.Data == null || !e.Data.GetDataPresent(DataFormats.FileDrop)) return false;
            (drop ? DragDropFileEvent : DragEnterFileEvent)?.Invoke(this, e);
            return true;
        }
        public void FireMouseWheelScrollZoom(MouseEventArgs e) { MouseWheelScrollZoomEvent?.Invoke(this, e); }
        /// <summary>Finishes a press whose release the control did not see (a drag-and-drop loop took it).</summary>
        public void MouseReleased(object sender, MouseEventArgs e) { HostMouseReleased?.Invoke(e); }
        /// <summary>Ends the hover over the object under the pointer (its tool gets ObjectExited).</summary>
        public void fireCanvasObjectExitedEvent(MouseEventArgs e) { HostObjectExited?.Invoke(e); }
        #endregion

        #region drawing primitives
        public void SetSmoothMode(Graphics g) { _savedSmooth = g.SmoothingMode; g.SmoothingMode = SmoothingMode.AntiAlias; }
        public void RestoreSmoothMode(Graphics g) { g.SmoothingMode = _savedSmooth; }

        /// <summary>A pen of the given width in points (a width below one pixel stays hairline-visible).</summary>
        public Pen getPen(Color c, float widthPoints)
        {
            Pen p = new Pen(c, Math.Max(widthPoints * 10f, (float)objectdistance(1)));
            p.LineJoin = LineJoin.Round;
            return p;
        }
        Pen MakePen(float w, Color c, DashStyle style, float[] dash)
        {
            Pen p = getPen(c, w);
            if (dash != null && dash.Length > 0) p.DashPattern = Array.ConvertAll(dash, d => Math.Max(d, 0.01f) / Math.Max(w, 0.1f));
            else if (style != DashStyle.Custom) p.DashStyle = style;
            return p;
        }

        public void DrawPath(Graphics g, GraphicsPath gp, Pen pen) { if (gp != null) g.DrawPath(pen, gp); }
        public void DrawPath(Graphics g, GraphicsPath gp, float w, Color c, DashStyle style, float[] dash)
        {
            if (gp == null) return;
            using (Pen p = MakePen(w, c, style, dash)) g.DrawPath(p, gp);
        }
        public void FillPath(Graphics g, GraphicsPath gp, Color c, BrushType type, HatchStyle hatch, bool opaque)
        {
            if (gp == null || type == BrushType.None || c.IsEmpty) return;
            using (Brush b = MakeBrush(c, type, hatch, opaque)) g.FillPath(b, gp);
        }
        Brush MakeBrush(Color c, BrushType type, HatchStyle hatch, bool opaque)
            => type == BrushType.Hatch ? new HatchBrush(hatch, c, opaque ? Background : Color.Transparent) : (Brush)new SolidBrush(c);

        static PointF[] ToPointF(Point3d[] pts, int n)
        {
            n = Math.Min(n, pts.Length);
            PointF[] r = new PointF[n];
            for (int i = 0; i < n; i++) r[i] = new PointF((float)pts[i].x, (float)pts[i].y);
            return r;
        }

        public void DrawLine(Graphics g, Point3d[] pts, int n, Pen pen) { DrawLine(g, pts, n, pen, null); }
        public void DrawLine(Graphics g, Point3d[] pts, int n, Pen pen, float[] dash)
        {
            if (pts == null || n < 2) return;
            if (dash != null && dash.Length > 0) { pen = (Pen)pen.Clone(); pen.DashPattern = dash; }
            g.DrawLines(pen, ToPointF(pts, n));
        }
        public void DrawLine(Graphics g, Point3d[] pts, int n, float w, Color c, double[] dash)
        {
            if (pts == null || n < 2) return;
            using (Pen p = MakePen(w, c, DashStyle.Solid, dash == null ? null : Array.ConvertAll(dash, d => (float)d))) g.DrawLines(p, ToPointF(pts, n));
        }
        public void DrawLine(Graphics g, PointF[] pts, int n, Pen pen)
        {
            if (pts == null || n < 2) return;
            PointF[] p = new PointF[Math.Min(n, pts.Length)];
            Array.Copy(pts, p, p.Length);
            g.DrawLines(pen, p);
        }

        public void DrawArc(Graphics g, double x, double y, double w, double h, double start, double sweep, float width, Color c, DashStyle style, float[] dash)
        {
            if (w <= 0 || h <= 0) return;
            using (Pen p = MakePen(width, c, style, dash)) g.DrawArc(p, (float)x, (float)y, (float)w, (float)h, (float)start, (float)sweep);
        }

        public void DrawOutlinePolygon(Graphics g, Point3d[] pts, int n, Pen pen)
        {
            if (pts == null || n < 2) return;
            g.DrawPolygon(pen, ToPointF(pts, n));
        }
        public void DrawFilledPolygon(Graphics g, Point3d[] pts, int n, Color c, BrushType type, HatchStyle hatch)
        {
            if (pts == null || n < 3 || type == BrushType.None) return;
            using (Brush b = MakeBrush(c, type, hatch, false)) g.FillPolygon(b, ToPointF(pts, n));
        }
        public void PreparePolygonPath(GraphicsPath path, Point3d[] pts, int n)
        {
            if (pts == null || n < 2) return;
            path.AddPolygon(ToPointF(pts, n));
        }
        public void DrawPolygonPath(Graphics g, GraphicsPath path, Pen pen, Brush brush)
        {
            if (brush != null) g.FillPath(brush, path);
            if (pen != null) g.DrawPath(pen, path);
        }

        public void DrawOutlineCircle(Graphics g, double x, double y, double r, Pen pen)
            => g.DrawEllipse(pen, (float)(x - r), (float)(y - r), (float)(2 * r), (float)(2 * r));
        public void DrawOutlineCircle(Graphics g, double x, double y, double r, Color c)
        {
            using (Pen p = getPen(c, 1f)) DrawOutlineCircle(g, x, y, r, p);
        }
        public void DrawFilledCircle(Graphics g, double x, double y, double r, Color c)
        {
            using (Brush b = new SolidBrush(c)) g.FillEllipse(b, (float)(x - r), (float)(y - r), (float)(2 * r), (float)(2 * r));
        }
        public void DrawGradientCircle(Graphics g, double x, double y, double r, Color c1, Color c2)
        {
            if (r <= 0) return;
            using (GraphicsPath gp = new GraphicsPath())
            {
                gp.AddEllipse((float)(x - r), (float)(y - r), (float)(2 * r), (float)(2 * r));
                using (PathGradientBrush b = new PathGradientBrush(gp) { CenterColor = c1, SurroundColors = new[] { c2 } })
                    g.FillPath(b, gp);
            }
        }

        readonly Dictionary<string, Font> _fonts = new Dictionary<string, Font>();
        /// <summary>A font whose em height is size points, in object units (world units of g).</summary>
        public Font GetFont(Graphics g, FontFamily family, FontStyle style, float size)
        {
            float em = Math.Max(size * 10f, 0.1f);
            string key = family.Name + "|" + (int)style + "|" + em;
            lock (_fonts)
            {
                if (!_fonts.TryGetValue(key, out Font f))
                {
                    FontStyle st = style;
                    if (!family.IsStyleAvailable(st)) st = FontStyle.Regular;
                    f = new Font(family, em, st, GraphicsUnit.World);
                    _fonts[key] = f;
                }
                return f;
            }
        }

        public static bool PointInPolygon(Point3d[] pts, double x, double y)
        {
            if (pts == null || pts.Length < 3) return false;
            bool inside = false;
            for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
            {
                if (((pts[i].y > y) != (pts[j].y > y)) &&
                    (x < (pts[j].x - pts[i].x) * (y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x))
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>True when (x, y) lies within delta of a segment of the polyline.</summary>
        public static bool PointNearLine(Point3d[] pts, double delta, double x, double y)
        {
            if (pts == null) return false;
            for (int i = 0; i + 1 < pts.Length; i++)
            {
                double ax = pts[i].x, ay = pts[i].y, bx = pts[i + 1].x, by = pts[i + 1].y;
                double dx = bx - ax, dy = by - ay, l2 = dx * dx + dy * dy;
                double t = l2 > 0 ? Math.Max(0, Math.Min(1, ((x - ax) * dx + (y - ay) * dy) / l2)) : 0;
                double px = ax + t * dx - x, py = ay + t * dy - y;
                if (px * px + py * py <= delta * delta) return true;
            }
            return false;
        }
        #endregion
    }
}
