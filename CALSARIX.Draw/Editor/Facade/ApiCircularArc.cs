/*
 * Wraps a GraphicsCircularArc and converts its Point3d arrays to and from System.Drawing PointF
 * arrays. Getters return null when the wrapped object is not an arc. Setters build the converted
 * array first, so a null value throws before the type check.
 */
using System.Drawing;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Editor.Facade
{
	#region ApiCircularArc
	public class ApiCircularArc : ApiCroppedGenericLine
	{
		internal ApiCircularArc(GraphicsCircularArc arc) : base(arc) { }

		public ApiCircularArc() : this(new GraphicsCircularArc()) {}

		#region Properties

		/// <summary>
		/// The loop narrows each x and y to float and leaves out every other component of Point3d.
		/// A round trip through this property can therefore lose precision.
		/// </summary>
		public PointF[] CircArcPoints
		{
			get
			{
				GraphicsCircularArc arc = _chemgraphicobject as GraphicsCircularArc;
				PointF[] coords = null;
				if( arc != null )
				{
					Point3d[] arrCoord = arc.CircArcPoints;
					coords = new PointF[arrCoord.Length];
					for(int i=0; i < arrCoord.Length; i++)
						coords[i] = new PointF((float)arrCoord[i].x, (float)arrCoord[i].y);
				}
				return coords;
			}
			set
			{
				Point3d[] arrCoord = new Point3d[value.Length];
				for(int i=0; i < value.Length; i++)
					arrCoord[i] = new Point3d(value[i]);
				GraphicsCircularArc arc = _chemgraphicobject as GraphicsCircularArc;
				if( arc != null )
					arc.CircArcPoints = arrCoord;
			}
		}

		public PointF[] Coords
		{
			get
			{
				GraphicsCircularArc arc = _chemgraphicobject as GraphicsCircularArc;
				PointF[] coords = null;
				if( arc != null )
				{
					Point3d[] arrCoord = arc.Coords;
					coords = new PointF[arrCoord.Length];
					for(int i=0; i < arrCoord.Length; i++)
						coords[i] = new PointF((float)arrCoord[i].x, (float)arrCoord[i].y);
				}
				return coords;
			}
			// Each PointF goes through the Point3d(PointF) constructor. If the wrapped object is
			// not an arc, the converted array is simply dropped.
			set
			{
				Point3d[] arrCoord = new Point3d[value.Length];
				for(int i=0; i < value.Length; i++)
					arrCoord[i] = new Point3d(value[i]);
				GraphicsCircularArc arc = _chemgraphicobject as GraphicsCircularArc;
				if( arc != null )
					arc.Coords = arrCoord;
			}
		}
		#endregion Properties

	} // class ApiCircularArc
	#endregion
} // namespace CALSARIX.Draw.Editor.Facade
