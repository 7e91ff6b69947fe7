/*
 * Draws the translucent highlight for multi-end atoms, the atoms in a one-to-any bond or an
 * undefined one-to-all bond. GetCanvasObjects first picks an outline color: the atom's pen color,
 * else a color cached on an atom of its Markush set, else one of four substituent colors. That
 * last choice depends on how many earlier multi-end atoms of the fragment there are, counting each
 * set once, and the result is cached on the atom through sgcolor. It then draws a shape at the
 * atom and, once per set, groups the atom's child atoms into bonded chains and covers each chain
 * with a circle, thick line or ring polygon. The Draw helpers each return a one-element list on
 * the atom layer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer;
using Preferences = CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    [EditorBrowsable(EditorBrowsableState.Never)] // for internal use only
    class OneToManyAtomRenderer : ObjectRenderer
    {
        /// <summary>
        /// Property key under which the chosen outline color is stored on an atom, so later atoms
        /// of the same Markush set read it back and share the color.
        /// </summary>
        private NodeProperty sgcolor = NodeProperty.Create("SMMX:sgroup color for multiend bond", 1);
        /// <summary>
        /// Registers this renderer for atom objects through the base constructor.
        /// </summary>
        public OneToManyAtomRenderer() : base(Atom.OTYPE) {}

        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
            List<CanvasObject> list = new List<CanvasObject>();
            Atom atom = (Atom) node;
            Color outlineColor = Color.Empty;
            Fragment fragment = null;
            // The fragment, and with it the bond length that scales the highlight, is found
            // through the atom's first child atom; without a fragment the standard bond length
            // from preferences is used. For example, a border factor of 0.2 and a bond length of
            // 40 give a radius of 8.
            Atom child = atom.GetChild(Atom.OTYPE) as Atom;
            if (child != null)
                fragment = child.GetParent(Fragment.OTYPE) as Fragment;
            double radius;
            if (fragment != null)
                radius = prefs.AtomBoxBorder * fragment.ModeBondLength;
            else
                radius = prefs.AtomBoxBorder * molRenderer.Preferences.StandardBondLength;
            // Only the first parent data sgroup whose field description is
            // "SMMX:CALSARIX_MARKUSH_SET" is taken as the Markush set.
            ArrayList parentSgroups = atom.GetParentsOfType(Sgroup.OTYPE);
            Sgroup markushSgroup = null;
            if (parentSgroups != null)
            {
                foreach (Sgroup sgroup in parentSgroups)
                {
                    if (sgroup.Type == "DAT" && sgroup.FieldDescription.Equals("SMMX:CALSARIX_MARKUSH_SET"))
                    {
                        markushSgroup = sgroup;
                        break;
                    }
                }
            }

            // An explicit pen color wins over every derived color and is not cached.
            if (atom.HasProperty(ChemGraphicsObject.PEN_COLOR))
            {
                outlineColor = atom.PenColor;
            }
            else
            {
                if (markushSgroup != null)
                {
                    // Takes the first color cached by any atom of the same set, so all members of
                    // a set draw alike.
                    foreach (Atom sgroupAtom in markushSgroup.GetChildrenOfType(Atom.OTYPE))
                    {
                        if (sgroupAtom.HasProperty(sgcolor))
                        {
                            outlineColor = (Color)sgroupAtom.GetProperty(sgcolor);
                            break;
                        }
                    }
                }

                if (outlineColor == Color.Empty)
                {
                    // Counts the multi-end one-to-any atoms without a pen color that come before
                    // this atom in fragment order, stopping when this atom is reached. An atom
                    // whose Markush set was already counted decrements and then increments, so
                    // each set adds only one.
                    int colorIndex = 0;
                    if (fragment != null)
                    {
                        ArrayList seenSgroups = new ArrayList();
                        foreach (Atom previous in fragment.GetChildrenOfType(Atom.OTYPE))
                        {
                            if (atom == previous)
                                break;
                            if (previous.MultiEndAtom && previous.HasOneToAnyBond && !previous.HasProperty(ChemGraphicsObject.PEN_COLOR))
                            {
                                ArrayList previousSgroups = previous.GetParentsOfType(Sgroup.OTYPE);
                                if (previousSgroups != null)
                                {
                                    foreach (Sgroup sgroup in previousSgroups)
                                    {
                                        if (sgroup.Type == "DAT" && sgroup.FieldDescription.Equals("SMMX:CALSARIX_MARKUSH_SET"))
                                        {
                                            if (seenSgroups.Contains(sgroup))
                                            {
                                                --colorIndex;
                                                break;
                                            }
                                            seenSgroups.Add(sgroup);
                                            break;
                                        }
                                    }
                                }
                                // Example: earlier atoms A and B in set S and C in no set give +1,
                                // then -1+1, then +1, so colorIndex ends at 2.
                                ++colorIndex;
                            }
                        }
                        // The index cycles through four colors: 0 and 4 give substituent color 1,
                        // 1 gives color 2, 2 gives color 3, and so on.
                        switch (colorIndex % 4)
                        {
                            case 1:
                                outlineColor = prefs.ColorForMarkushSubstituent2;
                                break;
                            case 2:
                                outlineColor = prefs.ColorForMarkushSubstituent3;
                                break;
                            case 3:
                                outlineColor = prefs.ColorForMarkushSubstituent4;
                                break;
                            default:
                                outlineColor = prefs.ColorForMarkushSubstituent1;
                                break;
                        }
                        // The color is cached only for set members, which is what lets the lookup
                        // above find it for the other atoms of the set.
                        if (markushSgroup != null)
                            atom.SetProperty(this.sgcolor, outlineColor);
                    }
                    else
                        outlineColor = Color.White;
                }
            }
            // The fill keeps the outline's RGB at alpha 64 of 255, about a quarter opacity.
            Color fillColor = Color.FromArgb(64, outlineColor.R, outlineColor.G, outlineColor.B);
            // An atom whose multi-end set is undefined gets a gradient circle filled with the
            // outline color. A defined one gets the preferred shape, with a transparent outline
            // and the translucent fill, plus the chain highlights below.
            if (!atom.MultiEndAtomDefined)
            {
                list.AddRange(DrawMultiUndefinedBeadAtom(atom, outlineColor, outlineColor, radius));
            }
            else
            {
                switch (prefs.AttachmentPointShape)
                {
                    case Preferences.AttachmentPointShape.Square:
                        list.AddRange(DrawSquare(atom, Color.Transparent, fillColor, radius));
                        break;
                    case Preferences.AttachmentPointShape.Star:
                        list.AddRange(DrawStar(atom, Color.Transparent, fillColor, radius));
                        break;
                    default:
                        list.AddRange(DrawCircle(atom, Color.Transparent, fillColor, radius));
                        break;
                }
                CanvasObject canvasObject = null;
                // Every atom outside a Markush set draws chain highlights. Within a set, only the
                // atom returned by the set's GetChild(Atom.OTYPE) draws them, so a shared set is
                // covered once.
                if (markushSgroup == null || markushSgroup.GetChild(Atom.OTYPE) == atom)
                {
                    ArrayList children = atom.GetChildrenOfType(Atom.OTYPE);
                    if (children != null && children.Count > 0)
                    {
                        // Each chain is an ordered list of child atoms in which neighbours are
                        // bonded, so a chain can be drawn as one polyline.
                        List<List<Atom>> chains = new List<List<Atom>>();
                        foreach (Atom member in children)
                        {
                            bool found = false;
                            foreach (List<Atom> existing in chains)
                            {
                                if (existing.Contains(member))
                                {
                                    found = true;
                                    break;
                                }
                            }
                            // A new member bonded to the first atom of a chain is prepended, one
                            // bonded to the last atom is appended, and one bonded to an inner atom
                            // starts a two-atom branch [member, inner atom]. An unbonded member
                            // starts its own chain. For example, children A, B, C bonded A-B-C in
                            // that order build [A], then [B, A], then [C, B, A].
                            if (!found)
                            {
                                for (int chainIndex = 0; chainIndex < chains.Count; ++chainIndex)
                                {
                                    List<Atom> chain = chains[chainIndex];
                                    for (int atomIndex = 0; atomIndex < chain.Count; ++atomIndex)
                                    {
                                        Atom chainAtom = chain[atomIndex];
                                        if (chainAtom != null && chainAtom.BondCount > 0)
                                        {
                                            foreach (Bond bond in chainAtom.GetParentsOfType(Bond.OTYPE))
                                            {
                                                if (bond.GetOtherAtom(chainAtom) == member)
                                                {
                                                    if (atomIndex == 0)
                                                        chain.Insert(0, member);
                                                    else if (atomIndex == chain.Count - 1)
                                                    {
                                                        chain.Add(member);
                                                    }
                                                    else
                                                    {
                                                        List<Atom> branch = new List<Atom>();
                                                        branch.Add(member);
                                                        branch.Add(chainAtom);
                                                        chains.Add(branch);
                                                    }
                                                    found = true;
                                                    break;
                                                }
                                            }
                                            if (found)
                                                break;
                                        }
                                    }
                                }
                                if (!found)
                                {
                                    List<Atom> single = new List<Atom>();
                                    single.Add(member);
                                    chains.Add(single);
                                }
                            }
                        }
                        // Scanning from the last chain backward, each multi-atom tail is merged
                        // into the nearest earlier multi-atom head that shares an end atom, and
                        // the tail is then removed. The shared copy is dropped and the order
                        // reversed where needed so the path stays continuous. Heads with no shared
                        // end are skipped through continue.
                        if (chains.Count > 1)
                        {
                            for (int tailIndex = chains.Count - 1; tailIndex > 0; --tailIndex)
                            {
                                List<Atom> tail = chains[tailIndex];
                                if (tail.Count > 1)
                                {
                                    for (int headIndex = tailIndex - 1; headIndex >= 0; --headIndex)
                                    {
                                        List<Atom> head = chains[headIndex];
                                        if (head.Count > 1)
                                        {
                                            // Example: head [B, X] and tail [B, Y] share their
                                            // first atom, so the tail shrinks to [Y] and is
                                            // prepended, giving [Y, B, X].
                                            if (tail[0] == head[0])
                                            {
                                                tail.RemoveAt(0);
                                                tail.Reverse();
                                                head.InsertRange(0, tail);
                                            }
                                            else if (tail[tail.Count - 1] == head[0])
                                            {
                                                tail.RemoveAt(tail.Count - 1);
                                                head.InsertRange(0, tail);
                                            }
                                            else if (tail[0] == head[head.Count - 1])
                                            {
                                                head.RemoveAt(head.Count - 1);
                                                head.AddRange(tail);
                                            }
                                            else
                                            {
                                                if (tail[tail.Count - 1] != head[head.Count - 1])
                                                    continue;
                                                head.RemoveAt(head.Count - 1);
                                                tail.Reverse();
                                                head.AddRange(tail);
                                            }
                                            chains.RemoveAt(tailIndex);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        foreach (List<Atom> chain in chains)
                        {
                            // A lone atom gets a circle of the highlight radius centred on it.
                            if (chain.Count == 1)
                            {
                                Atom single = chain[0];
                                canvasObject = new CanvasCircle(single.Xyz.x, single.Xyz.y, radius, fillColor, Color.Transparent);
                                canvasObject.Visible = true;
                                canvasObject.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                                canvasObject.Selectable = false;
                                list.Add(canvasObject);
                            }
                            else
                            {
                                double[] data = new double[chain.Count * 2];
                                int count = 0;
                                int position;
                                // An atom hidden in a contracted abbreviation is drawn at the
                                // abbreviation's data coordinate when the abbreviation has no
                                // bonds or one of its bonds contains the atom. Otherwise the atom
                                // is left out and count is stepped back so its slot is reused.
                                for (position = 0; position < chain.Count; ++position)
                                {
                                    if (Sgroup.ObjectInContractedAbbrev(chain[position]))
                                    {
                                        Sgroup abbrev = chain[position].GetAbbrevSgroupParent();
                                        bool bonded = abbrev.BondCount <= 0;
                                        if (!bonded)
                                        {
                                            foreach (Bond bond in abbrev.Bonds)
                                            {
                                                if (bond.HasChild(chain[position]))
                                                {
                                                    bonded = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if (bonded)
                                        {
                                            data[2 * count] = abbrev.DataCoord.x;
                                            data[2 * count + 1] = abbrev.DataCoord.y;
                                        }
                                        else
                                            --count;
                                    }
                                    else
                                    {
                                        data[2 * count] = chain[position].Xyz.x;
                                        data[2 * count + 1] = chain[position].Xyz.y;
                                    }
                                    ++count;
                                }
                                // Slots of skipped atoms are trimmed, so data holds exactly count
                                // coordinate pairs.
                                if (count < position)
                                    Array.Resize<double>(ref data, count * 2);
                                // One surviving point becomes a circle; when no points survive,
                                // nothing is drawn for the chain.
                                if (data.Length == 2)
                                {
                                    canvasObject = new CanvasCircle(data[0], data[1], radius, fillColor, Color.Transparent);
                                    canvasObject.Visible = true;
                                    canvasObject.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                                    canvasObject.Selectable = false;
                                    list.Add(canvasObject);
                                }
                                else if (data.Length > 2)
                                {

                                    // A chain of more than two atoms whose ends are bonded is a
                                    // ring and becomes a closed polygon; otherwise two points give
                                    // a line and more give a polyline. Each uses a stroke of twice
                                    // the radius truncated to an integer, so a radius of 8.4 gives
                                    // 16 and the band roughly matches the circles' diameter.
                                    if (chain.Count > 2 && chain[0].HasBondToAtom(chain[chain.Count - 1]))
                                    {
                                        canvasObject = new CanvasPolygon(data, Color.Empty, fillColor)
                                        {
                                            LineWidth = (int)(radius * 2.0)
                                        };
                                        ((CanvasPolygon)canvasObject).LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                                    }
                                    else if (data.Length == 4)
                                    {
                                        canvasObject = new CanvasLine(data[0], data[1], data[2], data[3], fillColor)
                                        {
                                            LineWidth = (int)(radius * 2.0)
                                        };
                                    }
                                    else
                                    {
                                        canvasObject = new CanvasLine(data, fillColor)
                                        {
                                            LineWidth = (int)(radius * 2.0)
                                        };
                                    }
                                    canvasObject.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                                    canvasObject.Selectable = false;
                                    list.Add(canvasObject);
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Draws a gradient circle of radius LabelHeight at the atom, running from fillColor to the
        /// foreground color.
        /// </summary>
        private List<CanvasObject> DrawMultiUndefinedBeadAtom(
          Atom a,
          Color outlineColor,
          Color fillColor,
          double LabelHeight)
        {
            List<CanvasObject> canvasObjectList = new List<CanvasObject>();
            CanvasGradientCircle canvasGradientCircle = new CanvasGradientCircle(a.Xyz.x, a.Xyz.y, LabelHeight, fillColor, prefs.ForeColor);
            canvasGradientCircle.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
            canvasObjectList.Add(canvasGradientCircle);
            return canvasObjectList;
        }

        /// <summary>
        /// LabelHeight is used as the radius; the circle is centred on the atom with the given fill
        /// and outline.
        /// </summary>
        private List<CanvasObject> DrawCircle(
          Atom a,
          Color outlineColor,
          Color fillColor,
          double LabelHeight)
        {
            List<CanvasObject> canvasObjectList = new List<CanvasObject>();
            CanvasCircle canvasCircle = new CanvasCircle(a.Xyz.x, a.Xyz.y, LabelHeight, fillColor, outlineColor);
            canvasCircle.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
            canvasObjectList.Add(canvasCircle);
            return canvasObjectList;
        }

        /// <summary>
        /// An axis-aligned square centred on the atom with half-side LabelHeight, so each side is
        /// twice LabelHeight long.
        /// </summary>
        private List<CanvasObject> DrawSquare(
          Atom a,
          Color outlineColor,
          Color fillColor,
          double LabelHeight)
        {
            List<CanvasObject> canvasObjectList = new List<CanvasObject>();
            CanvasPolygon canvasPolygon = new CanvasPolygon();
            double d1 = a.Xyz.x;
            double d2 = a.Xyz.y;
            
            canvasPolygon.Points = new Point3d[4]
            {
            new Point3d(d1 - LabelHeight, d2 - LabelHeight),
            new Point3d(d1 + LabelHeight, d2 - LabelHeight),
            new Point3d(d1 + LabelHeight, d2 + LabelHeight),
            new Point3d(d1 - LabelHeight, d2 + LabelHeight)
            };
            
            canvasPolygon.FillColor = fillColor;
            canvasPolygon.OutlineColor = outlineColor;
            canvasPolygon.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
            canvasObjectList.Add(canvasPolygon);
            return canvasObjectList;
        }

        /// <summary>
        /// A seven-pointed star of 14 vertices that alternate between outer tips and inner corners.
        /// The vertices are laid out on a grid of about ±250 and scaled by LabelHeight / 250, so
        /// the first tip lies LabelHeight from the centre along negative y; for example,
        /// LabelHeight 10 puts it at (centerX, centerY - 10).
        /// </summary>
        private List<CanvasObject> DrawStar(
          Atom a,
          Color outlineColor,
          Color fillColor,
          double LabelHeight)
        {
            List<CanvasObject> canvasObjectList = new List<CanvasObject>();
            CanvasPolygon canvasPolygon = new CanvasPolygon();
            double centerX = a.Xyz.x;
            double centerY = a.Xyz.y;
            Point3d[] points = new Point3d[14];
            int index = 0;
            double scale = LabelHeight / 250.0;
            points[index++] = new Point3d(centerX + scale * 0.0, centerY + scale * -250.0);
            points[index++] = new Point3d(centerX + scale * 38.0, centerY + scale * -81.0);
            points[index++] = new Point3d(centerX + scale * 197.0, centerY + scale * -157.0);

            points[index++] = new Point3d(centerX + scale * 88.0, centerY + scale * -20.0);
            points[index++] = new Point3d(centerX + scale * 243.0, centerY + scale * 55.0);
            points[index++] = new Point3d(centerX + scale * 67.0, centerY + scale * 55.0);

            points[index++] = new Point3d(centerX + scale * 107.0, centerY + scale * 228.0);
            points[index++] = new Point3d(centerX + scale * -1.0, centerY + scale * 92.0);
            points[index++] = new Point3d(centerX + scale * -112.0, centerY + scale * 228.0);

            points[index++] = new Point3d(centerX + scale * -72.0, centerY + scale * 55.0);
            points[index++] = new Point3d(centerX + scale * -246.0, centerY + scale * 55.0);
            points[index++] = new Point3d(centerX + scale * -91.0, centerY + scale * -20.0);

            points[index++] = new Point3d(centerX + scale * -196.0, centerY + scale * -157.0);
            points[index] = new Point3d(centerX + scale * -40.0, centerY + scale * -81.0);
            canvasPolygon.Points = points;
            canvasPolygon.SelectMarkStyle = 3;
            canvasPolygon.FillColor = fillColor;
            canvasPolygon.OutlineColor = outlineColor;
            canvasPolygon.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
            canvasObjectList.Add(canvasPolygon);
            return canvasObjectList;
        }
        /// <summary>
        /// An atom qualifies when it is multi-end and either has a one-to-any bond, or has a
        /// one-to-all bond while its multi-end set is undefined. Because &amp;&amp; binds tighter
        /// than ||, the undefined test applies only to the one-to-all case.
        /// </summary>
        public override bool ShouldRender(Node node)
        {
            if (!(node is Atom))
                return false;
            Atom atom = node as Atom;
            return atom.MultiEndAtom && (atom.HasOneToAnyBond || atom.HasOneToAllBond && !atom.MultiEndAtomDefined);
        }
    }

}
