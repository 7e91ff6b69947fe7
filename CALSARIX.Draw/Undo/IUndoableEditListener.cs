using System;
using System.Collections;

namespace CALSARIX.Draw.Undo
{
    /// <summary>
    /// Contract for recording drawing edits so they can be undone and redone; each Fire method
    /// reports one change to the given node.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public interface IUndoableEditListener
    {
        /// <summary>
        /// Both old and new values are passed so the change can be reverted or reapplied.
        /// </summary>
        void FireSetPropertyEvent(Nodes.Node node, Nodes.NodeProperty propName, Object oldValue, Object newValue);
        void FireRemovePropertyEvent(Nodes.Node node, Nodes.NodeProperty propName, Object oldValue);
        void FireAddChildEvent(Nodes.Node node, Nodes.Node newChild);
        void FireRemoveChildEvent(Nodes.Node node, Nodes.Node oldChild);
        void FireReplaceChildEvent(Nodes.Node node, Nodes.Node oldChild, Nodes.Node newChild);
        /// <summary>
        /// Reports a node losing its parent, separate from the parent's own remove-child event.
        /// </summary>
        void FireRemoveParentEvent(Nodes.Node node, Nodes.Node oldParent);

        void FireTranslationEvent(Nodes.Node node, double x, double y, double z);
        /// <summary>
        /// Ratios are passed alongside the new size so a resize can be reversed.
        /// </summary>
        void FireResizeEvent(Nodes.Node node, double w, double h,
                double ratiox, double ratioy);
        /// <summary>
        /// XorY selects the axis of the flip; centerVal is the coordinate it is mirrored about.
        /// </summary>
        void FireFlipEvent(Nodes.Node node, double centerVal, double XorY);
        void FireRotateEvent(Nodes.Node node, Utils.Point3d CenterOfRotation, double theta);
        void FireRotateXEvent(Nodes.Node node, Utils.Point3d CenterOfRotation, double theta);
        void FireRotateYEvent(Nodes.Node node, Utils.Point3d CenterOfRotation, double theta);

        /// <summary>
        /// Records removing an entry from a dictionary so that entry can be restored on undo.
        /// </summary>
        void FireRemoveFromHashEvent(Nodes.Node node, IDictionary hash, Object ElementToRemove);

        void FireUndoableEvent(Nodes.Node node);

        void FireAddChildOfTypeEvent(Nodes.Node node, Nodes.Node newChild, Nodes.NodeProperty type);
        void FireRemoveChildOfTypeEvent(Nodes.Node node, Nodes.Node oldChild, Nodes.NodeProperty type);

        /// <summary>
        /// Read and written through this flag; its effect is set by implementations.
        /// </summary>
        bool Running
        {
            get;
            set;
        }
    }

}
