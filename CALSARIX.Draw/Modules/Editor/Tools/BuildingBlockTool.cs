/*
 * Lets the user move an atom's R-group attachment points by dragging their glyphs onto another
 * atom, and opens a BuildingBlockDialog for a clicked atom. Pressing on a glyph tagged attachment1
 * or attachment2 opens an undo block, lifts that point off the atom and hangs it on a temporary
 * atom added to the molecule. Drags translate that temporary atom. The release drops the point
 * onto the atom under the pointer if it shares the original's fragment, otherwise back onto the
 * original. CleanUp ends both release handlers, finishing any pending drop, closing the undo block
 * when the editor has tabs and resetting the cursor.
 */
using System;
using CALSARIX.Draw;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using System.Windows.Forms;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>Attachment point tool.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Serializable]
    public class BuildingBlockTool : EditorTool
    {
        /// <summary>
        /// Returns toolObjectTypes, so the tool reacts only to atoms.
        /// </summary>
        public override NodeProperty[] HandledObjectTypes
        {
            get
            {
                return toolObjectTypes;
            }
        }
        [CleanupHint(CleanupHint.Hint.NoChange)]
        NodeProperty[] toolObjectTypes = new NodeProperty[] { Atom.OTYPE };

        double lastX;
        double lastY;
        /// <summary>
        /// Holds -1 while nothing is being dragged; otherwise holds 1 or 2, the point that
        /// grabAttachmentPoint lifted off originalAttachmentAtom.
        /// </summary>
        private int pickedAttachmentPoint = -1;
        /// <summary>
        /// Created on the first click that needs it and reused by later clicks.
        /// </summary>
        BuildingBlockDialog dialog;
        [CleanupHint(CleanupHint.Hint.SetNull)]
        Atom myPickedAtom;
        [CleanupHint(CleanupHint.Hint.SetNull)]
        Atom dummyAtom;
        [CleanupHint(CleanupHint.Hint.SetNull)]
        Atom originalAttachmentAtom;
        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal Rgroup pickedRgroup;

        //----------------------------------------------------------------------
        public BuildingBlockTool( GenericEditorModule editor, Widget w ) : base( editor, w )
        {
        }
        
        //----------------------------------------------------------------------
        public override bool MousePressed( MouseEventArgs e, CanvasObject canvasObject )
        {
            base.MousePressed( e, canvasObject );

            TheCanvas = canvasObject.TheCanvas;

            // The press position is kept in object coordinates so that MouseDragged can move the
            // temporary atom by object-space deltas.
            lastX = TheCanvas.objectx( (float)e.X );
            lastY = TheCanvas.objecty( (float)e.Y );

            myPickedAtom = canvasObject.GetRenderedAtom();

            // Does nothing unless the pressed canvas object is an attachment-point glyph.
            grabAttachmentPoint( canvasObject );

            return true;
        }
        
        //----------------------------------------------------------------------
        public override bool MouseDragged( MouseEventArgs e, Rendering.Canvas d )
        {
            bool retVal = false;

            // Events that EventWasClick reports as clicks move nothing and return false.
            if ( !EventWasClick( e ) )
            {
                double nextX = d.objectx( e.X );
                double nextY = d.objecty( e.Y );
                double deltaX = nextX - lastX;
                double deltaY = nextY - lastY;
                // The pointer position is updated even when nothing moves, so each delta is
                // relative to the previous event. For example, moving from (1.0, 2.0) to (1.5,
                // 1.8) shifts the temporary atom by (0.5, -0.2).
                if ( pickedAttachmentPoint >= 0 && dummyAtom != null )
                {
                    dummyAtom.Translate( deltaX, deltaY );
                    retVal = true;
                }
                lastX = nextX;
                lastY = nextY;
            }
            return retVal;
        }
        
        //----------------------------------------------------------------------
        public override bool MouseDragged( MouseEventArgs e, CanvasObject canvasObject )
        {
            return MouseDragged( e, canvasObject.TheCanvas );
        }
        
        //----------------------------------------------------------------------
        public override bool MouseReleased( MouseEventArgs ev, CanvasObject canvasObject )
        {
            TheCanvas = canvasObject.TheCanvas;
            Editor.EditorCursor = Cursors.Default;
            // The atom under the release point becomes the drop target that dropAttachmentPoint
            // reads, either here or through CleanUp.
            myPickedAtom = canvasObject.GetRenderedAtom();

            if ( EventWasClick( ev ) )
            {
                if ( myPickedAtom != null )
                {
                    // Clicking a glyph without dragging only shows a hint. Clearing myPickedAtom
                    // skips the dialog and makes the drop in CleanUp return the point to its
                    // original atom.
                    if ( canvasObject.hasTag( "attachment1" ) || canvasObject.hasTag( "attachment2" ) )
                    {
                        MessageBox.Show(Editor.Integrator as System.Windows.Forms.Form, "To move attachment point:\nDrag asterisk to another atom.", "Attachment Point", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        myPickedAtom = null;
                    }
                }

                if ( myPickedAtom != null )
                {
                    Fragment parentFragment = (Fragment)myPickedAtom.GetParent( Fragment.OTYPE );
                    // The dialog opens only for atoms that have no fragment or whose fragment is
                    // not inside an Rgroup.
                    if ( parentFragment == null || (Rgroup)parentFragment.GetParent( Rgroup.OTYPE ) == null )
                    {
                        if ( dialog == null )
                        {
                            dialog = new BuildingBlockDialog( (Form)Editor.Integrator, "Attachment Point", Editor );
                        }
                        dialog.Initialize( myPickedAtom );
                        dialog.ShowDialog();
                        updateEditorCanvas();
                    }
                }
            }
            else
            {
                // Dropping here resets pickedAttachmentPoint to -1, so CleanUp below does not drop
                // a second time.
                if ( pickedAttachmentPoint > 0 )
                {
                    dropAttachmentPoint();
                }
            }
            CleanUp();
            updateEditorCanvas();
            return true;
        }
        
        //----------------------------------------------------------------------
        public override bool MouseReleased( MouseEventArgs e, Rendering.Canvas canvas )
        {
            CleanUp();
            updateEditorCanvas();
            return true;
        }

        //----------------------------------------------------------------------
        public override void CleanUp()
        {
            // The drop must run before myPickedAtom is cleared, because dropAttachmentPoint uses
            // it as the target atom.
            if ( pickedAttachmentPoint > 0 )
            {
                dropAttachmentPoint();
            }
            myPickedAtom = null;
            // Closes the undo block that grabAttachmentPoint began, but only when the editor has
            // tabs.
            if ( Editor.HasTabs )
            {
                Editor.EndUndoBlock();
            }
            Editor.EditorCursor = Cursors.Default;
        }
        
        //----------------------------------------------------------------------
        private bool grabAttachmentPoint( CanvasObject canvasObject )
        {
            bool grabbed = false;

            bool attachment1 = canvasObject.hasTag( "attachment1" );

            if ( attachment1 || canvasObject.hasTag( "attachment2" ) )
            {
                grabbed = true;

                // grab the attachment point glyph
                Editor.BeginUndoBlock( "drag attachment point" );

                // Values 1 and 2 are moved whole, leaving the atom with 0. A value of 3 is split:
                // for example, grabbing attachment1 on an atom holding 3 picks 1 and leaves the
                // atom with 2.
                int pointToBeMoved = myPickedAtom.RgroupAttachmentPoint;


                if ( pointToBeMoved == 1 || pointToBeMoved == 2 )
                {
                    pickedAttachmentPoint = pointToBeMoved;
                    myPickedAtom.RgroupAttachmentPoint = 0;
                }
                else if ( pointToBeMoved == 3 )
                {
                    pickedAttachmentPoint = attachment1 ? 1 : 2;
                    myPickedAtom.RgroupAttachmentPoint = attachment1 ? 2 : 1;
                }

                // create dummy atom
                dummyAtom = new Atom( Editor );
                dummyAtom.SetProperty( Atom.NAME, " " );
                // The temporary atom starts at the grabbed atom's position, and its name is a
                // single space.
                dummyAtom.Xyz = new Draw.Utils.Point3d( myPickedAtom.Xyz );

                int attachmentPoint = attachment1 ? 1 : 2;
                Draw.Utils.Point3d orientation = myPickedAtom.GetAttachmentDirection( attachmentPoint );
                // The position at average bond length minus the atom's position, once normalised,
                // gives a unit vector from the atom toward the glyph. The temporary atom's glyph
                // therefore points the same way as the original.
                Draw.Utils.Point3d relativeAttachmentPoint = new Draw.Utils.Point3d( myPickedAtom.GetAttachmentPosition( orientation, Editor.Molecule.AverageBondLength ) );
                relativeAttachmentPoint.Subtract( myPickedAtom.Xyz );
                relativeAttachmentPoint.Normalise();

                dummyAtom.Rgroup_Attachment_Direction = relativeAttachmentPoint;
                dummyAtom.RgroupAttachmentPoint = attachmentPoint;

                // Adding the atom to the molecule makes it rendered, so its glyph follows the
                // drag.
                myPickedAtom.Molecule.AddChild( dummyAtom );
                originalAttachmentAtom = myPickedAtom;

                // Cleared so that the drop target comes only from the atom under the release
                // point.
                myPickedAtom = null;

                Editor.EditorCursor = Cursors.Hand;

                Editor.Renderer.Refresh();
            }

            return grabbed;
        }

        //----------------------------------------------------------------------
        private void dropAttachmentPoint()
        {
            if ( pickedAttachmentPoint < 0 )
            {
                return;
            }

            // The fragments are compared by reference, so a point can only move to an atom in the
            // original atom's fragment. Example: the original holds 3 and 1 is grabbed, leaving it
            // with 2. Dropping on an atom holding 0 sets that atom to 1, and dropping back on the
            // original sets it to 3.
            if ( myPickedAtom != null && (Fragment)myPickedAtom.GetParent( Fragment.OTYPE ) == (Fragment)originalAttachmentAtom.GetParent( Fragment.OTYPE ) )
            {
                // An atom that already holds a point ends with 3, the value grabAttachmentPoint
                // treats as carrying both points.
                int attachmentPoint = myPickedAtom.RgroupAttachmentPoint == 0 ? pickedAttachmentPoint : 3;
                myPickedAtom.RgroupAttachmentPoint = attachmentPoint;
            }
            else
            {
                // return to the original atom
                int attachmentPoint = originalAttachmentAtom.RgroupAttachmentPoint == 0 ? pickedAttachmentPoint : 3;
                originalAttachmentAtom.RgroupAttachmentPoint = attachmentPoint;
            }

            pickedAttachmentPoint = -1;

            // Removes the temporary atom once the point has been reassigned, and clears the
            // references so the next press starts fresh.
            dummyAtom.Destroy();
            dummyAtom = null;
            originalAttachmentAtom = null;
        }

        //----------------------------------------------------------------------
        private void updateEditorCanvas()
        {
            // Skipped while no canvas has been stored.
            if ( TheCanvas != null )
            {
                TheCanvas.UpdateContents();                
                TheCanvas.ParentComponent.Refresh();
            }
        }

        /// <summary>
        /// Clears the editor's selection only when base initialisation succeeds.
        /// </summary>
        public override bool Init()
        {
            bool retVal = base.Init();

            if ( retVal )
            {
                Editor.UnselectAll();
            }
            return retVal;
        }
    }
}
