/*
 * Implements a toolbar button that holds a molecule template, draws its thumbnail through the
 * editor's shared headless renderer, and lets the user drag in molecules, list items or structure
 * files. Setting Molecule or State always rebuilds Image and HeldImage through RedrawImage, so any
 * change to either repaints the button. During a drag, Enter swaps in a preview molecule and keeps
 * the old one in saveMolecule. Leave puts it back, and DoDrop clears it so the new one stays.
 * EditTemplate opens a modal TemplateEditor whose Save, Delete and Edit events come back to this
 * class to write the .mol or .skc file, update the abbreviation element held in Tag, or remove the
 * button. Most methods cast the tool member to EditorTool or ConfigTemplateTool and reach the
 * editor through it.
 */
#region Using directives

using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using TD.SandBar;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Editor.Gui;

#endregion Using directives

namespace CALSARIX.Draw.Gui
{
    public class MoleculeButton : SandBarSingleButton, IToolKeeper, IDropTarget, IResizableButton
    {
        #region Variables and properties

        /// <summary>
        /// Passed to the TemplateEditor in EditTemplate; when true and the button is Saved, the
        /// editor's name field is disabled there as well.
        /// </summary>
        internal bool FromAbbreviationFullName = false;

        /// <summary>
        /// State tells us if the Molecule has been edited since it was last saved.
        /// </summary>
        /// <value>The save state of the button.</value>
        ///
        public ButtonState State
        {
            get
            {
                return state;
            }
            // The setter always repaints because RedrawImage picks the background from the state:
            // light yellow for Changed or BrandNew, transparent for Saved.
            set
            {
                state = value;
                HeldImage = Image = RedrawImage();
            }
        }

        /// <summary>
        /// The order of the enum values matters: code below tests "&gt;= Changed" and "&gt; 0",
        /// both of which treat Changed and BrandNew as unsaved.
        /// </summary>
        private ButtonState state;

        private Abbreviation _abbreviation = null;

        public Abbreviation Abbrev
        {
            get { return _abbreviation; }
            set { _abbreviation = value; }
        }
        /// <summary>
        /// Holds the molecule shown before a drag preview began; it is non-null only between Enter
        /// and either Leave or DoDrop.
        /// </summary>
        internal Molecule saveMolecule = null;

        /// <summary>
        /// Undoes the drag preview by restoring the molecule saved in Enter, which also repaints.
        /// When no preview is pending, nothing happens.
        /// </summary>
        public virtual void Leave()
        {
            if (saveMolecule != null)
            {
                Molecule = saveMolecule;
                saveMolecule = null;
            }
        }

        //
        // Install the default pth for this legacy wrapper
        //

        public static Molecule ReadStructureFile(string path)
        {
            return ReadStructureFile(path, PTable.DefaultPTableHolder);
        }

        public static Molecule ReadStructureFile(string path, IPTableHolder pth)
        {
            // A new MoleculeIO is built per call and any read error propagates; the FileName
            // setter is the caller that catches it.
            MoleculeIO mIO = new MoleculeIO(pth);

            return mIO.ReadMolecule(path);
        }

