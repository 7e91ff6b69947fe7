/*
 * Handles the editor's canvas and status-bar events: it saves window, screen and toolbar positions
 * to user settings, applies a pending one-shot format painter after a mouse release, loads dropped
 * files, and drives zoom, grid and mouse-coordinate display. InitModule2 wires most of this up: it
 * binds toolbar buttons by their Tag, fetches the actions, subscribes canvas and text-host events,
 * and builds the status-bar zoom controls and labels that UpdateNeedsSavingState later enables and
 * relabels. Zoom state is shared through ZoomMode: explicit zoom steps clear it to Empty, and
 * EditorModule_SizeChanged recomputes zoom only for documents whose mode is not Empty.
 */
namespace CALSARIX.Draw.Modules.Editor {
  using CALSARIX.Draw.Chemistry;
  using CALSARIX.Draw.Editor;
  using CALSARIX.Draw.Editor.Gui;
  using CALSARIX.Draw.Editor.Properties;
  using CALSARIX.Draw.Gui;
  using CALSARIX.Draw.Interfaces;
  using CALSARIX.Draw.Modules.Editor;
  using CALSARIX.Draw.Modules.Editor.Actions;
  using CALSARIX.Draw.Modules.Editor.Tools;
  using CALSARIX.Draw.Rendering;
  using CALSARIX.Draw.Rendering.WindowLessRichEdit;
  using CALSARIX.Draw.Undo;
  using CALSARIX.Draw.Utils;
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Drawing;
  using System.Drawing.Printing;
  using System.IO;
  using System.Text;
  using System.Windows.Forms;
  using TD.SandDock;
  using Renderer;

  /// <summary>
  /// EditorModule hosts renderer within place holder of ScrollableMoleculeRendererContainer control with common tool bars.
  /// </summary>
  public partial class EditorModule : GenericEditorModule, IEditor, IFolderKeeper, IMoleculeRendererHolder {
    internal void SaveWindowsLocations() {
      Form ownerForm = integrator as Form;
      // Positions are saved only while the module is visible and the owner form is not minimized,
      // because a minimized form's Location is not a usable restore position.
      if (Visible && ownerForm != null && ownerForm.WindowState != FormWindowState.Minimized) {
        if (TemplatesToolStrips != null) {
          // The template toolbars are taken out of the SandBar manager first, so the layout string
          // saved below does not include them.
          foreach (ResizableTemplatesToolbar resizableTemplatesToolbar in TemplatesToolStrips)
            sandBarManager.RemoveToolbar(resizableTemplatesToolbar);
        }
        StringBuilder tbox_string = new StringBuilder();
        int left = ownerForm.Location.X;
        int top = ownerForm.Location.Y;
        tbox_string.Append("Main Form:");
        // The stored value is either "Main Form:[maximized]" or, for example, "Main
        // Form:x=10,y=20,w=800,h=600"; a maximized window keeps no coordinates.
        if (ownerForm.WindowState == FormWindowState.Maximized)
          tbox_string.Append(@"[maximized]");
        else
          tbox_string.Append(@"x=" + left + ",y=" + top + ",w=" + ownerForm.Size.Width + @",h=" + ownerForm.Size.Height);
        DrawUtil.SetUserKey("Persistency.WindowsPositions", tbox_string.ToString());

        // The screen list is stored next to the window position so a later restore can be compared
        // against the monitors present when it was saved.
        string scrs_info = GetScreenSizes();
        DrawUtil.SetUserKey("Persistency.Screens", scrs_info);

        //Save toolbars position without molecule-related buttons
        SaveToolbarPositions();
      }
    }

    /// <summary>
    /// Builds one entry per screen as its device name, a colon and the Rectangle text of its
    /// bounds, each followed by ";", for example "NAME:{X=0,Y=0,Width=1920,Height=1080};".
    /// </summary>
    private string GetScreenSizes() {
      StringBuilder scr_str_info = new StringBuilder();
      foreach (Screen scr in Screen.AllScreens) {
        scr_str_info.Append(scr.DeviceName + @":" + scr.Bounds.ToString());
        scr_str_info.Append(@";");
      }
      return scr_str_info.ToString();
    }

