/*
 * Lets only one copy of the program run for each product, version, session and user, and passes
 * the command-line arguments of any later launch to that copy. The first copy owns a named mutex
 * and publishes an IPCDrawObject over an IPC server channel. A copy that finds the mutex taken, or
 * that cannot open the server port, connects as a client instead, forwards its arguments to that
 * object and then drops its channel and mutex. An init mutex makes each launch wait until any
 * earlier copy has registered its service before it decides which role it takes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Security.Principal;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters;
using System.Runtime.InteropServices;

namespace CALSARIX.Draw.DrawStandalone
{
    [ComVisible(false), EditorBrowsable(EditorBrowsableState.Never)]
    public delegate void NewDrawInstanceHandler(string[] args);

    [ComVisible(false), EditorBrowsable(EditorBrowsableState.Never)]
    public class IPCDrawObject : MarshalByRefObject
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IPCDrawObject(NewDrawInstanceHandler handler)
        {
            this.NewInstance += handler;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SignalNewDrawInstance(string[] args)
        {
            // The handler runs on its own thread, so the remote call returns to the launching
            // process without waiting for the handler to finish; the STA apartment lets the
            // handler use Windows Forms.
            Thread newInstanceThread = new Thread(new ThreadStart(delegate()
            {
                NewInstance(args);
            }));
            newInstanceThread.SetApartmentState(ApartmentState.STA);
            newInstanceThread.Start();
        }

        private event NewDrawInstanceHandler NewInstance;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override object InitializeLifetimeService()
        {
            // A null lease means the published object never expires while the first copy waits for
            // later launches.
            return null;
        }
    }

    [ComVisible(false), EditorBrowsable(EditorBrowsableState.Never)]
    public class SingleDrawInstance
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool _First = false;

        private Mutex _TheMutex = null;
        private Thread _TheThread = null;
        private IChannel _IChannel = null;
        private ObjRef _IObject = null;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public SingleDrawInstance(string[] args)
        {
            // The ID names both mutexes and the IPC port. For product P, version 1.0, session 3
            // and user u, it is P_1.0_3_u.
            string IDONLY = String.Join("_", new string[] { Application.ProductName, Application.ProductVersion, System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString(), Environment.UserName }); // Mono has no WindowsIdentity.User
            
            string IPCNAME = "SingleDrawInstanceProxy";
            string URL = "ipc://" + IDONLY + "/" + IPCNAME;
            // Held while the server channel is being set up. It is taken before the main mutex,
            // so a later launch waits on it until the service is registered.
            Mutex TheInitMutex = new Mutex(false, IDONLY + "_init");
            try
            {
                // An AbandonedMutexException still hands the mutex to this thread, so setup goes
                // on as if the wait had succeeded.
                TheInitMutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
            }
            // createdNew is true only for the process that creates the mutex. That process keeps
            // ownership for as long as it runs.
            this._TheMutex = new Mutex(true, IDONLY, out this._First);

            if (this._First)
            {
                this._TheThread = Thread.CurrentThread;
                Application.ApplicationExit += new EventHandler(delegate(object sender, EventArgs next)
                {
                    if (this._TheMutex != null)
                    {
                        // Only the thread that set up the service tears it down. Nulling each
                        // field afterwards keeps a second exit event from repeating the cleanup.
                        if (this._TheThread == Thread.CurrentThread)
                        {
                            RemotingServices.Unmarshal(this._IObject);
                            this._IObject = null;
                            ChannelServices.UnregisterChannel(this._IChannel);
                            this._IChannel = null;
                            this._TheMutex.Close();
                            this._TheMutex = null;
                        }
                    }
                });

                Hashtable ChannelProperties = new Hashtable();
                ChannelProperties["portName"] = IDONLY;
                // Only the current user's account may connect to the port.
                ChannelProperties["authorizedGroup"] = WindowsIdentity.GetCurrent().Name; // the NTAccount of User
                // An exclusive address makes a second server on the same port fail; the catch
                // below relies on that failure.
                ChannelProperties["exclusiveAddressUse"] = true;

                BinaryServerFormatterSinkProvider ServerProvider = new BinaryServerFormatterSinkProvider();
                // The Low filter level limits which types the server will deserialize, and a
                // string array fits within it.
                ServerProvider.TypeFilterLevel = TypeFilterLevel.Low;

                IChannel NewChannel = null;
                try
                {
                    NewChannel = this._IChannel = new IpcServerChannel(ChannelProperties, ServerProvider);
                }
                catch (System.Reflection.TargetInvocationException)
                {
                    // Mono shares no named mutex between processes: there a later copy learns it is
                    // not the first from the port the first copy already listens on.
                    this._First = false;
                }

                if (this._First)
                {
                    ChannelServices.RegisterChannel(NewChannel, false);

                    // No RegisterWellKnownServiceType(typeof(IPCDrawObject), IPCNAME, Singleton) here: Marshal
                    // publishes the object under IPCNAME, and Mono refuses a second entry under that URI.
                    this._IObject = RemotingServices.Marshal(new IPCDrawObject(new NewDrawInstanceHandler(DrawStandalone.SecondDrawInstanceStarted)), IPCNAME);
                }
            }
            // The first copy is set up once the init mutex is held here.
            TheInitMutex.ReleaseMutex();
            TheInitMutex.Close();
            if (!this._First)
            {
                // This is the client path. It registers a channel, calls the first copy through a
                // proxy at URL and then removes its own channel and mutex handle.
                IChannel NewChannel = this._IChannel = new IpcClientChannel();

                ChannelServices.RegisterChannel(NewChannel, false);

                ((IPCDrawObject)Activator.GetObject(typeof(IPCDrawObject), URL)).SignalNewDrawInstance(args);

                ChannelServices.UnregisterChannel(this._IChannel);
                this._IChannel = null;
                this._TheMutex.Close();
                this._TheMutex = null;
            }
        }
    }
}
