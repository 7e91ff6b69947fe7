/*
 * Drags a set of objects that are already in the editor's molecule with the mouse, as a temporary
 * tool, and then either keeps them or destroys them and gives control back to the tool that
 * created it. The constructor records the start point in object coordinates. Init turns off canvas
 * sorting and shows a hand cursor, and each MouseMoved shifts ObjectsToTranslate by the distance
 * since the previous event. A press followed by a release confirms the drop through
 * ConfirmDuplicate, while Escape or CancelAction destroys the objects through CancelDuplicate.
 * Both paths end in BasicCleanUp, which clears m_bActive so the shared cleanup runs once. The
 * static AppendStructureToEditor is a separate helper that merges one molecule's children into the
 * editor's molecule and reports what it added.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    internal class StructureHoverTool : GenericEditorTool
	{
        /// <summary>
        /// Holds the creating tool's editor cast to EditorModule, which gives access to the
        /// molecule, the preferences, the renderer and the undo blocks.
        /// </summary>
        private EditorModule Editor;
        /// <summary>
        /// Set by SaveCursor; null means there is nothing to restore, so RestoreCursor acts at most
        /// once per save.
        /// </summary>
        private Cursor oldCursor = null;
        /// <summary>
        /// The tool made current again after a confirm or a cancel; ConfirmDuplicate nulls it
        /// before the switch, so it is handed back only once.
        /// </summary>
        private GenericEditorTool oldTool = null;
        /// <summary>
        /// Nodes of this molecule are selected in the editor on confirm, and then the molecule is
        /// destroyed.
        /// </summary>
        internal Molecule selection;
        private Canvas m_pCanvas;
        /// <summary>
        /// True from a successful Init until BasicCleanUp; CleanUp and BasicCleanUp return at once
        /// while it is false.
        /// </summary>
        protected bool m_bActive;
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private ArrayList ObjectsToTranslate;
        /// <summary>
        /// Last pointer position in object coordinates; MouseMoved translates by the difference
        /// from it, so each event moves only by its own step.
        /// </summary>
        internal double lastX;
        internal double lastY;
		/// <summary>
		/// Screen-space anchor for Shift-constrained moves; Point.Empty turns the constraint off.
		/// </summary>
		protected Point originalLocation = Point.Empty;
		/// <summary>
		/// Set by MousePressed; a release confirms the drop only while it is set.
		/// </summary>
		protected bool	Pressed;

		public override bool CanResetToDefaultToolAfterUsingAnotherTool
		{
			get { return false; }
		}

		public override NodeProperty[] HandledObjectTypes
		{
			get { return NoObjectsHandled; }
		}

		/// <summary>
		/// x and y are screen coordinates, converted with the canvas so that the first MouseMoved
		/// measures from the point where the tool was created.
		/// </summary>
		public StructureHoverTool(GenericEditorTool et, Molecule sel, ArrayList objectsToTranslate, int x, int y)
			: base(et.GenericEditor, null)
		{
			this.Editor = (EditorModule)et.GenericEditor;
			this.lastX = et.GenericEditor.DrawingPanel.RendererCanvas.objectx(x);
			this.lastY = et.GenericEditor.DrawingPanel.RendererCanvas.objecty(y);
			this.ObjectsToTranslate = objectsToTranslate;
			this.oldTool = et;
			this.selection = sel;
			// Kept so that Init and BasicCleanUp toggle DisabledSorting on the same canvas;
			// BasicCleanUp drops the reference afterwards.
			this.m_pCanvas = GetCanvas();
		}

		private void SaveCursor()
		{
			this.oldCursor = this.Editor.EditorCursor;
			this.Editor.EditorCursor = Cursors.Hand;
		}

		private void RestoreCursor()
		{
			if (this.oldCursor != null)
			{
				this.Editor.EditorCursor = this.oldCursor;
				this.oldCursor = null;
			}
		}

		protected Canvas GetCanvas()
		{
			return GenericEditor.DrawingPanel.RendererCanvas;
		}

		/// <summary>
		/// Sorting is disabled, the cursor swapped and the tool marked active only when base Init
		/// succeeds; otherwise CleanUp later returns without doing anything.
		/// </summary>
		public override bool Init()
		{
			bool ret = base.Init();
			if (ret)
			{
				if (this.m_pCanvas != null) this.m_pCanvas.DisabledSorting = true;
				SaveCursor();
				this.m_bActive=true;
			}
			return ret;
		}

		/// <summary>
		/// Cancel path: the moved objects are destroyed before the shared cleanup. After a confirm
		/// m_bActive is already false, so a later CleanUp call leaves the confirmed objects in
		/// place.
		/// </summary>
		public override void CleanUp()
		{
			if (!m_bActive) return;
			CancelDuplicate();
			BasicCleanUp();
		}

        protected void BasicCleanUp()
        {
            if (!m_bActive) return;

            if (m_pCanvas != null)
            {
                m_pCanvas.DisabledSorting = false;
                m_pCanvas = null;
            }

            m_bActive = false;
            RestoreCursor();

            base.CleanUp();
        }
		
		public override bool MouseMoved(MouseEventArgs e, CanvasObject canvasObject)
		{
			return MouseMoved(e, canvasObject.TheCanvas);
		}

		public Point OriginalLocation
		{
			set { this.originalLocation = value; }
		}

        public override bool MouseMoved(MouseEventArgs e, Canvas d)
        {
            // With Shift held and an anchor set, the move is locked to the axis with the larger
            // distance from the anchor. Example: anchor (100,100) and pointer (150,110) give 50 >
            // 10, so the event becomes (150,100) and only X changes.
            if (originalLocation!=Point.Empty && (Control.ModifierKeys&Keys.Shift)!=0 )
            {
                if (Math.Abs(originalLocation.X - e.X) > Math.Abs(originalLocation.Y - e.Y))
                {
                    e = new MouseEventArgs(e.Button, e.Clicks, e.X, originalLocation.Y, e.Delta);
                }
                else
                {
                    e = new MouseEventArgs(e.Button, e.Clicks, originalLocation.X, e.Y, e.Delta);
                }
            }
            // Converted before taking the delta because lastX and lastY are stored in object
            // coordinates.
            double moveX=d.objectx(e.X);
            double moveY=d.objecty(e.Y);

            double diffX=moveX-this.lastX;
            double diffY=moveY-this.lastY;

            TranslateObjectTool.TranslateChemGraphicsObjects(this.ObjectsToTranslate, null, this.Editor, diffX, diffY);

            // Updated only after translating, so the next event applies just its own increment.
            this.lastX=moveX;
            this.lastY=moveY;

            // When the CIPTimeout preference is on and any of DisplayRS, DisplayMP or DisplayEZ is
            // set, MustPerceiveStereo is cleared before the redraw.
            if (this.Editor.prefs.CIPTimeout)
            {
                if (this.Editor.prefs.DisplayRS || this.Editor.prefs.DisplayMP || this.Editor.prefs.DisplayEZ)
                {
                    this.Editor.Molecule.MustPerceiveStereo = false;
                }
            }
            this.Editor.Renderer.UpdateContents();

            return true;
        }

		public override bool MousePressed(MouseEventArgs e, CanvasObject o)
		{
			return MousePressed(e,o.TheCanvas );
		}

		public override bool KeyUp(KeyEventArgs e, CanvasObject o)
		{
			return KeyUp(e,o.TheCanvas );
		}

        /// <summary>
        /// A release with no earlier press on this tool does nothing except report the event as
        /// handled.
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
        {
            if (Pressed)
            {
                ConfirmDuplicate(canvas, false);
            }
            return true;
        }

		public override bool MouseReleased(MouseEventArgs e, CanvasObject o)
		{
			return MouseReleased(e, o.TheCanvas);
		}
		
		/// <summary>
		/// Selects the nodes of selection that are fragments, reaction pluses, text, arrows or
		/// R-groups, or whose child type is NoStruct, Node or RgroupLogicItem. It returns without
		/// destroying anything when selection is null.
		/// </summary>
		private void ReselectPasteValues()
		{
			if(this.selection == null) return;

			ArrayList newChildren = selection.ChildrenTypes;

			if(newChildren!=null && newChildren.Count>0)
			{
				// The count is read once, before the loop starts.
				int noc = newChildren.Count;
				for (int i = 0; i < noc; i++) 
				{
                    NodeProperty nodeType = (NodeProperty)newChildren[i];
					ArrayList customObjs = selection.GetChildrenOfType(nodeType);
					if(customObjs != null)
					{
						int size = customObjs.Count;

						for(int ii = 0; ii < size; ii++)
						{
							Node node = (Node)customObjs[ii];
							if(node != null)
							{
                                if (node is Fragment || node is ReactionPlus || node is GraphicsSkText || node is ReactionArrow ||
                                    node is Chemistry.Rgroup || nodeType == NoStruct.OTYPE || nodeType == Node.OTYPE || nodeType == RgroupLogicItem.OTYPE)
								{
									this.Editor.SelectObject(node);
								}
							}
						}
					}
				}
			}
			// The molecule is destroyed whether or not any node matched.
			selection.Destroy();		
		}

        /// <summary>
        /// A press only arms the drop; the confirm itself happens on release.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, Canvas d)
        {
            Pressed = true;

            // Tie up any loose ends on our molecular edit blocking.
            GenericEditor.EndUndoBlock() ; // This is critical. 
            this.Editor.UnselectAll();    // Then remove all the selections that was put on there
            this.Editor.Molecule.redrawAll = true;
            this.Editor.EndUndoBlock();        // Close block after selection process is done.
            return true;
        }

        /// <summary>
        /// CleanUp destroys the moved objects first, then the previous tool becomes current.
        /// </summary>
        internal void CancelAndGoBackToOldTool()
        {
            CleanUp();
            if (this.oldTool != null)
            {
                GenericEditor.GenericTool = this.oldTool;
            }
        }
		
		/// <summary>
		/// Only Escape is handled; every other key returns false so it is not consumed.
		/// </summary>
		public override bool KeyUp(KeyEventArgs ke, Canvas canvas)
		{
			bool bRet = false;
            if (ke.KeyCode == Keys.Escape)
            {
                CancelAndGoBackToOldTool();
                bRet = true;
            }
			return bRet;
		}

		/// <summary>
		/// bAlways forces a confirm without a press. Pressed is cleared first, so a second call
		/// returns false. The order is: redraw, reselect, BasicCleanUp (sorting back on, cursor
		/// restored, tool inactive), then hand back the old tool.
		/// </summary>
		protected bool ConfirmDuplicate(Canvas canvas, bool bAlways)
		{
            bool ret = false;
            if (this.Pressed | bAlways)
            {
                this.Pressed=false;
                canvas.UpdateContents();
                ReselectPasteValues();

                BasicCleanUp();

                if(this.oldTool!=null)
                {
                    GenericEditorTool et= this.oldTool;
                    this.oldTool=null;
                    this.Editor.GenericTool=et;
                }
                ret = true;
            }

            return ret;
		}

		/// <summary>
		/// Works like CancelAndGoBackToOldTool, but the switch back runs with
		/// DontUnselectDuringToolInit set to true, and the previous flag value is put back
		/// afterwards.
		/// </summary>
		public void CancelAction()
        {
			CancelDuplicate();
			BasicCleanUp();
			if(this.oldTool != null)
			{
				bool pop=this.GenericEditor.DontUnselectDuringToolInit;
				this.GenericEditor.DontUnselectDuringToolInit=true;
				this.GenericEditor.GenericTool = this.oldTool;
				this.GenericEditor.DontUnselectDuringToolInit=pop;
			}
        }
		
		/// <summary>
		/// Aborts the open undo block, then destroys each moved object that is still a child of the
		/// editor molecule. It walks from the end of the list and skips nulls and objects that have
		/// already left.
		/// </summary>
		protected void CancelDuplicate()
		{
            this.Editor.AbortUndoBlock();

            ArrayList realObjectsToTranslate= ObjectsToTranslate;

            for (int i = realObjectsToTranslate.Count - 1; i >= 0; i--)
            {
                ChemGraphicsObject gOb = (ChemGraphicsObject)realObjectsToTranslate[i];
                if (gOb != null && this.Editor.Molecule != null && Editor.Molecule.HasChild(gOb))
                {
                    gOb.Destroy();
                }
            }
		}

        /// <summary>
        /// Returns true only when the node is non-null and has just been added; a node that is
        /// already a child changes nothing.
        /// </summary>
        private static bool AddObjectToMolecule(Molecule mol, Node chemObject)
        {
            if (chemObject != null && !mol.HasChild(chemObject))
            {
                mol.AddChild(chemObject);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Method AppendStructureToEditor appends mol to editor appropriately into Molecule or Fragments within
        /// the Molecule. It handles specific chemical entities that come under: 
        /// Fragment or RgroupFragmentInfo (if Fragment does not exist) & Rgroup (within RgroupFragmentInfo) 
        /// This is the place to handle the logic of appropriate placement of structures within the editor.
        /// </summary>
        /// <param name="mol">the molecule to be appended</param>
        /// <param name="editor">the editor to which molecule is to be appended</param>
        /// <param name="ooo">the ArrayList of objects to be returned after appending</param>
        /// <param name="center">the Point3d center of mol to be returned</param>
        /// <returns>a value indicating whether at least one object has been appended or not</returns>
        internal static bool AppendStructureToEditor(Molecule mol, EditorModule editor, out ArrayList ooo, out Point3d center)
        {
            // ooo receives the R-groups, logic items and graphics objects that were moved in, but
            // not fragments or Feature3D objects from the generic loop. center is read before any
            // child leaves mol.
            bool addedObject = false;
            center = mol.Center;

            ooo = new ArrayList();

            Molecule editormol = editor.Molecule;
            // Stereo is rebuilt on mol while all its children are still attached.
            mol.RebuildAndUpdateStereo(false);

            // R-group data is merged first by its own rules; the generic loop below skips these
            // types.
            RgroupFragmentInfo dFI = (RgroupFragmentInfo)mol.GetChild(RgroupFragmentInfo.OTYPE);
            RgroupLogicInfo dLI = (RgroupLogicInfo)mol.GetChild(RgroupLogicInfo.OTYPE);
            if (dFI != null)
            {
                RgroupFragmentInfo editorFI = (RgroupFragmentInfo)editormol.GetChild(RgroupFragmentInfo.OTYPE);
                // rgp is read before mol's logic info can be added below, so it stays null in that
                // case and the logic items are not added to it a second time.
                RgroupLogicInfo rgp = (RgroupLogicInfo)editormol.GetChild(RgroupLogicInfo.OTYPE);
                if (rgp == null && dLI != null)
                {
                    editormol.AddChild(dLI);
                }
                if (editorFI != null)
                {
                    // duplicate these Rgroup info as we want to modify as R group is removed from editor structure
                    ArrayList editorRgp = editorFI.GetChildrenOfType(Rgroup.OTYPE);
                    if (editorRgp != null)
                    {
                        editorRgp = (ArrayList)editorRgp.Clone();
                    }
                    // Chemistry.Fragment : Add Fragments in dRGroupInfo to editorRGroupInfo and editor Molecule
                    ArrayList dFRrag = dFI.GetChildrenOfType(Fragment.OTYPE);
                    if (dFRrag != null)
                    {
                        // Each fragment is added to both the editor molecule and its fragment
                        // info, without an explicit removal from mol.
                        foreach (Fragment f in dFRrag)
                        {
                            editormol.AddChild(f);
                            editorFI.AddChild(f);
                        }
                    }
                    // Chemistry.Rgroup: Add R groups from dRGroupInfo to editorRGroupInfo and editor Molecule
                    ArrayList dRgp = dFI.GetChildrenOfType(Rgroup.OTYPE);
                    if (dRgp != null)
                    {
                        Rgroup editorR = null;
                        // Runs in reverse because matched R-groups are removed from mol during the
                        // loop. editorR is reset for each R-group, so only a matching number
                        // causes a merge.
                        for (int i = dRgp.Count - 1; i >= 0; i--)
                        {
                            Rgroup dr = dRgp[i] as Rgroup;
                            editorR = null;
                            if (editorRgp != null)
                            {
                                foreach (Rgroup eR in editorRgp)
                                {
                                    // R-groups are matched by number. Example: if the editor has
                                    // R1 and R2 and mol brings R2 and R3, then R2 is merged into
                                    // the editor's R2 and R3 is moved across whole.
                                    if (eR.Number == dr.Number)
                                    {
                                        editorR = eR; break;
                                    }
                                }
                            }
                            if (editorR != null)
                            {
                                RGroupTool rt = editor.GetTool(typeof(RGroupTool)) as RGroupTool;
                                #region merge fragments
                                ArrayList dRfrag = dr.GetChildrenOfType(Fragment.OTYPE);
                                if (dRfrag != null)
                                {
                                    foreach (Fragment drfrag in dRfrag)
                                    {
                                        // The fragment's direct children move to the editor
                                        // molecule first. Then the fragment itself is added,
                                        // removed from mol, attached to the matching editor
                                        // R-group and arranged there by RGroupTool.
                                        MoveObjectToMolecule2(editormol, drfrag);
                                        editormol.AddChild(drfrag);
                                        mol.RemoveChild(drfrag);
                                        addedObject = true;
                                        editorR.AddChild(drfrag);
                                        rt.ArrangeFragmentInRgroup(drfrag, editorR);
                                        editor.Renderer.UpdateContents();
                                    }
                                }
                                ArrayList drgpInfo = dr.GetChildrenOfType(RgroupLogicItem.OTYPE);
                                if (drgpInfo != null)
                                {
                                    // The loop iterates over a copy because it removes these items
                                    // from mol.
                                    drgpInfo = (ArrayList)drgpInfo.Clone();
                                    foreach (RgroupLogicItem rItem in drgpInfo)
                                    {
                                        mol.RemoveChild(rItem);
                                    }
                                }
                                // After a merge, the incoming R-group and its logic items are
                                // dropped; only its fragments survive, inside the editor's
                                // R-group.
                                mol.RemoveChild(dr);
                                dr.Destroy();
                                #endregion
                            }
                            else
                            {
                                // An unmatched R-group moves into the editor molecule and its
                                // fragment info and is listed in ooo. Its logic items are also
                                // added to the editor's logic info when one existed beforehand.
                                editormol.AddChild(dr);
                                mol.RemoveChild(dr);
                                editorFI.AddChild(dr);
                                ooo.Add(dr);
                                ArrayList drgpInfo = dr.GetChildrenOfType(RgroupLogicItem.OTYPE);
                                if (drgpInfo != null)
                                {
                                    foreach (RgroupLogicItem rItem in drgpInfo)
                                    {
                                        editormol.AddChild(rItem);
                                        if (rgp != null)
                                            rgp.AddChild(rItem);
                                    }
                                }
                            }
                        }

                    }
                }
                else
                {
                    // create the <RgroupFragmentInfo> { + <Fragments> + <Rgroup> } and replace all
                    editormol.AddChild(dFI);
                    // The whole fragment info is moved across. Its R-groups and their logic items
                    // are added to the editor molecule and listed in ooo.
                    ArrayList dRGp = dFI.GetChildrenOfType(Rgroup.OTYPE);
                    if (dRGp != null)
                    {
                        foreach (Rgroup r in dRGp)
                        {
                            editormol.AddChild(r);
                            ooo.Add(r);
                            ArrayList drgpInfo = r.GetChildrenOfType(RgroupLogicItem.OTYPE);
                            if (drgpInfo != null)
                            {
                                foreach (RgroupLogicItem rItem in drgpInfo)
                                {
                                    editormol.AddChild(rItem);
                                    ooo.Add(rItem);
                                    if (rgp != null)
                                        rgp.AddChild(rItem);
                                }
                            }
                        }
                    }
                }
            }
            // Child types are read after the R-group work. Stereo types are skipped, highlight
            // info is merged, R-group types are left to the branch above, and every other type is
            // moved.
            ArrayList mChildren = mol.ChildrenTypes;
            if (mChildren != null && mChildren.Count > 0)
            {
                int noc = mChildren.Count;
                for (int i = 0; i < noc; i++)
                {
                    NodeProperty nType = (NodeProperty)mChildren[i];
                    if (nType == MoleculeStereo.OTYPE || nType == FragmentStereo.OTYPE)
                    {
                        continue;
                    }
                    else if (nType == HighlightInfo.OTYPE)
                    {
                        HighlightInfo dHInfo = mol.GetChild(HighlightInfo.OTYPE) as HighlightInfo;
                        HighlightInfo editorHInfo = editormol.GetChild(HighlightInfo.OTYPE) as HighlightInfo;
                        if (editorHInfo == null)
                        {
                            editorHInfo = new HighlightInfo();
                            editormol.AddChild(editorHInfo);
                        }
                        // Every child of mol's highlight info, of every type, is added to the
                        // editor's highlight info, which is created if missing; dHInfo itself is
                        // not moved.
                        ArrayList alLarge = dHInfo.ChildrenTypes;
                        for (int j = 0; j < alLarge.Count; j++)
                        {
                            NodeProperty cPType = (NodeProperty)alLarge[j];
                            ArrayList cObjs = dHInfo.GetChildrenOfType(cPType);
                            if (cObjs != null)
                            {
                                for (int ii = 0; ii < cObjs.Count; ii++)
                                {
                                    ChemObject chemObj = (ChemObject)cObjs[ii];
                                    if (chemObj != null)
                                    {
                                        editorHInfo.AddChild(chemObj);
                                    }
                                }
                            }
                        }
                    }
                    else if (nType != RgroupFragmentInfo.OTYPE && nType != RgroupLogicInfo.OTYPE && nType != RgroupLogicItem.OTYPE && nType != Rgroup.OTYPE)
                    {
                        ArrayList childs = mol.GetChildrenOfType(nType);
                        if (childs != null)
                        {
                            // addedObject is set for any ChemGraphicsObject found, even one
                            // already in the editor. Only newly added objects are removed from mol
                            // and, unless they are a Fragment or Feature3D, listed in ooo.
                            for (int ii = childs.Count - 1; ii >= 0; ii--)
                            {
                                ChemGraphicsObject chemObject = childs[ii] as ChemGraphicsObject;
                                if (chemObject != null)
                                {
                                    addedObject = true;
                                    if (AddObjectToMolecule(editormol, chemObject))
                                    {
                                        mol.RemoveChild(chemObject);
                                        if (!(chemObject is Fragment || chemObject is Feature3D))
                                        {
                                            ooo.Add(chemObject);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            ArrayList fragStereo = editormol.GetChildrenOfType(FragmentStereo.OTYPE);
            // Fragments are re-perceived on the editor molecule once all moves are done.
            Fragment.PerceiveFragments(editormol);

            if (ooo != null)
            {
                // size is fixed before the loop, so fragments appended here are not scanned again;
                // each atom or Sgroup adds its parent fragment to ooo at most once.
                int size = ooo.Count;
                for (int i = 0; i < size; i++)
                {
                    Node node = ooo[i] as Node;
                    if (node is Atom || node is Sgroup)
                    {
                        Fragment frag = node.GetParent(Fragment.OTYPE) as Fragment;
                        if (frag != null && !ooo.Contains(frag))
                        {
                            ooo.Add(frag);
                        }
                    }
                }
            }
            // Rings and aromaticity are recomputed on the merged molecule, and mol's sequence
            // template list is carried over.
            editormol.FindRings();
            editormol.MakeRingsAromatic();
            editormol.SequenceTemplateList = mol.SequenceTemplateList;
            return addedObject;
        }

        /// <summary>
        /// Adds the node to mol when it is not already a child, then removes it from the molecule
        /// it was in before; returns false without changes otherwise.
        /// </summary>
        private static bool MoveObjectToMolecule(Molecule mol, Node chemObject)
        {
            Molecule movedMol = (Molecule)chemObject.GetParent(Molecule.OTYPE);
            if (chemObject != null && !mol.HasChild(chemObject))
            {
                mol.AddChild(chemObject);
                if (movedMol != null)
                    movedMol.RemoveChild(chemObject);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Moves every direct child of node, of every type, into editormol; deeper descendants are
        /// not visited on their own.
        /// </summary>
        public static void MoveObjectToMolecule2(Molecule editormol, Node node)
        {
            foreach (NodeProperty nodeType in node.ChildrenTypes)
            {
                foreach (Node node1 in node.GetChildrenOfType(nodeType))
                {
                    if (node1 != null)
                    {
                        MoveObjectToMolecule(editormol, node1);
                    }
                }
            }
        }
	}
}
