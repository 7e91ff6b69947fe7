/*
 * Turns a sketch metafile node into two canvas objects on the node's Z layer. The first draws the
 * metafile itself. The second is an invisible, selectable rectangle whose outline marks the
 * selection. The rectangle spans the node's first two coordinates, padded on every side by a tenth
 * of the molecule renderer's object length.
 */
using System.Collections.Generic;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;


namespace CALSARIX.Draw.Rendering.GraphicsRendering
{
	class GraphicsMetafileRenderer : GraphicsObjectRenderer
	{ public GraphicsMetafileRenderer() : base(SketchMetafile.OTYPE) { } 

		/// <summary>
		/// Casting fails with an invalid cast if the node is not a SketchMetafile. At least two
		/// coordinates are needed. Example: coords (10,20) and (0,5) with ObjectLength 20 give
		/// padding 2, so the rectangle is (-2,3)-(12,22).
		/// </summary>
		public override List<CanvasObject> GetCanvasObjects(Node node)
		{
			List<CanvasObject> ret = new List<CanvasObject>();
			SketchMetafile metafile = (SketchMetafile)node;
			CanvasMetafile cmeta = new CanvasMetafile(metafile);
			cmeta.CanvasLayer = metafile.ZLayer;
			Point3d[] ps = metafile.Coords;
			double minx = System.Math.Min(ps[0].x, ps[1].x);
			double miny = System.Math.Min(ps[0].y, ps[1].y);

			double maxx = System.Math.Max(ps[0].x, ps[1].x);
			double maxy = System.Math.Max(ps[0].y, ps[1].y);

			double panning = molRenderer.ObjectLength / 10; 

			minx = minx - panning;
			miny = miny - panning;

			maxx = maxx + panning;
			maxy = maxy + panning;

			// Mark as selected when the object is selected.
			CanvasRectangle cr =
				new CanvasRectangle(minx, miny, maxx, maxy, System.Drawing.Color.Empty, molRenderer.ContrastingColor)
				{
					SelectMarkStyle = CanvasObject.SELECT_MARK_STYLE.BOUNDING_RECTANGLE,
					Selectable = true,
					Visible = false,
					CanvasLayer = metafile.ZLayer
				};
            
            // The metafile is added before its selection rectangle, which gives the same order as
            // the OLE object renderer.
            ret.Add(cmeta);
			ret.Add(cr);
			return ret;
		}
	}
}
