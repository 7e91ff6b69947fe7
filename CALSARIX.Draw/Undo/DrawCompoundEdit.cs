/*
 * Keeps the edits passed to AddEdit in the order the changes happened and plays them back as a
 * single step. Undo runs backwards so each change is reversed before the ones made earlier, and
 * Redo runs forwards.
 */
using System;
using System.Collections.Generic;

namespace CALSARIX.Draw.Undo
{
	/// <summary>
	/// A block of edits undone and redone as one step: undone last-first, redone first-last.
	/// </summary>
	public class DrawCompoundEdit : AbstractUndoableEdit
	{
		public List<IUndoableEdit> Edits = new List<IUndoableEdit>();

		public DrawCompoundEdit(String name)
		{
			PresentationName = name;
		}

		public virtual void AddEdit(IUndoableEdit edit)
		{
			Edits.Add(edit);
		}

		public override void Undo()
		{
			for (int i = Edits.Count - 1; i >= 0; i--)
				Edits[i].Undo();
		}

		public override void Redo()
		{
			foreach (IUndoableEdit edit in Edits)
				edit.Redo();
		}

		public override String UndoPresentationName
		{
			// With no name the label is just UndoName; otherwise the name follows it after a
			// space.
			get { return String.IsNullOrEmpty(PresentationName) ? UndoName : UndoName + " " + PresentationName; }
		}

		public override String RedoPresentationName
		{
			get { return String.IsNullOrEmpty(PresentationName) ? RedoName : RedoName + " " + PresentationName; }
		}
	}
}
