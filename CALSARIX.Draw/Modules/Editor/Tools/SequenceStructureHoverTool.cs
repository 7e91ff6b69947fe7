/*
 * Hover tool for sequence editing that sends a mouse release either into the sequence tool's
 * linking step or back to the normal structure hover handling. The sequence tool given to the
 * constructor is the shared state: a release over an object asks it to attach a linker to that
 * object, while a release over empty canvas or an active cleanup cancels its pending link.
 */
using System.Collections;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    internal class SequenceStructureHoverTool : StructureHoverTool
    {
        private SequenceTool mySeqTool;

        public override NodeProperty[] HandledObjectTypes
        {
            get { return toolObjectTypes; }
        }

        public SequenceStructureHoverTool(GenericEditorTool et, Molecule sel, ArrayList objectsToTranslate, int x, int y, SequenceTool tool)
            : base(et, sel, objectsToTranslate, x, y)
        {
            mySeqTool = tool;
        }

        public override void CleanUp()
        {
            if (m_bActive) // Routine puede ser llamada cuando no hay nada activo
            {
                if (mySeqTool != null)
                {
                    mySeqTool.CancelLinking();
                }
                BasicCleanUp();
            }
        }
        public override bool MousePressed(MouseEventArgs e, Canvas d)
        {
            // Does not call the base handler; it only marks the press and drops the open undo
            // block, and always reports the event as handled.
            Pressed = true;
            GenericEditor.AbortUndoBlock();
            return true;
        }

        public override bool MouseReleased(MouseEventArgs e, CanvasObject o)
        {
            selection = null;
            ConfirmDuplicate(o.TheCanvas, false);
            // Without a sequence tool the release is reported as unhandled.
            if (mySeqTool != null)
            {
                mySeqTool.AddLinkerToStructure(o);
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
        {
            selection = null;
            bool linkerAdded = false;
            // The release counts as handled whenever a sequence tool exists; its link is cancelled
            // before the base class finishes the release.
            if (mySeqTool != null)
            {
                mySeqTool.CancelLinking();
                linkerAdded = true;
            }
            base.MouseReleased(e, canvas);
            return linkerAdded;
        }

        private static readonly NodeProperty[] toolObjectTypes = new NodeProperty[] { Sgroup.OTYPE, SequenceUnit.OTYPE };
    }
}
