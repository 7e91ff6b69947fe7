/*
 * A Windows Forms button that joins the module framework: InitModule keeps the integrator and
 * parent module and takes its caption from the node's "text" attribute, and the other members give
 * fixed answers with no state of their own.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules
{
	/// <summary>
	/// Summary description for ButtonModule.
	/// </summary>
	[ToolboxItem(false),EditorBrowsable(EditorBrowsableState.Never)]
	public class ButtonModule : System.Windows.Forms.Button, IModule
	{
		IIntegrator integrator;
		IModule parentModule;
		public ButtonModule()
		{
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
			this.integrator = integrator;
			parentModule = parent;
			// moduleRoot has to be a Widget, because the as cast gives null otherwise and reading
			// the attribute then throws.
			Widget buttonModuleNode = moduleRoot as Widget;
			Text = buttonModuleNode.GetAttributeValue("text");				
		}


		public void InitModule2()
		{
			//sub-class to implement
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
		/// Closing is always allowed and saving always reports success, since the button holds
		/// nothing to save.
		/// </summary>
		public bool OKToDoClosing()
		{
			return true;
		}
		public bool SaveConfiguration()
		{
			return true;
		}

		#endregion

	}
}
