#if !__IOS__
using System.Windows.Forms;
using System.Collections.Generic;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    internal class LassoSwitchTool : EditorTool
    {
        [CleanupHint(CleanupHint.Hint.NoChange)]
        private Dictionary<NodeProperty,EditorTool> _tools =
            new Dictionary<NodeProperty, EditorTool>();
        private EditorTool _lastTool;

        public override NodeProperty[] HandledObjectTypes
        {
            get
            {
                return new NodeProperty[] {  };
            }
        }

        public LassoSwitchTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            foreach (System.Type t in new[] { typeof(GraphicsArcTool), typeof(GraphicsCircleTool), typeof(GraphicsEllipseTool), typeof(GraphicsCircularArcTool), typeof(GraphicsRectangleTool),
                                       typeof(GraphicsBracketRectTool), typeof(GraphicsRoundedRectangleTool), typeof(GraphicsLineTool), typeof(ArrowTool) })
                // with sketching off the graphics tools are left out, as in the palettes
                try { addTool(this.Editor.GetTool(t, true) as EditorTool); }
                catch (System.Reflection.TargetInvocationException e) when (e.InnerException is DisabledToolException) { }
        }

        private void addTool(EditorTool tool)
        {
            foreach (NodeProperty type in tool.HandledObjectTypes)
            {
                _tools[type] = tool;
            }
        }
        private EditorTool getTool(CanvasObject o)
        {
            ChemGraphicsObject go = TranslateObjectTool.GetChemGraphicsObjectChild(o, false, false);
            if (go != null)
            {
                NodeProperty np = go.TypeName;
                if (_tools.ContainsKey(np))
                {
                    return _tools[np];
                }
            }
            return null;
        }

        public override bool ObjectEntered(MouseEventArgs e, CanvasObject o)
        {
            if (this._lastTool == null || !this._lastTool.IsInEditingObjectMode())
            {
                this._lastTool = getTool(o);
                if (this._lastTool != null)
                {
                    return this._lastTool.ObjectEntered(e, o);
                }
            }
            return false;
        }
        public override bool ObjectExited(MouseEventArgs e, CanvasObject o)
        {
            if (this._lastTool != null && this._lastTool.ObjectExited(e, o))
            {
                this._lastTool = null;
                return true;
            }
            return false;
        }
        public override bool MousePressed(MouseEventArgs e, CanvasObject o)
        {
            return this._lastTool != null
                && this._lastTool.IsInEditingObjectMode()
                && this._lastTool.MousePressed(e, o);
        }

        public override bool MousePressed(MouseEventArgs e, Canvas canvas)
        {
            return this._lastTool != null
                && this._lastTool.IsInEditingObjectMode()
                && this._lastTool.MousePressed(e, canvas);
        }

        public override bool MouseMoved(MouseEventArgs e, CanvasObject o)
        {
            return this._lastTool != null
                && this._lastTool.MouseMoved(e, o);
        }

        public override bool MouseMoved(MouseEventArgs e, Canvas canvas)
        {
            return this._lastTool != null
                && this._lastTool.MouseMoved(e, canvas);
        }

        public override bool MouseDragged(MouseEventArgs e, CanvasObject o)
        {
            return this._lastTool != null
                && this._lastTool.IsInEditingObjectMode()
                && this._lastTool.MouseDragged(e, o);
        }

        public override bool MouseDragged(MouseEventArgs e, Canvas canvas)
        {
            return this._lastTool != null
                && this._lastTool.IsInEditingObjectMode()
                && this._lastTool.MouseDragged(e, canvas);
        }

        public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
        {
            return this._lastTool != null
                && this._lastTool.IsInEditingObjectMode()
                && this._lastTool.MouseReleased(e, canvas);
        }
        public override bool MouseReleased(MouseEventArgs e, CanvasObject o)
        {
            return this._lastTool != null
                && this._lastTool.IsInEditingObjectMode()
                && this._lastTool.MouseReleased(e, o);
        }
    }
}
#endif
