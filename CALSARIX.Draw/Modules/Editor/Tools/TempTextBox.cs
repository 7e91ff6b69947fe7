/*
 * Temporary on-canvas text entry box with a blinking cursor. Draw rebuilds a white framed text
 * object in the renderer, puts the cursor just right of the text, and starts a 500 ms timer whose
 * ticks blink the cursor. Remove destroys the text and frame, erases the cursor and stops the
 * timer. It runs when the box is detached from its parent node, and also once cursor drawing has
 * failed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]public class TempTextBox : ChemGraphicsObject
	{
		private string text;
		public string Text
		{
			get { return text; }
            set { text = value; }
		}

        public TempTextBox(EditorTool theTool)
        {
            tool = theTool;
            // The timer is created stopped; only Draw starts it.
            CursorTimer = new System.Windows.Forms.Timer();
            CursorTimer.Interval = 500;
            CursorTimer.Tick += new System.EventHandler(CursorTimer_Tick);
        }

		private CharCursor cursor = new CharCursor();

        private CALSARIX.Draw.Rendering.CanvasText textObj = null;
        private CALSARIX.Draw.Rendering.CanvasRectangle box = null;
        private EditorTool tool = null;
        private double cursorX;
        private double cursorY;
        private MoleculeRenderer theRenderer;
        private System.Windows.Forms.Timer CursorTimer;

        public bool IsWhite = false;

        public void Draw(MoleculeRenderer renderer, double x, double y, double h)
        {
            // The old text and frame are destroyed first, so redrawing never leaves a stale copy
            // in the renderer.
            if (textObj != null)
                textObj.Destroy();
            if (box != null)
                box.Destroy();
            double width = 0;
            if (text != null && text.Length > 0)
            {
                // The font size is the height h converted with the points-per-angstrom factor.
                textObj = new CanvasText(x, y, (float)(h * CALSARIX.Draw.Chemistry.IO.SkcWriter.POINTS_PER_ANGSTROM), renderer, text, 8 | CanvasText.VerticalCenter, System.Drawing.FontFamily.GenericSansSerif, FontStyle.Bold, Color.Black);
                // The frame pads the text by 0.1 on each side: text 2 wide and 1 high at (0, 0)
                // gives a frame from (-0.1, -0.6) to (2.1, 0.6).
                box = new CanvasRectangle(x - 0.1, y - textObj.Height / 2d - 0.1, x + textObj.Width + 0.1, y + textObj.Height / 2d + 0.1, Color.White, Color.Black);
                box.Selectable = false;
                renderer.Add(box, null);

                textObj.Selectable = false;
                textObj.OpaqueBackground = true;
                textObj.CanvasLayer = MoleculeRenderer.CHEMTEXT_LAYER;
                renderer.Add(textObj, null);

                width = textObj.Width;
            }
            // The old cursor line is erased in white before the new one is drawn. With empty text
            // the width stays 0, so the cursor sits at x.
            cursor.Remove();
            cursor.Draw(renderer, false, x + width, y);
            cursorX = x + width;
            cursorY = y;
            theRenderer = renderer;
            CursorTimer.Start();
        }

        public override void RemoveParent(CALSARIX.Draw.Nodes.Node estrangedParent)
        {
            // Detaching ends the editing state when the owning tool is a SequenceTool.
            SequenceTool Tool = tool as SequenceTool;
            if (Tool != null)
            {
                Tool.Editing = false;
            }
            Remove();
        }

		public void Remove()
		{
            if (textObj != null)
            {
                textObj.Destroy();
                textObj = null;
            }
            if (box != null)
            {
                box.Destroy();
                box = null;
            }
            cursor.Remove();
            CursorTimer.Stop();
		}

        private void CursorTimer_Tick(object sender, System.EventArgs e)
        {
            // Failure is checked again after blinking, so a draw that fails on this tick removes
            // the box at once.
            if (!cursor.Failed)
            {
                cursor.Blink();
            }
            if (cursor.Failed)
            {
                Remove();
            }
        }

        public override void Translate(double xtrans, double ytrans, double ztrans)
        {
            // Only the canvas text and frame are moved; the stored cursor position is shifted by
            // the same amounts.
            if (textObj != null)
            {
                textObj.Translate(xtrans, ytrans);
            }
            if (box != null)
            {
                box.Translate(xtrans, ytrans);
            }
            if (cursor != null)
            {
                cursorX += xtrans;
                cursorY += ytrans;
            }
        }
    }
}
