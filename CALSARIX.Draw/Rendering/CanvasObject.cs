/*
 * Provides the base for drawable canvas shapes. Each shape keeps its geometry as a Points array
 * plus an optional Outline polygon, together with fill, line and selection state. Bounds, point
 * hit tests and highlights use Outline when it exists and fall back to Points, while fill and
 * stroke use Points. Paint draws the shape, then its highlight, then its selection marks, all
 * through the Canvas returned by TheCanvas. Select creates marker objects, adds them to that
 * canvas and keeps them in selection so that Unselect can remove them. Static helpers compute
 * segment intersections and dash patterns scaled by line width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Rendering
{
    /*---------------------------------------------------------------*/
    /// <summary>CanvasObject is the base node for visualization in Draw</summary>
    /// <remarks>
    ///  Supports painting, highlighting, selection marks and hit testing.
    ///  The class ID for the canvasobject is "canvasobj".
    /// </remarks>
    //------------------------------------------------------------------
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class CanvasObject : CALSARIX.Draw.Nodes.CanvasObjectBase
    //==================================================================
    {
        private int _canvas_Layer;
        protected float OUTLINE_BORDER_PX = 10.0f;
        protected BoundingBox _boundingBox = new BoundingBox();
        /// <summary>
        /// When true, PaintObject and PaintObjectPath switch the canvas to smoothing mode around
        /// the fill and restore it afterwards.
        /// </summary>
        public bool smooth;
        private CALSARIX.Draw.Nodes.Node _renderedObject;
        private CALSARIX.Draw.Nodes.Node _realRenderedObject;

        /// <summary>
        /// Color.Empty means no fill, so PaintObject and PaintObjectPath skip the fill step. In the
        /// same way, an empty OutlineColor skips the stroke.
        /// </summary>
        public Color FillColor = Color.Empty;
        public Color OutlineColor = Color.Black;
        public BrushType FillBrushType = BrushType.Solid;
        public HatchStyle FillStyle;
        public DashStyle LineStyle;
        /// <summary>
        /// Stored in tenths of a point; see LineWidthInPoints. A value of zero or less makes the
        /// width come from the renderer's preferences.
        /// </summary>
        public int LineWidth = 1;
        public bool Visible = true;
        public bool Selected;
        public bool Highlighted;
        private bool _selectable = true;
        /// <summary>
        /// One of the SELECTMARK_ constants. Select reads it to decide which marker objects to
        /// create.
        /// </summary>
        public int SelectMarkStyle = SELECTMARK_POINTS;
        public bool DrawWhenPanning = true;
        private Canvas _theCanvas;
        /// <summary>
        /// Applied to the pen by PaintObject at the corners of the stroked polygon.
        /// </summary>
        internal LineJoin LineJoin = LineJoin.Bevel;
        public int[] child_ages = new int[2];

        public int CanvasLayer
        {
            get { return _canvas_Layer; }
            set { _canvas_Layer = value; }
        }

        /// <summary>
        /// Returns the cached box and rebuilds it only while it still reports an infinite bound.
        /// BBox, by contrast, rebuilds on every call.
        /// </summary>
        protected virtual BoundingBox boundingBox { get { if (_boundingBox.HasInfiniteBound) UpdateBoundingBox(); return _boundingBox; } }
        /// <summary>
        /// Always recomputes the box. It returns null when the box still has an infinite bound
        /// after recomputation, so callers must handle null.
        /// </summary>
        public virtual BoundingBox BBox { get { UpdateBoundingBox(); return _boundingBox.HasInfiniteBound ? null : boundingBox; } }

        public virtual Canvas TheCanvas
        {
            get
            {
                // An explicitly assigned canvas takes priority. Otherwise the renderer's
                // molRenderer is used, and null is returned when neither exists.
                Canvas result = _theCanvas;
                if ( result == null && renderer != null && renderer.molRenderer != null )
                    result = renderer.molRenderer;
                return result;
            }
            set { _theCanvas = value; }
        }

        public Node RenderedObject { get { return _renderedObject; } set { _renderedObject = value; } }
        public Node RealRenderedObject { get { return _realRenderedObject; } set { _realRenderedObject = value; } }

        public virtual bool Highlight
        {
            get { return Highlighted; }
            // Writes are ignored while the object is not Selectable, so Highlighted keeps its old
            // value.
            set { if (Selectable) Highlighted = value; }
        }

        public bool Selectable
        {
            get { return _selectable; }
            set { _selectable = value; }
        }

        public float LineWidthInPoints
        {
            get
            {
                // LineWidth counts tenths, so 15 reads as 1.5. The setter truncates: setting 0.25
                // stores 2, which reads back as 0.2. When LineWidth is zero or below, the
                // renderer's LineThickness preference is used if available, and 1 otherwise.
                if (LineWidth > 0)
                    return (LineWidth * 0.1f);
                else if (renderer != null && renderer.prefs != null)
                    return (float)renderer.prefs.LineThickness;
                return 1;
            }
            set { LineWidth = (int)(value * 10); }
        }

        /// <summary>
        /// Values for SelectMarkStyle. The aliases below map other names onto the points and
        /// rectangle styles.
        /// </summary>
        public const int SELECTMARK_CORNERS = 1;
        public const int SELECTMARK_POINTS = 2;
        public const int SELECTMARK_CENTER = 3;
        public const int SELECTMARK_RECTANGLE = 4;
        public const int SELECTMARK_EIGHTMARKS = 5;
        public const int SELECT_MARK_LINE = SELECTMARK_POINTS, SELECT_MARK_BOX = SELECTMARK_RECTANGLE;
        public static class SELECT_MARK_STYLE { public const int BOUNDING_RECTANGLE = SELECTMARK_RECTANGLE; }

        /// <summary>
        /// Type identifier passed to the base node. PROP_CANVASOBJ_TAGS names the vector property
        /// that holds the object's tags.
        /// </summary>
        public static NodeProperty OTYPE = NodeProperty.Create("canvasobj");
        static NodeProperty PROP_CANVASOBJ_TAGS = NodeProperty.Create("tags");

        internal bool Absolute;
        /// <summary>
        /// Vertices in canvas coordinates, treated as a closed polygon by painting and hit testing.
        /// When Outline is set, it replaces Points for bounds, point hit tests and highlights.
        /// </summary>
        public Point3d[] Points;
        public Point3d[] Outline;

        protected const float DEFAULT_OUTLINE_WIDTH = 100.0f;
        /// <summary>
        /// Size given to the selection markers created in Select.
        /// </summary>
        public static double RegionMarkSize { get { return (15.0); } }
        /// <summary>
        /// Marker objects added to the canvas by Select. Unselect removes them and sets this field
        /// back to null.
        /// </summary>
        public System.Collections.ArrayList selection;

        public ObjectRenderer renderer;
        protected CanvasObject()
            : base(OTYPE)
        { }

        public virtual bool IsRotateable()
        {
            return true;
        }

        public virtual void AddPoint(Point3d p)
        {
            AddPoint(p.x, p.y);
        }

        /// <summary>
        /// Grows the array by one slot per call and copies the old points each time. A null array
        /// starts with a single slot.
        /// </summary>
        public virtual void AddPoint(double x, double y)
        {
            if (this.Points == null)
                this.Points = new Point3d[1];
            else
            {
                Point3d[] tmp_array = new Point3d[this.Points.Length + 1];
                Array.Copy(this.Points, 0, tmp_array, 0, this.Points.Length);
                this.Points = tmp_array;
            }
            this.Points[this.Points.Length - 1] = new Point3d(x, y);
        }

        public virtual void AddOutlinePoint(Point3d p)
        {
            AddOutlinePoint(p.x, p.y);
        }

        /// <summary>
        /// Replaces Outline with the four corners of the points' bounding box, grown by a quarter
        /// of SkcWriter.MIN_OBJECT_DISTANCE. The corners are ordered left-bottom, right-bottom,
        /// right-top, left-top. Null or empty input leaves Outline unchanged.
        /// </summary>
        public void MakeOutline(Point3d[] pnts)
        {
            if (pnts == null || pnts.Length == 0) return;
            BoundingBox b = new BoundingBox();
            foreach (Point3d p in pnts)
                b.IncorporatePoint(p);
            b.Grow(SkcWriter.MIN_OBJECT_DISTANCE/4f);
            Outline = new Point3d[4];
            Outline[0] = new Point3d(b.Left, b.Bottom);
            Outline[1] = new Point3d(b.Right, b.Bottom);
            Outline[2] = new Point3d(b.Right, b.Top);
            Outline[3] = new Point3d(b.Left, b.Top);
        }

        /// <summary>
        /// Does nothing here. UpdateBoundingBox calls it whenever Outline is null, so a subclass
        /// can build an outline on demand.
        /// </summary>
        public virtual void MakeOutline() { }

        /// <summary>
        /// Uses the same one-slot growth as AddPoint, applied to Outline.
        /// </summary>
        public virtual void AddOutlinePoint(double x, double y)
        {
            if (Outline == null)
                Outline = new Point3d[1];
            else
            {
                Point3d[] tmp_array = new Point3d[Outline.Length + 1];
                Array.Copy(Outline, 0, tmp_array, 0, Outline.Length);
                Outline = tmp_array;
            }
            Outline[Outline.Length - 1] = new Point3d(x, y);
        }

        /// <summary>
        /// Rebuilds the cached box from Outline if present, otherwise from Points. When both are
        /// null, the box stays in its reset state.
        /// </summary>
        public virtual void UpdateBoundingBox()
        {
            if (Outline == null)
                MakeOutline();
            Point3d[] o = (Outline != null) ? Outline : Points;
            ResetBoundingBox();
            if (o == null) return;
            for (int i = 0; i < o.Length; ++i)
                _boundingBox.IncorporatePoint(o[i]);
        }

        public virtual void ResetBoundingBox()
        {
            _boundingBox.Reset();
        }

        /// <summary>
        /// A null BBox counts as a hit, so this coarse test never rules out an object without
        /// finite bounds. Otherwise the point must lie inside the box.
        /// </summary>
        public virtual bool BoundingBoxIntersects(double x, double y)
        {
            BoundingBox bbox = BBox;            // calls UpdateBoundingBox 
            bool result = false;
            if (bbox == null || bbox.Contains(x, y))
                result = true;
            return result;
        }

        /// <summary>
        /// Exact point-in-polygon test, using Outline in preference to Points.
        /// </summary>
        public virtual bool Intersects(double x, double y)
        {
            if (Outline != null)
                return Canvas.PointInPolygon(Outline, x, y);
            else
                return Canvas.PointInPolygon(Points, x, y);
        }

        /// <summary>
        /// Two polygons overlap if a vertex of either lies inside the other, or failing that, if
        /// any pair of edges crosses. The vertex and edge loops read Points on both objects, so
        /// both must have Points set, while the point tests go through Intersects(x, y) and may use
        /// Outline.
        /// </summary>
        public virtual bool Intersects(CanvasObject o)
        {
            int i, j;
            for (i = 0; i < Points.Length; i++)
            {
                if (o.Intersects(Points[i].x, Points[i].y))
                    return true;
            }
            for (i = 0; i < o.Points.Length; i++)
            {
                if (Intersects(o.Points[i].x, o.Points[i].y))
                    return true;
            }
            // also need to check intersecting lines for cases where the areas cross
            int nextpt;
            // Each index pairs with the next, and the last wraps to 0, so each polygon's closing
            // edge is included. The edge test catches crossings such as two bars forming a plus
            // sign, where no vertex lies inside the other.
            for (i = 0; i < Points.Length; i++)
            {
                nextpt = i + 1; if ((nextpt) == Points.Length) nextpt = 0;
                for (j = 0; j < o.Points.Length; j++)
                {
                    int onextpt;
                    onextpt = j + 1; if (onextpt == o.Points.Length) onextpt = 0;
                    if (lineIntersects(
                        Points[i].x, Points[i].y,
                        Points[nextpt].x, Points[nextpt].y,

                        o.Points[j].x, o.Points[j].y,
                        o.Points[onextpt].x, o.Points[onextpt].y) != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True only if every one of o's points lies inside this object. If o's Points is null the
        /// result is false; an empty Points array gives true because the loop never runs.
        /// </summary>
        public virtual bool Contains(CanvasObject o)
        {
            if (o.Points != null)
            {
                int i;
                for (i = 0; i < o.Points.Length; i++)
                {
                    if (!Intersects(o.Points[i].x, o.Points[i].y))
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests whether the centre of this object's bounding box falls inside o, and returns false
        /// when there is no finite box. It reads the cached boundingBox, so the result reflects the
        /// last recomputation.
        /// </summary>
        public virtual bool centerWithin(CanvasObject o)
        {
            bool result = false;
            if (!boundingBox.HasInfiniteBound)
            {
                double left = boundingBox.Left;
                double right = boundingBox.Right;
                double top = boundingBox.Top;
                double bottom = boundingBox.Bottom;
                double cx = 0.5 * (left + right);
                double cy = 0.5 * (top + bottom);
                result = o.Intersects(cx, cy);
            }
            return result;
        }

        /// <summary>
        /// Treats the inputs as segments AB and CD. d is the cross product of their directions; a
        /// value near zero means the segments are parallel or collinear, and null is returned. e
        /// and f are the positions along AB and CD where the lines meet; when both are within 0..1
        /// the segments touch, and A + e(B - A) is returned. Example: A(0,0), B(2,2), C(0,2),
        /// D(2,0) give d = -8 and e = f = 0.5, so the result is (1,1).
        /// </summary>
        public static double[] lineIntersects(double xa, double ya, double xb, double yb, double xc, double yc, double xd, double yd)
        {
            double d = (xb - xa) * (yd - yc) - (yb - ya) * (xd - xc);
            double e, f;
            if (Math.Abs(d) < .000001) return null;
            e = ((ya - yc) * (xd - xc) - (xa - xc) * (yd - yc)) / d;
            f = ((ya - yc) * (xb - xa) - (xa - xc) * (yb - ya)) / d;
            if ((e >= 0D && e <= 1D && f >= 0D && f <= 1D))
                return new double[] { xa + e * (xb - xa), ya + e * (yb - ya) };
            return null;
        }

        /// <summary>
        /// Dash and gap lengths expressed as multiples of the line width; the GetDefaultDashPattern
        /// methods scale them.
        /// </summary>
        private static double[] Dash = new double[] { 4.0, 4.0 };
        private static double[] DashDot = new double[] { 4.0, 2.0, 1.0, 2.0 };
        private static double[] DashDotDot = new double[] { 4.0, 2.0, 1.0, 2.0, 1.0, 2.0 };
        private static double[] Dot = new double[] { 1.0, 4.0 };

        /// <summary>
        /// Returns the shared static array itself, so it must not be modified. Styles other than
        /// these four, such as Solid, yield null.
        /// </summary>
        private static double[] GetDefaultDashPattern(DashStyle ds)
        {
            switch (ds)
            {
                case DashStyle.Dash:
                    return Dash;
                case DashStyle.DashDot:
                    return DashDot;
                case DashStyle.DashDotDot:
                    return DashDotDot;
                case DashStyle.Dot:
                    return Dot;
                default:
                    return null;
            }
        }

        public static double[] GetDefaultDashPattern(DashStyle Style, double Width)
        {
            double[] result = GetDefaultDashPattern(Style);
            if (result != null)
            {
                // Widths below 0.1 are raised to 0.1. The clone keeps the static arrays unchanged.
                // Example: Dash at width 2 gives {8, 8}.
                Width = Width < 0.1 ? 0.1 : Width;
                result = (double[])result.Clone();
                for (int i = 0; i < result.Length; i++)
                    result[i] *= Width;
            }
            return result;
        }

        public static float[] GetDefaultDashPatternf(DashStyle Style) { return GetDefaultDashPatternf(Style, 1f); }
        /// <summary>
        /// Float version for pens. It builds a new array with the same 0.1 minimum width; for
        /// example, DashDot at width 3 gives {12, 6, 3, 6}.
        /// </summary>
        public static float[] GetDefaultDashPatternf(DashStyle Style, float Width)
        {
            double[] dpd = GetDefaultDashPattern(Style);
            if (dpd != null)
            {
                Width = Width < 0.1f ? 0.1f : Width;
                float[] result = new float[dpd.Length];
                for (int i = 0; i < result.Length; i++)
                    result[i] = (float)(dpd[i] * Width);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Resets the cached box so it is not reported at the old position, then shifts Points and
        /// Outline in place.
        /// </summary>
        public override void Translate(double dx, double dy)
        {
            ResetBoundingBox();
            if (Points != null)
                for (int i = 0; i < Points.Length; i++)
                {
                    Points[i].x += dx;
                    Points[i].y += dy;
                }
            if (Outline != null)
                for (int i = 0; i < Outline.Length; i++)
                {
                    Outline[i].x += dx;
                    Outline[i].y += dy;
                }
        }

        public virtual void Transform() { }
        /*---------------------------------------------------------------*/
        /// <summary>Positions of the markers used for selection and resizing.</summary>
        //------------------------------------------------------------------
        public enum MarkerType
        {
            /// <summary>
            /// N, S, W and E are the single bits 1, 2, 4 and 8, and each corner is the OR of two of
            /// them: NW = 5, SW = 6, NE = 9, SE = 10. The MT_MASK_ values below test these bits;
            /// for example, MT_SE &amp; MT_MASK_E is non-zero.
            /// </summary>
            MT_POINT = 0,
            MT_N = 1,
            MT_S = 2,
            MT_W = 1 << 2,
            MT_NW = MT_N | MT_W,
            MT_SW = MT_S | MT_W,
            MT_E = 1 << 3,
            MT_NE = MT_N | MT_E,
            MT_SE = MT_S | MT_E,
            MT_CENTER = 11,
            NONE = -1, // "no marker", tested by the editor's lasso tool
        }

        public static int MT_MASK_N = 1;
        public static int MT_MASK_S = 2;
        public static int MT_MASK_W = 4;
        public static int MT_MASK_E = 8;

        /*---------------------------------------------------------------*/
        /// <summary>
        /// For selection and resizing, indicates a point, and how the point can pull.
        /// </summary>
        //------------------------------------------------------------------
        public virtual MarkerType getMarkerType4Point(int idx) { return MarkerType.MT_POINT; }

        /*---------------------------------------------------------------*/
        /// <summary>Called when the mouse picks the object while in a version
        ///  of draw in which the object knows how it is selected.</summary>
        //------------------------------------------------------------------
        public virtual void pick(int x, int y) { }

        /*---------------------------------------------------------------*/
        /// <summary>Does the item have the specified tag?</summary>
        /// <param name="s">desired tag</param>
        /// <returns> bool</returns>
        //------------------------------------------------------------------
        public virtual bool hasTag(object s)
        {
            if (VectorPropertyContainsItem(PROP_CANVASOBJ_TAGS, s))
                return true;
            return false;
        }

        /// <summary>
        /// Interns the string, the same way addTag does, before the lookup.
        /// </summary>
        public virtual bool hasTag(String s)
        {
            if (VectorPropertyContainsItem(PROP_CANVASOBJ_TAGS, String.Intern(s)))
                return true;
            return false;
        }

        public virtual bool HasTagLike(Object s) { return VectorPropertyContainsItemLike(PROP_CANVASOBJ_TAGS, s); }

        public virtual void AddTag(Object s) { AddItemToVectorProperty(PROP_CANVASOBJ_TAGS, s); }
        public virtual void addTag(String s) { AddItemToVectorProperty(PROP_CANVASOBJ_TAGS, String.Intern(s)); }

        /// <summary>
        /// Saves the current clip and, when a ChemGraphicsObject has crop coordinates, narrows the
        /// clip to them. It then draws the object, its highlight and its selection in that order,
        /// so later layers sit on top. The original clip is restored only when a crop was applied.
        /// </summary>
        public virtual void Paint(Graphics g)
        {
            Region iRegion = g.Clip;
            RectangleF cropRect = RectangleF.Empty;
            TheCanvas.SetSmoothMode(g);
            if (RenderedObject is ChemGraphicsObject)
            {
                ChemGraphicsObject chemObj = RenderedObject as ChemGraphicsObject;
                if (chemObj.CropCoords != null)
                {
                    ChemGraphicsObject.SkRect cropCoords = chemObj.CropCoords;
                    // The crop coordinates are edges, so width and height are the differences
                    // right minus left and bottom minus top.
                    cropRect = new RectangleF(cropCoords.leftx, cropCoords.topy,
                        cropCoords.rightx - cropCoords.leftx,
                        cropCoords.bottomy - cropCoords.topy);
                    g.SetClip(cropRect);
                }
            }
            if (TheCanvas != null)
            {
                if (Visible)
                    PaintObject(g, Color.Empty);
                if (Highlighted)
                    PaintHighlight(g, TheCanvas.HighlightColor);
                if (Selected)
                    PaintSelect(g, TheCanvas.SelectionColor);
            }
            if (cropRect != RectangleF.Empty)
                g.Clip = iRegion;
            TheCanvas.RestoreSmoothMode(g);
        }

        /// <summary>
        /// A non-empty shadowColor replaces both the fill and the outline color, so the same
        /// geometry can be drawn as a single-colored shadow. The fill is skipped when FillColor is
        /// empty and the stroke when OutlineColor is empty. Both steps draw Points.
        /// </summary>
        public virtual void PaintObject(Graphics g, Color shadowColor)
        {
            if (TheCanvas != null)
            {
                if (this.FillColor != Color.Empty)
                {
                    Color c = shadowColor != Color.Empty ? shadowColor : FillColor;
                    if (smooth) TheCanvas.SetSmoothMode(g);
                    // The finally block restores the smoothing mode even if drawing throws.
                    try
                    {
                        TheCanvas.DrawFilledPolygon(g, Points, Points.Length, c, FillBrushType, FillStyle);
                    }
                    finally
                    {
                        if (smooth) TheCanvas.RestoreSmoothMode(g);
                    }
                }
                if (this.OutlineColor != Color.Empty)
                {
                    Color c = shadowColor != Color.Empty ? shadowColor : OutlineColor;
                    Pen p = TheCanvas.getPen(c, this.LineWidthInPoints);
                    // Non-solid styles get the default pattern at factor 1; a GDI+ pen then scales
                    // dash lengths by its own width.
                    if (this.LineStyle != DashStyle.Solid)
                        p.DashPattern = GetDefaultDashPatternf(LineStyle, 1.0f);
                    p.LineJoin = this.LineJoin;
                    TheCanvas.DrawOutlinePolygon(g, this.Points, this.Points.Length, p);
                    p.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds the polygon from Points into the caller's path, which PaintObjectPath then fills
        /// and strokes.
        /// </summary>
        public virtual void PrepareObjectPath(GraphicsPath path)
        {
            if (TheCanvas != null)
                TheCanvas.PreparePolygonPath(path, Points, Points.Length);
        }

        /// <summary>
        /// Path counterpart of PaintObject. The fill always uses a solid brush, regardless of
        /// FillBrushType and FillStyle, and the stroke gets neither a dash pattern nor a line join.
        /// </summary>
        public virtual void PaintObjectPath(Graphics g, GraphicsPath path, Color shadowColor)
        {
            if (TheCanvas != null)
            {
                if (this.FillColor != Color.Empty)
                {
                    Color c = shadowColor != Color.Empty ? shadowColor : FillColor;
                    if (smooth) TheCanvas.SetSmoothMode(g);
                    try
                    {
                        Brush b = new SolidBrush(c);
                        TheCanvas.DrawPolygonPath(g, path, null, b);
                        b.Dispose();
                    }
                    finally
                    {
                        if (smooth) TheCanvas.RestoreSmoothMode(g);
                    }
                }
                if (this.OutlineColor != Color.Empty)
                {
                    Color c = shadowColor != Color.Empty ? shadowColor : OutlineColor;
                    Pen p = TheCanvas.getPen(c, this.LineWidthInPoints);
                    TheCanvas.DrawPolygonPath(g, path, p, null);
                    p.Dispose();
                }
            }
        }

        /// <summary>
        /// Draws a blue outline around Outline, or around Points when there is no Outline. Nothing
        /// is drawn when both are null.
        /// </summary>
        public virtual void PaintHighlight(Graphics g, Color highlightColor)
        {
            if (TheCanvas != null)
            {
                Pen p = new Pen(Color.Blue);
                if (Outline != null)
                    TheCanvas.DrawOutlinePolygon(g, Outline, Outline.Length, p);
                else if (Points != null)
                    TheCanvas.DrawOutlinePolygon(g, Points, Points.Length, p);
                p.Dispose();
            }
        }

        /// <summary>
        /// Uses the same shape choice as above, but the caller supplies the pen and keeps ownership
        /// of it; it is not disposed here.
        /// </summary>
        public virtual void PaintHighlight(Graphics g, Pen pen)
        {
            if (TheCanvas != null)
            {
                if (Outline != null)
                    TheCanvas.DrawOutlinePolygon(g, Outline, Outline.Length, pen);
                else if (Points != null)
                    TheCanvas.DrawOutlinePolygon(g, Points, Points.Length, pen);
            }
        }


        /// <summary>
        /// Draw the selection; the base class draws nothing.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="selectColor"></param>
        public virtual void PaintSelect(Graphics g, Color selectColor)
        {
        }

        /*---------------------------------------------------------------*/
        /// <summary>Mark up the object in some way so that it stands out visually.</summary>
        //------------------------------------------------------------------
        public virtual void Highlight2()
        {
            // Builds a separate, unselectable polygon over Points in the canvas's contrasting
            // color and adds it to the canvas. The polygon is tagged with "highlight" followed by
            // this object's string form. Points must be set.
            if (TheCanvas != null)
            {
                CanvasPolygon p = new CanvasPolygon(Color.Empty, TheCanvas.ContrastingColor);
                for (int i = 0; i < Points.Length; i++)
                    p.AddPoint(Points[i].x, Points[i].y);
                p.addTag("highlight" + this);
                p.Selectable = false;
                TheCanvas.Add(p, null);
            }
        }

        /*---------------------------------------------------------------*/
        /// <summary>Unmark the object.</summary>
        //------------------------------------------------------------------
        public virtual void Unhighlight2()
        {
            // Removes the overlays found by the canvas's tag lookup on "highlight", called with
            // its flag set to true.
            if (TheCanvas != null)
                TheCanvas.Remove(TheCanvas.ObjectsWithTag("highlight", true));
        }

        /*---------------------------------------------------------------*/
        /// <summary>Select the item in the current method of selection.</summary>
        //------------------------------------------------------------------
        public virtual void Select()
        {
            // Returns early if the object cannot be selected, is already selected or has no
            // canvas. On success, selection is rebuilt from scratch.
            if (!Selectable || Selected)
                return;
            if (TheCanvas == null)
                return;
            selection = new System.Collections.ArrayList();

            Canvas c = TheCanvas;
            CanvasRectangle s = null;
            double rms = CanvasObject.RegionMarkSize; // region mark size

            Selected = true;

            // Refreshes the box so that the rectangle style reads current bounds.
            UpdateBoundingBox();
            double left = boundingBox.Left, right = boundingBox.Right, top = boundingBox.Top, bottom = boundingBox.Bottom;
            switch (SelectMarkStyle)
            {
                // Creates one marker per point, each linked to its point index and placed one
                // layer above the object.
                case SELECTMARK_POINTS:
                    int ptc = Points == null ? 0 : Points.Length;
                    for (int i = 0; i < ptc; i++)
                    {
                        s = new CanvasRectangleMarker(
                                new CanvasRectangleMarker.MarkerInfo(this, i),
                                rms,
                                TheCanvas.ContrastingColor, Color.Empty);
                        s.CanvasLayer = CanvasLayer + 1;
                        s.Selectable = false;
                        selection.Add(s);
                    }
                    break;
                // Creates the four corner markers NW, NE, SE and SW. The eight-mark style adds N,
                // E, S and W to these.
                case SELECTMARK_CORNERS:
                    addCornerMarkersToSelection(selection, rms);
                    break;
                case SELECTMARK_EIGHTMARKS:
                    addCornerMarkersToSelection(selection, rms);
                    addSideMarkersToSelection(selection, rms);
                    break;
                // The remaining styles produce at most one mark: a centre marker or a box over the
                // bounds. Any other value produces none.
                default:
                    switch (SelectMarkStyle)
                    {
                        case SELECTMARK_CORNERS:
                            s = null;
                            break;
                        case SELECTMARK_CENTER:
                            s = new CanvasRectangleMarker(
                               new CanvasRectangleMarker.MarkerInfo(
                                   this, MarkerType.MT_CENTER),
                                 rms, TheCanvas.ContrastingColor, Color.Empty);
                            break;
                        case SELECTMARK_RECTANGLE:
                            Color rectColor = TheCanvas.ContrastingColor;
                            // An alpha of 64 out of 255 makes the box translucent. Layer -1 places
                            // it below the default layer 0.
                            rectColor = Color.FromArgb(64, rectColor.R, rectColor.G, rectColor.B);
                            s = new CanvasRectangle(left,
                                top,
                                right,
                                bottom,
                                rectColor, Color.Empty);
                            s.CanvasLayer = -1;
                            break;
                    }
                    if (s != null)
                    {
                        s.Selectable = false;
                        selection.Add(s);
                    }
                    break;
            }
            // Markers become visible only once added to the canvas. The canvas's selection table
            // is then told that this object is selected.
            foreach (CanvasObject o in selection)
                TheCanvas.Add(o, null);

            TheCanvas.selObjectsHash.CanvasObjectSelected(this);
        }

        private void addSideMarkersToSelection(System.Collections.ArrayList to, double regionMarkSize)
        {
            to.Add(new CanvasRectangleMarker(
                               new CanvasRectangleMarker.MarkerInfo(
                                   this, MarkerType.MT_N),
                                 regionMarkSize, TheCanvas.ContrastingColor, Color.Empty));
            to.Add(new CanvasRectangleMarker(
                   new CanvasRectangleMarker.MarkerInfo(
                       this, MarkerType.MT_E),
                     regionMarkSize, TheCanvas.ContrastingColor, Color.Empty));
            to.Add(new CanvasRectangleMarker(
                   new CanvasRectangleMarker.MarkerInfo(
                       this, MarkerType.MT_S),
                     regionMarkSize, TheCanvas.ContrastingColor, Color.Empty));
            to.Add(new CanvasRectangleMarker(
                   new CanvasRectangleMarker.MarkerInfo(
                       this, MarkerType.MT_W),
                     regionMarkSize, TheCanvas.ContrastingColor, Color.Empty));
        }

        private void addCornerMarkersToSelection(System.Collections.ArrayList to, double regionMarkSize)
        {
            to.Add(new CanvasRectangleMarker(
                               new CanvasRectangleMarker.MarkerInfo(
                                   this, MarkerType.MT_NW),
                                 regionMarkSize, TheCanvas.ContrastingColor, Color.Empty));
            to.Add(new CanvasRectangleMarker(
                   new CanvasRectangleMarker.MarkerInfo(
                       this, MarkerType.MT_NE),
                     regionMarkSize, TheCanvas.ContrastingColor, Color.Empty));
            to.Add(new CanvasRectangleMarker(
                   new CanvasRectangleMarker.MarkerInfo(
                       this, MarkerType.MT_SE),
                     regionMarkSize, TheCanvas.ContrastingColor, Color.Empty));
            to.Add(new CanvasRectangleMarker(
                   new CanvasRectangleMarker.MarkerInfo(
                       this, MarkerType.MT_SW),
                     regionMarkSize, TheCanvas.ContrastingColor, Color.Empty));
        }


        /*---------------------------------------------------------------*/
        /// <summary>Unselect the current object.</summary>
        //------------------------------------------------------------------
        public void Unselect()
        {
            // Acts only when selected: it removes the markers that Select added and then notifies
            // the selection table. TheCanvas must still be reachable at this point.
            if (Selected)
            {
                TheCanvas.Remove(selection);
                selection = null;
                Selected = false;
                TheCanvas.selObjectsHash.CanvasObjectUnselected(this);
            }
        }

        /*---------------------------------------------------------------*/
        /// <summary>Informs subclasses to recompute cached data.</summary>
        //------------------------------------------------------------------
        public virtual void UpdateCachedData() { }

        /*---------------------------------------------------------------*/
        /// <summary>
        /// Updates data, removes the canvasobject from the canvas,
        /// and finishes the destruction.
        /// </summary>
        //------------------------------------------------------------------
        public override void Destroy()
        {
            // The order matters. Highlight and selection marks are cleared while TheCanvas is
            // still reachable; then the object leaves the canvas before base destruction and
            // disposal.
            UpdateCachedData();
            Highlighted = false;
            Unselect();
            if (TheCanvas != null)
                TheCanvas.Remove(this);
            base.Destroy();
            Dispose();
        }

        /// <summary>
        /// Appends a one-line description. It starts with the type name; when a rendered node
        /// exists, it adds fragment and chemistry indices, text settings for text objects, box
        /// size, line and color settings, and points.
        /// </summary>
        internal virtual void AppendCanvasObjectToString(System.Text.StringBuilder sb)
        {
            sb.Append(this.GetType().Name);
            if (RenderedObject != null)
            {
                if (RenderedObject is ChemObject)
                {

                    ChemObject m = (RenderedObject as ChemObject);
                    if (m != null)
                    {
                        Fragment frag = m.GetParent(Fragment.OTYPE) as Fragment;
                        if (frag != null)
                        {
                            // The fragment index is the fragment's position among the molecule's
                            // fragments. The chemistry index is this node's position among the
                            // molecule's children with the same type name.
                            System.Collections.ArrayList frags = m.Molecule.GetChildrenOfType(Fragment.OTYPE);
                            if (frags != null)
                            {
                                int fragIdx = frags.IndexOf(frag);
                                sb.Append(" fragment: " + fragIdx);
                            }
                        }
                        sb.Append(" chemistry: " + m.PropertyName + " " + m.Molecule.GetChildrenOfType(m.TypeName).IndexOf(m));
                    }
                }
                if (RenderedObject is GraphicsSkText)
                {
                    GraphicsSkText sktext = (RenderedObject as GraphicsSkText);
                    if (sktext != null)
                    {
                        sb.Append(" Rtf_text: " + sktext.rtf_text);
                        sb.Append(" Formula_mode: " + sktext.formula_mode.ToString());
                        sb.Append(" Text_align_type: " + sktext.text_align_type);

                        sb.Append(" Fg_color: " + sktext.PenColor);
                        sb.Append(" Bg_color: " + sktext.FillColor);
                    }
                }
                sb.Append(" Width: " + (int)boundingBox.Width);
                sb.Append(" Height: " + (int)boundingBox.Height);
                sb.Append(" LineStyle: " + LineStyle);
                sb.Append(" LineWidth: " + LineWidth);
                sb.Append(" OutlineColor: " + OutlineColor);
                sb.Append(" FillColor: " + FillColor);

                if (this.Points != null)
                {
                    sb.Append(" Points: {");
                    int iCount = Points.Length;
                    for (int idx = 0; idx < iCount; idx++)
                    {
                        // Each point is written as the molecule centre minus the point, truncated
                        // to int, which requires renderer and its molRenderer. Example: centre
                        // (100, 50) and point (40, 20) give "60,30".
                        Point3d pt = Points[idx];
                        sb.Append((int)(renderer.molRenderer.Molecule.Center.x - pt.x) + "," +
                                  (int)(renderer.molRenderer.Molecule.Center.y - pt.y));
                        if (idx < iCount - 1)
                            sb.Append(";");
                    }
                    sb.Append("}");
                }
            }
        }

        /// <summary>
        /// Matches only the exact runtime type, so a node whose class derives from theType yields
        /// null. The typed getters below rely on this.
        /// </summary>
        public Node GetRenderedOfType(Type theType)
        {
            Node result = null;
            if (RenderedObject != null)
                if (RenderedObject.GetType().Equals(theType))
                    result = RenderedObject;
            return result;
        }

        public Atom GetRenderedAtom()
        {
            return GetRenderedOfType(typeof(Atom)) as Atom;
        }

        public Bond GetRenderedBond()
        {
            return GetRenderedOfType(typeof(Bond)) as Bond;
        }

        public Sgroup GetRenderedSgroup()
        {
            return GetRenderedOfType(typeof(Sgroup)) as Sgroup;
        }

        public Fragment GetRenderedFragment()
        {
            return GetRenderedOfType(typeof(Fragment)) as Fragment;
        }
    }
}
