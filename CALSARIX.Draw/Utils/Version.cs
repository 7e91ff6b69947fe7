using System;
using System.Reflection;

namespace CALSARIX.Draw.Utils
{
    class Version
    {
        private static string _majorDotMinor = string.Empty;
        private static string _versionNumber = string.Empty;
        private static string _copyrightYears = string.Empty;
        public static string VersionNumber
        {
            get
            {
                // An empty string marks a value not yet read, so the first access to any of the
                // three properties fills all three at once.
                if(string.IsNullOrEmpty(_versionNumber))
                {
                    InitValues();
                }
                return _versionNumber;
            }
        }

        private static void InitValues()
        {
            // GetCallingAssembly gives the assembly of the method that called InitValues, here one
            // of the property getters.
            Assembly ca = Assembly.GetCallingAssembly();
            AssemblyName an = ca.GetName();
            _versionNumber = an.Version.ToString();
            _majorDotMinor = an.Version.Major.ToString() + "." + an.Version.Minor.ToString();
            object[] attributes = ca.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);

            if (attributes.Length > 0)
            {
                _copyrightYears = (attributes[0] as AssemblyCopyrightAttribute).Copyright;

            }
        }

        public static string Platform
        {
            get { return "(64 bit)"; }
        }

        public static string ServicePackNumber
        {
            get { return "";}  
        }

        public static string MajorDotMinor
        {
            get
            {
                if (string.IsNullOrEmpty(_majorDotMinor))
                {
                    InitValues();
                }
                return _majorDotMinor;
            }
        }

        public static string CopyrightYears
        {
            get
            {
                if(string.IsNullOrEmpty(_copyrightYears))
                {
                    InitValues();
                }
                return _copyrightYears;
            }
        }
    }
}
