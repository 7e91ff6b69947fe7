/*
 * Draws a bond outward from a ring's centre, with the ring represented by one Ring_Atom node whose
 * children are the ring's atoms and bonds. A press on a ring reuses or builds that node at the
 * ring centre and opens an undo block. Each drag event discards the previous preview and bonds the
 * node to a nearby atom, a nearby ring's node, or a new atom. Release ends the undo block, can
 * select the new bond, and removes the node if it has no bonds. Init and CleanUp disable and
 * restore handled object types while BondChooserTool defines a multicenter bond.
 */
using System;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using System.Windows.Forms;
using CALSARIX.Draw.Gui;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Tool to draw a bond starting from the centre of a ring.
	/// </summary> 
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class RingBondTool : EditorTool
    {
		public Bond.BondTypeEnum bondOrder;
        public Bond.StereoBondTypeEnum bondStereo;
        /// <summary>
        /// Default set of object types; Init and CleanUp put this array back whenever
        /// toolObjectTypes has been switched to the empty SelectNone array.
        /// </summary>
        internal static NodeProperty[] originalTypes = new NodeProperty[] { Bond.OTYPE, Atom.OTYPE, Ring.OTYPE, ChemText.OTYPE };
        /// <summary>
        /// Empty array meaning the tool handles no objects; Init and CleanUp recognise it by Length
        /// == 0.
        /// </summary>
        public static readonly NodeProperty[] SelectNone = new NodeProperty[0];

        /// <summary>
        /// Screen pixel position of the last press; drag and release compare against it with a
        /// 4-pixel threshold on each axis.
        /// </summary>
        public int xdown;
        public int ydown;

        [CleanupHint(CleanupHint.Hint.NoChange)]
        public NodeProperty[] toolObjectTypes = originalTypes;

        /// <summary>
        /// Ring_Atom standing for the ring under the press; null means no ring drag is in progress,
        /// which makes the drag and release handlers do nothing.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        public Atom pickedRingAtom;
        /// <summary>
        /// Ring_Atom for a ring near the cursor during a drag, either reused from the molecule or
        /// built here.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        Atom nearRingAtom;
        /// <summary>
        /// True only when nearRingAtom was built by this tool, so only such atoms are destroyed;
        /// ring atoms that already existed are kept.
        /// </summary>
        bool nearRingAtomCreated;
        /// <summary>
        /// Preview atom and bond from the current drag event; every drag event destroys them and
        /// builds them again.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        public Atom newAtom;
        [CleanupHint(CleanupHint.Hint.SetNull)]
        public Bond newBond;
        /// <summary>
        /// In model units; atomSnapTolerance is 0.3 times this, so a length of 0.7 gives 0.21.
        /// </summary>
        internal double averageBondLength;
        internal double atomSnapTolerance;
        /// <summary>
        /// Radians, set to 15 degrees in the constructor.
        /// </summary>
        internal double snapAngle;

        public virtual Bond.BondTypeEnum BondOrder
        {
            get { return bondOrder; }
            set { bondOrder = value; }
        }


        public virtual Bond.StereoBondTypeEnum BondStereo
        {
            get { return bondStereo; }
            set { bondStereo = value; }
        }

        public override NodeProperty[] HandledObjectTypes
        {
            get { return toolObjectTypes; }
        }

        public RingBondTool(GenericEditorModule editor, Widget w) : this(Bond.BondTypeEnum.SINGLE, editor, w) { }

        public RingBondTool(Bond.BondTypeEnum order, GenericEditorModule editor, Widget w) : base(editor, w)
        {
            snapAngle = DrawUtil.DegreesToRadians(15);
            bondOrder = order;
        }

		/// <summary>
        /// Mouse pressed
		/// </summary>
		public override bool MousePressed(MouseEventArgs e, CanvasObject o)
        {
            // Ignore right mouse clicks.
            if (e.Button == System.Windows.Forms.MouseButtons.Right) { return (false); }

            // Don't allow any editing while defining multicenter bonds
            BondChooserTool tool = Editor.GetTool(typeof(BondChooserTool)) as BondChooserTool;
            // A non-Empty multiEndPoints means a multicenter bond is being defined, and the press
            // is refused.
            if (tool != null && tool.multiEndPoints != Bond.MultiEndPointsEnum.Empty)
                return false;

            // Clears the previous drag's references before anything else, so a press that misses a
            // ring leaves pickedRingAtom null.
            initialiseEditing(e);
            Ring ring = (Ring)o.GetRenderedOfType(typeof(Ring));
            if (ring != null)
            {
                if (Editor != null)
                    Editor.BeginUndoBlock("draw bond");
                pickedMolecule = (Molecule)ring.GetParent(Molecule.OTYPE);
                System.Collections.ArrayList ringAtoms = ring.GetChildrenOfType(Atom.OTYPE);
                if (ringAtoms == null || ringAtoms.Count < 1)
                    Console.WriteLine("pickedRing doesn't have atom children");
                Atom a = ring.GetAtom(0);
                System.Collections.ArrayList atoms = ring.GetChildrenOfType(Atom.OTYPE);
                bool create = false;
                if (a != null)
                {
                    
                    // See if there is already an atom that represents this ring.
                    Atom p = (Atom)a.GetParent(Atom.OTYPE);
                    if (p != null && p.Ring_Atom)
                    {
                        create = true;
						for (int ai = 0, an = atoms.Count; ai < an; ai++)
						{
							Atom c = (Atom)atoms[ai];
							if (!p.HasChild(c))
							{
								create = false;
								break;
							}
						}

                        if (create)
                            pickedRingAtom = p;
                    }

                    if (!create)
                    {
                        // Create atom to represent the ring.
                        pickedRingAtom = new Atom(this.Editor);
                        pickedRingAtom.Ring_Atom = true;
                        if (atoms != null)
						{
							for (int ai = 0, an = atoms.Count; ai < an; ai++)
							{
								Atom c = (Atom)atoms[ai];
                                if (!pickedRingAtom.HasChild(c))
                                    pickedRingAtom.AddChild(c);
							}
						}

                        // Add children bonds
                        System.Collections.ArrayList r = ring.GetChildrenOfType(Bond.OTYPE);
                        if (r != null)
						{
							for (int ri = 0, rn = r.Count; ri < rn; ri++)
							{
								Bond c = (Bond)r[ri];
                                if (!pickedRingAtom.HasChild(c))
                                    pickedRingAtom.AddChild(c);
							}
						}

                        // The node sits at the ring centre, which is where the drawn bond starts.
                        pickedRingAtom.SetProperty(ChemGraphicsObject.XYZ, ring.RingCenter());
                        pickedMolecule.AddChild(pickedRingAtom);

                        Fragment f = (Fragment)ring.GetParent(Fragment.OTYPE);
                        if (f != null)
                            f.AddChild(pickedRingAtom);
                    }
                }
            }

            // Runs on every press, even one that missed a ring, so snapping uses the renderer's
            // current ObjectLength.
            setAverageBondLength();
            return false;
        }
        /// <summary>
        /// Mouse pressed
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, Canvas c)
        {
            // Ignore right mouse clicks.
            if (e.Button == System.Windows.Forms.MouseButtons.Right) { return (false); }

            initialiseEditing(e);
            return (false);
        }

        public virtual Bond addBond(Molecule molecule, Atom atom1, Atom atom2, Bond.BondTypeEnum order, Bond.StereoBondTypeEnum stereo)
        {
            Bond newBond = molecule.AddBond(atom1, atom2, order);
            if (stereo != Bond.StereoBondTypeEnum.Empty)
            {
                newBond.Stereo = stereo;
            }
            molecule.FindRings();
            molecule.MakeRingsAromatic();
            return newBond;
        }


        public virtual void initialiseEditing(MouseEventArgs e)
        {
            xdown = e.X;
            ydown = e.Y;
            newAtom = null;
            newBond = null;
            pickedRingAtom = null;
            nearRingAtom = null;
            pickedMolecule = null;
        }

        public virtual void setAverageBondLength()
        {
            if (Editor != null)
            {
                averageBondLength = Editor.Renderer.ObjectLength;
            }
            else
            {
                averageBondLength = 0.7;
            }
            atomSnapTolerance = (0.3) * averageBondLength;
        }

        public override bool MouseDragged(MouseEventArgs e, Canvas c)
        {
            if (pickedRingAtom != null)
            {
                // Ignore right mouse clicks.
                if (e.Button == System.Windows.Forms.MouseButtons.Right) { return (false); }


                // The drag is ignored only while both axes stay under 4 pixels; for example, a
                // move of 3 pixels in x and 10 in y goes ahead.
                if (Math.Abs(xdown - e.X) < 4 && Math.Abs(ydown - e.Y) < 4)
                    return false;


                if (pickedMolecule != null)
                {
                    bool altKey = (Control.ModifierKeys & Keys.Alt) != 0;

                    // Set atom into position
                    Point3d end = new Point3d(c.objectx(e.X), c.objecty(e.Y));
                    Point3d start = null;

                    start = Point3d.Vector((pickedRingAtom).Xyz, end);
                    // Drags no longer than one bond length, without Alt, become a unit vector
                    // snapped with snapAngle and scaled to exactly averageBondLength. For example,
                    // with a length of 0.7, a cursor 0.5 away yields a 0.7-long bond. A cursor 1.2
                    // away, or any drag with Alt, follows the cursor unchanged.
                    if (start.Length <= averageBondLength && !altKey)
                    {
                        start.Normalise();
                        start.SnapToAngle(snapAngle);
                        // Recomputes a zero or negative length before scaling, which would
                        // otherwise collapse the bond to nothing.
                        if (averageBondLength <= 0)
                        {
                            setAverageBondLength();
                        }
                        start.Scale(averageBondLength);
                    }

                    // The end point is rebuilt as the ring centre plus the possibly snapped
                    // vector.
                    end.Set(pickedRingAtom.Xyz);
                    end.Add(start);

                    // Find nearby atom
                    Atom neareratom = null;
                    if (!altKey)
                    {
                        // The preview atom sits near the end point, so it is detached during the
                        // search to keep it from being found as the nearest atom.
                        if (newAtom != null)
                        { // Temporarily remove new atom from its molucule
                            pickedMolecule.RemoveChild(newAtom);
                        }
                        neareratom = pickedMolecule.FindNearestAtomWithin(end, atomSnapTolerance);
                        // Atoms that stand for rings are skipped here; rings are looked up
                        // separately further down.
                        if (neareratom != null && neareratom.Ring_Atom)
                            neareratom = null;
                        if (newAtom != null)
                        {
                            pickedMolecule.AddChild(newAtom);
                        }
                    }

                    // Check to see if atom is part of the picked ring
                    // If it is then snap the atom a little closer
                    // Without this the you get multiple intersecting bonds
                    if (pickedRingAtom != null && neareratom != null)
                    {
                        if (pickedRingAtom.HasChild(neareratom))
                        {
                            // A member of the picked ring within half the tolerance cancels this
                            // event and returns false, keeping the previous preview. A member
                            // between half and full tolerance counts as no atom found.
                            neareratom = pickedMolecule.FindNearestAtomWithin(end, atomSnapTolerance * 0.5);
                            if (neareratom != null && neareratom.Ring_Atom)
                                neareratom = null;
                            if (neareratom != null)
                                return false;
                        }
                    }

                    // Remove temp bond and atom
                    if (newBond != null)
                    {
                        newBond.Destroy(false);
                        newBond = null;
                    }
                    if (newAtom != null)
                    {
                        newAtom.Destroy();
                        newAtom = null;
                    }
                    if (nearRingAtom != null)
                    {
                        // Only a ring node built by this tool is destroyed; one that already
                        // existed, or the picked one itself, is kept.
                        if (nearRingAtom != pickedRingAtom && nearRingAtomCreated)
                            nearRingAtom.Destroy();
                        nearRingAtom = null;
                    }


                    // Find nearby ring
                    if (!altKey)
                    {
                        // The ring search radius is 1.2 times atomSnapTolerance, or 0.36 bond
                        // lengths; with a length of 0.7 that is 0.252.
                        Ring neareratomring = pickedMolecule.FindNearestRingWithin(end, atomSnapTolerance * 3 / (2.5));
                        if (neareratomring != null)
                        {
                            Atom a = neareratomring.GetAtom(0);
                            System.Collections.ArrayList atoms = neareratomring.GetChildrenOfType(Atom.OTYPE);
                            bool create = false;
                            if (a != null)
                            {
                                // See if there is already an atom that represents this ring.
                                Atom p = (Atom)a.GetParent(Atom.OTYPE);
                                // Same reuse rule as in MousePressed: an existing Ring_Atom parent
                                // counts only if it contains every atom of this ring.
                                if (p != null && p.Ring_Atom)
                                {
                                    create = true;
									for (int ai = 0, an = atoms.Count; ai < an; ai++)
									{
										Atom child = (Atom)atoms[ai];
										if (!p.HasChild(child))
										{
											create = false;
											break;
										}
									}

                                    if (create)
                                    {
                                        nearRingAtom = p;
                                        nearRingAtomCreated = false;
                                    }
                                }

                                if (!create)
                                {
                                    // Create atom to represent the ring.
                                    nearRingAtom = new Atom(this.Editor);
                                    nearRingAtomCreated = true;
                                    nearRingAtom.Ring_Atom = true;
                                    if (atoms != null)
									{
										for (int ai = 0, an = atoms.Count; ai < an; ai++)
										{
											Atom child = (Atom)atoms[ai];
                                            if (!nearRingAtom.HasChild(child))
                                                nearRingAtom.AddChild(child);
										}
									}

                                    // Add children bonds
                                    System.Collections.ArrayList r = neareratomring.GetChildrenOfType(Bond.OTYPE);
                                    if (r != null)
									{
										for (int ri = 0, rn = r.Count; ri < rn; ri++)
										{
											Bond child = (Bond)r[ri];
                                            if (!nearRingAtom.HasChild(child))
                                                nearRingAtom.AddChild(child);
										}
									}

                                    nearRingAtom.SetProperty(ChemGraphicsObject.XYZ, neareratomring.RingCenter());
                                    pickedMolecule.AddChild(nearRingAtom);

                                    Fragment f = (Fragment)neareratomring.GetParent(Fragment.OTYPE);
                                    if (f != null)
                                        f.AddChild(nearRingAtom);
                                }
                            }
                        }
                    }


                    // Precedence is a nearby atom first, then a nearby ring's node, otherwise a
                    // new atom at the end point.
                    if (neareratom != null && neareratom != pickedRingAtom)
                    { // Atom joins up to another atom
                        if (newAtom != null)
                        {
                            newAtom.Destroy();
                            newAtom = null;
                            newBond = null;
                        }

                        // Add bond to the molecule
                        if (!pickedRingAtom.HasBondToAtom(neareratom))
                        {
                            newBond = addBond(pickedMolecule, pickedRingAtom, neareratom, bondOrder, bondStereo);
                        }

                        if (nearRingAtom != null)
                        {
                            // A nearby atom won over a nearby ring, so a ring node built for that
                            // ring is discarded.
                            if (nearRingAtom != pickedRingAtom && nearRingAtomCreated)
                                nearRingAtom.Destroy();
                            nearRingAtom = null;
                        }
                    }
                    else if (nearRingAtom != null && nearRingAtom != pickedRingAtom)
                    { // Atom joins up to another ring
                        if (newAtom != null)
                        {
                            newAtom.Destroy();
                            newAtom = null;
                            newBond = null;
                        }

                        // Add bond to the molecule
                        if (!pickedRingAtom.HasBondToAtom(nearRingAtom))
                        {
                            newBond = addBond(pickedMolecule, pickedRingAtom, nearRingAtom, bondOrder, bondStereo);
                        }
                    }
                    else
                    {
                        if (newAtom == null)
                        {

                            // Create a new atom since no nearby atom was found
                            Fragment f = null;
                            // The new atom joins the same fragment as the picked ring node, if
                            // there is one.
                            f = (Fragment)pickedRingAtom.GetParent(Fragment.OTYPE);
                            newAtom = Atom.AddAtom(pickedMolecule, f, end);

                            if (newBond != null)
                            {
                                newBond.Destroy(false);
                                newBond = null;
                            }

                            // addBond always passes pickedRingAtom first, so the far end of
                            // newBond is atom index 1.
                            newBond = addBond(pickedMolecule, pickedRingAtom, newAtom, bondOrder, bondStereo);
                        }
                        else
                        {
                            newAtom.Xyz.Set(end);
                            newAtom.changedXYZ();
                        }
                    }
                    // True only when the drag produced a preview; every early exit returns false.
                    return true;
                }
            }
            return (false);
        }

        /// <summary>
        /// Mouse dragged
        /// </summary>
        public override bool MouseDragged(MouseEventArgs e, CanvasObject o)
        {
            return MouseDragged(e, o.TheCanvas);
        }

        /// <summary>
        /// Mouse released
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
        {
            if (pickedRingAtom != null)
            {
                // Ignore right mouse clicks.
                if (e.Button == System.Windows.Forms.MouseButtons.Right) { return (false); }

                if (Editor != null)
                    Editor.EndUndoBlock();

                // The canvas is cast directly to MoleculeRenderer to read its preferences.
                if (((MoleculeRenderer)canvas).Preferences.SelectLastDrawnItems)
                {
                    if (newBond != null)
                    {
                        Editor.SelectObject(newBond);
                        // Index 1 is the far end of the bond, not the ring node.
                        Atom a = newBond.GetAtom(1);
                        Editor.SelectObject(a);
                    }
                }
            }
            return (false);
        }

        /// <summary>
        /// Mouse released
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, CanvasObject o)
        {
            if (pickedRingAtom != null)
            {
                // Ignore right mouse clicks.
                if (e.Button == System.Windows.Forms.MouseButtons.Right) { return (false); }

                // Selection happens only after a real drag, using the same 4-pixel rule as
                // MouseDragged.
                if (Math.Abs(xdown - e.X) >= 4 || Math.Abs(ydown - e.Y) >= 4)
                {
                    if (((MoleculeRenderer)o.TheCanvas).Preferences.SelectLastDrawnItems)
                    {
                        if (newBond != null)
                        {
                            Editor.SelectObject(newBond);
                            Atom a = newBond.GetAtom(1);
                            Editor.SelectObject(a);
                        }
                    }
                }

                // A ring node left without bonds is destroyed, for example after a click with no
                // drag. This also applies to a reused node that had no bonds.
                if (pickedRingAtom.BondCount <= 0)
                {
                    pickedRingAtom.Destroy();
                }

                if (Editor != null)
                    Editor.EndUndoBlock();
            }

            return (false);
        }

        public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
        {
            return HighlightFragmentOnObjectEntered(e, canvasObject);
        }

        public virtual bool objectEnter2(EventArgs e, CanvasObject o)
        {
            Canvas canvas = o.TheCanvas;

            // Bonds the ring node straight to the entered atom through the Bond constructor, with
            // no stereo setting and no ring perception, unlike addBond.
            Atom a = o.GetRenderedAtom();
            if (a != null)
            {
                if (pickedRingAtom != null && pickedRingAtom != a)
                {
                    // Remmove temp bond
                    if (newBond != null)
                    {
                        newBond.Destroy(false);
                        newBond = null;
                    }
                    if (newAtom != null)
                    {
                        newAtom.Destroy();
                        newAtom = null;
                    }

                    if (!pickedRingAtom.HasBondToAtom(a))
                    {
                        newBond = new Bond(pickedRingAtom, a, bondOrder, pickedMolecule.UndoableEditListener);
                        pickedMolecule.AddChild(newBond);
                    }
                }
            }

            return (false);
        }

        private void SetHandledObjectTypes(NodeProperty[] types)
        {
            toolObjectTypes = types;
        }

		/// <summary>
		/// Initialize tool used by the editor
		/// </summary>
        public override bool Init()
        {
            // A true result from the base class means the selection is cleared, and that same
            // value is returned on every path.
            bool needsUpdate = base.Init();
            if (needsUpdate)
                Editor.UnselectAll();

            BondChooserTool tool = Editor.GetTool(typeof(BondChooserTool)) as BondChooserTool;
            if (tool != null)
            {
                // If currently defining multicenter bond, don't handle user clicks in the Editor
                if (tool.multiEndPoints != Bond.MultiEndPointsEnum.Empty)
                {
                    // Handing out the empty array makes the tool handle no object types until Init
                    // or CleanUp restores originalTypes.
                    SetHandledObjectTypes(SelectNone);
                    return needsUpdate;
                }
                // Revert to the original list of objects that should be handled by the tool after multicenter bond is done.
                if (HandledObjectTypes != null && HandledObjectTypes.Length == 0)
                    SetHandledObjectTypes(originalTypes);
            }

            return needsUpdate;
        }

		/// <summary>
		/// Clean up
		/// </summary>
        public override void CleanUp()
        {
            // Restores the default object types if a multicenter session left the tool handling
            // none.
            if (HandledObjectTypes != null && HandledObjectTypes.Length == 0)
                SetHandledObjectTypes(originalTypes);

            base.CleanUp();
        }
	}
}
