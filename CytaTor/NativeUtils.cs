/*
 * Copies buffers at raw addresses handed back by native code into managed byte, string, double and
 * int arrays. The size argument counts elements of the target type, not bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor {
    internal static class NativeUtils {
        // Name of the native CaldaDex library in [DllImport] (the others spell it "ppchemapi.dll").
        public const string caldaDexDll = "ppchemapi";

        /// <summary>
        /// A zero size returns an empty array before the address is checked, so a zero address with
        /// zero size gives an empty array, not null. A zero address with a nonzero size gives null.
        /// </summary>
        public static byte[] GetBytesFromIntPtr(IntPtr dataaddress, int size) {
            byte[] retBytes = new byte[size];
            if (size == 0) {
                return retBytes;
            }
            if (dataaddress == IntPtr.Zero) {
                return null;
            }
            Marshal.Copy(dataaddress, retBytes, 0, size);
            return retBytes;
        }
        
        public static string GetStringFromIntPtr(IntPtr dataaddress, int size) {
            if (size == 0) {
                return "";
            }
            if (dataaddress == IntPtr.Zero) {
                return null;
            }
            byte[] retBytes = GetBytesFromIntPtr(dataaddress, size);
            // Drops a single trailing zero terminator before decoding as UTF-8: for six bytes
            // spelling hello followed by a zero byte, five bytes are decoded.
            if (retBytes[size - 1] == 0) size--;
            return System.Text.Encoding.UTF8.GetString(retBytes, 0, size);
        }
        
        public static double[] GetDoubleArrayFromIntPtr(IntPtr dataaddress, int size) {
            double[] retBytes = new double[size];
            if (size == 0) {
                return retBytes;
            }
            Marshal.Copy(dataaddress, retBytes, 0, size);
            return retBytes;
        }
        
        public static int[] GetIntArrayFromIntPtr(IntPtr dataaddress, int size) {
            int[] retBytes = new int[size];
            if (size == 0) {
                return retBytes;
            }
            Marshal.Copy(dataaddress, retBytes, 0, size);
            return retBytes;
        }
    }
}
