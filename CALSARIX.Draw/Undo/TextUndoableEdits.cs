/*
 * Undo entries for text boxes. The active entry finds the box's rich-edit control on each call and
 * passes undo and redo to that control's own history. A stored entry keeps the control state
 * before and after a change and writes one of them back. Both ask the renderer to validate the
 * text object before fetching its control.
 */
using System;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Rendering.WindowLessRichEdit;

namespace CALSARIX.Draw.Undo
{
    /// <summary>
    /// The text box being typed in: its steps live in the text control's own undo history until
    /// DrawUndoManager2.FlushActiveTextEdit turns them into TextUndoableEdit_Stored edits.
    /// </summary>
    public class TextUndoableEdit_Active : AbstractUndoableEdit
    {
        public GraphicsSkText sktext;
        public MoleculeRenderer mr;

        public TextUndoableEdit_Active(GraphicsSkText text, MoleculeRenderer renderer)
        {
            sktext = text;
            mr = renderer;
        }

        /// <summary>
        /// The control is looked up again on each use. It is null when either reference is missing
        /// or the renderer returns no control, and every caller then reports false or does nothing.
        /// </summary>
        private CTxtWinHostF Control
        {
            get
            {
                if (mr == null || sktext == null) return null;
                mr.ValidateFoundationObject(sktext);
                return mr.GetRichEditForText(sktext);
            }
        }

        /// <summary>
        /// This is false once the control's history is empty or the control cannot be found.
        /// </summary>
        public bool CanUndo() { CTxtWinHostF c = Control; return c != null && c.CanUndo(); }

        public bool CanRedo() { CTxtWinHostF c = Control; return c != null && c.CanRedo(); }

        public override void Undo() { CTxtWinHostF c = Control; if (c != null) c.Undo(); }

        public override void Redo() { CTxtWinHostF c = Control; if (c != null) c.Redo(); }
    }

    /// <summary>One recorded change of a text box: its control state before and after.</summary>
    public class TextUndoableEdit_Stored : AbstractUndoableEdit
    {
        /// <summary>
        /// This is the default label. PresentationName reads and writes this same field.
        /// </summary>
        public string presentation_name = "modifying text";
        private readonly GraphicsSkText sktext;
        private readonly MoleculeRenderer mr;
        private readonly TextControlState before, after;

        public TextUndoableEdit_Stored(GraphicsSkText text, MoleculeRenderer renderer, TextControlState before, TextControlState after, UndoManager manager)
        {
            sktext = text;
            mr = renderer;
            // A new TextControlState is built from each argument rather than keeping the caller's
            // objects.
            this.before = new TextControlState(before);
            this.after = new TextControlState(after);
        }

        public override string PresentationName { get { return presentation_name; } set { presentation_name = value; } }

        /// <summary>
        /// Unlike DrawCompoundEdit, the name is always appended, even when it is empty.
        /// </summary>
        public override string UndoPresentationName { get { return UndoName + " " + presentation_name; } }

        public override string RedoPresentationName { get { return RedoName + " " + presentation_name; } }

        private void Apply(TextControlState state)
        {
            // mr is used here without the null check the active entry's lookup makes. If no
            // control comes back, the state is not applied.
            mr.ValidateFoundationObject(sktext);
            CTxtWinHostF c = mr.GetRichEditForText(sktext);
            if (c != null) state.SetTo(c);
        }

        public override void Undo() { Apply(before); }

        public override void Redo() { Apply(after); }
    }

    /// <summary>The block that adds a text box, undone and redone as one step.</summary>
    public class TextAddCompountEdit : DrawCompoundEdit
    {
        public TextAddCompountEdit(string name, GraphicsSkText text, Canvas canvas, UndoManager manager) : base(name) { }
    }

    /// <summary>A resize of a text box (undo applies the inverse ratios about the same origin).</summary>
    public class TextResize : AbstractUndoableEdit
    {
        private readonly GraphicsSkText text;
        private readonly double originx, originy, ratiox, ratioy;

        public TextResize(GraphicsSkText text, double originx, double originy, double ratiox, double ratioy)
        {
            this.text = text;
            this.originx = originx; this.originy = originy; this.ratiox = ratiox; this.ratioy = ratioy;
            // This fixed label is the only name the edit gets.
            PresentationName = "resize text";
        }

        /// <summary>
        /// For a resize by 1.5 and 2 about (10,20), undo resizes by 1/1.5 and 0.5 about (10,20).
        /// </summary>
        public override void Undo() { text.Resize(originx, originy, 1.0 / ratiox, 1.0 / ratioy); }

        public override void Redo() { text.Resize(originx, originy, ratiox, ratioy); }
    }
}
