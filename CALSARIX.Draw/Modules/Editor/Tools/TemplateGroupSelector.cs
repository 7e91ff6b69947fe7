/*
 * Keeps the editor's template groups (folders of structure files shown as template toolbars)
 * consistent across three places: the Folders and UserFolders collections, the root nodes of the
 * TemplateStore tree, and the drop-down menu with its Remove, Rename and Export submenus. The
 * constructor builds the drop-down, and Init reads the widget attributes and hooks the host form's
 * Load, where in Classic style the saved action list is replayed and the menu filled. Showing a
 * group goes from the group to its tree node (AddToTemplateStore fills the node's item list) and
 * then to its toolbar, where AddTemplateButton adds one button per item. Buttons and tree items
 * are paired by position, so their order must stay the same. Menu commands and drag-drop copy
 * folders under DrawUtil.ToolbarsPathString through CreateGroupAndCopy and set needsSaving.
 * SaveFolder then writes the difference between Folders and UserFolders as Add and Remove actions
 * to CustomFileName.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;

using System.Windows.Forms;
using System.Xml.Serialization;

using CALSARIX.Draw.Editor.Gui;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer.Preferences;
using TD.SandBar;


namespace CALSARIX.Draw.Modules.Editor.Tools {
  /// <summary>
  /// Keeps the template groups, the toolbars' menu and the saved toolbar list in step with each
  /// other.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class TemplateGroupSelector : IDisposable, IFolderKeeper {
    #region Constants
    /// <summary>
    /// Internal constants related to various function of the Templates tool strip.
    /// </summary>
    private const String CREATE = "Create Blank Toolbar";
    /// <summary>
    /// The command texts also serve as keys: menuItem_Click compares the clicked item's Text with
    /// CREATE and IMPORT to pick the action, so editing one of these strings changes both the label
    /// and the match.
    /// </summary>
    private const String IMPORT = "Import Toolbar";
    private const String REMOVE = "Remove Toolbar";
    private const String RENAME = "Rename Toolbar";
    private const String SAVE = "Export Toolbar";
    #endregion

    /// <summary>
    /// File name appended to DrawUtil.ToolbarsPathString to locate the saved action list; Init sets
    /// it from the widget's "customfile" attribute, and SaveFolder and UpdateUserFolder both build
    /// their path from it. Without that attribute it stays empty and only the toolbars path string
    /// is used.
    /// </summary>
    private String customFileName = String.Empty;

    #region Internal member variables
    /// <summary>
    /// Backing field for the Image property. Init loads the widget image into a local variable of
    /// the same name and gives it to Button, not to this field; AddMoleculeButton passes this field
    /// to the template store.
    /// </summary>
    private Image image;
    /// <summary>
    /// The drop-down created in the constructor. Its last five items are always the fixed commands,
    /// and AddMenuItem inserts one item per group before them. It joins the parent toolbar only in
    /// Classic style.
    /// </summary>
    private ResizeableDropDownMenuItem Button;
    /// <summary>
    /// Parent toolbar found by Init in Classic style; otherwise it stays null. The
    /// AddTemplateButton overloads without a toolbar argument add their buttons here.
    /// </summary>
    private ResizableToolbar toolbar = null;
    private String tooltip;
    /// <summary>
    /// Type name resolved with Type.GetType in AddTemplateButton to build each template button.
    /// </summary>
    private String buttonClassName;
    /// <summary>
    /// Every template button this class placed on a templates toolbar, except buttons on an
    /// AbbreviationToolStrip; Dispose disposes each one, and DeletebuttonInStore removes entries
    /// from it.
    /// </summary>
    private ArrayList Buttons = new ArrayList();
    /// <summary>
    /// Tool built from the widget's "class" attribute. Each button gets it as GenericTool, and
    /// AddMoleculeButton casts it to ConfigTemplateTool, so that method needs a handler of that
    /// type.
    /// </summary>
    private EditorTool handler = null;
    private EditorModule editor;
    private FolderBrowserDialog OpenFolderDialog;
    private FolderBrowserDialog SaveFolderDialog;
    /// <summary>
    /// Set by every menu and drop action that changes the group list or a group's visibility.
    /// SaveFolder writes the action file only while this is true and then clears it.
    /// </summary>
    public Boolean needsSaving = false;
    /// <summary>
    /// Guards Draw_Load so its work runs only on the first Load.
    /// </summary>
    private Boolean loading = true;
    /// <summary>
    /// Folders keeps the groups as first added through AddFolder and serves as the baseline;
    /// UserFolders holds the current set after saved actions and user changes. AddFolder creates
    /// both on its first call. Most other methods enumerate UserFolders directly, so they expect
    /// that call to have happened.
    /// </summary>
    public FolderArrayListCollection Folders = null;
    public FolderArrayListCollection UserFolders = null;
    /// <summary>
    /// Action list reused between saves; SaveFolder clears and rebuilds its Actions each time it
    /// writes.
    /// </summary>
    private ActionList folderActions;
    /// <summary>
    /// These three submenus are among the fixed last five items of Button. Each has one child per
    /// group, with the group's name as its text, and is enabled only while it has children.
    /// </summary>
    private MenuButtonItem RemoveMenuItem;
    private MenuButtonItem RenameMenuItem;
    private MenuButtonItem ExportMenuItem;
     #endregion

    #region Class constructors
    /// <summary>
    /// The drop-down must exist before Init runs, because Init gives it a tooltip and image and
    /// adds it to the parent toolbar.
    /// </summary>
    public TemplateGroupSelector (GenericEditorModule ed, Widget n) {
      Button = CreateGroupContextMenu();
      Init(ed, n);
    }
    #endregion

    #region IDisposable Members
    /// <summary>
    /// Disposes the buttons this class created; toolbars and menus are left to their owners.
    /// </summary>
    public void Dispose() {
      // The handler is disposed together with the buttons, and each reference is then cleared.
      if (handler != null) {
        handler.Dispose();
        handler = null;
      }
      // Setting Buttons to null after disposing makes a second Dispose skip this loop.
      if (Buttons != null) {
        foreach (Component component in Buttons) {
          component.Dispose();
        }
        Buttons = null;
      }
      UserFolders = null;
      Folders = null;
      editor = null;
    }
    #endregion

    #region Public properties
    /// <summary>
    /// Target for the AddTemplateButton overloads that take no toolbar. When it is null those
    /// overloads still build the button but insert it nowhere.
    /// </summary>
    public ResizableToolbar TopToolBar {
      get { return toolbar; }
      set { toolbar = value; }
    }
    public String ToolTip {
      get { return tooltip; }
      set { tooltip = value; }
    }
    /// <summary>
    /// Must name a type that Type.GetType can resolve and that derives from ImageItemBase.
    /// Otherwise AddTemplateButton falls back to a plain SandBar button.
    /// </summary>
    public String ButtonClassName {
      get { return buttonClassName; }
      set { buttonClassName = value; }
    }
    public EditorTool Handler {
      get { return handler; }
      set { handler = value; }
    }
    public Image Image {
      get { return image; }
      set { image = value; }
    }

    /// <summary>
    /// Most methods read Editor.prefs and Editor.TemplateStore without a null test, so this must be
    /// set (Init does so) before they run.
    /// </summary>
    public virtual EditorModule Editor {
      get { return editor; }
      set { editor = value; }
    }

    /// <summary>
    /// Gets and sets the name of the file.
    /// </summary>
    /// <returns>The name of the file.</returns>
    /// <remarks>
    /// Implements a method in IFolderKeeper.
    /// </remarks>
    public virtual String CustomFileName {
      get { return customFileName; }
      set { customFileName = value; }
    }
    #endregion
    #region Public methods
    /// <summary>
    /// Builds or refreshes the group's tree node and fills its items, then shows or creates the
    /// toolbar, ticks the menu item and marks the group selected. It returns true even when there
    /// is no tree and so nothing was shown.
    /// </summary>
    public Boolean DisplayFolder(Group group) {
      TreeNode treeNode = AddToTemplateStore(group);
      DisplayFolder(treeNode, group);
      if (group.MenuItem != null) {
        group.MenuItem.Checked = true;
      }
      group.Selected = true;
      return true;
    }
    /// <summary>
    /// Only hides the toolbar. The toolbar and tree node remain, so a later DisplayFolder finds the
    /// toolbar by name and makes it visible again without refilling it.
    /// </summary>
    public void HideFolder(Group group) {
      group.Selected = false;
      if (group.MenuItem != null) {
        group.MenuItem.Checked = false;
      }
      if (group.Toolbar != null) {
        group.Toolbar.Visible = false;
      }
    }

    /// <summary>
    /// Adds a folder to the panel.
    /// </summary>
    /// <param name="folder">The folder to be added.</param>
    /// <remarks>
    /// Implements a method in IFolderKeeper.
    /// </remarks>
    public Boolean AddFolder(Folder folder) {
      // Both collections are created on the first call, which is why other methods rely on
      // AddFolder having run.
      if (Folders == null)
        Folders = new FolderArrayListCollection();
      if (UserFolders == null)
        UserFolders = new FolderArrayListCollection();

      // Duplicates are checked by name against Folders; a repeat name returns false and nothing is
      // added.
      Boolean exists = false;
      foreach (Group f in Folders) {
        if (f.Name.Equals(folder.Name))
          exists = true;
      }
      if (!exists) {
        String path = folder.Path;
        Group newFolder = null;
        // Sequence groups are kept as given; every other folder is copied into the toolbars path
        // via CreateGroupAndCopy.
        if (folder is Group && (folder as Group).Sequence)
          newFolder = (Group) folder;
        else
          newFolder = CreateGroupAndCopy(folder.Name, folder.Path, (folder as Group).Selected, (folder as Group).Sequence, false);
        if (newFolder != null) {
          // In drop-down style only the group named "Default" starts shown; others stay hidden
          // until picked from the menu.
          if (Editor.prefs.DefaultTemplateStyle == TemplatesDisplayStyle.Classic && !"Default".Equals(newFolder.Name))
            newFolder.Selected = false;
          Folders.Add(newFolder);
          // UserFolders gets a clone, so renames and selection changes there are seen as
          // differences from Folders when saving.
          Folder userFolder = newFolder.Clone();
          UserFolders.Add(userFolder);
          if (newFolder.Selected) {
            DisplayFolder(userFolder as Group);
          }
          else if (!newFolder.Selected && Editor.prefs.DefaultTemplateStyle == TemplatesDisplayStyle.Modern) {
            // In Modern style an unselected group still gets a tree node and a toolbar, but
            // through AddNameToTemplateStore, which does not call FillNode; LoadTemplatesOnDemand
            // loads the templates later. DisplayFolderName also marks the clone selected while
            // leaving its menu item unchecked.
            DisplayFolderName(userFolder as Group);
          }
          return true;
        }
      }
      return false;
    }


    #endregion

    #region Private methods
    private void Init(GenericEditorModule editor, Widget widget) {
      // The editor parameter shadows the field. Editor holds it only if it is an EditorModule and
      // is null otherwise, while the Editor.prefs reads below need it to be set.
      Editor = editor as EditorModule;
      // Draw_Load is attached to the host form's Load so the saved actions are replayed once the
      // form exists. When the integrator is not a Form, Draw_Load is never attached here.
      if (editor.Integrator is Form)
        (editor.Integrator as Form).Load += new EventHandler(Draw_Load);
      // Only Classic style shows Button, so only then does it get its tooltip and image from the
      // widget. A missing or empty attribute leaves the defaults in place.
      if (Editor.prefs.DefaultTemplateStyle == TemplatesDisplayStyle.Classic) {
        String tooltip = widget.GetAttributeValue("tooltip");
        if (tooltip != null && tooltip.Length > 0)
          Button.ToolTipText = tooltip;
        Image image = XMLControls.LoadImage(widget.GetAttributeValue("image"));
        if (image != null)
          Button.HeldImage = Button.Image = image;
      }

      String btn = widget.GetAttributeValue("button");

      if (btn != null && btn.Length > 0)
        ButtonClassName = btn;

      String cls = widget.GetAttributeValue("class");
      if (cls != null && cls.Length > 0) {
        // The "class" attribute names a tool type that is built with (editor, widget) as
        // constructor arguments. It must derive from GenericEditorTool to pass the cast, and
        // Handler keeps it only if it is also an EditorTool.
        Type t = Type.GetType(cls);
        GenericEditorTool tool = (GenericEditorTool) Activator.CreateInstance(t, new Object[] { editor, widget });
        Handler = tool as EditorTool;
      }

      String customFile = widget.GetAttributeValue("customfile");
      if (customFile != null && customFile.Length > 0) {
        CustomFileName = customFile;
      }
      // Stores this selector as the widget's component, the same slot read from the parent widget
      // just below.
      widget.Component = this;
      Widget parent = Widget.GetParentWidget(widget);
      if (parent != null) {
        Object parentComponent = parent.Component;
        // Button joins the parent only when that parent is a ResizableToolbar and the style is
        // Classic; otherwise TopToolBar stays null.
        if (parentComponent is ResizableToolbar && Editor.prefs.DefaultTemplateStyle == TemplatesDisplayStyle.Classic) {
          ResizableToolbar t = parentComponent as ResizableToolbar;
          t.Items.Add(Button);
          TopToolBar = t;
        }
      }
    }

    /// <summary>
    /// Works like DisplayFolder but uses AddNameToTemplateStore, so the node's item list is not
    /// filled and the toolbar it creates or shows gets no template buttons. The group is marked
    /// selected while its menu item is left unchecked.
    /// </summary>
    private Boolean DisplayFolderName(Group group) {
      TreeNode treeNode = AddNameToTemplateStore(group);
      DisplayFolder(treeNode, group);
      if (group.MenuItem != null) {
        group.MenuItem.Checked = false;
      }
      group.Selected = true;
      return true;
    }

    /// <summary>
    /// Finds or adds the root tree node named after the group without loading its templates.
    /// Returns null when the group is null or there is no tree.
    /// </summary>
    private TreeNode AddNameToTemplateStore(Group currentGroup) {
      if (currentGroup == null)
        return null;
      TreeView tree = null;
      if (Editor != null && Editor.TemplateStore != null)
        tree = Editor.TemplateStore.TemplateSet_TreeView;
      if (tree != null) {
        TreeNode node = null;
        // The loop does not break, so the last root node with a matching name is used.
        foreach (TreeNode tNode in tree.Nodes) {
          if (tNode.Text.Equals(currentGroup.Name))
            node = tNode;
        }
        PathTreeNode pNode = null;
        // A matching node that is not a PathTreeNode stays in place, and a new node with the same
        // text is appended after it.
        if (node == null || !(node is PathTreeNode)) {
          if (currentGroup is MolTypeGroup)
            pNode = new AbbreviationTreeNode(currentGroup.Name, (currentGroup as MolTypeGroup).MolType, (currentGroup as MolTypeGroup).ExtraTemplates, (currentGroup as MolTypeGroup).ForceThreeLetter);
          else
            pNode = new PathTreeNode(currentGroup.Name);
          pNode.FileName = currentGroup.Name;
          pNode.FilePath = currentGroup.Path;
          tree.Nodes.Add(pNode);
        }
        else {
          pNode = node as PathTreeNode;
          // Clearing Tag on reuse drops the node's item list. AddToTemplateStore then calls
          // FillNode on the node, but this method does not.
          pNode.Tag = null;
          if (pNode is AbbreviationTreeNode && currentGroup is MolTypeGroup)
            (pNode as AbbreviationTreeNode).ForceThreeLetter = (currentGroup as MolTypeGroup).ForceThreeLetter;
        }

        return pNode;
      }
      return null;
    }


    /// <summary>
    /// Removes a folder from the panel.
    /// </summary>
    /// <param name="folder">The folder to be removed.</param>
    /// <remarks>
    /// Implements a method in IFolderKeeper.
    /// </remarks>
    public void RemoveFolder(Folder folder) {
      // Only the baseline list changes; UserFolders, the toolbar and the menu are untouched. A
      // group still in UserFolders is then written as an Add by the next SaveFolder.
      if ((Folders != null) && Folders.Contains(folder)) {
        Folders.Remove(folder);
      }
    }

    public Folder GetFolder(String name) {
      // Names may arrive URL-encoded, e.g. "My%20Rings" is matched as "My Rings".
      if (name.IndexOf("%20") >= 0) {
        name = name.Replace("%20", " ");
      }
      // The first group in UserFolders order that matches either by name or by path segment is
      // returned, and null when none matches.
      foreach (Group group in UserFolders) {
        if (group.Name.Equals(name)) {
          return group;
        }
        // Also matches on the folder's last path segment, so a group is found after a rename by
        // its directory name.
        if (group.Path.Substring(group.Path.LastIndexOf(Path.DirectorySeparatorChar) + 1).Equals(name))
          return group;
      }

      return null;
    }

    public Boolean AddUserFolder(Folder folder) {
      // Duplicates are found with Equals on the folders, not with the name comparison that
      // AddFolder uses.
      Boolean exists = false;
      foreach (Group f in UserFolders) {
        if (f.Equals(folder))
          exists = true;
      }
      if (!exists && folder != null) {
        UserFolders.Add(folder);
        // An unselected folder counts as added without showing it; a selected one is shown at
        // once.
        return !(folder as Group).Selected || DisplayFolder(folder as Group);
      }
      return false;
    }

    public void RemoveUserFolder(Folder folder, Boolean setCurrentFolder) {
      // The folder leaves UserFolders and its toolbar is hidden if selected. In Classic style its
      // items are also removed from the drop-down and the three submenus, each submenu is disabled
      // once empty, and the editor removes the toolbar. In Modern style the toolbar is only
      // hidden. Folders is left alone, so SaveFolder records a Remove for it.
      if ((UserFolders != null) && UserFolders.Contains(folder)) {
        UserFolders.Remove(folder);
        if (folder is Group) {
          if ((folder as Group).Selected)
            HideFolder(folder as Group);
          if (Editor.prefs.DefaultTemplateStyle == TemplatesDisplayStyle.Classic) {
            // Each loop removes the first item whose text equals the group name and breaks at
            // once, so enumeration does not continue over the changed collection.
            foreach (ToolbarItemBase item in Button.Items) {
              if (item.Text != null && item.Text.Equals(folder.Name)) {
                Button.Items.Remove(item);
                item.Dispose();
                break;
              }
            }
            foreach (ToolbarItemBase item in RemoveMenuItem.Items) {
              if (item.Text != null && item.Text.Equals(folder.Name)) {
                RemoveMenuItem.Items.Remove(item);
                item.Dispose();
                break;
              }
            }
            RemoveMenuItem.Enabled = RemoveMenuItem.Items.Count > 0;
            foreach (ToolbarItemBase item in RenameMenuItem.Items) {
              if (item.Text != null && item.Text.Equals(folder.Name)) {
                RenameMenuItem.Items.Remove(item);
                item.Dispose();
                break;
              }
            }
            RenameMenuItem.Enabled = RenameMenuItem.Items.Count > 0;
            foreach (ToolbarItemBase item in ExportMenuItem.Items) {
              if (item.Text != null && item.Text.Equals(folder.Name)) {
                ExportMenuItem.Items.Remove(item);
                item.Dispose();
                break;
              }
            }
            ExportMenuItem.Enabled = ExportMenuItem.Items.Count > 0;
            editor.RemoveResizeableTemplatesToolbar(folder as Group);
          }
        }
      }
    }

    /// <summary>
    /// Returns false only when the user cancels at the unsaved-changes prompt; write errors are
    /// logged and still return true.
    /// </summary>
    public Boolean SaveFolder() {
      // Collects the names of root tree nodes whose item lists contain an item in state Saved or
      // later.
      ArrayList changedOnes = null;
      // Editor.TemplateStore must already be set; only the tree itself is tested for null.
      TreeView tree = Editor.TemplateStore.TemplateSet_TreeView;
      if (tree != null) {
        foreach (TreeNode treeNode in tree.Nodes) {
          if (HasChangedTemplate(treeNode)) {
            if (changedOnes == null)
              changedOnes = new ArrayList();
            changedOnes.Add(treeNode.Text);
          }
        }
      }
      if (changedOnes != null && changedOnes.Count > 0) {
        String message = String.Empty;
        // With one changed group the message is a single sentence. With two, for example Rings and
        // Chains, the header is followed by "- Rings" and "- Chains" on separate lines.
        if (changedOnes.Count == 1)
          message = "The " + changedOnes[0] + " template group has unsaved changes.";
        else {
          message = "The following template groups have unsaved changes:";
          foreach (String s in changedOnes) {
            message = message + "\n- " + s;
          }
        }
        message += "\n\nTo save your changes, click Cancel and save them.";
        message += "\nTo discard your changes, click OK.";
        // Cancel is the default button; choosing it returns false so the caller can stop closing
        // and let the user save first.
        if (MessageBox.Show(Editor.Integrator as Form, message,
          "Unsaved Template Toolbar", MessageBoxButtons.OKCancel, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
          return false;
      }

      // The actions file is rewritten only when a menu change has set needsSaving; unsaved
      // template edits are only warned about above.
      if (needsSaving) {
        if (folderActions == null)
          folderActions = new ActionList();
        else
          folderActions.Actions.Clear();
        // Folders holds the groups as first loaded and UserFolders the current set; a group only
        // in Folders is written as Remove, and one only in UserFolders as Add.
        foreach (Folder folder in Folders) {
          if (!UserFolders.Contains(folder)) {
            FolderAction removeFolderAction = new FolderAction(folder, FolderAction.FolderActionVal.Remove);
            folderActions.Actions.Add(removeFolderAction);
          }
        }
        // Every Remove is listed before every Add. For example, Folders {Default, Rings} and
        // UserFolders {Default, Mine} produce Remove Rings followed by Add Mine, and
        // UpdateUserFolder replays them in that order.
        foreach (Folder folder in UserFolders) {
          if (!Folders.Contains(folder)) {
            FolderAction addFolderAction = new FolderAction(folder, FolderAction.FolderActionVal.Add);
            folderActions.Actions.Add(addFolderAction);
          }
        }
        // The outer catch covers failures that happen before serializing, such as creating the
        // file stream. The inner catch logs serialization errors with a message, and its finally
        // closes the stream either way.
        try {
          string p = DrawUtil.ToolbarsPathString;
          // Nothing is written when the toolbars path is empty, yet needsSaving is still cleared
          // below.
          if (p.Length > 0) {
            // FileMode.Create truncates the previous actions file, so the saved list replaces it
            // entirely.
            Stream writer = new FileStream(p + CustomFileName, FileMode.Create, FileAccess.Write);

            try {
              XmlSerializer serializer = ActionList.GetXmlSerializer();
              // The serializer comes from a shared getter, so it is locked around use;
              // UpdateUserFolder locks the same object when reading.
              lock (serializer) {
                serializer.Serialize(writer, folderActions);
              }
            }
            catch (Exception exception) {
              Log.Error(exception, "Error while saving template toolbars");
            }
            finally {
              writer.Close();
            }
          }
        }
        catch (Exception exception) {
          Log.Error(exception);
        }
        // Cleared even after a logged failure, so the same changes are not written again until
        // another action sets the flag.
        needsSaving = false;
      }
      return true;
    }
    /// <summary>
    /// Removes the first root node whose text equals the group name. The break matters because the
    /// Nodes collection has just changed while it is being enumerated.
    /// </summary>
    public void RemoveFromTemplateStore(Group currentGroup) {
      TreeView tree = Editor.TemplateStore.TemplateSet_TreeView;
      if (tree != null) {
        foreach (TreeNode node in tree.Nodes) {
          if (node.Text.Equals(currentGroup.Name)) {
            tree.Nodes.Remove(node);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Same lookup and node creation as AddNameToTemplateStore, followed by FillNode. Returns the
    /// node for DisplayFolder, or null when the group is null or there is no tree.
    /// </summary>
    internal TreeNode AddToTemplateStore(Group currentGroup) {
      if (currentGroup == null)
        return null;
      TreeView tree = null;
      if (Editor != null && Editor.TemplateStore != null)
        tree = Editor.TemplateStore.TemplateSet_TreeView;
      if (tree != null) {
        TreeNode node = null;
        foreach (TreeNode tNode in tree.Nodes) {
          if (tNode.Text.Equals(currentGroup.Name))
            node = tNode;
        }
        PathTreeNode pNode = null;
        if (node == null || !(node is PathTreeNode)) {
          if (currentGroup is MolTypeGroup)
            pNode = new AbbreviationTreeNode(currentGroup.Name, (currentGroup as MolTypeGroup).MolType, (currentGroup as MolTypeGroup).ExtraTemplates, (currentGroup as MolTypeGroup).ForceThreeLetter);
          else
            pNode = new PathTreeNode(currentGroup.Name);
          pNode.FileName = currentGroup.Name;
          pNode.FilePath = currentGroup.Path;
          tree.Nodes.Add(pNode);
        }
        else {
          pNode = node as PathTreeNode;
          pNode.Tag = null;
          if (pNode is AbbreviationTreeNode && currentGroup is MolTypeGroup)
            (pNode as AbbreviationTreeNode).ForceThreeLetter = (currentGroup as MolTypeGroup).ForceThreeLetter;
        }

        // FillNode receives the group itself and its Sequence flag. DisplayFolder then reads the
        // node's Tag as the item list it builds buttons from.
        Editor.TemplateStore.FillNode(pNode, true, currentGroup.Sequence, currentGroup);
        return pNode;
      }
      return null;
    }

    /// <summary>
    /// Adds a store item in state BrandNew for a newly added molecule and appends it to the group
    /// node's item list. Because its button is appended to the toolbar too, the two stay at the
    /// same index. Returns null when there is no tree or no node with the group's name.
    /// </summary>
    private PathListViewItem AddNewButtonToTemplateStore(Molecule molecule, Image image, String text, Group CurrentFolder) {
      TreeView tree = Editor.TemplateStore.TemplateSet_TreeView;
      if (tree != null) {
        TreeNode node = null;
        foreach (TreeNode tNode in tree.Nodes) {
          if (tNode.Text.Equals(CurrentFolder.Name)) {
            node = tNode;
            break;
          }
        }
        if (node != null) {
          PathListViewItem item = new PathListViewItem(text);
          item.State = MoleculeButton.ButtonState.BrandNew;
          // Capacity three leaves room for the optional abbreviation entry that other code reads
          // at index 2; only the image and the molecule are added here.
          ArrayList itemData = new ArrayList(3);
          itemData.Add(image);
          itemData.Add(molecule);
          item.Tag = itemData;
          String phrase = molecule.Name;
          Sgroup abbreviation = molecule.GetMainAbbrev();
          Boolean hasText = false;
          // For example, with abbreviation text "Ph" and molecule name "Phe", the item shows "Ph",
          // SuperatomName becomes "Ph" and PseudoatomCode becomes "Phe". An empty abbreviation
          // text still sets the code but leaves the choice of text to the fallback below.
          if (abbreviation != null) {
            if (abbreviation.Text.Length > 0) {
              item.Text = abbreviation.Text;
              molecule.SuperatomName = abbreviation.Text;
              // Names of up to three characters also become the pseudoatom code, e.g. "Ala".
              if (phrase != null && phrase.Length <= 3) {
                abbreviation.PseudoatomCode = phrase;
                molecule.PseudoatomCode = phrase;
              }
              hasText = true;
            }
            else if (phrase != null && phrase.Length <= 3) {
              abbreviation.PseudoatomCode = phrase;
              molecule.PseudoatomCode = phrase;
            }
          }
          // With no abbreviation text the item shows the molecule name. If that name is empty too,
          // the molecule takes the item's text, which is the text argument; AddMoleculeButton
          // passes an empty string.
          if (!hasText) {
            if (phrase != null && phrase.Length > 0)
              item.Text = phrase;
            else
              molecule.Name = item.Text;
          }
          // The item is appended only when the node already has an item list; otherwise it is
          // returned without being attached.
          if (node.Tag != null && node.Tag is ArrayList) {
            (node.Tag as ArrayList).Add(item);
          }
          return item;
        }
      }

      return null;
    }

    /// <summary>
    /// For sequence groups the molecule is first widened by UpdateMolecule and given its pseudoatom
    /// code as in AddNewButtonToTemplateStore, and is then checked for a name clash. Every drop
    /// ends by refreshing the store item through UpdatebuttonInStore.
    /// </summary>
    public void UpdatebuttonInStoreFromDrop(MoleculeButton button, Image image) {
      Group g = (button.ToolBar as ResizableTemplatesToolbar).FolderGroup;
      // Sequence groups get their abbreviation widened and names checked for clashes before the
      // store is updated.
      if (g.Sequence) {
        if (g.Sequence)
          UpdateMolecule(button.Molecule, g.Sequence);
        String phrase = button.Molecule.Name;
        Sgroup abbreviation = button.Molecule.GetMainAbbrev();
        if (abbreviation != null) {
          if (abbreviation.Text.Length > 0) {
            button.Molecule.SuperatomName = abbreviation.Text;
            if (phrase != null && phrase.Length <= 3) {
              abbreviation.PseudoatomCode = phrase;
              button.Molecule.PseudoatomCode = phrase;
            }
          }
          else if (phrase != null && phrase.Length <= 3) {
            abbreviation.PseudoatomCode = phrase;
            button.Molecule.PseudoatomCode = phrase;
          }
        }
        // The lookup key is the superatom name when one is set and the molecule name otherwise.
        // FindTemplateInToolbar is tried with its last flag false and then true.
        if (button.Molecule.SuperatomName.Length > 0)
          phrase = button.Molecule.SuperatomName;
        Molecule mol = Editor.TemplateStore.FindTemplateInToolbar(phrase, g.Name, true, false);
        if (mol == null)
          mol = Editor.TemplateStore.FindTemplateInToolbar(phrase, g.Name, true, true);
        // A match that is the same molecule instance is not a clash; any other match shows the
        // warning and opens this button's template editor.
        if (mol != null && mol != button.Molecule) {
          MessageBox.Show(Editor.Integrator as Form, "There is already a template with the same name. Please rename the new template.",
            "Rename Template", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          button.EditTemplate(null, true);
        }
      }
      UpdatebuttonInStore(button, image);
    }

    /// <summary>
    /// Copies a button's state, file, image, molecule and names back into its store item and
    /// refreshes the button's tooltip. The item is found by the button's index on the group's
    /// toolbar, and nothing happens when that index is -1 or beyond the end of the list.
    /// </summary>
    public void UpdatebuttonInStore(MoleculeButton button, Image image) {
      Group g = (button.ToolBar as ResizableTemplatesToolbar).FolderGroup;
      TreeView tree = Editor.TemplateStore.TemplateSet_TreeView;
      if (tree != null) {
        TreeNode node = null;
        foreach (TreeNode tNode in tree.Nodes) {
          if (tNode.Text.Equals(g.Name)) {
            node = tNode;
          }
        }
        if (node != null) {
          // The button's position on its toolbar is used as its index in the tree node's item
          // list, so both must stay in the same order.
          int index = g.Toolbar.Items.IndexOf(button);

          PathListViewItem item = null;
          if (node.Tag != null && node.Tag is ArrayList) {
            ArrayList nodeItems = node.Tag as ArrayList;
            if (index >= 0) {
              if (nodeItems.Count > index)
                item = nodeItems[index] as PathListViewItem;

            }
          }
          if (item != null) {
            item.State = button.State;
            item.FilePath = button.FileName;
            if (item.Tag != null) {
              (item.Tag as ArrayList)[0] = image;
              (item.Tag as ArrayList)[1] = button.Molecule;
            }

            // GetGuiName supplies the list text, and an empty result also clears the molecule's
            // name.
            item.Text = button.Molecule.GetGuiName();
            if (item.Text == null || item.Text.Length == 0) {
              button.Molecule.Name = String.Empty;
            }
            String abbreviation = String.Empty;
            // Item Tag holds [image, molecule, optional abbreviation]; a third Abbreviation entry
            // supplies the tooltip from its full name.
            if ((item.Tag as ArrayList).Count > 2 && (item.Tag as ArrayList)[2] is Abbreviation) {
              abbreviation = ((item.Tag as ArrayList)[2] as Abbreviation).FullName;
              button.FromAbbreviationFullName = true;
            }
            // For example, with no abbreviation entry, an empty superatom name and molecule name,
            // and FilePath C:\T\Rings\benzene.mol, the tooltip becomes benzene.mol.
            if (abbreviation == null || abbreviation.Length <= 0) {
              button.FromAbbreviationFullName = false;
              if (button.Molecule != null) {
                abbreviation = button.Molecule.SuperatomName;
                if (abbreviation.Length <= 0)
                  abbreviation = button.Molecule.Name;
              }
              if (abbreviation == null || abbreviation.Length <= 0) {
                // Falls back to the file name, handling both '\' and '/' separators.
                abbreviation = item.FilePath.Substring(item.FilePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
                if (abbreviation.Contains("/")) {
                  abbreviation = item.FilePath.Substring(item.FilePath.LastIndexOf("/") + 1);
                }
              }
            }
            button.ToolTipText = abbreviation;
            // In three-letter mode a pseudoatom code, such as "Ala", replaces the name as the
            // tooltip.
            if (button.Molecule.PseudoatomCode.Length > 0 && Editor.ThreeLetterMode)
              button.ToolTipText = button.Molecule.PseudoatomCode;
            // States at or above Saved show the edit-gesture hint instead of the name.
            if (button.State >= MoleculeButton.ButtonState.Saved)
              SetButtonToolTipText(button);
          }
        }
      }
    }
    /// <summary>
    /// Deletes a template: its file, its store item and its button. The node lookup stops at the
    /// first match, and the item is taken from the same index as the button on its own toolbar.
    /// </summary>
    public void DeletebuttonInStore(MoleculeButton button) {
      TreeView tree = Editor.TemplateStore.TemplateSet_TreeView;
      ResizableTemplatesToolbar t = button.ToolBar as ResizableTemplatesToolbar;
      Group g = t.FolderGroup;
      if (tree != null) {
        TreeNode node = null;
        foreach (TreeNode tNode in tree.Nodes) {
          if (tNode.Text.Equals(g.Name)) {
            node = tNode;
            break;
          }
        }
        if (node != null) {
          // Items and toolbar buttons are matched by index, as in UpdatebuttonInStore.
          int index = t.Items.IndexOf(button);

          PathListViewItem item = null;
          if (node.Tag != null && node.Tag is ArrayList) {
            ArrayList nodeItems = node.Tag as ArrayList;
            if (index >= 0) {
              if (nodeItems.Count > index)
                item = nodeItems[index] as PathListViewItem;
            }
            if (item != null) {
              // An item without a path takes the button's file name before deleting.
              if (item.FilePath == null)
                item.FilePath = button.FileName;
              if (item.FilePath != null) {
                // All steps share one try, so if File.Delete throws, the error is logged and the
                // item, the Buttons entry and the toolbar button all stay.
                try {
                  // A BrandNew button has no file yet, so only its list entry and button are
                  // removed.
                  if (button.State != MoleculeButton.ButtonState.BrandNew)
                    File.Delete(item.FilePath);
                  (node.Tag as ArrayList).Remove(item);
                  Buttons.Remove(button);
                  t.Items.Remove(button);
                }
                catch (Exception exception) {
                  Log.Error(exception);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Runs once on the host form's first Load; the saved actions and the context menu are built
    /// only in drop-down style.
    /// </summary>
    public void Draw_Load(object sender, EventArgs e) {
      if (loading) {
        if (Editor.prefs.DefaultTemplateStyle == TemplatesDisplayStyle.Classic) {
          // Replay must come before the menu is built, because ConstructContextMenu adds one entry
          // for each group already in UserFolders.
          UpdateUserFolder();
          ConstructContextMenu();
        }
        // Cleared in either style, so a later Load does nothing.
        loading = false;
      }
    }
    public void UpdateUserFolder() {
      // Any failure, including unreadable or invalid XML, is logged, and the remaining actions are
      // skipped.
      try {
        ActionList actions = null;
        XmlSerializer serializer = ActionList.GetXmlSerializer();
        String templateUpdatesPath = DrawUtil.ToolbarsPathString;
        if (templateUpdatesPath.Length > 0) {
          String path = templateUpdatesPath + CustomFileName;
          if (File.Exists(path)) {
            // FileShare.Read lets other readers open the file while it is being deserialized.
            using (Stream reader = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)) {
              lock (serializer) {
                actions = (ActionList) serializer.Deserialize(reader);
              }
            }
          }
        }
        if (actions != null) {
          // Actions are replayed in file order, so a later Remove undoes an earlier Add of the
          // same folder.
          foreach (FolderAction action in actions.Actions) {
            if (action.Action == FolderAction.FolderActionVal.Add) {
              // AddUserFolder shows a selected folder right away, so replaying can create
              // toolbars.
              AddUserFolder(action.Folder);
            }
            else if (action.Action == FolderAction.FolderActionVal.Remove) {
              // During Draw_Load the menu has not been built yet, so the menu loops in
              // RemoveUserFolder find nothing to remove.
              RemoveUserFolder(action.Folder, false);
            }
          }
        }
      }
      catch (Exception exception) {
        Log.Error(exception);
      }
    }

    /// <summary>
    /// Adds one menu entry per group, in UserFolders order, which becomes the order of the group
    /// items in the drop-down.
    /// </summary>
    private void ConstructContextMenu() {
      if (UserFolders != null) {
        foreach (Group group in UserFolders) {
          AddMenuItem(group);
        }
      }
    }
    /// <summary>
    /// In Classic style each group gets four menu items: a toggle in the main drop-down, ticked
    /// when selected, and one child under each of Remove, Rename and Export, which are then
    /// enabled. In Modern style nothing is added.
    /// </summary>
    public void AddMenuItem(Group folder) {
      if (Editor.prefs.DefaultTemplateStyle == TemplatesDisplayStyle.Classic) {
        MenuButtonItem folderButtonItem = new MenuButtonItem(folder.Name);
        // The drop-down always ends with the five fixed commands (Create, Import, Remove, Rename,
        // Export), so each group item is inserted just before them; with the five alone, Count - 5
        // is 0 and the group goes first.
        Button.Items.Insert(Button.Items.Count - 5, folderButtonItem);
        // This item is what folderItem_Click matches against its sender, and the rename, remove
        // and export handlers match groups by its text.
        folder.MenuItem = folderButtonItem;
        folderButtonItem.Activate += new EventHandler(folderItem_Click);
        if (folder.Selected)
          folderButtonItem.Checked = true;

        MenuButtonItem folderRemoveItem = new MenuButtonItem(folder.Name);
        folderRemoveItem.Activate += new EventHandler(folderItemRemove_Activate);
        RemoveMenuItem.Items.Add(folderRemoveItem);
        RemoveMenuItem.Enabled = true;

        MenuButtonItem folderRenameItem = new MenuButtonItem(folder.Name);
        folderRenameItem.Activate += new EventHandler(folderItemRename_Activate);
        RenameMenuItem.Items.Add(folderRenameItem);
        RenameMenuItem.Enabled = true;

        MenuButtonItem folderSaveItem = new MenuButtonItem(folder.Name);
        folderSaveItem.Activate += new EventHandler(folderItemExport_Activate);
        ExportMenuItem.Items.Add(folderSaveItem);
        ExportMenuItem.Enabled = true;
      }
    }
    /// <summary>
    /// Shows the toolbar named after the node, creating and filling it only when none exists yet. A
    /// null node shows nothing.
    /// </summary>
    private void DisplayFolder(TreeNode node, Group group) {
      if (node == null) {
        return;
      }
      ResizableTemplatesToolbar t = null;
      // Every element of TemplatesToolStrips is cast to ResizableTemplatesToolbar, so the
      // collection must hold only that type.
      foreach (ResizableTemplatesToolbar toolBar in editor.TemplatesToolStrips) {
        if (toolBar.Text.Equals(node.Text)) {
          t = toolBar;
          break;
        }
      }
      // A toolbar already built for this name is only shown, not refilled.
      if (t != null) {
        t.Visible = true;
        return;
      }

      t = editor.AddResizeableTemplatesToolbar(node.Text, group);
      // The "Default" toolbar gets a fixed Guid so it is identified the same way in every session.
      if (node.Text.Equals(("Default")))
        t.InvariantGuid = new Guid("EE598EB5-FA34-409d-9ED8-2C530B56C9EA");
      
      if (node.Tag != null && node.Tag is ArrayList) {
        for (int x = 0; x < (node.Tag as ArrayList).Count; x++) {
          PathListViewItem item = (node.Tag as ArrayList)[x] as PathListViewItem;
          Abbreviation abbreviation = null;
          if (item.Tag != null && item.Tag is ArrayList && (item.Tag as ArrayList).Count > 2) {
            abbreviation = (item.Tag as ArrayList)[2] as Abbreviation;
          }
          // isDefault is true for any name starting with "default" in any case, such as
          // "Default2". An image update is always requested.
          AddTemplateButton(item, handler, node.Text.ToLower().StartsWith(("default")), true, t, abbreviation);
        }
      }

      t.Visible = true;

     }


    /// <summary>
    /// Adds to TopToolBar with no abbreviation.
    /// </summary>
    internal void AddTemplateButton(PathListViewItem item, EditorTool tool, Boolean isDefault, Boolean updateImage) {
      AddTemplateButton(item, tool, isDefault, updateImage, TopToolBar, null);
    }
    /// <summary>
    /// Adds to TopToolBar with the given abbreviation.
    /// </summary>
    internal void AddTemplateButton(PathListViewItem item, EditorTool tool, Boolean isDefault, Boolean updateImage, Abbreviation abbrev) {
      AddTemplateButton(item, tool, isDefault, updateImage, TopToolBar, abbrev);
    }
    /// <summary>
    /// Builds one toolbar button from a store item whose Tag is [image, molecule, optional
    /// abbreviation], appends it to the given toolbar and records it in Buttons. A MoleculeButton
    /// gets its tool, state, molecule, image, tooltip and abbreviation. Items without an ArrayList
    /// Tag are skipped.
    /// </summary>
    internal void AddTemplateButton(PathListViewItem item, EditorTool tool, Boolean isDefault, Boolean updateImage, ResizableToolbar toolbar, Abbreviation abbreviation, Boolean isThreeLetterDisplay=false) {
      if (item.Tag != null && item.Tag is ArrayList) {
        Image image = null;
        ImageItemBase i;
        // The catch covers the whole configuration, not only creating the instance, so any
        // exception while setting up a MoleculeButton replaces it with a plain button.
        try {
          i = (ImageItemBase) Activator.CreateInstance(Type.GetType(ButtonClassName));
          if (i is MoleculeButton) {
            MoleculeButton mb = i as MoleculeButton;
            mb.GenericTool = tool;
            mb.State = item.State;
            // Index 1 holds the molecule and index 0 the image, the layout that
            // AddNewButtonToTemplateStore builds.
            Molecule m = (Molecule) (item.Tag as ArrayList)[1];
            Sgroup a = m.GetMainAbbrev();
            Abbreviation ab = (item.Tag as ArrayList).Count > 2 ? (item.Tag as ArrayList)[2] as Abbreviation : null;
            // Sequence abbreviations skip the file-based image and use a text bitmap of the letter
            // name.
            if (updateImage && !(a != null && a.IsSequenceAbbreviation())) {
              if (m == null)
                mb.FileName = item.FilePath;
              else {
                if (item.FilePath != null) {
                  // FileNameOnly is set only when the path exists on disk as a file or a
                  // directory.
                  if (File.Exists(item.FilePath) || Directory.Exists(item.FilePath))
                    mb.FileNameOnly = item.FilePath;
                }
                mb.Molecule = m;
              }
              // A display name longer than one character is drawn as a text bitmap. Otherwise
              // image keeps the button's own picture, so the stored image at index 0 is not
              // applied below.
              if (ab != null && ab.DisplayName.Length > 1) {
                mb.Image = mb.CreateBitmapImage(ab.DisplayName);
              }
              else
                image = mb.Image;
            }
            else {
              mb.Molecule = (Molecule) (item.Tag as ArrayList)[1];
              // Three-letter display always draws DisplayName. Otherwise the one-letter name is
              // drawn only when it is longer than one character, and a single letter keeps the
              // default image.
              if (ab != null && (ab.OneLetterDisplayName.Length > 1 | isThreeLetterDisplay))
              {
                if (isThreeLetterDisplay)
                {
                  mb.Image = mb.CreateBitmapImage(ab.DisplayName);
                }
                else
                {
                  mb.Image = mb.CreateBitmapImage(ab.OneLetterDisplayName);
                }
                
                }
              if (item.FilePath != null) {
                mb.FileNameOnly = item.FilePath;
              }
            }
            // The tooltip name is chosen in this order: the Abbreviation's full name (which also
            // renames the molecule), then an AbbrevElement's full name, then the GUI name, then
            // the file name.
            String templateName = String.Empty;
            if ((item.Tag as ArrayList).Count > 2 && (item.Tag as ArrayList)[2] is Abbreviation) {
              templateName = ((item.Tag as ArrayList)[2] as Abbreviation).FullName;
              mb.FromAbbreviationFullName = true;
              Molecule tm = mb.Molecule;
              if (tm != null)
                tm.Name = templateName;
            }
            if ((item.Tag as ArrayList).Count > 2 && (item.Tag as ArrayList)[2] is AbbrevElement)
            {
              mb.Tag = (item.Tag as ArrayList)[2] as AbbrevElement;
              templateName = ((item.Tag as ArrayList)[2] as AbbrevElement).FullName;
            }
            if (templateName == null || templateName.Length == 0) {
              mb.FromAbbreviationFullName = false;
              Molecule tm = mb.Molecule;
              if (tm != null)
                templateName = tm.GetGuiName();
              if (templateName == null || templateName.Length <= 0) {
                if (item.FilePath != null) {
                  templateName = item.FilePath.Substring(item.FilePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
                  if (templateName.Contains("/")) {
                    templateName = item.FilePath.Substring(item.FilePath.LastIndexOf("/") + 1);
                  }
                }
              }
            }
            // item.Text is used only when every source left templateName null; an empty string is
            // still set as the tooltip.
            if (templateName == null && item.Text != null) {
              mb.ToolTipText = item.Text;
            }
            else {
              mb.ToolTipText = templateName;
            }
            if (mb.State >= MoleculeButton.ButtonState.Saved)
              SetButtonToolTipText(mb);
            

            if (abbreviation != null)
              mb.Abbrev = abbreviation;
          }
        }
        catch {
          // If the button class cannot be created, a plain SandBar button is used.
          i = new SandBarSingleButton();
        }

        // The stored image at index 0 is used only when nothing above chose one.
        if (image == null && (item.Tag as ArrayList)[0] is Image) {
          MoleculeButton mb = i as MoleculeButton;
          image = (Image) (item.Tag as ArrayList)[0];
          // Molecules with a pseudoatom code keep the button's own image rather than the stored
          // one.
          if(mb != null && mb.Molecule.PseudoatomCode != null && mb.Molecule.PseudoatomCode.Length>0)
            image = mb.Image;
        }
        if (image != null)
          i.Image = image;
        if (toolbar != null) {
          // Inserting at Count appends the button, which keeps toolbar positions equal to item
          // indices in the node's list.
          toolbar.Items.Insert(toolbar.Items.Count, i);
          if (!(toolbar is CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip))
          Buttons.Add(i);
        }
      }
    }

    /// <summary>
    /// Picks one of two fixed hint texts according to the editor's gesture preference for opening
    /// the template editor.
    /// </summary>
    private void SetButtonToolTipText(MoleculeButton mb) {
      if (editor.prefs.TemplateEditorInvokingGesture == TemplateEditorInvokingGestures.DoubleClick)
        mb.ToolTipText = MoleculeButton.DOUBLECLICK;
      else
        mb.ToolTipText = MoleculeButton.RIGHTCLICK;
    }

    protected void DisableLastFiveInGroupContextMenu() {
      ToggleLastFiveInGroupContextMenu(false);
    }

    protected void EnableLastFiveInGroupContextMenu() {
      ToggleLastFiveInGroupContextMenu(true);
    }
    /// <summary>
    /// For example, with seven items (two groups plus the five commands), indices 2 through 6 are
    /// toggled. With only the five commands, Count is below six and nothing changes.
    /// </summary>
    protected void ToggleLastFiveInGroupContextMenu(Boolean enabled) {
      if (Button.Items != null && Button.Items.Count >= 6) {
        // Only the trailing five items are touched, which are the fixed commands added by
        // CreateGroupContextMenu; the Count >= 6 test means at least one group item sits before
        // them.
        for (Int32 i = Button.Items.Count - 5; i < Button.Items.Count; i++) {
          Button.Items[i].Enabled = enabled;
        }
      }
    }

    /// <summary>
    /// Creates the group context menu for the widget.
    /// </summary>
    /// <returns>The created context menu.</returns>
    private ResizeableDropDownMenuItem CreateGroupContextMenu() {
      // Create and Import share menuItem_Click and are told apart by their text. The Remove,
      // Rename and Export parents get no handler; only the children that AddMenuItem adds do.
      ResizeableDropDownMenuItem contextMenu = new ResizeableDropDownMenuItem();

      MenuButtonItem create = new MenuButtonItem(CREATE);
      // BeginGroup marks Create as the start of a group, which sets the five commands apart from
      // the group items inserted before it.
      create.BeginGroup = true;
      create.Activate += new EventHandler(menuItem_Click);

      MenuButtonItem import = new MenuButtonItem(IMPORT);
      import.Activate += new EventHandler(menuItem_Click);

      RemoveMenuItem = new MenuButtonItem(REMOVE);
      RenameMenuItem = new MenuButtonItem(RENAME);
      ExportMenuItem = new MenuButtonItem(SAVE);


      // This order forms the fixed tail that AddMenuItem and ToggleLastFiveInGroupContextMenu
      // count on.
      contextMenu.Items.AddRange(new ToolbarItemBase[] {
          create
          , import
          ,RemoveMenuItem, RenameMenuItem, ExportMenuItem}
      );

      return contextMenu;
    }

    /// <summary>
    /// Makes an empty toolbar folder under the toolbars path and returns its group, or null when
    /// that path is empty. An illegal name throws. An existing folder is reused unless update is
    /// set.
    /// </summary>
    public Group CreateBlankGroup(String groupName, Boolean selected, Boolean update) {

      if (!DrawUtil.IsLegalDirectoryName(groupName))
        throw new Exception(ResourceFormatter.GetString("Illegal_Characters") + ": " + groupName);
      String s = DrawUtil.ToolbarsPathString;
      if (s.Length > 0) {
        String newPath = Path.Combine(s, groupName);
        if (Directory.Exists(newPath) & !update) {
          return new Group(groupName, newPath, selected, false);
        }
        // if the directory does exist, and we're meant to update it,
        // let's first delete the old one.
        else if (Directory.Exists(newPath) & update) {
          DirectoryInfo folderInfo;
          try {
            folderInfo = new DirectoryInfo(newPath);
            // Delete(true) removes the folder together with every template file in it.
            // menuItem_Click passes update as true, so a blank toolbar whose folder already exists
            // starts empty; if the delete fails, it is logged and CreateDirectory then leaves the
            // existing folder as it is.
            folderInfo.Delete(true);
          }
          catch (Exception exception) {
            Log.Error(exception);
          }
        }

        // create the new directory
        Directory.CreateDirectory(newPath);
        // we need to make sure that the folder is written
        int attr = (int) File.GetAttributes(newPath);
        // Bit 0x1 is FileAttributes.ReadOnly; masking it off leaves the new directory writable so
        // templates can be saved into it.
        attr = attr & ~0x1;
        File.SetAttributes(newPath, (FileAttributes) attr);

        return new Group(groupName, newPath, selected, false);
      }
      return null;
    }

    protected Boolean CanReadFormat(String filename) {
      Boolean minimumProp = false;
      // Names of four characters or fewer are rejected, since the shortest accepted form is one
      // character plus ".mol", ".rxn", ".smi" or ".skc".
      if (filename != null && (filename.Length > 4)) {
        // The last dot in the whole path is used, so "C:\my.dir\file" yields ".dir\file" and is
        // rejected.
        Int32 index = filename.LastIndexOf('.');
        if (index >= 0) {
          // The extension test is case-insensitive: "A.MOL" passes.
          String extension = filename.Substring(index).ToLower();
          // ".iupac" is also accepted; "a.iupac" passes the length test at seven characters.
          minimumProp = extension.Equals(".mol") || extension.Equals(".rxn") || extension.Equals(".smi") || extension.Equals(".iupac") || extension.Equals(".skc");
        }

      }
      return minimumProp;
    }

    /// <summary>
    /// Copies the readable structure files of a source folder into a folder named groupName under
    /// the toolbars path and returns the new group. It returns null when the toolbars path is
    /// empty, the source folder is missing or a folder step fails. An illegal name throws.
    /// </summary>
    public Group CreateGroupAndCopy(String groupName, String path, Boolean selected, Boolean sequence, Boolean update) {

      if (!DrawUtil.IsLegalDirectoryName(groupName))
        throw new Exception(ResourceFormatter.GetString("Illegal_Characters") + ": " + groupName);

      String fileName2 = String.Empty;
      if (!String.IsNullOrEmpty(path)) {

        // Takes the last path segment, e.g. "C:\T\Rings" gives "Rings".
        fileName2 = path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
      }
      String s = DrawUtil.ToolbarsPathString;
      if (s.Length > 0) {
        String newPath = Path.Combine(s, groupName);

        // The source path goes through DrawUtil.MapDirectory before the existence test, so the
        // test applies to the mapped path.
        path = DrawUtil.MapDirectory(path);
        // A missing source folder yields null, and callers then pass null to AddUserFolder.
        if (!Directory.Exists(path))
          return null;
        try {
          Boolean sameFolder = false;
          Boolean newPathExists = Directory.Exists(newPath);
          DirectoryInfo folderInfo = newPathExists ? new DirectoryInfo(newPath) : null;
          DirectoryInfo folder2Info = new DirectoryInfo(path);
          if (newPathExists) {
            String newFolderPath = folderInfo.FullName.ToUpper();
            String folderPath = folder2Info.FullName.ToUpper();
            // Paths are compared upper-cased because Windows paths are case-insensitive; when the
            // source is the target folder itself, nothing is deleted or copied.
            sameFolder = folderPath.CompareTo(newFolderPath) == 0;
          }
          // An existing target is reused as is unless an update is asked for, so a second import
          // under the same name does not overwrite it.
          if (newPathExists && !update) {
            return new Group(groupName, newPath, selected, sequence);
          }
            // if the directory doesn't exist or they are not equal and we're meant to update it,
            // let's first delete the old one.
          else if (!sameFolder) {
            // With update set, the old folder and its contents are deleted before copying; a
            // failed delete is logged and the copy still goes ahead over what remains.
            if (newPathExists & update) {
              try {
                DirectoryInfo folderInfo1 = new DirectoryInfo(newPath);
                folderInfo1.Delete(true);
              }
              catch (Exception exception) {
                Log.Error(exception);
              }
            }
            Directory.CreateDirectory(newPath);

            // we need to make sure that the folder is written
            Int32 attr = (Int32) File.GetAttributes(newPath);
            // Clears FileAttributes.ReadOnly (0x1) on the directory just created or reused.
            attr = attr & ~0x1;
            File.SetAttributes(newPath, (FileAttributes) attr);
          }
          // Directory.GetFiles lists only the top-level files, so subfolders of the source are not
          // copied.
          String[] files = Directory.GetFiles(path);
          if (!sameFolder) {
            foreach (String filePath in files) {
              if (CanReadFormat(filePath)) {
                FileInfo fileInfo = new FileInfo(filePath);
                // The doubled slash after the folder is accepted by Windows path parsing, so the
                // file lands directly inside newPath.
                String copiedFileName = newPath + @"//";
                copiedFileName += fileInfo.Name;

                try {
                  // Overwriting is on, so files left behind by a failed delete are replaced by
                  // source files with the same name. Each failed copy is logged and the remaining
                  // files are still copied.
                  File.Copy(fileInfo.FullName, copiedFileName, true);
                  // Copies for a sequence group keep any read-only flag from the source; other
                  // copies have it cleared so they can be edited.
                  if (!sequence) {
                    Int32 attr = (Int32) File.GetAttributes(copiedFileName);
                    attr = attr & ~0x1;
                    File.SetAttributes(copiedFileName, (FileAttributes) attr);
                  }
                }
                catch (Exception exception) {
                  Log.Error(exception);
                }

              }
            }
          }
        }
        catch (Exception) {
          // A failure outside the per-file copy, such as in CreateDirectory or GetFiles, makes the
          // whole call return null without logging.
          return null;
        }
        return new Group(groupName, newPath, selected, sequence);
      }
      return null;
    }

    public void RemoveTemplateButtons() {
      Console.WriteLine("Fix me");
      // Widening and restoring the editor by one pixel forces a relayout.
      editor.Width = editor.Width + 1;
      editor.Width = editor.Width - 1;
    }

    public void RestoreTemplateButtons() {
      Console.WriteLine("Fix me");
    }

    /// <summary>
    /// The group whose MenuItem is the sender is toggled: shown when its item is unticked and
    /// hidden when ticked. DisplayFolder and HideFolder update the tick mark themselves.
    /// </summary>
    private void folderItem_Click(object sender, EventArgs e) {
      foreach (Group group in UserFolders) {
        if (sender == group.MenuItem) {
          if (!group.MenuItem.Checked) {
            DisplayFolder(group);
          }
          else {
            HideFolder(group);
          }
          if (!needsSaving)
            needsSaving = true;
        }
      }
    }
    /// <summary>
    /// Copies a group's structure files into a folder the user picks. The group is found by
    /// comparing the clicked child's text with each group's menu item text.
    /// </summary>
    private void folderItemExport_Activate(Object sender, EventArgs e) {
      MenuItemBase item = sender as MenuItemBase;
      Group g = null;
      foreach (Group folder in UserFolders) {
        if (item.Text == folder.MenuItem.Text) {
          g = folder;
          break;
        }
      }
      if (g != null) {
        // Groups with items in state Saved or later get a warning first, and Cancel stops the
        // export.
        if (HasChangedTemplate(g) && MessageBox.Show(Editor.Integrator as Form, ResourceFormatter.GetString("SaveFile_TemplGroup3"), "Save Template Toolbar",
          MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
          return;
        // The dialog is created once and reused; its start folder is reset to the personal
        // templates path on every export.
        if (SaveFolderDialog == null)
          SaveFolderDialog  = new FolderBrowserDialog();
        SaveFolderDialog.Description = ResourceFormatter.GetString("SaveFolder_TempGroup1");
        SaveFolderDialog.SelectedPath = DrawUtil.PersonalTemplatesPathString;
        if (SaveFolderDialog.ShowDialog() == DialogResult.OK) {
          String sourcePath = SaveFolderDialog.SelectedPath;
          // Choosing the group's own folder does nothing. The comparison is exact, so a path that
          // differs only in case or by a trailing separator is treated as different.
          if (!sourcePath.Equals(g.Path)) {
            try {
              DirectoryInfo folder2Info = new DirectoryInfo(g.Path);
              if (folder2Info != null && folder2Info.Exists) {
                foreach (FileInfo file in folder2Info.GetFiles()) {
                  String path = file.FullName;
                  if (DrawUtil.IsStructureFile(path)) {
                    String newFilePath = Path.Combine(sourcePath, path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1));
                    // File.Copy without overwrite throws when the target already exists. The catch
                    // then reports Export Failed, and files copied before the failure stay in the
                    // target folder.
                    File.Copy(path, newFilePath);
                    Int32 attr = (Int32) File.GetAttributes(newFilePath);
                    attr = attr & ~0x1;
                    File.SetAttributes(newFilePath, (FileAttributes) attr);
                  }
                }
              }
              MessageBox.Show(Editor.Integrator as Form, ResourceFormatter.GetString("Export_Complete", new Object[] { g.Name, sourcePath }), "Export Completed", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception exception) {
              MessageBox.Show(Editor.Integrator as Form, exception.Message, "Export Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
          }
        }
      }
    }

    /// <summary>
    /// Loads and shows the templates of the group whose name matches exactly, through
    /// DisplayFolderDynamic. Any exception is logged.
    /// </summary>
    public void LoadTemplatesOnDemand(string templateGrpName) {
      if (string.IsNullOrEmpty(templateGrpName)) return;
      try {
       foreach (Group group in UserFolders) {
          if (group.Name == templateGrpName) {
              DisplayFolderDynamic(group);
            }
            if (!needsSaving)
              needsSaving = true;
          }
      } catch (Exception exception) {
        Log.Error(exception);
      }
    }

    private Boolean DisplayFolderDynamic(Group group) {
      // A group whose toolbar already has items is only marked selected.
      if (group != null && group.Toolbar != null && group.Toolbar.Items != null && group.Toolbar.Items.Count > 0) {
        // Template group is previously loaded nothing to do
        group.Selected = true;
        return true;
      }
      // Otherwise the node is filled through AddToTemplateStore and buttons are added to the
      // existing toolbar of the same name.
      TreeNode treeNode = AddToTemplateStore(group);
      DisplayFolderDynamic(treeNode, group);
      if (group.MenuItem != null) {
        group.MenuItem.Checked = true;
      }
      group.Selected = true;
      return true;
    }

    /// <summary>
    /// Unlike DisplayFolder, this never creates a toolbar: one whose Text equals the node text must
    /// already be in TemplatesToolStrips, because t is used at the end. It does not check for
    /// existing buttons either, relying on the count test in its caller to avoid adding them twice.
    /// </summary>
    private void DisplayFolderDynamic(TreeNode node, Group group) {
      if (node == null) {
        return;
      }
      ResizableTemplatesToolbar t = null;
      foreach (ResizableTemplatesToolbar toolBar in editor.TemplatesToolStrips) {
        if (toolBar.Text.Equals(node.Text)) {
          t = toolBar;
          break;
        }
      }
      if (node.Tag != null && node.Tag is ArrayList) {
        for (int x = 0; x < (node.Tag as ArrayList).Count; x++) {
          PathListViewItem item = (node.Tag as ArrayList)[x] as PathListViewItem;
          Abbreviation abbreviation = null;
          if (item.Tag != null && item.Tag is ArrayList && (item.Tag as ArrayList).Count > 2) {
            abbreviation = (item.Tag as ArrayList)[2] as Abbreviation;
          }
          AddTemplateButton(item, handler, node.Text.ToLower().StartsWith(("default")), true, t, abbreviation);
        }
      }

      t.Visible = true;
    }

    private void folderItemRename_Activate(Object sender, EventArgs e) {
      MenuItemBase item = sender as MenuItemBase;
      TextDialog dialog = new TextDialog(Editor.Integrator as Form, "Rename Template Toolbar");
      dialog.TextValue = item.Text;
      dialog.LabelText = "Enter a new name for the template toolbar.";
      DialogResult result = dialog.ShowDialog();
      // The dialog is shown again until the name is non-empty and unused, or the user cancels; an
      // empty name re-prompts without a message.
      while (result == DialogResult.OK) {
        if (dialog.TextValue.Length > 0 && IsValidGroupName(dialog.TextValue))
          break;
        if (dialog.TextValue.Length > 0)
          MessageBox.Show(Editor.Integrator as Form, ResourceFormatter.GetString("ToolbarName_Exists"), "Template Toolbar Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        result = dialog.ShowDialog();
      }
      if (result == DialogResult.OK) {
        // current keeps the old name for finding the tree node and submenu items once group.Name
        // has changed. Only names and texts change; the group's Path, and with it its folder on
        // disk, keeps the old name.
        String current = item.Text;
        foreach (Group group in UserFolders) {
          // Groups are matched by menu text, so the rename relies on group names being unique in
          // UserFolders.
          if (item.Text == group.MenuItem.Text) {
            group.Name = dialog.TextValue;
            group.MenuItem.Text = dialog.TextValue;
            TreeView tree = Editor.TemplateStore.TemplateSet_TreeView;
            if (tree != null) {
              foreach (TreeNode node in tree.Nodes) {
                if (node.Text.Equals(current)) {
                  node.Text = group.Name;
                }
              }
            }
            if (!needsSaving) {
              needsSaving = true;
            }
            foreach (ToolbarItemBase t in RemoveMenuItem.Items) {
              if (t.Text != null && t.Text.Equals(current)) {
                t.Text = group.Name;
                break;
              }
            }         
            foreach (ToolbarItemBase t in RenameMenuItem.Items) {
              if (t.Text != null && t.Text.Equals(current)) {
                t.Text = group.Name;
                break;
              }
            }
            foreach (ToolbarItemBase t in ExportMenuItem.Items) {
              if (t.Text != null && t.Text.Equals(current)) {
                t.Text = group.Name;
                break;
              }
            }

            break;
          }
        }
      }
    }

    /// <summary>
    /// After a Yes, the group's tree node is removed first and then its menu entries and toolbar
    /// through RemoveUserFolder.
    /// </summary>
    private void folderItemRemove_Activate(Object sender, EventArgs e) {
      MenuItemBase item = sender as MenuItemBase;
      DialogResult result = MessageBox.Show(Editor.Integrator as Form, ResourceFormatter.GetString("Remove_Toolbar_Warn"), "Remove Template Toolbar",
            MessageBoxButtons.YesNo, MessageBoxIcon.Question);
      if (result == DialogResult.Yes) {
        foreach (Group group in UserFolders) {
          if (item.Text == group.MenuItem.Text) {
            RemoveFromTemplateStore(group);
            RemoveUserFolder(group, true);
            if (!needsSaving) {
              needsSaving = true;
            }
            break;
          }
        }
      }

    }

    /// <summary>
    /// A click has been detected -- can either be to create a new group or to import a new group.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void menuItem_Click(Object sender, EventArgs e) {
      // Handles the Create and Import commands. Each prompts for an unused name, builds the group
      // with update set, adds it to UserFolders and the menu, and marks the list for saving. Any
      // exception is shown in a message box and logged.
      try {
        if (sender is MenuItemBase) {
        MenuItemBase item = sender as MenuItemBase;
        if (item.Text.Equals(CREATE)) {
          TextDialog dialog = new TextDialog(Editor.Integrator as Form, "Name Template Toolbar");
          dialog.TextValue = String.Empty;
          DialogResult result = DialogResult.OK;
          // The loop starts with result OK and an empty name so the first pass falls straight
          // through to showing the dialog.
          while (result == DialogResult.OK) {
            if (dialog.TextValue.Length > 0 && IsValidGroupName(dialog.TextValue))
              break;
            if (dialog.TextValue.Length > 0)
              MessageBox.Show(Editor.Integrator as Form, ResourceFormatter.GetString("ToolbarName_Exists"), "Template Toolbar Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            result = dialog.ShowDialog();
          }
          if (result == DialogResult.OK) {
            String name = dialog.TextValue;
            // An illegal name throws here and reaches the catch at the end, because the name loop
            // above checks only for clashes. With selected set, AddUserFolder shows the new
            // toolbar at once.
            Group group = CreateBlankGroup(name, true, true);
            if (AddUserFolder(group))
              AddMenuItem(group);
            else// duplicate group name
              UserFolders.Remove(group);
            if (!needsSaving) {
              needsSaving = true;
            }
          }
        }
        else if (item.Text.Equals(IMPORT)) {
          if (OpenFolderDialog == null)
            OpenFolderDialog = new FolderBrowserDialog();
          OpenFolderDialog.Description = ResourceFormatter.GetString("OpenFile_TemplGroup3");
          OpenFolderDialog.SelectedPath = DrawUtil.PersonalTemplatesPathString;
          DialogResult result = OpenFolderDialog.ShowDialog();
          if (result == DialogResult.OK) {
            String selectedFolder = OpenFolderDialog.SelectedPath;
            // The folder's last segment is the suggested name; for example, C:\Data\Rings suggests
            // "Rings".
            String defaultName = selectedFolder.Substring(selectedFolder.LastIndexOf(Path.DirectorySeparatorChar) + 1);

            TextDialog dialog = new TextDialog(Editor.Integrator as Form, "Name Template Toolbar");
            dialog.TextValue = String.Empty;
            // The first pass shows no warning because the dialog has not been shown yet; the
            // empty-name warning appears only after the user confirms an empty name.
            Boolean firstPass = true;
            while (result == DialogResult.OK) {
              if ((dialog.TextValue.Length > 0) && IsValidGroupName(dialog.TextValue))
                break;
              if (dialog.TextValue.Length > 0)
                MessageBox.Show(Editor.Integrator as Form, ResourceFormatter.GetString("ToolbarName_Exists"), "Template Toolbar Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
              else {
                if (!firstPass)
                  MessageBox.Show(Editor.Integrator as Form, ResourceFormatter.GetString("ToolbarName_Empty"), "Template Toolbar Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
              }
              firstPass = false;
              // From the second pass on the dialog is reset to the folder's own name, so each
              // retry starts from that default.
              dialog.TextValue = defaultName;
              result = dialog.ShowDialog();
            }
            if (result == DialogResult.OK) {
              defaultName = dialog.TextValue;
              // Import replaces any existing toolbar folder with this name, as update is true.
              Group group = CreateGroupAndCopy(dialog.TextValue, selectedFolder, true, false, true);
              if (AddUserFolder(group))
                AddMenuItem(group);
              else // duplicate group name
                UserFolders.Remove(group);
              if (!needsSaving) {
                needsSaving = true;
              }
            }
          }
        }
        }
      }
      catch (Exception ex) {
        MessageBox.Show(ResourceFormatter.GetString("Operation_Failed") + ": " + ex.Message, "Error");
        Log.Error(ex, "Template group operation failed");
      }
    }


    /// <summary>
    /// True when the root node named after the folder (the last match) has any item in state Saved
    /// or later. Every entry in the list must be a PathListViewItem, or reading State fails.
    /// </summary>
    public Boolean HasChangedTemplate(Folder folder) {
      TreeView tree = Editor.TemplateStore.TemplateSet_TreeView;
      if (tree != null) {
        TreeNode node = null;
        foreach (TreeNode tNode in tree.Nodes) {
          if (tNode.Text.Equals(folder.Name)) {
            node = tNode;
          }
        }
        if (node != null) {
          if(node.Tag != null && node.Tag is ArrayList) {
            foreach(Object o in (node.Tag as ArrayList)) {
              if((o as PathListViewItem).State >= MoleculeButton.ButtonState.Saved){
                return true;
              }
            }
          }
        }
      }
      return false;
    }
    /// <summary>
    /// Same test as the Folder overload, but on a node SaveFolder already holds.
    /// </summary>
    private Boolean HasChangedTemplate(TreeNode node) {
      if(node.Tag != null && node.Tag is ArrayList) {
        foreach(Object o in (node.Tag as ArrayList)) {
          if((o as PathListViewItem).State >= MoleculeButton.ButtonState.Saved){
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// True when no group in UserFolders has the name. Every naming dialog here relies on it to
    /// reject clashes.
    /// </summary>
    private Boolean IsValidGroupName(String groupName) {
      foreach (Group group in UserFolders) {
        // Names are compared case-insensitively, so "rings" clashes with an existing "Rings".
        if (String.Compare(group.Name, groupName, true) == 0)
          return false;
      }
      return true;
    }

    public void toolbar_DragEnterOrOver(Object sender, DragEventArgs e) {
      KeyState k = new KeyState(e.KeyState);

      ResizableTemplatesToolbar item = sender as ResizableTemplatesToolbar;
      // Shift disables dropping, and toolbars built from a MolTypeGroup never accept drops.
      if (k.Shift || (item != null && item.FolderGroup is MolTypeGroup)) {
        e.Effect = DragDropEffects.None;
        return;
      }
      // The checks run in order and the first match wins: a tree node, a folder, a molecule, a
      // structure file or a list item each allow Copy, and anything else gets None.
      if (e.Data.GetDataPresent(typeof(PathTreeNode))) {
        e.Effect = DragDropEffects.Copy;
        return;
      }
      if (IsFolderDrop(e)) {
        e.Effect = DragDropEffects.Copy;
        return;
      }
      if (e.Data.GetDataPresent(typeof(Molecule))) {
        e.Effect = DragDropEffects.Copy;
        return;
      }
      if (DrawUtil.IsStructureEvent(e) || e.Data.GetDataPresent(typeof(PathListViewItem))) {
        e.Effect = DragDropEffects.Copy;
        return;
      }

      e.Effect = DragDropEffects.None;
    }

    private Boolean IsFolderDrop(DragEventArgs e) {
      if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
        String[] fileNames = e.Data.GetData(DataFormats.FileDrop) as String[];
        if(fileNames.Length == 0)
          return false;
        // Only the first dropped path is checked; a folder there makes the whole drop a folder
        // drop.
        if (Directory.Exists(fileNames[0]))
          return true;
      }
      return false;
    }

    private void DropFolder(String text, String path) {
      DropFolder(text, path, false);
    }
    /// <summary>
    /// Prompts for a toolbar name, copies the folder under it with update set, and adds the group
    /// and its menu entries.
    /// </summary>
    private void DropFolder(String text, String path, Boolean delete) {
      TextDialog dialog = new TextDialog(Editor.Integrator as Form, "Name Template Toolbar");
      dialog.TextValue = text;

      DialogResult result = dialog.ShowDialog();
      while (result == DialogResult.OK) {
        // Unlike the Create and Import dialogs, this loop also checks for legal directory
        // characters. That matters because CreateGroupAndCopy throws on an illegal name and this
        // method has no catch.
        if ((dialog.TextValue.Length > 0) && IsValidGroupName(dialog.TextValue) && DrawUtil.IsLegalDirectoryName(dialog.TextValue))
          break;
        if (!IsValidGroupName(dialog.TextValue))
          MessageBox.Show(Editor.Integrator as Form, ResourceFormatter.GetString("ToolbarName_Exists"), "Template Toolbar Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        else if (!DrawUtil.IsLegalDirectoryName(dialog.TextValue))
          MessageBox.Show(Editor.Integrator as Form, ResourceFormatter.GetString("Illegal_Characters"), "Template Toolbar Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        result = dialog.ShowDialog();
      }
      if (result == DialogResult.OK) {
        Group group = CreateGroupAndCopy(dialog.TextValue, path, true, false, true);
        if (AddUserFolder(group))
          AddMenuItem(group);
        else // duplicate group name
          UserFolders.Remove(group);
        if (!needsSaving) {
          needsSaving = true;
        }
      }
    }

    /// <summary>
    /// Treats the tree node as a folder drop, naming the new toolbar after the node.
    /// </summary>
    public void AddToToolbar(PathTreeNode node) {
      DropFolder(node.Text, node.FilePath);
    }

    public void AddToToolbar(ListViewItem item) {
      Molecule m = (item.Tag as ArrayList)[1] as Molecule;
      AddMoleculeButton(m.Copy, null);
    }

    /// <summary>
    /// MolTypeGroup toolbars ignore drops. Folder drops create a new toolbar; list items, molecules
    /// and structure files add buttons, but only when FindDropTargetScreen finds no target at the
    /// drop's screen point.
    /// </summary>
    public void toolbar_DragDrop(Object sender, DragEventArgs e) {
      ResizableTemplatesToolbar item = sender as ResizableTemplatesToolbar;
      if (item.FolderGroup is MolTypeGroup)
        return;

      if (e.Data.GetDataPresent(typeof(PathTreeNode))) {
        PathTreeNode node = (PathTreeNode) e.Data.GetData(typeof(PathTreeNode));
        if (node != null) {
          DropFolder(node.Text, node.FilePath);
          return;
        }
      }
      else if (DrawUtil.IsFolder(e)) {
        String[] multiFiles = e.Data.GetData(DataFormats.FileDrop) as String[];
        if(multiFiles.Length == 0)
          return;

        String file = multiFiles[0];
        if (Directory.Exists(file)) {
          DirectoryInfo info = new DirectoryInfo(file);
          DropFolder(info.Name, file);
          return;
        }
      }
      else if (e.Data.GetDataPresent(typeof(PathListViewItem)) && item.FindDropTargetScreen(e.X, e.Y) == null) {
        Molecule m = (((PathListViewItem) e.Data.GetData(typeof(PathListViewItem))).Tag as ArrayList)[1] as Molecule;
        AddMoleculeButton(m.Copy, item);
        return;
      }
      else if (e.Data.GetDataPresent(typeof(Molecule)) && item.FindDropTargetScreen(e.X, e.Y) == null) {
        Molecule m = e.Data.GetData(typeof(Molecule)) as Molecule;
        // A dropped molecule is used as is, unlike the list item above, which is copied first.
        m.SetAbbrevName();
        AddMoleculeButton(m, item);
        return;
      }
      else if (DrawUtil.IsStructureFile(e) && item.FindDropTargetScreen(e.X, e.Y) == null) {
        String[] multiFiles = e.Data.GetData(DataFormats.FileDrop) as String[];
        // Each dropped path that is a structure file is read through the editor's MolIO and added
        // as its own button, in drop order.
        foreach (String file in multiFiles) {
          if (DrawUtil.IsStructureFile(file)) {
            Molecule m = Editor.MolIO.ReadMolecule(file);
            AddMoleculeButton(m, item);
          }
        }
      }
    }

    /// <summary>
    /// Appends a new template button for a molecule to a templates toolbar, registers a BrandNew
    /// store item for it, and makes the handler the editor's active tool with this molecule as its
    /// template. handler must be a ConfigTemplateTool.
    /// </summary>
    internal MoleculeButton AddMoleculeButton(Molecule molecule, ResizableTemplatesToolbar theToolBar) {
      Group currentGroup = theToolBar.FolderGroup;
      if (currentGroup == null && theToolBar is CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip) {
        currentGroup = (theToolBar as CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip).Group;
      }
      (handler as ConfigTemplateTool).RemoveAttachmentPoints(molecule);

      if (currentGroup != null && currentGroup.Sequence)
        UpdateMolecule(molecule, currentGroup.Sequence);

      MoleculeButton toolStripButton = new MoleculeButton(true);
      // On an AbbreviationToolStrip whose group has an abbreviation list, the button starts as
      // Saved and keeps its own tooltip rather than the gesture hint.
      if (theToolBar is CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip && (theToolBar as CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip).Group.abbrevList != null) {
        toolStripButton.State = MoleculeButton.ButtonState.Saved;
      }
      toolStripButton.GenericTool = handler;

      if (!(theToolBar is CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip) || (theToolBar as CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip).Group.abbrevList == null) {
        SetButtonToolTipText(toolStripButton);
      }
      // The button starts with the group's folder, and its resulting FileName is copied to the
      // store item below.
      toolStripButton.FileNameOnly = currentGroup.Path;
      toolStripButton.Molecule = molecule;
      // An AbbreviationToolStrip that ends with a PanelItem keeps it last; the new button goes
      // just before it.
      if (theToolBar is CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip  && theToolBar.Items[theToolBar.Items.Count-1] is CALSARIX.Draw.Modules.Editor.Dialogs.PanelItem) {
        theToolBar.Items.Insert(theToolBar.Items.Count - 1, toolStripButton);
      }
      else {
        theToolBar.Items.Insert(theToolBar.Items.Count, toolStripButton);
      }
      if (!(theToolBar is CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip))
        Buttons.Add(toolStripButton);
      handler.Button = toolStripButton;
      (handler as ConfigTemplateTool).Template = toolStripButton.Molecule;
      (handler as ConfigTemplateTool).TemplateMolecule = toolStripButton.Molecule;
      // The image passed is this selector's Image field, not one taken from the button.
      PathListViewItem item = AddNewButtonToTemplateStore(molecule, image, String.Empty, currentGroup);
      item.FilePath = toolStripButton.FileName;
      editor.GenericTool = handler;
      if (theToolBar is CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip) {
        item.State = MoleculeButton.ButtonState.Saved;
      }
      // Sequence groups need unique template names; on a clash the new template's editor opens for
      // renaming.
      if(currentGroup.Sequence) {
        String name = molecule.GetGuiName();
        Molecule mol = Editor.TemplateStore.FindTemplateInToolbar(name, currentGroup.Name, true, false);
        if (mol == null)
          mol = Editor.TemplateStore.FindTemplateInToolbar(name, currentGroup.Name, true, true);
        if (mol != null && mol != molecule) {
          MessageBox.Show(Editor.Integrator as Form, "There is already a template with the same name. Please rename the new template.",
            "Rename Template", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          toolStripButton.EditTemplate(null, true);
        }
      }

      return toolStripButton;
    }
    /// <summary>
    /// For sequence groups, grows the main abbreviation to cover atoms bonded outside it and
    /// collapses expanded leaving-group superatoms. Other groups are unchanged.
    /// </summary>
    private void UpdateMolecule(Molecule mol, Boolean isSequence) {
      if (isSequence) {
        Sgroup abbreviation = mol.GetMainAbbrev();
        if (abbreviation != null) {
          ArrayList childAtomsList = null;
          ArrayList childAtoms = abbreviation.Atoms;
          if (childAtoms != null) {
            foreach (Atom childAtom in childAtoms) {
              ArrayList bonds = childAtom.Bonds;
              if (bonds != null) {
                foreach (Bond bond in bonds) {
                  // A bond leaving the abbreviation pulls the whole connected part on the far side
                  // into it.
                  if (!abbreviation.HasChild(bond) && (!abbreviation.HasChild(bond.GetOtherAtom(childAtom)))) {
                    if (childAtomsList == null)
                      childAtomsList = new ArrayList();
                    childAtomsList.AddRange(bond.GetConnectedPartOfAtoms(bond.GetOtherAtom(childAtom)));
                  }
                }
              }
            }
          }
          if (childAtomsList != null) {
            // The HasChild test prevents duplicates, since the same outside part can be collected
            // from several bonds.
            foreach (Atom atom in childAtomsList) {
              if (!abbreviation.HasChild(atom))
                abbreviation.AddChild(atom);
            }
          }
        }
        ArrayList sgroupsList = mol.GetChildrenOfType(Sgroup.OTYPE);
        if (sgroupsList != null) {
          foreach (Sgroup sgroup in sgroupsList) {
            // Expanded leaving-group superatoms are collapsed for sequence templates.
            if (sgroup.Type.Equals("SUP") && sgroup.SuperatomClass.Equals("LGRP") && sgroup.ExpandedFlag) {
              sgroup.ExpandedFlag = false;
            }
          }
        }
      }
    }

    /// <summary>
    /// ToolStripMenuItem whose paint falls back to SizeToFit image scaling. The setting stays in
    /// effect for every later paint.
    /// </summary>
    private class MyToostripMenuItem : ToolStripMenuItem {
      public MyToostripMenuItem(String s) : base(s) { }
      protected override void OnPaint(PaintEventArgs e) {
        // Painting is retried once with SizeToFit if the base paint throws NullReferenceException.
        try {
          base.OnPaint(e);
        }
        catch (NullReferenceException) {
          ImageScaling = ToolStripItemImageScaling.SizeToFit;
          base.OnPaint(e);
        }
      }
    }
    #endregion

  }

}
