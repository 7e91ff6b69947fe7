using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using Drawing = CALSARIX.Draw.Rendering;
using Node = CALSARIX.Draw.Nodes.Node;
using NodeProperty = CALSARIX.Draw.Nodes.NodeProperty;
using Point3d = CALSARIX.Draw.Utils.Point3d;

namespace CALSARIX.Draw.Modules.Editor.Tools 
{
   	[EditorBrowsable(EditorBrowsableState.Never)]
   	public class RingTool : EditorTool
	{
     public RingTool(GenericEditorModule editor, Widget w) : base(editor, w)
		{      
		}
    private static readonly NodeProperty[] toolObjectTypes = { Bond.OTYPE };

    public override CALSARIX.Draw.Nodes.NodeProperty[] HandledObjectTypes {
      get { return toolObjectTypes; }
    }

    
    internal int lastRingSize;

    /// <summary>
    /// Pick a bond and start the drag of the ring. Create
    /// </summary>
    /// <param name="e"> information about the mouse</param>
    /// <param name="o"> the object being pointed at </param>
    /// <returns></returns>
    public override bool MousePressed(MouseEventArgs e, Drawing.CanvasObject o)
		{
      if (Editor != null)
        Editor.BeginUndoBlock("add ring");
      base.MousePressed(e, o);
      lastRingSize = -1;
      return false;
		}

    internal CALSARIX.Draw.Rendering.CanvasText ringSizeLabel;
    
    /// <summary>
    /// This is the mouse drag handler when the raw canvas is being addressed. This happens in the event that
    /// the mouse is outside the renderer and thus is just connected to the framework.
    /// </summary>
    /// <param name="e"> the mouse event info </param>
    /// <param name="d"> the canvas being accessed</param>
    /// <returns> ignored </returns>
    public override bool MouseDragged(MouseEventArgs e, Drawing.Canvas d)
    {
      if (pickedBond != null)
      {
        Drawing.MoleculeRenderer renderer = (Drawing.MoleculeRenderer) d;
        Point3d currentPos = new Point3d(d.objectx(e.X), d.objecty(e.Y));
        Point3d center = pickedBond.MidPoint();
        // The distance passed in is half the gap between the bond midpoint and the cursor, so
        // dragging further away asks for a larger ring.
        int RingAtoms = RingAtomCount(0.5 * center.Distance(currentPos), pickedBond.Length());
        AddRing(renderer, RingAtoms, pickedBond, currentPos);
        return true;
      }
      return false;
    }

    private void AddRing(CALSARIX.Draw.Rendering.MoleculeRenderer renderer, int ringSize, CALSARIX.Draw.Chemistry.Bond pickedBond, Point3d currentPos)
    {
      // Dragging is skipped while the size stays the same. Five-membered rings are always rebuilt
      // because their layout depends on where the cursor sits, not only on the size.
      if (ringSize != 5 && ringSize == lastRingSize)
        return;
      if (ringSize >= 3)
      {
        Point3d center = new Point3d();
        ArrayList newPoints = pickedMolecule.GenerateFusionRingPoints(pickedBond, currentPos, center, pickedBond.Length(), ringSize);
        for (int i = 0; i < newPoints.Count; i++)
        {
          Point3d p = (Point3d)newPoints[i];
        }

        // For a five-membered ring, check whether the middle new atom is further from the cursor
        // than one of its neighbours. If it is, build six-membered points and drop one atom, so
        // the ring leans toward the cursor.
        if (ringSize == 5)
        {
          Point3d aPoint = (Point3d)newPoints[1];
          Point3d bPoint = (Point3d)newPoints[2];
          Point3d cPoint = (Point3d)newPoints[3];
          double d1 = aPoint.Distance(currentPos);
          double d2 = cPoint.Distance(currentPos);
          double d3 = bPoint.Distance(currentPos);
          if (d3 > d1 || d3 > d2)
          {
            // Six points are generated here, so after one RemoveAt the ring has five points again.
            newPoints = pickedMolecule.GenerateFusionRingPoints(pickedBond, currentPos, center, pickedBond.Length(), 6);
            if (d1 < d2)
            { //remove the fourth atom
              newPoints.RemoveAt(4);
            }
            else
            { //remove the second atom
              newPoints.RemoveAt(1);
            }
          }
        }
        // Points become atoms before lastRingSize is updated, so a repeat of the same size is
        // skipped only once atoms exist.
        AddGeneratedPointsAsAtoms(pickedMolecule, newPoints);
        lastRingSize = ringSize;
        // The label is placed at the ring centre that GenerateFusionRingPoints fills into center.
        addRingSizeLabel(renderer, center, ringSize);
      }
      else if (ringSize < 3)
      {
        // Below three atoms no ring is drawn, so any atoms added earlier in this drag are removed
        // along with the label.
        RemoveLastGeneratedAtoms();
        RemoveRingSizeLabel();
        lastRingSize = -1;
      }
    }

    /// <summary>
    /// This method handles drag events directly on canvas items (atoms, bonds, frags)
    /// This happens when the cursor is within the drag sensitive area of the thing.
    /// </summary>
    /// <param name="e"> the mouse event </param>
    /// <param name="o"> the object being hit</param>
    /// <returns> ignored </returns>
    public override bool MouseDragged(MouseEventArgs e, Drawing.CanvasObject o)
		{
      return MouseDragged(e, o.TheCanvas);
		}

