/*
 * A user control that lists the editor's user template groups in toolbar drop-downs and shows each
 * group as a panel in an accordion. RefreshMenuItems rebuilds the view, rename, remove and export
 * drop-downs from TemplGroupSelector.UserFolders. Each item carries its Group in Tag and the group
 * name in Name. Each handler reads the Group from Tag and finds the matching accordion child
 * through GetAccordion, so a panel's Name must equal its group's name. Every change to a group
 * sets the selector's needsSaving flag. New names for create, import and rename go through a
 * reprompt loop guarded by IsValidGroupName.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Tools;
using Group = CALSARIX.Draw.Modules.Editor.Tools.Group;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Editor.Properties;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Editor.EditorControl;


namespace CALSARIX.Draw.Editor.Gui
{
    public partial class TemplatesHolder : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Supplies the group selector, the template store and the integrator form that every
        /// handler here uses; it is set once in the constructor.
        /// </summary>
        private EditorModule _Editor;


        /// <summary>
        /// InitializeComponent runs before the editor is stored, so the field is still null while
        /// the designer controls are built; the menus are filled later by the Load handler, not
        /// here.
        /// </summary>
        public TemplatesHolder(EditorModule editor)
		{
			// This call is required by the Windows.Forms Designer.
            this.InitializeComponent();

		    this._Editor = editor;
		}


		private void _TemplatesHolder_Load(object sender, System.EventArgs e)
		{
			// Fill docking makes the control take the whole client area of its parent.
			this.Dock = System.Windows.Forms.DockStyle.Fill;
            // Both calls read UserFolders through _Editor, so they rely on the constructor having
            // set it.
            this.RefreshMenuItems();
		    this.ValidateFolderDisplay();
		}

        // exportMenuItem_Click 
        private void exportMenuItem_Click(object sender, System.EventArgs e)
        {
            // RefreshMenuItems puts the Group in Tag; if Tag is not a Group, the cast gives null
            // and the click does nothing.
            Group group = ((ToolStripMenuItem)sender).Tag as Group;
            if (group != null)
            {
                // If there are in memory changes the  ask the user to save them first.
                if (_Editor.TemplGroupSelector.HasChangedTemplate(group))
                {
                    // Cancel aborts the export; OK goes on to copy whatever is currently on disk
                    // in the group folder.
                    if (MessageBox.Show((_Editor.Integrator as Form),
                        ResourceFormatter.GetString("SaveFile_TemplGroup3"),
                        "Save Template Toolbar", MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Warning) == DialogResult.Cancel)
                        return;
                }
                // InitializeComponent never assigns this field, so the dialog is created on the
                // first export and reused afterwards.
                if (SaveFolderDialog == null)
                    this.SaveFolderDialog = new FolderBrowserDialog();
                
                SaveFolderDialog.Description = ResourceFormatter.GetString("SaveFolder_TempGroup1");
                // Browsing starts in the personal templates folder every time, not in the last
                // folder chosen.
                SaveFolderDialog.SelectedPath = DrawUtil.PersonalTemplatesPathString;
                if (SaveFolderDialog.ShowDialog() == DialogResult.OK)
                {
                    string copyPath = SaveFolderDialog.SelectedPath;

                    // Choosing the group's own folder would copy each file onto itself, so the
                    // export returns silently on an exact, case-sensitive path match.
                    if (copyPath.Equals(group.Path))
                        return;

                    try
                    {
                        // If the group folder does not exist, the loop is skipped but completion
                        // is still reported.
                        DirectoryInfo grpDirInfo = new DirectoryInfo(group.Path);
                        if (grpDirInfo != null && grpDirInfo.Exists)
                            foreach (FileInfo fileInfo in grpDirInfo.GetFiles())
                            {
                                string filePath = fileInfo.FullName;
                                // Any other files in the folder are left behind.
                                if (DrawUtil.IsStructureFile(filePath)) // Skip system files
                                {
                                    // Joins the chosen folder and the source file's name after its
                                    // last separator; e.g. T\ring.mol exported to Out gives
                                    // Out\ring.mol.
                                    string newFilePath = copyPath + Path.DirectorySeparatorChar + filePath.Substring(filePath.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                                    // File.Copy without overwrite throws if the target already
                                    // exists. That jumps to the catch and stops the loop, leaving
                                    // the files copied before it in place.
                                    System.IO.File.Copy(filePath, newFilePath);

                                    // Need to remove the ReadOnly attribute on files that are marked as ReadOnly
                                    int attrib = (int)File.GetAttributes(newFilePath);
                                    // Clears only the ReadOnly bit and keeps every other
                                    // attribute; e.g. ReadOnly|Archive (0x21) becomes Archive
                                    // (0x20).
                                    attrib = attrib & ~((int)FileAttributes.ReadOnly);
                                    File.SetAttributes(newFilePath, (FileAttributes)attrib);
                                }
                            }
                        MessageBox.Show((_Editor.Integrator as Form),
                            ResourceFormatter.GetString("Export_Complete", new object[]{group.Name, copyPath}),
                            "Export Completed",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the copy is reported only by its message.
                        MessageBox.Show((_Editor.Integrator as Form), ex.Message,
                            "Export Failed", MessageBoxButtons.OK,
                            MessageBoxIcon.Stop);
                    }
                }

            }
            
        }

        // removeMenuItem_Click 
        private void removeMenuItem_Click(object sender, System.EventArgs e)
        {
            // Nothing changes unless the user answers Yes.
            if (MessageBox.Show((_Editor.Integrator as Form),
                ResourceFormatter.GetString("Remove_Toolbar_Warn"),
                "Remove Template Toolbar", MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.Yes)
            {
                ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
                // The group from the item's Tag is first removed from the template store, then
                // passed with true to RemoveUserFolder.
                this._Editor.TemplGroupSelector.RemoveFromTemplateStore(menuItem.Tag as Group);
                this._Editor.TemplGroupSelector.RemoveUserFolder(menuItem.Tag as Group, true);
                // The check only avoids setting a flag that is already set.
                if (!_Editor.TemplGroupSelector.needsSaving)
                    _Editor.TemplGroupSelector.needsSaving = true;
                // The item's Name is the group name set by RefreshMenuItems; if no accordion child
                // carries that Name, only the menus are refreshed.
                Control accordion = this.GetAccordion(menuItem.Name);
                if (accordion != null)
                    this._TemplatesAccordion.Controls.Remove(accordion);

                // Rebuilds all drop-downs from UserFolders as it stands after the two removal
                // calls.
                this.RefreshMenuItems();
            }
        }

        // renameMenuItem_Click
        private void renameMenuItem_Click(object sender, System.EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            TextDialog renameDialog = new TextDialog(_Editor.Integrator as Form, "Rename Template Toolbar");
            // The dialog is prefilled with the current name so the user edits it rather than
            // retyping it.
            renameDialog.TextValue = menuItem.Text;
            renameDialog.LabelText = "Enter a new name for the template toolbar.";
            DialogResult result = renameDialog.ShowDialog();
            // The group being renamed is still in UserFolders, so keeping its name, or changing
            // only the case (Rings to rings), is rejected as a clash. The user must pick a new
            // name or cancel.
            while (result == DialogResult.OK && (renameDialog.TextValue.Length <= 0 || !IsValidGroupName(renameDialog.TextValue)))
            {
                // An empty name reopens the dialog silently; only a clashing name shows the
                // warning.
                if (renameDialog.TextValue.Length > 0)
                    MessageBox.Show((_Editor.Integrator as Form),
                        ResourceFormatter.GetString("ToolbarName_Exists"),
                        "Template Toolbar Name", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);

                result = renameDialog.ShowDialog();
            }
            if (result == DialogResult.OK)
            {
                // The old name is saved because the tree nodes and the accordion caption are still
                // matched by it after the Group is renamed.
                string prevName = menuItem.Text;
                Group userFolder = menuItem.Tag as Group;
                userFolder.Name = renameDialog.TextValue;
                // Only top-level nodes are checked, and each whose text equals the old name
                // exactly is renamed.
                TreeView tvw = this._Editor.TemplateStore.TemplateSet_TreeView;
                if (tvw != null)
                {
                    // updating treeview in TemplateStore
                    foreach (TreeNode subNode in tvw.Nodes)
                    {
                        if (subNode.Text.Equals(prevName))
                        {
                            subNode.Text = userFolder.Name;
                        }
                    }
                }
                if (!_Editor.TemplGroupSelector.needsSaving)
                    _Editor.TemplGroupSelector.needsSaving = true;
                Control accordion = this.GetAccordion(menuItem.Name);
                if (accordion != null)
                {
                    // Replace changes every occurrence of the old name in the caption; e.g. the
                    // caption Rings renamed to Cycles becomes Cycles. Resetting Name keeps later
                    // GetAccordion lookups by the new group name working.
                    accordion.Text = accordion.Text.Replace(prevName, userFolder.Name);
                    accordion.Name = userFolder.Name;
                }
                // The menu items still carry the old name, so they are rebuilt with the new one.
                this.RefreshMenuItems();
            }

            
        }

        // _ViewSettingsButtonItem_Click 
        private void _ViewSettingsButtonItem_Click(object sender, System.EventArgs e)
        {
            // A checked item hides its group and an unchecked one shows it. group.Selected follows
            // the check mark so RefreshMenuItems restores it.
            ToolStripMenuItem viewItem = sender as ToolStripMenuItem;
            if (viewItem != null && viewItem.Checked)
            {
                ((Group) viewItem.Tag).Selected = false;
                viewItem.Checked = false;
                Control accordion = this.GetAccordion(viewItem.Name);
                if (accordion != null)
                    accordion.Hide();
                // Visibility is part of the state to save, so both branches set the flag.
                this._Editor.TemplGroupSelector.needsSaving = true;

            }
            else if (viewItem != null && !viewItem.Checked)
            {
                Group group = viewItem.Tag as Group;
                group.Selected = true;
                viewItem.Checked = true;
                Control accordion = this.GetAccordion(viewItem.Name);
                // If the group has no accordion panel yet, the selector is asked to display the
                // folder instead of showing an existing panel.
                if (accordion != null)
                    accordion.Show();
                else
                    _Editor.TemplGroupSelector.DisplayFolder(group);
                this._Editor.TemplGroupSelector.needsSaving = true;
            }
            // Repaints the accordion after a panel is hidden or shown.
            this._TemplatesAccordion.Invalidate();
        }

        // _CreateBlankToolbarMenuItem_Click
        private void _CreateBlankToolbarMenuItem_Click(object sender, System.EventArgs e)
        {
            TextDialog nameGroupDialog = new TextDialog(_Editor.Integrator as Form, "Name Template Toolbar");
            nameGroupDialog.TextValue = "";
            // Result starts at OK and the name is empty, so the loop opens the dialog itself on
            // the first pass, without a warning.
            DialogResult result = DialogResult.OK;
            // An empty name reprompts silently; a name matching any user folder, ignoring case,
            // shows a warning and reprompts; Cancel ends the loop.
            while (result == DialogResult.OK && (nameGroupDialog.TextValue.Length <= 0 || !IsValidGroupName(nameGroupDialog.TextValue)))
            {
                if (nameGroupDialog.TextValue.Length > 0)
                    MessageBox.Show((_Editor.Integrator as Form),
                        ResourceFormatter.GetString("ToolbarName_Exists"),
                        "Template Toolbar Name", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);

                result = nameGroupDialog.ShowDialog();
            }
            if (result == DialogResult.OK)
            {
                string name = nameGroupDialog.TextValue;
                // If AddUserFolder reports failure, the new group is removed from UserFolders
                // again and the menus are not rebuilt.
                Group folderGroup = this._Editor.TemplGroupSelector.CreateBlankGroup(name, true, true);
                if (this._Editor.TemplGroupSelector.AddUserFolder(folderGroup))
                    this.RefreshMenuItems();
                else
                    this._Editor.TemplGroupSelector.UserFolders.Remove(folderGroup);

                // The flag is set even when AddUserFolder failed.
                if (!_Editor.TemplGroupSelector.needsSaving)
                    _Editor.TemplGroupSelector.needsSaving = true;
                
            }
            
        }

        // AddTemplateGroup 
        public void AddTemplateGroup(ResizableTemplatesToolbar tts)
        {
            // Wraps the toolbar in a panel 5 pixels taller than it, e.g. a 40-pixel toolbar gets a
            // 45-pixel panel. The panel is added with the group name as its title; a toolbar with
            // no items goes through the longer Add overload with 0.0, false and the editor.
            Panel panel = new Panel() { Dock = DockStyle.Fill, Height = tts.Height + 5 };
            panel.TabStop = true;
            panel.Controls.Add(tts);

            // Do not auto expand accordions in file created.  If not, when we refresh the tree, the toolbar gets messed up
            if (tts != null && tts.Items != null && tts.Items.Count > 0)
                this._TemplatesAccordion.Add(panel, tts.FolderGroup.Name, "Templates");
            else
                this._TemplatesAccordion.Add(panel, tts.FolderGroup.Name, "Templates", 0.0, false, this._Editor);
        }

        // RefreshMenuItems
        private void RefreshMenuItems()
        {
            // All four drop-downs are cleared and refilled on every call, so the menus follow
            // UserFolders; the old items go together with their Click handlers.
            this._ViewSettingsButton.DropDownItems.Clear();
            this._RemoveToolBarMenuItem.DropDownItems.Clear();
            this._RenameToolbarMenuItem.DropDownItems.Clear();
            this._ExportToolbarButton.DropDownItems.Clear();

            foreach (Group group in this._Editor.TemplGroupSelector.UserFolders)
            {
                // Each group gets one item per menu, and all four share the same Text, Name and
                // Tag.
                ToolStripMenuItem viewMenuItem = new ToolStripMenuItem();
                viewMenuItem.Text = group.Name;
                viewMenuItem.Tag = group;
                viewMenuItem.Name = group.Name;
                // The check mark mirrors group.Selected, which the view handler toggles.
                viewMenuItem.Checked = group.Selected;
                viewMenuItem.Click += new System.EventHandler(this._ViewSettingsButtonItem_Click);
                _ViewSettingsButton.DropDownItems.Add(viewMenuItem);

                ToolStripMenuItem renameMenuItem = new ToolStripMenuItem();
                renameMenuItem.Text = group.Name;
                renameMenuItem.Tag = group;
                renameMenuItem.Name = group.Name;
                renameMenuItem.Click += new System.EventHandler(this.renameMenuItem_Click);
                this._RenameToolbarMenuItem.DropDownItems.Add(renameMenuItem);

                ToolStripMenuItem removeMenuItem = new ToolStripMenuItem();
                removeMenuItem.Text = group.Name;
                removeMenuItem.Tag = group;
                removeMenuItem.Name = group.Name;
                removeMenuItem.Click += new System.EventHandler(this.removeMenuItem_Click);
                this._RemoveToolBarMenuItem.DropDownItems.Add(removeMenuItem);

                ToolStripMenuItem exportMenuItem = new ToolStripMenuItem();
                exportMenuItem.Text = group.Name;
                exportMenuItem.Tag = group;
                exportMenuItem.Name = group.Name;
                exportMenuItem.Click += new System.EventHandler(this.exportMenuItem_Click);
                this._ExportToolbarButton.DropDownItems.Add(exportMenuItem);

                // Panels of unselected groups are hidden, but selected ones are not shown here, so
                // a panel hidden earlier stays hidden.
                if (!group.Selected)
                {
                    Control accordion = this.GetAccordion(group.Name);
                    if (accordion != null)
                        accordion.Hide();
                }
            }
        }

        // IsValidGroupName
        private bool IsValidGroupName(string groupName)
        {
            // Returns false if any user folder already has the name, ignoring case (Rings clashes
            // with rings); an empty list accepts any name.
            foreach (Group group in this._Editor.TemplGroupSelector.UserFolders)
            {
                if (String.Compare(group.Name, groupName, true) == 0)
                    return false;
            }
            return true;
        }

        // GetAccordion
        private Control GetAccordion(string name)
        {
            // Linear search of the accordion's direct children by exact, case-sensitive Name,
            // returning the first match or null.
            foreach (Control control in this._TemplatesAccordion.Controls)
                if (control.Name == name)
                    return control;
            return null;
        }

        // _ImportToolBarButton_Click
        private void _ImportToolBarButton_Click(object sender, EventArgs e)
        {
            // Created on first use, like SaveFolderDialog, because the designer never assigns it.
            if (OpenFolderDialog == null)
                this.OpenFolderDialog = new FolderBrowserDialog();
            this.OpenFolderDialog.Description = ResourceFormatter.GetString("OpenFile_TemplGroup3");
            this.OpenFolderDialog.SelectedPath = DrawUtil.PersonalTemplatesPathString;
            DialogResult result = this.OpenFolderDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                string path = this.OpenFolderDialog.SelectedPath;
                // The suggested name is the last path segment, e.g. a folder ending in Rings
                // suggests Rings; for a drive root such as C:\ it is empty.
                string name = path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                TextDialog nameGroupDialog = new TextDialog(_Editor.Integrator as Form, "Name Template Toolbar");
                nameGroupDialog.TextValue = "";
                // Suppresses the empty-name warning on the first pass, while the box still holds
                // the empty string set above.
                bool firstTime = true;
                // The loop also opens the dialog on entry. Every pass refills the box with the
                // folder name, so an edit rejected on the previous pass is lost.
                while (result == DialogResult.OK && (nameGroupDialog.TextValue.Length <= 0 || !IsValidGroupName(nameGroupDialog.TextValue)))
                {
                    if (nameGroupDialog.TextValue.Length > 0)
                        MessageBox.Show((_Editor.Integrator as Form),
                            ResourceFormatter.GetString("ToolbarName_Exists"),
                            "Template Toolbar Name", MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    else if (!firstTime)
                        MessageBox.Show((_Editor.Integrator as Form),
                            ResourceFormatter.GetString("ToolbarName_Empty"),
                            "Template Toolbar Name", MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);

                    firstTime = false;
                    nameGroupDialog.TextValue = name;
                    result = nameGroupDialog.ShowDialog();
                }
                if (result == DialogResult.OK)
                {
                    name = nameGroupDialog.TextValue;
                    // Creates the group under the chosen name by copying from the selected folder,
                    // with the flags true, false and true. As with a blank toolbar, a failed
                    // AddUserFolder removes the group from UserFolders again.
                    Group folderGroup = this._Editor.TemplGroupSelector.CreateGroupAndCopy(nameGroupDialog.TextValue, path, true, false, true);
                    if (this._Editor.TemplGroupSelector.AddUserFolder(folderGroup))
                        this.RefreshMenuItems();
                    else
                        this._Editor.TemplGroupSelector.UserFolders.Remove(folderGroup);

                    if (!_Editor.TemplGroupSelector.needsSaving)
                        _Editor.TemplGroupSelector.needsSaving = true;
                }
            }
            
        }

        /// <summary>
        /// Hides every accordion child whose Name matches no user folder name exactly. A child with
        /// an empty Name stays visible as long as at least one user folder exists; with no user
        /// folders, every child is hidden.
        /// </summary>
        private void ValidateFolderDisplay()
        {
            // Validate that number of accordion are equal to number of templates groups
            foreach (Control accordion in this._TemplatesAccordion.Controls)
            {
                bool found = false;
                foreach (Group group in this._Editor.TemplGroupSelector.UserFolders)
                {
                    if (accordion.Name == group.Name || accordion.Name == String.Empty)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    accordion.Hide();
            }

        }
        
	}
}
