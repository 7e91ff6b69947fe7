/*
 * Defines the abstract Property contract, a named value that can hold several entries, and
 * implements it over a native property handle. PPProperty creates its native object in the
 * constructor along with a PPException. The PPException's handle goes into every _JNA call, and a
 * return of 0 makes the wrapper call m_ppException.Throw(). Strings come back as a pointer and a
 * length and are copied with NativeUtils.GetStringFromIntPtr. PPPropertyCollection creates empty
 * PPProperty objects and passes their handles to native lookups, which fill them in.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
	public abstract class Property : IDisposable
	{
		public abstract void Dispose();

		public abstract string GetName();
		public abstract string GetValue();

		public abstract int GetSize();
		public abstract string GetIthValue(int index);
		public abstract void AppendValue(String value);
	}

	internal class PPProperty : Property
	{
		/// <summary>
		/// Handle to native code Property class
		/// </summary>
        private int m_handle;            // int is the same size as java int.
        /// <summary>
        /// Its handle is passed to each native call so native code can record error details, which
        /// Throw then raises.
        /// </summary>
        private PPException m_ppException;

        #region ppchemapi functions

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPProperty_create")]
		static extern int PPProperty_create( );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPProperty_destroy")]
		static extern int PPProperty_destroy( int handle  );
		
		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPProperty_isNull")]
		static extern int PPProperty_isNull( int handle  );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPProperty_getName_JNA")]
		static extern int PPProperty_getName_JNA( int handle,
			out IntPtr propName, out int propNameLength, int exceptionHandle );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPProperty_getValue_JNA")]
		static extern int PPProperty_getValue_JNA( int handle,
			out IntPtr propName, out int propNameLength, int exceptionHandle );
		
		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPProperty_getSize_JNA")]
		static extern int PPProperty_getSize_JNA( int handle, out int propSize,
			int exceptionHandle );
		
		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPProperty_getIthValue_JNA")]
		static extern int PPProperty_getIthValue_JNA( int handle, int arrayIndex,
			out IntPtr propName, out int propNameLength, int exceptionHandle );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPProperty_appendValue_JNA")]
		static extern int PPProperty_appendValue_JNA( int handle, [In][MarshalAs(UnmanagedType.LPStr)] string value,
			int exceptionHandle );
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public PPProperty()
        {
            // Starts as an empty native property. IsNull reports whether a later lookup filled it.
            this.m_handle = PPProperty_create();
            this.m_ppException = new PPException();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~PPProperty()
        {
            // Finalizer path; an earlier explicit Dispose leaves the handle at -1 so no second
            // destroy happens.
            Dispose();
        }

        public int GetHandle()
        {
            return this.m_handle;
        }

		public override void Dispose()
		{
			// Destroys only positive handles, which makes repeated Dispose calls harmless on the
			// native side.
			if( m_handle > 0 )
				PPProperty_destroy(this.m_handle);

			this.m_handle = -1;
		}

        public bool IsNull()
		{
			// Any nonzero native result counts as null. The collection uses this to tell "not
			// found" apart from a call failure.
			return( PPProperty_isNull(this.m_handle) != 0 );
		}

		/// <summary>
		/// Gets the property's name
		/// </summary>
		/// <returns>the property's name</returns>
		public override string GetName()
		{
			IntPtr propNameArray;
			int propNameLength;
			int success;
			success = PPProperty_getName_JNA( this.m_handle, out propNameArray, out propNameLength, this.m_ppException.GetHandle() );
            // The out values are only read after this check, so a failed call throws before any
            // string is built.
            if (success == 0) this.m_ppException.Throw();

			// The length comes from native code, and the copy uses it together with the pointer.
			return NativeUtils.GetStringFromIntPtr( propNameArray, propNameLength );
		}

		/// <summary>
		/// Gets the property's value (joined if multi-valued)
		/// </summary>
		/// <returns>the property's value (joined if multi-valued)</returns>
		public override string GetValue()
		{
			IntPtr propValueArray;
			int propValueLength;
			int success;
			// For multi-valued properties, the native side returns the values already joined into
			// one string.
			success = PPProperty_getValue_JNA( this.m_handle, out propValueArray, out propValueLength, this.m_ppException.GetHandle() );
            if (success == 0) this.m_ppException.Throw();

			return NativeUtils.GetStringFromIntPtr( propValueArray, propValueLength );
		}

        public override int GetSize()
		{
            int propSize;
            int success = PPProperty_getSize_JNA(this.m_handle, out propSize, this.m_ppException.GetHandle());
            // The out value is returned only when the call reports success.
            if (success == 0) this.m_ppException.Throw();
			return propSize;
		}

		/// <summary>
		/// Gets the ith property's values
		/// </summary>
		/// <param name="index">The index of the value</param>
		public override string GetIthValue( int index )
		{
			IntPtr propNameArray;
			int propNameLength;
			int success;
			// The index is forwarded unchecked; range errors can only surface through the success
			// flag and Throw.
			success = PPProperty_getIthValue_JNA( this.m_handle, index, out propNameArray, out propNameLength, this.m_ppException.GetHandle() );
            if (success == 0) this.m_ppException.Throw();

			return NativeUtils.GetStringFromIntPtr( propNameArray, propNameLength );
		}

		/// <summary>
		/// Appends a multi-valued property
		/// </summary>
		/// <param name="value">the value to be stored</param>
		public override void AppendValue( string value )
		{
			// The value is marshalled as a null-terminated ANSI string. A zero result raises the
			// recorded native exception.
			int success = PPProperty_appendValue_JNA( this.m_handle, value, this.m_ppException.GetHandle() );
            if (success == 0) this.m_ppException.Throw();
		}
	}
}
