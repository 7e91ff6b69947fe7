/*
 * Paints an OLE object on the canvas by handing a device context and the object's screen rectangle
 * to the clipboard layer. If that call reports a new position or size, the screen pixels are
 * converted back into object coordinates and stored on the object.
 */
using System;
using System.Drawing;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.ClipboardAccess;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using System.ComponentModel;

namespace CALSARIX.Draw.Rendering
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CanvasOleObject : CanvasMetafile
    {
        /// <summary>
        /// The wrapped object; its two Coords entries, top-left then bottom-right, define the
        /// painted rectangle, and PaintObject reads them and may replace them.
        /// </summary>
        private OleObj OleObj;

        public CanvasOleObject(OleObj ole)
        {
            OleObj = ole;
            // Points gets two new Point3d values built from the object's corners, index 0 and
            // index 1.
            Points = new Point3d[2];
            Points[0] = new Point3d(ole.Coords[0]);
            Points[1] = new Point3d(ole.Coords[1]);
        }

        public override void PaintObject(Graphics g, Color shadowColor)
        {
            if (OleObj != null)
            {
                bool prep = PreparePaintObject(g);
                // Paint the OLE object.
                int x = (int) TheCanvas.screenx(OleObj.Coords[0].x);
                int y = (int) TheCanvas.screeny(OleObj.Coords[0].y);
                // Width and height are differences of screen coordinates between the two corners;
                // for example, corners mapping to x 100 and 250 give a width of 150.
                int width = (int) TheCanvas.screenx(OleObj.Coords[1].x) -
                            x;
                int height = (int) TheCanvas.screeny(OleObj.Coords[1].y) -
                             y;
                // The HDC taken from g is held until ReleaseHdc at the end of the block. A
                // non-null result carries left, top, width and height in screen pixels.
                Array newPoints = Clipboard.DrawOLEObject(OleObj.Id,
                                                          g.GetHdc(),
                                                          x, y, width, height);

                // If the OLE object has been moved or resized, the
                // user has done this in the child object by dragging 
                // the handles, thus we need to adapt this object,
                // since we give the painting to the child.
                if (newPoints != null)
                {
                    double topLeftX = TheCanvas.objectx((int) newPoints.GetValue(0));
                    double topLeftY = TheCanvas.objecty((int)newPoints.GetValue(1));
                    // Only the corner goes through objectx and objecty. Width and height are
                    // distances, so objectdistance scales them without an origin shift before they
                    // are added to the corner.
                    double bottomRightX = topLeftX +
                                          TheCanvas.objectdistance((int) newPoints.GetValue(2));
                    double bottomRightY = topLeftY +
                                          TheCanvas.objectdistance((int) newPoints.GetValue(3));
                    OleObj.Coords = new Point3d[]
                                        {
                                            new Point3d(topLeftX, topLeftY),
                                            new Point3d(bottomRightX, bottomRightY)
                                        };
                    OleObj.AgeUp();
                }
                // The matrix helper is cleared only when PreparePaintObject returned true.
                if (prep)
                {
                    TheCanvas.MatrixHelper = null;
                }
                g.ReleaseHdc();
            }
        }
    }
}
