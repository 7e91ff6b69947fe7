/*
 * Wraps one native sequence-atom object from ppchemapi.dll behind the SCSRSeqAtom contract,
 * holding only the integer handle that the native create call returns. Every override forwards
 * m_handle and its arguments to a matching native export and returns the native result directly,
 * so labels, template class, sequence ID and the attachment list all live on the native side.
 * String getters receive a pointer and a length from the native call and hand both to
 * NativeUtils.GetStringFromIntPtr. Setters send a managed string marshalled as an ANSI C string
 * together with its character count. The handle lives until Dispose or the finalizer releases it.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
    internal class PPSCSRSeqAtom : SCSRSeqAtom
    {
        /// <summary>
        /// Native object handle. A value above zero is treated as live, and Dispose sets it to -1
        /// once released.
        /// </summary>
        private int m_handle;

        [DllImport("ppchemapi.dll")]
        private static extern int PPSCSRSeqAtom_create();

        [DllImport("ppchemapi.dll")]
        private static extern int PPSCSRSeqAtom_destroy(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPSCSRSeqAtom_getSeqID(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPSCSRSeqAtom_getNumAttachments(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPSCSRSeqAtom_getAttachmentAtom(int handle,
                                                           int index);

        /// <summary>
        /// The _JNA getters return their string through two out parameters, a pointer and a length,
        /// rather than as a return value, so the managed caller must convert the pair itself.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPSCSRSeqAtom_getAtomLabel_JNA(int handle,
                                                    out IntPtr atomLabelStr,
                                                    out int atomLabelStrLen);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSCSRSeqAtom_getTemplateClass_JNA(int handle,
                                                        out IntPtr valueStr,
                                                        out int valueStrLen);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSCSRSeqAtom_getAttachmentLabel_JNA(int handle,
                                                       int index,
                                                       out IntPtr labelStr,
                                                       out int labelStrLen);

        /// <summary>
        /// Setters take the string as an LPStr plus a separate length, and the wrappers below pass
        /// string.Length, which is the count of UTF-16 characters in the managed string.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPSCSRSeqAtom_setAtomLabel(int handle,
                                                     [In, MarshalAs(UnmanagedType.LPStr)] string labelStr,
                                                     int labelStrLen);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSCSRSeqAtom_setSeqID(int handle, int id);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSCSRSeqAtom_setTemplateClass(int handle,
                                                     [In, MarshalAs(UnmanagedType.LPStr)] string templateClassStr,
                                                     int templateClassStrLen);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSCSRSeqAtom_addAttachment(int handle,
                                                      int atomIndex,
                                                      [In, MarshalAs(UnmanagedType.LPStr)] string attLabelStr,
                                                      int attLabelStrLen);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSCSRSeqAtom_setAttachmentAtom(int handle,
                                                          int attIndex,
                                                          int atomIndex);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSCSRSeqAtom_setAttachmentLabel(int handle,
                                                       int attIndex,
                                                       [In, MarshalAs(UnmanagedType.LPStr)] string attLabelStr,
                                                       int attLabelStrLen);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSCSRSeqAtom_deleteAttachments(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSCSRSeqAtom_deleteAttachment(int handle,
                                                         int attIndex);

        /// <summary>
        /// Creates the native object at once, so each managed instance owns one native object from
        /// construction on.
        /// </summary>
        public PPSCSRSeqAtom()
        {
            m_handle = PPSCSRSeqAtom_create();
        }

        /// <summary>
        /// The finalizer runs the same Dispose, so an instance that was never disposed explicitly
        /// still reaches the destroy path when it is collected.
        /// </summary>
        ~PPSCSRSeqAtom()
        {
            Dispose();
        }

        public int GetHandle()
        {
            return m_handle;
        }

        /// <summary>
        /// Destroys only when the handle is positive, then sets it to -1. A second call, such as
        /// the finalizer after an explicit Dispose, therefore skips the destroy. A create that
        /// returned 0 or a negative value is never destroyed.
        /// </summary>
        public override void Dispose()
        {
            if (m_handle > 0)
                PPSCSRSeqAtom_destroy(m_handle);
            m_handle = -1;
        }

        public override int GetSeqID()
        {
            return PPSCSRSeqAtom_getSeqID(m_handle);
        }

        public override int GetNumAttachments()
        {
            return PPSCSRSeqAtom_getNumAttachments(m_handle);
        }

        /// <summary>
        /// The index goes to native unchecked; no bounds test against GetNumAttachments happens on
        /// the managed side.
        /// </summary>
        public override int GetAttachmentAtom(int index)
        {
            return PPSCSRSeqAtom_getAttachmentAtom(m_handle, index);
        }

        public override string GetAtomLabel()
        {
            // The pointer and length written by the native call are passed unchanged to the
            // converter, so the returned string depends on both values.
            PPSCSRSeqAtom_getAtomLabel_JNA(m_handle, out IntPtr atomLabelStr, out int atomLabelStrLen);
            return NativeUtils.GetStringFromIntPtr(atomLabelStr, atomLabelStrLen);
        }

        public override string GetTemplateClass()
        {
            PPSCSRSeqAtom_getTemplateClass_JNA(m_handle, out IntPtr valueStr, out int valueStrLen);
            return NativeUtils.GetStringFromIntPtr(valueStr, valueStrLen);
        }

        public override string GetAttachmentLabel(int index)
        {
            PPSCSRSeqAtom_getAttachmentLabel_JNA(m_handle, index, out IntPtr labelStr, out int labelStrLen);
            return NativeUtils.GetStringFromIntPtr(labelStr, labelStrLen);
        }

        public override void SetAtomLabel(String labelStr)
        {
            // A null label throws NullReferenceException at labelStr.Length before the native call
            // is made. SetTemplateClass, AddAttachment and SetAttachmentLabel behave the same way
            // with their string arguments.
            PPSCSRSeqAtom_setAtomLabel(m_handle, labelStr, labelStr.Length);
        }

        public override void SetSeqID(int id)
        {
            PPSCSRSeqAtom_setSeqID(m_handle, id);
        }

        public override void SetTemplateClass(String templateClassStr)
        {
            PPSCSRSeqAtom_setTemplateClass(m_handle, templateClassStr, templateClassStr.Length);
        }

        public override void AddAttachment(int atomIndex, String attLabelStr)
        {
            PPSCSRSeqAtom_addAttachment(m_handle, atomIndex, attLabelStr, attLabelStr.Length);
        }

        public override void SetAttachmentAtom(int attIndex, int atomIndex)
        {
            PPSCSRSeqAtom_setAttachmentAtom(m_handle, attIndex, atomIndex);
        }

        public override void SetAttachmentLabel(int attIndex, String attLabelStr)
        {
            PPSCSRSeqAtom_setAttachmentLabel(m_handle, attIndex, attLabelStr, attLabelStr.Length);
        }

        public override void DeleteAttachments()
        {
            PPSCSRSeqAtom_deleteAttachments(m_handle);
        }

        public override void DeleteAttachment(int attIndex)
        {
            PPSCSRSeqAtom_deleteAttachment(m_handle, attIndex);
        }
    }
}
