/*
 * Prints the editor's canvas as one image. MenuPopup shows or hides the menu item from a
 * preference and enables it only when tabs are open and at least one printer is installed.
 * ActionPerformed warns if the drawing extends past the document area, renders the canvas into the
 * shared image field, shows a print dialog, copies its page settings back to the editor and
 * prints. pd_PrintPage draws that stored image on the page and then disposes it, so the image must
 * be captured before Print is called.
 */
using System.Windows.Forms;

using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using System.Drawing.Printing;
using System.Drawing;
using CALSARIX.Draw.Interfaces;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Collections;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PrintCanvasAction : GenericEditorAction, IMenuPopupListener
    {
        /// <summary>
        /// Set from outside through the MenuItem property; MenuPopup reads it, so it must be
        /// assigned before the menu opens.
        /// </summary>
        private ToolStripMenuItem menuItem;
        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }
            set { menuItem = value; }
        }
        public EditorModule Editor { get; set; }
        private Form myAppForm;
        protected PrintDocument pd;
        /// <summary>
        /// Holds the canvas image between ActionPerformed, which creates it, and pd_PrintPage,
        /// which draws and disposes it.
        /// </summary>
        private Image image = null;


        public void MenuPopup(object sender, EventArgs e)
        {
            this.Editor = GenericEditor as EditorModule;
            // Three cases: the preference is on and tabs exist (show, enable if printers exist),
            // the preference is on and no tabs exist (disable, visibility unchanged), or the
            // preference is off (hide).
            if (Editor.HasTabs && Editor.prefs.ShowPrintCanvasMenu)
            {
                ICollection installedPrinters = PrinterSettings.InstalledPrinters;
                MenuItem.Visible = true;
                MenuItem.Enabled = (GenericEditor as EditorModule).HasTabs
                    && (installedPrinters != null) && (installedPrinters.Count > 0);
            }
            else if (!Editor.HasTabs && Editor.prefs.ShowPrintCanvasMenu)
            {
                menuItem.Enabled = false;
            }
            else
            {
                MenuItem.Visible = false;
            }
        }

        public PrintCanvasAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        { }

        protected PrintDocument CreatePrintDocument()
        {
            PrintDocument pd = new PrintDocument();
            pd.PrinterSettings = GenericEditor.PrinterSettings;
            pd.DefaultPageSettings = GenericEditor.PageSettings;
            pd.DocumentName = GenericEditor.Integrator.ApplicationName;
            // The page handler is attached only when the editor is an EditorModule, because
            // pd_PrintPage prints the image captured from an EditorModule.
            if (GenericEditor is EditorModule)
            {
                pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);
            }
            return pd;
        }

        /// <summary>
        /// gets called when the user makes a selection (by pressing a toolbar icon or the system menu)
        /// </summary>
        /// <param name="sender"> to be ignored </param>
        /// <param name="e"> to be ignored </param>
        public override void ActionPerformed(object sender, System.EventArgs e)
        {
            if (GenericEditor.DrawingPanel == null)
                return;

            Canvas canvas = GenericEditor.DrawingPanel.RendererCanvas;
            BoundingBox bounds = canvas.GetStructureBoundingBox();
            bool isContained = true;
            // Each edge of the structure's bounding box is checked against zero and against the
            // document width or height, converted from inches to object units.
            if (bounds.Top > canvas.DocumentHeight * (Canvas.OBJECTUNITSPERINCH) ||
                bounds.Bottom < 0 ||
                bounds.Left < 0 ||
                bounds.Right > canvas.DocumentWidth * (Canvas.OBJECTUNITSPERINCH))
            {
                isContained = false;
            }

            if (!isContained)
            {
                DialogResult result = MessageBox.Show(GenericEditor.Integrator as Form,
                    ResourceFormatter.GetString("PrintAction_WarningText"),
                    ResourceFormatter.GetString("PrintAction_WarningCaption"),
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                if ((result != DialogResult.OK))
                    return;
            }

            this.Editor = GenericEditor as EditorModule;
            // A null image means rendering failed, and the user gets an error box instead of the
            // print dialog.
            image = this.Editor.GetCanvasAsImage();
            if (image != null)
            {
                PrintDialog pDialog = new PrintDialog();
                pd = CreatePrintDocument();
                pDialog.Document = pd;
                pDialog.UseEXDialog = true;

                if (pDialog.ShowDialog() == DialogResult.OK)
                {
                    pDialog.PrinterSettings = GenericEditor.PrinterSettings;
                    try
                    {
                        // PrintDialog exposes no public PageSettings, so the non-public property
                        // is read through reflection; any failure is swallowed and the editor
                        // keeps its previous page settings.
                        PageSettings mPageSettings = (PageSettings)typeof(PrintDialog).GetProperty("PageSettings", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty).GetValue(pDialog, null);
                        GenericEditor.PageSettings = mPageSettings;
                    }
                    catch
                    {
                        /*No need to handle as application need not be affected because of this.*/
                    }
                    try
                    {
                        // The application form is disabled while printing to file and re-enabled
                        // in the finally block; a Win32Exception from Print is swallowed.
                        if (pDialog.PrintToFile &&
                            GenericEditor != null &&
                            GenericEditor.ApplicationForm != null)
                        {
                            myAppForm = GenericEditor.ApplicationForm;
                            myAppForm.Enabled = false;
                        }
                        pd.Print();
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                    }

                    finally
                    {
                        if (myAppForm != null)
                        {
                            myAppForm.Enabled = true;
                            // Cleared so a later print that is not to file does not re-enable the
                            // form again.
                            myAppForm = null;
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show(GenericEditor.Integrator as Form, "An error occured while generating the canvas image...\nPlease try again later.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void pd_PrintPage(object sender, PrintPageEventArgs e)
        {


            int x = e.MarginBounds.X;
            int y = e.MarginBounds.Y;
            int imageWidth = image.Width;
            int imageHeight = image.Height;
            // The image is centred at its own size only when its width is below the left margin
            // offset and its height below the top margin offset; otherwise it is scaled into the
            // margin rectangle.
            if ((imageWidth < x) && (imageHeight < y))
            {
                x = e.MarginBounds.Left + (e.MarginBounds.Width / 2) - (image.Width / 2);
                y = e.MarginBounds.Top + (e.MarginBounds.Height / 2) - (image.Height / 2);
                Rectangle destRect = new Rectangle(x, y, imageWidth, imageHeight);
                e.Graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
            }
            else
            {
                // Adjust the size of the image to fit on the page.
                Rectangle adjRect = e.MarginBounds;
                // Scaling keeps the aspect ratio: for a 2000x1000 image and a 650x900 margin area,
                // 2.0 exceeds 0.72, so the height becomes 0.5 * 650 = 325 and the image prints at
                // 650x325.
                if (((double)image.Width / image.Height) > ((double)adjRect.Width / adjRect.Height))
                {
                    adjRect.Height = (int)(((double)image.Height /
                                       image.Width) * adjRect.Width);
                }
                else
                {
                    adjRect.Width = (int)(((double)image.Width /
                                      image.Height) * adjRect.Height);
                }
                e.Graphics.DrawImage(image, adjRect);

            }
            // Dispose of the image.
            image.Dispose();
            // Cleared after disposal so the next print starts from a freshly captured image.
            image = null;
        }
    }
}
