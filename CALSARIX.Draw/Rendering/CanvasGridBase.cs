/*
 * Provides snap-to-grid and background grid drawing for a molecule drawing canvas. The base class
 * holds the grid settings: size, origin, paint style, line colours, width and dash style. It also
 * implements snapping by deferring to each subclass's GetNearestGridPoint. Each subclass
 * constructor calls ResetCenter, which takes the origin from the owning MoleculeRenderer and, by
 * default, the grid size from its standard bond length. When painting, the code derives the
 * visible index range from the owner's ObjectRectangle and draws through the owner's DrawLine or
 * DrawString in object coordinates, between SetSmoothMode and RestoreSmoothMode.
 */
using System;
using System.Drawing;
using CALSARIX.Draw.Utils;
using System.Drawing.Drawing2D;

namespace CALSARIX.Draw.Rendering {
    public abstract class CanvasGridBase {
        protected MoleculeRenderer _owner = null;
        private double _gridSize = 0d;
        private PaintStyle _paintStyle = PaintStyle.Lines;
        private bool _snap2grid = false;
        private bool _useStdBondLength = true;
        private Color _gridLineColor = Color.LightGray;
        private Color _gridLineColor2 = Color.Gray;
        private DashStyle _gridLineStyle;
        private float _gridLineWidth = 1f;
        private Point3d _gridOrigin;
        /// <summary>
        /// Fraction of GridSize within which SnapPoint pulls a point onto a node; with GridSize 30
        /// that radius is 9.99.
        /// </summary>
        protected double _koeff2snap = .333;

        public enum PaintStyle {
            Lines,
            Points
        }
        public CanvasGridBase(MoleculeRenderer mr) {
            this._owner = mr;
        }
        public bool UseStdBondLength {
            get {
                return this._useStdBondLength;
            }
            set {
                this._useStdBondLength = value;
            }
        }
        public double GridSize {
            get {
                return this._gridSize;
            }
            set {
                this._gridSize = value;
            }
        }
        public PaintStyle GridPaintStyle {
            get {
                return this._paintStyle;
            }
            set {
                this._paintStyle = value;
            }
        }
        public bool Snap2Grid {
            get {
                return this._snap2grid;
            }
            set {
                this._snap2grid = value;
            }
        }
        public Color GridLineColor {
            get {
                return this._gridLineColor;
            }
            set {
                this._gridLineColor = value;
            }
        }
        public Color GridLineColor2 {
            get {
                return this._gridLineColor2;
            }
            set {
                this._gridLineColor2 = value;
            }
        }
        public float GridLineWidth {
            get {
                return this._gridLineWidth;
            }
            set {
                this._gridLineWidth = value;
            }
        }
        public Point3d GridOrigin {
            get {
                return this._gridOrigin;
            }
            set {
                this._gridOrigin = value;
            }
        }
        public DashStyle GridLineStyle {
            get {
                return this._gridLineStyle;
            }
            set {
                this._gridLineStyle = value;
            }
        }
        /// <summary>
        /// True when pt lies within half a grid cell of GridOrigin, e.g. closer than 15 units when
        /// GridSize is 30.
        /// </summary>
        public bool CloseToOrigin(PointF pt) {
            return GridOrigin.Distance(pt.X, pt.Y) < GridSize / 2;
        }
        /// <summary>
        /// Returns pt unchanged when snapping is off or when the nearest node lies at least
        /// GridSize * _koeff2snap away in the XY plane. With GridSize 30, a node 8 units away is
        /// returned, while one 12 units away leaves pt as is.
        /// </summary>
        public Point3d SnapPoint(Point3d pt) {
            if (!_snap2grid)
                return pt;
            Point3d r = GetNearestGridPoint(pt);
            if (r.DistanceXY(pt) < GridSize * _koeff2snap)
                return r;
            return pt ;
        }
        public abstract void paint(Graphics g);
        public abstract Point3d GetNearestGridPoint(Point3d pt);
        /// <summary>
        /// Only assigns an origin when none is set, so an existing GridOrigin survives a reset. It
        /// reads _owner, so it must run after the base constructor has stored the renderer.
        /// GridSize is only overwritten from preferences while UseStdBondLength is true.
        /// </summary>
        public void ResetCenter() {
            _gridOrigin = _gridOrigin == null ? new Point3d(_owner.XOriginObj, _owner.YOriginObj) : _gridOrigin;
            if (_useStdBondLength)
                _gridSize = _owner.Preferences.StandardBondLength;
        }
    }//CanvasGridBase

