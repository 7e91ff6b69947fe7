/*
 * Draws and hit-tests lines built from the polyline in Points. Optional extras are arrowheads at
 * either end, parallel equilibrium lines, wide block arrows, and cross or hash marks.
 * GetArrowHeads stores the arrow flags and sizes, calls MakeArrowHeads to build the head polygons
 * and the derived arrays (LineSegmentPoints, EquilibriumLinePnts1/2), and then calls MakeOutline
 * to rebuild the hit-test polygon. The derived arrays are taken from Points when MakeArrowHeads
 * runs. PaintObject chooses which of them to stroke, while BBox, Translate, Transform and the
 * TheCanvas setter keep the arrowhead polygons in step with the line.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Text;
using System.Collections;
using CALSARIX.Draw.Utils;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Foundation;
using System.Drawing;
using System.Collections.Generic;

#endregion

namespace CALSARIX.Draw.Rendering
{
	/// <summary>
	/// A generic line support
	/// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class GenericCanvasLine : CanvasObject {
		/// <summary>
		/// The dash pattern of the line
		/// </summary>
		public double[] DashPattern;

        /// <summary>
        /// Bit mask of the constants below; zero means a plain line. The Last bit builds
        /// FirstArrowHead at Points[0], and the First bit builds LastArrowHead at the final point,
        /// in both MakeArrowHeads and MakeBlockArrows.
        /// </summary>
        public int ArrowHeads;

		/// <summary>
		/// Each flag is a distinct power of two, so flags combine with bitwise or, and Both equals
		/// First|Last. For example, Block|Both is 19: a block arrow with heads at both ends.
		/// </summary>
		public const int First=1, Last=2, Both=3,Equilibrium=4,HalfArrow=8,Block=16,OpenBlock=32,HalfEquilibrium=64;

		/// <summary>
		/// Arrow sizes in object units. Half of ArrowWidth goes to each side of the shaft. The
		/// barbs sit ArrowLength from the tip, and the back notch sits at ArrowLength-ArrowBevel.
		/// ArrowShaftSpace is the gap between equilibrium lines or the width of a block shaft.
		/// FailedArrow selects cross marks (1) or hash marks (2).
		/// </summary>
		public double ArrowWidth,ArrowShaftSpace,ArrowLength,ArrowBevel,FailedArrow;

		internal bool ObjectSpace=true;

		/// <summary>
		/// For line segment drawing
		/// </summary>
		private Point3d[] LineSegmentPoints; 

		/// <summary>
		/// For equilibrium arrow heads
		/// </summary>
		private Point3d[] EquilibriumLinePnts1, EquilibriumLinePnts2; 

		/// <summary>
		/// Row i holds one two-point segment, [i,0] to [i,1]. PaintObject strokes these rows
		/// instead of Points only when ArrowHeads is 0 and LineSegmentPoints is null.
		/// </summary>
		public Point3d[,] CrossedSectionPoints;

		/// <summary>
		/// The Arrow Head
		/// </summary>
		protected CanvasPolygon FirstArrowHead, LastArrowHead;

		/// <summary>
		/// Union of the base box and both arrowhead boxes. Each head's box is refreshed first, so a
		/// head that has been moved is measured where it now is.
		/// </summary>
		public override BoundingBox BBox 
		{ 
			get 
			{ 
				BoundingBox a=new BoundingBox();
				a.IncorporateBoundingBox(base.BBox);
				if (FirstArrowHead!=null) 
				{
					FirstArrowHead.UpdateBoundingBox();
					a.IncorporateBoundingBox(FirstArrowHead.BBox);
				}
				if (LastArrowHead!=null) 
				{
					LastArrowHead.UpdateBoundingBox();
					a.IncorporateBoundingBox(LastArrowHead.BBox);
				}  
				return a; 
			} 
		}

		/// <summary>
		/// Adds LineSegmentPoints as well, because their ends can differ from Points once
		/// arrowheads pull them back. A horizontal line has zero height, so its box is grown by a
		/// few pixels converted to object units. Without a canvas the growth is 10.
		/// </summary>
		public override void UpdateBoundingBox() {
			base.UpdateBoundingBox ();
			if (LineSegmentPoints!=null) {
				foreach (var p in this.LineSegmentPoints) {
					_boundingBox.IncorporatePoint (p);
				}
			}
			// deal with null size bounding boxes (horizontal or vertical lines)
			if (_boundingBox.Width<0.000001 || _boundingBox.Height<0.000001) 
			{
				// grow bounding box by width of a few pixels
				double delta= TheCanvas!=null ? 720f/TheCanvas.activeDPI*Geometry.OUTLINE_BORDER_PX/4f : 10;
				_boundingBox.Grow(delta);
			}
		}

		/// <summary>
		/// Leaves Points unset. MakeOutline skips null Points, and getOutlineWidth replaces the
		/// missing segment length with infinity.
		/// </summary>
		protected GenericCanvasLine()
		{}

		/// <summary>
		/// Main constructor
		/// </summary>
		protected GenericCanvasLine(Color c, int penwidth, DashStyle penstyle) : this() {
			// Fill is set to the line colour so that arrowhead polygons, which take FillColor,
			// come out solid unless GetArrowHeads changes it.
			this.OutlineColor = c;
			this.FillColor = c;
			this.LineWidth = penwidth;
			this.LineStyle = penstyle;	
		}

		/// <summary>
		/// Constructor with x1et al
		/// </summary>
		protected GenericCanvasLine(	double x1,
										double y1,
										double x2,
										double y2,
										Color c, int penwidth, DashStyle penstyle) 
			: this(c, penwidth, penstyle) {
			// Points must be in place before MakeOutline, because getOutlineWidth reads the
			// distance from Points[0] to Points[1].
			Points = new Point3d[2];
			Points[0]=new Point3d(x1,y1);
			Points[1]=new Point3d(x2,y2);
			MakeOutline();
			this.ResetBoundingBox();
		}

		/// <summary>
		/// Constructor with Point3d
		/// </summary>
		protected GenericCanvasLine(Point3d[] pts, Color c, int penwidth, DashStyle penstyle)
		  : this(c, penwidth, penstyle) {
			// Builds a new Point3d from each caller point rather than keeping the caller's array.
			// With fewer than two points, MakeOutline leaves Outline unset.
			Points = new Point3d[pts.Length];
			for(int i=0; i<Points.Length; i++)
				Points[i]=new Point3d(pts[i]);
			MakeOutline();
			this.ResetBoundingBox();
		}

		/// <summary>
		/// Constructor with doubles array
		/// </summary>
		protected GenericCanvasLine(double[] pts, Color c, int penwidth , DashStyle penstyle) 
			: this(c, penwidth , penstyle) {
			// The input holds interleaved x,y pairs, and integer division drops an unpaired
			// trailing value. For example, {0,0,10,5,20} gives two points, (0,0) and (10,5).
			Points = new Point3d[pts.Length/2];
			for(int i=0; i<Points.Length; i++)
				Points[i] = new Point3d(pts[2*i], pts[2*i+1]);
			MakeOutline();
			this.ResetBoundingBox();
		}

		/// <summary>
		/// Constructor with doubles array and default Canvas attributes
		/// </summary>
		protected GenericCanvasLine(double[] pts, Color c) 
			: this(pts, c, 1, System.Drawing.Drawing2D.DashStyle.Solid) {
		}


		/// <summary>
		/// Returns a whether a given point is inside the (inflated) boundingbox of 
		/// this object
		/// </summary>
		/// <param name="x">x coordinate</param>
		/// <param name="y">y coordinate</param>
		/// <returns>bool</returns>		
		public override bool BoundingBoxIntersects(double x, double y) {
			// Uses the same inflation as the outline band, so clicks just beside a thin line still
			// register. A null box counts as a hit.
			BoundingBox bb=this.BBox;
			bool returnValue=false;

			double delta=getOutlineWidth();

			if ((bb==null) ||
				(x>=bb.Left-delta && x<=bb.Right+delta) && 
				(y>=bb.Bottom-delta && y<=bb.Top+delta)) {
				returnValue=true;
			}
			return returnValue;
		}
		
		/// <summary>
		/// Determines the width for the outline method dependent on arrowhead and line width
		/// </summary>
		/// <returns></returns>
		protected double getOutlineWidth() {
			// Half-width of the hit band: the smaller of one tenth of the first segment's length
			// and half of OUTLINE_BORDER_PX in object units; with no canvas this term is 0. For
			// example, a segment of length 100 and objectDistX of 8 give min(10,4)=4. With
			// ArrowWidth 20, Equilibrium and ArrowShaftSpace 6, the result is 4+3+10=17.
			double returnValue=Math.Min((this.Points!=null ? this.Points[0].Distance(this.Points[1]) : Double.PositiveInfinity)/10d,
										this.TheCanvas !=null ? this.TheCanvas.objectDistX(Geometry.OUTLINE_BORDER_PX)/2d : 0);
			if (this.ArrowHeads!=0) {
				if ((this.ArrowHeads & GenericCanvasLine.Equilibrium) !=0 ||
					(this.ArrowHeads & GenericCanvasLine.HalfEquilibrium) !=0) {
					returnValue += this.ArrowShaftSpace / 2d;
				}
				returnValue+=this.ArrowWidth / 2d;
			}
			return returnValue;
		}

		/// <summary>
		/// Transforms only the equilibrium arrays and the arrowheads, and needs TheCanvas whenever
		/// any of them exist. EquilibriumLinePnts2 is indexed by the length of
		/// EquilibriumLinePnts1, and MakeEquilibriunLines gives both arrays that length.
		/// </summary>
		public override void Transform()
		{
			if (this.EquilibriumLinePnts1!=null) 
			{
				for(int i=0; i<EquilibriumLinePnts1.Length;i++) 
				{
					this.TheCanvas.TransformPoint2d(this.EquilibriumLinePnts1[i]);
					this.TheCanvas.TransformPoint2d(this.EquilibriumLinePnts2[i]);
				}
			}
			if (this.FirstArrowHead!=null) 
				this.TheCanvas.TransformCanvasObject(this.FirstArrowHead);
			if (this.LastArrowHead!=null) 
				this.TheCanvas.TransformCanvasObject(this.LastArrowHead);
		}

		/// <summary>
		/// Moves the derived equilibrium points and heads by the same offset as the base points, so
		/// the arrow stays attached without a rebuild.
		/// </summary>
		public override void Translate(double dx, double dy)
		{
			base.Translate (dx, dy);
			if (this.EquilibriumLinePnts1!=null) {
				for(int i=0; i<this.EquilibriumLinePnts1.Length;i++) 
				{
					this.EquilibriumLinePnts1[i].Translate(dx,dy);
					this.EquilibriumLinePnts2[i].Translate(dx,dy);
				}
			}
			if (this.FirstArrowHead!=null) this.FirstArrowHead.Translate(dx,dy);
			if (this.LastArrowHead!=null) this.LastArrowHead.Translate(dx,dy);
		}

		/// <summary>
		/// Builds a closed polygon of 2n points around the polyline: Outline[i] lies on one side of
		/// Points[i] and Outline[2n-1-i] on the other, so walking the indexes goes out along one
		/// side and back along the other. For three points, indexes 0-2 run along one side and 3-5
		/// come back. The two ends are offset perpendicular to their segments by getOutlineWidth.
		/// </summary>
		public override void MakeOutline()
		{
			if(Points!=null && Points.Length>1) {
				Outline=new Point3d[Points.Length*2];
				Point3d p1=Points[0];
				Point3d p2=Points[1];
				Point3d p3;
				Point3d offset = Point3d.NormalToLine(p1.x, p1.y, p2.x, p2.y, this.getOutlineWidth());
				Outline[0]=new Point3d(	p1.x+offset.x,
					p1.y+offset.y);
				Outline[Outline.Length-1]=new Point3d(p1.x-offset.x, p1.y-offset.y);

				for(int i=1; i<Points.Length-1; i++) {
					p1=Points[i-1];
					p2=Points[i];
					p3=Points[i+1];
					offset=Point3d.NormalToLine(p1.x, p1.y, p2.x, p2.y, 1);
					offset.Add(Point3d.NormalToLine(p2.x, p2.y, p3.x, p3.y, 1));
					// Interior vertices are offset along the sum of the two adjoining unit
					// normals, scaled to one twentieth of the distance between their neighbours
					// and independent of getOutlineWidth. For (0,0),(10,0),(20,0), the middle
					// offset has length 20/20=1.
					offset.ScaleTo(p1.Distance(p3)/20);
					Outline[i]=new Point3d(p2.x+offset.x, p2.y+offset.y);
					Outline[Outline.Length-1-i]=new Point3d(p2.x-offset.x, p2.y-offset.y);
				}

				p1=Points[Points.Length-2];
				p2=Points[Points.Length-1];
				offset=Point3d.NormalToLine(p1.x, p1.y, p2.x, p2.y, this.getOutlineWidth());
				Outline[Points.Length-1]=new Point3d(   p2.x+offset.x,
					p2.y+offset.y);
				Outline[Points.Length]=new Point3d(p2.x-offset.x, p2.y-offset.y);
			}
		}

		/// <summary>
		/// Builds the outline on demand, then strokes every edge. When the loop ends, i equals
		/// Outline.Length-1, so the last DrawLine closes the polygon back to Outline[0].
		/// </summary>
		public override void PaintHighlight(Graphics g, Color highlightColor)
		{
			using (Pen pen=new Pen(highlightColor, 1f)) {
				if(Outline==null)
					MakeOutline();
				int i=0;
				for(i=0; i<Outline.Length-1; i++)
					g.DrawLine(pen, (float)Outline[i].x, (float)Outline[i].y,
						(float)Outline[i+1].x, (float)Outline[i+1].y);
				g.DrawLine(pen, (float)Outline[i].x, (float)Outline[i].y,
					(float)Outline[0].x, (float)Outline[0].y);
			}
		}

		public override Canvas TheCanvas
		{
			get { return base.TheCanvas; }

			// The outline width depends on the canvas through objectDistX, so the outline is
			// rebuilt here, and the heads get the same canvas so they paint and transform with it.
			set {
				base.TheCanvas=value;
				if (this.FirstArrowHead!=null) this.FirstArrowHead.TheCanvas=this.TheCanvas;
				if (this.LastArrowHead!=null) this.LastArrowHead.TheCanvas=this.TheCanvas;
				this.MakeOutline();
			}
		}

		/// <summary>
		/// Render the object.  This should only be called from the Canvas class
		/// </summary>
		public override void PaintObject(Graphics g, Color shadowColor) 
		{
			// A non-empty shadow colour replaces the outline colour and is also passed to the
			// arrowheads.
			Color useThisColor= shadowColor!=Color.Empty ? shadowColor : this.OutlineColor;
			TheCanvas.SetSmoothMode(g);
			// The pen is disposed at the end of this method, so it must not be used after
			// painting.
			Pen pen=TheCanvas.getPen(useThisColor, LineWidthInPoints);
			pen.StartCap=LineCap.Round;
			pen.LineJoin=LineJoin.Round;
			pen.EndCap=LineCap.Round;
			// A non-solid LineStyle takes precedence over the custom DashPattern, which applies
			// only to solid lines after conversion from double to float.
			if(this.LineStyle!=DashStyle.Solid)	
				pen.DashPattern=CanvasObject.GetDefaultDashPatternf(this.LineStyle, 1.0f);
			else if(DashPattern!=null) {
				float[] dashPattern=new float[this.DashPattern.Length];
				for(int i=0; i<dashPattern.Length; i++)
					dashPattern[i]=(float)DashPattern[i];

				pen.DashPattern=dashPattern;
			}
			
			// Drawing precedence: Equilibrium gives two parallel lines. Next come
			// LineSegmentPoints, set by plain arrowheads and one-sided open blocks. Only when
			// ArrowHeads is 0 does the method stroke CrossedSectionPoints or Points. Block
			// polygons that are not stored in FirstArrowHead are not drawn here.
			if ((ArrowHeads & Equilibrium)!=0) 
			{
				TheCanvas.DrawLine(g, EquilibriumLinePnts1, EquilibriumLinePnts1.Length, pen,null);
				TheCanvas.DrawLine(g, EquilibriumLinePnts2, EquilibriumLinePnts2.Length, pen,null);
			} 
			else if (LineSegmentPoints!=null) 
			{
				TheCanvas.DrawLine(g, LineSegmentPoints, LineSegmentPoints.Length, pen);
			}
			else if (ArrowHeads==0) 
			{
				if(CrossedSectionPoints!=null) {
					for (int i=0;i<CrossedSectionPoints.GetLength(0);i++) {
						Point3d[] pnts=new Point3d[2];
						pnts[0]=CrossedSectionPoints[i,0];
						pnts[1]=CrossedSectionPoints[i,1];
						TheCanvas.DrawLine(g, pnts, 2, pen,null);					
					}
				} else {
					TheCanvas.DrawLine(g, Points, Points.Length, pen);
				}
			}
			// Heads are painted after the shaft so they sit on top of it.
			if (FirstArrowHead!=null) FirstArrowHead.PaintObject(g, shadowColor);
			if (LastArrowHead!=null) LastArrowHead.PaintObject(g, shadowColor);
            pen.Dispose();
            TheCanvas.RestoreSmoothMode(g);
		}

		/// <summary>
		/// Uses the outline polygon when one exists. Otherwise it accepts points within a tenth of
		/// an inch in object units of the polyline, or of either equilibrium line.
		/// </summary>
		public override bool Intersects(double x, double y) 
		{
			if (Outline!=null) 
				return Canvas.PointInPolygon(Outline, x, y);
			else 
			{
				double delta=Canvas.OBJECTUNITSPERINCH*(0.1);
				if (EquilibriumLinePnts1!=null) 
					return Canvas.PointNearLine(EquilibriumLinePnts1, delta, x, y) || Canvas.PointNearLine(EquilibriumLinePnts2, delta, x, y);
				return Canvas.PointNearLine(Points, delta, x, y);
			}
		}

		/// <summary>
		/// Build an object for rendering an arrow
		/// </summary>
		/// <param name="whichArrowHeads">
		///  first (1): put an arrowhead at the end of the object
		///  last  (2): put an arrowhead at the start of the object
		///  both  (3): put an arrowhead at both ends of the object
		/// </param>
		/// <param name="fill">Whether the arrow head shoud be filled with its OutlineColor</param> 
		/// <param name="width">The arrow head width in object units</param>
		/// <param name="length">The arrow head length in object units</param>
		/// <param name="bevel">The arrow back bevel in object units</param>
		/// <returns>The path to the arrow object</returns>
		public virtual List<CanvasObject> GetArrowHeads(int whichArrowHeads, bool fill, double width, double length, double bevel, double shaft) 
		{
			// Sizes are stored before MakeArrowHeads, which reads them, and MakeOutline runs after
			// it because getOutlineWidth reads ArrowWidth and ArrowShaftSpace. With fill true,
			// only OpenBlock copies the outline colour into the fill; other flags keep the current
			// FillColor. With fill false, FillColor becomes Color.Empty.
			this.ArrowHeads = whichArrowHeads;
			if (fill) 
			{
				if ((ArrowHeads & OpenBlock)!=0)
					this.FillColor=this.OutlineColor;
			}
			else 
				this.FillColor=Color.Empty;
			this.ArrowWidth = width;
			this.ArrowLength = length;
			this.ArrowBevel = bevel;
			this.ArrowShaftSpace = shaft;
			List<CanvasObject> toReturn=this.MakeArrowHeads();
			this.MakeOutline();
			return toReturn;
		}

		/// <summary>
		/// Build an object to denote failure arrow
		/// </summary>
		public virtual List<CanvasObject> GetFailedArrows(double farrow) {
			// Values other than 1 or 2 add no marks. If an exception is raised while building the
			// marks, the list is returned empty; if one is raised in MakeOutline, the marks
			// already added are still returned.
			this.FailedArrow = farrow;
			List<CanvasObject> toReturn=new List<CanvasObject>();
			try {
				if (FailedArrow>0) 
				{
					if (FailedArrow==1)
						toReturn.AddRange(this.MakeCrossLines());
					else if (FailedArrow==2)
						toReturn.AddRange(this.MakeHashLines());	
				}
				
				this.MakeOutline();
			} catch {}
			return toReturn;
		}

		/// <summary>
		/// Places two parallel marks about the midpoint of the first segment, offset by (+10,+10)
		/// and (-10,-10). Both are rotated by the same angle from the segment direction. With crr
		/// 60, each mark is 180 units long.
		/// </summary>
		protected virtual List<CanvasObject> MakeHashLines() {
			List<CanvasObject> toReturn=new List<CanvasObject>();
			try {
				double crr =60;
				//First
				Point3d center=Point3d.Mid(Points[0], Points[1]);
				Point3d v=Point3d.UnitVector(Points[1].x, Points[1].y,Points[0].x, Points[0].y);
				Point3d p=new Point3d(center.x+(10), center.y+(10));
				
				double rads=Math.Atan(crr*1.8);
				v.RotateAroundOrigin((-rads)-7);
				this.AddPairLine(toReturn,crr,v,p);

				//Now the other one
				center=Point3d.Mid(Points[0], Points[1]);
				v=Point3d.UnitVector(Points[1].x, Points[1].y,Points[0].x, Points[0].y);
				p=new Point3d(center.x-(10), center.y-(10));
				
				rads=Math.Atan(crr*1.8);
				v.RotateAroundOrigin((-rads)-7);
				this.AddPairLine(toReturn,crr,v,p);
				
			} catch (Exception err) {
				throw err;
			}
			return toReturn;
		}

		/// <summary>
		/// Adds one black line centred on p and perpendicular to dir, using (dir.y,-dir.x), with
		/// half-length 1.5*crr. For example, crr 60, dir (1,0) and p (0,0) give a line from (0,-90)
		/// to (0,90). It goes on ATOM_LAYER and cannot be selected.
		/// </summary>
		protected virtual void AddPairLine(List<CanvasObject> toReturn, double crr, Point3d dir,  Point3d p) {

			CanvasLine line=new CanvasLine(p.x + (dir.y * crr *1.5),
				p.y - (dir.x* crr*1.5),
				p.x - (dir.y* crr*1.5),
				p.y+(dir.x* crr*1.5),Color.Black);
			line.CanvasLayer=MoleculeRenderer.ATOM_LAYER;
			line.Selectable=false;
			toReturn.Add(line);
		}

		/// <summary>
		/// Draws two lines through one anchor, rotated by +(rads+7) and -(rads+7), so they cross as
		/// an X. The anchor depends on the point count: with 10 points it is Points[1] raised by
		/// 25, with direction from Points[8]/[9]; with 7 points it is Points[6], with direction
		/// from Points[4]/[5]; otherwise it is the midpoint of the first segment.
		/// </summary>
		protected virtual List<CanvasObject> MakeCrossLines() {
			List<CanvasObject> toReturn=new List<CanvasObject>();
			try {
				double crr =60;
				//First
				Point3d center=null;
				Point3d v=null;
				Point3d p=null;

				if (this.Points.Length==10) {
					center=this.Points[1];
					v=Point3d.UnitVector(Points[9].x, Points[9].y,Points[8].x, Points[8].y);
					p=new Point3d(center.x, center.y+(25));
				} else if (this.Points.Length==7) {
					center=this.Points[6];
					v=Point3d.UnitVector(Points[5].x, Points[5].y,Points[4].x, Points[4].y);
					p=new Point3d(center.x, center.y);
				} else {
					center=Point3d.Mid(Points[0], Points[1]);
					v=Point3d.UnitVector(Points[1].x, Points[1].y,Points[0].x, Points[0].y);
					p=new Point3d(center.x, center.y);
				}
				
				double rads=Math.Atan(crr*1.8);
				v.RotateAroundOrigin(rads+7);
				this.AddPairLine(toReturn,crr,v,p);

				// The anchor and vector are rebuilt, so the second rotation starts from the
				// unrotated direction.
				if (this.Points.Length==10) {
					center=this.Points[1];
					v=Point3d.UnitVector(Points[9].x, Points[9].y,Points[8].x, Points[8].y);
					p=new Point3d(center.x, center.y+(25));
				} else if (this.Points.Length==7) {
					center=this.Points[6];
					v=Point3d.UnitVector(Points[5].x, Points[5].y,Points[4].x, Points[4].y);
					p=new Point3d(center.x, center.y);
				} else {
					center=Point3d.Mid(Points[0], Points[1]);
					v=Point3d.UnitVector(Points[1].x, Points[1].y,Points[0].x, Points[0].y);
					p=new Point3d(center.x, center.y);
				}
				rads=Math.Atan(crr*1.8);
				v.RotateAroundOrigin((-rads)-7);
				this.AddPairLine(toReturn,crr,v,p);
				
			} catch (Exception err) {
				throw err;
			}
			return toReturn;
		}

		/// <summary>
		/// Creates block arrows.
		/// </summary>
		/// <returns></returns>
		protected virtual List<CanvasObject> MakeBlockArrows() {
			List<CanvasObject> toReturn=new List<CanvasObject>();
			if ((ArrowHeads & OpenBlock)==0)
			{
				FirstArrowHead = new CanvasPolygon(FillColor, OutlineColor);
				FirstArrowHead.FillStyle = FillStyle;
				FirstArrowHead.FillBrushType = FillBrushType;
				FirstArrowHead.LineWidth = LineWidth;
				FirstArrowHead.LineStyle = LineStyle;
				FirstArrowHead.TheCanvas = TheCanvas;
			
				int last=Points.Length-1;
				int first=0;
				ArrayList points=new ArrayList();
				for(int i=first; i<last; i++) {
					if(i==0) 
						points.Add(getBlockHeadPoints(Points[i+1], Points[i], false));
					else
						points.Add(getBlockHeadPoints(Points[i+1], Points[i], Points[i-1]));
				}
				// With Last set, the tail arrowhead replaces the flat corners at index 0, so both
				// side loops skip that index.
				if((ArrowHeads & Last)!=0)
					foreach(Point3d p in getBlockHeadPoints(Points[first+1], 
						Points[first],
						(ArrowHeads & Last)!=0))
						FirstArrowHead.AddPoint(p);
				for(int i=first; i<last; i++) {
					if((ArrowHeads & Last)==0 || i!=first)
						FirstArrowHead.AddPoint(((Point3d[])points[i])[1]);
				}
				// The end at the last point is added either way: as a five-point head if First is
				// set, or as a two-point flat end otherwise.
				foreach(Point3d p in getBlockHeadPoints(Points[last-1], 
					Points[last],
					(ArrowHeads & First)!=0))
					FirstArrowHead.AddPoint(p); 
				// Returns along the other side of the shaft by walking the pairs in reverse and
				// taking element [0].
				for(int i=last-1; i>=0; i--) {
					if((ArrowHeads & Last)==0 || i!=first)
						FirstArrowHead.AddPoint(((Point3d[])points[i])[0]);
				}
				toReturn.Add(FirstArrowHead);
			}
			else 
			{
				// Open mode builds both end shapes up front. The last vertex's pair is swapped
				// because it is computed with the segment direction reversed relative to index 0,
				// which flips the normal. The swap makes [0] and [1] name the same sides along the
				// whole path.
				int last=Points.Length-1;
				int first=0;
				Point3d[] lastHead=getBlockHeadPoints(Points[last-1], 
					Points[last],
					(ArrowHeads & First)!=0);
				Point3d[] firstHead=getBlockHeadPoints(Points[first+1], 
					Points[first],
					(ArrowHeads & Last)!=0);
				ArrayList points=new ArrayList();
				for(int i=first; i<=last; i++) {
					if(i==0) 
						points.Add(getBlockHeadPoints(Points[i+1], Points[i], false));
					else if (i==last)
					{
						Point3d[] rev=this.getBlockHeadPoints(Points[i-1], Points[i], false);
						Point3d first2=rev[1];
						rev[1]=rev[0];
						rev[0]=first2;
						points.Add(rev);
					} else					
						points.Add(getBlockHeadPoints(Points[i+1], Points[i], Points[i-1]));
				}

                // Only First set: an open path, stroked through LineSegmentPoints, runs down side
                // [1], round the head, and back up side [0]. The size is (points.Count-1)*2 plus
                // the head's points; for example, two points and a five-point head give 1+5+1=7.
                if ((ArrowHeads & Last) == 0 && (ArrowHeads & First) != 0) {
                    LineSegmentPoints = new Point3d[(points.Count - 1) * 2 + lastHead.Length];
                    int idx = 0;
                    for (int i = first; i < last; i++) {
                        Point3d[] rev = points[i] as Point3d[];
                        LineSegmentPoints[idx] = rev[1];
                        idx++;
                    }
                    for (int i = 0; i < lastHead.Length; i++) {
                        LineSegmentPoints[idx] = lastHead[i];
                        idx++;
                    }
                    for (int i = last - 1; i >= first; i--) {
                        Point3d[] rev = points[i] as Point3d[];
                        LineSegmentPoints[idx] = rev[0];
                        idx++;
                    }
                }
				else if ((ArrowHeads & Last)!=0 && (ArrowHeads & First)==0) 
				{
                    LineSegmentPoints = new Point3d[(points.Count - 1) * 2 + firstHead.Length];
                    int idx = 0;
                    for (int i = last; i > first; i--) {
                        Point3d[] rev = points[i] as Point3d[];
                        LineSegmentPoints[idx] = rev[0];
                        idx++;
                    }
                    for (int i = 0; i < firstHead.Length; i++) {
                        LineSegmentPoints[idx] = firstHead[i];
                        idx++;
                    }
                    for (int i = first + 1; i <= last; i++) {
                        Point3d[] rev = points[i] as Point3d[];
                        LineSegmentPoints[idx] = rev[1];
                        idx++;
                    }
                }
                else
                {
                    // Both ends set, or neither: one closed polygon made of the interior corners,
                    // the end shape at the last point, the interior corners in reverse, and the
                    // end shape at Points[0]. Each end shape is a head or a flat end according to
                    // its flag. The polygon is only returned, not stored in FirstArrowHead.
                    CanvasPolygon poly1 = new CanvasPolygon(FillColor, OutlineColor);
                    poly1.FillStyle = FillStyle;
                    poly1.FillBrushType = FillBrushType;
                    poly1.LineWidth = LineWidth;
                    poly1.LineStyle = LineStyle;
                    poly1.TheCanvas = TheCanvas;
                    if (points.Count > 2) {
                        for (int i = first + 1; i < last; i++) {
                            Point3d[] rev = points[i] as Point3d[];
                            poly1.AddPoint(rev[1]);
                        }
                    }
                    for (int i = 0; i < lastHead.Length; i++) {
                        poly1.AddPoint(lastHead[i]);
                    }
                    if (points.Count > 2) {
                        for (int i = last - 1; i > first; i--) {
                            Point3d[] rev = points[i] as Point3d[];
                            poly1.AddPoint(rev[0]);
                        }
                    }
                    for (int i = 0; i < firstHead.Length; i++) {
                        poly1.AddPoint(firstHead[i]);
                    }
                    toReturn.Add(poly1);
                }
			}
			return toReturn;
		}

		/// <summary>
		/// Create arraw points for block arrows
		/// </summary>
		/// <param name="p1"></param>
		/// <param name="p2"></param>
		/// <param name="arrow"></param>
		/// <returns></returns>
		private Point3d[] getBlockHeadPoints(Point3d p1, Point3d p2, bool arrow) {
			// p2 is the end where the shape sits, uv is the unit vector built from p2 and p1, n is
			// half the ArrowWidth across, and n2 is half the shaft. With arrow set, it returns
			// five points in order: shaft corner, barb, tip p2, barb, shaft corner. Without arrow,
			// it returns only the two shaft corners beside p2.
			Point3d uv=Point3d.UnitVector(p2, p1);
			Point3d n=Point3d.NormalToLine(uv);
			Point3d n2=new Point3d(n);
			n.Scale(ArrowWidth*0.5);
			n2.Scale(ArrowShaftSpace*0.5);
			Point3d[] returnValue;
			
			if(arrow)
			{
				returnValue=new Point3d[5];
				// With no bevel, the shaft corners sit ArrowLength behind the tip and half the
				// shaft width out, so the head has a square back.
				if(ArrowBevel==0) 
				{
					returnValue[0]=new Point3d( p2.x+uv.x*(ArrowLength-ArrowBevel)+n2.x, 
						p2.y+uv.y*(ArrowLength-ArrowBevel)+n2.y);
					returnValue[1]=new Point3d(p2.x+uv.x*ArrowLength+n.x, 
						p2.y+uv.y*ArrowLength+n.y);
					returnValue[2]=new Point3d(p2);
					returnValue[3]=new Point3d( p2.x+uv.x*ArrowLength-n.x, 
						p2.y+uv.y*ArrowLength-n.y);
					returnValue[4]=new Point3d( p2.x+uv.x*(ArrowLength-ArrowBevel)-n2.x, 
						p2.y+uv.y*(ArrowLength-ArrowBevel)-n2.y);
				}
				else 
				{
					returnValue[1]=new Point3d(p2.x+uv.x*ArrowLength+n.x, 
						p2.y+uv.y*ArrowLength+n.y);
					returnValue[2]=new Point3d(p2);
					// With a bevel, each shaft corner lies on the tip-to-barb edge, at fraction
					// ArrowShaftSpace/ArrowWidth of that edge. For example, a width of 20 and a
					// shaft of 10 put the corners halfway along the edges.
					Point3d v= Point3d.Vector(returnValue[2], returnValue[1]);
					v.Scale(ArrowShaftSpace/this.ArrowWidth);
					returnValue[0]=new Point3d(p2.x+v.x, 
						p2.y+v.y);
					returnValue[3]=new Point3d( p2.x+uv.x*ArrowLength-n.x, 
						p2.y+uv.y*ArrowLength-n.y);
					Point3d v2= Point3d.Vector(returnValue[2], returnValue[3]);
					v2.Scale(ArrowShaftSpace/this.ArrowWidth);
					returnValue[4]=new Point3d( p2.x+v2.x, 
						p2.y+v2.y);
				}
			}
			else
			{
				returnValue=new Point3d[2]; 
				returnValue[0]=new Point3d(p2.x+n2.x, p2.y+n2.y);
				returnValue[1]=new Point3d(p2.x-n2.x, p2.y-n2.y);
			}
			return returnValue;
		}

		/// <summary>
		/// Create arrow points for block arrows
		/// </summary>
		/// <param name="pa"></param>
		/// <param name="pb"></param>
		/// <param name="pc"></param>
		/// <returns></returns>
		private Point3d[] getBlockHeadPoints(Point3d pa, Point3d pb, Point3d pc) {
			// Mitred shaft corners at pb, where segments pa-pb and pb-pc meet. Each side edge of
			// each segment is written as y=m*x+b through its two offset end points, and matching
			// sides are intersected, so the shaft keeps its width round the bend.
			Point3d[] returnValue=new Point3d[2];
			Point3d[] ab=this.getBlockHeadPoints(pb, pa, false);
			Point3d[] ba=this.getBlockHeadPoints(pa, pb, false);
			Point3d[] bc=this.getBlockHeadPoints(pc, pb, false);
			Point3d[] cb=this.getBlockHeadPoints(pb, pc, false);

			double m1=(ba[0].y-ab[0].y)/(ba[0].x-ab[0].x);
			double b1=ab[0].y-m1*ab[0].x;

			double m2=(cb[1].y-bc[1].y)/(cb[1].x-bc[1].x);
			// b2 temporarily holds the difference of intercepts; dividing by the difference of
			// slopes turns it into the x of the intersection.
			double b2=bc[1].y-m2*bc[1].x-b1;
			b2/=(m1-m2);
			double x=b2;
			double y=m1*x+b1;
			returnValue[0]=new Point3d(x,y);
			
			double m3=(ba[1].y-ab[1].y)/(ba[1].x-ab[1].x);
			double b3=ab[1].y-m3*ab[1].x;

			double m4=(cb[0].y-bc[0].y)/(cb[0].x-bc[0].x);
			double b4=bc[0].y-m4*bc[0].x-b3;
			b4/=(m3-m4);
			double x2=b4;
			double y2=m3*x2+b3;
			returnValue[1]=new Point3d(x2,y2);

			return returnValue;
		}

		/// <summary>
		/// Create the arrow head for equilibrium arrows
		/// </summary>
		/// <returns></returns>
		protected virtual List<CanvasObject> MakeEquilibriumArrowHeads() {
			List<CanvasObject> toReturn=new List<CanvasObject>();
			MakeEquilibriunLines();
			int l=Points.Length;
			LastArrowHead=this.MakeArrowHead(EquilibriumLinePnts2[l-2], EquilibriumLinePnts2[l-1]);
			EquilibriumLinePnts2[l-1]=new Point3d(LastArrowHead.Points[2]);
			FirstArrowHead=this.MakeArrowHead(EquilibriumLinePnts1[1], EquilibriumLinePnts1[0]);
			EquilibriumLinePnts1[0]=new Point3d(FirstArrowHead.Points[2]);
			toReturn.Add(LastArrowHead);
			toReturn.Add(FirstArrowHead);
			return toReturn;
		}

		/// <summary>
		/// Make half eq arrows
		/// </summary>
		/// <returns></returns>
		private List<CanvasObject> MakeHalfEquilibriumArrowHeads() {
			// Which line gets which head, and the flipped side, depends on whether the path runs
			// left to right, decided by comparing the x of the first and last points.
			List<CanvasObject> toReturn=new List<CanvasObject>();
			this.MakeEquilibriunLines();
			int l=Points.Length;
			if (Points[0].x<Points[l-1].x) {
				_initHalfEqLine(EquilibriumLinePnts2, EquilibriumLinePnts1,false);
			} else {
				_initHalfEqLine(EquilibriumLinePnts1, EquilibriumLinePnts2,true);
			}
			toReturn.Add(LastArrowHead);
			toReturn.Add(FirstArrowHead);
			return toReturn;
		}

		/// <summary>
		/// This helps with half eq arrowheads, basically we are starting the arrow in
		/// the middle of the arrow. 
		/// </summary>
		/// <param name="upper"></param>
		/// <param name="lower"></param>
		private void _initHalfEqLine(Point3d[] upper, Point3d[] lower, bool arrowheadarg) {
			// upper gets a head at its end and is trimmed to the notch. lower is shortened at both
			// ends by a quarter of its end segment before its head is placed. For example, a final
			// segment from (0,0) to (40,0) moves the end to (30,0). flipped chooses which side of
			// the shaft the barb lies on.
			int l=upper.Length;
			LastArrowHead=this.MakeArrowHead(upper[l-2], upper[l-1],arrowheadarg);
			upper[l-1]=new Point3d(LastArrowHead.Points[2]);

			Point3d v=new Point3d(lower[l-2]);
			v.Subtract(lower[l-1]);
			v.Scale(0.25);
			lower[l-1].Add(v);

			v=new Point3d(lower[1]);
			v.Subtract(lower[0]);
			v.Scale(0.25);
			lower[0].Add(v);

			FirstArrowHead=this.MakeArrowHead(lower[1], lower[0],arrowheadarg);
			lower[0]=new Point3d(FirstArrowHead.Points[2]);
		}

		/// <summary>
		/// Make the upper/lower split lines for the eq arrow
		/// </summary>
		private void MakeEquilibriunLines() {
			//First the line segments
			int l=Points.Length;
			// The arrays are reused when their length already matches Points and reallocated
			// otherwise.
			if (EquilibriumLinePnts1==null || (EquilibriumLinePnts1!=null && EquilibriumLinePnts1.Length!=l)) {
				EquilibriumLinePnts1=new Point3d[l];
			}
			if (EquilibriumLinePnts2==null || (EquilibriumLinePnts2!=null && EquilibriumLinePnts2.Length!=l)) {
				EquilibriumLinePnts2=new Point3d[l];
			}
			Point3d d1=Point3d.NormalToLine(Points[0].x, Points[0].y, Points[1].x, Points[1].y, this.ArrowShaftSpace*0.5);
			EquilibriumLinePnts1[0]=new Point3d(Points[0]);
			EquilibriumLinePnts1[0].Subtract(d1);
			EquilibriumLinePnts2[0]=new Point3d(Points[0]);
			EquilibriumLinePnts2[0].Add(d1);
			Point3d d=null, cum=null;
			// At an interior vertex, the offset is the midpoint of the previous and next normals,
			// rescaled to half the shaft space; the last vertex reuses the previous normal. d1=d
			// carries the normal into the next iteration.
			for (int i=1; i<l; i++) {
				d=null;
				if ((i+1)<l) {
					d=Point3d.NormalToLine(Points[i].x, Points[i].y, Points[i+1].x, Points[i+1].y, this.ArrowShaftSpace*0.5);
				}
				if (d!=null) {
					cum=Point3d.Mid(d1,d);
					cum.ScaleTo(this.ArrowShaftSpace*0.5);
				} else {
					cum=new Point3d(d1);
				}
				EquilibriumLinePnts1[i]=new Point3d(Points[i]);
				EquilibriumLinePnts1[i].Subtract(cum);
				EquilibriumLinePnts2[i]=new Point3d(Points[i]);
				EquilibriumLinePnts2[i].Add(cum);
				d1=d;
			}
		}

		/// <summary>
		/// Create arraw heads based on ArrowHeads flag and various attributes.
		/// </summary>
		/// <returns></returns>
		public virtual List<CanvasObject> MakeArrowHeads() 
		{
			// Priority order: Equilibrium is checked first, and HalfEquilibrium is considered only
			// together with it. Block comes next. Anything else takes the plain path, which sets
			// LineSegmentPoints even when ArrowHeads is 0, so PaintObject then strokes it in place
			// of CrossedSectionPoints.
			List<CanvasObject> toReturn=null;
			if ((ArrowHeads & Equilibrium)!=0) {
				if((ArrowHeads & HalfEquilibrium)!=0) {
					toReturn=this.MakeHalfEquilibriumArrowHeads();
				} else {
					toReturn=this.MakeEquilibriumArrowHeads();
				}
			}
			else if ((ArrowHeads & Block)!=0)
				toReturn=MakeBlockArrows();
			else 
			{
				toReturn=new List<CanvasObject>();
				FirstArrowHead=null;
				LastArrowHead=null;
				// LineSegmentPoints holds the same Point3d objects as Points until an end is
				// replaced by a head's notch.
				if(LineSegmentPoints==null || (LineSegmentPoints!=null && LineSegmentPoints.Length!=Points.Length))
					LineSegmentPoints=new Point3d[Points.Length];

				// will have to hack points to be lineSegmentPoints
				for(int i=0; i<Points.Length; i++) 
					LineSegmentPoints[i]=Points[i];

				// The Last flag places the head at Points[0] and pulls the shaft start back to the
				// head's notch, Points[2], so a thick line does not poke through the tip.
				if((ArrowHeads & Last)!=0) {
					// To point (index 1), from point (index 0)
					FirstArrowHead=this.MakeArrowHead(Points[1], Points[0]);
					LineSegmentPoints[0]=FirstArrowHead.Points[2];
					toReturn.Add(FirstArrowHead);
				}
				if((ArrowHeads & First)!=0) 
				{
					// To point (index Points.Length-1), from point (index Points.Length-2)
					int l=Points.Length;
					LastArrowHead=this.MakeArrowHead(Points[l-2], Points[l-1]);
					LineSegmentPoints[l-1]=LastArrowHead.Points[2];
					toReturn.Add(LastArrowHead);
				}
			}
			return toReturn;
		}

		/// <summary>
		/// If first or last has been set, returns an arrowhead
		/// </summary>
		/// <returns></returns>
		public CanvasPolygon MakeArrowHead(Point3d p1, Point3d p2) 
		{
			// Same as the overload below with flipped false: barbs on both sides, unless HalfArrow
			// is set.
			return this.MakeArrowHead(p1.x,
				p1.y,
				p2.x,
				p2.y,false);
		}

		public CanvasPolygon MakeArrowHead(Point3d p1, Point3d p2, bool flipped) 
		{
			return this.MakeArrowHead(p1.x,
				p1.y,
				p2.x,
				p2.y,flipped);
		}

		/// <summary>
		/// If first or last has been set, returns an arrowhead
		/// </summary>
		/// <returns></returns>
		public virtual CanvasPolygon MakeArrowHead(double x1, double y1, double x2, double y2, bool flipped) 
		{
			// Builds the head polygon in a fixed order: [0] the tip (x2,y2), [1] a barb, [2] the
			// notch at ArrowLength-ArrowBevel along dir, and [3] the other barb, which is omitted
			// when HalfArrow is set. Callers rely on [2] being the notch. For example, with dir
			// (1,0), length 10, width 8 and bevel 3, a tip at (0,0) gives barbs at (10,±4) and the
			// notch at (7,0).
			Point3d dir=Point3d.UnitVector(x2,y2, x1, y1);
			Point3d dir2=Point3d.NormalToLine(dir);
			if (flipped) {
				dir2.Scale(0.5*ArrowWidth);
			} else {
				dir2.Scale(-0.5*ArrowWidth);
			}
			CanvasPolygon toReturn = new CanvasPolygon(FillColor, OutlineColor);
			toReturn.LineWidth = LineWidth;
			toReturn.LineStyle = LineStyle;
			toReturn.AddPoint(x2,y2);
			toReturn.AddPoint(x2+dir.x*ArrowLength+dir2.x, y2+dir.y*ArrowLength+dir2.y);
			toReturn.AddPoint(x2+dir.x*(ArrowLength-ArrowBevel), y2+dir.y*(ArrowLength-ArrowBevel));		
			if ((ArrowHeads & HalfArrow)==0) {
				toReturn.AddPoint(x2+dir.x*ArrowLength-dir2.x, y2+dir.y*ArrowLength-dir2.y);
			}
			toReturn.TheCanvas=this.TheCanvas;
			return toReturn;
		}
		internal override void AppendCanvasObjectToString(StringBuilder sb)
		{
			base.AppendCanvasObjectToString (sb);
			// Arrow fields are written only when ArrowLength is non-zero, so plain lines keep the
			// base output.
			if (this.ArrowLength!=0) {
				sb.Append(" ArrowBevel: "+this.ArrowBevel);
				sb.Append(" ArrowHeads: "+this.ArrowHeads);
				sb.Append(" ArrowLength: "+this.ArrowLength);
				sb.Append(" ArrowShaftSpace: "+this.ArrowShaftSpace);
				sb.Append(" ArrowWidth: "+ this.ArrowWidth);
			} 
		}
	}
}
