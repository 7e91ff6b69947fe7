/*
 * Converts the arc, circular arc, straight line and spline graphics nodes into canvas objects that
 * can be drawn and selected. Each renderer fills in a default pen colour and width, builds one
 * canvas shape, and then hands that shape to the shared base class. The base class sets up arrow
 * heads from the node's arrow direction and style. Some shapes also get failed-arrow marks, which
 * are added to the returned list after the shape.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using static CALSARIX.Draw.ChemGraphicsObject;

namespace CALSARIX.Draw.Rendering.GraphicsRendering
{
    internal class GraphicsArcRenderer : GenericGraphicsLineRenderer
    {
        public GraphicsArcRenderer() 
            : base(GraphicsArc.OTYPE)
        {
        }


        /// <summary>
        /// Returns an empty list when the arc's bounding box is unbounded. Otherwise the list holds
        /// the arc first, followed by any failed-arrow marks.
        /// </summary>
        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
			GraphicsArc graphicsArc = (GraphicsArc)node;

            Point3d[] coords = graphicsArc.Coords;
            Point3d[] endpts = graphicsArc.EndPoints;

            // Color.Empty on the node means "not set", so the renderer's foreground preference is
            // used in its place.
            Color pen_color = graphicsArc.PenColor;
            if (pen_color == Color.Empty)
            {
                pen_color = molRenderer.prefs.ForeColor;
            }

            int pen_width = graphicsArc.PenWidth;
            // Any width below 1, including 0 and negatives, falls back to the preferred line
            // thickness scaled by ten.
            if (pen_width < 1)
            {
                pen_width = (int)prefs.LineThickness * 10;
            }

            CanvasArc arc = new CanvasArc(
                coords[0], coords[1], 
                endpts[0], endpts[1],
                graphicsArc.CenterOfRotation, graphicsArc.RotationAngle, 
                pen_color, pen_width, graphicsArc.PenStyle);


            // an arc spanning the entire plane cannot be rendered
            if (arc.BBox.HasInfiniteBound)
            {
                return new List<CanvasObject>();
            }

            // The arc is configured completely before PrepareArrowHeads reads its colours and
            // geometry.
            arc.Selectable = true;

            arc.CanvasLayer = graphicsArc.ZLayer;

            List<CanvasObject> ret = new List<CanvasObject>();

            PrepareArrowHeads(graphicsArc, arc);

            ret.Add(arc);

            List<CanvasObject> failed_arrows = PrepareFailedArrow(graphicsArc, arc);
            // PrepareFailedArrow returns null when it hits an exception, so both null and empty
            // are handled here.
            if (failed_arrows != null && failed_arrows.Count > 0)
            {
                ret.AddRange(failed_arrows);
            }

            return ret;
        }

    }


    #region generic

    /// <summary>
    /// Shared base for line-like renderers. It turns a node's arrow and failed-arrow settings into
    /// arguments for the canvas line's own generators.
    /// </summary>
    internal abstract class GenericGraphicsLineRenderer : GraphicsObjectRenderer
    {
        protected GenericGraphicsLineRenderer(NodeProperty n) 
            : base(n)
        {
        }



        /// <summary>
        /// Works out the size, intercept and flag word for the arrow heads, sets the line's fill,
        /// and returns whatever GetArrowHeads builds. Sizes are divided by the renderer's
        /// actual-size scale, so with scale 2 the default length 7.5 becomes 3.75.
        /// </summary>
        public List<CanvasObject> PrepareArrowHeads(GraphicsGenericLine l, GenericCanvasLine to)
		{
			double scale = molRenderer.ActualSizeScale;
			int arrow_head_info = 0;
			GraphicsGenericLine.ArrowSizeStruct arrow_size = l.ArrowSize;

			// A stored width or length of zero means "use the default": 3.4 for width and 7.5 for
			// length. A negative length is used as its absolute value.
			double pen_width = ((arrow_size.WidthValue != 0) ? arrow_size.WidthValue : 3.4d) / ((double)scale);

			double length = ((arrow_size.LengthValue != 0) ? Math.Abs(arrow_size.LengthValue) : 7.5d) / ((double)scale);
			double shaft_space = l.ArrowShaftSpace.val / ((double)scale);
			// This default intercept stays in place for any arrow style not listed in the switch
			// below.
			double intercept = length * 0.3;

			// The direction picks the base value. An unlisted direction leaves it at 0, but the
			// style flags below are still OR'd in.
			switch (l.ArrowDir) 
            {
				case ArrowDirType.AtFirst:
					arrow_head_info = 1;
					break;

				case ArrowDirType.AtSecond:
					arrow_head_info = 2;
					break;

				case ArrowDirType.AtBoth:
					arrow_head_info = 3;
					break;

				case ArrowDirType.Equilibrium:
					arrow_head_info = 4;
					break;

				case ArrowDirType.HalfEquilibrium:
					arrow_head_info = 68;
					break;
			}

			bool no_shaft = false;

			// The style sets the intercept and may OR in extra bits. Bit 8 is added by every half
			// style and by no other style. Bit 16 is added by the three block styles, and bit 32
			// only by OpenBlock. The filled styles also set no_shaft.
			switch (l.ArrowStyle) 
            {
				case ArrowStyleType.FilledBow:
					intercept = length * 0.3;
					no_shaft = true;
					break;

				case ArrowStyleType.FilledHalfBow:
					intercept = length * 0.3;
					no_shaft = true;
					arrow_head_info |= 8;
					// Example: AtSecond (2) with FilledHalfBow gives 2 | 8 = 10. The intercept is
					// then 0.3 × length.
					break;

				case ArrowStyleType.FilledHalfTriangle:
					intercept = 0d;
					no_shaft = true;
					arrow_head_info |= 8;
					break;

				case ArrowStyleType.FilledTriangle:
					intercept = 0d;
					no_shaft = true;
					break;

				case ArrowStyleType.OpenBow:
					intercept = length * 0.3;
					break;

				case ArrowStyleType.OpenAngle:
					intercept = length;
					break;

				case ArrowStyleType.OpenHalfBow:
					intercept = length * 0.3;
					arrow_head_info |= 8;
					break;

				case ArrowStyleType.OpenHalfAngle:
					intercept = length;
					arrow_head_info |= 8;
					break;

				case ArrowStyleType.OpenHalfTriangle:
					intercept = 0d;
					arrow_head_info |= 8;
					break;

				case ArrowStyleType.OpenTriangle:
					intercept = 0d;
					break;

				case ArrowStyleType.FilledBlock:
					no_shaft = true;
					intercept = 0d;
					arrow_head_info |= 16;
					break;

				case ArrowStyleType.Block:
					intercept = 0d;
					arrow_head_info |= 16;
					break;

				case ArrowStyleType.OpenBlock:
					intercept = length / 2.0;
					arrow_head_info |= 16;
					arrow_head_info |= 32;
					break;
			}

			// Fill style is applied first so that the assignment below can override it.
			SetFillStyle(to, l);

			// Shaftless filled heads take their fill from the outline colour, so the head is
			// painted in the pen colour. FilledBlock keeps the fill that SetFillStyle set.
			if (no_shaft && l.ArrowStyle != ArrowStyleType.FilledBlock)
			{
				to.FillColor = to.OutlineColor;
			}

			return to.GetArrowHeads(arrow_head_info, no_shaft, pen_width, length, intercept, shaft_space);
		}


		/// <summary>
		/// Maps the failed-arrow type to a position argument: None becomes 0, Cross becomes 1, and
		/// any other value becomes -1. Any exception is swallowed and null is returned, so callers
		/// must check for null.
		/// </summary>
		public List<CanvasObject> PrepareFailedArrow(GraphicsGenericLine l, GenericCanvasLine to)
		{
			double pos = -1.0d;

			try
			{
				switch (l.FailedArrow)
				{
					case FailedArrowType.None:
						pos = 0.0d;
						break;

					case FailedArrowType.Cross:
						pos = 1.0d;
						break;

					default:
						pos = -1.0d;
						break;
				}

				return to.GetFailedArrows(pos);
			}
			catch { }

			return null;
		}
    }

    #endregion


    #region circular arc

    internal class GraphicsCircularArcRenderer : GenericGraphicsLineRenderer
    {
        public GraphicsCircularArcRenderer() 
            : base(GraphicsCircularArc.OTYPE)
        {
        }


        /// <summary>
        /// The list holds the circular arc first, then any failed-arrow marks. The arc is built
        /// from the two control coordinates plus three points on the arc.
        /// </summary>
        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
			GraphicsCircularArc circularArc = (GraphicsCircularArc)node;

            List<CanvasObject> ret = new List<CanvasObject>();

            Point3d[] coords = circularArc.Coords;
            Point3d[] arc_points = circularArc.CircArcPoints;

            Color pen_color = circularArc.PenColor;
            if (pen_color == Color.Empty)
            {
                pen_color = molRenderer.prefs.ForeColor;
            }

            int pen_width = circularArc.PenWidth;
            if (pen_width < 1)
            {
                pen_width = (int)prefs.LineThickness * 10;
            }

            CanvasCircularArc arc = new CanvasCircularArc(
                coords[0], coords[1], arc_points[0], 
                arc_points[1], arc_points[2], 
                pen_color, pen_width, circularArc.PenStyle);

            arc.Selectable = true;
            // The node's DrawAsLine setting is copied so the canvas can draw the arc as a straight
            // line when it is set.
            arc.DrawAsLine = circularArc.DrawAsLine;

            arc.CanvasLayer = circularArc.ZLayer;
            ret.Add(arc);

            PrepareArrowHeads(circularArc, arc);

            List<CanvasObject> failed_arrows = PrepareFailedArrow(circularArc, arc);
            if (failed_arrows != null && failed_arrows.Count > 0)
            {
                ret.AddRange(failed_arrows);
            }

            return ret;
        }

    }

    #endregion


    #region line

    internal class GraphicsLineRenderer : GenericGraphicsLineRenderer
    {
        public GraphicsLineRenderer() 
            : base(GraphicsLine.OTYPE)
        {
        }


        /// <summary>
        /// Builds a straight segment from the first two coordinates. The returned list is the
        /// arrow-head list with the line appended at its end.
        /// </summary>
        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
			GraphicsLine graphicsLine = (GraphicsLine)node;
			var coords = graphicsLine.Coords;

            Color pen_color = graphicsLine.PenColor;
            if (pen_color == Color.Empty)
            {
                pen_color = molRenderer.prefs.ForeColor;
            }

            var p1 = graphicsLine.Coords[0];
            var p2 = graphicsLine.Coords[1];

            int pen_width = graphicsLine.PenWidth;
            if (pen_width < 1)
            {
                pen_width = (int)prefs.LineThickness * 10;
            }

            CanvasGraphicsLine line = new CanvasGraphicsLine(p1.x, p1.y, p2.x, p2.y, pen_color, pen_width, graphicsLine.PenStyle);
            line.Selectable = true;
            line.CanvasLayer = graphicsLine.ZLayer;

            // PrepareArrowHeads runs after the line's colour, width and layer are set, so the
            // heads pick up those values.
            List<CanvasObject> ret = PrepareArrowHeads(graphicsLine, line);
			ret.Add(line);

			return ret;
        }
    }



	#endregion


	#region spline


	internal class GraphicsSplineRenderer : GenericGraphicsLineRenderer
    {
        public GraphicsSplineRenderer() 
            : base(GraphicsSpline.OTYPE)
        {
        }


        /// <summary>
        /// A smoothed spline becomes a single CanvasSpline through the poly points, with no
        /// separate arrow-head objects in the list. An unsmoothed one becomes a polyline through
        /// the same points, preceded by its arrow heads.
        /// </summary>
        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
            GraphicsSpline graphicsSpline = (GraphicsSpline)node;

            Color pen_color;
            int pen_width;

            if (graphicsSpline.Poly_Smoothed)
            {
                List<CanvasObject> ret1 = new List<CanvasObject>();

                pen_color = graphicsSpline.PenColor;
                if (pen_color == Color.Empty)
                {
                    pen_color = molRenderer.prefs.ForeColor;
                }

                pen_width = graphicsSpline.PenWidth;
                if (pen_width < 1)
                {
                    pen_width = (int)prefs.LineThickness * 10;
                }
                 
				CanvasSpline spline = new CanvasSpline(graphicsSpline.PolyPoints, pen_color, graphicsSpline.PenWidth, graphicsSpline.PenStyle, false);
                spline.Selectable = true;
                // LineWidth is set here to the width after the fallback has been applied.
                spline.LineWidth = pen_width;
                spline.CanvasLayer = graphicsSpline.ZLayer;

                PrepareArrowHeads(graphicsSpline, spline);

                ret1.Add(spline);

                return ret1;
            }


            pen_color = graphicsSpline.PenColor;
            if (pen_color == Color.Empty)
            {
                pen_color = molRenderer.prefs.ForeColor;
            }

            pen_width = graphicsSpline.PenWidth;
            if (pen_width < 1)
            {
                pen_width = (int)prefs.LineThickness * 10;
            }

            // In the unsmoothed case the points are joined by straight segments on one
            // CanvasGraphicsLine.
            GenericCanvasLine line = new CanvasGraphicsLine(graphicsSpline.PolyPoints, pen_color, pen_width, graphicsSpline.PenStyle);
            line.Selectable = true;
            line.CanvasLayer = graphicsSpline.ZLayer;

            List<CanvasObject> ret2 = PrepareArrowHeads(graphicsSpline, line);
			ret2.Add(line);

			return ret2;
        }

    }

    #endregion





}
