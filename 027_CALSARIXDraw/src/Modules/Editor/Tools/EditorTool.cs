using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class EditorTool : GenericEditorTool
	{
	    protected EditorTool(GenericEditorModule ed, Node n) : base(ed, n)
		{
		}
	    /// <summary>
	    /// Narrows the generic editor to EditorModule and yields null if it is another kind.
	    /// </summary>
	    public virtual EditorModule Editor
	    {
	        get { return GenericEditor as EditorModule; }
	        set { GenericEditor = value; }
	    }
        /// <summary>
        /// Fetched anew on every read rather than cached.
        /// </summary>
        protected Hashtable selectedObjectsHash {get {return Editor.GetSelectedObjectsHash();}}
    }
}
