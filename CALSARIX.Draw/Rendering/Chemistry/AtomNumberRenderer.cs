/*
 * Draws an atom's number as a small text label beside each atom that carries the display-number
 * property. ShouldRender filters the atoms. GetCanvasObjects validates the atom and its bonds,
 * chooses a color and, for a positive number, calls DrawAtomNum. DrawAtomNum builds the text
 * through the molecule renderer, asks that renderer for a free spot near the atom and moves the
 * text there. Text creation and placement both go through the shared molRenderer and prefs of the
 * base class.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering.Chemistry;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    [EditorBrowsable( EditorBrowsableState.Never )]
    internal class AtomNumberRenderer : ObjectRenderer
    {
        public const string ATOM_RENDER_TAG_NUMBER = "atom_render_number";

        public AtomNumberRenderer() : base(CALSARIX.Draw.Chemistry.Atom.OTYPE)
        {
        }

        /// <summary>
        /// Tells whether this renderer should render the supplied object.
        /// Should be overridden by subclasses to add additional behavior.
        /// </summary>
        public override bool ShouldRender(Node node)
        {
            bool retVal = false;
            Atom atom = node as Atom;
            Molecule mol = molRenderer.Molecule;

            // Ring atoms and atoms hidden inside a contracted abbreviation get no number even when
            // they carry DISPLAYNUMBER, and a node that is not an Atom also returns false.
            if (atom != null && !atom.Ring_Atom && !Sgroup.ObjectInContractedAbbrev(atom, prefs.DisplaySulfurInCysSequence))
            {
                retVal = atom.HasProperty(Atom.DISPLAYNUMBER);
            }
            return retVal;
        }

        private CanvasText DrawAtomNum(Atom a, Color drawColor, string atomNum, double font_height)
        {
            // Numbers are drawn at 85% of the passed height, so a font height of 10 gives 8.5.
            double exponentHeightAdj = font_height * .85;
            
            BoundingBox first = new BoundingBox();
            CanvasText tString = molRenderer.GetText(a, this, a.Xyz.x, a.Xyz.y, (float)exponentHeightAdj,
                atomNum, Rendering.MoleculeRenderer.CENTER_JUSTIFY_LABEL, drawColor, first);
            // The text was created centered on the atom, so its Width and Height are the box to
            // place; it is made invisible while the placement search runs and visible again
            // afterwards.
            tString.Visible = false;
            Point3d p = molRenderer.FindBestLocationForBoxNearAtom(a, tString.Width, tString.Height,molRenderer.Preferences.StandardBondLength);
            tString.Visible = true;
            // Translating by the difference between the found point and the atom position moves
            // the text's center from the atom onto that point.
            tString.Translate(p.x - a.Xyz.x, p.y - a.Xyz.y);
            // The tag marks this text as an atom number among the canvas objects.
            tString.AddTag(ATOM_RENDER_TAG_NUMBER);
            first.IncorporateBoundingBox(tString.Points[0], tString.Points[2]);
            return tString;
        }

        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
            List<CanvasObject> retValue = new List<CanvasObject>();
            Atom a = (Atom)node;
            // The atom and each of its bonds are validated before the number is placed next to
            // them.
            molRenderer.ValidateFoundationObject(a);

            ArrayList bonds = a.Bonds;
            if (bonds != null)
            {
                foreach (Bond b in bonds)
                {
                    molRenderer.ValidateFoundationObject(b);
                }
            }

            // Later steps override earlier ones, so attachment points are always red, then a
            // highlight color applies, then the atom's own pen color, and the default foreground
            // color is the last fallback.
            Color color = a.PenColor;
            if (color == Color.Empty)
                color = molRenderer.prefs.ForeColor;

            HighlightInfo hi = a.GetParent(HighlightInfo.OTYPE) as HighlightInfo;
            if (hi != null)
            {
                Color hicolor = hi.HighlightColor;
                // A highlight without its own color uses the preference color; if that is empty
                // too, the color chosen above stays.
                if (hicolor == Color.Empty) hicolor = prefs.HighlightColor;
                if (hicolor != Color.Empty) color = hicolor;
            }

            if (a.AttachmentPoint)
            {
                color = Color.Red;
            }

            int fontTenths = prefs.AtomLabelFontSize * 10;
            FontFamily family = prefs.ChemLabelFont.FontFamily;
            a.GetFontFamilyAndSize(ref family, ref fontTenths);
            double font_height = prefs.AtomLabelFontSize;
            
            int atomNumber = a.Number;
            // A zero or negative number produces no text, so the returned list is empty.
            if (atomNumber > 0)
            {
                string text = atomNumber.ToString();
                CanvasText t = DrawAtomNum(a, color, text, font_height);
                if (t != null) 
                    retValue.Add(t);
            }

            return retValue;
        }

        /// <summary>
        /// Called by Render() before beginning the rendering process.
        /// </summary>
        public override void PreRenderHook()
        {
            base.PreRenderHook();
        }
    }
}
