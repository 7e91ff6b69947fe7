/*
 * A toolbar button that accepts a molecule by drag and drop and adds it to the user templates of
 * its TemplateSelectorTool. A drop arrives through DoDrop, which pulls the molecule from whichever
 * supported data format is present.
 */
namespace CALSARIX.Draw.Gui
{
	using Chemistry;
	using Editor;
	using Editor.Gui;
	using Interfaces;
	using Modules.Editor.Tools;
	using Utils;
	using System.ComponentModel;
	using System.Windows.Forms;
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TemplateSelectorButton : SandBarSingleButton, IDropTarget, IToolKeeper
	{
        public TemplateSelectorButton() : base()
		{
		}
				
		private void TemplateSelectorButton_DragDrop(object sender, DragEventArgs e)
		{
			DoDrop(e);
		}

		public virtual void Leave()
		{
		}
		
		/// <param name="drgevent">The DragEventArgs describing the event.</param>
		public virtual void Enter(DragEventArgs drgevent)
		{
		}

		/// <summary>
		/// Adds the dropped structure to the tool's user templates.
		/// </summary>
		/// <param name="drgevent">The DragEventArgs describing the event.</param>
        public virtual void DoDrop(DragEventArgs drgevent)
		{
			Molecule mol = null;

			// Formats are tried in order: a Molecule object, then a PathListViewItem, then dropped
			// files.
			if (drgevent.Data.GetDataPresent(typeof(Molecule)))
				mol = drgevent.Data.GetData(typeof(Molecule)) as Molecule;
			else if (drgevent.Data.GetDataPresent(typeof(PathListViewItem)))
				mol = (((PathListViewItem)drgevent.Data.GetData(typeof(PathListViewItem))).Tag as System.Collections.ArrayList)[1] as Molecule;
			else if (drgevent.Data.GetDataPresent(DataFormats.FileDrop))
			{
				string[] files = (drgevent.Data.GetData(DataFormats.FileDrop) as string[]);
				// Of several dropped files only the first is read, and only if
				// DrawUtil.IsStructureFile accepts it.
				if (files.Length != 0)
				{
					string fileName = files[0];
					if (DrawUtil.IsStructureFile(fileName))
						mol = MoleculeButton.ReadStructureFile(fileName);
				}
			}

            // When the tool rejects the template, the drop effect is set to None so the source
            // does not treat the drop as done.
            if ((mol != null) && !(GenericTool as TemplateSelectorTool).AddUserTemplate(mol, null, true))
				drgevent.Effect = DragDropEffects.None;
		}

		public virtual bool Changed() 
		{
			return false;
		}
	}
}
