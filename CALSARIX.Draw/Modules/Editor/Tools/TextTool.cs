/*
 * Provides the editor tool that creates, selects, moves, resizes and formats rich-edit text
 * objects on the canvas. A Mode value links the mouse handlers: MouseMoved hit-tests handles of
 * selected texts to choose a resize mode and cursor, MousePressed records the press point and
 * starts either a temporary rectangle or a drag through the translate tool, MouseDragged
 * stretches, moves or outlines, and MouseReleased creates the text, applies the resize or ends the
 * drag. Init and CleanUp save and restore focus and edit settings around the active period. Host
 * events and hotkeys route to static formatting and formula helpers that wrap changes in undo
 * blocks.
 */
#region using

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Rendering.WindowLessRichEdit;
using CALSARIX.Draw.TextServicesWrapper;
using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Utils;

using IHost = CALSARIX.Draw.Rendering.WindowLessRichEdit;

#endregion

namespace CALSARIX.Draw.Modules.Editor.Tools
{
  /// <summary>
  /// This tool encapsulates clientcontrol text
  /// </summary>
  public class TextTool : GraphicsShapeToolold, IPasteSupport, IDeleteSupport
  {
    #region Constants
    //minimum movement horizontal or vertical after mousedown
    private const double dIgnoreDrag = 0.0001;
    //distance of the drag-created rectangle below which the new text object gets the AutoResizeFlag property
    private const double dIgnoreRect = 100.2;
    /// <summary>
    /// Undo block name used when a font command is applied to every selected object in
    /// DoFontCommand_SelectedObjects.
    /// </summary>
    public const string str_undo_font_style = "font style setting";

    //rich edit character effects and paragraph alignments
    private const uint CFE_BOLD = 0x0001;
    private const uint CFE_ITALIC = 0x0002;
    private const uint CFE_UNDERLINE = 0x0004;
    /// <summary>
    /// Mask covering both the subscript bit (0x00010000) and the superscript bit (0x00020000); the
    /// sub/superscript commands pass this mask with one of the two bits as the effect, whereas
    /// bold, italic and underline pass the same value as mask and effect.
    /// </summary>
    private const uint CFM_SUPERSUB = 0x00030000;
    private const uint CFE_SUBSCRIPT = 0x00010000;
    private const uint CFE_SUPERSCRIPT = 0x00020000;
    /// <summary>
    /// Paragraph alignment codes passed to CompleteSetParaAlign and GetUpdateParaAlign for the
    /// left, right and center commands.
    /// </summary>
    private const ushort PFA_LEFT = 1;
    private const ushort PFA_RIGHT = 2;
    private const ushort PFA_CENTER = 3;
 
    //GrabFocus state of the renderer container saved while the tool is active
    private bool bOldGrabFocus;
    /// <summary>
    /// Current interaction mode; OFF_OBJ and ON_OBJ allow dragging, every later value is a resize
    /// handle, and the mode also picks the cursor and the fixed corner of a resize.
    /// </summary>
    private Mode m_mode;
    /// <summary>
    /// Set by StartDrag and cleared by EndDrag, so a drag is started at most once per press and the
    /// translate tool receives the release only while a drag is in progress.
    /// </summary>
    private bool bIsDragged;
    /// <summary>
    /// True from a left press on free space until the release turns the temporary rectangle into a
    /// text, or until the rectangle's canvas object turns out to be missing.
    /// </summary>
    private bool bIsDragCreated;
    /// <summary>
    /// Tracks the left button between this tool's press and release handlers; while set, the
    /// MouseMoved handlers stop re-hit-testing handles, so the mode cannot change mid-gesture.
    /// </summary>
    private bool bLMouseIsDown;
    //True when tool is active.
    private bool bAmIActive;
    /// <summary>
    /// Set when the pointer enters a text canvas object and cleared when it leaves any object; both
    /// MouseDragged overloads ignore drags while it is false.
    /// </summary>
    private bool bInObject;

    //this point is last mouse pressing point. Used for determ if we should move or resize our clientcontrol.
    private int m_xpressed, m_ypressed;
    /// <summary>
    /// Press point in object coordinates as converted by the canvas; the pixel fields above hold
    /// the same point in screen pixels for the resize arithmetic and the click-in-place test.
    /// </summary>
    private double m_downx, m_downy;

    //bounding box of the text before resizing.
    private BoundingBox m_boundBox;

    //clientcontrol we are resizing.
    [CleanupHint(CleanupHint.Hint.SetNull)]
    private GraphicsSkText m_text;
    //invisible graphics rectangle  we are drwing when mousedown on free space to create new text box.
    [CleanupHint(CleanupHint.Hint.SetNull)]
    private GraphicsRectangle m_tempGRect;
    /// <summary>
    /// Nesting counter for UndoBeginEndLock and UndoBeginEndUnlock; the unlock side never takes it
    /// below zero.
    /// </summary>
    private int m_nLocksUndoBeginEnd;
    #endregion

    #region Our textobject hotkey names
    protected const string szAddTextUndoBlockName = "adding text";
    /// <summary>
    /// Host hotkey names handled by OnHotKey itself; formatting names such as bold are passed
    /// straight on to DoFontCommand as commands instead.
    /// </summary>
    protected const string szHotkeyEsc = "Esc";
    protected const string szHotkeyCtrlInsert = "ClipboardModified";
    protected const string szHotkeyEditNextCtrl = "GoToNextControl";
    protected const string szHotkeyEditPrevCtrl = "GoToPrevControl";
    #endregion

    #region Property data
    /// <summary>
    /// The only node type this tool reports through HandledObjectTypes.
    /// </summary>
    static readonly private NodeProperty[] TextTool_toolObjectTypes = new NodeProperty[] { GraphicsSkText.OTYPE };
    /// <summary>
    /// These flags are static, so every TextTool instance reads and changes the same values through
    /// the public accessors further down.
    /// </summary>
    protected static bool bKeepSelectiontWhenToolDeactivated = true;
    protected static bool bNoHideSelection = true;
    protected static bool bIsEnforcedJustOneSelection = true;
    #endregion
    /// <summary>
    /// Selection length seen at the previous selection-change notification, used to detect a change
    /// from an empty to a non-empty selection.
    /// </summary>
    private int oldlength = 0;
    /// <summary>
    /// The declaration order is relied on: IsGoodModeForResize treats every value after mode_ON_OBJ
    /// as a handle, mode_NE to mode_NW are the four corners and mode_North to mode_West the four
    /// edges, so inserting a value changes all three tests.
    /// </summary>
    protected enum Mode
    {
      mode_OFF_OBJ, mode_ON_OBJ, mode_NE, mode_SW, mode_SE, mode_NW, mode_North, mode_East, mode_South, mode_West
    }

  /// <summary>
  /// Pixel distance within which the pointer counts as on a handle; with 2, an edge at x = 100 is
  /// hit for any x from 98 to 102.
  /// </summary>
  private readonly int pixModeTolerance = 2;

    #region Constructors and destructors
    /// <summary>
    /// Constructs a new text-drawing tool
    /// </summary>
    public TextTool(GenericEditorModule editor, Widget w)
      : base(editor, w)
    {
      // Throws before any state is set if sketching is disabled; the translate tool created here
      // is reused for every drag this tool performs.
      DisabledToolException.TestThrowSketchEnabled();
      m_mode = Mode.mode_OFF_OBJ;
      translateTool = new TranslateObjectTool(editor, null);
    }
    #endregion

    #region Text Support data helpers
    /// <summary>
    /// Returns null when there is no canvas, so callers that dereference the result directly rely
    /// on a canvas being present.
    /// </summary>
    protected internal CHostInstaller GetHostInstaller()
    {
      Canvas theCanvas = GetCanvas();
      return theCanvas == null ? null : theCanvas.HostInstaller;
    }
    protected internal bool IsDragCreated
    {
      get
      {
        return bIsDragCreated;
      }
    }
    protected internal bool IsDragged
    {
      get
      {
        return bIsDragged;
      }
    }
    protected internal bool LMouseIsDown
    {
      get
      {
        return bLMouseIsDown;
      }
    }
    protected internal bool AmIActive
    {
      get
      {
        return bAmIActive;
      }
    }
    protected internal bool InObject
    {
      get
      {
        return bInObject;
      }
    }
    #endregion
    #region m_mode stuff
    private Mode GetMode()
    {
      return m_mode;
    }

