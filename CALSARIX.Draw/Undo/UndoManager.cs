using System;
using System.Collections.Generic;

namespace CALSARIX.Draw.Undo
{
	/// <summary>
	/// The undo history: a list of edits and the index where the next edit goes. Edits below the
	/// index can be undone, those from it on can be redone; adding an edit drops the redoable ones.
	/// </summary>
	public class UndoManager
	{
		protected List<IUndoableEdit> Edits = new List<IUndoableEdit>();
		protected int IndexOfNextAdd;

		public virtual bool CanUndo { get { return IndexOfNextAdd > 0; } }

		public virtual bool CanRedo { get { return IndexOfNextAdd < Edits.Count; } }

		public IUndoableEdit EditToBeUndone()
		{
			return IndexOfNextAdd > 0 ? Edits[IndexOfNextAdd - 1] : null;
		}

		/// <summary>The name of the edit that would be undone next (null when there is none).</summary>
		public String ToUndoPresentationName
		{
			get { IUndoableEdit edit = EditToBeUndone(); return edit == null ? null : edit.PresentationName; }
		}

		public virtual String UndoPresentationName
		{
			get { return IndexOfNextAdd > 0 ? Edits[IndexOfNextAdd - 1].UndoPresentationName : AbstractUndoableEdit.UndoName; }
		}

		public virtual String RedoPresentationName
		{
			get { return IndexOfNextAdd < Edits.Count ? Edits[IndexOfNextAdd].RedoPresentationName : AbstractUndoableEdit.RedoName; }
		}

		public virtual bool AddEdit(IUndoableEdit edit)
		{
			if (edit == null)
				return false;
			Edits.RemoveRange(IndexOfNextAdd, Edits.Count - IndexOfNextAdd);
			Edits.Add(edit);
			IndexOfNextAdd++;
			edit.OnTop();
			return true;
		}

		public virtual void Undo()
		{
			if (IndexOfNextAdd == 0)
				return;
			Edits[--IndexOfNextAdd].Undo();
			if (IndexOfNextAdd > 0)
				Edits[IndexOfNextAdd - 1].OnTop();
		}

		public virtual void Redo()
		{
			if (IndexOfNextAdd >= Edits.Count)
				return;
			IUndoableEdit edit = Edits[IndexOfNextAdd++];
			edit.Redo();
			edit.OnTop();
		}

		public virtual void DiscardAllEdits()
		{
			Edits.Clear();
			IndexOfNextAdd = 0;
		}
	}
}
