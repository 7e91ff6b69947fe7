/*
 * Wraps a sketch fragment for the editor API. It holds an anchor to the fragment rather than the
 * fragment itself: the fragment's first atom or, for a fragment without atoms, its NoStruct child.
 * Content finds the current fragment through that anchor each time it is read, and rebuilds the
 * molecule's fragments if the anchor has lost its fragment. CanvasObj, ReactionType and
 * ChimeString all work through Content.
 */
using System;
using System.Diagnostics;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using static CALSARIX.Draw.Chemistry.ReactionSupport;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.SketchAPI
{
    /// <summary>
    /// This APIFragment is created and passed to the Editor as a reference to a 
    /// fragment that is in the Sketch. 
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class APIFragment : APIRectangularContent, IFragment
    {
        /// <summary>
        /// Constructor that takes the Fragment FrameWork object
        /// </summary>
        public APIFragment(Fragment toAdd)
            : base()
        {
            // A fragment with atoms is anchored by its first atom, and one without atoms by its
            // NoStruct child. If it has neither, both anchors stay null and Content returns null.
            if (toAdd.AtomCount > 0)
            {
                this.A0 = (Atom)toAdd.Atoms[0];
            }
            else if (toAdd.GetChild(NoStruct.OTYPE) != null)
            {
                noStruct = toAdd.GetChild(NoStruct.OTYPE) as NoStruct ;
                // Gives the NoStruct a default Point3d when it has no position yet.
                if (noStruct.Xyz == null) noStruct.Xyz = new Point3d();
            }
        }

        /// <summary>
        /// The atom anchor; when it is set, Content resolves the fragment through it.
        /// </summary>
        internal Atom A0 = null;
        /// <summary>
        /// The fallback anchor, used only when A0 is null.
        /// </summary>
        internal NoStruct noStruct = null;

        internal override Node Content
        {
            get
            {
                Node ret = null;
                // The anchor's Fragment can be null while it still belongs to a molecule. In that
                // case the molecule's fragments are rebuilt and the lookup is tried again; the
                // assert checks that the rebuild attached a fragment.
                if (A0 != null)
                {
                    ret = A0.Fragment;
                    if (ret == null && A0.Molecule != null)
                    {
                        Fragment.RebuildFragments(A0.Molecule);
                        ret = A0.Fragment;
                        Debug.Assert(ret != null);
                    }

                }
                else if (noStruct != null)
                {
                    ret = noStruct.Fragment;
                    if (ret == null && noStruct.Molecule != null)
                    {
                        Fragment.RebuildFragments(noStruct.Molecule);
                        ret = noStruct.Fragment;
                        Debug.Assert(ret != null);
                    }

                }
                return ret;
            }
            set
            {
                // Clears the atom anchor before a new one is chosen from the assigned fragment. A
                // fragment with atoms gets the first atom as anchor, and one without atoms falls
                // back to its NoStruct child.
                A0 = null;
                if (value is Fragment && ((Fragment)value).AtomCount > 0)
                {
                    A0 = (Atom)((Fragment)value).Atoms[0];
                }
                else if (value is Fragment && value.GetChild(NoStruct.OTYPE) != null)
                {
                    noStruct = value.GetChild(NoStruct.OTYPE) as NoStruct;
                    if (noStruct.Xyz == null) noStruct.Xyz = new Point3d();
                }
            }
        }

        internal override CanvasObject CanvasObj
        {
            get
            {
                // Refreshes first, then returns the first polygon or rectangle the renderer drew
                // for the fragment. It returns null when there is no fragment, no renderer or no
                // such shape.
                Refresh();
                CanvasObject ret = null;
                Fragment frag = (Fragment)Content;
                if (frag != null && ((APISketch)Sketch).Renderer != null)
                {
                    foreach (CanvasObject co in ((APISketch)Sketch).Renderer.GetCanvasObjectsForNode(frag))
                    {
                        if (co is CanvasPolygon || co is CanvasRectangle)
                        {
                            ret = co;
                            break;
                        }
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Gets the Fragment Reaction Type of this Fragment, based on where it sits in the reaction
        /// object hierarchy.
        /// </summary>
        protected ObjectReactionType ReactionType
        {
            get
            {
                ObjectReactionType ret = ObjectReactionType.NONE;
                if (A0 != null && A0.Molecule != null && A0.Molecule.IsReaction())
                {
                    // The reaction is cleaned up before Content is read. Content may rebuild
                    // fragments, and the fragment's ReactionType is read after both steps. Outside
                    // a reaction the result stays NONE.
                    A0.Molecule.CleanUpReaction(); 
                    var frag = (Fragment)Content;
                    if (frag != null)
                    {
                        ret = frag.ReactionType;
                    }
                }
                else if (noStruct != null && noStruct.Molecule != null && noStruct.Molecule.IsReaction())
                {
                    noStruct.Molecule.CleanUpReaction();
                    var frag = (Fragment)Content;
                    if (frag != null)
                    {
                        ret = frag.ReactionType;
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns true if this is a reactant in a Reaction, else false.
        /// </summary>
        /// <returns></returns>
        public bool IsReactant() { return ReactionType == ObjectReactionType.REACT; }

        /// <summary>
        /// Returns true if this is a product in a Reaction, else false.
        /// </summary>
        /// <returns></returns>
        public bool IsProduct() { return ReactionType == ObjectReactionType.PROD; }

        /// <summary>
        /// Gets a Chime string version of this molecule, outer string delimiters are not included.
        /// </summary>
        public string ChimeString
        {
            get
            {
                string ret = String.Empty;
                if (A0 != null || this.noStruct != null)
                {
                    // The fragment is moved into a new, empty sketch, so that sketch's
                    // SketchMolecule holds only this fragment when the Chime string is generated.
                    APISketch tempSketch = new APISketch();
                    ISketch sketch = this.Sketch;
                    // The fragment is taken out of its own sketch before it is added to the
                    // temporary one.
                    sketch.RemoveFromContents(this);
                    tempSketch.AddToContents(this);
                    ret = MoleculeIO.GenerateChimeString(tempSketch.SketchMolecule);
                    // Moves the fragment back into its original sketch. The result is an empty
                    // string when neither anchor is set.
                    tempSketch.RemoveFromContents(this);
                    sketch.AddToContents(this);
                }
                return ret;
            }
        }
    }
}
