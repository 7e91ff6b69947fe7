/*
 * Builds the entries of a "Paste As" submenu from flavor widgets, each pairing a display name with
 * a format tag. It then enables only the entries that fit the current clipboard content and, on
 * click, pastes that content as a structure or picture or appends it converted to the chosen text
 * format. MenuPopup, Popup and mi_Click share cached clipboard results in the popup fields: the
 * detected format, molecule, text and image. Later calls reuse these whenever the clipboard still
 * holds the same text or image. The MenuItem property must be set first, because it creates the
 * entries and supplies the base title.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;

using CALSARIX.Draw;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
	/// <summary>
	/// PasteAsAction builds the "Paste As" menu and pastes the clipboard
	/// contents in the format chosen by the user
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	public class PasteAsAction : IDynamicMenu, IMenuPopupListener
	{
		/// <summary>
		/// One paste flavor read from a child widget: the label shown in the menu, the format tag
		/// stored in the item's Tag, and an optional shortcut.
		/// </summary>
		private struct flavorstruct
		{
			internal string name;
			internal string format;
			internal Keys shortcut;
		}

		private Widget widget;
		private EditorModule _editor;
		/// <summary>
		/// Cached results of the last clipboard inspection, written by MenuPopup, Popup and
		/// mi_Click and reused by the next call when the clipboard text or image has not changed.
		/// popuptext starts empty so the first text comparison has a defined value.
		/// </summary>
		private Image popupimage;
		private Molecule popupmol;
		private string popuptext = String.Empty;
		private string popupformat;
		private ToolStripMenuItem menuItem;
        private string basename;
		/// <summary>
		/// Holds flavorstruct values in widget child order, which is also the order of the menu
		/// entries.
		/// </summary>
		private ArrayList flavors = new ArrayList();

		/// <summary>
		/// Creates an PasteAsAction instance
		/// </summary>
		/// <param name="editor">The editor to perform this action</param>
		/// <param name="w">This widget is a "menu" widget that contains a list
		/// of widgets to seed menu items on demand based on primary MIME type
		/// for the clipboard data</param>
		public PasteAsAction( GenericEditorModule editor, Widget w)
		{
			this._editor = (EditorModule)editor;
			widget = w;
			// Each child widget becomes one flavor; with no children the flavor list stays empty
			// and the submenu gets no entries.
			ArrayList children = w.GetChildrenOfType(Node.XML_CHILD_ORDER);
			if( children != null && children.Count > 0 )
			{
				// Created on the first shortcut only and reused for the rest, so widgets without
				// shortcuts never need a converter.
				System.Windows.Forms.KeysConverter keysconverter = null;

				foreach( Widget widget in children )
				{
					flavorstruct flavor = new flavorstruct();
					flavor.name = widget.GetAttributeValue( "name" );
					flavor.format = widget.GetAttributeValue( "format" );
					String shortcut = widget.GetAttributeValue( "shortcut" );
					// A missing shortcut leaves the struct default, which is Keys.None.
					if( !String.IsNullOrEmpty( shortcut ) )
					{
						if( keysconverter == null )
						{
							keysconverter = new KeysConverter();
						}
						Object shortcutKeys = keysconverter.ConvertFromInvariantString( shortcut );
						// A string that does not convert to a Keys value gives Keys.None instead
						// of a cast failure.
						if( shortcutKeys is Keys )
							flavor.shortcut = (Keys)shortcutKeys;
						else
							flavor.shortcut = Keys.None;
					}
					flavors.Add( flavor );
				}
			}
		}

		/// <summary>
		/// Perform the actions of popping up the menu
		/// </summary>
		/// <param name="sender">Object triggering the action, a ToolStripItem</param>
		/// <param name="e">Ignored</param>
		public void Popup(Object sender, EventArgs e)
		{
			ToolStripMenuItem menu = sender as ToolStripMenuItem;
			if( menu == null )
				return;
			// With no open tab nothing can be pasted into, so every entry is disabled and
			// clipboard parsing is skipped.
			if( !_editor.HasTabs )
			{
				foreach( ToolStripMenuItem mi in menu.DropDown.Items )
				{
					mi.Enabled = false;
				}
				return;
			}
			String text = String.Empty;
			Image image = null;
			Molecule mol = null;
			String format = String.Empty;
			// A native structure on the clipboard (MDLCT or MDLSK data with no image or text) is
			// read afresh each time. Otherwise the cached image or the cached text result is
			// reused when it still matches, and only new text is run through FindTextFormat.
			DataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject() as DataObject;
			if( dataObject != null && CALSARIX.Draw.ClipboardAccess.Clipboard.CanPasteFrom() &&
					!dataObject.ContainsImage() && !dataObject.ContainsText() &&
					( dataObject.GetDataPresent("MDLCT") | dataObject.GetDataPresent("MDLSK") ) )
			{
				popupformat = format = "structure";
				PasteAction pasteAction = (PasteAction)_editor.GetAction(typeof(PasteAction), true );
				popupmol = mol = pasteAction.GetMolFromClipboard(false);
			}
			else if( popupimage != null && System.Windows.Forms.Clipboard.ContainsImage() )
			{
			    // Reuses the image captured by MenuPopup instead of reading it from the clipboard
			    // again.
			    image = popupimage;
			    format = popupformat;
			}
			else if( popuptext == System.Windows.Forms.Clipboard.GetText() )
			{
			    text = popuptext;
			    mol = popupmol;
			    format = popupformat;
			}
			else
			{
			    // New clipboard text: detect its format once and cache the text, format and
			    // molecule for mi_Click and later popups.
			    text = popuptext = System.Windows.Forms.Clipboard.GetText();
			    format = popupformat = FindTextFormat( text, out mol );
			    popupmol = mol;
			}

			// Items are enabled in three cases, checked in order: a non-empty molecule, then an
			// image, then plain text or keys matched by flavor format.
			foreach( ToolStripMenuItem mi in menu.DropDown.Items )
			{
			    // Each branch for a non-empty molecule ends in continue, so the image and flavor
			    // rules below never apply once a structure is known.
			    if( mol != null && !mol.IsEmpty() )
			    {
			        if( mi.Tag.Equals( "smilesstring" ) ||
			            mi.Tag.Equals( "inchistring" ) ||
			            mi.Tag.Equals( "inchikey" )    )
			        {
			            // SMILES, InChI and InChIKey output are offered only for structures that
			            // pass the CaldaDexAPI check, so an export that cannot succeed is never
			            // offered.
			            if( !CaldaDexAPIIO.ValidCaldaDexAPIStructureCheck( mol ) )
			            {
			                mi.Enabled = false;
			                continue;
			            }
			        }

			        if( mi.Tag.Equals( "bitmap" ) )
			        {
			            mi.Enabled = false;
			            continue;
			        }
			       
			        // HELM is enabled for a standard sequence, or else for a sequence made of HELM
			        // monomers. For example, a sequence with non-standard residues still enables
			        // it when those residues are HELM monomers.
			        if (mi.Tag.Equals( "HELM" ))
			        {
			            mi.Enabled = mol.HasSequence() && !mol.HasNonStandardSequence();
			            if (!mi.Enabled)
			            {
			                mi.Enabled = CheckForHELMAminoAcids(mol); 
			            }

							continue;
			        }

			        //Make sure that CaldaDexAPI structure methods are only enabled if the molecule
			        //is not empty.  CaldaDexAPI will crash the process if it is called to act on an
			        //empty molecule.
			        if( _editor != null && _editor.Molecule != null && _editor.Molecule.isNoStructure() )
			        {
			            if( !mi.Tag.Equals("molfile") &&
			                !mi.Tag.Equals("chimestring") )
			            {
			                mi.Enabled = false;
			            }
			            else
			            {
			                mi.Enabled = true;
			            }

			            continue;
			        }


			        // Everything else is enabled, except that a native clipboard structure cannot
			        // be pasted as "text".
			        mi.Enabled = ( !mi.Tag.Equals("text") || !format.Equals("structure") );
			        continue;
			    }

			    // Only the bitmap entry can paste a picture.
			    if( image != null )
			    {
			        if( mi.Tag.Equals( "bitmap" ) )
			            mi.Enabled = true;
			        else
			            mi.Enabled = false;
			        continue;
			    }

			    // Without a molecule or image, an entry is enabled only when the clipboard text
			    // was detected as an InChIKey or NEMA key matching that entry, or when the entry
			    // is "text" and there is text to paste.
			    foreach( flavorstruct flavor in flavors )
			    {
			        if( flavor.format == (String)mi.Tag )
			        {
			            mi.Enabled = ( ( format == "inchikey" && flavor.format == "inchikey" ) ||
			                           ( format == "nemakey" && flavor.format == "nemakey" ) ||
			                           ( !String.IsNullOrEmpty( text ) && flavor.format == "text" )
			                         );
			            break;
			        }
			    }
			}
		}

		/// <summary>
		/// Any exception from the sequence or monomer checks is treated as "no HELM amino acids",
		/// so menu enabling never throws here.
		/// </summary>
		private bool CheckForHELMAminoAcids(Molecule mol)
		{
			bool result = false;
			try
			{
				result = mol.HasSequence() && mol.HasHELMMonomers();
			}
			catch {}
			return result;
		}

        /// <summary>
        /// Handles a click on any submenu entry. It works out the clipboard's format and molecule
        /// again, then dispatches on the entry's Tag: structure paste, picture insert, or
        /// conversion to a string appended to the drawing.
        /// </summary>
        private void mi_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem mi = (ToolStripMenuItem)sender;
			String text = System.Windows.Forms.Clipboard.GetText();
			System.Drawing.Image image = System.Windows.Forms.Clipboard.GetImage();
			Molecule mol = null;
			String format = String.Empty;
			DataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject() as DataObject;
			// Reads the native structure with GetMolFromClipboard(), not the false variant that
			// Popup and MenuPopup use, and refreshes the cache with it.
			if( dataObject != null && CALSARIX.Draw.ClipboardAccess.Clipboard.CanPasteFrom() &&
					!dataObject.ContainsText() &&
					( dataObject.GetDataPresent("MDLCT") | dataObject.GetDataPresent("MDLSK") ) )
			{
				popupformat = format = "structure";
				PasteAction pasteAction = (PasteAction)_editor.GetAction(typeof(PasteAction), true );
				popupmol = mol = pasteAction.GetMolFromClipboard();
			}
			else if( text == popuptext )
			{
				// Unchanged text reuses the molecule and format found during the popup, so the
				// text is not parsed twice.
				mol = popupmol;
				format = popupformat;
			}
			else if( image != null && (Object)image == (Object)popupimage )
			{
				// The image is compared by reference to the cached one. A matching image keeps the
				// cached format but has no molecule.
				format = popupformat;
			}
			else
			{
				// Fresh text is parsed here without updating the cache.
				format = FindTextFormat( text, out mol );
			}

			// Before pasting, the molecule goes through fragment perception, highlight conversion
			// and a stereo rebuild. It is then scaled to the renderer's standard bond length and
			// checked for meso forms.
			if( (String)mi.Tag == "structure" )
			{
				if( mol == null || mol.IsEmpty() )
				{
				    MsgBoxEx msg = new MsgBoxEx( _editor.Integrator as Form,
						    ResourceFormatter.GetString("Paste_Empty_Structure"), "Paste as",
						    1, false );
				    msg.ShowDialog(_editor);
					return;
				}

				Fragment.PerceiveFragments( mol );
				Fragment.UpdateFragmentGroup( mol, true );

				this._editor.ConvertColorToHighlight(mol);

				if( mol.StereoFlag != null )
				{
					mol.StereoFlag.UpdateNeeded = false;
					mol.RebuildAndUpdateStereo( false );
				}

				mol.ScaleModeBondLengthTo( _editor.Renderer.prefs.StandardBondLength );
				mol.CheckForMesoMolecule();

			    PasteAction pm = (PasteAction)_editor.GetAction(typeof(PasteAction), true);
				using (new CWaitCursor())
				{
					pm.PasteMolecule(mol);
				}
			}
			else if( (String)mi.Tag == "bitmap" )
			{
				// Sets the image only for this one PerformAction call and clears it again
				// afterwards.
				InsertPictureAction ipa = (InsertPictureAction)_editor.GetAction(typeof(InsertPictureAction), true );
				ipa.Image = image;
				ipa.PerformAction(null, EventArgs.Empty );
				ipa.Image = null;
			}
			else
			{
				String result = String.Empty;
				// When the detected format already equals the requested one, the clipboard text is
				// appended unchanged instead of being converted again.
				if( format == (String)mi.Tag )
				{
					result = text;
				}
				else
				{
					// Any conversion failure shows an error box and sets result to null, so the
					// "No data to paste" box below is not shown as well.
					try
					{
						switch( (String)mi.Tag )
						{
							case "molfile":
								result = MoleculeIO.GenerateMolfileString( mol, "\r\n", _editor.prefs.molPrefs );
								break;
							case "HELM":
								result = CaldaDexAPIIO.MoleculeToHelm( mol );
								break;
							case "smilesstring":
								result = CaldaDexAPIIO.MoleculeToSMILES( mol );
								break;
							case "nemakey":
								result = DisplayNEMAStringAction.MolToNemaKey( _editor, mol, false );
								break;
							case "chimestring":
								result = MoleculeIO.GenerateChimeString( mol, _editor.prefs.molPrefs );
								break;
							case "sketchstring":
							    // Serializes the molecule preferences to XML to embed them in the
							    // sketch bytes. The shared serializer is locked, and a
							    // serialization failure leaves the XML null while the sketch is
							    // still written.
							    string sPrefsXml = null;
							    XmlSerializer ser = PreferenceConverter.GetXmlSerializer();
							    try
							    {
							        lock (ser)
							        {
							            MemoryStream ms = new MemoryStream();
							            ser.Serialize(ms, this._editor.prefs.molPrefs);
							            ms.Position = 0;
							            sPrefsXml = (new StreamReader(ms)).ReadToEnd();
							        }
							    }
							    catch
							    {
							    }

							    // The sketch bytes are appended as Base64 text. A null byte array
							    // leaves result empty, which leads to the "No data to paste"
							    // message.
							    byte[] oSkcBytes = SkcWriter.GenerateSkcByteArray(mol, _editor.prefs.molPrefs, sPrefsXml);
								if (oSkcBytes != null)
                                    result = Convert.ToBase64String(oSkcBytes);
								break;
							// Without CaldaDexAPI the InChI cases leave result empty.
							case "inchistring":
								if( CaldaDexAPIIO.Available )
									result = DisplayInChIKeyOrStringAction.MolToInChIString( _editor, mol, false );
								break;
							case "inchikey":
								if( CaldaDexAPIIO.Available )
									result = DisplayInChIKeyOrStringAction.MolToInChIKey( _editor, mol, false );
								break;
						    case "iupacname":
						        result = LandaTiaIO.MoleculeToIUPAC(mol, _editor.EditorCheshireAccess);
						        break;
                            case "sequencetext":
                                result = mol.GetSequencesAsString();
						        break;
							case "text":
								result = text;
								break;
						}
					}
					catch( Exception ex )
					{
						System.Windows.Forms.MessageBox.Show( _editor, "Error occurred while attempting to paste data.\n\n" +
							ex.Message + "\n\nAction cancelled.", "Error pasting data", System.Windows.Forms.MessageBoxButtons.OK,
							System.Windows.Forms.MessageBoxIcon.Error );
						result = null;
					}
				}
				// A tag that matches no case also leaves result empty and ends in the "No data to
				// paste" message.
				if( result != null )
				{
					if( result.Length != 0 )
					{
						_editor.AppendStringToStructure( "Paste as", result );
						return;
					}
					// This is reached when a conversion returns an empty string, for example InChI
					// output when CaldaDexAPI is not available.
					System.Windows.Forms.MessageBox.Show( _editor, "No data to paste.\n\nAction cancelled.", "Error pasting data", System.Windows.Forms.MessageBoxButtons.OK,
						System.Windows.Forms.MessageBoxIcon.Error );
				}
			}
		}

		/// <summary>
		/// Detects the format of clipboard text by trying parsers in a fixed order and returning
		/// the tag of the first one that gives a non-empty molecule. It then falls back to shape
		/// checks for InChIKey, RInChIKey and NEMA keys, then "text", and returns an empty string
		/// for empty text. Parser exceptions only move on to the next step.
		/// </summary>
		private String FindTextFormat( String text, out Molecule mol )
		{
			mol = null;
			try
			{
				// Granular nucleotide text is converted to monolithic form before the general
				// reader sees it, and is reported as "molfile".
				if( HasGranularSequence( text ) && CaldaDexAPIIO.Available )
				{
					String monolithic = CaldaDexAPIIO.ConvertGranularNucleotideToMonolithic( text );
					if( !String.IsNullOrEmpty( monolithic ) )
					{
						mol = _editor.MolIO.ReadMoleculeFromString( monolithic );
						return "molfile";
					}
				}
			}
			catch {}
			// The general reader runs on the untrimmed text so molfile line layout is kept. It
			// reports reactions as "rxnfile" and anything else as "molfile".
			try
			{
				mol = _editor.MolIO.ReadMoleculeFromString( text );
			}
			catch {}
			if( mol != null && !mol.IsEmpty() )
			{
				if( mol.IsReaction() )
					return "rxnfile";
				return "molfile";
			}
			// The remaining line-based formats are tried on trimmed text.
			text = text.Trim();
			try
			{
				mol = _editor.MolIO.ReadMoleculeFromSmilesString( text );
			}
			catch {}
			if( mol != null && !mol.IsEmpty() )
				return "smilesstring";

			try
			{
				mol = _editor.MolIO.ReadMoleculeFromChimeString( text );
			}
			catch {}
			if( mol != null && !mol.IsEmpty() )
				return "chimestring";

			try
			{
				mol = CaldaDexAPIIO.HelmToMolecule( text );
			}
			catch {}
			if( mol != null && !mol.IsEmpty() )
				return "HELM";

			int errorcode;
			String errormessage;
			Molecule tryMol=null;
			try
			{
			    tryMol = MoleculeIO.ReadSkc( Convert.FromBase64String( text ), out errorcode, out errormessage);
				// Only error codes 0 and -10 accept the decoded sketch. Text that is not Base64
				// throws and falls through to the InChI step.
				if (errorcode == 0 || errorcode == -10)
					mol = tryMol;

				if( mol!= null && !mol.IsEmpty() )
					return "sketchstring";
			}
			catch {}

		    String inchiheard = null;
			try
			{
				// A bare InChI body gets the "InChI=" prefix added, so "1S/CH4/h1H4" is tried as
				// "InChI=1S/CH4/h1H4". Text already starting with InChI= or RInChI= is used as is.
				String inchikag = text;
				if( !inchikag.StartsWith( "InChI=" ) && !inchikag.StartsWith( "RInChI=" ) )
					inchikag = "InChI=" + inchikag;
				mol = InsertInChIStringAction.InChIStringToMol( _editor, inchikag, false, out inchiheard);
				if( mol != null && !mol.IsEmpty() )
					return "inchistring";
			}
			catch {}

			try
			{
				mol = LandaTiaIO.IUPACToMolecule( text );
				if( mol != null && !mol.IsEmpty() )
					return "iupacname";
			}
			catch {}
			bool looksLikeInChIKey = false;
			// A 33-character "InChI=" string has 27 characters left after the 6-character prefix,
			// which is the length tested as an InChIKey below.
			if( text.Length == 33 && text.StartsWith( "InChI=" ) )
				text = text.Substring( "InChI=".Length );
			// An "InChIKey=" prefix is removed the same way when 27 characters follow it.
			if( text.Length == "InChIKey=".Length + 27 && text.StartsWith( "InChIKey=" ) )
				text = text.Substring( "InChIKey=".Length );
			// A 47-character string starting with the 14-character "Web-RInChIKey=" prefix is
			// accepted as a key with no molecule.
			if( text.Length == 47 && text.StartsWith( "Web-RInChIKey=") )
			{
				mol = null;
				return "inchikey";
			}

			// A 27-character string made only of digits, uppercase letters and hyphens is taken as
			// an InChIKey, and mol is cleared.
			if( text.Length == 27 )
			{
				looksLikeInChIKey = true;
				foreach( char c in text )
				{
					if( !Char.IsDigit( c ) && !Char.IsUpper( c ) && c != '-' )
					{
						looksLikeInChIKey = false;
						break;
					}
				}
			}
			if( looksLikeInChIKey )
			{
				mol = null;
				return "inchikey";
			}

			// The "NEMA Key=" label is removed. If 35 characters remain and they start with four
			// digits and a colon, those 5 characters are dropped, leaving 30.
			String nemakey = text;
			nemakey = nemakey.Replace("NEMA Key=", String.Empty);
			if( nemakey.Length == 35 && nemakey[4] == ':' &&
				Char.IsDigit(nemakey[0]) && Char.IsDigit(nemakey[1]) && Char.IsDigit(nemakey[2]) && Char.IsDigit(nemakey[3]) )
			{
				nemakey = nemakey.Substring(5);
			}
			if( nemakey.Length == 30 )
			{
				// The 30 characters must all be uppercase letters or digits other than '0', 'O',
				// 'L' and 'I'. For example, any 'O' makes the text plain "text".
				bool looksLikeNemaKey = true;
				foreach( char c in nemakey )
				{
					if( Char.IsUpper( c ) || Char.IsDigit( c ) )
					{
						switch( c )
						{
							case '0':
							case 'O':
							case 'L':
							case 'I':
								break;
							default:
								continue;
						}
					}
					looksLikeNemaKey = false;
					break;
				}
				if( looksLikeNemaKey )
					return "nemakey";
			}

			// Anything non-empty that matched nothing else is offered as plain text.
			if( !String.IsNullOrEmpty( text ) )
			    return "text";
			return String.Empty;
		}

        /// <summary>
        /// True when the text contains a BASE, SUGAR or PHOSPHATE class marker. These are plain
        /// substring tests, so the marker may appear anywhere in the text.
        /// </summary>
        private bool HasGranularSequence(String molstring)
        {
            if (molstring.Contains("CLASS=BASE") ||
               molstring.Contains("CLASS=SUGAR") ||
               molstring.Contains("CLASS=PHOSPHATE"))
            {
                return true;
            }

            return false;
        }

		/// <summary>
		/// Runs before the submenu opens. It inspects the clipboard, fills the popup cache that
		/// Popup and mi_Click reuse, and sets the parent title from basename plus the detected
		/// flavor's name. For example, a base of "Paste" and detected SMILES with flavor name
		/// "SMILES" gives "Paste SMILES As".
		/// </summary>
		public void MenuPopup(Object sender, EventArgs e)
		{
			String name = String.Empty;
		    if( _editor.HasTabs )
		    {
		        DataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject() as DataObject;
		        // A native structure gives the literal name "Structure", not a flavor name.
		        if( dataObject != null && CALSARIX.Draw.ClipboardAccess.Clipboard.CanPasteFrom() &&
		                !dataObject.ContainsText() &&
		                ( dataObject.GetDataPresent("MDLCT") | dataObject.GetDataPresent("MDLSK") ) )
		        {
		            name = "Structure";
		            popupformat = "structure";
		            PasteAction pasteAction = (PasteAction)_editor.GetAction(typeof(PasteAction), true );
		            this.popupmol = pasteAction.GetMolFromClipboard(false);
		        }
				else if( dataObject != null && CALSARIX.Draw.ClipboardAccess.Clipboard.CanPasteFrom() && !dataObject.ContainsText() )
				{
					// Other non-text data is first tried as a molecule. A failure is ignored so
					// the image check below can run.
					try
					{
						PasteAction pasteAction = (PasteAction)_editor.GetAction( typeof(PasteAction), true);
						popupmol = pasteAction.GetMolFromClipboard(false);
						if( popupmol != null && !popupmol.IsEmpty() )
						{
							name = "Structure";
							popupformat = "structure";
						}
					}
					catch {}

					// When no molecule was found, an image or an image file path on the clipboard
					// is cached as a bitmap.
					if( (popupmol == null || popupmol.IsEmpty()) && dataObject != null && ( dataObject.ContainsImage() || CALSARIX.Draw.ClipboardAccess.Clipboard.CheckForAnyImagePath( dataObject, true ) ) )
					{
						popupimage = dataObject.GetImage();
						popupformat = "bitmap";
						String format = "bitmap";
						if( !String.IsNullOrEmpty(format) )
						{
							foreach( flavorstruct flavor in flavors )
							{
								if( flavor.format == format )
								{
									name += flavor.name;
									break;
								}
							}
						}
					}
				}
				else
				{
					// For an image that also carries text, HELM or molfile text wins over the
					// picture. Any other text leaves the bitmap as the detected format.
					if( dataObject != null && ( dataObject.ContainsImage() || CALSARIX.Draw.ClipboardAccess.Clipboard.CheckForAnyImagePath( dataObject, true ) ) )
					{
						String format = String.Empty;
						popupimage = null;
						if( dataObject.ContainsText() )
						{
							String text = System.Windows.Forms.Clipboard.GetText();
							popuptext = text;
							Molecule mol;
							String imageTextFormatFound = this.FindTextFormat( text, out mol );
							if( imageTextFormatFound == "HELM" || imageTextFormatFound == "molfile" )
							{
								popupformat = imageTextFormatFound;
								format = imageTextFormatFound;
								popupmol = mol;
							}
						}
						if( String.IsNullOrEmpty( format ) )
						{
							popupimage = dataObject.GetImage();
							popupformat = "bitmap";
							format = "bitmap";
						}
						if( !String.IsNullOrEmpty( format ) )
						{
							foreach( flavorstruct flavor in flavors )
							{
								if( flavor.format == format )
								{
									name += flavor.name;
									break;
								}
							}
						}
					}
					else
					{
						// Plain text: the detected format and molecule are cached, and an empty
						// format leaves the name empty.
						String text = System.Windows.Forms.Clipboard.GetText();
						popuptext = text;
						Molecule mol;
						String textFormat = this.FindTextFormat( text, out mol );
						this.popupformat = textFormat;
						this.popupmol = mol;
						if( !String.IsNullOrEmpty( textFormat ) )
						{
							foreach( flavorstruct flavor in flavors )
							{
								if( flavor.format == textFormat )
								{
									name += flavor.name;
									break;
								}
							}
						}
					}
				}
			}
			// With no tabs, name stays empty, so the title is just the base name followed by "As".
			menuItem.Text = basename + name + " As";
		}

		/// <summary>
		/// The MenuItem that was stored or constructed.
		/// </summary>
		/// <remarks>When the MenuItem is set, the menu entries are built.  The implication
		/// is that when you build a menu to contain a menu entry for this action, you must
		/// set the MenuItem property prior to adding it to the main action menu.  As an
		/// alternative, you can set a breakpoint here and see under what conditions the set
		/// clause is executed.</remarks>
		public ToolStripMenuItem MenuItem
		{
			get
			{
				return this.menuItem;
			}
			set
			{
				// Setting the item records its current text as basename and rebuilds the submenu.
				// Setting it again clears and recreates all entries.
				this.menuItem = value;
				this.basename = this.menuItem.Text + " ";

				// Now build menu entries
				this.menuItem.DropDown.Items.Clear();
				foreach( flavorstruct flavor in flavors )
				{
					// Each entry carries its flavor's format in Tag, which Popup and mi_Click
					// compare against tag strings such as "molfile" or "bitmap".
					ToolStripMenuItem clickme = this.menuItem.DropDown.Items.Add( flavor.name ) as ToolStripMenuItem;
					clickme.Tag = flavor.format;
					clickme.ShortcutKeys = flavor.shortcut;
					clickme.Click += new EventHandler(mi_Click);
				};
			}
		}

	}

}
