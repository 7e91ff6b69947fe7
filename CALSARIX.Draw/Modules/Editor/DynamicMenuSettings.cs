using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Modules.Editor.Actions;


namespace CALSARIX.Draw.Modules.Editor
{
	/// <summary>
	/// Summary description for DynamicMenuSettings.
	/// </summary>
	class DynamicMenuSettings : IDynamicMenu, IMenuPopupListener
	{
		Widget widget;
		EditorModule editor;
		bool _new_document;
		ToolStripMenuItem menuItem;

		/// <summary>
		/// Only mode "new" makes a choice start a new structure. Any other value, including a
		/// missing attribute, applies the file to the current one.
		/// </summary>
		public DynamicMenuSettings(GenericEditorModule _editor, Widget w)
		{
			editor = (EditorModule)_editor;
			widget = w;
			String mode = widget.GetAttributeValue("mode");
			if( mode.Equals("new"))
			{
				_new_document = true;
			}
			else
			{
				_new_document = false;
			}
		}
		public void Popup(System.Object sender, System.EventArgs e) //event
		{
			// Document handling.
			ToolStripMenuItem menuChoosePref = (sender as ToolStripMenuItem);
			if(null == menuChoosePref) return;

			// Rebuilt on every popup so the list reflects the files present at that moment.
			menuChoosePref.DropDown.Items.Clear();
			
			//get the locations to search.
			string pathString = null;
			if(null != editor
				&& null != editor.Renderer
				&& null != editor.Renderer.Preferences
				&& null != editor.Renderer.Preferences.PreferencesPathString
				&& editor.Renderer.Preferences.PreferencesPathString.Length>0)
			{
				pathString = editor.Renderer.Preferences.PreferencesPathString;
			}
			else
			{
				pathString = DrawUtil.DefaultPreferencesPathString;
			}
			//get files of type xml only
			DirectoryInfo dif = new DirectoryInfo(pathString);

			// Only .xml files are listed. A missing directory makes GetFiles throw.
			FileInfo[] afi = dif.GetFiles("*.xml");
			//create a menuitem for each
			foreach(FileInfo fi in afi)
			{
				if(null != editor.Renderer)
				{
					// Case-insensitive match, so the abbreviations file is hidden whatever its
					// casing.
					if(0 == String.Compare(
						fi.Name, editor.Renderer.prefs.DisplayAbbreviationsFileString, 
						true))
					{
						//exclude the abbreviations file
						continue;
					}
				}

				// The item text drops ".xml". mi_Click appends it again to recover the file name.
				ToolStripMenuItem subitem = 
					menuChoosePref.DropDown.Items.Add(
							System.IO.Path.GetFileNameWithoutExtension
								(fi.Name)) as ToolStripMenuItem;
				// Checked only when the current preferences still equal those last loaded, so an
				// edited set is not shown as that file.
				if(
					editor.PreferencesFileName == fi.Name
					&& null != editor.Renderer
					&& editor.Renderer.Preferences.Equals(editor.recentLoadedPreferences)
					)
					

				{
					subitem.Checked = true;
				}
				subitem.Click += new System.EventHandler(mi_Click);
			}
		}
		private void mi_Click(Object sender, EventArgs e)
		{
			//Handle reload of preferences (create new document if appropriate)
			string preferencesFileName = 
				(sender as ToolStripMenuItem).Text ;
			preferencesFileName += ".xml";
			
			//get new structure action.
			NewStructureAction act = 
				editor.GetAction(typeof(NewStructureAction)) 
					as NewStructureAction;
			if(null == act) return;
			
			if(_new_document)
			{
				
				//create new structure...
				if(editor.Integrator.IsStandalone)
				{
					//create a new structure in a new tab							
					act.NewStructureInNewTab(preferencesFileName);
				}
				else
				{
					//create new structure in same editor window
					act.NewStructureInSameEditorWindow();
					
					//only operates on new structures...
					editor.PreferencesFileName = preferencesFileName;

					if(null != editor.PreferencesFileName)
					{
						DisplayPreferences prefs = DrawApp.LoadPreferences(editor.PreferencesFileName);
						prefs.CopyTo(editor.Preferences);
						editor.PreferencesModified = false;
						editor.ForceArrowProperties();
						editor.Renderer.InitAtomColors(editor.EditorModulePtable);
						editor.RefreshAtomColors();	
					}
				}
			}
			else
			{
				//on resolver pane, etc... main editor, etc..
				DisplayPreferences newPref = DrawApp.LoadPreferences(preferencesFileName);

				// A null result means the file failed to load, and the current preferences stay
				// untouched.
				if(null == newPref)
				{
					MessageBox.Show(
						editor.Integrator as Form,
						"Failed loading preference file.\n Invalid File.\nAction cancelled.", 
						"Loading preference file",
						MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}

				editor.PreferencesFileName = preferencesFileName;
				newPref.CopyTo(editor.Preferences);
				editor.PreferencesModified = false;

				// Arrow properties and atom colours are rebuilt from the copied preferences, so
				// the copy must come first.
				editor.ForceArrowProperties();
				editor.Renderer.InitAtomColors(editor.EditorModulePtable);
				editor.RefreshAtomColors();	

				PreferencesAction prefsact = 
					editor.GetAction(typeof(PreferencesAction)) as PreferencesAction;							
				if(null != prefsact)
				{
					prefsact.ClearDialogTitle();
				}														

				//save recent preferences loaded
				editor.Renderer.Preferences.CopyTo(editor.recentLoadedPreferences);
				
				// recentLoadedPreferences is updated before this, so the check mark matches on the
				// next popup.
				editor.HandlePreferencesChange(null, null);

			}
		}
		//IDynamicMenu
		public ToolStripMenuItem MenuItem
		{
			get
			{
				return menuItem;
			}
			set
			{
				menuItem = value;
			}
		}
		//IMenuPopupListener
		public void MenuPopup(System.Object sender, System.EventArgs e) //event
		{
			// Needs at least one editor tab. "new" mode is also limited to standalone hosts,
			// matching where mi_Click can open a new tab.
			menuItem.Enabled = 
				(editor.HasTabs) //only available if there is at least one editor
				&& (!_new_document 
				|| editor.Integrator.IsStandalone);  // not available when new, unless standalone
		}
	}
}
