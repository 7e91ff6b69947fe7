/*
 * Wraps a JNIRendererClass so that its construction and every call on it run on one dedicated STA
 * thread that runs a Windows Forms message loop. InstallVelnorioDrawHost starts that thread once
 * and waits until its hidden Control has a window handle. Each public method then packs its
 * arguments into an object array and calls Control.Invoke with a delegate to a matching private
 * method, which forwards to the wrapped renderer; the caller blocks until the result comes back. A
 * static table maps integer ids to instances so that get can look them up and destroy can drop
 * them. A static constructor hooks assembly resolution so that dependent DLLs load from this
 * assembly's folder or a deployment path.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using System.Reflection;

using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw;
using System.Runtime.InteropServices;

public class CJNIRenderer
{
    /// <summary>
    /// The renderer being wrapped, set by one of the private constructor helpers and only used from
    /// the host thread.
    /// </summary>
    private JNIRendererClass wrappedRenderer;

    /// <summary>
    /// Typed delegate shapes for Control.Invoke, one for each private helper below; the U1
    /// attributes match the ones on the public methods.
    /// </summary>
    private delegate void _CJNIRenderer1();
    private delegate void _CJNIRenderer2(string name);
    private delegate void _CJNIRenderer3(string name, string prefsName);
    private delegate void _CJNIRenderer4(string name, string prefsName, Stream ms);
    private delegate void _RestorePreferences();
    [return: MarshalAs(UnmanagedType.U1)]
    private delegate bool _SetPreferences(byte[] prefs);
    private delegate void _SetConfigurationXML(byte[] config);
    [return: MarshalAs(UnmanagedType.U1)]
    private delegate bool _CopyToClipboard();
    [return: MarshalAs(UnmanagedType.U1)]
    private delegate bool _PasteFromClipboard();
    [return: MarshalAs(UnmanagedType.U1)]
    private delegate bool _CanPasteFromClipboard();
    [return: MarshalAs(UnmanagedType.U1)]
    private delegate bool _SetStructureContents(byte[] content, string format);
    [return: MarshalAs(UnmanagedType.U1)]
    private delegate bool _IsReaction();
    private delegate byte[] _GetStructureContents(string format);
    [return: MarshalAs(UnmanagedType.U1)]
    private delegate bool _FireEditor();
    private delegate void _DrawDone();
    private delegate void _SetHeight(int height);
    private delegate void _SetWidth(int width);
    private delegate void _SetUseLocalXMLConfig([MarshalAs(UnmanagedType.U1)]  bool val);
    [return: MarshalAs(UnmanagedType.U1)]
    private delegate bool _GetUseLocalXMLConfig();
    private delegate string _GetPreference(string which);
    [return: MarshalAs(UnmanagedType.U1)]
    private delegate bool _SetPreference(string which, string value);
    private delegate void _PaintInto(IntPtr paintInto);
    private delegate void _DrawFree();

    /// <summary>
    /// The private double-underscore methods are the bodies that Invoke runs on the host thread,
    /// and each one forwards a single call to wrappedRenderer.
    /// </summary>
    private void __CJNIRenderer1()
    {
        wrappedRenderer = new JNIRendererClass();
    }

    private void __CJNIRenderer2(string name)
    {
        wrappedRenderer = new JNIRendererClass(name);
    }

    private void __CJNIRenderer3(string name, string prefsName)
    {
        wrappedRenderer = new JNIRendererClass(name, prefsName);
    }

    private void __CJNIRenderer4(string name, string prefsName, Stream ms)
    {
        wrappedRenderer = new JNIRendererClass(name, prefsName, ms);
    }

    private void __RestorePreferences()
    {
        wrappedRenderer.RestorePreferences();
    }


    [return: MarshalAs(UnmanagedType.U1)]
    private bool __SetPreferences(byte[] prefs)
    {
        return wrappedRenderer.SetPreferences(prefs);
    }


    private void __SetConfigurationXML(byte[] config)
    {
        wrappedRenderer.ConfigurationXML = config;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private bool __CopyToClipboard()
    {
        return wrappedRenderer.CopyToClipboard();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private bool __PasteFromClipboard()
    {
        return wrappedRenderer.PasteFromClipboard();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private bool __CanPasteFromClipboard()
    {
        return wrappedRenderer.CanPasteFromClipboard();
    }


    [return: MarshalAs(UnmanagedType.U1)]
    private bool __SetStructureContents(byte[] content, string format)
    {
        return wrappedRenderer.SetStructureContents(content, format);
    }


    [return: MarshalAs(UnmanagedType.U1)]
    private bool __IsReaction()
    {
        return wrappedRenderer.IsReaction();
    }


    private byte[] __GetStructureContents(string format)
    {
        return wrappedRenderer.GetStructureContents(format);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private bool __FireEditor()
    {
        // The editor runs first, so DidStructureChange is read after it returns and reports
        // whether that editing session changed the structure.
        wrappedRenderer.FireEditor();
        return wrappedRenderer.DidStructureChange;
    }

    private void __DrawDone()
    {
        wrappedRenderer.DrawDone();
    }

    private void __SetHeight(int height)
    {
        wrappedRenderer.SetHeight(height);
    }

    private void __SetWidth(int width)
    {
        wrappedRenderer.SetWidth(width);
    }

    private void __SetUseLocalXMLConfig([MarshalAs(UnmanagedType.U1)]  bool val)
    {
        wrappedRenderer.UseLocalXMLConfig = val;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private bool __GetUseLocalXMLConfig()
    {
        return wrappedRenderer.UseLocalXMLConfig;
    }

    private string __GetPreference(string which)
    {
        return wrappedRenderer.GetPreference(which);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private bool __SetPreference(string which, string value)
    {
        return wrappedRenderer.SetPreference(which, value);
    }

    private void __PaintInto(IntPtr paintInto)
    {
        wrappedRenderer.PaintInto(paintInto);
    }

    private void __DrawFree()
    {
        wrappedRenderer.DrawFree();
    }
    
    
    /// <summary>
    /// invoker is created on the host thread and is the only route onto it; hostSync lets only one
    /// caller at a time run InstallVelnorioDrawHost.
    /// </summary>
    private static Control invoker;
    private static object hostSync = new object();

    static CJNIRenderer()
    {
        // The static constructor runs before any instance is built, so the resolver is already in
        // place when a dependent assembly fails to load by normal probing.
        AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
    }

    private static void VelnorioDrawHostRunner()
    {

        Application.EnableVisualStyles();
        // Initializes OLE on this STA thread, which the Windows clipboard used by the copy and
        // paste calls relies on.
        Application.OleRequired();
        invoker = new Control();
        // Invoke needs a created handle; the wait loop in InstallVelnorioDrawHost polls
        // IsHandleCreated for this.
        IntPtr invokerHandle = invoker.Handle; // forces creation of the window handle
        // Runs a message loop with no form, for the life of the thread; every Invoke from other
        // threads is processed here, one at a time.
        Application.Run();
    }

    static Assembly CurrentDomain_AssemblyResolve(Object sender, ResolveEventArgs args)
    {
        string location;
        Assembly assembly = null;
        string dllName = new System.Reflection.AssemblyName(args.Name).Name + ".dll";
        try
        {
            location = System.Reflection.Assembly.GetExecutingAssembly().CodeBase; // Gets the location/path of the code running now!!

            if (location.StartsWith("file:///"))
            {
                location = location.Replace("file:///", System.String.Empty);
                location = location.Substring(0, location.LastIndexOf("/") + 1);
                location = location.Replace("/", "\\");

                // LoadFile throws if the file is absent, and the catch leaves assembly null so the
                // deployment path is tried next.
                assembly = Assembly.LoadFile(location + dllName);
            }
        }
        catch (System.Exception)
        {
        }
        if (assembly == null)
        {
            try
            {
                // A null from an unset variable concatenates as empty; if this load also throws,
                // null is returned and the runtime reports the original load failure.
                string deployDir = Environment.GetEnvironmentVariable("DRAW_DEPLOY_PATH");

                assembly = Assembly.LoadFile(deployDir + "\\" + dllName);
            }
            catch (System.Exception)
            {
            }
        }
        return assembly;
    }


    /// <summary>
    /// This instance's key in rmap, used by destroy.
    /// </summary>
    internal int __i;
    /// <summary>
    /// Hashtable keyed by boxed int ids; get and destroy work through it.
    /// </summary>
    private static Hashtable rmap = new Hashtable();
    /// <summary>
    /// Next id to hand out, raised by one per instance, so ids are never given out twice even after
    /// destroy.
    /// </summary>
    private static int __n = 0;

    public CJNIRenderer(string name, string prefsName, Byte[] xmlConfiguration)
    {
        // Ids follow creation order: the first instance is 0 and the next is 1; the entry is
        // stored before the wrapped renderer is built.
        __i = __n;
        rmap[__n++] = this;


        // The config bytes are wrapped in a MemoryStream on the calling thread; a null
        // xmlConfiguration throws here, before Invoke.
        object[] objs =
                {
                    name,
                    prefsName,
                    new MemoryStream(xmlConfiguration)
                };

        // The wrapped renderer is always created on the host thread so that every later call on it
        // runs on the thread that owns it. This requires InstallVelnorioDrawHost to have run first,
        // otherwise invoker is null.
        invoker.Invoke(new _CJNIRenderer4(__CJNIRenderer4), objs);
    }

    /// <summary>
    /// Same pattern as above without the XML stream: register the id, then build the wrapped
    /// renderer on the host thread.
    /// </summary>
    public CJNIRenderer(string name, string prefsName)
    {
        __i = __n;
        rmap[__n++] = this;


        object[] objs =
                {
                    name,
                    prefsName
                };

        invoker.Invoke(new _CJNIRenderer3(__CJNIRenderer3), objs);
    }

    /// <summary>
    /// Same pattern with only a name.
    /// </summary>
    public CJNIRenderer(string name)
    {
        __i = __n;
        rmap[__n++] = this;


        object[] objs =
                {
                    name
                };

        invoker.Invoke(new _CJNIRenderer2(__CJNIRenderer2), objs);
    }


    /// <summary>
    /// Same pattern with no arguments; the empty array matches the parameterless delegate.
    /// </summary>
    public CJNIRenderer()
    {
        __i = __n;
        rmap[__n++] = this;


        object[] objs =
                {
                };

        invoker.Invoke(new _CJNIRenderer1(__CJNIRenderer1), objs);
    }

 

    /// <summary>
    /// Control.Invoke blocks until the host thread has run the delegate and rethrows on this thread
    /// any exception it raised.
    /// </summary>
    public void RestorePreferences()
    {
        object[] objs =
                {
                };

        invoker.Invoke(new _RestorePreferences(__RestorePreferences), objs);
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetPreferences(Byte[] prefs)
    {
        object[] objs =
                {
                    prefs
                };

        // Invoke returns object, so the boxed bool from the helper is unboxed here.
        return (bool)invoker.Invoke(new _SetPreferences(__SetPreferences), objs);
    }


    public void SetConfigurationXML(Byte[] config)
    {
        object[] objs =
                {
                    config
                };

        // Assigns the ConfigurationXML property on the host thread; no result is returned.
        invoker.Invoke(new _SetConfigurationXML(__SetConfigurationXML), objs);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool CopyToClipboard()
    {
        object[] objs =
                {
                };

        // The clipboard calls run on the STA host thread that initialized OLE, whatever thread
        // calls them.
        return (bool)invoker.Invoke(new _CopyToClipboard(__CopyToClipboard), objs);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool PasteFromClipboard()
    {
        object[] objs =
                {
                };

        return (bool)invoker.Invoke(new _PasteFromClipboard(__PasteFromClipboard), objs);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool CanPasteFromClipboard()
    {
        object[] objs =
                {
                };

        return (bool)invoker.Invoke(new _CanPasteFromClipboard(__CanPasteFromClipboard), objs);
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetStructureContents(Byte[] content, string format)
    {
        object[] objs =
                {
                    content,
                    format
                };

        // content and format reach the wrapped renderer unchanged, in this order.
        return (bool)invoker.Invoke(new _SetStructureContents(__SetStructureContents), objs);
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsReaction()
    {
        object[] objs =
                {
                };

        return (bool)invoker.Invoke(new _IsReaction(__IsReaction), objs);
    }


    public Byte[] GetStructureContents(string format)
    {
        object[] objs =
                {
                    format
                };

        // The cast passes a null result through unchanged.
        return (Byte[])invoker.Invoke(new _GetStructureContents(__GetStructureContents), objs);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool FireEditor()
    {
        object[] objs =
                {
                };

        // Returns the DidStructureChange value read after the editor call, not a result from
        // FireEditor itself.
        return (bool)invoker.Invoke(new _FireEditor(__FireEditor), objs);
    }

    public void DrawDone()
    {
        object[] objs =
                {
                };

        invoker.Invoke(new _DrawDone(__DrawDone), objs);
    }

    public void SetHeight(int height)
    {
        object[] objs =
                {
                    height
                };

        // height is boxed into the array and unboxed when Invoke calls the typed delegate;
        // SetWidth works the same way.
        invoker.Invoke(new _SetHeight(__SetHeight), objs);
    }

    public void SetWidth(int width)
    {
        object[] objs =
                {
                    width
                };

        invoker.Invoke(new _SetWidth(__SetWidth), objs);
    }

    public void SetUseLocalXMLConfig([MarshalAs(UnmanagedType.U1)] bool val)
    {
        object[] objs =
                {
                    val
                };

        // The bool is boxed into the array and set as the UseLocalXMLConfig property on the host
        // thread.
        invoker.Invoke(new _SetUseLocalXMLConfig(__SetUseLocalXMLConfig), objs);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetUseLocalXMLConfig()
    {
        object[] objs =
                {
                };

        return (bool)invoker.Invoke(new _GetUseLocalXMLConfig(__GetUseLocalXMLConfig), objs);
    }

    public string GetPreference(string which)
    {
        object[] objs =
                {
                    which
                };

        // which is forwarded as given; the returned string is cast back from object.
        return (string)invoker.Invoke(new _GetPreference(__GetPreference), objs);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetPreference(string which, string value)
    {
        object[] objs =
                {
                    which,
                    value
                };

        return (bool)invoker.Invoke(new _SetPreference(__SetPreference), objs);
    }

    public void PaintInto(IntPtr paintInto)
    {
        object[] objs =
                {
                    paintInto
                };

        // The handle is passed through as a raw IntPtr; this class does not check it.
        invoker.Invoke(new _PaintInto(__PaintInto), objs);
    }

    public void DrawFree()
    {
        object[] objs =
                {
                };

        // Forwards to DrawFree on the wrapped renderer and leaves the rmap entry in place; destroy
        // removes it separately.
        invoker.Invoke(new _DrawFree(__DrawFree), objs);
    }

    internal static CJNIRenderer get(int i)
    {
        // Hashtable returns null for a missing key, so an unknown or destroyed id gives null
        // rather than an exception.
        return (CJNIRenderer)rmap[i];
    }

    internal void destroy()
    {
        // Only removes the table entry; it calls nothing on the wrapped renderer.
        rmap.Remove(__i);
    }

    /// <summary>
    /// Must run before any constructor, since every constructor calls invoker.Invoke.
    /// </summary>
    internal static void InstallVelnorioDrawHost()
    {
        Monitor.Enter(hostSync);
        try
        {
            // Checked while holding hostSync, so two callers arriving together start only one host
            // thread.
            if (invoker == null)
            {
                Thread t = new Thread(new ThreadStart(VelnorioDrawHostRunner));
                t.Name = "VelnorioDraw JNIRenditor Host";
                // Windows Forms controls and OLE clipboard access need a single-threaded
                // apartment, which must be set before Start.
                t.SetApartmentState(ApartmentState.STA);
                // A background thread, so the endless message loop does not keep the process alive
                // at exit.
                t.IsBackground = true;
                t.Start();

                // invoker is assigned before its handle exists, so both are checked; the lock is
                // held while polling every 10 ms, and other callers wait until the host is ready.
                while (invoker == null || !invoker.IsHandleCreated)
                {
                    Thread.Sleep(10);
                }
            }
        }
        finally
        {
            Monitor.Exit(hostSync);
        }
    }
}
