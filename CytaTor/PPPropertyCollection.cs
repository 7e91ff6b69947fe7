/*
 * Defines the abstract PropertyCollection contract and implements it over a native collection
 * handle supplied by the caller. Unlike the other wrappers, this class never creates or destroys
 * its native object: Dispose only clears the handle and disposes its PPException. Lookups create a
 * fresh PPProperty, let native code fill that property's handle, and then check IsNull.
 * GetProperty by index throws when nothing was found, FindProperty returns null instead, and
 * GetProperty by name is built on FindProperty. Mutating calls check the returned flag and call
 * Throw on 0.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
	public abstract class PropertyCollection : IDisposable
	{
		public abstract void Dispose();

		public abstract int GetNumProperties();
		
		public abstract void DefineProperty( String propName, String propValue );
		public abstract void AppendOrDefineProperty( String propName, String propValue );
		
		public abstract bool HasProperty( String propName );

		public abstract Property GetProperty( int index );
		public abstract Property FindProperty( String propName );
		public abstract Property GetProperty( String propName );
		
		public abstract void RemoveAllProperties();
		public abstract void RemoveProperty( int index );
		public abstract void RemoveProperty( String propName );
	}

	internal class PPPropertyCollection : PropertyCollection
	{
		/// <summary>
		/// Received from the caller rather than created here. Dispose sets it to -1 without any
		/// native destroy call.
		/// </summary>
		private int m_handle;            // handle actually represents a (PPPropertyCollection*) pointer.
		private PPException m_ppException;

        #region ppchemapi function imports

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPropertyCollection_getNumProperties")]
		static extern int PPPropertyCollection_getNumProperties( int handle );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPropertyCollection_defineProperty_JNA")]
		static extern int PPPropertyCollection_defineProperty_JNA( int handle,
			[In][MarshalAs(UnmanagedType.LPStr)]string propName,
			[In][MarshalAs(UnmanagedType.LPStr)]string propStringValue,
			int exceptionHandle );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPropertyCollection_appendOrDefineProperty_JNA")]
		static extern int PPPropertyCollection_appendOrDefineProperty_JNA( int handle,
			[In][MarshalAs(UnmanagedType.LPStr)]string propName,
			[In][MarshalAs(UnmanagedType.LPStr)]string propStringValue,
			int exceptionHandle );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPropertyCollection_hasProperty")]
		static extern int PPPropertyCollection_hasProperty( int handle,
			[In][MarshalAs(UnmanagedType.LPStr)]string propName );
		
		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPropertyCollection_findPropertyByName_JNA")]
		static extern int PPPropertyCollection_findPropertyByName_JNA( int handle,
			[In][MarshalAs(UnmanagedType.LPStr)]string propName, int propHandle,
			int exceptionHandle );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPropertyCollection_getPropertyByIndex_JNA")]
		static extern int PPPropertyCollection_getPropertyByIndex_JNA( int handle, int index,
			int propHandle, int exceptionHandle );
		
		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPropertyCollection_removeAllProperties")]
		static extern int PPPropertyCollection_removeAllProperties( int handle );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPropertyCollection_removePropertyByName_JNA")]
		static extern int PPPropertyCollection_removePropertyByName_JNA( int handle,
			[In][MarshalAs(UnmanagedType.LPStr)]string propName, int exceptionHandle );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPropertyCollection_removePropertyByIndex_JNA")]
		static extern int PPPropertyCollection_removePropertyByIndex_JNA( int handle, int index,
			int exceptionHandle );
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public PPPropertyCollection(int handle)
        {
            // The handle is stored as given, and no native call checks it at construction time.
            this.m_handle = handle;
            m_ppException = new PPException();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~PPPropertyCollection()
        {
            this.Dispose();
        }


        public override void Dispose()
		{
			// Clearing the handle does not free native memory, because whoever supplied the handle
			// keeps ownership of it.
			this.m_handle = -1;
			m_ppException.Dispose();
		}

		public override int GetNumProperties()
		{
			return PPPropertyCollection_getNumProperties( this.m_handle );
		}

		public override void DefineProperty( String propName, String propValue )
		{
			int success = PPPropertyCollection_defineProperty_JNA( this.m_handle,
				propName, propValue, this.m_ppException.GetHandle() );
            // A return of 0 means failure; Throw raises whatever native code recorded in the
            // exception handle.
            if (success == 0) this.m_ppException.Throw();
        }

		public override void AppendOrDefineProperty( String propName, String propValue )
		{
			// Per its name, this either adds the value to an existing property of that name or
			// creates the property; native code decides which.
			int success = PPPropertyCollection_appendOrDefineProperty_JNA( this.m_handle,
				propName, propValue, this.m_ppException.GetHandle() );
            if (success == 0) this.m_ppException.Throw();
        }

		public override bool HasProperty( String propName )
		{
			// No exception handle is passed here, so a failure cannot raise a recorded error and
			// only shows up in the int result. Nonzero means true.
			return( PPPropertyCollection_hasProperty( this.m_handle, propName ) != 0 );
		}

		public override Property GetProperty( int index )
		{
			// Each call creates a new native property, owned by the returned object, which the
			// caller must dispose.
			PPProperty prop = new PPProperty( );

			int success = PPPropertyCollection_getPropertyByIndex_JNA( this.m_handle, index,
				prop.GetHandle(), this.m_ppException.GetHandle() );
			// Two failure modes are handled: a zero return raises the native exception, and a
			// property left null raises ExternalException with the index.
			if( success == 0 )
				this.m_ppException.Throw();
			if( prop.IsNull() )
				throw new ExternalException("Failed to get property "+index);

			return prop;
		}

		public override Property FindProperty( String propName )
		{
			PPProperty prop = new PPProperty( );

			int success = PPPropertyCollection_findPropertyByName_JNA( this.m_handle,
				propName, prop.GetHandle(), this.m_ppException.GetHandle() );
            if (success == 0) this.m_ppException.Throw();

			// A successful call that leaves the property null means no match, so null is returned
			// instead of throwing. The unused PPProperty is simply discarded here.
			return prop.IsNull() ? null : prop;
		}

		public override Property GetProperty( string propName )
		{
			// Delegates to FindProperty and turns a null result into an ExternalException that
			// names the property.
			Property prop = FindProperty( propName );
			if( prop == null )
				throw new ExternalException("Failed to get property "+propName);

			return prop;
		}

		public override void RemoveAllProperties()
		{
			// The native result is ignored, and no exception handle is involved.
			PPPropertyCollection_removeAllProperties( this.m_handle );
		}

		public override void RemoveProperty( int index )
		{
			// Index errors reported by native code surface through Throw.
			int success = PPPropertyCollection_removePropertyByIndex_JNA( this.m_handle, index,
				this.m_ppException.GetHandle() );
            if (success == 0) this.m_ppException.Throw();
        }

		public override void RemoveProperty( string propName )
		{
			int success = PPPropertyCollection_removePropertyByName_JNA( this.m_handle,
				propName, this.m_ppException.GetHandle() );
            // Name lookups that fail natively raise through Throw; they do not return silently.
            if (success == 0) this.m_ppException.Throw();
        }
	}
}
