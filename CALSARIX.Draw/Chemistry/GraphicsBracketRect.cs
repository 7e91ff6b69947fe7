using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Xml.Serialization;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils;
using System.ComponentModel;


namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Chemistry-specific extensions of Graphics Rectangle object
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicsBracketRect : GraphicsShape
	{
		public static NodeProperty OTYPE = NodeProperty.Create("bracket rect");

		static public NodeProperty BRACKET_STYLE = NodeProperty.Create("graphicsbracket style");

		public BracketStyle Style
		{
			get
			{
				return (BracketStyle)GetIntegerProperty(BRACKET_STYLE);
			}
			set
			{
				SetIntegerProperty(BRACKET_STYLE, (int)value);
			}
		}
		/// <summary>
		/// These are the 'start tangents' if you like of the curvy bits on the edges, in
		/// clockwise order, starting at arms-length away from the top left corner
		/// of the bounding box
		/// </summary>
		Point3d curve = new Point3d(10.0, 0);
		public Point3d Curve
		{
			get { return curve; }
			set { curve = value; }
		}
		/// <summary>
		/// This is the distance from the edge of the bounding box at which
		/// the arms of the bracket are drawn
		/// Part of Curve is required to determine the tangent directions
		/// </summary>
		public double ArmsLength
		{
			get { return curve.x; }
			set { curve.x = value; }
		}

		/// <summary>
		/// Much more flexible/elegant than Windows rectangle object
		/// (Which only allows rotation of 90 degrees)
		/// </summary>
		/// <param name="centerOfRotation"></param>
		/// <param name="theta"></param>
		public override void Rotate(Point3d centerOfRotation, double theta)
		{
			// A zero or NaN angle does nothing and records no undo event.
			if (theta == 0 || Double.IsNaN(theta))
			{
				return;
			}
			Point3d[] temp = Coords;
			for (int i = 0; i < temp.Length; i++)
			{
				temp[i].RotateAround(centerOfRotation, theta);
			}
			bool running = false; // pause undoManager while we do this.
			if (undoManager != null)
			{
				running = undoManager.Running;
				undoManager.Running = false;
			}
			// The undo manager is paused while the rotated points are stored, so only the rotate
			// event is recorded.
			Coords = temp;
			if (running)
				undoManager.Running = true;
			if (UNDOABLE && Undoable)
				undoManager.FireRotateEvent(this, new Point3d(centerOfRotation), theta);
		}
		public override object Clone()
		{
			GraphicsBracketRect clone = new GraphicsBracketRect();
			clone.CopyProperties(this);
			return clone;
		}
		public override void CopyProperties(Node newObj)
		{
			GraphicsBracketRect newGrRect = newObj as GraphicsBracketRect;
			// Copying from anything that is not a bracket rect copies nothing at all, not even the
			// base properties.
			if (newGrRect == null)
				return;

			// The arm length is copied first; assigning Curve afterwards replaces the whole point,
			// which overwrites that arm length with the value taken from Curve.
			ArmsLength = newGrRect.ArmsLength;
			Curve = newGrRect.Curve;
			base.CopyProperties(newObj);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public enum BracketStyle
		{
			None = -1,
			Rect = 0,
			Curve = 1,
			INVISIBLE = None, // renderer names
		}

		public GraphicsBracketRect()
			: base(OTYPE)
		{

		}
		public override void Write(SkcWriter w, ArrayList al)
		{
			// The bracket is written to the sketch file as an sgroup object, with its type,
			// brackets and style properties following the base data.
			w.WriteObjectProperty(SkcWriter.SkObjectsType.sgroup);
			base.Write(w, al);

			w.WritePropertyArray(SkcWriter.SkPropertiesType.SGroupNewAtch,
									 new object[2] { (byte)0x00, (byte)0x00 });
			w.WriteByteProperty(SkcWriter.SkPropertiesType.SGroupType, 17);
			ArrayList points = new ArrayList();
			// The corners go out in the order 1, 0, 2, 3, so Coords must hold at least four
			// points. Each coordinate is cast to a short, so values outside the short range wrap
			// around.
			points.Add((byte)0x02);
			Point3d p = Coords[1];
			points.Add((short)SkcWriter.objx2skx(p.x));
			points.Add((short)SkcWriter.objy2sky(p.y));
			p = Coords[0];
			points.Add((short)SkcWriter.objx2skx(p.x));
			points.Add((short)SkcWriter.objy2sky(p.y));
			p = Coords[2];
			points.Add((short)SkcWriter.objx2skx(p.x));
			points.Add((short)SkcWriter.objy2sky(p.y));
			p = Coords[3];
			points.Add((short)SkcWriter.objx2skx(p.x));
			points.Add((short)SkcWriter.objy2sky(p.y));

			w.WritePropertyArray(SkcWriter.SkPropertiesType.SGroupBrackets, points.ToArray());
			w.WriteByteProperty(SkcWriter.SkPropertiesType.SGroupBracketStyle, (byte)Style);
			SkcWritten = true;
		}

		public bool bFullEdit = true;
	}
}
