/*
 * Connects the editor's preferences, toolbar clicks and docking panels to the rest of the editor
 * module. After preferences load, InitModulePostPreferenceLoading copies colors and molecule
 * display settings from the current renderer's preferences, sets the paper, and subscribes
 * HandlePreferencesChange so that later preference edits reapply colors, paper and grid centering
 * on every open document. Toolbar clicks are dispatched by the button's string Tag to shared
 * action objects, and InvalidateMainPanel refreshes the button states from the undo manager and
 * the selection. The sequence and templates panels share one right-docked container and one
 * sequence window with a fixed Guid, built lazily and rebuilt when disposed, which
 * ShowSequenceDockWindow later reopens by that Guid.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Editor.Gui;
using TD.SandDock;
using TD.SandBar;

namespace CALSARIX.Draw.Modules.Editor
{
    public partial class EditorModule : GenericEditorModule, IEditor,
                                                                            CALSARIX.Draw.Modules.Editor.Tools.IFolderKeeper,
                                                                            CALSARIX.Draw.Interfaces.IMoleculeRendererHolder
    {
        #region Properties Change Handling
        /// <summary>
        /// Subscribed in InitModulePostPreferenceLoading to the display preferences'
        /// PropertiesChangedEvent, so it runs after every preference change and reapplies the
        /// colors, the paper layout and the grid centering.
        /// </summary>
        public void HandlePreferencesChange(object sender, EventArgs e)
        {
            graphicsBGColor = prefs.BackColor;
            graphicsFGColor = prefs.ForeColor;
            // fill defaults to clear so they can see bg and fg behind fill
            // won't change this with preferences changed, because its not
            // in preferences dialog.
            graphicsFillStyle = ChemGraphicsObject.FillStyles.NONE;

            // The paper is reset only when a paper kind or orientation is present, and only while
            // the extend-canvas switch exists and is off; with an extended canvas the current size
            // is kept. Orientation "L" gives landscape, and any other value gives portrait.
            if (prefs.PaperKind != null || prefs.PaperOrientation != null)
            {
                if (ExtendCanvasSwitch != null && !ExtendCanvasSwitch.Checked)
                {
                    SetPaperKind(
                        DrawUtil.GetPaperSizeRawByName(prefs.PaperKind),
                        prefs.PaperOrientation == "L", prefs.PaperMargins);
                }
            }
            // Every control docked as a document is visited, not just the active one, so each open
            // drawing re-centers its grid. Each control's Tag is expected to hold a
            // ScrollableMoleculeRendererContainer whose canvas is a MoleculeRenderer.
            DockControl[] dockControls = null;
            if (SandDockManager != null)
            {
                dockControls = SandDockManager.GetDockControls(DockSituation.Document);
            }

            if (dockControls != null && dockControls.Length > 0)
            {
                foreach (DockControl doc in dockControls)
                {
                    Rendering.MoleculeRenderer renderer = 
                        (doc.Tag as ScrollableMoleculeRendererContainer).DrawingPanel.RendererCanvas as Rendering.MoleculeRenderer;
                    Rendering.CanvasGridBase grid = renderer.GridRenderer;
                    
                    // A renderer without a grid renderer is skipped.
                    if (grid != null)
                    {
                        grid.ResetCenter();
                    }
                }

            }
        }
        #endregion

        /// <summary>
        /// Must run after preferences are loaded: base and text-module initialization come first,
        /// and then the settings are read from the current drawing panel's renderer preferences and
        /// pushed onto its molecule.
        /// </summary>
        public override void InitModulePostPreferenceLoading()
        {
            base.InitModulePostPreferenceLoading();
            
            textControlModule.InitModulePostPreferenceLoading();

            CALSARIX.Draw.Renderer.Preferences.DisplayPreferences p =
                (this.DrawingPanel.RendererCanvas as Rendering.MoleculeRenderer).Preferences;

            graphicsFGColor = p.ForeColor;
            graphicsBGColor = p.BackColor;
            this.Renderer.Molecule.DisplaySinCys = p.DisplaySulfurInCysSequence;
            this.Renderer.Molecule.ConvertRingBondIntoOneToMany = p.ConvertRingBondIntoOneToMany;
            // The preferences and the molecule use separate enums, so the mode is translated: only
            // And maps to And, and every other preference value becomes Absolute.
            if (p.StereoChemistryMode == CALSARIX.Draw.Renderer.Preferences.StereoChemistryModeEnum.And)
            {
                this.Renderer.Molecule.StereoChemistryMode = Chemistry.Molecule.StereoChemistryModeEnum.And;
            }
            else
            {
                this.Renderer.Molecule.StereoChemistryMode = Chemistry.Molecule.StereoChemistryModeEnum.Absolute;
            }

            // Called after the molecule flags above are set, and before paper and colors are
            // applied.
            this.Renderer.PrescaleToStandardBondLength();

            // From here on, preference edits reach HandlePreferencesChange and do not need another
            // call to this method.
            p.PropertiesChangedEvent += new EventHandler(HandlePreferencesChange);
            // Keeps a copy of the loaded preferences in recentLoadedPreferences.
            p.CopyTo(recentLoadedPreferences);

            // Unlike HandlePreferencesChange, the paper is set here without checking the
            // extend-canvas switch. Orientation "L" means landscape.
            int paperSizeRaw = DrawUtil.GetPaperSizeRawByName(p.PaperKind);
            bool landscape = "L".Equals(p.PaperOrientation);

            SetPaperKind(paperSizeRaw, landscape, p.PaperMargins);


            // Atom colors are refreshed last, after all preferences above are in place.
            this.RefreshAtomColors();
        }
        #region UndoAction_StateChanged
        /// <summary>
        /// Syncs the undo and redo buttons with UndoManager: the enabled state comes from CanUndo
        /// and CanRedo, and the tooltips come from the presentation names. InvalidateMainPanel
        /// calls it with null arguments, so sender and e are not read.
        /// </summary>
        private void UndoAction_StateChanged(object sender, EventArgs e)
        {
            // Each button is checked separately, because either may not have been created.
            if (UndoManager != null)
            {
                if (mtbButtonRedo != null)
                {
                    mtbButtonRedo.Enabled = UndoManager.CanRedo;
                    mtbButtonRedo.ToolTipText = UndoManager.RedoPresentationName;
                }
                if (mtbButtonUndo != null)
                {
                    mtbButtonUndo.Enabled = UndoManager.CanUndo;
                    mtbButtonUndo.ToolTipText = UndoManager.UndoPresentationName;
                }
            }
            else
            {
                mtbButtonRedo.Enabled = mtbButtonUndo.Enabled = false;
            }
        }
        #endregion

        #region  mainToolStrip_Click
        /// <summary>
        /// Every after-paint notification refreshes the whole toolbar through InvalidateMainPanel.
        /// </summary>
        public void OnAfterPaintHandler(object sender, EventArgs e)
        {
            InvalidateMainPanel();
        }

        /// <summary>
        /// Does nothing once the main toolstrip is missing or disposed. Otherwise it refreshes, in
        /// order, the tool buttons, formatting, undo/redo, cut/copy, paste and the wide-canvas
        /// button.
        /// </summary>
        public void InvalidateMainPanel()
        {
            if (mainToolstrip != null && !mainToolstrip.IsDisposed)
            {
                UpdateToolbarState();
                UpdateFormattingToolStrip();
                UndoAction_StateChanged(null, null);
                UpdateCutCopy(true);
                UpdatePasteButton();
                UpdateWideCanvasButton();
            }
        }

        /// <summary>
        /// The clicked item's Tag string selects the command. Tags that match no case go to
        /// FontToolBar_ButtonClick, and null tags are ignored.
        /// </summary>
        private void mainToolstrip_Click(object sender, EventArgs e)
        {
            var toolButton = ((TD.SandBar.ToolbarItemBase)sender).Tag as string;
            switch(toolButton)
            {
                #region ToolStrip
                case NEW:
                    newStructureAction.PerformAction(null, null);
                    break;
                case OPEN:
                    loadAction.PerformAction(null, null);
                    break;
                case SAVE:
                    saveStructureAction.PerformAction(null, null);
                    break;
                case PRINT:
                    printAction.PerformAction(null, null);
                    break;
                case CLEARALL:
                    clearAllAction.PerformAction(null, null);
                    break;
                case UNDO:
                    undoAction.PerformAction(null, null);
                    break;
                case REDO:
                    redoAction.PerformAction(null, null);
                    break;
                case CUT:
                    cutAction.PerformAction(null, null);
                    break;
                case COPY:
                    copyAction.PerformAction(null, null);
                    break;
                case PASTE:
                    pasteAction.PerformAction(null, null);
                    break;
                // The format painter button is marked as checked after its action starts, so the
                // toolbar shows it as active.
                case FORMATPAINTER:
                    formatPainterAction.PerformAction(null, null);
                    FormatPainter.Checked = true;
                    break;
                // Toggles the switch. The action receives the new state as a string before the
                // checkbox flips; for example, when the switch is checked, PerformAction gets
                // "Unchecked" and then Checked becomes false.
                case EXTENDCANVASSWITCH:
                    if (ExtendCanvasSwitch.Checked)
                    {
                        ExtendCanvasSwitchAction.PerformAction("Unchecked", null);
                        ExtendCanvasSwitch.Checked = false;
                    }
                    else
                    {
                        ExtendCanvasSwitchAction.PerformAction("Checked", null);
                        ExtendCanvasSwitch.Checked = true;
                    }
                    break;
                #endregion
                // Covers buttons that are not main-toolbar commands, such as those the font
                // toolbar handles.
                default:
                    if (toolButton != null)
                    {
                        FontToolBar_ButtonClick(sender, toolButton);
                    }
                    break;
            }
        }


        #region CreateSequenceDockWindow
        /// <summary>
        /// This method creates a dockable window for sequence mode UI.
        /// </summary>
        public void CreateSequenceDockWindow()
        {
            // Any exception during construction shows a message box instead of propagating, and
            // the finally block restores the cursor even when the early return below is taken.
            try
            {
                //Simply return if the sequence dock window is already created.
                if (TemplatesAndSequenceDockContainer != null && TemplatesAndSequenceDockContainer.Visible)
                {
                    // A visible container means the panel is already up, so nothing is rebuilt or
                    // refreshed.
                    return;
                }
               
                // Both the static Cursor.Current and this control's Cursor are set, so the wait
                // cursor shows while the panels are built.
                Cursor.Current = Cursors.WaitCursor;
                this.Cursor = Cursors.WaitCursor;
                
                
                // A live sequence UI is reused with its current state, and a disposed or disposing
                // one is replaced.
                if (SeqModeUI == null || SeqModeUI.IsDisposed || SeqModeUI.Disposing)
                {
                    SeqModeUI = new CALSARIX.Draw.Editor.Gui.SequenceModeEx(this);
                }

                // A new dock window is created only when none is usable, and only then is the
                // sequence UI placed inside it.
                if (SequenceModeDockWindow == null || SequenceModeDockWindow.IsDisposed || SequenceModeDockWindow.Disposing)
                {
                    SequenceModeDockWindow = new TD.SandDock.DockableWindow();

                    // The dock manager's owner and container are both the integrator cast to Form.
                    WindowDockManager.OwnerForm = integrator as Form;
                    WindowDockManager.DockSystemContainer = integrator as Form;

                    // This Guid is the same one used in CreateSequenceAndTemplatesDockWindow, so
                    // WindowDockManager.FindControl in ShowSequenceDockWindow finds whichever
                    // method created the window.
                    SequenceModeDockWindow.Guid = new Guid("f35abb2d-3724-4d61-839d-2082967e5b7c");
                    SequenceModeDockWindow.Location = new System.Drawing.Point(4, 18);
                    SequenceModeDockWindow.Name = "SequenceModeDockWindow";
                    SequenceModeDockWindow.Font = new System.Drawing.Font("MS Sans serif", 9.0f);
                    SequenceModeDockWindow.Size = new System.Drawing.Size(357, 560);
                    SequenceModeDockWindow.TabIndex = 0;
                    SequenceModeDockWindow.Text = "Draw - Sequence";
                    SequenceModeDockWindow.TabText = "Draw - Sequence";
                    SequenceModeDockWindow.Controls.Add(this.SeqModeUI);
                }

                if (TemplatesAndSequenceDockContainer == null || TemplatesAndSequenceDockContainer.IsDisposed || TemplatesAndSequenceDockContainer.Disposing)
                {
                    // 
                    // SequenceModeDockContainer
                    //
                    TemplatesAndSequenceDockContainer = new TD.SandDock.DockContainer();
                    TemplatesAndSequenceDockContainer.ContentSize = 100;
                    TemplatesAndSequenceDockContainer.Controls.Add(this.SequenceModeDockWindow);
                    TemplatesAndSequenceDockContainer.Dock = System.Windows.Forms.DockStyle.Right;
                    // A split layout holds one control layout in which the sequence window is both
                    // the only tab and the selected one, sized 357 by 560 to match the window.
                    TemplatesAndSequenceDockContainer.LayoutSystem = new TD.SandDock.SplitLayoutSystem(new System.Drawing.SizeF(357F, 560F), System.Windows.Forms.Orientation.Horizontal,
                    new TD.SandDock.LayoutSystemBase[] {
						new TD.SandDock.ControlLayoutSystem(new System.Drawing.SizeF(357F, 560F), new TD.SandDock.DockControl[] {
								this.SequenceModeDockWindow}, 
								this.SequenceModeDockWindow)});
                    TemplatesAndSequenceDockContainer.Location = new System.Drawing.Point(387, 0);
                    TemplatesAndSequenceDockContainer.Manager = this.WindowDockManager;
                    TemplatesAndSequenceDockContainer.Name = "SequenceDockContainer";
                    TemplatesAndSequenceDockContainer.Size = new System.Drawing.Size(357, 560);
                    TemplatesAndSequenceDockContainer.TabIndex = 0;
                    // Adding the container to this module's Controls lets it dock to the right
                    // side.
                    this.Controls.Add(this.TemplatesAndSequenceDockContainer);
                }
                else
                {
                    //Raise this flag if the user adds or deletes any sequence template
                    //It will be used while showing the sequence tool/mode UI.
                    if (IsAnySequenceTemplateAddedOrDeleted)
                    {
                        // The flag is cleared before the tool and UI are reinitialized, so
                        // template changes cause one reload per show rather than one on every
                        // call.
                        IsAnySequenceTemplateAddedOrDeleted = false;
                        SequenceEditorToolInstance.Init();
                        SeqModeUI.UpdateContents(true);
                    }

                    // An existing container is reused and just shown again together with the
                    // sequence window.
                    TemplatesAndSequenceDockContainer.Show();
                    SequenceModeDockWindow.Show();
                }

                // Pending messages are processed so the panel can paint before the cursor is reset
                // in finally.
                Application.DoEvents();

            }
            catch (Exception x) 
            {
                MessageBox.Show("An error occured while loading sequence templates" + x.Message, "Sequence Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally 
            {
                Cursor.Current = Cursors.Default;
                this.Cursor = Cursors.Default;
            }
        }
        #endregion

        #region ShowSequenceDockWindow
        /// <summary>
        /// This method shows the dockable window for sequence mode UI.
        /// </summary>
        public void ShowSequenceDockWindow()
        {
            // Expects SequenceModeDockWindow to already exist; only the sequence UI is recreated
            // here when needed and attached to that existing window.
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                this.Cursor = Cursors.WaitCursor;
                
                if (SeqModeUI == null || SeqModeUI.IsDisposed || SeqModeUI.Disposing)
                {
                    SeqModeUI = new SequenceModeEx(this);
                    SequenceModeDockWindow.Controls.Add(this.SeqModeUI);
                }

                //Raise this flag if the user adds or deletes any sequence template
                //It will be used while showing the sequence tool/mode UI.
                if (IsAnySequenceTemplateAddedOrDeleted)
                {
                    IsAnySequenceTemplateAddedOrDeleted = false;
                    SequenceEditorToolInstance.Init();
                    SeqModeUI.UpdateContents(true);
                }

                // The dock window is opened only while the sequence tool is active; otherwise only
                // the content refresh above takes effect.
                if (GetSequenceToolIfActive() != null)
                {
                    // Looks up the window by its fixed Guid and opens it with OnActiveControl.
                    DockControl dockCtrl = WindowDockManager.FindControl(SequenceModeDockWindow.Guid);
                    if (dockCtrl != null)
                    {
                        dockCtrl.Open(WindowOpenMethod.OnActiveControl);
                    }
                    SequenceModeDockWindow.Show();
                }
                
                Application.DoEvents();
            }
            catch (Exception x) 
            {
                MessageBox.Show("An error occured while loading sequence templates" + x.Message, "Sequence Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally 
            {
                Cursor.Current = Cursors.Default;
                this.Cursor = Cursors.Default;
            }
        }
        #endregion

        #region CreateSequenceAndTemplatesDockWindow
        /// <summary>
        /// This method creates a dockable window for sequence and templates UI.
        /// </summary>
        public void CreateSequenceAndTemplatesDockWindow()
        {
            // Builds the sequence window, the templates window and their shared container. Unlike
            // CreateSequenceDockWindow, the sequence window gets no content here;
            // ShowSequenceDockWindow attaches the sequence UI later. Both windows have AllowClose
            // and ShowOptions turned off.
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                this.Cursor = Cursors.WaitCursor;
                TD.SandDock.SandDockManager.ActivateProduct("<SANDDOCK_LICENSE_KEY>");

                if (SequenceModeDockWindow == null || SequenceModeDockWindow.IsDisposed || SequenceModeDockWindow.Disposing)
                {
                    SequenceModeDockWindow = new TD.SandDock.DockableWindow();

                    WindowDockManager.OwnerForm = integrator as Form;
                    WindowDockManager.DockSystemContainer = integrator as Form;

                    SequenceModeDockWindow.Guid = new Guid("f35abb2d-3724-4d61-839d-2082967e5b7c");
                    SequenceModeDockWindow.Location = new System.Drawing.Point(4, 18);
                    SequenceModeDockWindow.Name = "SequenceModeDockWindow";
                    SequenceModeDockWindow.Font = new System.Drawing.Font("MS Sans serif", 9.0f);
                    SequenceModeDockWindow.Size = new System.Drawing.Size(357, 560);
                    SequenceModeDockWindow.TabIndex = 0;
                    SequenceModeDockWindow.AllowClose = false;
                    SequenceModeDockWindow.ShowOptions = false;
                    SequenceModeDockWindow.Text = "Draw - Sequence";
                    SequenceModeDockWindow.TabText = "Draw - Sequence";
                }

                // The templates holder is created once and reused while it is not disposed.
                if (TemplatesHolderWindow == null || TemplatesHolderWindow.IsDisposed || TemplatesHolderWindow.Disposing)
                {
                    TemplatesHolderWindow = new TemplatesHolder(this);
                }

                if (TemplatesDockWindow == null || TemplatesDockWindow.IsDisposed || TemplatesDockWindow.Disposing)
                {
                    TemplatesDockWindow = new TD.SandDock.DockableWindow();
                    // The templates window uses its own fixed Guid, separate from the sequence
                    // window's.
                    TemplatesDockWindow.Guid = new Guid("9D0F9B29-0FD8-4EC0-B003-B268F32CEA61");
                    TemplatesDockWindow.Location = new System.Drawing.Point(4, 18);
                    TemplatesDockWindow.Name = "TemplatesDockWindow";
                    TemplatesDockWindow.Font = new System.Drawing.Font("MS Sans serif", 9.0f);
                    TemplatesDockWindow.Size = new System.Drawing.Size(357, 560);
                    TemplatesDockWindow.TabIndex = 0;
                    TemplatesDockWindow.Text = "Draw - Templates";
                    TemplatesDockWindow.AllowClose = false;
                    TemplatesDockWindow.ShowOptions = false;
                    TemplatesDockWindow.TabText = "Draw - Templates";
                    TemplatesDockWindow.Controls.Add(this.TemplatesHolderWindow);
                }
                
                // The container is built only once; an existing one keeps its windows, and neither
                // window is re-added.
                if (TemplatesAndSequenceDockContainer == null || TemplatesAndSequenceDockContainer.IsDisposed || TemplatesAndSequenceDockContainer.Disposing)
                {
                    // 
                    // TemplatesDockContainer
                    //
                    TemplatesAndSequenceDockContainer = new TD.SandDock.DockContainer();
                    TemplatesAndSequenceDockContainer.ContentSize = 100;
                    TemplatesAndSequenceDockContainer.Controls.Add(this.TemplatesDockWindow);
                    TemplatesAndSequenceDockContainer.Dock = System.Windows.Forms.DockStyle.Right;
                    // Both windows share one control layout as tabs, with the templates window
                    // selected.
                    TemplatesAndSequenceDockContainer.LayoutSystem = new TD.SandDock.SplitLayoutSystem(new System.Drawing.SizeF(357F, 560F), System.Windows.Forms.Orientation.Horizontal,
                        new TD.SandDock.LayoutSystemBase[] {
                            new TD.SandDock.ControlLayoutSystem(new System.Drawing.SizeF(357F, 560F), 
                                                                new TD.SandDock.DockControl[] { this.TemplatesDockWindow, this.SequenceModeDockWindow }, 
                                                                this.TemplatesDockWindow)});
                    TemplatesAndSequenceDockContainer.Location = new System.Drawing.Point(387, 0);
                    TemplatesAndSequenceDockContainer.Manager = this.WindowDockManager;
                    TemplatesAndSequenceDockContainer.Name = "TemplatesAndSequenceDockContainer";
                    TemplatesAndSequenceDockContainer.Size = new System.Drawing.Size(357, 560);
                    TemplatesAndSequenceDockContainer.TabIndex = 0;
                    // The sequence window joins the container's Controls after the templates
                    // window, which was added above.
                    TemplatesAndSequenceDockContainer.Controls.Add(this.SequenceModeDockWindow);
                    this.Controls.Add(this.TemplatesAndSequenceDockContainer);

                    //Close the sequence window at this point.
                    SequenceModeDockWindow.Close();
                }

                Application.DoEvents();

            }
            catch (Exception x) 
            {
                MessageBox.Show("An error occured while creating sequence and templates docking window" + x.Message, "CreateSequenceAndTemplatesDockWindow Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally 
            {
                Cursor.Current = Cursors.Default;
                this.Cursor = Cursors.Default;
            }
        }
        #endregion

        #endregion

        #region mainToolstrip_DropDown
        /// <summary>
        /// Refreshes the toolbar state when the dropdown opens, so its items reflect the current
        /// editor state.
        /// </summary>
        private void mainToolstrip_DropDown(object sender, System.EventArgs e)
        {
            UpdateToolbarState();
        }
        #endregion
        #region MainToolBar_ButtonClick

        #region ToolBar mainToolStrip button clicked.
        /// <summary>
        /// Uses the same Tag-based dispatch as mainToolstrip_Click, but for the Windows Forms
        /// ToolBar. It handles only the file, undo and clipboard commands, and any other tag does
        /// nothing.
        /// </summary>
        public void MainToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            string t = e.Button.Tag as string;
            switch(t)
            {
                case NEW:
                    newStructureAction.PerformAction(null, null);
                    break;
                case OPEN:
                    loadAction.PerformAction(null, null);
                    break;
                case SAVE:
                    saveStructureAction.PerformAction(null, null);
                    break;
                case PRINT:
                    printAction.PerformAction(null, null);
                    break;
                case CLEARALL:
                    clearAllAction.PerformAction(null, null);
                    break;
                case UNDO:
                    undoAction.PerformAction(null, null);
                    break;
                case REDO:
                    redoAction.PerformAction(null, null);
                    break;
                case CUT:
                    cutAction.PerformAction(null, null);
                    break;
                case COPY:
                    copyAction.PerformAction(null, null);
                    break;
                case PASTE:
                    pasteAction.PerformAction(null, null);
                    break;
            }
        }
        #endregion
        #endregion
        #region GetSelectionColor
        /// <summary>
        /// Get the colors of currently selected objects
        /// </summary>
        /// <param name="background">True means to get background, false of foreground</param>
        /// <returns>A single color value, or Color.Empty if there are no selections or sufficient selections</returns>
        public Color GetSelectionColor( bool background )
        {
            // With no selection table the result is Color.Empty.
            Hashtable hash = GetSelectedObjectsHash();
            if ( hash == null ) return Color.Empty;

            // Each of these object types is a key in the selection table, and it maps to an
            // ArrayList of the selected objects of that type.
            CALSARIX.Draw.Nodes.NodeProperty[] nodes =
                    { GraphicsRectangle.OTYPE, GraphicsRoundedRectangle.OTYPE, GraphicsPolygon.OTYPE, GraphicsEllipse.OTYPE,
                    GraphicsLine.OTYPE, GraphicsSpline.OTYPE, GraphicsArc.OTYPE, GraphicsCircularArc.OTYPE, GraphicsPolygon.OTYPE };

            Color color = Color.Empty;

            foreach ( CALSARIX.Draw.Nodes.NodeProperty p in nodes )
            {
                ArrayList al = (ArrayList)hash[p];
                if ( al == null )continue;
                for ( int i = 0; i < al.Count; i++ )
                {
                    Color c = Color.Empty;
                    GraphicsObject g = (GraphicsObject)al[i];
                    // For background, only filled shapes (ellipse, rectangle, rounded rectangle,
                    // polygon) give a fill color; lines, splines and arcs stay Color.Empty and are
                    // skipped. For foreground, every type gives its pen color.
                    if ( background )
                    {
                        if ( g is GraphicsEllipse
                            || g is GraphicsRectangle
                            || g is GraphicsRoundedRectangle
                            || g is GraphicsPolygon )
                            c = g.FillColor;
                    }
                    else
                        c = g.PenColor;
                    // The first non-empty color found is kept, and repeats of it are ignored. A
                    // second, different color returns Color.Empty at once. For example, a red
                    // rectangle pen and a red line pen give red, but adding a blue ellipse pen
                    // gives Color.Empty.
                    if ( c == Color.Empty || c == color ) continue;
                    if ( color != Color.Empty ) return Color.Empty;
                    color = c;
                }
            }

            return color;
        }
        #endregion
        #region FontToolBar buttons on the main toolbar
        /// <summary>
        /// Opening a font button's dropdown only refreshes the toolbar state.
        /// </summary>
        public void FontToolBar_ButtonDropDown(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            UpdateToolbarState();
        }
        #endregion
    }
}
