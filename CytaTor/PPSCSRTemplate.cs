/*
 * Wraps a native template object from ppchemapi.dll that exposes only getters, each returning a
 * native value or a managed result built from one. A PPException created alongside the handle
 * carries native error details, and GetMolecule is the only call that reports a status and routes
 * failures to it. String getters convert a native pointer and length through
 * NativeUtils.GetStringFromIntPtr.
 */
using System;
using CytaTor;

namespace CytaTor
{
	internal class PPSCSRTemplate : SCSRTemplate
	{
		private int m_handle;
		private PPException m_ppException;

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRTemplate_create();

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRTemplate_destroy(int handle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRTemplate_getMolecule_JNA(int handle, int templateMol, int exceptionHandle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRTemplate_getIndex(int handle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRTemplate_getIsLocal(int handle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSCSRTemplate_getTemplateClass_JNA(int handle, out System.IntPtr valueStr, out int valueStrLen);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSCSRTemplate_getName_JNA(int handle, out System.IntPtr nameStr, out int nameStrLen);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSCSRTemplate_getAltName_JNA(int handle, out System.IntPtr altNameStr, out int altNameStrLen);

		public PPSCSRTemplate()
		{
			m_handle = PPSCSRTemplate_create();
			m_ppException = new PPException();
		}
		
		~PPSCSRTemplate()
		{
			Dispose();
		}
		
		public int GetHandle()
		{
			return m_handle;
		}
		
		public override void Dispose()
		{
			if (m_handle > 0) PPSCSRTemplate_destroy(m_handle);
			m_handle = -1;
			// The PPException is disposed on every Dispose call, including the finalizer's call
			// after an explicit Dispose. Only the handle is guarded by the positive check.
			m_ppException.Dispose();
		}

		public override Molecule GetMolecule()
		{
			// Each call creates a new PPMolecule and passes its handle to the native side, which
			// fills it. The caller receives this new wrapper.
			PPMolecule templateMol = new PPMolecule();
			int status = PPSCSRTemplate_getMolecule_JNA(m_handle, templateMol.GetHandle(), m_ppException.GetHandle());
            // A status of 0 marks failure and hands the error to m_ppException.Throw(). If that
            // call returns, the molecule is still returned.
            if (status == 0)
				m_ppException.Throw();
           
			return templateMol;
		}

		public override int GetIndex()
		{
			return PPSCSRTemplate_getIndex(m_handle);
		}

		public override bool GetIsLocal()
		{
			// The native int is read as a flag: 0 gives false, and any other value gives true.
			return PPSCSRTemplate_getIsLocal(m_handle) != 0;
		}

        public override string GetTemplateClass()
		{
			System.IntPtr valueStr;
			int valueStrLen;
			PPSCSRTemplate_getTemplateClass_JNA(m_handle, out valueStr, out valueStrLen);
			return NativeUtils.GetStringFromIntPtr(valueStr, valueStrLen);
		}

		public override string GetName()
		{
			System.IntPtr nameStr;
			int nameStrLen;
			PPSCSRTemplate_getName_JNA(m_handle, out nameStr, out nameStrLen);
				return NativeUtils.GetStringFromIntPtr(nameStr, nameStrLen);
		}

		public override string GetAltName()
		{
			System.IntPtr altNameStr;
			int altNameStrLen;
			PPSCSRTemplate_getAltName_JNA(m_handle, out altNameStr, out altNameStrLen);
			return NativeUtils.GetStringFromIntPtr(altNameStr, altNameStrLen);
		}
	}
}
