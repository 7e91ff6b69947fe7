using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;
using ObjectReactionType = CALSARIX.Draw.Chemistry.ReactionSupport.ObjectReactionType;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Maps one atom to another by dragging or by two clicks between reactant and product. Both
	/// atoms receive the same atom-atom mapping number. Only works while the molecule has a
	/// reaction arrow.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]public class AtomAtomMappingTool : EditorTool
	{
		internal static NodeProperty[] toolObjectTypes = new Nodes.NodeProperty[]{Chemistry.Atom.OTYPE};

		public AtomAtomMappingTool(GenericEditorModule editor, Widget w) : base(editor, w) {}
		/// <summary>
		/// A drag shorter than this many pixels on both axes is treated as a click and not as a
		/// mapping drag.
		/// </summary>
		public const int MOUSE_TOLERANCE = 5;

		/// <summary>
		/// True while waiting for the first atom of a pair. ResetFlags sets it back after each
		/// attempt.
		/// </summary>
		internal bool firstAtom = true;
		private	int xpressed;
		private	int ypressed;
		[CleanupHint(CleanupHint.Hint.SetNull)]internal CanvasLine mapLine;
		internal int curNewMapNum;
		internal Point3d initialPoint;
		internal int firstAtomMapNum;
		[CleanupHint(CleanupHint.Hint.SetNull)]internal Atom atom1;
		internal ObjectReactionType atomOnReactantOrProduct;

		public override bool Init() 
		{
			bool err = base.Init();
			// Init's result is returned unchanged. The message is only a warning when a tabbed
			// editor holds no reaction.
			if (err && Editor.HasTabs && !Editor.Molecule.IsReaction())
			{
				if(!Editor.QuietInitTool)
				{
					MessageBox.Show(Editor.Integrator as Form,
						ResourceFormatter.GetString("Add_AAMap_NotRxn"),
						"Atom-Atom Mapping Tool",
						MessageBoxButtons.OK,
						MessageBoxIcon.Exclamation);
				}
			}
			return err;
		}

		public override Nodes.NodeProperty[] HandledObjectTypes { get { return toolObjectTypes; } }

		public override bool MousePressed(MouseEventArgs e, CanvasObject o) 
		{
			xpressed = e.X;
			ypressed = e.Y;
			//keep track of where the mouse pressed event occured
			if(!this.isReactionOnDisplay((MoleculeRenderer)o.TheCanvas))
				return false;

			MoleculeRenderer mr = (MoleculeRenderer)o.TheCanvas;
			Canvas c = o.TheCanvas;

			ReactionArrow curReaction = (ReactionArrow)mr.Molecule.GetChild(ReactionArrow.OTYPE);
			// Dashed reaction-arrow lines are cleared before mapping starts.
			if(curReaction != null)
			{
				// remove all canvasstaratedline reaction arrows
				curReaction.CleanUpReaction(mr.Molecule);
			}

			// Only at the start of a pair does the counter move up to the highest existing map
			// number, so the next new pair gets max + 1. For example, existing maps 1 and 4 make
			// the next new number 5.
			if (firstAtom) 
			{
				int ceilingMapNum = getHighestAAMapNum(o);
				if(ceilingMapNum >= 0)
					curNewMapNum = ceilingMapNum;
			}

			Atom a = o.GetRenderedAtom();
			if (a != null) 
			{
				this.Editor.UnselectAll();
				this.Editor.SelectObject(a);
				if ( firstAtom )
					atom1 = a;

				c.Cursor = Cursors.Hand; 
				this.Editor.Refresh();
				initialPoint = c.GetObjectCoordinate(e);
			}
			return false;
		}
		
		public override bool MouseDragged(MouseEventArgs e, Canvas d) 
		{
			if(!this.isReactionOnDisplay((MoleculeRenderer)d))
				return false;

			// The gray dashed guide line is rebuilt on every drag event, so only one copy is ever
			// on the canvas.
			if(initialPoint != null) 
			{
				if(mapLine != null)
				{
					d.Remove(mapLine);
					mapLine = null;
				}
				mapLine = new CanvasLine(Color.Gray);
				mapLine.Selectable = false;
				Point3d newPoint = d.GetObjectCoordinate(e);
				mapLine.AddPoint(initialPoint.x, initialPoint.y);
				mapLine.AddPoint(newPoint.x, newPoint.y);
				Renderer.Preferences.DisplayPreferences prefs = ((MoleculeRenderer)d).Preferences;
				mapLine.DashPattern = Renderer.Preferences.DisplayPreferences.PEN_DASH;
				d.Add(mapLine, null);
			}

			// A plain drag from a pressed atom fixes the first atom's side of the reaction here.
			if(atom1 != null && firstAtom)
			{
				firstAtom = false;
				atomOnReactantOrProduct = isAtomOnReactantOrProduct(atom1, (MoleculeRenderer)d);
			}

			return true;
		}
		public override bool MouseDragged(MouseEventArgs e, CanvasObject canvasObject) 
		{
			//Make sure the moving level hasn't been reached yet
			if((Math.Abs(xpressed - e.X) < MOUSE_TOLERANCE) && (Math.Abs(ypressed - e.Y) < MOUSE_TOLERANCE))
				return false;

			Canvas c = canvasObject.TheCanvas;

			if(!this.isReactionOnDisplay((MoleculeRenderer)c))
				return false;
			Atom a1 = canvasObject.GetRenderedAtom();

			if(firstAtom && a1 != null)
			{
				atomOnReactantOrProduct = isAtomOnReactantOrProduct(a1, (MoleculeRenderer)c);
				int atomAAMap = a1.AtomAtomMappingNumber;
				// An existing map number is used for the pair only if no other atom on the same
				// side already holds it.
				if(atomAAMap != 0) 
				{
					// If try to map an atom that already has an atom-atom map number and there is another atom that already has that mapping number,
					// then notify user and return.
					if(multipleMappingsIsPresent(a1, (MoleculeRenderer)c, atomAAMap, atomOnReactantOrProduct))
					{
						ResetFlags(c);
						return false;
					}
					firstAtomMapNum = atomAAMap;
				}
				this.Editor.SelectObject(a1);
				atom1 = a1;
				firstAtom = false;
			}
			return MouseDragged(e, canvasObject.TheCanvas);
		}
		public override bool MouseReleased(MouseEventArgs e, Canvas d) 
		{
			// d is the Rendering.Canvas 
			
			if(!this.isReactionOnDisplay((MoleculeRenderer)d))
				return false;
			if(mapLine != null)
			{
				d.Remove(mapLine);
				mapLine = null;
			}
			if(!firstAtom)
				ResetFlags(d);
			d.Cursor = Cursors.Default; 
			return true;
		}

		public override bool MouseReleased(MouseEventArgs e, CanvasObject o) 
		{
			if(!this.isReactionOnDisplay((MoleculeRenderer)o.TheCanvas))
				return false;
			Canvas c = o.TheCanvas;
			Atom a2 = o.GetRenderedAtom();
			int curAAMap = 0;
			
			if(a2 != null)
			{
				if ( firstAtom )
				{
					atomOnReactantOrProduct = isAtomOnReactantOrProduct(a2, (MoleculeRenderer)c);
					//Get the atom atom mapping number
					int atomAAMap = a2.AtomAtomMappingNumber;
					if(atomAAMap != 0) 
					{
						// If try to map an atom that already has an atom-atom map number and there is another atom that already has that mapping number,
						// then notify user and return.
						if(multipleMappingsIsPresent(a2, (MoleculeRenderer)c, atomAAMap, atomOnReactantOrProduct))
						{
							ResetFlags(c);
							return true;
						}
						firstAtomMapNum = atomAAMap;
					}
					atom1 = a2;
					firstAtom = false;
				}
				else
				{
					ObjectReactionType atomOnReactantOrProduct2 = isAtomOnReactantOrProduct(a2, (MoleculeRenderer)c); 
					// Mapping is done only when both atoms have a known side and lie on different
					// sides. NONE (or any value not above 0) rejects the pair.
					if((int)this.atomOnReactantOrProduct > 0 && (int)atomOnReactantOrProduct2 > 0 && this.atomOnReactantOrProduct != atomOnReactantOrProduct2)
					{
						int atomAAMap2 = a2.AtomAtomMappingNumber;
						// When both atoms are unmapped, they share a fresh number. When only the
						// first atom is mapped, its number is copied to the second.
						if(atomAAMap2 == 0)
						{
							// If both atoms dont have any mapping yet, make the same new one for both.
							// otherwise, make it the same as that closer to the arrow location.
							if(firstAtomMapNum == 0)
							{
								curNewMapNum++;
								curAAMap = curNewMapNum;
							}
							else
							{
								curAAMap = firstAtomMapNum;
							}

							// The undo block makes one undo remove the whole mapping pair.
							if(a2 != null && atom1 != null && a2 != atom1)
							{
								// One undo block, so a single undo step does not undo multiple actions.
								if(Editor != null)
								{
									Editor.BeginUndoBlock("add atom-atom mapping");
								}
								a2.AtomAtomMappingNumber = curAAMap;
								atom1.AtomAtomMappingNumber = curAAMap;
								// One undo block, so a single undo step does not undo multiple actions.
								if(Editor != null)
								{
									Editor.EndUndoBlock();
								}
							}
						}
						else if(firstAtomMapNum == 0)
						{
							// If try to map an atom that already has an atom-atom map number and there is another atom that already has that mapping number,
							// then notify user and return.
							// Special Case: If first atom is unmapped but the second one has a mapping number, we still dont want to have duplicates.
							if(!multipleMappingsIsPresent(a2, (MoleculeRenderer)c, atomAAMap2, atomOnReactantOrProduct2))
							{
								if(a2 != null && atom1 != null && a2 != atom1)
								{
									// One undo block, so a single undo step does not undo multiple actions.
									if(Editor != null)
									{
										Editor.BeginUndoBlock("add atom-atom mapping");
									}
									atom1.AtomAtomMappingNumber = atomAAMap2;
									// One undo block, so a single undo step does not undo multiple actions.
									if(Editor != null)
									{
										Editor.EndUndoBlock();
									}
								}
							}
						}
					}
					// Every second-atom release ends the attempt, whether or not a mapping was
					// made.
					ResetFlags(c);
				}
				c.UpdateContents();
			}
			else
			{
				ResetFlags(c);
			}
			
			if(mapLine != null)
			{
				c.Remove(mapLine);
				mapLine = null;
			}
			c.Cursor = Cursors.Default;

			// if showing by-reaction, set to arrow-mapping
			if(this.Editor.Renderer.Preferences.AtomAtomDisplayMode == 
				Renderer.Preferences.AtomAtomMappingDisplayMode.SolelyAtReactionCenter)
				this.Editor.Renderer.Preferences.AtomAtomDisplayMode = 
					Renderer.Preferences.AtomAtomMappingDisplayMode.On;

			return true;
		}
		private bool isReactionOnDisplay(MoleculeRenderer moleculeRenderer)
		{
			ReactionArrow r = (ReactionArrow)moleculeRenderer.Molecule.GetChild(ReactionArrow.OTYPE);
			if(r != null)
				return true;
			return false;
		}
		internal static ObjectReactionType isAtomOnReactantOrProduct( Atom atom, MoleculeRenderer moleculeRenderer )
		{
			ReactionArrow r = (ReactionArrow)moleculeRenderer.Molecule.GetChild(ReactionArrow.OTYPE);
			if(r != null)
				return ReactionSupport.GetObjectLocation(r, atom);
			else
				return ObjectReactionType.NONE;
		}
		/// <summary>
		/// True when another atom with the same map number exists in a's own fragment or in another
		/// fragment on the same reaction side. Atoms on the opposite side are expected to share the
		/// number.
		/// </summary>
		internal static bool multipleMappingsIsPresent(Atom a, MoleculeRenderer moleculeRenderer, int curAAMap, ObjectReactionType atomOnReactantOrProduct)
		{
			Fragment curFragment = (Fragment)a.GetParent(Fragment.OTYPE);
			if(FragmentHasAAMapNum(a, curFragment, curAAMap))
			{
				return true;
			}
			else
			{
				ArrayList fragments = moleculeRenderer.Molecule.GetChildrenOfType( Fragment.OTYPE );
				if(fragments != null)
				{
					foreach(Fragment frag in fragments)
					{
						if(frag != curFragment)
						{
							if(atomOnReactantOrProduct == frag.ReactionType)
							{
								if(FragmentHasAAMapNum(a, frag, curAAMap))
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Atom curAtom is skipped, so an atom never conflicts with itself.
		/// </summary>
		private static bool FragmentHasAAMapNum(Atom curAtom, Fragment curFrag, int currentAtomAAMap)
		{
			ArrayList otherAtoms = curFrag.Atoms;
			if(null == otherAtoms)
				return false;

			int otherAtomsSize = otherAtoms.Count;

			for(int j = 0; j < otherAtomsSize; j++)
			{
				Atom otherAtom = (Atom)otherAtoms[j];
				if(otherAtom != null && otherAtom != curAtom)
				{
					if(otherAtom.AtomAtomMappingNumber == currentAtomAAMap)
					{
						return true;
					}
				}
			}
			return false;
		}
		public virtual void ResetFlags(Canvas d) 
		{
            // we are starting a new mapping process, reseting all of mapNums
            firstAtom = true;
			firstAtomMapNum = 0;
			atom1 = null;
			atomOnReactantOrProduct = ObjectReactionType.NONE;
			initialPoint = null;
			this.Editor.UnselectAll();
		}
		/// <summary>
		/// Returns 0 when no atom is mapped, so the first new mapping gets number 1.
		/// </summary>
		private int getHighestAAMapNum(CanvasObject o) 
		{
			int max = 0;
			MoleculeRenderer m = (MoleculeRenderer)o.TheCanvas;
			ArrayList atoms = m.Molecule.Atoms;
			int size = atoms.Count;
			for(int i = 0; i < size; i++) 
			{
				Atom c = (Atom)atoms[i];
				if (c != null) 
				{
					int mapNum = c.AtomAtomMappingNumber;
					if (mapNum > max) 
					{
						max = mapNum;
					}
				}
			}
			return max;
		}
		public void init() 
		{	
			this.Editor.UnselectAll();
		}
	}
}
