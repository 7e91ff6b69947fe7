/*
 * Draws a rectangle shape whose highlight is taller than the shape itself. PaintHighlight draws a
 * blue outline around Outline when one is stored. Otherwise it copies the first four Points,
 * pushes the pair of corners at one y end 20 units further out and the opposite pair 20 units the
 * other way, and outlines the enlarged quadrilateral. The stored Points are not changed, because
 * the copy is built from new Point3d objects.
 */
using System.Drawing; // need Graphics class
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Rendering
{
	public class CanvasChainRectangle : CanvasRectangle
	{
        public CanvasChainRectangle(double xa, double ya, double xb, double yb, Color fill, Color outline)
            : base(xa, ya, xb, yb, fill, outline)
        { }

        public override void PaintHighlight(Graphics g, Color highlightColor)
        {

            if (TheCanvas != null)
            {
                Point3d[]highlightPoints = new Point3d[4];
                Pen p = new Pen(Color.Blue);
                if (Outline != null)
                    TheCanvas.DrawOutlinePolygon(g, Outline, Outline.Length, p);
                else if (Points != null)
                {
                    if(Points.Length >= 4)
                    {
                     
                        // Extra distance, in canvas units, added beyond each y end of the
                        // rectangle. Only y is changed; x is never widened.
                        int bump = 20;
                        highlightPoints[0] = new Point3d(Points[0].x, Points[0].y);
                        highlightPoints[1] = new Point3d(Points[1].x,Points[1].y);
                        highlightPoints[2] = new Point3d(Points[2].x,Points[2].y );
                        highlightPoints[3] = new Point3d(Points[3].x,Points[3].y );
                        // Points 0 and 1 differ in y, so edge 0-1 runs along y, with 0 and 3 at
                        // one end and 1 and 2 at the other. Example: corners (0,0), (0,100),
                        // (50,100), (50,0) become y -20 for points 0 and 3 and y 120 for points 1
                        // and 2.
                        if(highlightPoints[0].y != highlightPoints[1].y)
                        {
                             if(highlightPoints[0].y < highlightPoints[1].y)
                             {
                                 highlightPoints[0].y -= bump;
                                 highlightPoints[3].y -= bump;
                                 highlightPoints[1].y += bump;
                                 highlightPoints[2].y += bump;

                             }
                            else
                             {
                                 highlightPoints[0].y += bump;
                                 highlightPoints[3].y += bump;
                                 highlightPoints[1].y -= bump;
                                 highlightPoints[2].y -= bump;
                             }
                        }
                        else if(highlightPoints[0].y <highlightPoints[2].y)
                        {
                            highlightPoints[0].y -= bump;
                            highlightPoints[1].y -= bump;
                            highlightPoints[3].y += bump;
                            highlightPoints[2].y += bump;
                        }
                        else
                        {
                            highlightPoints[0].y += bump;
                            highlightPoints[1].y += bump;
                            highlightPoints[3].y -= bump;
                            highlightPoints[2].y -= bump;
                        }
                
                       
                        
                    }
                    TheCanvas.DrawOutlinePolygon(g, highlightPoints, highlightPoints.Length, p);
                }
                p.Dispose();
            }
        }
	}
}
