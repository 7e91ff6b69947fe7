using System;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Gui.FloatingToolbars
{
	///<summary>
    ///Extention for the Toolbar button, associates the context menu and tool
	///</summary>
    public class ToolStripButtonSingle : ToolStripButton,IToolKeeper
	{
        /// <summary>
        /// This holds either a tool or an action. Setting GenericTool or Action replaces the other,
        /// and the getter of the wrong kind returns null.
        /// </summary>
        internal object ToolOrAction;
        internal Image OriginalImage;

        ///<summary>
        /// store the tool related to the button
        ///</summary>
        public GenericEditorTool GenericTool
        {
            get
            {
                return ToolOrAction as GenericEditorTool;
            }
            set
            {
                ToolOrAction = value;
            }
        }

        ///<summary>
        /// store the tool related to the button
        ///</summary>
        internal CALSARIX.Draw.Modules.Editor.Actions.GenericEditorAction Action
        {
            get
            {
                return ToolOrAction as CALSARIX.Draw.Modules.Editor.Actions.GenericEditorAction;
            }
            set
            {
                ToolOrAction = value;
            }
        }

        ///<summary>
        /// a click resets the tool to one pointed by the button
        ///</summary>
        public ToolStripButtonSingle()  
        {
            this.Click += EventHandlerWrapper.Wrap(new EventHandler(b_Click));
        }	

		protected override void Dispose(bool disposing)
		{
			// The button owns OriginalImage and disposes it together with itself.
			if (disposing && OriginalImage!= null) 
			{
				OriginalImage.Dispose();
				OriginalImage = null;	
			}
			base.Dispose(disposing);
		}

        ///<summary>
        /// a click resets the tool to one pointed by the button
        ///</summary>
		private void b_Click(object sender, EventArgs e) 
        {
		    ToolStripButtonSingle tsbs = this;
		    // The owner must be a ToolStripMulti; the editor is taken from it.
		    ToolStripItem previousItem = (this.Owner as ToolStripMulti).LastSelection;

		    CALSARIX.Draw.Modules.Editor.GenericEditorModule editor = ((this.Owner) as ToolStripMulti).editor;
		    // While a StructureHoverTool is active, clicks on toolbar buttons are ignored.
		    if (editor.GenericTool is CALSARIX.Draw.Modules.Editor.Tools.StructureHoverTool)
		    {
		        return;
		    }
            
            if (tsbs.GenericTool != null)
            {
                GenericEditorTool tool = tsbs.GenericTool;
                // The button is assigned to the tool before the tool becomes active, so the tool
                // already knows its button when it takes over.
                tool.Button = tsbs;
                editor.GenericTool = tool;
            }
		    else if (tsbs.Action != null)
		    {
                tsbs.Action.PerformAction(sender, null);
		    }

        }
    } // class ToolStripButtonSingle
}