    /// <summary>
    /// Pointer over empty space or over a text body; in both cases a press-and-drag creates or
    /// moves rather than resizes.
    /// </summary>
    private static bool IsGoodModeForDragging(Mode amode)
    {
        return (amode == Mode.mode_OFF_OBJ || amode == Mode.mode_ON_OBJ);
    }
    private static bool IsGoodModeForResize(Mode amode)
    {
      return amode > Mode.mode_ON_OBJ;
    }
    /// <summary>
    /// Edge handles, which move one side of the box without keeping the aspect ratio.
    /// </summary>
    private static bool IsGoodModeForStraightResize(Mode amode)
    {
      return amode >= Mode.mode_North && amode <= Mode.mode_West;
    }
    /// <summary>
    /// Corner handles, for which DrawResizeBox keeps the width-to-height ratio and shows the new
    /// height as a percentage.
    /// </summary>
    private static bool IsGoodModeForKeepRatioResize(Mode amode)
    {
      return amode >= Mode.mode_NE && amode <= Mode.mode_NW;
    }
    /// <summary>
    /// Maps each handle to a resize cursor: NW and SE share the NWSE diagonal, NE and SW the NESW
    /// one, East/West the horizontal and North/South the vertical arrows; ON_OBJ gives the hand and
    /// OFF_OBJ the default cursor.
    /// </summary>
    private static Cursor Mode2Cursor(Mode amode)
    {
      Cursor newCursor;
      if (amode == Mode.mode_NW)
        newCursor = Cursors.SizeNWSE;
      else if (amode == Mode.mode_SW)
        newCursor = Cursors.SizeNESW;
      else if (amode == Mode.mode_NE)
        newCursor = Cursors.SizeNESW;
      else if (amode == Mode.mode_SE)
        newCursor = Cursors.SizeNWSE;
      else if (amode == Mode.mode_East || amode == Mode.mode_West)
        newCursor = Cursors.SizeWE;
      else if (amode == Mode.mode_North || amode == Mode.mode_South)
        newCursor = Cursors.SizeNS;
      else if (amode == Mode.mode_ON_OBJ)
        newCursor = Cursors.Hand;
      else
        newCursor = Cursors.Default;
      return newCursor;
    }
    /// <summary>
    /// Pushes the cursor for the current mode to the editor and returns it so UpdateMode can hand
    /// it on to the host installer.
    /// </summary>
    private Cursor UpdateCursor()
    {
      Cursor newCursor = Mode2Cursor(GetMode());
      this.Editor.EditorCursor = newCursor;
      return newCursor;
    }
    /// <summary>
    /// Switching to OFF_OBJ drops the current text and gives the host installer the plain cursor
    /// for use outside text boxes; any other mode makes curText current and passes null instead.
    /// Setting m_mode directly, as ClepnupTempData does, leaves cursor and host unchanged.
    /// </summary>
    private void UpdateMode(Mode amode, GraphicsSkText curText)
    {
      Cursor arrowCursor = null;
      Cursor invisCursor = null;
      m_mode = amode;
      arrowCursor = UpdateCursor();
      if (amode == Mode.mode_OFF_OBJ)
      {
        m_text = null;
        invisCursor = arrowCursor;
      }
      else
        m_text = curText;
      GetHostInstaller().CursorOutOfTextBox = invisCursor;
    }
    private int xpressed
    {
      get
      {
        return m_xpressed;
      }
    }
    private int ypressed
    {
      get
      {
        return m_ypressed;
      }
    }
    private double downx
    {
      get
      {
        return m_downx;
      }
    }
    private double downy
    {
      get
      {
        return m_downy;
      }
    }
    /// <summary>
    /// Stores the press in both pixel and object coordinates; later drag, resize and click-in-place
    /// tests all measure against this point.
    /// </summary>
    private void SetLastPressPoint(MouseEventArgs e, Canvas canvas)
    {
      m_xpressed = e.X;
      m_ypressed = e.Y;
      m_downx = (canvas.objectx(e.X));
      m_downy = (canvas.objecty(e.Y));
    }
    #endregion
    #region Canvas text support helpers
    /// <summary>
    /// Returns null when there is no generic editor or drawing panel, rather than throwing.
    /// </summary>
    protected Canvas GetCanvas()
    {
      if (GenericEditor == null || GenericEditor.DrawingPanel == null)
        return null;

      return GenericEditor.DrawingPanel.RendererCanvas;
    }
    /// <summary>
    /// Null when there is no editor or its drawing panel is not a MoleculeRendererContainer; Init
    /// and CleanUp then skip saving and restoring GrabFocus.
    /// </summary>
    protected MoleculeRendererContainer GetMoleculeRendererContainer()
    {
      EditorModule editor;
      MoleculeRendererContainer mol_holder = null;
      if ((editor = this.Editor) != null)
        mol_holder = editor.DrawingPanel as MoleculeRendererContainer;
      return mol_holder;
    }
    /// <summary>
    /// Null when the canvas is not a MoleculeRenderer.
    /// </summary>
    protected MoleculeRenderer GetMoleculeRenderer()
    {
      return GetCanvas() as MoleculeRenderer;
    }

    #endregion
    #region Common helper funcs
    private GraphicsSkText CurrentGraphicsText()
    {
      return m_text;
    }
    private GraphicsSkText CurrentGraphicsTextNoAssert()
    {
      return m_text;
    }
    private GraphicsRectangle TempGRect()
    {
      return m_tempGRect;
    }
    /// <summary>
    /// Destroys the temporary creation rectangle node and forgets it; does nothing when there is
    /// none.
    /// </summary>
    private void DestroyTempGRect()
    {
      if (m_tempGRect != null)
      {
        m_tempGRect.Destroy();
        m_tempGRect = null;
      }
    }
    /// <summary>
    /// Looks up the renderer's canvas object for the text in m_text.
    /// </summary>
    private CanvasGraphicsSkText GetCurrentCanvasGraphicsSkText()
    {
      return this.Editor.Renderer.GetCanvasGraphicsSkTextOf(CurrentGraphicsText());
    }
    /// <summary>
    /// False when there is no host installer; otherwise asks the installer whether a text control
    /// is in editing mode.
    /// </summary>
    public bool IsEditingNow()
    {
      CHostInstaller host;
      bool bIsEditingNow = false;
      if ((host = GetHostInstaller()) != null)
        bIsEditingNow = host.IsEditingMode();
      return bIsEditingNow;
    }
    /// <summary>
    /// Increments and returns the lock count; pair each call with UndoBeginEndUnlock.
    /// </summary>
    public int UndoBeginEndLock()
    {
      m_nLocksUndoBeginEnd++;
      return m_nLocksUndoBeginEnd;
    }
    /// <summary>
    /// Decrements only while locked, so extra unlocks leave the count at zero; returns the new
    /// count.
    /// </summary>
    public int UndoBeginEndUnlock()
    {
      if (UndoBeginEndIsLocked())
        m_nLocksUndoBeginEnd--;
      return m_nLocksUndoBeginEnd;
    }
    private bool UndoBeginEndIsLocked()
    {
      return (m_nLocksUndoBeginEnd > 0);
    }
    #endregion
    #region Resize stuff
    /// <summary>
    /// Draws a box while resizing.
    /// </summary>
    /// <param name="e">Event.</param>
    /// <param name="canvas">Canvas resizing is in.</param>
    private bool DrawResizeBox(MouseEventArgs e, Canvas canvas)
    {

      // Draws the resize outline for the current pointer and returns whether one was drawn. On
      // every drag step it removes the previous outline, then snapshots the selected text's
      // bounding box, which is unchanged until release, so each step measures from the original
      // box. Corner modes keep the width-to-height ratio and add a percentage label at the fixed
      // corner; edge modes move one side. The outline stays on the canvas until ClearOutline, and
      // DoResize reads its size on release.
      ArrayList canvasObjects = canvas.CanvasObjects;

      // Removes the outline and label from the previous drag step so only one outline is ever
      // shown.
      ClearOutline();
      if (canvasObjects != null)
      {
        //store the sizes of the currently selected text
        BoundingBox bbox = GetCurrentCanvasGraphicsSkText().BBox;
        // Copies the four edges into a new BoundingBox kept in m_boundBox, which DoResize later
        // compares with the outline.
        m_boundBox = new BoundingBox(bbox.Left, bbox.Right, bbox.Top, bbox.Bottom);
      }

      if (m_boundBox != null)
      {
        double dx = canvas.objectx(e.X);
        double dy = canvas.objecty(e.Y);

        double left = m_boundBox.Left;
        double top = m_boundBox.Top;
        double right = m_boundBox.Right;
        double bottom = m_boundBox.Bottom;


        // Width over height of the original box; for example 20 by 10 gives 2, so a corner drag
        // that makes the width 30 sets the height to 30 / 2 = 15.
        double ratio = (m_boundBox.Width) / (m_boundBox.Height);
        // Dividing 0.4 by SkcWriter.ANGSTROMS_PER_OBJECT_UNIT gives an object-unit length that
        // offsets the label from the box edge and, scaled by POINTS_PER_OBJECT_UNIT, sets the
        // label's font size.
        double dLineWidth = 0.4 / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;

        int pixelx = e.X;
        int pixely = e.Y;

        double ratiodx = 0, ratiody = 0;

        // SW keeps the right and bottom edges fixed: the left edge follows the pointer and is
        // clamped so it cannot pass the right edge, then top is recomputed from the new width
        // through the ratio. Object y grows upward here, as top is clamped to be at least bottom.
        if (this.GetMode() == Mode.mode_SW)
        {
          // Only pixelx is read after this adjustment; when the test holds, the horizontal pixel
          // offset is replaced by one taken from the vertical pointer movement, so vertical motion
          // can also drive the corner resize.
          if ((xpressed - pixelx) < (-(ypressed - pixely)))
          {
            pixelx = xpressed + (ypressed - pixely);
          }
          else
          {
            pixely = ypressed - (xpressed - pixelx);
          }
          left += canvas.objectx(pixelx) - canvas.objectx(xpressed);
          if (left > right)
            left = right;
          top = bottom + (right - left) / ratio;
          if (top < bottom)
            top = bottom;

          ratiodx = right;
          ratiody = bottom - dLineWidth;
        }
        else if (this.GetMode() == Mode.mode_SE)
        {
          if ((pixelx - xpressed) < (-(ypressed - pixely)))
          {
            pixelx = xpressed - (ypressed - pixely);
          }
          else
          {
            pixely = ypressed - (pixelx - xpressed);
          }
          // SE keeps left and bottom fixed; right follows the pointer, is clamped at left, and top
          // is recomputed from the new width through the ratio.
          right += canvas.objectx(pixelx) - canvas.objectx(xpressed);
          if (right < left)
            right = left;
          top = bottom + (right - left) / ratio;
          if (top < bottom)
            top = bottom;

          ratiodx = left;
          ratiody = bottom - dLineWidth;
        }
        else if (this.GetMode() == Mode.mode_NW)
        {
          if ((xpressed - pixelx) < (-(pixely - ypressed)))
          {
            pixelx = xpressed + (pixely - ypressed);
          }
          else
          {
            pixely = ypressed + (xpressed - pixelx);
          }
          // NW keeps right and top fixed; the left edge follows the pointer and bottom is
          // recomputed downward from top through the ratio, clamped so it never rises above top.
          left += canvas.objectx(pixelx) - canvas.objectx(xpressed);
          if (left > right)
            left = right;
          bottom = top - (right - left) / ratio;
          if (bottom > top)
            bottom = top;

          ratiodx = right;
          ratiody = top + dLineWidth;

        }
        else if (this.GetMode() == Mode.mode_NE)
        {
          if ((pixelx - xpressed) < (-(pixely - ypressed)))
          {
            pixelx = xpressed + (ypressed - pixely);
          }
          else
          {
            pixely = ypressed - (xpressed - pixelx);
          }
          // NE keeps left and top fixed; right follows the pointer, is clamped at left, and bottom
          // is recomputed from top through the ratio.
          right += canvas.objectx(pixelx) - canvas.objectx(xpressed);
          if (right < left)
            right = left;
          bottom = top - (right - left) / ratio;
          if (bottom > top)
            bottom = top;

          ratiodx = left;
          ratiody = top + dLineWidth;
        }
        else if (this.GetMode() == Mode.mode_North)
        {
          // Edge modes shift only the named side by the pointer's travel since the press and leave
          // the ratio free.
          top += canvas.objecty(pixely) - canvas.objecty(ypressed);
        }
        else if (this.GetMode() == Mode.mode_South)
        {
          bottom += canvas.objecty(pixely) - canvas.objecty(ypressed);
        }
        else if (this.GetMode() == Mode.mode_East)
        {
          right += canvas.objectx(pixelx) - canvas.objectx(xpressed);
        }
        else if (this.GetMode() == Mode.mode_West)
        {
          left += canvas.objectx(pixelx) - canvas.objectx(xpressed);
        }

        // The outline is a non-selectable black rectangle stored in boundCanvObj, which DoResize
        // reads to compute the scale factors.
        boundCanvObj = new CanvasRectangle(
            left, top, right, bottom,
            System.Drawing.Color.Empty, System.Drawing.Color.Black);
        boundCanvObj.Selectable = false;
        canvas.Add(boundCanvObj);

        double newHeight = boundCanvObj.BBox.Height;
        double oldHeight = m_boundBox.Height;
        // Percentage of the original height; for example a height of 10 growing to 15 gives 150,
        // truncated to an integer for the label text.
        double ratioInPercent = (((newHeight) * 100.0) / oldHeight);

        // Only corner modes show the label, placed at the fixed corner and pushed outside the box
        // by dLineWidth.
        if (IsGoodModeForKeepRatioResize(GetMode()))
        {
          ratioLabel = new CanvasText(ratiodx, ratiody,
              (float) (dLineWidth * SkcWriter.POINTS_PER_OBJECT_UNIT), canvas, string.Empty + (int) ratioInPercent + "%");
          ratioLabel.Selectable = false;
          canvas.Add(ratioLabel);
        }
        // False is returned only when no bounding box has been captured.
        return true;

      }
      return false;
    }

