using System;

namespace CALSARIX.Draw.Undo
{
	/// <summary>
	/// Base of the undoable edits: a named step. The undo and redo names are the plain verbs;
	/// subclasses append what they undo.
	/// </summary>
	public abstract class AbstractUndoableEdit : IUndoableEdit
	{
		public static string UndoName = "Undo";
		public static string RedoName = "Redo";

		public virtual String PresentationName { get; set; } = String.Empty;

		public virtual String UndoPresentationName { get { return UndoName; } }

		public virtual String RedoPresentationName { get { return RedoName; } }

		public abstract void Undo();

		public abstract void Redo();

		/// <summary>Called when this edit becomes the next one to undo.</summary>
		public virtual void OnTop() { }
	}
}
