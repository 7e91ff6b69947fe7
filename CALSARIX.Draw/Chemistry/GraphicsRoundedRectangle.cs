/*
 * Represents a rounded rectangle: two corners in Coords plus a corner curve size stored under
 * ROUNDED_RECT_CURVE and accessed through RoundedRectCurve. CorrectCurve keeps that curve within
 * the rectangle's width and height, and supplies a quarter-size default when none is set. Resize
 * scales the corners and the curve together and then clamps the curve. Write emits the curve and
 * any rotation after the shared shape data.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Summary description for GraphicsRoundedRectangle.
	/// </summary>
    /// 
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicsRoundedRectangle : GraphicsShape
	{
	
		public static NodeProperty OTYPE = NodeProperty.Create("Graphics rounded rectangle");
		/// <summary>
		/// Key for the curve point; CorrectCurve compares its x against the box width and its y
		/// against the box height.
		/// </summary>
		public static NodeProperty ROUNDED_RECT_CURVE = NodeProperty.Create("rounded rect curve");
		
		/// <summary>
		/// The same ids as the plain rectangle, plus 15.
		/// </summary>
		int [] supportedprops = new int [] {
                                        13, 
                                        15, 
                                        5,
                                        84,
                                        9,
                                        8,
                                        88, 
                                        89, 
                                        231,
                                        14
                                        };
		public override int[] SupportedProperties
		{
			get { return supportedprops;} 
		}
		

		#region Constructors
	
		public GraphicsRoundedRectangle() : base(OTYPE)
		{
		}
		public override Object Clone()
		{
			GraphicsRoundedRectangle retVal = new GraphicsRoundedRectangle();
			retVal.CopyProperties(this);
			return retVal;
		}

		#endregion

		/// <summary>
		/// Returns a curve no larger than the box spanned by c1 and c2. A null curve gives w/4 by
		/// h/4; otherwise the absolute curve is clamped, keeping its x:y ratio when y exceeds 0.01.
		/// Example: with w=10 and h=4, the curve (20,8) has ratio 2.5 and clamps to x=10, y=4, so
		/// it stays at (10,4).
		/// </summary>
		public static Point3d CorrectCurve(Point3d c1, Point3d c2, Point3d curve)
		{
			double w = Math.Abs(c1.x - c2.x), h = Math.Abs(c1.y - c2.y);

			if (curve == null)
				return new Point3d( w / 4, h / 4); //default;

			// A new point is built here, so the clamping below leaves the caller's curve object
			// unchanged.
			curve = new Point3d(Math.Abs(curve.x), Math.Abs(curve.y));
			if (curve.y > 0.01)
			{
				double ratio = curve.x / curve.y;
				if (curve.x >= w)
				{
					curve.x = w;
					curve.y = curve.x / ratio;
				}
				// This is checked after the x clamp, so a curve that is too tall is scaled down
				// again and x shrinks with it; with w=10 and h=2, the curve (5,5) becomes (2,2).
				if (curve.y >= h)
				{
					curve.y = h;
					curve.x = curve.y * ratio;
				}
				
			}
			else
			{
				// With a near-zero y the ratio cannot be used, so only x is clamped.
				if (curve.x >= w)
					curve.x = w;
			}
			return curve;
		}
		/// <summary>
		/// A null object or null Coords yields null; otherwise the stored curve is passed to the
		/// three-argument form.
		/// </summary>
		public static Point3d CorrectCurve(GraphicsRoundedRectangle gRR)
		{
            if (gRR == null)
				return null;
			Point3d [] ctrs = gRR.Coords;
			Point3d curve = gRR.RoundedRectCurve;
			if (ctrs == null)
				return null;
			return CorrectCurve(ctrs[0], ctrs[1], curve);
		}


		#region Write methods
		[System.Xml.Serialization.XmlIgnore]
		public Point3d RoundedRectCurve
		{
            get { return (Point3d)GetProperty(ROUNDED_RECT_CURVE); }
            set { SetProperty(ROUNDED_RECT_CURVE, value); }
		}

        #endregion

		#region IResizable Members

        /// <summary>
        /// Scales each corner about the origin in place, then scales the curve by the same ratios
        /// (curve (4,2) with ratios 2 and 0.5 becomes (8,1)) before re-clamping it to the new size.
        /// </summary>
        public override void Resize(double originx, double originy, double ratiox, double ratioy)
        {
            Point3d[] resizedCoords = this.Coords;
            int count = resizedCoords.Length;
            for (int i = 0; i < count; ++i)
            {
                resizedCoords[i].x = (resizedCoords[i].x - originx) * ratiox + originx;
                resizedCoords[i].y = (resizedCoords[i].y - originy) * ratioy + originy;
            }

			Point3d curve = RoundedRectCurve;
			if (curve != null)
			{
				curve.x *= ratiox;
				curve.y *= ratioy;
			}
            // Undo recording is switched off while Coords and the curve are assigned and back on
            // only if it was running; the resize is then reported through FireResizeEvent.
            bool oldUndoable = false;
            if (undoManager != null)
            {
                oldUndoable = undoManager.Running;
                undoManager.Running = false;
            }
            this.Coords = resizedCoords;
			RoundedRectCurve = curve;
			RoundedRectCurve = CorrectCurve(this);
            if (oldUndoable)
            {
                undoManager.Running = true;
            }
            if (UNDOABLE && Undoable)
            {
                undoManager.FireResizeEvent(this, originx, originy, ratiox, ratioy);
            }

        }
		
		#endregion
		
		public override void Write(SkcWriter w, ArrayList al)
		{
			w.WriteObjectProperty(SkcWriter.SkObjectsType.rounded_rect);
			base.Write(w, al);
			Point3d curve = RoundedRectCurve;
			// Unlike the rotation, the curve property is written on every call.
			w.WritePointProperty(SkcWriter.SkPropertiesType.Rounderect_curve, curve);
			if (RotationAngle != 0)
			{
				w.WriteFloatProperty(SkcWriter.SkPropertiesType.Rounderect_Rotation, (float)RotationAngle);
			}
		}
    }
}
