/*
 * Implements a single shared dialog for browsing template folders and choosing a template. A
 * folder tree, borrowed from the TemplateStore, sits beside a thumbnail list. The handler tool
 * receives the clicked item's molecule so it can be placed on the canvas. The same dialog copies,
 * cuts, pastes, drags, renames, imports and excludes folders and template files on disk, and can
 * add templates from a file or from the clipboard. Each folder node's Tag is an ArrayList of
 * PathListViewItem, and each item's Tag is an ArrayList holding the thumbnail Image at index 0 and
 * the Molecule at index 1. The clipboard-style fields ObjectToPaste, isCut and CutItemParent, plus
 * the selection flags oldSelectedNode, isSelectionViaRightButton and isDragging, are shared by the
 * mouse, drag and menu handlers. Callers obtain the dialog through GetTemplateSelector and detach
 * it with ReleaseTemplateSelector.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.HeadlessRenderer;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Modules.Editor.Actions;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Dialog that lists template folders in a tree and their templates as thumbnails. Only one
	/// instance exists; it is created and rebound to an owner form through GetTemplateSelector.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TemplateSelector : PropertiesDialog
	{
		/// <summary>
		/// Supplies the tree view, fills node Tags with template items, and performs the find
		/// searches.
		/// </summary>
		private TemplateStore tempStore;
		/// <summary>
		/// Renders replacement 85x65 thumbnails after a template is edited in TempEditor_Edit.
		/// </summary>
		private CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer headlessRenderer = new CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer();
		/// <summary>
		/// Reused by the drag handlers to convert screen coordinates from drag events into
		/// tree-client coordinates.
		/// </summary>
		private Point Position = new Point(0, 0);
        /// <summary>
        /// Folder text captured by RenameNode before editing starts. treeView1_AfterLabelEdit
        /// compares it with the user folder names to find the entry to update, then clears it on a
        /// match.
        /// </summary>
        private string oldLabel = string.Empty;
		private System.Windows.Forms.TreeView treeView1;
		private Panel panel1;
		private Panel panel2;
		private Splitter splitter1;
		private ListView listView1;
		private TextBox tBox;
		private Button findButton;
		private Button newButton;
        private Button newTemplateButton;
		private FolderBrowserDialog OpenFolderDialog;
		private OpenFileDialog openFileDialog;
		private ContextMenu tvContextMenu;
		private MenuItem copyMenuItem;
		private MenuItem pasteMenuItem;
		private MenuItem pasteCanvasMenuItem;
		private MenuItem renameMenuItem;
		private MenuItem newMenuItem;
		private MenuItem newTemplateMenuItem;
		private MenuItem excludeMenuItem;
		private MenuItem mapMenuItem;
        private MenuItem toolbarMenuItem;
		private ContextMenu lvContextMenu;
		private MenuItem listCopyMenuItem;
		private MenuItem listRenameMenuItem;
		private MenuItem listPasteMenuItem;
		private MenuItem listPasteCanvasMenuItem;
        private MenuItem listNewTemplateMenuItem;
		/// <summary>
		/// Set by a list double click and consumed by the MouseUp that follows it. That MouseUp
		/// opens the template editor and clears the flag.
		/// </summary>
		private bool isDoubleClickOnTV = false;
		/// <summary>
		/// Set to true whenever the user folder list changes through an import, a rename or an
		/// exclusion; nothing in this class sets it back to false.
		/// </summary>
		public bool needsSaving = false;
		private TemplateEditor TempEditor = null;
		/// <summary>
		/// True when the pending paste should move its source rather than copy it. A successful
		/// paste deletes the source and then clears this flag together with ObjectToPaste and
		/// CutItemParent.
		/// </summary>
		private bool isCut = false;
		/// <summary>
		/// Pending paste source, either a folder TreeNode or a template ListViewItem, set by the
		/// Copy/Cut methods and by drag and drop.
		/// </summary>
		private object ObjectToPaste = null;
		/// <summary>
		/// Folder that owned a cut or dragged list item; the item is removed from this folder's Tag
		/// list after a move succeeds.
		/// </summary>
		private TreeNode CutItemParent = null;
		/// <summary>
		/// Selection saved before a right click or drag temporarily selects another node, so the
		/// handlers can restore it afterwards.
		/// </summary>
		private TreeNode oldSelectedNode = null;
		/// <summary>
		/// True while the current selection came from a right click, which stops
		/// treeView1_AfterSelect from reloading the list for a menu target.
		/// </summary>
		private bool isSelectionViaRightButton = false;
        /// <summary>
        /// Outcome of a file or folder operation. Success and Cancel are silent; every other value
        /// is turned into a warning message by GetErrorMessage.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
	    public enum FileManageStatus
	    {
	        Success = 0,
	        SourceNotValid = 1,
	        DestFail = 2,
	        /// <summary>
	        /// Returned when copying files inside a directory tree fails partway; files already
	        /// copied stay in place.
	        /// </summary>
	        CopyFail = 3,
	        /// <summary>
	        /// The user was already told why the operation stopped, so no further error message is
	        /// shown.
	        /// </summary>
	        Cancel = 4,
	    }
		private System.ComponentModel.Container components;

        // this is the Close button
        private Button close;
	    /// <summary>
	    /// Tool that receives the chosen template and holds the list of imported user folders.
	    /// </summary>
	    private TemplateSelectorTool templateTool;

	    /// <summary>
	    /// Exposes the tool so GetTemplateSelector and ReleaseTemplateSelector can rebind or clear
	    /// it on the shared instance.
	    /// </summary>
	    public TemplateSelectorTool Handler
	    {
	        get { return templateTool; }
	        set { templateTool = value; }
	    }

        /// <summary>
        /// Editor that owns the integrator form, tools, renderer and clipboard state; it is
        /// replaced when the dialog is rebound to a different owner.
        /// </summary>
        protected EditorModule Editor;
		
		/// <summary>
		/// Tree node or list item being dragged. treeView1_DragDrop decides between a folder move,
		/// an item move or a file drop from its type.
		/// </summary>
		private object DraggedObject;
		/// <summary>
		/// Set while a drag hovers the tree, so selection changes made by DragOver do not reload
		/// the thumbnail list.
		/// </summary>
		private bool isDragging;

		/// <summary>
		/// Shell file-operation constants used by RemoveFile; FOF_ALLOWUNDO sends deleted items to
		/// the Recycle Bin.
		/// </summary>
		private const int FO_DELETE = 3; 
		private const int FOF_ALLOWUNDO = 0x0040; 
		private const int FOF_NOCONFIRMATION = 0x0010 ; 

		/// <summary>
		/// Tree-view hit-test message and flag, used to tell a click on a node's expand button from
		/// a click on the node itself.
		/// </summary>
		private const uint TVHT_ONITEMBUTTON = 0x0010;
		private const uint TVM_HITTEST = 0x1111;
		/// <summary>
		/// Scroll message and line directions that treeView1_DragScroll sends while a drag is near
		/// the tree's edges.
		/// </summary>
		private const int WM_VSCROLL = 0x0115;
		private const int SB_LINEUP = 0;
		private const int SB_LINEDOWN = 1;

        /// <summary>
        /// Win32 shell call used by RemoveFile for recycle-bin deletion; it returns 0 on success.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "SHFileOperation", CharSet = CharSet.Auto)]
		static extern int SHFileOperation(ref SHFILEOPSTRUCT FileOp); 

		/// <summary>
		/// Folder chosen for AddNewTemplate. It is kept because the FileOk callback,
		/// OpenFileDialogOK, receives no node.
		/// </summary>
		private TreeNode tempSelectedNode;

		/// <summary>
		/// Single shared dialog instance, created lazily by GetTemplateSelector.
		/// </summary>
		private static TemplateSelector templateSelectorSingleton;

        /// <summary>
        /// Guards creation and rebinding of the shared instance.
        /// </summary>
        private static object syncObj = new object();
		/// <summary>
		/// Returns the shared dialog, creating it on first use. Later calls restore it from
		/// minimized, hide it if it is showing (handing focus back to the editor's form), and
		/// rebind Owner, Handler and Editor when a different owner asks. The dialog is repositioned
		/// only when it is new or its owner changed, at 620 px left of and 480 px above the owner's
		/// bottom-right corner. For an owner with Right 1600 and Bottom 1000, that gives (980,
		/// 520). The caller is responsible for showing it.
		/// </summary>
		internal static TemplateSelector GetTemplateSelector(System.Windows.Forms.Form integrator, string p, TemplateSelectorTool templateSelectorTool, EditorModule editorModule, TemplateStore templateStore)
		{
			// Stays true for a new instance or an owner change; it is cleared only when the same
			// owner asks again, which keeps the user's last placement.
			bool repositionDialog= true;

			lock (syncObj)
			{
                if (templateSelectorSingleton == null)
                {
                    templateSelectorSingleton = new TemplateSelector(integrator, p, templateSelectorTool, editorModule, templateStore);

                }
                else
                {
                    if (templateSelectorSingleton.WindowState == FormWindowState.Minimized)
                        templateSelectorSingleton.WindowState = FormWindowState.Normal;

                    // Hiding here makes the caller's later Show start from a known hidden state.
                    // Focus goes to the editor first so it does not land on an unrelated window.
                    if (templateSelectorSingleton.Visible)
                    {
                        (templateSelectorSingleton.Editor.Integrator as Form).Focus();
                        templateSelectorSingleton.Hide();
                    }

                    if (templateSelectorSingleton.Owner != integrator)
                    {
                        templateSelectorSingleton.Owner = integrator;
                        templateSelectorSingleton.Handler = templateSelectorTool;
                        templateSelectorSingleton.Editor = editorModule;
                    }
                    else
                    {
                        repositionDialog = false;
                    }
                }
			}

		    // Runs outside the lock because it only moves the window, using the Owner just
		    // assigned.
		    if (repositionDialog)
		    {
                    templateSelectorSingleton.Location = new Point(templateSelectorSingleton.Owner.Right - 620, templateSelectorSingleton.Owner.Bottom - 480);
            }

		    return templateSelectorSingleton;
		}

		/// <summary>
		/// Detaches the shared dialog from an owner that is going away. It hides the dialog and
		/// clears Owner, Handler and Editor, but only when that owner is the current one, so a
		/// stale call cannot unbind a newer owner.
		/// </summary>
		internal static void ReleaseTemplateSelector(System.Windows.Forms.Form integrator)
		{
		    lock (syncObj)
		    {
                if (templateSelectorSingleton != null && templateSelectorSingleton.Owner == integrator)
                {
                    (templateSelectorSingleton.Editor.Integrator as Form).Focus();
                    templateSelectorSingleton.Hide();
                    templateSelectorSingleton.Owner = null;
                    templateSelectorSingleton.Handler = null;
                    templateSelectorSingleton.Editor = null;
                }
		    }
		}

		/// <summary>
		/// Private so that instances come only from GetTemplateSelector.
		/// </summary>
		private TemplateSelector(System.Windows.Forms.Form owner, string title, TemplateSelectorTool handler, EditorModule editor, TemplateStore tempStore)
            : base(owner, title, true, true, true)
		{
            MaximizeBox = false;
            MinimizeBox = false;

	        Handler = handler;

            this.Editor = editor;
			// The store must be assigned before InitializeComponent, which takes its tree view
			// from tempStore.
			this.tempStore = tempStore;
			InitializeComponent();
			this.MinimumSize = new Size(420, 200); 
			// Builds the menu items once; ModifyTreeContextMenu and ModifyListContextMenu later
			// choose which of them appear on each right click.
			CreateTreeContextMenuItems();
			CreateListContextMenuItems();
            VisibleChanged += TemplateSelector_VisibleChanged;
		}

	    /// <summary>
	    /// When the dialog is hidden while its own tool is the editor's active tool, the editor's
	    /// previous tool is restored so the canvas stops placing templates.
	    /// </summary>
	    void TemplateSelector_VisibleChanged(object sender, EventArgs e)
	    {
	        // clean up editorModule
	        if (!Visible && Editor != null && Editor.GenericTool == Handler)
	        {
	            Editor.GenericTool = Editor.OldTool;
	        }

            return;
	    }

		/// <summary>
		/// Disposes the shared instance and clears the static reference, so a later
		/// GetTemplateSelector call builds a new dialog.
		/// </summary>
		~TemplateSelector()
		{
			if (templateSelectorSingleton != null)
			{
				templateSelectorSingleton.Dispose(false);
				templateSelectorSingleton = null;
			}
		}

		/// <summary>
		/// Creates the tree menu items without adding them. Both paste items read "Paste";
		/// menuItem_Click tells them apart by reference, one pasting the internal clipboard and the
		/// other pasting from the canvas.
		/// </summary>
		private void CreateTreeContextMenuItems()
		{
			tvContextMenu = new System.Windows.Forms.ContextMenu();
			
			copyMenuItem = new MenuItem("Copy");
			pasteMenuItem = new MenuItem("Paste");
			pasteCanvasMenuItem = new MenuItem("Paste");
            renameMenuItem = new MenuItem("Rename");
            newMenuItem = new MenuItem("Add New Folder");
            newTemplateMenuItem = new MenuItem("Add Template");
            excludeMenuItem = new MenuItem("Remove from Template Directory");
            mapMenuItem = new MenuItem("Import Folder");
            toolbarMenuItem = new MenuItem("Add to Toolbar");

            // One shared handler serves every item; menuItem_Click dispatches on the sender.
            EventHandler clickHandler = new EventHandler(menuItem_Click);
			copyMenuItem.Click += clickHandler;
			pasteMenuItem.Click += clickHandler;
			pasteCanvasMenuItem.Click += clickHandler;
			renameMenuItem.Click += clickHandler;
			newMenuItem.Click += clickHandler;
			newTemplateMenuItem.Click += clickHandler;
			excludeMenuItem.Click += clickHandler;
			mapMenuItem.Click += clickHandler;
			toolbarMenuItem.Click += clickHandler;
		}

		/// <summary>
		/// Builds the list menu items. The initial entries added here are cleared and rebuilt by
		/// ModifyListContextMenu before each display.
		/// </summary>
		private void CreateListContextMenuItems()
		{
			lvContextMenu = new System.Windows.Forms.ContextMenu();

			listCopyMenuItem = new MenuItem("Copy");
			listRenameMenuItem = new MenuItem("Rename");
			listPasteMenuItem = new MenuItem("Paste");
			listPasteCanvasMenuItem = new MenuItem("Paste");
            listNewTemplateMenuItem = new MenuItem("Add Template");

			EventHandler clickHandler = new EventHandler(menuItem_Click);
			listCopyMenuItem.Click += clickHandler;
			listRenameMenuItem.Click += clickHandler;
			listPasteMenuItem.Click += clickHandler;
			listPasteCanvasMenuItem.Click += clickHandler;
			listNewTemplateMenuItem.Click += clickHandler;

			lvContextMenu.MenuItems.Add(this.listCopyMenuItem);
			lvContextMenu.MenuItems.Add(this.listRenameMenuItem);
			lvContextMenu.MenuItems.Add(this.listPasteMenuItem);
			lvContextMenu.MenuItems.Add(this.listPasteCanvasMenuItem);
			lvContextMenu.MenuItems.Add(this.listNewTemplateMenuItem);
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		    Label instLabel;
		    Label instLabel2;
		    instLabel = new Label();
            instLabel2 = new Label();
			Label findLabel = new Label();
			this.tBox = new TextBox();
			this.findButton = new Button();
			this.newButton = new Button();
            this.newTemplateButton = new Button();
            this.treeView1 = tempStore.treeView1;
			this.panel1 = new Panel();
			this.panel2 = new Panel();
			this.listView1 = new ListView();
			this.splitter1 = new Splitter();
			this.close = new Button();
            this.Menu = new MainMenu();
            panel1.SuspendLayout();
			panel2.SuspendLayout();
			this.SuspendLayout();
            // Label 1
			instLabel.Location = new Point(8, 8);
			instLabel.Name = "instLabel1";
			instLabel.Size = new Size(500, 17);
			instLabel.Text = "Right click on a folder or template to add or rename it.";
            // Label 2
            instLabel2.Location = new Point(8, 25);
            instLabel2.Name = "instLabel2";
            instLabel2.Size = new Size(500, 17);
            instLabel2.Text = "Select template and then click on canvas to place template.";
			findLabel.Location = new Point(8, 48);
			findLabel.Name = "findLabel";
			findLabel.Size = new Size(32, 23);
			findLabel.TabIndex = 0;
			findLabel.Text = "Find:";
			this.tBox.Location = new Point(48, 48);
			this.tBox.Name = "tBox";
			this.tBox.TabIndex = 1;
			this.tBox.Text = string.Empty;
			this.tBox.TextChanged += new EventHandler(tBox_TextChanged);
			this.findButton.Location = new Point(152, 48);
			this.findButton.Name = "findButton";
			this.findButton.Size = new Size(56, 23);
			this.findButton.TabIndex = 2;
			this.findButton.Text = "&Next";
			this.findButton.Click += new EventHandler(findButton_Click);
			// This is now the 'Add Template' button.
			this.newTemplateButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.newTemplateButton.Location = new Point(404, 48);
			this.newTemplateButton.Name = "newTemplateButton";
			this.newTemplateButton.Size = new Size(92, 23);
			this.newTemplateButton.TabIndex = 3;
			this.newTemplateButton.Text = "&Add Template...";
			this.newTemplateButton.Click += new EventHandler(menuItem1_Click);
			// This is now the 'Import Folder' button.
            this.newButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.newButton.Location = new Point(502, 48);
			this.newButton.Name = "newButton";
			this.newButton.Size = new Size(92, 23);
			this.newButton.TabIndex = 3;
			this.newButton.Text = "&Import Folder...";
			this.newButton.Click += new EventHandler(newButton_Click);
			
            this.panel1.Controls.AddRange(new Control[] {
																 this.listView1,
																 this.splitter1,
																 this.treeView1});
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.panel1.Location = new Point(0, 80);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(600, 280);
			this.panel1.TabIndex = 4;
			

			this.treeView1.AllowDrop = true;
			this.treeView1.Dock = System.Windows.Forms.DockStyle.Left;
			this.treeView1.ImageIndex = -1;
			this.treeView1.LabelEdit = false;
			this.treeView1.HideSelection = false;
			this.treeView1.Location = new Point(0, 70);
			this.treeView1.Name = "treeView1";
			this.treeView1.SelectedImageIndex = -1;
			this.treeView1.Size = new Size(190, 280);
			this.treeView1.TabIndex = 5;
            this.treeView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseUp);
            this.treeView1.MouseDown += new MouseEventHandler(this.treeView1_MouseDown);
            this.treeView1.DragOver += new System.Windows.Forms.DragEventHandler(this.treeView1_DragScroll);
			this.treeView1.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView1_BeforeCollapse);
			this.treeView1.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView1_BeforeExpand);
			this.treeView1.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView1_AfterLabelEdit);
			this.treeView1.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeView1_DragEnter);
			this.treeView1.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeView1_ItemDrag);
			this.treeView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeView1_DragDrop);
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			this.treeView1.DragOver += new System.Windows.Forms.DragEventHandler(this.treeView1_DragOver);
			this.treeView1.DragLeave += new System.EventHandler(this.treeView1_DragLeave);
			this.treeView1.LostFocus += new System.EventHandler(this.treeView1_LostFocus);
			
			this.splitter1.Location = new Point(256, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new Size(3, 528);
			this.splitter1.TabIndex = 6;
			this.splitter1.TabStop = false;
			
			this.listView1.AllowDrop = true;
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.Location = new Point(210, 0);
			this.listView1.Name = "listView1";
			this.listView1.HideSelection = false;
			this.listView1.MultiSelect = false;
			this.listView1.Size = new Size(400, 280);
			this.listView1.TabIndex = 7;
			this.listView1.View = System.Windows.Forms.View.LargeIcon;
			this.listView1.LargeImageList = new ImageList();
			this.listView1.LargeImageList.ImageSize = new Size(85, 65);
			this.listView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseUp);
			this.listView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseDown);
			this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
			this.listView1.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listView1_AfterLabelEdit);
			this.listView1.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listView1_ItemDrag);
			this.listView1.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView1_DragEnter);
			this.listView1.DragLeave += new System.EventHandler(this.listView1_DragLeave);
			this.listView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView1_DragDrop);
			
			this.close.Name = "close";
			this.close.TabIndex = 9;
			this.close.Text = "&Close";
			this.close.Click += new EventHandler(this.close_Click);
			
			this.panel2.Controls.AddRange(new Control[] {
															this.close});
			this.panel2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.panel2.Location = new Point(0, 364);
			this.panel2.Size = new Size(600, 36);
			this.panel2.Name = "panel2";
			this.panel2.TabIndex = 8;
			FlowLayoutManager flowManager = new FlowLayoutManager();
			flowManager.Container = this.panel2;
			flowManager.Align = Alignment.Right;

			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(600, 400);
			this.StartPosition = FormStartPosition.Manual;
            this.Controls.AddRange(new Control[] {
													 instLabel,
                                                     instLabel2,
                                                     findLabel,
													 tBox,
													 findButton,
													 newButton,
													 newTemplateButton,
													 panel1,
													 panel2,
													 });
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(global::CALSARIX.Draw.Editor.DrawApp));
			
			this.ShowIcon = false;
			this.Name = "TemplateSelector";
			this.FormClosing += new FormClosingEventHandler(this.Form1_Closing);
			this.Load += new EventHandler(this.Form1_Load);
			panel1.ResumeLayout(false);
			panel2.ResumeLayout(false);
			this.ResumeLayout(false);	
		}
		#endregion

		/// <summary>
		/// Loads a folder's templates into the thumbnail list. The store fills the node's Tag
		/// first; if that fails, the list keeps its current contents. Only items whose Tag is an
		/// ArrayList are shown. Each item's ImageIndex is set to the image count before its
		/// thumbnail is added, so the third shown item gets index 2 and the indexes stay aligned
		/// with the image list.
		/// </summary>
		private void AddFiles(TreeNode tnode)
		{
			using (new CWaitCursor())
			{
				if (tempStore.FillNode(tnode, false))
				{
					listView1.BeginUpdate(); 

					ImageList ilList = listView1.LargeImageList;

					ilList.Images.Clear();
					listView1.Items.Clear();

					// A node whose fill produced no Tag yields an empty list, since both
					// collections were already cleared.
					if (tnode.Tag != null)
					{
						foreach (PathListViewItem lvItem in (ArrayList)tnode.Tag)
						{
							if (lvItem.Tag is ArrayList)
							{
								listView1.Items.Add(lvItem);
								lvItem.ImageIndex = ilList.Images.Count;
								ilList.Images.Add((Image)((ArrayList)lvItem.Tag)[0]);
							}
					
						}
					}

					listView1.EndUpdate(); 
				}
			}
		}

        /// <summary>
        /// True only for a direct child of the map node whose text matches one of the handler's
        /// user folders; only such folders get the exclude command.
        /// </summary>
        private bool IsCustomFolder(TreeNode tnode)
        {
            if (tnode.Parent == null || !(tnode.Parent as PathTreeNode).FileName.Equals(TemplateStore.MAP))
            {
                return false;
            }
            if (Handler.UserFolders != null)
            {
                foreach (Folder folder in Handler.UserFolders)
                {
                    if (folder.Name.Equals(tnode.Text))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

		/// <summary>
		/// Writes a molecule to a template file and returns false if writing throws. A ".smi" path
		/// is redirected by swapping its last three characters: "a.smi" becomes "a.rxn" for a
		/// reaction or "a.mol" otherwise. A ".skc" path gets the sketch stream; any other path gets
		/// a molfile in the app's encoding.
		/// </summary>
		private bool SaveStructureFile(string filePath, Molecule mol)
		{
			if (filePath.ToLower().EndsWith("smi"))
			{
				if (mol.IsReaction())
				{
					filePath = filePath.Substring(0, filePath.Length - 3) + "rxn";
				}
				else
				{
					filePath = filePath.Substring(0, filePath.Length - 3) + "mol";					
				}
			}
			
			try
			{
				// FileMode.Create replaces any existing file at this path.
				Stream st = File.Open(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, FileShare.None);

				if (filePath.ToLower().EndsWith(".skc"))
				{
					MemoryStream stream = SkcWriter.GenerateSkcStream(mol, Editor.Renderer.prefs.molPrefs);
					stream.WriteTo(st);
					stream.Close();
				}
				else
				{
					using (StreamWriter sw = new StreamWriter(st, DrawUtil.Encoding))
					{
						sw.Write(MoleculeIO.GenerateMolfileString(mol, MolfileWriter.SYSTEM_EOL));
					}
				}

				st.Close();
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				Console.WriteLine(e.StackTrace);
				return false;
			}

		    return true;
		}

        #region ListView context menu
        /// <summary>
        /// Selects the item under the pointer on any button, so a right click acts on that item
        /// rather than on the previous selection.
        /// </summary>
        private void listView1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ListViewItem item = listView1.GetItemAt(e.X, e.Y);
			if (item != null)
			{
				item.Selected = true;
			}
		}

		/// <summary>
		/// Activates the template tool if needed and hands it the clicked molecule, so the next
		/// canvas click places it. A right click opens the item menu, or the folder-level menu on
		/// empty space. The MouseUp that follows a double click opens the template editor on the
		/// item.
		/// </summary>
		private void listView1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            if (Editor.GenericTool != Handler)
            {
                Handler.SetThisTool();
                Handler.Button.Checked = true;
            }

			// if the item exists, right click on the item, copy/paste, rename items
			ListViewItem lstItem = listView1.GetItemAt(e.X, e.Y);
			if (lstItem != null)
			{
                Handler.Template = (Molecule)((ArrayList)lstItem.Tag)[1];
			    Handler.TemplateMolecule = (Molecule) ((ArrayList) lstItem.Tag)[1];

				// Hides an open editor when the click moved to a different item, so the editor
				// does not remain on a template that is no longer selected.
				if (!listView1.SelectedItems.Contains(lstItem) &&
					TempEditor != null && TempEditor.Visible)
				{
				    (Editor.Integrator as Form).Focus();
					TempEditor.Hide();
				}

				if (e.Button == MouseButtons.Right)
				{
					lstItem.Selected = true;
					ModifyListContextMenu(lstItem);
					lvContextMenu.Show(listView1, new Point(e.X, e.Y));
				}

				if (isDoubleClickOnTV)
				{
					isDoubleClickOnTV = false;

					if (lstItem.Tag != null && lstItem.Tag is ArrayList)
					{
						ArrayList values = (ArrayList)lstItem.Tag;
						Molecule mol = (Molecule)values[1];					

						// With enhanced mode off, a template that has a main abbreviation is
						// refused for editing.
						if (!Editor.EnableEnhancedTemplateMode && mol.GetMainAbbrev() != null)
						{
							MessageBox.Show(Editor.Integrator as Form, "This template includes enhanced format. Please see administrator if you want to edit it.", "Edit Template", 
								MessageBoxButtons.OK, MessageBoxIcon.Warning);
							return;
						}

						// The editor is created once and reused; its Edit and Save events refresh
						// the thumbnail and write the file for the selected item.
						if (TempEditor == null)
						{
							TempEditor = new TemplateEditor(this, "Template Editor", Editor, false);
							TempEditor.Edit += new EditEventHandler(TempEditor_Edit);
							TempEditor.Save		+= new EventHandler(TempEditor_Save);
							TempEditor.Location = new System.Drawing.Point(Left, Top + 50);
						}
                        
						string resultName;
                       

						// A copy made before editing lets the Cancel result put the untouched
						// molecule back into the item's Tag.
						Molecule molClone = mol.Copy;
						TempEditor.Molecule = mol;

						TempEditor.ShowDialog(this);

						switch (TempEditor.MyResult)
						{
							case TemplateEditor.MyDialogResult.DR_Delete:
								break;											// the template is deleted.
							case TemplateEditor.MyDialogResult.DR_OK:
							case TemplateEditor.MyDialogResult.DR_Save:			// sketch is modified (could be the same template)
								// The name chosen in the editor becomes the molecule's display
								// name and the list label.
								resultName = TempEditor.ResultingName;
								mol.SetGuiName(resultName);
								lstItem.Text = resultName;
								break;
							case TemplateEditor.MyDialogResult.DR_Cancel:		//Not likely to happen, but just in case
								molClone.SetAttachmentPoints();
								values[1] = molClone;
								break;
							default:
								break;
						}
					}
				}
			} 
			else
			{
				if (e.Button == MouseButtons.Right)
				{
					// A right click on empty space clears the selection so the menu commands apply
					// to the folder, not to a stale item.
					if (0 < listView1.SelectedItems.Count)
						listView1.SelectedItems[0].Selected = false;
					ModifyListContextMenu(null);
					lvContextMenu.Show(listView1, new Point(e.X, e.Y));
				}
			}
		}

		/// <summary>
		/// Finishes an item rename. A null label means the edit ended without a change. A non-empty
		/// label renames the molecule and rewrites its file at the same path, so the file name on
		/// disk stays the same. An empty label is rejected, and editing restarts. LabelEdit is
		/// switched off at the end, so labels can be edited only through the Rename command.
		/// </summary>
		private void listView1_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			if (e.Label != null)
			{
				ListViewItem currItem = listView1.Items[e.Item];
				if (e.Label.Length > 0)
				{
					if (currItem != null && currItem.Tag != null)
					{
						ArrayList itemData;
						if ((itemData = currItem.Tag as ArrayList) != null)
						{
							Molecule mol = (Molecule)itemData[1];
							mol.Name = e.Label;
							mol.SetGuiName(e.Label);
							SaveStructureFile(((PathListViewItem) currItem).FilePath, mol);
						}
					}
				}
				else
				{
					// label is empty, cancel the edit and keep the label unchanged
					e.CancelEdit = true;
					MessageBox.Show(ResourceFormatter.GetString("Edit_BadTemplName"), "Invalid Name");

					// go into label edit again
					currItem.BeginEdit();
				}
			}
			listView1.LabelEdit = false;
		}

		private void listView1_DoubleClick(object sender, EventArgs e)
		{
			isDoubleClickOnTV = true;
		}

		/// <summary>
		/// Records the dragged item and its folder; the folder is later compared with the drop
		/// target by HasSameAncestor to decide between move and copy.
		/// </summary>
		private void listView1_ItemDrag(object sender, ItemDragEventArgs e)
		{
			DraggedObject = (PathListViewItem)e.Item;
			CutItemParent = treeView1.SelectedNode;
			DoDragDrop(e.Item, DragDropEffects.Copy | DragDropEffects.Move); 
		}

		/// <summary>
		/// Accepts only structure files dragged in from outside, and only onto a writable folder
		/// other than the map node.
		/// </summary>
		private void listView1_DragEnter(object sender, DragEventArgs e)
		{
            this.Editor.Integrator.UseDefaultCursors = true;

			PathTreeNode dNode = treeView1.SelectedNode as PathTreeNode;
			bool isReadOnly = dNode.ReadOnly;

			if (DrawUtil.IsStructureFile(e) && !IsMapDrive() && !isReadOnly)
			{
				e.Effect = DragDropEffects.Move; 
			}
			else
				e.Effect = DragDropEffects.None;
		}

		private void listView1_DragLeave(object sender, EventArgs e)
		{
			this.isDragging = false;
			this.Editor.Integrator.UseDefaultCursors = false;
		}

		/// <summary>
		/// Saves dropped structure files into the folder currently shown in the list.
		/// </summary>
		private void listView1_DragDrop(object sender, DragEventArgs e)
		{
			if (DrawUtil.IsStructureFile(e))
			{ 
				DropFiles(e, treeView1.SelectedNode);
			}
        
		}

        #endregion
        #region TreeView context menu
        /// <summary>
        /// Puts back the selection saved by a right click when focus leaves the tree, for example
        /// when a context menu closes without a command.
        /// </summary>
        private void treeView1_LostFocus(object sender, EventArgs e)
		{
			if (oldSelectedNode != null)
			{
				treeView1.SelectedNode = oldSelectedNode;
				oldSelectedNode = null;
			}
		}

		/// <summary>
		/// A right click saves the current selection so it can be restored later. A left click
		/// selects the node under the pointer, unless the click hit the node's expand button, which
		/// only toggles expansion.
		/// </summary>
		private void treeView1_MouseDown(object sender, MouseEventArgs e)
		{
			TreeNode nodeAtCursor = treeView1.GetNodeAt(e.X, e.Y);
			
			if (e.Button == MouseButtons.Right)
			{
				isSelectionViaRightButton = true;
				oldSelectedNode = treeView1.SelectedNode;
			}
			else
			{
				isSelectionViaRightButton = false;
				oldSelectedNode = null;
			}

			if ((GetHitTestInfoAt(this.treeView1, e.X, e.Y) & TVHT_ONITEMBUTTON) != TVHT_ONITEMBUTTON)
			{
				if (e.Button != MouseButtons.Right)
				{
					this.treeView1.SelectedNode = nodeAtCursor;
				}
			}
		}

		/// <summary>
		/// Sends the tree view's hit-test message for the given client point and returns the flags
		/// the control reports for that spot.
		/// </summary>
		public uint GetHitTestInfoAt(System.Windows.Forms.TreeView treeview, int x, int y)
		{
			ComCtrls.TV_HITTESTINFO hittestinfo = new ComCtrls.TV_HITTESTINFO();
			hittestinfo.x = x;
			hittestinfo.y = y;
			ComCtrls.SendMessage(
				treeview.Handle,
				TVM_HITTEST,
				0u,
				ref hittestinfo);

			return hittestinfo.flags;
		}

		/// <summary>
		/// Activates the template tool if needed. On a right click over a node, it selects that
		/// node and shows a menu built for it. isSelectionViaRightButton, set in MouseDown, keeps
		/// that selection from reloading the list.
		/// </summary>
		private void treeView1_MouseUp(object sender, MouseEventArgs e)
		{
            if (Editor.GenericTool != Handler)
            {
                Handler.SetThisTool();
                Handler.Button.Checked = true;
            }

			// if the item exists, right click on the item, copy/paste, move LabelText items
			TreeNode tNode = treeView1.GetNodeAt(e.X, e.Y);
			if (e.Button == System.Windows.Forms.MouseButtons.Right && tNode != null)
			{
				treeView1.SelectedNode = tNode;
				ModifyTreeContextMenu(tNode);
				tvContextMenu.Show(treeView1, new Point(e.X, e.Y));
			}
		}

		/// <summary>
		/// Rebuilds the tree menu for one node. The map node gets only Import Folder. A read-only
		/// node gets only Copy. A writable node also gets Paste (internal clipboard first,
		/// otherwise canvas paste if available), Rename (except on the top "Personal Templates"
		/// folder), Add Template, Add New Folder and Add to Toolbar, with separators between
		/// groups. Imported user folders also get the exclude command.
		/// </summary>
		private void ModifyTreeContextMenu(TreeNode currentNode)
		{
			tvContextMenu.MenuItems.Clear();
			PathTreeNode tNode = currentNode as PathTreeNode;
        
			bool isReadOnly = tNode.ReadOnly;
			bool isPersonalTemplatesTopFolder = (treeView1.Nodes[0] == currentNode) && currentNode.Text.Equals("Personal Templates");
			// Compares the display text with the map name; IsMapDrive makes the same check on
			// FileName.
			if (currentNode.Text.Equals(TemplateStore.MAP)) // Map Drive is selected
			{
				tvContextMenu.MenuItems.Add(mapMenuItem);
				return;
			}

            tvContextMenu.MenuItems.Add(copyMenuItem);
			if ((!isReadOnly) && (ObjectToPaste != null))
			{
				tvContextMenu.MenuItems.Add(pasteMenuItem);
			}
			else if ((!isReadOnly) && CanPasteFromCanvas())
			{
				tvContextMenu.MenuItems.Add(pasteCanvasMenuItem);
			}
			if ((!isReadOnly) && !isPersonalTemplatesTopFolder)
			{
				tvContextMenu.MenuItems.Add("-");
			}
			
            if ((!isReadOnly) && !isPersonalTemplatesTopFolder)
            {
                tvContextMenu.MenuItems.Add(renameMenuItem);
			}
			if (!isReadOnly)
			{
				tvContextMenu.MenuItems.Add("-");
			}
			
            if (!isReadOnly)
			{
				tvContextMenu.MenuItems.Add(newTemplateMenuItem);
			}
			if ((!isReadOnly))
			{
				tvContextMenu.MenuItems.Add(newMenuItem);
			}
            if (!isReadOnly)
			{
				tvContextMenu.MenuItems.Add("-");
			}
            if (!isReadOnly)
            {
                tvContextMenu.MenuItems.Add(this.toolbarMenuItem);
            }

		    if (IsCustomFolder(currentNode) && !isReadOnly)
		    {
                tvContextMenu.MenuItems.Add("-");
                tvContextMenu.MenuItems.Add(excludeMenuItem);
            }
		}

		/// <summary>
		/// Rebuilds the list menu. With no item under the pointer, a writable non-map folder offers
		/// Paste (a copied template first, otherwise canvas paste) and Add Template. Over an item,
		/// Copy is always offered and Rename only when the item is writable.
		/// </summary>
		private void ModifyListContextMenu(ListViewItem item)
		{
			this.lvContextMenu.MenuItems.Clear();

			if (item == null)
			{
				PathTreeNode dNode = treeView1.SelectedNode as PathTreeNode;
				bool isReadOnly = dNode.ReadOnly;

				if (!IsMapDrive() && !isReadOnly)
				{
					if (ObjectToPaste != null && ObjectToPaste is PathListViewItem)
					{
						lvContextMenu.MenuItems.Add(listPasteMenuItem);
					}
					else if (CanPasteFromCanvas())
					{
						lvContextMenu.MenuItems.Add(listPasteCanvasMenuItem);
					}
					lvContextMenu.MenuItems.Add(listNewTemplateMenuItem);
				}
			}
			else
			{
				bool isReadOnly = (item as PathListViewItem).Readonly;
				lvContextMenu.MenuItems.Add(listCopyMenuItem);
				if (!isReadOnly)
				{
					lvContextMenu.MenuItems.Add(listRenameMenuItem);
				}
			}		
		}
        #endregion
        #region utility

        /// <summary>
        /// Canvas paste is offered only when the paste action reports pasteable data and the canvas
        /// copy flag is set; CutItem and CopyItem clear that flag, so a template copy takes
        /// precedence.
        /// </summary>
        private bool CanPasteFromCanvas()
		{
			if (PasteAction.CanPaste(Editor) && CopyAction.ClipboardOn)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Tests the selected node, not an argument, so callers rely on the selection already being
		/// the node of interest.
		/// </summary>
		private bool IsMapDrive()
		{
			PathTreeNode dNode = treeView1.SelectedNode as PathTreeNode;
			if (dNode.FileName.Equals(TemplateStore.MAP))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Drops any pending copy or cut, so no paste command is offered until something is copied
		/// again.
		/// </summary>
		public void CancelCopy()
		{
			isCut = false;
			ObjectToPaste = null;
			CutItemParent = null;
		}

		/// <summary>
		/// Renames a folder on disk after its label edit. The new path replaces the last segment:
		/// "C:\T\A" with label "B" gives "C:\T\B". After a successful rename, it updates the
		/// matching imported user folder and the node's name and path, then selects the parent. On
		/// Cancel or failure it cancels the edit and reopens it, returning early so LabelEdit stays
		/// on. An empty label is rejected the same way.
		/// </summary>
		private void treeView1_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			if (e.Label != null)
			{
				if (e.Label.Length > 0)
				{
					e.Node.EndEdit(false);
					string oldPath = ((PathTreeNode)e.Node).FilePath;
					string newPath = oldPath.Substring(0, oldPath.LastIndexOf("\\")+1) + e.Label;
					FileManageStatus status = renameNodeImpl(oldPath, newPath);
					if (status == FileManageStatus.Cancel)
					{
						e.CancelEdit = true;
						e.Node.BeginEdit();
						return;
					}
					else if (FileManageStatus.Success == status)
					{
						string newFileName = e.Label;
                        // Only a rename started from RenameNode has a saved old label to match
                        // against the handler's user folders.
                        if (Handler.UserFolders != null && oldLabel.Length > 0)
						{
							for (int i = 0; i < Handler.UserFolders.Count; i++)
							{
                                if ((Handler.UserFolders[i] as Folder).Name.Equals(oldLabel))
								{
									((Folder)Handler.UserFolders[i]).Name = newFileName;
									((Folder)Handler.UserFolders[i]).Path = newPath;
									if (!needsSaving)
									{
										needsSaving = true;
									}
                                    oldLabel = string.Empty;
									break;
								}
							}
						}

						((PathTreeNode)e.Node).FileName = newFileName;
						((PathTreeNode)e.Node).FilePath = newPath;

						// Clears the right-click state so the parent selection below reloads the
						// list.
						isSelectionViaRightButton = false;
						if (oldSelectedNode != null)
							oldSelectedNode = null;

						// only want to fire OnAfterSelect event
						e.Node.TreeView.SelectedNode = e.Node.Parent;
					}
					else
					{
						e.CancelEdit = true;
						MessageBox.Show(Editor.Integrator as Form, GetErrorMessage(status), "Operation failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						e.Node.BeginEdit();
						return;
					}
				}
				else
				{
					// label is empty, cancel the edit and keep the label unchanged
					e.CancelEdit = true;
					MessageBox.Show(ResourceFormatter.GetString("Edit_BadFolderName"), "Invalid Name");

					// go into label edit again
					e.Node.BeginEdit();
					return;
				}
			}
			treeView1.LabelEdit = false;
		}

		/// <summary>
		/// Disables Add Template on the map node. Unless the selection came from a right click or a
		/// drag hover, it expands the node and loads its templates into the list after clearing the
		/// store's deferred-initialisation flag.
		/// </summary>
		private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (((PathTreeNode)treeView1.SelectedNode).FileName.Equals(TemplateStore.MAP))
			{
				this.newTemplateButton.Enabled = false;
			}
			else
			{
				this.newTemplateButton.Enabled = true;
			}

			if (!isSelectionViaRightButton && !isDragging)
			{
				treeView1.SelectedNode.Expand();
				TemplateStore.DeferInit = false;
				AddFiles(e.Node);
			}
		}
        
		/// <summary>
		/// Walks up from the selected node. If the collapsing node is the selected node or one of
		/// its ancestors, an open template editor is hidden, because its template would disappear
		/// from view.
		/// </summary>
		private void treeView1_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			// check to see if the node is collapsed
			TreeNode node = e.Node;

			// check if the prop sheet is visble and the templates are within the node
			TreeNode parent = treeView1.SelectedNode;
			while (parent != null && parent != node)
			{
				parent = parent.Parent;
			}

			if (parent == node)
			{
				if (TempEditor != null && TempEditor.Visible)
				{
				    (Editor.Integrator as Form).Focus();
					TempEditor.Hide();
				}
			}
		}

		/// <summary>
		/// Fills the node's contents before it opens, and cancels the expansion when the store
		/// cannot fill it.
		/// </summary>
		private void treeView1_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			TreeNode tempToExpand = e.Node;
			if (!tempStore.FillNode(tempToExpand, false))
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Starts a folder drag. Setting isDragging before the selection change keeps the list from
		/// reloading. The node is selected first because IsMapDrive checks the selection, and the
		/// map node cannot be dragged.
		/// </summary>
		private void treeView1_ItemDrag(object sender, ItemDragEventArgs e)
		{
			isDragging = true;
			DraggedObject = (PathTreeNode)e.Item;
			treeView1.SelectedNode = (PathTreeNode)e.Item;
			
			if (!IsMapDrive())
			{
				DoDragDrop(e.Item, DragDropEffects.Copy | DragDropEffects.Move); 
			}
		}

		/// <summary>
		/// Internal folders and items are accepted as a move. External structure files are accepted
		/// as a copy; DraggedObject is cleared so that treeView1_DragDrop takes its file branch.
		/// </summary>
		private void treeView1_DragEnter(object sender, DragEventArgs e)
		{
            this.Editor.Integrator.UseDefaultCursors = true;

			if (e.Data.GetDataPresent(typeof(PathTreeNode)) || e.Data.GetDataPresent(typeof(PathListViewItem)))
			{
				e.Effect = DragDropEffects.Move; 
			}
			else if (DrawUtil.IsStructureFile(e))
			{
				e.Effect = DragDropEffects.Copy; 
				DraggedObject = null;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}

			// in case user selects invalid target folder, we need to remember
			// the old node for selection when drop completes
			oldSelectedNode = treeView1.SelectedNode;
		}

		/// <summary>
		/// Selects the node under the pointer so the user sees the target; isDragging stops the
		/// list from reloading. Read-only nodes and the map node refuse the drop.
		/// </summary>
		private void treeView1_DragOver(object sender, DragEventArgs e)
		{
			// need to translate the point from screen to client to get the correct position
			// this is a bug in the dotnet framework
			Position.X = e.X;
			Position.Y = e.Y;
			Position = treeView1.PointToClient(Position);
			TreeNode DropNode = treeView1.GetNodeAt(Position);
			if (DropNode != null)
			{
				isDragging = true;
				treeView1.SelectedNode = DropNode;

				// if it's read only, don't let the user drop
				if ((DropNode as PathTreeNode).ReadOnly || (DropNode as PathTreeNode).FileName.Equals(TemplateStore.MAP))
				{
					e.Effect = DragDropEffects.None;
					return;
				}
				e.Effect = DragDropEffects.Move;
			}
		}

		/// <summary>
		/// Restores the selection that was saved when the drag entered the tree.
		/// </summary>
		private void treeView1_DragLeave(object sender, EventArgs e)
		{
			isDragging = false;

			if (oldSelectedNode != null)
			{
				treeView1.SelectedNode = oldSelectedNode;
				oldSelectedNode = null;
			}
			this.Editor.Integrator.UseDefaultCursors = false;
		}

		/// <summary>
		/// Climbs each node to its top-level ancestor, stopping at a child of the map node. For
		/// "A\B" and "A\C" both climbs end at "A", so the result is true and drag and drop moves
		/// instead of copying. Two different imported folders end at different nodes. A null first
		/// node keeps null as its ancestor, so the result is false and the drop copies.
		/// </summary>
		private bool HasSameAncestor(TreeNode node1, TreeNode node2)
		{
			TreeNode srcAcstNode = node1;
			TreeNode dstAcstNode = node2;
			
			while (node1 != null && node1.Parent != null && !(node1.Parent as PathTreeNode).FileName.Equals(TemplateStore.MAP))
			{
				srcAcstNode = node1.Parent;
				node1 = node1.Parent;
			}
		
			while (node2 != null && node2.Parent != null && !(node2.Parent as PathTreeNode).FileName.Equals(TemplateStore.MAP))
			{
				dstAcstNode = node2.Parent;
				node2 = node2.Parent;
			}
			
			return srcAcstNode == dstAcstNode;
		}

		/// <summary>
		/// Saves each molecule from a file drop as a new template in the target folder. Sketch
		/// features choose the ".skc" format. The user is asked for each name; cancelling stops the
		/// remaining molecules. After each save, the list shows the target folder.
		/// </summary>
		private void DropFiles(DragEventArgs e, TreeNode DropNode)
		{
			foreach (Molecule mol in DrawUtil.GetMoleculesFromEvent(e))
			{
				string molName = mol.Name;
				bool isSketch = mol.ContainsGraphicsObjects || mol.ContainsMultipleReactionArrows || mol.HasComponentAroundSingleArrow
					|| mol.HasNonDefaultProperty || mol.ContainsRgroupInReaction;
                FileInfo fiInfo = GetNewTemplateName(((PathTreeNode)DropNode).FilePath, ref molName, mol.IsReaction(), isSketch, true);
				
				if (fiInfo == null)
				{
					e.Effect = DragDropEffects.None;
					return;
				}
				mol.Name = molName;

				AddFile(DropNode, fiInfo, molName, mol); 
				oldSelectedNode = null;
				AddFiles(DropNode);
			}
		}
	
		/// <summary>
		/// Completes a drop on the tree. A folder dropped on its own parent, or into one of its own
		/// descendants, is refused with a message. Otherwise it is moved when both nodes share a
		/// top-level ancestor and copied when they do not, then pasted into the target. A list item
		/// already in the target folder is ignored; other items are moved or copied by the same
		/// ancestor rule. External files are saved through DropFiles. The saved selection is
		/// restored at the end.
		/// </summary>
		private void treeView1_DragDrop(object sender, DragEventArgs e)
		{
			isDragging = false;

			// need to translate the point from screen to client to get the correct position
			// this is a bug in the dotnet framework
			Position.X = e.X;
			Position.Y = e.Y;
			Position = treeView1.PointToClient(Position);
			TreeNode DropNode = treeView1.GetNodeAt(Position);
     
			// if null, invalid move target
			if (DropNode != null)
			{

				if (DraggedObject is PathTreeNode)
				{
					PathTreeNode PathNode = DraggedObject as PathTreeNode;
					if (PathNode.Parent == DropNode)
					{
						string msg = "This folder already exists.";
						if (DropNode is PathTreeNode && DraggedObject is PathTreeNode)
						{
							msg = "Folder " + (DraggedObject as PathTreeNode).FileName + " already exists in " + (DropNode as PathTreeNode).FileName + ".";
						}
						MessageBox.Show(msg, "Adding Existing Folder", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
						return;
					}
					else
					{
						// we do not allow to move the folder to a child of itself
						TreeNode parent;
						// Starts from the target's parent, because a drop onto the node itself is
						// caught by the paste checks.
						for (parent = DropNode.Parent; parent != null; parent = parent.Parent)
						{
							if (PathNode == parent)
							{
								string msg = "Cannot move a folder to a child of that folder.";
								if (DropNode is PathTreeNode && DraggedObject is PathTreeNode)
								{
									msg = "Folder " + (DraggedObject as PathTreeNode).FileName + " cannot be moved to one of its subfolders.";
								}
								MessageBox.Show(msg, "Cannot Move Folder", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
								return;
							}
						}

						// if the source and target have a same root, use cut&paste
						if (HasSameAncestor(PathNode, DropNode))
						{
							CutNode(PathNode);
						}
						else
						{
							CopyNode(PathNode);
						}
					}
					PasteTreeNode(DropNode);
					DraggedObject = null;
				}
				else if (DraggedObject is PathListViewItem)
				{
					PathListViewItem PathItem = DraggedObject as PathListViewItem;
					if (DropNode.Tag != null && DropNode.Tag is ArrayList)
					{
						if (((ArrayList)DropNode.Tag).Contains(PathItem))
						{
							return;
						}
					}

					if (HasSameAncestor(CutItemParent, DropNode))
					{
						CutItem(PathItem);
					}
					else
					{
						CopyItem(PathItem);
					}

					PasteTreeNode(DropNode);
					DraggedObject = null;
				}
				else if (DrawUtil.IsStructureFile(e))
				{
					DropFiles(e, DropNode);
				}
			}

			// restore selection to the original node
			if (oldSelectedNode != null)
			{
				treeView1.SelectedNode = oldSelectedNode;
				oldSelectedNode = null;
			}
		}

		/// <summary>
		/// Saves the molecule and, on success, adds a list item to the node's Tag. The label strips
		/// a four-character extension, so "benzene.mol" becomes "benzene". The item is added only
		/// when the store can fill its thumbnail and molecule Tag.
		/// </summary>
		private void AddFile(TreeNode node, FileInfo fiInfo, string fileName, Molecule mol)
		{
			if (SaveStructureFile(fiInfo.FullName, mol))
			{
				PathListViewItem lvItem = new PathListViewItem(fiInfo.Name.Substring(0, fiInfo.Name.Length-4));
				lvItem.FileName = fiInfo.Name;
				lvItem.FilePath = fiInfo.FullName;
		
				if (tempStore.FillTag(lvItem, fiInfo, false))
				{
					if (node.Tag == null)
					{
						node.Tag = new ArrayList();
					}
					((ArrayList)node.Tag).Add(lvItem);

					if (treeView1.SelectedNode == node)
					{
						// simple trick to redraw the selected list item
						treeView1.SelectedNode = node;
					}
				}
			}
			else
			{
				MessageBox.Show("Permission is denied.", "Unable to add File");
			}
		}

		/// <summary>
		/// While dragging, it scrolls the tree one line down when the pointer is within 10 px of
		/// the bottom, and one line up when it is near the top, so targets outside the visible area
		/// can be reached.
		/// </summary>
		private void treeView1_DragScroll(object sender, DragEventArgs e)
		{
			Point pos = treeView1.PointToClient(System.Windows.Forms.Cursor.Position);
			if (pos.Y + 10.0f > treeView1.Height)
			{
				ComCtrls.SendMessage(treeView1.Handle, WM_VSCROLL, SB_LINEDOWN, 0);
			}
			else if(pos.Y < treeView1.Top + 10.0f)
			{
				ComCtrls.SendMessage(treeView1.Handle, WM_VSCROLL, SB_LINEUP, 0);
			}
		}

        /// <summary>
        /// Dispatches every context menu command by sender reference. Success and Cancel are
        /// silent; other statuses show a warning. Afterwards, the selection saved by a right click
        /// is restored, but only if that node is still in a tree (a removed node has no TreeView).
        /// </summary>
        private void menuItem_Click(object sender, System.EventArgs e)
		{
			FileManageStatus status = FileManageStatus.Success;

			if (sender == copyMenuItem)
			{
				CopyNode(treeView1.SelectedNode);
			}
			else if (sender == pasteMenuItem)
			{
				status = PasteTreeNode(treeView1.SelectedNode);
			}
			else if (sender == pasteCanvasMenuItem)
			{
				status = PasteTreeNodeFromCanvas(treeView1.SelectedNode);
			}
			else if (sender == renameMenuItem)
			{
				RenameNode(treeView1.SelectedNode);
			}
			else if (sender == newMenuItem)
			{
				status = AddNewFolder(treeView1.SelectedNode);
			}
			else if (sender == newTemplateMenuItem)
			{
				AddNewTemplate(treeView1.SelectedNode);
			}
			else if (sender == excludeMenuItem)
			{
				status = ExcludeFolder(treeView1.SelectedNode);
			}
			else if (sender == mapMenuItem)
			{
				newButton_Click(this, null);
			}
            else if (sender == toolbarMenuItem)
            {
                AddToToolbar(treeView1.SelectedNode);
            }
			else if (sender == listCopyMenuItem)
			{
				CopyItem(listView1.SelectedItems[0]);
			}
			else if (sender == listRenameMenuItem)
			{
				status = RenameItem(listView1.SelectedItems[0]);
			}
			else if (sender == listPasteMenuItem)
			{
				status = PasteItem();
			}
			else if (sender == listPasteCanvasMenuItem)
			{
				PasteItemFromCanvas();
			}
			else if (sender == listNewTemplateMenuItem)
			{
				AddNewTemplate(treeView1.SelectedNode);
			}

			switch (status)
			{
				case FileManageStatus.Success:
					break;
				case FileManageStatus.Cancel:
					break;
				default:
					MessageBox.Show(Editor.Integrator as Form, this.GetErrorMessage(status), "Operation Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					break;
			}

			if (oldSelectedNode != null)
			{
				isSelectionViaRightButton = false;
				if (oldSelectedNode.TreeView != null)
				{
					treeView1.SelectedNode = oldSelectedNode;
				}
				oldSelectedNode = null;
			}
		}

		/// <summary>
		/// Maps failure statuses to resource messages; Success and Cancel map to an empty string.
		/// </summary>
		private string GetErrorMessage(FileManageStatus status)
		{
			switch (status)
			{
				case FileManageStatus.CopyFail:
					return ResourceFormatter.GetString("FileStatus_CopyFail");
				case FileManageStatus.SourceNotValid:
					return ResourceFormatter.GetString("FileStatus_SourceNotValid");
				case FileManageStatus.DestFail:
					return ResourceFormatter.GetString("FileStatus_DestFail");
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Marks a folder for a move when it is writable, so the folder is deleted after a
		/// successful paste.
		/// </summary>
		private void CutNode(TreeNode tnode)
		{
			ObjectToPaste = tnode;
			
			if (!((PathTreeNode)tnode).ReadOnly)
			{
				isCut = true;
			}
		}

		/// <summary>
		/// Marks a list item for a move and remembers its folder if a drag has not already recorded
		/// it. Clearing the canvas clipboard flag makes Paste use this item.
		/// </summary>
		private void CutItem(ListViewItem item)
		{
			ObjectToPaste = item;
			if (CutItemParent == null)
			{
				CutItemParent = treeView1.SelectedNode;
			}
			if (!((PathListViewItem)item).Readonly)
			{
				isCut = true;
			}
			CopyAction.ClipboardOn =false;
		}

		/// <summary>
		/// Marks a folder for copying; clearing CutItemParent stops any later removal from the old
		/// folder.
		/// </summary>
		private void CopyNode(TreeNode tnode)
		{
			ObjectToPaste = tnode;
			isCut = false;
			CutItemParent = null;
		}

		private void CopyItem(ListViewItem item)
		{
			ObjectToPaste = item;
			isCut = false;
			CutItemParent = null;
			CopyAction.ClipboardOn = false;
		}

		/// <summary>
		/// Pastes the pending folder or item into a folder. A read-only target fails with DestFail.
		/// A folder pasted into itself or its own parent shows a message and returns Success with
		/// nothing copied. Otherwise the directory is copied under the target, the source is
		/// deleted on a cut, and a cloned node is attached, with its paths and Tags rebuilt. An
		/// item gets a unique file name, is copied, the source is deleted on a cut, and a clone is
		/// added to the target's Tag and refilled from the new file.
		/// </summary>
		private FileManageStatus PasteTreeNode(TreeNode tnode)
		{
			if (((PathTreeNode)tnode).ReadOnly)
			{
				return FileManageStatus.DestFail;
			}

			// check if in copying directory
			if (ObjectToPaste != null && ObjectToPaste is TreeNode)
			{
				TreeNode copiedNode = ObjectToPaste as TreeNode;
				if (copiedNode.Parent == tnode || copiedNode == tnode)
				{
					// if copiedNode is equal to the destination node, we pop up an error message and return.
					if (copiedNode == tnode)
					{
                        string msg = "Cannot add folder to itself.";
                        if (copiedNode is PathTreeNode)
                        {
                            msg = "Cannot add folder " + (copiedNode as PathTreeNode).FileName + " to itself.";
                        }
						MessageBox.Show(msg, "Adding Folder to Itself", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
					}
					// if copiedNode is to be added to its own parent node, we pop up an error message and return.
					else if (copiedNode.Parent == tnode)
					{
                        string msg = "This folder already exists.";
                        if (tnode is PathTreeNode && copiedNode is PathTreeNode)
                        {
                            msg = "Folder " + (copiedNode as PathTreeNode).FileName + " already exists in " + (tnode as PathTreeNode).FileName + ".";
                        }
						MessageBox.Show(msg, "Adding Existing Folder", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
					}
				}
				else
				{
					PathTreeNode newNode = (PathTreeNode)copiedNode.Clone();
					PathTreeNode pNode = tnode as PathTreeNode;
					string filePath = pNode.FilePath;

					// Copies the folder to "<target>\<folder name>"; copyDir refuses with Cancel
					// if that directory exists.
					FileManageStatus status = AddToDirectory(((PathTreeNode)copiedNode).FilePath, filePath + "\\" + ((PathTreeNode)copiedNode).FileName, false);
					if (FileManageStatus.Success == status)
					{
						if (isCut)
						{
							// The node is removed only when deleting the source directory
							// succeeded, so a failed delete leaves both copies visible.
							FileManageStatus status2 = RemoveFromDirectory(((PathTreeNode)copiedNode).FilePath, false, true);
							if (status2 == FileManageStatus.Success)
							{
								copiedNode.Remove();
							}
							isCut = false;
							ObjectToPaste = null;
							CutItemParent = null;
						}
									
						tnode.Nodes.Add(newNode);
									
						if (isCut && (oldSelectedNode == copiedNode))
						{
							oldSelectedNode = newNode;
						}

                        // The clone still carries the source paths, so they are rewritten for the
                        // new location before the subtree's Tags are refilled from disk.
                        newNode.FilePath = pNode.FilePath + "\\" + ((PathTreeNode)copiedNode).FileName;
						this.UpdateFilePath(newNode, newNode.FilePath);
						this.UpdateTag(newNode);
					}

					return status;
				}
			}
			else if (ObjectToPaste != null && ObjectToPaste is ListViewItem)
			{
				ListViewItem lvItem = ObjectToPaste as ListViewItem;
				if (lvItem != null)
				{
					PathListViewItem newLVItem = (PathListViewItem)lvItem.Clone();
					IList folderItems;
					if ((folderItems = tnode.Tag as IList) != null)
					{
						// Pasting an item back into its own folder does nothing.
						if (folderItems.Contains(lvItem))
						{
							return FileManageStatus.Success;
						}
					}
					string destPath = ((PathTreeNode)tnode).FilePath;
				    destPath = destPath + "\\" + ((PathListViewItem)lvItem).FileName;

                    FileManageStatus status = FileManageStatus.Success;

				    if (File.Exists(destPath))
					{
						//handle same name
						string tempPath = destPath.Substring(0, destPath.Length-4) + "{0:d}" + destPath.Substring(destPath.Length-4, 4);
						for (int i = 0; i < Int32.MaxValue; i++)
						{
							string newName = string.Format(tempPath, i);
							if (!File.Exists(newName))
							{
								destPath = newName;
								break;
							}
						}
					}

                    status = AddToDirectory(((PathListViewItem)lvItem).FilePath, destPath, true);
					if (isCut && FileManageStatus.Success == status)
					{
						FileManageStatus status2 = RemoveFromDirectory(((PathListViewItem)lvItem).FilePath, true, true);
						if (status2 == FileManageStatus.Success)
						{
							lvItem.Remove();
							if (CutItemParent != null && CutItemParent.Tag != null && CutItemParent.Tag is ArrayList)
							{
								((ArrayList)CutItemParent.Tag).Remove(lvItem);
							}
						}
					}

					if (FileManageStatus.Success == status)
					{
						if (tnode.Tag == null)
						{
							tnode.Tag = new ArrayList();
						}
						if (tnode.Tag is ArrayList)
						{
							((ArrayList)tnode.Tag).Add(newLVItem);
							// The list is refreshed only when the target is the folder that was
							// shown before the right click.
							if (oldSelectedNode == tnode)
							{
								AddFiles(tnode);
							}
						}
						
						newLVItem.FilePath = destPath;
        
						FileInfo fiInfo = new FileInfo(newLVItem.FilePath);
						if (fiInfo.Exists)
						{
							try
							{
								tempStore.FillTag(newLVItem, fiInfo, false);
							}
							catch (Exception ex)
							{
								Console.WriteLine(ex.StackTrace);
							}
						}
					}
					if (isCut)
					{
						isCut = false;
						ObjectToPaste = null;
						CutItemParent = null;
					}
					return status;
				}
			}

			return FileManageStatus.Success;
		}

		/// <summary>
		/// Saves clipboard content as a new template in the given folder. It tries the molfile
		/// clipboard format first. If that gives nothing, it tries the sketch format, then metafile
		/// private data, and parses either as a sketch. The sketch path also converts colors to
		/// highlights and rebuilds stereo. If the user cancels the name dialog, Success is returned
		/// and nothing is saved.
		/// </summary>
		private FileManageStatus PasteTreeNodeFromCanvas(TreeNode tnode)
		{
			if (((PathTreeNode)tnode).ReadOnly)
			{
				return FileManageStatus.DestFail;
			}

			Molecule molecule = null;
			byte[] mol = CALSARIX.Draw.ClipboardAccess.Clipboard.ReadFromClipboard(CALSARIX.Draw.ClipboardAccess.Clipboard.MDLCT,
				CALSARIX.Draw.Utils.DrawUtil.PortableMode);
			if (mol != null)
			{
				string molfile = CALSARIX.Draw.ClipboardAccess.Clipboard.BufferedMolfileToMolfile(new MemoryStream(mol),
					CALSARIX.Draw.Utils.DrawUtil.Encoding);

				molecule = Editor.MolIO.ReadMoleculeFromString(molfile);
				Fragment.PerceiveFragments(molecule);
			}

			if (molecule == null) // Check if there is any data in other formats
			{
				mol = CALSARIX.Draw.ClipboardAccess.Clipboard.ReadFromClipboard(CALSARIX.Draw.ClipboardAccess.Clipboard.MDLSK,
					CALSARIX.Draw.Utils.DrawUtil.PortableMode);
				if (mol == null)
				{
					mol = CALSARIX.Draw.ClipboardAccess.Clipboard.GetMetafilePrivateData(CALSARIX.Draw.Utils.DrawUtil.PortableMode);
				}
                if (mol != null)
                {
                    molecule = MoleculeIO.ReadSkc(mol, this.Editor);
                    if (molecule != null)
                    {
                        molecule.ConvertColorToHighlight(Editor.Renderer.Preferences.HighlightColor);
                        if (molecule.StereoFlag != null)
                        {
                            molecule.StereoFlag.UpdateNeeded = false;
                            molecule.RebuildAndUpdateStereo(false);
                        }
                    }
                }
			}

			if(molecule!=null)
			{
				bool changeView = true;
                // When a right click targeted a folder other than the one shown, the list is left
                // on the shown folder.
                if (oldSelectedNode != null && oldSelectedNode != treeView1.SelectedNode)
                {
                    changeView = false;
                }

				string molName = molecule.Name;
                FileInfo fiInfo = GetNewTemplateName(((PathTreeNode)tnode).FilePath, ref molName, molecule.IsReaction(), false, true);

                if (fiInfo == null) //User cancelled
                    return FileManageStatus.Success;

                molecule.Name = molName;

                AddFile(tnode, fiInfo, molName, molecule);

				if (changeView)
				{
					AddFiles(tnode);
				}
			}
			return FileManageStatus.Success;
		}

		/// <summary>
		/// Pastes the pending list item into the selected folder. It picks a unique numbered name
		/// if the file exists, copies the file, and on a cut deletes the source and removes it from
		/// its old folder. The clone is then added to the folder, the list is refreshed and the
		/// clone's Tag is refilled from the new file. It returns Success when nothing is pending.
		/// </summary>
		private FileManageStatus PasteItem()
		{
			FileManageStatus status = FileManageStatus.Success;

			ListViewItem lvItem = ObjectToPaste as ListViewItem;
			TreeNode tnode = treeView1.SelectedNode;
			if (lvItem != null && tnode != null)
			{
				PathListViewItem newLVItem = (PathListViewItem)lvItem.Clone();
				string destPath = ((PathTreeNode)tnode).FilePath;
				destPath = destPath + "\\" + ((PathListViewItem)lvItem).FileName;

				if (File.Exists(destPath))
				{
					//handle same name
					string tempPath = destPath.Substring(0, destPath.Length-4) + "{0:d}" + destPath.Substring(destPath.Length-4, 4);
					for (int i = 0; i < Int32.MaxValue; i++)
					{
						string newName = string.Format(tempPath, i);
						if (!File.Exists(newName))
						{
							destPath = newName;
							break;
						}
					}
				}
				
				status = AddToDirectory(((PathListViewItem)lvItem).FilePath, destPath, true);
				if (isCut && FileManageStatus.Success == status)
				{
					FileManageStatus status2 = RemoveFromDirectory(((PathListViewItem)lvItem).FilePath, true, true);
					if (status2 == FileManageStatus.Success)
					{
						lvItem.Remove();
						if (CutItemParent != null && CutItemParent.Tag != null && CutItemParent.Tag is ArrayList)
						{
							((ArrayList)CutItemParent.Tag).Remove(lvItem);
						}
					}
				}

				if (FileManageStatus.Success == status)
				{
					if (tnode.Tag == null)
					{
						tnode.Tag = new ArrayList();
					}
					if (tnode.Tag is ArrayList)
					{
						((ArrayList)tnode.Tag).Add(newLVItem);
						AddFiles(tnode);
					}
						
					newLVItem.FilePath = destPath;
        
					FileInfo fiInfo = new FileInfo(newLVItem.FilePath);
					if (fiInfo.Exists)
					{
						try
						{
							tempStore.FillTag(newLVItem, fiInfo, false);
						}
						catch (Exception e)
						{
							Console.WriteLine(e.StackTrace);
						}
					}
				}
				if (isCut)
				{
					isCut = false;
					ObjectToPaste = null;
					CutItemParent = null;
				}
			}
			return status;
		}

		/// <summary>
		/// Same clipboard reading as PasteTreeNodeFromCanvas, but it saves into the selected folder
		/// and always refreshes the list; a cancelled name dialog saves nothing.
		/// </summary>
		private void PasteItemFromCanvas()
		{
			Molecule molecule = null;
			byte[] mol = CALSARIX.Draw.ClipboardAccess.Clipboard.ReadFromClipboard(CALSARIX.Draw.ClipboardAccess.Clipboard.MDLCT,
				CALSARIX.Draw.Utils.DrawUtil.PortableMode);
			if (mol != null)
			{
				string molfile = CALSARIX.Draw.ClipboardAccess.Clipboard.BufferedMolfileToMolfile(new MemoryStream(mol),
					CALSARIX.Draw.Utils.DrawUtil.Encoding);

				molecule = Editor.MolIO.ReadMoleculeFromString(molfile);
				Fragment.PerceiveFragments(molecule);
			}
			
			if (molecule == null) // Check if there is any data in other formats
			{
				mol = CALSARIX.Draw.ClipboardAccess.Clipboard.ReadFromClipboard(CALSARIX.Draw.ClipboardAccess.Clipboard.MDLSK,
					CALSARIX.Draw.Utils.DrawUtil.PortableMode);
				if (mol == null)
				{
					mol = CALSARIX.Draw.ClipboardAccess.Clipboard.GetMetafilePrivateData(CALSARIX.Draw.Utils.DrawUtil.PortableMode);
				}      
				if (mol != null)
				{
					molecule = MoleculeIO.ReadSkc(mol, this.Editor);
					if(molecule != null)
					{
						molecule.ConvertColorToHighlight(Editor.Renderer.Preferences.HighlightColor);
						if(molecule.StereoFlag != null)
						{
							molecule.StereoFlag.UpdateNeeded = false;
							molecule.RebuildAndUpdateStereo(false);
						}
					}
				}
			}
		        
			if(molecule!=null)
			{
				string molName = molecule.Name;
				FileInfo fiInfo = GetNewTemplateName((treeView1.SelectedNode as PathTreeNode).FilePath, ref molName,
					molecule.IsReaction(), false, true);
				if (fiInfo == null)
					return;
				molecule.Name = molName;
	
				AddFile(treeView1.SelectedNode, fiInfo, molName, molecule);	
				oldSelectedNode = null;
				AddFiles(treeView1.SelectedNode);
			}
		}

        
		/// <summary>
		/// Rebuilds Tags for a node and all its descendants; the Tag is cleared first so the store
		/// reads the folder again.
		/// </summary>
		private void UpdateTag(PathTreeNode node)
		{
			node.Tag = null;

			tempStore.FillNode(node, false);

			foreach (PathTreeNode pathNode in node.Nodes)
			{
				UpdateTag(pathNode);
			}
			return;
		}

		/// <summary>
		/// Rewrites descendant paths under a moved folder: a child "Sub" of a node moved to
		/// "C:\T\A" gets "C:\T\A\Sub", and so on recursively. The node's own path must already be
		/// set by the caller.
		/// </summary>
		private void UpdateFilePath(PathTreeNode sourceNode, string destDirPath)
		{
			sourceNode.Tag = null;
			Editor.TemplateStore.FillNode(sourceNode, false);

			// set paths
			foreach (PathTreeNode pathNode in sourceNode.Nodes)
			{
				pathNode.FilePath = destDirPath + "\\" + pathNode.FileName;
				UpdateFilePath(pathNode, pathNode.FilePath);
			}
			return;
		}

		/// <summary>
		/// Starts a folder rename. The old text is saved for the user folder lookup, and
		/// oldSelectedNode is cleared so menuItem_Click does not move the selection away while the
		/// label is being edited.
		/// </summary>
		private FileManageStatus RenameNode(TreeNode tnode)
		{
			treeView1.LabelEdit = true;
			if (!tnode.IsEditing)
			{
				oldLabel = tnode.Text;
				oldSelectedNode = null;
				tnode.BeginEdit();
			}
			return FileManageStatus.Success;
		}

		/// <summary>
		/// Moves a directory to its new name. If the target exists under a name that differs other
		/// than by case, the user is told and Cancel is returned. A case-only rename such as "abc"
		/// to "ABC" goes through a sibling named "Temp", because both names refer to the same
		/// directory. Any exception is logged, a "Temp" folder inside the source path is deleted if
		/// present, and DestFail is returned.
		/// </summary>
		private FileManageStatus renameNodeImpl(string filePath, string newFilePath)
		{
			try
			{
				if (Directory.Exists(newFilePath))
				{
					if (string.Compare(filePath, newFilePath, true) != 0)
					{
						MessageBox.Show(ResourceFormatter.GetString("RenameFolder_Exists1", newFilePath.Substring(
							newFilePath.LastIndexOf("\\") + 1)), "Confirm Existing Folder", MessageBoxButtons.OK, MessageBoxIcon.Hand);
							return FileManageStatus.Cancel;
					}
					else
					{
						string dirName = filePath.Substring(0, filePath.LastIndexOf(Path.DirectorySeparatorChar));
						string tempFilePath = dirName + Path.DirectorySeparatorChar + "Temp";
						Directory.Move(filePath, tempFilePath);
						Directory.Move(tempFilePath, newFilePath);
					}
				}
				else
				{
					Directory.Move(filePath, newFilePath);
				}
			}
			catch(Exception ex)
			{
				Log.Error(ex);
				if (Directory.Exists(filePath + Path.DirectorySeparatorChar + "Temp"))
				{
					Directory.Delete(filePath + Path.DirectorySeparatorChar + "Temp", true);
				}

				return FileManageStatus.DestFail;
			}

			return FileManageStatus.Success;
		}

		/// <summary>
		/// Only starts editing; the new name is applied by listView1_AfterLabelEdit.
		/// </summary>
		private FileManageStatus RenameItem(ListViewItem item)
		{
			listView1.LabelEdit = true;
			item.BeginEdit();
			return FileManageStatus.Success;
		}

		/// <summary>
		/// Removes a folder from the tree and, if it matches an imported user folder, from the
		/// handler's list. Nothing is deleted on disk. The node is removed even without a match,
		/// and in that case SourceNotValid is returned.
		/// </summary>
		private FileManageStatus ExcludeFolder(TreeNode tnode)
		{
			bool excluded = false;
			if (Handler.UserFolders != null)
			{
				foreach (Folder folder in Handler.UserFolders)
				{
					if (folder.Name.Equals(tnode.Text))
					{
						Handler.RemoveUserFolder(folder);
						if (!needsSaving)
						{
							needsSaving = true;
						}
						excluded = true;
						break;
					}
				}
			}
			tnode.Remove();

			if (excluded)
			{
				return FileManageStatus.Success;
			}
			return FileManageStatus.SourceNotValid;
		}

		/// <summary>
		/// Creates a directory named after the first free "New Folder" number and adds its node in
		/// label-edit mode. Plain "New Folder" counts as 1. With siblings "New Folder", "New
		/// Folder(2)" and "New Folder(4)", the sorted indexes are [1, 2, 4]; the first gap is at i
		/// = 2, so the new name is "New Folder(3)". With [1, 2] there is no gap, and the name is
		/// "New Folder(3)".
		/// </summary>
		private FileManageStatus AddNewFolder(TreeNode tnode)
		{
			PathTreeNode newNode = new PathTreeNode();
			ArrayList idxArray = new ArrayList();
			int cnt;

			foreach (TreeNode node in tnode.Nodes)
			{
				if (node.Text.StartsWith("New Folder("))
				{
					// Takes the text between "New Folder(" and the final character: "New
					// Folder(12)" gives 12.
					idxArray.Add(int.Parse(node.Text.Substring(11, node.Text.Length-12)));
				}
				else if (node.Text.StartsWith("New Folder"))
				{
					idxArray.Add(1);
				}
			}
			cnt = idxArray.Count;
			if (cnt > 1)
			{
				idxArray.Sort();
			}
			if (cnt > 0)
			{
				for (int i = 0; i < cnt; i++)
				{
					if (i < (int)idxArray[i] - 1)
					{
						if (i == 0)
						{
							newNode.Text = "New Folder";
						}
						else
						{
							newNode.Text = "New Folder(" + (i + 1) + ")";
						}
					    newNode.FileName = newNode.Text;
						break;
					}
				}
				if (newNode.Text.Length <= 0)
				{
					newNode.Text = "New Folder(" + (idxArray.Count + 1) + ")"; 
                    newNode.FileName = "New Folder";
				}
			}
			else
			{
				newNode.Text = "New Folder";
                newNode.FileName = "New Folder";
			}
			newNode.ImageIndex = -1;

			try
			{
				// The directory is created before the node is added, so a failure leaves the tree
				// unchanged and returns DestFail.
				Directory.CreateDirectory((tnode as PathTreeNode).FilePath + "\\" + newNode.Text);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				return FileManageStatus.DestFail;
			}

			tnode.Nodes.Add(newNode); 
			if (!newNode.IsVisible)
			{
				newNode.EnsureVisible();
			}
			// The user can name the folder at once; committing the label runs
			// treeView1_AfterLabelEdit, which moves the directory.
			if (!newNode.IsEditing)
			{
				treeView1.LabelEdit = true;
				newNode.BeginEdit();
			}

			if (tnode is PathTreeNode)
			{
				// FilePath and FileName are set from the final text; they are read only when the
				// label edit later completes.
				newNode.FilePath = (tnode as PathTreeNode).FilePath + "\\" + newNode.Text;
                newNode.FileName = newNode.Text;		
			}
			return FileManageStatus.Success;
		}

		/// <summary>
		/// Copies a single file without overwriting, so an existing destination gives DestFail.
		/// Directories go through copyDir, which stops on an existing destination.
		/// </summary>
		private FileManageStatus AddToDirectory(string sourcePath, string destPath, bool isLeaf)
		{
			if (isLeaf)
			{
				try
				{
					File.Copy(sourcePath, destPath);
				}
				catch(UnauthorizedAccessException)
				{
					return FileManageStatus.DestFail;
				}
				catch(IOException)
				{
					return FileManageStatus.DestFail;
				}
				catch(Exception)
				{
					return FileManageStatus.SourceNotValid;
				}
			}
			else
			{
				return copyDir(sourcePath, destPath);
			}
			return FileManageStatus.Success;
		}

		public static FileManageStatus copyDir(string strSourceDir, string strDestDir)
		{
			return copyDir(strSourceDir, strDestDir, false);
		}

		/// <summary>
		/// Recursively copies a directory tree. A missing source gives SourceNotValid. A new
		/// destination is created and its read-only flag cleared. An existing destination shows a
		/// message and returns Cancel unless update is true, in which case the trees are merged.
		/// Files are copied with read-only cleared, then subdirectories recursively. The first
		/// failure stops the copy and leaves any files already copied.
		/// </summary>
		public static FileManageStatus copyDir(string strSourceDir, string strDestDir, bool update)
		{
			// this part checks if the directory source exists and creates a new directory for Destination
			if (!Directory.Exists(strSourceDir))
			{
				return FileManageStatus.SourceNotValid;
			}

			if (!Directory.Exists(strDestDir))
			{
				FileManageStatus status = createDir(strDestDir);
				if (FileManageStatus.Success != status)
				{
					return status;
				}

				// clear the read-only flag
				FileAttributes fAtt = File.GetAttributes(strDestDir);

				// Clears only the read-only bit: Directory|ReadOnly becomes Directory, and the
				// other attributes are kept.
				int bit = (int)fAtt;
				bit &= ~(int)FileAttributes.ReadOnly;
				File.SetAttributes(strDestDir, (FileAttributes)bit);
			}
			else if (!update)
			{
				MessageBox.Show(ResourceFormatter.GetString("RenameFolder_Exists2", strDestDir.Substring(
					strDestDir.LastIndexOf("\\") + 1)), "Confirm Existing Folder", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return FileManageStatus.Cancel;
			}

			// this part copies file to Destination folder
			string[] fnames = Directory.GetFiles(strSourceDir);
			foreach (string fileName in fnames)
			{
				FileInfo fin = new FileInfo(fileName);
				string strDestFile = strDestDir + "//";
				strDestFile += fin.Name;
				if (FileManageStatus.Success != copyFile(fileName, strDestFile, update))
				{
					Console.WriteLine("Error in copying file");			
					return FileManageStatus.CopyFail;
				}

				// clear the read-only flag
				FileAttributes fAtt = File.GetAttributes(strDestFile);

				int bit = (int)fAtt;
				bit &= ~(int)FileAttributes.ReadOnly;
				File.SetAttributes(strDestFile, (FileAttributes)bit);				
			}

			// continue with the subdirectory objects in the source directory
			string[] dnames = Directory.GetDirectories(strSourceDir);
			foreach (string dir in dnames)
			{
				DirectoryInfo din = new DirectoryInfo(dir);
				string strDestFile = strDestDir + Path.DirectorySeparatorChar;
				strDestFile += din.Name;
				FileManageStatus subStatus = copyDir(dir, strDestFile, update);
				if (FileManageStatus.Success != subStatus)
				{
					return subStatus;
				}
			}

			return FileManageStatus.Success;

		}

		static private FileManageStatus createDir(string strDir)
		{
			try
			{
				Directory.CreateDirectory(strDir);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				return FileManageStatus.DestFail;
			}
			return FileManageStatus.Success;
		}

		static private FileManageStatus copyFile(string strSrcFileName, string strDesFileName)
		{
			return copyFile(strSrcFileName, strDesFileName, false);
		}

		/// <summary>
		/// Copies one file. In update mode an existing destination is skipped rather than treated
		/// as a failure. Any exception returns CopyFail.
		/// </summary>
		static private FileManageStatus copyFile(string strSrcFileName, string strDesFileName, bool update)
		{
			try
			{
				if (!update || !File.Exists(strDesFileName))
				{
					File.Copy(strSrcFileName, strDesFileName);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				return FileManageStatus.CopyFail;
			}
			return FileManageStatus.Success;
		}

		/// <summary>
		/// Deletes through the shell to the Recycle Bin. pFrom must end with two null characters,
		/// because the API reads it as a null-separated list.
		/// </summary>
		private bool RemoveFile(string path)
		{
			SHFILEOPSTRUCT FileOp = new SHFILEOPSTRUCT();
			FileOp.wFunc = FO_DELETE;
			FileOp.fFlags = FOF_ALLOWUNDO;
			FileOp.pFrom = path + '\0'+'\0' ;
			if (SHFileOperation(ref FileOp) == 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Deletes a copy source. A cut deletes it permanently, as a file or a whole directory
		/// tree; otherwise it goes to the Recycle Bin. The editor shows a wait cursor, and the
		/// finally block puts the previous cursor back on every path.
		/// </summary>
		private FileManageStatus RemoveFromDirectory(string sourcePath, bool isLeaf, bool isCut)
		{
			Cursor old = null;
			old = Editor.EditorCursor;
			Editor.EditorCursor = Cursors.WaitCursor;
			try
			{
				if (isCut) 
				{
					// delete source path
					if (isLeaf)
					{
						try
						{
							File.Delete(sourcePath);
						}
						catch(UnauthorizedAccessException)
						{
							return FileManageStatus.DestFail;
						}
						catch(IOException)
						{
							return FileManageStatus.DestFail;
						}
						catch(Exception)
						{
							return FileManageStatus.SourceNotValid;
						}
					}
					else
					{
						try
						{
							DirectoryInfo rootDir = new DirectoryInfo(sourcePath);
							rootDir.Delete(true);
						}
						catch(Exception)
						{
							return FileManageStatus.DestFail;
						}
					}

					Editor.EditorCursor = old;
					return FileManageStatus.Success;
				}
				else
				{
					bool delResult = RemoveFile(sourcePath);

					Editor.EditorCursor = old;

					if (delResult)
					{
						return FileManageStatus.Success;
					}
					return FileManageStatus.DestFail;
				}
			}
			finally
			{
			    Editor.EditorCursor = old;
			}
		}

		/// <summary>
		/// Scrolls the first root folder into view when the dialog first loads.
		/// </summary>
		private void Form1_Load(object sender, EventArgs e)
		{
			treeView1.Nodes[0].EnsureVisible();
		}
        /// <summary>
        ///
        /// the handler is invoked when:
        /// - the user tries to close the window via its systemmenu (alt-x)
        /// - the user clicks the window close button.
        /// - in code, form.Close() is called (e.g when showing the dialog modal. aka form.ShowDialog())
        ///   after the dialog-result is returned).
        /// </summary>

		private void Form1_Closing(object sender, FormClosingEventArgs e)
		{
		    // Hides the dialog and returns focus to the editor's form. A user close is cancelled
		    // so the shared instance survives; other close reasons let the form close.
		    if (!Disposing && !IsDisposed)
		    {
		        Hide();
		    }
			if (Editor != null)
			{
				Form integrator = Editor.Integrator as Form;
				if (integrator != null && !integrator.Disposing && !integrator.IsDisposed)
				{
					integrator.Focus();
				}
			}

            // check the reason why we're closing.
		    if (e.CloseReason == CloseReason.UserClosing)
		    {
        	    e.Cancel = true;
		    }
		}

		/// <summary>
		/// Asks the store for the next matching template. It selects that template's folder, which
		/// loads the list through treeView1_AfterSelect, hands the molecule to the tool and
		/// highlights the item.
		/// </summary>
		private void findButton_Click(object sender, EventArgs e)
		{
			if (tBox.Text.Length > 0)
			{
				ListViewItem lvItem = tempStore.FindNextNodeInTree(false, false);
				if (lvItem != null)
				{
					TreeNode targetNode = tempStore.GetParentTreeNode(lvItem);
					if (targetNode != null)
					{
						treeView1.SelectedNode = targetNode;      

						if (lvItem.Tag != null && lvItem.Tag is ArrayList)
						{
							Handler.Template = (Molecule)((ArrayList)lvItem.Tag)[1];
						    Handler.TemplateMolecule = (Molecule)((ArrayList) lvItem.Tag)[1];
						}

						// highlight found item
						listView1.Focus();
						foreach (ListViewItem curItem in listView1.SelectedItems)
						{
							curItem.Selected = false;
						}
						lvItem.Selected = true;
						lvItem.EnsureVisible();
						listView1.Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Searches on every keystroke. When a match is found, it selects the match's folder and
		/// item the same way as findButton_Click, then returns focus to the text box so typing can
		/// continue.
		/// </summary>
		private void tBox_TextChanged(object sender, EventArgs e)
		{
			string tag = tBox.Text;		

			if (tag.Length > 0)
			{
				ListViewItem lvItem = tempStore.FindNodeInTree(tag, false, false, false);
				if (lvItem != null)
				{
					TreeNode targetNode = tempStore.GetParentTreeNode(lvItem);
					if (targetNode != null)
					{
						treeView1.Focus();
						treeView1.SelectedNode = targetNode;      
						if (lvItem.Tag != null && lvItem.Tag is ArrayList)
						{
							Handler.Template = (Molecule)((ArrayList)lvItem.Tag)[1];
						    Handler.TemplateMolecule = (Molecule)((ArrayList) lvItem.Tag)[1];
						}

						// highlight found item
						listView1.Focus();
						foreach (ListViewItem curItem in listView1.SelectedItems)
						{
							curItem.Selected = false;
						}
						lvItem.Selected = true;
						lvItem.EnsureVisible();
						tBox.Focus();
					}
				}
			}
		}

		/// <summary>
		/// Opens a file picker for adding a template file to the given folder. The dialog is
		/// created once with its FileOk handler; on reuse, the previous file name is cleared.
		/// </summary>
		private void AddNewTemplate(TreeNode node)
		{
			tempSelectedNode = node;
			if (openFileDialog == null)
			{
				openFileDialog = new OpenFileDialog();
				openFileDialog.RestoreDirectory = true;
				openFileDialog.InitialDirectory = DrawUtil.PersonalTemplatesPathString;
				openFileDialog.Filter = ResourceFormatter.GetString("OpenFile_FilterString_withSkc");
				openFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(OpenFileDialogOK);
			}
			else
			{
				openFileDialog.FileName = null;
			}
			openFileDialog.ShowDialog();
		}

        /// <summary>
        /// Asks the group selector to put this folder on the template toolbar; nothing happens when
        /// the editor or selector is missing.
        /// </summary>
        private void AddToToolbar(TreeNode node)
        {
            if (Editor != null && Editor.TemplGroupSelector != null)
            {
                Editor.TemplGroupSelector.AddToToolbar(node as PathTreeNode);
            }
        }

        private void AddToToolbar(ListViewItem item)
        {
            if (Editor != null && Editor.TemplGroupSelector != null)
            {
                Editor.TemplGroupSelector.AddToToolbar(item);
            }
        }

		/// <summary>
		/// Saves a molecule into the first root folder as a new template and shows it in the list.
		/// With a null name, the user is asked for one starting from the molecule's name. With a
		/// given name, no dialog appears unless the name is invalid. It returns false if the user
		/// cancels or anything throws.
		/// </summary>
		public bool AddUserTemplate(Molecule m, string name, bool isSketch)
		{
			try
			{
			    string templateName = name;
				FileInfo fiInfo;
				if (name == null)
				{
                    templateName = m.Name;
					fiInfo = GetNewTemplateName((treeView1.Nodes[0] as PathTreeNode).FilePath, ref templateName, m.IsReaction(), isSketch, true);
				}
				else
				{
					fiInfo = GetNewTemplateName((treeView1.Nodes[0] as PathTreeNode).FilePath, ref templateName, m.IsReaction(), isSketch, false);
				}
				if (fiInfo == null)
				{
					return false;
				}
                m.Name = templateName;
				tempStore.FillNode(treeView1.Nodes[0], false);
				AddFile(treeView1.Nodes[0], fiInfo, templateName, m);
				AddFiles(treeView1.Nodes[0]);
			}
			catch(Exception ex)
			{
				Log.Error(ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Asks for a template name in an existing folder and returns a free file path, or null
		/// when the folder is missing, the user cancels or an error occurs. Empty names, or names
		/// with path or wildcard characters, make the dialog appear again. Dots become underscores,
		/// and the extension is ".skc" for sketches (even for reactions), ".rxn" for reactions,
		/// otherwise ".mol". If "Benzene.mol" exists, the result is "Benzene0.mol", or the next
		/// free number.
		/// </summary>
		private FileInfo GetNewTemplateName(string sPath, ref string molName, bool isRxn, bool isSketch, bool showDialog)
		{
			try
			{
				if (!sPath.EndsWith("" + Path.DirectorySeparatorChar))
				{
					sPath = sPath + Path.DirectorySeparatorChar;
				}
				DirectoryInfo dirInfo = new DirectoryInfo(sPath);
				if (!dirInfo.Exists)
				{
					return null;
				}
				char[] invalidChars = "/\\|<>*?\":".ToCharArray();

				DialogResult result = DialogResult.OK;
				CALSARIX.Draw.Modules.Editor.Dialogs.TextDialog dialog = new CALSARIX.Draw.Modules.Editor.Dialogs.TextDialog(Editor.Integrator as Form, "Template Name");
				dialog.TextValue = molName;
				dialog.LabelText = "Enter name of the template";

                // Without the dialog, result starts as OK, so a valid given name is used as is.
                if (showDialog)
                {
				    result = dialog.ShowDialog();
				    molName = dialog.TextValue;
                }
				while (result != DialogResult.Cancel && (molName.Length <= 0 || molName.IndexOfAny(invalidChars) > -1))
				{
					System.Windows.Forms.MessageBox.Show(ResourceFormatter.GetString("Edit_BadTemplName"), "Invalid Name");
					result = dialog.ShowDialog();
					molName = dialog.TextValue;
				};

				if (result == DialogResult.OK)
				{
					molName = molName.Replace(".", "_");
					string ext = isSketch ? ".skc" : isRxn ? ".rxn" : ".mol";
					FileInfo fiInfo = new FileInfo(sPath + molName + ext);
					if (fiInfo.Exists)
					{
						// generate new name for this file 
						string tempPath = sPath + molName + "{0:d}" + ext;
						string newPath = string.Empty;
						for (int i = 0; i < Int32.MaxValue; i++)
						{
							newPath = string.Format(tempPath, i);
							if (!File.Exists(newPath))
							{
								break;
							}
						}
						fiInfo = new FileInfo(newPath);
					}

					return fiInfo;
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
			return null;
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			AddNewTemplate(treeView1.SelectedNode);
		}

		/// <summary>
		/// Copies the chosen file into the stored target folder. If the copy fails, the message
		/// depends on whether the destination already exists. On success it clears the copy's
		/// read-only flag, builds a list item (marked read-only if the folder is), appends it to
		/// the folder's Tag (filling the node first if it has none), and refreshes the list if that
		/// folder is shown.
		/// </summary>
		private void OpenFileDialogOK(object sender, CancelEventArgs e)
		{
			FileInfo fi = new FileInfo(openFileDialog.FileName);
			string destPath = (tempSelectedNode as PathTreeNode).FilePath + "//";
			destPath += fi.Name;
			if (FileManageStatus.Success != copyFile(openFileDialog.FileName, destPath))
			{
				if (File.Exists(destPath))
				{
					MessageBox.Show(Editor.Integrator as Form, destPath + " alreay exists.", "Adding template failed", 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageBox.Show(Editor.Integrator as Form, ResourceFormatter.GetString("AddFileToFolder_Error",
						openFileDialog.FileName, (tempSelectedNode as PathTreeNode).FilePath), "Adding template failed", 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				return;
			}
			FileAttributes fAtt = File.GetAttributes(destPath);

			int bit = (int)fAtt;
			bit &= ~(int)FileAttributes.ReadOnly;
			File.SetAttributes(destPath, (FileAttributes)bit);

			try
			{
				FileInfo fiInfo = new FileInfo(destPath);
				PathListViewItem lvItem = new PathListViewItem(fiInfo.Name.Substring(0, fiInfo.Name.Length-4));
				lvItem.FileName = fiInfo.Name;
				lvItem.FilePath = fiInfo.FullName;
				if ((tempSelectedNode as PathTreeNode).ReadOnly)
				{
					lvItem.Readonly = true;
				}
				if (tempStore.FillTag(lvItem, fiInfo, false))
				{
					if (tempSelectedNode.Tag == null)
					{
						tempStore.FillNode(tempSelectedNode, false);
					}
					((ArrayList)tempSelectedNode.Tag).Add(lvItem);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}

			if (tempSelectedNode == treeView1.SelectedNode)
			{
				AddFiles(treeView1.SelectedNode);
			}
		}

		/// <summary>
		/// Imports a folder picked by the user as a user folder, named after the last path segment:
		/// "C:\Data\Rings" becomes "Rings". The change is recorded in needsSaving.
		/// </summary>
		private void newButton_Click(object sender, EventArgs e)
		{
			if (OpenFolderDialog == null)
			{
				OpenFolderDialog = new FolderBrowserDialog();
			}
			OpenFolderDialog.Description = ResourceFormatter.GetString("OpenFile_Template");
			OpenFolderDialog.SelectedPath = CALSARIX.Draw.Utils.DrawUtil.PersonalTemplatesPathString;
			if (OpenFolderDialog.ShowDialog() == DialogResult.OK)
			{
				string name = OpenFolderDialog.SelectedPath;
				Folder newFolder = new Folder(name.Substring(name.LastIndexOf("\\") + 1), name); 
				AddFolder(newFolder);
				if (!needsSaving)
				{
					needsSaving = true;
				}
			}
		}

		/// <summary>
		/// Adds a node under the second root node only when the handler accepts the folder.
		/// </summary>
		private void AddFolder(Folder folder)
		{
			if (Handler.AddUserFolder(folder))
			{
				PathTreeNode node = new PathTreeNode(folder.Name);
			    node.FileName = folder.Name;
				node.FilePath = folder.Path;
				treeView1.Nodes[1].Nodes.Add(node);
				node.EnsureVisible();
			}
		}

		/// <summary>
		/// Hides rather than closes, so the shared instance can be shown again.
		/// </summary>
		private void close_Click(object sender, EventArgs e)
		{
			this.Hide();
		}

		/// <summary>
		/// Redraws the selected template's thumbnail after an edit, at 85x65 on a light yellow
		/// background to match the image list. The new image is stored in the item's Tag and in its
		/// image list slot, and the molecule becomes the tool's current template.
		/// </summary>
		private void TempEditor_Edit(object sender, EventArgs e)
		{
			try
			{
				if (listView1.SelectedItems != null && listView1.SelectedItems.Count > 0)
				{
					ListViewItem currLVItem = listView1.SelectedItems[0];
					if (currLVItem.Tag != null && currLVItem.Tag is ArrayList)
					{
						ArrayList values = (ArrayList)currLVItem.Tag;
						Molecule mol = (Molecule)values[1];
						Handler.Template = mol;
						headlessRenderer.Preferences.BackColor = Color.LightYellow;
						mol.redrawAll = true;
						Image molImage = headlessRenderer.PaintMolecule(mol, 85, 65, false);	
						values[0] = molImage;
						listView1.LargeImageList.Images[currLVItem.ImageIndex] = molImage;
					}
				}
			}
			catch(Exception e2)
			{
				Console.WriteLine(e2.StackTrace);
			}
		}

		/// <summary>
		/// Refreshes the thumbnail, then writes the selected template's molecule back to its file.
		/// </summary>
		private void TempEditor_Save(object sender, EventArgs e)
		{
			// the template is in editing mode. the editing happens with the molecules in the
			// clipboard. Copying these molecuels back to the actual source molecules
			this.TempEditor_Edit(sender, e);

			if (listView1.SelectedItems != null && listView1.SelectedItems.Count > 0)
			{
				ListViewItem currLVItem = listView1.SelectedItems[0];
				string filePath = ((PathListViewItem)currLVItem).FilePath;
				if (currLVItem.Tag != null && currLVItem.Tag is ArrayList)
				{
					Molecule mol = (Molecule)((ArrayList)currLVItem.Tag)[1];
					SaveStructureFile(filePath, mol);
				}
			}
		}

		#endregion
	}
}