    private void DoResize(MouseEventArgs eReleaseEvent)
    {

      // Applies the resize on release. The scale factors are the outline's size over the original
      // box (30 by 15 against 20 by 10 gives 1.5 and 1.5), and the anchor passed to Resize is the
      // corner opposite the dragged handle, matching the edges DrawResizeBox kept fixed. The
      // change runs in a resize undo block, then the outline is removed, the canvas rebuilt and
      // repainted, and the editor told the two ratios.
      CanvasGraphicsSkText cText = GetCurrentCanvasGraphicsSkText();
      Mode modeResize = GetMode();
      Canvas canvas = GetCanvas();

      // Nothing changes when the current text has no canvas object.
      if (cText == null)
        return;

      this.Editor.BeginUndoBlock("resize");

      double left, top; //the corner that will not move

      double ratioX = boundCanvObj.BBox.Width / m_boundBox.Width;
      double ratioY = boundCanvObj.BBox.Height / m_boundBox.Height;

      // Edge modes also take their anchor from a corner: North and West use right/bottom like SW,
      // South and East use left/top like NE; the ratio along the untouched axis is 1, so only one
      // dimension changes.
      if (modeResize == Tools.TextTool.Mode.mode_SW || modeResize == Tools.TextTool.Mode.mode_North || modeResize == Tools.TextTool.Mode.mode_West)
      {
        left = m_boundBox.Right;
        top = m_boundBox.Bottom;
      }
      else if (modeResize == Tools.TextTool.Mode.mode_SE)
      {
        left = m_boundBox.Left;
        top = m_boundBox.Bottom;
      }
      else if (modeResize == Tools.TextTool.Mode.mode_NW)
      {
        left = m_boundBox.Right;
        top = m_boundBox.Top;
      }
      else if (modeResize == Tools.TextTool.Mode.mode_NE || modeResize == Tools.TextTool.Mode.mode_South || modeResize == Tools.TextTool.Mode.mode_East)
      {
        left = m_boundBox.Left;
        top = m_boundBox.Top;
      }
      else
        return;

      // Passes the fixed corner and the two scale factors to the text node's Resize.
      cText.GetGraphicsSkText().Resize(left, top, ratioX, ratioY);

      this.Editor.EndUndoBlock();


      ClearOutline();
      canvas.UpdateContents();
      canvas.ParentComponent.Invalidate();
      canvas.ParentComponent.Refresh();
      this.Editor.AfterResize(ratioX, ratioY);
    }
    #endregion
    #region Mouse Routines
    /// <summary>
    /// Exposes the text under manipulation to the base tool; null in OFF_OBJ mode.
    /// </summary>
    protected override GraphicsObject CurrentGraphicsObject
    {
      get
      {
        return m_text;
      }
    }

    /// <summary>
    /// This finds active clientcontrol that ptPixHit actually hit. It find only selected textobjects
    /// </summary>
    /// <param name="e">This is used to determ hit point.</param>
    /// <param name="outMode">Mode that ptPixHit hit. It's set to 0 if no selected text was hit
    /// </param>
    /// <returns></returns>
    protected GraphicsSkText FindSelectionHit(MouseEventArgs e, out Mode outMode)
    {
      // Returns the selected text whose handle lies under the pointer and the matching handle mode
      // through outMode. Hosts are scanned from the last index down, and the first handle within
      // pixModeTolerance wins; a text's body is never reported, so outMode is either OFF_OBJ with
      // a null result or a resize mode. On the left edge Top maps to SW, Bottom to NW and the
      // middle to West; on the right edge Top to SE, Bottom to NE, middle to East; at the
      // horizontal middle Top to North and Bottom to South.
      int ptPixHitx = e.X, ptPixHity = e.Y;
      Mode retMode = Mode.mode_OFF_OBJ;
      GraphicsSkText curText = null;
      GraphicsSkText retText = null;
      //We must accept hits for selected textobjects only ////////////////////////
      IHost.CHostInstaller myhost = GetCanvas().HostInstaller;
      int nCount = myhost.Count;
      while (nCount > 0)
      {
        IHost.IMyRichEditCtrl pCurrentHost = myhost[--nCount];
        //Now we know this is our textobject.
        CanvasGraphicsSkText canvasText = GetCanvas().FindGraphicsSkTextForHost(pCurrentHost);
        // Unselected texts are skipped, so handles exist only on selected texts.
        if (canvasText != null && canvasText.Selected)
        {
          //Now we know textobject is selected what is real object's bountding box?
          BoundingBox boxCurrentText = canvasText.BBox;
          //find selection items pixel coords.
          int l = (int) TheCanvas.screenx(boxCurrentText.Left);
          int t = (int) TheCanvas.screeny(boxCurrentText.Top);
          int r = (int) TheCanvas.screenx(boxCurrentText.Right);
          int b = (int) TheCanvas.screeny(boxCurrentText.Bottom);

          // curText is overwritten for each selected text examined; it is returned only when a
          // break left a mode set, so it is the text whose handle matched.
          curText = canvasText.GetGraphicsSkText();
          if (Math.Abs(l - ptPixHitx) <= pixModeTolerance)
          {
            if (Math.Abs(t - ptPixHity) <= pixModeTolerance)
            {

              retMode = Mode.mode_SW;
              break;
            }
            if (Math.Abs(b - ptPixHity) <= pixModeTolerance)
            {
              retMode = Mode.mode_NW;
              break;
            }
            // The midpoint uses integer division; with t = 10 and b = 31 it is 20, and any y from
            // 18 to 22 hits.
            if (Math.Abs(((b + t) / 2) - ptPixHity) <= pixModeTolerance)
            {
              retMode = Mode.mode_West;
              break;
            }
          }
          else if (Math.Abs(r - ptPixHitx) <= pixModeTolerance)
          {
            if (Math.Abs(t - ptPixHity) <= pixModeTolerance)
            {
              retMode = Mode.mode_SE;
              break;
            }
            if (Math.Abs(b - ptPixHity) <= pixModeTolerance)
            {
              retMode = Mode.mode_NE;
              break;
            }
            if (Math.Abs(((b + t) / 2) - ptPixHity) <= pixModeTolerance)
            {
              retMode = Mode.mode_East;
              break;
            }
          }
          else if (Math.Abs(((l + r) / 2) - ptPixHitx) <= pixModeTolerance)
          {
            if (Math.Abs(t - ptPixHity) <= pixModeTolerance)
            {
              retMode = Mode.mode_North;
              break;
            }
            if (Math.Abs(b - ptPixHity) <= pixModeTolerance)
            {
              retMode = Mode.mode_South;
              break;
            }
          }
        }
      }
      outMode = retMode;
      if (retMode != Mode.mode_OFF_OBJ)
        retText = curText;

      return retText;
    }

    /// <summary>
    /// Resets all gesture state at once: destroys the temporary rectangle, clears the outline,
    /// drops the current text and sets OFF_OBJ without going through UpdateMode, so cursor and host
    /// installer keep their current values.
    /// </summary>
    protected void ClepnupTempData()
    {
      DestroyTempGRect();
      ClearOutline();
      m_mode = Mode.mode_OFF_OBJ;
      bIsDragCreated = false;
      bIsDragged = false;
      bLMouseIsDown = false;
      bInObject = false;
      m_text = null;
    }
    #endregion


