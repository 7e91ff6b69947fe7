using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using Drawing = CALSARIX.Draw.Rendering;
using Node = CALSARIX.Draw.Nodes.Node;
using NodeProperty = CALSARIX.Draw.Nodes.NodeProperty;
using Point3d = CALSARIX.Draw.Utils.Point3d;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Rotate3DTool : EditorTool {
    
    /// <summary>
    /// fragOnly limits hit testing to fragments and groups. selectNone turns hit testing off while
    /// dragging.
    /// </summary>
    public static NodeProperty[] fragOnly = { Fragment.OTYPE, Rgroup.OTYPE, FragmentGroup.OTYPE };
    public static NodeProperty[] selectNone = { };

    [CleanupHint(CleanupHint.Hint.NoChange)]
    public NodeProperty[] toolObjectTypes = fragOnly;

    [CleanupHint(CleanupHint.Hint.ClearList)]
    private ArrayList interesting = new ArrayList();
     
		/// <summary>
		/// Creates a new 3D rotation tool
		/// </summary>
    public Rotate3DTool(GenericEditorModule editor, Widget w):base(editor, w)
		{
    }

    internal Cursor rotateCursor;

    /// <summary>
    /// Initializes the rotation cursor
    /// </summary>
    void InitCursor()
    {
      // If the cursor resource is missing or cannot be read, the default cursor is used instead,
      // so the tool still works.
      try
      {
        Assembly ass = Assembly.GetExecutingAssembly();
        rotateCursor = new Cursor(ass.GetManifestResourceStream("CALSARIX.Draw.Editor.Rotate3D.cur"));
      }
      catch (Exception)
      {
        rotateCursor = Cursors.Default;
      }
    }

    #region our standard methods

    private Point3d mousePoint;
    private TranslateObjectTool transTool;
    private MoleculeSelectTool selectTool;
    private bool isRotating = false;
    private Point3d center;

    public override NodeProperty[] HandledObjectTypes {
      get { return toolObjectTypes; }
    }

    public override bool IsSnap2GridEnabled()
    {
      return false;
    }

    /// <summary>
    /// Handle the pressed event.  The starting point of the rect becomes the press coords
    /// Subsequent drags become other shapes and points
    /// </summary>
    public override bool MousePressed(MouseEventArgs e, Drawing.CanvasObject canvasObject)
    {
      isRotating = true;
      // if you mouse down over something that is Selected, we want to start a rotate.
      // if it's not selected, or nothing is there, we should start a select
      Fragment frag = canvasObject.GetRenderedFragment();
      // Pressing on a fragment that is not selected selects it first, so the rotation always acts
      // on what was pressed.
      if (frag != null && !frag.Selected)
      {
          Editor.SelectObject(frag);

      }
      Editor.EditorCursor = rotateCursor;
      mousePoint.Set(Editor.Renderer.objectx(e.X), Editor.Renderer.objecty(e.Y), 0);
      // The rotation centre is fixed at press time, so every drag step turns around the same
      // point.
      center = GetCenterPoint(Editor.Selection);
      // The selected objects are captured now so they can be fused back into the molecule on
      // release.
      transTool.chemGraphicsObjects = TranslateObjectTool.SelectedChemGraphicsObjects(canvasObject.TheCanvas, null, false);
      if (Editor != null)
      Editor.BeginUndoBlock("3D rotation");
      return false; // tool doesn't need to be finished
    }

    public override bool MousePressed(MouseEventArgs e, Drawing.Canvas canvas)
    {
      // A press on empty canvas starts a rubber-band selection. Translation is disabled so that
      // dragging selects rather than moves.
      Editor.UnselectAll();
      isRotating = false;
      this.Highlighting = false;
      // since mouse is not over inkable or ink object, I
      // can start a rubberband
      this.selectTool.translateTool.Enabled = false;
      bool retVal = this.selectTool.MousePressed(e, canvas);

      return retVal;
    }


    public override bool MouseMoved(MouseEventArgs e, Drawing.Canvas canvas)
    {
        canvas.Cursor = this.rotateCursor;
        return true;
    }

    /// <summary>
    /// For MouseDragged ChemObjects, we're being used.  The idea is to use
    /// the mouse press on a Fragment to start a rotation, and use nothing else
    /// while we're rotating
    /// </summary>
    public override bool MouseDragged(MouseEventArgs e, Drawing.Canvas canvas)
    {
        // Hit testing is turned off during a drag and restored in MouseReleased.
        this.toolObjectTypes = selectNone; // the rectangle will cause them to be selected if you are inside of it
        if (isRotating)
        {
            RotateSelection(e, canvas);
            return true;
        }
        else return this.selectTool.MouseDragged(e, canvas);
    }

    /// <summary>
    /// For MouseDragged ChemObjects, we're being used.  The idea is to use
    /// the mouse press on a Fragment to start a rotation, and use nothing else
    /// while we're rotating
    /// </summary>
    public override bool MouseDragged(MouseEventArgs e, Drawing.CanvasObject canvasObject)
    {
        this.toolObjectTypes = selectNone; // the rectangle will cause them to be selected if you are inside of it
        if (isRotating)
        {
            RotateSelection(e, canvasObject.TheCanvas);
            return true;
        }
        else return this.selectTool.MouseDragged(e, canvasObject);
    }

    double sumX = 0;
    double sumY = 0;
    /// <summary>
    /// Horizontal motion builds up in sumY for RotateY, and vertical motion in sumX for RotateX.
    /// Each step adds a tenth of the cursor movement: 50 units of movement add 5. The built-up
    /// total is applied in one rotation only once it exceeds Rotation3DIncrement, and then resets
    /// to zero. Holding Ctrl blocks the Y rotation and holding Shift blocks the X rotation.
    /// </summary>
    private void RotateSelection(MouseEventArgs e, Drawing.Canvas canvas)
    {
        Point3d location = new Point3d(canvas.objectx(e.X), canvas.objecty(e.Y), 0);
        if (Editor.Selection != null)
        {
            bool shiftKey = (Control.ModifierKeys & Keys.Shift) != 0;
            bool ctrlKey = (Control.ModifierKeys & Keys.Control) != 0;
            if (!ctrlKey)
            {
                double deltaX = location.x - mousePoint.x;
                deltaX /= 10;
                if (this.Editor.Renderer.prefs.Rotation3DIncrement < Math.Abs(sumY))
                {
                    foreach (Node sel in Editor.Selection)
                    {
                        if (sel is Fragment)
                        {
                            (sel as Fragment).RotateY(center, (sumY));
                        }
                    }
                    sumY = 0;
                }
                else
                {
                    sumY += deltaX;
                }
            }
            if (!shiftKey)
            {
                double deltaY = location.y - mousePoint.y;
                deltaY /= 10;
                if (this.Editor.Renderer.prefs.Rotation3DIncrement < Math.Abs(sumX))
                {
                    foreach (Node sel in Editor.Selection)
                    {
                        if (sel is Fragment)
                        {
                            (sel as Fragment).RotateX(center, (sumX));
                        }
                    }
                    sumX = 0;
                }
                else
                {
                    sumX += deltaY;
                }
            }
            foreach (Node sel in Editor.Selection)
            {
                // Model fragments are marked as rotated once any drag step runs on them.
                if (sel is Fragment && (sel as Fragment).IsAModel && !(sel as Fragment).IsARotatedModel)
                {
                    (sel as Fragment).IsARotatedModel = true;
                }
            }
            double atomCount = Editor.Renderer.ObjectLength;

        }
        // The reference point moves every step, so each delta measures only the movement since the
        // last event.
        mousePoint = location;
    }

    private Point3d GetCenterPoint(ArrayList selection)
    {
        int size = 0;
        // The centre is the mean of the selected fragments' centres. With no fragments it stays at
        // the zero point.
        Point3d centerPoint = new Point3d();
        foreach (Node sel in Editor.Selection)
        {
            if (sel is Fragment)
            {
                size++;
                centerPoint.Add((sel as Fragment).Center);
            }
        }
        if (size > 0)
        {
            centerPoint.Divide(size);
        }
        return centerPoint;
    }

    /// <summary>
    /// Handles Mouse Releases on CanvasObjects (ChemObjects)
    /// </summary>
    /// <param name="e"> the event that set it off </param>
    /// <param name="canvasObject"> the object in question</param>
    /// <returns> ignored </returns>
    public override bool MouseReleased(MouseEventArgs e, Drawing.CanvasObject canvasObject)
    {
        return MouseReleased(e, canvasObject.TheCanvas);
    }

    /// <summary>
    /// Do Rotation or Selection or nothing here
    /// </summary>
    /// <param name="e"> the event that set it off </param>
    /// <param name="canvas"> the canvas </param>
    /// <returns> ignored </returns>
    public override bool MouseReleased(MouseEventArgs e, Drawing.Canvas canvas)
    {
      if (isRotating)
      {
        isRotating = false;
        transTool.CleanUpAfterSnapTo(Editor.Molecule);
        if (transTool.chemGraphicsObjects != null)
        {
          // The loop walks backwards because it removes entries as it goes. Each fragment is
          // replaced by its atoms, which are appended past index i and not revisited, and every
          // non-atom entry is dropped.
          for (int i = transTool.chemGraphicsObjects.Count-1; i>=0; i--)
          {
            ChemGraphicsObject c = (ChemGraphicsObject)transTool.chemGraphicsObjects[i];
            if (! (c is Atom))
            {
              if (c is Fragment)
              {
                ArrayList atoms = (((Fragment)c).GetChildrenOfType(Atom.OTYPE));
                if (atoms != null)
                {
                  for (int j = 0; j < atoms.Count; j++)
                  {
                    Atom a = (Atom)atoms[j];
                    if (!transTool.chemGraphicsObjects.Contains(a))
                    {
                      transTool.chemGraphicsObjects.Add(a);
                    }
                  }
                }
              }
              transTool.chemGraphicsObjects.RemoveAt(i);
            }
          }
          // Only atoms reach FuseMolecule, so rotated atoms can bond to any atoms they now touch.
          interesting.Clear();
          interesting.AddRange(transTool.chemGraphicsObjects);
          transTool.FuseMolecule(Editor.Molecule, interesting, -1, null, false, null, true);
          // The snapshot is cleared so a later release cannot fuse stale objects.
          transTool.chemGraphicsObjects = null;
        }
        if (Editor != null)
          Editor.EndUndoBlock();
      }
      else // we were selection dragging, do a selection
      {
        selectTool.MouseReleased(e, canvas);
      }
      Highlighting = true;
      // This restores the handled types that the drag handlers set to selectNone.
      this.toolObjectTypes = selectTool.HandledObjectTypes;
      return true;
    }

    public override bool Init()
    {
      // The helper tools and points are created only on the first Init. Later calls reuse them.
      if (this.transTool == null)
      {
        mousePoint = new Point3d();
        center = new Point3d();

        transTool = new TranslateObjectTool(Editor, null);
        selectTool = Editor.GetTool(typeof(MoleculeSelectTool)) as MoleculeSelectTool;
      }
      if (rotateCursor == null)
      {
        InitCursor();
      }
      Editor.EditorCursor = rotateCursor;
      Editor.UnselectAll();
      return base.Init();
    }

    #endregion
  }
}
