using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class EditorTool : GenericEditorTool
	{
	    protected EditorTool(GenericEditorModule ed, Node n) : base(ed, n)
		{
		}
	    /// <summary>
	    /// Narrows the generic editor to EditorModule and yields null if it is another kind.
	    /// </summary>
	    public virtual EditorModule Editor
	    {
	        get { return GenericEditor as EditorModule; }
	        set { GenericEditor = value; }
	    }
        /// <summary>
        /// Fetched anew on every read rather than cached.
        /// </summary>
        protected Hashtable selectedObjectsHash {get {return Editor.GetSelectedObjectsHash();}}

        // Atoms, bonds and fragments that the current drag generated (newAtoms/newBonds) or
        // snapped onto (newFrags); cleared on every press.
        protected ArrayList newAtoms, newBonds, newFrags;
        private System.Drawing.Point pressPoint;

        public override bool MousePressed(MouseEventArgs e, CanvasObject o)
        {
            pressPoint = e.Location; newAtoms = newBonds = newFrags = null;
            return base.MousePressed(e, o);
        }
        public override bool MousePressed(MouseEventArgs e, Canvas c)
        {
            pressPoint = e.Location; newAtoms = newBonds = newFrags = null;
            return base.MousePressed(e, c);
        }

        /// <summary>True while the pointer has not left the system drag rectangle around the press point.</summary>
        protected bool EventWasClick(MouseEventArgs e)
        {
            System.Drawing.Size d = SystemInformation.DragSize;
            return System.Math.Abs(e.X - pressPoint.X) <= d.Width / 2 && System.Math.Abs(e.Y - pressPoint.Y) <= d.Height / 2;
        }

        /// <summary>Destroys the bonds and atoms the last drag step generated.</summary>
        protected void RemoveLastGeneratedAtoms()
        {
            if (newBonds != null) foreach (Chemistry.Bond b in newBonds) if (b.Molecule != null) b.Destroy(false);
            if (newAtoms != null) foreach (Chemistry.Atom a in newAtoms) if (a.Molecule != null) a.Destroy();
            newAtoms = new ArrayList(); newBonds = new ArrayList(); newFrags = new ArrayList();
        }

        /// <summary>
        /// Replaces the last generated atoms with a path of single bonds through the points: a
        /// point within half a bond length of an existing atom reuses it (its fragment goes to
        /// newFrags), else a new atom is made.
        /// </summary>
        protected void AddGeneratedPointsAsAtoms(Chemistry.Molecule mol, ArrayList points)
        {
            RemoveLastGeneratedAtoms();
            double tol = 0.5 * (pickedBond != null ? pickedBond.Length() : Editor.Renderer.ObjectLength);
            Chemistry.Atom prev = null;
            foreach (Utils.Point3d p in points)
            {
                Chemistry.Atom a = mol.FindNearestAtomWithin(p, tol);
                if (a == null)
                {
                    a = new Chemistry.Atom(Editor);
                    a.Xyz = new Utils.Point3d(p);
                    mol.AddChild(a);
                    newAtoms.Add(a);
                }
                else
                {
                    Node f = a.GetParent(Chemistry.Fragment.OTYPE);
                    if (f != null && !newFrags.Contains(f)) newFrags.Add(f);
                }
                if (prev != null && !a.HasBondToAtom(prev))
                {
                    Chemistry.Bond b = new Chemistry.Bond(prev, a, Chemistry.Bond.BondTypeEnum.SINGLE, mol.UndoableEditListener);
                    mol.AddChild(b);
                    newBonds.Add(b);
                }
                prev = a;
            }
        }
    }
}
