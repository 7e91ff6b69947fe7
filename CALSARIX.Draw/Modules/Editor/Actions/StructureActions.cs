using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    /// <summary>
    /// Edit > Paste: the current tool pastes when it can (text box, sequence), else the
    /// structure on the clipboard (sketch, molfile, or molfile/SMILES text) follows the pointer
    /// until it is dropped.
    /// </summary>
    public class PasteAction : EditorAction
    {
        public PasteAction(GenericEditorModule editor, Widget w) : base(editor, w) { }

        public static bool CanPaste(GenericEditorModule editor)
        {
            if (editor == null) return false;
            IPasteSupport ps = editor.GenericTool as IPasteSupport;
            if (ps != null && ps.CanPaste(null)) return true;
            try
            {
                return ClipboardAccess.Clipboard.CanPasteFrom() || System.Windows.Forms.Clipboard.ContainsText();
            }
            catch (Exception) { return false; }
        }

        public override void ActionPerformed(object sender, EventArgs e)
        {
            IPasteSupport ps = Editor.GenericTool as IPasteSupport;
            if (ps != null && ps.CanPaste(null) && ps.Paste(this)) return;
            Molecule mol = GetMolFromClipboard();
            if (mol != null && !mol.IsEmpty()) PasteMolecule(mol);
        }

        public Molecule GetMolFromClipboard() { return GetMolFromClipboard(true); }

        /// <summary>The structure on the clipboard (sketch first, then molfile; with allowText also text), or null.</summary>
        public Molecule GetMolFromClipboard(bool allowText)
        {
            byte[] skc = ClipboardAccess.Clipboard.ReadFromClipboard(ClipboardAccess.Clipboard.MDLSK, DrawUtil.PortableMode)
                         ?? ClipboardAccess.Clipboard.GetMetafilePrivateData(DrawUtil.PortableMode);
            if (skc != null && skc.Length > 0)
            {
                Molecule m = MoleculeIO.ReadSkc(skc, Editor);
                if (m != null) return m;
            }
            MoleculeIO io = new MoleculeIO(Editor);
            byte[] ct = ClipboardAccess.Clipboard.ReadFromClipboard(ClipboardAccess.Clipboard.MDLCT, DrawUtil.PortableMode);
            if (ct != null && ct.Length > 0)
                return io.ReadMoleculeFromString(ClipboardAccess.Clipboard.BufferedMolfileToMolfile(new MemoryStream(ct), Encoding.ASCII));
            if (!allowText || !System.Windows.Forms.Clipboard.ContainsText()) return null;
            string text = System.Windows.Forms.Clipboard.GetText();
            if (string.IsNullOrWhiteSpace(text)) return null;
            try
            {
                if (text.Contains("M  END") || text.Contains("$RXN")) return io.ReadMoleculeFromString(text);
                Molecule m = io.ReadMoleculeFromSmilesString(text.Trim());
                if (m != null) { Fragment.PerceiveFragments(m); m.ScaleModeBondLengthTo(Editor.Renderer.prefs.StandardBondLength); }
                return m;
            }
            catch (Exception) { return null; }
        }

        /// <summary>Adds the molecule to the drawing; it then follows the pointer until it is dropped.</summary>
        public void PasteMolecule(Molecule mol)
        {
            if (mol == null || Editor.Molecule == null) return;
            Editor.UnselectAll();
            System.Drawing.Point p = Editor.DrawingPanel.PointToClient(Control.MousePosition);
            Editor.BeginUndoBlock("paste");
            ArrayList objects;
            Point3d center;
            try
            {
                StructureHoverTool.AppendStructureToEditor(mol, Editor, out objects, out center);
                // put it under the pointer, as Duplicate does
                TranslateObjectTool.TranslateChemGraphicsObjects(objects, null, Editor, Editor.Renderer.objectx(p.X) - center.x, Editor.Renderer.objecty(p.Y) - center.y);
            }
            finally { Editor.EndUndoBlock(); }
            Editor.Renderer.Refresh();
            Editor.GenericTool = new StructureHoverTool(Editor.GenericTool, mol, objects, p.X, p.Y);
        }

        /// <summary>Loads the data of an embedded CALSARIX Draw object (a sketch, or molfile text) into the editor.</summary>
        public void LoadCALSARIXDrawOLEObject(byte[] data)
        {
            if (data == null || data.Length == 0) return;
            Molecule m = MoleculeIO.ReadSkc(data, Editor);
            if (m == null) m = new MoleculeIO(Editor).ReadMoleculeFromString(Encoding.ASCII.GetString(data));
            if (m != null) { Editor.Molecule = m; Editor.Refresh(); }
        }
    }

    /// <summary>File > New: a new empty document (in a new tab when standalone).</summary>
    public class NewStructureAction : EditorAction
    {
        public NewStructureAction(GenericEditorModule editor, Widget w) : base(editor, w) { }

        public override void ActionPerformed(object sender, EventArgs e)
        {
            if (Editor.Integrator.IsStandalone) NewStructureInNewTab(null); else NewStructureInSameEditorWindow();
        }

        /// <summary>Opens a new tab; a preferences file name, when given, is loaded into its preferences.</summary>
        public void NewStructureInNewTab(string preferencesFileName)
        {
            Editor.CreateNewTab();
            LoadPreferences(preferencesFileName);
        }

        /// <summary>Empties the current document (one undo step).</summary>
        public void NewStructureInSameEditorWindow()
        {
            Molecule old = Editor.Molecule;
            Molecule mol = new Molecule(Editor);
            if (old != null) old.CopySketchPropertiesTo(mol);
            // the view is kept, so an undo puts the old drawing back in sight
            bool never = Editor.Renderer.NeverResetOnAddMolecule;
            Editor.Renderer.NeverResetOnAddMolecule = true;
            Editor.Molecule = mol;
            Editor.Renderer.NeverResetOnAddMolecule = never;
            if (Editor.UndoManager != null && old != null)
            {
                Editor.BeginUndoBlock("New");
                Editor.UndoManager.FireUndoableEdit(mol, new SetMoleculeUndoableEdit(Editor, old, mol));
                Editor.EndUndoBlock();
            }
            // as a new tab gets: an "Unnamed" name (Save then asks for one); the setter also clears the modified mark
            Editor.FileName = null;
            Editor.Renderer.Refresh();
        }

        /// <summary>Loads the named preferences file into the new document (as the settings menu does).</summary>
        void LoadPreferences(string preferencesFileName)
        {
            if (string.IsNullOrEmpty(preferencesFileName) || Editor.Renderer == null) return;
            Renderer.Preferences.DisplayPreferences prefs = CALSARIX.Draw.Editor.DrawApp.LoadPreferences(preferencesFileName);
            if (prefs == null) return;
            Editor.PreferencesFileName = preferencesFileName;
            prefs.CopyTo(Editor.Preferences);
            Editor.PreferencesModified = false;
            Editor.ForceArrowProperties();
            Editor.Renderer.InitAtomColors(Editor.EditorModulePtable);
            Editor.RefreshAtomColors();
            Editor.Refresh();
        }
    }

    /// <summary>File > Save As: asks for a file name and format, then saves through SaveStructureAction.</summary>
    public class SaveStructureAsAction : EditorAction
    {
        public SaveStructureAsAction(GenericEditorModule editor, Widget w) : base(editor, w) { }

        /// <summary>The molecule to save (the whole drawing when null).</summary>
        public Molecule MoleculeToSave { get; set; }

        public override void ActionPerformed(object sender, EventArgs e) { SaveFile(); }

        public bool SaveFile()
        {
            Molecule mol = MoleculeToSave ?? Editor.Molecule;
            MoleculeToSave = null;
            if (mol == null || mol.IsEmpty()) return false;
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Title = "Save As";
                dlg.Filter = (mol.IsReaction() ? "Reaction file (*.rxn)|*.rxn|" : "Molfile (*.mol)|*.mol|")
                             + "Sketch file (*.skc)|*.skc|SMILES (*.smi)|*.smi|IUPAC name (*.iupac)|*.iupac|TGF file (*.tgf)|*.tgf";
                dlg.AddExtension = true;
                dlg.OverwritePrompt = true;
                string current = null;
                try { current = Editor.FileName?.Filename; } catch (Exception) { }
                if (!string.IsNullOrEmpty(current) && !current.StartsWith("Unnamed")) dlg.FileName = Path.GetFileNameWithoutExtension(current);
                if (dlg.ShowDialog(Editor.Integrator as Form) != DialogResult.OK) return false;
                SaveStructureAction save = Editor.GetAction(typeof(SaveStructureAction), true) as SaveStructureAction;
                if (save == null || !save.SaveFile(mol, dlg.FileName)) return false;
                Editor.FileName = new CALSARIX.Draw.Editor.EditorControl.actions.FileLocation(dlg.FileName, Editor.LocalDiscFileSystemProvider);
                return true;
            }
        }

        /// <summary>
        /// A reaction with more than one arrow cannot be written as one rxn file: warns and
        /// returns true to stop the save.
        /// </summary>
        public static bool StopAtMultiFragReaction(Molecule mol, EditorModule editor)
        {
            ArrayList arrows = mol?.GetChildrenOfType(ReactionArrow.OTYPE);
            if (arrows == null || arrows.Count <= 1) return false;
            MessageBox.Show(editor?.Integrator as Form, "A reaction file can hold only one reaction arrow. Save the drawing as a sketch file instead.",
                "Save file", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return true;
        }
    }

    /// <summary>Base of the actions that build a structure from text and put it into the drawing.</summary>
    public abstract class InsertAction : EditorAction, IMenuPopupListener
    {
        protected InsertAction(GenericEditorModule editor, Widget w) : base(editor, w) { }

        public ToolStripMenuItem MenuItem { get; set; }

        public virtual void MenuPopup(object sender, EventArgs e)
        {
            if (MenuItem != null) MenuItem.Enabled = Editor.HasTabs;
        }

        /// <summary>Adds the molecule at a free place of the drawing, selected, as one undo step named description.</summary>
        protected void Insert(Molecule molecule, string description)
        {
            if (molecule == null || Editor.Molecule == null) return;
            Editor.UnselectAll();
            Editor.BeginUndoBlock(description);
            ArrayList objects;
            try
            {
                Point3d center, to = Editor.Renderer?.GetPointInOpenQuadrant(2, 2, 0.5);
                StructureHoverTool.AppendStructureToEditor(molecule, Editor, out objects, out center);
                if (to != null)
                {
                    TranslateObjectTool.TranslateChemGraphicsObjects(objects, null, Editor, to.x - center.x, to.y - center.y);
                }
            }
            finally { Editor.EndUndoBlock(); }
            foreach (object o in objects) Editor.SelectObject(o as Nodes.Node);
            Editor.Renderer.UpdateContents();
            Editor.Refresh();
        }
    }

    /// <summary>
    /// Base of the actions that run a Cheshire script: "load" names a script run once to define
    /// functions, "file" a script file and "exec" a script text; ActionPerformed runs script.
    /// </summary>
    public abstract class CheshireAction : EditorAction, IMenuPopupListener
    {
        protected string script, fileName, execString, loadString, execFileName, scriptString;
        bool _ranOnce;

        protected CheshireAction(GenericEditorModule editor) : base(editor, null) { }
        protected CheshireAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            if (w == null) return;
            fileName = NullIfEmpty(w.GetAttributeValue("file"));
            execString = NullIfEmpty(w.GetAttributeValue("exec"));
            loadString = NullIfEmpty(w.GetAttributeValue("load"));
        }

        static string NullIfEmpty(string s) => string.IsNullOrEmpty(s) ? null : s;

        public string FileName => fileName;
        public string ExecString => execString;
        public ToolStripMenuItem MenuItem { get; set; }

        public virtual void MenuPopup(object sender, EventArgs e)
        {
            if (MenuItem != null) MenuItem.Enabled = Editor.HasTabs && Editor.EditorCheshireAccess.IsInitializedInstance;
        }

        /// <summary>Every run first makes sure the one-time preparation below has been done.</summary>
        public override void ActionPerformed(object sender, EventArgs e) { runonce(); }

        /// <summary>
        /// Done before the first run: runs the load script, takes execFileName as the exec text
        /// when none is set and reads the script file.
        /// </summary>
        protected void runonce()
        {
            if (_ranOnce) return;
            _ranOnce = true;
            if (execString == null && execFileName != null) execString = execFileName;
            if (loadString != null)
            {
                string load = ReadScript(loadString);
                if (load != null) lock (Editor.EditorCheshireAccess.SyncRootInstance) Editor.EditorCheshireAccess.RunScriptInstance(load);
            }
            if (fileName != null && scriptString == null) scriptString = ReadScript(fileName);
        }

        /// <summary>The text of a script file, looked up as given and then in the Cheshire scripts directory.</summary>
        string ReadScript(string name)
        {
            string path = DrawUtil.MapDirectory(name);
            if (!File.Exists(path) && Editor.CheshireScriptDirectory != null)
                path = Path.Combine(Editor.CheshireScriptDirectory.LocalPath, Path.GetFileName(name));
            if (!File.Exists(path)) path = Path.Combine(PerceiveSequenceAction.ScriptsPath, Path.GetFileName(name));
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
    }
}
