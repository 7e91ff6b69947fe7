using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace CALSARIX.Draw.Renderer.Preferences
{
	/// <summary>
	/// This Ugly type descriptor has as simple aim : Localize properties from the Preferences
	/// NOTE : usage should be internal, hence not using public api
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class LocalizedPreferencesTypeDescriptor : CustomTypeDescriptor
	{
		/// <summary>
		/// Each property descriptor built here receives this manager and these overrides to look up
		/// its display name and description.
		/// </summary>
		ResourceManager _manager;
		/// <summary>
		/// May be null; the constructor accepts a null overrides dictionary.
		/// </summary>
		IDictionary _UIOverrides;

		/// <summary>
		/// LocalizedPreferencesTypeDescriptor Constructor
		/// </summary>
		/// <param name="descriptor">a existing descriptor</param>
		/// <param name="manager">a resource manager for the assembly containing your Preferences-derived class</param>
		/// <param name="overrides">a dictionnary allowing you to override some display names or descriptions</param>
		public LocalizedPreferencesTypeDescriptor(ICustomTypeDescriptor descriptor, ResourceManager manager, IDictionary overrides)
			:base(descriptor)
		{
			// The base constructor has already run with this descriptor, so this check only
			// reports the null after the fact.
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");
			if (manager == null)
				throw new ArgumentNullException("manager");
			_manager = manager;
			_UIOverrides = overrides;
		}
		
		/// <summary>
		/// Enumerate localized descriptors
		/// </summary>
		/// <returns>the corresponding property descriptors collection</returns>
		public override PropertyDescriptorCollection GetProperties()
		{
			// Routes the parameterless overload through the filtered one, so both hide the same
			// settings.
			return GetProperties(null);
		}
		
		/// <summary>
		/// Determine if a descriptor should be hidden from the grid
		/// </summary>
		/// <param name="g">descriptor under test</param>
		/// <returns>true if the descriptor should not be displayed in the property grid, false otherwise</returns>
		protected bool ShouldFilterThatDescriptor(PropertyDescriptor g)
		{
			// A setting is hidden when it has no category, the default category, or the
			// "__hidden__" category.
			bool hidden = false;
			if (g == null)
				hidden = true;
			else if (g.Category == null)
				hidden = true;
			else if (CategoryAttribute.Default.Category.Equals(g.Category))
				hidden = true;
			else if ("__hidden__".Equals(g.Category))
				hidden = true;				
			return hidden;
		}

		/// <summary>
		/// Enumerate localized descriptors
		/// </summary>
		/// <param name="attributes">attributes filtering the descriptors to enumerate</param>
		/// <returns>the corresponding property descriptors collection</returns>
		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			// The base collection is read once, and every entry is wrapped before filtering, so
			// the check sees the category the wrapper reports.
			PropertyDescriptorCollection original = base.GetProperties(attributes);
			// Starts empty and only receives the entries that pass the filter.
			PropertyDescriptorCollection localized = new PropertyDescriptorCollection(null);
			foreach(PropertyDescriptor i in original)
			{
				LocalizedPropertyDescriptor local = new LocalizedPropertyDescriptor(i, _manager, _UIOverrides);
				if (!ShouldFilterThatDescriptor(local))
					localized.Add(local);
			}
			return localized;
		}
	}
}