    /// <summary>
    /// Compares the first two points and swaps their x values when the first is larger, then does
    /// the same for y independently; for example (5, 1) and (2, 4) become (2, 1) and (5, 4). The
    /// array needs at least two entries.
    /// </summary>
    private static void NormalizeInitCoords(Point3d[] coords)
    {
      double tmp;
      Point3d p1 = coords[0];
      Point3d p2 = coords[1];
      if (p1.x > p2.x)
      {
        tmp = p1.x;
        p1.x = p2.x;
        p2.x = tmp;
      }
      if (p1.y > p2.y)
      {
        tmp = p1.y;
        p1.y = p2.y;
        p2.y = tmp;
      }
    }
    //Callback for the text hosts' keystroke sender.
    private void OnHotKey(IHost.IMyRichEditCtrl sender, IHost.CHotKeyInfo info)
    {
      // Dispatches host hotkeys by registered name: Esc leaves editing mode, the clipboard name
      // runs the editor's clipboard handler, the F7 names move editing to the next or previous
      // control only while editing, formula toggles formula mode, and any other name, such as
      // bold, is applied as a font command to the sending control.
      IHost.IMyRichEditFactory pFactory = sender.GetFactory();
      switch (info.Name)
      {
        case szHotkeyEsc:
          pFactory.StopEditingMode();
          break;
        case szHotkeyCtrlInsert:
          this.Editor.HandleClipboardChange(null, null);
          break;
        case szHotkeyEditNextCtrl:
          if (!pFactory.IsEditingMode())
            break;
          pFactory.SetActiveControl(pFactory.GetNextCtrl(sender), true);
          break;
        case szHotkeyEditPrevCtrl:
          if (!pFactory.IsEditingMode())
            break;
          pFactory.SetActiveControl(pFactory.GetPrevCtrl(sender), true);
          break;
        case "formula":
          DoFormulaCommand_Single(this.Editor);
          break;
        default:
          DoFontCommand(this.Editor, sender as IHost.CTxtWinHostF, info.Name);
          break;
      }
    }
    /// <summary>
    /// Wires this tool to the host installer, top form and editor: text host selection, focus and
    /// mouse events, formatting hotkeys, window activation for suspending and restoring editing,
    /// and editor data changes for resetting gesture state. Subscriptions are added with +=, so
    /// each further run adds another delivery of every event; Init calls it only while
    /// OneTimeInitHasBeenDone is false.
    /// </summary>
    private void OneTimeInitialize()
    {
      // from Sketcher
      CHostInstaller host = GetHostInstaller();
      EditorModule editor = this.Editor;
      MoleculeRendererContainer theContainer = GetMoleculeRendererContainer();
      Form form = editor.GetTopForm();
      host.SelectionChange += new IHost.SelectionChangedHandler(this.OnTxtSelectionChanged);
      host.SysCmdPreProcessEvent += new IHost.SysCmdPreProcessHandler(this.OnSysCmdPreProcess);
      host.SysCmdPostProcessEvent += new IHost.SysCmdPostProcessHandler(this.OnSysCmdPostProcess);
      host.SetFocusEvent += new IHost.SetFocusHandler(this.OnTextObjectSetFocus);
      host.KillFocusEvent += new IHost.KillFocusHandler(this.OnTextObjectKillFocus);
      host.LMouseDownEvent += new IHost.MouseDownEventHandler(this.OnTextObjectLMouseDown);
      host.RMouseDownEvent += new IHost.MouseDownEventHandler(this.OnTextObjectRMouseDown);

      // Each formatting name registered here is the command string OnHotKey passes to
      // DoFontCommand, except formula, which OnHotKey handles itself.
      host.RegisterHotkey(Keys.B, false, true, "bold");
      host.RegisterHotkey(Keys.I, false, true, "italic");
      host.RegisterHotkey(Keys.U, false, true, "underline");
      host.RegisterHotkey(Keys.F9, false, true, "superscript");
      host.RegisterHotkey(Keys.F10, false, true, "subscript");
      host.RegisterHotkey(Keys.Space, false, true, "regular_text");
      host.RegisterHotkey(Keys.F, false, true, "formula");
      host.RegisterHotkey(Keys.Escape, false, false, szHotkeyEsc);
      host.RegisterHotkey(Keys.Insert, false, true, szHotkeyCtrlInsert, true);
      host.RegisterHotkey(Keys.F7, false, true, szHotkeyEditNextCtrl);
      // F7 is registered twice, differing only in the first flag, giving separate names for moving
      // to the next and to the previous control.
      host.RegisterHotkey(Keys.F7, true, true, szHotkeyEditPrevCtrl);
      host.HotKeyEvent += new IHost.HotKeyHandler(this.OnHotKey);
      // Form and editor subscriptions are skipped when either one is null.
      if (form != null)
      {
        form.Activated += new EventHandler(this.TextTool_OnMainWndActivated);
        form.Deactivate += new EventHandler(this.TextTool_OnMainWndDeactivate);
      }
      if (editor != null)
        editor.EditorDataChanged += new EditorModule.EditorDataChangedEventHandler(OnEditorDataChanged);
    }

    /// <summary>
    /// Starts a drag of the given text once per gesture: closes any open undo block, makes the text
    /// current in ON_OBJ mode, marks the drag and passes the press to the translate tool, whose
    /// answer decides whether the event is consumed. A second call while dragging does nothing and
    /// returns false.
    /// </summary>
    protected bool StartDrag(MouseEventArgs e, CanvasGraphicsSkText pCanvText)
    {
      bool bConsumeEvent = false;
      if (!IsDragged)
      {
        GraphicsSkText pText = pCanvText.GetGraphicsSkText();
        this.Editor.EndUndoBlock();
        UpdateMode(Mode.mode_ON_OBJ, pText);
        bIsDragged = true;
        bConsumeEvent = translateTool.MousePressed(e, pCanvText);
      }
      return bConsumeEvent;
    }

    /// <summary>
    /// Finishes a drag begun by StartDrag by handing the release to the translate tool and closing
    /// the undo block; returns true only if a drag was running, so a later call after the drag
    /// already ended does nothing.
    /// </summary>
    protected bool EndDrag(MouseEventArgs e, Canvas canvas)
    {
      bool bConsumeEvent = false;
      if (IsDragged)
      {
        bIsDragged = false;
        translateTool.MouseReleased(e, canvas);
        this.Editor.EndUndoBlock();
        bConsumeEvent = true;
      }
      return bConsumeEvent;
    }

    #region GenericTool overridden members
    /// <summary>
    /// Activates the tool only when the editor has tabs; otherwise returns true without doing
    /// anything. On activation it wires events once, saves the container's GrabFocus and turns it
    /// off, clears the selection, refreshes and allows the text hosts to edit. bAmIActive blocks a
    /// repeat before CleanUp, and it stays false if the base Init fails.
    /// </summary>
    public override bool Init()
    {
      bool bOk = true;
      if (this.Editor.HasTabs)
      {
        EditorModule editor = this.Editor;
        Canvas canvas = GetCanvas();
        MoleculeRendererContainer theContainer = null;
        if (!OneTimeInitHasBeenDone) OneTimeInitialize();
        if (!bAmIActive)
        {
          if ((bOk = base.Init()))
          {
            bAmIActive = true;
            //taken from sketcher
            if (editor != null)
            {
              if ((theContainer = GetMoleculeRendererContainer()) != null)
              {
                bOldGrabFocus = theContainer.GrabFocus;
                theContainer.GrabFocus = false;
              }
            }

            this.Editor.UnselectAll();
            this.Editor.Renderer.Refresh();
            if (canvas != null)
              canvas.HostInstaller.AllowEditFlag = true;
          }
        }
      }
      return bOk;
    }
    /// <summary>
    /// Unless this tool is the active one, updates the cached canvas data and deletes ghost texts.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public override void RunBeforeAction(object sender, EventArgs e)
    {
      // Runs the base step first; the cache update and ghost-text removal are skipped whenever
      // this tool is the editor's tool, directly or inside a MultiTool.
      base.RunBeforeAction(sender, e);
      GenericEditorTool tool = Editor.GenericTool;
      if (tool == this || (tool is MultiTool && ((MultiTool) tool).ContainsTool(this)))
        return;
      Canvas editorCanvas = this.Editor.Renderer;
      editorCanvas.UpdateCachedData_All();
      Editor.Molecule.DeleteGhostTexts();
    }

    /// <summary>
    /// Cleans up things before the tool is switched to another tool.
    /// Called right before the tool is replaced.
    /// </summary>
    public override void CleanUp()
    {
      // Reverses Init: edits are disallowed, the tool marked inactive, gesture state reset,
      // GrabFocus restored from the value Init saved, and any active control's selection collapsed
      // to the start. bOldGrabFocus is then reset to true, so a CleanUp without a matching Init
      // restores true.
      if (this.Editor.HasTabs)
      {
        Canvas canvas;
        //taken from sketcher
        if ((canvas = GetCanvas()) != null)
          canvas.HostInstaller.AllowEditFlag = false;

        bAmIActive = false;
        base.CleanUp();
        ClepnupTempData();
        MoleculeRendererContainer theContainer;
        if ((theContainer = GetMoleculeRendererContainer()) != null) theContainer.GrabFocus = bOldGrabFocus;
        bOldGrabFocus = true;
        if (canvas != null && canvas.HostInstaller.GetActiveCtrl() != null)
          ((CTxtWinHost) canvas.HostInstaller.GetActiveCtrl()).SetSel(0, 0);

        // Ghost texts are removed on leaving the tool as well as in RunBeforeAction.
        Editor.Renderer.UpdateCachedData_All();
        Editor.Molecule.DeleteGhostTexts();
      }
    }

    /// <summary>
    /// Returns a list of NodeProperty types that this tool handles.
    /// </summary>
    /// <returns></returns>
    public override CALSARIX.Draw.Nodes.NodeProperty[] HandledObjectTypes
    {
      get { return TextTool_toolObjectTypes; }
    }

    /// <summary>
    /// Handles keydown events
    /// </summary>
    /// <param name="ev"></param>
    /// <param name="canvas"></param>
    /// <returns></returns>
    public override bool KeyDown(KeyEventArgs ev, Canvas canvas)
    {
      // Arrow-key movement is tried first; when MoveWithArrowKey returns false the key goes to the
      // base handler.
      return this.Editor.MoveWithArrowKey(ev, canvas) || base.KeyDown(ev, canvas);
    }
    /// <summary>
    /// handles KeyDown event for CanvasObjects
    /// </summary>
    /// <param name="ev"></param>
    /// <param name="canvasObj"></param>
    /// <returns></returns>
    public override bool KeyDown(KeyEventArgs ev, CanvasObject canvasObj)
    {
      // Forwards object key events to the canvas overload whenever the object has a canvas.
      Canvas canvas = canvasObj.TheCanvas;
      if (canvas != null)
        return this.KeyDown(ev, canvas);
      return base.KeyDown(ev, canvasObj);
    }

