/*
 * Builds a context menu for one kind of object. ObjectType stores "atom", "bond" or "fragment".
 * AddMenuItemsToPopup then clears the active menu items, registers each given component under the
 * matching Atom, Bond or Fragment type, and shows the menu at the stored event position or at 0,0.
 * ObjectType must therefore be set before the popup is built; with the initial empty value, no
 * items are registered but the menu is still displayed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;
using Point = System.Drawing.Point;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;
namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// The Separator tool shows the popup menu items that
    /// apply to the chosen object type (atom, bond or fragment).
    ///
    /// Extends EditorTool
    /// </summary>
    /// 
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SeparatorTool: EditorTool
    {
        /// <summary>
        /// Empty array shared by all instances, so this tool claims no object types.
        /// </summary>
        internal static NodeProperty[] toolObjectTypes = {};
        public const string ATOM="atom";
        public const string BOND="bond";
        public const string FRAGMENT="fragment";
        
        /// <summary>
        /// An empty or unrecognised value matches none of the three constants, so no component is
        /// registered.
        /// </summary>
        string objType=string.Empty;
        public SeparatorTool(GenericEditorModule editor, Widget w): base(editor, w) 
        {
           
        }
        /// <summary>
        /// Write-only. The value is later compared case-sensitively with the constants, and a null
        /// value makes that comparison throw.
        /// </summary>
        public virtual string ObjectType
        {
            set
            {
                objType = value;
            }
        }
	public override CALSARIX.Draw.Nodes.NodeProperty[] HandledObjectTypes
	{
	    get 
	    {
		return toolObjectTypes;
	    }
	}

       


         public override void AddMenuItemsToPopup(ArrayList currentMenuItems, System.EventArgs ev, CanvasObject canvasObject, Canvas canvas)
        {
            if (currentMenuItems != null)
            {

                // Clearing first means only this call's components are registered. When
                // currentMenuItems is null, clearing is skipped and the earlier active items are
                // shown again.
                this.ClearActiveMenuItems();
				
                for (int i = 0; i < currentMenuItems.Count; ++i)
                {                   
                                       
                    // Every element must be a Component, or this cast throws InvalidCastException.
                    System.ComponentModel.Component component = (System.ComponentModel.Component)currentMenuItems[i];

                    if (this.objType.Equals(SeparatorTool.ATOM))
                    {
                        this.AddToActiveMenuItems(component, Atom.OTYPE);
                    }
                    else if (this.objType.Equals(SeparatorTool.BOND))
                    {
                        this.AddToActiveMenuItems(component, Bond.OTYPE);
                    }
                    else if (this.objType.Equals(SeparatorTool.FRAGMENT))
                    {
                        this.AddToActiveMenuItems(component, Fragment.OTYPE);
                    }
                    
                    
                }
            }

            // event_Renamed is inherited state. Without it, the menu is placed at 0,0.
            if (this.event_Renamed != null)
            {
                DisplayMenuItems(event_Renamed.X,event_Renamed.Y,false);
            }
            else
            {
                DisplayMenuItems(0,0,false);
            }
        }
    }
}
