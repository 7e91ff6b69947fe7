/*
 * Turns mouse presses, drags and releases on the drawing canvas into bond edits. A press on an
 * atom or on empty canvas picks a start atom (creating one on empty canvas) and opens an undo
 * block. A drag then rebuilds a provisional bond toward an existing atom near the cursor, a
 * temporary atom at a nearby ring's centre, or a new atom at a snapped position. A release
 * finalises it by updating sequence and abbreviation groups, stereo, valence, rings and selection,
 * then closing the undo block. A click without a drag instead sprouts a bond from the picked atom
 * (GetNewBond) or edits the clicked bond (ClickOnBond). These handlers share pickedAtom,
 * pickedBond, pickedMolecule, newAtom, newBond, the press coordinates and the snap lengths, so
 * MousePressed must run first in each gesture.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// A Tool implementing mouse interaction with bonds of
	/// a molecule by allowing additions and deletions to
	/// the molecule
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class BondTool : EditorTool 
	{
        ///<summary>Get or Set the bondOrder member</summary>
        public Chemistry.Bond.BondTypeEnum BondOrder
        {
            get
            {
                return bondOrder;
            }
            set
            {
                bondOrder = value;
            }
        }

		/// <summary>
		/// Backing field for BondOrder: the order given to bonds this tool creates, set by the
		/// constructor (SINGLE for the two-argument one). In ClickOnBond a value of SINGLE means
		/// "cycle the clicked bond's order" rather than "assign SINGLE".
		/// </summary>
		public Chemistry.Bond.BondTypeEnum bondOrder;

        ///<summary>Get or Set the bondTopology member</summary>
        public Chemistry.Bond.BondTopologyEnum BondTopology
        {
            get
            {
                return bondTopology;
            }
            set
            {
                bondTopology = value;
            }
        }

		/// <summary>
		/// Applied to new bonds as their Topology only when it is not Empty; otherwise the bond
		/// keeps whatever AddBond gave it.
		/// </summary>
		public Chemistry.Bond.BondTopologyEnum bondTopology;

        ///<summary>Get or Set the multiEndPoints member</summary>
        public Chemistry.Bond.MultiEndPointsEnum MultiEndPoints
        {
            get
            {
                return multiEndPoints;
            }
            set
            {
                multiEndPoints = value;
            }
        }

		/// <summary>
		/// When not Empty, a press on an atom picks nothing, a press on a bond is not picked
		/// either, InitializeMultiEndBond turns the end of the new bond into a multi-end atom on
		/// release, and ObjectEntered suppresses highlighting.
		/// </summary>
		public Chemistry.Bond.MultiEndPointsEnum multiEndPoints;

        ///<summary>Get or Set the bondStereo member</summary>
        public Chemistry.Bond.StereoBondTypeEnum BondStereo
        {
            get
            {
                return bondStereo;
            }
            set
            {
                bondStereo = value;
            }
        }

		/// <summary>
		/// Stereo passed to AddBond for new bonds. In ClickOnBond, Empty means change the order,
		/// EITHER forces a double EITHER bond, and any other value applies or flips that stereo on
		/// the clicked bond.
		/// </summary>
		public Chemistry.Bond.StereoBondTypeEnum bondStereo;

		/// <summary>
		/// Copied to AltStereoDisplay of new bonds only when true; in ClickOnBond it is compared
		/// with the bond's current value to choose between flipping the bond and just changing its
		/// display.
		/// </summary>
		public bool BondAlternate = false;		

        /// <summary>
        /// Selection is cleared only when the base initialisation reports success, so a failed
        /// activation leaves the editor selection untouched.
        /// </summary>
        public override bool Init()
        {
            bool retVal = base.Init();
            if(retVal)
            {
                this.Editor.UnselectAll();
            }
            return retVal;
        }

        public override NodeProperty[] HandledObjectTypes
        {
            get
            {
                return toolObjectTypes;
            }
        }

        /// <summary>
        /// The object kinds this tool responds to (bonds, atoms and chem text); static so the same
        /// array is returned for every instance through HandledObjectTypes.
        /// </summary>
        internal static readonly NodeProperty[] toolObjectTypes = new NodeProperty[] {
            Bond.OTYPE,
            Atom.OTYPE,
            ChemText.OTYPE
        };

		/// <summary>
		/// Screen coordinates of the press. A drag or release that stays under 4 pixels from them
		/// on both axes counts as a click: drags are ignored and the object release takes its click
		/// path.
		/// </summary>
		private int xdown;
		private int ydown;

		/// <summary>
		/// Temporary atom placed at the centre of a ring near the cursor during a drag. It is
		/// marked Ring_Atom and holds the ring's atoms and bonds as children, so a bond can end on
		/// the ring as a whole. It is destroyed and rebuilt on every drag event that reaches the
		/// ring check.
		/// </summary>
		private Chemistry.Atom nearRingAtom = null;
		
		/// <summary>
		/// Atom and bond created by the current gesture. They are cleared on each press, replaced
		/// or destroyed as the drag moves, and read on release for selection, group updates,
		/// multi-end conversion and valence checks.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.SetNull)]
		public Chemistry.Atom newAtom = null;
		[CleanupHint(CleanupHint.Hint.SetNull)]
        public Chemistry.Bond newBond = null;

		/// <summary>
		/// Standard bond length in object units, taken from the renderer on press (0.7 when there
		/// is no editor). A drag no longer than this is snapped to it, and ObjectEntered uses it as
		/// the distance beyond which highlighting is suppressed.
		/// </summary>
		internal double averageBondLength = 0;

        /// <summary>
        /// Angle step, in radians, handed to Point3d.SnapToAngle when a drag direction is snapped.
        /// </summary>
        internal double snapAngle = DrawUtil.DegreesToRadians(15.0);

		/// <summary>
		/// Search radius for atoms and rings near the cursor, always 0.3 of averageBondLength; for
		/// a bond length of 1.5 it is 0.45.
		/// </summary>
		internal double atomSnapTolerance = 0;

		/// <summary>
		/// Canvas of the latest press or drag. The click path of the object release casts it to
		/// MoleculeRenderer, and ObjectEntered falls back to it when the entered object has no
		/// canvas.
		/// </summary>
		private Canvas d;
		/// <summary>
		/// Set once a drag passes the 4-pixel threshold and cleared on release; ObjectEntered only
		/// applies its distance rule while this is true.
		/// </summary>
		private bool dragging = false;
		/// <summary>
		/// End atoms of the bond the drag last created. On the first drag event each one is a
		/// fresh, unattached Atom carrying the atom toolbar's element, and later events replace
		/// them with the real ends.
		/// </summary>
		private Chemistry.Atom a1 = null;
		private Chemistry.Atom a2 = null;
		/// <summary>
		/// True when the cursor is near an existing atom other than the start atom and the
		/// provisional atom, and the start atom's bond to it is not newBond. It is reset at the
		/// start of every drag event, and while it is true ObjectEntered defers to the base
		/// behaviour.
		/// </summary>
		private bool bondToPreviouslyExistingAtom = false;
		/// <summary>
		/// Multi-end tool created lazily on the first multi-end conversion and reused afterwards.
		/// </summary>
		private MultiEndAtomTool pat = null;

        public BondTool(GenericEditorModule editor, Widget w)
            : this(Chemistry.Bond.BondTypeEnum.SINGLE, editor, w)
        {
        }

		/// Constructor.  Specifies the order of bonds to be generated
		public BondTool(Chemistry.Bond.BondTypeEnum order, GenericEditorModule editor, Widget w)
			: base(editor, w)
		{
			bondOrder = order;
		}

		/// <summary>
		/// True only when both Shift and Control are held. shiftPressed and controlPressed exclude
		/// this case, so the three states are mutually exclusive: with Ctrl+Shift held,
		/// shiftPressed and controlPressed are both false.
		/// </summary>
		private bool controlShiftPressed
		{
			get
			{
                return(Control.ModifierKeys & (Keys.Shift | Keys.Control)) == (Keys.Shift | Keys.Control);
            }
		}
		private bool shiftPressed
		{
			get
			{
                bool pressed = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
				if(pressed && controlShiftPressed)
				{
					pressed = false;
				}
                return pressed;
			}
		}

		private bool controlPressed
		{
			get
			{
                bool pressed = (Control.ModifierKeys & Keys.Control) == Keys.Control;
				if(pressed && controlShiftPressed)
				{
					pressed = false;
				}
                return pressed;
			}
		}

		#region ClickOnObject

		/// <summary>
		/// Control state captured at press. A Ctrl-only press makes this press, the following drags
		/// and the release all return early, so the whole gesture is ignored by this tool, just
		/// like a right-button gesture.
		/// </summary>
		protected bool controlPressedOnMouseDown = false;

        /// <summary>
        /// Press on an object: an atom becomes the start atom unless multi-end mode is on, the atom
        /// is itself a multi-end atom, or it is an attachment point of an abbreviation group.
        /// Otherwise a bond is picked when multi-end mode is off. The undo block opens only if
        /// something was picked.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, CanvasObject o)
		{
			controlPressedOnMouseDown = controlPressed;
            if(e.Button == MouseButtons.Right || controlPressedOnMouseDown)
            {
                return true;
            }
			nearRingAtom = null;
			d = o.TheCanvas;

            this.Editor.UnselectAll();
            // Must come before the pick below because it clears pickedAtom, pickedBond and
            // pickedMolecule along with the press coordinates and the previous gesture's new atom
            // and bond.
            initialiseEditing(e);

			pickedAtom = o.GetRenderedAtom();
            this.Editor.ClearTracingBond();
			if(pickedAtom != null)
			{
				// Refusing the atom leaves pickedMolecule null, so later drag events in this
				// gesture return false without drawing.
				if(MultiEndPoints != Chemistry.Bond.MultiEndPointsEnum.Empty)
				{
					pickedAtom = null;

					return true;
				}
				if(pickedAtom.MultiEndAtom)
				{
					pickedAtom = null;

					return true;
				}
				
				// An atom that serves as an attachment point in any abbreviation parent cannot
				// start a bond; clearing pickedAtom also skips the molecule lookup and the undo
				// block.
				ArrayList arParents = pickedAtom.GetAbbrevSgroupParents();
				if(arParents != null && arParents.Count > 0)
				{
					foreach(Sgroup sg in arParents)
					{
						if(sg.GetAttachmentPointSgroup(pickedAtom) != null)
						{
							pickedAtom = null;
							
							break;
						}
					}
				}
				
				if(pickedAtom != null)
				{
					pickedMolecule = (Molecule)pickedAtom.GetParent(Molecule.OTYPE);
				}
			}
			else 
			{
                // A bond is picked only outside multi-end mode; a bond press never sets
                // pickedMolecule, so dragging after it does nothing.
                if (MultiEndPoints == Chemistry.Bond.MultiEndPointsEnum.Empty)
				{
					pickedBond = o.GetRenderedBond();
				}
			}

			if(this.Editor != null)
			{
				if(pickedAtom != null || pickedBond != null)
				{
					// Opened only when something was picked; the release handlers close it, and
					// ClickOnBond replaces it with its own block.
					this.Editor.BeginUndoBlock("draw bond");
					
					setAverageBondLength();
				}
			}

			return true;
		}
		/// <summary>
		/// Press on empty canvas: opens the undo block before resetting state, then creates an atom
		/// at the clicked object coordinates with the toolbar's element. That atom becomes the
		/// start atom, so a following drag sprouts a bond from it.
		/// </summary>
		public override bool MousePressed(MouseEventArgs e, Canvas c)
		{
			controlPressedOnMouseDown = controlPressed;
            if(e.Button == MouseButtons.Right || controlPressedOnMouseDown)
            {
                return true;
            }
			nearRingAtom = null;
			d = c;

            this.Editor.UnselectAll();
			if(this.Editor != null)
			{
				this.Editor.BeginUndoBlock("draw bond");
			}
            initialiseEditing(e);

			// The canvas must be a MoleculeRenderer; the cast throws InvalidCastException
			// otherwise.
			MoleculeRenderer mc = (MoleculeRenderer)c;
			pickedMolecule = mc.Molecule;
			pickedAtom = Atom.AddAtom(pickedMolecule, null, new Point3d(c.objectx(e.X), c.objecty(e.Y)));
			SetAtom(this.Editor, pickedAtom);

			setAverageBondLength();

			mc.UpdateContents();

			return true;
		}


		/// <summary>
		/// Gives the atom the symbol of the selected atom-toolbar button as its name and the
		/// matching type from the editor's periodic table. Without a toolbar the atom keeps its
		/// defaults.
		/// </summary>
		private static void SetAtom(EditorModule Editor, Atom pickedAtom)
		{
			if(Editor.AtomToolStrip != null)
			{
				string sym = Editor.AtomToolStrip.selectedButton.Symbol;
				pickedAtom.Name = sym;
				pickedAtom.Type = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(sym);
			}
		}

		/// <summary>
		/// Adds the bond through the molecule, then destroys any leaving group that either end
		/// belongs to. Each end outside chem text that has become a stereo centre or axial stereo
		/// is added to an absolute stereo group or an AND group, following the renderer's
		/// stereochemistry mode. The bond from molecule.AddBond is returned unchanged.
		/// </summary>
		internal static Bond AddBond(Molecule molecule, Atom atom1, Atom atom2, Bond.BondTypeEnum order, Bond.StereoBondTypeEnum stereo, EditorModule Editor)
		{
			Bond b = molecule.AddBond(atom1, atom2, order, stereo);

	        Sgroup parent = atom1.GetLeavingSgroupParent();
	        if (parent != null)
	        {
		        parent.Destroy();
	        }
	        parent = atom2.GetLeavingSgroupParent();
	        if (parent != null)
	        {
		        parent.Destroy();
	        }
			if(atom1.GetParent(ChemText.OTYPE) == null)
			{
				if(atom1.IsStereoCenter() || atom1.IsAxialStereo())
				{
					if(Editor.Renderer.prefs.StereoChemistryMode == Renderer.Preferences.StereoChemistryModeEnum.Absolute)
					{
						atom1.AddToAbsStereoGroup(false);
					}
					else
					{
						atom1.AddToAndStereoGroup();
					}
				}
			}
			if(atom2.GetParent(ChemText.OTYPE) == null)
			{
				if(atom2.IsStereoCenter() || atom2.IsAxialStereo())
				{
					if(Editor.Renderer.prefs.StereoChemistryMode == Renderer.Preferences.StereoChemistryModeEnum.Absolute)
					{
						atom2.AddToAbsStereoGroup(false);
					}
					else
					{
						atom2.AddToAndStereoGroup();
					}
				}
			}

			return b;
		}

		/// <summary>
		/// Resets per-gesture state at each press, so nothing created in an earlier gesture is
		/// destroyed or selected by this one.
		/// </summary>
		private void initialiseEditing(MouseEventArgs e)
		{
			xdown = e.X;
			ydown = e.Y;
			newAtom = null;
			newBond = null;
			pickedAtom = null;
			pickedBond = null;
			pickedMolecule = null;
		}

		/// <summary>
		/// With an editor the length is the renderer's ObjectLength; for 1.0 the snap tolerance
		/// becomes 0.3. Without one, 0.7 gives a tolerance of 0.21.
		/// </summary>
		private void setAverageBondLength()
		{
			if(this.Editor != null)
			{
				averageBondLength = this.Editor.Renderer.ObjectLength;
			}
			else
			{
				averageBondLength = 0.7;
			}

			atomSnapTolerance = 0.3 * averageBondLength;

		}

		#endregion

		#region KeyDown

        public override bool KeyDown(KeyEventArgs ev, Canvas canvas)
        {
            // Arrow-key moving is tried first, and the base handler runs only when it reports the
            // key unhandled.
            return this.Editor.MoveWithArrowKey(ev, canvas) || base.KeyDown(ev, canvas);
        }

        public override bool KeyDown(KeyEventArgs ev, CanvasObject canvasObj)
        {
            // Key events on objects go through the canvas handler so arrow-key moves also work
            // with the cursor over an atom or bond.
            Canvas canvas = canvasObj.TheCanvas;
            if (canvas != null)
            {
                return KeyDown(ev, canvas);
            }
            else
            {
                return base.KeyDown(ev, canvasObj);
            }
        }

		#endregion

		#region MouseDragged

		/// Respond to MouseDragged event by creating a new bond,
		/// or drag an existing bond
		public override bool MouseDragged(MouseEventArgs e, Canvas c)
		{
			// Each drag event rebuilds the provisional result: it clears the flag, destroys
			// earlier provisional objects that no longer fit, then picks one target. The target is
			// an existing atom near the cursor, a ring placeholder, or a new atom at the snapped
			// position.
			bondToPreviouslyExistingAtom = false;
            if(e.Button == MouseButtons.Right || controlPressedOnMouseDown)
            {
                return false;
            }
			// perform no action if drag distance < 4 pixels
			if(Math.Abs(xdown - e.X) < 4 && Math.Abs(ydown - e.Y) < 4) 
			{
				return false;
			}
			d = c;
			dragging = true;
			
			// Placeholders are created only once per tool instance; the branches below replace
			// them with the real end atoms.
			if(a1 == null)
			{
				a1 = new Atom(this.Editor);
				SetAtom(this.Editor, a1);
			}
	
			if(a2 == null)
			{
				a2 = new Atom(this.Editor);
				SetAtom(this.Editor, a2);
			}
			
			// pickedMolecule is set only by a canvas press or by an atom press that was accepted,
			// so after a bond press drags return false here.
			if(pickedMolecule != null) 
			{
				Point3d centre = new Point3d(c.objectx(e.X), c.objecty(e.Y));
				Atom nearAtom = null;

				// The search uses the raw cursor position in object coordinates, before any
				// snapping.
				nearAtom = pickedMolecule.FindNearestAtomWithin(centre, atomSnapTolerance);
				Console.WriteLine("near atom  " + (nearAtom != null ? nearAtom.ToString() : "null"));
				if(nearAtom != null)
				{
					// Hitting a collapsed abbreviation group with no free attachment group ends
					// this event before any cleanup, so the provisional bond and atom from the
					// previous event stay as drawn.
					ArrayList arParents = nearAtom.GetAbbrevSgroupParents();
					if(arParents != null)
					{
						foreach(Sgroup sg in arParents)
						{
							if(!sg.ExpandedFlag && sg.GetFreeAttachGroupWithLowestNum() == null)
							{
								nearAtom = null;

								return false;
							}
						}
					}
				}
				// pickedAtom is non-null here because every path that sets pickedMolecule also
				// sets it.
				bondToPreviouslyExistingAtom = nearAtom != null && nearAtom != newAtom && nearAtom != pickedAtom && pickedAtom.FindBondToAtom(nearAtom) != newBond;

                this.Editor.RestoreTracingBond();
				// The provisional bond survives only if it still ends on the atom near the cursor;
				// otherwise it is destroyed without the default Destroy flag.
				if(newBond != null && nearAtom != newBond.GetOtherAtom(pickedAtom))
				{
					newBond.Destroy(false);
					newBond = null;
				}

				// While the cursor stays within tolerance of the provisional atom, that atom and
				// its bond are kept, and the existing-atom branch below leaves them unchanged
				// because they are already bonded.
				if(newAtom != null && newAtom != nearAtom)
				{
					newAtom.Destroy();
					newAtom = null;
				}

				// The ring placeholder is never reused across events; it is always discarded here
				// and rebuilt below if a ring is still near.
				if(nearRingAtom != null)
				{
					nearRingAtom.Destroy();
				}
				nearRingAtom = null;

				Point3d disV = null;
				if(pickedAtom != null)
				{
					// Vector from the start atom to the cursor; its length decides whether the
					// drag is snapped.
					disV = Point3d.Vector(pickedAtom.Xyz, centre);
				}

				// Holding Ctrl+Shift turns off snapping to rings as well as length snapping.
				if (!controlShiftPressed)
				{
					Chemistry.Ring nearRing = pickedMolecule.FindNearestRingWithin(centre, atomSnapTolerance);                    
                    if (nearRing != null)
                    {
                        // A ring that contains the start atom is not offered as a target.
                        // Otherwise the placeholder sits at the ring centre in both the molecule
                        // and the ring's fragment.
                        if (pickedAtom == null || !nearRing.HasChild(pickedAtom))
                        {
                            nearRingAtom = new Atom(this.Editor);
                            nearRingAtom.Ring_Atom = true;
                            ArrayList atomsInRing = nearRing.GetChildrenOfType(Atom.OTYPE);
                            if (atomsInRing != null)
                            {
                                for (int i = 0, is1 = atomsInRing.Count; i < is1; i++)
                                {
                                    Atom oneAtom = (Atom)atomsInRing[i];
                                    if (!nearRingAtom.HasChild(oneAtom))
                                    {
                                        nearRingAtom.AddChild(oneAtom);
                                    }
                                }
                            }
                            ArrayList bondsInRing = nearRing.GetChildrenOfType(Bond.OTYPE);
                            if (bondsInRing != null)
                            {
                                for (int i = 0, is1 = bondsInRing.Count; i < is1; i++)
                                {
                                    Bond oneBond = (Bond)bondsInRing[i];
                                    if (!nearRingAtom.HasChild(oneBond))
                                    {
                                        nearRingAtom.AddChild(oneBond);
                                    }
                                }
                            }
                            nearRingAtom.SetProperty(ChemGraphicsObject.XYZ, nearRing.RingCenter());
                            pickedMolecule.AddChild(nearRingAtom);
                            Fragment nearRingFragment = (Fragment)nearRing.GetParent(Fragment.OTYPE);
                            if (nearRingFragment != null)
                            {
                                nearRingFragment.AddChild(nearRingAtom);
                            }
                        }
                    }
				}

				// Snaps when the drag is no longer than one bond length and Ctrl+Shift is not
				// held, or according to Shift and the ShiftForStandardBondLength preference. With
				// that preference off, the second test reduces to "Shift not held", so an
				// unshifted drag of any length is snapped. With it on, only a Shift drag is
				// snapped by that test.
				if((disV.Length <= averageBondLength && !controlShiftPressed) || (shiftPressed ^ !this.Editor.prefs.ShiftForStandardBondLength))
				{
					// The direction is normalised and snapped, then scaled to a fixed length. For
					// example, with averageBondLength 1.0 a drag vector of (0.5, 0.1), about 0.51
					// long, ends up exactly 1.0 long in a snapped direction.
					disV.Normalise();
					disV.SnapToAngle(snapAngle);

					if(averageBondLength <= 0.0)
					{
						setAverageBondLength();
					}
					bool done = false;
					// When bonds are not forced to the standard length, a fragment that already
					// has bonds sets the length through its ModeBondLength; otherwise
					// averageBondLength is used.
					if(this.Editor.prefs.SproutBondsAtStandardBondLength == false)
					{
						Fragment fragment = pickedAtom.Fragment;
						if(fragment != null && fragment.Bonds != null)
						{
							disV.Scale(fragment.ModeBondLength);
							done = true;
						}
					}

					if(done == false)
					{
						disV.Scale(averageBondLength);
					}
				}

				// The target point becomes start atom plus vector; without snapping this equals
				// the cursor position.
				if(pickedAtom != null)
				{
					centre.Set(pickedAtom.Xyz);
				}
				centre.Add(disV);
                
				// Existing-atom case. Ring_Atom excludes ring placeholders and multi-end atoms,
				// which are both marked that way, and the start atom itself is excluded.
				if(nearAtom != null && nearAtom.Ring_Atom == false && nearAtom != pickedAtom)
				{
					if(newAtom != null && newAtom != nearAtom)
					{
						newAtom.Destroy();
						newAtom = null;
						newBond = null;
					}

					// A bond is added only when the two atoms are not already bonded. An already
					// bonded atom that sets the flag above is passed with the tool settings to
					// ChangeTracingBond instead.
					if(pickedAtom != null && !pickedAtom.HasBondToAtom(nearAtom))
					{
						newBond = BondTool.AddBond(pickedMolecule, pickedAtom, nearAtom, bondOrder, bondStereo, this.Editor);
						if(newBond != null && BondAlternate)
						{
							newBond.AltStereoDisplay = BondAlternate;
						}
                        if (newBond != null && bondTopology != Bond.BondTopologyEnum.Empty)
                        {
                            newBond.Topology = bondTopology;
                        }
						a1 = pickedAtom;
						a2 = nearAtom;

						// The new bond joins every collapsed abbreviation group of the target atom
						// that still has a free attachment group.
						if(nearAtom != null)
						{
							ArrayList arParents = nearAtom.GetAbbrevSgroupParents();
							if(arParents != null)
							{
								foreach(Sgroup sg in arParents)
								{
									if(!sg.ExpandedFlag && sg.GetFreeAttachGroupWithLowestNum() != null)
									{
										if(!sg.HasChild(newBond))
										{
											sg.AddChild(newBond);
										}
                                    }
								}
							}
						}
					}
					else if(bondToPreviouslyExistingAtom == true)
					{
						this.Editor.ChangeTracingBond(nearAtom, pickedAtom, bondOrder, bondStereo, bondTopology, BondAlternate, multiEndPoints);
					}

					// An existing atom takes priority over a ring, so the ring placeholder built
					// above is discarded.
					if(nearRingAtom != null)
					{
						nearRingAtom.Destroy();
						nearRingAtom = null;
					}
				}
				else if(nearRingAtom != null && nearRingAtom != pickedAtom)
				{
					if(newAtom != null)
					{
						newAtom.Destroy();
						newAtom = null;
						newBond = null;
					}

					if(pickedAtom != null && !pickedAtom.HasBondToAtom(nearRingAtom))
					{
						newBond = BondTool.AddBond(pickedMolecule, pickedAtom, nearRingAtom, bondOrder, bondStereo, this.Editor);
						if(newBond != null && BondAlternate)
						{
							newBond.AltStereoDisplay = BondAlternate;
						}
                        if (newBond != null && bondTopology != Bond.BondTopologyEnum.Empty)
                        {
                            newBond.Topology = bondTopology;
                        }
						a1 = pickedAtom;
						a2 = nearRingAtom;
					}
				}
				else 
				{
					if(newAtom == null)
					{
						// Searches again around the snapped point, which can differ from the
						// cursor position used in the first search.
						nearAtom = pickedMolecule.FindNearestAtomWithin(centre, atomSnapTolerance);
						if(nearAtom != null && nearAtom.HasBondToAtom(pickedAtom))
						{
							this.Editor.ChangeTracingBond(nearAtom, pickedAtom, bondOrder, bondStereo, bondTopology, BondAlternate, multiEndPoints);
						}
						else
						{
							Fragment fragment = null;
							if(pickedAtom != null)
							{
								fragment = (Fragment)pickedAtom.GetParent(Fragment.OTYPE);
							}
							newAtom = Atom.AddAtom(pickedMolecule, fragment, centre);
							SetAtom(this.Editor, newAtom);

							// Any bond left from an earlier event is removed before the new atom
							// is bonded, so at most one provisional bond exists.
							if(newBond != null)
							{
								newBond.Destroy(false);
								newBond = null;
							}

						    if(pickedAtom != null)
						    {
						        newBond = BondTool.AddBond(pickedMolecule, pickedAtom, newAtom, bondOrder, bondStereo, this.Editor);
						        if(newBond != null && BondAlternate)
						        {
						            newBond.AltStereoDisplay = BondAlternate;
						        }
                                if (newBond != null && bondTopology != Bond.BondTopologyEnum.Empty)
                                {
                                    newBond.Topology = bondTopology;
                                }
						        a1 = pickedAtom;
						        a2 = newAtom;
						    }
						}
					}
					else
					{    
						newAtom.Xyz.Set(centre);
						newAtom.changedXYZ();
					}
				}				

				// Returning true reports the drag as handled after the display is redrawn.
				this.Editor.Renderer.Refresh();
				return true;
			}

			return false;
		}

        /// <summary>
        /// Drags over objects take the same path as drags over the canvas.
        /// </summary>
        public override bool MouseDragged(MouseEventArgs e, CanvasObject o)
		{
            return MouseDragged(e, o.TheCanvas);
        }

		#endregion

		#region MouseReleased

        /// <summary>
        /// Release over the canvas: converts the new bond to multi-end when that mode is on, then
        /// closes the undo block, so the conversion belongs to the same undo step. It then
        /// re-perceives rings and aromaticity and selects the new bond and one of its atoms when
        /// the preference asks for it.
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
        {
            this.Editor.ClearTracingBond();

            if (e.Button == MouseButtons.Right || controlPressedOnMouseDown)
            {
                return false;
            }

            InitializeMultiEndBond(newBond);

            this.Editor.EndUndoBlock();

            dragging = false;

            this.Editor.Molecule.FindRings();
            this.Editor.Molecule.MakeRingsAromatic();
            if (((MoleculeRenderer)canvas).Preferences.SelectLastDrawnItems && newBond != null)
            {
                this.Editor.SelectObject(newBond);
                Atom atm = newBond.GetAtom(1);
                if (atm != null)
                {
                    this.Editor.SelectObject(atm);
                }
            }

            this.Editor.Renderer.Refresh();
            pickedAtom = null;

            return true;
        }

        /// <summary>
        /// Release over an object: a click (under 4 pixels of movement) sprouts from the picked
        /// atom or edits the picked bond. Otherwise the drag result is finalised. Every return path
        /// after the early right-button or Control check closes the undo block.
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, CanvasObject o)
		{
            this.Editor.ClearTracingBond();

            if (e.Button == MouseButtons.Right || controlPressedOnMouseDown)
            {
                return false;
            }
			dragging = false;

			// Check drag distance
			if(Math.Abs(xdown - e.X) < 4 && Math.Abs(ydown - e.Y) < 4) 
			{
				if(pickedAtom != null)
				{
                    // Atoms and bonds of reagent fragments are not edited; the undo block is
                    // closed before returning.
                    if (this.Editor.CheckForReagentFragment(pickedAtom) == true)
                    {
                        this.Editor.EndUndoBlock();
                        return false;
                    }
					// GetNewBond always assigns newAtom through its out parameter. When it returns
					// null, newBond keeps its value, which the press reset to null.
					Bond nb = BondTool.GetNewBond(this.Editor, pickedAtom, atomSnapTolerance, bondOrder, out newAtom, bondStereo, BondAlternate, BondTopology);
					if(nb != null)
					{
						newBond = nb;
					}
                    if (newBond != null && bondTopology != Bond.BondTopologyEnum.Empty)
                    {
                        newBond.Topology = bondTopology;
                    }
				}
				else 
				{
                    if (pickedBond != null)
                    {
                        if (this.Editor.CheckForReagentFragment(pickedBond) == true)
                        {
                            this.Editor.EndUndoBlock();
                            return false;
                        }
                    }
					if(pickedBond != null)
					{
                        // ClickOnBond swaps the press's undo block for its own, which the
                        // EndUndoBlock call below then closes.
                        ClickOnBond(pickedBond);
					}
				}
						
				// Updates the sequence group structure around the start atom, then the attachment
				// info of the sequence groups of both ends, so they refer to the new bond.
				if(newBond != null)
				{
					if(pickedAtom != null)
					{
						Sgroup sg = pickedAtom.GetSequenceParent();
						if(sg != null)
						{
							Sgroup.UpdateSequenceStructure(sg, this.Editor.Molecule.Sgroups, this.Editor.Molecule);
							sg.UpdateAttachmentInfoFrom(pickedAtom, newBond, true);
						}
						Atom otherAtom = newBond.GetOtherAtom(pickedAtom);
						if(otherAtom != null)
						{
							Sgroup sg1 = otherAtom.GetSequenceParent();
							if(sg1 != null)
							{
								sg1.UpdateAttachmentInfoFrom(otherAtom, newBond, true);
							}
						}
					}
                    // Stereo status is rechecked on every end of the new bond, since adding a bond
                    // can create or remove stereo centres.
                    foreach (Atom a in newBond.Atoms)
                    {
                        a.CheckStereoStatus();
                    }
				}

				MoleculeRenderer theMc = (MoleculeRenderer)d;
                // Atoms with exceeded valence are collected for the new bond, or for the clicked
                // bond when none was made. They are passed to DoValenceChange only after selection
                // and the optional valence check.
                ICollection icExceeded = this.Editor.GetExceededValenceAtoms(newBond != null ? newBond : pickedBond);
                if (theMc.Preferences.SelectLastDrawnItems)
				{
					if(newBond != null)
					{
						theMc.ValidateFoundationObject(newBond);
						this.Editor.SelectObject(newBond);
                        this.Editor.SelectObject(newBond.GetAtom(1));
                    }
					else if(pickedBond != null)
					{
						theMc.ValidateFoundationObject(pickedBond);
						this.Editor.SelectObject(pickedBond);
					}
				}
                // When valence prompting is off, the bond is marked Newly_Added only for the
                // duration of ValenceCheck(true) and then unmarked.
                if(this.Editor.Renderer.Preferences.PromptInvalidValence == false)
                {
                    Bond bndCheck = (newBond == null ? pickedBond : newBond);
                    if(bndCheck != null)
                    {
                        bndCheck.Newly_Added = true;
                        bndCheck.ValenceCheck(true);
                    }
                    if(bndCheck != null)
                    {
                        bndCheck.Newly_Added = false;
                    }
                }
                if (icExceeded != null && icExceeded.Count > 0)
                {
                    this.Editor.DoValenceChange(icExceeded);
                }

                InitializeMultiEndBond(newBond);
	
				this.Editor.Molecule.FindRings();
				this.Editor.Molecule.MakeRingsAromatic();
				this.Editor.Molecule.CheckForMesoMolecule();
				this.Editor.Renderer.Refresh();
				
				this.Editor.EndUndoBlock();

				this.Editor.Renderer.Refresh();
				// For models, the fragment holding the new or clicked bond has its original
				// coordinates removed through RemoveOriginalCoords.
				if(this.Editor.Molecule.IsAModel)
				{
                    if (newBond != null || pickedBond != null)
                    {
                        Fragment outfrag = newBond != null ? newBond.GetParent(Fragment.OTYPE) as Fragment : pickedBond.GetParent(Fragment.OTYPE) as Fragment;
                        ArrayList al = new ArrayList(1);
                        al.Add(outfrag);
                        this.Editor.RemoveOriginalCoords(al);
                    }
				}
				pickedAtom = null;
				return true;
			}
			
			// Drag path: selection happens here before group updates, unlike the click path.
			if(((MoleculeRenderer)o.TheCanvas).Preferences.SelectLastDrawnItems && newBond != null)
			{
				this.Editor.SelectObject(newBond);
				Atom atm = newBond.GetAtom(1);
				if(atm != null)
				{
					this.Editor.SelectObject(atm);
				}
			}

			if(newBond != null)
			{
				if(pickedAtom != null)
				{
					Sgroup sg = pickedAtom.GetSequenceParent();
					if(sg != null)
					{
						Sgroup.UpdateSequenceStructure(sg, this.Editor.Molecule.Sgroups, this.Editor.Molecule);
						sg.UpdateAttachmentInfoFrom(pickedAtom, newBond, true);
					}
					Atom otherAtom = newBond.GetOtherAtom(pickedAtom);
					if(otherAtom != null)
					{
						Sgroup sg1 = otherAtom.GetSequenceParent();
						if(sg1 != null)
						{
							sg1.UpdateAttachmentInfoFrom(otherAtom, newBond, true);
						}
					}
				}
                foreach (Atom a in newBond.Atoms)
                {
                    a.CheckStereoStatus();
                }
                // Updates the other end's abbreviation group through the first attachment point on
                // that atom whose leaving atom is absent or still inside a leaving group, then
                // stops.
                if (pickedAtom != null)
                {
                    Atom otherAtom = newBond.GetOtherAtom(pickedAtom);
                    if (otherAtom != null)
                    {
                        Sgroup sgAbbrev = otherAtom.GetAbbrevSgroupParent();
                        if (sgAbbrev != null)
                        {
                            ArrayList arAPs = otherAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
                            if (arAPs != null && arAPs.Count > 0)
                            {
                                foreach (AttachmentPointSgroup ap in arAPs)
                                {
                                    if (ap.AttachmentAtom == otherAtom)
                                    {
                                        if(ap.LeavingAtom == null ||
                                            ap.LeavingAtom.GetLeavingSgroupParent() != null)
                                        {
                                            sgAbbrev.UpdateAttachmentInfo(ap, newBond, true);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // With a start atom the drag path finishes here, returning false after closing
                    // the undo block; without one it falls through to the shared ending below.
                    InitializeMultiEndBond(newBond);

				    ICollection icExceeded = this.Editor.GetExceededValenceAtoms(newBond != null ? newBond : pickedBond);
				    this.Editor.Molecule.FindRings();
				    this.Editor.Molecule.MakeRingsAromatic();
				    this.Editor.EndUndoBlock();
	
				    this.Editor.Renderer.Refresh();
                    if (icExceeded != null && icExceeded.Count > 0)
                    {
                        this.Editor.DoValenceChange(icExceeded);
                    }

				    pickedAtom = null;
				    return false;
                }
			}
	
			this.Editor.EndUndoBlock();

			this.Editor.Renderer.Refresh();
			pickedAtom = null;
			return false;
		}


		/// <summary>
		/// Only acts in multi-end mode and for a bond with at least two atoms. The first atom is
		/// taken unless it has more than one bond, in which case the second is used, so the end
		/// that has just this bond becomes the multi-end atom. It then opens the multi-end dialog
		/// and makes the multi-end tool the editor's generic tool.
		/// </summary>
		public void InitializeMultiEndBond(Bond newBond)
		{
			if(MultiEndPoints != Chemistry.Bond.MultiEndPointsEnum.Empty)
			{
				if(newBond != null && newBond.AtomCount > 1)
				{
					Atom multiEndAtom = newBond.Atoms[0] as Atom;
					if(multiEndAtom.BondCount > 1)
					{
						multiEndAtom = newBond.Atoms[1] as Atom;
					}
					multiEndAtom.Ring_Atom = true;
					multiEndAtom.Name = "*";
					multiEndAtom.Type = 259;
					multiEndAtom.MultiEndAtom = true;
					newBond.MultiEndPoints = multiEndPoints;
					GenericEditorTool gt = this.Editor.GenericTool;
					if(pat == null)
					{
						pat = new MultiEndAtomTool(gt, false);
					}
					pat.MultiEndAtom = multiEndAtom;
					pat.MultiBond = newBond;
                    // ALL mode turns the bond into a coordination bond.
                    if (multiEndPoints == Chemistry.Bond.MultiEndPointsEnum.ALL)
                    {
                        pat.MultiBond.Order = Bond.BondTypeEnum.COORDINATION_BOND;
                    }
					// The dialog title and labels swap the words "Haptic" and "Markush" to suit
					// ANY versus other modes. The count is reset to 1 and the dialog is shown
					// owned by the integrator form before the tool switch.
					if(pat.MultiEndDialog != null)
					{
						if(multiEndPoints == Chemistry.Bond.MultiEndPointsEnum.ANY)
						{
							pat.MultiEndDialog.Text = pat.MultiEndDialog.Text.Replace("Haptic", "Markush");
							pat.MultiEndDialog.label1.Text = pat.MultiEndDialog.label1.Text.Replace("Haptic", "Markush");
							pat.MultiEndDialog.label2.Text = pat.MultiEndDialog.label2.Text.Replace("Haptic", "Markush");
						}
						else
						{
							pat.MultiEndDialog.Text = pat.MultiEndDialog.Text.Replace("Markush", "Haptic");
							pat.MultiEndDialog.label1.Text = pat.MultiEndDialog.label1.Text.Replace("Markush", "Haptic");
							pat.MultiEndDialog.label2.Text = pat.MultiEndDialog.label2.Text.Replace("Markush", "Haptic");
						}
						pat.MultiEndDialog.numericUpDown1.Enabled = true;
						pat.MultiEndDialog.numericUpDown1.Value = 1;
						pat.MultiEndDialog.Show(this.Editor.Integrator as Form);
						this.Editor.GenericTool = pat;
						pat.DuringSession = true;
					}
				}
			}
		}

        /// <summary>
        /// Click-sprout, usable without a tool instance. The length comes from the renderer, or
        /// from the fragment's mode bond length when bonds are not forced to the standard length.
        /// GetSensibleSproutPosition turns that length into the target point. newAtom is set only
        /// when a new atom is created, and null is returned when there is no start atom or no
        /// molecule.
        /// </summary>
        internal static Bond GetNewBond(EditorModule Editor, Atom pickedAtom, double atomSnapTolerance, Bond.BondTypeEnum bondOrder, out Atom newAtom, Bond.StereoBondTypeEnum bondStereo, bool BondAlternate, Bond.BondTopologyEnum BondTopology)
        {
            if (pickedAtom == null)
            {
                newAtom = null;
                return null;
            }

            Bond retBond = null;
            double averageBondLength = Editor.Renderer.ObjectLength;

            if (Editor.prefs.SproutBondsAtStandardBondLength == false)
            {
                Fragment fragment = pickedAtom.Fragment;
                if (fragment != null && fragment.Bonds != null)
                {
                    averageBondLength = fragment.ModeBondLength;
                }
            }

            Point3d disV = pickedAtom.GetSensibleSproutPosition(bondOrder, averageBondLength);

            Molecule molecule = pickedAtom.GetParent(Molecule.OTYPE) as Molecule;
            if (molecule == null)
            {
                newAtom = null;
                return null;
            }

            Atom bondedAtom = null;
            Atom nearAtom = molecule.FindNearestAtomWithin(disV, atomSnapTolerance);
            Atom nearRingAtom = null;
            // A ring near the sprout point that does not contain the start atom gets the same
            // centre placeholder as in dragging.
            Chemistry.Ring nearRing = molecule.FindNearestRingWithin(disV, atomSnapTolerance);
            if (nearRing != null)
            {
                ArrayList atomsInRing = nearRing.GetChildrenOfType(Atom.OTYPE);
                if (atomsInRing.IndexOf(pickedAtom) < 0)
                {
                    nearRingAtom = new Atom(Editor);
                    nearRingAtom.Ring_Atom = true;
                    if (atomsInRing != null)
                    {
                        for (int i = 0, is1 = atomsInRing.Count; i < is1; i++)
                        {
                            Atom oneAtom = (Atom)atomsInRing[i];
                            if (!nearRingAtom.HasChild(oneAtom))
                            {
                                nearRingAtom.AddChild(oneAtom);
                            }
                        }
                    }
                    ArrayList bondsInRing = nearRing.GetChildrenOfType(Bond.OTYPE);
                    if (bondsInRing != null)
                    {
                        for (int i = 0, is1 = bondsInRing.Count; i < is1; i++)
                        {
                            Bond oneBond = (Bond)bondsInRing[i];
                            if (!nearRingAtom.HasChild(oneBond))
                            {
                                nearRingAtom.AddChild(oneBond);
                            }
                        }
                    }
                    nearRingAtom.SetProperty(ChemGraphicsObject.XYZ, nearRing.RingCenter());
                    molecule.AddChild(nearRingAtom);
                    Fragment nearRingFragment = (Fragment)nearRing.GetParent(Fragment.OTYPE);
                    if (nearRingFragment != null)
                    {
                        nearRingFragment.AddChild(nearRingAtom);
                    }
                }
            }
            // A new atom is created when nothing usable is near the sprout point, including when
            // the near atom is already bonded to the start. A ring placeholder takes priority over
            // a near atom, and an unbonded near atom is bonded directly.
            if ((nearAtom == null || pickedAtom.HasBondToAtom(nearAtom)) && nearRingAtom == null)
            {
                Fragment fragment = (Fragment)pickedAtom.GetParent(Fragment.OTYPE);
                bondedAtom = Atom.AddAtom(molecule, fragment, disV);
                SetAtom(Editor, bondedAtom);

                retBond = BondTool.AddBond(molecule, pickedAtom, bondedAtom, bondOrder, bondStereo, Editor);
                if (retBond != null & BondAlternate)
                {
                    retBond.AltStereoDisplay = BondAlternate;
                }
                if (retBond != null && BondTopology != Bond.BondTopologyEnum.Empty)
                {
                    retBond.Topology = BondTopology;
                }
            }
            else if (nearRingAtom != null)
            {
                retBond = BondTool.AddBond(molecule, pickedAtom, nearRingAtom, bondOrder, bondStereo, Editor);
                if (retBond != null & BondAlternate)
                {
                    retBond.AltStereoDisplay = BondAlternate;
                }
                if (retBond != null && BondTopology != Bond.BondTopologyEnum.Empty)
                {
                    retBond.Topology = BondTopology;
                }
            }
            else
            {
                if (nearAtom != null && !pickedAtom.HasBondToAtom(nearAtom))
                {
                    retBond = BondTool.AddBond(molecule, pickedAtom, nearAtom, bondOrder, bondStereo, Editor);
                    if (retBond != null && BondTopology != Bond.BondTopologyEnum.Empty)
                    {
                        retBond.Topology = BondTopology;
                    }
                    if (retBond != null & BondAlternate)
                    {
                        retBond.AltStereoDisplay = BondAlternate;
                    }
                }
            }

            if (bondedAtom != null)
            {
                newAtom = bondedAtom;
            }
            else
            {
                newAtom = null;
            }

            return retBond;
        }

		/// <summary>
		/// Edits the clicked bond inside a new "Change Bond Properties" undo block. Aromatic ring
		/// bonds are left unchanged after the block is replaced.
		/// </summary>
		internal void ClickOnBond(Bond pickedBond)
		{
			this.Editor.AbortUndoBlock();
			this.Editor.BeginUndoBlock("Change Bond Properties");
			Chemistry.Bond.BondTypeEnum beforeOrder = pickedBond.Order;
			Chemistry.Bond.StereoBondTypeEnum beforeStereo = pickedBond.Stereo;
			bool beforeAlt = pickedBond.AltStereoDisplay;
			if(pickedBond.Ring_Bond_Type == Chemistry.Bond.RingBondTypeEnum.AROMATIC)
			{
				return;
			}
			if(bondStereo == Chemistry.Bond.StereoBondTypeEnum.Empty && pickedBond.Ring_Bond_Type != Chemistry.Bond.RingBondTypeEnum.AROMATIC)
			{
				// Bond without stereo: the SINGLE tool cycles its order. Another tool flips a
				// dative coordination bond, or otherwise sets the order. Clicking DOUBLE on a
				// double bond steps its placement: Center becomes Second_Left, Empty becomes
				// Second_Right, and any other value moves to the next enum value.
				if(beforeStereo == Chemistry.Bond.StereoBondTypeEnum.Empty)
				{
					if(bondOrder == Chemistry.Bond.BondTypeEnum.SINGLE)
					{
						pickedBond.CycleBondOrder();
					}
					else
					{
                        //Flip dative bond directions.            
                        if (beforeOrder == Bond.BondTypeEnum.COORDINATION_BOND &&
                            (pickedBond.ZeroOrderBondDisplay == Bond.ZeroOrderBondDisplayEnum.DATIVE ||
                                (this.Editor.prefs.CoordinationBondDefaultDisplay == Renderer.Preferences.DisplayPreferences.CoordinationBondDefaultDisplayType.DATIVE &&
                                    pickedBond.ZeroOrderBondDisplay == Bond.ZeroOrderBondDisplayEnum.COORD)))
                        {
                            pickedBond.Swap(false, false);
                        }
                        else
                        {
                            pickedBond.Order = bondOrder;
						    if(bondOrder == Chemistry.Bond.BondTypeEnum.DOUBLE && bondOrder == beforeOrder)
						    {
							    Bond.DoubleBondPlacementEnum dbPlace = pickedBond.Double_Placement;
							    if(dbPlace == Chemistry.Bond.DoubleBondPlacementEnum.Center)
							    {
								    dbPlace = Chemistry.Bond.DoubleBondPlacementEnum.Second_Left;
							    }
							    else if(dbPlace == Chemistry.Bond.DoubleBondPlacementEnum.Empty)
							    {
								    dbPlace = Chemistry.Bond.DoubleBondPlacementEnum.Second_Right;
							    }
							    else
							    {
								    dbPlace++;
							    }
							    pickedBond.Double_Placement = dbPlace;
						    }
						    else
						    {
							    // Any order change other than the double-on-double repeat drops
							    // the stored double-bond placement, so the default placement
							    // applies.
							    pickedBond.RemoveProperty(Bond.DOUBLE_PLACEMENT);
						    }
                            //Flip dative bond directions.                        
                            if (pickedBond.Order == Bond.BondTypeEnum.COORDINATION_BOND)
                            {
                                // A bond just made coordination with dative display is oriented by
                                // atom names: it is swapped when the second atom is N, or when the
                                // first is not N and the second is O.
                                if (pickedBond.ZeroOrderBondDisplay == Bond.ZeroOrderBondDisplayEnum.DATIVE ||
                                    (this.Editor.prefs.CoordinationBondDefaultDisplay == Renderer.Preferences.DisplayPreferences.CoordinationBondDefaultDisplayType.DATIVE &&
                                        pickedBond.ZeroOrderBondDisplay == Bond.ZeroOrderBondDisplayEnum.COORD))
                                {
                                    Atom anAtom = pickedBond.Atoms[0] as Atom;
                                    Atom bAtom = pickedBond.Atoms[1] as Atom;
                                    if (((anAtom.Name != "N" && bAtom.Name == "O") ||
                                        (bAtom.Name == "N")))
                                    {
                                        pickedBond.Swap(false, false);
                                    }
                                }
                            }
                        }
                    }
				}
				else
				{
                    // A bond that already has stereo takes the tool's order and loses its stereo.
                    pickedBond.Order = bondOrder;
                    pickedBond.Stereo = Chemistry.Bond.StereoBondTypeEnum.Empty;
				}
			}
			else if(bondStereo == Chemistry.Bond.StereoBondTypeEnum.EITHER)
			{
				// The EITHER tool always produces a double bond with EITHER stereo, whatever the
				// bond was before.
				pickedBond.Order = Chemistry.Bond.BondTypeEnum.DOUBLE;
				pickedBond.Stereo = Chemistry.Bond.StereoBondTypeEnum.EITHER;
			}
			else 
			{
				// Stereo tool, wrapped in the undo manager's reset-cache block for this bond. The
				// same stereo and alt display flips the bond with Swap(true, false), and the same
				// stereo with different alt display only changes the display. Anything else swaps
				// with Swap(true, true) and applies the tool's stereo and alt display; UP, DOWN
				// and EITHER also force a single bond.
				Undo.DrawUndoManager2 du = this.Editor.UndoManager;
				if(du != null)
				{
					du.BeginResetCacheBlock(pickedBond);
				}
				if(beforeStereo == bondStereo && beforeAlt == BondAlternate)
				{
					pickedBond.Swap(true, false);
				}
				else if(beforeStereo == bondStereo && beforeAlt != BondAlternate)
				{
					pickedBond.AltStereoDisplay = BondAlternate;
				}
				else 
				{
					pickedBond.Swap(true, true);
					pickedBond.Stereo = bondStereo;
					pickedBond.AltStereoDisplay = BondAlternate;
					if(bondStereo == Chemistry.Bond.StereoBondTypeEnum.UP ||
						bondStereo == Chemistry.Bond.StereoBondTypeEnum.DOWN ||
						bondStereo == Chemistry.Bond.StereoBondTypeEnum.EITHER)
					{
						pickedBond.Order = Chemistry.Bond.BondTypeEnum.SINGLE;
					}
				}
				if(du != null)
				{
					du.EndResetCacheBlock(pickedBond);
				}
			}

            // Each end is aged and its stereo group membership refreshed. Atoms outside chem text
            // join a group when they are stereo, and atoms inside chem text leave their group when
            // they no longer are.
            foreach (Atom atm in pickedBond.Atoms)
            {
                atm.AgeUp();
                bool newHasStereoBond = atm.IsAxialStereo();
                bool newIsStereCenter = atm.IsStereoCenter();

                if (atm.GetParent(ChemText.OTYPE) == null)
                {
                    if (newIsStereCenter || newHasStereoBond)
                    {
                        if (this.Editor.Renderer.prefs.StereoChemistryMode == Renderer.Preferences.StereoChemistryModeEnum.Absolute)
                        {
                            atm.AddToAbsStereoGroup(false);
                        }
                        else
                        {
                            atm.AddToAndStereoGroup();
                        }
                    }
                }
                else if (atm.GetParent(ChemText.OTYPE) != null)
                {
                    if(atm.IsStereoCenter() == false &&
                        atm.IsAxialStereo() == false)
                    { 
                        atm.RemoveFromStereoGroup(false);
                    }
                }
            }
			// A bond belonging to a ring triggers a fresh aromaticity pass, because its order may
			// have changed.
			if(pickedBond.GetParent(Chemistry.Ring.OTYPE) != null)
            {
                this.Editor.Renderer.Molecule.MakeRingsAromatic();
            }
		}

        /// <summary>
        /// Suppresses highlighting in multi-end mode, or while dragging onto an atom when both that
        /// atom and the cursor are more than one bond length from the start atom and Ctrl+Shift is
        /// not held. With length 1.0, an atom 1.6 away and the cursor 1.5 away, the atom is not
        /// highlighted. When the flag for an existing target atom is set, the base behaviour always
        /// applies.
        /// </summary>
        public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
		{
			if(bondToPreviouslyExistingAtom == false)
			{
				Canvas c1 = canvasObject.TheCanvas;
				if(c1 == null)
				{
					c1 = d;
				}
				Point3d centre = new Point3d(c1.objectx(e.X),c1.objecty(e.Y));

				Point3d disV = null;
				if(pickedAtom != null)
				{
					disV = Point3d.Vector(pickedAtom.Xyz, centre);
				}

				Atom atm = canvasObject.GetRenderedAtom();

				if(MultiEndPoints !=
					Chemistry.Bond.MultiEndPointsEnum.Empty ||
					(dragging && atm != null && pickedAtom != null && 
						atm.Xyz.DistanceXY(pickedAtom.Xyz) > averageBondLength &&
						disV.Length > averageBondLength &&
						controlShiftPressed == false))
				{
					canvasObject.Highlight = false;
					
				    return true;
				}
			}
		
			return base.ObjectEntered(e, canvasObject);
		}

		/// Called if we enter the atom while dragging
		private bool objectEnter2(EventArgs e, CanvasObject o)
		{
			// Replaces any provisional bond and atom with a bond made directly through the Bond
			// constructor and AddChild, not AddBond, so no leaving-group or stereo-group handling
			// takes place. It always returns false.
			Atom atm = o.GetRenderedAtom();
			if(atm != null && pickedAtom != null && pickedAtom != atm)
			{
				if(newBond != null)
				{
					newBond.Destroy();
					newBond = null;
				}
				if(newAtom != null)
				{
					newAtom.Destroy();
					newAtom = null;
				}
				if(!pickedAtom.HasBondToAtom(atm))
				{
					newBond = new Bond(pickedAtom, atm, bondOrder, pickedMolecule.UndoableEditListener);
					if(newBond != null && bondTopology != Bond.BondTopologyEnum.Empty)
					{
						newBond.Topology = bondTopology;
					}
					pickedMolecule.AddChild(newBond);
				}
			}
			return false;
		}

		#endregion	
	}
}
