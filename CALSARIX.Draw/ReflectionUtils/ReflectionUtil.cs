/*
 * Calls methods by name through reflection and searches for an assembly file in a fixed series of
 * locations. RunStaticMethod and RunInstanceMethod only choose binding flags and a target before
 * handing off to RunMethod. RunMethod first tries a lookup by the arguments' runtime types and
 * falls back to a lookup by name and flags. LocateAssembly returns the first candidate path that
 * exists, or null.
 */
using System;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.ReflectionUtils
{
    [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
    public class ReflectionUtil
    {
        /// <summary>
        /// Format for the ArgumentException raised when neither lookup finds the method; {0} is the
        /// method name and {1} the type.
        /// </summary>
        private const string strErrMsgFmt = "There is no method '{0}' for type '{1}'.";
        /// <summary>
        /// Passes a null target to Invoke, which static methods need.
        /// </summary>
        public static object RunStaticMethod(Type t,
            string strMethod, object[] aobjParams)
        {
            BindingFlags eFlags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            return RunMethod(t, strMethod, null, aobjParams, eFlags);
        }

        public static object RunInstanceMethod(Type t,
            string strMethod, object objInstance,
            object[] aobjParams)
        {
            BindingFlags eFlags = BindingFlags.Instance | BindingFlags.Public |
                BindingFlags.NonPublic;
            return RunMethod(t, strMethod, objInstance, aobjParams, eFlags);
        }

        /// <summary>
        /// Every element of aobjParams must be non-null, since its GetType builds the signature; a
        /// null array or element throws before any lookup.
        /// </summary>
        private static object RunMethod(Type t, string strMethod,
            object objInstance, object[] aobjParams, BindingFlags eFlags)
        {
            MethodInfo m = null;
            try
            {
                Type[] aParamTypes = new Type[aobjParams.Length];
                for(int i = 0; i < aobjParams.Length; i++)
                {
                    aParamTypes[i] = aobjParams[i].GetType();
                }
                // try getting the method that exactly matches our call
                // the param types may be differn than what are in 'aobjParams'
                // so just ignore it
                try
                {
                    m = t.GetMethod(strMethod, aParamTypes);
                }
                catch
                {}
                // if we don't have a method yet,
                // try getting the method by flags
                if(m == null)
                {
                    // Fallback by name and flags alone; it throws AmbiguousMatchException when
                    // several overloads match, and the catch below passes that on to the caller.
                    m = t.GetMethod(strMethod, eFlags);
                }
                if(m == null)
                {
                    throw new ArgumentException(
                        String.Format(strErrMsgFmt, strMethod, t.ToString()),
                        "strMethod");
                }
                // Exceptions thrown by the called method arrive wrapped in
                // TargetInvocationException, and the catch below rethrows everything unchanged.
                return m.Invoke(objInstance, aobjParams);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Tries four locations in order: the path as given, the install directory joined with it,
        /// and then only its file name, first in the directory from DrawUtil.MapDirectory and then
        /// in the AddIns folder under the application data path. Null or empty input, or no
        /// existing file, returns null.
        /// </summary>
        public static string LocateAssembly( string initialPath )
        {
            string locatedDll = null;
            if( ( initialPath != null ) && ( initialPath.Length > 0 ) )
            {
                FileInfo file =  new FileInfo( initialPath );
                if( file.Exists )
                {
                    locatedDll = initialPath;
                }
                else
                {
                    // Update path is a relative path; so add it the installation
                    // directory path; the path *become similar to
                    // FUTURE_PATH=PAST_RELATIVE_UPDATE_PATH
                    string installDir = DrawUtil.GetInstallDirectory();
                    // Plain concatenation, so either installDir must end with a separator or
                    // initialPath must start with one.
                    string futurePath = installDir + initialPath;
                    // get the present file location; 
                    file =  new FileInfo( futurePath );
                    if( file.Exists )
                    {
                        locatedDll = futurePath;
                    }
                    else
                    {
                        // Index of the last separator of either kind: for x\y\Foo.dll it is 3, and
                        // the substring below is Foo.dll. With no separator it is -1, and the last
                        // two locations are not tried.
                        int startOfParentDirPath = (initialPath.LastIndexOf( "/" ) > initialPath.LastIndexOf( @"\" ) ?
                            initialPath.LastIndexOf( "/" ) : initialPath.LastIndexOf( @"\" ) );
                        if ( startOfParentDirPath >= 0)
                        {
                            string shortUpdatePath = initialPath.Substring( startOfParentDirPath + 1,
                                initialPath.Length - startOfParentDirPath - 1 );
                            string presentPath = DrawUtil.MapDirectory( "%MDLDRAW%AddIns" );
                            // Appends a backslash only when neither separator already ends the
                            // path.
                            if( !(presentPath.EndsWith( @"\" ) || presentPath.EndsWith( "/" ) ) )
                            {
                                presentPath = presentPath + @"\";
                            }
                            presentPath = presentPath + shortUpdatePath;
                            file =  new FileInfo( presentPath );
                            if( file.Exists )
                            {
                                locatedDll = presentPath;
                            }
                            else
                            {
                                // the present file location may have changed to different directory:
                                string presentAppDataPath =  DrawUtil.ApplicationDataPathString +
                                    Path.DirectorySeparatorChar + @"AddIns";
                                if( !(presentAppDataPath.EndsWith( @"\" ) || presentAppDataPath.EndsWith( "/" ) ) )
                                {
                                    presentAppDataPath = presentAppDataPath + @"\";
                                }
                                presentAppDataPath = presentAppDataPath + shortUpdatePath;
                                file =  new FileInfo( presentAppDataPath );
                                if( file.Exists )
                                {
                                    locatedDll = presentAppDataPath;
                                }
                            }
                        }

                    }

                }
            }
            return locatedDll;
        }
    }
}