    private void SaveToolbarPositions() {
      //Get layout string of toolbar
      string layoutString = sandBarManager.GetLayout();
      // Clean the string of any culture specific characters
      layoutString = CookLayoutStringToInvariant(layoutString);
      // Save layout string to profile
      DrawUtil.SetUserKey("Persistency.ToolbarsPositions", layoutString);
      // Hidden bond-type buttons are saved under PersistencyHiddenBondTypes, separately from the
      // toolbar layout string.
      BondToolStrip.SaveButtonsVisibilityStatus(PersistencyHiddenBondTypes);
    }

    /// <summary>
    /// Is called after we release mouse from current renderer canvas object.
    /// </summary>
    private void RendererCanvas_AfterMouseRelease() {
      // The default-tool reset runs only when the preference is on, the current handler is not the
      // lasso tool, and the current tool is a GenericEditorTool that allows the reset; the format
      // painter step below runs in every case.
      if ((DrawingPanel.RendererCanvas as MoleculeRenderer).prefs.ResetToDefaultToolAfterUsingAnotherTool)
        // do not reset tool to default tool if bond, template, 3d arrow, sequence tools is used
        if (DrawingPanel.ActionHandler != GetLassoTool()) {
          GenericEditorTool gtool = DrawingPanel.ActionHandler as GenericEditorTool;
          if (gtool != null && gtool.CanResetToDefaultToolAfterUsingAnotherTool)
            SwapTool(true);
        }

      ApplyFormatPainterSettings();
    }

    /// <summary>
    /// Applies the captured FormatSettings once to every ChemGraphicsObject in the selection and
    /// then disarms the painter, resetting cursors and unchecking the button, whether or not the
    /// molecule had anything to change.
    /// </summary>
    internal void ApplyFormatPainterSettings() {
      if (HasAnyFormatsToApply) {
        Molecule molecule = this.Molecule;
        // With no molecule or an empty molecule nothing is applied, but the flag, cursors and
        // button are still reset below.
        if (molecule != null && !molecule.IsEmpty()) {
          ArrayList fragments = new ArrayList();
          // All changes up to EndUndoBlock form one undo step named "Format Painter", so the begin
          // and end calls must stay paired.
          BeginUndoBlock("Format Painter");
          foreach (object item in Selection) {
            ChemGraphicsObject graphicsObject = item as ChemGraphicsObject;
            // Selection items that are not ChemGraphicsObject are skipped.
            if (graphicsObject != null) {
              // apply bond format
              if (FormatSettings.PenColor != Color.Black)
                graphicsObject.PenColor = FormatSettings.PenColor;
              graphicsObject.PenWidth = FormatSettings.PenWidth;
              graphicsObject.PenStyle = FormatSettings.PenStyle;
              // PenWidthUnit is a molecule-wide setting, so it is reassigned for every painted
              // object and the molecule ends up with the settings' unit.
              molecule.PenWidthUnit = FormatSettings.PenWidthUnit;

              //apply atom format
              if (graphicsObject is Atom) {
                // The same black-means-unset rule applies to atom colour; a set colour is also
                // pushed to the atoms of a multi-end atom group.
                if (FormatSettings.AtomPenColor != Color.Black) {
                  (graphicsObject as Atom).PenColor = FormatSettings.AtomPenColor;
                  (graphicsObject as Atom).SetColorToAtomsOfMultiEndAtomGroup(FormatSettings.AtomPenColor);
                }

                // Explicit carbon display is copied only onto atoms named "C"; other elements keep
                // their own value.
                if ((graphicsObject as Atom).Name == "C")
                  (graphicsObject as Atom).Cexplicit = FormatSettings.AtomCarbonExplicit;

                (graphicsObject as Atom).DisplayHydrogens = FormatSettings.AtomDisplayHydrogens;
                (graphicsObject as Atom).HPosition = FormatSettings.AtomHPosition;
                (graphicsObject as Atom).Size = FormatSettings.AtomSize;
              }

              //collect fragments for assigning average bond length
              if (graphicsObject is Fragment)
                fragments.Add(item);
            }
          }

          // apply average bond length
          if (FormatSettings.AverageBondLength != 0) {
            // The selection bounding box's Left and Bottom are passed to the scaling call as its
            // reference coordinates.
            BoundingBox boundingbox = GetSelectionBoundingbox(Selection);
            double left = boundingbox.Left;
            double top = boundingbox.Bottom;
            molecule.ScaleFragmentModeBondLengthTo(fragments, FormatSettings.AverageBondLength, left, top);
          }

          // The structure and renderer are refreshed before the undo block closes, so the
          // refreshed state is what the undo step ends with.
          RefreshStructure();
          Renderer.Refresh();
          EndUndoBlock("Format Painter");
        }

        // Clearing the flag makes the painter one-shot: a later mouse release does nothing until
        // the flag is set again.
        HasAnyFormatsToApply = false;
        System.Windows.Forms.Cursor.Current = Cursors.Default;
        this.Cursor = System.Windows.Forms.Cursors.Default;
        DrawingPanel.Cursor = System.Windows.Forms.Cursors.Default;
        DrawingPanel.RendererCanvas.Cursor = System.Windows.Forms.Cursors.Default;

        FormatPainter.Checked = false;
      }
    }

