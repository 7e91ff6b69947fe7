/*
 * Implements the structure editor's Copy, Cut, Delete and Display SMILES String actions, each run
 * through ActionPerformed and each enabling its own menu item in MenuPopup. Copy and Cut first
 * refuse to run when any atom has an "AttachmentInfo" data label and the editor's molfile string
 * contains "<LG>" or "<RG>". They then hand the request to the rich-edit text box when the text
 * tool is editing. Cut runs the editor's Copy action and then its Delete action, fetched once and
 * cached in fields. Copy sets a static ClipboardOn flag that every instance shares.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Rendering.WindowLessRichEdit;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
	/// <summary>
	/// Summary description for CopyAction.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class CopyAction : EditorAction, IMenuPopupListener
	{
        #region Class Members
        static CopyAction()
        {
        }  
        
        /// <summary>
        /// Shared by all CopyAction instances and set to true by every Copy that gets past the
        /// text, empty-selection and one-to-many checks; nothing in this class sets it back to
        /// false.
        /// </summary>
        static private bool _clipboardOn = false;
        #endregion Class Members

        #region Constructor
        /// <summary>
		/// CopyAction constructor
		/// </summary>
		/// <param name="editor"></param>
		/// <param name="w"></param>
		public CopyAction(GenericEditorModule editor, Widget w) : base(editor, w)
		{

		}
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Exposes the shared static flag, so setting it through this property changes it for every
        /// CopyAction instance.
        /// </summary>
        static public bool ClipboardOn
        {
            get { return _clipboardOn; }
            set { _clipboardOn = value; }
        }

     

        #endregion Properties

        /// <summary>
        /// Copy to Clipboard
        /// </summary>
        /// <param name="sender">The object requesting the action</param>
        /// <param name="e">The action request</param>
        public override void ActionPerformed(object sender, EventArgs e)
        {

            // One atom with attachment info is enough to test the molfile string, and the method
            // returns at the first match, so the error message is shown at most once per call.
            if (this.Editor.Molecule != null && this.Editor.Molecule.Atoms != null)
            {
                foreach (Atom a in this.Editor.Molecule.Atoms)
                {
                    if (a.HasDataLabel("AttachmentInfo"))
                    {
                        if (this.Editor.MolfileString.Contains("<LG>") || this.Editor.MolfileString.Contains("<RG>"))
                        {
                            System.Windows.Forms.MessageBox.Show("Incomplete SCSR template, Copy operation cannot be performed.", "Copy Structure", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                    }

                }
            }

            // When the text tool is active and editing, only the highlighted text in the active
            // rich-edit control is copied, and the structure selection is ignored.
            TextTool textTool= this.Editor.GetTextToolIfActive();
            if (textTool != null && textTool.IsInEditModeAndCanDelete())
            {
                CTxtWinHost txtBox = this.Editor.GetActiveControl();
                txtBox.Copy();

                this.Editor.HandleClipboardChange(null, null);

                return;
            }
            
            // An empty selection ends the copy without a message or clipboard change; only a count
            // of zero or less triggers the early return.
            ArrayList selection = this.Editor.Selection;
            if (selection != null && selection.Count <= 0)
            {
                return;
            }

            // The editor's check returns true when it has warned the user about a one-to-many
            // selection that has no basis, and the copy is then abandoned.
            if (this.Editor.WarnOneToManyNoBasisSelected(this.Editor.Selection))
            {
                return;
            }

            // Refreshes the canvas's cached selection data before the selection is turned into a
            // molecule below.
            this.Editor.DrawingPanel.RendererCanvas.UpdateCachedData_Selection();

            _clipboardOn = true;

            // a bodge to cancel the copy when we leave the template selector tool
            // we cannot simply enter template selector on leave base selector because
            // its state changes
            TemplateSelectorTool templateSelectorTool = this.Editor.GetTool(typeof(TemplateSelectorTool)) as TemplateSelectorTool;
            if (templateSelectorTool != null) templateSelectorTool.CancelCopy();

            this.Editor.CheckAbbreviationsAreValid();
            // The selection is turned into a separate Molecule, so clearing ghost texts from it
            // later leaves the editor's own molecule untouched.
            Molecule m = Editor.GetSelectionAsMolecule(this.Editor.Selection);

            // Any value above -1 means the selection reduces to a single OLE object. That object
            // alone goes to the clipboard, and the method returns before the ghost-text clean-up,
            // the clipboard data preparation and HandleClipboardChange.
            int oleObjectID = m.GetSingleOLEObjectID();

            if (oleObjectID > -1)
            {
                // copy the OLE object to the clipboard
                ClipboardAccess.Clipboard.CopyOLEObject(oleObjectID);

                return;
            }

            //for template scallling
            Size sz = this.Editor.GetSelectionSize(this.Editor.Selection);

            m.DeleteGhostTexts();//molecule copy may create ghost texts so get them out of here

            object[] clipboardData;

            // The wait cursor lasts only while the clipboard formats are being prepared, and
            // disposing it at the end of the using block restores the previous cursor.
            using (new CWaitCursor())
            {
                clipboardData = new ClipboardHelper().PrepareClipboardData(m, sz, this .Editor);
            }
     
            // When the write fails, the user sees a message, but the text-copy step and the
            // clipboard-change notification below still run.
            if (!ClipboardAccess.Clipboard.WriteToClipboard(clipboardData, this.Editor.Handle, DrawUtil.PortableMode ))
            {
                System.Windows.Forms.MessageBox.Show("Unable to Copy to clipboard because the CALSARIXDrawObject component is missing.");
            }

            // Give priority to sGroup for disovery kit text. If sGroup is there then don't copy molecule text.
            if (m.ChildrenTypes != null && m.ChildrenTypes.Count < 3)
            {
                ArrayList textObjs = m.GetChildrenOfType(GraphicsSkText.OTYPE);
                if (textObjs != null && textObjs.Count > 0 && textObjs.Count < 2)
                {
                    // The flag flips on each "chem_sk_text" entry, so it ends true only for an odd
                    // number of matches. For example, one matching entry gives true and two give
                    // false.
                    bool copyText = false;
                    foreach (NodeProperty nodeProp in m.ChildrenTypes)
                    {
                        if (nodeProp.PropertyName.Equals("chem_sk_text"))
                            copyText = !copyText;
                    }

                    if (copyText)
                        AddTextToClipboard(m);
                }
            }

            // Notifies the editor that the clipboard has changed, after both the structure data
            // and any text have been written.
            this.Editor.HandleClipboardChange(null, null);
        }


        /// <summary>
        /// Builds a WinForms DataObject from the first GraphicsSkText child. It always carries the
        /// RTF, and it also carries plain text when the RTF does not contain "Symbol". The object
        /// then goes to the system clipboard.
        /// </summary>
        private void AddTextToClipboard(Molecule mol)
        {
            try
            {
                ArrayList textObjs = mol.GetChildrenOfType(GraphicsSkText.OTYPE);
                if (textObjs != null && textObjs.Count > 0 )
                {
                    GraphicsSkText skText = textObjs[0] as GraphicsSkText;
                    DataObject dObj = new DataObject();
                    // Every later step reads rtf_text, so it must be non-null for the plain-text
                    // branch. Any exception from it is caught below and reported to the user.
                    dObj.SetData(DataFormats.Rtf, skText.rtf_text);
                    if (skText.rtf_text.IndexOf("Symbol") < 0)
                    {
                        // A temporary RichTextBox parses the RTF into plain text and is disposed
                        // right after its Text has been read.
                        using (System.Windows.Forms.RichTextBox rtb = new System.Windows.Forms.RichTextBox())
                        {
                            rtb.Rtf = skText.rtf_text;
                            dObj.SetData(DataFormats.Text, rtb.Text);
                        }
                    }
                    // Passing true keeps the data on the clipboard after the application exits.
                    // Clipboard.SetDataObject replaces whatever the system clipboard held before.
                    System.Windows.Forms.Clipboard.SetDataObject(dObj, true);
                }

            }
            catch (System.Exception ex)
            {
                // Any exception from building or placing the text is shown in a message box
                // instead of being passed on, so Copy itself still completes.
                System.Windows.Forms.MessageBox.Show("Unable to Copy text to clipboard."  + ex.Message);
            }
        }

        private ToolStripMenuItem menuItem;
        public ToolStripMenuItem MenuItem { get { return this.menuItem; } set { this.menuItem = value; } }
        /// <summary>
        /// Runs when the menu opens; the item is enabled from the editor's selection check for the
        /// Copy kind of action.
        /// </summary>
        public void MenuPopup(object sender, EventArgs e)
        {
            // tested selection as we may copy selected GraphicsObjects
            MenuItem.Enabled = this.Editor.IsAnythingSelected(SelectionActionType.Copy);
        }
	}

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CutAction : EditorAction, IMenuPopupListener
    {
        #region Constructor
		/// <summary>
		/// CutAction constructor
		/// </summary>
		/// <param name="editor"></param>
		/// <param name="w"></param>
		public CutAction(GenericEditorModule editor, Widget w) : base(editor, w)
		{

		}
        #endregion Constructor

        /// <summary>
        /// Both are looked up from the editor on the first Cut and reused after that. They stay
        /// null if the editor returns no action of that type, and that step is then skipped.
        /// </summary>
        private CopyAction copyAction;
        private DeleteAction deleteAction;

        /// <summary>
        /// Cut to Clipboard
        /// </summary>
        /// <param name="sender">The object requesting the action</param>
        /// <param name="e">The action request</param>
        public override void ActionPerformed(object sender, EventArgs e)
        {

            // Same template guard as Copy, repeated here so that a blocked Cut also skips the
            // delete step and reports "Cut Structure".
            if (this.Editor.Molecule != null && this.Editor.Molecule.Atoms != null)
            {
                foreach (Atom a in this.Editor.Molecule.Atoms)
                {
                    if (a.HasDataLabel("AttachmentInfo"))
                    {
                        if (this.Editor.MolfileString.Contains("<LG>") || this.Editor.MolfileString.Contains("<RG>"))
                        {
                            System.Windows.Forms.MessageBox.Show("Incomplete SCSR template, Cut operation cannot be performed.", "Cut Structure", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                    }

                }
            }

            // While text is being edited, Cut removes only the highlighted text through the
            // rich-edit control and leaves the structure alone.
            TextTool textTool = this.Editor.GetTextToolIfActive();
            if (textTool != null && textTool.IsInEditModeAndCanDelete())
            {
                CTxtWinHost txtBox = this.Editor.GetActiveControl();
                txtBox.Cut();

                this.Editor.HandleClipboardChange(null, null);

                return;
            }

            if (this.Editor.WarnOneToManyNoBasisSelected(this.Editor.Selection))
            {
                return;
            }

            // Copy must run before Delete, so the clipboard is filled from the selection while it
            // still exists. Copy repeats its own guards, and if it returns early, Delete still
            // runs.
            if (copyAction == null)
                copyAction = this.Editor.GetAction(typeof(CopyAction), true) as CopyAction;
            if (copyAction != null)
                copyAction.ActionPerformed(sender, e);
            if (deleteAction == null)
                deleteAction = this.Editor.GetAction(typeof(DeleteAction), true) as DeleteAction;
            if (deleteAction != null)
                deleteAction.ActionPerformed(sender, e);

            // Copy has already sent this notification; it is sent again after the delete step so
            // that the editor sees the final state.
            this.Editor.HandleClipboardChange(null, null);
        }

        private ToolStripMenuItem menuItem;
        public ToolStripMenuItem MenuItem { get { return this.menuItem; } set { this.menuItem = value; } }
        public void MenuPopup(object sender, EventArgs e)
        {
            // Enabled from the editor's selection check for the Cut kind of action.
            MenuItem.Enabled = this.Editor.IsAnythingSelected(SelectionActionType.Cut);
        }
    }

    /// <summary>
	/// This action removes objects from the Canvas. There are two ways to find what to remove:
	/// 1) What is highlighted? -> Attempt to deleted those objects
	/// 2) What is under the cursor? -> Attempt to delete that object
	/// 
	/// The order of this approach is important, because under the curser object is always
	/// highlighted.
	/// 
	/// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DeleteAction : EditorAction, IMenuPopupListener
	{
        #region Constructor
        /// <summary>
		/// DeleteAction constructor
		/// </summary>
		/// <param name="editor"></param>
		/// <param name="w"></param>
		public DeleteAction(GenericEditorModule editor, Widget w) : base(editor, w)
		{

		}
        #endregion Constructor

		/// <summary>
		/// The active tool handles the delete only when it is a TextTool that is editing now and
		/// reports that it can delete. Any other case deletes canvas objects and refreshes the
		/// renderer, and the formatting toolbar is hidden in both cases.
		/// </summary>
		public override void ActionPerformed(object sender, EventArgs action)
		{
			GenericEditorTool gTool = Editor.GenericTool;
            IDeleteSupport deleteTool = null;
			if(gTool is MultiTool)
			{
                deleteTool = ((MultiTool)gTool).FindTool(typeof(IDeleteSupport)) as IDeleteSupport;
			}

            if (deleteTool != null && deleteTool is TextTool && (deleteTool as TextTool).IsEditingNow() && deleteTool.CanDelete())
            {
                deleteTool.Delete(this);
            }
			else
			{
                DeleteSelectedObjects();
				Editor.Renderer.Refresh();
			}
            Editor.HideFormattingToolbar();
		}

        /// <summary>
        /// Deletes the selected canvas objects inside a single undo block, then runs ring
        /// perception, aromaticity and meso checks. With nothing selected, it falls back to the
        /// object under the mouse pointer.
        /// </summary>
        public void DeleteSelectedObjects()
        {
            Canvas theCanvas = Editor.Renderer;
            ArrayList selObjects = FindSelectedObjects(theCanvas.CanvasObjects);

            if (selObjects == null || selObjects.Count == 0)
            {
                CanvasObject ro = theCanvas.GetObjectUnderMouse();
                // This fallback applies only to an atom, and only when the sequence tool is not
                // active.
                if (ro != null && ro.RenderedObject is Atom && this.Editor.GetSequenceToolIfActive() == null)
                {
                    // Deleting a non-carbon atom under the cursor converts it to C.
                    Molecule mol = this.Editor.Molecule;
                    Atom atom = ro.RenderedObject as Atom;
                    if (atom.Name != "C")
                    {
                        string atomSymbol = "C";
                        // If the periodic table returns a negative type for "C", the conversion is
                        // skipped, and the method goes on to an empty delete block that still
                        // updates the rings.
                        int atomType = this.Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(atomSymbol);
                        if (atomType >= 0)
                        {
                            // The conversion has its own undo block and returns before the "delete
                            // Selection" block opens, so undo treats it as one step.
                            this.Editor.BeginUndoBlock("change atom type");
                            string rgroupAttachment = atom.RGroupLabel;
                            // An atom with an R-group label first has its second attachment
                            // deleted before it becomes carbon.
                            if (rgroupAttachment != null && rgroupAttachment.Length > 0)
                            {
                                atom.DeleteSecondAttachment();
                            }
                            // The symbol is read back from the type, so the name and the type set
                            // below come from the same periodic-table entry.
                            atomSymbol = this.Editor.EditorModulePtable.InstanceGetAtomSymbolFromType(atomType);
                            atom.SetProperty(Atom.NAME, atomSymbol);
                            atom.SetProperty(Atom.TYPE, atomType);
                            // Atom list logic and names are removed, so an atom that was an atom
                            // list becomes a plain carbon.
                            atom.RemoveProperty(Atom.ATOMLISTLOGIC);
                            atom.RemoveProperty(Atom.ATOMNAMELIST);
                            // sets the isotope to natural abundance
                            atom.Isotope = 0;
                            this.Editor.EndUndoBlock();
                            // Valence is checked only after the atom is validated and the canvas
                            // contents updated. Any atoms reported as over their valence are
                            // passed to the editor's valence change.
                            this.Editor.Renderer.ValidateFoundationObject(atom);
                            ICollection exceededAtoms = this.Editor.GetExceededValenceAtoms(atom); 
                            theCanvas.UpdateContents();
                            if (exceededAtoms != null && exceededAtoms.Count > 0)
                                this.Editor.DoValenceChange(exceededAtoms);
                            return;
                        }
                    }
                    else
                    {
                        // A carbon under the cursor is not converted, so it is deleted as if it
                        // alone were selected.
                        selObjects = new ArrayList();
                        selObjects.Add(ro);
                    }
                }
            }
            if (theCanvas != null)
            {
                this.Editor.BeginUndoBlock("delete Selection");

                if (selObjects != null)
                {
                    // Delete expanded forms last (so that we don't delete
                    //   any icons/data-fields/etc that we need when deleting them).
                    ArrayList expandedCOs = null;
                    // Reset for each delete run, so a group message from DeleteSupport can appear
                    // again in this run.
                    DeleteSupport.IsMsgShownForGroup = false;
                    foreach (CanvasObject canvasObject in selObjects)
                    {
                        // Objects whose node was already removed as a side effect of an earlier
                        // deletion in this loop fail HasChild and are skipped.
                        if (canvasObject != null && canvasObject.RenderedObject != null &&
                            Editor.Molecule.HasChild(canvasObject.RenderedObject))
                            // may get a child that has been destroyed in one of the previous loop passes
                        {
                            // Expanded Sgroups are set aside so that icons and data fields they
                            // rely on still exist when they are destroyed.
                            if ((canvasObject.RenderedObject is Sgroup) && ((canvasObject.RenderedObject as Sgroup).ExpandedFlag))
                            {
                                if (expandedCOs == null)
                                    expandedCOs = new ArrayList();
                                expandedCOs.Add(canvasObject);
                            }
                            else
                            {
                                DeleteSupport.DestroyNodeChildren(canvasObject, this.Editor);
                            }
                        }
                    }
                    if (expandedCOs != null)
                    {
                        // Deferred expanded groups are destroyed in reverse order of selection,
                        // last selected first.
                        for (int i = expandedCOs.Count - 1; i >= 0; i--)
                        {
                            DeleteSupport.DestroyNodeChildren((CanvasObject)expandedCOs[i], this.Editor);
                        }
                    }
                }
            }

            // Deleting a bond causes a ring to lose its aromaticity
            // Refer: MolGraphics.Delete() -> this method just invoked for 1 specific purpose to get called on this context when the bond is dependent on the ring
            this.Editor.Molecule.FindRings();
            // Rings must be found before aromaticity is assigned, and the meso check then runs on
            // the updated ring data.
            this.Editor.Molecule.MakeRingsAromatic();
            this.Editor.Molecule.CheckForMesoMolecule();

            // Closes the "delete Selection" undo block, so the deletions and the ring updates are
            // undone together.
            this.Editor.EndUndoBlock();
        }

        /// <summary>
        /// Makes a list of all graphics objects that are selected 
        /// and don't contain rendered parents that are also 
        /// contained in the list
        /// </summary>
        /// <param name="objects"></param>
        public static ArrayList FindSelectedObjects(ArrayList objects)
        {
            // Walks the canvas objects in order and keeps the first selected one for each distinct
            // rendered node. For example, two selected canvas objects drawing the same atom give
            // one entry, so that node is not deleted twice.
            ArrayList ret = new ArrayList();
            ArrayList handledRenderObjects = new ArrayList();

            // do not delete rendered objects twice!

            if (objects != null)
            {
                for (int i = 0, sz = objects.Count; i < sz; ++i)
                {
                    CanvasObject canvasObject = (CanvasObject)objects[i];
                    if (canvasObject.Selected)
                    {
                        // Selected canvas objects with no rendered node are left out of the
                        // result.
                        Node ro = canvasObject.RenderedObject;  // gets shared representation

                        if (objects.Contains(canvasObject)
                            && ro != null
                            && !handledRenderObjects.Contains(ro))
                        {
                            ret.Add(canvasObject);
                            handledRenderObjects.Add(ro);
                        }
                    }
                }

                handledRenderObjects.Clear();
            }
            return ret;
        } // FindSelectedObjects

        private ToolStripMenuItem menuItem;
        public ToolStripMenuItem MenuItem { get { return this.menuItem; } set { this.menuItem = value; } }
        /// <summary>
        /// When the active multi-tool holds a delete-capable tool, that tool's CanDelete alone
        /// decides the menu state. This holds even when it is not editing, although ActionPerformed
        /// defers to it only while text is being edited.
        /// </summary>
        public void MenuPopup(object sender, System.EventArgs e)
        {
            // Delete is a bit of a special case, we need to query the active tool to enable it
            GenericEditorTool gTool = Editor.GenericTool;
            IDeleteSupport deleteTool = null;

            bool enQuery = false;

            if (gTool is MultiTool)
            {
                deleteTool = ((MultiTool)gTool).FindTool(typeof(IDeleteSupport)) as IDeleteSupport;
            }

            if (deleteTool != null)
            {
                enQuery = deleteTool.CanDelete();
            }
            else
            {
                enQuery = this.Editor.IsAnythingSelected(SelectionActionType.Delete);
            }

            MenuItem.Enabled = enQuery;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DisplaySMILESStringAction : EditorAction, IMenuPopupListener
    {
        #region Constructor
		/// <summary>
		/// DisplaySMILESStringAction constructor
		/// </summary>
		/// <param name="editor"></param>
		/// <param name="w"></param>
		public DisplaySMILESStringAction(GenericEditorModule editor, Widget w) : base(editor, w)
		{

		}
        #endregion Constructor
        
        /// <summary>
		/// Invokes the SMILES String dialog box handler
		/// </summary>
		/// <param name="sender">The object requesting the action</param>
		/// <param name="action">The request to run an action</param>
		public override void ActionPerformed(object sender, EventArgs action )
		{
            // and yet another bodge. Because we set the view of the molfile appropriately by the caller, this would only
            // get one structure frome the V3000 file
            Molecule mol;

            // A non-empty selection is converted on its own; otherwise the whole editor molecule
            // is used.
            ArrayList selection = this.Editor.Selection;

            if (selection != null && selection.Count > 0)
            {
                mol = this.Editor.GetSelectionAsMolecule(selection);
            }
            else
            {

                mol = this.Editor.Molecule;
            }

            // An empty molecule produces nothing: no SMILES, no clipboard write and no text added
            // to the structure.
            if (!mol.IsEmpty())
            {
                try
                {
                    // The meso check runs on the molecule before conversion, so the SMILES writer
                    // sees current meso flags.
                    mol.CheckForMesoMolecule();
                    String SMILESResult = CaldaDexAPIIO.MoleculeToSMILES(mol);

                    // The SMILES string is copied to the clipboard only when the renderer
                    // preference for structure-to-text copying is on.
                    if (this.Editor.Renderer.prefs.CopyToClipboardOnStructureToText)
                    {
                        System.Windows.Forms.Clipboard.SetText(SMILESResult);
                    }

                    // The result is also added to the drawing as text, under the undo label
                    // "Display SMILES String".
                    this.Editor.AppendStringToStructure("Display SMILES String", SMILESResult);
                }
                catch (System.ApplicationException ex)
                {
                    // Only ApplicationException is caught and shown, parented to the editor's
                    // integrating form when that is a Form. Other exception types leave this
                    // method.
                    System.Windows.Forms.MessageBox.Show(this.Editor.Integrator as System.Windows.Forms.Form, "Error detected while converting to SMILES string.\n\n" + ex.Message + "\nAction cancelled.", "Generate Name from Structure", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }		}

        private ToolStripMenuItem menuItem;
        public ToolStripMenuItem MenuItem { get { return this.menuItem; } set { this.menuItem = value; } }
        public virtual void MenuPopup(object sender, EventArgs e)
        {
            bool enQuery = false;

            // The item stays disabled unless the SMILES converter is available and the editor
            // holds a molecule that is neither empty nor flagged as having no structure.
            if (CaldaDexAPIIO.Available
             && this.Editor != null
             && this.Editor.Molecule != null
             && !Editor.Molecule.IsEmpty()
             && !Editor.Molecule.isNoStructure())
            {
                // With a selection, the item is enabled only when the selection contains
                // chemistry; without one, the molecule must have at least one atom.
                if (this.Editor.Selection.Count > 0)
                {
                    // selection
                    enQuery = this.Editor.ChemistrySelected();
                }
                else
                {
                    // whole molecule
                    System.Collections.ArrayList atoms = this.Editor.Molecule.Atoms;
                    enQuery = (atoms != null) && (atoms.Count > 0);
                }
            }

            MenuItem.Enabled = enQuery;
        }
    }

}
