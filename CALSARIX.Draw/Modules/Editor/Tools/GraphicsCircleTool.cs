/*
 * A circle tool that reuses the ellipse tool and only overrides CreateCircle so that it always
 * returns true.
 */
namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Summary description for GraphicsCircleTool.
	/// </summary>
	public class GraphicsCircleTool : GraphicsEllipseTool
	{
        public GraphicsCircleTool(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }

        public override bool CreateCircle
        {
            get { return true; }
        }
    }
}
