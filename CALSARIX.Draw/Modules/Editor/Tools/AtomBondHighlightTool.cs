/*
 * Marks the atom or bond under the mouse on release in the molecule's HighlightInfo child,
 * creating that child with color "red" if it is missing. A new atom replaces every atom already
 * highlighted, and a new bond replaces every bond already highlighted. After the change the
 * EditEvent is raised with the picked atom or bond, and then the renderer redraws.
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
	[EditorBrowsable(EditorBrowsableState.Never)]public class AtomBondHighlightTool : EditorTool
	{
		private DateTime oldDate;
		public NodeProperty[] toolObjectTypes;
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
		public AtomBondHighlightTool(GenericEditorModule editor, Widget w) : base(editor, w)
		{
			InitBlock();
			oldDate = DateTime.Now;
			Highlighting = true;
		}
		public static NodeProperty[] selectAtomsAndBonds = new NodeProperty[]{Atom.OTYPE, Bond.OTYPE};

		public event EditEventHandler EditEvent;

		protected void FireEditEvent(Object sender, EventArgs e) 
		{
			if (EditEvent != null)
				EditEvent(sender, e);
		}

		public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject) 
		{
			bool result = false;
			bool highlightChanged = false;
			MoleculeRenderer mr = (MoleculeRenderer)canvasObject.TheCanvas;
			Molecule m = mr.Molecule;
			HighlightInfo highlightInfo = (HighlightInfo)m.GetChild(HighlightInfo.OTYPE);
			// A newly created HighlightInfo is empty, so highlightChanged is set to skip the
			// removal passes below.
			if (highlightInfo == null)
			{
				highlightInfo = new HighlightInfo(HighlightInfo.OTYPE);
				highlightInfo.SetProperty(HighlightInfo.COLOR, "red");
				highlightChanged = true;
				m.AddChild(highlightInfo);
			}
			Atom atom = canvasObject.GetRenderedAtom();
			if (atom != null)
			{
				if(!highlightChanged)
				{
					ArrayList atoms = highlightInfo.GetChildrenOfType(Atom.OTYPE);
					if (atoms != null)
					{
						// The loop only removes highlighted atoms, so highlighted bonds stay
						// marked when an atom is picked.
						for (int i = atoms.Count - 1; i >= 0; i--) 
						{
							Atom curAtom = (Atom)atoms[i];
							highlightInfo.RemoveChild(curAtom);
						}
					}
				}
				highlightInfo.AddChild(atom);
				
				FireEditEvent(atom,e);
				
				// The atom path redraws by re-adding the whole molecule, while the bond path below
				// only calls UpdateContents.
				mr.AddMolecule(m, true);
				result = true;
			}
			else
			{
				Bond Bond = canvasObject.GetRenderedBond();
				if (Bond != null)
				{
					if(!highlightChanged)
					{
						// Despite its name, the atoms list here holds the highlighted bonds.
						// Highlighted atoms remain untouched.
						ArrayList atoms = highlightInfo.GetChildrenOfType(Bond.OTYPE);
						if (atoms != null)
						{
							for (int i = atoms.Count - 1; i >= 0; i--) 
							{
								Bond curAtom = (Bond)atoms[i];
								highlightInfo.RemoveChild(curAtom);
							}
						}
					}
					highlightInfo.AddChild(Bond);

					FireEditEvent(Bond,e);
					
					mr.UpdateContents();

					result = true;
				}
			}
			// This is false when neither an atom nor a bond is under the pointer, even if a new
			// HighlightInfo was just added.
			return result;
		}
	}
}
