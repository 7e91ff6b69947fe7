/*
 * Defines a polygon node whose vertices are the shape's Coords array, exposed as PolyPoints, so it
 * can be smoothed and turned vertex by vertex instead of through a stored angle. Translate, Rotate
 * and Resize each build a new array holding the same point objects, change those points, and
 * assign the array back through PolyPoints. Resize pauses the undo manager while assigning and
 * then fires one resize event, while Rotate fires a rotate event directly. Writing puts the
 * polygon object tag, then the base shape data, then the full vertex list.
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
	/// Summary description for GraphicsPolygon.
	/// </summary>
	/// 
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicsPolygon : GraphicsShape
	{
	
		public static NodeProperty OTYPE = NodeProperty.Create("Graphics polygon");
		
		/// <summary>
		/// Polygon property ids; they use 17 and 18 where rectangles use 13.
		/// </summary>
		int [] supportedprops = new int [] {
                                            17,
                                            5,
                                            84,
                                            9,
                                            8,
                                            88, 
                                            89,
                                            18,
                                            231,
                                            14
                                        };
		public override int[] SupportedProperties
		{
			get { return supportedprops;} 
		}
		public override Point3d ObjectCenter
		{ 
			get { return base.ObjectCenter; }
		}

		
        #region Constructor
		public GraphicsPolygon() : base(OTYPE)
		{
		}
		public override Object Clone()
		{
			GraphicsPolygon retVal = new GraphicsPolygon();
			retVal.CopyProperties(this);
			return retVal;
		}

		#endregion
		
		/// <summary>
		/// Left out of XML serialization; it returns and replaces the live Coords array, so
		/// changing its points changes the polygon.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public Point3d[] PolyPoints
		{
			get {return Coords;}
			set {Coords = value;}
		}
        public override bool IsSmoothable	{ get { return true; }}
 		#region IMovable methods
        public override void Translate(double xtrans, double ytrans)
        {
            // The crop area moves first, by the same x and y offsets as the vertices.
            TranslateCrop(xtrans, ytrans);
            // A new array is used, but its elements are the same point objects, so the old array's
            // points move as well.
            Point3d[] translatedCoords = new Point3d[PolyPoints.Length];
            System.Array.Copy(PolyPoints, translatedCoords, PolyPoints.Length);
            int count = translatedCoords.Length;
            for (int i = 0; i < count; ++i)
            {
                // This two-argument overload fires no undo event, unlike the shape's
                // three-argument one.
                translatedCoords[i].Translate(xtrans, ytrans);
            }
            // No translation event is fired and the undo manager is not paused here, unlike in the
            // shape's three-argument Translate.
            PolyPoints = translatedCoords;
        }

        /// <summary>
        /// Unlike the box shapes, every vertex is turned and no stored angle changes; a zero angle
        /// still fires an undo event.
        /// </summary>
        public override void Rotate(Point3d centerOfRotation, double theta)
        {
            Point3d[] rotatedCoords = new Point3d[PolyPoints.Length];
            System.Array.Copy(PolyPoints, rotatedCoords, PolyPoints.Length);
            int count = rotatedCoords.Length;
            for (int i = 0; i < count; ++i)
            {
                // The copied array shares its points with Coords, so each vertex is turned in
                // place.
                rotatedCoords[i].RotateAround(centerOfRotation, theta);
            }
            PolyPoints = rotatedCoords;
			if (UNDOABLE && Undoable)
			{
                undoManager.FireRotateEvent(this, new Point3d(centerOfRotation), theta);
			}

        }
        #endregion

        #region IResizable Members

        public override void Resize(double originx, double originy, double ratiox, double ratioy)
        {
			double tx, ty;
			Point3d[] resizedCoords = new Point3d[PolyPoints.Length];
			for (int i = 0; i < PolyPoints.Length; ++i)
			{
				// The new array reuses the same point objects, so the stored vertices are scaled
				// in place before PolyPoints is assigned.
				resizedCoords[i] = PolyPoints[i];
				// The offset moves each point to origin + ratio*(point - origin); origin 0, ratio
				// 2 takes x=3 to 6.
				tx = originx - ratiox * (originx - resizedCoords[i].x) - resizedCoords[i].x;
                ty = originy - ratioy * (originy - resizedCoords[i].y) - resizedCoords[i].y;
				resizedCoords[i].Translate(tx, ty);
			}
			
            // Undo recording is paused while PolyPoints is assigned and is switched back on only
            // if it was running before.
            bool oldUndoable = false;
            if (undoManager != null)
            {
                oldUndoable = undoManager.Running;
                undoManager.Running = false;
            }
            PolyPoints = resizedCoords;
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

		#region Write methods
		public override void Write(SkcWriter w, ArrayList al)
		{
			w.WriteObjectProperty(SkcWriter.SkObjectsType.polygon);
			base.Write(w, al);
			// The vertices go to the writer in their stored order, after the fill style that the
			// base write adds.
			ArrayList pts = new ArrayList(PolyPoints);
			w.WritePolyPointsProperty(SkcWriter.SkPropertiesType.Poly_points, pts);
		}

        #endregion

    }
}
