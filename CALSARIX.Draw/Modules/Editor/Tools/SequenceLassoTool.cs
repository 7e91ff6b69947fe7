using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;




namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// SequenceLassoTool
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SequenceLassoTool : EditorTool
	{
		protected internal TranslateObjectTool translateTool;
		protected internal EditorTool selectionTool;
		protected internal EditorTool currentTool;

		[CleanupHint(CleanupHint.Hint.SetNull)]
		internal CanvasObject canvasObjectUnderMouse;

		[CleanupHint(CleanupHint.Hint.SetNull)]
		internal ChemGraphicsObject objectUnderMouse;
		protected internal bool isDragged;
		internal static NodeProperty[] none = { };

		int xpressed;
		int ypressed;

		public override CALSARIX.Draw.Nodes.NodeProperty[] HandledObjectTypes
		{
			get
			{
				// In sequence chain edit mode the tool handles no object types, so it gets no
				// per-object events.
				if (this.Editor.IsSequenceChainEditMode)
					return none;
				else
				{
					return toolObjectTypes;
				}
			}
		}

		readonly static CALSARIX.Draw.Nodes.NodeProperty[] toolObjectTypes = {
																			Sgroup.OTYPE, Atom.OTYPE, Bond.OTYPE,
																			Fragment.OTYPE, MoleculeStereo.OTYPE,
																			FragmentStereo.OTYPE,FragmentGroup.OTYPE,
																			Sequence.OTYPE,SequenceUnit.OTYPE
																		};

		public SequenceLassoTool(GenericEditorModule editor, Widget w) : base(editor, w)
		{
			this.isDragged = false;
			this.Highlighting = true;
		}

		public override bool Init()
		{
			// The helper tools are built only on the first Init, so later Init calls keep the same
			// instances and their state.
			if (this.translateTool == null)
			{
				this.translateTool = new TranslateObjectTool(this.Editor, null);
				this.selectionTool = new LassoImplTool(this.Editor, null);
				this.currentTool = this.selectionTool;
			}

			return base.Init();
		}

		public override bool KeyDown(KeyEventArgs ev, Canvas canvas)
		{
			// The arrow-key move gets the key first; the base handler runs only if it declines.
			return this.Editor.MoveWithArrowKey(ev, canvas) || base.KeyDown(ev, canvas);
		}

		public override bool KeyDown(KeyEventArgs ev, CanvasObject canvasObj)
		{
			Canvas canvas = canvasObj.TheCanvas;
			if (canvas != null)
                return KeyDown(ev, canvas);
				
			return base.KeyDown(ev, canvasObj);
		}

		public override bool MousePressed(MouseEventArgs e, Canvas canvas)
		{
			// A left or middle press without Shift starts a new selection. A right press keeps the
			// selection so a context menu can act on it.
			if ((e.Button != MouseButtons.Right) && ((Control.ModifierKeys & Keys.Shift) == 0))
			{
				this.Editor.UnselectAll();
			}

			this.isDragged = true;
			this.canvasObjectUnderMouse = null;
			this.objectUnderMouse = null;
			this.xpressed = e.X;
			this.ypressed = e.Y;
			return this.currentTool.MousePressed(e, canvas);
		}

		public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
		{
			if (!canvasObject.Selected && ((Control.ModifierKeys & Keys.Shift) == 0))
				this.Editor.UnselectAll();

			// Resets the drag state and stores the press point before passing the press to the
			// current tool.
			this.objectUnderMouse = TranslateObjectTool.GetChemGraphicsObjectChild(canvasObject, false, false);

			// IF ctrl key down and object is NOT a fragment but selection is
			// fragment(s) we want to override so that only fragment are selected, not
			// the atoms or bonds
			if (!(this.objectUnderMouse is Fragment) && (Control.ModifierKeys & Keys.Control) != 0)
			{
				// With Ctrl held, an atom or bond inside a fragment or sequence stands in for its
				// parent, so the whole parent is selected and dragged.
				ChemObject fragSeqParent = LassoTool.GetFragmentSequenceParent(canvasObject);
				if (fragSeqParent != null)
				{
					this.objectUnderMouse = fragSeqParent;
				}
			}

			if (this.objectUnderMouse is Fragment || this.objectUnderMouse is FragmentGroup)
			{
				if (!canvasObject.Highlighted && !canvasObject.Selected && ((Control.ModifierKeys & Keys.Control) == 0))
				{
					// An unselected, unhighlighted fragment clicked without Ctrl is handled as a
					// press on empty canvas, which starts a lasso.
					return MousePressed(e, canvasObject.TheCanvas);
				}
			}

			// If mouse down on datasgroup text - exit immediately without changing
			// anything (don't want existing selection to be lost, and don't want to start a dataset drag)
			bool executedLasso = false;
			bool dataSGroupClicked = false;

			// A press on data Sgroup text skips the base press, so the existing selection is kept.
			if (this.objectUnderMouse is Sgroup && (this.objectUnderMouse as Sgroup).Type.Equals("DAT"))
			{
				dataSGroupClicked = true;
			}

			if (!dataSGroupClicked)
				executedLasso = base.MousePressed(e, canvasObject);

			this.isDragged = true;
			this.canvasObjectUnderMouse = canvasObject;

			// The lasso is the default tool; anything under the mouse except a plain unselected,
			// unhighlighted fragment without Ctrl switches to translate.
			this.currentTool = this.selectionTool;
			if (this.objectUnderMouse != null)
			{
				// If object underneath is not a fragment... we switch to translate
				if (!(this.objectUnderMouse is Fragment) || this.objectUnderMouse is FragmentGroup)
				{
					this.currentTool = this.translateTool;
				}
				// For fragments we let the lasso tool do the selection if ctrl is down. Otherwise its for drag...
				else if (
					(this.objectUnderMouse is Fragment || this.objectUnderMouse is FragmentGroup) &&
					((!canvasObject.Selected &&
					((Control.ModifierKeys & Keys.Control) != 0)) || (canvasObject.Selected || canvasObject.Highlighted)
					)
					)
				{
					this.currentTool = this.translateTool;
				}

				else if (this.objectUnderMouse is StereoFlag)
				{
					this.currentTool = this.translateTool;
				}
			}

			// With Ctrl held, the translate tool moves the fragment alone and does not look for
			// its group.
			this.translateTool.FindGroupForFragment = ((Control.ModifierKeys & Keys.Control) == 0);

			// with CTRL key down we want to select first in event of drag...
			if ((Control.ModifierKeys & Keys.Control) != 0)
			{
				// With Ctrl, the object is selected before any drag starts, so the drag moves the
				// new selection.
				executedLasso = this.SelectCurrentObject(this.objectUnderMouse, canvasObject.TheCanvas) || executedLasso;
			}
			return this.currentTool.MousePressed(e, canvasObject) || executedLasso;
		}

		// To be called on ctrl key with mouse down
		private bool SelectCurrentObject(ChemGraphicsObject objectUnderMouse, Canvas canvas)
		{
			bool selectionExecuted = false;
			if (objectUnderMouse != null)
			{
				if (!objectUnderMouse.Selected)
				{
					// only select the object directly when it has no parent fragment
					if (objectUnderMouse.GetParent(Fragment.OTYPE) as Fragment == null)
						this.Editor.SelectObject(objectUnderMouse);

					if (objectUnderMouse is Fragment)
					{
						this.UnselectFragsChild(canvas, ((Fragment)objectUnderMouse));
					}
					selectionExecuted = true;
				}
				else
				{
					// Shift with Ctrl on an already selected object removes it from the selection.
					if ((Control.ModifierKeys & Keys.Shift) != 0)
					{
						this.Editor.UnselectObject(objectUnderMouse);
						selectionExecuted = true;
					}
				}
			}

			return selectionExecuted;
		}

		public override bool MouseDragged(MouseEventArgs e, CanvasObject canvasObject)
		{
			// Right-button drags are ignored so they don't move objects or draw a lasso.
			if (e.Button == MouseButtons.Right)
			{
				return false;
			}

			if (this.objectUnderMouse is Fragment || this.objectUnderMouse is FragmentGroup
				|| this.objectUnderMouse is StereoFlag || this.objectUnderMouse is Sequence)
			{
                return this.currentTool.MouseDragged(e, canvasObject);
            }
            else
                return base.MouseDragged(e, canvasObject);

        }

		public override bool MouseDragged(MouseEventArgs e, Canvas canvas)
		{
			if (e.Button == MouseButtons.Right)
			{
				return false;
			}
            // Unlike the object overload, a null object under the mouse also goes to the current
            // tool, so the lasso can be drawn over empty canvas.
            if (this.objectUnderMouse == null || this.objectUnderMouse is Fragment || this.objectUnderMouse is FragmentGroup
                || this.objectUnderMouse is StereoFlag || this.objectUnderMouse is Sequence)
            {
                return this.currentTool.MouseDragged(e, canvas);
            }
            else
                return base.MouseDragged(e, canvas);

        }

		public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
		{
			bool result = this.currentTool.MouseReleased(e, canvas);

			// Resets to the lasso after each release so the next press starts from the default.
			this.currentTool = this.selectionTool;

			this.isDragged = false;
			this.Editor.EditorCursor = Cursors.Default;
			return result;
		}

		private void UnselectFragsChild(Canvas canvas, Fragment frag)
		{
			ArrayList childrenTypes = frag.ChildrenTypes;

			if (childrenTypes != null)
			{
				foreach (NodeProperty aCType in childrenTypes)
				{
					ArrayList children = frag.GetChildrenOfType(aCType);
					if (children != null)
					{
						foreach (Node aNode in children)
						{
							this.Editor.UnselectObject(aNode);

						}
					}
				}
			}
		}

		public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject)
		{
			Canvas canvas = canvasObject.TheCanvas;
			bool result = false;


			// A click without Ctrl that used the translate tool selects the object on release. An
			// atom or bond in an unselected fragment is skipped, so only non-atom, non-bond
			// children are selected.
			if ((this.objectUnderMouse != null) && (this.currentTool == this.translateTool) && ((Control.ModifierKeys & Keys.Control) == 0))
			{
				if (!this.objectUnderMouse.Selected)
				{
					Fragment frag = (Fragment)(objectUnderMouse.GetParent(Fragment.OTYPE));
					if (frag != null)
					{
						if (!frag.Selected && !(this.objectUnderMouse is Atom) && !(this.objectUnderMouse is Bond))
						{
							this.Editor.SelectObject(this.objectUnderMouse);
						}
					}
					else
					{
						this.Editor.SelectObject(this.objectUnderMouse);
						if (this.objectUnderMouse is Fragment)
						{
							UnselectFragsChild(canvas, (Fragment)this.objectUnderMouse);
						}
					}

					result = true;
				}
				else
				{
					// An already selected object was dragged, so the release is passed on to end
					// the translation.
					if (this.currentTool == this.translateTool && ((TranslateObjectTool)this.currentTool).IsDragging)
					{
						this.currentTool.MouseReleased(e, canvasObject);
					}
				}
			}
			else if (this.currentTool == this.translateTool)
			{
				result = this.currentTool.MouseReleased(e, canvasObject);
			}


			this.Highlighting = true;
			this.currentTool = this.selectionTool;
			this.isDragged = false;

			// Check if moving a dataset sgroup, if so need to update...
			if (this.Editor.Renderer.isDragging)
			{
				this.Editor.Renderer.isDragging = false;
				this.Editor.Molecule.MustPerceiveStereo = true;
			}

			// Don't default cursor until we are no longer hovering over an object
			if ((canvasObject != null) && !canvasObject.Selected)
			{
				if (canvas != null)
				{
					this.Editor.EditorCursor = Cursors.Default;
				}
			}

			return result;
		}



		/// <summary>
		/// 
		/// Highlights the object under the mouse. Sequences are not highlighted
		/// in sequence chain edit mode, and with the Ctrl key down a sequence unit
		/// is handled as its whole sequence.
		/// </summary>
		/// <param name="e"></param>
		/// <param name="canvasObject"></param>
		/// <returns></returns>
		public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
		{
			// we dont want to highlight sequences or sequence units at all..
			if (this.Editor.IsSequenceChainEditMode)
			{
				// In sequence chain edit mode nothing is highlighted, and the event is not
				// consumed.
				this.Highlighting = false;
				return false;
			}

			// If we are hovering over sequence units and grid- we want to highlight the object instead
			if ((canvasObject != null) && ((Control.ModifierKeys & Keys.Control) == 0))
			{
				// Without Ctrl, a pointer over the bare sequence grid (no rendered object, not
				// selected) takes the base highlight with this tool's highlighting turned off.
				if (canvasObject.GetRenderedOfType(typeof(Sequence)) is Sequence)
				{
					// only highlight if we are actually hovering over the Sequence/GRID and NOT over matches or typed atoms
					if (((canvasObject.RealRenderedObject == null) && (!canvasObject.Selected)))
					{
						this.Highlighting = false;
						return base.ObjectEntered(e, canvasObject);
					}
				}
			}

			SequenceUnit seqUnit = canvasObject.GetRenderedOfType(typeof(SequenceUnit)) as SequenceUnit;

			if (seqUnit != null && (Control.ModifierKeys & Keys.Control) != 0)
			{
				Sequence aseq = seqUnit.Sequence;
				if (aseq != null)
				{
					CanvasObject canvasObj = this.TheCanvas.GetFirstCanvasObjectForNode(aseq);
					if (canvasObj != null)
					{
						// With Ctrl, a sequence unit is replaced by the first canvas object of its
						// sequence, and the check runs again on that.
						return ObjectEntered(e, canvasObj);
					}
				}
			}

			if (!this.isDragged && canvasObject != null && canvasObject.Selected)
			{
				this.Editor.EditorCursor = Cursors.Hand;
			}

			if (canvasObject != null)
			{
				// If not currently dragging a group...
				if (!this.isDragged)
				{
					// Outside a drag, entering an object highlights the whole fragment.
					return this.HighlightFragmentOnObjectEntered(e, canvasObject);
				}
			}

			return base.ObjectEntered(e, canvasObject);
		}

		/// <summary>
		/// The parameter named canvas is the canvas object that was exited.
		/// </summary>
		public override bool ObjectExited(MouseEventArgs e, CanvasObject canvas)
		{
			if (!this.isDragged)
				this.Highlighting = true;

			bool result = base.ObjectExited(e, canvas);
			if ((!this.isDragged) && canvas.Selected)
			{
				this.Editor.EditorCursor = Cursors.Default;
			}

			// The fragment unhighlight always runs, even when the base exit already handled the
			// event.
			return (this.UnHighlightFragmentOnObjectExited(e, canvas) || result);
		}
	}
}
