/*
 * Represents a picture-box rectangle with the same two-corner geometry, property list and rotation
 * handling as GraphicsRectangle, written under the rect_picturebox object type. Constructors fill
 * Coords, and Clone copies properties to a new instance. Write emits the type tag, then the shared
 * GraphicsShape data, then any non-zero rotation.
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
	/// Summary description for GraphicsRectanglePictureBox.
	/// </summary>
	/// 
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicsRectanglePictureBox : GraphicsShape
	{
		public static NodeProperty OTYPE = NodeProperty.Create("Graphics rectangle picture box");
		
		/// <summary>
		/// Property ids returned by SupportedProperties; each instance holds its own array.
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
	
		public GraphicsRectanglePictureBox() : base(OTYPE)
		{
		}
		/// <summary>
		/// Returns a GraphicsRectanglePictureBox rather than a GraphicsRectangle, so the copy keeps
		/// the picture-box type tag when it is written.
		/// </summary>
		public override Object Clone()
		{
			GraphicsRectanglePictureBox retVal = new GraphicsRectanglePictureBox();
			retVal.CopyProperties(this);
			return retVal;
		}
		/// <summary>
		/// Clones both points into a fresh array before assigning Coords, first corner then second.
		/// </summary>
		public GraphicsRectanglePictureBox(Point3d coord1, Point3d coord2) : this()
		{
			Point3d [] coords = new Point3d[2];
			coords[0] = coord1.Clone();
			coords[1] = coord2.Clone();
			Coords = coords;
		}
		public GraphicsRectanglePictureBox(Point3d coord) : this(coord, coord)
		{
		}

		#endregion
		#region Write methods
		public override void Write(SkcWriter w, ArrayList al)
		{
			// The type tag is written first, ahead of the shared properties from base.Write.
			w.WriteObjectProperty(SkcWriter.SkObjectsType.rect_picturebox);
			base.Write(w, al);
			// Rotation is omitted when the angle is zero.
			if (RotationAngle != 0)
			{
				w.WriteFloatProperty(SkcWriter.SkPropertiesType.Rect_Rotation, (float)RotationAngle);
			}
		}

        #endregion
    }
}
