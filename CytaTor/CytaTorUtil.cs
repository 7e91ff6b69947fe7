using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace CytaTor
{
    /// <summary>
    /// Utility class with static methods. This class has all the dll calls to perform some
    /// Utility methods.
    /// </summary>
    class CytaTorUtil
    {

        #region Dll Entry point

        [DllImport ("ppchemapi.dll", EntryPoint="ppGetVersionNumbers_JNA")]
		private static extern int ppGetVersionNumbers_JNA(out int firstNumber,
			out int secondNumber, out int thirdNumber, out int fourthNumber);


        [DllImport("ppchemapi.dll", EntryPoint = "ppLoadCustomElementTable_JNA")]
        private static extern int ppLoadCustomElementTable_JNA(
            [In] [MarshalAs(UnmanagedType.LPStr)] String customPTablePath, int exceptionHandle);

        #endregion

        /// <summary>
        /// Returns the version numbers from the Chemistry API
        /// </summary>
        public static int[] GetVersionNumbers()
        {
            int firstNumber, secondNumber, thirdNumber, fourthNumber;
            // The native return code is ignored, so the four values are whatever the out
            // parameters hold after the call.
            ppGetVersionNumbers_JNA(out firstNumber, out secondNumber, out thirdNumber, out fourthNumber);
            int[] returnArray = new int[4];
            returnArray[0] = firstNumber;
            returnArray[1] = secondNumber;
            returnArray[2] = thirdNumber;
            returnArray[3] = fourthNumber;
            return returnArray;
        }

        /// <summary>
        /// Load a custom element table into the Chem API.
        /// Any elements in the Element Table will override the values in the existing element table.
        /// </summary>
        /// <param name="customPTableFilePath">The path to the custom element table.</param>
        public static void LoadCustomElementTable(String customPTableFilePath)
        {
            // This exception holder is created for one call and never disposed here.
            PPException exception = new PPException();
            int retVal = ppLoadCustomElementTable_JNA(customPTableFilePath, exception.GetHandle());
            // A return of 0 means the table was not loaded; the error comes from the native
            // exception.
            if (retVal == 0)
                exception.Throw();
        }
    }
}
