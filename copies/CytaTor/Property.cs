// Property.cs
// Property classes

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract base for a named property whose value can hold several strings: GetSize and
    /// GetIthValue read them by index, and AppendValue adds one.
    /// </summary>
    public abstract class Property : IDisposable
    {
        #region Constructor Methods

        protected Property()
        {
        }

        #endregion

        #region Abstract Methods

        // Dispose Method
        public abstract void Dispose();

        public abstract string GetName();

        public abstract string GetValue();

        public abstract int GetSize();

        public abstract string GetIthValue(int index);

        public abstract void AppendValue(string value);

        #endregion
    }

    /// <summary>
    /// Abstract collection of Property objects, reachable either by int index or by name.
    /// </summary>
    public abstract class PropertyCollection : IDisposable
    {
        #region Constructor Methods

        protected PropertyCollection()
        {
        }

        #endregion

        #region Abstract Methods

        // Dispose Method
        public abstract void Dispose();

        public abstract int GetNumProperties();

        public abstract void DefineProperty(string propName, string propValue);

        public abstract void AppendOrDefineProperty(string propName, string propValue);

        public abstract bool HasProperty(string propName);

        /// <summary>
        /// GetProperty and RemoveProperty each have an int-index overload and a name overload, and
        /// FindProperty also takes a name and returns a Property.
        /// </summary>
        public abstract Property GetProperty(int index);

        public abstract Property FindProperty(string propName);

        public abstract Property GetProperty(string propName);

        public abstract void RemoveAllProperties();

        public abstract void RemoveProperty(int index);

        public abstract void RemoveProperty(string propName);

        #endregion
    }
}
