using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Provides support for drawing sequences.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	public abstract class SequenceToolBase : TemplateToolSupport, IFolderKeeper, CALSARIX.Draw.Modules.Editor.Actions.IPasteSupport
	{
		protected string templateGroupName;

		[CleanupHint( CleanupHint.Hint.NoChange )]
		public FolderArrayListCollection Folders;

		#region IPasteSupport Members

		public abstract bool PasteSequence(ArrayList theLines);

		#endregion

		#region IFolderKeeper Members

		#region Constructor

		public SequenceToolBase( GenericEditorModule editor, Widget w )
			: base( editor, w )
		{
		}
		#endregion Constructor

		/// <summary>
		/// Adds a group list (templates) to the Folders.
		/// </summary>
		/// <param name="folder"></param>
		/// <returns></returns>
		public bool AddFolder(Folder folder)
		{
			// The collection is created on first add, so the other members must handle null.
			if (Folders == null)
				Folders = new FolderArrayListCollection();

			// Make sure the item is not already present.
			bool found = false;
			foreach (Group grp in Folders)
			{
				if (grp.Equals(folder))
					found = true;
			}
			// Now add it and set the group
			if (!found && this.Editor.TemplGroupSelector != null)
			{
				Folders.Add(folder);
				// The group name always follows the most recently added folder.
				templateGroupName = folder.Name; 
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes a group list (templates).
		/// </summary>
		/// <param name="folder"></param>
		/// <returns></returns>
		public void RemoveFolder(Folder folder)
		{
			if (Folders != null)
			{
				if (Folders.Contains(folder))
					Folders.Remove(folder);
			}
		}

		/// <summary>
		/// Gets a Folder, Group List, based on the name, if exists.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public Folder GetFolder(string name)
		{
			if (Folders == null)
				return null;
			foreach (Group grp in Folders)
			{
				// Lookup matches the molecule type, not the folder name, and skips groups that are
				// not MolTypeGroup.
				if (grp is MolTypeGroup && (grp as MolTypeGroup).MolType.Equals(name))
					return grp;
			}
			return null;
		}

		/// <summary>
		/// Shows the Save dialog which allows to save the new Folder to the database.
		/// </summary>
		public bool SaveFolder()
		{
			// Uses the selector's Save
			TemplateGroupSelector sel = this.Editor.TemplGroupSelector;
			// With no selector there is nothing to save, and this counts as success.
			return sel != null ? sel.SaveFolder() : true;
		}

		#endregion IFolderKeeper Members

		// ---------------------------------------------------------------------
		#region IPasteSupport Members

		/// <summary>
		/// Determines whether we can paste.
		/// </summary>
		/// <param name="InfoData"></param>
		/// <returns></returns>
		public bool CanPaste(object InfoData)
		{
			return ClipDataPresent_SequenceTool();
		}

		/// <summary>
		/// This method will inspect the clipboard for a sequence, which is formated as a String.
		/// </summary>
		public static bool ClipDataPresent_SequenceTool()
		{
			IDataObject idat = Clipboard.GetDataObject();
			bool retVal = false;
			if (idat == null) return false;	// an empty clipboard gives no data object (Mono)

			// Any one of RTF, ANSI text or Unicode text is enough to enable pasting.
			if (idat.GetDataPresent(DataFormats.Rtf, false))
				retVal = true;
			else if (idat.GetDataPresent(DataFormats.Text, false))
				retVal = true;

			if (idat.GetDataPresent(DataFormats.UnicodeText, false))
				retVal = true;

			return retVal;
		}

		/// <summary>
		/// Handles pasting of an unknown string, for instance pasting of sequence string.
		/// </summary>
		/// <param name="action"></param>
		public bool Paste(CALSARIX.Draw.Modules.Editor.Actions.PasteAction action)
		{
			bool retVal = false;

			if (this.CanPaste(action) == true)
			{
				IDataObject idat = Clipboard.GetDataObject();
				if (idat != null) {
					// With autoconvert set to true, the clipboard may convert RTF or Unicode
					// content to a plain string here. Because of that, any format accepted by
					// CanPaste can reach this point.
					var s = idat.GetData(DataFormats.StringFormat, true);
					if (s != null)
					{
						String clipboardText = s.ToString();
						// If Length > 0 then interpret this as a string of text which possibly contains a sequence.
						if (clipboardText != null && clipboardText.Length > 0)
						{
							// Get all the characters and store in the ArrayList.
							string temp = string.Empty;
							ArrayList lines = new ArrayList();
							for (int i = 0; i < clipboardText.Length; i++)
							{
								// Both '\n' and '\r' end a line, so a CRLF pair only ends one
								// line, and the empty piece between them is skipped. For example,
								// "AC\r\n\r\nGT" gives two lines, "AC" and "GT".
								if (clipboardText[i].Equals('\n') || clipboardText[i].Equals('\r'))
								{
									// Blank lines are never passed on, so PasteSequence only ever
									// receives non-empty strings.
									if (temp.Length > 0)
										lines.Add(temp);
									temp = string.Empty;
								}
								else
									temp += clipboardText[i].ToString();
							}
							// Add the last piece of string, if any.
							if (temp.Length > 0)
								lines.Add(temp);

							// See if it's actually a sequence. Attempt to paste this as a structure.
							// A succesfull paste in this case will occur if the string was indeed a sequence.
							if (lines != null && lines.Count > 0)
							{
								// The result of the paste is the result of PasteSequence, so a
								// derived tool decides what counts as a valid sequence.
								retVal = this.PasteSequence(lines);
								if (retVal == false)
								{
									// On failure the raw clipboard text is shown as the message,
									// so the user sees what was rejected. If Integrator is not a
									// Form, the cast yields null and the box has no owner.
									MessageBox.Show(this.Editor.Integrator as System.Windows.Forms.Form, clipboardText, "Unable to paste this text as a sequence");
								}
							}
						}
					}
				}
			}
			return retVal;
		}
		#endregion IPasteSupport Members

		// --------------------------------------------------------------------------
		/// <summary>
		/// This method will see if the editor has selected residues and if so, it will replace those
		/// selected residues with the new residue:
		/// </summary>
		/// <param name="template"></param>
		/// <param name="canvas"></param>
		/// <returns></returns>
		public virtual int ReplaceSelectedResidues(Molecule template, Canvas canvas)
		{
			// By default no residues are replaced, and the count is zero.
			return 0;
		}

		/// <summary>
		/// Sets the current template, located in the templ button, if any.
		/// </summary>
		/// <param name="template"></param>
		/// <returns></returns>
		public virtual SequenceTool.TemplateErrorEnum SetTemplate(Molecule template, TD.SandBar.ButtonItemBase btn)
		{
			// By default templates are rejected; derived tools override this.
			return SequenceTool.TemplateErrorEnum.OtherError;
		}
	}
}
