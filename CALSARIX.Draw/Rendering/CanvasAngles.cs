/*
 * Draws angle marks on a canvas: the angle between two planes, between two lines, or a dihedral
 * given by four points. Each constructor works out 3D guide points; initGP then builds a GDI+ path
 * from their XY coordinates, derives the arc's start angle, sweep and diameter, and calls
 * createMarkers to fill Points. The base class's getters and PaintObject call initGP lazily when
 * _gp is still null, so the angles are valid only after that call. CanvasActions supplies input
 * handlers that return null.
 */
using System;
using System.Drawing;
using System.ComponentModel;

using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering
{
    #region CanvasAngleBase
    /// <summary>
    /// Shared state for the angle marks. _ang_start, _ang_sweep and the final _d are set in initGP,
    /// so every member here first makes sure _gp exists.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class CanvasAngleBase :CanvasBase3DFeature
	{
        #region protected members
        protected Point3d _p_mid;
        /// <summary>
        /// Start direction in radians, measured in the XY plane.
        /// </summary>
        protected double _ang_start;
        /// <summary>
        /// Signed span in radians from the start direction to the end direction, after
        /// Point3d.roundAngle.
        /// </summary>
        protected double _ang_sweep;
        /// <summary>
        /// Arc diameter: PaintObject draws the arc in a _d by _d box, so the radius is _d/2.
        /// </summary>
        protected double _d;
      #endregion
      /// <summary>
      /// Returns the point on the arc at radius _d/2 along the bisector. Example: centre (0,0),
      /// start 0, sweep π/2 and _d 4 give about (1.414, 1.414).
      /// </summary>
      public Point3d getLabelPoint()
		{
			if( _gp == null )
			{
                initGP();
			}
			return new Point3d( _p_mid.x +_d/2.0*Math.Cos(_ang_start+_ang_sweep/2.0), _p_mid.y +_d/2.0*Math.Sin(_ang_start+_ang_sweep/2.0) );
		}

      #region PaintObject
      public override void PaintObject( Graphics g, Color shadowColor )
      {
         if( _gp == null )
            this.initGP();

			// A non-empty shadow colour overrides the outline colour for both the path and the
			// arc.
			Color color = (shadowColor != Color.Empty)?shadowColor:this.OutlineColor;
			this.TheCanvas.SetSmoothMode(g);
			this.TheCanvas.DrawPath(g, _gp, this.LineWidthInPoints, color, LineStyle, CanvasObject.GetDefaultDashPatternf(LineStyle, 1.0f));
			// DrawArc takes the top-left corner of the bounding box and angles in degrees, so the
			// radians are converted here. The arc width is fixed at 1.0, unlike the path's.
			this.TheCanvas.DrawArc( 
				g,
				_p_mid.x -_d/2, _p_mid.y-_d/2, _d, _d, 
				_ang_start *180/Math.PI, _ang_sweep *180/Math.PI, 1.0f, 
				color, 
				this.LineStyle, CanvasObject.GetDefaultDashPatternf(LineStyle, 1.0f) );
         // Undoes the SetSmoothMode call made before drawing.
         this.TheCanvas.RestoreSmoothMode(g);
      }
      #endregion

         /// <summary>
         /// Sets four handle points: the bisector point on the arc, the centre, and the ends of the
         /// start and end rays at distance _d (twice the arc radius). initGP assigns _gp before it
         /// calls this method, so the null check does not call initGP again.
         /// </summary>
         protected virtual void createMarkers()
         {
            if ( _gp == null )
               this.initGP();
            Points = new Point3d[]
                     {
                        new Point3d( _p_mid.x +_d*Math.Cos( _ang_start +_ang_sweep /2.0 ) /2.0, _p_mid.y +_d*Math.Sin( _ang_start +_ang_sweep /2.0 ) /2.0 ),
                        new Point3d( _p_mid ),
                        new Point3d( _p_mid.x +_d*Math.Cos( _ang_start ), _p_mid.y +_d*Math.Sin( _ang_start ) ),
                        new Point3d( _p_mid.x +_d*Math.Cos( _ang_start +_ang_sweep ), _p_mid.y +_d*Math.Sin( _ang_start +_ang_sweep ) )
                     };
         }

      /// <summary>
      /// Unit vector along the bisector in XY, built with the two-argument Point3d constructor.
      /// </summary>
      public Point3d getAngleDirection()
      {
         if( _gp == null )
            initGP();

         return new Point3d( Math.Cos(_ang_start+_ang_sweep/2.0), Math.Sin(_ang_start+_ang_sweep/2.0) );
      }
   }
   #endregion

	#region Canvas2PlaneAngle
   /// <summary>
   /// Constructor lays out the guide points for the angle between two planes, each given by a point
   /// and a normal. initGP turns them into a path.
   /// </summary>
   [EditorBrowsable(EditorBrowsableState.Never)]
	public class Canvas2PlaneAngle :CanvasAngleBase
	{
		public Canvas2PlaneAngle( Point3d p1, Point3d n1, Point3d p2, Point3d n2, Color color )
		{
			this.OutlineColor = color;
			// Sizes scale with the gap between p1 and p2. Example: a gap of 10 gives length 50,
			// min_len 1 and a fallback scale of 50/20 = 2.5.
			const double displayLength = 20.0;
			double length = p1.Distance( p2 ) *5.0;
            double min_len = p1.Distance(p2)/10.0;

			_p_oa = new Point3d( p1 );
			_p_ob = new Point3d( p2 );
			
			// diff = p1 - p2 gives the fallback arm directions when getPlaneCross returns null.
			Point3d diff = new Point3d( p1 );
			diff.Subtract( p2 );
			
			_p_a = getPlaneCross( p1, n1, p2, n2 );
			if( _p_a == null )
			{
				_p_a = new Point3d( n1.Cross( diff ) );
				_p_a.Scale( length/displayLength );
				_p_a.Add( p1 );
			}
			else if( _p_a.Distance( p1 ) < min_len )
			{
				// (n1×n2)×n1 is perpendicular to n1, so it lies along plane 1. Moving the base
				// point min_len along it keeps the arm from collapsing when the crossing lies
				// almost on p1.
				Point3d tn = n1.Cross( n2 );
				tn = tn.Cross( n1 );
				tn.ScaleTo( min_len );
				tn.Add( p1 );

				_p_oa = tn;
			}
			
			_p_b = getPlaneCross( p2, n2, p1, n1 );
			if( _p_b == null )
			{
				_p_b = new Point3d( n2.Cross( diff ) );
				_p_b.Scale( length/displayLength );
				_p_b.Add( p2 );
			}
			else if( _p_b.Distance( p2 ) < min_len )
			{
				Point3d tn = n2.Cross( n1 );
				tn = tn.Cross( n2 );
				tn.ScaleTo( min_len );
				tn.Add( p2 );
				_p_ob = tn;
			}

			// Both arms are shrunk with one shared rate, so their ratio is kept.
			if( _p_a.Distance( _p_oa ) > length || _p_b.Distance( _p_ob ) > length )
			{
				// The longer of the two arms sets the shrink rate, whichever side went past the
				// limit.
				double al = _p_a.Distance( _p_oa );
				double rate = Math.Max( al, _p_b.Distance( _p_ob ) )/length;

				_p_a.Subtract( _p_oa );
				// The rescale sets each guide arm to its length divided by rate, where rate is the
				// longer arm length over length, so the longer arm ends up exactly length long and
				// the other arm keeps its ratio to it. Example: length 10, a arm 40, b arm 20 gives
				// rate 4, so the arms become 10 and 5.
				_p_a.Scale( 1.0 /rate );
				_p_a.Add( _p_oa );

				al = _p_b.Distance( _p_ob );

				_p_b.Subtract( _p_ob );
				_p_b.Scale( 1.0 /rate );
				_p_b.Add( _p_ob );
			}

			_p_mid = Point3d.Mid( _p_a, _p_b );
			// The shorter arm sets the marker size, so the offset marks fit on both arms.
			_d = Math.Min( _p_a.Distance( _p_oa ), _p_b.Distance( _p_ob ) );
			
			// Offsets _p_mid and _p_a by _d toward _p_oa. Segment a1→a2 therefore runs parallel to
			// _p_a→_p_mid, and a2→_p_mid becomes the first ray of the arc.
			_p_a2 = new Point3d( _p_oa );
			_p_a2.Subtract( _p_a );
			_p_a2.ScaleTo( _d );
			_p_a2.Add( _p_mid );
			
			_p_a1 = new Point3d( _p_oa );
			_p_a1.Subtract( _p_a );
			_p_a1.ScaleTo( _d );
			_p_a1.Add( _p_a );
			
			_p_b2 = new Point3d( _p_ob );
			_p_b2.Subtract( _p_b );
			_p_b2.ScaleTo( _d );
			_p_b2.Add( _p_mid );
			
			_p_b1 = new Point3d( _p_ob );
			_p_b1.Subtract( _p_b );
			_p_b1.ScaleTo( _d );
			_p_b1.Add( _p_b );
			// Called only after all guide points are set.
			UpdateBoundingBox();
		}

      public override void MakeOutline()
      {
         MakeOutline(  new Point3d[]{ _p_oa, _p_ob, _p_a, _p_b, _p_mid, _p_a1, _p_a2, _p_b1, _p_b2 } );
      }

      #region protected methods
      /// <summary>
      /// The lines share one open GDI+ figure with no StartFigure, so each AddLine is also joined
      /// to the end of the previous line.
      /// </summary>
      protected override void initGP()
		{
			_gp = new System.Drawing.Drawing2D.GraphicsPath();
			_gp.AddLine( _p_oa.AsPointF, _p_a.AsPointF );
			_gp.AddLine( _p_a1.AsPointF, _p_a2.AsPointF );
			_gp.AddLine( _p_a2.AsPointF, _p_mid.AsPointF );
			
			_gp.AddLine( _p_a.AsPointF, _p_b.AsPointF );
			
			_gp.AddLine( _p_ob.AsPointF, _p_b.AsPointF );
			_gp.AddLine( _p_b1.AsPointF, _p_b2.AsPointF );
			_gp.AddLine( _p_b2.AsPointF, _p_mid.AsPointF );
			
			// Start angle is the XY direction from _p_mid to _p_a2. The 0.000001 guard avoids
			// dividing by zero and falls back to 0.
			double al = (float)_p_a2.DistanceXY( _p_mid );
            _ang_start = (al > 0.000001) ? (float)Point3d.getAngle((_p_a2.x - _p_mid.x) / al, (_p_a2.y - _p_mid.y) / al) : 0f;
			
			al = (float)_p_b2.DistanceXY( _p_mid );
			_ang_sweep = (al > 0.000001) ? (float)Point3d.getAngle((_p_b2.x - _p_mid.x) / al, (_p_b2.y - _p_mid.y) / al) : 0f;
			
			// Makes the sweep relative to the start before roundAngle normalises it.
			_ang_sweep = Point3d.roundAngle(_ang_sweep -_ang_start);
			// Replaces the constructor's 3D arm length with the XY length. The 0.001 floor keeps
			// the arc from being zero-sized.
			_d = Math.Max(0.001, Math.Min( _p_a.DistanceXY( _p_oa ), _p_b.DistanceXY( _p_ob ) ));
         createMarkers();
		}
      #endregion

      #region private members
      /// <summary>
      /// _p_oa/_p_ob are the base points (possibly moved in the constructor), _p_a/_p_b the arm
      /// ends, and a1/a2, b1/b2 the offset mark points.
      /// </summary>
      Point3d _p_oa;
		Point3d _p_ob;
		Point3d _p_a;
		Point3d _p_b;
		Point3d _p_a1, _p_a2;
		Point3d _p_b1, _p_b2;
		#endregion
	}
	#endregion

	#region Canvas2LineAngle
   [EditorBrowsable(EditorBrowsableState.Never)]
	public class Canvas2LineAngle :CanvasAngleBase
	{
		public Canvas2LineAngle( Point3d p1, Point3d n1, Point3d p2, Point3d n2, double len, Color color )
		{
			this.OutlineColor = color;

			// Flips n2 so both directions lie on the same side (non-negative dot product).
			if( n1.Dot(n2) < 0.0 )
				n2.Scale(-1.0);
				
			Point3d[] ptres = getLineNearestPoints( p1, n1, p2, n2 );
			_p_a = ptres[0];
			_p_b = ptres[1];
			
			// Clamps the arm to len along the same direction. Example: len 10 and a point 25 away
			// from p1 leave it 10 away.
			if( _p_a.Distance( p1 ) > len )
			{
				_p_a.Subtract( p1 );
				_p_a.ScaleTo( len );
				_p_a.Add( p1 );
			}
			if( _p_b.Distance( p2 ) > len )
			{
				_p_b.Subtract( p2 );
				_p_b.ScaleTo( len );
				_p_b.Add( p2 );
			}

			// If the arm end lies along n2 from p2, both directions are reversed, so the marks
			// point back from _p_b toward p2.
			if ( new Point3d( _p_b.x-p2.x, _p_b.y-p2.y, _p_b.z-p2.z ).Dot(n2) > 0.0 )
			{
				n1.Scale(-1.0);
				n2.Scale(-1.0);
			}

			_p_mid = Point3d.Mid( _p_a, _p_b );
			// The mark size is a quarter of the arm limit, e.g. len 8 gives 2.
			_d = len/4.0;
			
			// The offsets follow the final n1 and n2, so they must come after the flips above.
			_p_a2 = new Point3d( n1 );
			_p_a2.ScaleTo( _d );
			_p_a2.Add( _p_mid );
			
			_p_a1 = new Point3d( n1 );
			_p_a1.ScaleTo( _d );
			_p_a1.Add( _p_a );
			
			_p_b2 = new Point3d( n2 );
			_p_b2.ScaleTo( _d );
			_p_b2.Add( _p_mid );
			
			_p_b1 = new Point3d( n2 );
			_p_b1.ScaleTo( _d );
			_p_b1.Add( _p_b );

			_p_oa = new Point3d( p1 );
			_p_ob = new Point3d( p2 );
			UpdateBoundingBox();
		}

      public override void MakeOutline()
      {
         MakeOutline( new Point3d[]{ _p_oa, _p_ob, _p_a, _p_b, _p_mid, _p_a1, _p_a2, _p_b1, _p_b2 }  );
      }

      #region protected methods
      /// <summary>
      /// Builds the same path layout as Canvas2PlaneAngle.initGP.
      /// </summary>
      protected override void initGP()
		{
			_gp = new System.Drawing.Drawing2D.GraphicsPath();
			_gp.AddLine( _p_oa.AsPointF, _p_a.AsPointF );
			_gp.AddLine( _p_a1.AsPointF, _p_a2.AsPointF );
			_gp.AddLine( _p_a2.AsPointF, _p_mid.AsPointF );
			
			_gp.AddLine( _p_a.AsPointF, _p_b.AsPointF );
			
			_gp.AddLine( _p_ob.AsPointF, _p_b.AsPointF );
			_gp.AddLine( _p_b1.AsPointF, _p_b2.AsPointF );
			_gp.AddLine( _p_b2.AsPointF, _p_mid.AsPointF );
			
			double al = (float)_p_a2.DistanceXY( _p_mid );
			_ang_start = ( al > 0.000001 ) ?  (float)Point3d.getAngle( (_p_a2.x-_p_mid.x) /al, (_p_a2.y-_p_mid.y)/al ) : 0;
			
			al = (float)_p_b2.DistanceXY( _p_mid );
			_ang_sweep = ( al > 0.000001 ) ? (float)Point3d.getAngle( (_p_b2.x-_p_mid.x) /al, (_p_b2.y-_p_mid.y)/al ) : 0;
			
			_ang_sweep = Point3d.roundAngle(_ang_sweep -_ang_start);
			
			// Uses the XY distances from the centre to the offset points. If n1 or n2 has a z
			// part, this is less than len/4.
			_d = Math.Max(0.001,Math.Min( _p_mid.DistanceXY( _p_a2 ), _p_mid.DistanceXY( _p_b2 ) ) );
         createMarkers();
		}
      #endregion

      #region members
      Point3d _p_a;
		Point3d _p_b;
		Point3d _p_a1, _p_a2;
		Point3d _p_b1, _p_b2;
		Point3d _p_oa;
		Point3d _p_ob;
		#endregion
	}
	#endregion

	#region CanvasDihedral
    /// <summary>
    /// Constructor only copies the four points; all geometry is derived in initGP.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class CanvasDihedral :CanvasAngleBase
	{
		public CanvasDihedral( Point3d a1, Point3d b1, Point3d a2, Point3d b2, Color color )
		{
			_p_a1 = new Point3d( a1 );
			_p_a2 = new Point3d( a2 );
			_p_b1 = new Point3d( b1 );
			_p_b2 = new Point3d( b2 );
			this.OutlineColor = color;
			UpdateBoundingBox();
		}

      public override void MakeOutline()
      {
         MakeOutline( new Point3d[]{ _p_a1, _p_a2, _p_b1, _p_b2 }  );
      }


      #region protected methods
      protected override void initGP()
		{
			// A first _d from 3D distances sizes the marks below. It is replaced at the end with
			// the XY value.
			_d = Math.Min( _p_b1.Distance( _p_a1 ), _p_b2.Distance( _p_a2 ) ) /3.0;
			_gp = new System.Drawing.Drawing2D.GraphicsPath();
			_gp.AddLine( _p_b1.AsPointF, _p_a1.AsPointF );
			_gp.AddLine( _p_a1.AsPointF, _p_a2.AsPointF );
			_gp.AddLine( _p_a2.AsPointF, _p_b2.AsPointF );
			
			// Starts a new figure so the mark is not joined to _p_b2 by a stray line.
			_gp.StartFigure();
			// The offset runs from a1 toward b1 with length _d. tmp1 = a1 + offset and tmp2 = mid
			// + offset give a mark parallel to a1→mid.
			Point3d tmp1 = new Point3d( _p_b1 );
			tmp1.Subtract( _p_a1 );
			tmp1.ScaleTo( _d );
			_p_mid = Point3d.Mid( _p_a1, _p_a2 );
			
			Point3d tmp2 = new Point3d( tmp1 );
			tmp1.Add( _p_a1 );
			
			tmp2.Add( _p_mid );
			_gp.AddLine( tmp1.AsPointF, tmp2.AsPointF );
			_gp.AddLine( tmp2.AsPointF, _p_mid.AsPointF );
			_gp.StartFigure();
			// Reusing tmp1 and tmp2 is possible because AddLine has already taken their
			// coordinates as PointF values.
			tmp1.Set( _p_b2 );
			tmp1.Subtract( _p_a2 );
			tmp1.ScaleTo( _d );
			
			tmp2.Set( tmp1 );
			tmp1.Add( _p_a2 );
			
			tmp2.Add( _p_mid );
			_gp.AddLine( tmp1.AsPointF, tmp2.AsPointF );
			_gp.AddLine( tmp2.AsPointF, _p_mid.AsPointF );

			
			// Start angle is the XY direction a1→b1; the sweep runs to a2→b2.
			double al = (float)_p_a1.DistanceXY( _p_b1 );
			_ang_start = (al > 0.000001) ? (float)Point3d.getAngle( (_p_b1.x-_p_a1.x) /al, (_p_b1.y-_p_a1.y)/al ) :0;
			
			al = (float)_p_b2.DistanceXY( _p_a2 );
			_ang_sweep = (al > 0.000001) ? (float)Point3d.getAngle( (_p_b2.x-_p_a2.x) /al, (_p_b2.y-_p_a2.y)/al ) :0;
			_ang_sweep = Point3d.roundAngle( _ang_sweep - _ang_start );
			// Final _d is a third of the shorter XY arm, with a 0.001 floor.
			_d = Math.Max(0.001,(Math.Min( _p_b1.DistanceXY( _p_a1 ), _p_b2.DistanceXY( _p_a2 ) ))/3.0);
         createMarkers();
		}
      #endregion

      #region members
      Point3d _p_a1, _p_a2;
		Point3d _p_b1, _p_b2;
		#endregion
	}
	#endregion

   /// <summary>
   /// Every handler returns null. The CanvasObject overloads forward to the Canvas overloads
   /// through o.TheCanvas, so they return null too.
   /// </summary>
   [EditorBrowsable(EditorBrowsableState.Never)]
   public class CanvasActions
   {
      public Region MouseDown( System.Windows.Forms.MouseEventArgs e, Canvas d ){ return null;   }
      public Region MouseMove( System.Windows.Forms.MouseEventArgs e, Canvas d ){ return null;   }
      public Region MouseDrag( System.Windows.Forms.MouseEventArgs e, Canvas d ){ return null;   }
      public Region MouseUp( System.Windows.Forms.MouseEventArgs e, Canvas d ){ return null;   }
      public Region KeyDown( System.Windows.Forms.MouseEventArgs e, Canvas d ){ return null;   }
      public Region KeyUp( System.Windows.Forms.MouseEventArgs e, Canvas d ){ return null;   }

      public Region MouseDown( System.Windows.Forms.MouseEventArgs e, CanvasObject o ){ return MouseDown(e, o.TheCanvas );   }
      public Region MouseMove( System.Windows.Forms.MouseEventArgs e, CanvasObject o ){ return MouseMove(e, o.TheCanvas );   }
      public Region MouseDrag( System.Windows.Forms.MouseEventArgs e, CanvasObject o ){ return MouseDrag(e, o.TheCanvas );   }
      public Region MouseUp( System.Windows.Forms.MouseEventArgs e, CanvasObject o ){ return MouseUp(e, o.TheCanvas );   }
      public Region ObjectEnter( System.Windows.Forms.MouseEventArgs e, CanvasObject o ){ return null;   }
      public Region ObjectLeave( System.Windows.Forms.MouseEventArgs e, CanvasObject o ){ return null;   }
      public Region KeyDown( System.Windows.Forms.MouseEventArgs e, CanvasObject o ){ return KeyDown(e, o.TheCanvas );   }
      public Region KeyUp( System.Windows.Forms.MouseEventArgs e, CanvasObject o ){ return KeyUp(e, o.TheCanvas );   }
   }
}
