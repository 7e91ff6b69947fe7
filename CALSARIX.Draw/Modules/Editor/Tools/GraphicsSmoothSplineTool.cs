using System.ComponentModel;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Gui;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// A class that implements a smooth spline graphics.
	/// </summary>
    public class GraphicsSmoothSplineTool : GraphicsSplineTool
    {
        public GraphicsSmoothSplineTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            // Only difference from the base spline tool: the curve is drawn smoothed.
            Smooth = true;
        }
    }
}
