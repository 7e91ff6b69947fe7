/*
 * Represents a rectangle drawing object defined by two corner points in Coords, while
 * GraphicsShape keeps its tilt separately in RotationAngle. The point constructors build the
 * two-point array, and Clone copies properties onto a fresh instance. Write tags the record as a
 * rect, adds the shared shape data, and adds the angle only when it is non-zero.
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
	/// Summary description for GraphicsRectangle.
	/// </summary>
	/// 
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicsRectangle : GraphicsShape
	{
		public static NodeProperty OTYPE = NodeProperty.Create("Graphics rectangle");
		
		/// <summary>
		/// Property ids returned by SupportedProperties; the list is identical to the one in
		/// GraphicsRectanglePictureBox.
		/// </summary>
		int [] supportedprops = new int [] {
                                        13, 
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
		
		//RotationAngle property ( or the equivalent in chem) means Chem rectangle can be rotated,
		#region Constructors
	
		public GraphicsRectangle() : base(OTYPE)
		{
		}
		/// <summary>
		/// Builds an empty rectangle and pulls this one's properties into it through
		/// CopyProperties, which also carries RotationAngle across.
		/// </summary>
		public override Object Clone()
		{
			GraphicsRectangle retVal = new GraphicsRectangle();
			retVal.CopyProperties(this);
			return retVal;
		}
		public GraphicsRectangle(Point3d coord1, Point3d coord2) : this()
		{
			// Coords receives a new two-element array holding clones of coord1 and coord2, in that
			// order.
			Point3d [] coords = new Point3d[2];
			coords[0] = coord1.Clone();
			coords[1] = coord2.Clone();
			Coords = coords;
		}
		/// <summary>
		/// Both corners start at coord, giving a zero-size rectangle.
		/// </summary>
		public GraphicsRectangle(Point3d coord) : this(coord, coord)
		{
		}

		#endregion
		#region Write methods
		public override void Write(SkcWriter w, ArrayList al)
		{
			w.WriteObjectProperty(SkcWriter.SkObjectsType.rect);
			base.Write(w, al);
			// An angle of exactly zero writes no rotation property at all.
			if (RotationAngle != 0)
			{
				w.WriteFloatProperty(SkcWriter.SkPropertiesType.Rect_Rotation, (float)RotationAngle);
			}
		}

        #endregion
    }
}