    /// <summary>
    /// Handles mousepressed events.
    /// </summary>
    /// <param name="e">Event data.</param>
    /// <param name="canvas">Canvas.</param>
    /// <returns>Tell if event has been consumed.</returns>
    public override bool MousePressed(MouseEventArgs e, Canvas canvas)
    {
      // Left press on the canvas. In OFF_OBJ mode it starts creating a text: a temporary rectangle
      // node anchored at the press point is added to the molecule, the selection cleared and any
      // earlier text edit closed; if the renderer has no canvas rectangle for it, creation is
      // abandoned. Otherwise, with a current text in a drag-capable mode a drag starts, while in a
      // resize mode no drag starts but the press point recorded here is what DrawResizeBox
      // measures from. Any canvas object found is selected; other buttons go to the base.
      MoleculeRenderer rmCanvas = (MoleculeRenderer) canvas;
      Mode curMode = GetMode();
      CanvasObject hitCanvas = null;
      bool bConsumeEvent = true;
      switch (e.Button)
      {
        case MouseButtons.Left:
          SetLastPressPoint(e, canvas);
          bLMouseIsDown = true;
          if (curMode == Mode.mode_OFF_OBJ)
          {
            DestroyTempGRect();
            m_tempGRect = new GraphicsRectangle(new Point3d(downx, downy));
            bIsDragCreated = true;
            this.Editor.UnselectAll();
            this.Editor.EndUndoBlock(); // make sure previous text edit object is serialized
            rmCanvas.Molecule.AddChild(TempGRect());
            // The renderer is refreshed before the lookup below, which searches its canvas objects
            // for the new rectangle.
            this.Editor.Renderer.Refresh();
            hitCanvas = this.Editor.Renderer.GetFirstCanvasObjectOfTypeForNode(TempGRect(), typeof(CanvasGraphicsRectangle));
            if (hitCanvas == null)
            {
              bIsDragCreated = false;
              DestroyTempGRect();
            }
          }
          else if (CurrentGraphicsText() != null)
          {
            this.Editor.Renderer.Refresh();
            if (((hitCanvas
                  = this.Editor.Renderer.GetFirstCanvasObjectForNode(CurrentGraphicsText()))
                 != null))
              if (IsGoodModeForDragging(curMode))
              {
                StartDrag(e, GetCurrentCanvasGraphicsSkText());
              }
          }
          if (hitCanvas != null)
            hitCanvas.Select();
          break;

        default:
          bConsumeEvent = base.MousePressed(e, canvas);
          break;
      }
      return bConsumeEvent;
    }

    public override bool MousePressed(MouseEventArgs e, CanvasObject cObj)
    {
      // Left press on an object: in a drag-capable mode a drag starts only when the host installer
      // reports the point inside a text box, and otherwise the event still counts as consumed; in
      // a resize mode the base tool handles it. Other buttons go to the base canvas handler.
      bool bConsumeEvent = true;
      switch (e.Button)
      {
        case MouseButtons.Left:
          SetLastPressPoint(e, cObj.TheCanvas);
          bLMouseIsDown = true;
          if (IsGoodModeForDragging(m_mode))
          {
            if (GetHostInstaller().HitTest(e.X, e.Y) == IHost.HitType.HIT_INSIDE)
              bConsumeEvent = StartDrag(e, cObj as CanvasGraphicsSkText);
          }
          else
            bConsumeEvent = base.MousePressed(e, cObj);
          break;
        default:
          bConsumeEvent = base.MousePressed(e, TheCanvas);
          break;
      }
      return bConsumeEvent;
    }

    /// <summary>
    /// Handles the MouseDragged event.
    /// </summary>
    /// <param name="e">Event data for the mousedrag.</param>
    /// <param name="canvas">Canvas that mouse is being dragged in.</param>
    public override bool MouseDragged(MouseEventArgs e, Canvas canvas)
    {
      // Handles drags only while the pointer is in a text object. Resize modes redraw the outline;
      // drag-capable modes either stretch the temporary rectangle, or failing that the current
      // text, from the press point to the pointer, or, once a drag is running, forward to the
      // translate tool.
      Mode curMode = GetMode();
      bool bConsumeEvent = false;
      if (bInObject)
      {
        switch (e.Button)
        {
          case MouseButtons.Left:
            if (IsGoodModeForResize(curMode))
            {
              bConsumeEvent = DrawResizeBox(e, canvas);
            }
            else if (IsGoodModeForDragging(curMode))
            {
              double xpos = (canvas.objectx(e.X));
              double ypos = (canvas.objecty(e.Y));
              // consume the event only if pointer has actyally moved
              bool bSamePos = Math.Abs(downx - xpos) < dIgnoreDrag && Math.Abs(downy - ypos) < dIgnoreDrag;
              if (bLMouseIsDown && !bSamePos)
              {
                if (!bIsDragged)
                {
                  // The two corners are the press point and the pointer in object coordinates;
                  // they are stored unordered and sorted only when the text is created.
                  Point3d[] coords = new Point3d[2];
                  coords[0] = new Point3d(downx, downy);
                  coords[1] = new Point3d(xpos, ypos);
                  if (TempGRect() != null)
                    TempGRect().Coords = coords;
                  else if (CurrentGraphicsText() != null)
                    CurrentGraphicsText().Coords = coords;
                  bConsumeEvent = true;
                }
                else
                {
                  bConsumeEvent = translateTool.MouseDragged(e, canvas);
                }
              }
              else
              {
                bConsumeEvent = translateTool.MouseDragged(e, canvas);
              }
            }
            break;
          default:
            bConsumeEvent = base.MouseDragged(e, canvas);
            break;
        }
      }
      return bConsumeEvent;
    }

    public override bool MouseDragged(MouseEventArgs e, CanvasObject cObj)
    {
      // Routes object drags to the canvas overload: text objects use their own canvas, the
      // temporary rectangle uses this tool's canvas, and other objects are ignored for the left
      // button.
      bool bConsumeEvent = false;
      if (bInObject)
      {
        switch (e.Button)
        {
          case MouseButtons.Left:
            if (cObj is CanvasGraphicsSkText)
              bConsumeEvent = MouseDragged(e, cObj.TheCanvas);
            else if (cObj is CanvasGraphicsRectangle)
              bConsumeEvent = MouseDragged(e, GetCanvas());
            break;
          default:
            bConsumeEvent = base.MouseDragged(e, cObj);
            break;
        }
      }
      return bConsumeEvent;
    }
    /// <summary>
    /// Handles mouserelease for a textobject canvas.
    /// </summary>
    /// <param name="e"></param>
    /// <param name="canvas"></param>
    /// <returns></returns>
    public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
    {
      // Left release on the canvas. Outside resize modes a pending drag-created rectangle becomes
      // a new text node; in resize modes the resize is applied and the mode reset; in every case a
      // running drag is then ended.
      Mode curMode = GetMode();
      bool bConsumeEvent = false;
      switch (e.Button)
      {
        case MouseButtons.Left:

          // Closes any open undo block first so the creation or resize below gets its own block.
          this.Editor.EndUndoBlock();

          base.MouseReleased(e, canvas);
          bLMouseIsDown = false;
          if (!IsGoodModeForResize(curMode))
          {
            if (bIsDragCreated && TempGRect() != null)
            {
              bool bIgnoreRect = false;
              Point3d[] pts = TempGRect().Coords;
              // A rectangle whose corners are closer than dIgnoreRect marks the text as
              // auto-resizing; a click in place gives distance 0 and sets AutoResizeFlag, while
              // corners 150 units apart keep the drawn box.
              if (pts[0].Distance(pts[1]) < dIgnoreRect)
                bIgnoreRect = true;
              // create graphicsobject node and connect it to the molecule
              GraphicsSkText pNewGSkText = new GraphicsSkText();
              Point3d[] coords_clone = (Point3d[]) (pts.Clone());
              // defer creation of canvas objects until editing starts
              this.Editor.textControlModule.bTextJustCreatedInTextTool = true;
              this.Editor.textControlModule.textThatWasCreated = pNewGSkText;
              NormalizeInitCoords(coords_clone);
              pNewGSkText.Coords = coords_clone;
              pNewGSkText.AutoResizeFlag = bIgnoreRect;
              m_text = pNewGSkText;
              DestroyTempGRect();
              // The addition is recorded as one TextAddCompountEdit in its own undo block, which
              // also covers the removal of empty texts below.
              this.Editor.BeginUndoBlock(szAddTextUndoBlockName,
                  new TextAddCompountEdit(szAddTextUndoBlockName,
                      pNewGSkText, canvas, this.Editor.UndoManager));

              #region Remove all empty texts found in the molecule.
              ArrayList textAarray = Editor.Molecule.GetChildrenOfType(GraphicsSkText.OTYPE);
              if (textAarray != null)
              {
                // Iterates a copy so destroying texts inside the loop cannot change the list being
                // enumerated.
                textAarray = new ArrayList(textAarray);
                foreach (GraphicsSkText gsText in textAarray)
                {
                  var eachCObj = this.Editor.Renderer.GetCanvasObjectsForNode(gsText);
                  foreach (CanvasObject cObj in eachCObj)
                  {
                    // A text is destroyed when any of its rich-edit canvas objects holds no text.
                    if ((cObj is CanvasGraphicsSkText) &&
                        ((CanvasGraphicsSkText) cObj).rich_edit.GetTextLength() == 0)
                    {
                      gsText.Destroy();
                    }
                  }
                }
              }
              #endregion Remove all empty texts found in the molecule.

              this.Editor.Molecule.AddChild(pNewGSkText);
              this.Editor.EndUndoBlock();

              // render graphicsobject
              this.Editor.Renderer.UpdateContents();
              GetMoleculeRenderer().ShouldSetFocusToNextCreatedRichEdit = true;
              bIsDragCreated = false;
              UpdateCursor();
            }
          }
          // Handle resize stuff
          else if (IsGoodModeForResize(curMode))
          {
            // DoResize uses the outline drawn during the drag; the mode is then cleared so the
            // next MouseMoved re-hit-tests handles.
            DoResize(e);
            UpdateMode(Mode.mode_OFF_OBJ, null);
            this.Editor.Renderer.UpdateContents();
          }
          // Runs on every left release; it acts only if a drag is running.
          EndDrag(e, canvas);
          bConsumeEvent = true;
          break;
        default:
          bConsumeEvent = base.MouseReleased(e, canvas);
          break;
      }
      return bConsumeEvent;
    }
    public override bool MouseReleased(MouseEventArgs e, CanvasObject cObj)
    {
      GraphicsSkText graphicsText = null;
      // Left release on an object; non-text objects go to the canvas overload. Without Shift, the
      // clicked text becomes the only selection only when the release is at the press pixel or
      // nothing is selected, so the end of a drag keeps the current selection; with Shift its
      // selection is toggled. The canvas overload then finishes creation, resize or drag, and the
      // event is always consumed in resize modes.
      CanvasGraphicsSkText cSkText = cObj as CanvasGraphicsSkText;
      Canvas canvas = cObj.TheCanvas;
      Mode curMode = GetMode();
      bool bConsumeEvent = false;
      if (cSkText == null)
        return MouseReleased(e, canvas);
      switch (e.Button)
      {
        case MouseButtons.Left:
          bLMouseIsDown = false;
          graphicsText = cSkText.GetGraphicsSkText();
          // In OFF_OBJ mode the text is not made current, so UpdateMode below leaves m_text null.
          graphicsText = curMode == Mode.mode_OFF_OBJ ? null : graphicsText;
          if ((Control.ModifierKeys & Keys.Shift) == 0)
          {
            int posX = e.X;
            int posY = e.Y;
            if (xpressed == posX && ypressed == posY || this.Editor.Selection.Count == 0)
            {
              this.Editor.UnselectAll();
              cObj.Select();
              UpdateMode(curMode, graphicsText);
            }
          }
          else
          {
            if (cObj.Selected) cObj.Unselect();
            else cObj.Select();
            UpdateMode(curMode, graphicsText);
          }
          if (curMode > Mode.mode_ON_OBJ)
          {
            MouseReleased(e, canvas);
            bConsumeEvent = true;
          }
          else
            bConsumeEvent = MouseReleased(e, canvas);
          // The canvas overload above normally ends the drag already; this call then finds no drag
          // and does nothing.
          EndDrag(e, canvas);
          break;
        default:
          bConsumeEvent = base.MouseReleased(e, cObj);
          break;
      }
      return bConsumeEvent;
    }

