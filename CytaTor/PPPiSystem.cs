/*
 * Wraps a native pi-system object identified by an integer handle and exposes its atoms, bonds,
 * electron count, charge, radical state and centroid. The constructor obtains the handle from
 * PPPiSystem_create and stores the parent molecule, and each getter then passes that handle to the
 * matching native export and returns its result unchanged. The array getters receive a pointer and
 * a count from the native side and copy them into a managed array through NativeUtils. Dispose
 * destroys the native object, sets the handle to -1 and drops the parent; the finalizer calls the
 * same Dispose.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
	using JavaDouble = double;
	using JavaInt = int;
	using JavaBoolean = Boolean;
	using JavaString = string;

	internal class PPPiSystem : PiSystem
	{
		/// <summary>
		/// Positive while a native object is owned. Dispose sets it to -1, and every wrapper method
		/// passes it as the first native argument.
		/// </summary>
		private int m_handle;


		// Native interface
		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPiSystem_create")]
		static extern JavaInt PPPiSystem_create( );

		/// <summary>
		/// The returned int is ignored by Dispose.
		/// </summary>
		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPiSystem_destroy")]
		static extern JavaInt PPPiSystem_destroy( JavaInt handle  );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPiSystem_getNumBonds")]
		static extern JavaInt PPPiSystem_getNumBonds( JavaInt handle );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPiSystem_getNumAtoms")]
		static extern JavaInt PPPiSystem_getNumAtoms( JavaInt handle );

		/// <summary>
		/// Unlike the plain getters, the _JNA variants hand back a pointer and an element count
		/// through out parameters instead of a return value.
		/// </summary>
		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPiSystem_getAtoms_JNA")]
		static extern void PPPiSystem_getAtoms_JNA( JavaInt handle, out IntPtr atomIndices, out JavaInt numAtomIndices );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPiSystem_getBonds_JNA")]
		static extern void PPPiSystem_getBonds_JNA( JavaInt handle, out IntPtr bondIndices, out JavaInt numBondIndices );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPiSystem_getAtom")]
		static extern JavaInt PPPiSystem_getAtom( JavaInt handle, JavaInt index );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPiSystem_getBond")]
		static extern JavaInt PPPiSystem_getBond( JavaInt handle, JavaInt index );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPiSystem_getHapticity")]
		static extern JavaInt PPPiSystem_getHapticity( JavaInt handle );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPiSystem_getNumPiElectrons")]
		static extern JavaInt PPPiSystem_getNumPiElectrons( JavaInt handle );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPiSystem_getCharge")]
		static extern JavaInt PPPiSystem_getCharge( JavaInt handle );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPiSystem_getRadical")]
		static extern JavaInt PPPiSystem_getRadical( JavaInt handle );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPiSystem_getCentroidX")]
		static extern JavaDouble PPPiSystem_getCentroidX( JavaInt handle );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPiSystem_getCentroidY")]
		static extern JavaDouble PPPiSystem_getCentroidY( JavaInt handle );

		[DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPiSystem_getCentroidZ")]
		static extern JavaDouble PPPiSystem_getCentroidZ( JavaInt handle );


		// .NET wrapper methods...

		private PPMolecule		m_parentMolecule							= null;

		/// <summary>
		/// The native create call takes no arguments, so the new pi system is not linked to the
		/// parent on the native side by this constructor. The parent is only kept for GetMolecule.
		/// </summary>
		public PPPiSystem( PPMolecule parent )
		{
			this.m_handle = PPPiSystem_create( );

			m_parentMolecule	= parent;
		}

		/// <summary>
		/// Because Dispose resets the handle to -1, an earlier explicit Dispose turns the native
		/// part of this call into a no-op.
		/// </summary>
		~PPPiSystem( )
		{
			this.Dispose();
		}

		public int GetHandle ()
		{
			return this.m_handle;
		}


		public override void Dispose( )
		{
			// The positive check stops a second destroy of the same handle. It also means a handle
			// of 0 or below from create is never destroyed.
			if( this.m_handle > 0 )
				PPPiSystem_destroy(this.m_handle);
			this.m_handle = -1;

			// After disposal GetMolecule returns null.
			this.m_parentMolecule	= null;
		}


		public override Molecule GetMolecule ()
		{
			return this.m_parentMolecule;
		}

		public override int GetNumBonds ()
		{
			return PPPiSystem_getNumBonds( this.m_handle );
		}

		public override int GetNumAtoms ()
		{
			return PPPiSystem_getNumAtoms( this.m_handle );
		}

		public override int[] GetAtoms ()
		{			
			IntPtr atomIndicesPtr;
			int numAtomIndices;
			PPPiSystem_getAtoms_JNA(this.m_handle, out atomIndicesPtr, out numAtomIndices );

			// The count from the native call decides how many ints are copied. A count of 0 gives
			// an empty array.
			return NativeUtils.GetIntArrayFromIntPtr( atomIndicesPtr, numAtomIndices );
		}

		public override int[] GetBonds ()
		{
			IntPtr bondIndicesPtr;
			int numBondIndices;
			PPPiSystem_getBonds_JNA( this.m_handle, out bondIndicesPtr, out numBondIndices );

			return NativeUtils.GetIntArrayFromIntPtr( bondIndicesPtr, numBondIndices );
		}

		public override int GetAtom (int index)
		{
			// The index is not range-checked here; it is forwarded as is.
			return PPPiSystem_getAtom( this.m_handle, index );
		}

		public override int GetBond (int index)
		{
			return PPPiSystem_getBond( this.m_handle, index );
		}

		public override int GetHapticity ()
		{
			return PPPiSystem_getHapticity( this.m_handle );
		}

		public override int GetNumPiElectrons ()
		{
			return PPPiSystem_getNumPiElectrons( this.m_handle );
		}

		public override int GetCharge ()
		{
			return PPPiSystem_getCharge( this.m_handle );
		}

		public override int GetRadical ()
		{
			return PPPiSystem_getRadical( this.m_handle );
		}

		public override double GetCentroidX ()
		{
			// Each coordinate is a separate native call, so reading one centroid point takes three
			// calls.
			return PPPiSystem_getCentroidX( this.m_handle );
		}

		public override double GetCentroidY ()
		{
			return PPPiSystem_getCentroidY( this.m_handle );
		}

		public override double GetCentroidZ ()
		{
			return PPPiSystem_getCentroidZ( this.m_handle );
		}
	}
}
