using System;
using System.Windows.Forms;

namespace CALSARIX.Draw.Renditor
{
    /// <summary>
    /// Empty is -1 so that Cancelled is 0 and Transferred is 1.
    /// </summary>
    public enum EditExtensionCompleteStatus
    {
        Empty = -1,
        Cancelled,
        Transferred
    }

    /// <summary>
    /// Raised when the editor returns control to the renditor.
    /// </summary>
    public delegate void EditorReturnedHandler(object sender, EditorReturnedEventArgs e);

    /// <summary>
    /// A simple interface to allow editing additions to 
    /// an ExtendableRenditor. A class that implements 
    /// WFEditor provides the ExtendableRenditor with additional
    /// editing capability, such as dragging actions and options
    /// for text editing.
    /// </summary>
    public interface IRenditorEditExtension : IDisposable
    {
        /// <summary>
        /// sets the ExtendableRenditor that this extension is
        /// temporarily controlling.
        /// </summary>
        /// <value>
        /// ExtendableRenditor which should be temporarily controlled
        /// by this extension.
        /// </value>
        ExtendableRenditor Renditor { set; }

        /// <summary>
        /// Clients attach to this event handler to hear when the 
        /// edit action is complete, such as when the Enter key
        /// is pressed in a text entry operation. This event is usually
        /// fired when StartEditing is invoked.
        /// </summary>
        event EventHandler EditComplete;

        /// <summary>
        /// Removes every handler attached to EditComplete.
        /// </summary>
        void ClearEditCompleteEvent();

        /// <summary>
        /// Clients attach to this event handler to hear when the 
        /// edit action is started.
        /// </summary>
        event EventHandler EditStarted;

        /// <summary>
        /// Structure being edited, held as molfile text.
        /// </summary>
        string Molfile { get; set; }

        /// <summary>
        /// Stays Empty until the edit is either transferred or cancelled.
        /// </summary>
        EditExtensionCompleteStatus EditCompleteStatus { get; }

        /// <summary>
        /// Invoke this method when the edit extension is complete.
        /// </summary>
        void TransferEdits();

        /// <summary>
        /// Invoke this method to start editing in the edit extension. 
        /// The renditor must assign the renditor field before
        /// starting editing.
        /// </summary>
        void StartEditor();

        /// <summary>
        /// Invoke this method to cancel editing.
        /// </summary>
        void CancelEdits();
    }
}