    public class CanvasSquareGrid : CanvasGridBase {
        public CanvasSquareGrid(MoleculeRenderer r)
            : base(r) {
            ResetCenter();
        }

        public override Point3d GetNearestGridPoint(Point3d pt) {
            // Rounds the offset in cells, sending ties to the even index: 1.5 cells gives 2 and
            // 2.5 cells also gives 2.
            int r1 = (int)Math.Round((pt.x - GridOrigin.x) / GridSize, MidpointRounding.ToEven);
            int r2 = (int)Math.Round((pt.y - GridOrigin.y) / GridSize, MidpointRounding.ToEven);
            return new Point3d(GridOrigin.x + r1 * GridSize, GridOrigin.y + r2 * GridSize);
        }

        public override void paint(Graphics g) {
            // Pen widths are multiplied by the owner's ControlScale over ControlZoom. The second
            // pen is three times wider and marks the two lines through the origin (index 0).
            double scale = _owner.MatrixHelper.ControlScale/_owner.MatrixHelper.ControlZoom;
            Pen pen = new Pen(GridLineColor, (float)(GridLineWidth * scale ));
            Pen pen2 = new Pen(GridLineColor2, (float)(GridLineWidth * scale * 3));

            _owner.SetSmoothMode(g);

            if (GridLineStyle != DashStyle.Solid)
                pen.DashPattern = CanvasObject.GetDefaultDashPatternf(GridLineStyle, 1f);

            // Truncates each rectangle edge to a cell index, then pads by one on each side so
            // partly visible rows and columns are drawn. For example, Top -45 with origin 0 and
            // GridSize 30 gives (int)-1.5 = -1, then -2. The loops stop before ir1 and iC1.
            int ir0 = (int)((_owner.MatrixHelper.ObjectRectangle.Top - GridOrigin.y) / GridSize) - 1;
            int ir1 = (int)((_owner.MatrixHelper.ObjectRectangle.Bottom - GridOrigin.y) / GridSize) + 1;
            int iC0 = (int)((_owner.MatrixHelper.ObjectRectangle.Left - GridOrigin.x) / GridSize) - 1;
            int iC1 = (int)((_owner.MatrixHelper.ObjectRectangle.Right - GridOrigin.x) / GridSize) + 1;

            // One two-point array is reused for every segment and overwritten before each DrawLine
            // call.
            Point3d[] pta = new Point3d[] { new Point3d(), new Point3d() };

            // Horizontal lines span the full rectangle width, one per row index; vertical lines
            // follow with the full height.
            if (GridPaintStyle == PaintStyle.Lines) {
                pta[0].x = _owner.MatrixHelper.ObjectRectangle.Left;
                pta[1].x = _owner.MatrixHelper.ObjectRectangle.Right;

                for (int i = ir0; i < ir1; i++) {
                    pta[0].y = pta[1].y = GridOrigin.y + i * GridSize;
                    _owner.DrawLine(g, pta, 2, (i == 0) ? pen2 : pen, null);
                }

                pta[0].y = _owner.MatrixHelper.ObjectRectangle.Top;
                pta[1].y = _owner.MatrixHelper.ObjectRectangle.Bottom;

                for (int i = iC0; i < iC1; i++) {
                    pta[0].x = pta[1].x = GridOrigin.x + i * GridSize;
                    _owner.DrawLine(g, pta, 2, (i == 0) ? pen2 : pen, null);
                } 
            }
            else {
                // In point style each node is drawn as a small cross whose arms reach 1% of
                // GridSize either side, e.g. 0.3 units when GridSize is 30.
                double ds = GridSize * .01;

                for (int i = ir0; i < ir1; i++)
                    for (int j = iC0; j < iC1; j++) {
                        pta[0].x = (GridOrigin.x + j * GridSize) - ds;
                        pta[1].y = pta[0].y = (GridOrigin.y + i * GridSize);
                        pta[1].x = (GridOrigin.x + j * GridSize) + ds;
                        _owner.DrawLine(g, pta, 2, pen, null);
                        pta[1].x = pta[0].x = (GridOrigin.x + j * GridSize);
                        pta[0].y = (GridOrigin.y + i * GridSize) - ds;
                        pta[1].y = (GridOrigin.y + i * GridSize) + ds;
                        _owner.DrawLine(g, pta, 2, pen, null);
                    }
            }
            // Smoothing is restored and both pens, created anew on each paint, are disposed.
            _owner.RestoreSmoothMode(g);
            pen2.Dispose();
            pen.Dispose();
        }
    }
    public class CanvasBetaGrid : CanvasGridBase {
        public CanvasBetaGrid(MoleculeRenderer r)
            : base(r) {
            ResetCenter();
        }

