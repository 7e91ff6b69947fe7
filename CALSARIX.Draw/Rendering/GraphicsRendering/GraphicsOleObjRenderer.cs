/*
 * Turns an embedded OLE object node into two canvas objects on the node's Z layer. The first draws
 * the OLE object itself. The second is a hidden, selectable bounding rectangle used to mark the
 * selection. That rectangle spans the node's first two coordinates, widened on every side by one
 * tenth of the molecule renderer's object length.
 */
using System.Collections.Generic;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Rendering.GraphicsRendering
{
	class GraphicsOleObjRenderer : GraphicsObjectRenderer
	{
		public GraphicsOleObjRenderer() : base(OleObj.OTYPE) { }

		/// <summary>
		/// The node must be an OleObj with at least two coordinates. The min/max pair makes the
		/// corner order irrelevant: (8,1),(2,4) with ObjectLength 10 yields (1,0)-(9,5).
		/// </summary>
		public override List<CanvasObject> GetCanvasObjects(Node node)
		{
			List<CanvasObject> ret = new List<CanvasObject>();
			OleObj oleObj = (OleObj)node;
			CanvasOleObject coo = new CanvasOleObject(oleObj);
			coo.CanvasLayer = oleObj.ZLayer;

			ret.Add(coo);

			Point3d[] ps = oleObj.Coords;
			double minx = System.Math.Min(ps[0].x, ps[1].x);
			double miny = System.Math.Min(ps[0].y, ps[1].y);

			double maxx = System.Math.Max(ps[0].x, ps[1].x);
			double maxy = System.Math.Max(ps[0].y, ps[1].y);

			// The padding makes the selection outline sit just outside the object instead of on
			// its edge.
			double panning = molRenderer.ObjectLength / 10;

			minx = minx - panning;
			miny = miny - panning;

			maxx = maxx + panning;
			maxy = maxy + panning;

			// Mark as selected when the object is selected.
			CanvasRectangle cr =
				new CanvasRectangle(minx, miny, maxx, maxy,
                    System.Drawing.Color.Empty, molRenderer.ContrastingColor)
                {
                    SelectMarkStyle = CanvasObject.SELECT_MARK_STYLE.BOUNDING_RECTANGLE,
                    Selectable = true,
                    Visible = false,
                    CanvasLayer = oleObj.ZLayer
                };
                ret.Add(cr);

			return ret;
		}
	}
}
