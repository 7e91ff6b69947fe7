/*
 * Keeps the drawing's undo history on top of UndoManager, with one open "active" edit held in
 * m_pActiveEdit. That edit is either a text session or a compound block. The Fire* methods record
 * node changes, such as property sets, child changes and transforms, as DrawUndoableEdit entries.
 * Each entry goes into the open DrawCompoundEdit, and only while Running is true. EndUndoBlock
 * commits that compound to the history. A text session is turned into history entries by replaying
 * the rich-edit control's own undo stack when the session is flushed. StateChanged listeners are
 * notified after undo, redo, block end and discard.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Rendering.WindowLessRichEdit;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Undo
{
	/// <summary>
	/// Hidden from editor browsing. Also acts as an IUndoableEditListener.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DrawUndoManager2 : UndoManager, IUndoableEditListener
	{
		private bool running;
		/// <summary>
		/// Holds the open text session or compound block, or null. Beginning a new one replaces the
		/// old one, so flush or end the current one first.
		/// </summary>
		public IUndoableEdit m_pActiveEdit;
		private String UndoBlockName;
		/// <summary>
		/// An open text session that can still undo makes this true even if the main history is
		/// empty.
		/// </summary>
		public override bool CanUndo
		{
			get
			{
				TextUndoableEdit_Active pActiveEdit = m_pActiveEdit as TextUndoableEdit_Active;
				if (pActiveEdit != null)
					if (pActiveEdit.CanUndo())
						return true;

				return base.CanUndo;
			}
		}

		public override bool CanRedo
		{
			get
			{
				TextUndoableEdit_Active pActiveEdit = m_pActiveEdit as TextUndoableEdit_Active;
				if (pActiveEdit != null)
					if (pActiveEdit.CanRedo())
						return true;

				return base.CanRedo;
			}
		}

		/// <summary>
		/// During a text session the name is fixed as the undo label followed by " modifying text".
		/// </summary>
		public override String UndoPresentationName
		{
			get
			{
				TextUndoableEdit_Active pActiveEdit = m_pActiveEdit as TextUndoableEdit_Active;
				if (pActiveEdit != null)
					if (pActiveEdit.CanUndo())
						return AbstractUndoableEdit.UndoName + " modifying text";

				return base.UndoPresentationName;
			}
		}

		public override String RedoPresentationName
		{
			get
			{
				TextUndoableEdit_Active pActiveEdit = m_pActiveEdit as TextUndoableEdit_Active;
				if (pActiveEdit != null)
					if (pActiveEdit.CanRedo())
						return AbstractUndoableEdit.RedoName + " modifying text";

				return base.RedoPresentationName;
			}
		}

		/// <summary>
		/// Turns the open text session into TextUndoableEdit_Stored history entries. It rolls the
		/// control all the way back, then walks forward again one redo at a time.
		/// </summary>
		public void FlushActiveTextEdit()
		{
			TextUndoableEdit_Active pActive = m_pActiveEdit as TextUndoableEdit_Active;

			if (pActive == null)
				return;

			if (!pActive.CanUndo() && !pActive.CanRedo()) // nothing to do
			{
				return;
			}

			pActive.mr.ValidateFoundationObject(pActive.sktext);
			// Net step count: minus one per undo, plus one per counted redo.
			int i = 0;
			CTxtWinHostF pRichText = pActive.mr.GetRichEditForText(pActive.sktext);

			if (pRichText == null)
			{
				return;
			}

			// State0 is the text as the user left it. It is restored to the control at the end on
			// both exit paths.
			TextControlState State0 = new TextControlState(pRichText);
			// Rendering is locked so the undo and redo replay is not drawn.
			pRichText.LockUpdate();

			// undo all undoable activity
			while (pRichText.CanUndo())
			{
				pRichText.Undo();
				i--;
			}

			TextControlState CurrState = new TextControlState(pRichText);
			TextControlState NextState = null;
			bool Skipped = false;

			// A redo that leaves the state unchanged ends the walk early.
			while (pRichText.CanRedo())
			{
				pRichText.Redo();
				NextState = new TextControlState(pRichText);
				if (CurrState.EqualTo(NextState)) // must be the second consecutive redud
					break;

				// Stored edits are added on the 1st, 3rd, 5th and later odd redo steps. CurrState
				// still moves forward on every step.
				if (!Skipped) // skip the first redundant time in the loop
				{
					AddEdit(new TextUndoableEdit_Stored(pActive.sktext, pActive.mr, CurrState, NextState, this));
					Skipped = true;
				}
				else
					Skipped = false;

				CurrState = new TextControlState(NextState);
				i++;

			}

			// When more steps were undone than counted on the way forward, the history index is
			// left unchanged.
			if (i < 0)
			{
				pRichText.UnlockUpdate();
				m_pActiveEdit = null;
				State0.SetTo(pRichText);
				return;
			}

			// Otherwise the index is moved back by the surplus. Example: 2 undos and 3 counted
			// redos give i = 1, so IndexOfNextAdd drops by 1.
			IndexOfNextAdd -= i;
			pRichText.UnlockUpdate();
			State0.SetTo(pRichText);
			m_pActiveEdit = null;
		}

		/// <summary>
		/// Writes the control's current state back onto itself, without recording anything or
		/// ending the session.
		/// </summary>
		public void FlushActiveTextEdit_Quiet()
		{

			TextUndoableEdit_Active pActive = m_pActiveEdit as TextUndoableEdit_Active;

			if (pActive == null)
				return;

			if (!pActive.CanUndo() && !pActive.CanRedo()) // nothing to do
			{
				return;
			}

			pActive.mr.ValidateFoundationObject(pActive.sktext);
			CTxtWinHostF pRichText = pActive.mr.GetRichEditForText(pActive.sktext);

			if (pRichText == null)
				return;

			TextControlState FinalState = new TextControlState(pRichText);
			FinalState.SetTo(pRichText); // setting a control to its existing state makes it dirty (if not already),
										 // so when flushed text showss up as modified (red)
		}

		/// <summary>
		/// Any open text session is flushed into history first, so this undo steps back over it
		/// like any other entry.
		/// </summary>
		public override void Undo()
		{
			if (m_pActiveEdit is TextUndoableEdit_Active)
				FlushActiveTextEdit();
			m_pActiveEdit = null;
			base.Undo();
			FlushActiveTextEdit_Quiet();
			FireStateChangedListeners();
		}

		/// <summary>
		/// While a text session can still redo, redo stays inside the session and the main history
		/// is left alone.
		/// </summary>
		public override void Redo()
		{
			TextUndoableEdit_Active pActiveEdit = m_pActiveEdit as TextUndoableEdit_Active;
			if (pActiveEdit != null)
			{
				if (pActiveEdit.CanRedo())
				{
					pActiveEdit.Redo();
					FireStateChangedListeners();
					return;
				}
			}
			m_pActiveEdit = null;
			base.Redo();
			FireStateChangedListeners();

		}

		/// <summary>
		/// Starting a session does not check Running.
		/// </summary>
		public void BeginTextEditing(GraphicsSkText text, MoleculeRenderer mr)
		{
			// The previous text edit is added to the history before the new one starts.
			if (m_pActiveEdit is TextUndoableEdit_Active)
				FlushActiveTextEdit();
			m_pActiveEdit = new TextUndoableEdit_Active(text, mr);
		}

		/// <summary>
		/// Snapshot of the edit that was next to undo when the document was last marked saved.
		/// </summary>
		private IUndoableEdit EditToBeUndoneAtReset;
		public void ResetNeedsSaving()
		{
			EditToBeUndoneAtReset = EditToBeUndone();
		}
		/// <summary>
		/// Compared by reference. It returns false again whenever the history position comes back
		/// to the snapshot. After DiscardAllEdits it compares against null.
		/// </summary>
		public bool NeedsSaving
		{
			get
			{
				IUndoableEdit CurrentEdit = EditToBeUndone();
				if (EditToBeUndoneAtReset == CurrentEdit)
					return false;
				return true;
			}
		}
		public event StateChangedEventHandler StateChanged;

		/// <summary>
		/// When false, blocks cannot begin or end and every Fire* call records nothing.
		/// </summary>
		public bool Running
		{
			get
			{
				return running;
			}
			set
			{
				running = value;
			}
		}

		/// <summary>
		/// An already open compound is replaced rather than committed, and its recorded edits are
		/// not added to the history.
		/// </summary>
		public void BeginUndoBlock(String blockname, DrawCompoundEdit block)
		{
			if (!Running)
				return;
			if (m_pActiveEdit is TextUndoableEdit_Active)
				FlushActiveTextEdit();
			UndoBlockName = blockname;
			m_pActiveEdit = block;
			return;
		}

		public void BeginUndoBlock(String blockname)
		{
			BeginUndoBlock(blockname, new DrawCompoundEdit(blockname));
		}

		/// <summary>
		/// A null name keeps the name given when the block began. The block is closed and listeners
		/// are notified even when nothing is added.
		/// </summary>
		public void EndUndoBlock(String s)
		{
			if (!Running)
				return;
			DrawCompoundEdit pActiveEdit = m_pActiveEdit as DrawCompoundEdit;
			if (pActiveEdit == null)
				return;
			if (s != null) // use given name if it exists
				pActiveEdit.PresentationName = s;
			if (pActiveEdit.Edits.Count > 0) // to avoid adding empty compounds
				AddEdit(pActiveEdit);
			m_pActiveEdit = null;
			FireStateChangedListeners();
		}

		/// <summary>
		/// Reopens the most recent history entry so further events join it. This does not check
		/// Running. If that entry is not a DrawCompoundEdit, AddEditToActiveEdit will ignore later
		/// events.
		/// </summary>
		public void ReOpenLastUndoBlock(String s)
		{
			if (IndexOfNextAdd > 0)
			{
				m_pActiveEdit = EditToBeUndone();
				// The history index steps back, so the entry is added again when the block ends
				// rather than duplicated.
				IndexOfNextAdd--;
				if (IndexOfNextAdd > 0)
					Edits[IndexOfNextAdd - 1].OnTop();
			}
			else
				BeginUndoBlock(s);
		}
		/// <summary>
		/// Drops the open block or session without adding anything to the history.
		/// </summary>
		public void AbortUndoBlock()
		{
			if (!Running)
				return;
			if (m_pActiveEdit == null)
				return;
			m_pActiveEdit = null;
			return;
		}


		/// <summary>
		/// Edits are kept only while a compound block is open. During a text session or with
		/// nothing open they are discarded.
		/// </summary>
		public void AddEditToActiveEdit(IUndoableEdit edit)
		{
			DrawCompoundEdit cEdit = m_pActiveEdit as DrawCompoundEdit;
			if (cEdit == null)
				return;
			cEdit.AddEdit(edit);
		}

		/// <summary>
		/// Keeps both old and new values, so the property change can be applied in either
		/// direction.
		/// </summary>
		public void FireSetPropertyEvent(Node node, NodeProperty propName, Object oldValue, Object newValue)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.SetProperty, node);
			pNewEdit.propName = propName;
			pNewEdit.oldValue = oldValue;
			pNewEdit.newValue = newValue;
			AddEditToActiveEdit(pNewEdit);
		}

		public void FireRemovePropertyEvent(Node node, NodeProperty propName, Object oldValue)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.RemoveProperty, node);
			pNewEdit.propName = propName;
			pNewEdit.oldValue = oldValue;
			AddEditToActiveEdit(pNewEdit);
		}

		public void FireAddChildEvent(Node node, Node newChild)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.AddChild, node);
			pNewEdit.newNode = newChild;
			AddEditToActiveEdit(pNewEdit);
		}

		public void FireRemoveChildEvent(Node node, Node oldChild)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.RemoveChild, node);
			pNewEdit.oldNode = oldChild;
			AddEditToActiveEdit(pNewEdit);
		}

		public void FireAddChildOfTypeEvent (Node node, Node newChild, NodeProperty type)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.AddChildOfType, node);
			pNewEdit.newNode = newChild;
			pNewEdit.type = type;
			AddEditToActiveEdit(pNewEdit);
		}

		public void FireRemoveChildOfTypeEvent(Node node, Node oldChild, NodeProperty type)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.RemoveChildOfType, node);
			pNewEdit.oldNode = oldChild;
			pNewEdit.type = type;
			AddEditToActiveEdit(pNewEdit);
		}

		public void FireReplaceChildEvent(Node node, Node oldChild, Node newChild)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.ReplaceChild, node);
			pNewEdit.oldNode = oldChild;
			pNewEdit.newNode = newChild;
			AddEditToActiveEdit(pNewEdit);
		}

		public void FireRemoveParentEvent(Node node, Node oldParent)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.RemoveParent, node);
			pNewEdit.oldNode = oldParent;
			AddEditToActiveEdit(pNewEdit);
		}

		/// <summary>
		/// d1 to d3 carry the x, y and z offsets.
		/// </summary>
		public void FireTranslationEvent(Node node, double x, double y, double z)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.Translation, node);
			pNewEdit.d1 = x;
			pNewEdit.d2 = y;
			pNewEdit.d3 = z;
			AddEditToActiveEdit(pNewEdit);
		}

		/// <summary>
		/// d1 is the centre value and d2 is XorY.
		/// </summary>
		public void FireFlipEvent(Node node, double centerVal, double XorY)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.Flip, node);
			pNewEdit.d1 = centerVal;
			pNewEdit.d2 = XorY;
			AddEditToActiveEdit(pNewEdit);
		}

		/// <summary>
		/// Text nodes get a TextResize entry. All other nodes get a generic Resize edit with the
		/// origin in d1 and d2 and the ratios in d3 and d4.
		/// </summary>
		public void FireResizeEvent(Node onode, double originx, double originy, double ratiox, double ratioy)
		{
			Node node = onode;
			if (!Running)
				return;
			GraphicsSkText text = node as GraphicsSkText;
			if (text != null)
				AddEditToActiveEdit(new TextResize(text, originx, originy, ratiox, ratioy));
			else
			{
				DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.Resize, node);
				pNewEdit.d1 = originx;
				pNewEdit.d2 = originy;
				pNewEdit.d3 = ratiox;
				pNewEdit.d4 = ratioy;
				AddEditToActiveEdit(pNewEdit);
			}
		}

		public void FireRotateEvent(Node node, Point3d CenterOfRotation, double theta)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.Rotation, node);
			pNewEdit.point = CenterOfRotation;
			pNewEdit.d1 = theta;
			AddEditToActiveEdit(pNewEdit);
		}

		public void FireRotateXEvent(Node node, Point3d CenterOfRotation, double theta)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.RotationX, node);
			pNewEdit.point = CenterOfRotation;
			pNewEdit.d1 = theta;
			AddEditToActiveEdit(pNewEdit);
		}

		public void FireRotateYEvent(Node node, Point3d CenterOfRotation, double theta)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.RotationY, node);
			pNewEdit.point = CenterOfRotation;
			pNewEdit.d1 = theta;
			AddEditToActiveEdit(pNewEdit);
		}

		/// <summary>
		/// Records the dictionary and the element removed from it.
		/// </summary>
		public void FireRemoveFromHashEvent(Node node, IDictionary hash, Object ElementToRemove)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.RemoveFromHash, node);
			pNewEdit.hash = hash;
			pNewEdit.oldValue = ElementToRemove;
			AddEditToActiveEdit(pNewEdit);
		}

		public void FireUndoableEvent(Node node)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.Undoable, node);
			AddEditToActiveEdit(pNewEdit);
		}

		public void FireUndoableEdit(Node node, IUndoableEdit edit)
		{
			if (!Running)
				return;
			AddEditToActiveEdit(edit);
		}

		/// <summary>
		/// Adds a BeginResetCache marker to the open compound. It is meant to pair with
		/// EndResetCacheBlock on the same node.
		/// </summary>
		public void BeginResetCacheBlock(Node node)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.BeginResetCache, node);
			AddEditToActiveEdit(pNewEdit);
		}

		public void EndResetCacheBlock(Node node)
		{
			if (!Running)
				return;
			DrawUndoableEdit pNewEdit = new DrawUndoableEdit(DrawUndoableEdit.Mode.EndResetCache, node);
			AddEditToActiveEdit(pNewEdit);
		}

		public void FireStateChangedListeners()
		{
			if (StateChanged != null)
				StateChanged(this, new StateChangedEventArgs());
		}

		/// <summary>
		/// Also clears the open edit and the save snapshot, so NeedsSaving then compares against
		/// null.
		/// </summary>
		public override void DiscardAllEdits ()
		{
			base.DiscardAllEdits();
			m_pActiveEdit = null;
			EditToBeUndoneAtReset = null;
			FireStateChangedListeners();
		}
	}
}
