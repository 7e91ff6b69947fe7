using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
	/// <summary>
	/// Class GenericEditorAction
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class GenericEditorAction : IDisposable, ICommandHandler, IUpdater
	{
		/// <summary>
		/// The generic editor
		/// </summary>
		protected GenericEditorModule GenericEditor;

		/// <summary>
		/// The component
		/// </summary>
		private Component component;

		/// <summary>
		/// The action widget
		/// </summary>
		[CleanupHint(CleanupHint.Hint.NoChange)]
		protected Widget ActionWidget;

		/// <summary>
		/// The updateable widgets
		/// </summary>
		[CleanupHint(CleanupHint.Hint.NoChange)]
		public ArrayList UpdateableWidgets;

		/// <summary>
		/// Called when the action is activated.
		/// </summary>
		/// <param name="sender">Source of event</param>
		/// <param name="e">Event</param>
		public abstract void ActionPerformed(object sender, EventArgs e);


		#region Implementation of IUpdater
		/// <summary>
		/// Gets or sets the component.
		/// </summary>
		/// <value>The component.</value>
		public Component Component
		{
			get
			{
				return component;
			}
			set
			{
				component = value;
			}
		}

		/// <summary>
		/// The update command defaults to the empty String
		/// </summary>
		[CleanupHint(CleanupHint.Hint.NoChange)]
		public string[] UpdateableCmds = new string[0];
		#endregion


		/// <summary>
		/// Prevents a default instance of the <see cref="GenericEditorAction" /> class from being created.
		/// </summary>
		private GenericEditorAction()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GenericEditorAction" /> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		/// <param name="w">The Widget.</param>
		protected GenericEditorAction(GenericEditorModule editor, Widget w)
		{
			GenericEditor = editor;
			ActionWidget = w;
		}

		/// <summary>
		/// Initializes the specified c.
		/// </summary>
		/// <param name="c">The c.</param>
		public virtual void Init(Component c)
		{
			component = c;
			ToolStripButton toolbarButton = Component as ToolStripButton;
			if (toolbarButton != null)
			{
				// Only ToolStripButtons get a tooltip from the widget, and only when the attribute
				// is non-empty.
				string tooltip = ActionWidget.GetAttributeValue("tooltip");
				if (tooltip != null && tooltip.Length > 0)
				{
					toolbarButton.ToolTipText = tooltip;
				}
			}
		}

		/// <summary>
		/// Performs the action.
		/// </summary>
		/// <param name="sender">The sender control.</param>
		/// <param name="e">The event object.</param>
		public virtual void PerformAction(object sender, EventArgs e)
		{
			// GenericEditor is dereferenced here, so it must not be disposed before the call. The
			// later null check covers an action that disposes itself.
			GenericEditor.RunBeforeAction(sender, e);
			ActionPerformed(sender, e);
			if (GenericEditor != null)
				GenericEditor.RunAfterAction(sender, e);
		}

		/// <summary>
		/// Performs the action.
		/// </summary>
		/// <param name="sender">The sender control.</param>
		/// <param name="e">The event object.</param>
		public virtual void DoneActionPerformed(object sender, CancelEventArgs e)
		{
			// Runs the action directly, without the before and after hooks.
			ActionPerformed(sender, e);
		}

		/// <summary>
		/// Occurs when [action event].
		/// </summary>
		public event ActionPerformedEventHandler ActionEvent;

		/// <summary>
		/// Fires the action performed event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		protected virtual void FireActionPerformedEvent(object sender, EventArgs e)
		{
			if (ActionEvent != null)
				ActionEvent(sender, e);
		}

		/// <summary>
		/// Determines whether the specified command is an updateable.
		/// </summary>
		/// <param name="cmd">The command.</param>
		/// <returns><c>true</c> if the command is an update command, otherwise <c>false</c>.</returns>
		public virtual bool IsUpdateableCmd(string cmd)
		{
			if (UpdateableCmds != null)
			{
				for (int i = 0, size = UpdateableCmds.Length; i < size; i++)
				{
					String uc = UpdateableCmds[i];
					// Comparison ignores case through ToUpper. A null cmd throws.
					if (uc != null && uc.ToUpper().Equals(cmd.ToUpper()))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds the updateable widget.
		/// </summary>
		/// <param name="wid">The wid.</param>
		public virtual void AddUpdateableWidget(Widget wid)
		{
			if (UpdateableWidgets == null)
				UpdateableWidgets = new ArrayList();
			// Duplicates are ignored, so each widget is registered once.
			if (UpdateableWidgets.IndexOf(wid) < 0)
				UpdateableWidgets.Add(wid);
		}

		/// <summary>
		/// Removes the updateable widget.
		/// </summary>
		/// <param name="wid">The wid.</param>
		public virtual void RemoveUpdateableWidget(Widget wid)
		{
			if (UpdateableWidgets != null)
			{
				if (UpdateableWidgets.IndexOf(wid) >= 0)
				{
					UpdateableWidgets.Remove(wid);
				}
			}
		}

		/// <summary>
		/// Gets the updateable widget.
		/// </summary>
		/// <param name="cmd">The command.</param>
		/// <returns>Widget</returns>
		public virtual Widget GetUpdateableWidget(string cmd)
		{
			if (UpdateableWidgets != null)
			{
				for (int i = 0, size = UpdateableWidgets.Count; i < size; i++)
				{
					Widget wid = (Widget) UpdateableWidgets[i];
					// Matching on the widget's Command ignores case.
					if (cmd.ToUpper().Equals(wid.Command.ToUpper()))
						return wid;
				}
			}
			return null;
		}

		/// <summary>
		/// Commands the performed.
		/// </summary>
		/// <param name="ce">The ce.</param>
		public virtual void CommandPerformed(CommandEventArgs ce)
		{
		}


		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		/// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			GenericEditor = null;
			ActionWidget = null;
			UpdateableWidgets = null;
			ActionEvent = null;
		}

		/// <summary>
		/// Releases objects, resources
		/// </summary>
		
		[SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
		public void Dispose()
		{
			// No finalizer exists, so GC.SuppressFinalize is not called.
			Dispose(true);
		}

		/// <summary>
		/// Routine to cleanup some property of any ge_ object
		/// closing a file and accessing it again
		/// </summary>
		internal void CleanupForcibly()
		{
			// Starts with a fresh list of visited objects.
			CleanupForcibly(new ArrayList());
		}

		internal void CleanupForcibly(ArrayList recurringSync)
		{
			// The subclass hook runs before the shared cleanup.
			OnCleanupForcibly();
			GenericEditorModule.CleanupEditorObjectForcibly(recurringSync, this);
		}
		internal virtual void OnCleanupForcibly()
		{
		}
	}
}
