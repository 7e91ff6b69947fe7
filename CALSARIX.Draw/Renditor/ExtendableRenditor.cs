using System;
using CALSARIX.Draw.Editor;

using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Renditor
{
    [Guid("711AC2FA-1C5A-4b62-BF7F-C6BFC304C932")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComSourceInterfaces(typeof(IRenditorEvents))]
    [ToolboxBitmap(typeof(DrawApp), "Renditor.ico")]
    public class ExtendableRenditor : Renditor
    {
        /// <summary>
        /// When set, this extension replaces the built-in DrawApp for editing.
        /// </summary>
        IRenditorEditExtension _editExtension;

        /// <summary>
        /// Allows associating an interface to modify functions of the <c>Renditor</c>.
        /// </summary>
        public IRenditorEditExtension EditExtension
        {
            get
            {
                return _editExtension;
            }
            set
            {
                // The old extension is unhooked and disposed before the new one is attached, so
                // one extension never serves two Renditors' events. Assigning the same instance
                // again does nothing.
                if (value != _editExtension)
                {
                    if (_editExtension != null)
                    {
                        _editExtension.ClearEditCompleteEvent();
                        _editExtension.EditStarted -= new EventHandler(EditExtensionEditStarted);
                        _editExtension.Dispose();
                        _editExtension = null;
                    }

                    _editExtension = value;

                    if (_editExtension != null)
                    {
                        // The back reference must be set before EditStarted can fire, since the
                        // handler reads from this control.
                        _editExtension.Renditor = this;
                        _editExtension.EditStarted += new System.EventHandler(EditExtensionEditStarted);
                    }
                }
            }
        }

        /// <summary>
        /// Overloaded to use the <c>EditExtension</c> when editing if one is registered.
        /// </summary>
        /// <param name="sender">Argument to pass through to base class</param>
        /// <param name="e">Argument to pass through to base class</param>
        protected override void Edit(object sender, EventArgs e)
        {
            // Calls to FireEditor and double-clicks on a Renditor with an extension never create a
            // DrawApp.
            if (_editExtension != null)
            {
                _editExtension.StartEditor();
            }
            else
            {
                base.Edit(sender, e);
            }
        }

        /// <summary>
        /// Implementation of event handler from <c>EditStarted</c> for the IRenditorEditExtension.
        /// </summary>
        /// <param name="sender">Argument to pass through to base class</param>
        /// <param name="e">Argument to pass through to base class</param>
        private void EditExtensionEditStarted(object sender, EventArgs e)
        {
            // Earlier EditComplete subscribers are cleared first, so each completed edit runs the
            // handler exactly once.
            _editExtension.ClearEditCompleteEvent();
            _editExtension.EditComplete += new EventHandler(EditExtensionEditComplete);
            // The extension starts from the current structure, and the control is hatched like the
            // built-in editor.
            _editExtension.Molfile = MolfileString;
            _showHatched = true;
            Invalidate();
        }

        /// <summary>
        /// Overridden to cancel the edits of the <c>EditExtension</c> if one is registered.
        /// </summary>
        public override void CancelEditor()
        {
            // Only the hatch is cleared here. Cursor and context menu are not changed by the
            // extension path.
            if (_editExtension != null)
            {
                _editExtension.CancelEdits();
                _showHatched = false;
            }
            else
            {
                base.CancelEditor();
            }
        }

        /// <summary>
        /// Overload of GC dispose to handle resources of the <c>EditExtension</c> if allocated.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_editExtension != null)
                {
                    _editExtension.ClearEditCompleteEvent();
                    _editExtension.Dispose();
                    _editExtension = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Implementation of handler for <c>EditComplete</c> event to do cleanup of UI for an <c>EditExtension</c>.
        /// </summary>
        /// <param name="sender">Argument to pass through to base class</param>
        /// <param name="e">Argument to pass through to base class</param>
        private void EditExtensionEditComplete(object sender, EventArgs e)
        {
            // RecordEdits comes before FireEditorReturned, so EditorReturned handlers already see
            // the new structure. The validated flag is always false here.
            _showHatched = false;
            RecordEdits();
            FireEditorReturned(false);
            DrawDone();
            Invalidate();
        }

        /// <summary>
        /// Handles updating the <c>Molecule</c> from a successful edit of an <c>EditExtension</c>.
        /// <seealso cref="ExtendableRenditor"/>
        /// <seealso cref="IRenditorEditExtension"/>
        /// </summary>
        private void RecordEdits()
        {
            // Only a Transferred status copies the molfile back and raises StructureChanged. Any
            // other status leaves the structure unchanged.
            if (_editExtension != null && _editExtension.EditCompleteStatus == EditExtensionCompleteStatus.Transferred)
            {
                MolfileString = _editExtension.Molfile;
                RenditorEvent_StructureChanged(this, new EventArgs());
            }
        }
    }
}
