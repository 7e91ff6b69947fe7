/*
 * Represents a polyline spline whose points are the node's Coords, exposed again as PolyPoints for
 * serialization. It rotates by turning every point about the pivot and reports itself as
 * smoothable. It writes either a smooth or a plain spline record, depending on Poly_Smoothed,
 * followed by the full point list.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Summary description for GraphicsSpline.
	/// </summary>
	/// 
	[EditorBrowsable( EditorBrowsableState.Never )]
	public class GraphicsSpline : GraphicsGenericLine
	{
		public static NodeProperty OTYPE = NodeProperty.Create("chem spline");
		
		//PolyPoints property is a parallel to the coords, used by the serialization process
		public override Object Clone()
		{
			GraphicsSpline retVal = new GraphicsSpline();
			retVal.CopyProperties(this);
			return retVal;
		}

		/// <summary>
		/// The getter and setter pass straight through to Coords, so both names refer to the same
		/// points.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public Point3d[] PolyPoints
		{
			get
			{
                return this.Coords;
			}
			set
			{
                this.Coords = value;
			}
		}
		

        public override bool IsSmoothable	{ get { return true; }}
 
        /// <summary>
        /// Unlike GraphicsShape, every point is rotated individually and RotationAngle is left
        /// untouched; a zero or NaN angle returns with no change and no undo event.
        /// </summary>
        public override void Rotate(Point3d centerOfRotation, double theta)
        {
            if (theta == 0 || double.IsNaN(theta))
				return;
            Point3d[] rotatedCoords = PolyPoints;
            int count = rotatedCoords.Length;
            int i;
            for (i = 0; i < count; ++i)
            {
                rotatedCoords[i].RotateAround(centerOfRotation, theta);
            }
            PolyPoints = rotatedCoords;
			AgeUp();
			if (UNDOABLE && Undoable)
			{
                undoManager.FireRotateEvent(this, new Point3d(centerOfRotation), theta);
			}

        }


		/// <summary>
		/// protected constructor called by inheriting classes
		/// </summary>
		/// <param name="inhType">derived class should pass its own NodeProperty</param>
		protected GraphicsSpline(NodeProperty inhType) : base(inhType)
		{
		}

		/// <summary>
		/// Sets Poly_Smoothed after the default constructor has assigned the chem spline type.
		/// </summary>
		public GraphicsSpline(bool smooth):this()
		{
			Poly_Smoothed = smooth;
		}
		public GraphicsSpline()
			: base(OTYPE)
		{
		}
		public override void Write(SkcWriter w, ArrayList al)
		{
			SkcWriter.SkObjectsType type;
			if (Poly_Smoothed)
			{
				type = SkcWriter.SkObjectsType.smooth_spline;
			}
			else
			{
				type = SkcWriter.SkObjectsType.spline;
			}
			w.WriteObjectProperty(type);
			base.Write(w, al);
			// Points are written last, after the type tag and the base properties, as an ArrayList
			// built from PolyPoints.
			w.WritePolyPointsProperty(SkcWriter.SkPropertiesType.Poly_points, new ArrayList(PolyPoints));
		}
	}
}
