/*
 * Declares what an editor offers to tools and hosts: the structure as molfile text or API objects,
 * refresh calls, appending structures, undo grouping, display preferences, the periodic table and
 * a sequence-template change event.
 */
using System.Collections.ObjectModel;
using System.Windows.Forms;

using CALSARIX.Draw;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Editor.Facade;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Renderer.Preferences;

namespace CALSARIX.Draw.Interfaces
{
    public interface IEditor
    {
        void Refresh();
        void RefreshStructure();
        string MolfileString { get; set; }
        bool MoleculeHasContents { get; }
        void ReplaceMolfileString(string molfileString);
        string SelectionAsMolfileString { get; }

        Form ApplicationForm { get; }
        void AddTextToStructure(string text, object tag);
        void AddTextToStructure(string text);
        /// <summary>
        /// Both overloads return a bool; one takes molfile text and the other an IStructureHandle.
        /// </summary>
        bool AppendStructureToEditor(string molfileString);
        bool AppendStructureToEditor(IStructureHandle structure);
        /// <summary>
        /// BeginUndoBlock takes a name but EndUndoBlock takes none, and the two are declared as a
        /// pair.
        /// </summary>
        void BeginUndoBlock(string name);
        void EndUndoBlock();
        ApiObjectFactory ApiObjectFactory { get; }

        ApiStructure ApiStructure { get; }
        ReadOnlyCollection<ApiObject> ApiSelection { get; }

        DisplayPreferences Preferences { get; set; }

        PTable PeriodicTable { get; }

        event EditorModule.SequenceTemplateEventHandler SequenceTemplateChanged;
    }
}
