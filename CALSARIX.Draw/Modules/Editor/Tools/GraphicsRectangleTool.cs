using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// GraphicsRectangleTool
	/// </summary>
	public class GraphicsRectangleTool : GraphicsShapeTool
	{
		/// <summary>
		/// Creates an instance of the GraphicsRectangleTool class
		/// </summary>
		/// <param name="editor">the current editor</param>
		/// <param name="w">the widget to manager by this tool</param>
		public GraphicsRectangleTool(GenericEditorModule editor, Widget w) : 
			base(editor, w)
		{
		}

		/// <param name="co">a CanvasObject</param>
		/// <returns>true if the CanvasObject is supported</returns>
		public override bool shCanEdit(CanvasObject co) 
		{
			if (co is CanvasGraphicsRectangle)
			    return true;
			return false;
		}
		
		/// <param name="co">a CanvasObject</param>
		/// <returns>a GraphicsObject associatedb with the CanvasObject</returns>
		public override GraphicsObject shGetGraphicsObject(CanvasObject co) 
		{
			if (co is CanvasGraphicsRectangle)
				return co.RenderedObject as GraphicsRectangle;
			
			return null;
		}

		/// <summary>
		/// create the graphic rectangle 
		/// </summary>
		/// <returns>the created rectangle </returns>
		public override GraphicsObject shCreateObject(MouseInfo inf) 
		{
			// Drags below the minimum size give null, so no rectangle and no outline are created.
			if (IsDragRectLargeEnough(inf)) {
				GraphicsRectangle nRect = new GraphicsRectangle();
				// Min and max put the top-left corner first, whatever the drag direction; for
				// example, clicking at (10,40) and dragging to (30,20) gives (10,20) and (30,40).
				nRect.Coords = new Point3d[2] {
												  new Point3d(Math.Min(inf.Clicked.x, inf.Dragged.x), 
												              Math.Min(inf.Clicked.y, inf.Dragged.y)),
												  new Point3d(Math.Max(inf.Clicked.x, inf.Dragged.x), 
												              Math.Max(inf.Clicked.y, inf.Dragged.y))
											  };

				return nRect;
			}
			
			return null;
		}
		
		/// <param name="inf">the current MouseInfo</param>
		/// <returns>the current CanvasObject</returns>
		public override CanvasObject shCreateObjectOutline(MouseInfo inf) 
		{
			GraphicsRectangle nRect = (GraphicsRectangle)shCreateObject(inf);
			if (nRect == null)
				return null;
			
			// The new-shape outline has rotation 0, no fill and a solid one-pixel outline.
			return new CanvasGraphicsRectangle(nRect.Coords[0], nRect.Coords[1], 
			                                   0.0f, true, 
			                                   Color.Empty, OutlineColor, 1, 
						                       DashStyle.Solid);
		}

		/// <param name="inf">the current MouseInfo</param>
		/// <param name="controlmarker">the current control marker</param>
		/// <param name="_object">the current GraphicsObject</param>
		/// <returns>the transformed GraphicsObject</returns>
		public override GraphicsObject shChangeObject(MouseInfo inf, 
		                              CanvasRectangleMarker.MarkerInfo controlmarker, 
		                              GraphicsObject _object)
		{
			// Changes the rectangle's coordinates in place through TransformRotatedRect, keeping
			// its rotation angle, and returns the same object.
			if (_object != null) 
			{
				GraphicsRectangle rect = (GraphicsRectangle) _object;
				
				Point3d _dv = inf.dV;
				rect.Coords = TransformRotatedRect(rect.Coords, rect.RotationAngle, 
				                                   _dv, controlmarker._type);
				return rect;
			}
			
			return _object;
		}
		
		/// <param name="inf">the current MouseInfo</param>
		/// <param name="controlmarker">the current control marker</param>
		/// <param name="_object">the current GraphicsObject</param>
		/// <returns>the CanvasObject associated with the tranformed GraphicsObject</returns>
		public override CanvasObject shCreateObjectOutline(MouseInfo inf, 
		                               CanvasRectangleMarker.MarkerInfo controlmarker, 
		                               GraphicsObject _object)
		{
			// Gives a preview of the resize without changing the rectangle: the new coordinates
			// are only used for the outline, drawn at the rectangle's own rotation.
			if (_object != null) 
			{
				GraphicsRectangle rect = (GraphicsRectangle) _object;
				
				Point3d _dv = inf.dV;
				Point3d[] shapecoords = 
					TransformRotatedRect(rect.Coords, rect.RotationAngle,
					                     _dv, controlmarker._type);
				
				return new CanvasGraphicsRectangle(shapecoords[0], shapecoords[1], 
				                                   rect.RotationAngle, true, 
				                                   Color.Empty, OutlineColor, 1, 
												   DashStyle.Solid);
			}
			
			return null;
		}
	}
}
