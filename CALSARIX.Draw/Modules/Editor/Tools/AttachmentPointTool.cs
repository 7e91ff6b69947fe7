/*
 * Sets attachment-point flags on atoms and bonds when the mouse is released over them. In Simple
 * mode a click only sets the flag. In Multiple mode a click toggles it. Multiple mode also refuses
 * an atom inside an abbreviation Sgroup that already has an attachment-point Sgroup for it. It
 * undoes a bond toggle when the marked atom is reached from the bond's other side, or when that
 * side carries AttachmentInfo data. Each accepted change raises EditEvent and then redraws by
 * re-adding the molecule to the renderer.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	[EditorBrowsable(EditorBrowsableState.Never)]public class AttachmentPointTool : EditorTool
	{
		public NodeProperty[] toolObjectTypes;
		public enum ModeEnum {Simple, Multiple};
		private ModeEnum _mode;

		public static NodeProperty[] selectAtomsAndBonds = new NodeProperty[]{Atom.OTYPE, Bond.OTYPE};
		private void InitBlock()
		{
			toolObjectTypes = selectAtomsAndBonds;
		}
		public override NodeProperty[] HandledObjectTypes
		{
			get
			{
				return toolObjectTypes;
			}
		}

		/// <summary>
		/// Passing false makes HandledObjectTypes return null. Passing true restores the atom and
		/// bond types.
		/// </summary>
		public void SetHighlight(bool doHighlight)
		{
			if (doHighlight)
				toolObjectTypes = selectAtomsAndBonds;
			else
				toolObjectTypes = null;
		}

		public ModeEnum Mode
		{
			get
			{
				return _mode;
			}
			set
			{
				_mode = value;
			}
		}

		public AttachmentPointTool(GenericEditorModule editor, Widget w) : base(editor, w)
		{
			InitBlock();
		}

		public event EditEventHandler EditEvent;
		protected void FireEditEvent(Object sender, EventArgs e) 
		{
			if (EditEvent != null)
				EditEvent(sender, e);
		}

		public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject) 
		{
			bool result = false;
			MoleculeRenderer mr = (MoleculeRenderer)canvasObject.TheCanvas;
			Molecule m = mr.Molecule;
			Atom atom = canvasObject.GetRenderedAtom();
			if (atom != null)
			{
				// In Multiple mode, clicking an atom that is already marked clears its flag
				// instead of setting it.
				if (Mode == ModeEnum.Multiple && atom.AttachmentPoint)
				{
					atom.AttachmentPoint = false;
				}
				else 
				{
					// This Sgroup check runs only when the atom is being marked in Multiple mode.
					// A refused atom returns false with no event and no redraw.
					if (Mode == ModeEnum.Multiple)
					{
						Sgroup abbrevSgroup = atom.GetAbbrevSgroupParent();
						if (abbrevSgroup != null)
						{
							if (abbrevSgroup.GetAttachmentPointSgroup(atom) != null)
								return false;
						}
					}
					atom.AttachmentPoint = true;
				}
				FireEditEvent(atom,e);
				// After any atom change in Multiple mode, the first marked bond in the molecule is
				// cleared. The break means at most one bond is reset per click.
				if (Mode == ModeEnum.Multiple) 
				{
					ArrayList bonds = m.GetChildrenOfType(Bond.OTYPE);
					if (bonds != null) 
					{
						for (int i = 0; i < bonds.Count; ++i) 
						{
							Bond b = (Bond)bonds[i];
							if (b != null && b.AttachmentPoint) 
							{
								b.AttachmentPoint = false;
								break;
							}
						}
					}
				}
				
				mr.AddMolecule(m, true);
				result = true;
			}
			else
			{
				Bond Bond = canvasObject.GetRenderedBond();
				if (Bond != null)
				{
					// Simple mode sets a bond's flag but never clears it, and needs no check of
					// the end atoms.
					if (Mode == ModeEnum.Simple)
					{
						Bond.AttachmentPoint = true;
						FireEditEvent(Bond,e);
						mr.AddMolecule(m, true);
						result = true;
					}
					else
					{
						if (Bond.AttachmentPoint) 
							Bond.AttachmentPoint = false;
						else
							Bond.AttachmentPoint = true;
						Atom a1 = Bond.GetAtom(0);
						Atom a2 = Bond.GetAtom(1);
						// If neither end atom is an attachment point, the toggled bond is kept
						// and the edit event fires before redrawing.
						if (!(a1.AttachmentPoint) && !(a2.AttachmentPoint)) 
						{
							FireEditEvent(Bond,e);
							mr.AddMolecule(m, true);
							return true;
						}
						// If both end atoms are marked, a1 is chosen as atomA.
						Atom atomA = a1.AttachmentPoint ? a1 : a2;
						Atom atomB = Bond.GetOtherAtom(atomA);
						ArrayList atoms = Bond.GetConnectedPartOfAtoms(atomB);
						// When the marked atom is reachable from the other side of the bond, or
						// that side carries AttachmentInfo data, the toggle is undone and the method
						// returns early without an event or redraw.
						if (atoms.IndexOf(atomA) >= 0) 
						{
							Bond.AttachmentPoint = !Bond.AttachmentPoint;
							return true;
						}
						foreach (Atom a in atoms) 
						{
							if (a.HasDataLabel("AttachmentInfo"))
							{
								Bond.AttachmentPoint = !Bond.AttachmentPoint;
								return true;
							}
						}
						FireEditEvent(Bond,e);
				
						mr.AddMolecule(m, true);
						result = true;
					}
				}
			}
			// This is false only when the pointer is over neither an atom nor a bond.
			return result;
		}
	}
}
