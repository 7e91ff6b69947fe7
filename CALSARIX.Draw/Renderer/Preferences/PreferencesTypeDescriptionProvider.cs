using System.ComponentModel;
using System.Resources;

namespace CALSARIX.Draw.Renderer.Preferences
{
	/// <summary>
	/// A TypeDescriptionProvider enabling to Localize Preferences-derived objects descriptions
	/// NOTE : internal use only
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class PreferencesTypeDescriptionProvider : TypeDescriptionProvider
	{
		private TypeDescriptionProvider _baseProvider;

		/// <summary>
		/// Constructor
		/// </summary>
		public PreferencesTypeDescriptionProvider()
		{
			// Captured once at construction, so later descriptors always come from the provider
			// that was current for DisplayPreferences at that moment.
			_baseProvider = TypeDescriptor.GetProvider(typeof(DisplayPreferences));
		}
		
		/// <summary>
		/// retrieve the descriptor for an object type
		/// </summary>
		/// <param name="objectType">type to describe</param>
		/// <param name="instance">instance of an object to describe dynamically</param>
		/// <returns>the custom descriptor for that type</returns>
		public override ICustomTypeDescriptor GetTypeDescriptor(System.Type objectType, object instance)
		{	
			// A new ResourceManager is built for objectType on every call. Overrides come only
			// from a DisplayPreferences instance; otherwise null is passed.
			return new LocalizedPreferencesTypeDescriptor(
				_baseProvider.GetTypeDescriptor(objectType),
				new ResourceManager(objectType),
				(instance is DisplayPreferences) ? (instance as DisplayPreferences).PreferencesUIOverrides : null);
		}
	}
}
