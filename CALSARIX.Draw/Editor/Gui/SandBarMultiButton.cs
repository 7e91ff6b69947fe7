/*
 * Groups several editor tools in one checked-toggle drop-down button. Each tool is a ToolMenuItem,
 * and the button shows the image, text and tool of the entry chosen last. Add appends entries, and
 * the first one added sets the button's starting state. Choosing an entry copies its state onto
 * the button and calls PerformActivate. The Activate handler then hands the button's tool to the
 * editor, unless the editor's current tool is a StructureHoverTool. ImageButton is a plain SandBar
 * button that also keeps its image as HeldImage.
 */
using System;
using System.Drawing;
using SD=System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Interfaces;

using TD.SandBar;


namespace CALSARIX.Draw.Editor.Gui{
	public class SandBarMultiButton : ResizeableDropDownMenuItem, IToolKeeper {

        public string ButtonText;
        private GenericEditorTool tool;
        public GenericEditorTool GenericTool {
			get{return tool;}
			set{tool = value;}
		}

		public SandBarMultiButton() : base() {
            AutoToggle = AutoToggleType.Checked;
            Activate += new System.EventHandler(SandBarMultiButton_Activate);
        }

		private void SandBarMultiButton_Activate(object sender, System.EventArgs e) {
            try {
                SandBarMultiButton sBarButton = this;
                // The editor is reached through the first entry's tool, so there must be at least
                // one entry. Any failure here is logged and swallowed.
                CALSARIX.Draw.Modules.Editor.GenericEditorModule editor = (Items[0] as ToolMenuItem).GenericTool.GenericEditor;
                if (!(editor.GenericTool is StructureHoverTool)) {
                    GenericEditorTool oldtool = sBarButton.GenericTool;
                    // The tool gets a reference back to this button before it becomes the editor's
                    // active tool.
                    oldtool.Button = sBarButton;
                    editor.GenericTool = oldtool;
                }
            } catch (Exception except) {
                CALSARIX.Draw.Utils.Log.Error(except);
            }
		}

		public void Add(GenericEditorTool toolinstance, Image image, string text) {
			ToolMenuItem t = new ToolMenuItem();
            t.GenericTool = toolinstance;
            t.Image = t.HeldImage = image;
            t.Text = text;
            t.ToolTipText = text;
            t.Activate += new System.EventHandler(mi_Activate);
            Items.Add(t);
            // A count of 1 just after adding means this is the first entry, and it becomes the
            // default display.
            if (Items.Count == 1) {
                ButtonText = text;
                HeldImage=Image = image;
                GenericTool = toolinstance;
            }
		}
		
        private void mi_Activate(object sender, System.EventArgs e) {
			HeldImage= ((ToolMenuItem)sender).HeldImage;
			GenericTool = ((ToolMenuItem)sender).GenericTool;
			Image = (sender as MenuButtonItem).Image;
			ButtonText = (sender as MenuButtonItem).Text;
			// This runs SandBarMultiButton_Activate, so choosing an entry also switches the
			// editor's tool.
			PerformActivate();
		}

		/// <summary>
		/// Tools are matched by reference. A match updates the tooltip, image and tool but not
		/// ButtonText, and it activates nothing. With no match the button stays as it is.
		/// </summary>
		internal void DisplayIconForTool(GenericEditorTool genericEditorTool) {
	
			foreach (ToolMenuItem tmi in Items) {
				if (tmi.GenericTool == genericEditorTool) {
					GenericTool = tmi.GenericTool;
					ToolTipText = tmi.ToolTipText;
					HeldImage = tmi.HeldImage;
					Image = tmi.Image;
					return;
				}	
			}
		}

		internal void Remove(GenericEditorTool toolinstance) {
			// Only the first match is removed, and the immediate return stops the enumeration
			// right after the collection changes.
			foreach (ToolMenuItem tmi in Items) if (tmi.GenericTool == toolinstance) { Items.Remove(tmi); return; }
		}

		/// <summary>
		/// Works like mi_Activate without PerformActivate, so the editor keeps its current tool.
		/// </summary>
		internal void MoveToMenuItemWithoutSelecting(ToolMenuItem mi) {
			HeldImage = mi.HeldImage;
            GenericTool = mi.GenericTool;
            Image = mi.Image;
            ButtonText = mi.Text;
		}
	}

    public class ImageButton : ButtonItem, ImageHolder
    {
        private Image heldImage;
        public Image HeldImage
        {
            get { return heldImage; }
            set { heldImage = value; }
        }

        /// <summary>
        /// The bool sets BeginGroup, after the other constructors have set the image and tooltip.
        /// </summary>
        public ImageButton(Image image, string tooltip, bool b) : this(image, tooltip) { BeginGroup= b; }
        
        public ImageButton(Image image, string tooltip) : this(image) { ToolTipText = tooltip; }

        public ImageButton(Image image) { HeldImage = Image = image; }

        public ImageButton() : base() { }
    }
}
