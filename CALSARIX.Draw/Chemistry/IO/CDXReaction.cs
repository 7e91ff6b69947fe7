using System;
using System.Collections;
using System.Collections.Generic;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry.IO {
    /// <summary>
    /// Holds the reactant, product, arrow, plus and atom-map id lists of one reaction step, then
    /// builds fragments for them and can lay the scheme out in one row.
    /// </summary>
    internal class CDXReaction : CDXObject {
        private List<uint> reactants = new List<uint>();
        private List<uint> products = new List<uint>();
        private List<uint> arrows = new List<uint>();
        private List<uint> pluses = new List<uint>();
        private List<uint> atomMaps = new List<uint>();
        internal List<uint> Reactants => reactants;

        internal List<uint> Products => products;

        internal List<uint> AtomMaps => atomMaps;

        /// <summary>
        /// The parent id argument is not passed on; the base always gets 0 as parent.
        /// </summary>
        public CDXReaction(uint id, uint parentid) : base(id, 0) { }

        internal void AddReactants(uint[] ids) {
            foreach (uint id in ids) {
                reactants.Add(id);
            }
        }

        internal void AddProducts(uint[] ids) {
            foreach (uint id in ids) {
                products.Add(id);
            }
        }

        internal void AddArrows(uint[] ids) {
            foreach (uint id in ids) {
                arrows.Add(id);
            }
        }

        internal bool HasArrow(uint arrowID) {
            return arrows.Contains(arrowID);
        }
        internal int ArrowCount => arrows.Count;
        internal bool HasArrow() {
            return arrows.Count > 0;
        }

        internal void AddPluses(uint[] ids) {
            foreach (uint id in ids) {
                pluses.Add(id);
            }
        }

        /// <summary>
        /// Replaces any earlier map, so only the last call counts.
        /// </summary>
        internal void AddAtomMaps(uint[] ids) {
            atomMaps.Clear();
            foreach (uint id in ids) {
                atomMaps.Add(id);
            }
        }
        /// <summary>
        /// The map is read as pairs, so pair k gets mapping number k + 1; with ids 5, 9, 7, 12 the
        /// atoms 5 and 9 get 1 and atoms 7 and 12 get 2.
        /// </summary>
        internal void SetAtomsMapping(Molecule molecule) {
            ArrayList atoms = molecule.GetChildrenOfType(Atom.OTYPE);
            // An odd count would make the last pair read past the end of the list.
            for (int i = 0; i < atomMaps.Count; i += 2) {
                foreach (Atom atom in atoms) {
                    if (atom.RefId == atomMaps[i] ||
                        atom.RefId == atomMaps[i + 1]) {
                        atom.AtomAtomMappingNumber = i / 2 + 1;
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing unless exactly one arrow is listed and an arrow with that RefId exists in
        /// the molecule.
        /// </summary>
        internal void CreateReaction(Molecule molecule, CDXParser parser) {
            Fragment reactantsFragment = new Fragment();
            Fragment productsFragment = new Fragment();
            if (arrows.Count != 1) {
                return;
            }
            ArrayList reactionArrows =
                molecule.GetChildrenOfType(ReactionArrow.OTYPE);
            ReactionArrow reactionArrow = null;
            if (reactionArrows != null) {
                foreach (ReactionArrow ra in reactionArrows) {
                    if (ra.RefId == arrows[0]) {
                        reactionArrow = ra;
                    }
                }
            }
            if (reactionArrow == null) {
                return;
            }
            reactionArrow.AddChild(reactantsFragment);
            reactionArrow.AddChild(productsFragment);
            molecule.AddChild(reactantsFragment);
            molecule.AddChild(productsFragment);
            // Numbering runs on from reactants into products, so two reactants and one product
            // give 0, 1 and 2.
            int componentNumber = 0;
            foreach (uint fid in reactants) {
                Fragment rFragment = parser.GetFragment(molecule, fid);
                if (rFragment == null) {
                    continue;
                }
                rFragment.IsGroup = true;
                reactantsFragment.AddChild(rFragment);
                molecule.AddChild(rFragment);
                rFragment.Component_Num = componentNumber++;
            }
            foreach (uint fid in products) {
                Fragment pFragment = parser.GetFragment(molecule, fid);
                if (pFragment == null) {
                    continue;
                }
                pFragment.IsGroup = true;
                productsFragment.AddChild(pFragment);
                molecule.AddChild(pFragment);
                pFragment.Component_Num = componentNumber++;
            }
            if (parser.RearrangeReaction) {
                if (arrows.Count <= 1 && reactants.Count > 0) {
                    ArrangeReactionInOneLine(reactionArrow, molecule, parser);
                }
            }
        }

        /// <summary>
        /// Walks reactants left to right on the first reactant's center line, puts the arrow after
        /// them with its length kept, then goes on with the products.
        /// </summary>
        private void ArrangeReactionInOneLine(ReactionArrow reactionArrow,
            Molecule molecule,
            CDXParser parser) {
            double x;
            double y;
            double dy;
            double dx;
            double length;
            // Needs at least one reactant; an empty reactant list fails here.
            Fragment firstReactant = parser.GetFragment(molecule, reactants[0]);
            x = firstReactant.BBox.Right;
            y = firstReactant.Center.y;
            // The tolerances are a tenth of the first reactant's box: a 40 wide, 20 high box gives
            // dx 4 and dy 2.
            dy = firstReactant.BBox.Height * 0.1;
            dx = firstReactant.BBox.Width * 0.1;
            foreach (uint fid in reactants) {
                Fragment reactant = parser.GetFragment(molecule, fid);
                ReactionPlus plus =
                    FindNextReactionPlus(reactant, molecule);

                // this is only needed if there is no plus in the fragment being
                // moved but there is one connecting to the right that would be
                // moved away by the fragment moved to its left
                if (plus != null) {
                    // A plus below the arrow start, or level with it but to the right of its
                    // start, belongs beyond the arrow and is not moved with the reactant.
                    if ((plus.Coordinate.y > reactionArrow.StartCoordinate.y) ||
                        (Math.Abs(plus.Coordinate.y -
                                reactionArrow.StartCoordinate.y) < 3 * dy &&
                         plus.Coordinate.x > reactionArrow.StartCoordinate.x)) {
                        plus = null;
                    }
                }
                //  if reactant below, then raise it up to new y level
                if (reactant.Center.y - y > dy) {
                    reactant.Translate(x - reactant.BBox.Left + dx,
                        y - reactant.Center.y);
                    x = reactant.BBox.Right;
                }
                // make sure any attached plus is on the same line otherwise
                // it could still be nudged up the rt at the end of the new line
                if (plus != null) {
                    if (plus.Coordinate.y - y > dy) {
                        plus.Translate(x - plus.Coordinate.x + dx,
                            y - plus.Coordinate.y);
                    }
                }
                // The next item goes after the plus if that lies further right than the fragment.
                x = plus == null
                    ? reactant.BBox.Right
                    : System.Math.Max(plus.Coordinate.x + dx, reactant.BBox.Right);
            } // foreach reactant fid 

            // Now shift the arrow 
            length = reactionArrow.EndCoordinate.x - reactionArrow.StartCoordinate.x;
            // The arrow keeps its length but is redrawn flat on the line, dx after the last
            // reactant or plus.
            reactionArrow.StartCoordinate =
                new Point3d(x + dx, y);
            reactionArrow.EndCoordinate =
                new Point3d(reactionArrow.StartCoordinate.x + length, y);
            // this is where the arrow ends after being moved to the right
            x = reactionArrow.EndCoordinate.x;
            foreach (uint fid in products) {
                // Now continue on with the products
                Fragment product = parser.GetFragment(molecule, fid);
                ReactionPlus plus = FindNextReactionPlus(product, molecule);
                if (product.Center.y - y > dy) {
                    product.Translate(
                        x - product.BBox.Left + dx,
                        y - product.Center.y);
                    x = product.BBox.Right;
                }

                // make sure any attached plus is on the same line otherwise
                // it could still be nudged up the rt at the end of the new line   
                if (plus != null && plus.Coordinate.y - y > dy) {
                    plus.Translate(x - plus.Coordinate.x + dx,
                        y - plus.Coordinate.y);
                }

                x = plus == null
                    ? product.BBox.Right
                    : System.Math.Max(plus.Coordinate.x + dx,
                        product.BBox.Right);
            } // foreach product fid    
        }

        /// <summary>
        /// Finds next reaction plus.
        /// Rules:
        /// - plus must be at least close to the same vertical height as start
        /// of the fragment
        /// - plus coordinates must be to the right of the fragment
        /// - take the intersecting plus that is closest to the fragment
        /// - if nothing intersects or interlaces: 
        ///   - take the nearest plus that is lower than the bottom of the frag
        ///   - and that is nearer than any other that is the same distance from
        ///   the bottom of the frag
        /// </summary>
        private ReactionPlus FindNextReactionPlus(Fragment fragment,
            Molecule molecule) {
            // Tries first for the nearest plus to the right at about the fragment's height, within
            // 30% of its box height from its center.
            ArrayList reactionPlusCollection =
                molecule.GetChildrenOfType(ReactionPlus.OTYPE);
            if (reactionPlusCollection == null) {
                return null;
            }
            ReactionPlus nextPlus = null;
            // 65535 serves as the start value for "no distance found yet".
            double nearestDistance = 65535;
            double maxDistFromVerticalCenter =
                fragment.BBox.Height * 0.3;
            double origCenterY = fragment.Center.y;
            foreach (ReactionPlus plus in reactionPlusCollection) {
                if (Math.Abs(plus.Coordinate.y - origCenterY) <
                    maxDistFromVerticalCenter &&
                    plus.Coordinate.x > fragment.BBox.Right &&
                    plus.Coordinate.x - fragment.BBox.Right < nearestDistance) {
                    nextPlus = plus;
                    nearestDistance = plus.Coordinate.x - fragment.BBox.Right;
                }
            }
            if (nextPlus != null) {
                return nextPlus;
            }
            // not found, no plus in same level as start of fragment
            // get the one closest to the fragment bottom
            // which is first to the right but in case there
            // are 2 on the same line, take the horizontally
            // closest one
            nearestDistance = 65535;
            List<ReactionPlus> nextClosestPlus = new List<ReactionPlus>();
            foreach (ReactionPlus plus in reactionPlusCollection) {
                if (plus.Coordinate.y > fragment.BBox.Bottom &&
                    plus.Coordinate.y - fragment.BBox.Bottom < nearestDistance) {
                    nextClosestPlus.Add(plus);
                    nearestDistance = plus.Coordinate.y - fragment.BBox.Bottom;
                }
            }
            double horizWidth = 65535;
            foreach (ReactionPlus plus in nextClosestPlus) {
                if (plus.Coordinate.x < horizWidth) {
                    nextPlus = plus;
                    horizWidth = plus.Coordinate.x;
                }
            }
            return nextPlus;
        }

        /// <summary>
        /// Not called in this class; an older layout that moves product atoms directly by fixed
        /// gaps of 100 and 500.
        /// </summary>
        private void ArrangeReactionInOneLine_ (ReactionArrow reactionArrow,
            Molecule molecule,
            CDXParser parser) {
            double x = 0;
            double y = 0;
            foreach (uint fid in reactants) {
                Fragment fragment = parser.GetFragment(molecule, fid);
                if (fragment != null) {
                    if (x < fragment.Center.x) {
                        x = fragment.Center.x + 500;
                    }
                    if (y == 0) {
                        y = fragment.Center.y;
                    }
                }
            }
            if (reactionArrow.StartCoordinate.x < x) {
                double length = reactionArrow.EndCoordinate.x -
                                reactionArrow.StartCoordinate.x;
                reactionArrow.StartCoordinate = new Point3d(x + 100, y);
                reactionArrow.EndCoordinate =
                    new Point3d(reactionArrow.StartCoordinate.x + length, y);
                x = reactionArrow.EndCoordinate.x;
                foreach (uint fid in products) {
                    Fragment fragment2 = parser.GetFragment(molecule, fid);
                    if (fragment2 != null) {
                        double xmin = 65535;
                        double xmax = 0;
                        foreach (Atom atom in fragment2.Atoms) {
                            if (xmin > atom.Xyz.x) {
                                xmin = atom.Xyz.x;
                            }
                            if (xmax < atom.Xyz.x) {
                                xmax = atom.Xyz.x;
                            }
                        }
                        double offset = x - xmin;
                        foreach (Atom atom  in fragment2.Atoms) {
                            atom.Xyz.x += offset + 100;
                        }
                        x = offset + xmax + 100;
                        foreach (ReactionPlus p in
                            molecule.GetChildrenOfType(ReactionPlus.OTYPE)) {
                            if (p.Xyz.y > y) {
                                p.Coordinate = new Point3d(x + 100, y);
                                x = p.Xyz.x;
                            }
                        }
                    }
                }
            }
        }
    }
}
