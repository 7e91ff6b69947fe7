/*
 * Builds a context menu with the items Left, Right and Center, in that order, each registered
 * through AddOwnerItem so that all share one click handler.
 */
namespace CALSARIX.Draw.Gui
{
	using System;
	using System.Windows.Forms;
	
	[System.ComponentModel.ToolboxItem(false)]
	public class TextAlignmentMenu : ContextMenuStrip
	{
		public TextAlignmentMenu() : base()
		{
			DrawMenuItem menuItemLeft = new DrawMenuItem("Left");
			DrawMenuItem menuItemRight = new DrawMenuItem("Right");
			DrawMenuItem menuItemCenter = new DrawMenuItem("Center");
			
			AddOwnerItem(menuItemLeft);
			AddOwnerItem(menuItemRight);
			AddOwnerItem(menuItemCenter);
		}
		
		/// <summary>
		/// Adds the item to the menu and subscribes it to the shared click handler.
		/// </summary>
		protected void AddOwnerItem(ToolStripMenuItem item)
		{
			item.Click += new EventHandler(menuItem_Click);
			this.Items.Add(item);
		}
		
		private void menuItem_Click(object sender, EventArgs e)
		{
		}
	}
}
