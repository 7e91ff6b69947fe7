/*
 * Records one change to a node as a mode plus only the fields that mode needs, and replays it in
 * either direction through one switch. A flag chooses between old and new values. A sign negates
 * translation and rotation amounts, and resize uses reciprocal ratios. Fields the mode does not
 * use stay unset.
 */
using System;
using System.Collections;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Undo
{
	/// <summary>
	/// One recorded change to a node, as filled in by the undo managers' Fire methods; Undo
	/// reverses it on the node and Redo applies it again.
	/// </summary>
	public class DrawUndoableEdit : AbstractUndoableEdit
	{
		/// <summary>The kinds of change (the chemistry model's names; the editor's names are aliases of the same values).</summary>
		public enum Mode
		{
			NOT_SET, SET_PROPERTY, REMOVE_PROPERTY, ADD_CHILD, REMOVE_CHILD, ADD_CHILD_TYPE, REMOVE_CHILD_TYPE,
			REPLACE_CHILD, REMOVE_PARENT, TRANSLATION, RESIZE, FLIP, ROTATION, ROTATIONX, ROTATIONY,
			REMOVE_FROM_HASH, RESET_CACHE_BEGIN, RESET_CACHE_END,
			/// <summary>
			/// NOT_SET, also named Undoable, has no case in Apply, so such an edit does nothing
			/// when undone or redone.
			/// </summary>
			Undoable = NOT_SET, SetProperty = SET_PROPERTY, RemoveProperty = REMOVE_PROPERTY, AddChild = ADD_CHILD,
			RemoveChild = REMOVE_CHILD, AddChildOfType = ADD_CHILD_TYPE, RemoveChildOfType = REMOVE_CHILD_TYPE,
			ReplaceChild = REPLACE_CHILD, RemoveParent = REMOVE_PARENT, Translation = TRANSLATION, Resize = RESIZE,
			Flip = FLIP, Rotation = ROTATION, RotationX = ROTATIONX, RotationY = ROTATIONY,
			RemoveFromHash = REMOVE_FROM_HASH, BeginResetCache = RESET_CACHE_BEGIN, EndResetCache = RESET_CACHE_END
		}

		public Mode mode;
		public Node node;
		/// <summary>
		/// d1 to d3 are the translation offsets. For a resize, d1 and d2 are the origin and d3 and
		/// d4 the ratios. d1 is also the rotation angle, and d1 and d2 are the flip arguments.
		/// </summary>
		public double d1, d2, d3, d4;
		public Point3d point;
		public Node oldNode, newNode;
		public Object oldValue, newValue;
		public NodeProperty propName, type;
		public IDictionary hash;

		public DrawUndoableEdit(Mode mode, Node node)
		{
			this.mode = mode;
			this.node = node;
		}

		public override void Undo() { Apply(true); }

		public override void Redo() { Apply(false); }

		private void Apply(bool undo)
		{
			// Sign for additive amounts: undoing a translation by (5,0,0) translates by (-5,0,0),
			// and undoing a rotation by 0.3 rotates by -0.3.
			double s = undo ? -1.0 : 1.0;
			switch (mode)
			{
				case Mode.SET_PROPERTY:
					// A null old value marks a property that did not exist before, so undo removes
					// it rather than setting it to null.
					if (undo && oldValue == null) node.RemoveProperty(propName);
					else node.SetProperty(propName, undo ? oldValue : newValue);
					break;
				case Mode.REMOVE_PROPERTY:
					if (!undo) node.RemoveProperty(propName);
					else if (oldValue != null) node.SetProperty(propName, oldValue);
					break;
				case Mode.ADD_CHILD:
					if (undo) node.RemoveChild(newNode); else node.AddChild(newNode);
					break;
				case Mode.REMOVE_CHILD:
					if (undo) node.AddChild(oldNode); else node.RemoveChild(oldNode);
					break;
				case Mode.ADD_CHILD_TYPE:
					if (undo) node.RemoveChild(type, newNode); else node.AddChild(type, newNode);
					break;
				case Mode.REMOVE_CHILD_TYPE:
					if (!undo) node.RemoveChild(type, oldNode);
					else if (type == oldNode.TypeName) node.AddChild(oldNode);
					else node.AddChild(type, oldNode);
					break;
				case Mode.REPLACE_CHILD:
					if (undo) node.ReplaceChild(newNode, oldNode); else node.ReplaceChild(oldNode, newNode);
					break;
				case Mode.REMOVE_PARENT:
					if (undo) node.AddParent(oldNode); else node.RemoveParent(oldNode);
					break;
				case Mode.TRANSLATION:
					node.Translate(s * d1, s * d2, s * d3);
					break;
				case Mode.RESIZE:
					// Ratios multiply, so undo uses their reciprocals about the same origin: a
					// resize by 2 and 0.5 is undone by 0.5 and 2.
					if (undo) node.Resize(d1, d2, 1.0 / d3, 1.0 / d4); else node.Resize(d1, d2, d3, d4);
					break;
				case Mode.FLIP:
					// Undo and redo make the same call, so this reverses the change only when
					// flipping twice restores the node.
					node.Flip(d1, d2);
					break;
				case Mode.ROTATION:
					node.Rotate(point, s * d1);
					break;
				case Mode.ROTATIONX:
					node.RotateX(point, s * d1);
					break;
				case Mode.ROTATIONY:
					node.RotateY(point, s * d1);
					break;
				case Mode.REMOVE_FROM_HASH:
					// oldValue must be a Node here, and its type name is the key under which it is
					// added back to or removed from hash.
					if (undo) node.AddItemToHashtableVector(hash, ((Node)oldValue).TypeName, oldValue);
					else node.RemoveItemFromHashtableVector(hash, ((Node)oldValue).TypeName, oldValue);
					break;
				// Each marker resets the cache in one direction only: the begin marker on undo,
				// the end marker on redo. A block runs last-first on undo, so in both directions
				// the reset comes after the edits between the markers.
				case Mode.RESET_CACHE_BEGIN:
					if (undo) node.ResetCache();
					break;
				case Mode.RESET_CACHE_END:
					if (!undo) node.ResetCache();
					break;
			}
		}
	}
}
