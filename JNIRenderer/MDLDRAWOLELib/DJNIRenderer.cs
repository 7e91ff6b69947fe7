/*
 * Declares a dispatch-only COM interface, under a fixed GUID, whose single member is
 * StructureChanged.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace MDLDRAWOLELib
{
	/// <summary>
	/// Summary description for DJNIRenderer.
	/// </summary>
	[Guid("2D4CD168-3894-4ba1-8E1A-07FE8092E27B"),
	 InterfaceType( ComInterfaceType.InterfaceIsIDispatch )]
	public interface DJNIRenderer 
	{
		void StructureChanged();
	}

	
}
