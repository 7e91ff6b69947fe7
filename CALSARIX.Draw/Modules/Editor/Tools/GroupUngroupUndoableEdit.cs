using System;
using System.Collections;
using System.Collections.Generic;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Undo;

namespace CALSARIX.Draw.Modules.Editor.Tools {
	/// <summary> Undoable edit that groups the selected objects into a fragment group,
	/// or ungroups them again.
	/// </summary>
	public class GroupUngroupUndoableEdit : AbstractUndoableEdit {
		/// <summary>
		/// GROUP means Undo ungroups and Redo groups; UNGROUP reverses both.
		/// </summary>
		public enum TYPE { GROUP, UNGROUP };
		TYPE _type;
		private ArrayList _objects; // objects in group
		public FragmentGroup _fg;
		public EditorModule _parent;
		/// <summary> Creates a group or ungroup edit of the given type.</summary>
		public GroupUngroupUndoableEdit(TYPE t)
		{
			_type = t;
			if (_type == TYPE.GROUP)
				PresentationName = "Group";
			else
				PresentationName = "Ungroup";
		}

		/// <summary> Get the redo presentationName (ie. the menu item) to display.</summary>
		public override string RedoPresentationName {
			get { return base.RedoPresentationName + " " + PresentationName; }
		}

		/// <summary> Get the undo presentationName (ie. the menu item) to display.</summary>
		public override string UndoPresentationName {
			get { return base.UndoPresentationName + " " + PresentationName; }
		}

		/// <summary> Undoes a group or ungroup operation.</summary>
		public override void Undo() {
			if (_type == TYPE.GROUP)
				Ungroup();
			else 
				Group();
		    _parent.Renderer.Reset();
		    _parent.Renderer.Refresh();
		}

		/// <summary>
		/// Rebuilds a fresh FragmentGroup from _objects, so AddChildrenlist or Ungroup must have
		/// filled _objects first.
		/// </summary>
		void Group()
		{
			_fg = new FragmentGroup();
			_parent.Molecule.AddChild(_fg);

			foreach (Object o in _objects)
			{
				Node n = (Node) o;
				// Climbs to the outermost enclosing group so the whole nested group joins the new
				// group, aging each level on the way up.
				while (n.GetParent(FragmentGroup.OTYPE) != null)
				{
					n.AgeUp();
					n = n.GetParent(FragmentGroup.OTYPE);
				}

				n.AgeUp();

				bool addToGroup = true;
				if (n is GraphicsSkText)
				{
					GraphicsSkText skText = n as GraphicsSkText;
                    // An empty text object is left out of the group; this assumes the renderer
                    // holds at least one canvas object for the node.
                    CanvasGraphicsSkText canvasSkText = (CanvasGraphicsSkText)_parent.Renderer.GetCanvasObjectsForNode(skText)[0];
					addToGroup = canvasSkText.rich_edit.GetTextLength() > 0;
				}

				if (addToGroup)
				{
					// Climbing can land on _fg itself when several objects share a parent, so a
					// group never becomes its own child.
					if (_fg != n)
						_fg.AddChild(n);

					Node rgroup = n.GetParent(Rgroup.OTYPE);
					// When the grouped node sits inside an Rgroup, the new group goes into that
					// Rgroup too, added only once.
					if (rgroup != null && !rgroup.HasChild(_fg))
						rgroup.AddChild(_fg);
				}
			}

			//find zmax
			int zMax = int.MinValue;
			foreach (ChemGraphicsObject cgo in _parent.Molecule)
				zMax = Math.Max(zMax, cgo.ZLayer);

			//sort children
			var sorted = new List<ChemGraphicsObject>();
			//put children into a list and sort the list
			foreach (ChemGraphicsObject cgo in _fg)
				sorted.Add(cgo);
			// Ordering by old ZLayer keeps the members' stacking order while moving them all above
			// every other object.
			sorted.Sort((o1, o2) => (o1.ZLayer - o2.ZLayer));
			//update z layer
			foreach (ChemGraphicsObject cgo in sorted)
				cgo.ZLayer = zMax++;
			//update group zlayer
			_fg.ZLayer = zMax;
		}


		/// <summary>
		/// Stores a leaf node, not a group, so a later Group can climb back up from it to whatever
		/// group holds it.
		/// </summary>
		private void addChild(Node n)
		{
			Node n1 = n;

			// look for skeleton nodes
			while (n1 is FragmentGroup)
				n1 = n1.GetAnyChild();

			_objects.Add(n1);
		}

		void Ungroup() {
			// Captures the members before the group is torn down so Redo of a group, or Undo of an
			// ungroup, can rebuild it.
			_objects = new ArrayList();

			foreach (Node n in _fg)
			    addChild(n);
		    
            // Children are detached before the group leaves its parents and is destroyed, so the
            // members stay in the molecule.
            _fg.RemoveAllChildren();
		    _fg.RemoveFromParents();
		    _fg.Destroy();
		}

		/// <summary> Redo a group or ungroup operation.</summary>
		public override void Redo()
		{
			if (_type == TYPE.GROUP)
				Group();
			else
				Ungroup();
		}

		/// <summary>
		/// Must be called before the first Redo or Undo, because Group and Ungroup read and write
		/// _objects.
		/// </summary>
		public void AddChildrenlist(ArrayList arrayList) {
			_objects = new ArrayList();
			foreach (Node n in arrayList) 
				addChild(n);
		}
	} // end of class GroupUngroupUndoableEdit
} // end of namespace CALSARIX.Draw.Modules.Editor.Tools
