/*
 * Runs an editor on one shared background STA thread that pumps Windows Forms messages, and hands
 * native callers' requests to it. Public methods copy native strings into managed strings, record
 * which input kind was sent, and post work through a hidden control's BeginInvoke. The editor
 * object is therefore created, fed and torn down only on that thread. The thread and control are
 * static, started on first use and shared by every instance.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;

internal partial class CRenditor : IDisposable
{
	public unsafe CRenditor(CDDETopic* m_pEOT)
	{
		this.m_pEOT = m_pEOT;
	}

	#region Method
	public string MolString
	{
		get { return pRenditor.MolfileString; }
	}

	public string BinHexSketch
	{
		get { return pRenditor.BinHexSketch; }
	}

	/// <summary>
	/// True after FireEditorSketch and false after FireEditor; U1 marshals the bool as a single
	/// byte.
	/// </summary>
	public bool BinHexSketchSet
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return _BinHexSketchSet != 0; }
	}

	public unsafe void FireEditor(sbyte* molString)
	{
		object[] args = { new string(molString) };
		// The flag is set before posting, so it reflects this request before the host thread runs
		// it.
		_BinHexSketchSet = 0;
		// BeginInvoke returns without waiting, and the string was already copied, so the native
		// buffer need not outlive this call.
		Invoker.BeginInvoke(new _FireEditor(__FireEditor), args);
	}

	public unsafe void FireEditorSketch(sbyte* binHexSketchString)
	{
		object[] args = { new string(binHexSketchString) };
		_BinHexSketchSet = 1;
		Invoker.BeginInvoke(new _FireEditorSketch(__FireEditorSketch), args);
	}

	public void DestroyEditor()
	{
		Invoker.BeginInvoke(new _DestroyEditor(__DestroyEditor));
	}
	#endregion

	#region Private Member Function
	private void __FireEditor(string molString)
	{
		// The editor is created once and reused, so the handler is attached only at creation and
		// never twice.
		if (pRenditor == null)
		{
			pRenditor = new CALSARIX.Draw.Renditor.Renditor();
			pRenditor.EditorReturned += new CALSARIX.Draw.Renditor.EditorReturnedHandler(RenditorReturned);
		}
		pRenditor.MolfileString = molString;
		pRenditor.FireEditor();
	}

	private void __FireEditorSketch(string binHexSketchString)
	{
		if (pRenditor == null)
		{
			pRenditor = new CALSARIX.Draw.Renditor.Renditor();
			pRenditor.EditorReturned += new CALSARIX.Draw.Renditor.EditorReturnedHandler(RenditorReturned);
		}
		pRenditor.BinHexSketch = binHexSketchString;
		pRenditor.FireEditor();
	}

	private void __DestroyEditor()
	{
		if (pRenditor != null)
		{
			pRenditor.EditorReturned -= new CALSARIX.Draw.Renditor.EditorReturnedHandler(RenditorReturned);
			if (pRenditor is IDisposable)
				(pRenditor as IDisposable).Dispose();
			pRenditor = null;
			// Passes alternate with waiting for finalizers, so objects freed by finalizers can be
			// reclaimed by later passes.
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
		}
	}

	private static void VelnorioDrawHostRunner()
	{
		Exception error = null;
		try
		{
			Application.EnableVisualStyles();
			Application.OleRequired();
			invoker = new Control();
			// Reading Handle creates the window on this thread, which binds BeginInvoke targets to
			// it and ends Invoker's polling loop.
			IntPtr invokerHandle = invoker.Handle;
			Application.Run();
		}
		catch (Exception e)
		{
			error = e;
			MessageBox.Show("Error: unable to start VelnorioDraw\n\n" + error.StackTrace);
		}
	}

	private Control Invoker
	{
		get
		{
			// The lock lets only one caller start the host thread when several instances ask at
			// once.
			Monitor.Enter(hostSync);
			try
			{
				if (invoker == null)
				{
					Thread host = new Thread(new ThreadStart(VelnorioDrawHostRunner));
					host.Name = "VelnorioDraw Renditor Host";
					host.SetApartmentState(ApartmentState.STA);
					host.IsBackground = true;
					host.Start();
					// Polls in 10 ms steps until the host thread has created the control's handle.
					while (invoker == null || invoker.IsHandleCreated == false)
						Thread.Sleep(10);
				}
			}
			finally
			{
				Monitor.Exit(hostSync);
			}
			return invoker;
		}
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			// Teardown is posted to the host thread and not awaited, and the host thread keeps
			// running.
			Invoker.BeginInvoke(new _DestroyEditor(__DestroyEditor));
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	#endregion

	#region Private Member Variables
	private unsafe CDDETopic* m_pEOT;
	private static object hostSync = new object();
	private CALSARIX.Draw.Renditor.Renditor pRenditor;
	private byte _BinHexSketchSet;
	private static Control invoker;
	#endregion

	#region Private Delegates
	private delegate void _DestroyEditor();
	private delegate void _FireEditor(string molString);
	private delegate void _FireEditorSketch(string binHexSketchString);
	#endregion
}
