namespace ConverterAndRenderer
{
	// The Designer half of the form: the one field ConverterAndRenderer.cs uses but doesn't declare.
	public partial class ConverterAndRenderer
	{
		private CALSARIX.Draw.Renderer.Renderer Renderer1;
	}
}
