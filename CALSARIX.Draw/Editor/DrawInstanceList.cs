using System;
using System.Threading;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Collections.Generic;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Editor
{
	#region object lists
	/// <summary>
	/// List of DrawApp objects.
	/// </summary>
	public class DrawInstanceList
	{
		ArrayList instances;
		ArrayList readOnlyInstances;
		UnusedMemoryCollector _unusedMemoryCollector;
		#region Constructor
		public DrawInstanceList()
		{
			if ( instances == null )
			{
				// The list is synchronized because instances are added from UI code and from the
				// thread that starts embedded editors.
				instances = ArrayList.Synchronized(new ArrayList());
				// Callers get a read-only view of the same list, so they see every add and remove
				// but cannot change the pool.
				readOnlyInstances = ArrayList.ReadOnly(instances);
			}

			StartMemoryCollector();
		}
		#endregion


		#region Properties

		public System.Collections.ArrayList Instances
		{
			get
			{
				return readOnlyInstances;
			}
		}

		public int Size
		{
			get
			{
				return instances.Count;
			}
		}

		public bool IsSingleProcessMode
		{
			get
			{
				return _IsSingleProcessMode;
			}
			set
			{
				_IsSingleProcessMode = value;
			}
		}

		bool _IsSingleProcessMode = true;
		public void StartMemoryCollector()
		{
			if (_unusedMemoryCollector == null)
				_unusedMemoryCollector = new UnusedMemoryCollector();
			// Runs on every start path; Start is called each time, so it must tolerate being
			// started more than once.
			if (_unusedMemoryCollector != null)
				_unusedMemoryCollector.Start();
		}
		#endregion

		/// <summary>
		/// start Editor as part of thread - it means it on STA mode
		/// </summary>
		/// <param name="instance"></param>
		public void Start(DrawApp instance)
		{
			instance.drawInstanceList = this;
			instances.Add(instance);

			instance.Closed += new EventHandler(instance_Closed);

			// The Window menu is only useful with two or more windows; every instance is refreshed
			// so the older ones enable it too.
			bool enable = instances.Count > 1;

			foreach (DrawApp i in instances)
				i.EnableWindowMenu(enable);

			// Show comes before LoadStructure so the structure is loaded into a window that
			// already exists.
			instance.Show();

			instance.BringToForeground();

			instance.LoadStructure();

			StartMemoryCollector();

			// Application.Run blocks until the message loop ends, so nothing after this call runs
			// while the editor is open.
			Start();
		}

		/// <summary>
		/// start Editor from another application context. principle - it should run in separate thread and should run on
		///	MTA mode
		/// </summary>
		/// <param name="h"></param>
		public void Start(System.Runtime.InteropServices.GCHandle h)
		{
			// The delegate is invoked directly, so it runs on the calling thread and returns only
			// after the editor is shown and loaded.
			new ThreadStart(delegate()
			{
				// here we running in separate thread and does not return controll to EditorFacade until editor is ready
				((DrawApp)h.Target).drawInstanceList = this;
				instances.Add((DrawApp)h.Target);

				((DrawApp)h.Target).Closed += new EventHandler(instance_Closed);

				bool enable = instances.Count > 1;

				foreach (DrawApp i in instances)
					i.EnableWindowMenu(enable);

				((DrawApp)h.Target).Show();

				((DrawApp)h.Target).BringToForeground();

				((DrawApp)h.Target).LoadStructure();

				((DrawApp)h.Target).BeginInvoke(new RunFacadeDelegate(((DrawApp)h.Target).RunQAScript));
			}
			).Invoke();
			
			StartMemoryCollector();
			Start();
		}

		public void Start(string[] args)
		{
			// A window the user closed is only hidden and kept in the list, so it is reused before
			// a clone or a new window is made.
			DrawApp standalone = GerFreeStandalone();
			if (standalone == null)
			{
				foreach (DrawApp instance in instances)
				{
					if (instance.IsStandalone)
					{
						standalone = instance;
						break;
					}
				}

				if (standalone == null)
				{
					// A DrawApp the licence refused has no modules: it is not shown, so the process
					// ends as Main's licence gate ends it.
					standalone = new DrawApp(args);
					if (standalone.EditorModule != null)
						Start(standalone);
				}
				else
				{
					// Cloning can take a while, so the wait cursor is shown for its duration.
					System.Windows.Forms.Application.UseWaitCursor = true;
					standalone.MakeActive();
					standalone.StartClone(args);
					System.Windows.Forms.Application.UseWaitCursor = false;
				}
			}
			else
			{
				standalone.MakeActive();
				standalone.Start(args);
			}
		}

		private DrawApp GerFreeStandalone()
		{
			foreach (DrawApp instance in instances)
			{
				// Only a standalone window the user closed counts as free; CloseReason UserClosing
				// marks it as hidden and reusable.
				if ((instance.IsStandalone == true) && (instance.CloseReason == CloseReason.UserClosing))
					return instance;
			}
			return null;
		}

		public void StartHiddenInstance(DrawApp instance)
		{
			StartHiddenInstance(instance, CloseReason.None);
		}

		/// <summary>
		/// Set the close reason of the new hidden instance to CloseReason.UserClosing
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="closeReason"></param>
		public void StartHiddenInstance(DrawApp instance, CloseReason closeReason)
		{
			instance.drawInstanceList = this;
			instances.Add(instance);

			instance.Closed += new EventHandler(instance_Closed);

			// Fix for RefreshBug 6179 ("Unable to get Simulate tab to update after calling Simulate from Sketcher Control 6.0, on Citrix, Windows2000").
			// Made the form transparent.
			instance.Opacity = 0;
			// From SDK point of view, programmanly show the new instance; set the right close reason; transfer structures;
			// close the new instance
			instance.Show();
			// Shown and hidden once with zero opacity so the form is created without ever
			// appearing; opacity is restored for later showing.
			instance.Hide();
            instance.Opacity = 1;
			// Set after Hide so the caller's close reason is the final value; UserClosing makes
			// the instance count as free at once.
			instance.CloseReason = closeReason;

			StartMemoryCollector();
			Start();
		}

		public void Start()
		{
			Application.Run();
		}

		#region Embedding instances
		/// <summary>
		/// <see cref="API.DrawFacade.AddOLEInstance"/>
		/// </summary>
		/// <param name="hook"></param>
		/// <returns></returns>
		public DrawApp AddOLEInstance(IDrawInstanceHook hook)
		{
			// A free embedded window (no hook) is reused and only its hook and UI are reset.
			DrawApp instance = GetEmbedding();
			if ( instance != null )
			{
				instance.OleHook = hook;
				instance.ResetUI();
				return instance;
			}
			else
			{
				instance = new DrawApp(new string[] { "-Embedding" });  // creating embedding instance
				instance.drawInstanceList = this;
				instances.Add(instance);

				instance.Closed += new EventHandler(instance_Closed);

				bool enable = instances.Count > 1;

				foreach (DrawApp o in instances)
					o.EnableWindowMenu(enable);

				instance.OleHook = hook;
			}

			StartMemoryCollector();
			return instance;
		}

		/// <summary>
		/// closes OLE editor instance
		/// </summary>
		/// <param name="hook"></param>
		public void CloseOLEInstance(IDrawInstanceHook hook)
		{
			foreach (DrawApp instance in this.Instances)
				if (instance.OleHook == hook)
				{
					// when user click Red X - form.Close() does not actualy close the form - it just _HIDES_ it (until we redeploy
					// DrawApp to implement IForm interface and finilize why it does so.
					//		 It's because the MainForm is part of a multi-document tool, and if the user closes the
					//		 window instance then I don't want to destroy the UI instance. So I tell the UI to hide and
					//		 not close so that I can re-use later.
					// then, 'foreach' continious to loop - on second Close() is does close application (by some strange reason??)
					// then *original next* instance would be pointed by null and it would produce NPE.
					// So, I added 'break' here
					instance.Close(true);
					// Stops at the first matching hook, so only one instance is closed for each
					// hook.
					break;
				}
				else
					continue;
		}

		/// <summary>
		/// returns instance of DrawApp in pool which is used for embedding (with no hook set)
		/// </summary>
		/// <returns></returns>
		private DrawApp GetEmbedding() // must be no hooks set to instance
		{
			// With an empty pool this returns null instead of an empty list.
			if ( instances.Count == 0 )
				return null;
			
			foreach ( DrawApp instance in instances )
				if (instance.IsEmbedding && (instance.OleHook == null))
					return instance;
			
			return null;
		}

		private List<DrawApp> GetAllFreeEmbedding() // must be no hooks set to instance
		{
			// Returns null, not an empty list, when the pool is empty.
			if (instances.Count == 0)
				return null;

			List<DrawApp> result = new List<DrawApp>();

			foreach (DrawApp instance in instances)
				if (instance.IsEmbedding && (instance.OleHook == null))
					result.Add(instance);

			return result;
		}
		#endregion

		#region standalone instances
		/// <summary>
		/// creates clone applicaton instance - copy of specified instance - and put it to the pool.
		/// </summary>
		/// <param name="instance"></param>
		/// <returns></returns>
		public DrawApp AddInstance(DrawApp instance)
		{
			DrawApp standalone = GerFreeStandalone();

			if (standalone == null)
			{
				standalone = new DrawApp(instance, this);
				Point newL = instance.Location;

				instances.Add(standalone);

				standalone.Closed += new EventHandler(instance_Closed);

				bool enable = instances.Count > 1;

				foreach (DrawApp o in instances)
					o.EnableWindowMenu(enable);

				Screen scr = Screen.FromControl(instance);
				// If the source window lies within 100 pixels of the screen's right or bottom
				// edge, the clone starts again from the top-left corner.
				if ((newL.X + 100 > scr.Bounds.Width) || (newL.Y + 100 > scr.Bounds.Height))
					newL = new Point(0, 0);

				// Offset by the icon size so the clone cascades. Example: source at (200,150) with
				// a 32x32 icon puts the clone at (232,182).
				newL.X += instance.Icon.Width;
				newL.Y += instance.Icon.Height;

				standalone.Size = instance.Size;
				standalone.Location = newL;
			}
			else
			{
				// A reused window is taken out of the free state so it is not handed out a second
				// time.
				standalone.CloseReason = CloseReason.None;
				standalone.ResetUI();
			}

			return standalone;
		}
		#endregion

		private delegate void RunFacadeDelegate();

		#region Event Handlers
		private void instance_Closed(object sender, EventArgs e)
		{
			// Any close other than a user close removes the window from the pool for good.
			if ((sender as DrawApp).CloseReason != CloseReason.UserClosing)
			{
				((DrawApp)sender).UninstallFormClosingHandler();
				instances.Remove(sender);
			}
			else
			{
				int userClosingCount = 0;
				foreach(DrawApp instance in instances) 
					if(instance.CloseReason == CloseReason.UserClosing)
						userClosingCount++;

				// The sender is still in the list and counted here, so userClosingCount is at least 1 and
				// this branch runs on every user close.
				if(userClosingCount > 0)
				{
					(sender as DrawApp).CloseReason = CloseReason.None;
					instances.Remove(sender);

					foreach(DrawApp _instance in instances)
					{
						CALSARIX.Draw.Modules.Editor.Actions.WindowMenuAction action = (_instance.GetModule(typeof(Modules.Editor.EditorModule)) as Modules.Editor.EditorModule).GetAction(typeof(Modules.Editor.Actions.WindowMenuAction), false) as Modules.Editor.Actions.WindowMenuAction;
						if(action != null)
							action.RemoveItem((DrawApp)sender);
					}

				}
			}

			// When the last window is removed, the memory collector stops and the application
			// exits.
			if (instances.Count <= 0)
			{
				if ((sender != null) && (sender is DrawApp))
				{
					_unusedMemoryCollector.Stop();
					((DrawApp)sender).UninstallFormClosingHandler();
					((DrawApp)sender).AppExit();
				}
            }
			else if (instances.Count < 2)
			{
				foreach (DrawApp o in instances)
					o.EnableWindowMenu(false);
			}
		}

		#endregion
	}
	#endregion
}
