/*
 * Renders a fragment as one eight-point selection polygon that encloses all of the fragment's
 * content. The polygon is filled with a highlight colour when one applies; otherwise it is hidden.
 * ShouldRender suppresses fragments inside a reaction arrow, and fragments shown through the
 * sequence view. GetCanvasObjects builds the polygon with placeholder points and sets its layer
 * from how deeply the fragment is nested. UpdateBoundingRectangle then merges the boxes of
 * graphics children, atoms, bonds, sgroups and other child types. It grows the result by a
 * bond-length-based border and writes the corners and midpoints.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using System.ComponentModel;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    class FragmentRenderer : ObjectRenderer
    {
        public FragmentRenderer()
            : base(Fragment.OTYPE)
        {
        }

        /// <summary>
        /// Beyond the base checks, a fragment is hidden if it has a ReactionArrow ancestor. It is
        /// also hidden if it has a sequence while the sequence view is on and not temporarily
        /// switched off.
        /// </summary>
        public override bool ShouldRender(Node node)
        {
            if (base.ShouldRender(node))
            {
                if (node.GetParent(ReactionArrow.OTYPE) != null) return false;
                if ((node as Fragment).HasSequence() && prefs.ShowSequenceView && !prefs.TemporaryTurnOffSequenceView)
                {
                    return false;
                }
                return true;
            }

            return false;
        }
        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
            //Create an empty color
            Color highlightColor = Color.Empty;

            //If there is a highlight color for this object, use it
            HighlightInfo hInfo = node.GetParent(HighlightInfo.OTYPE) as HighlightInfo;
            // A HighlightInfo ancestor turns highlighting on. If its own colour is empty, the
            // renderer preference colour is used instead.
            if (hInfo != null)
            {
                highlightColor = hInfo.HighlightColor;
                if (highlightColor == Color.Empty)
                {
                    highlightColor = molRenderer.prefs.HighlightColor;
                }
            }
            CanvasPolygon bboxis;

            // A highlighted box is drawn with a transparent outline and the highlight colour as
            // its second colour argument. An unhighlighted box stays invisible but can still be
            // selected.
            if (highlightColor != Color.Empty)
            {
                bboxis = new CanvasPolygon(Color.Transparent, highlightColor);
                bboxis.Visible = true;
            }
            else
            {
                bboxis = new CanvasPolygon();
                bboxis.Visible = false;
            }

            bboxis.Selectable = true;
            for (int i = 0; i < 8; i++)
            {
                bboxis.AddPoint(new Point3d());
            }
            //Make rectangle ends on top of everything else
            bboxis.CanvasLayer = 0;
            //Unless it's a child
            Node par = node.GetParent(Fragment.OTYPE);
            // Each Fragment ancestor raises the layer by one. A fragment nested two levels deep
            // therefore gets layer 2, above its parent at 1 and its grandparent at 0.
            while (par != null)
            {
                bboxis.CanvasLayer++;
                par = par.GetParent(Fragment.OTYPE);
            }

            List<CanvasObject> objs = new List<CanvasObject>();
            objs.Add(bboxis);

            this.UpdateBoundingRectangle((Fragment)node, bboxis);

            return objs;
        }

        #region private methods

        /// <summary>
        /// Collects the canvas-object boxes of every child type whose items are graphics objects,
        /// reaction arrows or fragment groups, and returns an empty BoundingBox when there are
        /// none.
        /// </summary>
        private BoundingBox GetGraphicsBBox(Fragment fragment)
        {
            ArrayList children = fragment.ChildrenTypes;
            BoundingBox graph = new BoundingBox();

            if (children != null)
            {
                foreach (NodeProperty childType in children)
                {
                    ArrayList typeList = fragment.GetChildrenOfType(childType);
                    if (typeList != null && typeList.Count > 0)
                    {
                        // Only the first item of each child-type list is tested. If it matches,
                        // every node in that list is measured.
                        if (typeList[0] is GraphicsObject || typeList[0] is ReactionArrow || typeList[0] is FragmentGroup)
                        {
                            //Add up all of the bounding boxes
                            foreach (Node node in typeList)
                            {
                                // Each node is validated before its canvas objects are fetched. A
                                // null list skips the node.
                                molRenderer.ValidateFoundationObject(node);
                                List<CanvasObject> canvasObjs = GetCanvasObjectsForNode(node);
                                if (canvasObjs == null) continue;
                                foreach (CanvasObject canvasObj in canvasObjs)
                                {
                                    graph.IncorporateBoundingBox(canvasObj.BBox);

                                }
                            }
                        }
                    }
                }
            }
            return graph;
        }

        //Updates the bounding rectangle to encompass all the rendered shapes for
        //the fragment
        private void UpdateBoundingRectangle(Fragment fragment, CanvasPolygon boundingRectangle)
        {
            // out of bond length includes molecules with different bond length than that of the frag
            BoundingBox graph = GetGraphicsBBox(fragment);
            ArrayList atoms = fragment.Atoms;

            //If there are atoms include them in the bounding rectangle
            if (atoms != null)
            {
                // Atoms and bonds are merged through IncorporateIntoBoundingBox, the same helper
                // used for the other child types below.
                IncorporateIntoBoundingBox(atoms, graph);
            }

            //If there are bonds include them in the bounding rectangle
            ArrayList bonds = fragment.Bonds;
            if (bonds != null)
            {
                IncorporateIntoBoundingBox(bonds, graph);
            }

            //If there are sgroups include them in the bounding rectangle
            ArrayList sgroups = fragment.GetChildrenOfType(Sgroup.OTYPE);
            if (sgroups != null)
            {
                for (int i = 0; i < sgroups.Count; i++)
                {
                    // Unlike the graphics loop, each sgroup canvas object's BBox is checked for
                    // null before it is merged.
                    Sgroup sgroup = (Sgroup)sgroups[i];
                    molRenderer.ValidateFoundationObject(sgroup);
                    List<CanvasObject> canvasObjs = GetCanvasObjectsForNode(sgroup);
                    if (canvasObjs == null) continue;
                    for (int j = 0; j < canvasObjs.Count; j++)
                    {
                        BoundingBox bbox = canvasObjs[j].BBox;
                        if (bbox != null)
                            graph.IncorporateBoundingBox(bbox);
                    }
                }
            }

            //If there are nostructs include them in the bounding rectangle
            ArrayList nostructs = fragment.GetChildrenOfType(NoStruct.OTYPE);
            if (nostructs != null)
            {
                IncorporateIntoBoundingBox(nostructs, graph);
            }

            //If there are ReagentText objects include them in the bounding rectangle
            ArrayList texts = fragment.GetChildrenOfType(ReagentText.OTYPE);
            if (texts != null)
            {
                IncorporateIntoBoundingBox(texts, graph);
            }

            //If there are ReactionPluses include them in the bounding rectangle
            ArrayList reactionPluses = fragment.GetChildrenOfType(ReactionPlus.OTYPE);
            if (reactionPluses != null)
            {
                IncorporateIntoBoundingBox(reactionPluses, graph);
            }

            ArrayList childfragments = fragment.GetChildrenOfType(Fragment.OTYPE);
            if (childfragments != null)
            {
                IncorporateIntoBoundingBox(childfragments, graph);
            }

            ArrayList childBlocks = fragment.GetChildrenOfType(Feature3D.OTYPE);
            if (childBlocks != null)
            {
                IncorporateIntoBoundingBox(childBlocks, graph);
            }



            ArrayList childConfigs = fragment.GetChildrenOfType(ConfigLabel.OTYPE);
            if (childConfigs != null)
            {
                IncorporateIntoBoundingBox(childConfigs, graph);
            }


            if (fragment.StereoFlag != null && fragment.StereoFlag.Visible)
            {
                // The stereo flag is only merged when it exists and is visible. It is wrapped in a
                // one-item list to reuse the list helper.
                ArrayList oneStereoFlag = new ArrayList();
                oneStereoFlag.Add(fragment.StereoFlag);
                IncorporateIntoBoundingBox(oneStereoFlag, graph);
            }

            // If any edge is still infinite after merging, the method returns early and the
            // polygon keeps the points it was created with.
            if (double.IsInfinity(graph.Left) || double.IsInfinity(graph.Right) || double.IsInfinity(graph.Bottom) || double.IsInfinity(graph.Top))
            {
                return;
            }

            // The border follows the same rule as fragment groups: FragmentBorder times the
            // average bond length, or times StandardBondLength when the average is NaN. For
            // example, 0.4 × 1.5 pushes each edge out by 0.6.
            double border = (prefs.FragmentBorder) * (double.IsNaN(AverageBondLength) ? molRenderer.Preferences.StandardBondLength : AverageBondLength);
            graph.Left -= border;
            graph.Right += border;
            graph.Bottom -= border;
            graph.Top += border;

            // Corners take the even indexes and edge midpoints the odd ones, going from
            // bottom-left along the bottom, up the right, across the top and down the left.
            boundingRectangle.Points[0].Set(graph.Left, graph.Bottom, 0);
            boundingRectangle.Points[1].Set((graph.Left + graph.Right) / 2, graph.Bottom, 0);
            boundingRectangle.Points[2].Set(graph.Right, graph.Bottom, 0);
            boundingRectangle.Points[3].Set(graph.Right, (graph.Top + graph.Bottom) / 2, 0);
            boundingRectangle.Points[4].Set(graph.Right, graph.Top, 0);
            boundingRectangle.Points[5].Set((graph.Left + graph.Right) / 2, graph.Top, 0);
            boundingRectangle.Points[6].Set(graph.Left, graph.Top, 0);
            boundingRectangle.Points[7].Set(graph.Left, (graph.Top + graph.Bottom) / 2, 0);
            boundingRectangle.UpdateBoundingBox();
        }
        #endregion

    }
}
