/*
 * Keeps a tray icon running and repeatedly launches BrisaNo.exe from the install directory as a
 * hidden, idle-priority process with the argument "FromOLE". Each launch is waited on for a
 * bounded time and then killed. Start builds the single instance through the container
 * constructor, calls Initialize, and then runs a message loop with no form. Initialize hooks
 * power-mode changes and disposal, then starts the first launch on a worker thread. The static
 * proc field holds the latest launched process and is shared by the worker thread, the power
 * handler, the menu handlers and disposal.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using CALSARIX.Draw.Utils;

namespace ElriTia
{
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class SpeedStart : System.ComponentModel.Component
	{
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemForcePreload;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAbout;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemExit;
		private System.ComponentModel.IContainer components;


        /// <summary>
        /// The one instance created by Start, and the guard against a second Start; StartupOrResume
        /// reads its tray icon to show progress.
        /// </summary>
        private static SpeedStart _Instance;

        /// <summary>
        /// Null until the first launch, then overwritten by each StartupOrResume run.
        /// </summary>
        internal static Process proc;

        private const string notificationtext = "BrisaNo SpeedStart";

		public SpeedStart()		
		{
			InitializeComponent();
            Initialize();
		}		

        /// <summary>
        /// Unlike the parameterless constructor, this one does not call Initialize, so Start must
        /// call it after construction.
        /// </summary>
        public SpeedStart(System.ComponentModel.IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			InitializeComponent();
		}
		private void Initialize()
		{

            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);

            this.Disposed += new EventHandler(SpeedStart_Disposed);

            Application.DoEvents();

            Preload();
		}

        public static void Start()
        {
            if (_Instance != null)
            {
                MessageBox.Show("BrisaNo Speedstart is already running.");
                return;
            }

            _Instance = new SpeedStart(new System.ComponentModel.Container());
            _Instance.Initialize();

            // With no form this loop runs until Application.Exit, which the Exit menu handler
            // calls.
            Application.Run();

        }

        public static void Stop()
        {
            if (_Instance == null)
            {
                MessageBox.Show("Nothing to stop");
                return;
            }

            // The handler ignores its arguments, so passing nulls is enough here.
            _Instance.exitToolStripMenuItem_Click(null, null);
        }

        internal void Preload()
        {
            // Runs on its own thread because StartupOrResume can block for up to 60 seconds in
            // WaitForExit, which would otherwise stall the tray icon's message loop.
            System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(StartupOrResume));
            
            t.Start();
        }
		void SpeedStart_Disposed(object sender, EventArgs e)
		{
			try
			{
				// Any exception here, including one from a null proc, is swallowed and skips
				// KillPreload.
				proc.WaitForExit(60000);
				KillPreload();
			}
			catch{}
		}
        void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            try
            {
                switch (e.Mode)
                {

                    case Microsoft.Win32.PowerModes.Resume:
                        Preload();
                        break;

                    case Microsoft.Win32.PowerModes.Suspend:
					
                        try
                        {
                            // Suspend allows at most 30 seconds before killing, half the wait used
                            // on a normal launch.
                            proc.WaitForExit(30000);
                            KillPreload();
                        }
                        catch { }
					
                        break;
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        internal static void KillPreload()
        {
            try
            {
                // Kill is called only on a live process; failures such as a process that never
                // started are swallowed.
                if (proc != null && false == proc.HasExited)
                {
                    proc.Kill();
                }
            }
            catch { }
        }

        internal static void StartupOrResume()
        {
            try
            {
                _Instance.notifyIcon1.Text = notificationtext + "(preloading)";
                proc = new Process();
                proc.EnableRaisingEvents = false;
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.Arguments = "FromOLE";

                proc.StartInfo.FileName = DrawUtil.GetInstallDirectory() + "BrisaNo.exe";
                proc.Start();
                // Set after Start because a priority can only be assigned to a running process.
                proc.PriorityClass = ProcessPriorityClass.Idle; 

                // Waits up to 60000 ms and then kills the process whether or not it has exited, so
                // a launch never runs longer than about a minute.
                proc.WaitForExit(60000);
                KillPreload();
                // Only reached when every step succeeded; on an exception the text keeps its
                // "(preloading)" suffix.
                _Instance.notifyIcon1.Text = notificationtext + "(preloaded)";
            }
            catch (Exception)
            {
            }
        }
		#region Class Composition Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpeedStart));
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemForcePreload = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "notifyIcon1";
            this.notifyIcon1.Visible = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemForcePreload,
            this.toolStripMenuItemAbout,
            this.toolStripMenuItemExit});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(141, 70);
            // 
            // toolStripMenuItemForcePreload
            // 
            this.toolStripMenuItemForcePreload.Name = "toolStripMenuItemForcePreload";
            this.toolStripMenuItemForcePreload.Size = new System.Drawing.Size(140, 22);
            this.toolStripMenuItemForcePreload.Text = "&Force Preload";
            this.toolStripMenuItemForcePreload.Click += new System.EventHandler(this.forcePreloadToolStripMenuItem_Click);
            // 
            // toolStripMenuItemAbout
            // 
            this.toolStripMenuItemAbout.Name = "toolStripMenuItemAbout";
            this.toolStripMenuItemAbout.Size = new System.Drawing.Size(140, 22);
            this.toolStripMenuItemAbout.Text = "&About";
            this.toolStripMenuItemAbout.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // toolStripMenuItemExit
            // 
            this.toolStripMenuItemExit.Name = "toolStripMenuItemExit";
            this.toolStripMenuItemExit.Size = new System.Drawing.Size(140, 22);
            this.toolStripMenuItemExit.Text = "&Exit";
            this.toolStripMenuItemExit.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            this.contextMenuStrip1.ResumeLayout(false);

		}
		#endregion

		#region Polymorphic methods
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    // Disposes the tray icon and menu strip, which InitializeComponent registered
                    // with this container.
                    components.Dispose();              
                }
            }
            base.Dispose(disposing);
        }

		#endregion

		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{            
			// Killed before exiting so the hidden process does not outlive the tray tool.
			KillPreload();
			Application.Exit();
		}

		private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MessageBox.Show("The BrisaNo SpeedStart tool preloads BrisaNo into the computer memory to accelerate start up. \n\nTo disable it, on the Start menu, choose Settings>Control Panel>Add or Remove Programs. \nThen, select Change, Modify. At the “Setup Type” dialog, unselect the “Enable SpeedStart” checkbox, \nand follow the onscreen prompts to the end of the reinstallation.");
		}

		private void forcePreloadToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The current process is killed first because Preload replaces proc with the new one.
			KillPreload();
			Preload();
		}


	}
}
