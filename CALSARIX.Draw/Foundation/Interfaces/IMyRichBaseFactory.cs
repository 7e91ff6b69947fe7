using System.Windows.Forms;


namespace CALSARIX.Draw.Foundation.Interfaces
{
	/// <summary>
	/// The rich base edit factory class.
	/// </summary>
	public interface IMyRichBaseFactory
	{
		/// <summary> Get the number of text controls in the factory
		///
		/// </summary>
		/// <returns> The count
		/// </returns>
		int GetCount();

		/// <summary>
		///Create a text control
		/// </summary>
		IMyRichBaseEdit CreateTextCtrl(IWin32Window parentCtrl, int style, string pszText, bool bRegisterDragDrop,
			bool bAutoResizable, bool bSetFocus, object userDefinedArg);

		/// <summary> Deletes the given text control from this BaseEditFactory.
		///
		/// </summary>
		/// <param name="pCtrl">The text control
		/// </param>
		void DeleteTextControl(IMyRichBaseEdit pCtrl);

		/// <summary> Deletes the given text control from this BaseEditFactory.
		///
		/// </summary>
		/// <param name="pCtrl">The text control
		/// </param>
		/// <param name="bMoveFocus">A flag indicates whether to move the focus on other text control</param>
		void DeleteTextControl(IMyRichBaseEdit pCtrl, bool bMoveFocus);

		/// <summary>Increment the lock count on focus on text onject deletion
		/// See notes in routine at top for more info, particularly on the questions below: 
		/// 1) why must it be bLockFocus==TRUE when UI is changed when stack holds a pointer to an item, etc.
		/// 2) why must each pCtrlRemove attribute to pCtrlAddJustRemoved before being removed, etc.
		/// 
		/// The basic problem was trying to prevent lost focus when dealing with CHC structures, this 
		/// is called on a LosingFocus code segment. Part of trying to figure out how to cancel this
		/// option when the LosingFocus action cannot be cancelled or stop this from occurring. If bCtrlClassDestroy
		/// is true this means that the class is being destroyed, and focus button/menu learning should occur
		/// instead of just simple focuses being spread around.
		/// 
		/// Note that lock focus is applied on focus movements from lose focus control to gain focus control
		/// so that although the control to remove should not get a new gain focus, other controls still get
		/// a change to learn their button executed, if it exists. It makes sense. Though somewhat strange: 
		/// if there is a focus learning button on a textControl that is being deleted, maybe it should NOT
		/// be treated as a gain focus to a control and TEXT UI learning should actually be performed...
		/// </summary>
		/// <returns> The count of locks applied. Returns a number greater then 0.
		/// </returns>
		int LockFocusOnDelete();

		/// <summary> Decrement the lock count on focus on text onject deletion
		/// See notes in LockFocusOnDelete
		/// </summary>
		/// <returns> The count of locks applied, Will return a number greater than or  equal to 0.
		/// </returns>
		int UnlockFocusOnDelete();

		/// <summary> If there is a lock on Focus movements during deletion of a text object
		/// See notes in LockFocusOnDelete
		/// </summary>
		/// <returns> A flag indicates whether there is a lock on focus movements during deletion of a text object
		/// </returns>
		bool IsFocusOnDeleteLocked();

		/// <summary>Delete all text objects belong to this Factory.
		/// </summary>
		void DeleteAll();

		/// <summary> A search to find the active control
		///
		/// </summary>
		/// <returns> The active control if found
		///
		/// </returns>
		IMyRichBaseEdit GetActiveCtrl();
	}
}
