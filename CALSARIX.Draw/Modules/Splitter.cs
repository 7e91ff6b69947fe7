/*
 * A panel module that splits its area between two child modules described in a configuration node.
 * InitModule reads the orientation and the starting percentage, creates each child by reflection
 * from its "class" and "assembly" attributes, registers it with the integrator and initializes it
 * with this panel as parent, then docks the first child, a splitter bar and the second child.
 * Percent is shared state: the Layout handler uses it to size the first child, and a drag of the
 * bar recomputes it. HideModule and ShowModule toggle child visibility, and the layout pass then
 * resizes the first child to fit.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules
{
	/// <summary>
	/// Summary description for Splitter.
	/// </summary>
	[ToolboxItem(false),EditorBrowsable(EditorBrowsableState.Never)]
	public class Splitter : Panel, IModule
	{
		IIntegrator integrator;
		IModule parentModule;
		/// <summary>
		/// First child, docked against the left or top edge next to the bar; module2 fills the
		/// rest.
		/// </summary>
		IModule module1; 
		IModule module2;
		/// <summary>
		/// Integer share of the panel's width (horizontal) or height (vertical) given to module1,
		/// for example 30 for 30%.
		/// </summary>
		int Percent; //Percentage of Width or Height
		System.Windows.Forms.Splitter splitter;
		Orientation SplitterOrientation;
		
		// CONSTRUCTOR
		public Splitter()
		{
            // Hooked here so that every layout pass, including those set off by visibility
            // changes, resizes module1 from Percent.
            this.Layout += new LayoutEventHandler(Splitter_Layout);
		}
		
		#region IModule Implementation

		public Object Data
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
		public void InitModule(IIntegrator integrator, IModule parent, Node moduleRoot)
		{

			SuspendLayout();
			this.integrator = integrator;
			parentModule = parent;
			Widget widget = moduleRoot as Widget;
			// Used only to pick the "module" children out of the widget node.
			NodeProperty module = NodeProperty.Create("module");
			SplitterOrientation =
				(
				widget.GetAttributeValue("orientation").Equals("horizontal")
				? Orientation.Horizontal
				: Orientation.Vertical				
				);

			// Parse throws if the "percentage" attribute is missing, since the widget then returns
			// an empty string, or if it is not numeric.
			Percent = Int32.Parse(widget.GetAttributeValue("percentage"));
			splitter = new System.Windows.Forms.Splitter();
			splitter.Width = 4;
			splitter.BackColor = SystemColors.ControlDark;
			// Taken from the panel's size at this point; for example a width of 800 at 30% gives
			// 240.
			splitter.SplitPosition = 
				(SplitterOrientation == Orientation.Horizontal)?
				this.Width* Percent/100
				: this.Height* Percent/100;
			splitter.SplitterMoved += new SplitterEventHandler(splitter_SplitterMoved);
			this.Dock = DockStyle.Fill;

			ArrayList modules = widget.GetChildrenOfType(module);
			// Children are built only when there are exactly two module nodes; with any other
			// count the panel stays empty and both module fields stay null.
			if( modules.Count == 2)
			{
				Widget h_node = modules[0] as Widget;
				string class_str = h_node.GetAttributeValue("class");
				Type cls = null;
				string assembly_str = h_node.GetAttributeValue("assembly");
				if( assembly_str != null && assembly_str.Length > 0)
				{
                    cls = Type.GetType(class_str + ", " + assembly_str);
				}
				else
				{
                    cls = Type.GetType(class_str);
				}
                // If the class cannot be resolved, Type.GetType gives null and CreateInstance
                // throws.
                module1 = Activator.CreateInstance(cls) as IModule;
                Control module_obj1 = module1 as Control;
				// Each child is registered with the integrator before its own InitModule runs.
				integrator.AddModule(module1);
                SplashScreen.SplashScreen.SetReferencePoint();
                module1.InitModule(integrator, this, h_node);
                SplashScreen.SplashScreen.SetReferencePoint();

                    // Horizontal puts the children side by side, so the bar docks left; vertical
                    // stacks them, so it docks top. module1 shares that dock so it sits before the
                    // bar.
                    splitter.Dock = SplitterOrientation == Orientation.Horizontal ? DockStyle.Left : DockStyle.Top;
                    module_obj1.Dock = splitter.Dock;
    

				h_node = modules[1] as Widget;
				class_str = h_node.GetAttributeValue("class");
				assembly_str = h_node.GetAttributeValue("assembly");
				if( assembly_str != null && assembly_str.Length > 0)
				{
					cls = Type.GetType(class_str+", "+ assembly_str);
				}
				else
				{
					cls = Type.GetType(class_str);
				}
				module2 = Activator.CreateInstance(cls) as IModule;
				
                Control module_obj2 = module2 as Control;
				integrator.AddModule(module2);
				module2.InitModule(integrator, this, h_node);
                SplashScreen.SplashScreen.SetReferencePoint();
                // module2 is added first in the AddRange below, which makes it the last to be
                // docked: module1 and then the bar take the edge, and module2 fills what is left.
                module_obj2.Dock = DockStyle.Fill;
				

				//And now creating the overall layout ...
				Controls.AddRange(
					new Control[]{
						 module_obj2
						 , splitter
						 , module_obj1
					});
			}
			ResumeLayout();
		}
		
		public void InitModule2()
		{
			//Not to do in this implementation, sub-classing to cross-over
			//the safe boundary
		}
		
		public IIntegrator Integrator 
		{
			get
			{
				return integrator;
			}
		}

		public IModule ParentModule 
		{
			get
			{
				return parentModule;
			}
		}
		/// <summary>
		/// Matched by reference; any object that is neither child is ignored.
		/// </summary>
		public void HideModule(object module)
		{
			if(module == module1)
			{
				(module1 as Control).Visible = false;
			}
			else if(module == module2)
			{
				(module2 as Control).Visible = false;
			}
		}
		/// <summary>
		/// module1 is made visible only while module2 is hidden; module2 is set visible if it is
		/// hidden and left alone if it is already showing.
		/// </summary>
		public void ShowModule(object module)
		{
			//make sure other module is invisble
			if(module == module1)
			{
				if((module2 as Control).Visible == false)
				{
					(module1 as Control).Visible = true;
				}
				else
				{
					return;
				}
			}
			else if(module == module2)
			{
				if((module2 as Control).Visible == false)
				{
					(module2 as Control).Visible = true;
				}
				else
				{
					return;
				}
			}

		}

		/// <summary>
		/// Nothing happens until both children exist. If module1 is the only visible child it takes
		/// the whole panel. If both are visible, module1 gets Percent of the width or height, for
		/// example a height of 600 at 25% gives 150. If module1 is hidden it is not touched.
		/// </summary>
		private void Splitter_Layout(object sender, LayoutEventArgs e)
		{
			if(null != module1 && null != module2)
			{
				if("Visible" == e.AffectedProperty)
				{
					if((module1 as Control).Visible && (!(module2 as Control).Visible))
					{
						// Only this control
						(module1 as Control).Size = this.Size;
					}
					else if((module1 as Control).Visible && (module2 as Control).Visible)
					{
						if(SplitterOrientation == Orientation.Horizontal)
						{
							(module1 as Control).Width = this.Width*Percent/100;
						}
						else if((int)SplitterOrientation == (int)Orientation.Vertical)
						{
							(module1 as Control).Height = this.Height*Percent/100;
						}
						
					}
				}
				else 
				{
					if((module1 as Control).Visible && (!(module2 as Control).Visible))
					{
						// Only this control
						(module1 as Control).Size = this.Size;
					}
					else if((module1 as Control).Visible && (module2 as Control).Visible)
					{
						if(SplitterOrientation == Orientation.Horizontal)
						{
							(module1 as Control).Width = this.Width*Percent/100;
						}
						else if((int)SplitterOrientation == (int)Orientation.Vertical)
						{
							(module1 as Control).Height = this.Height*Percent/100;
						}
						
					}
				}
			}
		}
		public bool OKToDoClosing()
		{
			return true;
		}
		public bool SaveConfiguration()
		{
			return true;
		}
		#endregion
		//Workarounds
		private void splitter_SplitterMoved(object sender, SplitterEventArgs e)
		{
			// Percent is rebuilt only when the bar sits beyond its minimum size; for example a
			// position of 300 in a width of 800 gives 100*300/800 = 37 after integer division, so
			// module1 then becomes 296 wide.
			if(splitter.SplitPosition > splitter.MinSize)
			{
				Percent = 100*splitter.SplitPosition/(SplitterOrientation == Orientation.Horizontal?this.Width:this.Height);
				if(SplitterOrientation == Orientation.Horizontal)
				{
					(module1 as Control).Width = this.Width*Percent/100;
				}
				else if((int)SplitterOrientation == (int)Orientation.Vertical)
				{
					(module1 as Control).Height = this.Height*Percent/100;
				}
			}

		}
	}
}