    public override void InitModule2() {
      // The base initialisation runs first, before toolbar items are bound and events subscribed.
      base.InitModule2();

      // Hook up toolbar buttons
      if (mainToolstrip != null) {
        foreach (TD.SandBar.ToolbarItemBase toolStripItem in mainToolstrip.Items) {
          // Buttons claimed by the text control module are skipped, except the SYMBOL button,
          // which is registered there and still bound below.
          if (textControlModule.RegisterButton(toolStripItem) && !toolStripItem.Tag.Equals(SYMBOL))
            continue;

          // Each item is matched by its Tag string; items whose Tag matches none of the cases stay
          // unbound, and the "as" casts leave a field null if the item has a different type.
          switch (toolStripItem.Tag as String) {
            case REDO: mtbButtonRedo = toolStripItem as SandBarSingleButton; break;
            case UNDO: mtbButtonUndo = toolStripItem as SandBarSingleButton; break;
            case CUT: mtbButtonCut = toolStripItem as SandBarSingleButton; break;
            case COPY: mtbButtonCopy = toolStripItem as SandBarSingleButton; break;
            case PASTE: mtbButtonPaste = toolStripItem as SandBarSingleButton; break;
            case BGCOLOR: colorPickerBG = toolStripItem as SandBarSingleButton; break;
            case FGCOLOR: colorPickerFG = toolStripItem as SandBarSingleButton; break;
            case FORMATPAINTER: FormatPainter = toolStripItem as SandBarSingleButton; break;
            case EXTENDCANVASSWITCH: this.ExtendCanvasSwitch = toolStripItem as SandBarSingleButton; break;
            case PRINT: mtbButtonPrint = toolStripItem as SandBarSingleButton; break;
            case SAVE: mtbButtonSave = toolStripItem as SandBarSingleButton; break;
            case CLEARALL: mtbButtonClearAll = toolStripItem as SandBarSingleButton; break;
            case LINETHICKNESS: lineThicknessButton = toolStripItem as LineThicknessDropDownMenuItem; break;
            case LINESTYLE: lineStyleButton = toolStripItem as LineStyleDropDownMenuItem; break;
            case FILLSTYLE: fillStyleButton = toolStripItem as FillStyleDropDownMenuItem; break;
            case ARROWSTYLE: arrowStyleButton = toolStripItem as ArrowStyleDropDownMenuItem; break;
            case SYMBOL: SymbolButton = toolStripItem as SymbolDropDownMenuItem; break;
          }
        }
      }

      // The text control module is initialised after the loop, once it has seen every toolbar
      // button.
      textControlModule.InitModule2();

      // get our operations
      newStructureAction = GetAction(typeof(NewStructureAction), true);
      saveStructureAction = GetAction(typeof(SaveStructureAction), true);
      printAction = GetAction(typeof(Actions.PrintAction), true);
      loadAction = GetAction(typeof(LoadAction), true);
      clearAllAction = GetAction(typeof(ClearAllAction), true);
      undoAction = GetAction(typeof(UndoAction), true);
      redoAction = GetAction(typeof(RedoAction), true);
      cutAction = GetAction(typeof(CutAction), true);
      copyAction = GetAction(typeof(CopyAction), true);
      pasteAction = GetAction(typeof(PasteAction), true);
      formatPainterAction = GetAction(typeof(FormatPainterAction), true);
      ExtendCanvasSwitchAction = GetAction(typeof(ExtendCanvasSwitchAction), true);

      // register to worker events
      UndoQueueChange += UndoAction_StateChanged;

      // enable & disable some buttons
      textControlModule.DisableTextControls();

      // register gui event handlers
      if (lineThicknessButton != null) {
        lineThicknessMenu = lineThicknessButton;
        lineThicknessMenu.Activate += lineThicknessMenu_ItemClicked;
      }

      if (fillStyleButton != null) {
        fillStyleMenu = fillStyleButton;
        fillStyleMenu.Activate += fillStyleMenu_ItemClicked;
      }

      if (lineStyleButton != null) {
        lineStyleMenu = lineStyleButton;
        lineStyleMenu.Activate += lineStyleMenu_ItemClicked;
      }

      if (arrowStyleButton != null) {
        arrowStyleMenu = arrowStyleButton;
        arrowStyleMenu.Activate += arrowStyleMenu_ItemClicked;
      }

      // Initialize resize request handler
      DrawingPanel.RendererCanvas.HostInstaller.SetFocusEvent += OnTextObjectSetFocus;
      // The canvas's resize-request handlers are cleared before OnTxResizeRequest is subscribed.
      DrawingPanel.RendererCanvas.ClearResizeRequestHandler();
      DrawingPanel.RendererCanvas.HostInstaller.ResizeRequest += OnTxResizeRequest;
      (DrawingPanel.RendererCanvas.HostInstaller as CInstallerWithFormula).ModeChange += textControlModule.Onctrlf_ModeChange;

      // Register tool change event
      GenericToolChange += this.EditorModule_GenericToolChange;
      DrawingPanel.RendererCanvas.BackgroundChangedEvent += new EventHandler(this.BackgroundChangedHandler);

      //Rulers setup:
      ScrollableMoleculeRendererContainer.RulerVisible = _rulerVisible;

      //Init grid
      InitGrid();

      // add zoom slider
      zoomoutbutton = new ToolStripButton("-");
      // Status-bar items appear in the order added: zoom out, zoom drop-down, zoom in, separator,
      // coordinate icon and label, current tool, then molecular weight.
      zoomoutbutton.Click += zoomoutbutton_Click;
      integrator.StatusBar.Items.Add(zoomoutbutton);

      Image old = new Bitmap(XMLControls.GetResource("CALSARIX.Draw.Editor.IconImages.ZoomTool.png"));
      ToolStripDropDownButton zoomControl = new ToolStripDropDownButton("100%", old);
      zoomControl.ToolTipText = @" Set zoom value";
      ZoomDropDown = zoomControl;
      zoomControl.Text = "100%";
      zoomControl.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
      // Each entry must be an integer followed by "%", because
      // ZoomToolStripDropDownButton_DropDownItemClicked parses it by dropping the last character.
      zoomControl.DropDown.Items.Add("400%");
      zoomControl.DropDown.Items.Add("200%");
      zoomControl.DropDown.Items.Add("150%");
      zoomControl.DropDown.Items.Add("125%");
      zoomControl.DropDown.Items.Add("100%");
      zoomControl.DropDown.Items.Add("75%");
      zoomControl.DropDown.Items.Add("50%");
      zoomControl.DropDown.Items.Add("25%");
      zoomControl.DropDown.Items.Add("10%");
      zoomControl.DropDownItemClicked += ZoomToolStripDropDownButton_DropDownItemClicked;
      integrator.StatusBar.Items.Add(zoomControl);

      zoominbutton = new ToolStripButton("+");
      zoominbutton.Click += zoominbutton_Click;
      integrator.StatusBar.Items.Add(zoominbutton);

      integrator.StatusBar.Items.Add(new ToolStripSeparator());

      ToolStripLabel mouseCoordLabel = new ToolStripLabel();
      mouseCoordLabel.Image = XMLControls.LoadImage("coord.png");
      mouseCoordLabel.DisplayStyle = ToolStripItemDisplayStyle.Image;
      integrator.StatusBar.Items.Add(mouseCoordLabel);

      MouseLocationStatusStripLabel = new ToolStripStatusLabel("0.00:0.00");
      MouseLocationStatusStripLabel.BorderSides = ToolStripStatusLabelBorderSides.Right;
      MouseLocationStatusStripLabel.TextAlign = ContentAlignment.MiddleLeft;
      MouseLocationStatusStripLabel.AutoSize = false;
      // With AutoSize off, the coordinate label keeps a fixed 70-pixel width while its text
      // changes.
      MouseLocationStatusStripLabel.Width = 70;
      integrator.StatusBar.Items.Add(MouseLocationStatusStripLabel);
      ToolStripStatusLabel toolHintLabel = new ToolStripStatusLabel("Current Tool: ");
      integrator.StatusBar.Items.Add(toolHintLabel);

      CurrentToolStatusStripLabel = new ToolStripStatusLabel();
      // The tool label starts with the current tool button's tooltip; with no tool or button it
      // stays empty until CurrentToolStripText is set.
      if (GenericTool != null && GenericTool.Button != null)
        CurrentToolStatusStripLabel.Text = GenericTool.Button.ToolTipText;
      CurrentToolStatusStripLabel.BorderSides = ToolStripStatusLabelBorderSides.Right;
      integrator.StatusBar.Items.Add(CurrentToolStatusStripLabel);

      MolWeightToolLabel = new ToolStripStatusLabel("Mol Weight: ");
      integrator.StatusBar.Items.Add(MolWeightToolLabel);

      MolWeightValueStatusStripLabel = new ToolStripStatusLabel();
      MolWeightValueStatusStripLabel.BorderSides = ToolStripStatusLabelBorderSides.Right;
      MolWeightValueStatusStripLabel.TextAlign = ContentAlignment.MiddleLeft;
      MolWeightValueStatusStripLabel.AutoSize = true;
      MolWeightValueStatusStripLabel.Width = 70;
      MolWeightValueStatusStripLabel.Text = "0.0";
      integrator.StatusBar.Items.Add(MolWeightValueStatusStripLabel);

      // Assigning the property to itself runs its setter again with the current value.
      ToolStripImageSize = this.ToolStripImageSize;
      _formattingToolbar.InitFormattingToolbar();

      // SizeChanged is subscribed last, after the zoom controls it refreshes through
      // UpdateNeedsSavingState exist.
      this.SizeChanged += this.EditorModule_SizeChanged;
    }

