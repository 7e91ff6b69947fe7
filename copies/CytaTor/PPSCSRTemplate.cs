/*
 * Wraps a native SCSR template object behind the SCSRTemplate contract, keeping its handle plus a
 * PPException for reporting native failures. The scalar and string getters simply forward the
 * handle to native exports. Only GetMolecule passes an exception handle and checks a status.
 * Dispose releases both the native template and the exception object.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
    internal class PPSCSRTemplate : SCSRTemplate
    {
        private int m_handle;
        /// <summary>
        /// Created in the constructor and reused for every GetMolecule call. Its handle goes to the
        /// native call, and Throw is called on it after a zero status.
        /// </summary>
        private PPException m_ppException;

        [DllImport("ppchemapi.dll")]
        private static extern int PPSCSRTemplate_create();

        [DllImport("ppchemapi.dll")]
        private static extern int PPSCSRTemplate_destroy(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPSCSRTemplate_getMolecule_JNA(int handle, int templateMol, int exceptionHandle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPSCSRTemplate_getIndex(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPSCSRTemplate_getIsLocal(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSCSRTemplate_getTemplateClass_JNA(int handle,
                                                        out IntPtr valueStr,
                                                        out int valueStrLen);
        [DllImport("ppchemapi.dll")]
        private static extern void PPSCSRTemplate_getName_JNA(int handle,
                                                        out IntPtr nameStr,
                                                        out int nameStrLen);
        [DllImport("ppchemapi.dll")]
        private static extern void PPSCSRTemplate_getAltName_JNA(int handle,
                                                        out IntPtr altNameStr,
                                                        out int altNameStrLen);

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
            if (m_handle > 0)
                PPSCSRTemplate_destroy(m_handle);
            m_handle = -1;
            // The exception object is disposed even when the handle was not positive, so it does
            // not depend on create having succeeded.
            m_ppException.Dispose();
        }

        public override Molecule GetMolecule()
        {
            // A fresh PPMolecule is created first and its handle is passed to the native call. The
            // same object is then returned, so each call hands the caller a new molecule instance.
            PPMolecule templateMol = new PPMolecule();
            // The native call returns an int, and only a nonzero value counts as success. A zero
            // status routes to m_ppException.Throw() before the return.
            bool success = PPSCSRTemplate_getMolecule_JNA(m_handle, templateMol.GetHandle(), m_ppException.GetHandle()) != 0;
            if (!success)
                m_ppException.Throw();
            return templateMol;
        }

        public override int GetIndex()
        {
            return PPSCSRTemplate_getIndex(m_handle);
        }

        public override bool GetIsLocal()
        {
            // The native getter returns an int, and any nonzero value becomes true.
            return PPSCSRTemplate_getIsLocal(m_handle) != 0;
        }

        public override String GetTemplateClass()
        {
            PPSCSRTemplate_getTemplateClass_JNA(m_handle, out IntPtr valueStr, out int valueStrLen);
            return NativeUtils.GetStringFromIntPtr(valueStr, valueStrLen);
        }
        public override String GetName()
        {
            PPSCSRTemplate_getName_JNA(m_handle, out IntPtr nameStr, out int nameStrLen);
            return NativeUtils.GetStringFromIntPtr(nameStr, nameStrLen);
        }
        public override String GetAltName()
        {
            PPSCSRTemplate_getAltName_JNA(m_handle, out IntPtr altNameStr, out int altNameStrLen);
            return NativeUtils.GetStringFromIntPtr(altNameStr, altNameStrLen);
        }
    }
}
