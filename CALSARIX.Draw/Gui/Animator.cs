using System;
using System.Windows.Forms;
using System.ComponentModel;


namespace CALSARIX.Draw.Gui  {
	/// <summary>
	/// EditorBrowsable Never hides this type from editor completion lists, but it stays public and
	/// usable.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum Alignment {
		Left, Right, Center, Leading, Trailing
	}

}
namespace CALSARIX.Draw.Gui {
	/// <summary>Flags used with the Windows API (User32.dll) AnimateWindow function.</summary>
	[Flags()]
	public enum AnimateWindowFlags {
		/// <summary>No flag.</summary>
		None = 0x00000000,
		/// <summary>Activates the window. Do not use with the AnimateWindowFlags.Hide flag.</summary>
		Show = 0x00020000,
		/// <summary>Hides the window. If not used the window is shown.</summary>
		Hide = 0x00010000,
		/// <summary>Makes the window appear to collapse inward if AnimateWindowFlags.Hide is used or expand outward if it is not used.</summary>
		Center = 0x00000010,
		/// <summary>Uses slide animation. Can only be combined with direction flags.</summary>
		Slide = 0x00040000,
		/// <summary>Animates the window from left to right. Can be used with AnimateWindowFlags.Slide.</summary>
		HorizontalPositive = 0x00000001,
		/// <summary>Animates the window from right to left. Can be used with AnimateWindowFlags.Slide.</summary>
		HorizontalNegative = 0x00000002,
		/// <summary>Animates the window from top to bottom. Can be used with AnimateWindowFlags.Slide.</summary>
		VerticalPositive = 0x00000004,
		/// <summary>Animates the window from bottom to top. Can be used with AnimateWindowFlags.Slide.</summary>
		VerticalNegative = 0x00000008
	}

}
namespace CALSARIX.Draw.Interfaces {
	/// <summary>
	/// The signature matches ICommandHandler.CommandPerformed, so that method can be attached to
	/// this delegate.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public delegate void CommandEventHandler(Modules.CommandEventArgs ce);

	/// <summary>
	/// Plug-in action for classic MenuItem menus. IAction2 has the same members for
	/// ToolStripMenuItem menus.
	/// </summary>
	public interface IAction
	{
		void Init(IEditor editor);
		void ActionPerformed(object sender, EventArgs e);
		void ItemShown(System.Windows.Forms.MenuItem menuItem);
	}


	/// <summary>
	/// Same contract as IAction, but ItemShown receives a ToolStripMenuItem instead of a MenuItem.
	/// </summary>
	public interface IAction2
	{
		void Init(IEditor editor);
		void ActionPerformed(object sender, EventArgs e);
		void ItemShown(System.Windows.Forms.ToolStripMenuItem menuItem);
	}

}
namespace CALSARIX.Draw.Interfaces {
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IApp {
		string ApplicationName {get;}
	}
}
namespace CALSARIX.Draw.Interfaces {
	/// <summary>
	/// Controls are registered, looked up and removed by their command string.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IControlHolder {
		void AddControl(System.ComponentModel.Component control,
			string command);
		System.ComponentModel.Component GetControl(string command);
		void RemoveControl(string command);
	}
}
namespace CALSARIX.Draw.Interfaces
{
	public interface IChemObject
	{
		string MolfileString{get;}

		int MolfileIndex{get;}

		string GetMolfileStringWithCollection(string collectionName);
	}
}
namespace CALSARIX.Draw.Interfaces {
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IDynamicMenu
	{
		void Popup(object sender, EventArgs e);
	}
	}
namespace CALSARIX.Draw.Interfaces
{
	/// <summary>
	/// Receives commands whose arguments are Modules.CommandEventArgs, the same type that
	/// CommandEventHandler carries.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface ICommandHandler {
		void CommandPerformed(Modules.CommandEventArgs ce);
	
	}
}
namespace CALSARIX.Draw.Gui
{
	/// <summary>
	/// EditorBrowsable Never hides this interface from completion lists. Implementers handle enter,
	/// leave and drop of a drag operation.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IDropTarget
	{
		void DoDrop(DragEventArgs drgevent);
		void Enter(DragEventArgs drgevent);
		void Leave();
		bool Changed();
		
		
	}
}
