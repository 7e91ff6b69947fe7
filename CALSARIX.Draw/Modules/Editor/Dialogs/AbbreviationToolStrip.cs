using System.Windows.Forms;
using CALSARIX.Draw.Editor.Gui;
using CALSARIX.Draw.Modules.Editor.Tools;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    /// <summary>
    /// The template toolbar of one abbreviation group (e.g. amino acids): its buttons are the
    /// group's templates, added by the template selector.
    /// </summary>
    public class AbbreviationToolStrip : ResizableTemplatesToolbar
    {
        public AbbreviationToolStrip(EditorModule editor, Widget widget, MolTypeGroup group) : base(editor)
        {
            Group = group;
            FolderGroup = group;
            if (group != null) group.Toolbar = this;
            string name = widget?.GetAttributeValue("name");
            Text = !string.IsNullOrEmpty(name) ? name : group?.Name;
            Closable = false;
            DockLine = 4;
            AddRemoveButtonsVisible = true;
            DrawActionsButton = true;
            if (editor != null) editor.ButtonSizeChangedEvent += new EditorModule.ResizeEventHandler(ResizeCallBack);
        }

        public MolTypeGroup Group { get; }
        public MolTypeGroup AbbreviationGroup => Group;

        /// <summary>Set when the saved layout does not know this toolbar, so it gets a first place.</summary>
        public bool NeedInitialLocation { get; set; }
    }

    /// <summary>A sequence toolbar (placed like the abbreviation toolbars).</summary>
    public class SequenceToolStrip : ResizableToolbar
    {
        public bool NeedInitialLocation { get; set; }
    }

    /// <summary>An empty item that keeps a short abbreviation toolbar wide enough to drop on.</summary>
    public class PanelItem : TD.SandBar.ToolbarItemBase
    {
        public PanelItem() : base(new ToolStripLabel { AutoSize = false, Width = 80 }) { }
    }
}
