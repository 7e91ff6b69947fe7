using System;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;
using System.Collections;
using System.Windows.Forms;


namespace CALSARIX.Draw.DrawStandalone
{
    public class SingleDrawInstance
    {
        private Mutex _TheMutex;
        private Thread _TheThread;
        private IChannel _IChannel;
        private ObjRef _IObject;
        public bool _First;
 
        public SingleDrawInstance(string[] args)
        {
            // The mutex, the IPC port and the URI are all keyed on product name plus version, so
            // different versions do not share a process.
            string ipcName = Application.ProductName+"_"+Application.ProductVersion;
            string ipcType = "SingleDrawInstanceProxy";
            string uri = "ipc://" + ipcName + "/" + ipcType;

            // The init mutex is taken before the main mutex, so a later launch cannot get past it
            // until the first process has finished setting up its channel.
            Mutex init = new Mutex(false, ipcName + "_init");
            try
            {
                init.WaitOne();
            }
            catch (AbandonedMutexException)
            {
            }

            // The first process to own the named mutex becomes the server; every later launch is a
            // client.
            _TheMutex = new Mutex(true, ipcName, out _First);

            if (_First)
            {
                _TheThread = Thread.CurrentThread;
                // Cleanup is limited to the creating thread, so the ApplicationExit handler tears
                // down the channel and mutex only once, from the main thread.
                EventHandler terminateIpc = delegate
                {
                    if (_TheMutex != null && _TheThread == Thread.CurrentThread)
                    { //dispose _IObject, _IChannel and _TheMutex
                        RemotingServices.Unmarshal(_IObject);
                        _IObject = null;
                        ChannelServices.UnregisterChannel(_IChannel);
                        _IChannel = null;
                        _TheMutex.Close();
                        _TheMutex = null;
                    }
                };
                Application.ApplicationExit += terminateIpc;

                // The init mutex stays held while the channel is set up, so clients wait until the
                // server is ready to accept calls.
                IDictionary channelProperties = new Hashtable();
                channelProperties["portName"] = ipcName;
                // exclusiveAddressUse stops another process from taking the port name, and
                // authorizedGroup limits connections to the current user.
                channelProperties["exclusiveAddressUse"] = true;
                using (WindowsIdentity currentUser = WindowsIdentity.GetCurrent())
                {
                    channelProperties["authorizedGroup"] = currentUser.Name;
                }
                BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
                // Low filter level restricts which types the binary formatter will deserialize
                // from clients.
                serverProvider.TypeFilterLevel = TypeFilterLevel.Low;
                _IChannel = new IpcServerChannel(channelProperties, serverProvider);
                ChannelServices.RegisterChannel(_IChannel, false);
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(IPCDrawObject), ipcType, WellKnownObjectMode.Singleton);
                _IObject = RemotingServices.Marshal(new IPCDrawObject(new NewDrawInstanceHandler(DrawStandalone.SecondDrawInstanceStarted)), ipcType);
                init.ReleaseMutex();
                init.Close();
            }
            else if (_First == false)
            {
                // the first instance has finished its initialization once the init mutex is held
                init.ReleaseMutex();
                init.Close();
                // The client sends its arguments to the server and then releases its channel and
                // mutex before the process returns.
                _IChannel = new IpcClientChannel();
                ChannelServices.RegisterChannel(_IChannel,false);

                ((IPCDrawObject)Activator.GetObject(typeof(IPCDrawObject), uri)).SignalNewDrawInstance(args);

                ChannelServices.UnregisterChannel(_IChannel);
                _IChannel = null;
                _TheMutex.Close();
                _TheMutex = null;
            }
        }
    }

 
    public class IPCDrawObject : MarshalByRefObject
    {
        public IPCDrawObject(NewDrawInstanceHandler handler)
        {
            // Each instance is constructed with a single handler, and it is the only subscriber to
            // NewInstance.
            this.NewInstance += handler;    //register only for a 2nd instance
        }

        public void SignalNewDrawInstance(string[] args)
        {
            // The work runs on a new STA thread, so the remoting call returns at once and Windows
            // Forms can create windows on that thread.
            Thread NewDrawWindow = new Thread(delegate()
            {
            //fwd all other arguments to the first instance to be able to open files
                NewInstance(args);
            });

            NewDrawWindow.SetApartmentState(System.Threading.ApartmentState.STA);
            NewDrawWindow.Start();
        }

        /// <summary>
        /// Returning null gives the singleton an infinite lease, so remoting never disconnects it.
        /// </summary>
        public override object  InitializeLifetimeService()
        {
            return null;
        }

        private event NewDrawInstanceHandler NewInstance;
    }

    public delegate void NewDrawInstanceHandler(string[] args);
}
