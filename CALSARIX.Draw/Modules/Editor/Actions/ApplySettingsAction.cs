/*
 * Restores an editor's display preferences, either to built-in defaults or from its preferences
 * file, and refreshes the editor to match. In both cases the editor is marked unmodified, the
 * renderer's preferences are copied into recentLoadedPreferences, and HandlePreferencesChange is
 * called last. The menu item is enabled only while the editor has tabs.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Editor;

namespace CALSARIX.Draw.Modules.Editor.Actions
{ 
	/// 
	/// The ApplySettingsAction class allows the user to apply default settings to a document
	/// 

	[EditorBrowsable( EditorBrowsableState.Never )]
	public class ApplySettingsAction :	EditorAction, IMenuPopupListener
	{ 
		#region Constructors 

		public ApplySettingsAction( GenericEditorModule editor, Widget w ) : base( editor, w ) {}
		#endregion // Constructors 

		#region standard action members
		/// <summary>
		/// With no preferences file set the first branch resets to built-in defaults; otherwise the
		/// second loads the preferences file. Every error is swallowed.
		/// </summary>
		public override void ActionPerformed( object sender, EventArgs e )
		{
			try
			{
				if ( Editor.PreferencesFileName == null )
				{
					new DisplayPreferences().CopyTo( Editor.Preferences );
					Editor.PreferencesModified = false;
					Editor.Renderer.Preferences.CopyTo(Editor.recentLoadedPreferences);
					Editor.HandlePreferencesChange(null, null);
				}

				if ( Editor.PreferencesFileName != null )
				{
					DrawApp.LoadPreferences(Editor.PreferencesFileName).CopyTo( Editor.Preferences );
					Editor.PreferencesModified = false;
					// These are the same follow-up steps as the preferences dialog's Apply, so
					// arrow properties and atom colours are rebuilt from the newly loaded values;
					// the defaults branch skips them.
					Editor.ForceArrowProperties();
					Editor.Renderer.InitAtomColors(Editor.EditorModulePtable);
					Editor.RefreshAtomColors();
					
					// Clears the dialog's remembered file names, so the next time it opens it
					// takes the file name from the editor.
					PreferencesAction preferencesAction		=	Editor.GetAction( typeof(PreferencesAction) ) as PreferencesAction;
					if (preferencesAction != null)
						preferencesAction.ClearDialogTitle();
					Editor.Renderer.Preferences.CopyTo(Editor.recentLoadedPreferences);
					Editor.HandlePreferencesChange(null, null);
				}
			}
			catch {;}
		}
		#endregion standard action members

		public ToolStripMenuItem MenuItem { get {return _MenuItem;} set{_MenuItem=value;} }
		private ToolStripMenuItem _MenuItem;

		public void MenuPopup(Object sender, EventArgs e)
		{
			MenuItem.Enabled = Editor.HasTabs; 
		}
	}
}
