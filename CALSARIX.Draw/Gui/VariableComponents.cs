/*
 * Builds and updates the controls that show one templated variable in a widget, as radio buttons
 * or labels. Text comes from TemplateString and the command from the widget's Command, each with
 * '#' replaced by the variable. The components and commands lists are parallel: index i in both
 * describes the same control, and every add or remove keeps them in step. SetText is the entry
 * point that either rebuilds the controls or retitles them in place, and the parent widget's panel
 * is resized as controls come and go.
 */
namespace CALSARIX.Draw.Gui
{
    using Modules;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;
	using Nodes;
    using Utils;

    [EditorBrowsable(EditorBrowsableState.Never)]
	public class VariableComponents
	{
		/// <summary>
		/// Created lazily by AddComponentControl; null until the first control is added.
		/// </summary>
		private ArrayList components;
		/// <summary>
		/// Holds the command string for the control at the same index in components.
		/// </summary>
		private ArrayList commands;
		private CALSARIX.Draw.Modules.Widget widget;
		
		public virtual ArrayList Components
		{
			get
			{
				return components;
			}
			set
			{
				this.components = value;
			}
		}
		
		public virtual ArrayList Commands
		{
			get
			{
				return commands;
			}
			set
			{
				this.commands = value;
			}
		}
		
		public virtual CALSARIX.Draw.Modules.Widget Widget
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
		
		public virtual string TemplateString
		{
			get
			{
				return templateString;
			}
			set
			{
				templateString = value;
			}
		}
		
		private string templateString = "";
		
