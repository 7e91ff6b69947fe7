using System;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// The template directory (&lt;templatedirectory&gt;): choosing the tool opens the template
    /// browser (TemplateSelector); a template picked there is placed like any template. The
    /// &lt;folder&gt; children of the XML element are the imported folders (UserFolders).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class TemplateSelectorTool : TemplateTool, IFolderKeeper
    {
        private readonly FolderArrayListCollection userFolders = new FolderArrayListCollection();
        private readonly string title;
        private TemplateSelector selector;

        public TemplateSelectorTool(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            title = w == null ? null : w.GetAttributeValue("tooltip");
            if (string.IsNullOrEmpty(title)) title = "Templates";
        }

        public FolderArrayListCollection UserFolders { get { return userFolders; } }

        public TemplateStore TemplateStore { get { return TemplateStore.GetTemplateStore(this, Editor); } }

        /// <summary>The browser of this editor window, created on first use.</summary>
        private TemplateSelector Selector
        {
            get
            {
                if (selector == null || selector.IsDisposed || selector.Handler != this)
                    selector = TemplateSelector.GetTemplateSelector(Editor.Integrator as Form, title, this, Editor, TemplateStore);
                return selector;
            }
        }

        /// <summary>Opens the browser unless it is already shown (picking in it re-selects this tool).</summary>
        public override bool Init()
        {
            if (!base.Init()) return false;
            if (selector == null || selector.IsDisposed || !selector.Visible || selector.Handler != this)
                Selector.Show(Editor.Integrator as Form);
            return true;
        }

        public bool AddUserFolder(Folder folder)
        {
            if (folder == null || userFolders.Contains(folder)) return false;
            userFolders.Add(folder);
            return true;
        }

        public void RemoveUserFolder(Folder folder)
        {
            userFolders.Remove(folder);
        }

        /// <summary>Drops a pending copy/cut in the browser.</summary>
        public void CancelCopy()
        {
            if (selector != null && !selector.IsDisposed) selector.CancelCopy();
        }

        /// <summary>Saves the molecule as a template in the personal templates folder (name null: ask).</summary>
        public bool AddUserTemplate(Molecule m, string name, bool isSketch)
        {
            return m != null && Selector.AddUserTemplate(m, name, isSketch);
        }

        #region IFolderKeeper
        public bool AddFolder(Folder folder) { return AddUserFolder(folder); }

        public void RemoveFolder(Folder folder) { RemoveUserFolder(folder); }

        /// <summary>The imported folders come from the configuration; nothing is kept beside it.</summary>
        public bool SaveFolder() { return true; }
        #endregion
    }
}