    /// <summary>
    /// Handle mouse moved event.
    /// This is for mouse cursor changes.
    /// </summary>
    /// <param name="e">Event data.</param>
    /// <param name="canvasObject">Canvas object that mouse was moved in.</param>
    public override bool MouseMoved(MouseEventArgs e, CanvasObject canvasObject)
    {
      // With the button up, handles are re-hit-tested on every move so mode and cursor follow the
      // pointer; over a handle, that text's control is made the active one with false as the
      // second argument, as OnTextObjectLMouseDown also does. Always returns false, leaving the
      // move unconsumed.
      if (!LMouseIsDown)
      {
        GetMode();
        Mode mode;
        GraphicsSkText cText = FindSelectionHit(e, out mode);
        UpdateMode(mode, cText);
        if (IsGoodModeForResize(mode))
        {
          if (this.Editor != null && this.Editor.Renderer != null)
          {
            IHost.IMyRichEditCtrl rich_ctrl;
            if ((rich_ctrl = this.Editor.Renderer.GetRichEditForText(cText)) != null)
              rich_ctrl.GetFactory().SetActiveControl(rich_ctrl, false);
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Same handling as the object overload, for moves over the canvas itself.
    /// </summary>
    public override bool MouseMoved(MouseEventArgs e, Canvas canvas)
    {
      if (!LMouseIsDown)
      {
        GetMode();
        Mode mode;
        GraphicsSkText cText = FindSelectionHit(e, out mode);
        UpdateMode(mode, cText);
        if (IsGoodModeForResize(mode))
        {
          if (this.Editor != null && this.Editor.Renderer != null)
          {
            IHost.IMyRichEditCtrl rich_ctrl;
            if ((rich_ctrl = this.Editor.Renderer.GetRichEditForText(cText)) != null)
              rich_ctrl.GetFactory().SetActiveControl(rich_ctrl, false);
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Ignored while the host installer reports the left button down, so passing over texts
    /// mid-gesture changes nothing. Entering a text sets bInObject and, when no creation or drag is
    /// running and the mode is OFF_OBJ, switches to ON_OBJ for the hand cursor.
    /// </summary>
    public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
    {
      bool bConsumeEvent = false;
      if (!GetHostInstaller().IsLButtonDown())
      {
        CanvasGraphicsSkText cSkText = canvasObject as CanvasGraphicsSkText;
        if (cSkText != null)
        {
          bInObject = true;
          //cursor change support.
          if (!bIsDragCreated && !IsDragged && GetMode() == Mode.mode_OFF_OBJ)
            UpdateMode(Mode.mode_ON_OBJ, cSkText.GetGraphicsSkText());
        }
        bConsumeEvent = base.ObjectEntered(e, canvasObject);
      }
      return bConsumeEvent;
    }
    /// <summary>
    /// Counterpart of ObjectEntered: clears bInObject and returns from ON_OBJ to OFF_OBJ under the
    /// same conditions, leaving resize modes untouched.
    /// </summary>
    public override bool ObjectExited(MouseEventArgs e, CanvasObject canvas)
    {
      bool bConsumeEvent = false;
      if (!GetHostInstaller().IsLButtonDown())
      {
        bConsumeEvent = base.ObjectExited(e, canvas);
        bInObject = false;
        //cursor change support.
        if (!bIsDragCreated && !IsDragged && GetMode() == Mode.mode_ON_OBJ)
          UpdateMode(Mode.mode_OFF_OBJ, null);
      }
      return bConsumeEvent;
    }

    /// <summary>
    /// Drag-over events are delegated entirely to the translate tool.
    /// </summary>
    public override bool MouseDragOver(DragEventArgs dragEvent, Canvas canvas)
    {
      return translateTool.MouseDragOver(dragEvent, canvas);
    }

    /// <summary>
    /// True when the clipboard offers RTF, plain text or Unicode text; any other content does not
    /// enable pasting into a text.
    /// </summary>
    public static bool ClipDataPresent_TextTool()
    {
      IDataObject pIDataObject = System.Windows.Forms.Clipboard.GetDataObject();
      bool clipboardDataPresent = false;
      if (pIDataObject.GetDataPresent(DataFormats.Rtf, false))
      {
        clipboardDataPresent = true;
      }
      else if (pIDataObject.GetDataPresent(DataFormats.Text, false))
      {
        clipboardDataPresent = true;
      }
      if (pIDataObject.GetDataPresent(DataFormats.UnicodeText, false))
        clipboardDataPresent = true;

      return clipboardDataPresent;
    }


    //--------------------------------------------------------------------------

    // OUR BIG SYMBOL CONSTRUCTOR FUNCTION
    public static void PutSymbol(IHost.IMyRichEditCtrl pCtrl, string fontName, string symbolStr)
    {
      // Inserts symbolStr at the caret of pCtrl and sets fontName on the inserted run, with
      // repaints and selection notifications locked throughout. After the characters are put one
      // by one, the format at the caret is saved, the run from selStart - charLen to selStart is
      // selected and given the font, the caret is restored and the saved format reapplied;
      // inserting two characters at position 5 leaves the caret at 7 and gives 5..7 the font. Does
      // nothing when pCtrl is null.
      if (pCtrl != null)
      {
        int selStart = 0, selEnd = 0;
        char[] chars = symbolStr.ToCharArray();
        int charLen = chars.Length;

        pCtrl.LockUpdate();
        pCtrl.LockSelChangeNotify();
        CHARFORMATW_GC cf = new CHARFORMATW_GC();
        for (int i = 0; i < charLen; i++)
        {
          if (chars[i] > 255)
          {
            pCtrl.SetSelCharset(0);
          }
          pCtrl.PutCharacter(chars[i]);
        }
        int lengthAfterPut = (int) pCtrl.GetTextLength();
        pCtrl.GetSelectionCharFormat(ref cf);
        pCtrl.GetSel(out selStart, out selEnd);

        pCtrl.SetSel(selStart - charLen, selStart);
        pCtrl.SetSelFaceName(fontName);
        // When the caret is at the end of the text, a one-character selection past it is set
        // instead of an empty one before the saved format is reapplied.
        if (selStart == lengthAfterPut)
          pCtrl.SetSel(selStart, selStart + 1);
        else
          pCtrl.SetSel(selStart, selStart);

        pCtrl.SetSelectionCharFormat(cf);

        pCtrl.UnlockSelChangeNotify();
        pCtrl.UnlockUpdate();
        pCtrl.Invalidate();
      }
    }

    //--------------------------------------------------------------------------
    // Functions below are from sketcher.
    protected static void DoFontCommand(EditorModule editor, IHost.CTxtWinHostF ctrl, string command)
    {
      // Applies one named formatting command to ctrl: bold, italic and underline pass the same
      // value as mask and effect, subscript and superscript first reset formula mode and clear the
      // formula button, the alignment names set paragraph alignment, and regular_text resets
      // formatting. Unknown names do nothing.
      switch (command)
      {
        case "bold":
          ctrl.SetCharEffect(CFE_BOLD, CFE_BOLD);
          break;
        case "italic":
          ctrl.SetCharEffect(CFE_ITALIC, CFE_ITALIC);
          break;
        case "subscript":
        case "superscript":
          if (ctrl.IsFormulaMode())
          {
            ctrl.ResetFormulaMode();
            editor.textControlModule.UpdateFormulaButton(false);
          }
          if (command == "subscript")
            ctrl.SetCharSuperSubEffect(CFM_SUPERSUB, CFE_SUBSCRIPT);
          else
            ctrl.SetCharSuperSubEffect(CFM_SUPERSUB, CFE_SUPERSCRIPT);
          break;

        case "underline":
          ctrl.SetCharEffect(CFE_UNDERLINE, CFE_UNDERLINE);
          break;
        case "left":
          ctrl.CompleteSetParaAlign(PFA_LEFT);
          break;
        case "right":
          ctrl.CompleteSetParaAlign(PFA_RIGHT);
          break;
        case "center":
          ctrl.CompleteSetParaAlign(PFA_CENTER);
          break;
        case "regular_text":
          ctrl.ApplyRegularText();
          break;
      }
    }

    //--------------------------------------------------------------------------
    // Begin text-button related operations
    public static void DoFormulaCommand_SelectedObjects(EditorModule editor)
    {
      // Toggles formula mode across all selected texts as a group. The first pass checks whether
      // every selected text's control is already in persistent formula mode; the second toggles
      // all of them in that case and otherwise toggles only those not in it. Each toggle is
      // recorded between before and after snapshots as a stored edit in one toggle formula undo
      // block, which finally closes even on an exception.
      ArrayList selection = editor.Selection;
      bool bSetFormulaMode = true;
      foreach (object obj in selection)
      {
        GraphicsSkText pGSkText = obj as GraphicsSkText;
        if (pGSkText != null && editor != null && editor.Renderer != null)
        {
          // first, get the ctrl
          IHost.CTxtWinHostF ctrl = editor.Renderer.GetRichEditForText(pGSkText);
          // Selected texts without a control do not count against the all-in-formula-mode test.
          if (ctrl != null)
            if (!ctrl.persistent_formula_mode)
            {
              bSetFormulaMode = false;
              break;
            }
        }
      }

      editor.BeginUndoBlock("toggle formula");
      try
      {
        foreach (object obj in selection)
        {
          GraphicsSkText pGSkText = obj as GraphicsSkText;
          if (pGSkText != null && editor != null && editor.Renderer != null)
          {
            // first, get the ctrl
            IHost.CTxtWinHostF ctrl = editor.Renderer.GetRichEditForText(pGSkText);
            if (ctrl != null)
            {
              // for undo/redo reasons, we take the state snapshots
              // and add the coarse change object prior to changing the
              // RE formatting
              if (bSetFormulaMode || (!bSetFormulaMode && !ctrl.persistent_formula_mode))
              {
                TextControlState state1 = new TextControlState(ctrl);
                ctrl.CompleteToggleFormulaMode();
                TextControlState state2 = new TextControlState(ctrl);
                TextUndoableEdit_Stored theTxtStoredEdit =
                    new TextUndoableEdit_Stored(pGSkText, editor.Renderer, state1, state2, editor.UndoManager);
                editor.UndoManager.AddEditToActiveEdit(theTxtStoredEdit);
                // Reapplies the after snapshot so the control's state matches what the undo edit
                // stored.
                state2.SetTo(ctrl);
              }
            }
          }
        }
      }
      finally
      {
        editor.EndUndoBlock();
      }
      editor.textControlModule.UpdateTextButtons_SelectedObjects();
    }

    public static bool DoFontCommand_SelectedObjects(EditorModule editor, string command)
    {
      // Applies a font command to all selected objects as a group. The first pass checks, on a
      // whole-text selection of each text control, whether the attribute is set and records the
      // answer per control; atoms, Sgroups, chem texts and config labels are checked through their
      // font style, for bold, italic and underline only. bSetAllFonts stays true only if every
      // checked object has the attribute. The second pass, in one undo block, applies the command
      // to texts and sets the style flag on chemical objects. Always returns true.
      ArrayList selection = editor.Selection;
      bool bSetAllFonts = true;
      Hashtable hash = new Hashtable();
      foreach (object obj in selection)
      {
        GraphicsSkText pGSkText = obj as GraphicsSkText;
        if (pGSkText != null
            && editor != null
            && editor.Renderer != null)
        {
          // first, get the ctrl
          IHost.CTxtWinHostF ctrl = editor.Renderer.GetRichEditForText(pGSkText);
          if (ctrl != null)
          {
            int sel_start = 0, sel_end = 0;
            // When KeepSelectiontWhenToolDeactivated is false the saved range stays 0..0, so the
            // caret ends at the start of the text after the check.
            if (KeepSelectiontWhenToolDeactivated)
              ctrl.GetSel(out sel_start, out sel_end);

            // now select all of the text in the richedit control 
            ctrl.LockSelChangeNotify();
            ctrl.LockUpdate();
            ctrl.SetSel(0, -1);

            // now determine if the selected text has the desired attributes
            // if not, clear bSetAllFonts flag
            bool bTextHasAttribute = true;
            switch (command)
            {
              case "bold":
                bTextHasAttribute = ctrl.GetUpdateCharEffect(CFE_BOLD, CFE_BOLD) == CheckState.Checked;
                break;
              case "italic":
                bTextHasAttribute = ctrl.GetUpdateCharEffect(CFE_ITALIC, CFE_ITALIC) == CheckState.Checked;
                break;
              case "underline":
                bTextHasAttribute = ctrl.GetUpdateCharEffect(CFE_UNDERLINE, CFE_UNDERLINE) == CheckState.Checked;
                break;
              case "subscript":
                bTextHasAttribute = ctrl.GetUpdateCharEffect(CFM_SUPERSUB, CFE_SUBSCRIPT) == CheckState.Checked;
                break;
              case "superscript":
                bTextHasAttribute = ctrl.GetUpdateCharEffect(CFM_SUPERSUB, CFE_SUPERSCRIPT) == CheckState.Checked;
                break;
              case "left":
                bTextHasAttribute = ctrl.GetUpdateParaAlign(PFA_LEFT) == CheckState.Checked;
                break;
              case "right":
                bTextHasAttribute = ctrl.GetUpdateParaAlign(PFA_RIGHT) == CheckState.Checked;
                break;
              case "center":
                bTextHasAttribute = ctrl.GetUpdateParaAlign(PFA_CENTER) == CheckState.Checked;
                break;
            }
            // A single text lacking the attribute makes bSetAllFonts false for the whole
            // selection.
            if (!bTextHasAttribute) bSetAllFonts = false;

            // The answer is stored as a string per control; the second pass reads it back to
            // decide whether that control needs the command.
            hash.Add(ctrl, bTextHasAttribute ? bool.TrueString : bool.FalseString);

            ctrl.SetSel(sel_start, sel_end);
            ctrl.UnlockSelChangeNotify();
            ctrl.UnlockUpdate();
            ctrl.Invalidate();
          }
        }
        else if (obj is Atom || obj is Sgroup || obj is ChemText || obj is ConfigLabel)
        {
          FontStyle style;
          if (obj is ConfigLabel)
            style = ((ChemObject) obj).GetFontStyle(editor.Renderer.Preferences.ConfigLabelFont.Style);
          else
            style = ((ChemObject) obj).GetFontStyle(editor.Renderer.Preferences.ChemLabelFont.Style);
          // For chemical objects only bold, italic and underline are checked; other commands leave
          // bSetAllFonts unchanged for them.
          if (command == "bold" && (style & FontStyle.Bold) != FontStyle.Bold)
            bSetAllFonts = false;
          if (command == "italic" && (style & FontStyle.Italic) != FontStyle.Italic)
            bSetAllFonts = false;
          if (command == "underline" && (style & FontStyle.Underline) != FontStyle.Underline)
            bSetAllFonts = false;
        }
      }

      editor.BeginUndoBlock(str_undo_font_style);
      try
      {
        foreach (object obj in selection)
        {
          GraphicsSkText pGSkText = obj as GraphicsSkText;
          ChemObject chemObj = obj as ChemObject;
          if (pGSkText != null
              && editor != null
              && editor.Renderer != null)
          {
            // first, get the ctrl
            IHost.CTxtWinHostF ctrl = editor.Renderer.GetRichEditForText(pGSkText);
            if (ctrl != null)
            {
              // for undo/redo reasons, we take the state snapshots
              // and add the coarse change object prior to changing the
              // RE formatting
              TextControlState state1 = new TextControlState(ctrl);

              int sel_start = 0, sel_end = 0;
              if (KeepSelectiontWhenToolDeactivated)
                ctrl.GetSel(out sel_start, out sel_end);

              // now select all of the text in the richedit control 
              ctrl.LockSelChangeNotify();
              ctrl.LockUpdate();
              ctrl.SetSel(0, -1);

              // modify selection now, but only set all of the text if we
              // did not previously have all of it set
              if (bSetAllFonts || ((string) hash[ctrl] != bool.TrueString))
                DoFontCommand(editor, ctrl, command);

              // The command ran above when every object already had the attribute or this control
              // lacked it; a control that had it is left alone while others are being changed.
              // Whether DoFontCommand then adds or removes the attribute is up to the control's
              // SetCharEffect.
              ctrl.SetSel(sel_start, sel_end);
              ctrl.UnlockSelChangeNotify();
              ctrl.UnlockUpdate();
              ctrl.Invalidate();
              TextControlState state2 = new TextControlState(ctrl);
              TextUndoableEdit_Stored theTxtStoredEdit = new TextUndoableEdit_Stored(pGSkText, editor.Renderer,
                  state1, state2, editor.UndoManager);
              editor.UndoManager.AddEditToActiveEdit(theTxtStoredEdit);

              // now make stored state consistent
              state2.SetTo(ctrl);
            }
          }
          else if (obj is Atom || obj is Sgroup || obj is ChemText || obj is ConfigLabel)
          {
            Font font;
            if (obj is ConfigLabel)
              font = editor.Renderer.Preferences.ConfigLabelFont;
            else
              font = editor.Renderer.Preferences.ChemLabelFont;
            switch (command)
            {
              case "bold":
                // The flag argument is true when any checked object lacked the attribute and false
                // when all had it, so repeated use of the same command alternates between the two.
                chemObj.SetFontStyleFlag(FontStyle.Bold, !bSetAllFonts, font);
                break;
              case "italic":
                chemObj.SetFontStyleFlag(FontStyle.Italic, !bSetAllFonts, font);
                break;
              case "underline":
                chemObj.SetFontStyleFlag(FontStyle.Underline, !bSetAllFonts, font);
                break;
            }
          }
        }
      }
      finally
      {
        editor.EndUndoBlock();
      }
      editor.textControlModule.UpdateTextButtons_SelectedObjects();
      return true;
    }

    public static void DoFormulaCommand_Single(EditorModule editor)
    {
      // Toggles formula mode on the active control only. Pending typing is flushed into its own
      // undo edit first, then the toggle is recorded between before and after snapshots as a
      // separate toggle formula edit when the control belongs to a GraphicsSkText. Focus returns
      // to the host and the text buttons are refreshed. Does nothing without a host installer and
      // an active control.
      IHost.CHostInstaller pInstaller = editor.GetHostInstaller();
      IHost.CTxtWinHostF pCtrl = editor.GetActiveControl();
      if (pInstaller == null || pCtrl == null)
        return;
      editor.UndoManager.FlushActiveTextEdit();

      TextControlState state1 = new TextControlState(pCtrl);
      pCtrl.ToggleFormulaMode();
      TextControlState state2 = new TextControlState(pCtrl);
      GraphicsSkText theText = pCtrl.container as GraphicsSkText;
      if (theText != null)
      {
        TextUndoableEdit_Stored theTxtStoredEdit = new TextUndoableEdit_Stored(theText, editor.Renderer,
            state1, state2, editor.UndoManager);
        theTxtStoredEdit.presentation_name = "toggle formula";
        editor.UndoManager.AddEdit(theTxtStoredEdit);
      }
      state2.SetTo(pCtrl);
      pInstaller.SetFocus();
      editor.textControlModule.UpdateTextButtons_Single(pCtrl);
    }

    public static bool DoFontCommand_Single(EditorModule editor, string command)
    {
      // Applies a font command to the active control only, returning false when there is no host
      // installer or active control; unlike the selected-objects version it records no undo edit
      // here.
      IHost.CHostInstaller host = editor.GetHostInstaller();
      IHost.IMyRichEditCtrl pCtrl = editor.GetActiveControl();
      if (host == null || pCtrl == null)
        return false;
      DoFontCommand(editor, pCtrl as IHost.CTxtWinHostF, command);
      host.SetFocus();
      editor.textControlModule.UpdateTextButtons_Single(pCtrl as IHost.CTxtWinHostF);
      return true;
    }
    // End of text-button related operations
    //--------------------------------------------------------------------------

    #region IDeleteSupport and IPasteSupport required methods.
    /// <summary>
    /// Tells if the active text control has selected text or text after the caret to delete
    /// </summary>
    /// <returns></returns>
    public bool IsInEditModeAndCanDelete()
    {
      // While editing, returns true when text is selected or the caret is before the end, so a DEL
      // press has something to remove; with length 5, a caret at 3 gives true and a caret at 5
      // gives false. Outside editing it returns false.
      bool ret = false;
      if (IsEditingNow())
      {
        // This code verifies that there is 
        // an empty text selction, and the caret
        // is not at the end of the text in the
        // text control.  If these conditions are
        // not met, then we delete rather than call
        // the text control's delete function.
        int sel_start, sel_end, ctrl_text_length;
        CHostInstaller installer = GetHostInstaller();
        IMyRichEditCtrl pCtrl = installer.GetActiveHst();
        pCtrl.GetSel(out sel_start, out sel_end);
        if (sel_start != sel_end)
        {
          ret = true;
        }
        else
        {
          ctrl_text_length = (int) pCtrl.GetTextLength();
          ret = (sel_end < ctrl_text_length);
        }
      }

      return ret;
    }
    
    /// <summary>
    /// True only while editing with a non-empty selection in the active control.
    /// </summary>
    public bool IsInEditModeAndHasSelectedText()
    {
      bool ret = false;
      if (IsEditingNow())
      {
        int selStart, selEnd;
        CHostInstaller installer = GetHostInstaller();
        IMyRichEditCtrl pCtrl = installer.GetActiveHst();
        pCtrl.GetSel(out selStart, out selEnd);
        if (selStart != selEnd)
        {
          ret = true;
        }
      }

      return ret;
    }
    #endregion



    /// <summary>
    /// Static setting read by DoFontCommand_SelectedObjects to decide whether each control's
    /// selection is saved and restored around formatting.
    /// </summary>
    public static bool KeepSelectiontWhenToolDeactivated
    {
      get { return bKeepSelectiontWhenToolDeactivated; }
      set { bKeepSelectiontWhenToolDeactivated = value; }
    }

    public static bool GetNoHideSelection()
    {
      return bNoHideSelection;
    }

    /// <summary>
    /// Changes the shared flag and pushes it to every host control, doing nothing when the value is
    /// already equal.
    /// </summary>
    void SetNoHideSelection(bool bVal)
    {
      if (GetNoHideSelection() != bVal)
      {
        bNoHideSelection = bVal;
        CHostInstaller host = GetHostInstaller();
        for (int i = 0; i < host.Count; i++)
          host.GetCtrlAtItem(i).SetNoHideSel(bNoHideSelection);
      }
    }


    public static bool IsEnforcedJustOneSelection
    {
      get
      {
        return bIsEnforcedJustOneSelection;
      }
      set
      {
        bIsEnforcedJustOneSelection = value;
      }
    }

    #endregion

    #region IPasteSupport Members

    /// <summary>
    /// Paste is allowed only while a text control is editing and the clipboard holds RTF or text;
    /// InfoData is not consulted.
    /// </summary>
    public bool CanPaste(object InfoData)
    {
      bool bCanPaste = false;
      if (IsEditingNow())
      {
        bCanPaste = ClipDataPresent_TextTool();
      }
      return bCanPaste;
    }

    /// <summary>
    /// Sets ForceResize on the owning text, when the active control has one, before the control's
    /// own Paste runs.
    /// </summary>
    public bool Paste(PasteAction action)
    {
      bool allow = CanPaste(action);
      if (allow)
      {
        IMyRichEditCtrl ctrl = Editor.GetActiveControl();
        if (ctrl is CTxtWinHostF && (ctrl as CTxtWinHostF).container is GraphicsSkText)
        {
          ((ctrl as CTxtWinHostF).container as GraphicsSkText).ForceResize = true;
        }

        // a plain paste into the active text control
        ctrl.Paste();
      }
      return allow;
    }

    #endregion

    #region IDeleteSupport Members

    /// <summary>
    /// While editing, deletion depends on caret and selection; otherwise it requires that
    /// GetSelectedObjects for text nodes returns non-null.
    /// </summary>
    public bool CanDelete()
    {
      bool canDelete = false;
      if (IsEditingNow())
      {
        canDelete = IsInEditModeAndCanDelete();
      }
      else
      {
        canDelete = Editor.GetSelectedObjects(GraphicsSkText.OTYPE) != null;
      }
      return canDelete;
    }

    /// <summary>
    /// While editing, a selected range is cleared or, with none, one character is deleted at the
    /// caret; otherwise the delete action removes the selected objects and the canvas is repainted.
    /// Returns whether CanDelete allowed it.
    /// </summary>
    public bool Delete(DeleteAction action)
    {
      bool allow = CanDelete();
      if (allow)
      {
        if (IsEditingNow())
        {
          int selStart, selEnd;
          IMyRichEditCtrl ctrl = GetHostInstaller().GetActiveHst();
          ctrl.GetSel(out selStart, out selEnd);
          if (selStart != selEnd)
          {
            ctrl.Clear();  // just DEL text-if-any obeying selStart..selEnd
          }
          else
          {
            ctrl.Delete();  // edit delete (DEL) single character
          }
        }
        else
        {
          action.DeleteSelectedObjects();
          TheCanvas.ParentComponent.Invalidate();
        }
      }
      return allow;
    }

    #endregion


    #region CTxtWinHost interaction

    /// <summary>
    /// On each host selection change: calls MoreSelection then LessSelection on the canvas, shows
    /// the formatting toolbar when the active control's selection length goes from zero to
    /// non-zero, keeps the new length for the next call, and repaints the main panel; lengths 0
    /// then 3 show the toolbar, 3 then 5 do not.
    /// </summary>
    private void OnTxtSelectionChanged(IMyRichEditCtrl sender)
    {
      if (sender != null)
      {
        EditorModule editor = this.Editor;
        if (TheCanvas != null)
        {
          TheCanvas.MoreSelection();
          TheCanvas.LessSelection();

          int length = GetHostInstaller().GetActiveHst().GetSelLength();
          if (length != 0 && oldlength == 0)
          {
            this.Editor.ShowFormattingToolbar();
          }
          oldlength = length;
        }

        if (editor != null)
        {
          //taken from sketcher								
          editor.InvalidateMainPanel();
        }
      }
    }

    /// <summary>
    /// Subscribed in OneTimeInitialize; takes no action.
    /// </summary>
    private void OnSysCmdPreProcess(IntPtr WParam, IntPtr LParam)
    {
    }

    private void OnSysCmdPostProcess(IntPtr WParam, IntPtr LParam)
    {
    }

    /// <summary>
    /// Handles IMyRichEditCtrl Control related events
    /// </summary>
    /// <param name="sender"></param>
    private void OnTextObjectSetFocus(IMyRichEditCtrl sender)
    {
      // When a text control gains focus, the canvas selection is cleared and the undo manager
      // begins collecting edits for that control's text node; OnTextObjectKillFocus flushes them.
      Canvas theCanvas = GetCanvas();
      if (theCanvas == null)
        return;
      //taken from sketcher
      Editor.UnselectAll();
      this.Editor.UndoManager.BeginTextEditing(
          (GraphicsSkText) (((CTxtWinHostF) sender).container),
          theCanvas as MoleculeRenderer);
      this.Editor.Renderer.Refresh();
    }

    private void OnTextObjectKillFocus(IMyRichEditCtrl sender)
    {

      // Flushes the typing collected since the matching SetFocus into the undo history.
      this.Editor.UndoManager.FlushActiveTextEdit();
    }

    private void OnTextObjectLMouseDown(IMyRichEditCtrl sender, IHost.HitType hitT, Point pt)
    {
      // Ignored unless the tool is active. A press inside a focused text box stops editing, makes
      // that control active without editing, selects its canvas object and starts a drag with a
      // synthesized left-button event at the host-reported point, so pressing on an edited text
      // moves it.
      if (!AmIActive) return;
      if (hitT == IHost.HitType.HIT_INSIDE && sender.GetFocusFlag())
      {
        IHost.IMyRichEditFactory pFactory = sender.GetFactory();
        CanvasGraphicsSkText pCanvText = GetCanvas().FindGraphicsSkTextForHost(sender);
        if (pCanvText != null)
        {
          MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0);
          pFactory.StopEditingMode();
          pFactory.SetActiveControl(sender, false);
          pCanvText.Select();
          GetCanvas().ParentComponent.Invalidate();
          StartDrag(e, pCanvText);
        }
      }
    }

    private void OnTextObjectRMouseDown(IMyRichEditCtrl sender, IHost.HitType hitT, Point pt)
    {
    }

    #endregion

    #region CommonTool interaction

    /// <summary>
    /// Window activation restores the editing mode that the deactivate handler below suspended,
    /// only while this tool is active.
    /// </summary>
    private void TextTool_OnMainWndActivated(object sender, EventArgs e)
    {
      if (AmIActive)
      {
        //taken from sketcher
        CHostInstaller host;
        if ((host = GetHostInstaller()) != null) host.RestoreEditingMode();
      }
    }

    private void TextTool_OnMainWndDeactivate(object sender, EventArgs e)
    {
      if (AmIActive)
      {
        CHostInstaller host = GetHostInstaller();
        if (host != null && host.IsEditingMode())
          host.SuspendEditingMode();
      }
    }
    /// <summary>
    /// Any editor data change while active resets gesture state and cursor, dropping a creation,
    /// drag or resize in progress.
    /// </summary>
    private void OnEditorDataChanged(EditorModule ed, object data)
    {
      if (AmIActive)
      {
        ClepnupTempData();
        UpdateCursor();
      }
    }
    #endregion

  }
}
