/*
 * Prints the current editor document. ActionPerformed first warns when the structure's bounding
 * box reaches past the document size, then shows the print dialog over a PrintDocument from
 * CreatePrintDocument, copies the dialog's page settings back to the editor and prints. For an
 * EditorModule each page is drawn by pd_PrintPage through a headless renderer; other editors draw
 * their pages through their own DoPrint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Reflection; 
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.HeadlessRenderer;

namespace CALSARIX.Draw.Modules.Editor.Actions
{ 
	[EditorBrowsable( EditorBrowsableState.Never )]
	public class PrintAction :	GenericEditorAction, IMenuPopupListener
	{ 
		#region Constructors 
		public PrintAction( GenericEditorModule editor, Widget w )	: base( editor, w )	{ }
		#endregion //Constructors 

		#region constants
		#endregion constants. 

		#region	Properties 
		/// 
		/// The MenuItem property lets programs get or set the MenuItem associated with 
		/// this button.
		///
		
		public ToolStripMenuItem MenuItem 
		{
			set { menuItem = value; }
			get { return menuItem; }
		}

		public void MenuPopup(Object sender, EventArgs e)
		{
			// Enabled only when the editor has tabs and at least one printer is installed.
			System.Drawing.Printing.PrinterSettings.StringCollection strCol = 
				PrinterSettings.InstalledPrinters;
			MenuItem.Enabled = (this.GenericEditor as EditorModule).HasTabs && 
					(strCol != null && strCol.Count>0);
		}

		#endregion //	Properties 

		#region	Protected and Private Properties 
		private	ToolStripMenuItem	menuItem;
		#endregion //  Protected and Private Properties 
		#region	PublicMethods 
		#endregion //Methods 

		#region Standard Action Member Functions 
		/// <summary>
		/// Application window disabled during a print-to-file job; set back to null in finally.
		/// </summary>
		Form	myAppForm;

		/// <summary>
		/// Shared by printing and preview: printer and page settings come from the editor, and the
		/// page handler depends on the editor type.
		/// </summary>
		protected PrintDocument CreatePrintDocument()
		{
			PrintDocument tpd = new PrintDocument();
			tpd.PrinterSettings = GenericEditor.PrinterSettings;
			tpd.DefaultPageSettings = GenericEditor.PageSettings;
			tpd.DocumentName = this.GenericEditor.Integrator.ApplicationName;
			if (GenericEditor is EditorModule)
				tpd.PrintPage += new PrintPageEventHandler(this.pd_PrintPage);
			else
				tpd.PrintPage += new PrintPageEventHandler(this.GenericEditor.DoPrint);
			return tpd;
		}

		/// <summary>
		/// Created on the first page printed and reused for later pages and later jobs of this
		/// action.
		/// </summary>
		HeadlessRenderer.HeadlessRenderer hlr;
		protected PrintDocument pd;
		public override void ActionPerformed( object sender, EventArgs e )
		{
			if (GenericEditor.DrawingPanel == null)
				return;
			//check if there's any issue with printing coordinates and printer page setup before printing

			Canvas rendererCanvas	= GenericEditor.DrawingPanel.RendererCanvas;

			// The box is in canvas object units, so the document size in inches is multiplied by
			// Canvas.OBJECTUNITSPERINCH before comparing. An edge outside the page area only
			// triggers a warning, and OK still prints.
			BoundingBox box			= rendererCanvas.GetStructureBoundingBox();

			bool proceed			= true;
			if (box.Top > rendererCanvas.DocumentHeight * Canvas.OBJECTUNITSPERINCH ||
				box.Bottom < 0 || box.Left < 0 ||
				box.Right > rendererCanvas.DocumentWidth * Canvas.OBJECTUNITSPERINCH)
			{
				proceed			=  false; 
			}

			if(! proceed && MessageBox.Show(GenericEditor.Integrator as System.Windows.Forms.Form, 
												ResourceFormatter.GetString("PrintAction_WarningText"),
												ResourceFormatter.GetString("PrintAction_WarningCaption"),
												MessageBoxButtons.OKCancel,MessageBoxIcon.Warning) != DialogResult.OK)
				return; 

			PrintDialog printDialog = new PrintDialog();
			pd = CreatePrintDocument();
			printDialog.Document = pd;
			printDialog.UseEXDialog = true; 
			if (printDialog.ShowDialog() == DialogResult.OK)
			{
				printDialog.PrinterSettings = GenericEditor.PrinterSettings;
				try
				{
					// PrintDialog keeps its page settings in a non-public property, read here
					// through reflection. If the read fails, the editor keeps its previous page
					// settings.
					PageSettings ps	=	(PageSettings)typeof(PrintDialog).GetProperty("PageSettings", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty).GetValue(printDialog, null);
					GenericEditor.PageSettings	=	ps;
				}
				catch{}

				try
				{
					// When printing to a file, the main window is disabled for the duration;
					// finally re-enables it whether Print succeeds, throws, or the catch returns.
					if (printDialog.PrintToFile)
						if (GenericEditor != null && GenericEditor.ApplicationForm != null)
						{
							myAppForm	=	GenericEditor.ApplicationForm;
							myAppForm.Enabled	=	false;
						}
					pd.Print();
				}
				catch(Win32Exception)
				{
					// A Win32Exception ends the action without a message; other exceptions
					// propagate after finally has run.
					return; 	
				}
				finally
				{
					if (myAppForm != null)
					{
						myAppForm.Enabled	=	true;
						myAppForm			=	null;
					}
				}
			}
		}
		#endregion //Standard Action Member Functions 
		private void pd_PrintPage(Object sender, PrintPageEventArgs e) 
		{	
			if (hlr == null)
				hlr = new HeadlessRenderer.HeadlessRenderer();
			EditorModule ed = (EditorModule)this.GenericEditor;
			MoleculeRenderer rend = ed.Renderer;
			// Cached canvas data is refreshed first so the page reflects the current drawing.
			ed.DrawingPanel.RendererCanvas.UpdateCachedData_All();
			bool isPreview = (sender as PrintDocument).PrintController.IsPreview;
			// Scales page units by 1.05 before the renderer fits and draws the molecule.
			e.Graphics.PageScale = 1.05f;
			MoleculeRenderer.ScaleAndPrint(hlr, e, rend, isPreview);
		}
	}
}
