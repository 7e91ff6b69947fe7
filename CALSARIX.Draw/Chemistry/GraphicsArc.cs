/*
 * Stores an elliptical arc as an unrotated bounding box (Coords), two end points held in a node
 * property, and a RotationAngle with cached rotation centers. GetArcParams turns the box and end
 * points into a center, a start angle and a sweep. Those values feed the bounding box, the
 * self-rotation center and the rotated-ellipse center. Translate moves the box and end points
 * together and refreshes the cached centers. Rotate changes only the angle and chooses a pivot
 * according to SelfRotate. ResizeAfterRotation and Write adapt the arc for resizing on screen and
 * for output through SkcWriter.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Xml.Serialization;
using CALSARIX.Draw.Nodes; /* AgeUp */
using CALSARIX.Draw.Utils; /* ObjDrawStyle */
using CALSARIX.Draw.Chemistry.IO;
/** \addtogroup Chemistry
 *  @{*/
namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// This is an elliptical arc. 
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicsArc : GraphicsGenericLine
	{
		/// <summary> 
		/// chem object for arc. used by Foundation, but not usable by customers.
		/// </summary>
		public static NodeProperty OTYPE = NodeProperty.Create("chem arc");

		/// <summary> 
		/// arc end points. used by Foundation, but not usable by customers.
		/// </summary>
		public static NodeProperty END_POINTS = NodeProperty.Create("arc end points");

		/// <summary>
		/// Center used for the rotated arc. It stays null until Rotate or the setter assigns it, or
		/// until the getter computes it lazily for a nonzero angle.
		/// </summary>
		private Point3d cor;
		/// <summary>
		/// Cached self-rotation center. It is the midpoint of the end points when the sweep is at
		/// most π, otherwise the ellipse center. Translate and Rotate refresh it, and Rotate clears
		/// it when rotating about an outside center.
		/// </summary>
		private Point3d frcor;
		/// <summary>
		/// Self-rotation mode. An absolute value of 1 means the arc rotates about its own center,
		/// and the SelfRotate setter normalizes any other value it stores.
		/// </summary>
		private int selfrot;
		/// <summary>
		/// Holds the earlier cor while self-rotation is toggled. The SelfRotate setter alternately
		/// saves cor here and then uses and clears it.
		/// </summary>
		private CALSARIX.Draw.Utils.Point3d frmutcor;
		public GraphicsArc()
			: base(OTYPE)
		{
			selfrot = 0;
		}

		#region Node overrides
		/// <summary>
		///  duplicates this node and all its children
		/// </summary>
		public override object Clone()
		{
			GraphicsArc newObj = new GraphicsArc();
			newObj.CopyProperties(this);
			return newObj;
		}
		/// <summary> 
		/// removes all node properties and re-initializes them to be a copy of the specified node.
		/// </summary>
		public override void CopyProperties(CALSARIX.Draw.Nodes.Node newObj)
		{
			// A node that is not a GraphicsArc is ignored entirely, so in that case even the base
			// properties are not copied.
			GraphicsArc arc = newObj as GraphicsArc;
			if (arc == null)
			{
				return;
			}
			// Reading arc.CenterOfRotation may compute and cache a center on the source arc when
			// its angle is nonzero.
			this.CenterOfRotation = arc.CenterOfRotation;
			this.RotationAngle = arc.RotationAngle;
			this.selfrot = arc.selfrot;
			this.frcor = arc.frcor;
			this.frmutcor = arc.frmutcor;

			base.CopyProperties(newObj);
		}
		#endregion

		#region GraphicsArc methods and properties
		/// <summary>
		/// The points are kept as a node property rather than as a serialized field.
		/// </summary>
		[XmlIgnore]
		public Point3d[] EndPoints
		{
			get
			{
				// A stored Point3d[] is returned without a copy from this getter. Resize changes
				// the returned points and never writes them back.
				object o = this.GetProperty(END_POINTS);
				Point3d[] ret = null;
				if (o != null)
				{
					if (o is Point3d[])
						ret = (Point3d[])o;
					else
					{
						// Any other array is converted element by element. The cast throws if the
						// value is not an array, and Array.Copy throws if an element is not a
						// Point3d.
						System.Array a = (System.Array)o;
						ret = new Point3d[a.Length];
						System.Array.Copy(a, ret, a.Length);
					}
				}
				// The result is null when no end points are set, and callers such as Translate
				// index it without checking. End points must therefore exist first.
				return ret;
			}

			set
			{
				SetProperty(END_POINTS, value);
			}
		}

		/// <summary>
		/// Translates this object's coordinate values by the specified vector components.
		/// </summary>
		public override void Translate(double xtrans, double ytrans, double ztrans)
		{
			// Copies are translated and then assigned, so the stored points change only through
			// the Coords and EndPoints setters.
			Point3d[] newCoords = { new Point3d(this.Coords[0]), new Point3d(this.Coords[1]) };
			Point3d[] endPts = { new Point3d(this.EndPoints[0]), new Point3d(this.EndPoints[1]) };
			Translate(newCoords, endPts, xtrans, ytrans, ztrans);

			// Undoable is off while the two arrays are assigned, and the move is then reported
			// once as a translation event.
			bool oldUndoable = this.Undoable;
			this.Undoable = false;
			this.Coords = newCoords;
			this.EndPoints = endPts;
			// The self center is recomputed from the moved points. An existing cor is replaced by
			// it whatever its source, while a null cor stays null so the getter can still compute
			// it lazily.
			frcor = this.RecalcCenterOfSelfRotation();
			if (cor != null)
			{
				cor = frcor;
			}
			this.Undoable = oldUndoable;

			// An undo event needs both the global UNDOABLE switch and this node's Undoable flag.
			if (CALSARIX.Draw.Nodes.Node.UNDOABLE && this.Undoable)
			{
				this.undoManager.FireTranslationEvent(this, xtrans, ytrans, ztrans);
			}
		}

		/// <summary>
		/// Translates this object's coordinate values by the specified vector components.
		/// </summary>
		public override void Translate(double xtrans, double ytrans)
		{
			// A 2D move is a 3D move with a zero z component.
			Translate(xtrans, ytrans, 0.0);
		}

		/// <summary>
		/// Translates this object's coordinate values by the specified vector components.
		/// </summary>
		private void Translate(Point3d[] coords, Point3d[] ends, double xtrans, double ytrans, double ztrans)
		{
			// The crop is moved once per call, on top of the points. The ends argument may be
			// null, in which case only coords move.
			this.TranslateCrop(xtrans, ytrans);
			// Points are changed in place, so the caller's arrays hold the result;
			// ResizeAfterRotation relies on this.
			foreach (Point3d p in coords)
			{
				p.Translate(xtrans, ytrans, ztrans);
			}
			if (ends != null)
			{
				foreach (Point3d p in ends)
				{
					p.Translate(xtrans, ytrans, ztrans);
				}
			}
		}

		/// <summary>
		/// Resizes this object based on passed ratio, with specified origin.
		/// </summary>
		public override void Resize(double originx, double originy,
			double ratiox, double ratioy)
		{
			double deltax;
			double deltay;
			Point3d[] oldEnds = new Point3d[2];
			Console.WriteLine("resize: " + originx + " " + originy + " " + ratiox + " " + ratioy);
			// These are the same point objects EndPoints returns, and they are moved in place
			// below.
			oldEnds[0] = EndPoints[0];
			oldEnds[1] = EndPoints[1];
			// The product equals cos(2·angle)/2, which is negative for angles in (π/4, 3π/4) or
			// (5π/4, 7π/4), so near a quarter turn the x and y ratios swap. For example, angle π/2
			// gives −0.5 and swaps, while angle 0 gives 0.5 and does not. The swapped ratios also
			// go to base.Resize.
			if (Math.Sin(RotationAngle + 0.7853981633974483) * Math.Cos(RotationAngle + 0.7853981633974483) < 0)
			{
				double swap = ratiox;
				ratiox = ratioy;
				ratioy = swap;
			}
			// Each delta moves p to origin + ratio·(p − origin). For origin 0, x 2 and ratio 3: 0
			// − 3·(−2) − 2 = 4, so the new x is 6.
			deltax = originx - ratiox * (originx - oldEnds[0].x) - oldEnds[0].x;
			deltay = originy - ratioy * (originy - oldEnds[0].y) - oldEnds[0].y;
			oldEnds[0].Translate(deltax, deltay);
			deltax = originx - ratiox * (originx - oldEnds[1].x) - oldEnds[1].x;
			deltay = originy - ratioy * (originy - oldEnds[1].y) - oldEnds[1].y;
			oldEnds[1].Translate(deltax, deltay);
			base.Resize(originx, originy, ratiox, ratioy);
		}

		/// <summary>
		/// Scales the unrotated box crds and the end points inits so that the rotated arc's visible
		/// box scales by ratiox and ratioy. The end points are moved in place, crds is replaced by
		/// a new array, and a final shift pins an edge of the old visible box.
		/// </summary>
		public void ResizeAfterRotation(ref Point3d[] crds, ref Point3d[] inits, double originx, double originy,
			double ratiox, double ratioy)
		{
			double deltax = 0;
			double deltay = 0;
			Point3d p_lt = new Point3d();
			Point3d p_rb = new Point3d();
			// The visible box before scaling, used at the end to anchor the result.
			GetBoundingPoints(crds, inits, ref p_lt, ref p_rb);
			Point3d[] oldcoords = { new Point3d(crds[0]), new Point3d(crds[1]) };
			// The box must have nonzero width and height, since they divide the fractions below.
			double width = oldcoords[1].x - oldcoords[0].x;
			double height = oldcoords[1].y - oldcoords[0].y;
			// These are the end-point span and the first end point's offset as fractions of the
			// box, used to rebuild the box later. For a box with x from 0 to 10 and ends at 2 and
			// 7, width1 is 0.5 and xlt is 0.2. If the ends move to 4 and 14, the new width is 20
			// and the left edge is 4 − 0.2·20 = 0.
			double width1 = (inits[1].x - inits[0].x) / width;
			double height1 = (inits[1].y - inits[0].y) / height;
			double xlt = (inits[0].x - oldcoords[0].x) / width;
			double ylt = (inits[0].y - oldcoords[0].y) / height;
			double cx = (CenterOfRotation.x - oldcoords[0].x) / width;
			double cy = (CenterOfRotation.y - oldcoords[0].y) / height;
			// Normalized corners with y growing upward: [0] gets the smaller x and larger y, and
			// [1] the larger x and smaller y.
			Point3d[] oldinits = { new Point3d(inits[0]), new Point3d(inits[1]) };
			if (inits[0].x > inits[1].x)
			{
				oldinits[1].x = inits[0].x;
				oldinits[0].x = inits[1].x;
			}
			if (inits[0].y < inits[1].y)
			{
				oldinits[1].y = inits[0].y;
				oldinits[0].y = inits[1].y;
			}
			double angle = this.RotationAngle;
			float rotateAngle = RotationAngle;
			double deltax2 = 0;
			double deltay2 = 0;
			double deltax4 = 0;
			double deltay4 = 0;
			// These keep the requested ratios. The signs of ratiox4 and ratioy5 flip when the far
			// corner is chosen as anchor, and the final shift reads them.
			double ratiox4 = ratiox;
			double ratioy4 = ratioy;
			double ratioy5 = ratioy;
			double originy5 = originy;
			// The anchor corner is chosen by the angle's quadrant and by which corner is nearer in
			// x. The angle is then folded into the first quadrant. An angle of exactly 2π matches
			// no branch, so the origin and angle stay as passed.
			if (ratiox != 1)
			{
				//shift to the right angle;
				if (rotateAngle >= 0 && rotateAngle <= MathUtils.PI / 2)
				{
					if (Math.Abs(originx - oldinits[0].x) <= Math.Abs(originx - oldinits[1].x))
					{
						originx = oldinits[0].x;
						originy = oldinits[0].y;
					}
					else
					{
						originx = oldinits[1].x;
						originy = oldinits[1].y;
						ratiox4 = -ratiox4;
					}
				}
				else if (rotateAngle > MathUtils.PI / 2 && rotateAngle <= MathUtils.PI)
				{
					if (Math.Abs(originx - oldinits[0].x) <= Math.Abs(originx - oldinits[1].x))
					{
						originx = oldinits[1].x;
						originy = oldinits[0].y;
					}
					else
					{
						originx = oldinits[0].x;
						originy = oldinits[1].y;
						ratiox4 = -ratiox4;
					}
					angle = Math.PI - rotateAngle;
				}
				else if (rotateAngle > MathUtils.PI && rotateAngle <= (MathUtils.PI * 3 / 2))
				{
					if (Math.Abs(originx - oldinits[0].x) <= Math.Abs(originx - oldinits[1].x))
					{
						originx = oldinits[1].x;
						originy = oldinits[1].y;
					}
					else
					{
						originx = oldinits[0].x;
						originy = oldinits[0].y;
						ratiox4 = -ratiox4;
					}
					angle = Math.PI + rotateAngle;
				}
				else if (rotateAngle > MathUtils.PI * 3 / 2 && rotateAngle < MathUtils.PI * 2)
				{
					if (Math.Abs(originx - oldinits[0].x) <= Math.Abs(originx - oldinits[1].x))
					{
						originx = oldinits[0].x;
						originy = oldinits[1].y;
					}
					else
					{
						originx = oldinits[1].x;
						originy = oldinits[0].y;
						ratiox4 = -ratiox4;
					}
					angle = Math.PI * 2 - rotateAngle;
				}
				// The x stretch is split along the rotated axes. For example, ratiox 2 at π/6
				// gives ratioy 1.5 and ratiox ≈ 1.866. ratioy is computed first because ratiox is
				// overwritten next.
				ratioy = (ratiox - 1) * Math.Sin(angle) + 1;
				ratiox = (ratiox - 1) * Math.Cos(angle) + 1;
				deltax2 = originx - ratiox * (originx - inits[0].x) - inits[0].x;
				deltay2 = originy - ratioy * (originy - inits[0].y) - inits[0].y;
				deltax4 = originx - ratiox * (originx - inits[1].x) - inits[1].x;
				deltay4 = originy - ratioy * (originy - inits[1].y) - inits[1].y;
			}

			// The y pass uses the saved ratioy4 and originy5 because the x pass may have changed
			// ratioy and originy. Its deltas add to those of the x pass, and here the farther
			// corner in y is chosen.
			if (!ratioy4.Equals(1))
			{
				if (rotateAngle >= 0 && rotateAngle <= MathUtils.PI / 2)
				{

					if (Math.Abs(originy5 - oldinits[0].y) >= Math.Abs(originy5 - oldinits[1].y))
					{
						originx = oldinits[0].x;
						originy = oldinits[1].y;
					}
					else
					{
						originx = oldinits[1].x;
						originy = oldinits[0].y;
						ratioy5 = -ratioy5;
					}
				}
				else if (rotateAngle > MathUtils.PI / 2 && rotateAngle <= MathUtils.PI)
				{
					if (Math.Abs(originy5 - oldinits[0].y) >= Math.Abs(originy5 - oldinits[1].y))
					{
						originx = oldinits[0].x;
						originy = oldinits[0].y;
					}
					else
					{
						originx = oldinits[1].x;
						originy = oldinits[1].y;
						ratioy5 = -ratioy5;
					}
					angle = Math.PI - rotateAngle;
				}
				else if (rotateAngle > MathUtils.PI && rotateAngle <= (MathUtils.PI * 3 / 2))
				{
					if (Math.Abs(originy5 - oldinits[0].y) >= Math.Abs(originy5 - oldinits[1].y))
					{
						originx = oldinits[1].x;
						originy = oldinits[0].y;
					}
					else
					{
						originx = oldinits[0].x;
						originy = oldinits[1].y;
						ratioy5 = -ratioy5;
					}
					angle = Math.PI + rotateAngle;
				}
				else if (rotateAngle > MathUtils.PI * 3 / 2 && rotateAngle < MathUtils.PI * 2)
				{
					if (Math.Abs(originy5 - oldinits[0].y) >= Math.Abs(originy5 - oldinits[1].y))
					{
						originx = oldinits[1].x;
						originy = oldinits[1].y;
					}
					else
					{
						originx = oldinits[0].x;
						originy = oldinits[0].y;
						ratioy5 = -ratioy5;
					}
					angle = Math.PI * 2 - rotateAngle;
				}
				// Compared with the x pass, sine and cosine trade places.
				ratiox = (ratioy4 - 1) * Math.Sin(angle) + 1;
				ratioy = (ratioy4 - 1) * Math.Cos(angle) + 1;
				deltax2 += originx - ratiox * (originx - inits[0].x) - inits[0].x;
				deltay2 += originy - ratioy * (originy - inits[0].y) - inits[0].y;
				deltax4 += originx - ratiox * (originx - inits[1].x) - inits[1].x;
				deltay4 += originy - ratioy * (originy - inits[1].y) - inits[1].y;
			}
			inits[0].Translate(deltax2, deltay2);
			inits[1].Translate(deltax4, deltay4);
			width = (inits[1].x - inits[0].x) / width1;
			height = (inits[1].y - inits[0].y) / height1;
			oldcoords[0].x = inits[0].x - xlt * width;
			oldcoords[0].y = inits[0].y - ylt * height;
			oldcoords[1].x = oldcoords[0].x + width;
			oldcoords[1].y = oldcoords[0].y + height;
			// Through ref, the caller receives the rebuilt box.
			crds = oldcoords;

			Point3d p_lt2 = new Point3d();
			Point3d p_rb2 = new Point3d();
			GetBoundingPoints(crds, inits, ref p_lt2, ref p_rb2);
			// When y is unscaled, vertical centers are aligned and the left or right edge is kept
			// according to the sign of ratiox4. When x is unscaled, horizontal centers are
			// aligned. When both are 1, the second block wins.
			if (ratioy5.Equals(1))
			{
				deltay = (p_lt.y + p_rb.y) / 2 - (p_lt2.y + p_rb2.y) / 2;
				deltax = ratiox4 > 0 ? p_lt.x - p_lt2.x : p_rb.x - p_rb2.x;
			}

			if (ratiox4.Equals(1))
			{
				deltax = (p_lt.x + p_rb.x) / 2 - (p_lt2.x + p_rb2.x) / 2;
				deltay = ratioy5 < 0 ? p_lt.y - p_lt2.y : p_rb.y - p_rb2.y;
			}

			if (Math.Abs(ratiox4) != 1 && Math.Abs(ratioy5) != 1)
			{
				if (ratiox4 > 0)
				{
					deltax = p_lt.x - p_lt2.x;
					deltay = ratioy5 < 0 ? p_lt.y - p_lt2.y : p_rb.y - p_rb2.y;
				}
				else
				{
					deltax = p_rb.x - p_rb2.x;
					deltay = ratioy5 < 0 ? p_lt.y - p_lt2.y : p_rb.y - p_rb2.y;
				}
			}
			// The final shift also moves the crop through the private Translate.
			Translate(crds, inits, deltax, deltay, 0);
			crds = oldcoords;
		}
		/// <summary>
		/// Grows a box with y upward: lt holds the minimum x and maximum y, and rb the maximum x
		/// and minimum y.
		/// </summary>
		void UpdateBoundingPoints(Point3d p, ref Point3d lt, ref Point3d rb)
		{
			if (p.x < lt.x)
				lt.x = p.x;
			if (p.x > rb.x)
				rb.x = p.x;
			if (p.y > lt.y)
				lt.y = p.y;
			if (p.y < rb.y)
				rb.y = p.y;
		}
		/// <summary>
		/// Starts from the end points, adds the box's side midpoints that pass the angle tests,
		/// pads each side by 0.1, rotates the corners about the drawing center, and widens the
		/// result with the rotated corners.
		/// </summary>
		void GetBoundingPoints(Point3d[] crds, Point3d[] inits, ref Point3d lt, ref Point3d rb)
		{
			Point3d oCoord;
			double astart, sweep_angle;
			GetArcParams(crds, inits, out oCoord, out astart, out sweep_angle);
			lt.x = inits[0].x <= inits[1].x ? inits[0].x : inits[1].x;
			rb.x = inits[0].x > inits[1].x ? inits[0].x : inits[1].x;
			lt.y = inits[0].y >= inits[1].y ? inits[0].y : inits[1].y;
			rb.y = inits[0].y < inits[1].y ? inits[0].y : inits[1].y;
			// Each block takes astart minus an axis angle, shifts it by −2π when positive, and
			// compares it with the sweep to decide whether that side midpoint of crds joins the
			// box.
			double a1 = astart - 0;
			if (a1 > 0) a1 -= Math.PI * 2;
			if ((a1 < sweep_angle && sweep_angle >= 0.0) || (a1 > sweep_angle && sweep_angle < 0.0))
			{
				UpdateBoundingPoints(new Point3d(crds[1].x, (crds[1].y + crds[0].y) / 2), ref lt, ref rb);
			}
			a1 = astart - Math.PI / 2;
			if (a1 > 0) a1 -= Math.PI * 2;
			if ((a1 < sweep_angle && sweep_angle >= 0.0) || (a1 > sweep_angle && sweep_angle < 0.0))
			{
				UpdateBoundingPoints(new Point3d((crds[1].x + crds[0].x) / 2, crds[0].y), ref lt, ref rb);
			}
			a1 = astart - Math.PI;
			if (a1 > 0) a1 -= Math.PI * 2;
			if ((a1 < sweep_angle && sweep_angle >= 0.0) || (a1 > sweep_angle && sweep_angle < 0.0))
			{
				UpdateBoundingPoints(new Point3d(crds[0].x, (crds[1].y + crds[0].y) / 2), ref lt, ref rb);
			}
			a1 = astart + Math.PI / 2;
			if (a1 > 0) a1 -= Math.PI * 2;
			if ((a1 < sweep_angle && sweep_angle >= 0.0) || (a1 > sweep_angle && sweep_angle < 0.0))
			{
				UpdateBoundingPoints(new Point3d((crds[1].x + crds[0].x) / 2, crds[1].y), ref lt, ref rb);
			}
			lt.x -= 0.1;
			rb.x += 0.1;
			lt.y += 0.1;
			rb.y -= 0.1;
			Point3d cr = null;
			// The pivot follows the RecalcCenterOfSelfRotation rule in self-rotation mode,
			// otherwise it is cor.
			if (Math.Abs(selfrot) == 1)
			{
				cr = Math.Abs(sweep_angle) <= Math.PI ? Point3d.Mid(inits[0], inits[1]) : new Point3d(oCoord);
			}
			else
			{
				cr = new Point3d(cor);
			}
			Point3d lb = new Point3d(lt.x, rb.y);
			Point3d rt = new Point3d(rb.x, lt.y);

			lt.RotateAround(cr, RotationAngle);
			rb.RotateAround(cr, RotationAngle);
			lb.RotateAround(cr, RotationAngle);
			rt.RotateAround(cr, RotationAngle);
			UpdateBoundingPoints(lb, ref lt, ref rb);
			UpdateBoundingPoints(rt, ref lt, ref rb);
		}
		/// <summary>
		/// The center is the box midpoint and the radii are half the box. End points are scaled
		/// onto a unit circle before getAngle. The sweep is start minus end, with 2π added when
		/// negative: start 0 and end π/2 give 3π/2. A zero radius divides by zero.
		/// </summary>
		public static void GetArcParams(Point3d[] coords, Point3d[] endPt, out Point3d oCoord, out double astart, out double sweep_angle)
		{
			oCoord = Point3d.Mid(coords[0], coords[1]);
			double rx = Math.Abs(coords[1].x - oCoord.x);
			double ry = Math.Abs(coords[1].y - oCoord.y);
			astart = Point3d.getAngle((endPt[0].x - oCoord.x) / rx, (endPt[0].y - oCoord.y) / ry);
			double a2 = Point3d.getAngle((endPt[1].x - oCoord.x) / rx, (endPt[1].y - oCoord.y) / ry);
			sweep_angle = astart - a2;
			if (sweep_angle < 0)
				sweep_angle += Math.PI * 2;
		}

		/// <summary>
		/// Gets the Center of rotation property.
		/// </summary>
		public Point3d CenterOfRotation
		{
			get
			{
				// With a zero angle and no center set, null is returned.
				if (cor == null)
				{
					if (RotationAngle != 0)
					{
						frcor = RecalcCenterOfSelfRotation();
						cor = frcor;
					}
				}
				return cor;
			}
			set
			{
				cor = value;
			}
		}
		public int SelfRotate
		{
			get
			{
				return selfrot;
			}
			set
			{
				// A request for 1 becomes −1 when the current value is neither 0 nor 1.
				if (value == 1 && selfrot != 0 && selfrot != 1)
					value = -1;
				// The self center is rotated about cor (saving cor in frmutcor) or about frmutcor
				// (clearing it), by RotationAngle for −1 and by its negative otherwise, and the
				// arc is moved by the resulting offset. Any value other than −1 is stored negated,
				// so 2 becomes −2.
				if (value == -1 && selfrot != -1 || (Math.Abs(selfrot) == 1 && value > 1))
				{
					CALSARIX.Draw.Utils.Point3d p1 = RecalcCenterOfSelfRotation();
					CALSARIX.Draw.Utils.Point3d p2 = new Point3d(p1);
					float r = RotationAngle;
					if (value != -1)
					{
						r = -RotationAngle;
						value = -value;
					}
					if (frmutcor == null)
					{
						frmutcor = cor;
						p1.RotateAround(cor, r);
					}
					else
					{
						p1.RotateAround(frmutcor, r);
						frmutcor = null;
					}
					p1.Subtract(p2);
					Translate(p1.x, p1.y);
				}
				selfrot = value;
			}
		}

		/// <summary>
		/// Null until Rotate or Translate computes it.
		/// </summary>
		public Point3d CenterOfSelfRotation
		{
			get
			{
				return frcor;
			}
		}

		/// <summary>
		/// For sweeps up to π, the box center is rotated about cor, or about itself when cor is
		/// null, which leaves it unchanged. Larger sweeps return the unrotated center.
		/// </summary>
		public Point3d CenterOfRotatedEllipse
		{
			get
			{
				Point3d oCoord = new Point3d();
				double astart, sweep_angle;
				GetArcParams(Coords, EndPoints, out oCoord, out astart, out sweep_angle);
				if (Math.Abs(sweep_angle) <= Math.PI)
				{
					Point3d pr = cor == null ? oCoord : cor;
					oCoord.RotateAround(pr, RotationAngle);
				}
				return oCoord;
			}
		}

		private Point3d RecalcCenterOfSelfRotation()
		{
			Point3d center;
			double sx, ex;
			GetArcParams(Coords, EndPoints, out center, out sx, out ex);
			if (Math.Abs(ex) <= Math.PI)
			{
				return Point3d.Mid(EndPoints[0], EndPoints[1]);
			}
			else
			{
				return center;
			}
		}

		/// <summary>
		/// Rotates the box center about cor. For sweeps up to π it is then rotated back about the
		/// midpoint of the rotated end points.
		/// </summary>
		private Point3d RecalcEllipseCenter()
		{
			Point3d oCoord;
			double ex, sx;
			GetArcParams(Coords, EndPoints, out oCoord, out sx, out ex);
			Point3d frmut = new Point3d(oCoord);
			frmut.RotateAround(this.cor, RotationAngle);
			if (Math.Abs(ex) <= Math.PI)
			{
				//small arc, should be halved
				Point3d p3 = new Point3d(EndPoints[0]);
				Point3d p4 = new Point3d(EndPoints[1]);
				p3.RotateAround(this.cor, RotationAngle);
				p4.RotateAround(this.cor, RotationAngle);
				Point3d mid = Point3d.Mid(p3, p4);
				frmut.RotateAround(mid, -RotationAngle);
			}
			return frmut;
		}

		/// <summary>
		/// Recalculates the self self-rotation center of coords if needed.
		/// </summary>
		public void ResetCenterOfRotation()
		{
			// When the cached self center is stale, the arc moves so its box center lands on the
			// recomputed ellipse center.
			if (false == RecalcCenterOfSelfRotation().Equals(frcor))
			{
				Point3d p = new Point3d(RecalcEllipseCenter());
				p.Subtract(Point3d.Mid(Coords[0], Coords[1]));
				this.Translate(p.x, p.y);

			}
		}
		/// <summary>
		/// Rotates this object by the passed theta (radians).
		/// </summary>
		public override void Rotate(Point3d centerOfRotation, double theta)
		{
			// A zero or NaN angle changes nothing and fires no event.
			if (theta == 0.0 || Double.IsNaN(theta))
				return;
			// The angle is subtracted, then wrapped: 0.2 − 0.5 gives −0.3, which becomes about
			// 5.983.
			this.RotationAngle -= (float)theta;
			//'adjust RotationAngle value to range from 0 to 2PI'
			if (this.RotationAngle > 2 * MathUtils.PI)
			{
				this.RotationAngle -= 2 * MathUtils.PI;
			}
			else
			{
				while (this.RotationAngle < 0)
					this.RotationAngle += 2 * MathUtils.PI;
			}
			// In self-rotation mode, the first rotation sets both centers and later ones realign
			// the arc. Otherwise the caller's pivot is kept and the self center is discarded.
			if (Math.Abs(SelfRotate) == 1)
			{
				if (frcor == null)
				{
					frcor = RecalcCenterOfSelfRotation();
					cor = frcor;
				}
				else
				{
					if (cor == null)
					{
						cor = frcor;
					}
					ResetCenterOfRotation();
				}
			}
			else
			{
				this.cor = centerOfRotation;
				frcor = null;

			}

			this.AgeUp();
			if (CALSARIX.Draw.Nodes.Node.UNDOABLE && this.Undoable)
			{
				// The event records the caller's pivot even in self-rotation mode.
				this.undoManager.FireRotateEvent(this, new Point3d(centerOfRotation), theta);
			}
		}
		/// <summary>
		/// Writes the type, the base properties, the box, the end points truncated to short Sk
		/// coordinates, and the rotation only when it is nonzero, in that order.
		/// </summary>
		public override void Write(SkcWriter w, ArrayList al)
		{
			w.WriteObjectProperty(SkcWriter.SkObjectsType.arc);

			base.Write(w, al);


			ChemGraphicsObject.SkRect r = this.CTCoords2SkCoords(Coords, w);

			short left = r.leftx;
			short top = r.topy;
			short right = r.rightx;
			short bottom = r.bottomy;

			w.WritePropertyList(SkcWriter.SkPropertiesType.Obj_coords,
				left, top,
				right, bottom);
			Point3d[] ends = EndPoints;
			w.WritePropertyList(SkcWriter.SkPropertiesType.Arc_endpts,
				(short)SkcWriter.objx2skx(ends[0].x), (short)SkcWriter.objy2sky(ends[0].y),
				(short)SkcWriter.objx2skx(ends[1].x), (short)SkcWriter.objy2sky(ends[1].y));
			if (this.RotationAngle != 0.0)
			{
				w.WriteFloatProperty(SkcWriter.SkPropertiesType.Arc_Rotation, (float)RotationAngle);
			}
		}
		#endregion
	}
}
/** @}*/
