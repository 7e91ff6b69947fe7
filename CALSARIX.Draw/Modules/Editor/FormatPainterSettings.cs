/*
 * Groups formatting values as plain public fields: text and pen colours, dash style, pen width and
 * unit, average bond length, and atom display settings.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Modules.Editor
{
    public struct FormatPainterSettings
    {
        public Color ForeColor;

        public Color PenColor;
        public DashStyle PenStyle;
        /// <summary>
        /// PenWidth is a byte, so it holds only 0 to 255.
        /// </summary>
        public byte PenWidth;
        public ChemGraphicsObject.PenWidthUnits PenWidthUnit;
        public double AverageBondLength;
        
        public bool AtomCarbonExplicit;
        public Atom.HDisplayEnum AtomDisplayHydrogens;
        public int AtomSize;
        public Color AtomPenColor;
        public Atom.HPositionEnum AtomHPosition;
    }
}
