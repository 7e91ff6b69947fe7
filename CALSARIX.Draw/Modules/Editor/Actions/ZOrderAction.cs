/*
 * Brings selected graphics to the front of the drawing order or sends them to the back by
 * rewriting their ZLayer values. The direction comes from the widget's "mode" attribute or from a
 * Mode passed as sender. Before moving the selection, every child of the molecule is renumbered
 * into a contiguous block of layers. The menu entry is enabled only when a selected graphic
 * overlaps an unselected one on the canvas.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Undo;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ZOrderAction : EditorAction, IMenuPopupListener
	{
		private Mode mode;
		private ToolStripMenuItem menuItem;

		public ZOrderAction(GenericEditorModule editor, Widget w) : base(editor,w)
		{
			if (w != null)
			{
				String modeString = w.GetAttributeValue("mode");
				// Parsed case-insensitively. Without a widget, the mode keeps its default, Empty.
				mode=(Mode) Enum.Parse(typeof(Mode),modeString,true);
			}
		}

		public ToolStripMenuItem MenuItem
		{
			get
			{
				return menuItem;
			}

			set
			{
				menuItem = value;
			}
		}

		/// <summary>
		/// Returns true as soon as the bounding box of a selected graphics object's first canvas
		/// object intersects that of an unselected graphics object in the molecule.
		/// </summary>
		public bool IsEnabledActions ()
		{
			foreach (Node node in Editor.Selection)
			{
				if (node is GraphicsObject)
				{
					CanvasObject canvasobject = this.Editor.Renderer.GetFirstCanvasObjectForNode (node);
					
					if (canvasobject != null)
					{
						
						foreach (Node child in (Node)(Editor.Molecule))
						{
							if (child is GraphicsObject && !Editor.Selection.Contains (child))
							{
								CanvasObject canvasobj = this.Editor.Renderer.GetFirstCanvasObjectForNode (child);
								if (canvasobj != null  && canvasobject.BBox.Intersects (canvasobj.BBox))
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

		public void MenuPopup(object sender, EventArgs e)
		{
			//The ZOrderFront and ZOrderBack enables, if atleast two graphic object overlap
			menuItem.Enabled =  this.Editor.HasTabs ? IsEnabledActions (): false;
		}

		public enum Mode
		{
			Empty,
			ToFront,
			ToBack
		}

		public override void ActionPerformed (object sender, EventArgs action)
		{
			ArrayList selection = Editor.Selection;
			
			ArrayList childrenTypes = (Editor.Data as Molecule).ChildrenTypes;
			
			ArrayList atoms = new ArrayList ();
			
			//make sure all the ZLayers are unique by
			// sorting the cachedChildren
			foreach (ChemGraphicsObject cgo in Editor.Data as Molecule)
			  atoms.Add (cgo);
			
			// Sorting by the current ZLayer keeps the relative order. Children with equal layers
			// may come out in either order.
			atoms.Sort (new GOComparer ());
			
			// With 3 children this gives -1004, -1003 and -1002, all below maxZ.
			for (int i = 0; i < atoms.Count; i++)
			  (atoms [i] as ChemGraphicsObject).ZLayer = i-atoms.Count-1000;
			
			int minZ = -atoms.Count - 1000;
			int maxZ = -1000;
			
			ChemGraphicsObject.g_highter_layer = -999;
			
			Mode m = mode;

			// a Mode passed as sender overrides the configured mode
			if (sender is Mode)
			  m = (Mode) sender;

			ArrayList sel = new ArrayList ();

			foreach (Node node in selection)
			{
				if (node is GraphicsObject || node is GraphicsSkText || node is FragmentGroup)
				  sel.Add (node);
			} 
			
				sel.Sort (new GOComparer ());
			
			Editor.BeginUndoBlock (m.ToString ());
			
			if (m == Mode.ToFront)
			{
				// Selected items are stacked from -1000 upward, above every renumbered child, and
				// they keep their previous relative order.
				for (int i = 0; i < sel.Count; ++i)
				  (sel [i] as ChemGraphicsObject).ZLayer = maxZ + i;
			}
			else if (m == Mode.ToBack)
			{
				// With minZ -1003 and 2 selected items this assigns -1006 and -1005, below every
				// renumbered child.
				for (int i = 0; i < sel.Count; ++i)
				  (sel [i] as ChemGraphicsObject).ZLayer = minZ - 1 - sel.Count + i;
			}

			Editor.EndUndoBlock ();
			Editor.Renderer.Refresh ();
		}

		class GOComparer : IComparer
		{
			public int Compare (Object o1, object o2)
			{
				// Ascending by ZLayer, so lower layers sort first.
				return (o1 as ChemGraphicsObject).ZLayer - (o2 as ChemGraphicsObject).ZLayer;
			}
		}
	}

}