        /// <summary>
        /// Same square-lattice rounding as CanvasSquareGrid, ties going to the even index.
        /// </summary>
        public override Point3d GetNearestGridPoint(Point3d pt) {
            int r1 = (int)Math.Round((pt.x - GridOrigin.x) / GridSize, MidpointRounding.ToEven);
            int r2 = (int)Math.Round((pt.y - GridOrigin.y) / GridSize, MidpointRounding.ToEven);
            return new Point3d(GridOrigin.x + r1 * GridSize, GridOrigin.y + r2 * GridSize);
        }
        /// <summary>
        /// Instead of lines, draws the text "Demo" in a 32-point generic sans-serif font in gray at
        /// each node of the visible range. Each label is shifted left by 1% of GridSize.
        /// </summary>
        public override void paint(Graphics g) {
            Font f1 = new Font(FontFamily.GenericSansSerif, 32);

            _owner.SetSmoothMode(g);
            int ir0 = (int)((_owner.MatrixHelper.ObjectRectangle.Top - GridOrigin.y) / GridSize) - 1;
            int ir1 = (int)((_owner.MatrixHelper.ObjectRectangle.Bottom - GridOrigin.y) / GridSize) + 1;
            int iC0 = (int)((_owner.MatrixHelper.ObjectRectangle.Left - GridOrigin.x) / GridSize) - 1;
            int iC1 = (int)((_owner.MatrixHelper.ObjectRectangle.Right - GridOrigin.x) / GridSize) + 1;
            Point3d[] pta = new Point3d[] { new Point3d(), new Point3d() };
            double ds = GridSize * .01;

            for (int i = ir0; i < ir1; i++)
                for (int j = iC0; j < iC1; j++) {
                    pta[0].x = (GridOrigin.x + j * GridSize) - ds;
                    pta[1].y = pta[0].y = (GridOrigin.y + i * GridSize);
                    _owner.DrawString(g, "Demo", pta[0].x, pta[0].y, Color.Gray, f1);
                }
            _owner.RestoreSmoothMode(g);
            f1.Dispose();
        }
    }
    public class CanvasHexGrid : CanvasGridBase {
        /// <summary>
        /// Rows are GridSize * (1 + sin30) = 1.5 * GridSize apart and row nodes 2 * GridSize *
        /// cos30 (about 1.732 * GridSize) apart. Odd rows are shifted by half that spacing.
        /// </summary>
        private static double _cos30 = Math.Cos(Math.PI / 6d);
        private static double _sin30 = Math.Sin(Math.PI / 6d);
        
        public CanvasHexGrid(MoleculeRenderer r)
            : base(r) {
            ResetCenter();
        }

        public override Point3d GetNearestGridPoint(Point3d pt) {
            // First finds the nearest row node r by rounding the row, then the column with the
            // odd-row shift removed. In C# a negative odd r1 gives r1 % 2 == -1, so it still
            // counts as odd. With GridSize 10, the point (9, 14) gives r1 = round(0.933) = 1 (odd)
            // and r2 = round((9 - 8.66) / 17.32) = 0, so r = (8.66, 15).
            int r1 = (int)Math.Round((pt.y - GridOrigin.y) / (GridSize * (_sin30 + 1)), MidpointRounding.ToEven);
            int r2 = (int)Math.Round((pt.x - GridOrigin.x - (r1 % 2 == 0 ? 0 : GridSize * _cos30)) / (2 * GridSize * _cos30), MidpointRounding.ToEven);
            Point3d r = new Point3d(GridOrigin.x + r2 * (2 * GridSize * _cos30) + (r1 % 2 == 0 ? 0 : GridSize * _cos30), 
                GridOrigin.y + r1 * (GridSize * (_sin30 + 1)));
            // Candidates around r: the ends of r's three arms (up-right, up-left, down by
            // GridSize), the two row nodes of the next row at half a column either side, and the
            // down-arm end of the node two rows above.
            Point3d[] selections = new Point3d[]{
                new Point3d(r.x + GridSize * _cos30, r.y - GridSize * _sin30),
                new Point3d(r.x - GridSize * _cos30, r.y - GridSize * _sin30),
                new Point3d(r.x, r.y + GridSize),
                new Point3d(r.x + GridSize * _cos30, r.y + GridSize * (_sin30 + 1)),
                new Point3d(r.x - GridSize * _cos30, r.y + GridSize * (_sin30 + 1)),
                new Point3d(r.x, r.y - 2 * GridSize)};

            // Squared distances keep the same ordering as distances without a square root. The
            // strict comparison keeps r, or the earlier candidate, on a tie.
            double td = r.Distancesq(pt);
            Point3d t = r;
            foreach(Point3d pt2 in selections){
                double td2 = pt2.Distancesq(pt);
                if (td > td2) {
                    td = td2; 
                    t = pt2;
                }
            }
            return t;
        }

