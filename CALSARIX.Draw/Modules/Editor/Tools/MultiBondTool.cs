/*
 * Draws a chain of single bonds by dragging from an atom, placing each new atom at the sprout
 * position nearest the pointer. A press picks or creates the start atom and opens an undo block.
 * Each drag step either extends the chain or, when the pointer returns to the previous atom,
 * retracts it. Release tidies up and closes the block. atomStack holds the path of picked atoms
 * and bondStack the bonds this drag created; temporary node properties count bond walks and mark
 * new atoms, and are stripped on release.
 */
using System;
using System.Drawing;
using System.Collections;

using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary> This tool supports adding multiple bonds from a single atom.  Dragging from an atom
	/// extends a chain of bonds to new atoms at the nearest sprout position.
	/// If you drag back to the previous atom, the most recently drawn bond is removed.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class MultiBondTool : EditorTool
	{
		public override NodeProperty[] HandledObjectTypes
		{
			get
			{
				return toolObjectTypes;
			}
		}

		internal readonly bool bDrawSproutMarkers;

		internal const string TAG_SPROUT_MARKER = "sprout";

		/// <summary>
		/// Distance, in the coordinates given by objectx/objecty, within which an existing atom
		/// counts as occupying a sprout position; also passed to sprout generation.
		/// </summary>
		public const double PickTolerance = 0.35;

		/// <summary>
		/// Half-width of each sprout marker cross: both diagonals run from -0.1 to +0.1 on each
		/// axis around the sprout point.
		/// </summary>
		double sproutCrossSize = 0.1;

		/// <summary>
		/// Counts how often the current drag has walked a bond it created; back-tracking destroys
		/// the bond when this reaches zero.
		/// </summary>
		static internal NodeProperty MBT_BONDPROP_BONDUSECOUNT;

		/// <summary>
		/// Marks atoms created during the current drag, so only those are destroyed when
		/// back-tracking leaves them bondless.
		/// </summary>
		static internal NodeProperty MBT_ATOMPROP_NEWATOMFLAG;

		/// <summary>
		/// Atom taken from a one-atom abbreviation group when the press landed on the group; while
		/// set, each drag step refreshes that group's connecting bonds.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.SetNull)]
		Atom initAtom;

		/// <summary>
		/// Path of picked atoms: SetPickedAtom pushes each one, so walking forward onto a visited
		/// atom pushes it again, and back-tracking pops.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.SetNull)]
		internal Stack atomStack;

		/// <summary>
		/// Bonds created by this drag, in creation order; one is popped only when its use count
		/// falls to zero.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.SetNull)]
		internal Stack bondStack;

		/// <summary>
		/// Candidate positions around the picked atom, recomputed by SetPickedAtom whenever the
		/// picked atom changes.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.SetNull)]
		internal ArrayList sproutPositions;

		/// <summary>
		/// Atoms this gesture has created, including a start atom made by a click on empty canvas;
		/// drives the label.
		/// </summary>
		internal int atomsAddedCount;

		[CleanupHint(CleanupHint.Hint.SetNull)]
		internal CanvasText atomCountLabel; // text which tells how many bonds or atoms the tool has added so far.

		[CleanupHint(CleanupHint.Hint.SetNull)]
		internal Fragment pickedFragment;

		internal Region retRegion;

		public MultiBondTool(GenericEditorModule editor, Widget w)
		  : base(editor, w)
		{
			// The static fields are reassigned on every construction, so every instance uses the
			// properties made by the latest one.
			MBT_BONDPROP_BONDUSECOUNT = NodeProperty.Create("bond use count");
			MBT_ATOMPROP_NEWATOMFLAG = NodeProperty.Create("new atom");
		}

		internal static NodeProperty[] toolObjectTypes =
			new NodeProperty[] { Atom.OTYPE, Bond.OTYPE, Sgroup.OTYPE };

		public override bool KeyDown(KeyEventArgs ev, Canvas canvas)
		{
			// Arrow-key movement gets first refusal; the base handler runs only if it returns
			// false.
			return Editor.MoveWithArrowKey(ev, canvas) || base.KeyDown(ev, canvas);
		}

		public override bool KeyDown(KeyEventArgs ev, CanvasObject canvasObj)
		{
			// Key presses on an object go through its canvas so both overloads behave alike;
			// objects without a canvas get base handling.
			Canvas canvas = canvasObj.TheCanvas;
			if (canvas != null)
			{
				return KeyDown(ev, canvas);
			}
			return base.KeyDown(ev, canvasObj);
		}

		public override bool MousePressed(MouseEventArgs e, Canvas d)
		{
			if (Editor.AllPurposeDrawingToolSelctionFlag)
			{ // because the selection tool uses the up button click
				Editor.AllPurposeDrawingToolSelctionFlag = false;
				return true;
			}
			Editor.UnselectAll(); // otherwise has a potential of interfering with what we are about to do.
			pickedBond = null;
			// The right button stops here, before any undo block is opened.
			if (e.Button == MouseButtons.Right)
				return true;
			if (Editor != null)
				Editor.BeginUndoBlock("draw multiple bonds");

			// With no atom picked, the start atom is created at the click point inside a new
			// fragment and counted as the first added atom.
			if (pickedAtom == null)
			{
				Atom startingAtom = new Atom(Editor);
				pickedFragment = new Fragment();
				MoleculeRenderer renderer = (MoleculeRenderer)d;
				startingAtom.Xyz.Set(d.objectx(e.X), d.objecty(e.Y), 0);
				pickedFragment.AddChild(startingAtom);
				renderer.Molecule.AddChild(pickedFragment);
				renderer.Molecule.AddChild(startingAtom);
				// The stacks are reused across gestures, so leftovers from an earlier drag are
				// cleared before SetPickedAtom pushes the start atom.
				if (atomStack == null)
					atomStack = new Stack();
				else
					atomStack.Clear();
				if (bondStack == null)
					bondStack = new Stack();
				else
					bondStack.Clear();
				atomsAddedCount = 1;
				// Must follow the stack reset, because SetPickedAtom pushes the atom and computes
				// its sprouts; the label then shows 1.
				SetPickedAtom(renderer, startingAtom);
				AddAtomCountLabel(renderer);
			}
			return true;
		}

		public override bool MousePressed(MouseEventArgs e, CanvasObject o)
		{
			Canvas canvas = o.TheCanvas;
			if (e.Button == MouseButtons.Right)
			{
				Editor.UnselectAll();
				return true;
			}
			if (Editor != null)
				Editor.BeginUndoBlock("draw multiple bonds");

			// Shift keeps the existing selection; without it the selection is cleared.
			if ((Control.ModifierKeys & Keys.Shift) == 0)
			{
				Editor.UnselectAll();
			}
			Atom atom = o.GetRenderedAtom();

			//**************<Add a sequence or chain by clicking on single abbreviation>**************
			if (atom == null)
			{
				Sgroup sgroup = o.GetRenderedSgroup();
				if (sgroup != null && sgroup.AtomCount == 1)
				{
					initAtom = atom = sgroup.Atoms[0] as Atom;
				}
			}
			//**************<Add a sequence or chain by clicking on single abbreviation>**************

			if (atom != null)
			{
				// Reagent fragments and multi-end atoms cannot start a chain, so the stacks are
				// left untouched.
				if (Editor.CheckForReagentFragment(atom))
				{
					return false;
				}
				if (atom.MultiEndAtom)
				{
					return false;
				}
				pickedFragment = (Fragment)atom.GetParent(Fragment.OTYPE);
				pickedBond = null;
				if (atomStack == null)
					atomStack = new Stack();
				else
					atomStack.Clear();
				if (bondStack == null)
					bondStack = new Stack();
				else
					bondStack.Clear();
				// Pressing an existing atom adds no atom, so the count starts at 0 and no label
				// appears until a new atom is sprouted.
				atomsAddedCount = 0;
				SetPickedAtom((MoleculeRenderer)o.TheCanvas, atom);
			}
			else
			{
				// Without an atom, the bond under the press is kept so a release on that same bond
				// can be handled as a click on it.
				pickedBond = o.GetRenderedBond();
			}
			return false;
		}

		public override bool MouseDragged(MouseEventArgs e, CanvasObject d)
		{
			if (e.Button == MouseButtons.Right)
				return false;
			return MouseDragged(e, d.TheCanvas);
		}

		public override bool MouseDragged(MouseEventArgs e, Canvas d)
		{
			if (e.Button == MouseButtons.Right)
				return false;
			if (pickedAtom == null)
				return false;
			MoleculeRenderer renderer = (MoleculeRenderer)d;
			Point3d mousePos = new Point3d(d.objectx(e.X), d.objecty(e.Y));
			Atom destAtom = null;
			// A step acts only when the pointer is nearer the nearest sprout than the picked atom;
			// e.g. with the sprout 1.0 from the atom and the pointer 0.3 from the atom, the
			// pointer is at least 0.7 from the sprout, so nothing changes.
			Point3d sproutPos = FindNearestSproutPosition(mousePos);
			double distanceToSproutPos = mousePos.Distance(sproutPos);
			double distanceToAtomPos = mousePos.Distance(pickedAtom.Xyz);
			if (distanceToSproutPos < distanceToAtomPos)
			{
				// An existing atom within PickTolerance of the sprout is reused; otherwise a new
				// flagged atom is created there and counted.
				Atom atomAtMousePos = pickedMolecule.FindNearestAtomWithin(sproutPos, PickTolerance);
				if (atomAtMousePos == null)
				{
					destAtom = new Atom(Editor);
					destAtom.Xyz.Set(sproutPos);
					destAtom.SetProperty(MBT_ATOMPROP_NEWATOMFLAG, true);
					if (pickedFragment != null)
					{
						pickedFragment.AddChild(destAtom);
					}
					pickedMolecule.AddChild(destAtom);
					atomsAddedCount++;
				}
				else
				{
					destAtom = atomAtMousePos;
					// Atoms belonging to an attachment point group cannot be joined, so the step
					// is dropped.
					ArrayList attachmentpoints = destAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
					if (attachmentpoints != null && attachmentpoints.Count > 0)
					{
						return false;
					}
					// Reaching an atom in another fragment merges the two fragments so the new
					// bond joins atoms of one fragment.
					Fragment tempFragment = (Fragment)destAtom.GetParent(Fragment.OTYPE);
					if (pickedFragment != tempFragment)
						pickedFragment = Fragment.AddFragment(tempFragment, pickedFragment);
				}
				// Back-tracking: the pointer reached the atom just below the top of the path, e.g.
				// path A,B,C with the pointer at B.
				if (AtomIsJustBelowTopOfStack(destAtom))
				{
					// Pops C then B; SetPickedAtom below pushes B again, leaving A,B.
					Atom oldAtomAtTopOfStack = (Atom)atomStack.Pop();
					Atom newAtomAtTopOfStack = (Atom)atomStack.Pop();
					Bond connectingBond = newAtomAtTopOfStack.FindBondToAtom(oldAtomAtTopOfStack);
					if (connectingBond != null && connectingBond.HasProperty(MBT_BONDPROP_BONDUSECOUNT))
					{
						// Only bonds carrying the counter can be destroyed here, and only at zero,
						// so a bond walked twice survives one retreat.
						if (connectingBond.DecrementIntegerProperty(MBT_BONDPROP_BONDUSECOUNT) == 0)
						{
							connectingBond.Destroy(false);
							bondStack.Pop();
						}
					}
					// Only atoms created in this drag and left with no bonds are removed, keeping
					// the count in step.
					if (oldAtomAtTopOfStack.GetBooleanProperty(MBT_ATOMPROP_NEWATOMFLAG) &&
						oldAtomAtTopOfStack.BondCount == 0)
					{
						oldAtomAtTopOfStack.Destroy();
						atomsAddedCount--;
					}
					SetPickedAtom(renderer, newAtomAtTopOfStack);
				}
				else
				{
					// Moving forward: a new single bond starts with use count 1 and is pushed; an
					// existing bond has its counter raised only if it carries one.
					if (!pickedAtom.HasBondToAtom(destAtom))
					{
						Bond b = new Bond(pickedAtom, destAtom, Bond.BondTypeEnum.SINGLE, pickedMolecule.UndoableEditListener);
						b.SetIntegerProperty(MBT_BONDPROP_BONDUSECOUNT, 1);
						pickedMolecule.AddChild(b);
						if (pickedFragment != null)
						{
							pickedFragment.AddChild(b);
						}
						bondStack.Push(b);
					}
					else
					{
						Bond connectingBond = pickedAtom.FindBondToAtom(destAtom);
						if (connectingBond.HasProperty(MBT_BONDPROP_BONDUSECOUNT))
						{
							connectingBond.IncrementIntegerProperty(MBT_BONDPROP_BONDUSECOUNT);
						}
					}
					SetPickedAtom(renderer, destAtom);
				}
			}
			AddAtomCountLabel(renderer);
			// For a chain started on an abbreviation, its groups' connecting bonds are refreshed
			// unless the sequence is marked modified.
			if (initAtom != null)
			{
				ArrayList sgroups = initAtom.GetAbbrevSgroupParents();
				if (sgroups != null)
				{
					foreach (Sgroup sgroup in sgroups)
					{
						if (!sgroup.IsSequenceModified)
						{
							sgroup.UpdateConnectingBond();
						}
					}
				}
			}
			return true;
		}

		public override bool MouseReleased(MouseEventArgs e, Canvas d)
		{
			if (e.Button == MouseButtons.Right)
				return false;
			// Clearing the picked atom removes sprout markers and makes later drag events return
			// early.
			SetPickedAtom((MoleculeRenderer)d, null);
			initAtom = null;

			// A fragment left with no atoms after back-tracking is destroyed.
			if (pickedFragment != null && pickedFragment.AtomCount == 0)
				pickedFragment.Destroy();

			if (pickedMolecule != null)
			{
				// ToArray lists a Stack from top to bottom, so index Count-(i+1) walks bottom to
				// top; every pushed bond and atom loses its temporary property.
				for (int i = 0; i < bondStack.Count; i++)
				{
					((Bond)bondStack.ToArray()[bondStack.Count - (i + 1)]).RemoveProperty(MBT_BONDPROP_BONDUSECOUNT);
				}
				for (int i = 0; i < atomStack.Count; i++)
				{
					((Atom)atomStack.ToArray()[atomStack.Count - (i + 1)]).RemoveProperty(MBT_ATOMPROP_NEWATOMFLAG);
				}
				// Ring perception, aromaticity and meso checks run once per gesture, after the
				// chain is final.
				pickedMolecule.FindRings();
				pickedMolecule.MakeRingsAromatic();
				pickedMolecule.CheckForMesoMolecule();
			}
			RemoveAtomCountLabel();

			// Changed bonds and atoms are checked for valence while the undo block is still open;
			// correction happens only after it closes.
			ICollection atomsExceedinglikelyValence = null;
			if (Editor != null)
			{
				ArrayList changedObjects = null;
				if (bondStack != null && bondStack.Count >= 1)
				{
					changedObjects = new ArrayList(bondStack);
					if (atomStack != null && atomStack.Count >= 1)
					{
						changedObjects.AddRange(atomStack);
					}
				}
				else if (atomStack != null && atomStack.Count >= 1)
				{
					changedObjects = new ArrayList(atomStack);
				}
				atomsExceedinglikelyValence = (changedObjects != null) ? Editor.GetExceededValenceAtoms(changedObjects) : null;
			}

			//**************<Add a sequence or chain by clicking on single abbreviation>**************

			if (bondStack != null && bondStack.Count >= 1)
			{
				// In ToArray order index Count-1 is the bottom of the stack, the first bond pushed
				// in this drag.
				Bond bond = bondStack.ToArray()[bondStack.Count - 1] as Bond;
				Atom a = bond != null ? bond.GetAtom(0) : null;
				if (a != null)
				{
					// check stereo for last bond
					a.CheckStereoStatus();

					Sgroup sgroup = a.GetAbbrevSgroupParent();

					if (sgroup != null)
					{
						Sgroup.UpdateSequenceStructure(sgroup, Editor.Molecule.Sgroups, Editor.Molecule);
						sgroup.UpdateAttachmentInfoFrom(a, bond, true);
					}

					Atom a2 = bond.GetOtherAtom(a);

					if (a2 != null)
					{
						Sgroup sgroup2 = a2.GetAbbrevSgroupParent();

						if (sgroup2 != null)
						{
							sgroup2.UpdateAttachmentInfoFrom(a2, bond, true);
						}
					}
				}
			}
			// Path atoms that belong to a sequence are flagged as changed.
			if (atomStack != null)
			{
				foreach (Atom a in atomStack)
				{
					if (a.GetSequenceParent() != null)
					{
						a.SetSgroupChangedFlagExplicitely();
					}
				}
			}
			//**************<Add a sequence or chain by clicking on single abbreviation>**************
			if (Editor.Molecule.IsAModel && bondStack != null && bondStack.Count >= 1)
			{
				// For a model molecule, the fragment holding that bond is passed to
				// RemoveOriginalCoords.
				Bond bond = bondStack.ToArray()[bondStack.Count - 1] as Bond;
				ArrayList al = new ArrayList(1);
				al.Add(bond.GetParent(Fragment.OTYPE));
				Editor.RemoveOriginalCoords(al);
			}

			if (((MoleculeRenderer)d).Preferences.SelectLastDrawnItems)
			{
				if (bondStack != null && bondStack.Count >= 1)
				{
					((MoleculeRenderer)d).TheCanvas.UpdateContents();
					// Index Count-(id-1+1) with id equal to Count is 0, the top: with three bonds
					// pushed, 3-3=0 selects the most recently created bond; the atom below picks
					// the last atom pushed the same way.
					int id = bondStack.Count;
					// grab at least 1 bond and one atom
					Bond bond = (Bond)bondStack.ToArray()[(bondStack.Count - (id - 1 + 1))];
					Editor.SelectObject(bond);
					bondStack.Clear();
				}
				if (atomStack != null && atomStack.Count >= 1)
				{
					((MoleculeRenderer)d).TheCanvas.UpdateContents();
					int id = atomStack.Count;
					// grab at least 1 atom 
					Atom atom = (Atom)atomStack.ToArray()[(atomStack.Count - (id - 1 + 1))];
					Editor.SelectObject(atom);
					atomStack.Clear();
				}
			}

			Editor.Renderer.Refresh();
			if (Editor != null)
				Editor.EndUndoBlock();

			// Each flagged atom has its valence check reset and is checked again, so only atoms
			// still over valence reach DoValenceChange.
			if (atomsExceedinglikelyValence != null && atomsExceedinglikelyValence.Count > 0)
			{
				foreach (object item in atomsExceedinglikelyValence)
				{
					if (item is Atom)
					{
						((Atom)item).ResetValenceCheck();
					}
				}
				atomsExceedinglikelyValence = Editor.GetExceededValenceAtoms(atomsExceedinglikelyValence);
				if (atomsExceedinglikelyValence != null && atomsExceedinglikelyValence.Count > 0)
				{
					Editor.DoValenceChange(atomsExceedinglikelyValence);
				}
			}
			return true;
		}

		public override bool MouseReleased(MouseEventArgs e, CanvasObject o)
		{
			if (e.Button == MouseButtons.Right)
				return false;
			Bond bondAtRelease = o.GetRenderedBond();
			// Press and release on the same bond is a click: the single bond tool handles it, and
			// the undo block opened on press is closed here.
			if (pickedBond != null && pickedBond == bondAtRelease)
			{
				((SingleBondTool)Editor.GetTool(typeof(SingleBondTool), true))
				  .ClickOnBond(pickedBond);

				Editor.EndUndoBlock();

				Editor.Renderer.Refresh();

				//handling valence change during click on bond
				ICollection atomsExceedinglikelyValence = Editor.GetExceededValenceAtoms(pickedBond);
				if (atomsExceedinglikelyValence != null && atomsExceedinglikelyValence.Count > 0)
				{
					Editor.DoValenceChange(atomsExceedinglikelyValence);
				}

				//**************<Add a sequence or chain by clicking on single abbreviation>**************
				if (pickedBond.AtomCount > 0)
				{
					foreach (Atom atom in pickedBond.Atoms)
					{
						if (atom.GetSequenceParent() != null)
						{
							atom.SetSgroupChangedFlagExplicitely();
						}
					}
				}
				//**************<Add a sequence or chain by clicking on single abbreviation>**************
				return true;
			}
			else
				return MouseReleased(e, o.TheCanvas);
		}

		public virtual bool AtomIsJustBelowTopOfStack(Atom a)
		{
			// Needs at least two entries; the top is popped and pushed back, so the stack is
			// unchanged on return.
			if (atomStack.Count > 1)
			{
				Atom top = (Atom)atomStack.Pop();
				Atom secondFromTop = (Atom)atomStack.Peek();
				atomStack.Push(top);
				return a == secondFromTop;
			}
			return false;
		}

		public virtual void SetPickedAtom(MoleculeRenderer d, Atom a)
		{
			if (bDrawSproutMarkers)
			{
				// Markers of the previous atom are found by tag and removed before new ones are
				// drawn.
				d.Remove(d.ObjectsWithTag(TAG_SPROUT_MARKER));
			}
			pickedAtom = a;
			if (pickedAtom != null)
			{
				pickedMolecule = (Molecule)pickedAtom.GetParent(Molecule.OTYPE);

				// get the visually set bond length, unless
				// prefs say we should use standard bond length
				double objectLength = Editor.Renderer.ObjectLength;
				// When prefs do not require standard length, a fragment with bonds supplies its
				// ModeBondLength in place of the renderer's length.
				if (!Editor.prefs.SproutBondsAtStandardBondLength)
				{
					Fragment fragment = pickedAtom.Fragment;
					if (fragment != null && fragment.Bonds != null)
					{
						objectLength = fragment.ModeBondLength;
					}
				}


				// Sprout count depends on current bonds: 0 gives 24, 1-2 give 3, 3-5 give 6, 6-11
				// give 12, 12 or more give 24.
				int sprouts = 0;
				int currentBonds = pickedAtom.BondCount;
				if (currentBonds == 0)
				{
					sprouts = 24;
				}
				else if (currentBonds < 3)
				{
					sprouts = 3;
				}
				else if (currentBonds < 6)
				{
					sprouts = 6;
				}
				else if (currentBonds < 12)
				{
					sprouts = 12;
				}
				else
				{
					sprouts = 24;
				}
				sproutPositions = pickedMolecule.GetSproutPositions(pickedAtom, objectLength, sprouts, PickTolerance);
				if (bDrawSproutMarkers)
				{
					AddSproutPositions(d, sproutPositions);
				}
				// Every non-null picked atom is pushed here, which is how the path grows.
				atomStack.Push(pickedAtom);
			}
		}

		public virtual void AddAtomCountLabel(MoleculeRenderer renderer)
		{
			RemoveAtomCountLabel();
			// No label while the count is 0; otherwise it sits half a bond length from the top
			// atom along its SensibleSproutDirection.
			if (atomsAddedCount > 0)
			{
				double objectLength = Editor.Renderer.ObjectLength;
				Atom prevAtom = ((Atom)atomStack.Peek());
				Point3d labelPos = prevAtom.SensibleSproutDirection;

				labelPos.Scale(0.5 * objectLength);
				labelPos.Add(prevAtom.Xyz);

				// Dividing by the zoom keeps the label's screen size fixed; e.g. size 12 at zoom 2
				// becomes 6 in canvas units.
				float scaledTemporaryUserFeedbackFontSize = Editor.Renderer.TemporaryUserFeedbackFontSize / Editor.Renderer.MatrixHelper.ControlZoom;

				atomCountLabel = new CanvasText(labelPos.x, labelPos.y, scaledTemporaryUserFeedbackFontSize, renderer, string.Empty + atomsAddedCount, CanvasText.Center, FontFamily.GenericSansSerif, FontStyle.Regular, Editor.Renderer.TemporaryUserFeedbackFontColor);
				atomCountLabel.Selectable = false;
				renderer.Add(atomCountLabel);
			}
		}
		public virtual void RemoveAtomCountLabel()
		{
			if (atomCountLabel != null)
			{
				atomCountLabel.Destroy();
				atomCountLabel = null;
			}
		}

		public virtual Point3d FindNearestSproutPosition(Point3d currentPos)
		{
			// Linear scan over sproutPositions; returns null when the list is empty.
			Point3d nearestPos = null;
			double nearestDistance = double.PositiveInfinity;
			int n = sproutPositions.Count;
			for (int i = 0; i < n; i++)
			{
				Point3d sproutPos = (Point3d)sproutPositions[i];
				double currentDistance = currentPos.Distance(sproutPos);
				if (currentDistance < nearestDistance)
				{
					nearestPos = sproutPos;
					nearestDistance = currentDistance;
				}
			}
			return nearestPos;
		}

		public virtual void AddSproutPositions(Canvas d, ArrayList sproutPositions)
		{
			for (int i = 0; i < sproutPositions.Count; i++)
			{
				Point3d sproutPos = (Point3d)sproutPositions[i];
				AddSproutPosition(d, sproutPos);
			}
		}

		public virtual void AddSproutPosition(Canvas d, Point3d sproutPosition)
		{
			// Two diagonals form an X around the point, both tagged so SetPickedAtom can remove
			// them together.
			AddLine(d, sproutPosition.x + sproutCrossSize, sproutPosition.y + sproutCrossSize,
			  sproutPosition.x - sproutCrossSize, sproutPosition.y - sproutCrossSize, TAG_SPROUT_MARKER);
			AddLine(d, sproutPosition.x + sproutCrossSize, sproutPosition.y - sproutCrossSize,
			  sproutPosition.x - sproutCrossSize, sproutPosition.y + sproutCrossSize, TAG_SPROUT_MARKER);
		}

		public virtual void AddLine(Canvas d, double x1, double y1, double x2, double y2, string tag)
		{
			CanvasLine line = new CanvasLine(Color.Green);
			line.AddPoint(x1, y1);
			line.AddPoint(x2, y2);
			line.AddTag(tag);
			d.Add(line);
		}

		public override bool Init()
		{
			MoleculeRenderer renderer = Editor.Renderer;
			Editor.UnselectAll();
			if (renderer != null)
			{
				renderer.UpdateContents();
				renderer.Refresh();
			}
			return true;
		}

		public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
		{
			// Over a group, only single abbreviations highlight and other groups return false;
			// multi-end atoms are shown unhighlighted since they cannot start a chain.
			Sgroup sgroup = canvasObject.GetRenderedSgroup();

			if (sgroup != null)
			{
				if (sgroup.IsSingleAbbreviation())
				{
					Highlighting = true;
				}
				else
					return false;
			}

			Atom atom = canvasObject.GetRenderedAtom();
			if (atom != null && atom.MultiEndAtom)
			{
				canvasObject.Highlight = false;
				return true;
			}

			return base.ObjectEntered(e, canvasObject);
		}
	}
}
