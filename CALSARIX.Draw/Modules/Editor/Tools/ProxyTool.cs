/*
 * Forwards an editor tool's work to another tool held in CurrentTool. The mouse, key, object and
 * handled-type overrides pass their arguments straight to CurrentTool and return its result
 * unchanged, so the wrapped tool decides what counts as handled. The before and after action hooks
 * run the base version first, then CurrentTool's. Init, ReInit and CleanUp go to InitCleanupHolder
 * when one is set, and to the base tool otherwise. Setting GenericEditor hands the module to
 * CurrentTool as well as to the base.
 */
using System;
using System.ComponentModel;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using System.Windows.Forms;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    #region ProxyTool
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ProxyTool : GenericEditorTool
	{
		/// <summary>
		/// Receives every forwarded call; no override checks it for null, so it must be set before
		/// events arrive or HandledObjectTypes is read.
		/// </summary>
		public GenericEditorTool CurrentTool;
		/// <summary>
		/// When set, it takes over Init, ReInit and CleanUp from the base tool; CurrentTool's own
		/// lifecycle methods are not called from this class.
		/// </summary>
		public IInitCleanupHolder InitCleanupHolder;

		public ProxyTool(GenericEditorModule editor, Widget w) : base(editor, w)
		{
		}

		/// <summary>
		/// Private and never reassigned, so CanResetToDefaultToolAfterUsingAnotherTool always
		/// returns true.
		/// </summary>
		private bool AllowResetToSelectTool = true;
		public override bool CanResetToDefaultToolAfterUsingAnotherTool
		{
			get
			{ 
				return AllowResetToSelectTool;
			}
		}

		public override void RunBeforeAction(System.Object sender, System.EventArgs e)
		{
			base.RunBeforeAction(sender, e);
			CurrentTool.RunBeforeAction(sender, e);
		}

		public override void RunAfterAction(System.Object sender, System.EventArgs e)
		{
			base.RunAfterAction(sender, e);
			CurrentTool.RunAfterAction(sender, e);
		}

		/// <summary>
		/// A CurrentTool assigned after this setter runs does not receive the module from here, so
		/// set CurrentTool first.
		/// </summary>
		protected internal override GenericEditorModule GenericEditor
		{
			set
			{
				if (CurrentTool != null)
				{
					CurrentTool.GenericEditor = value;
				}
				base.GenericEditor = value;
			}
		}

		/// <summary>
		/// The handled types are those of the wrapped tool, so swapping CurrentTool changes which
		/// objects this proxy claims.
		/// </summary>
		public override NodeProperty[] HandledObjectTypes
		{
			get
			{
				return CurrentTool.HandledObjectTypes;
			}
		}

		public override bool MouseMoved(System.Windows.Forms.MouseEventArgs e, Canvas canvas)
		{
			return CurrentTool.MouseMoved(e, canvas);
		}

		public override bool MouseDragged(System.Windows.Forms.MouseEventArgs e, Canvas canvas)
		{
			return CurrentTool.MouseDragged(e, canvas);
		}

		public override bool MouseLeave(EventArgs events, Canvas canvas)
		{
			return CurrentTool.MouseLeave(events, canvas);
		}

		public override bool KeyPressed(KeyPressEventArgs ev, Canvas canvas)
		{
			return CurrentTool.KeyPressed(ev, canvas);
		}

		public override bool KeyDown(KeyEventArgs e, Canvas canvas)
		{
			return CurrentTool.KeyDown(e, canvas);
		}

		public override bool KeyUp(KeyEventArgs e, Canvas canvas)
		{
			return CurrentTool.KeyUp(e, canvas);
		}

		public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
		{
			return CurrentTool.MousePressed(e, canvasObject);
		}

		public override bool MousePressed(MouseEventArgs e, Canvas c)
		{
			return CurrentTool.MousePressed(e, c);
		}

		public override bool MouseReleased(MouseEventArgs mouseEvent, CanvasObject canvasObject)
		{
			return CurrentTool.MouseReleased(mouseEvent, canvasObject);
		}

		public override bool MouseReleased(MouseEventArgs mouseEvent, Canvas c)
		{
			return CurrentTool.MouseReleased(mouseEvent, c);
		}

		public override bool MouseMoved(MouseEventArgs e, CanvasObject canvasObject)
		{
			return CurrentTool.MouseMoved(e, canvasObject);
		}

		public override bool MouseDragged(MouseEventArgs e, CanvasObject canvasObject)
		{
			return CurrentTool.MouseDragged(e, canvasObject);
		}

		public override bool MouseDragOver(DragEventArgs dragEvent, CanvasObject canvasObject)
		{
			return CurrentTool.MouseDragOver(dragEvent, canvasObject);
		}

		public override bool MouseDragOver(DragEventArgs dragEvent, Canvas canvas)
		{
			return CurrentTool.MouseDragOver(dragEvent, canvas);
		}

		public override bool ObjectEntered(System.Windows.Forms.MouseEventArgs e, CanvasObject canvasObject)
		{
			return CurrentTool.ObjectEntered(e, canvasObject);
		}

		public override bool ObjectExited(System.Windows.Forms.MouseEventArgs e, CanvasObject canvasObject)
		{
			return CurrentTool.ObjectExited(e, canvasObject);
		}

		public override bool KeyPressed(KeyPressEventArgs ev, CanvasObject canvasObject)
		{
			return CurrentTool.KeyPressed(ev, canvasObject);
		}

		public override bool KeyDown(KeyEventArgs e, CanvasObject canvasObject)
		{
			return CurrentTool.KeyDown(e, canvasObject);
		}

		public override bool KeyUp(KeyEventArgs e, CanvasObject canvasObject)
		{
			return CurrentTool.KeyUp(e, canvasObject);
		}

		public override bool ObjectIsHandled(CanvasObject canvasObject)
		{
			return CurrentTool.ObjectIsHandled(canvasObject);
		}

		public override bool Init()
		{
			if (InitCleanupHolder != null)
			{
				return InitCleanupHolder.Init();
			}
			return base.Init();
		}

		public override bool ReInit()
		{
			if (InitCleanupHolder != null)
			{
				return InitCleanupHolder.ReInit();
			}
			return base.ReInit();
		}

		/// <summary>
		/// The method returns right after the holder's cleanup, so base.CleanUp is skipped whenever
		/// a holder exists, matching Init and ReInit.
		/// </summary>
		public override void CleanUp()
		{
			if (InitCleanupHolder != null)
			{
				InitCleanupHolder.CleanUp();
				return;
			}
			base.CleanUp();
		}
    }
    #endregion
}
