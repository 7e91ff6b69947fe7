/*
 * Shows a print preview with the same page output as PrintAction, built by CreatePrintDocument but
 * with a print controller that turns one start-of-print failure into a cancelled job. Unlike
 * printing, no bounding-box warning or print dialog comes first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.HeadlessRenderer;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Actions
{ 
	[EditorBrowsable( EditorBrowsableState.Never )]
	public class PrintPreviewAction :	PrintAction
	{ 
		#region Constructors 
		public PrintPreviewAction( GenericEditorModule editor, Widget w )
			: base(editor, w) {}

		#endregion //Constructors 


		#region	Public Methods 
		#endregion //Methods 

		#region Standard Action Member Functions 

		/// <summary>
		/// The preview window takes the application window's icon when one is available.
		/// </summary>
		public override void ActionPerformed(Object sender, EventArgs e)
		{
			PrintPreviewDialog ppd = new PrintPreviewDialog();
			if (GenericEditor != null && GenericEditor.ApplicationForm != null)
				ppd.Icon		= GenericEditor.ApplicationForm.Icon;

			PrintDocument tpd = CreatePrintDocument();
			tpd.PrintController = new MyStandardPrintController();

			ppd.Document	= tpd;
			ppd.ShowDialog();
		}
		#endregion //Standard Action Member Functions 
	}

	internal class MyStandardPrintController : StandardPrintController
	{
		public override void OnStartPrint(PrintDocument document, System.Drawing.Printing.PrintEventArgs e)
		{
			try
			{
				base.OnStartPrint(document, e); 
			}
			catch (Win32Exception win32Ex)
			{
				// Native error code 122 from starting the job cancels it instead of failing; every
				// other exception is rethrown.
				if (win32Ex.NativeErrorCode == 122)
					e.Cancel	=	true;
				else
					throw win32Ex;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

	}
}
