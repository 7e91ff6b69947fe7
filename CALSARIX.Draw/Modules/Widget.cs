using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules
{
	/// <summary>
	/// Summary description for Widget.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class Widget : Node, ICommandHandler 
	{
		protected object component;
		protected Panel panel;
		internal XmlNode node;
		internal bool consumeCommand = false;

		public const string CMD   		= "command";
		public const string VALUE         = "value";
		public const string UPDATE   	    = "update";
		
		public BoxLayout LayoutManager;

		public virtual object Component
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
		/// Read lazily from the "value" attribute while empty. Assigning an empty string makes the
		/// next read return the attribute again.
		/// </summary>
		public virtual string WidgetValue
		{
			get
			{
				if (value_widget.Length<=0)
				{
					value_widget = this.GetAttributeValue(VALUE);
				}
				return value_widget;
			}
			set
			{
				value_widget = value;
			}			
			
		}
		public virtual Panel Panel
		{
			get
			{
				return panel;
			}
			set
			{
				panel = value;
			}
		}
		public virtual XmlNode Node
		{
			get
			{
				return node;
			}
			set
			{
				node = value;
			}
		}
		/// <summary>
		/// Same lazy rule as WidgetValue, using the "command" attribute.
		/// </summary>
		public virtual string Command
		{
			get
			{
				if (command.Length<=0)
				{
					command = this.GetAttributeValue(CMD);
				}
				return command;
			}
			set
			{
				command = value;
			}
		}
		private string value_widget=String.Empty;
		private string command=String.Empty;
				
		public Widget(NodeProperty objProp):base(objProp)
		{
			
		}
		/// <summary>
		/// Returns String.Empty, never null, when there is no XmlNode or no such attribute.
		/// </summary>
		public string GetAttributeValue(string name)
		{
			string val = String.Empty; //default
			if(null != node && null != node.Attributes)
			{
				XmlNode attrib = node.Attributes[name];
				if(null != attrib)
				{
					val = attrib.Value;
				}
			}
			return val;	
		}
		//Command event consumer
		public virtual void CommandPerformed(CommandEventArgs ce)
		{
			//since this Widget doesn't have a component, let the
			//parent handle it
			if(component is ICommandHandler)
			{
				((ICommandHandler)component).CommandPerformed(ce);
			}
			else
			{
				// A component that handles commands ends the routing here. Otherwise the command
				// climbs to the nearest parent widget until one has a handling component or there
				// is no parent.
				Widget parent = GetParentWidget(this);
				if(null != parent)
				{
					parent.CommandPerformed(ce);
				}

			}
		}

		/// <summary>
		/// Subscribers receive the same args instance that was routed through the parents.
		/// </summary>
		public event CommandEventHandler CommandEventArgs;

		//Common/Standard event dispatcher
		public virtual void FireCommandListeners(CommandEventArgs ce)
		{
			// The event is null when nobody has subscribed.
			if(null != CommandEventArgs)
			{
				CommandEventArgs(ce); 
			}
		}

		//Common/Standard event producer
		public virtual void ActionPerformed(Object sender, EventArgs ae)
		{
			CommandEventArgs cea;
			
			//Determine what to do with the podule action. This may require
			//casting the sender as the actual component (with it's own form
			//of listenable event.
						
			if(component is VariableComponents)
			{
				// dynamically set the cmd
				string dynamic_command = (component as VariableComponents).GetCommand(sender);
				// The command is chosen per sender, while the value still comes from this widget's
				// attribute.
				cea = new CommandEventArgs(this, dynamic_command, this.GetAttributeValue(VALUE));
			}
			else
			{			
				cea = new CommandEventArgs(this, this.GetAttributeValue(CMD), this.GetAttributeValue(VALUE));
			}
			
			// The parent chain runs first, then local listeners. Both see the same args object.
			CommandPerformed(cea);

			//store expects command events to be looser in format,
			//
			FireCommandListeners(cea);

		}
		
		/// <summary>
		/// Updateable interface
		/// </summary>
		/// <returns>result</returns>
		public virtual bool IsUpdateable()
		{
			// True only when "update" is non-empty and DrawUtil.StringToBoolean accepts it.
			string update = this.GetAttributeValue(UPDATE);
			if(null != update && update.Length>0)
			{
				if(DrawUtil.StringToBoolean(update))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			return false;			
		}

		/// Updateable Interface implementation - does general
		/// widget management - but not normally called.
		/// Default type
		public virtual void Update()
		{
			//Common features.
			if("selected".ToUpper().Equals(this.GetAttributeValue(VALUE).ToUpper()))
			{
				// The "selected" match ignores case. Only Button components can be selected;
				// anything else is just logged.
				if(component is System.Windows.Forms.Button)
				{
					(component as System.Windows.Forms.Button).Select();
				}
				else
				{
					Console.Out.WriteLine("Can't select this component");
				}
			}
		}
		/// <summary>
		/// Checks parent types in ParentsTypes order and returns the first non-null parent found.
		/// Returns null for a root. Every parent of those types must be a Widget, or the cast
		/// throws.
		/// </summary>
		public static Widget GetParentWidget(Widget childWidget)
		{
			ArrayList parents = childWidget.ParentsTypes;
			if(null != parents)
			{
				for(int i=0, ic=parents.Count; i<ic; i++)
				{
					NodeProperty  nodeInfo = (NodeProperty)parents[i];

					ArrayList widgets = childWidget.GetParentsOfType(nodeInfo);
					if(null != widgets)
					{
						for(int j=0, jc = widgets.Count; j<jc; j++)
						{
							Widget parent = (Widget)widgets[j];
							if (null != parent)
							{
								return parent;
							}
						}
					}
				}

			}
			return null;
		}

		/// <summary>
		/// Needs an exact type match, so subclasses do not count. The walk stops at the first
		/// ancestor without a Component, even if higher ancestors would match.
		/// </summary>
		public static Widget GetAncestortWidgetOfType(Widget childWidget, Type className)
		{
			Widget parent = GetParentWidget(childWidget);
			while( null != parent && null != parent.Component )
			{
				if(parent.Component.GetType() == className)
				{
					return parent;
				}
				parent = GetParentWidget(parent); //recurse
			}
			return null; //didn't find it
		}
		/// <summary>
		/// Makes the toolbar buttons act as a radio group: pushing one unpushes all the others.
		/// </summary>
		public void toolBar_ButtonClick(Object sender, ToolBarButtonClickEventArgs e)
		{
			
			// Performs similar functionality as ToolBarButtonClickEventHandler.
			ToolBarButton item = e.Button;
			foreach(ToolBarButton toolBarButton in item.Parent.Buttons)
			{
				if((toolBarButton != item) && toolBarButton.Pushed )
				{	
					toolBarButton.Pushed = false;
				}
			}
		}
		/// <summary>
		/// Ancestors are suspended before relayout and resumed after, so they redraw once.
		/// </summary>
		public void Component_Layout_Changed(Object sender, ControlEventArgs e)
		{
			this.SuspendLayout();
			this.LayoutChanged();
			this.ResumeLayout();
		}
		public void LayoutChanged()
		{
			//The components layout has been changed, so redo the current
			//layout.
			if(null != LayoutManager)
			{
				LayoutManager.UpdateLayout(this, null);
			}

			//Stop at the form
			if(component is Form)
			{
				return;
			}
			Widget parent = Widget.GetParentWidget(this);
			if(null != parent)
			{
				//safety - toolbars have parents but no addChild panels etc..
				parent.LayoutChanged();
			}
		}
		/// <summary>
		/// Suspends this control only when a LayoutManager is set, then every ancestor up to the
		/// Form. ResumeLayout walks the same path so the calls balance.
		/// </summary>
		private void SuspendLayout()
		{
			if(null != LayoutManager && component is Control)
			{
				(component as Control).SuspendLayout();
			}			
			if(component is Form)
			{
				return;
			}
			Widget parent = Widget.GetParentWidget(this);
			if(null != parent)
			{
				//safety - toolbars have parents but no addChild panels etc..
				parent.SuspendLayout();
			}
		}
		private void ResumeLayout()
		{
			if(null != LayoutManager && component is Control)
			{
				(component as Control).ResumeLayout();
			}
			if(component is Form)
			{
				return;
			}
			Widget parent = Widget.GetParentWidget(this);
			if(null != parent)
			{
				//safety - toolbars have parents but no addChild panels etc..
				parent.ResumeLayout();
			}
		}

	}
}
