/*
 * Opens the address from the widget's "url" attribute through Process.Start when the action runs;
 * with no attribute value nothing happens.
 */
using System;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    using System.Diagnostics;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ShowUrlAction : EditorAction
    {
        private string url;
        public ShowUrlAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            url = w.GetAttributeValue("url");
        }
        public override void ActionPerformed(object sender, EventArgs e)
        {
            if (url != null)
            {
                Process.Start(url);
            }
        }
    }

}
