/*
 * Copies unmanaged memory at a given address into managed byte, double or int arrays, or decodes
 * it as a UTF-8 string by way of the byte copy. A size of zero returns an empty array or string
 * without reading the address.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace CytaTor
{
	internal static class NativeUtils
	{
		public static byte[] GetBytesFromIntPtr(System.IntPtr dataaddress, int size) {

			byte[] bytes = new byte[size];
			if (size == 0) return bytes;
			if (dataaddress == System.IntPtr.Zero) return null;
			Marshal.Copy(dataaddress, bytes, 0, size);
			return bytes;
			
		}

		public static string GetStringFromIntPtr(System.IntPtr dataaddress, int size)
		{
			if (size == 0) return "";
			if (dataaddress == System.IntPtr.Zero) return null;
			byte[] bytes;
			bytes = GetBytesFromIntPtr(dataaddress, size);
			// Drops one trailing zero byte, so four bytes ending in zero decode from the first
			// three only.
			if (bytes[size - 1] == 0) size--;
			return System.Text.Encoding.UTF8.GetString(bytes, 0, size);
		}

		public static double[] GetDoubleArrayFromIntPtr(System.IntPtr dataaddress, int size)
		{
			double[] bytes = new double[size];
			if (size == 0) return bytes;
			Marshal.Copy(dataaddress, bytes, 0, size);
			return bytes;

		}

		public static int[] GetIntArrayFromIntPtr(System.IntPtr dataaddress, int size)
		{
			int[] bytes = new int[size];
			if (size == 0) return bytes;
			Marshal.Copy(dataaddress, bytes, 0, size);
			return bytes;

		}

	}
}
