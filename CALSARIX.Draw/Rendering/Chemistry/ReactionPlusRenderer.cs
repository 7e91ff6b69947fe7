/*
 * Draws a reaction plus sign as one centred "+" text on the reaction layer. Its size comes from
 * the object's own font settings, scaled against a 1 cm standard bond length.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Renderer.Preferences.TypeEditors;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class ReactionPlusRenderer : ObjectRenderer
    {
        /// <summary>
        /// Reference bond length passed to ScaleFontToBondLength for every plus sign.
        /// </summary>
        private readonly static NumberUnit defaultStandardBondLengthWithUnit = new NumberUnit(1, Units.Cm);
        public ReactionPlusRenderer() : base(ReactionPlus.OTYPE)
        {
        }

        /// <summary>
        /// Make a list of CanvasObjects from the given ChemObject.
        /// </summary>
        /// <returns>list of CanvasObjects</returns>
        public override List<CanvasObject> GetCanvasObjects(Node plusObject)
        {
            var reactionPlus = (ReactionPlus)plusObject;
            // The size is carried in tenths here and divided back by ten further down.
            var size = reactionPlus.Size * 10;
            var fontFamily = prefs.ChemLabelFont.FontFamily;
            reactionPlus.GetFontFamilyAndSize(ref fontFamily, ref size);
            var fontStyle = reactionPlus.GetFontStyle(prefs.ChemLabelFont.Style);

            // A zero size falls back to the atom label size plus 8; for example, AtomLabelFontSize
            // 10 gives 180 tenths, which is 18.
            if (size == 0)
                size = prefs.AtomLabelFontSize * 10 + 80;
            var fsize = (float)(size / 10.0);
            if (reactionPlus != null)
                fsize = reactionPlus.ScaleFontToBondLength(fsize, defaultStandardBondLengthWithUnit.NumberInDecipoint);

            var coordinate = reactionPlus.Coordinate;
            var penColor = reactionPlus.PenColor;
            // An empty pen colour falls back to the renderer's foreground colour.
            if (penColor == Color.Empty)
                penColor = molRenderer.prefs.ForeColor;
            var text = new CanvasText(coordinate.x, coordinate.y, fsize, molRenderer, "+", CanvasText.Center, fontFamily,
                fontStyle, penColor);
            text.CanvasLayer = MoleculeRenderer.REACTION_LAYER;
            text.Highlighted = false;
            return new List<CanvasObject> { text };
        }
    }
}
