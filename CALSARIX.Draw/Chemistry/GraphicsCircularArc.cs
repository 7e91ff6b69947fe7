using System;
using System.ComponentModel;
using System.Collections;
using System.Xml.Serialization;
using CALSARIX.Draw.Nodes; /* AgeUp */
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry.IO;
/** \addtogroup Chemistry
 *  @{*/
namespace CALSARIX.Draw.Chemistry
{
	/// <summary> 
	/// A circular arc.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicsCircularArc : GraphicsGenericLine
	{
		/// <summary> 
		/// chem object for circular arc.
		/// </summary>
		public static NodeProperty OTYPE = NodeProperty.Create("chem circular arc");
		/// <summary>
		/// circular arc points.
		/// </summary>
		public static NodeProperty CIRC_ARC_POINTS = NodeProperty.Create("circ arc points");

		#region constructors
		public GraphicsCircularArc()
			: base(OTYPE)
		{
		}
		#endregion

		#region Object Methods
		/// <summary>
		///  duplicates this node and all its children
		/// </summary>
		public override object Clone()
		{
			GraphicsCircularArc newObj = new GraphicsCircularArc();
			newObj.CopyProperties(this);
			return newObj;
		}

		#endregion

		[XmlIgnore]
		public Point3d[] CircArcPoints
		{
			get
			{
				object o = this.GetProperty(CIRC_ARC_POINTS);
				Point3d[] ret = null;
				if (o != null)
				{
					if (o is Point3d[])
					{
						// Returns deep copies, so callers may change the points freely; only the
						// setter stores them back.
						Point3d[] src = o as Point3d[];
						ret = new Point3d[src.Length];
						for (int i = 0; i < ret.Length; i++)
						{
							ret[i] = new Point3d(src[i]);
						}
					}
					else
					{
						System.Array a = (System.Array)o;
						ret = new Point3d[a.Length];
						System.Array.Copy(a, ret, a.Length);
					}
				}
				return ret;
			}

			set
			{
				SetProperty(CIRC_ARC_POINTS, value);
			}
		}

		public bool DrawAsLine
		{
			get
			{
				Point3d[] arcpts = this.CircArcPoints;
				if (arcpts != null)
				{
					Point3d mid = Point3d.Mid(arcpts[0], arcpts[1]);
					// Drawn straight when the third point lies within 1.7% of the half chord from
					// the chord midpoint; e.g. a half chord of 100 allows up to 1.7.
					if (mid.DistanceXY(arcpts[2]) < mid.DistanceXY(arcpts[0]) * 0.017)
					{
						return true;
					}
				}
				return false;
			}

			// The value is ignored; any set flattens the arc by putting the third point on the
			// chord midpoint.
			set
			{
				Point3d[] arcpts = this.CircArcPoints;
				if (arcpts != null)
				{
					arcpts[2] = Point3d.Mid(arcpts[0], arcpts[1]);
					this.CircArcPoints = arcpts;
				}
			}
		}

		/// <summary>
		/// Translates this object's coordinate values by the specified vector components.
		/// </summary>
		/// <param name="xtrans">
		/// Specifies the x vector component by which to move.
		/// </param>
		/// <param name="ytrans">
		/// Specifies the y vector component by which to move.
		/// </param>
		/// <param name="ztrans">
		/// Specifies the z vector component by which to move.
		/// </param>
		public override void Translate(double xtrans, double ytrans, double ztrans)
		{
			this.TranslateCrop(xtrans, ytrans);
			// Clone on the array is shallow, so the points are shared with the stored array and
			// moved in place.
			Point3d[] pts = this.Coords.Clone() as Point3d[];
			foreach (Point3d p in pts)
			{
				p.Translate(xtrans, ytrans, ztrans);
			}
			Point3d[] newPts = this.CircArcPoints.Clone() as Point3d[];
			foreach (Point3d p in newPts)
			{
				p.Translate(xtrans, ytrans, ztrans);
			}

			bool oldUndoable = this.Undoable;
			this.Undoable = false;
			this.CircArcPoints = newPts;
			this.Coords = pts;
			this.Undoable = oldUndoable;

			if (CALSARIX.Draw.Nodes.Node.UNDOABLE && this.Undoable)
			{
				this.undoManager.FireTranslationEvent(this, xtrans, ytrans, ztrans);
			}
		}

		/// <summary>
		/// Translates this object's coordinate values by the specified vector components.
		/// </summary>
		/// <param name="xtrans">
		/// Specifies the x vector component by which to move.
		/// </param>
		/// <param name="ytrans">
		/// Specifies the y vector component by which to move.
		/// </param>
		public override void Translate(double xtrans, double ytrans)
		{
			Translate(xtrans, ytrans, 0.0);
		}

		/// <summary>
		/// Resizes this object based on passed ratio, with specified origin.
		/// </summary>
		/// <param name="originx">
		/// X coordinate of the origin relative to which the object should be resized.
		/// </param>
		/// <param name="originy">
		/// Y coordinate of the origin relative to which the object should be resized.
		/// </param>
		/// <param name="ratiox">
		/// Scale factor for the arc points and for the bounding coordinates in x-direction.
		/// </param>
		/// <param name="ratioy">
		/// Scale factor for the bounding coordinates in y-direction.
		/// </param>
		public override void Resize(double originx, double originy,
			double ratiox, double ratioy)
		{
			double deltax;
			double deltay;
			// The four arc points scale uniformly by ratiox alone, keeping the arc circular, while
			// the box uses both ratios.
			Point3d[] oldCoords = new Point3d[4];
			double ratioy4 = ratiox;
			for (int i = 0; i < 4; i++)
			{
				// A fresh copy each time through, as the getter copies on every call.
				oldCoords[i] = CircArcPoints[i];
				deltax = originx - ratioy4 * (originx - oldCoords[i].x) - oldCoords[i].x;
				deltay = originy - ratioy4 * (originy - oldCoords[i].y) - oldCoords[i].y;
				oldCoords[i].Translate(deltax, deltay);
			}
			Point3d[] newCoords = this.Coords;
			for (int i = 0; i < newCoords.Length; i++)
			{
				newCoords[i].x = (newCoords[i].x - originx) * ratiox + originx;
				newCoords[i].y = (newCoords[i].y - originy) * ratioy + originy;
			}
			CircArcPoints = oldCoords;
			this.Coords = newCoords;
		}

		/// <summary>
		/// Rotates this object based on passed theta.
		/// </summary>
		/// <param name="centerOfRotation">
		/// Specifies the coordinates of the rotation center relative to which the object should be 
		/// rotated.
		/// </param>
		/// <param name="theta">
		/// Specifies the angle (radians) by which the object should be rotated.
		/// </param>
		public override void Rotate(Point3d centerOfRotation, double theta)
		{
			if (theta == 0.0 || Double.IsNaN(theta))
				return;
			// The arc points rotate, but the box only moves with its center and is not turned.
			Point3d[] oldApts = CircArcPoints;
			for (int i = 0; i < oldApts.Length; i++)
			{
				oldApts[i].RotateAround(centerOfRotation, theta);
			}
			CircArcPoints = oldApts;
			oldApts = this.Coords;

			Point3d mid = Point3d.Mid(oldApts[0], oldApts[1]);
			Point3d aa = new Point3d(mid);
			aa.RotateAround(centerOfRotation, theta);
			aa.Subtract(mid);
			oldApts[0].Add(aa);
			oldApts[1].Add(aa);
			this.Coords = oldApts;
			this.AgeUp();
			if (CALSARIX.Draw.Nodes.Node.UNDOABLE && this.Undoable)
			{
				this.undoManager.FireRotateEvent(this, new Point3d(centerOfRotation), theta);
			}
		}
		public override void Write(SkcWriter w, ArrayList al)
		{
			w.WriteObjectProperty(SkcWriter.SkObjectsType.circ_arc);
			Point3d pt1 = CircArcPoints[0];
			Point3d pt2 = CircArcPoints[1];
			Point3d pt3 = CircArcPoints[2];
			Point3d pt4 = CircArcPoints[3];
			// An arc drawn as a line writes its chord ends as the coords, and this changes the
			// object itself.
			if (DrawAsLine)
			{
				this.Coords = new Point3d[] { pt1, pt2 };
			}
			base.Write(w, al);

			w.WritePropertyList(SkcWriter.SkPropertiesType.Circ_Arc_Points,
				(short)SkcWriter.objx2skx(pt1.x), (short)SkcWriter.objy2sky(pt1.y),
				(short)SkcWriter.objx2skx(pt2.x), (short)SkcWriter.objy2sky(pt2.y),
				(short)SkcWriter.objx2skx(pt3.x), (short)SkcWriter.objy2sky(pt3.y),
				(short)SkcWriter.objx2skx(pt4.x), (short)SkcWriter.objy2sky(pt4.y));
			// Flag that tells readers to draw the arc as a straight segment.
			if (DrawAsLine)
			{
				w.WriteByteProperty(SkcWriter.SkPropertiesType.SKPACKDT_CIRC_ARC_DRAWNASLINE,
					1);
			}
		}
	}
}
/** @}*/
