/*
 * Lets the user pick an atom that is the attachment atom of its attachment-point group. Hovering
 * highlights such an atom only if the group has at most one atom or its leaving atom sits in a
 * leaving group. A press clears the selection, and a release on a qualifying atom selects it and
 * fires an edit event.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Modules.Editor.Tools;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class AttachmentAtomTool : AttachmentPointTool
	{
		public static NodeProperty[] selectAtom = new NodeProperty[]{Atom.OTYPE};
		private Sgroup _residue;

		private void InitBlock() 
		{
			// The constructor runs this, so HandledObjectTypes reports only atoms.
			toolObjectTypes = selectAtom;
		}

		public override bool ObjectEntered(MouseEventArgs e, CanvasObject o)
		{
			Atom hitAtom = o.GetRenderedAtom();
			Highlighting = false;
			if (null != hitAtom)
			{
				AttachmentPointSgroup ap = hitAtom.GetParent (AttachmentPointSgroup.OTYPE) as AttachmentPointSgroup;
				if (null != ap && ap.AttachmentAtom == hitAtom)
				{
					// Short-circuit evaluation means LeavingAtom is only read when the group has
					// two or more atoms.
					if (ap.AtomCount <= 1 || null != ap.LeavingAtom.GetLeavingSgroupParent ())
					{
						Highlighting = true;
					}
				}
			}
			// The base call runs whether or not highlighting was turned on.
			return base.ObjectEntered (e, o);
		}

		public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
		{
			MoleculeRenderer renderer = (MoleculeRenderer)canvasObject.TheCanvas;
			renderer.UnselectAll();

			return true;
		}

		public override bool MouseReleased (MouseEventArgs e, CanvasObject canvasObject)
		{
			bool ret = false;

			MoleculeRenderer renderer = (MoleculeRenderer)canvasObject.TheCanvas;
			Molecule m = renderer.Molecule;

			Atom hitAtom = canvasObject.GetRenderedAtom();
			if (null != hitAtom)
			{
				AttachmentPointSgroup ap = hitAtom.GetParent (AttachmentPointSgroup.OTYPE) as AttachmentPointSgroup;
				if (null != ap && ap.AttachmentAtom == hitAtom)
				{
					// This is the same test as in ObjectEntered, so only atoms that were
					// highlighted can be picked.
					if (ap.AtomCount <= 1 || null != ap.LeavingAtom.GetLeavingSgroupParent ())
					{
						ArrayList selection = new ArrayList ();
						selection.Add (canvasObject);
						renderer.Select (selection);

						FireEditEvent (hitAtom, e);
						ret = true;
					}
				}
			}
			// If the release does not land on a qualifying atom, this returns false and the
			// selection stays empty after the press.
			return ret;
		}

		public Sgroup Residue
		{
			get {return _residue;}
			set {_residue = value;}
		}

		public override NodeProperty[] HandledObjectTypes
		{
			get {return toolObjectTypes;}
		}


		public AttachmentAtomTool(GenericEditorModule editor, Widget w) : base(editor, w)
		{
			InitBlock();
		}
	}
}