    /// <summary>
    /// This method handles mouse release events when the cursor is away from the thing in question
    /// </summary> 
    /// <param name="e"> the mouse event</param>
    /// <param name="d"> the canvas</param>
    /// <returns> ignored </returns>
    public override bool MouseReleased(MouseEventArgs e, Drawing.Canvas d)
    {
      if (EventWasClick(e))
      {
        // Shift-click fuses a six-membered ring on the picked bond without any dragging.
        if ((Control.ModifierKeys & Keys.Shift) != 0) // shortcut for 6-ring fusion
        {
          Point3d currentPos = CALSARIX.Draw.Chemistry.Edit.GenerateRingCenterDirection(pickedBond);
          // A null direction means no ring centre could be found, and the click adds nothing.
          if (currentPos != null)
          {
            Drawing.MoleculeRenderer renderer = (Drawing.MoleculeRenderer)d;
            // The direction is relative to the bond, so adding the midpoint turns it into an
            // absolute canvas position.
            currentPos.Add(pickedBond.MidPoint());
            AddRing(renderer, 6, pickedBond, currentPos);
          }
        }
      }

      // The label is cleared and the size reset so the next press starts with no remembered ring.
      RemoveRingSizeLabel();
      lastRingSize = -1;

      Fragment molFrag = null;
      // With no new fragments, new atoms and bonds go into the fragment that owns the picked bond
      // or atom. Otherwise every new fragment is merged into the first one and then removed.
      if (newFrags == null || newFrags.Count == 0)
      {
        if (pickedBond != null)
          molFrag = (Fragment)pickedBond.GetParent(Fragment.OTYPE);
        else if (pickedAtom != null)
          molFrag = (Fragment)pickedAtom.GetParent(Fragment.OTYPE);
      }
      else if (newFrags != null)
      {
        for (int i = 0; i < newFrags.Count; i++)
        {
          Fragment frag = (Fragment)newFrags[i];
          if (molFrag == null)
          {
            molFrag = frag;
            continue;
          }
          if (molFrag != frag)
          {
            frag.ReParentChildrenOfObject(molFrag);
            frag.RemoveFromParents(); // get rid of it
          }
        }
      }
      if (molFrag != null)
      {
        if (newAtoms != null)
        {
          for (int i = 0; i < newAtoms.Count; i++)
          {
            Atom at = newAtoms[i] as Atom;
            // An atom whose Molecule is null was dropped during the drag, so it must not be
            // reattached.
            if (at.Molecule == null)
              continue; // this one might have been slated to be deleted - we were toying around
            molFrag.AddChild(at);
          }
        }
        if (newBonds != null)
        {
          for (int i = 0; i < newBonds.Count; i++)
          {
            Bond b = newBonds[i] as Bond;
            if (b.Molecule == null)
              continue; // this one might have been slated to be deleted - we were toying around
            molFrag.AddChild(b);
          }
        }
      }
      // Rings are searched only after all fragments are merged, so a ring that spans merged pieces
      // is still found.
      pickedMolecule.FindRings();
      pickedMolecule.MakeRingsAromatic();

      this.Editor.Renderer.Refresh();
      // This closes the undo block opened in MousePressed, so the whole drag undoes as one step.
      if (Editor != null)
        Editor.EndUndoBlock();
      return true;
    }


    /// <summary>
    /// This method handles mouse release events on the canvasObject (atom, bond, frag)
    /// </summary>
    /// <param name="e">the mouse event</param>
    /// <param name="o">the object it's on, hopefully</param>
    /// <returns> ignored </returns>
    public override bool MouseReleased(MouseEventArgs e, Drawing.CanvasObject o)
		{
      return MouseReleased(e, o.TheCanvas);
		}

    /// <summary>
    /// figure out how many atoms should be in the ring
    /// </summary>
    /// <param name="d"> how far the mouse should move along the perpendicular bisector so the ring form the smallest ring </param>
    /// <param name="bondLength"> the length of the bond </param>
    /// <returns> the number of atoms that work. At most maxRingSize </returns>
    private int RingAtomCount(double d, double bondLength)
    {
      // Theta is the angle the bond subtends from a point d away. For example, d equal to half the
      // bond length gives theta = 90°, and 360/90 - 1 = 3 atoms. At d = 0, theta is 180°, giving
      // 1, which removes the ring. The result is capped at maxRingSize.
      double theta = 2 * Math.Atan2(0.5 * bondLength, d);
      int numAtoms = (int)Math.Round(2.0 * Math.PI / theta) - 1;
      if (numAtoms > maxRingSize)
        numAtoms = maxRingSize;
      return numAtoms;
    }
    /// <summary>
    /// add a label showing the number of atoms in the ring
    /// </summary>
    /// <param name="renderer">this is the renderer we are working on </param>
    /// <param name="currentPos"> this is the position where the current atom is to be placed </param>
    /// <param name="ringSize"> How many atoms in this ring </param>
    public virtual void addRingSizeLabel(Drawing.MoleculeRenderer renderer, Point3d currentPos, int ringSize)
    {
      RemoveRingSizeLabel();
      // Dividing by the zoom keeps the label the same size on screen at any zoom level.
      float fontSize = this.Editor.Renderer.TemporaryUserFeedbackFontSize/
        this.Editor.Renderer.MatrixHelper.ControlZoom;
      ringSizeLabel = new Drawing.CanvasText(currentPos.x, currentPos.y, 
        fontSize, renderer, string.Empty + ringSize, 
        Drawing.CanvasText.Center, 
        FontFamily.GenericSansSerif, 
        FontStyle.Regular,
        this.Editor.Renderer.TemporaryUserFeedbackFontColor);
      renderer.Add(ringSizeLabel);
    }

    public const int minRingSize = 3;
    public const int maxRingSize = 12;
    /// <summary>
    /// remove the ring size label
    /// </summary>
    private void RemoveRingSizeLabel()
    {
      // The old label is destroyed before a new one is made, so only one label shows at a time.
      if (ringSizeLabel != null)
        ringSizeLabel.Destroy();
    }
  }
}