    /// <summary>
    /// Each dropped file with a supported extension is loaded through the LoadAction; a failure
    /// shows a message box naming the file and the loop goes on to the next file.
    /// </summary>
    private void RendererCanvas_DragDropFileEvent(object sender, DragEventArgs e) {
      if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
        string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
        if (files != null) {
          for (int i = 0; i < files.Length; i++) {
            try {
              // Path.GetExtension returns the extension with its leading dot and original case,
              // for example ".MOL" for "a.MOL", and that string is what is looked up in
              // SupportedFileFormats.
              if (SupportedFileFormats.Contains(Path.GetExtension(files[i]))) {
                LoadAction la = GetAction(typeof(LoadAction)) as LoadAction;
                var uri = new CALSARIX.Draw.Editor.EditorControl.actions.FileLocation(files[i], LocalDiscFileSystemProvider);
                la.LoadThisFile(uri);
              }
            } catch (Exception exception) {
              MessageBox.Show(@"An error occured while opening the file - " + Path.GetFileName(files[i]) + "\n" + exception.Message, "File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
          }
        }
      }
    }

    /// <summary>
    /// Counts the dragged files with supported extensions and allows the drop only when all of them
    /// qualify.
    /// </summary>
    private void RendererCanvas_DragEnterFileEvent(object sender, DragEventArgs e) {
      int cnt = 0;
      if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
        string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
        if (files != null) {
          for (int i = 0; i < files.Length; i++) {
            if (SupportedFileFormats.Contains(Path.GetExtension(files[i])))
              cnt++;
          }
        }
        // For example, three files with two supported give cnt 2, not 3, so the whole drop is
        // refused with None.
        if (cnt == files.Length)
          e.Effect = DragDropEffects.Move;
        else
          e.Effect = DragDropEffects.None;
      }
    }

