/*
 * Redoes the last undone edit and then rebuilds the state that depends on the structure: ring and
 * aromaticity data, sgroup membership, stereo, atom ages, sequence order and canvas objects.
 * Sgroups that the redo brings back get their brackets repositioned. The action also listens to
 * the editor's undo-queue changes to keep its menu item or toolbar button enabled and its tooltip
 * current. A static flag on BracketTool is cleared for the length of the action.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Rendering.Chemistry;
using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
	/// <summary>
	/// redo the last undone action
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class RedoAction : EditorAction ,IMenuPopupListener
	{
		/// <summary>
		/// Created on first use and then kept for later redos.
		/// </summary>
		private SgroupRendererHelper helper;

		public RedoAction(GenericEditorModule editor, Widget w):base(editor,w)
		{
			// Subscribes only when the editor is an EditorModule; Dispose removes the same handler
			// under the same test.
			if(GenericEditor!=null && GenericEditor is EditorModule)
			{
				((EditorModule)GenericEditor).UndoQueueChange+=new EventHandler(RedoAction_StateChanged);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(GenericEditor!=null && GenericEditor is EditorModule)
				{
					((EditorModule)GenericEditor).UndoQueueChange-=new EventHandler(RedoAction_StateChanged);
				}
			}
			base.Dispose (disposing);
		}

		public override void Init(Component c)
		{
			base.Init(c);
		}

		// Invalid sgroups must not be removed while the redo runs
		public override void PerformAction(Object sender, EventArgs e)
		{
			BracketTool.RemoveInvalidSgroupsDuringRunBeforeAction = false;
			base.PerformAction(sender, e);
			BracketTool.RemoveInvalidSgroupsDuringRunBeforeAction = true;
		}
		
		public override void ActionPerformed(Object sender, EventArgs e)
		{
			DrawUndoManager2 manager = Editor.UndoManager;
			if (manager.CanRedo)
			{
				BracketTool brackettool = Editor.GetTool(typeof(BracketTool)) as BracketTool;
				if (brackettool != null)
					 brackettool.HideTheDialog();

				ArrayList sgroupsBeforeRedo;
				try{
					// The list is cloned before Redo, so the snapshot keeps the sgroups that
					// existed beforehand even if the molecule changes the list it returns.
					sgroupsBeforeRedo = Editor.Molecule.GetChildrenOfType(Sgroup.OTYPE);
					
					if (sgroupsBeforeRedo != null)
						sgroupsBeforeRedo = sgroupsBeforeRedo.Clone() as ArrayList;
					
					manager.Redo();

					ArrayList sgroupsAfterRedo = Editor.Molecule.GetChildrenOfType(Sgroup.OTYPE);

					// Brackets are placed only when the count grew, e.g. 2 sgroups before and 3
					// after. A redo that swaps sgroups without changing the count repositions
					// nothing.
					if (sgroupsBeforeRedo != null && sgroupsAfterRedo!=null && sgroupsBeforeRedo.Count < sgroupsAfterRedo.Count)
					{
						if (helper == null)
							helper = new SgroupRendererHelper(Editor);
						foreach (Sgroup sg in sgroupsAfterRedo)
						{
							// DAT sgroups are skipped. SUP sgroups are skipped too when the
							// sequence view is on and their fragment holds a sequence.
							if (!sgroupsBeforeRedo.Contains(sg) && !"DAT".Equals(sg.Type) && !("SUP".Equals(sg.Type) && Editor.Renderer.prefs.ShowSequenceView && sg.Fragment != null && sg.Fragment.HasSequence())) 
							{
								sg.ResetBracketCoordinate ();
								helper.UpdateBracketsPosition(sg, null, true);
							}
						}
					}
				}
				catch{}
	
				Editor.Molecule.FindRings();
				Editor.Molecule.MakeRingsAromatic();
				Fragment.AddSgroupToFragment(Editor.Molecule.GetChildrenOfType(Sgroup.OTYPE), Editor.Molecule);
				if(Editor.Molecule.StereoFlag!=null)
				{
					Editor.Molecule.StereoFlag.UpdateNeeded=false;
					Editor.Molecule.RebuildAndUpdateStereo(false);
				}
				if (Editor.Molecule.AtomCount > 0)
				{
					foreach (Atom atom in Editor.Molecule.Atoms)
					  atom.AgeUp();
				}
				ArrayList seqList = Editor.Molecule.GetChildrenOfType (Chemistry.Sequence.OTYPE);
				if (seqList != null)
				{
					foreach (Chemistry.Sequence seq in seqList)
					{
						seq.SortSequence ();
						seq.maxLabelUpdated = false;

					}
				}
				Editor.Renderer.UpdateContents(); // as UndoAction: the re-added nodes get their canvas objects
				Editor.Renderer.Refresh();
			}
		}

		/// <summary>
		/// A menu item is only enabled or disabled; a toolbar button also shows the name of the
		/// edit that would be redone.
		/// </summary>
		private void RedoAction_StateChanged(object sender, EventArgs e)
		{
			DrawUndoManager2 manager = Editor.UndoManager;
			bool canRedo = manager.CanRedo;
			if (Component is ToolStripMenuItem)
			{
				((ToolStripMenuItem)Component).Enabled = canRedo ;
			}
			if (Component is ToolStripButton)
			{
				((ToolStripButton)Component).Enabled = canRedo;
				((ToolStripButton)Component).ToolTipText = manager.RedoPresentationName;
			}
		}

		private ToolStripMenuItem _MenuItem;

		public ToolStripMenuItem MenuItem
		{
			get
			{
				return _MenuItem;
			}

			set
			{
				_MenuItem = value;
			}
		}
		/// <summary>
		/// MenuItem must have been assigned before the menu pops up.
		/// </summary>
		public void MenuPopup(object sender, EventArgs e)
		{
			MenuItem.Enabled = this.Editor.HasTabs && this.Editor.UndoManager.CanRedo;
		}
	}
}
