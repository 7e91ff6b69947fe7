/*
 * Base tool for bond annotation menus: UpdateBonds chooses the bonds to act on, and
 * AddMenuItemsToPopup shows the offered items only when that set is non-empty and the target is
 * not a reagent fragment.
 */
using System;
using System.ComponentModel;
using System.Collections;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Editor;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class BondAnnotationBaseTool : EditorTool
	{
		[CleanupHint(CleanupHint.Hint.SetNull)] protected ArrayList bonds;

		public BondAnnotationBaseTool(GenericEditorModule editor, Widget w) : base(editor, w)
		{}

		/// <summary>
		/// Uses the selected bonds. It falls back to every bond in the molecule only when nothing
		/// at all is selected, no child object is set and the molecule has bonds. A selection of
		/// only non-bond objects leaves bonds as the hash returns it.
		/// </summary>
		public void UpdateBonds()
		{
			Molecule mol = this.Editor.Molecule;

			this.bonds = (ArrayList)this.Editor.GetSelectedObjectsHash()[Bond.OTYPE];

			if (this.Editor.GetSelectedObjectsHash().Count <= 0 &&
				this.childObject == null && mol.BondCount > 0)
			{
				this.bonds = mol.Bonds;
			}
		}

        public override void AddMenuItemsToPopup(ArrayList currentMenuItems, System.EventArgs ev, CALSARIX.Draw.Rendering.CanvasObject canvasObject, CALSARIX.Draw.Rendering.Canvas canvas)
		{
            this.UpdateBonds();

            // Don't allow reaction annotations on reagent fragments
            bool isReag = CheckForReagentFragment();

            if (bonds != null && bonds.Count > 0 && currentMenuItems != null && !isReag)
            {
                this.ClearActiveMenuItems();
                for (int i = 0; i < currentMenuItems.Count; ++i)
                {
                    Component menuItem = (Component)currentMenuItems[i];
                    this.AddToActiveMenuItems(menuItem, Bond.OTYPE);
                }

                // A mouse event places the menu at the pointer; any other event places it at 0,0.
                if (ev is System.Windows.Forms.MouseEventArgs)
                    this.DisplayMenuItems(((System.Windows.Forms.MouseEventArgs)ev).X, ((System.Windows.Forms.MouseEventArgs)ev).Y, false);
                else
                    this.DisplayMenuItems(0, 0, false);
            }
        }

		internal static NodeProperty[] toolObjectTypes = 
			new NodeProperty[] {Bond.OTYPE};
		
		public override NodeProperty[] HandledObjectTypes 
		{
			get {return toolObjectTypes;}
		}

	}
}
