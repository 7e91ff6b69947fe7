using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Drawing;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Editor.Facade;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor
{
    /// <summary>
    /// The structure-access part of EditorModule that no other piece holds: the molecule of the
    /// active tab, its renderer, the periodic table, the IEditor members and the selection as a
    /// molecule.
    /// </summary>
    public partial class EditorModule : IPTableHolder
    {
        /// <summary>The editor's own periodic table (made in the constructor).</summary>
        public PTable EditorModulePtable { get; set; }
        public PTable ThePTable => EditorModulePtable ?? PTable.Singleton;
        public PTable PeriodicTable => ThePTable;

        /// <summary>The renderer of the active tab, or null before the first tab exists.</summary>
        public MoleculeRenderer Renderer => DrawingPanel?.RendererCanvas as MoleculeRenderer;

        /// <summary>
        /// The molecule of the active tab. Setting it makes the new hierarchy report to the tab's
        /// undo manager and shows it in the renderer.
        /// </summary>
        public Molecule Molecule
        {
            get { return Renderer?.Molecule; }
            set
            {
                MoleculeRenderer r = Renderer;
                if (r == null) return;
                if (value != null) MakeObjectHierarchyUndoable(value, UndoManager);
                if (value != null) value.PTableHolder = this;   // the editor's periodic table, whose elements carry the atom colours
                r.Molecule = value;
            }
        }

        /// <summary>Gives every node of the hierarchy the undo listener.</summary>
        internal void MakeObjectHierarchyUndoable(Node root, IUndoableEditListener listener)
        {
            if (root == null || listener == null) return;
            root.UndoableEditListener = listener;
            ArrayList types = root.ChildrenTypes;
            if (types == null) return;
            foreach (NodeProperty t in types)
                foreach (Node child in root.GetChildrenOfType(t))
                    if (child.UndoableEditListener != listener) MakeObjectHierarchyUndoable(child, listener);
        }

        public string MolfileString
        {
            get { return Molecule == null ? null : MoleculeIO.GenerateMolfileString(Molecule, prefs.molPrefs); }
            set { ReplaceMolfileString(value); }
        }

        public bool MoleculeHasContents => Molecule != null && !Molecule.IsEmpty();

        ApiObjectFactory _apiObjectFactory;
        public ApiObjectFactory ApiObjectFactory => _apiObjectFactory ?? (_apiObjectFactory = new ApiObjectFactory(this));
        public ApiStructure ApiStructure => Molecule == null ? null : ApiObjectFactory.GetAPIObject(Molecule) as ApiStructure;
        public ReadOnlyCollection<ApiObject> ApiSelection
        {
            get
            {
                var list = new System.Collections.Generic.List<ApiObject>();
                ArrayList sel = Selection;
                if (sel != null)
                    foreach (object o in sel)
                    {
                        ChemGraphicsObject g = o as ChemGraphicsObject;
                        ApiObject a = g == null ? null : ApiObjectFactory.GetAPIObject(g);
                        if (a != null) list.Add(a);
                    }
                return list.AsReadOnly();
            }
        }

        /// <summary>Adds the text as a free text object in an open part of the canvas.</summary>
        public void AddTextToStructure(string text) { AddTextToStructure(text, null); }
        public void AddTextToStructure(string text, object tag)
        {
            if (string.IsNullOrEmpty(text) || Molecule == null) return;
            AppendStringToStructure("Add text", text);
        }

        /// <summary>
        /// A copy of the molecule keeping only the selected objects (the children of the
        /// molecule are matched to the copy's children by type and position in their list).
        /// </summary>
        public Molecule GetSelectionAsMolecule(ArrayList selection)
        {
            Molecule mol = Molecule;
            if (mol == null) return null;
            Molecule copy = (Molecule)mol.Clone();
            if (selection == null) return copy;
            Hashtable selected = new Hashtable();
            foreach (object o in selection) if (o != null) selected[o] = o;
            foreach (object o in selection)   // a residue stands for its structure: its group, atoms and leaving groups, and the bonds among them
            {
                Sgroup sg = o is SequenceUnit ? ((SequenceUnit)o).RelatedAbbrev : null;
                if (sg == null) continue;
                ArrayList atoms = new ArrayList(sg.Atoms ?? new ArrayList());
                if (sg.GetLeavingAtoms() != null) atoms.AddRange(sg.GetLeavingAtoms());
                selected[sg] = sg;
                foreach (Atom a in atoms)
                {
                    selected[a] = a;
                    Sgroup leaving = a.GetLeavingSgroupParent();
                    if (leaving != null) selected[leaving] = leaving;
                    foreach (Bond b in a.Bonds ?? new ArrayList()) if (atoms.Contains(b.GetOtherAtom(a))) selected[b] = b;
                }
            }
            ArrayList drop = new ArrayList();
            if (mol.ChildrenTypes != null)
                foreach (NodeProperty t in mol.ChildrenTypes)
                {
                    if (t == Fragment.OTYPE || t == Ring.OTYPE) continue;
                    ArrayList a = mol.GetChildrenOfType(t), b = copy.GetChildrenOfType(t);
                    if (a == null || b == null || a.Count != b.Count) continue;
                    for (int i = 0; i < a.Count; i++)
                        if (!selected.ContainsKey(a[i]) && !HasSelectedAncestor((Node)a[i], selected)) drop.Add(b[i]);
                }
            foreach (Node n in drop) if (n is Bond && copy.HasChild(n)) ((Bond)n).Destroy(false);
            foreach (Node n in drop) if (!(n is Bond) && copy.HasChild(n)) n.Destroy();
            foreach (Fragment f in new ArrayList(copy.GetChildrenOfType(Fragment.OTYPE) ?? new ArrayList()))
                if (f.AtomCount == 0) f.Destroy();
            return copy;
        }

        static bool HasSelectedAncestor(Node n, Hashtable selected)
        {
            foreach (object p in selected.Keys)
                if (p is Node && !(p is Molecule) && !(p is Fragment) && n.HasParent((Node)p)) return true;
            return false;
        }

        public string GetSelectionAsMolfileString(ArrayList selection)
        {
            Molecule m = GetSelectionAsMolecule(selection);
            return m == null ? null : MoleculeIO.GenerateMolfileString(m, prefs.molPrefs);
        }

        /// <summary>Bounding box of the selected objects as drawn.</summary>
        public BoundingBox GetSelectionBoundingbox(ArrayList selection)
        {
            Molecule m = GetSelectionAsMolecule(selection);
            return m == null ? null : GetStructureBoundingBox(m);
        }

        /// <summary>Size in pixels of the selection as drawn at the current zoom.</summary>
        public Size GetSelectionSize(ArrayList selection)
        {
            BoundingBox b = GetSelectionBoundingbox(selection);
            if (b == null || Renderer == null) return Size.Empty;
            return new Size((int)Math.Ceiling(Renderer.screendistance(b.Width)), (int)Math.Ceiling(Renderer.screendistance(b.Height)));
        }

        /// <summary>
        /// Puts the text as a free text object in an open quadrant of the canvas, as one undo
        /// step named undoName.
        /// </summary>
        public void AppendStringToStructure(string undoName, string text)
        {
            if (string.IsNullOrEmpty(text) || Molecule == null || Renderer == null) return;
            BeginUndoBlock(undoName);
            try
            {
                Point3d p = Renderer.GetPointInOpenQuadrant(2, 2, 0.5);
                GraphicsSkText t = new GraphicsSkText();
                t.Coords = new Point3d[] { p.Clone(), p.Clone() };
                t.AutoResizeFlag = true;
                t.rtf_text = @"{\rtf1\ansi " + text.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}").Replace("\n", @"\par ") + "}";
                Molecule.AddChild(t);
            }
            finally { EndUndoBlock(); }
            Renderer.UpdateContents();
            Renderer.Refresh();
        }

        /// <summary>
        /// True (after a message) when the node belongs to a reagent fragment, which the drawing
        /// tools may not change.
        /// </summary>
        public bool CheckForReagentFragment(Node n)
        {
            if (n == null) return false;
            Fragment f = n as Fragment ?? n.GetParent(Fragment.OTYPE) as Fragment;
            return f != null && f.IsReagent;
        }

        /// <summary>Marks the canvas as needing a new layout and repaint.</summary>
        public void SetNeedRefresh()
        {
            if (Renderer == null) return;
            Renderer.UpdateContents();
            Renderer.Refresh();
        }

        /// <summary>Three-letter display of sequences (bound to the preference).</summary>
        public bool ThreeLetterMode
        {
            get { return prefs.ThreeLetterPeptideDisplay; }
            set { prefs.ThreeLetterPeptideDisplay = value; }
        }

        /// <summary>Set after a load that asks the view to show the document at 100 %.</summary>
        public bool ZoomDocTo100Percent { get; set; }

        /// <summary>Directory of the Cheshire scripts used by the sequence perception.</summary>
        public Uri CheshireScriptDirectory { get; set; }


        /// <summary>The post-translational modifications known to sequences (built in the background by the sequence tool).</summary>
        public PTMList PTMList { get; set; }

        /// <summary>Reagent templates by name, from the "Reagents" group of the template store.</summary>
        public System.Collections.Generic.Dictionary<string, Molecule> ReagentTemplates
        {
            get
            {
                var d = new System.Collections.Generic.Dictionary<string, Molecule>();
                System.Windows.Forms.TreeNode node;
                if (TemplateStore != null && TemplateStore.ReagentTemplates.TryGetValue("Reagents", out node) && node.Tag is ArrayList)
                    foreach (object o in (ArrayList)node.Tag)
                    {
                        Tools.PathListViewItem item = o as Tools.PathListViewItem;
                        if (item != null && item.Molecule != null && !d.ContainsKey(item.Text)) d.Add(item.Text, item.Molecule);
                    }
                return d;
            }
        }
        public System.Collections.Generic.List<string> ReagentTemplatesList => new System.Collections.Generic.List<string>(ReagentTemplates.Keys);

        /// <summary>
        /// Warns and returns true when the selection holds a one-to-many (multi-end) atom but
        /// none of its end-point atoms, which cannot be copied on their own.
        /// </summary>
        public bool WarnOneToManyNoBasisSelected(ArrayList selection)
        {
            if (selection == null) return false;
            foreach (object o in selection)
            {
                Atom a = o as Atom;
                if (a == null || !a.MultiEndAtom) continue;
                ArrayList ends = a.GetChildrenOfType(Atom.OTYPE);
                if (ends == null || ends.Count == 0) continue;
                bool any = false;
                foreach (object e in ends) if (selection.Contains(e)) { any = true; break; }
                if (!any)
                {
                    System.Windows.Forms.MessageBox.Show(Integrator as System.Windows.Forms.Form,
                        "The selection contains a one-to-many bond but none of its basis atoms. Select the basis atoms too.",
                        "One-to-many bond", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks whether to save a modified tab before it closes (Yes saves it, Cancel keeps it
        /// open). Returns whether the tab may close.
        /// </summary>
        internal bool NeedToSaveTab(bool toClose, TD.SandDock.TabbedDocument doc, out bool isCancel)
        {
            isCancel = false;
            ScrollableMoleculeRendererContainer smrc = doc?.Tag as ScrollableMoleculeRendererContainer;
            if (smrc == null || smrc.DrawingPanel == null || smrc.DrawingPanel.UndoManager == null || !smrc.DrawingPanel.UndoManager.NeedsSaving
                || !integrator.IsStandalone)
                return toClose;
            if (SandDockManager.ActiveTabbedDocument != doc) doc.Activate();
            System.Windows.Forms.DialogResult r = System.Windows.Forms.MessageBox.Show(Integrator as System.Windows.Forms.Form,
                "Save changes to " + doc.Text.TrimEnd(' ', '*') + "?", "CALSARIX Draw",
                System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
            if (r == System.Windows.Forms.DialogResult.Cancel) { isCancel = true; return false; }
            if (r == System.Windows.Forms.DialogResult.Yes)
            {
                Actions.SaveStructureAction save = GetAction(typeof(Actions.SaveStructureAction), true) as Actions.SaveStructureAction;
                if (save != null) save.PerformAction(this, EventArgs.Empty);
                if (smrc.DrawingPanel != null && smrc.DrawingPanel.UndoManager != null && smrc.DrawingPanel.UndoManager.NeedsSaving) { isCancel = true; return false; }
            }
            return toClose;
        }

        // GenericEditorModule abstracts
        /// <summary>The structure as molfile text.</summary>
        public override object Data
        {
            get { return MolfileString; }
            set { if (value is string) MolfileString = (string)value; else if (value is Molecule) Molecule = (Molecule)value; }
        }

        /// <summary>Asks about every modified tab; false when the user cancels.</summary>
        public override bool OKToDoClosing()
        {
            if (SandDockManager == null) return true;
            foreach (TD.SandDock.DockControl dc in SandDockManager.GetDockControls(TD.SandDock.DockSituation.Document))
            {
                TD.SandDock.TabbedDocument doc = dc as TD.SandDock.TabbedDocument;
                bool cancel;
                if (doc != null && !NeedToSaveTab(true, doc, out cancel) && cancel) return false;
            }
            return true;
        }
        public override bool SaveConfiguration() => true;
    }
}
