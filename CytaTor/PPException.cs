/*
 * Wraps a native error object from ppchemapi.dll whose handle is passed to engine calls that can
 * fail. After such a call reports failure, Throw reads the stored reason as a pointer and a byte
 * count, copies the bytes, decodes them and throws ExternalException with that text. Dispose frees
 * the native object once and sets the handle to -1.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
    internal class PPException
    {
        private int m_handle;

        [DllImport("ppchemapi.dll")]
        private static extern int CaldaDexAPIException_create();
        [DllImport("ppchemapi.dll")]
        private static extern int CaldaDexAPIException_destroy(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int CaldaDexAPIException_GetReason(int handle, out IntPtr reason, out int reasonLength);


        public PPException()
        {
            m_handle = CaldaDexAPIException_create();
        }
        ~PPException()
        {
            Dispose();
        }
        public void Dispose()
        {
            if (m_handle > 0) 
                CaldaDexAPIException_destroy(m_handle);
            m_handle = -1;
        }

        public void Throw()
        {
            String reason = GetReason();
            throw new System.Runtime.InteropServices.ExternalException(reason);
        }

        private String GetReason()
        {
            CaldaDexAPIException_GetReason(m_handle, out IntPtr reasonChar, out Int32 reasonLength);
            byte[] buffer = new byte[reasonLength];
            Marshal.Copy(reasonChar, buffer, 0, reasonLength);
            // ASCII decoding turns every byte above 127 into a question mark.
            return System.Text.Encoding.ASCII.GetString(buffer);
        }

        public int GetHandle()
        {
            return m_handle;
        }

    }
}
