/*
 * Builds and edits freehand spline graphics from a mouse stroke. shCreateObject gathers the
 * stroke's recorded points plus the current drag point, dropping any point that lies too close to
 * the previous kept one. With Shift held and the stroke's ends meeting, it returns a smoothed
 * closed polygon instead of a spline. shCreateObjectOutline calls shCreateObject to get the
 * preview shape, and getCanvasObject chooses between a line, a spline and a polyline for that
 * preview. The marker-driven shChangeObject and shCreateObjectOutline apply the same vertex move
 * or box transform to splines or polygons: the first stores the new points, and the second returns
 * a canvas preview.
 */
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Utils;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	public class GraphicsSplineTool : GraphicsShapeTool
	{
		/// <summary>
		/// Set on new splines and compared in shCanEdit, so a smoothing tool edits only smoothed
		/// splines and a polyline tool edits only unsmoothed ones; it also picks the preview shape
		/// in getCanvasObject.
		/// </summary>
		internal bool Smooth;

		public GraphicsSplineTool(GenericEditorModule editor, Widget w): base(editor, w)
		{
		}
		public override bool shIsComplexCreationTool()
		{
			return true;
		}

		public override bool shCanEdit(CanvasObject co)
		{
			GraphicsSpline gs = co.RenderedObject as GraphicsSpline;
			// A GraphicsSpline whose smoothing flag differs from Smooth is refused, and so is any
			// other object type.
			return gs != null && gs.Poly_Smoothed == Smooth;
		}

		public override GraphicsObject shGetGraphicsObject(CanvasObject co)
		{
			if (co.RenderedObject is GraphicsSpline)
				return (GraphicsSpline)co.RenderedObject;
			return null;
		}

		/// <summary>
		/// Appends p unless its XY distance to the last point in dest is below
		/// SkcWriter.MIN_OBJECT_DISTANCE, and returns whether p was kept; an empty list always
		/// takes p. For example, a point 1.5 units from the previous one is dropped whenever the
		/// minimum exceeds 1.5.
		/// </summary>
		public static bool addSplinePoint(List<Point3d> dest, Point3d p)
		{
			if (dest.Count > 0 &&  dest[dest.Count-1].DistanceXY(p)<SkcWriter.MIN_OBJECT_DISTANCE) return false;
			dest.Add(p);
			return true;
		}

		#region IShapeTool
		public override GraphicsObject shCreateObject(MouseInfo inf)
		{
			// Nothing is built until the drag box passes IsDragBoxLargeEnough and at least one
			// point has been recorded.
			if (IsDragBoxLargeEnough(inf) && inf.Count>0)
			{
				List<Point3d> lp = new List<Point3d>();
				for (int i = 0; i < inf.Count; i++)
					addSplinePoint(lp, inf[i]);
				// The drag position ends the stroke but goes through the same spacing filter, so a
				// drag point too close to the last recorded point leaves the stroke ending on that
				// recorded point.
				addSplinePoint(lp, inf.Dragged);

				// Control.ModifierKeys reads the live keyboard state. Shift, more than three
				// points and ends closer than half the minimum distance close the shape: the last
				// point is removed as a near-duplicate of the first, and the polygon is smoothed
				// whatever Smooth is.
				if ((Control.ModifierKeys & Keys.Shift) != 0 && lp.Count > 3 && lp[0].DistanceXY(lp[lp.Count - 1]) < SkcWriter.MIN_OBJECT_DISTANCE / 2)
				{
					GraphicsPolygon gp = new GraphicsPolygon();
					lp.RemoveAt(lp.Count - 1);
					gp.PolyPoints = lp.ToArray();
					gp.Poly_Smoothed = true;
					return gp;
				}

				GraphicsSpline v = new GraphicsSpline();
				// Arrow head and double-shaft spacing come from the editor preferences at creation
				// time.
				v.ArrowSize = ArrowSettings.NumberUnitsToArrowSizeStruct( this.Editor.prefs.ArrowHeadWidthWithUnit, this.Editor.prefs.ArrowHeadLengthWithUnit );
				v.ArrowShaftSpace = ArrowSettings.NumberUnitsToSizeStruct( this.Editor.prefs.ArrowDoubleShaftSpacingWithUnit );
				v.Poly_Smoothed = Smooth;
				v.PolyPoints = lp.ToArray();
				v.Poly_Smoothed = Smooth;
				// One kept point cannot form a spline, so a stroke that collapses to a single
				// point yields null.
				if (v.PolyPoints.Length <= 1)
					return null;
				return v;
			}
			return null;
		}
		public override CanvasObject shCreateObjectOutline(MouseInfo inf)
		{
			// A temporary object is built only so the preview can be derived from its points.
			GraphicsObject _object = shCreateObject(inf);
			if (_object != null)
			
			{
				if (_object is GraphicsSpline)
					return getCanvasObject(((GraphicsSpline)_object).PolyPoints, Smooth);
				if (_object is GraphicsPolygon)
					return new CanvasGraphicsPolygon(((GraphicsPolygon)_object).PolyPoints, ((GraphicsPolygon)_object).FillColor, OutlineColor, ((GraphicsPolygon)_object).Poly_Smoothed);
			}
			return null;
		}

		private static CanvasObject getCanvasObject(Point3d[] polyPoints, bool smooth)
		{
			// Two points always draw as a straight line. Otherwise smooth gives a CanvasSpline,
			// and unsmooth gives a CanvasLine that holds its own cloned array.
			if (polyPoints.Length == 2)
				return new CanvasGraphicsLine(polyPoints, OutlineColor, 1, DashStyle.Solid);
			if (smooth)
				return new CanvasSpline(polyPoints, OutlineColor, 1, DashStyle.Solid, false);
			CanvasObject ret = new CanvasLine(OutlineColor);
			ret.Points = polyPoints.Clone() as Point3d[];
			return ret;

		}

		public override GraphicsObject shChangeObject(MouseInfo inf, CanvasRectangleMarker.MarkerInfo controlmarker, GraphicsObject _object)
		{
			if (_object != null)
			{
				if (_object is GraphicsSpline)
				{
					GraphicsSpline spline = (GraphicsSpline)_object;
					Point3d[] points = spline.PolyPoints;

					// A point marker moves only the vertex at _pntIndex to the drag position.
					if (controlmarker._type == CanvasObject.MarkerType.MT_POINT)
					{
						points[controlmarker._pntIndex] = new Point3d(inf.Dragged);
					}
					else
						if (controlmarker._obj is CanvasSpline)
					{
						// Two points are read at fixed offsets from the end of the marker object's
						// points and used as the rectangle to resize. Splines use Length-8 and
						// Length-4 and polygons use Length-4 and Length-2, so these offsets depend
						// on each marker type's point layout. TransformPoints then maps every
						// vertex from the old rectangle to the transformed one.
						Point3d[] markerp = ((CanvasSpline)controlmarker._obj).Points;
						Point3d[] fixedRect = new Point3d[2]{new Point3d(markerp[markerp.Length-8]), 
                                                      new Point3d(markerp[markerp.Length-4])};
						markerp = GraphicsShapeTool.TransformRect(fixedRect, inf.dV, controlmarker._type);
						points = GraphicsShapeTool.TransformPoints(points, fixedRect, markerp);

					}
					// Reassigning PolyPoints stores the result whether the array was edited in
					// place or replaced by TransformPoints.
					spline.PolyPoints = points;
					return spline;
				}
				if (_object is GraphicsPolygon)
				{
					GraphicsPolygon spline = (GraphicsPolygon)_object;
					Point3d[] points = spline.PolyPoints;
					if (controlmarker._type == CanvasObject.MarkerType.MT_POINT)
					{
						points[controlmarker._pntIndex] = new Point3d(inf.Dragged);
					}
					else
						if (controlmarker._obj is CanvasGraphicsPolygon)
					{
						Point3d[] markerp = ((CanvasGraphicsPolygon)controlmarker._obj).Points;
						Point3d[] fixedRect = new Point3d[2]{new Point3d(markerp[markerp.Length-4]), 
                                                      new Point3d(markerp[markerp.Length-2])};
						markerp = GraphicsShapeTool.TransformRect(fixedRect, inf.dV, controlmarker._type);
						points = GraphicsShapeTool.TransformPoints(points, fixedRect, markerp);
					}
					spline.PolyPoints = points;
					return spline;
				}
			}
			// Null and any other object type come back unchanged.
			return _object;
		}
		/// <summary>
		/// Repeats shChangeObject's edit but, instead of assigning PolyPoints, returns a canvas
		/// preview. A spline preview follows the tool's Smooth, and a polygon preview keeps its own
		/// flag and has no fill.
		/// </summary>
		public override CanvasObject shCreateObjectOutline(MouseInfo inf, CanvasRectangleMarker.MarkerInfo controlmarker, GraphicsObject _object)
		{
			if (_object != null)
			{
				if (_object is GraphicsSpline)
				{
					Point3d[] points = ((GraphicsSpline)_object).PolyPoints;

					if (controlmarker._type == CanvasObject.MarkerType.MT_POINT)
					{
						points[controlmarker._pntIndex] = new Point3d(inf.Dragged);
					}
					else
						if (controlmarker._obj is CanvasSpline)
					{
						Point3d[] markerp = ((CanvasSpline)controlmarker._obj).Points;
						Point3d[] fixedRect = new Point3d[2]{new Point3d(markerp[markerp.Length-8]), 
                                                      new Point3d(markerp[markerp.Length-4])};

						markerp = GraphicsShapeTool.TransformRect(fixedRect, inf.dV, controlmarker._type);
						points = GraphicsShapeTool.TransformPoints(points, fixedRect, markerp);
					}
					return getCanvasObject(points, Smooth);
				}
				if (_object is GraphicsPolygon)
				{
					GraphicsPolygon spline = (GraphicsPolygon)_object;
					Point3d[] points = spline.PolyPoints;
					if (controlmarker._type == CanvasObject.MarkerType.MT_POINT)
					{
						points[controlmarker._pntIndex] = new Point3d(inf.Dragged);
					}
					else
						if (controlmarker._obj is CanvasGraphicsPolygon)
					{
						Point3d[] markerp = ((CanvasGraphicsPolygon)controlmarker._obj).Points;
						Point3d[] fixedRect = new Point3d[2]{new Point3d(markerp[markerp.Length-4]), 
                                                      new Point3d(markerp[markerp.Length-2])};
						markerp = GraphicsShapeTool.TransformRect(fixedRect, inf.dV, controlmarker._type);
						points = GraphicsShapeTool.TransformPoints(points, fixedRect, markerp);
					}
					return new CanvasGraphicsPolygon(points, Color.Empty, OutlineColor, spline.Poly_Smoothed);
				}

			}
			return null;
		}
		#endregion
	}
}
