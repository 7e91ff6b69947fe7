/*
 * Converts box-like shapes, polygons and rich-text labels from graphics nodes into selectable
 * canvas objects. Most renderers fill in a default pen colour and width, build one canvas shape,
 * apply the node's fill style and layer, and return a one-item list. The text renderer is
 * different: it creates an edit control for the label and copies the node's properties into it
 * through Validate. Validate compares each value with a copy cached on the canvas object and only
 * pushes the ones that changed. ForceValidateFoundationObject updates an existing text object in
 * place instead of rebuilding it.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering.GraphicsRendering
{
    #region bracket rect

    internal class GraphicsBracketRectRenderer : GraphicsObjectRenderer
    {
        public GraphicsBracketRectRenderer() : base(GraphicsBracketRect.OTYPE)
        {
        }

        /// <summary>
        /// The four coordinates and the arm length are passed straight through. An INVISIBLE
        /// bracket style becomes the canvas object's invisible flag.
        /// </summary>
        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
			List<CanvasObject> ret = new List<CanvasObject>();

			GraphicsBracketRect bracketRect = (GraphicsBracketRect)node;

            Color pen_color = bracketRect.PenColor;
            if (pen_color == Color.Empty)
            {
                pen_color = molRenderer.prefs.ForeColor;
            }

            int pen_width = bracketRect.PenWidth;
            if (pen_width < 1)
            {
                pen_width = (int)prefs.LineThickness * 10;
            }

            CanvasBracketRect white_space = new CanvasBracketRect(
                bracketRect.Coords[0], bracketRect.Coords[1], 
                bracketRect.Coords[2], bracketRect.Coords[3], 
                bracketRect.ArmsLength, pen_color, bracketRect.Style == 
                GraphicsBracketRect.BracketStyle.INVISIBLE, 
                pen_width, 
                bracketRect.PenStyle);

            white_space.Selectable = true;
            // With bFullEdit set, the whole bracket can be selected; otherwise only its box can.
            white_space.SelectionState = bracketRect.bFullEdit ? 
                CanvasBracketRect.SELECTION_STATE.ALL : 
                CanvasBracketRect.SELECTION_STATE.BOX_ONLY;
            white_space.CanvasLayer = bracketRect.ZLayer;
            ret.Add(white_space);

			return ret;
        }
    }

    #endregion


    #region rectangle

    internal class GraphicsRectangleRenderer : GraphicsObjectRenderer
    {
        public GraphicsRectangleRenderer() 
            : base(GraphicsRectangle.OTYPE)
        {
        }


        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
            GraphicsRectangle rectangle = (GraphicsRectangle)node;

            Color pen_color = rectangle.PenColor;
            if (pen_color == Color.Empty)
            {
                pen_color = molRenderer.prefs.ForeColor;
            }

            int pen_width = rectangle.PenWidth;
            // The threshold and the fallback are both expressed through SkcWriter's
            // points-per-unit constant. A width below the object-unit equivalent of 0.1 is
            // replaced by LineThickness converted to object units and rounded.
            if (pen_width < (0.1d / SkcWriter.POINTS_PER_OBJECT_UNIT))
            {
                pen_width = (int)Math.Round(prefs.LineThickness / SkcWriter.POINTS_PER_OBJECT_UNIT);
            }

            Point3d[] coords = rectangle.Coords;

            CanvasGraphicsRectangle cr = new CanvasGraphicsRectangle(coords[0], 
				coords[1], rectangle.RotationAngle, rectangle.IsSingleSelected, 
				rectangle.FillColor, pen_color, pen_width, rectangle.PenStyle);

			// SetFillStyle runs after construction and may change the fill given to the
			// constructor.
			SetFillStyle(cr, rectangle);

			cr.Selectable = true;
            cr.CanvasLayer = rectangle.ZLayer;


			return new List<CanvasObject>() { cr };
        }
    }

    #endregion


    #region rectangle pictureBox

    internal class GraphicsRectanglePictureBoxRenderer : GraphicsObjectRenderer
    {
        public GraphicsRectanglePictureBoxRenderer() 
            : base(GraphicsRectanglePictureBox.OTYPE)
        {
        }


        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
            GraphicsRectanglePictureBox pictureBox = (GraphicsRectanglePictureBox)node;

            Color pen_color = pictureBox.PenColor;
            if (pen_color == Color.Empty)
            {
                pen_color = molRenderer.prefs.ForeColor;
            }

            int pen_width = pictureBox.PenWidth;
            // This uses the same width rule as the plain rectangle, so a too-thin pen becomes the
            // converted, rounded preference thickness.
            if (pen_width < (0.1d / SkcWriter.POINTS_PER_OBJECT_UNIT))
            {
                pen_width = (int)Math.Round(prefs.LineThickness / SkcWriter.POINTS_PER_OBJECT_UNIT);
            }

            Point3d[] coords = pictureBox.Coords;

            // The fill image goes in before the usual rectangle arguments.
            CanvasGraphicsRectanglePictureBox cr = new CanvasGraphicsRectanglePictureBox(pictureBox.FillImage, coords[0],
				coords[1], pictureBox.RotationAngle, pictureBox.IsSingleSelected, 
				pictureBox.FillColor, pen_color, pen_width, pictureBox.PenStyle);

			SetFillStyle(cr, pictureBox);

			cr.Selectable = true;
            cr.CanvasLayer = pictureBox.ZLayer;


			return new List<CanvasObject>() { cr };
        }
    }

    #endregion


    #region ellipse


    internal class GraphicsEllipseRenderer : GraphicsObjectRenderer
    {
        public GraphicsEllipseRenderer() : base(GraphicsEllipse.OTYPE)
        {
        }


        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
			GraphicsEllipse ellipse = (GraphicsEllipse)node;

            Point3d[] coords = ellipse.Coords;

            Color pen_color = ellipse.PenColor;
            if (pen_color == Color.Empty)
            {
                pen_color = molRenderer.prefs.ForeColor;
            }

            int pen_width = ellipse.PenWidth;
            if (pen_width < 1)
            {
                pen_width = (int)prefs.LineThickness * 10;
            }

            // The rotation is kept only when width and height differ by more than 0.1. For corners
            // (0,0) and (10,10) the difference is 0, so the rotation is set to 0. For (0,0) and
            // (10,4) it is 6, so the node's angle is kept.
            float rotation_angle = Math.Abs(Math.Abs(coords[0].x - coords[1].x) - Math.Abs(coords[0].y - coords[1].y)) > 0.1f 
				? ellipse.RotationAngle : 0;

            // Min and max reorder the two corners into low and high, so the ellipse comes out the
            // same whichever way the corners were stored.
            CanvasEllipse ce = new CanvasEllipse(new Point3d(Math.Min(coords[0].x, 
				coords[1].x), Math.Min(coords[0].y, coords[1].y)), 
				new Point3d(Math.Max(coords[0].x, coords[1].x), 
				Math.Max(coords[0].y, coords[1].y)), rotation_angle, 
				ellipse.IsSingleSelected, ellipse.FillColor, pen_color, pen_width, 
				ellipse.PenStyle);

			SetFillStyle(ce, ellipse);
            ce.Selectable = true;

            ce.CanvasLayer = ellipse.ZLayer;

            return new List<CanvasObject>() { ce };
        }
    }

    #endregion


    #region rounded rectangle


    internal class GraphicsRoundedRectangleRenderer : GraphicsObjectRenderer
    {
        public GraphicsRoundedRectangleRenderer() 
            : base(GraphicsRoundedRectangle.OTYPE)
        {
        }


        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
            GraphicsRoundedRectangle roundedRectangle = (GraphicsRoundedRectangle)node;

            Point3d[] coords = roundedRectangle.Coords;
			// The rounded-corner curve value is wrapped in a Point3d and passed as the corner arc
			// diameter.
			Point3d arc_diameter = new Point3d(roundedRectangle.RoundedRectCurve);

            Color pen_color = roundedRectangle.PenColor;
            if (pen_color == Color.Empty)
            {
                pen_color = molRenderer.prefs.ForeColor;
            }

            int pen_width = roundedRectangle.PenWidth;
            if (pen_width < 1)
            {
                pen_width = (int)prefs.LineThickness * 10;
            }

            CanvasRoundedRectangle rr = new CanvasRoundedRectangle(coords[0], 
				coords[1], arc_diameter, roundedRectangle.RotationAngle, 
				roundedRectangle.IsSingleSelected, roundedRectangle.FillColor, pen_color, 
				pen_width, roundedRectangle.PenStyle);

			SetFillStyle(rr, roundedRectangle);

			rr.Selectable = true;
            rr.CanvasLayer = roundedRectangle.ZLayer;

            return new List<CanvasObject>() { rr };
        }
    }

    #endregion


    #region polygon


    internal class GraphicsPolygonRenderer : GraphicsObjectRenderer
    {
        public GraphicsPolygonRenderer() : base(GraphicsPolygon.OTYPE)
        {
        }


        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
			GraphicsPolygon polygon = (GraphicsPolygon)node;

            Point3d[] coords = polygon.PolyPoints;

            Color pen_color = polygon.PenColor;
            if (pen_color == Color.Empty)
            {
                pen_color = molRenderer.prefs.ForeColor;
            }

            int pen_width = polygon.PenWidth;
            if (pen_width < 1)
            {
                pen_width = (int)prefs.LineThickness * 10;
            }

            // The constructor takes no width or style, so both are set on the object after
            // SetFillStyle. The smoothing flag is passed through.
            CanvasGraphicsPolygon gp = new CanvasGraphicsPolygon(coords, polygon.FillColor, 
				pen_color, polygon.Poly_Smoothed);

			SetFillStyle(gp, polygon);
            gp.LineWidth = pen_width;

            gp.LineStyle = polygon.PenStyle;
            gp.CanvasLayer = polygon.ZLayer;
            gp.Selectable = true;

            return new List<CanvasObject>() { gp };
        }
    }

    #endregion


    #region sk text


    internal class GraphicsSkTextRenderer : GraphicsObjectRenderer
    {
        public GraphicsSkTextRenderer() 
            : base(GraphicsSkText.OTYPE)
        {
        }


        // transfer properties from the graphics object to the canvas object
		public void Validate(GraphicsSkText sktext, CanvasGraphicsSkText co)
        {
            // When rendering for printing, auto-resize is switched off on the control regardless
            // of the node's setting. The cached flag is left untouched, so the node's setting is
            // pushed again the next time this runs outside printing.
            if (molRenderer.printingcanvas)
            {
                if (co.rich_edit.GetAutoResizeFlag())
                {
                    co.rich_edit.SetAutoResizeFlag(false);
                }
            }
            else if (sktext.AutoResizeFlag != co.cached_auto_resize_flag)
            {
                co.rich_edit.SetAutoResizeFlag(sktext.AutoResizeFlag);
                co.cached_auto_resize_flag = sktext.AutoResizeFlag;
            }


            // The RTF text is reloaded only when it differs from the cached copy. This keeps
            // repeated calls from replacing the control's contents.
            if (sktext.rtf_text != co.cached_rtf_text)
            {
                co.rich_edit.SetRtf(sktext.rtf_text, false);
                co.cached_rtf_text = sktext.rtf_text;
            }


            // Alignment is applied only on change, and the cached alignment records what was
            // pushed.
            if (sktext.text_align_type != co.cached_text_align_type)
            {
                // RichEdit PFA codes: 2 right, 3 center, 1 left; unknown values fall back to center.
                switch (sktext.text_align_type)
                {
					case TextAlignType.Right:
						co.rich_edit.CompleteSetParaAlign(2);
						break;

					default:
					case TextAlignType.Center:
						co.rich_edit.CompleteSetParaAlign(3);
						break;

					case TextAlignType.Left:
						co.rich_edit.CompleteSetParaAlign(1);
						break;
                }

                co.cached_text_align_type = sktext.text_align_type;
            }


            if (sktext.formula_mode != co.cached_formula_mode)
            {
                // CompleteToggleFormulaMode flips the mode, so it is called only when the
                // control's persistent mode differs from the node's. Calling it otherwise would
                // switch the mode the wrong way.
                if (co.rich_edit.persistent_formula_mode != sktext.formula_mode)
                {
                    co.rich_edit.CompleteToggleFormulaMode();
                }

                co.cached_formula_mode = sktext.formula_mode;
            }


            if (sktext.PenColor != co.cached_fg_color)
            {
                // Empty means automatic colour, so the auto-colour variant is used instead of a
                // fixed colour.
                if (sktext.PenColor == Color.Empty)
                {
                    // auto fg color
                    co.rich_edit.CompleteSetAutoColorPick(true, 0, -1);
                }
                else
                {
                    co.rich_edit.CompleteSetColorPick(sktext.PenColor, 0, -1);
                }

                co.cached_fg_color = sktext.PenColor;
            }


            if (sktext.FillColor != co.cached_bg_color)
            {
                // The same rule applies to the background: Empty selects the automatic background
                // colour.
                if (sktext.FillColor == Color.Empty)
                {
                    // auto bg color
                    co.rich_edit.CompleteSetAutoBackColorPick(0, -1);
                }
                else
                {
                    co.rich_edit.CompleteSetBackColorPick(sktext.FillColor, true, 0, -1);
                }

                co.cached_bg_color = sktext.FillColor;
            }


            // A font scale further than 0.1 from 1 is applied to the text once and then reset to 1
            // on the node, so later calls do not scale it again. For example, 1.5 is applied and
            // the node's value becomes 1.0. A value of 1.05 is ignored and kept as it is.
            if (Math.Abs(sktext.font_scale - 1.000000d) > 0.100000d)
            {
                co.rich_edit.CompleteFontScale(sktext.font_scale);
                sktext.font_scale = 1.000000d;
            }
        }


        /// <summary>
        /// When a canvas label already exists for the node, it is updated in place: text
        /// properties, corner points and layer. If none exists, the base class handles validation.
        /// Any exception is swallowed.
        /// </summary>
        public override void ForceValidateFoundationObject(Node node, bool[] valid)
        {
			try
			{
				GraphicsSkText skText = (GraphicsSkText)node;

				CanvasGraphicsSkText to = molRenderer.GetCanvasGraphicsSkTextOf(skText);

				if (to != null)
				{
					// it's already being edited and thus can't be validated by GetCanvasObjects()
					if (to.rich_edit == null)
					{
						return;
					}

					Validate(skText, to);

					Point3d[] coords = skText.Coords;
					to.UpdatePoints(coords[0].x, coords[0].y, coords[1].x, coords[1].y);

					// A selected object is unselected and selected again after its points are
					// updated.
					if (to.Selected)
					{
						to.Unselect();
						to.Select();
					}

					to.CanvasLayer = skText.ZLayer;

					return;
				}
				else
				{
					base.ForceValidateFoundationObject(node, valid);
				}
			}
			catch
			{
				// this is an unusual situation, but we need to be able to recover:
				// Someone tried at some point to edit this label.
				// In the process something got corrupted (happened a few times).
				// An exception is thrown when we try to edit ANYTHING in the canvas.
				// Since the user never closed that in-place edit facility, we couldn't
				// recover from this situation. Using a naked try-catch seems accept-
				// able here, because apart from the exception nothing bad will happen.
			}
		}


        /// <summary>
        /// Creates a new canvas label with an edit control and runs Validate on it. Returns an
        /// empty list when the control cannot be created.
        /// </summary>
        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
            List<CanvasObject> ret = new List<CanvasObject>();

            GraphicsSkText skText = (GraphicsSkText)node;
            // lock_coords_update is set on the node before the edit control is created.
            skText.lock_coords_update = true;

            // The wait cursor stays up while the edit control is being built.
            using (new CWaitCursor())
            {
                Point3d[] coords = skText.Coords;
                CanvasGraphicsSkText sktext = new CanvasGraphicsSkText(coords[0].x, coords[0].y, coords[1].x, coords[1].y);
                sktext.CanvasLayer = skText.ZLayer;

                sktext.TheCanvas = molRenderer;

                if (!sktext.CreateEditCtrlForTextObject(skText) || sktext.rich_edit == null)
                {
                    // A label whose control failed to build is destroyed rather than returned, so
                    // the caller gets nothing to draw.
                    sktext.Destroy();
                    return ret;
                }

                Validate(skText, sktext);
                ret.Add(sktext);

                // Focus goes to the new control only if editing is allowed, nothing is selected,
                // and the host reports this control as its active one.
                if (molRenderer.HostInstaller.AllowEditFlag)
                {
                    if (molRenderer.selObjectsHash.GetArrayList().Count < 1)
                    {
                        if (molRenderer.HostInstaller.GetActiveHst() == sktext.rich_edit)
                        {
                            sktext.rich_edit.DoSetFocus();
                        }
                    }
                }
            }


            return ret;
        }
    }

    #endregion

}
