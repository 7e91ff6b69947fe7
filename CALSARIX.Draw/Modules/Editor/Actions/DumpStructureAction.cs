using System;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    /// <summary>
    /// Class DumpStructureAction
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DumpStructureAction : EditorAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DumpStructureAction" /> class.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="w">The Widget.</param>
        public DumpStructureAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        /// <summary>
        /// Called when the action is activated.
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event arguments</param>
        public override void ActionPerformed(object sender, EventArgs e)
        {
            // Writes the current molecule as XML to standard output, between marker lines. The
            // editor is not changed.
            Console.Out.WriteLine("Molecule Dump");
            Console.Out.WriteLine(MoleculeIO.GenerateXML(Editor.Molecule));
            Console.Out.WriteLine("-------------------");
        }
    }
}
