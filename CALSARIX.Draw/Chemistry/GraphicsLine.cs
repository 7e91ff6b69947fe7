using System;
using System.ComponentModel;
using System.Collections;
using CALSARIX.Draw.Nodes; /* AgeUp */
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry.IO;
/** \addtogroup Chemistry
 *  @{*/
namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// A graphics primitive representing a line.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicsLine : GraphicsGenericLine
	{

		#region constructors
		public GraphicsLine()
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
			GraphicsLine newObj = new GraphicsLine();
			newObj.CopyProperties(this);
			return newObj;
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

			// Rotates the end points in place about the center given.
			Point3d[] oldCoords = this.Coords;
			for (int i = 0; i < oldCoords.Length; i++)
			{
				oldCoords[i].RotateAround(centerOfRotation, theta);
			}
			this.Coords = oldCoords;

			this.AgeUp();
			if (CALSARIX.Draw.Nodes.Node.UNDOABLE && this.Undoable)
			{
				this.undoManager.FireRotateEvent(this, new Point3d(centerOfRotation), theta);
			}
		}

		public override void Write(SkcWriter w, ArrayList al)
		{
			w.WriteObjectProperty(SkcWriter.SkObjectsType.line);
			// Fill color and style are written only for filled block arrows.
			if (ArrowStyle == ArrowStyleType.FilledBlock)
			{
				w.WriteColorProperty(SkcWriter.SkPropertiesType.Fill_RGB2Color,
					FillColor);
				w.WriteByteProperty(SkcWriter.SkPropertiesType.Fill_style,
					System.Convert.ToByte(FillStyle));
			}

			base.Write(w, al);

			// Written as -1, -1 for every line.
			w.WritePropertyList(SkcWriter.SkPropertiesType.RxnAtch, (short)-1, (short)-1);

			ChemGraphicsObject.SkRect r = this.CTCoords2SkCoords(Coords, w);

			short left = r.leftx;
			short top = r.topy;
			short right = r.rightx;
			short bottom = r.bottomy;

			w.WritePropertyList(SkcWriter.SkPropertiesType.Obj_coords,
				left, top,
				right, bottom);
		}
		#endregion

		/// <summary>
		/// Node type shared by every line instance.
		/// </summary>
		public static NodeProperty OTYPE = NodeProperty.Create("chem line");
	}
}
/** @}*/
