/*
 * Rotates the editor's selection around a center point while the mouse is dragged. Setting
 * RotationStartPoint records the click, resets the angle and builds the node list, leaving out
 * children of collapsed SUP superatoms. Each Rotate call turns those nodes by the angle between
 * the previous and current mouse positions. It also turns unselected ring atoms that are parents
 * of rotated nodes. BeginUndoBlock and EndUndoBlock wrap the drag in a single "rotation" undo
 * block.
 */
namespace CALSARIX.Draw.Modules.Editor.Tools {
    using System;
    using System.Collections;

    using System.Reflection;

    using System.Windows.Forms;

    using CALSARIX.Draw.Utils;
    using CALSARIX.Draw.Rendering;
    using CALSARIX.Draw.Nodes;
    using CALSARIX.Draw.Chemistry;

    internal class Rotater {
        /// <summary>
        /// Shared by all instances and loaded once from an embedded cursor resource; if loading
        /// throws, the SizeAll cursor is used instead.
        /// </summary>
        public static Cursor RotateCursor;
        /// <summary>
        /// Total degrees turned since the last start point; it may leave the -180..180 range until
        /// RotationAngle is read.
        /// </summary>
        double angle;
        Point3d center = new Point3d(0.0);
        Point3d mouseclick = new Point3d(0.0);
        EditorModule editor;
        public const int OffX = 5;
        public const int OffY = 5;
        /// <summary>
        /// Bottom and right edges of the combined canvas bounds of the rotated nodes, set by
        /// PrepareRotation.
        /// </summary>
        public double radioLabelBottom = 0.0;
        public double radioLabelRight = 0.0;
        ArrayList rotated_objects;
        bool undo_started = false;

        public Rotater(EditorModule em) {
            editor = em;
            if (RotateCursor == null) {
                try {
                    RotateCursor = new Cursor(Assembly.GetExecutingAssembly().GetManifestResourceStream("CALSARIX.Draw.Editor.Rotate.cur"));
                } catch (System.Exception) {
                    RotateCursor = Cursors.SizeAll;
                }
            }
        }

        public double RotationAngle {
            get {
                // Wraps the stored angle in place, so 370 becomes 10 and -190 becomes 170; the
                // result lies in -180..180.
                while (angle > 180.0) {
                    angle -= 360.0;
                }
                while (angle < -180.0) {
                    angle += 360.0;
                }
                return this.angle;
            }
        }


        public Point3d RotationCenter {
            get {
                return center;
            }

            set {
                this.center = value;
            }
        }

        public Point3d RotationStartPoint {

            // Must be set before Rotate, because rotated_objects stays null until PrepareRotation
            // runs.
            set {
                this.mouseclick = value;
                this.angle = 0;
                PrepareRotation();
            }
        }

        private void PrepareRotation() {
            rotated_objects = Chemistry.FragmentGroup.GetAllObjectFromSelection(editor.Selection, true);

            //rules to set collapsed superatom

            ArrayList SupList = new ArrayList();
            foreach (Node node in rotated_objects) {
                if (node is Sgroup && ((Sgroup)node).Type == "SUP" && ((Sgroup)node).ExpandedFlag ==false) {
                    SupList.Add(node);
                }
            }
            if (SupList.Count > 0) {

                foreach (Sgroup sg in SupList) {
                    // Walks backwards so that RemoveAt does not shift entries that have not been
                    // checked yet.
                    for (int i = rotated_objects.Count - 1; i >= 0; i--) {
                        if (i < rotated_objects.Count) {
                            Node item = rotated_objects[i] as Node;
                            if (sg.HasChild(item)) {
                                rotated_objects.RemoveAt(i);
                            }
                        }
                    }
                }
            }

            // Only the first canvas object of each node counts; nodes with no canvas object add
            // nothing to the box.
            BoundingBox textBoundingBox = new BoundingBox();
            foreach (Node node in rotated_objects) {
                CanvasObject co = editor.Renderer.GetFirstCanvasObjectForNode(node);
                if (co != null) {
                    textBoundingBox.IncorporateBoundingBox(co.BBox);

                }
            }
            this.radioLabelBottom = textBoundingBox.Bottom;
            this.radioLabelRight = textBoundingBox.Right;
        }

        public bool Rotate(Point3d dragged, CALSARIX.Draw.Rendering.Canvas canvas) {
            // Uses an axis point one unit below the center, so the angle is measured in the
            // drawing plane.
            Point3d rot_point = new Point3d(center.x, center.y, -1);
            double a = center.Angle(mouseclick, dragged, rot_point);
            // Moving the reference point makes each call rotate only by the change since the
            // previous call.
            mouseclick = dragged;
            angle += a;

            ArrayList ringAtoms = null;

            // The number of rotated objects is stored on each arc; with several objects, an arc
            // already marked plus or minus one is re-centered on the shared center.
            int SelfRotate = rotated_objects.Count;

            foreach (Node rotatedNode in rotated_objects) {
                CanvasObject co = editor.Renderer.GetFirstCanvasObjectForNode(rotatedNode);

                if (!(rotatedNode is Fragment) && !(rotatedNode is FragmentGroup)) {

                    if (rotatedNode is GraphicsArc) {
                        if (SelfRotate > 1 && Math.Abs(((GraphicsArc)rotatedNode).SelfRotate) == 1) {//check if this self rotate was set before, to avoid unexpected result
                            ((GraphicsArc)rotatedNode).CenterOfRotation = center;
                        }

                        ((GraphicsArc)rotatedNode).SelfRotate = SelfRotate;

                    }

                    // The degree delta is negated and converted to radians.
                    rotatedNode.Rotate(center, -a * Math.PI / 180);
                }

                // Ring atoms are collected without duplicates and rotated once after the loop,
                // even though they are not in the list.
                Atom at = (Atom)rotatedNode.GetParent(Atom.OTYPE);
                if (at != null && !rotated_objects.Contains(at) && at.Ring_Atom) {
                    if (ringAtoms == null) {
                        ringAtoms = new ArrayList();
                    }
                    if (!ringAtoms.Contains(at)) {
                        ringAtoms.Add(at);
                    }
                }

            }

            if (ringAtoms != null) {
                foreach (Atom at in ringAtoms) {
                    at.Rotate(center, -a * Math.PI / 180);
                }
            }

            // Always returns true.
            return true;
        }

        public void BeginUndoBlock() {
            // The flag keeps repeated calls from opening or closing the editor's undo block more
            // than once.
            if (!undo_started) {
                editor.BeginUndoBlock("rotation");
                undo_started = true;
            }
        }

        public void EndUndoBlock() {
            if (undo_started) {
                editor.EndUndoBlock("rotation");
                undo_started = false;
            }
        }
    }
}
