using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Rendering
{
    /// <summary>
    /// This abstract base class is the root for all draw object renderers (which are always maintained relative to a molecule).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class ObjectRenderer : IMoleculeRendererHolder
    {
        /// <summary>
        /// Provides convenient access to the type of the object being drawn.
        /// </summary>
        internal CALSARIX.Draw.Nodes.NodeProperty renderObjectType;

        /// <summary>
        /// Provides convenient access to the associated MoleculeRenderer.
        /// </summary>
        internal MoleculeRenderer molRenderer;

        public abstract List<CanvasObject> GetCanvasObjects(CALSARIX.Draw.Nodes.Node node);
        public CALSARIX.Draw.Renderer.Preferences.DisplayPreferences prefs => molRenderer.prefs;

        /// <summary>
        /// Maps the shape's fill style onto the canvas object and returns false for an unrecognised
        /// style, leaving the fill colour unchanged in that case.
        /// </summary>
        public static bool SetFillStyle(CanvasObject target, ChemGraphicsObject shape)
        {
            switch (shape.FillStyle)
            {
                case ChemGraphicsObject.FillStyles.NONE:
                    target.FillBrushType = BrushType.None;
                    break;
                case ChemGraphicsObject.FillStyles.SOLID:
                    target.FillBrushType = BrushType.Solid;
                    break;
                case ChemGraphicsObject.FillStyles.VERT:
                    target.FillBrushType = BrushType.Hatch;
                    target.FillStyle = HatchStyle.Vertical;
                    break;
                case ChemGraphicsObject.FillStyles.HORZ:
                    target.FillBrushType = BrushType.Hatch;
                    target.FillStyle = HatchStyle.Horizontal;
                    break;
                case ChemGraphicsObject.FillStyles.FDIAG:
                    target.FillBrushType = BrushType.Hatch;
                    target.FillStyle = HatchStyle.ForwardDiagonal;
                    break;
                case ChemGraphicsObject.FillStyles.DIAGCROSS:
                    target.FillBrushType = BrushType.Hatch;
                    target.FillStyle = HatchStyle.DiagonalCross;
                    break;
                case ChemGraphicsObject.FillStyles.CROSS:
                    target.FillBrushType = BrushType.Hatch;
                    target.FillStyle = HatchStyle.Cross;
                    break;
                case ChemGraphicsObject.FillStyles.BDIAG:
                    target.FillBrushType = BrushType.Hatch;
                    target.FillStyle = HatchStyle.BackwardDiagonal;
                    break;
                default:
                    return false;
            }
            // Colour is copied for every recognised style, including NoFill; hatch styles also set
            // FillStyle, while NoFill and Solid leave the previous hatch style in place.
            target.FillColor = shape.FillColor;
            return true;
        }

        /// <summary>
        /// Provides convenient access to whether or not the molRenderer is associated with a UI.
        /// </summary>
        public bool AssociatedUI => molRenderer.AssociatedUI;

        /// <summary>
        /// Provides convenient access to the average bond length in the associated moel.
        /// </summary>
        public double AverageBondLength => molRenderer.Molecule.AverageBondLength;

        /// <summary>
        /// Constructs the base of an object renderer.
        /// </summary>
        /// <param name="objectType">A canonical name, passed in by the derived class, that identifies allowed types for this renderer.</param>
        protected ObjectRenderer(CALSARIX.Draw.Nodes.NodeProperty objectType)
        {
            renderObjectType = objectType;
        }

        /// <summary>
        /// This method is called once, by the MoleculeRenderer associated with this renderer, before the first iteration of the renderer.
        /// </summary>
        public virtual void PreRenderHook()
        {
        }

        /// <summary>
        /// This virtual method should be overridden by derived classes only if they need to override the initial call. There 
        /// may be time consuming shared computations that impact multiple APIGraphics objects, but not all of them do. This method
        /// is called to determine if Draw is needed for a given APIGraphics object.
        /// </summary>
        /// <param name="node">The object  being drawn.</param>
        /// <returns>True if the object is a member of the target class</returns>
        public virtual bool ShouldRender(CALSARIX.Draw.Nodes.Node node) => node.TypeName == this.renderObjectType;

        /// <summary>
        /// Must be called after any validity check.  If the node is not 'Selectable' after validity check, then make sure that
        /// the canvas objects are not selectable.
        /// </summary>
        public void ResetSelectableIfProhibited(CALSARIX.Draw.Nodes.Node node)
        {
            // Any node that fails canSelect gets every one of its canvas objects made
            // unselectable, including objects registered by other renderers.
            if (!ChemGraphicsObject.canSelect(node))
            {
                List<CanvasObject> cos = GetCanvasObjectsForNode(node);
                if (cos != null)
                {
                    foreach (var ob in cos)
                    {
                        ob.Selectable = false;
                    }
                }
            }
        }

        /// <summary>
        /// This method forces the renderer to validate APIGraphics objects.
        /// A simple (if inefficient) implementation puts this method in an override of GetCanvasObjects.
        /// </summary>
        /// <param name="node">The object associated with the canvas object being validated.</param>
        /// <param name="valid">Out array to hold the result of separate validation for translation, rotation, and scaling</param>
        public virtual void ForceValidateFoundationObject(CALSARIX.Draw.Nodes.Node node, bool[] valid)
        {
            // Existing canvas objects from this renderer are destroyed before the node is
            // re-registered and rebuilt, so a forced validation never leaves stale shapes beside
            // the new ones.
            RemoveCanvasParents(node);
            molRenderer.RegisterFoundationObject(node);
            List<CanvasObject> cos = GetCanvasObjects(node);
            AddToCanvasObjects(node, cos);
            // This runs last because the freshly built canvas objects would otherwise keep
            // whatever Selectable value GetCanvasObjects gave them.
            ResetSelectableIfProhibited(node);
        }

        protected void AddToCanvasObjects(CALSARIX.Draw.Nodes.Node node, List<CanvasObject> canvasObjects)
        {
            // Empty or null lists are skipped so nothing is registered with the molecule renderer
            // for a node that draws no shapes.
            if (canvasObjects?.Count > 0)
            {
                molRenderer.AddToCanvasObjects(node, canvasObjects, this);
            }
        }

        /// <summary>
        /// This method determines if the APIGraphics Object is valid. 
        /// This is only needed if there is no object validity registration mechanism between the renderer and the molecule.
        /// </summary>
        /// <param name="node">The object associated with the canvas object being validated.</param>
        /// <param name="valid_out">If valid, the method returns true; if false it returns false.</param>
        /// <returns>boolean value of valid_out.</returns>
        public bool IsFoundationObjectValid(CALSARIX.Draw.Nodes.Node node, bool[] valid_out)
        {
            List<CanvasObject> cos = GetCanvasObjectsForNode(node);
            // Only ages 0 and 1 are compared, so valid_out needs at least two elements; any
            // further elements are left untouched.
            for (int i = 0; i < 2; i++) valid_out[i] = true;
            bool retVal = true;

            bool objFound = false;

            if (cos != null)
            {
                foreach (CanvasObject co in cos)
                {
                    if (co != null && co.renderer == this)
                    {
                        objFound = true;
                        for (int i = 0; i < 2; i++)
                        {
                            // A shape is stale for age i when the age stored at its last
                            // validation differs from the node's current age i; one mismatch on
                            // any owned shape makes the whole result false.
                            if (co.child_ages[i] != node.GetAge(i))
                            {
                                valid_out[i] = false;
                                retVal = false;
                            }
                        }
                    }
                }
            }
            // A node with no canvas object owned by this renderer counts as invalid on both ages,
            // even when the list is empty because nothing was drawn yet.
            if (!objFound)
            {
                for (int i = 0; i < 2; i++)
                    valid_out[i] = false;
                return false;
            }

            return retVal;
        }

        /// <summary>
        /// This method is used to make an APIGraphics object as valid.
        /// This is only needed if there is no object validity registration mechanism between this renderer and the molecule.
        /// </summary>
        /// <param name="node">The object associated with the canvas object being validated.</param>
        public void MakeFoundationObjectValid(CALSARIX.Draw.Nodes.Node node)
        {
            List<CanvasObject> cos = GetCanvasObjectsForNode(node);
            if (cos != null)
            {
                foreach (CanvasObject co in cos)
                {
                    if (co != null && co.renderer == this)
                    {
                        // Stamps the node's current ages onto every shape this renderer owns, so
                        // the next IsFoundationObjectValid call returns true until the node's age
                        // changes.
                        for (int i = 0; i < 2; i++)
                            co.child_ages[i] = node.GetAge(i);
                    }
                }
            }
        }

        /// <summary>
        /// This method requests the renderer to destroy all of its APIGraphics objects that are associated with the specified node.
        /// </summary>
        /// <param name="node">The object with which the canvas objects are to be disassociated.</param>
        public void RemoveCanvasParents(CALSARIX.Draw.Nodes.Node node)
        {
            List<CanvasObject> canvasObjectsList = GetCanvasObjectsForNode(node);
            if (canvasObjectsList == null) { return; }
            // Iterates over a copy because Destroy may remove the object from the list held by the
            // molecule renderer.
            foreach (CanvasObject canvasObject in new List<CanvasObject>(canvasObjectsList))
            {
                // Shapes registered for the same node by other renderers are left alone; only this
                // renderer's own objects are destroyed.
                if ((canvasObject != null) && (canvasObject.renderer == this))
                {
                    canvasObject.Destroy();
                }
            }
        }

        /// <summary>
        /// Predicts the overall bouding box resulting from a collection of elements
        /// </summary>
        /// <param name="nodes">The nodes whose canvas objects are incorporated.</param>
        /// <param name="fragmentBoundingBox">The bounding box to grow.</param>
        protected void IncorporateIntoBoundingBox(ArrayList nodes, BoundingBox fragmentBoundingBox)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                // The list must hold only Node instances; any other element throws
                // InvalidCastException.
                var n = (CALSARIX.Draw.Nodes.Node)nodes[i];
                // The node is validated first so the bounding boxes read below come from current
                // shapes rather than stale ones.
                molRenderer.ValidateFoundationObject(n);
                List<CanvasObject> cos = GetCanvasObjectsForNode(n);
                if (cos != null)
                {
                    // Every canvas object for the node is counted here, regardless of which
                    // renderer owns it; null objects and null boxes are skipped.
                    int agg_count = cos.Count;
                    for (int j = 0; j < agg_count; j++)
                    {
                        CanvasObject co = cos[j];
                        if (co != null)
                        {
                            BoundingBox bb = co.BBox;
                            if (bb != null)
                            {
                                fragmentBoundingBox.IncorporateBoundingBox(bb);
                            }
                        }
                    }
                }
            }
        }

        protected List<CanvasObject> GetCanvasObjectsForNode(CALSARIX.Draw.Nodes.Node n)
        {
            List<CanvasObject> retVal = null;
            if (n != null)
            {
                if (molRenderer != null)
                {
                    retVal = molRenderer.GetCanvasObjectsForNode(n);
                }
            }
            // Never returns null: a null node, a missing molRenderer or an unknown node all yield
            // a new empty list.
            return retVal ?? new List<CanvasObject>();
        }

        public MoleculeRenderer Renderer
        {
            get { return molRenderer; }
        }
    }
}
