/*
 * Writes diagnostic messages and reports exceptions. Info overloads write to the console only in
 * builds where DEBUG is defined. Error overloads format the exception, optionally show a message
 * box, and optionally write a report file headed by user, machine, time, install directory and
 * release description. The "Display Errors" and "Log Errors" settings are read once in the static
 * constructor and can be changed later through PopupErrors and LogErrors.
 */
using System;
using System.IO;
using System.Reflection;

namespace CALSARIX.Draw.Utils
{
	/// <summary>
	/// Summary description for Log.
	/// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class Log
	{

        static TextWriter stream = Console.Out;

		// levels
		private const int DEBUG = 5;
        /// <summary>
        /// Info(string, int) writes only messages whose level is at least this value, 5.
        /// </summary>
        private static int level = DEBUG;

	    private static bool bPopup=false;
		private static bool bLog=false;

		static Log()
		{
			// Any setting value other than "FALSE", compared case-insensitively, turns the option
			// on. A missing setting leaves it off.
			string s = DrawUtil.GetKey("Display Errors");
			bPopup = (s!=null && string.Compare(s,"FALSE",true) != 0);
			
			s = DrawUtil.GetKey("Log Errors");
			bLog = (s!=null && string.Compare(s,"FALSE",true) != 0);
		}
		
		public static bool LogErrors 
		{
			get { return bLog;}
			set { bLog = value;}
		}

		public static bool PopupErrors 
		{
			get { return bPopup; }
			set { bPopup = value; }
		}

        /// <summary>
        /// Calls are removed unless the calling code is compiled with DEBUG defined.
        /// </summary>
        [ System.Diagnostics.Conditional("DEBUG") ]
        public static void Info( string message )
        {
            stream.WriteLine( message );
        }

		[ System.Diagnostics.Conditional("DEBUG") ]
        public static void Info( Exception e, string message )
        {
        }

        [ System.Diagnostics.Conditional("DEBUG") ]
        public static void Info( string message, int level )
        {
            // For example, level 5 or 6 is written, and level 4 is dropped.
            if ( level >= Log.level )
            {
                stream.WriteLine( message );
            }
        }

        public static void Error( Exception e )
        {
            // The calling assembly is captured in each public overload, so the report describes
            // the caller's assembly rather than this one.
            Error(e, "Caught exception", Assembly.GetCallingAssembly(), false);
        }
		public static void Error(Exception e, string message)
		{
			Error(e, message, Assembly.GetCallingAssembly(), false);
		}
		public static void Error(Exception e, string message, bool force)
		{
			Error(e, message, Assembly.GetCallingAssembly(), force);
		}
		private static void Error(Exception e, string message, Assembly assembly, bool force)
        {
            // Show a message box. I wrapped this in a trap because some error reporting code is not working !!
            // and then we'd see
            // > System.StackOverflowException: Exception of type 'System.StackOverflowException' was thrown.

            try
            {
                string NL = " \n";
                string message2 = message;

                if (e != null)
                {
                    // Only one level is unwrapped. The inner exception's type, message and stack
                    // trace replace the outer one's, and deeper inner exceptions are not shown.
                    if (e.InnerException != null)
                        e = e.InnerException;

					message2 = message2 + NL + e.GetType() + NL + e.Message + NL + e.StackTrace;
                }

                if ( bPopup) 
                {
                    System.Windows.Forms.MessageBox.Show(message2, "An unhandled error has occurred");
                }

				// force writes the report file even when LogErrors is off.
				if (bLog | force)
				{
					StreamWriter writer = new StreamWriter(DrawUtil.GenerateFileName("ObtavikDrawBugReport", "txt"));

					// Write version information here
					writer.Write(System.Environment.UserName);
					writer.Write(" on ");
					writer.WriteLine(System.Environment.MachineName);
					writer.WriteLine(System.DateTime.Now);
					writer.Write("Install Directory: ");
					writer.WriteLine(DrawUtil.GetInstallDirectory());
					writer.WriteLine(DrawUtil.GetReleaseDescription(assembly));
					writer.WriteLine();

                    writer.WriteLine(message2);
                    writer.Close();
                  
				}
			}
			catch
			{
                // Any failure while reporting is swallowed after a console line, so Error never
                // throws to its caller.
                System.Console.WriteLine("Error reporting exception " + e);
			}
        }


	}
}
