/*
 * A shape tool that creates and edits GraphicsPolygon objects from mouse input. Creation gathers
 * the recorded mouse points and the current drag point, skipping any point closer than
 * SkcWriter.MIN_OBJECT_DISTANCE to the last kept one. The rubber-band outline is that same polygon
 * drawn as a CanvasGraphicsPolygon with an empty fill color. Editing either moves one vertex for a
 * point marker or maps every vertex through the base TransformRect and TransformPoints for a
 * rectangle marker. shChangeObject stores the result on the polygon, while the matching outline
 * overload only draws it.
 */
using System;
using System.Collections.Generic;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Modules;
using CALSARIX.Draw.Modules.Editor.Tools;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Summary description for GraphicsPolygonTool.
	/// </summary>
	public class GraphicsPolygonTool : GraphicsShapeTool
	{
		public GraphicsPolygonTool(GenericEditorModule editor, Widget w)
			: base(editor, w)
		{ }
		#region Shape Tool Implemenation
		public override bool shIsComplexCreationTool() // see GraphicShapeTool.MouseReleased()
		{
			return true;
		}
		
		public override bool shCanEdit(CanvasObject co)
		{
			if (co is CanvasGraphicsPolygon) return true;
			return false;
		}
		
		public override GraphicsObject shGetGraphicsObject(CanvasObject co)
		{
			if (co.RenderedObject is GraphicsPolygon)
				return co.RenderedObject as GraphicsPolygon;
			return null;
		}
		#region Create Object methods
		/// <summary>
		/// Adds p unless it lies within SkcWriter.MIN_OBJECT_DISTANCE, measured in XY only, of the
		/// last point already in dest; the first point is always added. Returns whether p was
		/// added.
		/// </summary>
		public static bool addSplinePoint(List<Point3d> dest, Point3d p)
		{
			if(dest.Count > 0 && dest[dest.Count-1].DistanceXY(p) < SkcWriter.MIN_OBJECT_DISTANCE)
				return false;
			dest.Add(p);
			return true;
		}
		
		public override GraphicsObject shCreateObject(MouseInfo inf)
		{
			// An object is made only when the drag box is large enough and at least one point was
			// recorded; otherwise the result is null.
			if (IsDragBoxLargeEnough(inf) && inf.Count > 0)
			{
				List<Point3d> spline_points = new List<Point3d>();
				for (int i = 0; i < inf.Count; ++i)
				{
					addSplinePoint(spline_points, inf[i]); // source co ordinates
				}
				addSplinePoint(spline_points, inf.Dragged);
				GraphicsPolygon polygon = new GraphicsPolygon();
				polygon.PolyPoints = spline_points.ToArray(); // "move outline" values
				
				// If filtering left one point or none, for example when every point fell within
				// the minimum distance of the first, no polygon is returned.
				if (polygon.PolyPoints.Length <= 1)
				    return null;
                
				return polygon;
			}
			return null;
		}
		
		public override CanvasObject shCreateObjectOutline(MouseInfo inf)
		{
			GraphicsObject shape = shCreateObject(inf); // object to draw
			if (shape != null && shape is GraphicsPolygon)
			{ // the outline is a polyline
			    return getCanvasObject((shape as GraphicsPolygon).PolyPoints);
			}
			return null;
		}

		private CanvasObject getCanvasObject(Point3d[] polyPoints)
		{
			return new CanvasGraphicsPolygon(polyPoints, System.Drawing.Color.Empty, OutlineColor, false);
		}
		#endregion
		
		#region Change Object methods
		public override GraphicsObject shChangeObject(MouseInfo inf, CanvasRectangleMarker.MarkerInfo controlmarker, GraphicsObject _object)
		{
			if(_object != null && _object is GraphicsPolygon)
			{
				GraphicsPolygon go = (GraphicsPolygon)_object;
				Point3d[] pnts = go.PolyPoints;
				if(controlmarker._type == CanvasObject.MarkerType.MT_POINT) // if is a vertex marker we change some vertex
				{
					// A vertex marker carries the index of the vertex it controls, and that vertex
					// takes the current drag position.
					pnts[controlmarker._pntIndex] = new Point3d(inf.Dragged);
				}
				else if(controlmarker._obj is CanvasPolygon) // if it is a rectangle we need to transform the points
				{
					Point3d[] bounds = (controlmarker._obj as CanvasPolygon).Points;
					// The points at Length-8 and Length-4 of the marker polygon form the 'from'
					// pair. TransformRect moves that pair by the drag vector for this marker type,
					// and TransformPoints maps every vertex from the old pair to the new one.
					Point3d[] from = new Point3d[2] { new Point3d(bounds[bounds.Length - 8]), new Point3d(bounds[bounds.Length - 4]) };
					bounds = TransformRect(from, inf.dV,controlmarker._type);
					pnts = TransformPoints(pnts, from, bounds);
				}
				go.PolyPoints = pnts;
				return go;
			}
			return _object;
		}
		
		public override CanvasObject shCreateObjectOutline(MouseInfo inf, CanvasRectangleMarker.MarkerInfo controlmarker, GraphicsObject _object)
		{
			if(_object != null && _object is GraphicsPolygon)
			{
				Point3d[] pnts = (_object as GraphicsPolygon).PolyPoints;
				if(controlmarker._type == CanvasObject.MarkerType.MT_POINT)
				{
					pnts[controlmarker._pntIndex] = new Point3d(inf.Dragged);
				}
				else if(controlmarker._obj is CanvasPolygon)
				{
					Point3d[] bounds = (controlmarker._obj as CanvasPolygon).Points;
					Point3d[] from = new Point3d[2] { new Point3d(bounds[bounds.Length - 8]), new Point3d(bounds[bounds.Length - 4]) };
					bounds = TransformRect(from, inf.dV,controlmarker._type);
					pnts = TransformPoints(pnts, from, bounds);
				}
				return getCanvasObject(pnts);
			}
			return null;			
		}
		#endregion

		#endregion
	}
}
