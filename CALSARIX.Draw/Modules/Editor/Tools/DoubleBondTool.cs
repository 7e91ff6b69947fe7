using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Selecting this tool changes the bond mode to double bond.
	/// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DoubleBondTool : BondTool
	{
		/// <summary>
		/// Creates a new Tool object.
		/// </summary>
        /// <param name="editor">The editor in which to use the tool.</param>
        /// <param name="w">The widget containing tool controls.</param>
        public DoubleBondTool(GenericEditorModule editor, Widget w)
             : base(CALSARIX.Draw.Chemistry.Bond.BondTypeEnum.DOUBLE, editor, w)
        {
        }
	}
}
