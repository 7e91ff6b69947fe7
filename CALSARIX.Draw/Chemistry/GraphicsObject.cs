/*
 * Shared base for chemistry drawing shapes. It keeps a rotation angle, a resize direction, a
 * smoothing flag and a point list, and applies translation and scaling to the coordinate array.
 * Each geometry change builds the new coordinates, assigns them through Coords with the undo
 * manager paused, restores the manager's earlier running state, and then fires one undo event of
 * its own when undo is enabled. Write appends a smoothing marker only for subclasses that report
 * themselves smoothable and have the flag set.
 */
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
	/// Generic class to hold extensions/specialisations of Graphics Objects for Chemical use
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class GraphicsObject : ChemGraphicsObject
	{
		public static NodeProperty[] AllGraphicsObjectTypes = {GraphicsRectangle.OTYPE,
																  GraphicsRoundedRectangle.OTYPE,
																  GraphicsPolygon.OTYPE,
																  GraphicsEllipse.OTYPE,
																  GraphicsLine.OTYPE,
																  GraphicsArc.OTYPE,
																  GraphicsCircularArc.OTYPE,
																  GraphicsSpline.OTYPE,
																  GraphicsSkText.OTYPE,
																  GraphicsBracketRect.OTYPE,
																  SketchMetafile.OTYPE,
																  OleObj.OTYPE,
																  GraphicsRectanglePictureBox.OTYPE};

		public static NodeProperty OTYPE = NodeProperty.Create("graphics");

		/// <summary>
		/// Indicates the total rotation angle of the graphic object
		/// </summary>
		private float total_angle = 0f;

		[XmlIgnore]
		public float RotationAngle
		{
			get
			{
				return total_angle;
			}
			set
			{
				total_angle = value;
			}
		}

		[XmlIgnore]
		public int ResizeDirection
		{
			get
			{
				return resizeDir;
			}
			set
			{
				resizeDir = value;
			}
		}
		/// <summary>
		/// Starts at -1 until a caller sets a direction.
		/// </summary>
		private int resizeDir = -1;

		public static NodeProperty POLY_SMOOTHED = NodeProperty.Create("POLY_SMOOTHED");

		[XmlIgnore]
		public bool Poly_Smoothed
		{
			get
			{
				return this.GetBooleanProperty(GraphicsObject.POLY_SMOOTHED);
			}
			set
			{
				SetBooleanProperty(GraphicsObject.POLY_SMOOTHED, value);
			}
		}

		public virtual bool IsSmoothable
		{
			get
			{
				return false;
			}
		}

		static internal NodeProperty POINTS = NodeProperty.Create("points");

		[XmlIgnore]
		internal ArrayList Points
		{
			get
			{
				return (ArrayList)GetProperty(POINTS);
			}
			set
			{
				SetProperty(POINTS, value);
			}
		}
		
		/// <summary>
		/// One shared empty array, so subclasses that support no property codes return zero entries
		/// without allocating each time.
		/// </summary>
		private int[] emptyarray = new int[0];
		[XmlIgnore]
		public virtual int[] SupportedProperties
		{
			get
			{
				return emptyarray;
			}
		}

		public override bool HasNonDefaultProperty
		{
			get
			{
				return true;
			}
		}

		protected GraphicsObject(NodeProperty n)
			: base(n)
		{
		}
		public override void Translate(double xtrans, double ytrans)
		{
			// Passes z = 0 through the virtual three-argument overload, so subclass overrides of
			// it also run for 2D moves.
			Translate(xtrans, ytrans, 0);
		}
		public override void Translate(double xtrans, double ytrans, double ztrans)
		{
			base.Translate(xtrans, ytrans, ztrans);
			// Works on a clone of the array and writes the result back through Coords below,
			// rather than editing the array Coords returned.
			Point3d[] temp = Coords.Clone() as Point3d[];
			foreach (Point3d coord in temp)
			{
				coord.Translate(xtrans, ytrans, ztrans);
			}
			// Pausing the undo manager keeps the Coords assignment out of the undo record; only
			// the translation event fired below is recorded, and the earlier running state is
			// restored afterwards.
			bool running = false;
			if (undoManager != null)
			{
				running = undoManager.Running; // record it.
				undoManager.Running = false;
			}
			Coords = temp;
			if (running)
				undoManager.Running = true;
			if (UNDOABLE && Undoable)
				undoManager.FireTranslationEvent(this, xtrans, ytrans, ztrans);
		}
		public override void Resize(double originx, double originy, double ratiox, double ratioy)
		{
			Point3d[] temp = Coords;
			for (int i = 0; i < temp.Length; i++)
			{
				// Scales each point about the origin, for example origin x 10, ratio 2, point x 15
				// gives (15 - 10) * 2 + 10 = 20.
				temp[i].x = (temp[i].x - originx) * ratiox + originx;
				temp[i].y = (temp[i].y - originy) * ratioy + originy;
			}
			bool running = false; // pause undoManager while we do this.
			if (undoManager != null)
			{
				running = undoManager.Running;
				undoManager.Running = false;
			}
			Coords = temp;
			if (running)
				undoManager.Running = true;
			if (UNDOABLE && Undoable)
				undoManager.FireResizeEvent(this, originx, originy, ratiox, ratioy);
		}
		
		
		public virtual Point3d ObjectCenter
		{
			get
			{
				Point3d[] temp = Coords;
				Point3d point = new Point3d();
				foreach (Point3d pt in temp)
				{
					point.Add(pt);
				}
				// Averages all coordinates, for example (0,0) and (4,2) sum to (4,2) and scale by
				// 1/2 to (2,1).
				point.Scale(1.0 / temp.Length);
				return point;
			}
		}

		public override void Write(SkcWriter w, ArrayList al)
		{
			base.Write(w, al);
			// The smoothing marker needs both a smoothable subclass and the smoothed flag;
			// otherwise only the base record is written.
			if (IsSmoothable && Poly_Smoothed)
				w.WriteProperty(SkcWriter.SkPropertiesType.Poly_smoothed);
		}
	}
}
