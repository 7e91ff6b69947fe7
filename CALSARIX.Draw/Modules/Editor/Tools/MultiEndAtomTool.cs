/*
 * Lets the user pick the end-point atoms of a multi-end bond, either right after such a bond is
 * drawn or when an existing one is edited from the popup menu. A session runs while _duringSession
 * is true and this tool is the editor's GenericTool. During a session, clicks and lasso drags
 * collect eligible atoms into `selection`. The prompt dialog's OK path checks that selection,
 * makes it the multi-end atom's child set, syncs Markush-group siblings and can clone extra bonds.
 * Its cancel path deletes the new bond or aborts the edit's undo block. FinishAction ends every
 * session by clearing state, restoring the cursor and the previous tool, and activating a bond
 * toolbar button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;


namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// EditorBrowsable(Never) keeps this type out of IntelliSense and designer member listings.
	/// </summary>
	[Serializable(),System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal class MultiEndAtomTool : EditorTool
	{
		/// <summary>
		/// Only Atom objects are reported through HandledObjectTypes. The same static array
		/// instance is returned to every caller and every tool instance.
		/// </summary>
		internal static readonly NodeProperty[] toolObjectTypes = new NodeProperty[] {Atom.OTYPE};

	    public override NodeProperty[] HandledObjectTypes
	    {
	        get { return toolObjectTypes; }
	    }

        /// <summary>
        /// Cursor saved by SaveCursor. RestoreCursor resets it to null, so a second restore leaves
        /// the current cursor alone.
        /// </summary>
        Cursor oldCursor;
        /// <summary>
        /// Tool that FinishAction makes current again. It comes from the first constructor's
        /// argument, or from Editor.GenericTool when editing starts from the menu.
        /// </summary>
        GenericEditorTool oldTool;
       
		/// <summary>
		/// Canvas objects picked by the current lasso drag, or accumulated across drags while Shift
		/// is held. MouseReleased turns the eligible atoms among them into selected end points.
		/// MouseDragged may replace this list outright with the list returned by
		/// FindObjectsContainedBy.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.ClearList)]
		internal ArrayList lastSelectedObjects = new ArrayList();

        /// <summary>
        /// Atoms chosen as end points in the current session. Every add path checks Contains first.
        /// On OK this list becomes the multi-end atom's exact child set.
        /// </summary>
        internal ArrayList selection;
        /// <summary>
        /// Placeholder atom at the multi-end side of the bond; its child atoms are the end points.
        /// </summary>
        Atom _multiEndAtom;
		Bond _multiBond;
		/// <summary>
		/// True from the start of picking until FinishAction. The canvas mouse handlers do nothing
		/// without it, and CleanUp only reports a cancellation when it is still set.
		/// </summary>
		bool _duringSession;
        /// <summary>
        /// Lasso polygon shown while dragging. It is removed from the canvas on release and before
        /// a new press draws another one.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal CanvasPolygon lasso;

        internal Atom MultiEndAtom
		{
			get { return _multiEndAtom;}
			set { _multiEndAtom = value;}
		}
		internal Bond MultiBond
		{
			get { return _multiBond;}
			set { _multiBond = value;}
		}
		internal bool DuringSession
		{
			get { return _duringSession;}
			set { _duringSession = value;}
		}
        /// <summary>
        /// Prompt dialog built with a reference to this tool. DialogOKButtonClicked sets Cancel on
        /// its CancelEventArgs to report a rejected selection back to it.
        /// </summary>
        internal MultiEndAtomDialog MultiEndDialog;
        /// <summary>
        /// False when picking end points for a bond that was just drawn, true when editing an
        /// existing one. It decides which undo block OK closes, whether cancelling deletes the bond
        /// or aborts the undo block, and whether extra bond copies can be made.
        /// </summary>
        internal bool isBondEditing;
        /// <summary>
        /// These menu names are matched against DrawMenuItem.MenuName in both the popup builder and
        /// the click handler.
        /// </summary>
        private const string EDITBASIS = "editBasis";
        private const string CONVERT_MARKUSH = "convertMarkush";
        private const string CONVERT_HAPTIC = "convertHaptic";

		/// <summary>
		/// Entry point when another tool hands over right after drawing a multi-end bond (isEditing
		/// false) or for an edit. The caller is remembered as oldTool for FinishAction.
		/// </summary>
		public MultiEndAtomTool(GenericEditorTool et, bool isEditing):base(et.GenericEditor, null)
        {
            this.Editor = (EditorModule)et.GenericEditor;
                        
			oldTool = et;
            selection = new ArrayList();
			isBondEditing = isEditing;

			// The dialog is created with Markush wording and only a Cancel button.
			if(MultiEndDialog==null)
				MultiEndDialog = new MultiEndAtomDialog(this.Editor.Integrator as Form, 
                    "To specify multiple end-point atoms for the Markush bond, click the atoms.", 
                    "Markush Bond", DialogButtons.Cancel,this);
            
			// The editor selection is cleared so it matches the empty `selection` list.
			this.Editor.UnselectAll();

		}

        /// <summary>
        /// Construction with a widget defaults to editing mode. MultiEndAtom, MultiBond, oldTool
        /// and the dialog stay unset until the edit-basis menu item is clicked.
        /// </summary>
        public MultiEndAtomTool(GenericEditorModule editor, Widget w):base(editor, w)
		{   
			selection = new ArrayList();
			isBondEditing = true;
        }

        /// <summary>
        /// Remembers the current editor cursor and shows an arrow while this tool is active.
        /// </summary>
        void SaveCursor()
        {
            oldCursor = Editor.EditorCursor;
            Editor.EditorCursor = Cursors.Arrow;
        }

        void RestoreCursor()
        {
            // The null check lets both CleanUp and FinishAction call this without the second call
            // overwriting the cursor.
            if (oldCursor!=null)
            {
                Editor.EditorCursor = oldCursor;
                oldCursor = null;
            }
        }

		protected Canvas GetCanvas()
		{
			return GenericEditor.DrawingPanel.RendererCanvas;
		}

		/// <summary>
		/// The cursor is saved only when base.Init succeeds. The session flag is reset either way,
		/// so a freshly initialised tool is never mid-session.
		/// </summary>
		public override bool Init()
		{
			bool ret = base.Init();
			
			if (ret)
			{
				SaveCursor();
			}
			_duringSession = false;
			return ret;
		}
		#region CleanUp
		/// <summary>
		/// If the tool is cleaned up while a session is still open, that counts as a cancellation.
		/// The user is shown a message, the multi-end atom is marked defined, and the dialog is
		/// hidden. When drawing, the new bond and its atom children are destroyed; when editing,
		/// the edit undo block is aborted. Without an open session, only the cursor is restored and
		/// base cleanup runs.
		/// </summary>
		public override void CleanUp()
		{
			RestoreCursor();
			if (_duringSession)
            {
                MsgBoxExSimple msgbox = null;

                if (!isBondEditing)
                {
                    // A null MultiBond, or any kind other than ANY, falls through to the haptic
                    // wording.
                    if (MultiBond!=null && MultiBond.MultiEndPoints == Bond.MultiEndPointsEnum.ANY)
                    {
                        msgbox = new MsgBoxExSimple(Editor.Integrator as Form,
                        "Markush bond drawing is cancelled.", "ERROR", DialogButtons.OK);
                    }
                    else//Bond.MultiEndPointsEnum.haptic
                    {
                        msgbox = new MsgBoxExSimple(Editor.Integrator as Form,
                        "Haptic bond drawing is cancelled.", "ERROR", DialogButtons.OK);
                    
                    }
                }
                else
                {
                    if (MultiBond != null && MultiBond.MultiEndPoints == Bond.MultiEndPointsEnum.ANY)
                    {
                        msgbox = new MsgBoxExSimple(Editor.Integrator as Form,
                        "Markush bond editing is cancelled.", "ERROR", DialogButtons.OK);
                    }
                    else//Bond.MultiEndPointsEnum.haptic
                    {
                        msgbox = new MsgBoxExSimple(Editor.Integrator as Form,
                        "Haptic bond editing is cancelled.", "ERROR", DialogButtons.OK);
                    
                    }
                }
                // The message is shown modally before any state is torn down.
                msgbox.ShowDialog(this.Editor);
                if (MultiEndAtom!=null)
                {
                    // Undoes the false flag set when editing began, so the atom is not left marked
                    // undefined.
                    MultiEndAtom.MultiEndAtomDefined = true;
                }
				if(MultiEndDialog != null)
				{
					 
					((Form)this.Editor.Integrator).Focus();
					MultiEndDialog.Hide();
				}
                if (!isBondEditing && _multiBond != null)
                {
                    // The deletion is added to the reopened "draw bond" block and that block is
                    // ended, so the aborted drawing falls into the drawing's own undo step.
                    this.Editor.ReOpenUndoBlock ("draw bond");
                    _multiBond.DestroyChildrenOfType(Atom.OTYPE);
                    _multiBond.Destroy();
                    this.Editor.EndUndoBlock();
                }
                else if (isBondEditing && MultiEndAtom != null && MultiEndAtom.Atoms != null)
                {
                    // This matches the condition under which menuItem_click opens its undo block
                    // (Atoms not null), so only a block that was begun gets aborted.
                    this.Editor.AbortUndoBlock();
                }
				this.Editor.UnselectAll();
				Editor.Renderer.Refresh();
            }

            base.CleanUp();
		}
		#endregion


        /// <summary>
        /// Rebuilds the popup with only the items that apply to the inherited childObject.
        /// Edit-basis appears only for a multi-end atom, with its label reworded to the bond kind.
        /// Convert-to-Markush appears only for INORGANIC ring bonds, and convert-to-haptic only for
        /// MARKUSH ones.
        /// </summary>
        public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas)
        {
            if (currentMenuItems != null)
            {                
                // The previous active item list is dropped before filtering again.
                ClearActiveMenuItems();

                foreach (DrawMenuItem menuItem in currentMenuItems)
                {
                    string itemText  = menuItem.MenuName;
                    if (itemText.Equals(EDITBASIS))
                    {
                        if (childObject != null && childObject is Atom && 
                            (childObject as Atom).MultiEndAtom)
                        {
                            //childObject is the multi end atom.
                            Bond bond = ((childObject as Atom).GetParent(Bond.OTYPE)) as Bond;
                            // The parent bond decides the wording: ANY gives "Markush"; any other
                            // kind, or no parent bond, gives "Haptic". The replacement works in
                            // both directions, so a label changed for an earlier popup is switched
                            // back when needed.
                            if (bond != null && bond.MultiEndPoints == Bond.MultiEndPointsEnum.ANY)
                            {
                                menuItem.Text = menuItem.Text.Replace("Haptic", "Markush");
                            }
                            else
                            {
                                menuItem.Text = menuItem.Text.Replace("Markush", "Haptic");
                            }
                            AddToActiveMenuItems(menuItem, Atom.OTYPE);
                        }
                       
                    }
                    else if (itemText.Equals(CONVERT_MARKUSH))
                    {
                        if (childObject != null && childObject is Bond && (childObject as Bond).Ring_Bond_Type == Bond.RingBondTypeEnum.INORGANIC)
                        {
                            AddToActiveMenuItems(menuItem, Bond.OTYPE);
                        }
                    }
                    else if (itemText.Equals(CONVERT_HAPTIC))
                    {
                        if (childObject != null && childObject is Bond && (childObject as Bond).Ring_Bond_Type == Bond.RingBondTypeEnum.MARKUSH)
                        {
                            AddToActiveMenuItems(menuItem, Bond.OTYPE);
                        }
                    }                
                }

                // The filtered items are shown at the position of the triggering event.
                DisplayMenuItems(event_Renamed.X, event_Renamed.Y, false);
            }
        }
        /// <summary>
        /// Edit-basis starts an editing session on an existing multi-end atom. The two convert
        /// items switch a ring bond between the Markush and haptic kinds, each inside its own undo
        /// block.
        /// </summary>
        public override void menuItem_click(object source, EventArgs e)
        {
            if (source is DrawMenuItem)
            {
                string MenuName = ((DrawMenuItem) source).MenuName;
                if (MenuName.Equals(EDITBASIS))
                {
                    if (childObject != null && childObject is Atom && (childObject as Atom).MultiEndAtom)
                    {
                        // The bond being edited is the multi-end atom's parent bond, which may be
                        // null.
                        MultiEndAtom = childObject as Atom;
                        MultiBond = ((MultiEndAtom.GetParent(Bond.OTYPE)) as Bond);
                        // The current tool is stored so FinishAction returns to it instead of to a
                        // tool from an earlier session.
                        oldTool = Editor.GenericTool;
                        isBondEditing = true;
                        if (MultiEndDialog == null)
                            MultiEndDialog = new MultiEndAtomDialog(Editor.Integrator as Form,
                                "Please click on atoms to specify multiple end point atoms for the Markush bond.",
                                "Markush Bond", DialogButtons.Cancel, this);

                        if (MultiEndDialog != null && MultiEndAtom != null)
                        {
                            // The dialog title and both labels are reworded the same way as the
                            // popup item, depending on whether the bond kind is ANY.
                            if (MultiBond != null && MultiBond.MultiEndPoints == Bond.MultiEndPointsEnum.ANY)
                            {
                                MultiEndDialog.Text = MultiEndDialog.Text.Replace("Haptic", "Markush");
                                MultiEndDialog.label1.Text = MultiEndDialog.label1.Text.Replace("Haptic", "Markush");
                                MultiEndDialog.label2.Text = MultiEndDialog.label2.Text.Replace("Haptic", "Markush");
                            }
                            else
                            {
                                MultiEndDialog.Text = MultiEndDialog.Text.Replace("Markush", "Haptic");
                                MultiEndDialog.label1.Text = MultiEndDialog.label1.Text.Replace("Markush", "Haptic");
                                MultiEndDialog.label2.Text = MultiEndDialog.label2.Text.Replace("Markush", "Haptic");
                            }
                            // In editing mode the copy count is disabled and fixed at 1. The OK
                            // handler only creates copies when not editing.
                            MultiEndDialog.btnCancel.Text = "&Cancel Editing";
                            MultiEndDialog.numericUpDown1.Enabled = false;
                            MultiEndDialog.numericUpDown1.Value = 1;
                            // The modeless dialog is shown first. Then this tool becomes
                            // GenericTool so that canvas clicks and drags reach it.
                            MultiEndDialog.Show(Editor.Integrator as Form);
                            Editor.GenericTool = this;
                            _duringSession = true;
                            selection.Clear();
                            Editor.UnselectAll();
                            // The undo block is opened only when the atom already has end points;
                            // cancel paths check the same condition before aborting.
                            if ((MultiEndAtom).Atoms != null)
                            {
                                if (MultiBond != null && MultiBond.MultiEndPoints == Bond.MultiEndPointsEnum.ANY)
                                {
                                    // This undo block stays open until the OK handler ends it or a
                                    // cancel aborts it, so the whole edit undoes as one step.
                                    Editor.BeginUndoBlock("edit markush bond");
                                }
                                else//Bond.MultiEndPointsEnum.haptic
                                {
                                    Editor.BeginUndoBlock("edit haptic bond");
                                }
                                // The atom, and every atom of its Markush group, is marked
                                // undefined while the edit runs. OK and Cancel both set these
                                // flags back to true.
                                MultiEndAtom.MultiEndAtomDefined = false;
                                // The existing end points are preselected, so OK with no changes
                                // keeps the same set.
                                foreach (Atom atom in (MultiEndAtom).Atoms)
                                {
                                    Editor.SelectObject(atom);
                                    selection.Add(atom);
                                }
                                
                                Sgroup sgroup = MultiEndAtom.GetMarkushGroupData();
                                if (sgroup != null)
                                {
                                    foreach (Atom atom in sgroup.Atoms)
                                    {
                                        atom.MultiEndAtomDefined = false;
                                    }
                                }

                                Editor.Renderer.Refresh();
                            }
                        }

                        return;
                    }
                }
                else if (MenuName.Equals(CONVERT_MARKUSH))
                {
                    if (childObject is Bond)
                    {
                        Bond b = childObject as Bond;
                        // sa is the ring-flagged end of the bond, checking atom 0 first and then
                        // atom 1. If neither end is flagged, the item does nothing.
                        Atom sa = b.GetAtom(0).Ring_Atom?b.GetAtom(0):(b.GetAtom(1).Ring_Atom? b.GetAtom(1) : null);
                        if (sa != null)
                        {
                            Editor.BeginUndoBlock("convert to Markush bond");
                            // The conversion gets the ring-flagged atom and the opposite atom as
                            // separate arguments.
                            Editor.Molecule.ConvertMarkushTypeToOneToAny(b, sa, b.GetOtherAtom(sa));
                            Editor.EndUndoBlock();
                            Editor.Renderer.Refresh();
                            return;
                        }
                    }
                    
                }
                else if (MenuName.Equals(CONVERT_HAPTIC))
                {
                    if (childObject is Bond)
                    {
                        Bond b = childObject as Bond;
                        Atom sa = b.GetAtom(0).Ring_Atom ? b.GetAtom(0) : (b.GetAtom(1).Ring_Atom ? b.GetAtom(1) : null);
                        if (sa != null)
                        {
                            Editor.BeginUndoBlock("convert to Haptic bond");
                            Editor.Molecule.ConvertInorganicTypeToOneToAll(b, sa, b.GetOtherAtom(sa));
                            // After a haptic conversion, each child of sa gets AgeUp, just as the
                            // OK handler does for newly chosen end points.
                            if (sa.AtomCount > 0)
                            {
                                foreach (Atom atom in sa.Atoms)
                                {
                                    atom.AgeUp();
                                }
                            }
                            Editor.EndUndoBlock();
                            Editor.Renderer.Refresh();
                        }
                    }
                }
            }
        }

      
      
        /// <summary>
        /// Accepts the dialog only with at least two end atoms, all in one fragment and none under
        /// a link-node or multiple-group parent. For an ALL bond they must also pass IsConnected.
        /// Any failed check shows a message, sets cea.Cancel and leaves the session running. On
        /// success the selection is written into the multi-end atom and its Markush siblings,
        /// fragments are merged, optional bond copies are made, the undo block is ended and
        /// FinishAction runs.
        /// </summary>
        internal void DialogOKButtonClicked(object sender, System.ComponentModel.CancelEventArgs cea)
        {
            if (_multiEndAtom == null)
                return;
            if (selection.Count > 1 && _multiEndAtom!=null)
            {
                // The first atom with a non-null fragment becomes the reference, and any atom in a
                // different fragment rejects the set. Example: A and B in F1, C in F2 gives a
                // rejection at C. While the reference is still null, each atom's fragment replaces
                // it.
                Fragment singlefragment = null;
                foreach (Atom atom in selection)
                {
                    if (singlefragment == null)
                        singlefragment = atom.GetParentInGivenParent(Fragment.OTYPE, this.Editor.Molecule) as Fragment;
                    else
						if (atom.GetParentInGivenParent(Fragment.OTYPE, this.Editor.Molecule) as Fragment != singlefragment)
                    {
                        MsgBoxExSimple msgboxpp = new MsgBoxExSimple(this.Editor.Integrator as Form,
                            "Please click on atoms that belong the the same fragment.", "ERROR", DialogButtons.OK);
                        msgboxpp.ShowDialog(this.Editor);
                        cea.Cancel = true;
                        return;
                    }
                }
                foreach (Atom atom in selection)
                {
                    if (atom.HasLinknodeParent()||atom.HasMultGroupParent())
                    {
                        MsgBoxExSimple msgboxpp = new MsgBoxExSimple(this.Editor.Integrator as Form,
                            "Please click on atoms that are not basis of Repeat group or Multiple Sgroup.", "ERROR", DialogButtons.OK);
                        msgboxpp.ShowDialog(this.Editor);
                        cea.Cancel = true;
                        return;
                    }
                }
                // Only ALL bonds require the chosen atoms to be bonded among themselves; ANY bonds
                // skip this check.
                if (_multiBond != null && _multiBond.MultiEndPoints == Bond.MultiEndPointsEnum.ALL
                    &&!IsConnected(selection))
                {
                    MsgBoxExSimple msgboxpp = new MsgBoxExSimple(this.Editor.Integrator as Form,
                            "Please click on atoms that are connected to each other.", "ERROR", DialogButtons.OK);
                    msgboxpp.ShowDialog(this.Editor);
                    cea.Cancel = true;
                    return;
                }
                // In drawing mode the "draw bond" block is reopened so these changes join the
                // drawing step. In editing mode the block opened in menuItem_click is still
                // current. EndUndoBlock below closes whichever one is open.
                if (!isBondEditing)
                {
                    Editor.ReOpenUndoBlock("draw bond");
                }
                // Adding every selected atom and then removing the other children makes the child
                // set equal the selection. Example: old children {A,B,C} and selection {B,D} leave
                // A and C removed and D added.
                foreach (Atom atom in selection)
                {
                    _multiEndAtom.AddChild(atom);
                }

                //remove atoms that are not selected but part of the multiendatom
                foreach (Atom atom in (ArrayList)_multiEndAtom.Atoms.Clone())
                {
                    if (!selection.Contains(atom))
                        _multiEndAtom.RemoveChild(atom);
                }

                _multiEndAtom.MultiEndAtomDefined = true;
                foreach (Atom atom in selection)
                    atom.AgeUp();
                
                //For any sgroup of which the initially selected multiendatom is a member, 
                //add also the bond to the other side
                IncludeSgroupBase(_multiEndAtom);

                //Sync up markush sgroup for multiEndAtom. The sgroup might be not synced.
                Sgroup sgroup = _multiEndAtom.GetMarkushGroupData();
                if (sgroup != null)
                {
                    foreach (Atom atom in sgroup.Atoms)
                    {
                        if (atom != _multiEndAtom)
                        {
                            //add all MultiEnd atoms int same group.
                            foreach (Atom child in selection)
                            {
                                atom.AddChild(child);
                            }
                            //remove atoms that are not selected but part of the multiendatom
                            foreach (Atom child in (ArrayList)atom.Atoms.Clone())
                            {
                                if (!selection.Contains(child))
                                    atom.RemoveChild(child);
                            }
                            IncludeSgroupBase(atom);
                            atom.MultiEndAtomDefined = true;
                        }
                    }
                }


                // If the multi-end atom sits in a different fragment than the end atoms, the two
                // fragments are merged.
                Fragment fragment = _multiEndAtom.GetParentInGivenParent(Fragment.OTYPE, this.Editor.Molecule) as Fragment;
                if(fragment!=null && singlefragment!=null && fragment!=singlefragment)
                    Fragment.AddFragment(singlefragment, fragment);
                // user choose multiple end point in bond editing. create multiple bond
                if (!isBondEditing && MultiEndDialog!=null && MultiEndDialog.MultipleNumber > 1 && _multiBond != null)
                {
                    Sgroup sg = new Sgroup();
                    sg.Type = "DAT";
                    sg.Coordinate = new Point3d();
                    Editor.Molecule.AddChild(sg);
                    if (singlefragment != null)
                    {
                        singlefragment.AddChild(sg);
                    }

                    sg.AddChild(_multiEndAtom);
                    sg.FieldDescription = "SMMX:CALSARIX_MARKUSH_SET";
                       sg.DataText = "";

                    Point3d newPosition = _multiEndAtom.Xyz;
                       Atom OldAtom = _multiBond.GetOtherAtom(_multiEndAtom);
                    if (OldAtom != null)
                    {
                        // This runs MultipleNumber − 1 times. Copy i is shifted by i·dx on both
                        // axes, with dx a quarter of the standard bond length. Example: bond
                        // length 1.5 gives dx 0.375, so with MultipleNumber 3 the copies sit at
                        // +0.375 and +0.75.
                        for (int i = 1; i < MultiEndDialog.MultipleNumber; i++)
                        {
                            Atom newMultiEnd = new Atom();
                            // The far-end atom is copied from OldAtom, while the new multi-end
                            // atom starts blank and gets the marker fields below.
                            Atom newOld = new Atom(OldAtom);

                            Editor.Molecule.AddChild(newMultiEnd);
                            Editor.Molecule.AddChild(newOld);

                            Fragment newChildFragment = new Fragment();
                            Editor.Molecule.AddChild(newChildFragment);
                            newChildFragment.AddChild(newMultiEnd);
                            newChildFragment.AddChild(newOld);

                            double dx = (Editor.Renderer.prefs.StandardBondLength) * 0.25;

                            newMultiEnd.Xyz = new Point3d(newPosition.x + dx * i, newPosition.y + dx * i);
                            newOld.Xyz = new Point3d(OldAtom.Xyz.x + dx * i, OldAtom.Xyz.y + dx * i);

                            // The copy bond takes Order, Stereo and MultiEndPoints from the
                            // original bond. Its multi-end atom gets the same Name, Type and
                            // MultiEndAtom marker values used elsewhere for multi-end atoms.
                            Bond newbond = BondTool.AddBond(Editor.Molecule, newMultiEnd, newOld, _multiBond.Order, _multiBond.Stereo, this.Editor);
                            newMultiEnd.Ring_Atom = true;
                            newMultiEnd.Name = "*";
                            newMultiEnd.Type = 259;
                            newMultiEnd.MultiEndAtom = true;
                            newbond.MultiEndPoints = _multiBond.MultiEndPoints;
                            sg.AddChild(newMultiEnd);

                            // Every copy points at the same end atoms as the original.
                            foreach (Atom atom in selection)
                            {
                                newMultiEnd.AddChild(atom);
                            }

                            newMultiEnd.MultiEndAtomDefined = true;
                            // Each copy's new fragment is merged into the end atoms' fragment.
                            if (newChildFragment != singlefragment)
                            {
                                Fragment.AddFragment(singlefragment, newChildFragment);
                            }
                        }
                    }
                }
                this.Editor.EndUndoBlock();
                FinishAction();
            }
            else
            {
                // With fewer than two atoms the dialog stays open after the message.
                MsgBoxExSimple msgboxpp = new  MsgBoxExSimple(Editor.Integrator as Form,
                                "Please click on atoms to specify multiple end atoms for the bond. " +
                                "\nClick \"Cancel Drawing\" Button to cancel the bond drawing.",
                                "Define Multiple End Point Atoms", DialogButtons.OK);
                msgboxpp.ShowDialog(Editor.Integrator as Form);
                cea.Cancel = true;
            }
        }
        /// <summary>
        /// Returns true when every atom has at least one bond to another atom in the list. This is
        /// a per-atom check, not a single-component test: bonded pairs A–B and C–D with no link
        /// between them also pass. A null list gives false; an empty list gives true.
        /// </summary>
        private bool IsConnected(ArrayList selection)
        {
            if (selection == null)
                return false;
            foreach (Atom atom in selection)
            {
                bool Selected = false;
                ArrayList bonds = atom.Bonds;
                if (bonds != null)
                {
                    for (int i = 0, n = bonds.Count; i < n; i++)
                    {
                        Atom oldAtom = ((Bond)bonds[i]).GetOtherAtom(atom);
                        if (selection.Contains(oldAtom))
                        {
                            Selected = true;
                        }
                    }
                }
                if (!Selected)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Looks at each sgroup parent of the first end point, and uses only those that contain all
        /// of the end points. Such an sgroup receives the multi-end atom and the connected atoms on
        /// the other side of its bond. Example: if an sgroup holds end points {A,B}, the multi-end
        /// atom X and the part reached from X's bond partner are added too.
        /// </summary>
        private void IncludeSgroupBase(Atom multiEndAtom)
        {
            // The atom sets of all attachment sgroups are expected to be equal.
            ArrayList atoms = multiEndAtom.Atoms;
            if (atoms != null && atoms.Count > 0)
            {
                ArrayList parents = ((Atom)atoms[0]).GetParentsOfType(Sgroup.OTYPE);
                if (parents != null)
                {
                    foreach (Sgroup parent in parents)
                    {

                        bool matches = true;
                        foreach (Atom atom in atoms)
                        {
                            if (!parent.HasChild(atom))
                            {
                                matches = false;
                                break;
                            }
                        }
                        if (matches)
                        {
                            parent.AddChild(multiEndAtom);
                            Bond bond = multiEndAtom.GetParent(Bond.OTYPE) as Bond;
                            if (bond != null)
                            {
                                ArrayList connected = bond.GetConnectedPartOfAtoms(bond.GetOtherAtom(multiEndAtom));
                                if (connected != null)
                                {
                                    foreach (Atom atom in connected)
                                    {
                                        parent.AddChild(atom);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// FinishAction runs first, which clears _duringSession, so a later CleanUp does not report
        /// the cancellation again. When drawing, the new bond is destroyed inside the reopened
        /// "draw bond" block and that block is aborted. When editing, the end atoms are kept, the
        /// defined flags are restored, and the edit block is aborted if it was opened.
        /// </summary>
        internal void DialogCancelButtonClicked(object sender, EventArgs e)
        {
            FinishAction();
            if (!isBondEditing )
            {

                if (_multiBond != null)
                {
                    Editor.ReOpenUndoBlock ("draw bond");
                    DeleteSupport.destroyBond(_multiBond, Editor);
                    Editor.AbortUndoBlock();
                    if (Editor.Renderer != null)
                        Editor.Renderer.Refresh();
                }
            }
            else if( _multiBond != null)
            {
                // When editing, the existing end atoms are kept; the bond and its group atoms are
                // only marked as defined again, and the edit undo block is aborted.
                _multiEndAtom.MultiEndAtomDefined = true;

                Sgroup sgroup = _multiEndAtom.GetMarkushGroupData(); 
                if (sgroup!=null)
                {
                    foreach (Atom atom in sgroup.Atoms)
                    {
                        atom.MultiEndAtomDefined = true;
                    }
                }
                if (_multiEndAtom.Atoms != null)
                    Editor.AbortUndoBlock();
                if (Editor.Renderer != null)
                    Editor.Renderer.Refresh();

            }
        }
         /// <summary>
         /// The canvas-level handler runs before the base handler. The result is true if either one
         /// handled the event.
         /// </summary>
         public override bool MouseReleased(MouseEventArgs e, CanvasObject o) 
		{
			bool result  = MouseReleased(e, o.TheCanvas);
			bool baseResult = base.MouseReleased(e, o) ;
			return result  || baseResult ;
        }

		/// <summary>
		/// Adds the eligible atoms from the last lasso to `selection` and to the editor selection,
		/// removes the lasso, and refreshes. It returns true even when no session is running.
		/// </summary>
		public override bool MouseReleased(MouseEventArgs e, Canvas d) 
		{
			Highlighting = true;
			// This is the thing to handle patch selection. In addition to the mouse down processing, we also
			// need to take care of mouse up, since selecting an atom will have selected its patch. So we need to work through
			// all selected atoms and check whether they are valid.
			if (this._duringSession && this.lastSelectedObjects != null)
			{
				for (int i = 0; i < this.lastSelectedObjects.Count; i++)
				{
					CanvasObject o = (CanvasObject)this.lastSelectedObjects[i];
					if (o != null)
					{
						Atom atom = o.GetRenderedAtom();
						// Atoms are skipped if they are multi-end atoms, have Type 259 (the value
						// given to new multi-end atoms), are bonded to the current multi-end atom,
						// or are already chosen.
						if (atom!=null && !atom.MultiEndAtom && atom.Type!=259 && 
                            !atom.HasBondToAtom(this._multiEndAtom) && !this.selection.Contains(atom))
						{
							this.selection.Add(atom);
							this.Editor.SelectObject(atom);
						}
					}
				}
			}

			// The lasso is removed here so it does not stay on the canvas after the drag.
			if (lasso!=null && d!=null)
			{
				d.Remove(lasso);
				lasso = null;
				Editor.EditorCursor = System.Windows.Forms.Cursors.Arrow;
			}
			Editor.Renderer.Refresh();
			return true;
		}

        /// <summary>
        /// During a session, Shift-clicking a chosen atom drops it, and clicking an unchosen
        /// eligible atom adds it. A plain click on a chosen atom changes nothing. Non-atom objects
        /// give a null atom and are ignored. The method returns true whether or not a session is
        /// running.
        /// </summary>
        public override Boolean MousePressed(MouseEventArgs e, CanvasObject canvasObject)
        {
            // Clear patch selection leftovers: each time a single atom or bond is selected, we need to remember
            // it and its patch to allow removal of its selection while dragging. So at this place we need to clear
            // any leftovers of a previous selection.
            lastSelectedObjects.Clear();

            //clicking in blank space just ignored
            if (_duringSession )
            {
                Atom atom = canvasObject.RenderedObject as Atom;
                if (selection.Contains(atom))
                {
                    //If a structure is already selected and we shift-click a selected
                    //atom, we want to deselect it

                    if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) != 0)
                    {
                        //Once the atom is removed from the selection and deselected, the "Unselect" method of the canvasobject
                        //is called, which unselects the patch of the atom, which also deselects the atom. To make
                        //the manual selection "win", we'll have to unselect our atom manually and skip any selecting.
                        this.selection.Remove(atom);
                        Editor.UnselectObject(atom);
                    }
                }
                else
                {
                    if (atom != null)
                    {
                        if ((!atom.MultiEndAtom) && (atom.Type != 259) && 
                            (!atom.HasBondToAtom(this._multiEndAtom)) && (!this.selection.Contains(atom)))
                        {
                            this.selection.Add(atom);
                            Editor.SelectObject(atom);
                        }
                    }
                }
            }
            return true;
        }

		/// <summary>
		/// Starts a lasso at the press point, given as two points in object coordinates;
		/// MouseDragged appends one point per move. It returns false outside a session so other
		/// handling can proceed.
		/// </summary>
		public override bool MousePressed(MouseEventArgs e, Canvas d) 
		{
			if(this._duringSession==false)
				return false;
			// Highlighting should be off when drawing
			Highlighting = false;
			d.Cursor = System.Windows.Forms.Cursors.Cross;

			// A right-button press or a Shift press keeps the current selection; any other press
			// clears it.
			if( e.Button!=MouseButtons.Right && (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == 0 )
			{
				this.Editor.UnselectAll();
				this.selection.Clear();
			}


			// This is the thing to handle patch selection. In this method, we basically clear out the list
			// with the selections from the previous selection.
			this.lastSelectedObjects.Clear();

			// Any lasso left over from an earlier press is removed before the new one is added.
			if(lasso != null && d != null)
			{
				d.Remove(lasso);
				lasso = null;
			}
            
			lasso = new CanvasPolygon(Color.Empty,d.ContrastingColor);
            lasso.Selectable = false;
            d.Add(lasso, null);
			lasso.AddPoint(d.objectx(e.X), d.objecty(e.Y));
			lasso.AddPoint(d.objectx(e.X), d.objecty(e.Y));
			this.Editor.Molecule.redrawAll = true;
			return base.MousePressed(e, d) ;
		}

		/// <summary>
		/// Extends the lasso and works out which atoms it encloses. Negative screen coordinates are
		/// clamped to 0. Objects that do not render an atom are dropped. For each atom, all canvas
		/// objects rendering it are added, so the whole atom is selected. Objects from the previous
		/// drag that are no longer enclosed are unselected, and the new list is selected and
		/// recorded for MouseReleased.
		/// </summary>
		public override bool MouseDragged(MouseEventArgs e, Canvas d)
		{
			if(_duringSession == false) return false;

			if(lasso != null)
			{
				lasso.AddPoint(d.objectx(e.X>0 ? e.X :0), d.objecty(e.Y>0 ? e.Y :0));
				ArrayList l = d.FindObjectsContainedBy(lasso, true);

                if (l != null && l.Count > 0)
                {
                    // The loop runs backwards because it removes entries at the current index and
                    // appends entries at the end. Appended entries sit beyond i, so they are not
                    // visited again.
                    for (int i = l.Count-1 ; i >= 0 ; --i)
                    {
                        CanvasObject co = (CanvasObject)l[i] ;
                        Atom a = co.GetRenderedAtom();
						if (a != null && this.Editor != null && this.Editor.Renderer!=null)
                        {
                            //Instead of iterating and finding asap, we will use the node->renderers dictionary and obtain required 
                            //object
                            List<CanvasObject> renderedObjects = this.Editor.Renderer.GetCanvasObjectsForNode(a);
							if (renderedObjects != null && renderedObjects.Count > 1)
                            {
                                foreach (CanvasObject aro in renderedObjects)
                                {
									if (!l.Contains(aro))
                                    {
										l.Add(aro);
                                    }
                                }
                            }
                        }
                        else l.Remove(co);
                    }
                }
            
                bool shiftPressed = ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) != 0);

                if (this.lastSelectedObjects != null)
                {
                    for (int i = 0; i < this.lastSelectedObjects.Count; i++)
                    {
                        CanvasObject o = (CanvasObject)this.lastSelectedObjects[i];
                        if (l.Contains(o) == false)
						{
                            o.Unselect();
						}
                    }
                }

                d.Select(l);

                // This is the thing to handle patch selection. To really handle this situation in
                // the following event, MouseReleased, we have to store which atoms we selected through this MouseDragged.
                //
                // For a selection, we will first get a list of all atoms we were about to select.
                // Now, there are different cases:
                // 1) Shift is being pressed. We also want to include all atoms that we had selected previously, and
                //    then we want to add the atoms and their patches to our atom list.
                // 2) Shift is not being pressed. We want to have only the atoms selected in each MouseDragged and
                //    their patches, nothing else.
                // We will take care of the atoms and clean up the patches on mouse up.
                if (shiftPressed && this.lastSelectedObjects != null)
                {
                    if (l != null)
                    {
                        for (int i = 0, n = l.Count; i < n; i++)
                        {
                            CanvasObject o = (CanvasObject)l[i];
                            if (o != null && this.lastSelectedObjects.IndexOf(o) < 0)
                                this.lastSelectedObjects.Add(o);
                        }
                    }
                }
                else
                {
                    // Without Shift, only this drag's objects are remembered, and the list itself
                    // is replaced.
                    this.lastSelectedObjects = l;
                }
                
                return true;
                
            }
            return false;

        }


        /// <summary>
        /// The object-level drag is forwarded to the canvas on which the object is drawn.
        /// </summary>
        public override bool MouseDragged(MouseEventArgs e, CanvasObject canvasObject)
        {
            return this.MouseDragged(e, canvasObject.TheCanvas);
        }
        /// <summary>
        /// Ends any session: it clears the selection, restores the cursor, clears the session flag
        /// and makes oldTool current again. It then activates the haptic button if the bond chooser
        /// is set to ALL, and otherwise the Markush button, including when no chooser is found.
        /// </summary>
        public void FinishAction()
        {
            selection.Clear();
            RestoreCursor();
            _duringSession = false;
            BondChooserTool bondchooser = Editor.GetTool(typeof(BondChooserTool)) as BondChooserTool;
            //1 : Markush bond button clicked, 2 : Haptic bond button clicked
            Bond.MultiEndPointsEnum currentSelected = bondchooser != null ? bondchooser.MultiEndPoints : Bond.MultiEndPointsEnum.Empty;
            if (oldTool != null)
            {
                GenericEditor.GenericTool = oldTool;
                EditorModule mod = GenericEditor as EditorModule;
                if (mod != null && mod.BondToolStrip != null && mod.BondToolStrip.Items != null)
                {
                    if (currentSelected == Bond.MultiEndPointsEnum.ALL)
                    {
                        if (mod.BondToolStrip.HapticBondButton != null)
                            mod.BondToolStrip.HapticBondButton.PerformActivate();
                    }
                    else
                    {
                        if (mod.BondToolStrip.MarkushBondButton != null)
                            mod.BondToolStrip.MarkushBondButton.PerformActivate();
                    }
                }
            }
        }
	}
}
