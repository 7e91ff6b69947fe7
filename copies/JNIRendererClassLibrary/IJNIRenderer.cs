using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Renderer;


namespace JNIRendererClassLibrary
{
    /// <summary>
    /// Dispatch-only interface, usable as an event source for late-bound clients; the Guid must
    /// stay fixed once clients are registered against it.
    /// </summary>
    [Guid("2D4CD168-3894-4ba1-8E1A-07FE8092E27B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DJNIRenderer
    {
        /// <summary>
        /// This happens when any object gets added, deleted, or changes it's connection point.
        /// Structure changed will likely be followed by a call to <code>GetContents()</code>.
        /// </summary>
        void StructureChanged();
    }

    /// <summary>
    /// Not exposed to COM; it matches the StructureChanged signature on DJNIRenderer.
    /// </summary>
    [ComVisible(false)]
    public delegate void StructChanged();

    /// <summary>
    ///     Interface provide COM access to <see cref="JNIRenderer"/>
    /// </summary>
    [ComVisible(true),
     Guid("ED88979F-921A-4c8b-9BF1-F26EBA9536DE"),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IJNIRenderer
    {
        /// <summary>
        /// Sets the contents to be rendered. <code>theHint</code> identifies the format of <code>theContents</code>.
        /// </summary>
        /// <param name="theContents">the values to render, an array of bytes</param>
        /// <param name="theHint">the desired result format</param>
        bool SetStructureContents(Byte[] theContents, string theHint);
        /// <summary>
        /// Asks the Renderer to retrieve the structure contents.<code>format</code> is really the "hint" mentioned elsewhere.
        /// Under ChimeServices, this is a classname, `classname@system`.  The result type is determined by that hint.
        /// </summary>
        /// <param name="format">the desired format</param>
        /// <returns>the return of SMART:GETCONTENTS in binary format (e.g. if requesting PDB it would be a byte array of the PDB)</returns>
        Byte[] GetStructureContents(String format);
        /// <summary>
        /// Sets or gets the value of the rendered height
        /// </summary>
        int Height
        {
            // In a dual interface the vtable order follows the declaration order, so members here
            // must not be reordered or inserted once clients are compiled against it.
            set;
            get;
        }
        /// <summary>
        /// Sets the value of the rendered width
        /// </summary>
        int Width
        {
            get;
            set;
        }
        /// <summary>
        /// Sets a plain text XML configuration/preferences
        /// </summary>
        byte[] ConfigurationXML
        {
            // Write-only property; COM clients get no getter for it.
            set;
        }
        /// <summary>
        /// <code>Not used in embedded renderer</code>
        /// Sets configuration / preference ("hidden state") values via XML.  The SMART interpretation is the
        /// proposed (strange) standard. See the dictionary (types.dic) for allowable settings.
        /// WARNING: Types.dic must be loaded before this notification is sent. To assure that:
        /// 
        /// For a (direct native pointer) connection via C# client:
        /// Render = new JNIRenderer() instantiates the Chime V5 Render engine.
        /// ((IJNIRender)Render).GetStructureContents(DictionaryFile) loads all of Chime V5 dictionaries.
        /// 
        /// RenderServices does not use Type.dic, it uses service.ontology at registration, so we can't loaded it prior to sending
        /// preference values, so we do them in this sequence.
        /// 
        /// likely other clients, e.g. ChiSite, will require similar treatment.
        /// </summary>
        /// <param name="value">the XML</param>
        /// <returns>true if successfully set, false otherwise</returns>
        bool SetPreferences (Byte[] value);
        /// <summary>
        /// Causes the Renderer to paste the clipboard
        /// </summary>
        /// <returns>false if paste was not successful (no clipboard present etc)</returns>
        bool PasteFromClipboard();
        /// <summary>
        /// Interrogates the Renderer to see if paste is possible
        /// </summary>
        /// <returns>true if paste is possible; false otherwise (no clipboard present etc) </returns>
        bool CanPasteFromClipboard();
        /// <summary>
        /// Copies the view to the clipboard
        /// </summary>
        bool CopyToClipboard();
        /// <summary>
        /// cleans up unmanaged (GDI) resources
        /// </summary>
        void DrawFree();
    }
}