    private void zoomoutbutton_Click(object sender, System.EventArgs e) {
      ZoomOut();
    }

    private void zoominbutton_Click(object sender, System.EventArgs e) {
      ZoomIn();
    }

    private void ZoomIn() {
      ZoomAction zoomAction = (ZoomAction)(this.GetAction(typeof(ZoomAction)));

      // Clearing ZoomMode before the step means later size changes keep this explicit zoom instead
      // of recomputing a mode-based zoom.
      ZoomMode = ZoomAction.Mode.Empty;
      zoomAction.ZoomAndSet(ZoomAction.Mode.ZoomIn, false);
    }

    private void ZoomOut() {
      ZoomAction zoomAction = (ZoomAction)(this.GetAction(typeof(ZoomAction)));

      ZoomMode = ZoomAction.Mode.Empty;
      zoomAction.ZoomAndSet(ZoomAction.Mode.ZoomOut, false);
    }

    /// <summary>
    /// On every resize, each document tab whose zoom mode is not Empty has its zoom recomputed for
    /// the new size; the zoom controls are then updated.
    /// </summary>
    private void EditorModule_SizeChanged(object sender, System.EventArgs e) {
      DockControl[] dockcs = SandDockManager.GetDockControls(DockSituation.Document);

      if (dockcs != null && dockcs.Length != 0) {
        for (int i = 0; i < dockcs.Length; i++) {
          ScrollableMoleculeRendererContainer sd = ((dockcs[i] as TabbedDocument).Tag as ScrollableMoleculeRendererContainer);
          // The cast chain assumes every document dock control is a TabbedDocument whose Tag holds
          // a ScrollableMoleculeRendererContainer.
          if (sd.DrawingPanel.ZoomMode != ZoomAction.Mode.Empty) // recompute zoom for correctly aligning
            ZoomAction.Zoom((MoleculeRenderer)sd.DrawingPanel.RendererCanvas, sd.DrawingPanel.ZoomMode);
        }
      }
      UpdateNeedsSavingState(null, null);
    }

