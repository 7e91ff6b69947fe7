/*
 * Saves the editor's molecule to its current file, choosing the output format from the extension.
 * The parameterless SaveFile refreshes sequence data and passes the molecule and file name to the
 * main SaveFile. The main SaveFile asks optional questions, then hands off to
 * SaveStructureAsAction when the name starts with "Unnamed" or the format cannot hold the content.
 * Otherwise it validates the molecule, builds string or byte data, writes the file, and updates
 * the recent-files list and the needs-saving state. Two static flags let the user silence warnings
 * for all later saves.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Editor.EditorControl;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Utils;
using Point = System.Drawing.Point;
using CALSARIX.Draw.Editor.EditorControl.actions;
using CALSARIX.Draw.Undo;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SaveStructureAction : EditorAction, IMenuPopupListener, IFileSystemProviderHolder
    {
        /// <summary>
        /// Static, so once the user ticks the dialog's don't-warn option, every instance skips this
        /// prompt from then on.
        /// </summary>
        private static bool bWarnMultipleReactionArrows = true;
        internal static bool bWarnContainsObjectsWithNonDefaultProperties = true;
        private ToolStripMenuItem menuItem;

        public FileSystemProvider Provider { get; set; }

        public SaveStructureAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            UndoManager manager = Editor.UndoManager;
            // Saves go through the local disc provider unless Provider is reassigned.
            Provider = Editor.LocalDiscFileSystemProvider;
        }
        public override void Init(System.ComponentModel.Component c)
        {
            base.Init(c);
        }
        /// <summary>
        /// Decides whether the extension after the last '.' can hold the molecule's content,
        /// checking rules in order. A ".skc" name is refused when sketching is disabled. Sequences
        /// allow .mol, .rxn or .skc. Graphics, several reaction arrows or an R-group in a reaction
        /// allow only .skc. A single reaction arrow allows .rxn or .skc. Anything else allows .mol,
        /// .smi, .iupac or .skc. The match is case-sensitive, so "a.MOL" returns false. Names of
        /// four characters or fewer, such as ".mol", also return false.
        /// </summary>
        private bool CanWriteFormat(string filename, Molecule mol)
        {
            if (filename != null && filename.Length > 4)
            {
                int index = filename.LastIndexOf('.');
                if (index >= 0)
                {
                    string ext = filename.Substring(index);
                    if (ext.Equals(".skc") && !DrawUtil.SketchEnabled) return false;
                    if (mol.ContainsSequence)
                    {
                        return ext.Equals(".mol") || ext.Equals(".rxn") || ext.Equals(".skc");
                    }
                    if (mol.ContainsGraphicsObjects || mol.ContainsMultipleReactionArrows ||
                        mol.ContainsRgroupInReaction)
                    {
                        return ext.Equals(".skc");
                    }
                    if (mol.ContainsSingleReactionArrow)
                    {
                        return ext.Equals(".rxn") || ext.Equals(".skc");
                    }
                    return ext.Equals(".mol") || ext.Equals(".smi") || ext.Equals(".iupac") || ext.Equals(".skc");
                }
                    
            }
            return false;
        }

        public override void ActionPerformed(object sender, EventArgs action)
        {
            SaveFile();
        }

        public bool SaveFile()
        {
            Molecule mol = Editor.Molecule;
            // A null or empty molecule returns false without any message.
            if (mol != null && !mol.IsEmpty())
            {
                string fileName = Editor.FileName.Filename;
                Editor.GetSequenceMoleculeUpdated();
                return SaveFile(mol, fileName);
            }
            return false;
        }

        public bool SaveFile(Molecule mol, string fileName)
        {
            // Caches are updated and ghost texts deleted before any prompt, so this happens even
            // when the save is later cancelled.
            Editor.DrawingPanel.RendererCanvas.UpdateCachedData_All();
            mol.DeleteGhostTexts();
            // Only non-.skc targets get the multiple-reactions prompt. Answering No aborts, and
            // any other answer continues.
            if (bWarnMultipleReactionArrows && mol.ContainsMultipleReactionArrows && !fileName.EndsWith(".skc", StringComparison.OrdinalIgnoreCase))
            {
                MsgBoxEx msgBox = new MsgBoxEx(Editor.Integrator as Form,
                    ResourceFormatter.GetString("Save_Rxn_Warn") + ResourceFormatter.GetString("YesNo_Question"),
                    "Save multiple reactions", 2);
                DialogResult result = msgBox.ShowDialog(Editor);

                bWarnMultipleReactionArrows = !msgBox.DontWarn;
                if (result == DialogResult.No)
                {
                    return false;
                }
            }

            // A molfile target with objects whose properties are not default gets its own prompt,
            // governed by the second static flag in the same way.
            if (bWarnContainsObjectsWithNonDefaultProperties && fileName != null &&
                fileName.EndsWith(".mol", StringComparison.OrdinalIgnoreCase) && mol.ContainsObjectsWithNonDefaultProperties)
            {
                var msgBox = new MsgBoxEx(Editor.Integrator as Form,
                    ResourceFormatter.GetString("SaveAsAction_Format_error"),
                    "Save file", 2);
                var result = msgBox.ShowDialog(Editor);

                bWarnContainsObjectsWithNonDefaultProperties = !msgBox.DontWarn;
                if (result == DialogResult.No)
                {
                    return false;
                }
            }


            // Names starting with "Unnamed", or formats rejected by CanWriteFormat, go to the Save
            // As action with this molecule, and its result is returned.
            if (fileName.StartsWith("Unnamed") || !CanWriteFormat(fileName, mol))
            {
                //save as if no file name or wrong extension
                SaveStructureAsAction action = Editor.GetAction(typeof (SaveStructureAsAction)) as SaveStructureAsAction;
                action.MoleculeToSave = mol;
                return action.SaveFile();
            }
            Editor.CheckAbbreviationsAreValid();
            string filenameLowerCase = fileName.ToLower();
            Object data = null;
            // Only molfile and SMILES targets are checked for no-structure objects.
            if (filenameLowerCase.EndsWith(".mol") || filenameLowerCase.EndsWith(".smi"))
            {
                ArrayList noStructList = mol.GetChildrenOfType(NoStruct.OTYPE);
                if (noStructList != null && noStructList.Count > 0)
                {
                    bool noStructNotInRGroup = false;
                    // The flag is set when any no-structure object lacks a parent fragment or its
                    // fragment is not inside an R-group.
                    foreach (NoStruct noStruct in noStructList)
                    {
                        Fragment fra = noStruct.GetParent(Fragment.OTYPE) as Fragment;
                        if (fra == null || fra.GetParent(Rgroup.OTYPE) == null)
                        {
                            noStructNotInRGroup = true;
                        }

                    }
                    ArrayList reactionArrows = mol.GetChildrenOfType(ReactionArrow.OTYPE);
                    // Any reaction arrow clears the flag, so reactions skip the prompt below.
                    if ((reactionArrows != null) && (reactionArrows.Count > 0))
                    {
                        noStructNotInRGroup = false;
                    }
                    
                    // The prompt appears only when the molecule also has atoms. Answering No
                    // aborts the save.
                    if ((mol.AtomCount > 0 & noStructNotInRGroup) && (new MsgBoxEx(Editor.Integrator as Form,
                        "Cannot save a no structure object and atoms on same structure to a molfile. \nDo you want to continue and lose no structure?",
                        "Save file", 2, false).ShowDialog(Editor) == DialogResult.No))
                    {
                        return false;
                    }
                }
            }

            if (mol.IsReaction() && filenameLowerCase.EndsWith(".rxn"))
            {
                // A reaction saved as .rxn is abandoned when StopAtMultiFragReaction returns true.
                if (SaveStructureAsAction.StopAtMultiFragReaction(mol, Editor)) return false;
            }
            try
            {
                if (filenameLowerCase.EndsWith(".mol") || filenameLowerCase.EndsWith(".rxn"))
                {
                    // Molfile and rxn output must pass validation first. Any error text is shown
                    // as a warning and the save stops.
                    string Errors = mol.GetValidateStructureString(true, Editor.Renderer.prefs.molPrefs);
                    if (Errors.Length > 0)
                    {
                        MessageBox.Show(Editor.Integrator as Form, Errors, "Save File", MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        return false;
                    }
                    // The V3000 writer is used only when V3000 is forced and full-CTAB output for
                    // sequences is off. Otherwise MoleculeIO builds the molfile.
                    if (Editor.Renderer.Preferences.ForceV3000 && !Editor.Renderer.Preferences.WriteSequenceMolfileAsFullCTAB)
                    {
                        data = V3000MolfileWriter.GenerateMolfileString(mol, MolfileWriter.SYSTEM_EOL, Editor.Renderer.prefs.molPrefs);
                    }
                    else
                    {
                        data = MoleculeIO.GenerateMolfileString(mol, MolfileWriter.SYSTEM_EOL, Editor.Renderer.prefs.molPrefs);
                    }
                }
                else if (filenameLowerCase.EndsWith(".smi"))
                {
                    try
                    {
                        data = CaldaDexAPIIO.MoleculeToSMILES(mol);
                    }
                    catch (System.ApplicationException exp)
                    {
                        MessageBox.Show(Editor,
                            "The following error occurred while converting to SMILES: \n" + exp.Message +
                            "\nAction cancelled.", "Error converting to SMILES", MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return false;
                    }
                }
                else if (filenameLowerCase.EndsWith(".iupac"))
                {
                    try
                    {
                        data = LandaTiaIO.MoleculeToIUPAC(mol, Editor.EditorCheshireAccess);
                    }
                    catch (System.ApplicationException exp)
                    {
                        MessageBox.Show(Editor,
                            "The following error occurred while converting to IUPAC: \n" + exp.Message +
                            "\nAction cancelled.", "Error converting to IUPAC", MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return false;
                    }
                }
                else if (filenameLowerCase.EndsWith(".tgf"))
                {
                    // The TGF stream's bytes are decoded as ASCII, so this path writes text.
                    var tgfMemStream = SkcWriter.GenerateTgfStream(mol, Editor.Renderer.prefs.molPrefs);
                    var oEncoding = System.Text.Encoding.ASCII;
                    data = oEncoding.GetString(tgfMemStream.ToArray());
                }
                else if (filenameLowerCase.EndsWith(".skc"))
                {
                    // SKC output is validated with the flag false, unlike the true used for
                    // molfile and rxn output.
                    string Errors = mol.GetValidateStructureString(false, Editor.Renderer.prefs.molPrefs);
                    if (Errors.Length > 0)
                    {
                        MessageBox.Show(Editor.Integrator as Form, Errors, "Save File", MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        return false;
                    }
                    // The canvas's wide-canvas state is copied into the preferences so it is
                    // serialized with them, and it is set back to false afterwards.
                    Editor.Renderer.prefs.ExtendCanvasStatus = Editor.DrawingPanel.RendererCanvas.WideCanvasEnabled;
                    string prefsString = null;
                    var serializer = CALSARIX.Draw.Renderer.Preferences.PreferenceConverter.GetXmlSerializer();
                    try
                    {
                        // The XML is written under a lock on the returned serializer. On any
                        // exception the empty catch swallows it, the reset of ExtendCanvasStatus
                        // is skipped, and prefsString stays null.
                        lock (serializer)
                        {
                            var outstr = new MemoryStream();
                            serializer.Serialize(outstr, Editor.Renderer.prefs);
                            // The stream is rewound so the reader returns the whole XML.
                            outstr.Position = 0;
                            prefsString = new StreamReader(outstr).ReadToEnd();

                        }
                        Editor.Renderer.prefs.ExtendCanvasStatus = false;
                    }
                    catch (Exception)
                    {
                    }

                    // SKC data is a byte array with the serialized preferences embedded.
                    data = SkcWriter.GenerateSkcByteArray(mol, Editor.Renderer.prefs.molPrefs, prefsString);
                }
            }
            catch (Exception exp)
            {
                // Any other failure while building the data is shown as a warning, and nothing is
                // written.
                MessageBox.Show(Editor.Integrator as Form,
                    "Error while saving the structure." + exp.Message, Editor.Integrator.ApplicationName,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            try
            {
                if (data is string)
                {
                    // Empty text output is reported and not written.
                    if ((data as string).Length <= 0)
                    {
                        MessageBox.Show(Editor.Integrator as Form, "Structure is empty or could not be saved", "Save File",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                    // FileMode.Create overwrites an existing file. FileShare.None blocks other
                    // access while writing.
                    using (StreamWriter writer = new StreamWriter(
                        new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None), DrawUtil.Encoding))
                    {
                        writer.Write(data);
                    }
                }
                else if (data is byte[])
                {
                    FileStream outFile = new FileStream(fileName, System.IO.FileMode.Create);
                    BinaryWriter w = new System.IO.BinaryWriter(outFile);
                    w.Write((Byte[]) data);
                    w.Close();
                    outFile.Close();
                }
            }
            catch
            {
                // Every write failure is reported with the read-only-file message, whatever its
                // cause.
                MessageBox.Show(Editor.Integrator as Form, ResourceFormatter.GetString("SaveFile_ReadOnly", fileName),
                    "Read Only File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // Only after a successful write is the file added to the recent list and the
            // needs-saving state cleared.
            Editor.mruManager.AddEntry(fileName);
            Editor.ResetNeedsSaving();
            // A renderer refresh is needed only when ring bonds are converted, since the steps
            // above may change the drawing.
            if(Editor.prefs.ConvertRingBondIntoOneToMany)
                Editor.Renderer.Refresh();
            return true;
        }

        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }
            set { menuItem = value; }
        }

        public void MenuPopup(object sender, EventArgs e)
        {
            // The item is enabled only when a tab is open and the drawing is not empty. With
            // sketching disabled, it also requires that the molecule has no more than one reaction
            // arrow.
            bool enable = Editor.HasTabs && !Editor.IsEmpty &&
                          (DrawUtil.SketchEnabled || !Editor.Molecule.ContainsMultipleReactionArrows);
            if (enable && Editor.FileName != null)
            {
                // A file that has a name stays saveable only when its provider is the local disc
                // one; files from other providers disable Save.
                enable = Editor.FileName.Provider is LocalDiscFileSystemProvider;
            }
            MenuItem.Enabled = enable;
        }
    }
}
