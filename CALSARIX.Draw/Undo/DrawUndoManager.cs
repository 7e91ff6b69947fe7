using System;
using System.ComponentModel;
using System.Collections;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Undo
{
    #region Class DrawUndoManger : UndoManager
    //**************************************************************************
    /// <summary>
    /// Keeps track of undo/redo and fires appropriate events.
    /// </summary>
    //**************************************************************************
    /// <include file="Creator_Undo.xml" path='docs/members[@name="DrawUndoManager"]/DrawUndoManager/*'/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DrawUndoManager : UndoManager, IUndoableEditListener
    {
        #region members

        //**********************************************************************
        /// <summary>
        /// Indicates whether the undo manager should keep track of further events.
        /// When an undo or redo action is in progress this should be set to false.
        /// NOT_SAVED.
        /// </summary>
        //**********************************************************************
        private bool running;

        //**********************************************************************
        /// <summary>
        /// The currently active group of edits. NOT_SAVED.
        /// </summary>
        //**********************************************************************
        private DrawCompoundEdit m_pActiveEdit;

        //**********************************************************************
        /// <summary>
        /// Name of the undo block. NOT_SAVED.
        /// </summary>
        //**********************************************************************
        private string UndoBlockName;

        #endregion

        #region getter/setter

        //**********************************************************************
        /// <summary>
        /// Indicates whether there is an active undo block. 
        /// A compound edit is 'active' if events added to the undo manager
        /// are added to this compound edit.
        /// </summary>
        //**********************************************************************
        public bool Active
        {
            get
            {
                return (ActiveEdit != null);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Gets or sets the active edit.
        /// </summary>
        //**********************************************************************
        private DrawCompoundEdit ActiveEdit
        {
            get
            {
                return m_pActiveEdit;
            }
            set
            {
                m_pActiveEdit = value;
            }
        }

        //**********************************************************************
        /// <summary>
        /// Returns the active edit.
        /// </summary>
        //**********************************************************************
        protected IUndoableEdit GetActiveEdit()
        {
            return ActiveEdit;
        }

        #endregion

        #region undo/redo

        //**********************************************************************
        /// <summary>
        /// Performs an undo action if possible.
        /// Undoes all the operations within an active undo block.
        /// </summary>
        //**********************************************************************
        public override void Undo()
        {
            // mustBase is cleared when an open block is undone, so one Undo reverses only that
            // block and leaves the base stack alone.
            bool mustBase = true;

            // Listeners get Start true before any change is made and Start false only after the
            // stack has moved. StateChanged follows last, so it sees the final state.
            FireUndoInvoke(true);
            // Running is switched off for the duration so that the node changes made while
            // replaying the undo do not fire new edits into the active block. It is switched back
            // on only if it was on before, so a caller that had already stopped tracking keeps it
            // stopped.
            bool needToTurnOnRunning = this.Running;
            if (needToTurnOnRunning)
            {
                this.Running = false;
            }

            try
            {
                // undo the active edit
                if (ActiveEdit != null)
                {
                    // An open block is undone first, before the base stack. Its edits are more recent
                    // than anything already added to the stack, so they must be reversed first.
                    ActiveEdit.Undo();
                    ActiveEdit = null;
                    mustBase = false;
                }

                if (mustBase)
                {
                    base.Undo();
                }
            }
            finally
            {
                // Running and the closing UndoInvoke(false) are restored even if
                // ActiveEdit.Undo or base.Undo throws.
                if (needToTurnOnRunning)
                {
                    this.Running = true;
                }
                FireUndoInvoke(false);
            }
            FireStateChangedListeners();
        }

        //**********************************************************************
        /// <summary>
        /// Performs a redo action if possible.
        /// </summary>
        //**********************************************************************
        public override void Redo()
        {
            bool mustBase = true;

            FireRedoInvoke(true);
            // This mirrors Undo: tracking is paused so that replayed changes are not recorded
            // again, and it is restored only if it was on before.
            bool needToTurnOnRunning = this.Running;
            if (needToTurnOnRunning)
            {
                this.Running = false;
            }

            try
            {
                // redo the active edit if there is one
                if (ActiveEdit != null)
                {
                    // An open block is redone before the base stack, in the same order Undo uses.
                    ActiveEdit.Redo();
                }

                if (mustBase)
                {
                    base.Redo();
                }
            }
            finally
            {
                if (needToTurnOnRunning)
                {
                    this.Running = true;
                }
                FireRedoInvoke(false);
            }
            FireStateChangedListeners();
        }

        #endregion

        #region virtual functions from ManagerBase

        //**********************************************************************
        /// <summary>
		/// Deactivates this structure.
        /// </summary>
        //**********************************************************************
        public void Deactivate()
        {
            // This drops any open block without adding it to the stack and without firing
            // StateChanged, the same as AbortUndoBlock except that it ignores Running.
            m_pActiveEdit = null;
        }

        //**********************************************************************
        /// <summary>
        /// Adds an edit to the undo manager.
        /// </summary>
        //**********************************************************************
        public override bool AddEdit(IUndoableEdit AnEdit)
        {
            // StateChanged fires only when the base accepted the edit. A rejected edit leaves
            // listeners untouched.
            bool bAdded = base.AddEdit(AnEdit);
            if (bAdded)
            {
                FireStateChangedListeners();
            }
            return bAdded;
        }

        //**********************************************************************
        /// <summary>
        /// Remember the nth edit in the edit stack as a save point.
        /// </summary>
        //**********************************************************************
        public void ResetNeedsSaving()
        {
            // The save point is the edit that would be undone next. When nothing can be undone
            // this is whatever EditToBeUndone returns for an empty stack.
            EditToBeUndoneAtReset = EditToBeUndone();
        }

        //**********************************************************************
        /// <summary>
        /// Return true if the edit indicated can be undone, and the nth edit
        /// does not still refer to the same edit as when ResetNeedsSaving was
        /// last called.
        /// </summary>
        //**********************************************************************
        public bool NeedsSaving
        {
            get
            {
                // This compares by reference. Undoing past the save point and then redoing back to
                // it returns the same edit object, so the result reads as saved again. Making a
                // new edit after an undo puts a different object on top, so it reads as changed.
                IUndoableEdit testEdit = EditToBeUndone();
                return (EditToBeUndoneAtReset != testEdit);
            }
        }

        /// <summary>
        /// This is null until ResetNeedsSaving is called and again after DiscardAllEdits. Until
        /// then the result depends only on whether EditToBeUndone is null.
        /// </summary>
        private IUndoableEdit EditToBeUndoneAtReset;

        #endregion

        #region event firing listeners

        //**********************************************************************
        /// <summary>
        /// State changed event handlers.  Not saved.
        /// </summary>
        //**********************************************************************
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event
            StateChangedEventHandler StateChanged;

        //**********************************************************************
        /// <summary>
        /// Undo invoke event handlers.  Not saved.
        /// </summary>
        //**********************************************************************
        public event
            UndoInvokeEventHandler UndoInvoke;

        //**********************************************************************
        /// <summary>
        /// Redo invoke event handlers.  Not saved.
        /// </summary>
        //**********************************************************************
        public event
            RedoInvokeEventHandler RedoInvoke;

        #endregion

        #region event firing functions

        //**********************************************************************
        /// <summary>
        /// Indicates whether we should be keeping track of events.  
        /// When an undo or a redo happens this should be set to false.
        /// </summary>
        //**********************************************************************
        public bool Running
        {
            get
            {
                return this.running;
            }
            set
            {
                this.running = value;
            }
        }

        //**********************************************************************
        /// <summary>
        /// Begins a complex operation that will create a number of edits 
        /// that will be considered a single edit.
        /// </summary>
        //**********************************************************************
        public void BeginUndoBlock(string blockname)
        {
            // While Running is false, for example during Undo or Redo, no block is opened and the
            // current one, if any, is kept.
            if (Running)
            {
                // Opening a block while another is open commits the old one as its own step under
                // its existing name. Blocks never nest.
                if (ActiveEdit != null)
                {
                    // End the existing block
                    EndUndoBlock(null);
                }

                // UndoBlockName is only stored here and is not read in this class.
                UndoBlockName = blockname;
                ActiveEdit = new DrawCompoundEdit(blockname);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Ends a complex operation.
        /// </summary>
        //**********************************************************************
        public void EndUndoBlock(string s)
        {
            // When Running is false, the block stays open and no StateChanged fires, so a matching
            // End issued during undo or redo is lost.
            if (Running)
            {
                if (ActiveEdit != null)
                {
                    // A null name keeps the name given to BeginUndoBlock. Any other string,
                    // including an empty one, replaces it.
                    if (s != null)
                    {
                        ActiveEdit.PresentationName = s;
                    }

                    // add the edit to its parents
                    AddEdit(ActiveEdit);
                    ActiveEdit = null;
                }

                // This fires even when no block was open, so a stray End still notifies listeners.
                FireStateChangedListeners();
            }
        }

        //**********************************************************************
        /// <summary>
        /// Aborts the complex operation.  No edit will be created.
        /// </summary>
        //**********************************************************************
        public void AbortUndoBlock()
        {
            // The gathered edits are dropped and nothing reaches the stack. The changes already
            // made to the nodes are not reversed here.
            if ((Running) && (ActiveEdit != null))
            {
                ActiveEdit = null;
            }
        }

        //**********************************************************************
        /// <summary>
        /// Adds an edit into the compound edit we are currently building.
        /// </summary>
        //**********************************************************************
        protected void AddEditToActiveEdit(IUndoableEdit edit)
        {
            // Edits fired outside an open block are discarded. Node changes are undoable only when
            // they happen between Begin and End.
            if (ActiveEdit != null)
            {
                ActiveEdit.AddEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a property change event.
        /// </summary>
        //**********************************************************************
        public void FireSetPropertyEvent(Node node, NodeProperty propName,
            object oldValue, object newValue)
        {
            // Every Fire method records only while Running is true, which keeps changes made
            // during undo or redo from being recorded again.
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.SET_PROPERTY, node);
                edit.propName = propName;
                edit.oldValue = oldValue;
                edit.newValue = newValue;
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a remove property change event.
        /// </summary>
        //**********************************************************************
        public void FireRemovePropertyEvent(Node node, NodeProperty propName,
            object oldValue)
        {
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.REMOVE_PROPERTY, node);
                edit.propName = propName;
                edit.oldValue = oldValue;
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires an add child event.
        /// </summary>
        //**********************************************************************
        public void FireAddChildEvent(Node node, Node newChild)
        {
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.ADD_CHILD, node);
                edit.newNode = newChild;
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a remove child event.
        /// </summary>
        //**********************************************************************
        public void FireRemoveChildEvent(Node node, Node oldChild)
        {
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.REMOVE_CHILD, node);
                edit.oldNode = oldChild;
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires an add child of certain type event.
        /// </summary>
        //**********************************************************************
        public void FireAddChildOfTypeEvent(Node node, Node newChild,
            NodeProperty type)
        {
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.ADD_CHILD_TYPE, node);
                edit.newNode = newChild;
                edit.type = type;
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a remove child of certain type event.
        /// </summary>
        //**********************************************************************
        public void FireRemoveChildOfTypeEvent(Node node, Node oldChild,
            NodeProperty type)
        {
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.REMOVE_CHILD_TYPE, node);
                edit.oldNode = oldChild;
                edit.type = type;
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a replace child event.
        /// </summary>
        //**********************************************************************
        public void FireReplaceChildEvent(Node node, Node oldChild,
            Node newChild)
        {
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.REPLACE_CHILD, node);
                edit.oldNode = oldChild;
                edit.newNode = newChild;
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a remove parent event.
        /// </summary>
        //**********************************************************************
        public void FireRemoveParentEvent(Node node, Node oldParent)
        {
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.REMOVE_PARENT, node);
                edit.oldNode = oldParent;
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a translation event.
        /// </summary>
        //**********************************************************************
        public void FireTranslationEvent(Node node, double x, double y,
            double z)
        {
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.TRANSLATION, node);
                // In translation edits d1 to d3 hold the x, y and z offsets.
                edit.d1 = x;
                edit.d2 = y;
                edit.d3 = z;
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a resize event.
        /// </summary>
        //**********************************************************************
        public void FireResizeEvent(Node node, double w, double h,
            double ratiox, double ratioy)
        {
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.RESIZE, node);
                // In resize edits d1 and d2 hold the width and height, and d3 and d4 hold the x
                // and y ratios.
                edit.d1 = w;
                edit.d2 = h;
                edit.d3 = ratiox;
                edit.d4 = ratioy;
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a flip event.
        /// </summary>
        //**********************************************************************
        public void FireFlipEvent(Node node, double centerVal, double XorY)
        {
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.FLIP, node);
                edit.d1 = centerVal;
                edit.d2 = XorY;
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a rotate event -- does 2D-rotation.
        /// </summary>
        //**********************************************************************
        public void FireRotateEvent(Node node, Point3d CenterOfRotation,
            double theta)
        {
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.ROTATION, node);
                // For the three rotation kinds, point holds the centre and d1 holds the angle
                // theta.
                edit.point = CenterOfRotation;
                edit.d1 = theta;
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a rotateX event.
        /// </summary>
        //**********************************************************************
        public void FireRotateXEvent(Node node, Point3d CenterOfRotation,
            double theta)
        {
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.ROTATIONX, node);
                edit.point = CenterOfRotation;
                edit.d1 = theta;
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a rotateY event.
        /// </summary>
        //**********************************************************************
        public void FireRotateYEvent(Node node, Point3d CenterOfRotation,
            double theta)
        {
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.ROTATIONY, node);
                edit.point = CenterOfRotation;
                edit.d1 = theta;
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a remove from hash event.
        /// </summary>
        //**********************************************************************
        public void FireRemoveFromHashEvent(Node node, IDictionary hash,
            object ElementToRemove)
        {
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.REMOVE_FROM_HASH, node);
                // The dictionary is stored by reference, so later changes to it are visible when
                // this edit is replayed.
                edit.hash = hash;
                edit.oldValue = ElementToRemove;
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a undoable edit event.
        /// </summary>
        //**********************************************************************
        public void FireUndoableEvent(Node node)
        {
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.NOT_SET, node);
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a undoable edit event for a finalized IUndoableEdit.
        /// </summary>
        //**********************************************************************
        public void FireUndoableEdit(Node node, IUndoableEdit edit)
        {
            if (Running)
            {
                // The finalized edit is added as given. The node argument is not used.
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a undoable edit event.
        /// </summary>
        //**********************************************************************
        public void BeginResetCacheBlock(Node node)
        {
            if (Running)
            {
                // This marks the start of a reset-cache pair inside the block. It should be
                // matched by EndResetCacheBlock in the same block.
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.RESET_CACHE_BEGIN, node);
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a undoable edit event.
        /// </summary>
        //**********************************************************************
        public void EndResetCacheBlock(Node node)
        {
            if (Running)
            {
                DrawUndoableEdit edit = new DrawUndoableEdit(
                    DrawUndoableEdit.Mode.RESET_CACHE_END, node);
                AddEditToActiveEdit(edit);
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a state changed event to all registered listeners.
        /// </summary>
        //**********************************************************************
        public void
            FireStateChangedListeners()
        {
            // Listeners are called synchronously on the caller's thread. If one throws, the
            // remaining listeners are skipped and the exception passes to the caller.
            if (StateChanged != null)
            {
                StateChanged(this, new StateChangedEventArgs());
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a undo invoke event to all registered listeners.
        /// Undo begin true indicates beginning of undo, false at the end.
        /// </summary>
        //**********************************************************************
        public void
            FireUndoInvoke(bool bStart)
        {
            if (UndoInvoke != null)
            {
                // The same event args type serves both begin and end. Start tells them apart.
                UndoInvoke(this, new UndoRedoInvokeEventArgs(bStart));
            }
        }

        //**********************************************************************
        /// <summary>
        /// Fires a redo invoke event to all registered listeners.
        /// Redo begin true indicates beginning of redo, false at the end.
        /// </summary>
        //**********************************************************************
        public void
            FireRedoInvoke(bool bStart)
        {
            if (RedoInvoke != null)
            {
                RedoInvoke(this, new UndoRedoInvokeEventArgs(bStart));
            }
        }

        #endregion

        #region exc all edits

        //**********************************************************************
        /// <summary>
        /// Removes all edits from the edit stack.
        /// </summary>
        //**********************************************************************
        public override void
			DiscardAllEdits()
		{
            // This runs before the save point is cleared, so NeedsSaving then compares
            // EditToBeUndone on the empty stack against null.
            base.DiscardAllEdits();

			// An open block is not discarded here and can still be committed later by
			// EndUndoBlock.
			this.EditToBeUndoneAtReset = null;
			FireStateChangedListeners();
		}

        #endregion

    }
    #endregion

    #region class StateChangedEventArgs
    //**************************************************************************
    /// <summary>
    /// State changed event.
    /// </summary>
    /// <seealso cref="DrawUndoManager"/>
    //**************************************************************************
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class StateChangedEventArgs : EventArgs
    {
    }
    #endregion

    #region delegate StateChangedEventHandler
    //**************************************************************************
    /// <summary>
    /// The delegate which fires the state changed event.
    /// </summary>
    /// <seealso cref="StateChangedEventArgs"/>
    //**************************************************************************
    public delegate void StateChangedEventHandler(Object sender,
        StateChangedEventArgs e);
    #endregion

    #region class UndoRedoEventArgs
    //**************************************************************************
    /// <summary>
    /// Args which indicate the beginning or end of a undo/redo 
    /// </summary>
    /// <seealso cref="DrawUndoManager"/>
    //**************************************************************************
    public class UndoRedoInvokeEventArgs : EventArgs
    {
        public UndoRedoInvokeEventArgs(bool bStart)
        {
            m_bStart = bStart;
        }

        //**********************************************************************
        /// <summary>
        /// Indicates whether we are starting or ending an undo or redo.
        /// </summary>
        //**********************************************************************
        public bool Start 
        {
            get { return m_bStart; }
            // Start has a setter, so a listener can change the value that later listeners of the
            // same call will see.
            set { m_bStart = value; }
        }
        bool m_bStart;
    }
    #endregion

    #region delegate UndoInvokeEventHandler
    //**************************************************************************
    /// <summary>
    /// The delegate which fires the undo invoke event.
    /// </summary>
    /// <seealso cref="UndoRedoInvokeEventArgs"/>
    //**************************************************************************
    public delegate void UndoInvokeEventHandler(Object sender,
        UndoRedoInvokeEventArgs e);
    #endregion

    #region delegate RedoInvokeEventHandler
    //**************************************************************************
    /// <summary>
    /// The delegate which fires the redo invoke event.
    /// </summary>
    /// <seealso cref="UndoRedoInvokeEventArgs"/>
    //**************************************************************************
    public delegate void RedoInvokeEventHandler(Object sender,
        UndoRedoInvokeEventArgs e);
    #endregion
}