        public override void paint(Graphics g) {
            double scale = _owner.MatrixHelper.ControlScale / _owner.MatrixHelper.ControlZoom;
            Pen pen = new Pen(GridLineColor, (float)(GridLineWidth * scale));

            _owner.SetSmoothMode(g);
            if (GridLineStyle != DashStyle.Solid) {
                pen.DashPattern = CanvasObject.GetDefaultDashPatternf(GridLineStyle, 1f);
            }
            // Index bounds are padded by one before and two after, since each node's arms reach
            // beyond its own row and column.
            int ir0 = (int)((_owner.MatrixHelper.ObjectRectangle.Top - GridOrigin.y) / (GridSize * (_sin30 + 1))) - 1;
            int ir1 = (int)((_owner.MatrixHelper.ObjectRectangle.Bottom - GridOrigin.y) / (GridSize * (_sin30 + 1))) + 2;
            int iC0 = (int)((_owner.MatrixHelper.ObjectRectangle.Left - GridOrigin.x) / (2 * GridSize * _cos30)) - 1;
            int iC1 = (int)((_owner.MatrixHelper.ObjectRectangle.Right - GridOrigin.x) / (2 * GridSize * _cos30)) + 2;

            for (int i = ir0; i < ir1; i++)
                for (int j = iC0; j < iC1; j++) {
                    // Node position follows the same row and column formula as
                    // GetNearestGridPoint, including the half-column shift on odd rows.
                    Point3d pt = new Point3d(GridOrigin.x + j * (2 * GridSize * _cos30) + (i % 2 == 0 ? 0 : GridSize * _cos30), GridOrigin.y + i * GridSize * (_sin30 + 1));
                    paintElement(g, pt, pen);
                }
            _owner.RestoreSmoothMode(g);

            pen.Dispose();
        }
        /// <summary>
        /// Draws the three arms from p: up-right and up-left at 30 degrees, and straight down, each
        /// GridSize long. Repeated at every row node, these arms form the hexagon edges.
        /// </summary>
        void paintElement(Graphics g, Point3d p, Pen pen) {
            // In point style the arms shrink to 1% of their length, leaving only short stubs at p.
            double sf = GridPaintStyle == PaintStyle.Lines ? 1 : .01;
            Point3d[] pt = new Point3d[]{p, new Point3d()};
            pt[1].x = p.x + GridSize * _cos30 * sf;
            pt[1].y = p.y - GridSize * _sin30 * sf;
            _owner.DrawLine(g, pt, 2, pen, null);
            pt[1].x = p.x - GridSize * _cos30 * sf;
            pt[1].y = p.y - GridSize * _sin30 * sf;
            _owner.DrawLine(g, pt, 2, pen, null);
            pt[1].x = p.x;
            pt[1].y = p.y + GridSize * sf;
            _owner.DrawLine(g, pt, 2, pen, null);
            if (GridPaintStyle == PaintStyle.Points) {
                // Slot 0 gets a new point before Set is called on it, so the following writes go
                // to that point and not to the one passed in as p.
                pt[0] = new Point3d();
                pt[0].Set(p.x + GridSize * _cos30 * (1 - sf), p.y - GridSize * _sin30 * (1 - sf), 0);
                // Each segment covers the last 1% of an arm, marking the far vertex with a
                // matching stub so both kinds of hexagon vertex show a dot.
                pt[1].Set(p.x + GridSize * _cos30, p.y - GridSize * _sin30, 0);
                _owner.DrawLine(g, pt, 2, pen, null);

                pt[0].Set(p.x - GridSize * _cos30 * (1 - sf), p.y - GridSize * _sin30 * (1 - sf), 0);
                pt[1].Set(p.x - GridSize * _cos30, p.y - GridSize * _sin30, 0);
                _owner.DrawLine(g, pt, 2, pen, null);

                pt[0].Set(p.x, p.y + GridSize * (1 - sf), 0);
                pt[1].Set(p.x, p.y + GridSize, 0);
                _owner.DrawLine(g, pt, 2, pen, null);
            }
        }//paintElement

    }
}
