using System;
using System.ComponentModel;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Tools;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
	/// <summary>
	/// Class EditorAction
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class EditorAction : GenericEditorAction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EditorAction" /> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		/// <param name="w">The Widget.</param>
		protected EditorAction(GenericEditorModule editor, Widget w) : base(editor, w)
		{
		}

        /// <summary>
        /// Performs the action.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        public override void PerformAction(object sender, EventArgs e)
        {
            // A pending structure placement is always ended before any action. Undo cancels it and
            // goes back to the previous tool without running the undo action.
            if (Editor.GenericTool is StructureHoverTool)
            {
                StructureHoverTool structHoverTool = Editor.GenericTool as StructureHoverTool;
                if (this is UndoAction)
                {
                    structHoverTool.CancelAndGoBackToOldTool();
                    Editor.Renderer.Refresh();
                    return;
                } else
                {
                    structHoverTool.CancelAction();
                }
            }
            base.PerformAction(sender, e);
        }

		/// <summary>
		/// Gets the editor.
		/// </summary>
		/// <value>The editor module.</value>
		public virtual EditorModule Editor
		{
			get
			{
				// Null when the module is not an EditorModule.
				return GenericEditor as EditorModule;
			}
		}
	}
}
