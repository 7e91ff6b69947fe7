/*
 * Implements a select tool that picks whole molecules and drawing objects rather than their atoms
 * and bonds, by delegating to rectangle and lasso sub-tools inherited from LassoTool. Init builds
 * the move and rectangle-selection sub-tools once and starts with rectangle selection. Hover and
 * press events on a sequence unit are redirected to the canvas object of its whole sequence. Hover
 * highlighting is suppressed for parts that sit inside a fragment, and the hand cursor set over
 * selected objects is reset on exit. The nested rectangle tool keeps only items that do not lie
 * inside a fragment.
 */
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    #region MoleculeSelectTool

    /// <summary>
    /// for selecting molecules
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class MoleculeSelectTool : LassoTool
    {
        #region Membervariables

        /// <summary>
        /// Static and shared by every instance; it lists only the fragment, R-group and
        /// fragment-group node types, a narrower set than AllExceptAtomBondSgroup.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.NoChange)]
        public static NodeProperty[] fragOnly = new NodeProperty[]{
                                                            Fragment.OTYPE,
                                                            Rgroup.OTYPE,
                                                            FragmentGroup.OTYPE
                                                        };

        /// <summary>
        /// Default set of node types this tool handles; atom and bond types do not appear in it.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.NoChange)]
        public static NodeProperty[] AllExceptAtomBondSgroup = new NodeProperty[]{
                                                             Fragment.OTYPE,
	                                                         FragmentGroup.OTYPE,
                                                             Rgroup.OTYPE,
                                                             RgroupFragmentInfo.OTYPE,
                                                             RgroupLogicItem.OTYPE,
                                                             RgroupLogicInfo.OTYPE,
                                                             ReactionArrow.OTYPE,
                                                             ReactionPlus.OTYPE,
                                                             MoleculeStereo.OTYPE,
                                                             Feature3D.OTYPE,
                                                             Feature3DBasisObject.OTYPE,
                                                             ChemObject.OTYPE_STEXT,
                                                             GraphicsRectangle.OTYPE,
                                                             GraphicsEllipse.OTYPE,
                                                             GraphicsRoundedRectangle.OTYPE,
                                                             GraphicsLine.OTYPE,
                                                             GraphicsSpline.OTYPE,
                                                             GraphicsArc.OTYPE,
                                                             GraphicsCircularArc.OTYPE,
                                                             GraphicsBracketRect.OTYPE,
                                                             GraphicsPolygon.OTYPE,
                                                             GraphicsSkText.OTYPE,
                                                             SketchMetafile.OTYPE,
                                                             OleObj.OTYPE,
                                                             Sequence.OTYPE,
                                                             SequenceUnit.OTYPE
                                                        };

        /// <summary>
        /// Holds a reference to the shared static array, so assigning a new array changes
        /// HandledObjectTypes for this instance only, while writing into the default array's
        /// elements would change it for every instance.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.NoChange)]
        public NodeProperty[] toolObjectTypes = AllExceptAtomBondSgroup;
        #endregion

        #region constructor/destructor

        public MoleculeSelectTool(GenericEditorModule editor, Widget w)
          : base(editor, w)
        {
        }

        #endregion constructor/destructor

        public override NodeProperty[] HandledObjectTypes
        {
            get { return toolObjectTypes; }
        }

        /// <summary>
        /// init the tool
        /// </summary>
        /// <returns></returns>
        public override bool Init()
        {
            // The sub-tools are created only on the first call, so repeated Init calls keep the
            // existing tools and flags; base.Init still runs every time.
            if (null == translateTool)
            {
                translateTool = new TranslateObjectTool(Editor, null);
                selectionTool = new MoleculeSelectTool.RectangleFragmentSelectTool(Editor, null);
                // Rectangle selection is the starting mode, and GetContainedCanvasObjects depends
                // on which sub-tool is current.
                currentTool = selectionTool;
                isMoleculeSelection = true;
                isDragged = false;
                Highlighting = true;
            }

            return base.Init();
        }

        public override bool ObjectEntered(MouseEventArgs e, CanvasObject co)
        {
            base.ObjectEntered(e, co);

            // Can be null, which is why every later use of parent is null-checked or type-tested.
            ChemGraphicsObject parent = this.GetChildObjectFromCanvasObject(co);
            CALSARIX.Draw.Nodes.Node fragment = null;
            if (null != parent)
            {
                fragment = parent.GetParent(Fragment.OTYPE);
            }
            // Hovering a sequence unit is treated as hovering its whole sequence: the unit's
            // highlight is cleared and the method re-enters itself with the sequence's canvas
            // object. If that canvas object cannot be found, the unit is handled like any other
            // object.
            if (parent is SequenceUnit && (parent as SequenceUnit).Sequence != null)
            {
                CanvasObject coSequence = TheCanvas.GetFirstCanvasObjectForNode((parent as SequenceUnit).Sequence);
                if (coSequence != null)
                {
                    co.Highlight = false;
                    return ObjectEntered(e, coSequence);
                }
            }
            // Example: an object inside a fragment that has no reaction-arrow ancestor is not
            // highlighted, so single parts of a molecule never light up. A Fragment itself, or an
            // object outside any fragment, goes to the next branch, where the highlight stays
            // unchanged if a drag is in progress and the object is not an Rgroup.
            if (null != parent && !(parent is Fragment) && fragment != null && fragment.GetParent(ReactionArrow.OTYPE) == null)
            {
                co.Highlight = false;
            }
            else if (!this.isDragged || parent is Rgroup)
            {
                // Don't draw the highlighting if they're dragging something,
                // it looks stupid since the object is already selected.
                co.Highlight = true;
            }

            // If the object is selected, show a Hand cursor.
            if (co.Selected)
            {
                // This cursor stays in place until ObjectExited resets it.
                this.Editor.EditorCursor = Cursors.Hand;
            }

            // Returns true in every case, whether or not a highlight was set.
            return true;
        }

        public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
        {
            ChemGraphicsObject parent = this.GetChildObjectFromCanvasObject(canvasObject);
            if (parent is SequenceUnit && (parent as SequenceUnit).Sequence != null)
            {
                // Same redirection as in ObjectEntered, so pressing a unit selects or drags the
                // whole sequence; if the sequence has no canvas object, the unit itself is passed
                // on.
                CanvasObject coSequence = TheCanvas.GetFirstCanvasObjectForNode((parent as SequenceUnit).Sequence);
                if (coSequence != null)
                {
                    canvasObject.Highlight = false;
                    return base.MousePressed(e, coSequence);
                }
            }
            return base.MousePressed(e, canvasObject);
        }

        public override bool ObjectExited(MouseEventArgs e, CanvasObject co)
        {
            // The cursor is reset to Default on every exit, even when ObjectEntered never set the
            // hand cursor.
            base.ObjectExited(e, co);

            // Reset the cursor to the default cursor so we don't stop showing the Hand
            // cursor for selected things.
            this.Editor.EditorCursor = Cursors.Default;

            return true;
        }


        /// <summary>
        /// For rectangle selection the list is recomputed from the canvas using the current
        /// rectangle, while for lasso selection the list the lasso already stored is returned. It
        /// is null for any other sub-tool, including when selectionTool is null.
        /// </summary>
        public override ArrayList GetContainedCanvasObjects(Canvas canvas)
        {
            if (selectionTool is RectangleSelectImplTool)
            {
                return canvas.FindObjectsContainedBy(((RectangleSelectImplTool)selectionTool).rectangle);
            }
            if (selectionTool is LassoImplTool)
            {
                return ((LassoImplTool)selectionTool).lastSelectedObjects;
            }

            return null;
        }
       
        #region RectangleFragmentSelectTool
        /// <summary>Rubber-band selection that respects fragment/group membership.</summary>
        private class RectangleFragmentSelectTool : RectangleSelectImplTool
        {
            /// <summary>Only expose constructor to nesting class.</summary>
            internal RectangleFragmentSelectTool(GenericEditorModule editor, Widget w)
              : base(editor,w)
            {
            }

            /// <summary>Find all canvas objects in the given canvas inside of the list.</summary>
            protected override ArrayList FindCanvasObjectsInRectangle(Canvas d)
            {
                // Only the items returned here are filtered below; nothing else from the canvas is
                // added.
                ArrayList containedObjects = d.FindObjectsContainedBy(this.rectangle, true);
                ArrayList chemObjectList = new ArrayList();

                // Only keep non-fragment-related chemObjects
                if (containedObjects != null)
                {
                    // Walks the list backwards, so chemObjectList holds the kept items in the
                    // reverse of the canvas's order.
                    for (int i = containedObjects.Count - 1; 0 <= i; i--)
                    {
                        CALSARIX.Draw.Rendering.CanvasObject coCurrent = (CALSARIX.Draw.Rendering.CanvasObject)containedObjects[i];
                        ChemGraphicsObject cgoCurrent = GetChildObjectFromCanvasObject(coCurrent);
                        // Canvas objects with no chem object are kept, as are chem objects with no
                        // Fragment ancestor, so molecule parts drop out of a rubber-band
                        // selection.
                        if (null == cgoCurrent || cgoCurrent.GetParent(Fragment.OTYPE) == null)
                        {
                            chemObjectList.Add(coCurrent);
                        }
                    }
                }

                // Never null; the list is empty when the canvas returns null or nothing is kept.
                return chemObjectList;
            }
        }
        #endregion

    }
    #endregion
}
