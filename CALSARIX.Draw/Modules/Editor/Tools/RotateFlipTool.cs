using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using Drawing = CALSARIX.Draw.Rendering;
using Point3d = CALSARIX.Draw.Utils.Point3d;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class RotateFlipTool : EditorTool
    {
    public static NodeProperty[] selectFrags = { Atom.OTYPE, Bond.OTYPE, Fragment.OTYPE, Sgroup.OTYPE};
    public static readonly NodeProperty[] selectNone = { };

    /// <summary>
    /// We need to operate different ways after the floodfill operation is done.
    /// </summary>
    internal enum Mode {
        /// <summary>
        /// These modes choose how the tool acts once the flood fill is done.
        /// </summary>
        Empty, VERTICALFLIP, HORIZONTALFLIP, ROTATION, FLIP
    };

    [CleanupHint(CleanupHint.Hint.SetNull)]
    protected Drawing.CanvasPolygon rotationRectangle = null;
    protected bool flipping;

    [CleanupHint(CleanupHint.Hint.NoChange)]
    protected ChemObject centerPoint;

    [CleanupHint(CleanupHint.Hint.SetNull)]
    protected Drawing.CanvasObject centerPointObject;

    [CleanupHint(CleanupHint.Hint.NoChange)]
    protected NodeProperty[] cz;

    public RotateFlipTool(GenericEditorModule editor, Widget w) : base(editor, w)
    {
    }

    public override bool ObjectEntered(MouseEventArgs e, Drawing.CanvasObject canvasObject)
    {
        // Highlighting is left unchanged while a flip is in progress.
        if (flipping)
            return false;

        // Hovering an unselected object inside a fragment turns highlighting off. ObjectExited
        // turns it back on.
        if (null != canvasObject)
            if (null != canvasObject.GetRenderedFragment())
                if (!canvasObject.Selected)
                    Highlighting = false;

        return base.ObjectEntered(e, canvasObject);
    }

    public override bool ObjectExited(MouseEventArgs e, Drawing.CanvasObject canvasObject)
    {
        Highlighting = true;
        return base.ObjectExited(e, canvasObject);
    }

    /// <summary>
    /// For a Bond, figure out which group of atoms are on the appropriate side
    /// of this model.
    /// </summary>
    /// <param name="pickedBond"></param>
    /// <param name="frag"></param>
    /// <param name="selectedAtom"></param>
    /// <param name="includeBondOtherAtom"></param>
    protected ArrayList getSelectedPartOfAtoms(Bond pickedBond, Fragment frag, Atom selectedAtom, bool includeBondOtherAtom)
    {

        // Collects every atom reachable from selectedAtom without crossing pickedBond, which gives
        // the side of the molecule on that atom's side of the bond.
        ArrayList ca = TheCanvas.CanvasObjects;

        ArrayList selectedAtoms = new ArrayList();
        // 1) get all of the bonds attached to the selected atom (other than the flip flop vert/horiz bond).  Get all atoms down one layer.  
        // 2) For each of the atoms found, move down one more layer and set the atoms on that layer.  TIL layer = number of bonds away from the original atom.  Ignore atoms we are crossing through.  ***this is HARD
        ArrayList bonds = selectedAtom.Bonds;
        if (bonds != null)
        {

            for (int i = 0, size = bonds.Count; i < size; i++)
            {
                Bond bond = (Bond)bonds[i];
                if (bond != pickedBond)
                    this.includeSamePartOfAtoms(bond.GetOtherAtom(selectedAtom), selectedAtoms, pickedBond, includeBondOtherAtom);
            }
        }
        return selectedAtoms;
    }

    protected ArrayList includeSamePartOfAtoms(Atom atom, ArrayList selectedAtoms, Bond pickedBond, bool includeBondOtherAtom)
    {
        if ((selectedAtoms.IndexOf(atom) < 0) && !atom.HasParent(pickedBond) | includeBondOtherAtom)
        {
            // An atom is added before its neighbours are visited, so a ring leads back to an atom
            // already in the list and the recursion stops there.
            selectedAtoms.Add(atom);
            ArrayList bonds = atom.Bonds;
            if (bonds != null)
            {

                for (int i = 0, size = bonds.Count; i < size; i++)
                {
                    Bond bond = (Bond)bonds[i];
                    if (bond != pickedBond)
                        this.includeSamePartOfAtoms(bond.GetOtherAtom(atom), selectedAtoms, pickedBond, includeBondOtherAtom);
                }
            }
        }
        return selectedAtoms;
    }


    /// <summary>
    /// We don't want snap to grid for this tool
    /// </summary>
    /// <returns>false</returns>
    public override bool IsSnap2GridEnabled()
    {
        return false;
    }

    /// <summary>
    /// We need to keep track of the center of rotation so that when we 
    /// floodfill we know where the click was and what needs to be
    /// rotated. 
    /// </summary>
    /// <param name="centerX"></param>
    /// <param name="centerY"></param>
    protected void setRotateCenterPoint(double centerX, double centerY)
    {
        if (null != centerPointObject)
            centerPointObject.Destroy();


        Drawing.MoleculeRenderer renderer = Editor.Renderer;
        // The centre marker's radius is one third of the standard bond length.
        double radius = renderer.prefs.StandardBondLength / 3;

        centerPointObject = new Drawing.CanvasCircle(centerX, centerY, radius, Color.Transparent, Color.Pink);
        centerPointObject.Selectable = false;
        // The marker is drawn on the chemistry text layer and cannot be selected, so clicks pass
        // through to the atoms.
        centerPointObject.CanvasLayer = CALSARIX.Draw.Rendering.MoleculeRenderer.CHEMTEXT_LAYER;
        renderer.Add(centerPointObject);

        // The centre is stored on centerPoint, so the flood fill knows where the click was.
        centerPoint.SetProperty(ChemGraphicsObject.XYZ, new Point3d(centerX, centerY));

        renderer.UpdateContents();
        renderer.ParentComponent.Refresh();
    }

    /// <summary>
    /// While we are in the rotation state, we need a box to visualize the
    /// portion of the molecule being rotated.
    /// </summary>
    /// <param name="xcoord"></param>
    /// <param name="ycoord"></param>
    /// <param name="canvas"></param>
    protected void drawRotationBoxAt(double xcoord, double ycoord, Drawing.Canvas canvas)
    {
        if (null != rotationRectangle)
            rotationRectangle.Destroy();

        rotationRectangle = new Drawing.CanvasPolygon(System.Drawing.Color.Empty, canvas.ContrastingColor);
        rotationRectangle.Selectable = false;

        // The half-size is 2.2 Å in drawing points, which makes a square 4.4 Å on each side,
        // centred on the given point.
        double boxsize = 2.2 * CALSARIX.Draw.Chemistry.IO.SkcWriter.POINTS_PER_ANGSTROM;
        rotationRectangle.Points = new Point3d[] {
		    new Point3d(xcoord - boxsize, ycoord - boxsize),
		    new Point3d(xcoord - boxsize, ycoord + boxsize),
		    new Point3d(xcoord + boxsize, ycoord + boxsize),
		    new Point3d(xcoord + boxsize, ycoord - boxsize)
	    };

        canvas.Add(rotationRectangle);
    }
    #region Standard EditTool methods
    /// <summary>
    /// We are handling these objects.
    /// </summary>
    /// <value></value>
    public override NodeProperty[] HandledObjectTypes {
      // Returns cz as derived tools set it. It stays null until they do.
      get { return cz; }
    }
    #endregion
  }
}
