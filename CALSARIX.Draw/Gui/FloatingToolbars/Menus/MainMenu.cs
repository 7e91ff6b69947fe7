/*
 * Builds a top-docked menu bar with File, Edit, Options, Object, Chemistry and Window headings;
 * only File has entries, and its Exit entry ends the application.
 */
using System;
using System.Windows.Forms;

namespace CALSARIX.Draw.Gui.FloatingToolbars.Menus
{
	///<summary>
    /// the main menu.
	///</summary>
	class MainMenu : MenuStrip
	{
		/// <summary>
		///  list menu items
		/// </summary>
		public MainMenu()
		{
			InitializeComponent();
		}


        ///<summary>
        ///build the menu
        ///</summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Dock = DockStyle.Top;
            
			ToolStripMenuItem File = new ToolStripMenuItem("&File");
			Items.Add(File);

			File.DropDownItems.Add("New");
			ToolStripMenuItem Exit = ((ToolStripMenuItem) File.DropDownItems.Add("&Exit"));
			Exit.Click += new EventHandler (fileexititem_Click);
            
			ToolStripMenuItem Edit = new ToolStripMenuItem("&Edit");
			Items.Add(Edit);

			ToolStripMenuItem Options = new ToolStripMenuItem("&Options");
			Items.Add(Options);

			ToolStripMenuItem Object = new ToolStripMenuItem("&Object");
			Items.Add(Object);

			ToolStripMenuItem Chemistry = new ToolStripMenuItem("&Chemistry");
			Items.Add(Chemistry);

			ToolStripMenuItem Window = new ToolStripMenuItem("&Window");
			Items.Add(Window);

			this.ResumeLayout(false);
		}
		private void fileexititem_Click(object sender, EventArgs e)
		{
			Application.Exit();
		}
	}
}
