using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Editor.Gui;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Renditor;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    /// <summary>
    /// Class DoneAction
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DoneAction : EditorAction
    {
        /// <summary>
        /// Signature matches IRenditor.DrawDone so that it can be marshalled through BeginInvoke on
        /// the renditor control.
        /// </summary>
        private delegate void DrawDoneDelegate();

        /// <summary>
        /// Class ToolStripRadioButtonMenuItem
        /// </summary>
        public class ToolStripRadioButtonMenuItem : ToolStripMenuItem
        {
            private bool mouseHoverState;
            private bool mouseDownState;

            /// <summary>
            /// Initializes a new instance of the <see cref="ToolStripRadioButtonMenuItem"/> class.
            /// </summary>
            public ToolStripRadioButtonMenuItem()
            {
                // Every constructor calls Initialize, so each item toggles on click whichever base
                // constructor ran.
                Initialize();
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ToolStripRadioButtonMenuItem"/> class.
            /// </summary>
            /// <param name="text">The text.</param>
            public ToolStripRadioButtonMenuItem(string text)
                : base(text)
            {
                Initialize();
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ToolStripRadioButtonMenuItem"/> class.
            /// </summary>
            /// <param name="image">The image.</param>
            public ToolStripRadioButtonMenuItem(Image image)
                : base(image)
            {
                Initialize();
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ToolStripRadioButtonMenuItem"/> class.
            /// </summary>
            /// <param name="text">The text.</param>
            /// <param name="image">The image.</param>
            public ToolStripRadioButtonMenuItem(string text, Image image)
                : base(text, image)
            {
                Initialize();
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ToolStripRadioButtonMenuItem"/> class.
            /// </summary>
            /// <param name="text">The text.</param>
            /// <param name="image">The image.</param>
            /// <param name="onClick">The on click.</param>
            public ToolStripRadioButtonMenuItem(string text, Image image, EventHandler onClick)
                : base(text, image, onClick)
            {
                Initialize();
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ToolStripRadioButtonMenuItem"/> class.
            /// </summary>
            /// <param name="text">The text.</param>
            /// <param name="image">The image.</param>
            /// <param name="onClick">The on click.</param>
            /// <param name="name">The name.</param>
            public ToolStripRadioButtonMenuItem(string text, Image image, EventHandler onClick, string name)
                : base(text, image, onClick, name)
            {
                Initialize();
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ToolStripRadioButtonMenuItem"/> class.
            /// </summary>
            /// <param name="text">The text.</param>
            /// <param name="image">The image.</param>
            /// <param name="dropDownItems">The drop down items.</param>
            public ToolStripRadioButtonMenuItem(string text, Image image, params ToolStripItem[] dropDownItems)
                : base(text, image, dropDownItems)
            {
                Initialize();
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ToolStripRadioButtonMenuItem"/> class.
            /// </summary>
            /// <param name="text">The text.</param>
            /// <param name="image">The image.</param>
            /// <param name="onClick">The on click.</param>
            /// <param name="shortcutKeys">The shortcut keys.</param>
            public ToolStripRadioButtonMenuItem(string text, Image image, EventHandler onClick, Keys shortcutKeys)
                : base(text, image, onClick)
            {
                Initialize();
                // Set after Initialize because the base constructor chosen here takes no shortcut
                // argument.
                ShortcutKeys = shortcutKeys;
            }

            /// <summary>
            /// Initializes this instance.
            /// </summary>
            private void Initialize()
            {
                // Clicking toggles Checked, which triggers OnCheckedChanged to clear the sibling
                // item.
                CheckOnClick = true;
            }

            /// <summary>
            /// Raises the <see cref="E:CheckedChanged" /> event.
            /// </summary>
            /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
            protected override void OnCheckedChanged(EventArgs e)
            {
                // Only the item that became checked clears the others; unchecking has no effect on
                // siblings.
                base.OnCheckedChanged(e);
                if (!Checked)
                {
                    return;
                }
                // Stops after the first checked sibling is cleared, since at most one sibling is
                // checked when each check goes through here. Parent is assumed non-null when
                // Checked turns true.
                foreach (object item in Parent.Items)
                {
                    ToolStripRadioButtonMenuItem radioButtonItem = item as ToolStripRadioButtonMenuItem;
                    if (radioButtonItem != null && radioButtonItem != this)
                    {
                        if (radioButtonItem.Checked == true)
                        {
                            radioButtonItem.Checked = false;
                            break;
                        }
                    }
                }
            }

            /// <summary>
            /// Raises the <see cref="E:OnClick" /> event.
            /// </summary>
            /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
            protected override void OnClick(EventArgs e)
            {
                // Clicking an item that is already checked is swallowed, so a radio item cannot
                // uncheck itself and leave no choice selected.
                if (Checked)
                {
                    return;
                }
                base.OnClick(e);
            }

            /// <summary>
            /// Raises the <see cref="E:System.Windows.Forms.ToolStripItem.Paint"/> event.
            /// </summary>
            /// <param name="e"><see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                // Items with an image keep the image; the radio glyph is drawn only in the image
                // slot of items that have none.
                if (Image != null)
                {
                    return;
                }

                // Pressed takes priority over hot, and hot over normal. A disabled item shows only
                // checked or unchecked disabled.
                RadioButtonState state = RadioButtonState.UncheckedNormal;
                if (Enabled)
                {
                    if (mouseDownState)
                    {
                        if (Checked)
                        {
                            state = RadioButtonState.CheckedPressed;
                        }
                        else
                        {
                            state = RadioButtonState.UncheckedPressed;
                        }
                    }
                    else if (mouseHoverState)
                    {
                        if (Checked)
                        {
                            state = RadioButtonState.CheckedHot;
                        }
                        else
                        {
                            state = RadioButtonState.UncheckedHot;
                        }
                    }
                    else
                    {
                        if (Checked)
                        {
                            state = RadioButtonState.CheckedNormal;
                        }
                    }
                }
                else
                {
                    if (Checked)
                    {
                        state = RadioButtonState.CheckedDisabled;
                    }
                    else
                    {
                        state = RadioButtonState.UncheckedDisabled;
                    }
                }

                // Centres the glyph vertically. For example, a content height of 22 and a glyph of
                // 13 gives (22 - 13) / 2 = 4.
                int offsetY = (ContentRectangle.Height - RadioButtonRenderer.GetGlyphSize(e.Graphics, state).Height) / 2;
                Point point = new Point(ContentRectangle.Location.X + 4, ContentRectangle.Location.Y + offsetY);
                // A partly transparent checked glyph would show the menu highlight through it, so
                // a control-coloured ellipse one pixel smaller is painted first as a backdrop.
                if (Checked && RadioButtonRenderer.IsBackgroundPartiallyTransparent(state))
                {
                    Size cbSize = RadioButtonRenderer.GetGlyphSize(e.Graphics, state);
                    cbSize.Height--;
                    cbSize.Width--;
                    Rectangle glyphRectangle = new Rectangle(point, cbSize);
                    e.Graphics.FillEllipse(SystemBrushes.Control, glyphRectangle);
                }
                RadioButtonRenderer.DrawRadioButton(e.Graphics, point, state);
            }

            /// <summary>
            /// Raises the <see cref="E:MouseEnter" /> event.
            /// </summary>
            /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
            protected override void OnMouseEnter(EventArgs e)
            {
                mouseHoverState = true;
                // Invalidates so the hot glyph shows. Leave and up do not invalidate; the base
                // item repaints on those.
                Invalidate();
                base.OnMouseEnter(e);
            }

            /// <summary>
            /// Raises the <see cref="E:MouseLeave" /> event.
            /// </summary>
            /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
            protected override void OnMouseLeave(EventArgs e)
            {
                mouseHoverState = false;
                base.OnMouseLeave(e);
            }

            /// <summary>
            /// Raises the <see cref="E:MouseDown" /> event.
            /// </summary>
            /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
            protected override void OnMouseDown(MouseEventArgs e)
            {
                mouseDownState = true;
                Invalidate();
                base.OnMouseDown(e);
            }

            /// <summary>
            /// Raises the <see cref="E:MouseUp" /> event.
            /// </summary>
            /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
            protected override void OnMouseUp(MouseEventArgs e)
            {
                mouseDownState = false;
                base.OnMouseUp(e);
            }

            /// <summary>
            /// Gets or sets a value indicating whether this <see cref="ToolStripRadioButtonMenuItem" /> is enabled.
            /// </summary>
            /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
            public override bool Enabled
            {
                get
                {
                    ToolStripMenuItem ownerMenuItem = OwnerItem as ToolStripMenuItem;
                    // When the owning menu item toggles on click, this item is enabled only while
                    // the owner is checked. The check is skipped in the designer.
                    if (!DesignMode && ownerMenuItem != null && ownerMenuItem.CheckOnClick)
                    {
                        return base.Enabled && ownerMenuItem.Checked;
                    }
                    return base.Enabled;
                }
                set
                {
                    base.Enabled = value;
                }
            }

            /// <summary>
            /// Raises the <see cref="E:OwnerChanged" /> event.
            /// </summary>
            /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
            protected override void OnOwnerChanged(EventArgs e)
            {
                ToolStripMenuItem ownerMenuItem = OwnerItem as ToolStripMenuItem;
                if (ownerMenuItem != null && ownerMenuItem.CheckOnClick)
                {
                    // Repaints when the owner's check state changes, because Enabled depends on
                    // it.
                    ownerMenuItem.CheckedChanged += OwnerMenuItem_CheckedChanged;
                }
                base.OnOwnerChanged(e);
            }

            /// <summary>
            /// Handles the CheckedChanged event of the OwnerMenuItem control.
            /// </summary>
            /// <param name="sender">The source of the event.</param>
            /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
            private void OwnerMenuItem_CheckedChanged(object sender, EventArgs e)
            {
                Invalidate();
            }
        }

        private Widget widget;
        private SelectAllAction selectAllAction;
        /// <summary>
        /// User setting key for the refit or preserve choice. It is stored as an invariant-culture
        /// bool string.
        /// </summary>
        private const string Registrykey = "Persistency.Renditor.RefitImageOnTransfer";
        private const string Tooltiptext = "Close and return structure to application\nRight-click for options";
        private const string ToolStripItemRefitText = "Update image size based on structure";
        private const string ToolStripItemPreserveText = "Preserve original image size";

        private SandBarSingleButton _button;
        private ContextMenuStrip _contextMenu;
        private readonly ToolStripRadioButtonMenuItem _refit = new ToolStripRadioButtonMenuItem(ToolStripItemRefitText);
        private readonly ToolStripRadioButtonMenuItem _preserve = new ToolStripRadioButtonMenuItem(ToolStripItemPreserveText);

        /// <summary>
        /// Initializes a new instance of the <see cref="DoneAction" /> class.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="w">The Widget.</param>
        public DoneAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            widget = w;
        }

        private bool RefitImageOnTransfer
        {
            get
            {
                // A missing or empty setting defaults to refitting the image to the structure.
                string key = DrawUtil.GetUserKey(Registrykey);
                if (key == null || key == string.Empty)
                {
                    return true;
                }
                return DrawUtil.StringToBoolean(key);
            }
            set
            {
                DrawUtil.SetUserKey(Registrykey, value.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Inits the specified c.
        /// </summary>
        /// <param name="c">The c.</param>
        public override void Init(Component c)
        {
            Component = c;
            // The context menu is set up only when the component is a SandBar button; otherwise
            // _button stays null.
            _button = c as SandBarSingleButton;
            if (_button != null)
            {
                _button.ToolTipText = Tooltiptext;
                // Finishing has nothing to return to in standalone mode, so the button is disabled
                // there.
                _button.Enabled = !Editor.Integrator.IsStandalone;
                // Configure context menu for whole toolbar
                _contextMenu = new ContextMenuStrip();
                _contextMenu.Opening += _contextMenu_Opening;
                _contextMenu.ItemClicked += contextMenu_ItemClicked;
                _contextMenu.Items.Add(_refit);
                _contextMenu.Items.Add(_preserve);

                ResizableToolbar resizableToolbar = null;
                if (widget != null)
                {
                    if (Widget.GetParentWidget(widget) != null)
                    {
                        // The menu is attached to the enclosing toolbar, since the button itself
                        // has no context menu, so it opens for a right-click anywhere on that
                        // toolbar.
                        resizableToolbar = Widget.GetParentWidget(widget).Component as ResizableToolbar;
                    }
                }
                if (resizableToolbar != null)
                {
                    resizableToolbar.ContextMenuStrip = _contextMenu;
                }
            }
        }

        /// <summary>
        /// Handles the Opening event of the _contextMenu control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        private void _contextMenu_Opening(object sender, CancelEventArgs e)
        {
            // Shows the menu only when the cursor is over this enabled button. Elsewhere on the
            // toolbar the opening is cancelled. The radio items are refreshed from the stored
            // setting each time.
            if (_button.ToolBar is ResizableToolbar == true)
            {
                Point p = Control.MousePosition;
                p = _button.ToolBar.PointToClient(p);
                if (_button.ToolBar.GetItemAt(p) == _button && _button.Enabled)
                {
                    _refit.Checked = RefitImageOnTransfer;
                    _preserve.Checked = !RefitImageOnTransfer;
                    return;
                }
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Handles the ItemClicked event of the contextMenu control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.ToolStripItemClickedEventArgs"/> instance containing the event data.</param>
        private void contextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == _refit)
            {
                RefitImageOnTransfer = true;
                return;
            }
            if (e.ClickedItem == _preserve)
            {
                RefitImageOnTransfer = false;
            }
        }

        /// <summary>
        /// Occurs when [done event].
        /// </summary>
        public event CancelEventHandler DoneEvent;

        /// <summary>
        /// Reports whether a host has subscribed to DoneEvent.
        /// </summary>
        internal bool HasDoneListeners()
        {
            return DoneEvent != null;
        }

        /// <summary>
        /// Called when the action is activated.
        /// </summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Event arguments</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public override void ActionPerformed(object sender, EventArgs e)
        {
            // The cursor is saved so the finally block restores it on every exit path.
            Cursor cursor = Editor.EditorCursor;
            CancelEventArgs ce =null;
            try
            {
                ce = new CancelEventArgs();
                // Listeners run first and may set Cancel. Later steps only proceed when Cancel is
                // still false.
                FireActionPerformedEvent(sender, ce);
                if (Editor.SequenceEditTab != null)
                {
                    // If the sequence tab refuses to close, the whole finish is aborted.
                    if (!Editor.SequenceEditTab.Close())
                    {
                        ce.Cancel = true;
                        return;
                    }
                }

                Editor.EditorCursor = Cursors.WaitCursor;                
                
                // Reset any normally unrendered ChemGraphics (such as dataset value indicators)
                Editor.DrawingPanel.RendererCanvas.UpdateCachedData_All();

                // First remove all leftover editing abbreviations.                
                ExpandContractAbbreviationTool ecTool = (ExpandContractAbbreviationTool) Editor.GetTool(typeof (ExpandContractAbbreviationTool));
                if (ecTool != null)
                {
                    // Abbreviations and ghost texts are cleaned up before the copy so they do not
                    // reach the host.
                    ecTool.CheckAbbreviationsAreValid(Editor.Molecule);
                }
                Editor.Molecule.DeleteGhostTexts();

                // prepare the molecule
                Molecule mol = Editor.Molecule.Copy;

                DrawApp appDrawApp = Editor.Integrator as DrawApp;
                // Property edits count as a change even with an empty undo history. The flag is
                // reset so the next finish starts clean.
                bool noChanges = NothingChanged();                

                if (Editor.HasPropertiesChanged)
                {
                    noChanges = false;
                    Editor.HasPropertiesChanged = false;
                }

                // When the host is PowerPoint, a transfer is always forced, even without changes.
                if (noChanges && appDrawApp != null)
                {
                    IDrawInstanceHook hook = (Editor.Integrator as DrawApp).OleHook;
                    if (hook != null)
                    {
                        if (hook.CalledFromPowerpoint())
                        {
                            noChanges = false;
                        }
                    }
                }

                if (noChanges)
                {
                    // Close without transfer to avoid OLE object to be embedded,
                    // if nothing changed.
                    EditorModule editorModule = appDrawApp.EditorModule;
                    if (editorModule != null)
                    {
                        editorModule.firstactivation = true;
                    }
                    // Cancel tells callers that no structure was returned.
                    ce.Cancel = true;

                    if (appDrawApp.OleHook != null || appDrawApp.Renditor != null)
                    {
                        // For an OLE based object: Don't close editor form, just move it away.
                        appDrawApp.CancelEditing(ce);
                    }
                    else
                    {
                        appDrawApp.isValidated = true;
                        appDrawApp.Close();
                    }
                    return;
                }

                if ((Editor.Integrator as DrawApp).OleHook != null)
                {
                    if (ce.Cancel == false)
                    {
                        // Skipped when the DrawApp itself triggered the finish. If saving the
                        // configuration fails, the finish is aborted.
                        if (!(sender is DrawApp) && !(Editor.Integrator as DrawApp).SaveConfiguration())
                        {
                            Editor.EditorCursor = cursor;
                            return;
                        }
                        try
                        {
                            // Render molecule to unmanaged wmf via DataVisualizer
                            Size osize = Editor.OldOleSize;
                            // The stored OLE size is consumed once and then reset.
                            Editor.OldOleSize = Size.Empty;
                            // With no stored size, or with the refit option on, the size is taken
                            // from selecting everything. Otherwise the original image size is
                            // kept.
                            if (osize == Size.Empty || RefitImageOnTransfer)
                            {
                                // Select all
                                if (selectAllAction == null)
                                {
                                    selectAllAction = Editor.GetAction(typeof(SelectAllAction), true) as SelectAllAction;
                                }
                                if (selectAllAction != null)
                                {
                                    selectAllAction.ActionPerformed(this, e);
                                }
                                osize = Editor.GetSelectionSize(Editor.Selection);
                            }
                            ClipboardHelper helper = new ClipboardHelper();
                            // Hook method will determine, whether calsarixDrawObject should be used or not
                            object[] clipboardData = helper.PrepareClipboardData(mol, osize, Editor);

                            // Send this stream to the OLE server
                            if ((Editor.Integrator as DrawApp).OleHook != null)
                            {
                                if ((Editor.Integrator as DrawApp).OleHook.OnEditingFinished(clipboardData) == false)
                                {
                                    MessageBox.Show("Unable to Update clipboard because the CALSARIXDrawObject component is missing.");
                                }
                                //Out of the box implementation
                                else
                                {
                                    (Editor.Integrator as DrawApp).InsertCALSARIXDrawOLEObject((byte[])clipboardData[0]);
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            // Transfer errors are written to the console, and the editor stays
                            // open so the structure is kept.
                            Console.WriteLine("exception caught on transfer to HotLink target: " + exc.Message);
                            Log.Error(exc, "Unable to transfer structure to application");
                            MessageBox.Show("Unable to return the structure to the application.");
                            ce.Cancel = true;
                        }
                    }

                    // perform liquidate to keep hook object in memory
                    if (!ce.Cancel)
                    {
                        // Per the original comment, this liquidation keeps the hook object in
                        // memory; the form is hidden rather than closed.
                        appDrawApp.LiquidateHook();
                        EditorModule editorModule = appDrawApp.EditorModule;
                        if (editorModule != null)
                        {
                            editorModule.firstactivation = true;
                            editorModule.SaveWindowsLocations();
                        }

                        appDrawApp.DoCleaning();
                        appDrawApp.Hide();
                        appDrawApp.CloseBackgroundDrawInstance();
                    }
                }
                else
                {
                    // Renditor handling
                    IRenditor ren = Editor.Integrator.Renditor;
                    Renditor.Renditor ren2 = ren as Renditor.Renditor;
                    if (ce.Cancel == false)
                    {
                        // Hosts that are not OLE may cancel here before the molecule is handed
                        // over.
                        if (DoneEvent != null)
                        {
                            DoneEvent.Invoke(sender, ce);
                        }
                    }
                    // set molecule
                    //
                    if (ce.Cancel == false)
                    {
                        if (!(sender is DrawApp) && !(Editor.Integrator as DrawApp).SaveConfiguration())
                        {
                            Editor.Cursor = cursor;
                            return;
                        }
                        // The renditor receives the copy made before the cleanup, not the live
                        // editor molecule.
                        ren.RenditorMolecule = mol;
                        try
                        {
                            ren.RestorePreferences();
                        }
                        catch (Exception exc)
                        {
                            Log.Error(exc, "Unable to set preferences");
                        }
                        EditorModule editorModule = appDrawApp.EditorModule;
                        if (editorModule != null)
                        {
                            editorModule.firstactivation = true;
                            editorModule.SaveWindowsLocations();
                        }

                        appDrawApp.Hide();
                    appDrawApp.CloseBackgroundDrawInstance();
                     if (ren2 != null)
                        {
                            // The return is signalled before the renderer and the undo history are
                            // reset.
                            ren2.FireEditorReturned(true);
                        }

                        Editor.Renderer.Reset();
                        // Undo history is dropped so the next editing session starts with no
                        // changes.
                        Editor.UndoManager.DiscardAllEdits();
                        appDrawApp.DialogResult = DialogResult.OK; // ends ShowDialog (an editor opened from a modal dialog); under Mono, Hide() alone leaves the owner disabled
                        GC.Collect();
                        // draw method on renditor control
                        if (ren2 != null)
                        {
                            // DrawDone is queued on the renditor control's thread, so it runs
                            // after this handler returns.
                            ren2.BeginInvoke(new DrawDoneDelegate(ren.DrawDone));
                        }
                    }
                }
                return;
            }
            catch (Exception exc)
            {
                // Any failure is logged and swallowed, so the finish never throws to the caller.
                Log.Error(exc, "Exception in Done Action");
                return;
            }
            finally
            {
                Editor.EditorCursor = cursor;
            }
        }

        /// <summary>
        /// Nothings the changed.
        /// </summary>
        /// <returns><c>true</c> if nothing changed, <c>false</c> otherwise.</returns>
        public bool NothingChanged()
        {
            // "Nothing changed" means embedded mode with no real file name (none, or one starting
            // with "Unnamed") and an empty undo stack.
            return !Editor.Integrator.IsStandalone &&
                   (Editor.FileName == null ||
                   Editor.FileName.Filename.StartsWith("Unnamed")) &&                   
                   !Editor.UndoManager.CanUndo;
        }
    }
}
