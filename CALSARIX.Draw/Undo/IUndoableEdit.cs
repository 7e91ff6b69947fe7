/*
 * Contract for an edit that can be undone and redone, with a settable name and read-only undo and
 * redo labels.
 */
using System;
using System.ComponentModel;

namespace CALSARIX.Draw.Undo
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IUndoableEdit
	{
		void Undo();

		void Redo();

		void OnTop();

		String PresentationName { set; get; }

		String UndoPresentationName { get; }

		String RedoPresentationName { get; }
	}
}
