/*
 * Runs the editor's preferences dialog. Each time ActionPerformed runs, it copies the editor's
 * live DisplayPreferences into a private working copy, binds that copy to the dialog's
 * PropertyGrid and wires the dialog buttons to the handlers here. Edits stay in the working copy
 * until Apply copies it back into the editor and refreshes rendering. Load fills the copy from an
 * .xml file or a converted .cfg file, Save As and Apply and Save serialize it with a shared
 * XmlSerializer, and Reset fills it from corporate or built-in defaults. The dialog file name and
 * the modified flag are state shared by all handlers and shown in the title, and the static
 * helpers compare fonts and colors and offer to strip per-object display settings from the
 * molecule.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Editor;

using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Renderer.Preferences;

namespace CALSARIX.Draw.Modules.Editor.Actions
{ 
	/// 
	/// The PreferencesAction class allows the user to view and changes 
	/// the display and render preferences of the SGV module.
	/// This class shows and acts on the PropertyGrid.
	///</summary>
	/// 

	[EditorBrowsable( EditorBrowsableState.Never )]
	public class PreferencesAction :	EditorAction, IMenuPopupListener
	{ 
		#region	Constants 
		/// <summary>
		/// Rebuilt on every ActionPerformed; while it is null, MyPropertyGrid also returns null.
		/// </summary>
		private				PreferencesDialog			_dialog;
		/// <summary>
		/// The dialog's designer title plus " - "; _setDialogTitle appends "Corporate" or the file
		/// name to it.
		/// </summary>
		private				String						_dialogDefaultTitle;
		/// <summary>
		/// File the editor's live settings are tied to: taken from Editor.PreferencesPathFileName
		/// on opening and set to the dialog file whenever Apply runs.
		/// </summary>
		private string _editorPrefFileName = string.Empty;
		/// <summary>
		/// File named in the title and written by Apply and Save. It outlives a single opening, so
		/// a loaded but unsaved file is offered again; closing with Cancel or calling
		/// ClearDialogTitle sets it back to null.
		/// </summary>
		private string _dialogPrefFileName;

		/// <summary>
		/// Load adds a .cfg entry to this filter; Save As offers only this one, and both save paths
		/// turn a .cfg name into .xml.
		/// </summary>
		readonly string strXmlFileFilter = "xml preferences file (*.xml)|*.xml";
		/// <summary>
		/// {0} is the chosen file and {1} the exception message.
		/// </summary>
		readonly string strFailedReadingError	=	"Failed reading xml preferences file {0}.\n{1}";
		readonly string strFailedWritingError	=	"Failed writing xml preferences file.\n{0}";
		readonly string strProposeDifferentFile =	"\nDo you want to save preferences to a different file ?";
		readonly string strErrTitleSave			=	"Error Saving Preferences";
		readonly string strErrTitleLoad			=	"Error Loading Preferences";

		#endregion //Constants

		#region Constructors 

		/// <summary>
		/// Reads the widget's XML node once: the DisplayPreferences element, and the resources/data
		/// name/value pairs that are later handed to each working copy as PreferencesUIOverrides.
		/// </summary>
		public PreferencesAction( GenericEditorModule editor, Widget w )	: base( editor, w )
		{
			XmlNode node = w.Node;

			// The leading // searches the whole owner document, not only this widget's subtree,
			// and takes the first match.
			DisplayPreferencesNode = node.SelectSingleNode("//DisplayPreferences");

			XmlNodeList nodeList = node.SelectNodes("resources/data");
			_uistrings = new Hashtable();
			// Each data element needs a name attribute and a value child; when a name repeats, the
			// last value wins.
			foreach(XmlNode n in nodeList) 
			{
				String key  = n.SelectSingleNode("@name").Value;
				String data = n.SelectSingleNode("value").InnerText;
				_uistrings[key] = data;
			}
		}
		#endregion //Constructors 

		#region	Public Properties 
		#endregion //Public Properties & Methods

		#region	Protected and Private Properties 
		[CleanupHint(CleanupHint.Hint.NoChange)]
		private				IDictionary				_uistrings;
		public				XmlNode					DisplayPreferencesNode; 
		
		/// <summary>
		/// Working copy edited through the grid. Its PropertiesChangedEvent is subscribed once per
		/// opening, so Load and Reset fill it with CopyTo instead of replacing it, and the handler
		/// stays attached.
		/// </summary>
		private	DisplayPreferences			localpref; 
		
		private				PropertyGrid			MyPropertyGrid
															{
																get
																{if(_dialog == null)
																		return null;
																	else
																		return _dialog.PropertyGrid;
																}
				} 
		
		#endregion // Protected and Private Properties 

		#region	Public Methods 
		/// <summary>
		/// Forgets both file names, so the next ActionPerformed starts from the editor's current
		/// file again.
		/// </summary>
		public void ClearDialogTitle() 
		{
			_editorPrefFileName = _dialogPrefFileName = null;
		}

		/// <summary>
		/// Builds the title from the default title plus either "Corporate" or the last path segment
		/// of the dialog file, e.g. C:\prefs\lab.xml gives "... - lab.xml", then appends "
		/// (modified)" while dialogprefmodified is true. A name with no separator is used whole,
		/// because LastIndexOf returns -1 and the substring starts at 0.
		/// </summary>
		private void _setDialogTitle() 
		{
			if (this.Editor.UseCorporateDefault) 
			{
				_dialog.Text = _dialogDefaultTitle + "Corporate" + (dialogprefmodified? " (modified)":"");
			} 
			else 
			{
				String shorted;
				String prefFileName = _dialogPrefFileName;
				shorted = prefFileName.Substring(prefFileName.LastIndexOf(Path.DirectorySeparatorChar) + 1);

				_dialog.Text = _dialogDefaultTitle + shorted + (dialogprefmodified? " (modified)":"");
			}
		}

		/// <summary>
		/// Fills only the working copy; the editor is unchanged until Apply. The picker starts in
		/// the renderer's preferences folder when one is set, otherwise in the default folder.
		/// </summary>
		private void LoadButton_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog ofd	=	new OpenFileDialog();
			ofd.RestoreDirectory = true;
			if(Editor != null && Editor.Renderer != null && Editor.Renderer.Preferences != null && Editor.Renderer.Preferences.PreferencesPathString != null && Editor.Renderer.Preferences.PreferencesPathString.Length > 0)
				ofd.InitialDirectory = Editor.Renderer.Preferences.PreferencesPathString;
			else
				ofd.InitialDirectory = DrawUtil.DefaultPreferencesPathString;
			ofd.Filter = strXmlFileFilter +"|cfg preferences file (*.cfg)|*.cfg";
			ofd.FileName = _dialogPrefFileName;
			DialogResult dr = ofd.ShowDialog(Editor.ParentForm);
			if (dr == DialogResult.OK) 
			{
				XmlSerializer reader = PreferenceConverter.GetXmlSerializer();
				DisplayPreferences prefs = null;
				bool success = false;
				string exceptionMessage = string.Empty;
				string errorMessage = string.Empty;
				string cfgError = string.Empty;
				try
				{
					string extension = Path.GetExtension(ofd.FileName); 
					// Case-insensitive, so lab.CFG and lab.cfg both go to the .cfg converter; any
					// other extension is read as serialized XML.
					if (!string.IsNullOrEmpty(extension) && extension.ToUpper().Equals(".CFG"))
					{
						prefs = ISISSettingsMapper.GetInstance().ProcessPreference(ofd.FileName, out cfgError);
						// A conversion counts as successful only when it returned no error text.
						if (string.IsNullOrEmpty(cfgError))
							success = true;
					}
					else
					{
						using (Stream s = ofd.OpenFile())
						{
							// The serializer comes from a shared factory, so it is locked while in
							// use; both save paths lock it the same way.
							lock (reader)
							{
								prefs = (DisplayPreferences)reader.Deserialize(s);
								success = true;
							}
						}
					}
				
					// A null result, which the .cfg branch can produce, leaves the dialog
					// untouched.
					if (prefs != null)
					{
						prefs.CopyTo(localpref);
						// As in ActionPerformed and Reset, the overrides are set again after each
						// CopyTo into localpref, before the grid is rebound.
						localpref.PreferencesUIOverrides = _uistrings;
						MyPropertyGrid.SelectedObject    = localpref;
						_dialogPrefFileName              = ofd.FileName;
						dialogprefmodified               = false;
						// The loaded file replaces the corporate default as the dialog's source,
						// so the title shows its name and a later save writes to it.
						Editor.UseCorporateDefault       = false;
						_setDialogTitle();
					}
				}
				catch(Exception ex1)
				{
					exceptionMessage	=	ex1.Message;
					errorMessage	=	string.Format(strFailedReadingError, ofd.FileName, exceptionMessage);
					Log.Error(ex1);
				}
				// A .cfg conversion error is shown with a stop icon. Any other failure, including
				// an exception from either branch, shows the formatted read error.
				if (!success && !string.IsNullOrEmpty(cfgError))
				{
					MessageBox.Show(cfgError, strErrTitleLoad, MessageBoxButtons.OK, MessageBoxIcon.Stop);	
				}
				else if (!success)
				{
					MessageBox.Show(errorMessage, strErrTitleLoad, MessageBoxButtons.OK, MessageBoxIcon.Warning);	
				}
					
			}
			_dialog.ApplyAndSaveButton.Enabled = false;
			if(_dialog != null && _dialog.Visible)
				_dialog.Focus();
		}

		/// <summary>
		/// Applies first, then saves the working copy to the dialog file. Save As opens instead
		/// when the corporate default is in use, or when the write failed and the user answered Yes
		/// to choosing another file. If the user answers No, the settings stay applied and
		/// dialogprefmodified keeps its value.
		/// </summary>
		private void ApplyAndSaveButton_Click(object sender, EventArgs e) 
		{
			ApplyButton_Click(sender, e);			

			CancelEventArgs cea	=	new CancelEventArgs();
			// Also copies the working copy into the editor's ResizePreferences, which Apply alone
			// leaves untouched.
			localpref.CopyTo(Editor.ResizePreferences);
			if (Editor.UseCorporateDefault || (!_savePreferences(true, cea, localpref) && cea.Cancel))
				SaveAsButton_Click(_dialog, null);
			
			// Read after saving, so a successful save clears the editor's modified flag. The
			// editor's settings are then recorded as the most recently loaded ones.
			Editor.PreferencesModified	=	dialogprefmodified;
			Editor.prefs.CopyTo(Editor.recentLoadedPreferences);
		}

        /// <summary>
        /// Writes prefs as XML to strFileName, creating or truncating the file. Exceptions from
        /// opening or writing the file are caught and discarded.
        /// </summary>
        public static void SavePreferencesSettings(DisplayPreferences prefs, string strFileName)
        {
            try
            {
                using (Stream s = new FileStream(strFileName, FileMode.Create, FileAccess.Write))
                {
                    XmlSerializer writer = PreferenceConverter.GetXmlSerializer();
                    lock (writer)
                    {
                        writer.Serialize(s, prefs);
                    }
                }
            }
            catch { }
        }

		/// <summary>
		/// Suggests a file name. With the corporate default in use it is the editor's initial
		/// preferences file; otherwise it is the dialog file's last segment with .cfg changed to
		/// .xml, e.g. C:\prefs\lab.cfg gives lab.xml.
		/// </summary>
		private void SaveAsButton_Click(object sender, EventArgs e) 
		{
			SaveFileDialog sfd	=	new SaveFileDialog();
			sfd.RestoreDirectory = true;
			if(Editor != null && Editor.Renderer != null && Editor.Renderer.Preferences != null && Editor.Renderer.Preferences.PreferencesPathString != null && Editor.Renderer.Preferences.PreferencesPathString.Length > 0)
				sfd.InitialDirectory = Editor.Renderer.Preferences.PreferencesPathString;
			else
				sfd.InitialDirectory = DrawUtil.DefaultPreferencesPathString;
			sfd.Filter	=	strXmlFileFilter;

			if (Editor.UseCorporateDefault)
				sfd.FileName	=	Editor.InitialPreferencesFileName;
			else
			{	
				string prefFileName = _dialogPrefFileName;
				if (prefFileName.EndsWith(".cfg", StringComparison.OrdinalIgnoreCase))
					prefFileName = Path.ChangeExtension(prefFileName, ".xml");
				sfd.FileName	=	prefFileName.Substring(prefFileName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
			}

			DialogResult dr	=	sfd.ShowDialog(Editor.ParentForm);
			if (dr == DialogResult.OK)
			{
				bool	success	=	false;
				string	exceptionMessage;
				string	errorMessage		=	string.Empty;
			
				try
				{
					// The stream helper logs and absorbs serializer exceptions itself, so only a
					// failure to open the chosen file reaches the catch below.
					using (Stream s = sfd.OpenFile())
					{
						_savePreferences(s, localpref);
						success	=	true;
					}
				}
				catch (Exception ex1)
				{
					exceptionMessage			=	ex1.Message;
					errorMessage			=	string.Format(strFailedWritingError, exceptionMessage);
					Log.Error(ex1);
				}

				// Only a successful save makes the chosen file the dialog file and clears the
				// modified mark.
				if (success)
				{
					_dialogPrefFileName				=	sfd.FileName;
					dialogprefmodified				=	false;
					Editor.UseCorporateDefault		=	false;
					_setDialogTitle();
				}
				else
					MessageBox.Show(errorMessage, strErrTitleSave, MessageBoxButtons.OK, MessageBoxIcon.Warning);	
			}
			if(_dialog != null && _dialog.Visible)
				_dialog.Focus();
		}

		/// <summary>
		/// Pushes the working copy into the editor's live preferences, then refreshes what depends
		/// on them: arrow properties, atom colors, the renderer's drawing and the validity of
		/// abbreviations.
		/// </summary>
		private void ApplyButton_Click(object sender, System.EventArgs e)
		{
			localpref.CopyTo( this.Editor.prefs );
			
			this.Editor.ForceArrowProperties();
			this.Editor.Renderer.InitAtomColors(Editor.EditorModulePtable);
			this.Editor.RefreshAtomColors();
			this.Editor.Renderer.Reset(); // the canvas objects are drawn again with the new settings
			this.Editor.CheckAbbreviationsAreValid();
			_dialog.ApplyAndSaveButton.Enabled = false;
			// The editor now uses the dialog's file, so the editor file name follows it.
			_editorPrefFileName		=	_dialogPrefFileName;
			this.Editor.PreferencesModified		=	dialogprefmodified;
			// HasPropertiesChanged is only ever raised here, never cleared.
			if (this.Editor.PreferencesModified)
			{
				this.Editor.HasPropertiesChanged	=	true;
			}
		}

		/// <summary>
		/// Serializer exceptions are logged and not rethrown, so callers cannot tell from this
		/// method whether the write completed.
		/// </summary>
		private void _savePreferences(Stream s, DisplayPreferences prefs)
		{
			XmlSerializer writer = PreferenceConverter.GetXmlSerializer();
			try
			{
				lock (writer)
				{
					writer.Serialize(s, prefs);
				}
			}
			catch (Exception e)
			{
				Log.Error(e, "Error while saving preferences");
			}
		}

		/// <summary>
		/// Writes to the current dialog file, with ".cfg" changed to ".xml". Returns false only
		/// when the write threw. With bProposeToDifferentFileIfFailed a Yes answer sets e.Cancel,
		/// which the caller reads as a request for Save As. With no current file nothing is written
		/// and true is returned.
		/// </summary>
		private bool _savePreferences(bool bProposeToDifferentFileIfFailed, CancelEventArgs e, DisplayPreferences prefs)
		{
			bool	success		=	true;
			if (_dialogPrefFileName != null)
			{
				bool	write		=	false;
				string	exceptionMessage;
				string	errorMessage			=	string.Empty;

				try
				{	
					// Uses the same .cfg to .xml rename as Save As, so a loaded lab.cfg is saved
					// beside it as lab.xml and the .cfg file is never overwritten.
					string	prefFileName	=	_dialogPrefFileName;
					if (_dialogPrefFileName.EndsWith(".cfg", StringComparison.OrdinalIgnoreCase))
						prefFileName			=	Path.ChangeExtension(prefFileName, ".xml");
					// FileMode.Create truncates an existing file. Because the helper absorbs its
					// own exceptions, reaching the lines after it means only that the file was
					// opened.
					using (Stream s1 = new FileStream(prefFileName, FileMode.Create, FileAccess.Write))
					{
						_savePreferences(s1, prefs);		
						Editor.HasPropertiesChanged	=	true;
						write	=	true;
					}	
				}
				catch (Exception ex1)
				{
					exceptionMessage	=	ex1.Message;
					errorMessage	=	string.Format(strFailedWritingError, exceptionMessage);	
					Log.Error(ex1);
				}
	
				if (!write)
				{
					if (!bProposeToDifferentFileIfFailed)
						MessageBox.Show(errorMessage, strErrTitleSave, MessageBoxButtons.OK, MessageBoxIcon.Warning);	
					else
					{
						DialogResult dr	=	MessageBox.Show(errorMessage + strProposeDifferentFile, strErrTitleSave, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
						if (dr == DialogResult.Yes)
							e.Cancel	=	true;
					}
				}
				success	=	write;
			}
			// The flags are cleared on every true result, including the case where no dialog file
			// was set.
			if (success)
			{
				dialogprefmodified		=	false;
				Editor.UseCorporateDefault	=	false;
			}
			return success;
		}

		/// <summary>
		/// On OK the dialog values are applied; then, if the valence prompt was just switched on and atoms exceed their valence,
		/// cancelling the valence change turns the prompt back off. On Cancel the dialog file name
		/// is dropped so the next opening starts from the editor's file.
		/// </summary>
		void _dialog_Closing(object sender, CancelEventArgs e)
		{
			// The expanded categories are saved before hiding so that the next opening can restore
			// them.
			_dialog.PersistExpandedCategories();
			_dialog.Hide();
			if (_dialog.DialogResult == DialogResult.OK)
			{
				ApplyButton_Click(sender, e);
				// valenceCheckState holds the prompt setting from when the dialog opened, so this
				// branch runs only when OK newly switched the prompt on. Each atom's valence check
				// is reset before the exceeded atoms are collected.
				if (Editor.Renderer.Preferences.PromptInvalidValence && ! valenceCheckState && Editor.Molecule.AtomCount > 0)
				{
					foreach(Atom a in Editor.Molecule.Atoms)
						a.ResetValenceCheck();
					ICollection exceededAtoms = Editor.GetExceededValenceAtoms(Editor.Molecule.Atoms);
					if (exceededAtoms  != null && exceededAtoms.Count > 0 && Editor.DoValenceChange(exceededAtoms) == DialogResult.Cancel)
					{
						Editor.Renderer.Preferences.PromptInvalidValence  = false;
						MessageBox.Show("Show 'Valence Exceeded' message reset to Off", "Undo preference change");
						return;
					}
				}
			}
			else if (_dialog.DialogResult == DialogResult.Cancel)
			{
				_dialogPrefFileName = null;
			}
		}

		/// <summary>
		/// PromptInvalidValence as it stood when the dialog opened.
		/// </summary>
		private Boolean valenceCheckState;

		/// <summary>
		/// Raised by the working copy on each grid edit. The title is rebuilt only on the first
		/// edit since the last opening, load, save or reset, and both Apply buttons are enabled.
		/// </summary>
		private void PropertiesChanged(object sender, System.EventArgs e)
		{
			if (!dialogprefmodified)
			{
				dialogprefmodified					=	true;
				_setDialogTitle();
			}
			
			_dialog.ApplyButton.Enabled					=	true;
			_dialog.ApplyAndSaveButton.Enabled			=	true;
		}

		/// <summary>
		/// Resets the working copy, not the editor. It uses the corporate file when one exists and
		/// loads, otherwise the static built-in instance, and also deletes three stored user keys.
		/// The editor's modified flag is cleared at once, although the new values reach the editor
		/// only through Apply.
		/// </summary>
		private void ResetButton_Click(object sender, System.EventArgs e)
		{	
			DisplayPreferences DefaultPreferenceObj = null;
			if (this.Editor.HasCorporateDefault)
			{
				DefaultPreferenceObj	=	CALSARIX.Draw.Renderer.Renderer.LoadPreferencesFromURL(this.Editor.CorporatePreferencesFileName);
				this.Editor.UseCorporateDefault =	true;
			}
            if (DefaultPreferenceObj == null)
                DefaultPreferenceObj = defaultPrefObj;
			DrawUtil.DeleteUserKey("DefaultDrawingTool");
			DrawUtil.DeleteUserKey("TemplatesDisplayStyle");
			DrawUtil.DeleteUserKey("DnaRnaTemplateStyle");
			DefaultPreferenceObj.CopyTo(localpref);
			Editor.PreferencesModified = dialogprefmodified	=	false;
			localpref.PreferencesUIOverrides = _uistrings;
			MyPropertyGrid.SelectedObject = localpref; 
			dialogprefmodified	=	false;
			_setDialogTitle();
		}

		/// <summary>
		/// One default instance shared by all actions; the code here only reads it through CopyTo.
		/// </summary>
		static DisplayPreferences defaultPrefObj	=	new DisplayPreferences();

        /// <summary>
        /// One ForceSettingDialog per editor, keyed by the editor object; entries are never removed
        /// here.
        /// </summary>
        static Hashtable forceDialogs = new Hashtable();

        /// <summary>
        /// Acts only when some object in the molecule has its own color, label font, arrow
        /// dimensions or text font. If the user cancels the dialog, those per-object settings are
        /// removed. When arrow dimensions are among them, the removal runs without an undo block
        /// and the method returns; otherwise it is wrapped in a new undo block unless one is
        /// already running.
        /// </summary>
        internal static void PromptAndSetForceFlag(EditorModule Editor, DisplayPreferences localprefs)
		{
			if ( Editor.Renderer.HasChildrenWithColorSet( Editor.Molecule ) 
				|| Editor.Renderer.HasChildrenWithChemLabelFontSet( Editor.Molecule ) 
				|| Editor.Renderer.HasChildrenWithArrowDimensionsSet( Editor.Molecule )
				|| Editor.Renderer.HasChildrenWithTextControlFontSet( Editor.Molecule ))
			{
                if (forceDialogs[Editor] == null)
                    forceDialogs[Editor] = new ForceSettingDialog(Editor.Integrator as Form, "Setting");
                
				if (((ForceSettingDialog)forceDialogs[Editor]).ShowDialog(Editor.Integrator as DrawApp) == DialogResult.Cancel)
				{
					if (Editor.Renderer.HasChildrenWithArrowDimensionsSet(Editor.Molecule))
					{
						Editor.Renderer.RemoveAllKnownProperties();
						return;
					}
					bool saveUndoBlockRunning = Editor.UndoManager.Running;
					if (!saveUndoBlockRunning)
						Editor.BeginUndoBlock("Remove non-default properties");
					Editor.Renderer.RemoveAllKnownProperties();
					if (!saveUndoBlockRunning)
						Editor.EndUndoBlock();
				}
			}
		}

		/// <summary>
		/// Compares packed ARGB values, so a named color and a literal color with the same
		/// components count as unchanged.
		/// </summary>
		static bool IsColorChanged(EditorModule Editor, DisplayPreferences prefs )
		{
			return !(Editor.Renderer.Preferences.ForeColor.ToArgb() == prefs.ForeColor.ToArgb());
		}

		/// <summary>
		/// Fonts match when their names, bold, italic and underline flags are equal and their sizes
		/// differ by less than 0.1. For example, 10 and 10.05 match, but 10 and 10.2 do not;
		/// strikeout and unit are not compared.
		/// </summary>
		static bool FontsEqual( Font a, Font b )
		{
			if (! a.Name.Equals( b.Name ))
				return false;
			if (Math.Abs(a.Size - b.Size ) >= 0.1)
				return false;
			if (a.Bold != b.Bold)
				return false;
			if (a.Italic != b.Italic)
				return false;
			if (a.Underline != b.Underline)
				return false;
			return true;
		}

		static bool IsChemLabelFontChanged(EditorModule _Editor, DisplayPreferences prefs )
		{
			return ! FontsEqual(prefs.ChemLabelFont, _Editor.Renderer.Preferences.ChemLabelFont );
		}

		static bool IsTextControlFontChanged(EditorModule _Editor, DisplayPreferences prefs)
		{
			return !FontsEqual( prefs.TextControlInitialFont, _Editor.Renderer.Preferences.TextControlInitialFont );
		}

		public ToolStripMenuItem MenuItem { get {return _MenuItem;} set{_MenuItem=value;} }
		private ToolStripMenuItem _MenuItem;

		/// <summary>
		/// Runs as the menu opens; the item is enabled only while the editor has tabs.
		/// </summary>
		public void MenuPopup(Object sender, EventArgs e)
		{
			MenuItem.Enabled = Editor.HasTabs; 
		}

		#endregion

		#region Standard Action Member Functions 
		/// <summary>
		/// Each opening builds a new dialog and a fresh working copy from Editor.prefs and wires
		/// the handlers to them. The call blocks in ShowDialog until _dialog_Closing has run, and
		/// FireActionPerformedEvent is raised only after that.
		/// </summary>
		public override void ActionPerformed( object sender, EventArgs e )
		{
			// Captured before editing so _dialog_Closing can tell whether the valence prompt was
			// newly switched on.
			valenceCheckState	=	Editor.prefs.PromptInvalidValence;
			localpref	=	new DisplayPreferences();
			Editor.prefs.CopyTo(localpref);

			_dialog		=	new PreferencesDialog((Editor.Integrator as Form));
			_dialog.Owner	=	Editor.ParentForm;
			_dialog.StartPosition	=	FormStartPosition.CenterParent;
			_dialog.LoadButton.Click	+=	new EventHandler(LoadButton_Click);
			_dialog.SaveAsButton.Click	+=	new EventHandler(SaveAsButton_Click);
			_dialog.ResetButton.Click	+=	new EventHandler(ResetButton_Click);
			if (Editor.HasCorporateDefault)
			{
				ToolTip tp	=	new ToolTip();
				tp.SetToolTip(_dialog.ResetButton, "Reset to Corporate");			
				// With the corporate default active, Apply and Save starts enabled only if the
				// editor is already flagged as modified.
				if (Editor.UseCorporateDefault)
					_dialog.ApplyAndSaveButton.Enabled	=	Editor.PreferencesModified;
			}
			_dialog.ApplyButton.Click	+=	new EventHandler(ApplyButton_Click);
			_dialog.ApplyAndSaveButton.Click	+=	new EventHandler(ApplyAndSaveButton_Click);
			localpref.PropertiesChangedEvent	+=	new EventHandler(PropertiesChanged);
			_dialog.Closing				+=	new CancelEventHandler(_dialog_Closing);

			_dialogDefaultTitle	=	_dialog.Text + " - ";
			_editorPrefFileName = Editor.PreferencesPathFileName;
			// A dialog file left over from an earlier opening takes precedence over the editor's
			// file.
			if (_dialogPrefFileName == null)
				_dialogPrefFileName	=	_editorPrefFileName;
			// The title shows (modified) from the start when the editor is already flagged as
			// modified.
			dialogprefmodified	=	Editor.PreferencesModified;
			_setDialogTitle();			

			localpref.PreferencesUIOverrides = _uistrings;  
			MyPropertyGrid.SelectedObject	=	localpref;         

			// Climbs from the current selection to the root grid item and selects its first child,
			// so the grid opens at the first category.
			if (MyPropertyGrid.SelectedGridItem != null)
			{
				GridItem ParentRow = MyPropertyGrid.SelectedGridItem;
				while(ParentRow.Parent != null)
					ParentRow = ParentRow.Parent;

				MyPropertyGrid.SelectedGridItem = ParentRow.GridItems[0];
			}
			// Restored only after SelectedObject is set, because binding an object rebuilds the
			// grid items.
			_dialog.RestorePersistedExpandedCategories();
			
			_dialog.ShowDialog();

			FireActionPerformedEvent(sender,e); 
		}

		#endregion // Standard Action Member Functions 
		/// <summary>
		/// Set by the first grid edit and cleared by Load, successful saves and Reset. Apply copies
		/// it to the editor without clearing it, so the editor stays marked modified until a save.
		/// </summary>
		private bool dialogprefmodified;
	}
}
