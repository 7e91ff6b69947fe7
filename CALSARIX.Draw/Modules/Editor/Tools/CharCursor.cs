using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Blinking cursor
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]public class CharCursor
	{
        public const int cursorWidth = 4;
        public const int cursorHeight = 15;
        private float _x1;
        private float _x2;
        private float _y1;
        private float _y2;
        private bool _on;
        private Canvas _canvas;
        private bool failed;
		
        /// <summary>
        /// Draw the cursor on the screen
        /// </summary>
        /// <param name="canvas">Current canvas</param>
        /// <param name="IsWhite">True, if we are on a white background (invert the cursor)</param>
        /// <param name="x">Initial X location</param>
        /// <param name="y">Initial Y location</param>
        public void Draw(Canvas canvas, bool IsWhite, double x, double y)
        {
            _canvas = canvas;
            // The cursor is a vertical line, so both ends share one screen X.
            _x1 = _x2 = _canvas.screenx(x);
            // The line spans SEQLINE_HALFHEIGHT object units above and below y, converted to
            // canvas distance before mapping to screen.
            _y1 = _canvas.screeny(y - _canvas.objectdistance(SEQLINE_HALFHEIGHT));
            _y2 = _canvas.screeny(y + _canvas.objectdistance(SEQLINE_HALFHEIGHT));
            // Drawing starts in the opposite state to IsWhite, so a white background gets a black
            // line first.
            _on = !IsWhite;
            DrawLine();
        }
        private const float SEQLINE_HALFHEIGHT = 7f;

        /// <summary>
        /// Blink the cursor
        /// </summary>
        public void Blink()
        {
            _on = !_on;
            DrawLine();
        }
		
        /// <summary>
        /// Draw the actual cursor
        /// </summary>
        protected void DrawLine()
        {
            // Once a draw has thrown, the cursor stays silent for good; Failed lets the owner
            // notice and tear down.
            if (_canvas != null && !failed && !_canvas.parentComponent.IsDisposed)
            {
                Graphics theDevice = null;
                try
                {
                    Pen pen;
                    if (_on)
                    {
                        pen = Pens.Black;
                    }
                    else
                    {
                        pen = Pens.White;
                    }
                    // Drawn straight onto the control instead of through the canvas, so each blink
                    // erases by redrawing the same line in white.
                    theDevice = _canvas.ParentComponent.CreateGraphics();
                    theDevice.DrawLine(pen, _x1, _y1, _x2, _y2);
                    _canvas.ParentComponent.Update();
                }
                catch (Exception)
				{
				    // Any drawing error disables further drawing rather than propagating out of a
				    // timer tick.
				    failed = true;
				}
                finally
                {
                    if (theDevice != null)
                    {
                        theDevice.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Turns off the blinking cursor
        /// </summary>
        public void Remove()
        {
            // Forcing the off state paints the line white, erasing whatever was last drawn.
            _on = false;
            DrawLine();
        }

        public bool Failed { get { return failed; } }
    }
}
