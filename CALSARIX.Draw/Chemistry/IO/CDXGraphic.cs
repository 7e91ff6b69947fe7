/*
 * Stores the shape properties read from a CDX graphic object and maps them to drawing styles.
 * GetArrowStyle and GetArrowDir read ArrowType first, or else the head and tail types. GetPenStyle
 * reads LineType, and the two fill methods test flag bits of RectangleType and OvalType. Offset
 * moves the bounding box and every point that has been set by the parent position; running it
 * twice shifts them twice.
 */
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry.IO
{
    /// <summary>
    /// Class for parsing cdx graphic objects.
    /// </summary>
    internal class CDXGraphic : CDXObject
    {
        public CDXGraphic(uint id, uint parentid)
            : base (id, parentid)
        {}

        public int GraphicType { get; set; }
        
        /// <summary>
        /// function used only when graphic type is symbol.
        /// </summary>
        public int SymbolType { get; set; }


        /// <summary>
        /// This value is true, when the parent node of the graphic object is a Fragment
        /// and one of its child is an NamedAlternativGroup .
        /// </summary>
        public bool RepresentsProperty { get; set; }

        /*arrow styles*/
        public int ArrowType { get; set; }
        /// <summary>
        /// Read by GetArrowStyle only when ArrowType is 0 or negative.
        /// </summary>
        public int ArrowShaftType { get; set; }

        /// <summary>
        /// for rectangle shape.
        /// </summary>
        public int RectangleType { get; set; }

        /// <summary>
        /// for round edged rectangle.
        /// </summary>
        public int CornerRadius { get; set; }

        /// <summary>
        /// Gets or sets the type of the oval object.
        /// </summary>
        public int OvalType { get; set; }

        /// <summary>
        /// Gets or sets the orbital type.
        /// </summary>
        public int OrbitalType { get; set; }

        /// <summary>
        /// Gets or sets the type of the bracket.
        /// </summary>
        public int BracketType { get; set; }
        
        public int LipSize { get; set; }

        /// <summary>
        /// Gets or sets the type of the line. 
        /// Default = 0
        /// </summary>
        public int LineType { get; set; }
        public int FadePercent { get; set; }
        /// <summary>
        /// Used by GetArrowStyle only for the Hollow and RetroSynthetic ArrowType values.
        /// </summary>
        public int FillType { get; set; }
        public int ArrowHeadSize { get; set; }
        public int ArrowHeadType { get; set; }
        public int ArrowHeadWidht { get; set; }
        public int ArrowTailType { get; set; }
        public int ArrowShaftSpacing { get; set; }
        /// <summary>
        /// GetArrowDir uses only its sign: zero or negative gives Equilibrium, positive gives
        /// HalfEquilibrium.
        /// </summary>
        public int ArrowEquilibriumRatio { get; set; }

        /// <summary>
        /// These points stay null until they are parsed, and Offset skips any that are null.
        /// </summary>
        public Point3d ArrowHeadPoint { get; set; }
        public Point3d ArrowTailPoint { get; set; }
        public Point3d CenterPoint { get; set; }

        public Point3d MajorAxisEndPoint { get; set; }
        public Point3d MinorAxisEndPoint { get; set; }
        public int? AngularSize { get; set; }

        /// <summary>
        /// A positive ArrowType decides the style on its own; otherwise the style comes from the
        /// head type (or the tail type when the head is Plain or lower) together with the shaft
        /// type.
        /// </summary>
        internal ArrowStyleType GetArrowStyle()
        {
            // simple arrow styles
            if (ArrowType > 0)
            {
                // Hollow and retro-synthetic arrows consult FillType, where any fill other than
                // None gives FilledBlock; unlisted ArrowType values give FilledBow.
                switch (ArrowType)
                {
                    case 1/*kCDXArrowType_HalfHead*/:
                        return ArrowStyleType.FilledHalfTriangle;
                    case 2/*kCDXArrowType_FullHead*/:
                        return ArrowStyleType.FilledBow;
                    case 4/*kCDXArrowType_Resonance*/:
                        return ArrowStyleType.FilledBow;                        
                    case 8/*kCDXArrowType_Equilibrium*/:
                        return ArrowStyleType.FilledHalfTriangle;
                    case 16/*kCDXArrowType_Hollow*/:
                        if (FillType != (int)CDXConstants.CDXGraphicFillType.kCDXGraphicFillType_None)
                            return ArrowStyleType.FilledBlock;
                        else
                            return ArrowStyleType.Block;
                    case 32/*kCDXArrowType_RetroSynthetic*/:
                        if (FillType != (int)CDXConstants.CDXGraphicFillType.kCDXGraphicFillType_None)
                            return ArrowStyleType.FilledBlock;
                        else
                            return ArrowStyleType.OpenBlock;
                    default:
                        return ArrowStyleType.FilledBow;
                }
            }
            //complex ArrowStyles
            int type = ArrowHeadType > (int)CDXConstants.CDXArrowHeadType.kCDXArrowHeadType_Plain ? ArrowHeadType : ArrowTailType;

            // Full and half heads whose shaft type is not Solid, Dashed or Default, and every
            // other head type, break out to the FilledBow fallback.
            switch ((CDXConstants.CDXArrowHeadType)type)
            {
                case CDXConstants.CDXArrowHeadType.kCDXArrowHeadType_Full:
                    switch ((CDXConstants.CDXArrowShaftType)ArrowShaftType)
                    {
                        case CDXConstants.CDXArrowShaftType.kCDXArrowShaftType_Solid:
                            return ArrowStyleType.FilledBow;
                        case CDXConstants.CDXArrowShaftType.kCDXArrowShaftType_Dashed:
                            return ArrowStyleType.OpenBow;
                        case CDXConstants.CDXArrowShaftType.kCDXArrowShaftType_Default:
                            return ArrowStyleType.OpenAngle;
                    }
                    break;
                case CDXConstants.CDXArrowHeadType.kCDXArrowHeadType_HalfLeft:
                case CDXConstants.CDXArrowHeadType.kCDXArrowHeadType_HalfRight:
                    switch ((CDXConstants.CDXArrowShaftType)ArrowShaftType)
                    {
                        case CDXConstants.CDXArrowShaftType.kCDXArrowShaftType_Solid:
                            return ArrowStyleType.FilledHalfBow;
                        case CDXConstants.CDXArrowShaftType.kCDXArrowShaftType_Dashed:
                            return ArrowStyleType.OpenHalfBow;
                        case CDXConstants.CDXArrowShaftType.kCDXArrowShaftType_Default:
                            return ArrowStyleType.OpenHalfAngle;
                    }
                    break;
            }

            return ArrowStyleType.FilledBow;
        }

        /// <summary>
        /// Head and tail types are tested before ArrowType, so setting both returns AtBoth even
        /// when ArrowType names a single-headed arrow; only Equilibrium is singled out.
        /// </summary>
        internal ArrowDirType GetArrowDir()
        {
            // With both ends set and an Equilibrium ArrowType, a ratio of 0 or less gives
            // Equilibrium and a positive ratio gives HalfEquilibrium; with only the head set the
            // result is AtFirst, and with only the tail set it is AtSecond.
            if (ArrowHeadType > (int)CDXConstants.CDXArrowHeadType.kCDXArrowHeadType_Plain && ArrowTailType > (int)CDXConstants.CDXArrowHeadType.kCDXArrowHeadType_Plain)
            {
                if (ArrowType == (int) CDXConstants.CDXArrowType.kCDXArrowType_Equilibrium)
                {
                    if (ArrowEquilibriumRatio <= 0)
                        return ArrowDirType.Equilibrium;
                    
                    return ArrowDirType.HalfEquilibrium;
                }
                else
                    return ArrowDirType.AtBoth;
            }
            else if (ArrowHeadType > (int)CDXConstants.CDXArrowHeadType.kCDXArrowHeadType_Plain)
                return ArrowDirType.AtFirst;
            else if (ArrowTailType > (int)CDXConstants.CDXArrowHeadType.kCDXArrowHeadType_Plain)
                return ArrowDirType.AtSecond;
            else if (ArrowType > 0)
            {
                // Without head or tail types, the legacy ArrowType decides: Hollow, FullHead,
                // HalfHead and RetroSynthetic give AtSecond, while unlisted types and ArrowType 0
                // or lower return No.
                switch (ArrowType)
                {
                    case (int)CDXConstants.CDXArrowType.kCDXArrowType_Hollow:
                    case (int)CDXConstants.CDXArrowType.kCDXArrowType_FullHead:
                    case (int)CDXConstants.CDXArrowType.kCDXArrowType_HalfHead:
                    case (int)CDXConstants.CDXArrowType.kCDXArrowType_RetroSynthetic:
                        return ArrowDirType.AtSecond;
                    case (int)CDXConstants.CDXArrowType.kCDXArrowType_Resonance:
                        return ArrowDirType.AtBoth;
                    case (int)CDXConstants.CDXArrowType.kCDXArrowType_Equilibrium:
                        return ArrowDirType.Equilibrium;
                }
            }            

            return ArrowDirType.No;
        }

        /// <summary>
        /// Solid and Bold give Solid; otherwise any value with the Dashed bit set gives Dash, and
        /// everything else falls back to Solid.
        /// </summary>
        internal DashStyle GetPenStyle()
        {
            if (LineType == (int)CDXConstants.CDXGraphicLineType.kCDXGraphicLineType_Solid || 
                LineType == (int)CDXConstants.CDXGraphicLineType.kCDXGraphicLineType_Bold)
                return DashStyle.Solid;
            else if ((LineType & (int)CDXConstants.CDXGraphicLineType.kCDXGraphicLineType_Dashed) > 0)
                return DashStyle.Dash;

            return DashStyle.Solid;
        }

        /// <summary>
        /// Only the Filled bit matters; other rectangle flags are ignored.
        /// </summary>
        internal ChemGraphicsObject.FillStyles GetFillStyle()
        {
            if ((RectangleType & (int)CDXConstants.CDXGraphicRectangleType.kCDXGraphicRectangleType_Filled) != 0)
                return ChemGraphicsObject.FillStyles.SOLID;

            return ChemGraphicsObject.FillStyles.NONE;
        }

        /// <summary>
        /// The same bit test as GetFillStyle, applied to OvalType.
        /// </summary>
        internal ChemGraphicsObject.FillStyles GetOvalFillStyle()
        {
            if ((OvalType & (int)CDXConstants.CDXGraphicOvalType.kCDXGraphicOvalType_Filled) != 0)
                return ChemGraphicsObject.FillStyles.SOLID;

            return ChemGraphicsObject.FillStyles.NONE;
        }

        /// <summary>
        /// The base call moves BoundingRect; each of the five points is translated only when set,
        /// so unset points stay null.
        /// </summary>
        internal override void Offset(System.Drawing.Point parentPosition)
        {
            base.Offset(parentPosition);

            if (CenterPoint != null)
            {
                CenterPoint.Translate(parentPosition.X, parentPosition.Y);
            }
            if (MajorAxisEndPoint != null)
            {
                MajorAxisEndPoint.Translate(parentPosition.X, parentPosition.Y);
            }
            if (MinorAxisEndPoint != null)
            {
                MinorAxisEndPoint.Translate(parentPosition.X, parentPosition.Y);
            }
            if(ArrowHeadPoint != null)
            {
                ArrowHeadPoint.Translate(parentPosition.X, parentPosition.Y);
            }
            if (ArrowTailPoint != null)
            {
                ArrowTailPoint.Translate(parentPosition.X, parentPosition.Y);
            }
        }
    }
}
