/// <summary>
///   <para>This namespace contains the structure drawing UI ("editor") for CALSARIX and Velnorio.  It is built
///   on the CALSARIX CsInline layer.  It is the UI used in most CALSARIX applications and desktops.</para>
/// </summary>
/// <remarks>
///   <para>The CALSARIX.Draw.Editor class is the highest level class used to launch the CALSARIX application.  It
///   has an exe file which can be run.</para>
/// </remarks>
namespace CALSARIX.Draw.Editor
{
	/// <summary>
	///   <para>This is just a class used to hold the namespace comments.  There is no other reason for this
	///   class to exist.</para>
	/// </summary>
	sealed class NamespaceDoc{}
}
