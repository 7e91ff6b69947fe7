using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.ClipboardAccess;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering
{
    /// <summary>
    /// A version of CanvasObject used to position metafiles.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CanvasMetafile : CanvasObject
    {
        private SketchMetafile skmetafile;

        /// <summary>
        /// Constructor for a CanvasMetafile based on a SketchMetafile.
        /// </summary>
        /// <param name="mf">SketchMetafile containing an Enhanced Metafile.</param>
        public CanvasMetafile(SketchMetafile mf)
        {
            skmetafile = mf;
            // A metafile is positioned by exactly two corner points, copied from its Coords.
            Points = new Point3d[2];
            Points[0] = new Point3d(mf.Coords[0]);
            Points[1] = new Point3d(mf.Coords[1]);
        }

        /// <summary>
        /// Constructor for a CanvasMetafile, without a SketchMetafile -- useful for derived classes.
        /// </summary>
        public CanvasMetafile()
        {
        }

        /// <summary>
        /// The matrix helper is used to position Graphics properly during printing and saving of our images.
        /// This function checks if the matrix helper is initialized and initializes if needed. If the zoom scale
        /// changes, the matrix helper is notified.
        /// </summary>
        /// <param name="g">The graphics object</param>
        /// <returns>True if we had to initialize our matrix helper.</returns>
        protected bool PreparePaintObject(Graphics g)
        {
            bool MatrixHelperInitialized = false;

            if (TheCanvas.MatrixHelper == null)
            {
                BoundingBox bbox = new BoundingBox();
                // With no canvas objects, no helper is created and false is returned.
                if (TheCanvas.CanvasObjects != null && TheCanvas.CanvasObjects.Count > 0)
                {
                    foreach (CanvasObject co in TheCanvas.CanvasObjects)
                    { bbox.IncorporateBoundingBox(co.BBox); }

                    // Device pixels per object unit on each axis. The smaller value is used so the
                    // drawing fits both axes. For example, at 600 DPI with 72 units per inch this
                    // gives 8.33.
                    float radiusx = g.DpiX / SkcWriter.OBJECT_UNITS_PER_INCH;
                    float radiusy = g.DpiY / SkcWriter.OBJECT_UNITS_PER_INCH;
                    float radius = (radiusy < radiusx) ? radiusy : radiusx;

                    // Shifts the combined bounding box so that its left and bottom edges land at
                    // the device origin.
                    float dx = (float)(-bbox.Left * radius);
                    float dy = (float)(-bbox.Bottom * radius);

                    Panel panel = new Panel();
                    // Reading Handle forces the panel's window handle to be created before the
                    // helper is built around it.
                    IntPtr ptr = panel.Handle;
                    panel.Width = (int)bbox.Width;
                    panel.Height = (int)bbox.Height;

                    TheCanvas.MatrixHelper = new CanvasMatrixHelper(panel);
                    TheCanvas.MatrixHelper.ObjectToControl.Scale(SkcWriter.OBJECT_UNITS_PER_INCH / g.DpiX, SkcWriter.OBJECT_UNITS_PER_INCH / g.DpiY);
                    TheCanvas.MatrixHelper.ObjectToControl.Translate(dx, dy);
                    TheCanvas.MatrixHelper.ObjectToControl.Scale(radius, radius);
                    g.Transform = TheCanvas.MatrixHelper.ObjectToControl;
                    MatrixHelperInitialized = true;
                }
            }

            else
            {
                // An existing helper is reused, which happens during normal screen painting. Only
                // the control scale is updated when the DPI changes; the transform comparison
                // below is skipped on that call.
                if (TheCanvas.MatrixHelper.ControlScale !=
                        (2 * SkcWriter.OBJECT_UNITS_PER_INCH / (g.DpiX + g.DpiY)))
                {
                    TheCanvas.MatrixHelper.ControlScale = 2 * SkcWriter.OBJECT_UNITS_PER_INCH / (g.DpiX + g.DpiY);
                }

                else if (TheCanvas.MatrixHelper.ObjectToControl.Elements[0] != g.Transform.Elements[0] ||
                    TheCanvas.MatrixHelper.ObjectToControl.Elements[3] != g.Transform.Elements[3] ||
                    TheCanvas.MatrixHelper.ObjectToControl.OffsetX != g.Transform.OffsetX ||
                    TheCanvas.MatrixHelper.ObjectToControl.OffsetY != g.Transform.OffsetY)
                {
                    TheCanvas.MatrixHelper.ObjectToControl.Reset();
                    TheCanvas.MatrixHelper.ObjectToControl.
                        Translate(g.Transform.OffsetX, g.Transform.OffsetY);
                    TheCanvas.MatrixHelper.ObjectToControl.
                        Scale(g.Transform.Elements[0], g.Transform.Elements[3]);
                }
            }

            return (MatrixHelperInitialized);
        }

        /// <summary>
        /// Displays the metafile.
        /// </summary>
        /// <param name="g">Given Graphics object, on which the metafile is displayed.</param>
        /// <param name="shadowColor">Shadow color for the overdraw effect.</param>
		public override void PaintObject(Graphics g, Color shadowColor)
        {
            if (skmetafile != null)
            {
                // Must run before the screenx/screeny calls below, since those conversions depend
                // on the canvas matrix helper.
                bool matrixHelperInitialized = PreparePaintObject(g);
                // Corner 0 maps to (x0, y0) and corner 1 to (x1, y1). Width and height are signed
                // differences, so they can be negative if corner 1 lies left of or above corner 0.
                int x0 = (int)TheCanvas.screenx(skmetafile.Coords[0].x);
                int y0 = (int)TheCanvas.screeny(skmetafile.Coords[0].y);
                int x1 = (int)TheCanvas.screenx(skmetafile.Coords[1].x);
                int y1 = (int)TheCanvas.screeny(skmetafile.Coords[1].y);
                int width = x1 - x0;
                int height = y1 - y0;

                //->Clipboard.DrawMetafile() is actually drawing the metafile here.
                Array drawnBox = ClipboardAccess.Clipboard.DrawMetafile(skmetafile.Id, g.GetHdc(), x0, y0, width, height);
                if (drawnBox != null)
                {
                    //->Compute the 'Coords' of the bounding box in object space.
                    double a0 = TheCanvas.objectx((Int32)drawnBox.GetValue(0));
                    double b0 = TheCanvas.objecty((Int32)drawnBox.GetValue(1));
                    double a1 = a0 + TheCanvas.objectdistance((Int32)drawnBox.GetValue(2));
                    double b1 = b0 + TheCanvas.objectdistance((Int32)drawnBox.GetValue(3));
                    skmetafile.Coords = new Point3d[]{new Point3d(a0, b0), new Point3d(a1, b1)};
                    // Marks the metafile as changed after its Coords are replaced.
                    skmetafile.AgeUp(); 
                }

                if (matrixHelperInitialized)
                {
                    // A helper created here is temporary. Clearing it after drawing lets the next
                    // print or export pass build one fitted to its own device.
                    TheCanvas.MatrixHelper = null;
                }
                // Pairs with the GetHdc call made for DrawMetafile. It is reached only when
                // skmetafile is non-null, which is the same path that takes the handle.
                g.ReleaseHdc();
            }
        }

    }
}