		/// <summary>
		/// Returns the first button whose command equals the given one, or the first button of all
		/// when command is null; labels are never returned.
		/// </summary>
		public virtual Object GetComponent(string command)
		{
			if (components != null)
			{
				for (int i = 0, n = components.Count; i < n; i++)
				{
					object component = components[i];
					if (component is ButtonBase)
					{
						string commandstate = (string) commands[i];
						if (command == null || command.Equals(commandstate))
						{
							return component;
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Searches by reference identity and returns the command at the matching index, or null if
		/// the component is not listed.
		/// </summary>
		public virtual string GetCommand(object component)
		{
			if (commands != null)
			{
				for (int i = 0, n = commands.Count; i < n; i++)
				{
					string command = (string) commands[i];
					object compn = components[i];
					if (component == compn)
					{
						return command;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Removes every control this object created from its parent's lists and panel. The loop
		/// runs from the last index down, so RemoveAt does not shift entries not yet visited.
		/// </summary>
		public virtual void RemoveComponentsControls()
		{
            CALSARIX.Draw.Modules.Widget cmpn = CALSARIX.Draw.Modules.Widget.GetParentWidget(this.widget);
			
			// Inside a radio group the parent widget's Component is an ArrayList of row
			// components, which must lose the controls too.
			if (cmpn != null && cmpn.TypeName == XMLControls.RADIOGROUP)
			{
				ArrayList rowComponents = (ArrayList)cmpn.Component;
				Panel rowPanel = cmpn.Panel;
				if (components != null)
				{
					for (int i = components.Count - 1;i >= 0;i--)
					{
						rowComponents.Remove(components[i]);
                        rowPanel.Controls.Remove((ButtonBase)components[i]);
						components.RemoveAt(i);
						commands.RemoveAt(i);
					}
				}
			}
			else if (cmpn != null)
			{
				// Otherwise the nearest ancestor whose component is an ArrayList supplies the list
				// to prune; if there is none, only the panel is changed.
				CALSARIX.Draw.Modules.Widget shelfcomponents = CALSARIX.Draw.Modules.Widget.GetAncestortWidgetOfType(this.widget, typeof(System.Collections.ArrayList));
                ArrayList shelfrowComponents = null;
				
				if (shelfcomponents != null)
				{
					shelfrowComponents = (ArrayList) shelfcomponents.Component;
				}
				
				Panel shelfRowPanel = cmpn.Panel;
				if (components != null)
				{
					for (int i = components.Count - 1; i >= 0; i--)
					{
						if (shelfrowComponents != null)
						{
							shelfrowComponents.Remove(components[i]);
						}
						shelfRowPanel.Controls.Remove((Control) components[i]);
						// The panel shrinks by each removed control's height, and its width is
						// recomputed from the widest control that remains.
						shelfRowPanel.Height -= ((Control) components[i]).Height;
						AdjustPanelWidth(shelfRowPanel);
						components.RemoveAt(i);

                        // The count check allows commands to hold fewer entries than components.
                        if (commands.Count > i)
                        {
						    commands.RemoveAt(i);
                        }
					}
				}
			}
		}
		
		/// <summary>
		/// Creates one control for the variable, according to the widget type; any other type adds
		/// nothing. The parent widget must exist, as its Panel is read first.
		/// </summary>
		public virtual void AddComponentControl(string variable)
		{
            Panel parentPanel = CALSARIX.Draw.Modules.Widget.GetParentWidget(this.widget).Panel;
			
			if (this.widget.TypeName == XMLControls.RADIOBUTTON)
			{
				RadioButton buttonRadio = new RadioButton();
				if (components == null)
				{
					components = new ArrayList(10);
					commands = new ArrayList(10);
				}
				
				components.Add(buttonRadio);
				buttonRadio.Text = ChangeTextImpl(variable);
				commands.Add(ChangeCmdImpl(variable));
				// Runs after the button has its text, since InitRadioButton may attach it to a
				// parent and a radio group.
				InitRadioButton(buttonRadio);
			}
			else if (this.widget.TypeName == XMLControls.LABEL)
			{
				Label label = new Label();
				if (components == null)
				{
					// Label lists are wrapped with ArrayList.Synchronized, unlike the radio button
					// lists.
					components = ArrayList.Synchronized(new ArrayList(10));
					commands = ArrayList.Synchronized(new ArrayList(10));
				}
				
				components.Add(label);
				label.Text = ChangeTextImpl(variable);
				commands.Add(ChangeCmdImpl(variable));
				InitLabel(label);
				
				if (parentPanel != null)
				{
					// The parent panel grows by the label's height and widens to fit it, so a 120
					// wide label in a 100 wide panel sets the width to 120.
					parentPanel.Height += label.Height;
					if (label.Width > parentPanel.Width)
					{
						parentPanel.Width = label.Width;
					}
				}
			}
		}
		
		/// <summary>
		/// Gives every listed button and label the same text and command built from the variable,
		/// then widens the panel when a control is wider than it.
		/// </summary>
		public virtual void ChangeText(string variable)
		{
            Panel panel = CALSARIX.Draw.Modules.Widget.GetParentWidget(this.widget).Panel;
			
			if (components != null)
			{
				for (int i = components.Count - 1; i >= 0; i--)
				{
					object component = components[i];
					if (component is ButtonBase)
					{
						string text = ChangeTextImpl(variable);
						((ButtonBase) component).Text = text;
						commands[i] = ChangeCmdImpl(variable);
					}
					else if (component is Label)
					{
						string text = ChangeTextImpl(variable);
						((Label) component).Text = text;
						commands[i] = ChangeCmdImpl(variable);
					}
					
					if (panel != null && component is Control && panel.Width < ((Control) component).Width)
					{
						panel.Width = ((Control) component).Width;
					}
				}
			}
		}
		
		/// <summary>
		/// With more than one control, all of them are removed and a single new one is built; with
		/// zero or one the existing control is retitled, and with a null list nothing happens.
		/// </summary>
		public virtual void SetText(string variable)
		{
			if (components != null)
			{
				if (components.Count > 1)
				{
					RemoveComponentsControls();
					AddComponentControl(variable);
				}
				else
				{
					ChangeText(variable);
				}
			}
		}
		
		/// <summary>
		/// Sets the width to the widest child, or to 0 when the panel has no controls.
		/// </summary>
		private void AdjustPanelWidth(Panel panel)
		{
			int maxWidth = 0;
			foreach (Control control in panel.Controls)
			{
				if (maxWidth < control.Width)
				{
					maxWidth = control.Width;
				}
			}
			panel.Width = maxWidth;
		}
		
		private void InitRadioButton(RadioButton o)
		{
			InitWidget(this.widget, o);
			
			o.CheckedChanged += new EventHandler(this.widget.ActionPerformed);
			
			// The button starts checked only when the widget value is "selected", compared
			// case-insensitively through ToUpper.
			string state = this.widget.WidgetValue;
			if (state != null && state.ToUpper().Equals("selected".ToUpper()))
			{
				o.Checked = true;
			}
			else
			{
				o.Checked = false;
			}
			
			if (CALSARIX.Draw.Modules.Widget.GetParentWidget(this.widget) != null)
			{
				if (!XMLControls.AddComponentToParent(this.widget, o))
					Console.Out.WriteLine("Error adding RadioButton.");
			}
			
			// Registering with an ancestor RadioGroup lets buttons in different panels uncheck one
			// another.
			CALSARIX.Draw.Modules.Widget radioGroup = CALSARIX.Draw.Modules.Widget.GetAncestortWidgetOfType(this.widget, System.Type.GetType("CALSARIX.Draw.Gui.RadioGroup"));
			if (radioGroup != null)
			{
				RadioGroup group = (RadioGroup) radioGroup.Component;
				if (group != null)
				{
					group.AddRadioButton(o);
				}
			}
		}
		
		public virtual void InitLabel(Label o)
		{
			InitWidget(this.widget, o);
			o.AutoSize = true;
			
            Widget parentWidget = Widget.GetParentWidget(widget);
			if (parentWidget != null)
			{
				if (!XMLControls.AddComponentToParent(this.widget, o))
					Console.Out.WriteLine("Error adding label.");
			}
		}
		
		/// <summary>
		/// If the widget has ordered children, it gets a panel to hold them: comp itself when it is
		/// a Panel, otherwise a new one sized from the width and height attributes. Then each
		/// attribute that is present and non-empty is applied to comp.
		/// </summary>
		private static void  InitWidget(CALSARIX.Draw.Modules.Widget mto, Control comp)
		{
			ArrayList listWidgets = mto.GetChildrenOfType(CALSARIX.Draw.Nodes.Node.XML_CHILD_ORDER);
			
			if (listWidgets != null && listWidgets.Count > 0)
			{
				if (!(comp is Panel))
				{
					//Create a panel if this is not it
					Panel panel = new Panel();
					string attrValue = mto.GetAttributeValue("width");
					if (attrValue != null && attrValue.Length > 0)
					{
						panel.Width = System.Int32.Parse(attrValue);
					}
					attrValue = mto.GetAttributeValue("height");
					if (attrValue != null && attrValue.Length > 0)
					{
						panel.Height = System.Int32.Parse(attrValue);
					}
					attrValue = mto.GetAttributeValue("layout");
					bool layStyle = false;
					// BoxLayout gets true only for a layout of "horizontal", in any letter case;
					// any other value gives false.
					if (attrValue != null && attrValue.ToUpper().Equals("horizontal".ToUpper()))
					{
						layStyle = true;
					}
					else
					{
						layStyle = false;
					}
					new BoxLayout(panel, 0, layStyle);
					mto.Panel = panel;
				}
				else
				{
					mto.Panel = (Panel) comp;
				}
			}
			
			string szWidth = mto.GetAttributeValue("width");
			if (szWidth != null && szWidth.Length > 0)
			{
				comp.Width = Int32.Parse(szWidth);
			}
			
			string szHeight = mto.GetAttributeValue("height");
			if (szHeight != null && szHeight.Length > 0)
			{
				comp.Height = Int32.Parse(szHeight);
			}
			
			string szEnabled = mto.GetAttributeValue("enabled");
			if (szEnabled != null && szEnabled.Length > 0)
			{
				comp.Enabled = DrawUtil.StringToBoolean(szEnabled);
			}
			
			string szVisible = mto.GetAttributeValue("visible");
			if (szVisible != null && szVisible.Length > 0)
			{
				comp.Visible = DrawUtil.StringToBoolean(szVisible);
			}
			
			string szBgColor = mto.GetAttributeValue("bgcolor");
			if (szBgColor != null && szBgColor.Length > 0)
			{
				comp.BackColor = DrawUtil.StringToColor(szBgColor);
			}
			
			string szFgColor = mto.GetAttributeValue("fgcolor");
			if (szFgColor != null && szFgColor.Length > 0)
			{
				comp.ForeColor = DrawUtil.StringToColor(szFgColor);
			}
		}

		/// <summary>
		/// Replaces the first '#' in TemplateString with the variable: "Value: #" with "5" gives
		/// "Value: 5".
		/// </summary>
		private string ChangeTextImpl(string variable)
		{
			return this.templateString.Substring(0, this.templateString.IndexOf("#")) + variable + this.templateString.Substring(this.templateString.IndexOf("#") + 1, this.templateString.Length - (this.templateString.IndexOf("#") + 1));
		}
		
		private string ChangeCmdImpl(string variable)
		{
			string templ = this.widget.Command;
			int index = templ.IndexOf("#");
			// Without a '#' the index falls back to 0, so the variable replaces the first
			// character of the command: "abc" with "X" gives "Xbc".
			if (index < 0) {index = 0;}
			return templ.Substring(0, index) + variable + templ.Substring(index + 1, templ.Length - (index + 1));
		}
	}
}
