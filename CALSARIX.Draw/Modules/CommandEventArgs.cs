/*
 * Event data that carries a command string, its value and the widget it came from. The constructor
 * sets all three, and the virtual properties can change them afterwards. Command and Value start
 * as empty strings, but the constructor overwrites them with whatever it is given, null included.
 */
using System;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules
{
    /// <summary> Equivalent of Java's: java.awt.event.ActionEvent </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CommandEventArgs : EventArgs
	{

		/// <summary> The widget from which the command originated</summary>
		private Widget widget;
		public virtual string Command
		{
			get
			{
				return cmd;
			}
			set
			{
				cmd = value;
			}
			
		}
		public virtual string Value
		{
			get
			{
				return commandValue;
			}
			set
			{
				commandValue = value;
			}

		}
		public virtual Widget Widget
		{
			get
			{
				return widget;
			}
			set
			{
				widget = value;
			}
			
		}

		private string commandValue = System.String.Empty;
		private string cmd = System.String.Empty;
		public CommandEventArgs(Widget source, string command, string val)
		{
                widget = source;
                cmd = command;
                commandValue = val;
		}
	}
}