    /// <summary>
    /// Copies the module's grid settings (_grid) to the renderer and grid renderer of every open
    /// document, then re-centres each grid.
    /// </summary>
    private void InitGrid() {
      DockControl[] dockcs = null;
      if (SandDockManager != null)
        dockcs = SandDockManager.GetDockControls(DockSituation.Document);

      if (dockcs != null && dockcs.Length != 0) {
        foreach (DockControl doc in dockcs) {
          MoleculeRenderer mr = (((doc as TabbedDocument).Tag as ScrollableMoleculeRendererContainer).DrawingPanel.RendererCanvas) as MoleculeRenderer;
          if (mr != null) {
            mr.GridVisible = GridVisible;
            mr.Grid_type = (MoleculeRenderer.GridType)_grid._type;
            CanvasGridBase gr = mr.GridRenderer;
            if (gr != null) {
              gr.GridLineColor = _grid._color;
              gr.UseStdBondLength = _grid._stdBondLength;
              gr.GridSize = _grid._size;
              gr.Snap2Grid = _grid._snap2Grid;
              gr.GridPaintStyle = _grid._drawLines ? CanvasGridBase.PaintStyle.Lines : CanvasGridBase.PaintStyle.Points;
              gr.ResetCenter();
            }
          }
        }

        // The module is refreshed only when there was at least one document to update.
        this.Refresh();
      }
    }

    /// <summary>
    /// After the base state update, the zoom controls are resynchronised with the active panel's
    /// ControlZoom, or disabled when there is no drawing panel.
    /// </summary>
    public override void UpdateNeedsSavingState(object sender, StateChangedEventArgs e) {
      base.UpdateNeedsSavingState(sender, e);

      string zoomstr = string.Empty;
      if (DrawingPanel != null) {
        float zoom = DrawingPanel.RendererCanvas.MatrixHelper.ControlZoom;
        // The percentage is truncated, not rounded: a zoom of 1.255 shows "125%", whereas
        // matrixHelper_ScalingChanged rounds the same value to "126%".
        zoomstr = Convert.ToString((int)(zoom * 100.0f)) + @"%";

        if (ZoomDropDown != null) {
          ZoomDropDown.Enabled = true;
          // A button stays enabled only while one more step keeps the zoom inside the limits: at
          // zoom 1.0, 1.0 × 1.1892… ≈ 1.19 is below 8.0, so zoom-in is enabled.
          zoominbutton.Enabled = (zoom * 1.1892071150027210667174999704946) < 8.0;
          zoomoutbutton.Enabled = (zoom / 1.1892071150027210667174999704946) > 0.1;
          ZoomDropDown.Text = zoomstr;
        }

        if (MouseLocationStatusStripLabel != null)
          MouseLocationStatusStripLabel.Enabled = true;

        // An open calculator dialog is told to refresh, so its values follow the current molecule.
        CalculatorAction calculatorAction = GetAction(typeof(CalculatorAction)) as CalculatorAction;
        if (calculatorAction != null && calculatorAction.dialog != null) {
          calculatorAction.dialog.UndoManager_StateChanged(null, null);
          calculatorAction.dialog.Renderer_AfterContentsUpdate(null, null);
        }
      } else {
        // The chained assignment disables the drop-down and both zoom buttons together.
        if (ZoomDropDown != null)
          zoominbutton.Enabled = zoomoutbutton.Enabled = (ZoomDropDown.Enabled = false);
        if (MouseLocationStatusStripLabel != null)
          MouseLocationStatusStripLabel.Enabled = false;
      }
    }

    private void ZoomToolStripDropDownButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
      ToolStripItem item = e.ClickedItem;

      // "150%" becomes "150", then 150 / 100 = 1.5; a non-numeric item text throws here.
      float zoomf = Convert.ToInt32(item.Text.Substring(0, item.Text.Length - 1)) / 100.0f;
      // Only 100% sets the actual-size mode, which resize handling keeps; any other choice clears
      // the mode so the chosen value stays fixed.
      ZoomMode = (zoomf == 1.0f) ? ZoomAction.Mode.ZoomActualSize : ZoomAction.Mode.Empty;

      DrawingPanel.RendererCanvas.MatrixHelper.ControlZoom = zoomf;
      UpdateNeedsSavingState(null, null);
      DrawingPanel.Invalidate();
      if (ScrollableMoleculeRendererContainer != null)
        ScrollableMoleculeRendererContainer.Refresh();
      Renderer.Refresh();
    }

    private void zoomlabel_Click(object sender, System.EventArgs e) {
      // Resets the zoom to 1.0 without changing ZoomMode.
      DrawingPanel.RendererCanvas.MatrixHelper.ControlZoom = 1.0F;
      UpdateNeedsSavingState(null, null);
      DrawingPanel.Invalidate();
    }

    private void matrixHelper_ScalingChanged(object sender, System.EventArgs e) {
      ZoomDropDown.Text = Math.Round(DrawingPanel.RendererCanvas.MatrixHelper.ControlZoom * 100.0f).ToString() + @"%";
    }

    /// <summary>
    /// Write-only property: it only sets the current-tool status label text.
    /// </summary>
    public string CurrentToolStripText {
      set {
        CurrentToolStatusStripLabel.Text = value;
      }
    }

    public void SetFocus() {
      if (DrawingPanel != null && !DrawingPanel.Focused)
        DrawingPanel.Focus();
    }

    internal void DrawingPanel_MouseMove(object sender, MouseEventArgs e) {
      // Update the mouse coordinate indicator in the status bar
      if (DrawingPanel != null) {
        UpdateMouseLocationInStatusBar(e.X, e.Y);

        // Focus is pulled back to the panel only when the sequence tool is the default and the
        // tool label reads exactly "Sequence Tool", so a change to that label text disables this.
        if (Preferences.DefaultDrawingTool == CALSARIX.Draw.Renderer.Preferences.DefaultDrawingTool.SequenceTool && CurrentToolStatusStripLabel != null && CurrentToolStatusStripLabel.Text == "Sequence Tool")
          SetFocus();
      }
    }

    internal void DrawingPanel_DragOver(object sender, DragEventArgs e) {
      if (DrawingPanel != null) {
        // Drag event coordinates are screen-based, so they are converted to panel client
        // coordinates before use.
        Point cursorPosition = DrawingPanel.PointToClient(new Point(e.X, e.Y));
        UpdateMouseLocationInStatusBar(cursorPosition.X, cursorPosition.Y);
      }
    }

