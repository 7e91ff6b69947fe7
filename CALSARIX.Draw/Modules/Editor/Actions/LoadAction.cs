/*
 * Opens chemical structure files into the drawing editor. It picks a reader from the editor's
 * format hint and installs the result as the editor's molecule. ActionPerformed offers to save
 * unsaved work, then asks the file system provider for a file. SD/SDF files go to a record browser
 * dialog; every other file goes through LoadThisFile, then LoadFile, then GetMoleculeFromFile.
 * GetMoleculeFromFile parses and post-processes the molecule and turns reader status codes into
 * messages and a cancel flag; LoadFile then fits the molecule to the document, swaps it in and
 * records the file name. Separate entry points take SKC bytes, CDX bytes or molfile text directly,
 * and the subclasses differ only in the mode field.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Editor.EditorControl.actions;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Editor.EditorControl;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class LoadAction : EditorAction, IFileSystemProviderHolder
    {
        /// <summary>
        /// Static, so a "don't warn again" answer to the multi-reaction warning holds for every
        /// LoadAction instance until the process ends.
        /// </summary>
        private static bool bWarn = true;

        /// <summary>
        /// Selects extra import processing in GetMoleculeFromFile. Empty is the field's default
        /// value, so plain LoadAction instances get no sequence conversion.
        /// </summary>
        protected enum Mode
        {
            Empty = 0,
            Sequence = 1
        }
        /// <summary>
        /// Set by the ImportSequenceAction constructor. Sequence makes GetMoleculeFromFile convert
        /// the sequence representation of each loaded molecule.
        /// </summary>
        protected LoadAction.Mode mode;
        /// <summary>
        /// Filter text read from the widget's "filefilter" attribute and handed to the provider's
        /// file chooser.
        /// </summary>
        private string filefilter;
        /// <summary>
        /// Supplies the file chooser and the string and byte reads. It starts as the editor's local
        /// disc provider and can be replaced through the holder interface.
        /// </summary>
        public FileSystemProvider Provider { get; set; }
        public LoadAction(GenericEditorModule editor, Widget w): base(editor, w)
        {
            this.filefilter = w.GetAttributeValue("filefilter");
            Provider = Editor.LocalDiscFileSystemProvider;
        }

        /// <summary>
        /// Does nothing when the user cancels the save prompt or the chooser returns no location.
        /// The extension test here ignores case, so ".SD" and ".Sdf" also open the SD file dialog,
        /// while a name without an extension goes to LoadThisFile.
        /// </summary>
        public override void ActionPerformed(Object sender, EventArgs e)
        {
            if (SaveIfNeeded())
            {
                CALSARIX.Draw.Editor.EditorControl.actions.FileLocation loc = Provider.GetFileName(null,filefilter,this.Editor.DataPath, 1, true, null);
                if (loc != null && !string.IsNullOrEmpty(System.IO.Path.GetExtension(loc.Filename)))
                {
                    if (System.IO.Path.GetExtension(loc.Filename).ToLower() == ".sd" || System.IO.Path.GetExtension(loc.Filename).ToLower() == ".sdf")
                    {
                        LoadSDFile(loc);
                        return;
                    }
                }
                if (loc != null)
                {
                    LoadThisFile(loc);
                }
            }
        }

        /// <summary>
        /// Returns false only when the user picks Cancel or the save attempt fails. The outer test
        /// passes when the current molecule is empty or the host isn't standalone, and the inner
        /// test needs a non-empty molecule. So a prompt appears only in a non-standalone host with
        /// unsaved, non-empty content; in standalone mode LoadThisFile opens a new tab instead of
        /// replacing a non-empty drawing.
        /// </summary>
        private bool SaveIfNeeded()
        {
            bool proceed = true;

            if ((this.Editor.Molecule != null && this.Editor.Molecule.IsEmpty()) || !this.Editor.Integrator.IsStandalone)
            {
                // Do not prompt them to save if the molecule doesn't have anything to save to begin with.
                if (this.Editor.NeedsSaving && (!this.Editor.Molecule.IsEmpty()))
                {
                    DialogResult result = MessageBox.Show(this.Editor.Integrator as Form,
                        ResourceFormatter.GetString("Close_Unsaved",this.Editor.FileName.Filename),
                        this.Editor.Integrator.ApplicationName, MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Exclamation);
                    // Yes saves first and proceeds only if SaveFile reports success. If no
                    // SaveStructureAction is registered, proceed stays true. No proceeds without
                    // saving; Cancel or closing the box stops the load.
                    if (result == DialogResult.Yes)
                    {
                        var action = this.Editor.GetAction(typeof(SaveStructureAction)) as SaveStructureAction;
                        if (action != null)
                        {
                            proceed = action.SaveFile();
                        }
                    }
                    else if (result != DialogResult.No)
                    {
                        proceed = false;
                    }
                }
            }
            return proceed;
        }

        /// <summary>
        /// Load SDF file
        /// </summary>
        /// <param name="file"></param>
        // Opens the file utility dialog that shows the records of the SD file.
        private void LoadSDFile(FileLocation file)
        {
            // A missing file is ignored without a message. The dialog is shown modeless and owned
            // by the main form, so this method returns at once and the editor's molecule is not
            // changed here.
            if (File.Exists(file.Filename))
            {
                Form mainForm = (this.Editor.Integrator as Form);

                // [web] "Close" button does not work
                SDFUtility f = new SDFUtility(this.Editor, file.Filename)
                {
                    StartPosition = FormStartPosition.CenterScreen
                };
                f.Show(mainForm);
            }
        }


        /// <summary>
        /// Load SKC file
        /// </summary>
        /// <param name="skfile"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        private Molecule LoadSKCFile(Byte[] skfile, out Int32 ret)
        {
            // Empty input gives status 0 and a null molecule without calling the reader.
            if (skfile == null || skfile.Length == 0)
            {
                ret = 0;
                return null;
            }

            string outInfo;
            string perfString;
            Molecule mol = MoleculeIO.ReadSkc(skfile, out ret, out outInfo, this.Editor, out perfString);

            // Status 0 and -10 are both taken as a usable read. Only then is the sketch's embedded
            // preferences block applied.
            if (ret == 0 || ret == -10)
            {
                // Read the data format (if any)
                if (!string.IsNullOrEmpty(perfString))
                {
                    // Any failure while converting or deserializing the preferences is swallowed,
                    // so a bad preferences block never stops the structure itself from loading.
                    try
                    {
                        XmlSerializer serializer = PreferenceConverter.GetXmlSerializer();
                        DisplayPreferences preferences = null;
                        // [web]  Option to "Ignore the Chemdraw  preferences in CDX files" is not working
                        perfString = Format.GeUpdatedPreferencesValues(perfString);
                        using (MemoryStream memoryStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(perfString)))
                        {
                            preferences = (DisplayPreferences)serializer.Deserialize(memoryStream);
                        }
                        if (preferences != null)
                        {
                            // Copies onto the editor's existing preferences object rather than
                            // replacing it. The fixed file name and the cleared modified flag go
                            // with the copied values.
                            preferences.CopyTo(this.Editor.prefs);
                            this.Editor.PreferencesFileName = "PreferencesFromSketch.xml";
                            this.Editor.PreferencesModified = false;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return mol;
        }

        #region Helper For LoadFile

        /// <summary>
        /// Switches a sequence abbreviation between its three-letter and one-letter labels. Nothing
        /// happens when the standard abbreviation table is missing, the group is null, or the group
        /// already shows the wanted form. The lookup uses the form currently shown, so the group's
        /// text must match that form. The structure is moved by the label length difference before
        /// the text changes; replacing a three-character label with a one-character one passes 1 -
        /// 3 = -2 along with the label height.
        /// </summary>
        private void SetThreeLetterDisplay(Sgroup sgroup,bool threeLetterValue)
        {
            if (Sgroup.StandardAbbreviations != null && sgroup != null && threeLetterValue != sgroup.ThreeLetterDisplay)
            {
                var abbreviation = sgroup.ThreeLetterDisplay ? Sgroup.GetAbbreviationWithDisplayName(sgroup.Text, sgroup.SuperatomClass, true, sgroup.Molecule) : Sgroup.GetAbbreviationWithOneLetterDisplayName(sgroup.Text, sgroup.SuperatomClass, true, sgroup.Molecule);
                if (abbreviation != null)
                {
                    string result = threeLetterValue ? abbreviation.DisplayName : abbreviation.GetOneLetterDisplayName();
                    // An empty or missing target label leaves the group untouched, including its
                    // ThreeLetterDisplay flag.
                    if (((result != null) && (result.Length > 0)))
                    {
                        sgroup.RepositionStructureOnTextChange(result.Length - sgroup.Text.Length, this.Editor.Renderer.Preferences.LabelHeight);
                        sgroup.Text = result;
                        sgroup.ThreeLetterDisplay = threeLetterValue;
                    }
                }
            }
        }
        #endregion

        /**
        * Load a structure from a file specified in a FileLocation
        * @param loc file location specifies where the file is to be loaded from
        */
        public void LoadThisFile(FileLocation loc)
        {
            // Create new tab
            // make sure we want to create a new tab
            if (this.Editor.Molecule == null || (!this.Editor.Molecule.IsEmpty() && this.Editor.Integrator.IsStandalone))
            {
                // A new tab is made when there is no molecule, or in standalone mode when the
                // current molecule has content. Otherwise the current tab (empty, or in a
                // non-standalone host) is reused.
                this.Editor.CreateNewTab();
            }

            // Remembers the file's folder as the editor's data path, which ActionPerformed passes
            // to the chooser next time.
            this.Editor.DataPath = Path.GetDirectoryName(loc.Filename);

            // Passed into LoadFile so reader errors, user refusal and document refusal can all be
            // seen here through its Cancel flag.
            CancelEventArgs ce = new CancelEventArgs();

            // [web] You can't import FP files
            using (new CWaitCursor())
            {
                LoadFile(loc, ce);
            }

            // Zoom, canvas and undo handling follow only a load that wasn't cancelled. A null
            // molecule with no cancel flag set, such as an empty SKC file, still reaches this
            // block.
            if (!ce.Cancel)
            {
                // ZoomDocTo100Percent is a one-shot request: it is honoured for this load and then
                // cleared, so the next load uses the default zoom.
                if (this.Editor.ZoomDocTo100Percent)
                {
                    this.Editor.AdjustZoomTo100Percent();
                    this.Editor.ZoomDocTo100Percent = false;
                }
                else
                {
                    this.Editor.AdjustZoomToDefault();
                }

                // When the preferences ask for an extended canvas and the switch is off, the
                // switch action runs once. The preference is then reset, so later loads don't
                // toggle the switch again.
                if (this.Editor.prefs.ExtendCanvasStatus && this.Editor.ExtendCanvasSwitch != null && !(this.Editor.ExtendCanvasSwitch).Checked)
                {
                    this.Editor.ExtendCanvasSwitchAction.PerformAction("Checked", null);
                    this.Editor.prefs.ExtendCanvasStatus = false;
                }

                // Clears undo history, so nothing from before the load can be undone into the
                // loaded drawing.
                this.Editor.UndoManager.DiscardAllEdits();
            }
        }

        /// <summary>
        /// Load the file with the given name
        /// </summary>
        /// <param name="filename"></param>
        public void LoadFile(string filename)
        {
            // No cancel args are passed, so LoadFile treats this as a non-command-line load and
            // nothing reports cancellation back.
            LoadFile(filename, null);
        }

        public void LoadFile(string filename, CancelEventArgs e)
        {
            FileLocation loc = new FileLocation(filename,Provider);

            if(loc != null)
            {
                // Unlike ActionPerformed, this test is case-sensitive. ".sd", ".sdf" and ".SDF"
                // open the SD dialog, while ".SD" or ".Sdf" go through the normal reader.
                if (Path.GetExtension(loc.Filename) == ".sd" || Path.GetExtension(loc.Filename) == ".sdf" || Path.GetExtension(loc.Filename) == ".SDF")
                {
                    LoadSDFile(loc);
                    return ;
                }
            }


            if (loc != null)
            {
                LoadFile(loc, e);
            }
        }
        /**
         * Load a file described by the filename parameter and install it as the structure
         */
        public void LoadFile(FileLocation loc, CancelEventArgs e)
        {
            // The molecule is read before the try. A null result still passes through the
            // try/finally, which leaves the editor untouched apart from the loading flag and
            // layout calls.
            Molecule mol = GetMoleculeFromFile(loc, e);
            if (mol != null) Fragment.PerceiveFragments(mol);   // as LoadMolfile/LoadSKCFile/LoadCDXFile; UpdateFragmentGroup and model checks need them

            // IsLoadingFile and SuspendLayout are undone in finally, so every early return below,
            // including document refusals, restores layout and clears the flag.
            try
            {
                this.Editor.IsLoadingFile = true;
                this.Editor.SuspendLayout();
                // Set the renderer scale according to the actual size scale of the structure
                // each time one is loaded.
                if (mol != null)
                {
                    // The hint is computed again from the location. SKC and TGF files keep their
                    // own scale and paper settings and skip the document fit check; every other
                    // format must pass AdjustStructureToDocument.
                    int hint = this.Editor.GetHint(loc);
                    // Renderer state is reset before any format-specific scale is applied.
                    this.Editor.Renderer.Reset();
                    if (hint == MoleculeIO.HINT_SKC || hint == MoleculeIO.HINT_TGF)
                    {
                        // Renders at actual size. The sketch's paper kind is applied only when it
                        // holds a positive raw value.
                        this.Editor.Renderer.OverallScale = this.Editor.Renderer.ActualSizeScale;
                        int paperKindRaw = mol.PaperKindRaw;

                        if (paperKindRaw > 0)
                        {
                            this.Editor.SetPaperKind(paperKindRaw, mol.PaperLandscape);
                        }

                        this.Editor.ConvertColorToHighlight(mol);
                        // [web] Unitary "Highlight Setting" for "Search Option" checkbox are missing
                        // -Change the color when a new file is loaded in Sketcher
                        // -Change the color when a new file is draged\dropped in Sketcher

                        // Highlight color will not be renewed after a new structure opened
                        mol.CheckForMesoMolecule();
                        this.Editor.Molecule = mol;
                        // Only reagent molecules are fitted to the document on this path. The
                        // return value is ignored, so a refusal here doesn't cancel the load.
                        if (mol.IsReagentMolecule())
                        {
                            this.Editor.AdjustStructureToDocument(mol, true, false);
                        }
                    }
                    else
                    {
                        Molecule oldMolecule = Editor.Molecule;
                        // Cancel args supplied by the caller mark a command-line style load. CDX
                        // files are fitted without the warning.
                        bool isCL = e != null;
                        bool showWarning = hint != MoleculeIO.HINT_CDX;

                        // On refusal the old molecule is put back and the caller sees Cancel. The
                        // file name and recent-files list stay as they were.
                        if (!this.Editor.AdjustStructureToDocument(mol, showWarning, isCL))
                        {
                            if (e != null)
                            {
                                e.Cancel = true;
                            }
                            // recover the old molecule
                            this.Editor.Molecule = oldMolecule;
                            return;
                        }
                        mol.CheckForMesoMolecule();
                        this.Editor.Molecule = mol;
                        // A UniProt entry read without the Cheshire engine holds only its residue letters: the sequence
                        // tool builds the residues from them, as from pasted sequence text.
                        if ((hint == MoleculeIO.HINT_UNIPROT_XML || hint == MoleculeIO.HINT_UNIPROT_FLAT) && mol.CheshireMolecule == null)
                        {
                            // The editor is cleared before the sequence tool is activated, so the
                            // pasted residues build into an empty drawing.
                            this.Editor.Molecule = new Molecule();
                            this.Editor.ActivateToolBarButton("Sequence Tool");
                            // A letter with no residue template builds nothing: say so and keep the old drawing.
                            if (this.Editor.GetSequenceToolIfActive()?.PasteSequence(mol.GetSequencesAsString().Split('\n')) != true)
                            {
                                this.Editor.Molecule = oldMolecule;
                                this.Editor.Refresh();
                                MessageBox.Show(this.Editor.Integrator as Form, "Error while reading UniProt file.",
                                                this.Editor.Integrator.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                if (e != null) e.Cancel = true;
                                return;
                            }
                        }
                        // Fragment groups are refreshed on whatever molecule the editor now holds.
                        // In the UniProt case that is the sequence-built molecule, not mol.
                        Fragment.UpdateFragmentGroup(Editor.Molecule, false);

                        // For sequence molecules the internal sequence structure is built before
                        // realignment. Realignment takes the wrap and block sizes from the
                        // preferences and 80% of the renderer's object length; an object length of
                        // 30 passes 24.
                        if(this.Editor.Molecule.IsSequenceMolecule())
                        {
                            this.Editor.Molecule.BuildInternalSequenceStructure();
                            this.Editor.Molecule.ReAlignSequence(this.Editor.Renderer.prefs.SequenceGroupWrapSize,this.Editor.Renderer.prefs.SequenceGroupBlockSize,this.Editor.Renderer.ObjectLength*0.8,Sgroup.BaseSequenceHeight);
                            this.Editor.Renderer.Refresh();
                        }
                    }

                    // in case loaded other type file
                    this.Editor.mruManager.AddEntry(loc.Filename);

                    // Reached by both format paths once a molecule is installed. The location
                    // becomes the editor's current file name, which the save prompt shows.
                    Editor.FileName = loc;
                }
            }
            finally
            {
                this.Editor.IsLoadingFile = false;
                this.Editor.ResumeLayout();
            }
            return;
        }

        /**
         * Load a molecule out of a byte array, typically from a resource
         */
        /// <summary>
        /// 
        /// </summary>
        /// <param name="skfile"></param>
        /// <returns></returns>
        public bool LoadSKCFile(Byte[] skfile)
        {
            // Empty input counts as success: true is returned with nothing changed, whereas
            // LoadCDXFile returns false for empty input.
            if (skfile == null || skfile.Length == 0)
            {
                return true;
            }

            int ret;
            string outInfo;
            string perfString;
            Molecule mol = MoleculeIO.ReadSkc(skfile, out ret, out outInfo, this.Editor, out perfString);

            // Status 0 or -10 returns true whatever happens afterwards, even if the document
            // refuses the structure or installing it throws.
            if (ret == 0 || ret == -10)
            {
                try
                {

                    // Sketch preferences are applied here only when the host reports embedding.
                    // Any exception in this block is ignored.
                    if (!string.IsNullOrEmpty(perfString) && (this.Editor.Integrator as DrawApp).IsEmbedding)
                    {
                        XmlSerializer serializer = PreferenceConverter.GetXmlSerializer();

                        DisplayPreferences preferences = null;
                        perfString = Format.GeUpdatedPreferencesValues(perfString);
                        using (MemoryStream memoryStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(perfString)))
                        {
                            preferences = (DisplayPreferences)serializer.Deserialize(memoryStream);
                        }
                        if (preferences != null)
                        {
                            preferences.CopyTo(this.Editor.prefs);
                            this.Editor.PreferencesFileName = "PreferencesFromSketch.xml";
                            this.Editor.PreferencesModified = false;
                        }

                    }
                }
                catch
                {

                }
                try
                {
                    // Unlike LoadFile, this path always fits the structure with warnings and the
                    // command-line flag. It then resets the needs-saving state, so the loaded
                    // sketch counts as unchanged.
                    Fragment.PerceiveFragments(mol);
                    if (this.Editor.AdjustStructureToDocument(mol, true, true))
                    {
                        // SketchState - CopyUsingDataContractSerializer(): no background color saved
                        // change the color when a new file is loaded in Sketcher


                        this.Editor.ConvertColorToHighlight(mol);
                        mol.CheckForMesoMolecule();
                        this.Editor.Molecule = mol;
                        this.Editor.ResetNeedsSaving();
                    }

                    // The reader's info text is shown as a warning whether or not the document
                    // accepted the structure.
                    if (!String.IsNullOrEmpty(outInfo))
                    {
                        MessageBox.Show(outInfo, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                catch
                {
                    MessageBox.Show(this.Editor.Integrator as Form, ResourceFormatter.GetString("OpenFile_LoadStructure"), this.Editor.Integrator.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return true;
            }
            else
            {
                // the caller reports the failure
                return false;
            }
        }

        /// <summary>
        /// Load CDX data from clipboard
        /// </summary>
        public bool LoadCDXFile(Byte[] cdxFile)
        {
            // Returns false for empty data, and further down for data that yields no molecule.
            if (cdxFile == null || cdxFile.Length == 0)
            {
                return false;
            }

            MemoryStream stream = new MemoryStream(cdxFile);
            Molecule newMol = this.Editor.MolIO.ReadCDXMolecule(stream);

            // MolIO's Warning is read after the reader runs. A conversion warning is therefore
            // shown modally even when the read produced no molecule.
            if (!string.IsNullOrEmpty(this.Editor.MolIO.Warning))
            { // warns of data lost during CDX format conversion
                WarningBox warningForm = new WarningBox(this.Editor.MolIO.Warning);
                warningForm.ShowDialog();
            }

            stream.Dispose();

            // Returns true once a molecule was parsed, even if fitting refuses it or an exception
            // is caught below. Callers can't tell those cases apart from success.
            if (newMol != null)
            {
                try
                {
                    Fragment.PerceiveFragments(newMol);

                    if (this.Editor.AdjustStructureToDocument(newMol, true, true))
                    {
                        this.Editor.ConvertColorToHighlight(newMol);
                        this.Editor.Molecule = newMol;
                        this.Editor.ResetNeedsSaving();
                    }
                }
                catch
                {
                    MessageBox.Show(this.Editor.Integrator as Form, ResourceFormatter.GetString("OpenFile_LoadStructure"), this.Editor.Integrator.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// MAS 89, added to open file from the command line
        /// Load a molecule out of a molfile string, typically from a resource
        /// </summary>
        /// <param name="molfile"></param>
        public void LoadMolfile(string molfile)
        {
            // Null or empty text returns quietly.
            if (molfile == null || molfile.Length == 0)
            {
                return;
            }

            Molecule newMol = this.Editor.MolIO.ReadMoleculeFromString(molfile);

            if (newMol != null)
            {
                // The static I4XLDonotPerceiveStereo flag turns off stereo perception for this
                // molecule only. It is cleared, and perception re-enabled on the molecule, only on
                // the accepted path below.
                if (DrawUtil.I4XLDonotPerceiveStereo)
                {
                    // Force no stereo
                    newMol.MustPerceiveStereo = false;
                }
                Fragment.PerceiveFragments(newMol);

                if (this.Editor.AdjustStructureToDocument(newMol, true, true))
                {
                    try
                    {
                        if (DrawUtil.I4XLDonotPerceiveStereo)
                        {
                            // back to normal
                            DrawUtil.I4XLDonotPerceiveStereo = false;
                            newMol.MustPerceiveStereo = true;
                        }

                        // Installing the molecule and resetting the save state are inside the try,
                        // so a failure there shows the generic load warning instead of
                        // propagating.
                        this.Editor.Molecule = newMol;
                        this.Editor.ResetNeedsSaving();
                    }
                    catch
                    {
                        MessageBox.Show(this.Editor.Integrator as Form, ResourceFormatter.GetString("OpenFile_LoadStructure"), this.Editor.Integrator.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }

        }


        /**
        * Return a molecule from the file described by the fileLocation
        * You probably need to call SaveIfNeeded before calling this.
        * @param fileLocation a struct describing the file location and type
        * @param e a cancel event used to indicate that the user decided to abort the load
        */
        public Molecule GetMoleculeFromFile(FileLocation loc, CancelEventArgs e)
        {
            // Returns null on failure. With cancel args, Cancel is set for reader errors, user
            // refusal and caught exceptions. The whole file is read as text up front for every
            // format, because the character reader and the marker checks below use it.
            Molecule mol = null;

            try
            {
                int ret = 0;

                int hint = this.Editor.GetHint(loc);

                MolGenericArrayReader reader = null;
                string strFile = Provider.LoadStringFromFileSystem(loc);

                // CDX is the only format read through a byte reader, and the listed text formats
                // use a character reader. For any other hint the reader stays null; the SKC,
                // UniProt and granular paths below don't use it.
                if (hint == MoleculeIO.HINT_CDX)
                {
                    Byte[] skcFile = Provider.LoadByteArrayFromFileSystem(loc);
                    MolByteArrayReader cReader = new MolByteArrayReader();
                    cReader.SetNewByteArray(skcFile, 0, skcFile.Length);
                    reader = cReader;
                }
                else if (hint == MoleculeIO.HINT_MOLFILE || hint == MoleculeIO.HINT_CHIME || hint == MoleculeIO.HINT_SMILES || hint == MoleculeIO.HINT_TGF ||
                    hint == MoleculeIO.HINT_UNIPROT_FLAT || hint == MoleculeIO.HINT_UNIPROT_XML ||
                    hint == MoleculeIO.HINT_HELM || hint == MoleculeIO.HINT_NAME)
                {
                    char[] charArray = strFile.ToCharArray();
                    MolCharArrayReader cReader = new MolCharArrayReader();

                    cReader.NewCharArray = charArray;

                    reader = cReader;

                    // Template, class or SCL markers, or a HELM hint, switch to the sequence tool
                    // unless it is already the default tool. Otherwise the preferred default tool
                    // is activated. When the default is the sequence tool, none of these branches
                    // runs.
                    if (this.Editor.prefs.DefaultDrawingTool != DefaultDrawingTool.SequenceTool &&
                        (strFile.Contains("TEMPLATE") || strFile.Contains("SCL") || strFile.Contains("CLASS") || hint == MoleculeIO.HINT_HELM))
                    {
                        this.Editor.ActivateToolBarButton("Sequence Tool");
                    }
                    else if (this.Editor.prefs.DefaultDrawingTool == DefaultDrawingTool.Automatic)
                    {
                        this.Editor.ActivateToolBarButton("All-Purpose Drawing Tool");
                    }
                    else if (this.Editor.prefs.DefaultDrawingTool == DefaultDrawingTool.LassoTool)
                    {
                        this.Editor.ActivateToolBarButton("Lasso Tool");
                    }


                    if (this.Editor.GetSequenceToolIfActive() != null)
                    {
                        // While the sequence tool is active, either marker string turns off the
                        // sequence view preference.
                        if (strFile.Contains("ESTATE=E") || strFile.Contains("SDS EXP"))
                        {
                            this.Editor.prefs.ShowSequenceView = false;
                        }
                    }
                }

                // Normal file operation,not a URI
                if (hint == MoleculeIO.HINT_UNIPROT_FLAT || hint == MoleculeIO.HINT_UNIPROT_XML)
                {
                    // UniProt files are read by file name, not through the prepared reader.
                    mol = this.Editor.MolIO.ReadMolecule(loc.Filename, out ret);
                }
                else if (hint == MoleculeIO.HINT_SKC)
                {
                    Byte[] skcFile = null;

                    skcFile = Provider.LoadByteArrayFromFileSystem(loc);

                    // SKC bytes go through the private LoadSKCFile, which may also apply
                    // preferences stored in the sketch.
                    mol = LoadSKCFile(skcFile, out ret);
                }
                else if (HasGranularSequence(strFile) && CaldaDexAPIIO.Available)
                {
                    // Granular sequences are converted only when CaldaDexAPIIO is available;
                    // otherwise they fall to the generic reader. ret starts at -1, so an empty
                    // conversion is reported as a corrupted file.
                    ret = -1;
                    string convertedMolFile = CaldaDexAPIIO.ConvertGranularNucleotideToMonolithic(strFile);
                    if (!string.IsNullOrEmpty(convertedMolFile))
                    {
                        mol = this.Editor.MolIO.ReadMoleculeFromString(convertedMolFile);
                        ret = 0;
                    }
                }
                else
                {
                    mol = this.Editor.MolIO.ReadMolecule(reader, hint, out ret);
                }

                // Status codes become messages. Each error branch sets Cancel when cancel args are
                // given and drops the molecule, while the warning branches keep it. The chain is
                // ordered, so NeedWarning is consulted before -997 and before the UniProt codes 1
                // and 2.
                if (ret == -4)
                {
                    // The IgnoreUnsupportedSKCTags setting must parse as a boolean. When it is
                    // true the user may continue with OK; otherwise the load is refused with an
                    // error. A value bool.Parse rejects throws and ends in the generic exception
                    // handler below.
                    string ignoreError = DrawUtil.GetKey("IgnoreUnsupportedSKCTags");
                    if (ignoreError != null && bool.Parse(ignoreError))
                    {
                        if (MessageBox.Show(this.Editor.Integrator as Form, ResourceFormatter.GetString("OpenFile_UnknownSkcTagsWarning"), "Load Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                        {
                            if (e != null)
                            {
                                e.Cancel = true;
                            }
                            mol = null;
                        }
                    }
                    else
                    {
                        MessageBox.Show(this.Editor.Integrator as Form, ResourceFormatter.GetString("OpenFile_UnknownSkcTagsError"), "Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        if (e != null)
                        {
                            e.Cancel = true;
                        }
                        mol = null;
                    }
                }
                else if (ret == -3)
                {
                    MessageBox.Show(this.Editor.Integrator as Form, "The file you are trying to load is empty. Action cancelled", this.Editor.Integrator.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    if (e != null)
                    {
                        e.Cancel = true;
                    }

                    mol = null;
                }
                // [web] Error message is not displayed in Editor when loading unsupported chrome document to Web Sketcher 
                // User will get a meaningful error message on [web] editor to inform user when not permitted
                // Local file
                else if (ret == -6)
                {
                    MessageBox.Show(this.Editor.Integrator as Form, "The file you are trying to load cannot be accessed. Action cancelled", this.Editor.Integrator.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    if (e != null)
                    {
                        e.Cancel = true;
                    }

                    mol = null;
                }
                // Corrupted file
                else if (ret == -1)
                {
                    MessageBox.Show(this.Editor.Integrator as Form, "The file you are trying to load is corrupted and cannot be read. Action cancelled", this.Editor.Integrator.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    if (e != null)
                    {
                        e.Cancel = true;
                    }

                    mol = null;
                }
                // Unsupported local file
                else if (ret == -5)
                {
                    MessageBox.Show(this.Editor.Integrator as Form, "The file you are trying to load cannot be read successfully. Action cancelled", this.Editor.Integrator.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    if (e != null)
                    {
                        e.Cancel = true;
                    }

                    mol = null;
                }
                else if (this.Editor.MolIO.NeedWarning(ret))
                {
                    WarningBox warningForm = new WarningBox(this.Editor.MolIO.Warning);
                    warningForm.ShowDialog();
                }
                else if (ret == -997)
                {
                    WarningBox warningForm = new WarningBox(this.Editor.MolIO.Warning);
                    warningForm.ShowDialog();
                }
                else if (ret == 2 || ret == 1)
                {
                    // Codes 1 and 2 are both reported as UniProt read errors.
                    MessageBox.Show(this.Editor.Integrator as Form, "Error while reading UniProt file.", this.Editor.Integrator.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    if (e != null)
                    {
                        e.Cancel = true;
                    }

                    mol = null;
                }

                if (mol != null)
                {
                    // Check for valid RXN file
                    if (loc.Filename.ToLower().EndsWith(".rxn") && mol.GetChild(CALSARIX.Draw.Chemistry.ReactionArrow.OTYPE) == null)
                    {
                        // Invalid RXN file, cannot be reaction file
                        MessageBox.Show(this.Editor.Integrator as Form, ResourceFormatter.GetString("OpenFile_CPSSRxn"), "Load Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                        if (e != null)
                        {
                            e.Cancel = true;
                        }

                        mol = null;
                    }
                }
                if (mol != null)
                {
                    // SMILES input is scaled to the preferred standard bond length.
                    if (loc.Filename.EndsWith(".smi", StringComparison.InvariantCultureIgnoreCase))
                    {
                        mol.ScaleModeBondLengthTo(this.Editor.Renderer.prefs.StandardBondLength);
                    }

                    // canvas remains enlarged after unchecking 'Paste document settings' in 'Options' Page
                    // setPageSettings() needs updated page size
                    if (!loc.Filename.EndsWith(".skc", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Every format except .skc takes the editor's page settings. If the canvas
                        // isn't extended but the page is still "Custom A0", the paper is first
                        // reset from the user's PaperSize and PaperOrientation settings: raw value
                        // 1 when no valid size is found, and landscape only for "L".
                        try
                        {
                            PageSettings pageSettings = this.Editor.PageSettings;

                            if (this.Editor.ExtendCanvasSwitch != null && !this.Editor.ExtendCanvasSwitch.Checked && this.Editor.PageSettings != null && this.Editor.PageSettings.PaperSize.PaperName == "Custom A0")
                            {
                                int value = DrawUtil.GetPaperSizeRawByName(DrawUtil.GetUserKey("PaperSize"));
                                if (value < 1)
                                {
                                    // Use A0 as dafault
                                    value = 1;
                                }

                                bool isLandscape = "L".Equals(DrawUtil.GetUserKey("PaperOrientation"));

                                pageSettings.PaperSize = DrawUtil.GetPaperSizeByRaw(value);
                                pageSettings.Landscape = isLandscape;
                            }

                            mol.SetPaperKind(pageSettings);
                        }
                        catch (InvalidPrinterException)
                        {
                            // don't worry aboute this, after the action canceled
                        }

                    }


                    // Age-up is switched off while the sequence groups below are rebuilt and
                    // switched back on after them.
                    mol.DisableAgeUp = true;


                    // ImportSequenceAction sets Sequence mode.
                    if (this.mode == Mode.Sequence)
                    {
                        mol.ConvertSequenceRepresentationOnImport();                        
                    }

                    // Three passes run over the Sgroups. Modification data is attached first, then
                    // collapsed sequence abbreviations are converted to the internal form, then
                    // labels are switched to the editor's letter display.
                    ArrayList al = mol.GetChildrenOfType(Sgroup.OTYPE);

                    if (al != null && al.Count > 0)
                    {
                        // Build internal sequence strucchure after expanded abbreviations are all build
                        for (int j = al.Count - 1; j >= 0; j--)
                        {
                            // Build Modification object of this sgroup
                            Sgroup sgroup = al[j] as Sgroup;
                            if (sgroup.Type.StartsWith("DAT") && sgroup.IsModificationData)
                            {
                                SequenceUnit.SetModificationInformation(sgroup);
                            }
                        }

                        for (int i = al.Count - 1; i >= 0; i--)
                        {
                            // The bound check keeps the index valid should the list shrink while
                            // groups are converted.
                            if (i < al.Count)
                            {
                                Sgroup sgroup = al[i] as Sgroup;
                                // Only collapsed abbreviations with more than one atom are
                                // converted.
                                if (sgroup.IsSequenceAbbreviation() && !sgroup.ExpandedFlag && sgroup.AtomCount > 1)
                                {
                                    Sgroup.ConvertFullToInternalSequence(sgroup, mol);
                                }
                            }
                        }
                        foreach (Sgroup sgroup in al)
                        {
                            if(sgroup != null && sgroup.IsSequenceAbbreviation())
                            {
                                SetThreeLetterDisplay(sgroup,this.Editor.IsThreeLetterDisplay);
                            }
                        }
                    }
                    mol.DisableAgeUp = false;
                    // The multi-reaction warning appears only when sketching is disabled and
                    // nobody has ticked its don't-warn box. The molecule loads either way.
                    if (!DrawUtil.SketchEnabled && bWarn)
                    {
                        // [web] Set objectsLoadedFlag=false when more than one rection is loaded
                        ArrayList reactions = mol.GetChildrenOfType(ReactionArrow.OTYPE);
                        if (reactions != null && reactions.Count > 1)
                        {
                            MsgBoxEx dlg = new MsgBoxEx(this.Editor.Integrator as Form, ResourceFormatter.GetString("Load_Rxn_Warn"), "Load file");
                            dlg.ShowDialog(this.Editor);

                            bWarn = !dlg.DontWarn;
                        }
                    }
                }
            }
            // This is an uniprot exception that wasn't handled by the MollCharArrayReader.
            catch (UniprotException unix)
            {
                // With cancel args, null is returned. Without them, execution falls through and
                // returns mol as it stood when the exception was thrown.
                MessageBox.Show(this.Editor.Integrator as Form, "Error while reading UniProt file." + unix.Message, 
                                this.Editor.Integrator.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (e != null)
                {
                    e.Cancel = true;
                    return null;
                }
            }
            catch (Exception error)
            {
                // Error is encountered when we tries to open an Invalid file
                // Only the first line of the error message is shown.
                string errMessage = error.Message;
                // A message whose first character is a newline is shown whole, since the test
                // needs a positive index.
                if (errMessage.IndexOf("\n") > 0)
                {
                    errMessage = errMessage.Substring(0, errMessage.IndexOf("\n"));
                }

                MessageBox.Show(this.Editor.Integrator as Form, ResourceFormatter.GetString("OpenFile_LoadStructure") + ": \n" + errMessage, this.Editor.Integrator.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (e != null)
                {
                    e.Cancel = true;
                    return null;
                }
            }

            return mol;
        }

        /// <summary>
        /// A plain case-sensitive substring test over the whole text, so each marker matches
        /// anywhere in the file.
        /// </summary>
        private bool HasGranularSequence(string molstring)
        {
            if (molstring.Contains("CLASS=BASE") || molstring.Contains("CLASS=SUGAR") || molstring.Contains("CLASS=PHOSPHATE"))
            {
                return true;
            }
            return false;
        }

    }

    /// <summary>
    /// Behaves as LoadAction except that Sequence mode makes GetMoleculeFromFile convert each
    /// loaded molecule's sequence representation on import.
    /// </summary>
    public class ImportSequenceAction : LoadAction
    {
        public ImportSequenceAction(GenericEditorModule editor, Widget w) : base(editor,w)
        {
            mode = LoadAction.Mode.Sequence;
        }
    }

    /**
 * Import specific implementation.
 *
 * @see LoadAction LoadAction for more
 */
    public class LoadHELMAction : LoadAction
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="w"></param>
        public LoadHELMAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }
    }

    /**
 * Import specific implementation.
 *
 * @see LoadAction LoadAction for more
 */
    public class LoadXHELMAction : LoadAction
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="w"></param>
        public LoadXHELMAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }
    }

}