        /// <summary>
        /// Shows a drag preview by putting the dragged molecule on the button and setting Effect to
        /// Copy. The early returns leave Effect untouched: a fileName that is not a file URI, a
        /// read-only template in a sequence folder, or a button with neither a file nor a Tag.
        /// </summary>
        public virtual void Enter(DragEventArgs drgevent)
        {
            if (fileName != null)
            {
                String file = convertURIToFileAccess(fileName);
                if (file == null)
                {
                    return;
                }

                if (file != null && IsSequenceDirectory(file) && (File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    return;
                }
            }
            if (fileName == null && Tag == null)
            {
                return;
            }
            // Three payload kinds are handled: a Molecule object, a PathListViewItem whose Tag is
            // an ArrayList with the molecule at index 1, or a file-drop list of which only the
            // first path is used.
            if (drgevent.Data.GetDataPresent(typeof(Molecule)))
            {
                saveMolecule = this.Molecule;
                Molecule = drgevent.Data.GetData(typeof(Molecule)) as Molecule;
                drgevent.Effect = DragDropEffects.Copy;
                return;
            }
            else if (drgevent.Data.GetDataPresent(typeof(PathListViewItem)))
            {
                saveMolecule = this.Molecule;
                PathListViewItem path = drgevent.Data.GetData(typeof(PathListViewItem)) as PathListViewItem;
                this.Molecule = ((ArrayList)path.Tag)[1] as Molecule;
                (this.tool as ConfigTemplateTool).RemoveAttachmentPoints(this.Molecule);
                drgevent.Effect = DragDropEffects.Copy;
                return;
            }
            else if (drgevent.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // When the first dropped path is not a structure file, neither the molecule nor
                // Effect is changed here.
                String[] item = drgevent.Data.GetData(DataFormats.FileDrop) as String[];
                if (item.Length > 0 && DrawUtil.IsStructureFile(item[0]))
                {
                    saveMolecule = this.Molecule;
                    this.Molecule = ReadStructureFile(item[0]);
                    drgevent.Effect = DragDropEffects.Copy;
                    return;
                }
            }
            else
            {
                // Any other data format refuses the drop, so DoDrop returns at its first check.
                drgevent.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Commits a drop that Enter accepted. It stores the molecule, marks the button Changed
        /// unless it is BrandNew, hands the molecule to the template tool and refreshes the
        /// button's entry in the group selector store. Finally it makes this button's tool the
        /// editor's active tool.
        /// </summary>
        public virtual void DoDrop(DragEventArgs drgevent)
        {
            if (drgevent.Effect == DragDropEffects.None)
            {
                return;
            }
            // Unlike Enter, this check stops only when there is neither a file path nor a Tag.
            String file = convertURIToFileAccess(fileName);
            if (file == null && Tag == null)
            {
                return;
            }

            // A read-only template in a sequence folder is refused here with a warning, while
            // Enter only skipped the preview.
            if (file != null && IsSequenceDirectory(file) && (File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                MessageBox.Show(tool.GenericEditor.Integrator as Form, "This template file is readonly. Please see administrator if you want to edit it.", "Edit Template", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (drgevent.Data.GetDataPresent(typeof(Molecule)))
            {

                // Both ifs are nested without braces. On an abbreviation strip that has an
                // abbreviation list, a molecule drop does not change the state; elsewhere a
                // non-new button becomes Changed and repaints yellow.
                if (!(ToolBar is AbbreviationToolStrip) || (ToolBar as AbbreviationToolStrip).Group.abbrevList == null)
                    if (state != ButtonState.BrandNew)
                    {
                        State = ButtonState.Changed;
                    }
                // Clearing saveMolecule before the assignment makes a later Leave a no-op, so the
                // dropped molecule stays.
                saveMolecule = null;
                Molecule = drgevent.Data.GetData(typeof(Molecule)) as Molecule;
                GenericTool.Button = this;

                Molecule.SetAbbrevName();
                (tool as ConfigTemplateTool).TemplateMolecule = Molecule;
                (tool as EditorTool).Editor.TemplGroupSelector.UpdatebuttonInStoreFromDrop(this, this.Image);

            }
            else if (drgevent.Data.GetDataPresent(typeof(PathListViewItem)))
            {

                if (state != ButtonState.BrandNew)
                {
                    State = ButtonState.Changed;
                }
                saveMolecule = null;
                PathListViewItem path = drgevent.Data.GetData(typeof(PathListViewItem)) as PathListViewItem;
                this.Molecule = ((ArrayList)path.Tag)[1] as Molecule;
                (this.tool as ConfigTemplateTool).RemoveAttachmentPoints(this.Molecule);
                GenericTool.Button = this;
                (tool as ConfigTemplateTool).Template = this.Molecule;
                (tool as ConfigTemplateTool).TemplateMolecule = Molecule;
                (tool as EditorTool).Editor.TemplGroupSelector.UpdatebuttonInStoreFromDrop(this, this.Image);

            }
            else if (drgevent.Data.GetDataPresent(DataFormats.FileDrop))
            {
                String[] item = drgevent.Data.GetData(DataFormats.FileDrop) as String[];
                if (item.Length > 0 && DrawUtil.IsStructureFile(item[0]))
                {
                    // Assigning FileName loads the molecule from the file through the setter, and
                    // the same path is also given to the template tool. The button image is
                    // rebuilt by that load.
                    FileName = (tool as ConfigTemplateTool).FileName = item[0];
                    saveMolecule = null;
                    if (State != ButtonState.BrandNew)
                    {
                        State = ButtonState.Changed;
                    }
                    ToolBar.Invalidate();
                }
                (tool as EditorTool).Editor.TemplGroupSelector.UpdatebuttonInStoreFromDrop(this, this.Image);
            }
            // Runs for every drop that passed the earlier checks, including a file drop whose path
            // was not a structure file.
            tool.GenericEditor.GenericTool = tool;
        }

        public static string DOUBLECLICK = "Double click to edit or save template";
        public static string RIGHTCLICK = "Right click to edit or save template";

        /// <summary>
        /// internalMolecule is the structure that should be displayed.
        /// </summary>
        /// <value>The molecule.</value>
        ///
        public virtual Molecule Molecule
        {
            get
            {
                return molecule;
            }
            // Every assignment rebuilds the image; assigning null leaves both Image and HeldImage
            // null.
            set
            {
                molecule = value;
                HeldImage = Image = RedrawImage();
            }
        }

        /// <summary>
        /// Reports whether the last FileName assignment produced a molecule from a structure file.
        /// </summary>
        public bool InitSucceed = true;

        public virtual string FileName
        {
            get
            {
                return fileName;
            }
            // The stored path is the mapped one, while the structure-file test uses the raw value.
            // A missing file gives an empty molecule and a blank button. A path that is not a
            // structure file, or any other error, leaves the current molecule in place with
            // InitSucceed false; other errors are also logged.
            set
            {
                fileName = DrawUtil.MapDirectory(value);
                try
                {
                    if (DrawUtil.IsStructureFile(value))
                    {
                        Molecule = ReadStructureFile(fileName, (tool as EditorTool).Editor);
                        InitSucceed = true;
                    }
                    else
                        InitSucceed = false;
                }
                catch (FileNotFoundException)
                {
                    Molecule = new Molecule();
                    InitSucceed = false;
                }
                catch (System.Exception exc)
                {
                    Log.Error(exc, "Error initializing Molecule Button " + value);
                    InitSucceed = false;
                }
            }
        }

        public virtual string FileNameOnly
        {
            // Sets the path without mapping, loading or repainting.
            set
            {
                fileName = value;
            }
        }

        /// <summary>
        /// Returns null before touching the tool when there is no molecule. This is what lets the
        /// constructors set State before a tool is attached.
        /// </summary>
        internal Image RedrawImage()
        {
            if (Molecule == null)
            {
                return null;
            }

            // The background color is written into the shared renderer preferences, so it stays in
            // effect for later paints by that renderer.
            if (state >= ButtonState.Changed)
            {
                (tool as EditorTool).Editor.MoleculeButtonHeadlessRenderer.Preferences.BackColor = Color.LightYellow;
            }
            else
            {
                (tool as EditorTool).Editor.MoleculeButtonHeadlessRenderer.Preferences.BackColor = Color.Transparent;
            }
            Image btnImage = null;

            try
            {
                // Three-letter peptide display is switched on in the shared preferences only for
                // this paint and switched off after it.
                if (molecule.PseudoatomCode.Length > 0 && (tool as EditorTool).Editor.ThreeLetterMode)
                {
                    Preferences.ThreeLetterPeptideDisplay = true;
                }
                Molecule copyTemplate;
                // For a reaction whose arrow has Layout set, the original molecule is painted once
                // and that image is dropped; only the copy painted below becomes the button image.
                if (this.Molecule.IsReaction())
                {
                    ReactionArrow arrow = (ReactionArrow)this.Molecule.GetChild(ReactionArrow.OTYPE);
                    if (arrow != null && arrow.Layout)
                    {
                        (tool as EditorTool).Editor.MoleculeButtonHeadlessRenderer.PaintMolecule(this.Molecule,
                            (tool as EditorTool).Editor.ButtonSize, (tool as EditorTool).Editor.ButtonSize, TextRenderingHint.AntiAlias, false);
                    }
                }
                // All pruning below works on a copy, so the button's own molecule keeps its atoms
                // and attachment points.
                copyTemplate = this.Molecule.Copy;
                Sgroup s = copyTemplate.GetMainAbbrev();
                if (s != null && s.IsSequenceAbbreviation())
                {
                    // For a sequence abbreviation, the copy is reduced to the atoms of the
                    // converted main sequence.
                    s = Sgroup.ConvertFullToInternalSequence(s, copyTemplate);
                    ArrayList atoms = copyTemplate.Atoms;
                    if (atoms != null)
                    {
                        // Walks backward so removals do not shift indices still to be visited. The
                        // bound check skips indices that are gone if destroying one atom shortened
                        // the list by more than one.
                        for (int i = atoms.Count - 1; i >= 0; i--)
                        {
                            if (i < atoms.Count)
                            {
                                Atom a = atoms[i] as Atom;
                                if (a.GetSequenceParent() != s) //remove all non main sequence atoms from button
                                    a.Destroy();
                            }
                        }
                    }
                }
                TemplateEditor.RemoveAttachmentPoints(copyTemplate);
                btnImage = (tool as EditorTool).Editor.MoleculeButtonHeadlessRenderer.PaintMolecule(copyTemplate, (tool as EditorTool).Editor.ButtonSize, (tool as EditorTool).Editor.ButtonSize, TextRenderingHint.AntiAlias, false);
                if (Preferences.ThreeLetterPeptideDisplay)
                {
                    Preferences.ThreeLetterPeptideDisplay = false;
                }
            }
            catch (System.Exception exc)
            {
                Log.Error(exc, "Error in Molecule Button ");
                // On any error the button gets an empty molecule painted at the same size, so it
                // still has an image.
                btnImage = (tool as EditorTool).Editor.MoleculeButtonHeadlessRenderer.PaintMolecule(new Molecule(), (tool as EditorTool).Editor.ButtonSize, (tool as EditorTool).Editor.ButtonSize, false);
            }
            return btnImage;
        }

        /// <summary>
        /// Draws a 96 by 96 preview on a transparent background regardless of state. A collapsed
        /// main abbreviation (GetMainAbbrevAll) is expanded and repositioned on the copy first, so
        /// the preview shows the full structure.
        /// </summary>
        internal Image RedrawZoomImage()
        {
            if (Molecule == null)
            {
                return null;
            }

            (tool as EditorTool).Editor.MoleculeButtonHeadlessRenderer.Preferences.BackColor = Color.Transparent;
            Image btnImage = null;

            try
            {
                if (molecule.PseudoatomCode.Length > 0 && (tool as EditorTool).Editor.ThreeLetterMode)
                {
                    Preferences.ThreeLetterPeptideDisplay = true;
                }
                Molecule copyTemplate = this.Molecule.Copy;
                Sgroup s = copyTemplate.GetMainAbbrevAll();
                if (s != null && !s.ExpandedFlag && this.tool != null)
                {
                    s = (this.tool.GenericEditor.GetTool(typeof(ExpandContractAbbreviationTool)) as ExpandContractAbbreviationTool).ExpandFromAbbreviationName(s, copyTemplate);
                    s.RepositionStructureOnExpandContract(true, (this.tool as EditorTool).Editor.prefs.LabelHeight);
                    s.ExpandedFlag = true;
                }
                TemplateEditor.RemoveAttachmentPoints(copyTemplate);
                btnImage = (tool as EditorTool).Editor.MoleculeButtonHeadlessRenderer.PaintMolecule(copyTemplate, 96, 96, false);
                if (Preferences.ThreeLetterPeptideDisplay)
                {
                    Preferences.ThreeLetterPeptideDisplay = false;
                }
            }
            catch (System.Exception exc)
            {
                Log.Error(exc, "Error in Molecule Button ");
                btnImage = (tool as EditorTool).Editor.MoleculeButtonHeadlessRenderer.PaintMolecule(new Molecule(), 96, 96, false);
            }
            return btnImage;
        }

        /// <summary>
        /// These preferences belong to the editor's shared button renderer, so changes made through
        /// this property affect every button that paints with it.
        /// </summary>
        public DisplayPreferences Preferences
        {
            get
            {
                return (tool as EditorTool).Editor.MoleculeButtonHeadlessRenderer.Preferences;
            }
        }

        /// <summary>
        /// Tell whether the molecule or caption has been internalModified.
        /// </summary>
        /// <value>True indicates the Molecule or caption has been edited.</value>
        ///
        public virtual bool Changed()
        {
            // True for Changed (1) and BrandNew (2), false for Saved (0).
            return state > 0;
        }

        #endregion Variables and properties

        #region Event handlers

        #region ctor

        public MoleculeButton()
            : this(false)
        {
        }

        /// <summary>
        /// Passing true makes a BrandNew button, otherwise Saved. Setting State here calls
        /// RedrawImage, which returns null because no molecule is set yet.
        /// </summary>
        public MoleculeButton(bool changed)
        {
            if (changed)
            {
                State = MoleculeButton.ButtonState.BrandNew;
            }
            else
            {
                State = MoleculeButton.ButtonState.Saved;
            }
        }

        #endregion

        /// <summary>
        /// MoleculeButton_Click: Selects this button when it is clicked.
        /// </summary>
        /// <param name="sender">Sender of this message.</param>
        /// <param name="e">Event Arguments.</param>
        ///
        private void MoleculeButton_Click(object sender, EventArgs e)
        {
            // Selects this button's tool in the editor unless the structure hover tool is
            // currently active; without a tool the click is ignored.
            if (this.tool == null)
            {
                return;
            }
            if (!(this.tool.GenericEditor.GenericTool is StructureHoverTool))
            {
                if (this.tool != null)
                {
                    GenericEditorModule eo = this.tool.GenericEditor;
                    this.tool.Button = this;
                    if (eo != null)
                    {
                        eo.GenericTool = this.tool;
                    }
                }
            }
        }

        //
        // Double click to edit or save template
        //
        private void MoleculeButton_DoubleClick(object sender, EventArgs e)
        {
            if (this.tool == null)
            {
                return;
            }
            // Buttons for templates in sequence folders cannot be edited this way. Editing starts
            // only when the renderer preferences name double click as the gesture, and any error
            // is logged.
            if (!IsSequenceFileButton())
            {
                if ((this.tool as EditorTool).Editor.Renderer.Preferences.TemplateEditorInvokingGesture == TemplateEditorInvokingGestures.DoubleClick)
                {
                    try
                    {
                        this.tool.Button = this;
                        EditTemplate(e, false);
                    }
                    catch (System.Exception exc)
                    {
                        Log.Error(exc, "Error on toolbar double click");
                    }
                }
            }
        }

        /// <summary>
        /// False when there is no file name or it is not a file URI; otherwise the folder lookup in
        /// IsSequenceDirectory decides.
        /// </summary>
        internal bool IsSequenceFileButton()
        {
            if (fileName != null)
            {
                String file = convertURIToFileAccess(fileName);
                if (file == null)
                {
                    return false;
                }

                if (file != null)
                {
                    return IsSequenceDirectory(file);
                }
            }
            return false;
        }

        internal void MoleculeButton_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.tool == null)
            {
                return;
            }
            if ((this.tool as EditorTool).Editor.Renderer == null)
            {
                return;
            }
            // The right-click twin of the double-click path: it needs a renderer, a button outside
            // sequence folders, and RightClick set as the gesture.
            if (e.Button == MouseButtons.Right && !IsSequenceFileButton() && (this.tool as EditorTool).Editor.Renderer.Preferences.TemplateEditorInvokingGesture == TemplateEditorInvokingGestures.RightClick)
            {
                this.tool.Button = this;
                EditTemplate(e, false);
            }
        }

        /// <summary>
        /// True only for a directory that exists and is not read-only. Any exception, such as a
        /// malformed path, counts as false.
        /// </summary>
        private bool ValidateDirectory(string fileName)
        {
            try
            {
                DirectoryInfo directory = new DirectoryInfo(fileName);

                if (directory == null || !directory.Exists || (directory.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles the editor's Save event. An abbreviation button only updates its AbbrevElement
        /// and tooltip, with no file written. A file button picks the path and extension, writes
        /// the file, and on success returns to Saved and refreshes the store.
        /// </summary>
        private void Save(object sender, EventArgs eventArgs)
        {
            if (Tag != null && Tag is AbbrevElement)
            {
                (Tag as AbbrevElement).Molecule = molecule;
                (Tag as AbbrevElement).FullName = molecule.Name;
                this.ToolTipText = molecule.Name;

            }
            else
            {
                // A path without a dot is taken as the directory itself, which is the case for a
                // BrandNew button; otherwise its parent is checked. For example,
                // ...\templates\ring.mol checks ...\templates.
                String dir = (fileName.IndexOf('.') < 0) ? fileName : Path.GetDirectoryName(fileName);
                if (!ValidateDirectory(dir))
                {
                    MessageBox.Show(@"Unable to save molecule in directory (" + fileName + ")\n\n" + "Check to make sure that the directory exists and is not write protected", "File write failure");
                    return;
                }

                String ext = ".mol";
                // Content a molfile cannot hold, such as graphics, non-default properties, several
                // reaction arrows or an R-group in a reaction, switches the format to .skc.
                if (molecule.ContainsGraphicsObjects ||
                    molecule.ContainsObjectsWithNonDefaultProperties ||
                    molecule.ContainsMultipleReactionArrows
                        || molecule.ContainsRgroupInReaction)
                {
                    ext = ".skc";
                }
                // For a BrandNew button, fileName still names the directory. A legal molecule name
                // without an existing file is used: "benzene" needing .skc gives ...\benzene.skc.
                // Otherwise a generated name is appended, and it always ends in .mol.
                if (state == ButtonState.BrandNew)
                {
                    if (molecule.Name.Length > 0 && DrawUtil.IsLegalFileName(molecule.Name)
                        && !new FileInfo(fileName + Path.DirectorySeparatorChar + molecule.Name + ext).Exists)
                    {
                        fileName = fileName + Path.DirectorySeparatorChar + molecule.Name + ext;
                    }
                    else
                    {
                        fileName = fileName + Path.DirectorySeparatorChar + GenerateFileName();
                    }
                }
                else
                {
                    // For an existing file, only the extension is swapped when the content now
                    // needs the other format: ring.mol becomes ring.skc.
                    if (!fileName.EndsWith(ext))
                    {
                        fileName = fileName.Substring(0, fileName.LastIndexOf(".")) + ext;
                    }
                }
                if (SaveStructureFile(fileName, molecule))
                {
                    // Returning to Saved repaints the button without the yellow background.
                    State = ButtonState.Saved;
                    molecule.redrawAll = true;
                    ToolBar.Invalidate();
                    (tool as EditorTool).Editor.TemplGroupSelector.UpdatebuttonInStore(this, this.Image);

                }
                else
                {
                    MessageBox.Show(ResourceFormatter.GetString("Write_Failed", fileName), ResourceFormatter.GetString("Operation_Failed"));
                }
            }
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file. The format follows the extension, tested
        /// case-insensitively. Errors go to the console and return false, so Save shows the
        /// Write_Failed message.
        /// </summary>
        private bool SaveStructureFile(string filePath, Molecule mol)
        {
            try
            {
                FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
                if (filePath.ToLower().EndsWith(".skc"))
                {
                    MemoryStream ms = SkcWriter.GenerateSkcStream(mol, (tool as EditorTool).Editor.MoleculeButtonHeadlessRenderer.Preferences.molPrefs);
                    ms.WriteTo(stream);
                    ms.Close();
                }
                else
                {
                    using (StreamWriter sw = new StreamWriter(stream, DrawUtil.Encoding))
                    {
                        sw.Write(MoleculeIO.GenerateMolfileString(mol, MolfileWriter.SYSTEM_EOL,
                            (tool as EditorTool).Editor.MoleculeButtonHeadlessRenderer.Preferences.molPrefs));
                    }
                }
                stream.Close();
            }

            catch (System.Exception exc)
            {
                System.Console.WriteLine(exc.Message);
                System.Console.WriteLine(exc.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles the editor's Edit event by forcing a full redraw and pushing the current image
        /// into the group selector store.
        /// </summary>
        private void editor_Edit(object sender, EventArgs eventArgs)
        {
            molecule.redrawAll = true;
            ToolBar.Invalidate();
            (tool as EditorTool).Editor.TemplGroupSelector.UpdatebuttonInStore(this, this.Image);
        }

        #endregion Event handlers

        #region Methods

        /// <summary>
        /// Opens the modal template editor for this button after the file and permission checks,
        /// then takes back a replaced molecule. bRenameRequest is passed on as the editor's
        /// RequestRename.
        /// </summary>
        public void EditTemplate(EventArgs events, bool bRenameRequest)
        {
            bool sequence = false;

            String file = convertURIToFileAccess(fileName);

            // A button with no file path can be edited only through its Tag, which marks an
            // abbreviation button; then no directory or sequence checks run.
            if (file == null)
            {
                if (this.Tag == null)
                {
                    return;
                }//if tag is not null - go ahead and edit since it's abbreviation button
                 //this is entirely for abbreviation handling - never for filename
            }
            else
            {
                // The same directory rule as Save: no dot means the path is the directory itself.
                String dir = (file.IndexOf('.') < 0) ? file : Path.GetDirectoryName(file);

                if (!ValidateDirectory(dir))
                {
                    MessageBox.Show(@"Unable to edit molecule in directory (" + file + ")\n\n" + "Check to make sure that the directory exists and is not write protected", "File write failure");

                    return;
                }
                sequence = IsSequenceDirectory(file);
                if (sequence && (File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    MessageBox.Show(tool.GenericEditor.Integrator as Form, "This template file is readonly. Please see administrator if you want to edit it.", "Edit Template", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            Sgroup mainAbbrev = molecule.GetMainAbbrev();
            // A template with a main abbreviation is refused unless the editor's enhanced template
            // mode is enabled.
            if (!(this.tool as EditorTool).Editor.EnableEnhancedTemplateMode && mainAbbrev != null)
            {
                MessageBox.Show(tool.GenericEditor.Integrator as Form, "This template includes enhanced format. Please see administrator if you want to edit it.", "Edit Template", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            TemplateEditor editor = null;

            // The last constructor argument is true for unsaved buttons and false for saved ones;
            // the title is the same in both branches.
            if (this.State == ButtonState.Changed || this.State == ButtonState.BrandNew)
            {
                String headerCore = "Template Editor";
                editor = new TemplateEditor(ToolBar.FindForm(), headerCore, tool.GenericEditor as EditorModule, true, true);
            }
            else
            {
                editor = new TemplateEditor(ToolBar.FindForm(), "Template Editor", tool.GenericEditor as EditorModule, true, false);
            }
            editor.IsSequence = sequence;

            editor.RequestRename = bRenameRequest;
            this.molecule.redrawAll = true;
            // Attachment points are set on the button's own molecule before it goes to the editor;
            // RedrawImage strips them again from its copies.
            this.molecule.SetAttachmentPoints();
            editor.Molecule = molecule;
            String name = this.ToolTipText;
            // The tooltip is cut at its first dot, so "ring.mol" becomes "ring".
            if (name.Contains("."))
            {
                name = name.Substring(0, name.IndexOf("."));
            }
            editor.FromAbbreviationFullName = FromAbbreviationFullName;
            // The name field is prefilled only for Saved buttons.
            if (state < ButtonState.Changed)
            {
                editor.NameFieldText = name;
                if (FromAbbreviationFullName)
                {
                    editor.nameField.Enabled = false;
                }
            }
            if (editor.IsSequence)
            {
                editor.CurrentFolder = GetCurrentFolder(file);
            }
            // A new editor and new handler subscriptions are created on each call. Save, Delete
            // and Edit run while the dialog is open.
            editor.Save += new EventHandler(Save);
            editor.Delete += new CancelEventHandler(editor_Delete);
            editor.Edit += new EditEventHandler(editor_Edit);
            editor.StartPosition = FormStartPosition.CenterParent;
            editor.ShowDialog(ToolBar.FindForm());
            // A reference comparison: it is true only when the editor now holds a different
            // molecule object, which then goes through the Molecule setter and repaints.
            bool bChanged = molecule != editor.Molecule;
            bool bDialogSucceed = editor.MyResult == TemplateEditor.MyDialogResult.DR_OK;
            if (bChanged || bDialogSucceed)
            {
                if (bChanged)
                {
                    Molecule = editor.Molecule;
                    (tool as ConfigTemplateTool).TemplateMolecule = molecule;
                }
                (tool as EditorTool).Editor.TemplGroupSelector.UpdatebuttonInStore(this, this.Image);
            }
        }

        /// <summary>
        /// A path without an extension is looked up by its own name, and one with an extension by
        /// its parent folder's name. For example, ...\Peptides\ala.mol looks up "Peptides". It
        /// returns true for a sequence Group and also when no folder is found. A folder whose name
        /// contains a dot counts as having an extension.
        /// </summary>
        public bool IsSequenceDirectory(string theFileName)
        {
            DirectoryInfo theDirInfo = new DirectoryInfo(theFileName);
            if (theDirInfo != null)
            {
                Folder folder = null;
                if (theDirInfo.Extension == null || theDirInfo.Extension.Length <= 0)
                {
                    folder = (tool as EditorTool).Editor.TemplGroupSelector.GetFolder(theDirInfo.Name);
                }
                else
                {
                    folder = (tool as EditorTool).Editor.TemplGroupSelector.GetFolder(theDirInfo.Parent.Name);
                }
                if (folder != null && folder is Group && (folder as Group).Sequence)
                {
                    return true;
                }
                else if (folder == null)
                {
                    return true;
                }
            }
            return false;
        }

        public String convertURIToFileAccess(String theFileName)
        {
            if (theFileName == null) return (null);

            String retFilename = null;

            Uri uri = null;
            try
            {
                uri = new Uri(theFileName);
            }
            catch (Exception)
            {
            }
            if (uri != null &&
                uri.Scheme == Uri.UriSchemeFile)
                retFilename = uri.LocalPath;

            return retFilename;
        }

        /// <summary>
        /// Uses the same folder rule as IsSequenceDirectory but returns the folder itself, or null
        /// when none matches.
        /// </summary>
        public Folder GetCurrentFolder(string fileName)
        {
            DirectoryInfo theDirInfo = new DirectoryInfo(fileName);
            if (theDirInfo != null)
            {
                if (theDirInfo.Extension == null || theDirInfo.Extension.Length <= 0)
                {
                    return (tool as EditorTool).Editor.TemplGroupSelector.GetFolder(theDirInfo.Name);
                }
                else
                {
                    return (tool as EditorTool).Editor.TemplGroupSelector.GetFolder(theDirInfo.Parent.Name);
                }
            }
            return null;
        }

        /// <summary>
        /// Called from Save while fileName still names the template directory. It reads the digits
        /// between the eight-character "template" prefix and the extension of each entry. For
        /// template3.mol and template12.skc it returns template13.mol. Entries such as "templates"
        /// fail to parse and are skipped.
        /// </summary>
        private string GenerateFileName()
        {
            DirectoryInfo templateDir = new DirectoryInfo(FileName);
            FileSystemInfo[] children = templateDir.GetFileSystemInfos();
            int maxnum = 0;
            foreach (FileSystemInfo de in children)
            {
                if (de.Name.StartsWith("template"))
                {
                    int templateNumber;
                    if (int.TryParse(de.Name.Substring(8, de.Name.Length - 8 - de.Extension.Length), out templateNumber) && templateNumber > maxnum)
                    {
                        maxnum = templateNumber;
                    }
                }
            }
            return String.Format("template{0}.mol", maxnum + 1);
        }

        /// <summary>
        /// Handles the editor's Delete event. After a Yes, an abbreviation strip with a list loses
        /// both the element and this button; otherwise the button is removed through the group
        /// selector store. Cancel tells the editor whether the deletion went ahead.
        /// </summary>
        private void editor_Delete(object sender, CancelEventArgs e)
        {
            DialogResult result = MessageBox.Show(sender as Form,
                ResourceFormatter.GetString("Remove_TemplBtn_YN") + ResourceFormatter.GetString("YesNo_Question"),
                "Delete Template Tool",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

            if (result == DialogResult.Yes)
            {
                TD.SandBar.ToolBar tb = this.ToolBar;
                if (this.ToolBar is AbbreviationToolStrip && (this.ToolBar as AbbreviationToolStrip).Group.abbrevList != null)
                {
                    (this.ToolBar as AbbreviationToolStrip).Group.abbrevList.AbbrevElements.Remove(this.Tag as AbbrevElement);
                    (this.ToolBar as AbbreviationToolStrip).Items.Remove(this);
                    (e).Cancel = false;
                    return;
                }

                (tool as EditorTool).Editor.TemplGroupSelector.DeletebuttonInStore(this);
                // Growing and then shrinking the form by one pixel makes it go through a resize
                // pass after the button is removed.
                tb.FindForm().Width = tb.FindForm().Width + 1;
                tb.FindForm().Width = tb.FindForm().Width - 1;
                (e).Cancel = false;
            }
            else
            {
                (e).Cancel = true;
            }
        }

        #region IResizableButton

        /// <summary>
        /// The image is repainted at the editor's ButtonSize.
        /// </summary>
        public void ResizeImage(int size)
        {
            HeldImage = Image = RedrawImage();
        }

        #endregion IResizableButton

        #endregion Methods

        /// <summary>
        /// Draws text into a transparent bitmap sized to the text; the first 2 by 2 bitmap is used
        /// only to get a Graphics for measuring.
        /// </summary>
        internal Bitmap CreateBitmapImage(string sImageText)
        {

            Bitmap objBmpImage = new Bitmap(2, 2);

            int intWidth = 0;
            int intHeight = 0;

            // Create the Font objectfor the image text drawing.   
            Font objFont = new Font("Microsoft Sans Serif", 10, FontStyle.Regular, GraphicsUnit.Pixel);

            // Create a graphics object to measure the text's width and height.   
            Graphics objGraphics = Graphics.FromImage(objBmpImage);

            // Three-character text gets a fixed 23 by 13 size and all other text is measured with
            // the same font.
            if (sImageText.Length == 3) //This is a amino acid so needs to display large size
            {
                intWidth = 23;
                intHeight = 13;
            }
            else
            {

                intWidth = (int)objGraphics.MeasureString(sImageText, objFont).Width;
                intHeight = (int)objGraphics.MeasureString(sImageText, objFont).Height;
            }

            // The measuring bitmap is copied at the target size and then cleared, so none of its
            // content remains.
            objBmpImage = new Bitmap(objBmpImage, new Size(intWidth, intHeight));

            objGraphics = Graphics.FromImage(objBmpImage);
            objGraphics.Clear(Color.Transparent);
            objGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            objGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            // Draw the image text into the Bitmap object.   
            objGraphics.DrawString(sImageText, objFont, new SolidBrush(System.Drawing.Color.Black), 0, 0, System.Drawing.StringFormat.GenericDefault);

            objGraphics.Flush();

            // Return the Bitmap object.   
            return objBmpImage;
        }

        #region fields

        /// <summary>
        /// Set through the Molecule property so the image is kept in step with it.
        /// </summary>
        private Molecule molecule;
        /// <summary>
        /// Holds either a template directory, for BrandNew buttons, or a file path; Save swaps the
        /// first for the second.
        /// </summary>
        private string fileName;

        /// <summary>
        /// The numeric order Saved &lt; Changed &lt; BrandNew is what the comparisons in
        /// RedrawImage, Changed and EditTemplate rely on.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum ButtonState
        {
            /// <summary>
            /// Indicates that the MoleculeButton has been saved to disk.
            /// </summary>
            Saved = 0,

            /// <summary>
            /// Indicates that the Molecule has been changed since last save.
            /// </summary>
            Changed = 0x1,

            BrandNew = 0x2
        };

        #endregion
    }
}
