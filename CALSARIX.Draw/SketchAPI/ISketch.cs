using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using CALSARIX.Draw;
using CALSARIX.Draw.Chemistry;
using Atom = CALSARIX.Draw.Chemistry.Atom;

namespace CALSARIX.Draw.SketchAPI
{
    /// <summary>
    /// Factory and container for sketch objects; each Create method builds one content item.
    /// </summary>
    public interface ISketch
    {
        #region ----- structural elements -----

        IFragment CreateFragment(
            Fragment theFragment,
            PointF origin);

        /// <summary>
        /// Line thickness is given in points, as it is for every Create method here.
        /// </summary>
        IReactionArrow CreateReactionArrow(
            PointF first,
            PointF second,
            ArrowDirType arrowDirType,
            ArrowStyleType arrowStyleType,
            Color color,
            int lineThicknessInPoints);

        IReactionPlus CreateReactionPlus(
            PointF location);

        IGraphicsRectangle CreateGraphicsRectangle(
            PointF origin,
            SizeF size,
            Color foregroundColor,
            Color backgroundColor,
            int lineThicknessInPoints);

        IGraphicsEllipse CreateGraphicsEllipse(
            PointF origin,
            SizeF size,
            Color foregroundColor,
            Color backgroundColor,
            int lineThicknessInPoints);

        IGraphicsRoundedRectangle CreateGraphicsRoundedRectangle(
            PointF origin,
            SizeF size,
            SizeF curvature,
            Color foregroundColor,
            Color backgroundColor,
            int lineThicknessInPoints);

        IGraphicsLine CreateGraphicsLine(
            PointF first,
            PointF second,
            ArrowDirType arrowDirType,
            ArrowStyleType arrowStyleType,
            Color color,
            int lineThicknessInPoints);

        /// <summary>
        /// Angles are in radians, so pi/2 is a quarter turn.
        /// </summary>
        IGraphicsArc CreateGraphicsArc(
            PointF origin,
            SizeF size,
            float startAngleInRadians,
            float endAngleInRadians,
            ArrowDirType arrowDirType,
            ArrowStyleType arrowStyleType,
            Color color,
            int lineThicknessInPoints);

        /// <summary>
        /// Size is one float because the arc belongs to a circle.
        /// </summary>
        IGraphicsCircularArc CreateGraphicsCircularArc(
            PointF origin,
            float size, 
            float startAngleInRadians,
            float endAngleInRadians,
            ArrowDirType arrowDirType,
            ArrowStyleType arrowStyleType,
            Color color,
            int lineThicknessInPoints);

        /// <summary>
        /// The points give the bracket outline; armLength sets the turned-in ends.
        /// </summary>
        IGraphicsBracketRectangle CreateGraphicsBracketRectangle(
            PointF[] points,
            double armLength,
            Color color, 
            bool curved);

        /// <summary>
        /// rtfText is rich text, as it is for IGraphicsSketchText.Text.
        /// </summary>
        IGraphicsSketchText CreateGraphicsSketchText(
            RectangleF rect,
            string rtfText,
            Color foregroundColor,
            Color backgroundColor,
            bool autoWrapAllowed,
            TextAlignType text_align,
            bool formula_mode,
            bool transparent);

        /// <summary>
        /// Gets the rectangle encompassing the page. The dimensions
        /// are determined by the shortest side of the chemical graphic
        /// bounding rectangle of the sketch, plus 10 points margin on each
        /// side.
        /// Content objects may be any size, including smaller than
        /// the page, and possibly outside the page rectangle.
        /// This means you should inspect the individual content
        /// rectangles to determine whether they all reside within 
        /// the page rectangle.
        /// User interface renditors need to use standard screen 
        /// coordinates. You need to add an offset to the page rectangle
        /// to provide screen coordinates from the 0,0 origin.
        /// Printer drivers need to come up with graphics
        /// values that 0,0 is in the top left corner of the content
        /// area. You need to subtract the origin values to
        /// arrive a page-relative offset from the 0,0 origin. <br></br>
        /// Nonetheless, the 0,0 origin of sketches will always be located
        /// the same. The context renditor lets the user cause the printed
        /// page rectangle to begin beyond 0,0 relative to the page
        /// itself, such as 0.25 inches or 5 pixels.
        /// </summary>
        RectangleF PageRectangle { get; }

        /// <summary>
        /// Accesses the size of the page. Setting the size to something
        /// less than that dictated by the chemistry graphic rectangle
        /// plus 10 points margin on each side is illegal.
        /// </summary>
        SizeF PageSize { get; set; }

        /// <summary>
        /// Not typed, so items must be cast to ISketchContent or one of its subtypes.
        /// </summary>
        ICollection Contents { get; }

        /// <summary>
        /// Returns whether the item was added.
        /// </summary>
        bool AddToContents(ISketchContent toAdd);

        bool RemoveFromContents(ISketchContent toRemove);

        /// <summary>
        /// Filters by type name given as text; a name that matches no type gives no items.
        /// </summary>
        ICollection GetContentsOfType(string theTypeString);

        /// <summary>
        /// Hidden from IntelliSense; as its name shows, it returns a clone and not the live
        /// molecule.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        Molecule MoleculeClone
        {
            [EditorBrowsable( EditorBrowsableState.Never )]
            get;
        }

        /// <summary>
        /// Checks on the kind of content: reaction, empty, no structure, or sketch items.
        /// </summary>
        bool IsReaction();
        bool IsEmpty();
        bool IsNoStructure();
        bool HasSketchContents();
        #endregion // structural elements

        #region ----- serialization -----
        /// <summary>
        /// Stream contents as one of two supported formats
        /// </summary>
        Stream GetContentsAsStream(string format);

        #endregion // serialization
    }
}
