using System;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// A tool for moving an existing mapping reference point on a <see cref="Feature3D">3D Feature</see>.
	/// </summary> 
	   
    [ EditorBrowsable(EditorBrowsableState.Never) ]
	public class EditBasis3DTool : EditorTool
	{
		/// <summary>
		/// Feature type value that marks a vector feature; atoms belonging to such a feature are
		/// excluded from reference picking below.
		/// </summary>
		private const int FeatureVectorType = -16;

		/// <summary>
		/// The <see cref="Feature3D">3D Feature</see> of the selected mapping point.
		/// </summary>
		[ CleanupHint(CleanupHint.Hint.SetNull) ] public Feature3D Current3DObj = null;

		/// <summary>
		/// Saves the tool that was in use before this tool was active.
		/// </summary>
		public GenericEditorTool OldTool;

		/// <summary>
		/// Atoms and 3D features are both listed so that clicks on either reach this tool.
		/// </summary>
		internal static readonly NodeProperty[] toolObjectTypes = new NodeProperty[] {Atom.OTYPE, Feature3D.OTYPE};
		private Cursor editCursor;

		/// <summary>
		/// Creates a new tool for moving an existing mapping reference point on a <see cref="Feature3D">3D Feature</see>.
		/// </summary>
		/// <param name="editor">The <see cref="GenericEditorModule"/> to add this tool to.</param>
		/// <param name="w">The <see cref="Widget"/> to use.</param>
		public EditBasis3DTool(GenericEditorModule editor, Widget w) : base(editor,w)
		{
		}

		/// <summary>
		/// Loads the custom cursor from the embedded resource; if the resource is missing or
		/// unreadable, the default cursor is used, so the tool still works.
		/// </summary>
		private void InitCursor()
		{
			try
			{
				Assembly a = Assembly.GetExecutingAssembly();
				editCursor = new Cursor(a.GetManifestResourceStream("CALSARIX.Draw.Editor.Basis3D.cur"));
			}
			catch (Exception)
			{
				editCursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Returns a list of object types that this tool is able to handle. In this case the types <c>Atom</c> and <c>Feature3D</c> are returned. 
		/// </summary>
		public override NodeProperty[] HandledObjectTypes {get { return toolObjectTypes;}}

		/// <summary>
		/// Reverts to the previous tool when the user presses the mouse button on the canvas.
		/// </summary>
		/// <param name="e">The <c>MouseEventArgs</c> describing the event.</param>
		/// <param name="canvas">The <c>Canvas</c> on which the event was raised.</param>
		public override bool MousePressed(MouseEventArgs e, Canvas canvas)
		{
			// Any click on empty canvas ends this tool and hands control back to the previous
			// tool; if OldTool was never set, the editor is given null.
			Editor.GenericTool=OldTool;
			Editor.UnselectAll();
			return true;
		}
		/// <summary>
		/// Selects the object.
		/// </summary>
		/// <param name="e">The <c>MouseEventArgs</c> describing the event.</param>
		/// <param name="canvasObject">The <c>CanvasObject</c> on which the event was raised.</param>
		public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
		{
			// A click may hit both a feature and one of its atoms; each is toggled on its own, so
			// one click can change two selections.
			Feature3D f = (Feature3D)canvasObject.GetRenderedOfType(typeof(Feature3D));
			if(f != null)
			{
				if (f.Selected)
				{
					Editor.UnselectObject(f);
				}
				else
				{
					Editor.SelectObject(f);
				}   
			}
			// The feature toggle above has already happened when this early return is taken, so a
			// vector's own atom still flips its parent's selection.
			Atom a = canvasObject.GetRenderedAtom();
			if(a != null)
			{
				// Do not show reference selection, when 3D basisPoint or vector is picked.
				if(Current3DObj != null &&
					Current3DObj.Type == FeatureVectorType &&
					a.HasParent(Current3DObj))
				{
					return false;
				}
				if (a.Selected)
				{
					Editor.UnselectObject(a);
				}
				else
				{
					Editor.SelectObject(a);
				}
			}
			// Returns true even when nothing under the cursor was a feature or an atom.
			return true;
		}

		/// <summary>
		/// Sets the custom cursor.
		/// </summary>
		/// <param name="e">The <c>MouseEventArgs</c> describing the event.</param>
		/// <param name="canvas">The <c>Canvas</c> on which the event was raised.</param>
		public override bool MouseMoved(MouseEventArgs e, Canvas canvas)
		{
			// The cursor is set again on every move because other handlers may have replaced it.
			canvas.Cursor = editCursor;
			return true;
		}

		/// <summary>
		/// Sets the custom cursor.
		/// </summary>
		/// <param name="e">The <c>MouseEventArgs</c> describing the event.</param>
		/// <param name="co">The <c>CanvasObject</c> on which the event was raised.</param>
		public override bool MouseMoved(MouseEventArgs e, CanvasObject co)
		{
			Editor.Renderer.Cursor = editCursor;
			return true;
		}
      
		/// <summary>
		/// Initializes the tool. This function is called before the tool is selected in future versions.
		/// </summary>		
		public override bool Init()
		{
            // The cursor is loaded once and reused on later activations.
            if (editCursor is null)
				InitCursor();
			Editor.EditorCursor = editCursor;
			return base.Init();
		}

		///<inheritdoc/>
		public override void CleanUp()
		{
			// Restores the default editor cursor so the custom cursor does not outlive the tool.
			Editor.EditorCursor = Cursors.Default;
			base.CleanUp();
		}

		/// <summary>
		/// Highlights 3D feature points and atoms that can be picked as references.
		/// </summary>
		/// <param name="e">The <c>MouseEventArgs</c> describing the event.</param>
		/// <param name="canvasObject">The <c>CanvasObject</c> on which the event was raised.</param>
		public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
		{
			// Highlight 3D objects, including setup of vectors.
			if(Current3DObj == null || Current3DObj.Type != FeatureVectorType)
			{
				// When Current3DObj is not set, it is treated as not being a vector.
				Feature3D feature = (Feature3D)canvasObject.GetRenderedOfType(typeof(Feature3D));
				if(feature != null && feature.IsPoint)
				{
					Highlighting = true;
					return base.ObjectEntered(e, canvasObject);
				}
			}

			Atom a = (Atom)canvasObject.GetRenderedOfType(typeof(Atom));
			// Do not show reference selection, when 3D basisPoint or vector is picked.
			if(a != null)
			{
				if(Current3DObj != null &&
					Current3DObj.Type == FeatureVectorType &&
					a.HasParent(Current3DObj))
				{
					// Highlighting is switched off, not skipped, so the vector's own atoms never
					// look pickable, while the base handler still runs.
					Highlighting = false;
					return base.ObjectEntered(e, canvasObject);
				}

				Highlighting = true;
				return base.ObjectEntered(e, canvasObject);
			}

			// Objects that are neither a pickable point nor an atom are ignored.
			return false;
		}
	}
}
