/*
 * A line that is solid and of width 1 by default, built on GenericCanvasLine; it can produce
 * arrow-head objects and copy itself property by property.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.ComponentModel;

namespace CALSARIX.Draw.Rendering
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CanvasLine : GenericCanvasLine
	{
		public CanvasLine() { }

		/// <summary>
		/// Only the color is given; width 1 and solid dash are passed to the base constructor.
		/// </summary>
		public CanvasLine(Color c) : base(c, 1, DashStyle.Solid ) { }

		public CanvasLine(double x1, double y1, double x2, double y2, Color c)
			: base(x1, y1, x2, y2, c, 1, DashStyle.Solid) { }

        public CanvasLine(double[] pts, Color c) : base(pts, c) { }

       /// <summary>
       /// Returns the list built by the base GetArrowHeads, passing width again as its last
       /// argument.
       /// </summary>
       public virtual List<CanvasObject> SetArrowHeads(int whichArrowHeads, double width, double length, double bevel)
        {
	        return base.GetArrowHeads(whichArrowHeads, true, width, length, bevel, width);
        } 


		/// <summary>
		/// Copies each property onto a new line. Points gets its own array through Array.Clone,
		/// while renderer is shared with the source line.
		/// </summary>
		public override object Clone()
		{
			CanvasLine l = new CanvasLine();

			l.ArrowBevel			= this.ArrowBevel;
			l.ArrowHeads			= this.ArrowHeads;
			l.ArrowLength			= this.ArrowLength;
			l.ArrowShaftSpace		= this.ArrowShaftSpace;
			l.ArrowWidth			= this.ArrowWidth;
			l.CanvasLayer			= this.CanvasLayer;
			l.CrossedSectionPoints	= this.CrossedSectionPoints;
			l.DashPattern			= this.DashPattern;
			l.FillBrushType			= this.FillBrushType;
			l.FillColor				= this.FillColor;
			l.FillStyle				= this.FillStyle;
			l.FirstArrowHead		= this.FirstArrowHead;
			l.Highlighted			= this.Highlighted;
			l.LastArrowHead			= this.LastArrowHead;
			l.LineStyle				= this.LineStyle;
			l.LineWidth				= this.LineWidth;
			l.LineWidthInPoints		= this.LineWidthInPoints;
			l.OutlineColor			= this.OutlineColor;
            l.Points = this.Points.Clone() as CALSARIX.Draw.Utils.Point3d[];
			l.renderer				= this.renderer;
			l.SelectMarkStyle		= this.SelectMarkStyle;
			l.smooth				= this.smooth;
            l.Selectable = this.Selectable;
            l.SelectMarkStyle = this.SelectMarkStyle;
            l.Visible = this.Visible;

            return l;
		}
	}
}
