namespace CALSARIX.Draw.Editor.Facade
{
	/// <summary>
	/// The <see cref="NamespaceDoc"/> class is needed to get the namespace comments included in NDoc documentation.
	/// </summary>
	///
	/// <remarks>
	/// Namespace: CALSARIX.Draw.Editor.Facade
	/// 
	/// <para>
	/// This namespace contains classes that wraps up the editing logic (actions) of the chemdraw objects. 
	/// Hence this namespace contains the object layer of the FoundationEdit APi.
	/// </para>
	/// </remarks> 
	///
	/// <seealso cref="System.Runtime.CompilerServices.CompilerGlobalScopeAttribute"/>
	/// 
	[System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
	sealed class NamespaceDoc
	{
	}
}
