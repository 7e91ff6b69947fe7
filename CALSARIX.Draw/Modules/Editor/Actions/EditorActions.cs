/*
 * Implements editor menu commands as EditorAction subclasses, each built from a
 * GenericEditorModule and a Widget whose attributes (language, toolstrip, type, mode) configure
 * it. ActionPerformed runs the command, and classes that also implement IMenuPopupListener
 * recompute their ToolStripMenuItem's enabled or checked state in MenuPopup each time the menu
 * opens. Chemistry conversions (sequence clean, InChI string and key, NEMA key) go through
 * CaldaDexAPIIO and deliver their result either by replacing the editor's molecule inside an undo
 * block or by appending text to the structure, optionally also copying it to the clipboard.
 * Several actions keep choices across sessions through DrawUtil user keys, and the sequence clean
 * calls ExtendCanvasSwitchAction to reapply the wide canvas to the replaced molecule.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Editor.Gui;

namespace CALSARIX.Draw.Modules.Editor.Actions
{	
    /// <summary>
    /// Replaces the editor's sequence molecule with a cleaned layout from CaldaDexAPIIO, keeping it
    /// at the original position and recording the swap as one undoable edit.
    /// </summary>
    public class SequenceCleanAction : EditorAction, IMenuPopupListener
    {
        private ToolStripMenuItem menuItem;

        public SequenceCleanAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }

        public override void ActionPerformed(object editor, EventArgs action)
        {
            // Same three conditions that MenuPopup uses to enable the item, so the command does
            // nothing on an empty drawing, one without a sequence, or a reaction.
            if (Editor.Molecule.IsEmpty() || !Editor.Molecule.HasSequence() || Editor.Molecule.IsReaction())
            {
                return;
            }

            Molecule sequenceClean = null;
            // Taken before the molecule is replaced; it serves as the undo "before" state and
            // supplies the centre the cleaned result is moved back to.
            Molecule sourceMolClone = Editor.Molecule.Copy;

            Editor.DrawingPanel.RendererCanvas.UpdateCachedData_All();

            // Passed to the clean call so the cleaned layout keeps the alternate side-chain
            // orientation when the current molecule has one.
            bool requiresalternateorientation = Editor.Molecule.HasAlternateSideChainOrientation();

            // When the API is unavailable, sequenceClean stays null and the replacement block
            // below is skipped, leaving the drawing untouched.
            if (CaldaDexAPIIO.Available)
            {
                string clean = CaldaDexAPIIO.CleanSCSRSequence(Editor.Molecule, Editor.Preferences.SequenceGroupWrapSize, Editor.Preferences.SequenceLineSpacing, requiresalternateorientation);
                // A null or empty result is reported to the user and ends the action before any
                // change is made.
                if (string.IsNullOrEmpty(clean))
                {
                    MessageBox.Show("An error occurred while performing the sequence clean.", "Sequence Clean", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (!string.IsNullOrEmpty(clean))
                {
                    sequenceClean = null;
                    sequenceClean = Editor.MolIO.ReadMoleculeFromString(clean);
                }
            }

            // The ReferenceEquals test keeps the editor from re-assigning and re-recording its own
            // current molecule.
            if (sequenceClean != null && !ReferenceEquals(Editor.Molecule, sequenceClean))
            {
                Point3d center = sourceMolClone.Center;
                // The renderer flag is forced true only for the assignment on the next lines and
                // then restored, so setting Editor.Molecule here runs with that flag raised.
                bool neverResetOnAddMolecule = Editor.Renderer.NeverResetOnAddMolecule;
                Editor.Renderer.NeverResetOnAddMolecule = true;
                // Stays true until the canvas switch and undo recording below have finished, and
                // is cleared just before the final refresh.
                Editor.IsLoadingFile = true;
                Editor.Molecule = sequenceClean;
                Editor.Renderer.NeverResetOnAddMolecule = neverResetOnAddMolecule;
                Point3d center2 = Editor.Molecule.Center;
                // Shifts the new molecule by old centre minus new centre; for example an old
                // centre of (10, 5) and a new one of (2, 1) translate it by (8, 4), so it lands
                // where the original sat.
                center.Subtract(center2);
                Editor.Molecule.Translate(center.x, center.y);
                Editor.Molecule.CenterSequence();
                // Realigning runs only when both wrap size and block size are positive; with
                // either at zero the layout from CenterSequence is kept as is.
                if (Editor.Renderer.prefs.SequenceGroupWrapSize > 0 && Editor.Renderer.prefs.SequenceGroupBlockSize > 0)
                {
                    Editor.Molecule.ReAlignSequence(Editor.Renderer.prefs.SequenceGroupWrapSize, Editor.Renderer.prefs.SequenceGroupBlockSize, Editor.Renderer.ObjectLength * 0.8, Sgroup.BaseSequenceHeight);
                }
                Editor.BeginUndoBlock("Sequence Clean");
                // The edit stores sourceMolClone as the before state and the current
                // Editor.Molecule as the after state, so undo restores the drawing as it was
                // before the clean.
                Editor.UndoManager.FireUndoableEdit(sequenceClean, new SetMoleculeUndoableEdit(Editor, sourceMolClone, Editor.Molecule));
                RefreshStereoConfigurationLabels(Editor.Molecule);
                Editor.EndUndoBlock();
                // ExtendCanvasSwitchAction writes the paper kind onto Editor.Molecule, so when the
                // wide canvas is switched on it is reapplied to the newly assigned molecule.
                if (Editor.ExtendCanvasSwitch != null && Editor.ExtendCanvasSwitch.Checked)
                {
                    Editor.ExtendCanvasSwitchAction.PerformAction("Checked", null);
                }
                Editor.IsLoadingFile = false;
                Editor.Renderer.Refresh();
            }
        }

        public ToolStripMenuItem MenuItem{
            get{return menuItem;}
            set{menuItem = value;}
        }

        /// <summary>
        /// Enables the item only under the same conditions ActionPerformed checks, with extra null
        /// checks on the editor and molecule.
        /// </summary>
        public virtual void MenuPopup(object sender, EventArgs e)
        {
            bool enabled = false;
            if(Editor != null && Editor.Molecule != null && !Editor.Molecule.IsEmpty() && Editor.Molecule.HasSequence() && !Editor.Molecule.IsReaction())
            {
                enabled = true;
            }
         
            MenuItem.Enabled = enabled;
        }


        /// <summary>
        /// Removes the XYZ property from every ConfigLabel child of the molecule; a null result
        /// from GetChildrenOfType means there is nothing to clear.
        /// </summary>
        private void RefreshStereoConfigurationLabels(Molecule mol)
        {
            ArrayList configLabels = mol.GetChildrenOfType(ConfigLabel.OTYPE);
            if (configLabels != null)
            {
                foreach (var currentConfigLabel in configLabels)
                {
                    ((ConfigLabel)currentConfigLabel).RemoveProperty(ChemGraphicsObject.XYZ);
                }
            }
        }

    }

    /// <summary>
    /// Stores the widget's language attribute as the locale user key; the new locale takes effect
    /// only after the program restarts, which the message tells the user.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SetLanguageAction : EditorAction
    {
        private string language = string.Empty;

        public SetLanguageAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            this.language = w.GetAttributeValue("language");
        }

        public override void ActionPerformed(object sender, EventArgs e)
        {
            DrawUtil.SetUserKey("locale", this.language);
            MessageBox.Show("Draw will use the new locale after you restart it.");
        }
    }

    /// <summary>
    /// Opens a new editor tab, both the command and its menu item being limited to standalone mode.
    /// </summary>
    public class NewTabAction : EditorAction, IMenuPopupListener
    {
        private ToolStripMenuItem menuItem;

        public NewTabAction(GenericEditorModule editor, Widget w) : base(editor, w) {}

        public override void ActionPerformed(object sender, EventArgs e)
        {
            // Outside standalone mode the action does nothing, matching the item being disabled by
            // MenuPopup.
            if (Editor.Integrator.IsStandalone)
                Editor.CreateNewTab();
        }

        public ToolStripMenuItem MenuItem{
            get{return menuItem;}
            set{menuItem = value;}
        }

        public void MenuPopup(object sender, EventArgs e)
        {
            MenuItem.Enabled = Editor.Integrator.IsStandalone;
        }
    }

    /// <summary>
    /// Toggles the sequence view preference and, when turning it on with a sequence present, clears
    /// atom numbering.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ShowSequenceViewAction : EditorAction, IMenuPopupListener
    {
        private ToolStripMenuItem menuItem;

        public ShowSequenceViewAction(GenericEditorModule editor, Widget w) : base(editor, w) {}

        public override void ActionPerformed(object sender, EventArgs e)
        {
            // The using block holds the wait cursor over the whole toggle, including the refresh.
            using(new CWaitCursor())
            {
                // The new value is the inverse of the menu item's check mark, which MenuPopup
                // keeps equal to the preference.
                Editor.prefs.ShowSequenceView = !this.menuItem.Checked;
                if(Editor.prefs.ShowSequenceView)
                {
                    Editor.CheckAbbreviationsAreValid();
                }
                // Atom numbers are cleared only when the view is being turned on and either the
                // sequence tool is active or the molecule already has a sequence.
                if((Editor.Molecule != null && Editor.GetSequenceToolIfActive() != null && Editor.prefs.ShowSequenceView) 
                    || (Editor.Molecule != null && Editor.Molecule.HasSequence() && Editor.prefs.ShowSequenceView))
                {
                    if(Editor.Molecule.Atoms != null)
                    {
                        for(int i = 0; i < Editor.Molecule.Atoms.Count; i++)
                        {
                            Atom a = (Atom)Editor.Molecule.Atoms[i];
                            // Each atom's number is reset to 0 and hidden, and the canvas-wide
                            // atom number display is switched off as well.
                            a.Number = 0;
                            a.DisplayNumber = false;
                        }
                        Editor.DrawingPanel.RendererCanvas.DisplayAtomNumber = false;
                    }
                }
                if (Editor.Renderer != null)
                    Editor.Renderer.Refresh();
            }
        }
		
        public ToolStripMenuItem MenuItem{
            get{return menuItem;}
            set{menuItem = value;}
        }

        public void MenuPopup(object sender, EventArgs e)
        {
			// Enabled only while the editor has tabs; the check mark mirrors the stored
			// preference.
			MenuItem.Enabled = Editor.HasTabs;
			MenuItem.Checked = Editor.prefs.ShowSequenceView;
        }
    }

    /// <summary>
    /// Shows a single modeless StructureResolverDialog and inserts the molecule it resolves through
    /// the inherited Insert.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class StructureResolverAction : InsertAction
    {
        private StructureResolverDialog resolver;

        public StructureResolverAction(GenericEditorModule editor, Widget w) : base(editor, w) {}

        public override void ActionPerformed(object editor, EventArgs action)
        {
            // The dialog is reused across invocations and recreated only when missing or disposed;
            // if it is already visible it is just brought to the front.
            if(resolver == null || resolver.IsDisposed) resolver = new StructureResolverDialog(this);
            if(resolver.Visible) { resolver.BringToFront(); return; }
            resolver.Show(Editor.Integrator as Form);
        }
        
        /// <summary>
        /// Called with the resolved molecule; the input text sin becomes part of the Insert label.
        /// </summary>
        internal void Resolve(string sin, string sout, Molecule mol)
        {
            Insert(mol, "resolve structure " + sin);
        }
    }

    /// <summary>
    /// Shows or hides one of the editor toolbars, chosen by the widget's toolstrip attribute.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ToggleToolstripVisibilityAction : EditorAction, IMenuPopupListener
    {
        private ResizableToolbar ts;
        private ToolStripMenuItem menuItem;
        private string toolstripname = string.Empty;

        public ToggleToolstripVisibilityAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            this.toolstripname = w.GetAttributeValue("toolstrip");
        }

        public override void Init(Component c)
        {
            base.Init(c);
        }

        public override void ActionPerformed(object sender, EventArgs e)
        {
            // ts is assigned only in MenuPopup, so this toggle relies on the menu having popped up
            // first to resolve the toolbar.
            ts.Visible = !ts.Visible;
        }

        public ToolStripMenuItem MenuItem{
            get{return menuItem;}
            set{menuItem = value;}
        }

        /// <summary>
        /// Maps the attribute values atoms, bonds and arrows to the matching editor toolbar, then
        /// sets the check mark to that toolbar's visibility; any other value leaves ts as it was.
        /// </summary>
        public virtual void MenuPopup(object sender, EventArgs e)
        {
            ToolStripMenuItem comp = (ToolStripMenuItem)this.Component;
            if (this.toolstripname != null)
            {
                if (toolstripname.Equals("atoms"))
                {
                    ts = this.Editor.AtomToolStrip;
                }
                if (toolstripname.Equals("bonds"))
                {
                    ts = this.Editor.BondToolStrip;
                }
                if(toolstripname.Equals("arrows"))
                {
                    ts = this.Editor.ArrowToolStrip;
                }
            }
            if (ts != null)
                comp.Checked = ts.Visible;
        }
    }

    /// <summary>
    /// Converts user-entered InChI text into a molecule and appends it to the drawing.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class InsertInChIStringAction : InsertAction
    {

        public InsertInChIStringAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            this.Editor.EditorCheshireAccess.RunScriptInstance(CheshireScripts.NextStereoTarget);
        }

        /// <summary>
        /// Returns null with a message in errorstring on null or empty input or on any exception
        /// from the conversion; on success errorstring stays empty.
        /// </summary>
        internal static Molecule InChIStringToMol(EditorModule Editor, string InChIText, bool verbose, out string errorstring)
        {
            errorstring = string.Empty;
            if (InChIText == null || InChIText.Length <= 0)
            {
                errorstring = "No string to convert";
            }
            else
            {
                try
                {
					return CaldaDexAPIIO.InChIStringToMolecule(InChIText);
                }
                catch (Exception err)
                {
                    errorstring = "exception occured during conversion " + err.Message;
                }
            }
            return null;

        }

        public override void ActionPerformed(object editor, EventArgs action)
        {
            // The entry dialog is shown only when InChI is initialized; otherwise the user just
            // sees a message.
            InChIStringEntryDialog inchiEntryDialog = new InChIStringEntryDialog();

            if (!this.Editor.EditorCheshireAccess.IsInChIInitializedInstance)
            {
                MessageBox.Show("InChi conversion features not available");
            }
            else
            {
                if (inchiEntryDialog.ShowDialog() == DialogResult.OK)
                {
                    string tempString = inchiEntryDialog.TextValue;
                    string errorstring;
                    Molecule mol = InChIStringToMol(this.Editor, tempString, true, out errorstring);
                    if (mol != null)
                    {
                        // Before appending, the molecule is scaled so its average bond length
                        // equals the standard bond length preference and checked for meso form.
                        mol.ScaleAverageBondLengthTo(this.Editor.Renderer.prefs.StandardBondLength);
                        mol.CheckForMesoMolecule();
                        this.Editor.BeginUndoBlock("Display Structure From InChI String");
                        this.Editor.AppendStructureToEditor(mol);
                    }
                }
            }
        }

    }



    /// <summary>
    /// Produces the InChI key or InChI string of the selection or whole molecule and appends it as
    /// text to the drawing.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DisplayInChIKeyOrStringAction : EditorAction, IMenuPopupListener
    {
        private bool displaykey;
        private ToolStripMenuItem menuItem;

        /// <summary>
        /// displaykey is true only when the widget's type attribute equals "key"; any other value,
        /// or none, selects the full InChI string.
        /// </summary>
        public DisplayInChIKeyOrStringAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            string attribValue = w.GetAttributeValue("type");
            if (attribValue != null && attribValue.Equals("key"))
            {
                this.displaykey = true;
            }   
        }

        public override void ActionPerformed(object sender, EventArgs action)
        {
			// Stops with a message when the conversion API is unavailable, before anything reads
			// the selection.
			if(!CaldaDexAPIIO.Available)
            {
                MessageBox.Show("InChi conversion features not available");
                return;
            }

            ArrayList selection = this.Editor.Selection;
            Molecule currMolecule;
            // A non-empty selection is converted on its own; otherwise the whole editor molecule
            // is used.
            if (selection != null && selection.Count > 0)
            {
                currMolecule = this.Editor.GetSelectionAsMolecule(selection);
            }
            else
            {
                currMolecule = this.Editor.Molecule;
            }

            string inchiString = null;
            if (!currMolecule.IsEmpty())
            {
                currMolecule.CheckForMesoMolecule();
                if (displaykey)
                {
                    inchiString = MolToInChIKey(this.Editor, currMolecule, true);
                    if (!string.IsNullOrEmpty(inchiString) && Editor.Renderer.prefs.CopyToClipboardOnStructureToText)
                        System.Windows.Forms.Clipboard.SetText(inchiString);

                    // When key search is on, the key replaces %INCHI% in the search URL preference
                    // and the result is opened with Process.Start.
                    if (!string.IsNullOrEmpty(inchiString) && Editor.Renderer.prefs.InChiPerformInChIKeySearch != DisplayPreferences.InChIPerformKeySearchMode.Off)
                    {
                        string s = inchiString;
                        // Partial mode searches only the first 14 characters, the connectivity
                        // block of a standard InChIKey; shorter keys are sent whole.
                        if (Editor.Renderer.prefs.InChiPerformInChIKeySearch == DisplayPreferences.InChIPerformKeySearchMode.Partial && s.Length > 14)
                            s = s.Substring(0, 14);

                        Process.Start(Editor.Renderer.prefs.InChISearchURL.Replace("%INCHI%", s));
                    }

                    this.Editor.AppendStringToStructure("Display InChI Key", inchiString);
                }
                else
                {
                    Cursor cursor = this.Editor.Cursor;
                    this.Editor.Cursor = Cursors.WaitCursor;
                    inchiString = MolToInChIString(this.Editor, currMolecule, true);
                    this.Editor.Cursor = cursor;
                    if (!string.IsNullOrEmpty(inchiString) && Editor.Renderer.prefs.CopyToClipboardOnStructureToText)
                        System.Windows.Forms.Clipboard.SetText(inchiString.Replace("\n", "\r\n"));
                    this.Editor.AppendStringToStructure("Display InChI String", inchiString);
                }
            }
        }


        /// <summary>
        /// Wraps the conversion in a wait cursor and restores the previous cursor afterwards;
        /// AuxInfo is included per the preference.
        /// </summary>
        internal static string MolToInChIString(EditorModule Editor, Molecule mol, bool verbose)
        {
            Cursor cursor = Editor.Cursor;
            Editor.Cursor = Cursors.WaitCursor;
			string text = CaldaDexAPIIO.MoleculeToInChIString(mol, Editor.Renderer.prefs.InChiIncludeAuxInfoInInChIString);
            Editor.Cursor = cursor;
            if (verbose && string.IsNullOrEmpty(text))
            {
                MessageBox.Show(Editor, "Error occurred while converting structure to InChI string.\nAction cancelled.", "Error converting to InChI string", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else if (!Editor.Renderer.prefs.InChiIncludeInChiInEqualsInInChIString && text.Length > 6)
            {
                text = text.Substring(6);
            }
            return text;
        }

        /// <summary>
        /// Same cursor handling as MolToInChIString; an empty result shows an error only when
        /// verbose is true, and the text is returned either way.
        /// </summary>
        internal static string MolToInChIKey(EditorModule Editor, Molecule mol, bool verbose)
        {
            Cursor cursor = Editor.Cursor;
            Editor.Cursor = Cursors.WaitCursor;
			string text = CaldaDexAPIIO.MoleculeToInChIKey(mol);
            Editor.Cursor = cursor;
            if (verbose && string.IsNullOrEmpty(text))
            {
                MessageBox.Show(Editor, "Error occurred while converting structure to InChI key.\nAction cancelled.", "Error converting to InChI key", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return text;
        }

        public ToolStripMenuItem MenuItem{get{return menuItem;}set{menuItem = value;}}

        /// <summary>
        /// Enabled only with the API available and a non-empty real structure; with a selection it
        /// also needs chemistry selected, otherwise the molecule needs atoms.
        /// </summary>
        public virtual void MenuPopup(object sender, EventArgs e)
        {
            bool enabled = false;
			if(CaldaDexAPIIO.Available && this.Editor != null && this.Editor.Molecule != null && !this.Editor.Molecule.IsEmpty() && !this.Editor.Molecule.isNoStructure())
            {
                if (this.Editor.Selection.Count > 0)
                {
                    enabled = this.Editor.ChemistrySelected();
                }
                else
                {
                    ArrayList atoms = this.Editor.Molecule.Atoms;
                    enabled = (atoms != null && atoms.Count > 0);
                }
            }
            // The item is written only when its state actually changes.
            if (MenuItem.Enabled != enabled)
            {
                MenuItem.Enabled = enabled;
            }
        }
    }

    /// <summary>
    /// Computes the NEMA key of the selection or whole molecule and appends it, prefixed, as text
    /// to the drawing.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
	class  DisplayNEMAStringAction :  EditorAction, IMenuPopupListener
	{
        private ToolStripMenuItem menuItem;
		
		public DisplayNEMAStringAction(GenericEditorModule editor, Widget w) : base(editor, w) {}

		public override void ActionPerformed(object sender, EventArgs e)
		{
			Molecule currMolecule = null;
			ArrayList selection = Editor.Selection;
			if (selection != null && selection.Count > 0)
			{
				currMolecule = Editor.GetSelectionAsMolecule(selection);
			}
			else
			{
				currMolecule = Editor.Molecule;
			}
			Editor.GetSequenceMoleculeUpdated();
			if (!currMolecule.IsEmpty())
			{
				currMolecule.CheckForMesoMolecule();
				string nemaKey = MolToNemaKey(Editor, currMolecule, verbose: true);
				// MolToNemaKey returns an empty string on failure, so nothing is copied or
				// appended in that case.
				if (nemaKey.Length > 0)
				{
					if (Editor.Renderer.Preferences.CopyToClipboardOnStructureToText)
					{
						System.Windows.Forms.Clipboard.SetText(nemaKey);
					}
					Editor.AppendStringToStructure("Display NEMA", nemaKey);
				}
			}
        }
		
		
		/// <summary>
		/// Returns "NEMA Key=" plus the key, or an empty string for an empty molecule, an empty API
		/// result, or an exception, which is shown in a message box.
		/// </summary>
		internal static string MolToNemaKey(EditorModule Editor, Molecule mol, bool verbose)
		{
			string result = string.Empty;
			if (!mol.IsEmpty() && mol.AtomCount > 0)
			{
				try
				{
					// The residue-attachment-order groups are destroyed on the object returned by
					// mol.Copy, not on the caller's reference.
					mol = mol.Copy;
					ArrayList sgroups = mol.GetChildrenOfType(Sgroup.OTYPE);
					if (sgroups != null)
					{
						// Iterates backwards over the list returned by GetChildrenOfType while
						// destroying matching groups.
						for (int i = sgroups.Count - 1; i >= 0; i--)
						{
							Sgroup sgroup = sgroups[i] as Sgroup;
							if (sgroup != null && sgroup.FieldDescription.Equals("CALSARIX_RESIDUE_ATTACHMENT_ORDER"))
							{
								sgroup.Destroy();
							}
						}
					}
					result = CaldaDexAPIIO.GetNEMAKey(mol);
					if (!string.IsNullOrEmpty(result))
					{
						result = "NEMA Key=" + result;
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "NEMA Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			return result;
		}

        public ToolStripMenuItem MenuItem{
            get{return menuItem;}
            set{menuItem = value;}
        }

        /// <summary>
        /// Same enabling rules as the InChI item, except there is no API availability check and
        /// atoms are counted through AtomCount.
        /// </summary>
        public void MenuPopup(object sender, EventArgs e)
        {
            bool enabled = false;
            if (this.Editor != null && this.Editor.Molecule != null && !this.Editor.Molecule.IsEmpty() && !this.Editor.Molecule.isNoStructure())
            {
                if (this.Editor.Selection.Count > 0)
                {
                    enabled = this.Editor.ChemistrySelected();
                }
                else
                {
                    enabled = (this.Editor.Molecule.AtomCount > 0);
                }
            }
            if (MenuItem.Enabled != enabled)
            {
                MenuItem.Enabled = enabled;
            }
        }
    }
    /// <summary>
    /// Switches between the wide custom canvas and the paper size stored in user settings, then
    /// updates rulers, scroll bars and rendering.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ExtendCanvasSwitchAction : EditorAction
    {
		public ExtendCanvasSwitchAction(GenericEditorModule editor, Widget w) : base(editor, w) {}
		
        public override void ActionPerformed(object sender, EventArgs action)
        {
            if(Editor.HasTabs)
            {
				// Uses the sender as a string: only the value "Checked" turns the wide canvas on,
				// and anything else, including a non-string sender that becomes null, restores the
				// stored paper size.
				string checkedOrUnchecked = sender as string;
				
                System.Drawing.Printing.PageSettings settings = Editor.PageSettings;
                if (checkedOrUnchecked == "Checked")
                {
                    // PaperSize takes width and height in hundredths of an inch.
                    settings.PaperSize = new System.Drawing.Printing.PaperSize("Custom A0", 4670, 3311);
                    Editor.PageSettings = settings;
                    Editor.Molecule.SetPaperKind(settings);
                    Editor.Renderer.Preferences.PaperKind = settings.PaperSize.PaperName;
                    Editor.DrawingPanel.RendererCanvas.WideCanvasEnabled = true;
                }
                else
                {
                    int paperSizeRaw = DrawUtil.GetPaperSizeRawByName(DrawUtil.GetUserKey("PaperSize"));
                    // Stored names that map below 1 fall back to raw size 1.
                    if (paperSizeRaw < 1)
                        paperSizeRaw = 1;
                    // The orientation user key value "L" means landscape; any other value or a
                    // missing key means portrait.
                    bool landscape = "L".Equals(DrawUtil.GetUserKey("PaperOrientation"));
                    settings.PaperSize = DrawUtil.GetPaperSizeByRaw(paperSizeRaw);
                    settings.Landscape = landscape;
                    Editor.PageSettings = settings;
                    Editor.Molecule.SetPaperKind(paperSizeRaw, landscape);
                    Editor.DrawingPanel.RendererCanvas.WideCanvasEnabled = false;
                }
                Editor.RefreshRulers();
                Editor.ScrollableMoleculeRendererContainer.PerformSizeChangedEvent();
                Editor.AdjustScrollBarsIfNeeded();
                Editor.Renderer.Refresh();
            }
        }
    }

    /// <summary>
    /// Resets the editor UI to the mode named by the widget's mode attribute, which replaces the
    /// field's initial "Default".
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class WindowsResetUIAction : EditorAction
    {
        private string ResetTo = "Default";

        public WindowsResetUIAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            this.ResetTo = w.GetAttributeValue("mode");
        }

        public override void ActionPerformed(object editor, EventArgs action)
        {
            Editor.ResetUI(ResetTo);
        }

    }

    /// <summary>
    /// Selects one document border display style per menu item and persists the choice under the
    /// Persistency.DocumentBorderDisplay user key.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DocumentBorderDisplayAction : EditorAction, IMenuPopupListener
    {
        private string ModeAsString;
        private Canvas.DocumentBorderDisplayStyle ModeAsEnum;
        private ToolStripMenuItem menuItem;
        private string Key = "Persistency.DocumentBorderDisplay";

        public DocumentBorderDisplayAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            this.ModeAsString = w.GetAttributeValue("mode");
            this.ModeAsEnum = Canvas.StringToDocumentBorderDisplayStyle(ModeAsString);

            // When the editor's style casts to -1, it is first loaded from the persisted user key
            // so the stored choice applies.
            if((int)Editor.DocumentBorderDisplay == -1)
            {
                //load from persistency store
                string s = DrawUtil.GetUserKey(Key);
                Editor.DocumentBorderDisplay = Canvas.StringToDocumentBorderDisplayStyle(s);
            }
        }

        public override void ActionPerformed(object sender, EventArgs e)
        {
            Editor.DocumentBorderDisplay = this.ModeAsEnum;
            DrawUtil.SetUserKey(this.Key, this.ModeAsString);
			Editor.Refresh();
        }

        public ToolStripMenuItem MenuItem{
            get{return menuItem;}
            set{menuItem = value;}
        }

        /// <summary>
        /// Disabled and unchecked without tabs; otherwise checked only when this item's mode equals
        /// the editor's current style.
        /// </summary>
        public void MenuPopup(object sender, EventArgs e)
        {
            bool enabled = this.Editor.HasTabs;
            this.MenuItem.Enabled = enabled;
            bool check = false;
            if (enabled)
            {
                check = this.ModeAsEnum.Equals(Editor.DocumentBorderDisplay);
            }
            this.MenuItem.Checked = check;
        }
    }

    /// <summary>
    /// Used as a menu item whose Init keeps the component and disables it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class TransluscentWindowsAction : EditorAction
    {
        private ToolStripMenuItem b;

        public TransluscentWindowsAction(GenericEditorModule editor, Widget w) : base(editor, w) {}
        
        public override void Init(Component c)
        {
            this.b = c as ToolStripMenuItem;
			this.b.Enabled = false;
        }
        
        public override void ActionPerformed(object editor, EventArgs action)
        {
        }
    }

   
}
