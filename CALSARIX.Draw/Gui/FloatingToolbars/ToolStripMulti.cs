/*
 * A tool strip bound to one editor module, whose editor and LastSelection fields are read by the
 * buttons placed on it. It pads itself by five pixels, shows item tooltips and accepts drops;
 * while a drag is over it, the editor's integrator is switched to default cursors, and leaving
 * switches them off again. Disposing drops the editor reference, after which both drag handlers do
 * nothing.
 */
using System;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor;

namespace CALSARIX.Draw.Gui.FloatingToolbars
{
    ///<summary>
    /// Extended Toolstrip user item.
    ///</summary>   
    class ToolStripMulti : ToolStripEx
    {
        ///Drawing directions
        public enum Direction
        {
            Empty = -1,
            Vertical = 1,
            Horizontal = 2
        }
        internal ToolStripItem LastSelection;
        /// <summary>
        /// Set only by the constructor and cleared on Dispose; buttons read it on each click.
        /// </summary>
        internal GenericEditorModule editor;
        ///Direction of the container
        public Direction ToolStripDirection = Direction.Empty;

        /// <param name="ed">parent editor</param>
        internal ToolStripMulti(GenericEditorModule ed)
        {
            Padding = new Padding(5);
            editor = ed;
            this.ShowItemToolTips = true ;
            this.AllowDrop = true ;
            this.DragEnter += new DragEventHandler(ToolStripMulti_DragEnter);
            this.DragLeave += new EventHandler(ToolStripMulti_DragLeave);
        }	

		protected override void Dispose(bool disposing)
		{
			if (disposing) 
			{
				editor = null;
			}
			base.Dispose(disposing);
		}

        private void ToolStripMulti_DragLeave(object sender, EventArgs e)
        {
            if (editor != null)
            {
                editor.Integrator.UseDefaultCursors = false;
            }
        }
 
        private void ToolStripMulti_DragEnter(object sender, DragEventArgs e)
		{
			if (editor != null) 
			{
                editor.Integrator.UseDefaultCursors = true ;
			}
        }
    }
}
