/*
 * Wraps one native bond object from ppchemapi.dll behind the abstract Bond API, holding the
 * integer handle from PPBond_create and passing it first to every native call. Enum arguments and
 * results cross the boundary as plain ints, cast to and from Bond.BondType, BondStereo,
 * BondProperty and BondQueryTest, and native yes/no results become bools by testing for nonzero.
 * Strings come back as a pointer plus a length that NativeUtils turns into a .NET string. The
 * owning PPMolecule is kept so that atoms handed out by GetAtom1 and GetAtom2 get the same parent,
 * and the property collection is built once and cached.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
	class PPBond : Bond
	{
		/// <summary>
		/// Native handle from PPBond_create; Dispose sets it to -1, and only positive values are
		/// ever passed to PPBond_destroy.
		/// </summary>
		private int m_handle;
		/// <summary>
		/// Parent given to every PPAtom this bond creates; null after Dispose, so atoms fetched
		/// after that get a null parent.
		/// </summary>
		private PPMolecule m_parentMolecule;

		#region native calls

		/// <summary>
		/// The wrappers below read int results that mean yes or no as true when nonzero, and cast
		/// other int results straight to the matching enum.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_create")]
		private extern static int PPBond_create();
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_destroy")]
		private extern static int PPBond_destroy(int handle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_getIndexInMolecule")]
		private extern static int PPBond_getIndexInMolecule(int handle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_getAtom1")]
		private extern static int PPBond_getAtom1(int handle, int atom1Handle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_getAtom2")]
		private extern static int PPBond_getAtom2(int handle, int atom2Handle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_getType")]
		private extern static int PPBond_getType(int handle );
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_setType")]
		private extern static void PPBond_setType(int handle, int bondType);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_getStereo")]
		private extern static int PPBond_getStereo(int handle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_setStereo")]
		private extern static void PPBond_setStereo(int handle, int bondStereo);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_invertStereo")]
		private extern static void PPBond_invertStereo(int handle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_getStereoFromCoordinates")]
		private extern static int PPBond_getStereoFromCoordinates(int handle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_hasStereo")]
		private extern static int PPBond_hasStereo(int handle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_is")]
		private extern static int PPBond_is(int handle, int bondProperty);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_setLabel")]
		private extern static void PPBond_setLabel(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string label);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_getLabel_JNA")]
		private extern static int PPBond_getLabel_JNA(int handle, out IntPtr outputData, out int outputDataSize);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_appendLabel")]
		private extern static void PPBond_appendLabel(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string label);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_removeLabel")]
		private extern static void PPBond_removeLabel(int handle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_setHighlightColor")]
		private extern static void PPBond_setHighlightColor(int handle, int r, int g, int b);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_getHighlightColor_JNA")]
		private extern static void PPBond_getHighlightColor_JNA(int handle, out int r, out int g, out int b);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_clearHighlightColor")]
		private extern static void PPBond_clearHighlightColor(int handle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_hasProperties")]
		private extern static int PPBond_hasProperties(int handle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_getProperties")]
		private extern static int PPBond_getProperties(int handle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_getNumTests")]
		private extern static int PPBond_getNumTests(int handle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_clearAllTests")]
		private extern static int PPBond_clearAllTests(int handle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_clearTest")]
		private extern static int PPBond_clearTest(int handle, int testIndex);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_getTestType")]
		private extern static int PPBond_getTestType(int handle, int testIndex);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_getTestFlags")]
		private extern static int PPBond_getTestFlags(int handle, int testIndex);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_addTest")]
		private extern static int PPBond_addTest(int handle, int testType);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_addTestWithFlags")]
		private extern static int PPBond_addTestWithFlags(int handle, int testType, int flags);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_setTestFlags")]
		private extern static int PPBond_setTestFlags(int handle, int testIndex, int flags);
		[DllImport("ppchemapi.dll", EntryPoint = "PPBond_getTestDescription_JNA")]
		private extern static int PPBond_getTestDescription_JNA(int handle, int textIndex, out IntPtr text, out int textLength);


		#endregion

		/// <summary>
		/// Lazily built wrapper around the native property handle; stays null until GetProperties
		/// is first called.
		/// </summary>
		PPPropertyCollection m_props = null;

		/// <summary>
		/// Creates the native bond at once, so every PPBond owns a handle from the moment it
		/// exists.
		/// </summary>
		public PPBond(PPMolecule parent)
		{
			m_handle = PPBond_create();
			m_parentMolecule = parent;
		}

		/// <summary>
		/// Finalizer releases the native bond if Dispose was not called earlier.
		/// </summary>
		~PPBond()
		{
			Dispose();
		}

		public int GetHandle()
		{
			return m_handle;
		}

		/// <summary>
		/// Destroys the native bond only while the handle is positive, then marks it -1 so a later
		/// call, such as the finalizer after an explicit Dispose, skips PPBond_destroy.
		/// </summary>
		public override void Dispose()
		{
			if (m_handle > 0)
				PPBond_destroy(m_handle);
			m_handle = -1;
			m_parentMolecule = null;
		}


		public override int GetIndexInMolecule()
		{
			return PPBond_getIndexInMolecule(m_handle);

		}

		/// <summary>
		/// Makes a fresh PPAtom under the same parent, then hands its handle to PPBond_getAtom1 to
		/// be filled in; each call therefore returns a new wrapper object rather than a shared one.
		/// </summary>
		public override Atom GetAtom1()
		{
			PPAtom a = new PPAtom(m_parentMolecule);
			PPBond_getAtom1(m_handle, a.GetHandle());
			return a;

		}

		/// <summary>
		/// Same pattern as GetAtom1, for the bond's second atom.
		/// </summary>
		public override Atom GetAtom2()
		{
			PPAtom a = new PPAtom(m_parentMolecule);
			PPBond_getAtom2(m_handle, a.GetHandle());
			return a;

		}

		/// <summary>
		/// The cast does no range check, so a native value outside BondType comes back as an
		/// unnamed enum value.
		/// </summary>
		public override Bond.BondType GetBondType()
		{
			int t = PPBond_getType(m_handle);
			return (Bond.BondType)t;
		}

		public override void SetBondType(Bond.BondType type)
		{
			PPBond_setType(m_handle,(int)type);
		}

		public override Bond.BondStereo GetStereo()
		{
			int t = PPBond_getStereo(m_handle);
			return (Bond.BondStereo)t;

		}
		public override void SetStereo(Bond.BondStereo stereo)
		{
			PPBond_setStereo(m_handle,(int)stereo);

		}
		public override void InvertStereo()
		{
			PPBond_invertStereo(m_handle);

		}
		/// <summary>
		/// Stereo as derived by the native side from coordinates, cast to BondStereo the same way
		/// as GetStereo.
		/// </summary>
		public override Bond.BondStereo GetStereoFromCoordinates()
		{
			int t = PPBond_getStereoFromCoordinates(m_handle);
			return (Bond.BondStereo)t;

		}

		public override bool HasStereo()
		{
			return PPBond_hasStereo(m_handle) != 0;
		}

		/// <summary>
		/// Passes the property as its int value; any nonzero native result counts as true.
		/// </summary>
		public override bool Is(Bond.BondProperty bondProperty)
		{
			return PPBond_is(m_handle,(int)bondProperty) != 0;
		}

		/// <summary>
		/// The native call hands back a pointer and a length rather than a string; NativeUtils
		/// builds the .NET string from both.
		/// </summary>
		public override string GetLabel()
		{
			IntPtr data;
			int dataSize;

			PPBond_getLabel_JNA(m_handle, out data, out dataSize);
			return NativeUtils.GetStringFromIntPtr(data, dataSize);
		}
		/// <summary>
		/// The label is marshalled as an ANSI C string (LPStr), so characters outside the system
		/// code page are not carried over unchanged.
		/// </summary>
		public override void SetLabel( String label )
		{
			PPBond_setLabel(m_handle,label);
		}
		public override void AppendLabel( String label )
		{
			PPBond_appendLabel(m_handle,label);
		}
		public override void RemoveLabel()
		{
			PPBond_removeLabel(m_handle);
		}

		public override void SetHighlightColor(int r, int g, int b)
		{
			PPBond_setHighlightColor( m_handle, r, g, b );
		}

		/// <summary>
		/// Returns a three-element array in r, g, b order, each slot filled directly through an out
		/// argument.
		/// </summary>
		public override int[] GetHighlightColor()
		{
			int[] color = new int[3];
			PPBond_getHighlightColor_JNA(m_handle,out color[0], out color[1], out color[2]);
			return color;
		}

		public override void ClearHighlightColor()
		{
			PPBond_clearHighlightColor(m_handle);
		}

		public override bool HasProperties()
		{
			return PPBond_hasProperties( m_handle ) != 0;
		}

		/// <summary>
		/// The first call fetches the native property handle and wraps it; later calls return the
		/// same cached PPPropertyCollection object.
		/// </summary>
		public override PropertyCollection GetProperties()
		{
			if (m_props == null )
			{
				int handle = PPBond_getProperties(m_handle);
				m_props = new PPPropertyCollection(handle);
			}		
			return m_props;
		}

		/// <summary>
		/// The count of query tests addressed by the testIndex used in ClearTest, GetTestType,
		/// GetTestFlags, SetTestFlags and GetTestDescription.
		/// </summary>
		public override int GetNumTests()
		{
			return PPBond_getNumTests( m_handle );
		}

		public override void ClearAllTests()
		{
			PPBond_clearAllTests( m_handle );
		}

		public override void ClearTest( int testIndex )
		{
			PPBond_clearTest( m_handle, testIndex);
		}

		public override Bond.BondQueryTest GetTestType( int testIndex )
		{
			int t = PPBond_getTestType( m_handle, testIndex );
			return (Bond.BondQueryTest)t;
		}

		public override int GetTestFlags(int testIndex)
		{
			return PPBond_getTestFlags( m_handle, testIndex );
		}

		public override void AddTest(Bond.BondQueryTest testType)
		{
			PPBond_addTest(m_handle, (int)testType);
		}

		/// <summary>
		/// Flags pass through as a raw int, the same form GetTestFlags returns and SetTestFlags
		/// takes.
		/// </summary>
		public override void AddTestWithFlags( Bond.BondQueryTest testType, int flags )
		{
			PPBond_addTestWithFlags(m_handle, (int)testType, flags);
		}

		public override void SetTestFlags( int testIndex, int flags )
		{
			PPBond_setTestFlags(m_handle, testIndex, flags);
		}

		/// <summary>
		/// Uses the same pointer-and-length string transfer as GetLabel.
		/// </summary>
		public override String GetTestDescription( int testIndex )
		{
			IntPtr txt;
			int txtLength;
			PPBond_getTestDescription_JNA(m_handle, testIndex, out txt, out txtLength);
			return NativeUtils.GetStringFromIntPtr(txt,txtLength);
		}

	}
}
