/*
 * Abstract base for graphics renderers that forwards their node property to ObjectRenderer.
 */
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Rendering.GraphicsRendering
{
	abstract class GraphicsObjectRenderer : ObjectRenderer
	{
		protected GraphicsObjectRenderer(NodeProperty n) : base(n) { }
	}
}
