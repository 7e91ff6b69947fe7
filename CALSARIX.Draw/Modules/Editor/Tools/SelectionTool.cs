/*
 * Highlights a canvas object while the pointer is over it and clears the highlight when the
 * pointer leaves. Every key and mouse press, release, drag and move override returns false and
 * does nothing. HandledObjectTypes reports the public toolObjectTypes field, which starts with
 * only the fragment type.
 */
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;
using Point = System.Drawing.Point;
using CALSARIX.Draw.Utils;
namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// The Selection tool performs mouse over highlighting
    /// and allows the user to select objects by clicking on 
    /// them.
    ///
    /// Extends EditorTool
    /// </summary>
    /// 
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SelectionTool: EditorTool
    {
        /// <summary>
        /// Starts with only the fragment object type. Because this is a public instance field,
        /// assigning or editing it changes what HandledObjectTypes reports for this instance.
        /// </summary>
        public NodeProperty[] toolObjectTypes = {NodeProperty.OBJECTTYPE_FRAGMENT};
      
        public SelectionTool(GenericEditorModule editor, Widget w): base(editor, w) 
        {
           
        }

        /// <summary>
        /// Needs no setup, so it reports success straight away.
        /// </summary>
        public override bool Init()
        {
           
            return true;
        }

        public override void CleanUp()
        {
          
        }

        /// <summary>
        /// Performs no action and returns false. The other key overrides below behave the same way.
        /// </summary>
        public override bool KeyDown(KeyEventArgs e, Canvas canvas)
        {
            
            return false;
        }

        public override bool KeyUp(KeyEventArgs e, Canvas canvas)
        {
           
            return false;
        }

        public override bool KeyDown(KeyEventArgs e, CanvasObject canvasObject)
        {
            
            return false;
        }

        public override bool KeyUp(KeyEventArgs e, CanvasObject canvasObject)
        {
           
            return false;
        }

        /// <summary>
        /// Presses, releases, drags and moves on the canvas or on an object are ignored in the same
        /// way, and each returns false.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, Canvas canvas)
        {
           
            return false;
        }

        public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
        {
            
            return false;
        }

        public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
        {
           
            return false;
        }

        public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject)
        {

            return false;
        }

        public override bool MouseDragged(MouseEventArgs e, Canvas canvas)
        {
           
            return false;
        }

        public override bool MouseDragged(MouseEventArgs e, CanvasObject canvasObject)
        {
           
            return false;
        }

        public override bool MouseMoved(MouseEventArgs e, Canvas canvas)
        {
           
            return false;
        }

        public override bool MouseMoved(MouseEventArgs e, CanvasObject canvasObject)
        {
           
            return false;
        }

        /// <summary>
        /// Entering is the only event here that changes state. It returns true after setting the
        /// flag.
        /// </summary>
        public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
        {
            canvasObject.Highlight = true;

            return true;
        }

        /// <summary>
        /// Undoes the flag set in ObjectEntered, so an enter/exit pair leaves the object
        /// unhighlighted.
        /// </summary>
        public override bool ObjectExited(MouseEventArgs e, CanvasObject canvasObject)
        {
				canvasObject.Highlight = false;

            return true;
        }

	/// <summary>
	/// Returns the field itself, not a copy, so a caller that changes its elements changes this
	/// tool's handled types.
	/// </summary>
	public override NodeProperty[] HandledObjectTypes
	{
	    get 
	    {
		return toolObjectTypes;
	    }

	}
    }
}
