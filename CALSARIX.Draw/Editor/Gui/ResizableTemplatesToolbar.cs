/*
 * Provides a template toolbar that previews the molecule under the pointer in a zoom dialog, turns
 * button clicks into tool or action selection, opens the template editor on double click, and
 * routes drag-and-drop to the button under the pointer. It also defines a renderer that lets
 * IOwnerDraw menu entries paint over the standard Office 2003 item. The hover preview rests on
 * templateZoomDialog, whose Tag records the molecule on show, and on hideTimer, which delays
 * hiding. Drag feedback rests on currentDropTarget, which gets Enter once and Leave when the
 * pointer moves off.
 */
using System;

using System.Windows.Forms;
using TD.SandBar;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Editor.Gui
{
	/// <summary>
	/// Menu renderer that hands IOwnerDraw entries the drawing surface after the standard item is
	/// drawn.
	/// </summary>
	public class Office2003RendererWithOwnerDraw : TD.SandBar.Office2003Renderer
	{
        public override void DrawMenuItem(System.Drawing.Graphics graphics, TD.SandBar.MenuButtonItem item, TD.SandBar.IPopupMenuHost host, 
            int marginWidth, System.Windows.Forms.DrawItemState state, bool drawSpecial)
		{
			// The base look is drawn first, and the entry then paints its own picture over it with
			// the same graphics and margin.
			base.DrawMenuItem(graphics, item, host, marginWidth, state, drawSpecial);
			if(item is IOwnerDraw)
			{
				(item as IOwnerDraw).DrawMenuItem(graphics, host, marginWidth, state, drawSpecial);
			}
		}
	}

	

    public class ResizableTemplatesToolbar : ResizableToolbar
	{
		protected override int RightPadding
		{
			// Falls back to 16 when there is no editor; otherwise the editor is cast to
			// EditorModule for its button size.
			get {return	editor != null ? (editor as CALSARIX.Draw.Modules.Editor.EditorModule).ButtonSize : 16;}
		}

		CALSARIX.Draw.Modules.Editor.GenericEditorModule editor;
		internal CALSARIX.Draw.Modules.Editor.Tools.Group FolderGroup;
		private CALSARIX.Draw.Modules.Editor.Dialogs.TemplateZoomDialog templateZoomDialog;
		private Timer hideTimer;
        public ResizableTemplatesToolbar(CALSARIX.Draw.Modules.Editor.GenericEditorModule Ed)
			: base() 
		{ 	
			editor = Ed;
			Stretch = false;
			 
			DragOver += new DragEventHandler(ResiseableTemplatesToolbar_DragOver);
			DragLeave += new EventHandler(ResiseableTemplatesToolbar_DragLeave);
			DragDrop += new DragEventHandler(ResiseableTemplatesToolbar_DragDrop);
			ButtonClick += new TD.SandBar.ToolBar.ButtonClickEventHandler(ResizableTemplatesToolbar_ButtonClick);
			DoubleClick+= new EventHandler(ResizableTemplatesToolbar_DoubleClick);
			this.MouseMove+=new MouseEventHandler(ResizableTemplatesToolbar_MouseMove);
			this.MouseLeave +=new EventHandler(ResizableTemplatesToolbar_MouseLeave);
			this.MouseUp+=new MouseEventHandler(ResizableTemplatesToolbar_MouseUp);
		}

		private void ResizableTemplatesToolbar_MouseUp(object sender, MouseEventArgs e)
		{
			// Mouse events carry client coordinates, hence FindDropTargetClient; the drag handlers
			// below use the screen variant.
			ToolbarItemBase metbtn=FindDropTargetClient(e.X,e.Y);
			if(metbtn is CALSARIX.Draw.Gui.MoleculeButton)
			{
				((metbtn as CALSARIX.Draw.Gui.MoleculeButton)).MoleculeButton_MouseUp(sender,e);
			}
		}

		private void ResizableTemplatesToolbar_MouseLeave(object sender, EventArgs e)
		{
			// Hides at once on leave, without the timer delay, and clears Tag so the next hover
			// rebuilds the preview.
			if(this.templateZoomDialog!=null && templateZoomDialog.Visible)
			{

				// Set focus back to the editor
				if (this.editor != null && this.editor.Integrator != null && (System.Windows.Forms.Form)this.editor.Integrator != null )
				{
					((System.Windows.Forms.Form)this.editor.Integrator).Focus();
				}
                

				
				
				templateZoomDialog.Hide();
				templateZoomDialog.Tag=null;
				
			}
			


		}


		private void ResizableTemplatesToolbar_MouseMove(object sender, MouseEventArgs e)
		{
			if(templateZoomDialog!=null && templateZoomDialog.IsDisposed)return;

			ToolbarItemBase metbtn=FindDropTargetClient(e.X,e.Y);
			if(metbtn!=null && metbtn is CALSARIX.Draw.Gui.MoleculeButton)
			{
				
				CALSARIX.Draw.Gui.MoleculeButton btn=metbtn as CALSARIX.Draw.Gui.MoleculeButton;
				
				// The dialog is created on the first hover over a molecule button.
				if(templateZoomDialog==null)
					templateZoomDialog=new CALSARIX.Draw.Modules.Editor.Dialogs.TemplateZoomDialog();
				// Tag holds the molecule now on show, so moving within the same button skips
				// rebuilding and repositioning.
				if(templateZoomDialog.Tag!=btn.Molecule)
				{
					System.Drawing.Rectangle rect=metbtn.ButtonBounds;
					// The default spot is 4 pixels below the button in client coordinates; SP is
					// that spot on screen and serves only for the fit checks.
					System.Drawing.Point p=new System.Drawing.Point(rect.Left,rect.Bottom+4);
					System.Drawing.Point SP=this.PointToScreen(p);
					
					// Flips the dialog above the button when it would pass the screen's height:
					// with SP.Y 700, a dialog 96 high and a screen 768 high, 796 exceeds 768, so
					// the top becomes rect.Top - 4 - 96.
					if(SP.Y+templateZoomDialog.Height > System.Windows.Forms.Screen.FromPoint(SP).Bounds.Height)
					{
						p=new System.Drawing.Point(p.X,rect.Top-4-templateZoomDialog.Height);
					}
					// Likewise aligns the dialog's right edge with the button's when it would pass
					// the screen's width.
					if(SP.X+templateZoomDialog.Width > System.Windows.Forms.Screen.FromPoint(SP).Bounds.Width)
					{
						p=new System.Drawing.Point(rect.Right-templateZoomDialog.Width,p.Y);
					}
					
					p=this.PointToScreen(p);


                    // Sequence-file buttons take their footer text from the molecule rather than
                    // from a template tool.
                    bool isSequenceFileButton = btn.IsSequenceFileButton();

					templateZoomDialog.Image=btn.RedrawZoomImage();
					templateZoomDialog.TemplateText=metbtn.ToolTipText;
                    templateZoomDialog.Size = new System.Drawing.Size(96, 96);
                    if (!isSequenceFileButton)
                        templateZoomDialog.FootText = (btn.tool as CALSARIX.Draw.Modules.Editor.Tools.ConfigTemplateTool).ButtonToolTipText;
                    else
                    {
                        if (btn.Molecule.IsSequenceLinker())
                        {
                            templateZoomDialog.FootText = "To create link, click the button then click on first and second residue.";
                        }
                        else
                        {
                            templateZoomDialog.FootText = "";
                        }
                    }
					// Cancels a pending hide, so moving from one molecule button to another keeps
					// the preview up.
					if(hideTimer!=null)
						hideTimer.Stop();
					if(templateZoomDialog.Visible==false)
					{
						// Shown owned by the editor's form, and set to full opacity once shown.
						templateZoomDialog.Show((System.Windows.Forms.Form)this.editor.Integrator);
						templateZoomDialog.Opacity=1.0f;
						
					}
					
					templateZoomDialog.Tag=btn.Molecule;
					templateZoomDialog.Location=p;
				}
			}
			else
			{
				// The pointer is off every molecule button, so hiding waits 250 ms; a hover over a
				// new molecule button before then stops the timer.
				if(hideTimer==null)
				{
					hideTimer=new Timer();
					hideTimer.Interval=250;
					hideTimer.Tick+=new EventHandler(hideTimer_Tick);
				}
				hideTimer.Start();
			}

		}

        
		private void hideTimer_Tick(object sender, EventArgs e)
		{
		
			// Stopped on its first tick, so it fires once per Start.
			hideTimer.Stop();
			if(templateZoomDialog!=null)
			{
				if(templateZoomDialog.Visible)
				{
					((System.Windows.Forms.Form)this.editor.Integrator).Focus();
					templateZoomDialog.Hide();
					templateZoomDialog.Tag=null;
				}
			}
		}

		private void ResizableTemplatesToolbar_ButtonClick(object sender, TD.SandBar.ToolBarItemEventArgs e)
		{
			
			ToolbarItemBase clickedItem=e.Item;
			// Kept for DoubleClick, whose event args name no button.
			lastButton = clickedItem;
			// A button's Tag holds either a tool, which becomes the editor's current tool with
			// this button attached, or an action, which runs at once.
			if (clickedItem.Tag is CALSARIX.Draw.Modules.Editor.Tools.GenericEditorTool)
			{
				CALSARIX.Draw.Modules.Editor.Tools.GenericEditorTool tool = clickedItem.Tag as CALSARIX.Draw.Modules.Editor.Tools.GenericEditorTool;
				tool.Button=clickedItem as ButtonItemBase;
				editor.GenericTool = tool; 
			}
			else if (clickedItem.Tag is CALSARIX.Draw.Modules.Editor.Actions.EditorAction)
			{
				(clickedItem.Tag as CALSARIX.Draw.Modules.Editor.Actions.GenericEditorAction).PerformAction(null,null);
			}
		}

		TD.SandBar.ToolbarItemBase lastButton;

		private void ResizableTemplatesToolbar_DoubleClick(object sender, EventArgs e)
		{
			CALSARIX.Draw.Modules.Editor.EditorModule em = editor as CALSARIX.Draw.Modules.Editor.EditorModule;
			if (em == null || em.Renderer ==null)
			{
				return;
			}

			// Acts only when the preferences name double click as the gesture that opens the
			// template editor; sequence-file buttons are left out, and any exception from the
			// editor is ignored.
			if (em.Renderer.Preferences.TemplateEditorInvokingGesture == CALSARIX.Draw.Renderer.Preferences.TemplateEditorInvokingGestures.DoubleClick)
			{
				try
				{
					if (lastButton is CALSARIX.Draw.Gui.MoleculeButton)
					{
                        if ((lastButton as MoleculeButton).IsSequenceFileButton()) {
                            return;
                        }
						((CALSARIX.Draw.Gui.MoleculeButton)lastButton).EditTemplate(e,false);
						
						return ;
					}
				}
				catch (System.Exception){}
			}
		}

        #region D&D

        protected void ResiseableTemplatesToolbar_DragDrop(object sender, DragEventArgs e)
        {
            // Drag events carry screen coordinates, so the screen lookup is used; a drop on empty
            // space does nothing here.
            ToolbarItemBase targetControl = FindDropTargetScreen(e.X, e.Y);

            if (targetControl == null) return;

            if (targetControl is CALSARIX.Draw.Gui.IDropTarget) (targetControl as CALSARIX.Draw.Gui.IDropTarget).DoDrop(e);
            return ;
        }

        private void ResiseableTemplatesToolbar_DragLeave(object sender, EventArgs e)
        {
            if (currentDropTarget != null)
            {
                currentDropTarget.Leave();
                currentDropTarget = null;
            }
        }

        /// <summary>
        /// The button that now shows drag feedback; DragOver calls Enter only while this is null
        /// and Leave when the pointer reaches a different button, so each visit gives one Enter and
        /// one Leave.
        /// </summary>
        internal CALSARIX.Draw.Gui.IDropTarget currentDropTarget;
        protected void ResiseableTemplatesToolbar_DragOver(object sender, DragEventArgs e)
        {
            editor.Integrator.UseDefaultCursors = true;

            CALSARIX.Draw.Modules.Editor.Tools.KeyState k = new CALSARIX.Draw.Modules.Editor.Tools.KeyState(e.KeyState);

            ToolbarItemBase targetControl = null;
            targetControl = FindDropTargetScreen(e.X, e.Y);
            if (currentDropTarget != null && currentDropTarget != targetControl)
            {
                currentDropTarget.Leave();
                currentDropTarget = null;
            }
            if (targetControl != null)
            {
                // Holding Shift refuses drops anywhere on the toolbar.
                if (!k.Shift && targetControl is CALSARIX.Draw.Gui.IDropTarget)
                {
                    // Template selector buttons refuse tree-node paths.
                    if ((targetControl is CALSARIX.Draw.Gui.TemplateSelectorButton) && e.Data.GetDataPresent(typeof(CALSARIX.Draw.Modules.Editor.Tools.PathTreeNode)))
                    {
                        e.Effect = DragDropEffects.None;
                        return ;
                    }
                    else
                    {
                        // Structures and list-view paths get a copy effect, except on a molecule
                        // button whose file name is a sequence directory; any other data leaves
                        // e.Effect unchanged.
                        if (Utils.DrawUtil.IsStructureEvent(e) || e.Data.GetDataPresent(typeof(CALSARIX.Draw.Modules.Editor.Tools.PathListViewItem)))
                        {

                            if (targetControl is MoleculeButton && (targetControl as MoleculeButton).FileName != null
                                && (targetControl as MoleculeButton).IsSequenceDirectory((targetControl as MoleculeButton).FileName))
                            {
                                e.Effect = DragDropEffects.None;
                                return;
                            }
                            e.Effect = DragDropEffects.Copy;
                            if (currentDropTarget == null)
                            {
                                currentDropTarget = targetControl as CALSARIX.Draw.Gui.IDropTarget;
                                currentDropTarget.Enter(e);


                            }
                        }
                    }
                }
                else
                {
                    // Buttons that are not drop targets refuse the drop, as does Shift.
                    e.Effect = DragDropEffects.None;
                }
            }
            else
            {
                // Over empty toolbar space the folder group decides: a MolTypeGroup folder refuses
                // drops, while any other folder, or none, gives structures, tree nodes and
                // list-view items a copy effect.
                ResizableTemplatesToolbar rt = sender as ResizableTemplatesToolbar;
                CALSARIX.Draw.Modules.Editor.Tools.Group fGroup = null;
                if (rt != null) fGroup = rt.FolderGroup;

                if (!k.Shift && (fGroup == null || !(fGroup is CALSARIX.Draw.Modules.Editor.Tools.MolTypeGroup)))
                {
                    bool isStructure = Utils.DrawUtil.IsStructureEvent(e);
                    bool isPathTreeNode = e.Data.GetDataPresent(typeof(CALSARIX.Draw.Modules.Editor.Tools.PathTreeNode));
                    bool isPathListViewItem = e.Data.GetDataPresent(typeof(CALSARIX.Draw.Modules.Editor.Tools.PathListViewItem));

                    if (isStructure || isPathTreeNode || isPathListViewItem)
                        e.Effect = DragDropEffects.Copy;
                }
                else
                    e.Effect = DragDropEffects.None;
            }

            return ;
        }

        private void ResizeableToolbar_DragDrop(object sender, DragEventArgs e)
        {
            Molecule m = (Molecule)e.Data.GetData(typeof(Molecule));
            MessageBox.Show(m.AtomCount.ToString());
        }

        private void ResizeableToolbar_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
        }

        #endregion // DnD
    }
}
