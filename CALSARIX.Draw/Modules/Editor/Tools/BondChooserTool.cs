using System.ComponentModel;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor.Tools;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	///
	/// -----------------------------------------------------------------------------
	/// <summary>
	///     A helper class that defines the BondChooserTool derived from BondTool. 
	///     The BondChooserTool adds and modifies bonds while respecting default rules
	///     (single, double, triple, aromatic)
	/// </summary>
	/// -----------------------------------------------------------------------------
	///
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class BondChooserTool : BondTool
	{
		//////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Field to mark whether the current tool has been executed
		/// and the bond should be reset to the first element (single bond).
        /// </summary>
		private bool resetBond = true;
		//////////////////////////////////////////////////////////////////////////////

		//////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Creates the tool with single bonds as the default bond type.
		/// </summary>
		public BondChooserTool(GenericEditorModule editor, Widget w) : base(Chemistry.Bond.BondTypeEnum.SINGLE,editor, w)
		{
		}
		//////////////////////////////////////////////////////////////////////////////

		
		//////////////////////////////////////////////////////////////////////////////
		/// -----------------------------------------------------------------------------
		/// <summary>
		///     Overridden method that checks whether the bond toolbar is visible, resets
		///     current bond type to the first element (single bond) and call the base 
		///     (BondTool) init method.  
		///</summary>
		/// <returns>The result of the base init method.</returns>
		/// -----------------------------------------------------------------------------
		public override bool Init()
		{
			// Check the visibility of the bond toolbar - visualize if invisible.
			if (!Editor.BondToolStrip.Visible)
				Editor.BondToolStrip.Show();

            // Reset the bond.
            if (resetBond)
            {
                // The flag is cleared while the toolbar re-initialises so that this tool does not
                // reset again if the toolbar selection re-enters Init, and it is set back
                // afterwards.
                resetBond = false;
                Editor.BondToolStrip.Init();
                resetBond = true;
            }
			// Call the base - BasicBondTool to start adding a next bond...
			return base.Init();
		}
		/// -----------------------------------------------------------------------------
		/// <summary>
		///     Gets or sets the value whether the bond should be reset to the default value.
		///</summary>
		/// -----------------------------------------------------------------------------
		internal bool ResetBond
		{
			// Setting this false before Init or ReInit keeps the current bond type instead of
			// resetting to single.
			get { return resetBond; }
			set { resetBond = value; }
		}
		/// -----------------------------------------------------------------------------
		/// <summary>
		///     Overridden method that checks whether the bond toolbar is visible, resets
		///     current bond type to the first element (single bond) and call the base 
		///     (BondTool) re-init method.  
		///</summary>
		/// <returns>The result of the base re-init method.</returns>
		/// -----------------------------------------------------------------------------
		public override bool ReInit()
		{
			// Check the visibility of the bond toolbar - visualize if invisible.
			if (!Editor.BondToolStrip.Visible)
				Editor.BondToolStrip.Show();

			// Reset the bond.
			if (resetBond)
			{
				// Same reentrancy guard as Init: the toolbar reset must not re-trigger itself
				// through this tool.
				resetBond = false;
				Editor.BondToolStrip.Init();
				resetBond = true;
			}
			// Call the base - BasicBondTool to start adding a next bond...
			return base.ReInit();
		}
	}
}
