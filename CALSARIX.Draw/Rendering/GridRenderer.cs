/*
 * Draws a grid and two axes across the document area of a MoleculeRenderer, centred on an origin
 * that starts at the document's midpoint and can be moved through the public origin fields.
 * PaintGrid steps outward from the origin along each axis, so grid lines always fall at whole
 * spacings from it. CloseToOrigin tests points against that same origin.
 */
using System;
using System.Drawing;
using CALSARIX.Draw.Foundation;

namespace CALSARIX.Draw.Rendering
{
	public class GridRenderer
	{
		MoleculeRenderer main_renderer;
		Color color_axis = Color.Black;
		Color color_grid = Color.LightGray;
		
        public float origin_x = 0;
        public float origin_y = 0;
        Pen pen_axis;
        Pen pen_grid;

		public GridRenderer( MoleculeRenderer mr )
		{
			this.main_renderer = mr;
            ResetCenter();
		}

        public void ResetCenter()
        {
            // Document sizes are scaled by 720 here and in PaintGrid. For example, a width of 2
            // gives origin_x = 2 * 720 / 2 = 720.
            this.origin_x = (float)(this.main_renderer.DocumentWidth * 720.0 / 2);
            this.origin_y = (float)(this.main_renderer.DocumentHeight * 720.0 / 2);
        }

        public void PaintGrid(System.Drawing.Graphics g)
        {
            // Pens are created on the first paint and reused. Their colour and width are set again
            // on every call, so edits to the colour fields take effect.
            if (pen_axis == null) pen_axis = new Pen(this.color_axis);
            if (pen_grid == null) pen_grid = new Pen(this.color_grid);
            pen_axis.Color = this.color_axis;
            pen_grid.Color = this.color_grid;
            pen_axis.Width = 2f;
            pen_grid.Width = 1f;

            float width = (float)this.main_renderer.DocumentWidth * 720;
            float height = (float)this.main_renderer.DocumentHeight * 720;
            float grid_width = 0;
            if (this.main_renderer.Preferences.StandardBondLengthWithUnit.Unit == Renderer.Preferences.Units.Point)
                grid_width = 283.46457f;
            else grid_width = 360f;

            // Stepping starts one spacing away from the origin and stops before 0 or the far edge,
            // so no grid line is drawn on the origin or on a border.
            float end = this.origin_x - grid_width;
            while (end > 0)
            {
                g.DrawLine(pen_grid, end, 0, end, height);
                end -= grid_width;
            }
            end = this.origin_x + grid_width;
            while (end < width)
            {
                g.DrawLine(pen_grid, end, 0, end, height);
                end += grid_width;
            }
            end = this.origin_y - grid_width;
            while (end > 0)
            {
                g.DrawLine(pen_grid, 0, end, width, end);
                end -= grid_width;
            }
            end = this.origin_y + grid_width;
            while (end < height)
            {
                g.DrawLine(pen_grid, 0, end, width, end);
                end += grid_width;
            }

            // The axes are drawn after the grid so they sit on top of it.
            g.DrawLine(pen_axis, 0, this.origin_y, width, this.origin_y);
            g.DrawLine(pen_axis, this.origin_x, 0, this.origin_x, height);
        }

        public bool CloseToOrigin(PointF pt)
        {
            float dist = (float)Math.Sqrt((pt.X - origin_x) * (pt.X - origin_x) +
                (pt.Y - origin_y) * (pt.Y - origin_y));
            // The test is strict, so a point exactly 72 away does not count as close.
            return dist < 72;
        }

	}
}