    /// <summary>
    /// Converts panel pixels to object coordinates, divides them by a unit ratio and shows the
    /// result with two decimals.
    /// </summary>
    private void UpdateMouseLocationInStatusBar(int X, int Y) {
      double position_x = DrawingPanel.RendererCanvas.objectx(X);
      double position_y = DrawingPanel.RendererCanvas.objecty(Y);

      double ratio = 1;

      // With Units.Cm the ratio is 720 / 2.54 ≈ 283.46, so an object x of 567 shows as 2; any unit
      // other than Empty or Cm leaves the ratio at 1 and shows object coordinates as they are.
      if (RulerUnit == CALSARIX.Draw.Renderer.Preferences.Units.Empty)
        ratio = 720 / 96.0;
      else if (RulerUnit == CALSARIX.Draw.Renderer.Preferences.Units.Cm)
        ratio = 720 / 2.54f;

      string x_position = Math.Round(position_x / ratio, 2).ToString();
      string y_position = Math.Round(position_y / ratio, 2).ToString();

      MouseLocationStatusStripLabel.Text = x_position + @":" + y_position;
      //update rules pointer positions:

      this.RefreshRulers();
    }

    /// <summary>
    /// Paper kinds below 1 are clamped to 1 (for example 0 or -5 both become 1), and a null margins
    /// argument keeps the existing margins.
    /// </summary>
    public void SetPaperKind(int raw_kind, bool landscape, System.Drawing.Printing.Margins margins = null) {
      if (raw_kind < 1)
        raw_kind = 1;
      if (Molecule != null)
        Molecule.SetPaperKind(raw_kind, landscape);

      // PageSettings is read, changed and assigned back so that the property setter runs with the
      // new values.
      PageSettings pageSettings = PageSettings;

      pageSettings.PaperSize = DrawUtil.GetPaperSizeByRaw(raw_kind);
      pageSettings.Landscape = landscape;
      if (margins != null)
        pageSettings.Margins = margins;
      this.PageSettings = pageSettings;
    }

    /// <summary>
    /// While tool change will remove empty text control (with no text)
    /// </summary>
    /// <param name="gt">New GenericTool</param>
    private void OnGenericToolChange(GenericEditorTool gt) {
      // On every tool change, an empty text control in the active host is removed and the cursors
      // go back to the default.
      CTxtWinHost curHost = GetActiveControl();
      textControlModule.RemoveTextControlIfEmpty(curHost);

      if (DrawingPanel != null) {
        DrawingPanel.Cursor = System.Windows.Forms.Cursors.Default;
        this.Cursor = System.Windows.Forms.Cursors.Default;
      }

      // The counter is incremented on every tool change.
      text_reset_counter++;
    }

    internal void OnTxResizeRequest(IMyRichEditCtrl sender) {
      // Undo recording is paused while the text object is resized, so the size update does not
      // become an undo step; the earlier Running value is restored rather than set to true.
      bool running = UndoManager.Running;
      UndoManager.Running = false;

      CanvasGraphicsSkText.UpdateCanvasGraphicsSkTextSize(sender, DrawingPanel.RendererCanvas);

      DrawingPanel.RendererCanvas.force_refresh();
      UndoManager.Running = running;
    }

    /// <summary>
    /// Gives every rich-text canvas object the canvas's new background colour; other canvas objects
    /// are left as they are.
    /// </summary>
    public void BackgroundChangedHandler(object sender, System.EventArgs e) {
      if (DrawingPanel.RendererCanvas == null) return;

      ArrayList plist = DrawingPanel.RendererCanvas.CanvasObjects;

      // No objects in the collection, then return
      if (plist == null) return;

      for (int i = 0; i < plist.Count; i++) {
        CanvasObject gr = (CanvasObject)plist[i];
        if (gr is CanvasGraphicsSkText)
        {
          CTxtWinHostF text = (gr as CanvasGraphicsSkText).rich_edit;
          if (text != null)
            text.SetBgColor(DrawingPanel.RendererCanvas.Background);
        }
      }
    }

    /// <summary>
    /// Applies the module's current fill defaults to a new graphics object: fill style only for
    /// GraphicsShape objects, fill colour and transparency for every object.
    /// </summary>
    public void SetGraphicObjectDefaults(ChemGraphicsObject graphicsObject) {
      if (graphicsObject is GraphicsShape) {
        ((GraphicsShape)graphicsObject).FillStyle = graphicsFillStyle;
      }

      // With fill style NONE the fill colour is forced to Transparent, whatever graphicsBGColor is
      // set to.
      if (graphicsFillStyle == ChemGraphicsObject.FillStyles.NONE) {
        graphicsObject.FillColor = System.Drawing.Color.Transparent;
      } else {
        graphicsObject.FillColor = graphicsBGColor;
      }

      graphicsObject.Transparent = graphicsTransparent;
    }
  }
}
