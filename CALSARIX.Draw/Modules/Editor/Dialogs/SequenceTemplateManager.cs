/*
 * Runs a dialog for browsing sequence template categories, editing one template's structure and
 * attachment points in an embedded preview, and then updating, adding, removing, resetting or
 * exporting templates. The constructor copies the toolbar contents list and fills the category
 * combo; choosing a category fills the list view, and choosing a row calls UpdateDetailFields,
 * which loads a copy of the template molecule through SetMolecule. Clicks in the preview reach
 * attachTool_EditEvent, which rewrites attachment point and leaving group Sgroups on that working
 * copy for the order picked in numericUpDown1. The Update and Add handlers check the working copy
 * and write it back into an Abbreviation and the shared standard abbreviation store, then notify
 * the editor. The handlers share currentAbbreviation, currentItem and molecule, and
 * GetCurrentContent reads the combo's selected index as an index into the copied list.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Nodes;

using CALSARIX.Draw.ClipboardAccess;
using Clipboard = CALSARIX.Draw.ClipboardAccess.Clipboard;


namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	/// <summary>
	/// Dialog for managing sequence templates.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public partial class SequenceTemplateManager : PropertiesDialog
	{
		#region variables
		
		/// <summary>
		/// Holds the same AbbreviationToolbarContents objects as the standard definition list, in
		/// the order they were offered to the combo, so GetCurrentContent can use the combo index
		/// directly; it stays null when no toolbar types are defined.
		/// </summary>
		ArrayList SequenceTemplateListCopy = null;
		/// <summary>
		/// The abbreviation shown in the detail fields; UpdateDetailFields does nothing when asked
		/// to show this same object again, and Update, Remove and Reset act on it.
		/// </summary>
		Abbreviation currentAbbreviation = null;
		/// <summary>
		/// The list view row for currentAbbreviation; Update replaces it with a rebuilt row and
		/// Remove deletes it.
		/// </summary>
		ListViewItem currentItem = null;

		/// <summary>
		/// Preview panel that takes the place of groupBox2 and whose action handler is attachTool.
		/// </summary>
		SequenceTemplateRendererContainer DrawingPanel = null;
		internal EditorModule Editor = null;
		/// <summary>
		/// Working copy of the shown structure; SetMolecule stores mol.Copy rather than the passed
		/// object, and only the Update and Add handlers write it back into an abbreviation.
		/// </summary>
		Molecule molecule = null;
		/// <summary>
		/// Set by DoubleClick_StructureBox when the dialog hides for canvas editing, read and
		/// cleared by SequenceTemplateManager_Load when the dialog is shown again.
		/// </summary>
		internal TD.SandDock.TabbedDocument StructureEditTab = null;
		internal bool ReturnEditorToSequeceView = false;

		/// <summary>
		/// Its preferences are set in the constructor with stereo labels off, empty stereo label
		/// texts and sequence view off.
		/// </summary>
		HeadlessRenderer.HeadlessRenderer hlr = new HeadlessRenderer.HeadlessRenderer();

		/// <summary>
		/// Fetched from the editor on first use in SetMolecule to expand contracted abbreviations.
		/// </summary>
		private ExpandContractAbbreviationTool expandTool = null;
		private SequenceEditorTool sequenceTool = null;
		/// <summary>
		/// Handles mouse edits in the preview; its EditEvent is wired to attachTool_EditEvent in
		/// AddDrawingPanel.
		/// </summary>
		private AttachmentPointTool attachTool = null;
		/// <summary>
		/// Assigned from outside; OpenExportTemplateDialog does nothing while it is null.
		/// </summary>
		internal ExportTemplateDialog exportTemplateDialog = null;
		#endregion

		internal string DisplayNameTextString
		{
			get
			{
				// The 3-letter box is shown only for amino acid and "-HUB" classes; for other
				// classes the short name is returned, so it also serves as the display name, the
				// superatom text and the duplicate check value.
				if( displayNameText.Visible )
					return displayNameText.Text;

				return oneLetterNameText.Text;
			}
		}

		public SequenceTemplateManager( System.Windows.Forms.Form owner, string title, EditorModule editor, SequenceEditorTool seqTool ) : base( owner, title)	
		{
        InitializeComponent();
			// Editor must be set before AddDrawingPanel, because the preview molecule and
			// attachment tool are only built when Editor is non-null.
			this.Editor = editor;
			sequenceTool = seqTool;
			AddDrawingPanel();

			// These preference changes apply to hlr only; the preview panel gets its own
			// DisplayPreferences in AddDrawingPanel.
			hlr.Preferences.DisplayChiralStereoLabels = StereoLabelsDisplayMode.Off;
			hlr.Preferences.AbsStereoLabelText = string.Empty;
			hlr.Preferences.AndStereoLabelText = string.Empty;
			hlr.Preferences.OrStereoLabelText = string.Empty;
			hlr.Preferences.MixedStereoLabelText = string.Empty;
			hlr.Preferences.ShowSequenceView = false;

         // With no definition list, or one with no toolbar types, SequenceTemplateListCopy stays
         // null and the combo and list stay empty.
         if ( (Sgroup.StandardAbbreviations.SequenceTemplateDefList != null) && (Sgroup.StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes.Count > 0) )
			{
            SequenceTemplateListCopy = new ArrayList();

				foreach(AbbreviationToolbarContents content in Sgroup.StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes)
				{
					SequenceTemplateListCopy.Add(content);
				}

				// Adds one combo entry per copied content and shows the first category.
				UpdateFields();
			}
		}

		//---------------------------------------------------
		private void AddDrawingPanel()
		{
			// Preview settings: stereo labels on, structure scaled to standard bond length,
			// leaving groups and internal groups drawn, sequence view off.
			DisplayPreferences pref = new DisplayPreferences();
			pref.DisplayChiralStereoLabels = StereoLabelsDisplayMode.On;
			pref.StructureScalingMode = StructureScalingMode.ScaleToStdBond;
			pref.LeavingGroupDisplay = true;
			pref.DisplayTerminalGroup = InternalTerminalGroupDisplay.ShortForm;
			pref.DisplayInternalLeavingGroup = true;
			pref.DisplayInternalGroup = InternalGroupDisplayMode.On;
			pref.ShowSequenceView = false;
			pref.BackColor = Color.Blue;

			if(Editor != null)
			{
				// The preview starts with an empty molecule bound to the editor and gets a
				// reference back to this dialog.
				DrawingPanel = new SequenceTemplateRendererContainer( new Molecule(Editor), pref );
				DrawingPanel.seqTempManager = this;
                
				// The attachment tool reports each atom or bond click through EditEvent;
				// attachTool_EditEvent turns it into attachment point edits.
				attachTool = new AttachmentPointTool(Editor, null);
				attachTool.EditEvent += new EditEventHandler(attachTool_EditEvent);
					
				DrawingPanel.ActionHandler = attachTool;
			}

			// The preview takes groupBox2's position and size, then replaces it in groupBox1, so
			// the designer placeholder only fixes the layout.
			DrawingPanel.Location = groupBox2.Location;
			DrawingPanel.Size = groupBox2.Size;
			
			groupBox1.Controls.Remove(groupBox2);
			groupBox1.Controls.Add(DrawingPanel);
		}

		//---------------------------------------------------
		internal string GetCurrentClass(Abbreviation abbr)
		{
			// Resolves the class in this order: the abbreviation's ClassName, then its MolType,
			// then the current toolbar's Class, then the toolbar's Name, else empty. Example:
			// ClassName empty and MolType "AA" gives "AA"; passing null skips straight to the
			// toolbar values.
			if( abbr != null )
			{
				string strClass = abbr.ClassName;
				if( strClass == null || strClass.Length <= 0 )
				{
					if ( (abbr.MolType != null) && (abbr.MolType.Length > 0) )
						strClass = abbr.MolType;
				}

				if( !string.IsNullOrEmpty(strClass) )
					return strClass;
			}

			// Used when abbr is null or has neither ClassName nor MolType.
			AbbreviationToolbarContents content = GetCurrentContent();
			if( content != null )
			{
				if( content.Class.Length > 0 )
					return content.Class;
				else
					return content.Name;
			}

			return string.Empty;
		}

		//---------------------------------------------------
		private void UpdateFields()
		{
			// Does nothing when the copy is null or empty, leaving the combo unfilled.
			if( ( SequenceTemplateListCopy != null) && (SequenceTemplateListCopy.Count > 0) )
			{
				foreach(AbbreviationToolbarContents content in SequenceTemplateListCopy)
				{
					string name = string.Empty;

					Folder folder = null;
					if(sequenceTool != null){
						// The sequence tool may map a toolbar name to a folder whose name is shown
						// instead.
						folder = sequenceTool.GetFolder(content.Name);
					}
					if(folder != null)
						name = folder.Name;
					else
						name = content.Name;

					// Only the displayed name changes; for example "PEP-HUB" is listed as "PEP
					// Central Library", while the content keeps its own Name.
					if(name.Contains("-HUB"))
					{
						name = name.Replace("-HUB"," Central Library");
					}

					// Empty names are not added to the combo even though their content stays in
					// SequenceTemplateListCopy.
					if(!string.IsNullOrEmpty(name))
						ToolbarTypeCombo.Items.Add(name);
					
				}

				// Selects the first category and then loads the first content in the list
				// directly, so the list and detail fields are filled while the dialog is built.
				ToolbarTypeCombo.SelectedIndex = 0;
				AbbreviationToolbarContents newContent = SequenceTemplateListCopy[0] as AbbreviationToolbarContents;

				UpdateCurrentContent(newContent);
			}
		}

		//---------------------------------------------------
		private void UpdateCurrentContent(AbbreviationToolbarContents currentContent)
		{
			// A null content leaves the current list and details as they are.
			if( currentContent == null )
				return;

			if( currentContent.AbbreviationList.Count >= 0 )
			{
				// Items are cleared first, then BeginUpdate holds redrawing until EndUpdate after
				// all rows are added.
				AbbreviationListView.Items.Clear();
				AbbreviationListView.BeginUpdate();

				// For each toolbar strip of the editor whose group MolType equals this content's
				// name and which has no items yet, its group is handed to the template group
				// selector, when one exists.
				foreach(AbbreviationToolStrip atoolStrip in Editor.AbbrevationToolbarList)
				{
					if(currentContent.Name.Equals(atoolStrip.Group.MolType) && atoolStrip.Items.Count <= 0 && Editor.TemplGroupSelector != null)
					{
						Editor.TemplGroupSelector.AddToTemplateStore(atoolStrip.AbbreviationGroup);
					}
				}

				// Each row's columns follow the designer headers in order: short display name,
				// 3-letter name, full name, class, natural replacement, comment.
				foreach(Abbreviation abbr in currentContent.AbbreviationList)
				{
					ListViewItem item = new ListViewItem(abbr.GetOneLetterDisplayName());	
					item.SubItems.Add(abbr.DisplayName);
					item.SubItems.Add(abbr.FullName);

					// The class column uses ClassName, falling back to MolType only when the main
					// Sgroup is a sequence abbreviation.
					string strClass = abbr.ClassName;
					Sgroup mainSgroup = (abbr.MolFileContent != null) ? abbr.MolFileContent.GetMainAbbrev() : null;

					if( strClass == null || strClass.Length <= 0 )
					{
						if( mainSgroup != null && mainSgroup.IsSequenceAbbreviation() )
							strClass = abbr.MolType;
					}

					// Structures with no main Sgroup, or whose main Sgroup is not a sequence
					// abbreviation, always show an empty class, even when ClassName is set.
					if( mainSgroup == null || !mainSgroup.IsSequenceAbbreviation())
					{
						strClass = "";
					}

					// "HELM-AA" is shown as "AA", and a "-HUB" class shows only the text before
					// "-HUB", so "PEP-HUB" becomes "PEP".
					if(strClass.Equals("HELM-AA"))
						item.SubItems.Add("AA");
					else if(strClass.Contains("-HUB"))
						item.SubItems.Add(strClass.Substring(0, strClass.IndexOf("-HUB")));
					else
						item.SubItems.Add(strClass);

					// A natural replacement stored on the main Sgroup wins; "x" in either case is
					// shown as blank; otherwise the abbreviation's NatreplaceName is used, else
					// blank.
					if( (mainSgroup != null) && !string.IsNullOrEmpty(mainSgroup.NatrePlace) )
					{
						if(!mainSgroup.NatrePlace.ToLower().Equals("x"))
							item.SubItems.Add(mainSgroup.NatrePlace);
						else
							item.SubItems.Add("");
					}
					else if( (abbr != null) && !string.IsNullOrEmpty(abbr.NatreplaceName) )
					{
						item.SubItems.Add(abbr.NatreplaceName);
					}
					else
					{
						item.SubItems.Add("");
					}

					// The comment column falls back to TemplateDate; when both are empty no sub
					// item is added, so that row has one column fewer.
					if(string.IsNullOrEmpty(abbr.Comment))
					{
						if(!string.IsNullOrEmpty(abbr.TemplateDate))
						{
							item.SubItems.Add(abbr.TemplateDate);
						}
					}
					else
					{
						item.SubItems.Add(abbr.Comment);
					}

					// The selection, update and remove handlers read the abbreviation back from
					// Tag and fall back to GetAbbreviationWithDisplayNameMatch when it is null.
					item.Tag = abbr;

					AbbreviationListView.Items.Add(item);
				}

				AbbreviationListView.EndUpdate();

				// Selects the first row and shows its details; if the selection event already
				// showed this abbreviation, the guard in UpdateDetailFields makes the call below
				// do nothing.
				if( currentContent.AbbreviationList.Count > 0 )
				{
					AbbreviationListView.Items[0].Selected = true;
					Abbreviation selectedAbbr = AbbreviationListView.Items[0].Tag as Abbreviation;
					if( selectedAbbr == null)
						selectedAbbr = GetAbbreviationWithDisplayNameMatch(AbbreviationListView.Items[0].Text);

					UpdateDetailFields(selectedAbbr, AbbreviationListView.Items[0]);
				}
				else
				{
					// An empty category clears the detail fields and preview.
					ClearDetailFields();
				}
			}
		}

		//---------------------------------------------------
		private void UpdateDetailFields(Abbreviation currentAbbr, ListViewItem curItem)
		{
			// Runs only for a non-null abbreviation other than the one already shown, so
			// reselecting the same row keeps any unsaved text in the boxes.
			if( (currentAbbreviation != currentAbbr) && (currentAbbr != null) )
			{
				// Loads a copy of the template's stored molecule into the preview before the
				// fields are filled.
				SetMolecule( currentAbbr.MolFileContent );

				AbbreviationToolbarContents content = GetCurrentContent();
				string modClass = GetCurrentClass(currentAbbr);

				Sgroup mainSgroup = (currentAbbr.MolFileContent != null) ? currentAbbr.MolFileContent.GetMainAbbrev() : null;

				// Read-only toolbars hide every editing control and lock the text boxes; editable
				// ones show them all, and the blocks below then hide what does not apply to this
				// class.
				if( (content != null) && (content.Editable == false) )
				{
					EditableLabel.Visible = true;
					label11.Visible = false;
					label13.Visible = false;
					checkBox_attachments.Visible = false;
					groupBoxAttachmentAtom.Visible = false;
					pasteButton.Visible = false;
					RemoveButton.Visible = false;
					AddAsNewButton.Visible = false;
					UpdateButton.Visible = false;
					ResetButton.Visible = false;
					classNameText.ReadOnly = true;
					oneLetterNameText.ReadOnly = true;
					displayNameText.ReadOnly = true;
					fullNameText.ReadOnly = true;
					commentText.ReadOnly = true;
				}
				else
				{
					EditableLabel.Visible = false;
					label11.Visible = true;
					label13.Visible = true;
					checkBox_attachments.Visible = true;
					groupBoxAttachmentAtom.Visible = true;
					pasteButton.Visible = true;
					RemoveButton.Visible = true;
					AddAsNewButton.Visible = true;
					UpdateButton.Visible = true;
					ResetButton.Visible = true;
					classNameText.ReadOnly = false;
					oneLetterNameText.ReadOnly = false;
					displayNameText.ReadOnly = false;
					fullNameText.ReadOnly = false;
					commentText.ReadOnly = false;
				}

				// Only "AA", "dAA", "HELM-AA" and any class containing "-HUB" show the 3-letter
				// name box; otherwise DisplayNameTextString falls back to the short name.
				if (modClass == "AA" || modClass == "dAA" || modClass == "HELM-AA" || modClass.Contains("-HUB") ) 
				{
					displayNameText.Visible = true;
					label2.Visible = true;
					label10.Visible = true;
				}
				else
				{
					displayNameText.Visible = false;
					label2.Visible = false;
					label10.Visible = false;
				}

				// "SAG" classes and structures that are not sequence abbreviations lose the
				// attachment point editor and the class field; on editable toolbars they get the
				// explanation label and the store-as-abbreviated check box instead.
				if( modClass.Contains("SAG") || (mainSgroup == null) || !mainSgroup.IsSequenceAbbreviation() )
				{
					groupBoxAttachmentAtom.Visible = false;
					label11.Visible = false;
					classLabel.Visible = false;
					classNameText.Visible = false;

					if( (content == null) || content.Editable )
					{
						label13.Visible = true;
						checkBox_attachments.Visible = true;
					}
				}
				else
				{
					// Sequence abbreviations show the class field and, on editable toolbars, the
					// attachment point editor.
					checkBox_attachments.Visible = false;
					label13.Visible = false;

					classLabel.Visible = true;
					// The class box is filled only when a class was found.
					if(!string.IsNullOrEmpty(modClass))
					{
						classNameText.Visible = true;
						classNameText.Text = modClass;
					}

					if( (content == null) || content.Editable )
					{
						label11.Visible = true;
						groupBoxAttachmentAtom.Visible = true;
					}
				}
					
				displayNameText.Text = currentAbbr.DisplayName;
				fullNameText.Text = currentAbbr.FullName;
				oneLetterNameText.Text = currentAbbr.GetOneLetterDisplayName();
				//comment
				if( string.IsNullOrEmpty(currentAbbr.Comment) )
				{
					// An empty Comment shows TemplateDate in the comment box, so saving without
					// editing stores that date as the comment.
					commentText.Text = currentAbbr.TemplateDate;
				}
				else
				{
					commentText.Text = currentAbbr.Comment;
				}
				
				//Natural Replacement
				if( (mainSgroup != null) && !string.IsNullOrEmpty(mainSgroup.NatrePlace) )
				{
					// The stored form is "class/short name", split by GetSubstring; for example
					// "AA/A" gives class "AA" and short name "A".
					natreClassNameText.Text = GetSubstring( mainSgroup.NatrePlace, "CLASS" );
					natreOneLetterNameText.Text = GetSubstring( mainSgroup.NatrePlace, "ONENAME" );
				}
				else if( (currentAbbr != null) && !string.IsNullOrEmpty( currentAbbr.NatreplaceName) )
				{
					natreClassNameText.Text = GetSubstring( currentAbbr.NatreplaceName, "CLASS" );
					natreOneLetterNameText.Text = GetSubstring( currentAbbr.NatreplaceName, "ONENAME" );
				}
				else
				{
					natreClassNameText.Text = string.Empty;
					natreOneLetterNameText.Text = string.Empty;
				}

				// Recorded after the fields are filled; SetResetButtonVisible reads
				// currentAbbreviation.
				currentAbbreviation = currentAbbr;
				currentItem = curItem;
				SetResetButtonVisible();
			}
		}

		//---------------------------------------------------
		private string GetSubstring(string mainString, string property)
		{
			// Any exception, such as a null input, leaves the result empty.
			string returnString = string.Empty;
			try
			{
				if( property.Equals("CLASS") )
				{
					// Text before the first "/"; without a slash IndexOf returns -1, Substring
					// throws, and the result stays empty.
					returnString = mainString.Substring( 0, mainString.IndexOf("/"));
				}
				else if( property.Equals("ONENAME") )
				{
					// Text after the last "/"; without a slash LastIndexOf gives -1, so the start
					// is 0 and the whole string is returned. Example: "AA/X/Y" gives "Y", and "AA"
					// gives "AA".
					returnString = mainString.Substring( mainString.LastIndexOf("/") + 1);
				}
			}
			catch
			{
			}

			return returnString;
		}

		//---------------------------------------------------
		private void ClearDetailFields()
		{
			// Shows an empty molecule; the natural replacement boxes and control visibility are
			// left as they were.
			SetMolecule( null );

			displayNameText.Text = "";
			fullNameText.Text = "";
			oneLetterNameText.Text = "";
			commentText.Text = "";
			classNameText.Text = "";

			currentAbbreviation = null;
			currentItem = null;
		}

		//---------------------------------------------------
		private void SetMolecule(Molecule mol)
		{
			// A null molecule is replaced by an empty one so the rest of the method always has a
			// structure.
			if( mol == null )
				mol = new Molecule();

			// Skipped only when the exact object already held is passed; since molecule is always
			// a copy, passing a template's own molecule again still reloads it.
			if( molecule != mol )
			{
				molecule = mol.Copy;
				
				// A main abbreviation stored contracted is expanded on the working copy so its
				// atoms can be clicked, and repositioned using the editor's label height.
				Sgroup superAbbr = molecule.GetMainAbbrevAll();
				if( superAbbr != null )
				{
					// The check box mirrors the stored state: checked when the structure was
					// stored contracted.
					if( checkBox_attachments.Visible && (superAbbr != null) )
					{
						checkBox_attachments.Checked = !(superAbbr.ExpandedFlag);
					}
						
					if(!superAbbr.ExpandedFlag)
					{
						if(expandTool == null)
						{
							// Fetched once and reused for later molecules.
							expandTool = Editor.GetTool( typeof(ExpandContractAbbreviationTool) ) as ExpandContractAbbreviationTool;
						}

						superAbbr = expandTool.ExpandFromAbbreviationName(superAbbr, molecule);
						superAbbr.RepositionStructureOnExpandContract(true, Editor.prefs.LabelHeight );
						superAbbr.ExpandedFlag = true;
					}
				}
				// Each new structure starts at order 1; when the box held another order, setting
				// it raises numericUpDown1_ValueChanged on the new working copy before the steps
				// below.
				numericUpDown1.Value = 1;
				int n = (int)numericUpDown1.Value;

                // For a structure with a main abbreviation, the tool is switched to multiple mode
                // and TemplateEditor marks the attachment point for order n.
                if (molecule.GetMainAbbrev() != null)
                {
                    if (DrawingPanel.ActionHandler is AttachmentPointTool)
                    {
                        (DrawingPanel.ActionHandler as AttachmentPointTool).Mode = AttachmentPointTool.ModeEnum.Multiple;
                    }

                    TemplateEditor.SetAttachmentPointInAbbrev(molecule, n);
                }
                // "SAG" toolbars mark attachment points on the whole molecule.
                if (GetCurrentContent().Name.Contains("SAG"))
                {
                    molecule.SetAttachmentPoints();
                }

                // Filling these boxes raises textBxLeavingGroupName_TextChanged and
                // comboBxDirection_SelectedIndexChanged when their values change, which write the
                // shown values back into the order-n leaving group and attachment point.
                UpdateLeavingGroupBox( molecule, n );	

				// The renderer gets the new working copy, then the panel is invalidated and the
				// renderer refreshed.
				MoleculeRenderer rend = DrawingPanel.RendererCanvas as Rendering.MoleculeRenderer;
				rend.AddMolecule(molecule);

				DrawingPanel.Invalidate();
				rend.UpdateContents();					
			}
		}

		//---------------------------------------------------
		void attachTool_EditEvent(object sender, System.EventArgs e)
		{
			AbbreviationToolbarContents content = GetCurrentContent();
			// Clicks on a read-only toolbar's structure change nothing.
			if( (content != null) && (content.Editable == false) )
			{
				return;
			}

			// n is the attachment order being edited, from 1 to 6 as set in the designer.
			int n = (int)numericUpDown1.Value;
			Sgroup superAbbr = molecule.GetMainAbbrevAll();
			molecule.GetNthLeavingGroup(n);

			if( sender is Atom )
			{
				// On "SAG" toolbars an atom click only flags the atom as an attachment point.
				if(GetCurrentContent().Name.Contains("SAG"))
				{
					((sender as Atom)).AttachmentPoint = true;
					return;
				}

				if( superAbbr != null )
				{
					// Looks for the attachment point whose leaving group ID encodes order n; the
					// first match handles the click and returns.
					ArrayList attachList = superAbbr.GetChildrenOfType( AttachmentPointSgroup.OTYPE );
					
					if(attachList != null)
					{
						for(int loop = attachList.Count - 1; loop >= 0; loop--)
						{
							AttachmentPointSgroup currentAttachPoint = (AttachmentPointSgroup)attachList[loop];
							
							if( (currentAttachPoint.LeavingGroupID)-64 == n ) //(int)('A') == 65 -target position
							{
								// Clicking a different atom moves this attachment point to it: any
								// leaving atom is detached first, then the clicked atom replaces
								// the old attachment atom.
								if( currentAttachPoint.AttachmentAtom != (sender as Atom) )
								{
									if( currentAttachPoint.Atoms.Count >= 2 )
									{
										//leaving atom is always set to second atom in collection
										Atom oldLeavingAtom = currentAttachPoint.Atoms[1] as Atom;
										// The leaving group's atoms are put back into the main
										// abbreviation before the group is destroyed, and the bond
										// to the attachment atom is taken out of the main
										// abbreviation.
										Sgroup leavingGroup = oldLeavingAtom.GetLeavingSgroupParent();

										if(leavingGroup != null)
										{
											foreach(Atom la in leavingGroup.Atoms)
											{
												superAbbr.AddChild(la);
											}

											leavingGroup.ExpandedFlag = true;
											leavingGroup.Destroy();

											Bond attachmentBond = currentAttachPoint.AttachmentAtom.GetBondTo(oldLeavingAtom);
											if(attachmentBond != null)
												superAbbr.RemoveChild(attachmentBond);
										}

										// The old leaving atom ends up in the main abbreviation
										// and no longer in the attachment point.
										if( !superAbbr.HasChild(oldLeavingAtom) )
											superAbbr.AddChild(oldLeavingAtom);

										currentAttachPoint.RemoveChild(oldLeavingAtom);
									}

									//Remove officail attachment atom from attachment Sgroup
									Atom oldAttachmentAtom = currentAttachPoint.AttachmentAtom;
									
									// The clicked atom is added before the old attachment atom is
									// removed, so the point keeps the clicked atom in place of the
									// old one.
									currentAttachPoint.AddChild( sender as Atom );
									currentAttachPoint.RemoveChild( oldAttachmentAtom );
								
									TemplateEditor.RefreshDataLabels(molecule, false);
									return;
								}
								else
								{
									// Clicking the current attachment atom again removes the
									// point: its leaving group is dissolved into the main
									// abbreviation as above and the point is destroyed.
									if( currentAttachPoint.Atoms.Count >= 2 )
									{
										Atom leaveAtom = currentAttachPoint.Atoms[1] as Atom;
										Sgroup leavingGroup = leaveAtom.GetLeavingSgroupParent();

										if(leavingGroup != null)
										{
											foreach(Atom la in leavingGroup.Atoms)
											{
												superAbbr.AddChild(la);
											}

											leavingGroup.ExpandedFlag = true;
											leavingGroup.Destroy();

											Bond attachmentBond = currentAttachPoint.AttachmentAtom.GetBondTo(leaveAtom);
											if(attachmentBond != null)
												superAbbr.RemoveChild(attachmentBond);
										}						
									}

									currentAttachPoint.Destroy();
									TemplateEditor.RefreshDataLabels(molecule, false);
									return;
								}
							}
						}
					}

					//Create a Attachment point
					AttachmentPointSgroup newPoint = new AttachmentPointSgroup();
					// The new point belongs to both the molecule and the main abbreviation; its ID
					// stores the order as n + 64, so order 2 gives 66.
					molecule.AddChild( newPoint );
					superAbbr.AddChild( newPoint );
					newPoint.AddChild( sender as Atom );
					newPoint.LeavingGroupID = n + 64;

					// The polarity comes from the direction combo's text, such as "right" giving
					// Right.
					AttachmentPointSgroup.LeavingGroupPolarityEnum lgtype = ComboString2LeavingGroupPolarity(comboBxDirection.Text);					
					newPoint.SetLeavingGroupPolarityString(AttachmentPointSgroup.LeavingGroupPolarity2String(lgtype));
					
					TemplateEditor.RefreshDataLabels(molecule, false);
				} 
				else
				{//No abbreviation
					// Without a main abbreviation, one is created around every atom first, then
					// the new point is added exactly as above.
					Sgroup superAbbreviation = CreateNewAbbrev( molecule );

					AttachmentPointSgroup newPoint = new AttachmentPointSgroup();
					molecule.AddChild( newPoint );
					superAbbreviation.AddChild( newPoint );
					newPoint.AddChild( sender as Atom );
					newPoint.LeavingGroupID = n + 64;

					AttachmentPointSgroup.LeavingGroupPolarityEnum lgtype = ComboString2LeavingGroupPolarity(comboBxDirection.Text);					
					newPoint.SetLeavingGroupPolarityString(AttachmentPointSgroup.LeavingGroupPolarity2String(lgtype));
					
					TemplateEditor.RefreshDataLabels(molecule, false);
				}
			}
			else if( sender is Bond )
			{
				// On "SAG" toolbars a bond click only flags the bond.
				if(GetCurrentContent().Name.Contains("SAG"))
				{
					((sender as Bond)).AttachmentPoint = true;
					return;
				}

				Bond activeBond = sender as Bond;
				// The bond end already flagged as an attachment point is the attachment atom, else
				// the second end; the other end becomes the leaving atom. Example: bond C–O with C
				// flagged gives attachment C and leaving O.
				Atom attachAtom = activeBond.GetAtom(0).AttachmentPoint? activeBond.GetAtom(0):activeBond.GetAtom(1);

				Atom sourceAtom = activeBond.GetOtherAtom(attachAtom);

				if( superAbbr != null )
				{
					// Only points whose ID matches order n are changed; a bond click never creates
					// a point, so the attachment atom must be set first.
					ArrayList attachList = superAbbr.GetChildrenOfType( AttachmentPointSgroup.OTYPE );

					if(attachList != null)
					{
						foreach(AttachmentPointSgroup currentAttachPoint in attachList)
						{
							if( (currentAttachPoint.LeavingGroupID)-64 == n )
							{
								Atom oldLeavingAtom;
                                // A point with a leaving atom is first cleared: that atom is
                                // removed, its bond to the attachment atom leaves the main
                                // abbreviation, and any leaving group is dissolved back into it.
                                if (currentAttachPoint.AtomCount >= 2)
								{
									oldLeavingAtom = (Atom)currentAttachPoint.Atoms[1];
									currentAttachPoint.RemoveChild(oldLeavingAtom);
									//remove bond from super abbreviation if exists

									Bond oldizLb = oldLeavingAtom.GetBondTo(currentAttachPoint.AttachmentAtom);
									if(oldizLb != null)
										superAbbr.RemoveChild(oldizLb);
								
									//remove old leaving atom's leaving sgroup and all children if exists
									Sgroup olderLeavingGroup = oldLeavingAtom.GetLeavingSgroupParent();
									if(olderLeavingGroup != null)
									{
										foreach(Atom la in olderLeavingGroup.Atoms)
										{
											superAbbr.AddChild(la);
										}

										olderLeavingGroup.ExpandedFlag = true;
										olderLeavingGroup.Destroy();
									}

									// Clicking the bond that leads to the current leaving atom
									// leaves the point without one, so a second click clears it;
									// another bond installs a new leaving atom and group.
									if(oldLeavingAtom != sourceAtom)
									{
										currentAttachPoint.AddChild(sourceAtom);

										Sgroup leavingGroup = CreateNewLeavingGroup(activeBond, sourceAtom, this.textBxLeavingGroupName.Text);
										
										if(leavingGroup != null)
										{
											foreach(Atom la in leavingGroup.Atoms)
											{
												superAbbr.RemoveChild(la);
											}
										}

										Bond rightLeavingBond = sourceAtom.GetBondTo(currentAttachPoint.AttachmentAtom);
										if(rightLeavingBond != null)
											superAbbr.AddChild( rightLeavingBond );
									}
								}
								else
								{
									// A point without a leaving atom takes the bond's far atom,
									// and the atoms on that side become a new leaving group
									// removed from the main abbreviation.
									currentAttachPoint.AddChild(sourceAtom);

									Sgroup leavingGroup = CreateNewLeavingGroup(activeBond, sourceAtom, this.textBxLeavingGroupName.Text);

									if(leavingGroup != null)
									{
										foreach(Atom la in leavingGroup.Atoms)
										{
											superAbbr.RemoveChild(la);
										}
									}

									Bond rightLeavingBond = sourceAtom.GetBondTo(currentAttachPoint.AttachmentAtom);
									if(rightLeavingBond != null)
										superAbbr.AddChild( rightLeavingBond );
								}
							}
						}
					}
				} 
			}
		}

		//---------------------------------------------------
		private Sgroup CreateNewLeavingGroup(Bond conBond, Atom leavingAtom, string LGText)
		{
			// Collects the atoms on leavingAtom's side of the bond; with none, no group is made
			// and null is returned.
			ArrayList atomList = conBond.GetConnectedPartOfAtoms(leavingAtom);

			if(atomList != null && atomList.Count > 0)
			{
				// The group is a contracted SUP of class "LGRP" holding those atoms and the bond,
				// labelled with the given text.
				Sgroup newSup = new Sgroup();
				molecule.AddChild( newSup );
				newSup.Type = "SUP";
				newSup.SuperatomClass = "LGRP";
				newSup.ExpandedFlag = false;

				foreach(Atom atom in atomList) 
				{
					newSup.AddChild(atom); 
				}

				newSup.AddChild(conBond);	
				newSup.Text = LGText;

				return newSup;
			}

			return null;
		}

		//---------------------------------------------------
		private Sgroup CreateNewAbbrev(Molecule mol)
		{
			// Builds an expanded SUP labelled with DisplayNameTextString, which also becomes the
			// molecule's superatom name.
			Sgroup superAbbreviation = new Sgroup();
			mol.AddChild( superAbbreviation );
			superAbbreviation.Type = "SUP";
			superAbbreviation.ExpandedFlag = true;
			superAbbreviation.Text = DisplayNameTextString;
			mol.SuperatomName = DisplayNameTextString;
            // GetCurrentContent indexes the list with SelectedIndex, and -1 would be out of range,
            // so the first category is selected when none is.
            if (ToolbarTypeCombo.SelectedItem == null)
                ToolbarTypeCombo.SelectedIndex = 0;
			// With null, GetCurrentClass returns the toolbar's Class or Name.
			superAbbreviation.SuperatomClass = GetCurrentClass(null);

			// Every atom of the molecule joins the new abbreviation.
			foreach(Atom newAtom in mol.Atoms) 
			{ 
				superAbbreviation.AddChild(newAtom); 
			}

			return superAbbreviation;
		}

		//---------------------------------------------------
		public void UpdateLeavingGroupBox(Molecule mol, int attachNum)
		{
			// Shows the order's leaving group text, or the default name when there is no group or
			// its text is empty; order 3 gives "LG3".
			Sgroup gp = mol.GetNthLeavingGroup(attachNum);
			if (gp!=null && gp.Text.Length>0)
			{
				textBxLeavingGroupName.Text = gp.Text;
			} else {
				textBxLeavingGroupName.Text = GenerateLGname(attachNum);
			}

			// An existing attachment point supplies the direction; otherwise order 1 defaults to
			// left, order 2 to right and any other order to cross.
			AttachmentPointSgroup attp = mol.GetNthAttachSgroup(attachNum);

			int index = -1;
			if(attp!=null)
				index = this.LeavingGroupPolarity2ComboIndex(attp.LeavingGroupPolarity);
			else
			{			
				switch(attachNum)
				{
					case 1:
						index = this.LeavingGroupPolarity2ComboIndex(AttachmentPointSgroup.LeavingGroupPolarityEnum.Left);
						break;
					case 2:
						index = this.LeavingGroupPolarity2ComboIndex(AttachmentPointSgroup.LeavingGroupPolarityEnum.Right);
						break;
					case 3:
						index = this.LeavingGroupPolarity2ComboIndex(AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross);
						break;
					default:
						index = this.LeavingGroupPolarity2ComboIndex(AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross);
						break;
				}
			}

			// FindString returns -1 for text not in the list, which clears the selection.
			comboBxDirection.SelectedIndex = index;
		}
    
		private static string GenerateLGname(int attachNum)
		{
			// Example: 2 gives "LG2".
			return "LG" + attachNum;
		}

		//---------------------------------------------------
		private static string LeavingGroupPolarity2ComboString(AttachmentPointSgroup.LeavingGroupPolarityEnum val)
		{
			// Any value not listed, including None, maps to "none", the first combo entry.
			string str = "none";
			switch(val)
			{
				case AttachmentPointSgroup.LeavingGroupPolarityEnum.Left:
					str = "left";
					break;
				case AttachmentPointSgroup.LeavingGroupPolarityEnum.Right:
					str = "right";
					break;
				case AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross:
					str="cross";
					break;
			}

			return str;
		}

		//---------------------------------------------------
		private int LeavingGroupPolarity2ComboIndex(AttachmentPointSgroup.LeavingGroupPolarityEnum val)
		{
			// FindString matches by prefix ignoring case; the four entries start with different
			// letters, so each text finds its own entry.
			string strVal = LeavingGroupPolarity2ComboString(val);
			return this.comboBxDirection.FindString(strVal);
		}

		//---------------------------------------------------
		private static AttachmentPointSgroup.LeavingGroupPolarityEnum ComboString2LeavingGroupPolarity(string strVal)
		{
			AttachmentPointSgroup.LeavingGroupPolarityEnum apVal = AttachmentPointSgroup.LeavingGroupPolarityEnum.None;
			// Texts longer than one character are matched against the combo names of every enum
			// value, with None when none matches; null, empty and one-character texts go to
			// AttachmentPointSgroup.String2LeavingGroupPolarity.
			if( ( strVal != null )&&( strVal.Length > 1 ) )
			{
				foreach(AttachmentPointSgroup.LeavingGroupPolarityEnum val in Enum.GetValues(typeof(AttachmentPointSgroup.LeavingGroupPolarityEnum)))
				{
					if( LeavingGroupPolarity2ComboString(val) == strVal )
					{
						apVal = val;
						break;
					}
				}
			}
			else
			{
				apVal = AttachmentPointSgroup.String2LeavingGroupPolarity( strVal );
			}

			return apVal;
		}

		//---------------------------------------------------
		private Abbreviation GetAbbreviationWithDisplayNameMatch(string text)
		{
			// Returns the first abbreviation in the current toolbar whose short display name
			// equals the row text, or null.
			AbbreviationToolbarContents content = GetCurrentContent();
			if( (content != null) && content.AbbreviationList.Count > 0 )
			{
				foreach(Abbreviation abbr in content.AbbreviationList)
				{
					if( text == abbr.GetOneLetterDisplayName() )
					{
						return abbr;
					}
				}
			}

			return null;
		}

		//---------------------------------------------------
		private void ToolbarTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Reloads the list and details for the newly chosen category.
			AbbreviationToolbarContents newContent = GetCurrentContent();
			UpdateCurrentContent(newContent);
		}

		//---------------------------------------------------
		private AbbreviationToolbarContents GetCurrentContent()
		{
			// An index past the end of the list gives null.
			if( SequenceTemplateListCopy.Count > ToolbarTypeCombo.SelectedIndex )
				return SequenceTemplateListCopy[ToolbarTypeCombo.SelectedIndex] as AbbreviationToolbarContents;
			else
				return null;
		}

		//---------------------------------------------------
		private void AbbreviationListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListView.SelectedListViewItemCollection selectedItems = AbbreviationListView.SelectedItems;

			if( selectedItems != null &&  selectedItems.Count > 0 )
			{
				ListViewItem item = selectedItems[0];

				// MultiSelect is off, so at most one row is selected; a row whose Tag is null is
				// matched by its short name.
				Abbreviation abbr = (Abbreviation)item.Tag;
				if( abbr == null )
					abbr = GetAbbreviationWithDisplayNameMatch( item.Text );

				UpdateDetailFields( abbr, item );
			}
		}

		//---------------------------------------------------
		private void B_UpdateButton_Click(object sender, EventArgs e)
		{
			// Updating keeps the template's identity, so changes to the class, short name or
			// 3-letter name are rejected with a hint to add a new template instead.
			if (MessageBox.Show(Owner, "Do you want to update the detail information on " + currentAbbreviation.GetOneLetterDisplayName() + " Template?", "Apply Change", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.None) == System.Windows.Forms.DialogResult.OK)
			{
				Abbreviation abbr = currentAbbreviation;

				if (string.Compare(abbr.ClassName, classNameText.Text) != 0)
				{
					MessageBox.Show("The Class Name - " + classNameText.Text + " - has changed. Use \"Add as new template\".", "Apply Change");
					return;
				}
				else if( string.Compare(abbr.GetOneLetterDisplayName(), oneLetterNameText.Text) != 0 )
				{
					MessageBox.Show("The Display Name (Short) - " + oneLetterNameText.Text + " - has changed. Use \"Add as new template\".", "Apply Change");
					return;
				}
				else if( string.Compare(abbr.DisplayName, DisplayNameTextString) != 0 )
				{
					MessageBox.Show("The Name (3-letter) - " + DisplayNameTextString + " - has changed. Use \"Add as new template\".", "Apply Change");
					return;
				}

				//Check the structure of abbreviation to see if there are valid attachment points in correct order
				if( !HasValidAttachmentPoints(molecule) )
				{
					// Non-"SAG" structures need order 1 to be a left and order 2 a right
					// attachment point, each with attachment and leaving atoms.
					MessageBox.Show("The structure needs both a left and right attachment point with the first one being left and the second being right. \nFor each attachment point, define the attachment atom and its bond to leaving atom.", "Invalid Structure");
					return;
				}
				
				// Only full name, short name, natural replacement and comment are copied from the
				// boxes.
				abbr.FullName = fullNameText.Text;
				abbr.OneLetterDisplayName = oneLetterNameText.Text;
				abbr.NatreClassName = natreClassNameText.Text;
				abbr.NatreDisplayName = natreOneLetterNameText.Text;
				// NatreplaceName is rebuilt as "class/name" only when both parts are filled, such
				// as "AA" and "A" giving "AA/A"; otherwise the previous value stays.
				if( !string.IsNullOrEmpty(abbr.NatreClassName) && !string.IsNullOrEmpty(abbr.NatreDisplayName) )
				{
					abbr.NatreplaceName = abbr.NatreClassName + "/" + abbr.NatreDisplayName;
				}

				abbr.Comment = commentText.Text;

				// Before the structure is compared and saved, the main abbreviation is contracted
				// and repositioned when the check box is hidden or checked, and then labelled with
				// the template's names.
				Sgroup superAbbr = molecule.GetMainAbbrevAll();
				if( superAbbr != null )
				{
					if(superAbbr.ExpandedFlag)
					{
						if(!checkBox_attachments.Visible || checkBox_attachments.Checked)
						{
							superAbbr.ExpandedFlag = false;
							if(Editor != null && Editor.Renderer != null)
							superAbbr.RepositionStructureOnExpandContract(false, Editor.Renderer.Preferences.LabelHeight);
						}
					}
					
					superAbbr.DisplayName = abbr.DisplayName;
					superAbbr.Text = abbr.GetOneLetterDisplayName();
					superAbbr.NatrePlace = abbr.NatreplaceName;
					molecule.Name = abbr.DisplayName;
				}
				{
					// Every other expanded Sgroup is contracted under the same check box rule.
					foreach(Sgroup sg in molecule.Sgroups)
					{
						if(sg.ExpandedFlag)
						{
							if(!checkBox_attachments.Visible || checkBox_attachments.Checked)
							{
								sg.ExpandedFlag = false;
							}
						}
					}
				}

				// On "SAG" toolbars TemplateEditor.MakeAttachmentPointFirst is applied to the
				// molecule before saving.
				if(GetCurrentContent().Name.Contains("SAG"))
				{
					TemplateEditor.MakeAttachmentPointFirst(molecule, this.Editor);
				}

				// The structure is rewritten only when there is no stored content, the structure
				// differs, or the natural replacement differs.
				if( (abbr.MolFileContent == null) || !Molecule.IsIdenticalStructure(molecule, abbr.MolFileContent) || IsNatreplaceChanged( molecule, abbr.MolFileContent ) )
				{
					// The first customization keeps the original molfile path so Reset can restore
					// it.
					if(!abbr.HasCustomizedStructure)
					{
						abbr.OriginalMolfile = abbr.MolFile;
					}

					// The customized structure goes to the custom templates folder; data labels
					// are removed before storing and put back afterwards for the preview.
					abbr.MolFile = GetCustomMolfilename(abbr);
					TemplateEditor.RemoveDataLabels( molecule );
					
					abbr.UpdateMolfileContent( molecule );
					TemplateEditor.RefreshDataLabels(molecule, false);
				}
				// The main abbreviation is expanded again so the preview stays editable.
				if(superAbbr != null && !superAbbr.ExpandedFlag)
				{
					superAbbr.ExpandedFlag = true;
					if(Editor != null && Editor.Renderer != null)
						superAbbr.RepositionStructureOnExpandContract(true, Editor.Renderer.Preferences.LabelHeight);
				}

				// Marks the templates as changed and asks the editor to refresh.
				Editor.SequenceTemplateModified = true;
				Editor.SetNeedRefresh();

				SetResetButtonVisible();

				// The row is rebuilt from the abbreviation and added anew; the old row is removed
				// first.
				if(currentItem != null)
				{
					ListViewItem newItem = new ListViewItem(currentAbbreviation.GetOneLetterDisplayName());	
					if (this.AbbreviationListView.Columns.Count > 3) {
					  newItem.SubItems.Add(currentAbbreviation.DisplayName);
					}
					
					newItem.SubItems.Add(currentAbbreviation.FullName);
					newItem.SubItems.Add(currentAbbreviation.ClassName);
					newItem.SubItems.Add(currentAbbreviation.NatreplaceName);
					newItem.SubItems.Add(currentAbbreviation.Comment);

					newItem.Tag = currentAbbreviation;

					currentItem.Remove();
					AbbreviationListView.Refresh();
					AbbreviationListView.Items.Add(newItem);
					AbbreviationListView.Refresh();

					currentItem = newItem;
				}
			}

			// Reached when the user cancels the confirmation too; the early returns for rejected
			// edits skip it.
			Editor.InvokeSequenceModified( SequenceTemplateEventArgs.SequenceModificationType.Modified );
		}

		//---------------------------------------------------
		private bool IsNatreplaceChanged(Molecule molecule1, Molecule molecule2)
		{
			// Either molecule being null counts as unchanged.
			if( molecule1 == null )
				return false;
			if( molecule2 == null )
				return false;

			bool isChanged = false;

			// Changed when one molecule has a natural replacement and the other does not, or when
			// their GetNaturalReplacement values compare unequal with !=.
			if( molecule1.HASNATREPLACE() != molecule2.HASNATREPLACE() )
			{
				isChanged = true;
			}
			else if( molecule1.GetNaturalReplacement() != molecule2.GetNaturalReplacement() )
			{
				isChanged = true;
			}

			return isChanged;
		}

		//---------------------------------------------------
		private void B_RemoveButton_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show(Owner, "Do you want to remove this " + currentAbbreviation.GetOneLetterDisplayName() + " Template permanently?", "Remove Template", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.None) == System.Windows.Forms.DialogResult.OK )
			{
				if( currentItem != null )
				{
					// The row's Tag gives the abbreviation, with a lookup by short name as
					// fallback.
					Abbreviation abbrToRemove = currentItem.Tag as Abbreviation;
					if( abbrToRemove == null )
						abbrToRemove = GetAbbreviationWithDisplayNameMatch( currentItem.Text );

					int removeIndex = AbbreviationListView.Items.IndexOf( currentItem );
					currentItem.Remove();

					if( abbrToRemove != null )
					{
						// The abbreviation is removed from the standard content of its class, when
						// that exists, and from the current toolbar's content.
						StandardAbbreviationContent stdContent = Sgroup.StandardAbbreviations.GetStandardAbbreviationContent(abbrToRemove.ClassName);
						if( stdContent != null )
							stdContent.RemoveAbbreviation( abbrToRemove );

						AbbreviationToolbarContents content = GetCurrentContent();
						if( content != null )							
							content.RemoveAbbreviation( abbrToRemove );
					}

					// After removal the first remaining row becomes current, or the details are
					// cleared when none remain.
					if (AbbreviationListView.Items.Count > 0)
					{
						currentItem = AbbreviationListView.Items[0];
						currentItem.Selected = true;
						Abbreviation selectedAbbr = currentItem.Tag as Abbreviation;
						if( selectedAbbr == null)
							selectedAbbr = GetAbbreviationWithDisplayNameMatch( currentItem.Text );

						UpdateDetailFields(selectedAbbr, currentItem);
					}
					else
						ClearDetailFields();
					
					AbbreviationListView.Invalidate();
				
					// Marks the change, requests a refresh and raises the Removed notification.
					Editor.SequenceTemplateModified = true;
					Editor.SetNeedRefresh();
					Editor.InvokeSequenceModified( SequenceTemplateEventArgs.SequenceModificationType.Removed );

					SetResetButtonVisible();
                }
			}
		}

		//---------------------------------------------------
		private void B_AddAsNewButton_Click(object sender, EventArgs e)
		{
			if( MessageBox.Show(Owner, "Do you want to add this " + oneLetterNameText.Text + " Template?", "Add Template", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.None) == System.Windows.Forms.DialogResult.OK )
			{
				//Check the structure of abbreviation to see if there are valid attachment points in correct order
				if( !HasValidAttachmentPoints(molecule) )
				{
					MessageBox.Show("The structure needs both a left and right attachment point with the first one being left and the second being right. \nFor each attachment point, define the attachment atom and its bond to leaving atom.", "Invalid Structure");
					return;
				}

				// The new template's class is taken from the class box, not from the shown
				// abbreviation.
				string className = classNameText.Text;
				AbbreviationToolbarContents content = GetCurrentContent();

				// A standard content for the class is created when missing; this happens before
				// the name checks below.
				StandardAbbreviationContent stdContent = Sgroup.StandardAbbreviations.GetStandardAbbreviationContent( className );
				if( stdContent == null )
				{
					stdContent = Sgroup.StandardAbbreviations.CreateNewStandardAbbreviationContent( className );
				}

				// The short name must not already be used as a short or 3-letter name in the
				// class, and the 3-letter name likewise. Example: adding short name "X" fails if
				// any template in the class already uses "X" as either name.
				if( stdContent.OneLetterDisplayNames != null && stdContent.OneLetterDisplayNames.Contains( oneLetterNameText.Text ) )
				{
					MessageBox.Show("The Display Name (Short)- " + oneLetterNameText.Text + " - already exists. Change the Display Name (Short) to something unique.", "Invalid Template Name");
					return;
				}
				if( stdContent.DisplayNames != null && stdContent.DisplayNames.Contains( DisplayNameTextString ) )
				{
					MessageBox.Show("The Name (3-letter)- " + DisplayNameTextString + " - already exists. Change the Name (3-letter) to something unique.", "Invalid Template Name");
					return;				
				}
				if( stdContent.DisplayNames != null && stdContent.DisplayNames.Contains( oneLetterNameText.Text ) )
				{
					MessageBox.Show("The Display Name (Short)- " + oneLetterNameText.Text + " - already exists. Change the Display Name (Short) to something unique.", "Invalid Template Name");
					return;				
				}
				if( stdContent.DisplayNames != null && stdContent.OneLetterDisplayNames.Contains( DisplayNameTextString ) )
				{
					MessageBox.Show("The Name (3-letter)- " + DisplayNameTextString + " - already exists. Change the Name (3-letter) to something unique.", "Invalid Template Name");
					return;				
				}
				// The short and 3-letter boxes must differ.
				if(string.Compare(oneLetterNameText.Text , displayNameText.Text) == 0 )
				{
					MessageBox.Show("The Name (3-letter) - " + displayNameText.Text + " and The Display Name (Short) -" + oneLetterNameText.Text + " - cannot be same.", "Apply Change");
					return;
				}

				// A structure identical to any stored template of the class is rejected, naming
				// that template.
				Abbreviation identAbbr = GetIdenticalStructure( molecule, stdContent );
				if( identAbbr != null )
				{
					MessageBox.Show("Template - " + identAbbr.DisplayName + " - has identical structure with current structure. \nModify current structure and try again.", "Invalid Structure");
					return;
				}

				// Builds the new abbreviation from the boxes; pseudo atom and star atom names
				// start empty.
				Abbreviation abbr = new Abbreviation();
				abbr.DisplayName = DisplayNameTextString;
				abbr.OneLetterDisplayName = oneLetterNameText.Text;
				abbr.PseudoAtomName = "";
				abbr.StarAtomName = "";
				abbr.FullName = fullNameText.Text;
				abbr.ClassName = className;
				abbr.Comment = commentText.Text;
				abbr.NatreClassName = natreClassNameText.Text;
				abbr.NatreDisplayName = natreOneLetterNameText.Text;
				if( !string.IsNullOrEmpty( natreClassNameText.Text ) && !string.IsNullOrEmpty( natreOneLetterNameText.Text )  )
				{
					abbr.NatreplaceName = abbr.NatreClassName + "/" + abbr.NatreDisplayName;
				}
				// The molfile path is derived from the currently shown abbreviation and the new
				// display name.
				abbr.MolFile = GenerateMolfileName(currentAbbreviation, abbr);

				// Data labels come off before the structure is contracted and saved.
				TemplateEditor.RemoveDataLabels( molecule );

				Sgroup superAbbr = molecule.GetMainAbbrevAll();
				if( superAbbr != null )
				{
					// Except on the "LINKER" toolbar, the main abbreviation is contracted when the
					// check box is hidden or checked, and every expanded Sgroup is contracted
					// without that check.
					if(superAbbr.ExpandedFlag && GetCurrentContent().Name != "LINKER")
					{
						if(!checkBox_attachments.Visible || checkBox_attachments.Checked)
						{
							superAbbr.ExpandedFlag = false;
							superAbbr.RepositionStructureOnExpandContract(false, Editor.Renderer.Preferences.LabelHeight);
						}
					}

					if(GetCurrentContent().Name != "LINKER")
					{
						{
							foreach(Sgroup sg in molecule.Sgroups)
							{
								if(sg.ExpandedFlag)
								{
									{
										sg.ExpandedFlag = false;
									}
								}
							}
						}
					}

					// A non-empty superatom class different from the class box is overwritten; an
					// empty one is left empty.
					if(superAbbr.SuperatomClass.Length > 0 && !superAbbr.SuperatomClass.Equals(className))
					{
						superAbbr.SuperatomClass = className;
					}

					superAbbr.DisplayName = abbr.DisplayName;
					superAbbr.Text = abbr.GetOneLetterDisplayName();
					superAbbr.NatrePlace = abbr.NatreplaceName;
					molecule.Name = superAbbr.DisplayName;
				}
				if(GetCurrentContent().Name.Contains("SAG"))
				{
					TemplateEditor.MakeAttachmentPointFirst(molecule, this.Editor);
				}

				// Saves the structure into the new abbreviation, then restores data labels and
				// expands the main abbreviation for the preview.
				abbr.UpdateMolfileContent( molecule );	
				TemplateEditor.RefreshDataLabels(molecule, false);

				if(superAbbr != null && !superAbbr.ExpandedFlag)
				{
					superAbbr.ExpandedFlag = true;
					superAbbr.RepositionStructureOnExpandContract(true, Editor.Renderer.Preferences.LabelHeight);
				}

				Editor.SequenceTemplateModified = true;
				Editor.SetNeedRefresh();

				// The new template becomes current and gets its own row.
				currentAbbreviation = abbr;
				ListViewItem item = new ListViewItem(currentAbbreviation.GetOneLetterDisplayName());	
				if (this.AbbreviationListView.Columns.Count > 3) {
				  item.SubItems.Add(currentAbbreviation.DisplayName);
				}

				item.SubItems.Add(currentAbbreviation.FullName);
				item.SubItems.Add(currentAbbreviation.ClassName);
				item.SubItems.Add(currentAbbreviation.NatreplaceName);
				item.SubItems.Add(currentAbbreviation.Comment);

				item.Tag = currentAbbreviation;

				AbbreviationListView.Items.Add(item);
				currentItem = item;

				// Registers the new abbreviation in the standard store under the current toolbar.
				AbbreviationToolbarContents toolBarContent = GetCurrentContent();
				if( toolBarContent != null )
				{
					Sgroup.StandardAbbreviations.AddNewAbbreviation( currentAbbreviation, toolBarContent );
				}

				Editor.InvokeSequenceModified( SequenceTemplateEventArgs.SequenceModificationType.Added );

				SetResetButtonVisible();
			}
		}

		//---------------------------------------------------
		private void B_ResetButton_Click(object sender, EventArgs e)
		{
			// Reset is offered only for a customized template whose original molfile path is
			// known.
			if( (currentAbbreviation != null) && currentAbbreviation.HasCustomizedStructure && (currentAbbreviation.OriginalMolfile != null ) )
			{
				if ( MessageBox.Show(Owner, "Do you want to reset structure of " + currentAbbreviation.GetOneLetterDisplayName() + " into original one?", "Reset Template", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.None) == System.Windows.Forms.DialogResult.OK )
				{
					// Restores the original path and clears the saved original and the loaded
					// content; the preview then shows whatever MolFileContent returns, or an empty
					// molecule when it returns null.
					currentAbbreviation.MolFile = currentAbbreviation.OriginalMolfile;
					currentAbbreviation.OriginalMolfile = null;
					currentAbbreviation.MolFileContent = null;
					SetMolecule( currentAbbreviation.MolFileContent );

					Editor.SequenceTemplateModified = true;
					Editor.SetNeedRefresh();

					ResetButton.Visible = false;
				}
			}
		}

		//---------------------------------------------------
		private void SetResetButtonVisible()
		{
			// On read-only toolbars Reset keeps the visibility UpdateDetailFields gave it.
			AbbreviationToolbarContents content = GetCurrentContent();
			if( (content != null) && content.Editable == false )
			{
				return;
			}

			// Shown only while the template has a customized structure and a stored original path.
			if( (currentAbbreviation != null) && currentAbbreviation.HasCustomizedStructure && (currentAbbreviation.OriginalMolfile != null) )
			{
				ResetButton.Visible = true;
			}
			else
			{
				ResetButton.Visible = false;
			}
		}

        #region Checks for abbreviation with identical structure exists in current Standard library
        //---------------------------------------------------
		private Abbreviation GetIdenticalStructure(Molecule currentMol, StandardAbbreviationContent content)
		{
			// Returns the first abbreviation whose stored molecule is identical to currentMol,
			// skipping ones without content, or null.
			foreach(Abbreviation abbr in content.AbbreviationList)
			{
				Molecule abbrMol = abbr.MolFileContent;
				if( (abbrMol != null) && Molecule.IsIdenticalStructure(abbrMol, currentMol) )
				{
					return abbr;
				}
			}

			return null;
		}
		#endregion

        #region Sequence Template medthods
        //---------------------------------------------------
		private string GetCustomMolfilename(Abbreviation abbr)
		{
			// The class folder is the last directory name of the current molfile path.
			string parentDirectory = Path.GetDirectoryName(abbr.MolFile);
			string currentAbbrMolfileName = Path.GetFileName(abbr.MolFile);

			string currentAbbrClassName =  parentDirectory.Substring(parentDirectory.LastIndexOf(Path.DirectorySeparatorChar)+1);

			string newMolfileName = abbr.MolFile;

			// A path already under "Custom Sequence Templates" is kept; otherwise it is rebuilt
			// there as class folder and file name. Example: "…\AA\G.mol" becomes the application
			// data path + "Custom Sequence Templates\AA\G.mol".
			if( !parentDirectory.Contains("Custom Sequence Templates") )
			{
				newMolfileName =  DrawUtil.ApplicationDataPathString + "Custom Sequence Templates" + Path.DirectorySeparatorChar +
					currentAbbrClassName + Path.DirectorySeparatorChar + currentAbbrMolfileName;
			}

			return newMolfileName;
		}

		//---------------------------------------------------
		private string GenerateMolfileName(Abbreviation oldAbbr, Abbreviation newAbbr)
		{
			// With an old abbreviation, the file takes the new display name and the old extension.
			if( oldAbbr != null )
			{
				string molfilePath = oldAbbr.MolFile;

				string directory = Path.GetDirectoryName( molfilePath );
				string currentAbbrClassName = directory.Substring(directory.LastIndexOf(Path.DirectorySeparatorChar)+1);

				string displayName = newAbbr.DisplayName;
				string extension = Path.GetExtension( molfilePath );

				string newMolfilePath;
				// A customized old template keeps its directory; otherwise the custom folder under
				// the old class folder name is used.
				if( oldAbbr.HasCustomizedStructure )
				{
					newMolfilePath = directory + System.IO.Path.DirectorySeparatorChar + displayName + extension;
				}
				else
				{
					newMolfilePath = DrawUtil.ApplicationDataPathString + "Custom Sequence Templates" + Path.DirectorySeparatorChar +
						currentAbbrClassName + Path.DirectorySeparatorChar + displayName + extension;
				}

				return newMolfilePath;
			}
			else
			{
				// Without an old abbreviation the folder is the toolbar name, or "Unnamed", and
				// the extension ".mol". Example: toolbar "AA" and name "Abc" give "…Custom
				// Sequence Templates\AA\Abc.mol".
				AbbreviationToolbarContents currentContent = GetCurrentContent();
				if( currentContent != null )
				{
					return DrawUtil.ApplicationDataPathString + "Custom Sequence Templates" + Path.DirectorySeparatorChar + currentContent.Name 
                        + Path.DirectorySeparatorChar + newAbbr.DisplayName + ".mol";
				}
				else
				{
					return DrawUtil.ApplicationDataPathString + "Custom Sequence Templates" + Path.DirectorySeparatorChar + "Unnamed"
                        + Path.DirectorySeparatorChar + newAbbr.DisplayName + ".mol";
				}
			}
		}

        //---------------------------------------------------
        private bool HasValidAttachmentPoints(Molecule mol)
        {
            // A null molecule never passes.
            if (mol == null)
            {
                return false;
            }
            // Non-"SAG" toolbars need a main abbreviation; "SAG" toolbars pass any non-null
            // molecule.
            Sgroup superAbbr = mol.GetMainAbbrev();
            AbbreviationToolbarContents c = GetCurrentContent();
            if (!c.Name.Contains("SAG") && superAbbr == null)
            {
                return false;
            }
            
            if (!(c.Name.Contains("SAG")))
            {
                // Orders 1 and 2 must exist with left and right polarity, in that order.
                AttachmentPointSgroup ap1Sgroup = superAbbr.GetNthAttachSgroup(1);
                AttachmentPointSgroup ap2Sgroup = superAbbr.GetNthAttachSgroup(2);

                if (ap1Sgroup == null || ap2Sgroup == null)
                {
                    return false;
                }

                if (ap1Sgroup.LeavingGroupPolarity != AttachmentPointSgroup.LeavingGroupPolarityEnum.Left || ap2Sgroup.LeavingGroupPolarity != AttachmentPointSgroup.LeavingGroupPolarityEnum.Right)
                {
                    return false;
                }

                // Fewer than two atoms means the point lacks a leaving atom.
                if (ap1Sgroup.AtomCount < 2 || ap2Sgroup.AtomCount < 2)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Paste structure into Template Editor medthods
        //---------------------------------------------------
		private void pasteButton_Click(object sender, System.EventArgs e)
		{
			PasteFromClipboard();
		}

		//---------------------------------------------------
		public void PasteFromClipboard()
		{
			// With nothing to paste, the user may copy from the canvas instead.
			if(!CanPaste)
			{
				if ( MessageBox.Show(Owner, "There is no structure in clipboard. Do you want to paste structure from canvas?", "Paste Structure", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.None) == System.Windows.Forms.DialogResult.OK )
				{
					Molecule mol = Editor.Molecule;
					// The canvas molecule qualifies only with exactly one fragment and at least
					// one atom; the fragment is selected and the copy action puts it on the
					// clipboard.
					if( mol != null && mol.GetChildrenOfType(Fragment.OTYPE) != null && mol.GetChildrenOfType(Fragment.OTYPE).Count == 1 && (mol.AtomCount >= 1) )
					{
						Fragment fr = mol.GetChild(Fragment.OTYPE) as Fragment;
						if(fr!= null)
							Editor.SelectObject(fr);

						CopyAction copyAction = Editor.GetAction(typeof(CopyAction)) as CopyAction;
						if(copyAction != null)
							copyAction.PerformAction(this, null);
					}
				}
			}

			// Checked again, so a copy from the canvas above can now be pasted.
			if(CanPaste)
			{
				Molecule mol = null;
				// Reads the CALSARIX CT clipboard format and converts it to molfile text.
				byte[] mols = Clipboard.ReadFromClipboard(Clipboard.MDLCT, DrawUtil.PortableMode);
				if (mols != null)
				{
					// The clipboard bytes are turned into molfile text with the application's
					// encoding, then parsed into a molecule.
					string molfile = Clipboard.BufferedMolfileToMolfile((new MemoryStream(mols)), DrawUtil.Encoding);
					mol = Editor.MolIO.ReadMoleculeFromString(molfile);
				}

				// A parse that yields null leaves the preview unchanged.
				if(mol != null)
				{
					MakeStructureReady(mol);

					SetMolecule(mol);
				}
			}
			else
			{
				MessageBox.Show(Owner, "There is no structure available for paste. Close this dialog and draw the structure on canvas.", "Paste Structure", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
			}
		}

		//---------------------------------------------------
		private void MakeStructureReady(Molecule mol)
		{
			// Without a current toolbar the molecule is left as it is.
			AbbreviationToolbarContents toolBarContent = GetCurrentContent();
			if( toolBarContent == null )
				return;

			// Wraps or repairs the structure so it has one main abbreviation the attachment tool
			// can work on.
			Sgroup superAbbr = mol.GetMainAbbrev();
			if( superAbbr == null )
			{
                // A "SAG" molecule already covered by an abbreviation of all atoms is kept
                // unchanged.
                if( !toolBarContent.Name.Contains("SAG") || (mol.GetAbbrevWithAllAtoms() == null) )
				{
					ArrayList collection = mol.GetChildrenOfType( Sgroup.OTYPE );
					
					if(collection != null)
					{
						// Abbreviation Sgroups are destroyed on "SAG" toolbars always, and
						// elsewhere only when there is more than one Sgroup.
						if( toolBarContent.Name.Contains("SAG") || (collection.Count > 1) )
						{
							for(int loop = collection.Count - 1; loop >= 0; loop--)
							{
								Sgroup sg = collection[loop] as Sgroup;
								if( sg != null && (sg).IsAbbreviation() )
								{	
									sg.Destroy();
								}
							}
						}
					}

					// Every atom is wrapped in a new expanded SUP with the toolbar name as class
					// and the 3-letter box text as label.
					superAbbr = new Sgroup();
					mol.AddChild( superAbbr );
					superAbbr.Type = "SUP";
					
					superAbbr.AddArrayListOfChildren( Atom.OTYPE, mol.Atoms, false );
                    if (ToolbarTypeCombo.SelectedItem == null)
                        ToolbarTypeCombo.SelectedIndex = 0;
					superAbbr.SuperatomClass = toolBarContent.Name;
					superAbbr.Text = displayNameText.Text;
					superAbbr.ExpandedFlag = true;
				}
			}
			else
			{
                // Selects the first category when none is selected so toolbarContent matches the
                // combo.
                if (ToolbarTypeCombo.SelectedItem == null)
                {
                    ToolbarTypeCombo.SelectedIndex = 0;
                }
				// An existing main abbreviation is reassigned to this toolbar's class and its
				// sequence ID reset to 0.
				superAbbr.SuperatomClass = toolBarContent.Name;
				superAbbr.SequenceID = 0;
				if(mol.AtomCount > 0)
				{
					// Atoms outside the main abbreviation are pulled into it.
					foreach(Atom atom in mol.Atoms)
					{
						if( !superAbbr.HasChild(atom) )
						{
							AttachmentPointSgroup apSGroup = atom.GetParent(AttachmentPointSgroup.OTYPE) as AttachmentPointSgroup;
                            // Terminal leaving atoms stay in their leaving groups, which are
                            // contracted: atoms in a leaving group with at most one bond that are
                            // the leaving atom of their attachment point.
                            if ((atom.GetLeavingSgroupParent() != null) && (atom.BondCount <= 1) && apSGroup != null && (apSGroup.LeavingAtom == atom))
							{
								{
									atom.GetLeavingSgroupParent().ExpandedFlag = false;
									continue;
								}
							}

							// Any other outside atom joins the main abbreviation and loses its
							// leaving group.
							superAbbr.AddChild(atom);
							
							Sgroup leavingGroup = atom.GetLeavingSgroupParent();
							if(leavingGroup != null)
							{
								leavingGroup.Destroy();
							}

							// A pulled-in leaving atom is dropped from its attachment point, and
							// its bond to the attachment atom leaves the main abbreviation.
							if( (apSGroup != null) && (apSGroup.LeavingAtom == atom) )
							{
								Bond attBond = apSGroup.AttachmentAtom.GetBondTo( atom );
								if( (attBond != null) && superAbbr.HasChild(attBond) )
								{
									superAbbr.RemoveChild( attBond );
								}

								apSGroup.RemoveChild( atom );
							}
						}
					}

					// When several Sgroups remain, all but the main abbreviation and leaving
					// groups are destroyed.
					ArrayList collection = mol.GetChildrenOfType( Sgroup.OTYPE );
					
					if( (collection != null) && (collection.Count > 1) )
					{
						for(int loop = collection.Count - 1; loop >= 0; loop--)
						{
							Sgroup sg = collection[loop] as Sgroup;
                            if ((sg != null) && (sg != superAbbr) && !sg.IsLeavingGroup())
							{	
								sg.Destroy();
							}
						}
					}
				}
			}
		}

		//---------------------------------------------------
		public bool CanPaste
		{
			// Any exception while checking the clipboard counts as nothing to paste.
			get
			{
				try
				{
					return Clipboard.CanPasteFrom();
				}
				catch(System.Exception)
				{
				}
		
				return false;
			}
		}   
		#endregion
		//---------------------------------------------------
		private void numericUpDown1_ValueChanged(object sender, System.EventArgs e)
		{
            // Changing the order re-marks the attachment point for the new order and refills the
            // name and direction boxes.
            if (molecule != null)
            {
                try
                {
                    int n = (int)numericUpDown1.Value;
                    // Errors are logged, and the preview is refreshed either way.
                    molecule.RemoveAttachmentPoints();
                    TemplateEditor.SetAttachmentPointInAbbrev(molecule, n);
                    UpdateLeavingGroupBox(molecule, n);
                }
                catch (Exception exception)
                {
                   Log.Error(exception);
                }

                (DrawingPanel.RendererCanvas as Rendering.MoleculeRenderer).AddMolecule(molecule, true);
                DrawingPanel.Invalidate();
                DrawingPanel.RendererCanvas.Refresh();
                (DrawingPanel.RendererCanvas as Rendering.MoleculeRenderer).Refresh();
            }
		}

		//---------------------------------------------------
		private void comboBxDirection_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Order 1 must be left and order 2 right; picking another direction for them is put
			// back, which runs this handler again with the corrected text.
			int n = (int)numericUpDown1.Value;
			if(n == 1 && !this.comboBxDirection.Text.StartsWith("l") )
			{
				this.comboBxDirection.SelectedIndex = LeavingGroupPolarity2ComboIndex(AttachmentPointSgroup.LeavingGroupPolarityEnum.Left);
			}
			if(n == 2 && !this.comboBxDirection.Text.StartsWith("r") )
			{
				this.comboBxDirection.SelectedIndex = LeavingGroupPolarity2ComboIndex(AttachmentPointSgroup.LeavingGroupPolarityEnum.Right);
			}
			
			// Stores the first letter of the direction as the polarity code, with "cross" becoming
			// "x"; for example "left" gives "l", and an empty text gives a space.
			AttachmentPointSgroup attachPointGroup = molecule.GetNthAttachSgroup(n);
			if( attachPointGroup != null )
			{
				string val = comboBxDirection.Text;
				string atCode = " ";
				if ( val != null && val.Length > 0)
				{
					atCode = val[0].ToString();
					if (atCode == "c") {
						atCode = "x";
					}
				}
				attachPointGroup.SetLeavingGroupPolarityString(atCode);
			}
		}

		//---------------------------------------------------
		private void textBxLeavingGroupName_TextChanged(object sender, System.EventArgs e)
		{
			// Only an existing leaving group for the current order is renamed.
			int n = (int)numericUpDown1.Value;
			Sgroup gp = molecule.GetNthLeavingGroup(n);
			if(gp!=null)
			{
				string text = textBxLeavingGroupName.Text;
				// An empty box falls back to the default name, so order 2 becomes "LG2".
				if (text.Length == 0 )
				{
					text = GenerateLGname(n);
				}
				gp.Text = text;
				molecule.redrawAll = true;
                (DrawingPanel.RendererCanvas as Rendering.MoleculeRenderer).AddMolecule(molecule);
                DrawingPanel.Invalidate();
			}
		}

		
		#region handle structre box region
		//---------------------------------------------------
		internal void DoubleClick_StructureBox()
		{
			// Read-only toolbars cannot be edited on the canvas.
			AbbreviationToolbarContents content = GetCurrentContent();
			if( (content != null) && content.Editable == false )
			{
				return;
			}

			DialogResult dlgRes = MessageBox.Show( this.Owner, 
				"After editing template structure, open Sequence Template Manager again to continue.", "Edit Structure", 
				MessageBoxButtons.OKCancel, MessageBoxIcon.None );

			if( dlgRes == DialogResult.OK )
			{
				this.Owner.Focus();
				// The dialog hides and a new editor tab opens for structure editing.
				this.Hide();

				Editor.CreateNewTab();

				// An empty structure opens an empty tab.
				if( molecule.AtomCount > 0 )
				{
					Molecule mol = molecule.Copy;

					TemplateEditor.RemoveDataLabels( mol );

					// The canvas copy has data labels removed and every Sgroup expanded.
					foreach(Sgroup sg in mol.Sgroups)
					{
						if( !sg.ExpandedFlag )
							sg.ExpandedFlag = true;
					}

					// The copy goes on the canvas only when the editor accepts it.
					if( Editor.AdjustStructureToDocument( mol, true, true ) )
						Editor.Molecule = mol;

					// Sequence view is switched off for editing and remembered so
					// SequenceTemplateManager_Load can turn it back on.
					if( Editor.Renderer.prefs.ShowSequenceView )
					{
						ReturnEditorToSequeceView = true;
						Editor.Renderer.prefs.ShowSequenceView = false;
					}
				}

				// Records the editing tab and registers this dialog with the sequence tool until
				// Load clears it.
				StructureEditTab = Editor.SandDockManager.ActiveTabbedDocument as TD.SandDock.TabbedDocument;
				if( sequenceTool != null )
					sequenceTool.EditTemplateManager = this;
			}
		}

		//---------------------------------------------------
		private void SequenceTemplateManager_Load(object sender, EventArgs e)
		{
			// Only after a canvas edit: the tab's molecule is copied, prepared and loaded into the
			// preview.
			if( StructureEditTab != null )
			{
				ScrollableMoleculeRendererContainer scrollableSpreadsheet = StructureEditTab.Tag as ScrollableMoleculeRendererContainer;
				if( scrollableSpreadsheet != null )
				{
					MoleculeRendererContainer canvas = scrollableSpreadsheet.DrawingPanel;

					if( canvas != null && canvas.RendererCanvas != null && (canvas.RendererCanvas as MoleculeRenderer).Molecule != null)
					{
						Molecule mol = (canvas.RendererCanvas as MoleculeRenderer).Molecule.Copy;
						if( mol != null )
						{
							MakeStructureReady( mol );
							SetMolecule( mol );
						}
					}
				}

				// The tab, the sequence view flag and the sequence tool link are cleared once
				// used.
				StructureEditTab = null;

				if( ReturnEditorToSequeceView )
				{
					Editor.Renderer.prefs.ShowSequenceView = true;
					ReturnEditorToSequeceView = false;
				}

				if( sequenceTool != null && (sequenceTool.EditTemplateManager != null) )
					sequenceTool.EditTemplateManager = null;
			}

			// Whenever a category is selected, the first one is selected again.
			if( ToolbarTypeCombo.SelectedIndex > -1 ) 
			{
				ToolbarTypeCombo.SelectedIndex = 0;
			}
		}		
		#endregion

		//---------------------------------------------------
		private void label2_Click(object sender, EventArgs e)
		{
			
		}

		//---------------------------------------------------
		private void exportButton_Click(object sender, EventArgs e)
		{
			OpenExportTemplateDialog();
		}

		//---------------------------------------------------
		public void OpenExportTemplateDialog()
		{
			// Shown modally only when a dialog has been assigned.
			if(exportTemplateDialog != null)
			{
				exportTemplateDialog.ShowDialog();
			}
		}
	}
}
