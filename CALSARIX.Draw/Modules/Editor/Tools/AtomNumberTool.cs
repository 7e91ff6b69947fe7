/*
 * Popup-menu tool for a selection of exactly one atom: it shows the supplied menu items and, on
 * click, asks for a number in a dialog and stores it on that atom. The menu step runs UpdateAtoms
 * and skips reagent fragments and MultiEndAtom atoms; the click step uses the atoms list as it
 * stands. A parsed number is written inside one undo block and turns on number display for both
 * the atom and the renderer canvas.
 */
using System;
using System.Collections;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Editor;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Tool that lets the user set the number of
	/// a single selected atom from its popup menu.
	/// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public class AtomNumberTool : AtomAnnotationTool
    {
        public AtomNumberTool( GenericEditorModule editor, Widget w )
            : base( editor, w )
        {
        }

        #region popupmenu callback
        /// <summary>
        /// Copies every supplied item into the active menu, tagged Atom.OTYPE, and shows it at the
        /// mouse point when the event carries one.
        /// </summary>
        public override void AddMenuItemsToPopup( ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas )
        {
            //Only add something if only one atom is selected. Otherwise do nothing!:)
            UpdateAtoms();
            bool hasReagentFragment = CheckForReagentFragment();
            // Count == 1 rules out multi-atom selections; a single MultiEndAtom in the list then
            // suppresses the menu as well.
            if( atoms != null && atoms.Count == 1 && !hasReagentFragment )
            {
                bool noLassoAtom = true;
                foreach( Atom atom in atoms )
                {
                    if( atom.MultiEndAtom )
                        noLassoAtom = false;
                }
                if( noLassoAtom )
                {
                    if( currentMenuItems != null )
                    {
                        ClearActiveMenuItems();
                        for( int i = 0; i < currentMenuItems.Count; i++ )
                        {
                            System.ComponentModel.Component comp = (System.ComponentModel.Component)currentMenuItems[i];
                            AddToActiveMenuItems( comp, Atom.OTYPE );
                        }
                    }
                    if( ev is System.Windows.Forms.MouseEventArgs )
                    {
                        DisplayMenuItems( ( (System.Windows.Forms.MouseEventArgs)ev ).X, ( (System.Windows.Forms.MouseEventArgs)ev ).Y, false );
                    }
                    else
                    {
                        //Origin is already set!
                        DisplayMenuItems( 0, 0, false );
                    }
                }
            }
        }
        #endregion
        

        public override void menuItem_click( System.Object sender, System.EventArgs e )
        {
            // Greater than 0 and at most 1 means exactly one atom.
            if( atoms != null && atoms.Count > 0 && atoms.Count <= 1 )
            {
                AtomNumberDialog dialog = new AtomNumberDialog( ( this.Editor.Integrator ) as System.Windows.Forms.Form, "Atom Number" );
                if( atoms.Count == 1 )
                {
                    Atom atom = atoms[0] as Atom;
                    // Only a positive Number is copied into the field; 0 or below leaves
                    // NumberText as the dialog sets it.
                    if( atom.Number > 0 )
                    {
                    dialog.NumberText = atom.Number.ToString();
                    }
                }
                else
                {
                    dialog.NumberText = string.Empty;
                }
                // Any integer that TryParse accepts, negatives included, is stored.
                int number;
                // Text that is not a number, such as an emptied field, sets nothing.
                if( dialog.ShowDialog( this.Editor.Integrator as DrawApp ) == System.Windows.Forms.DialogResult.OK && int.TryParse( dialog.NumberText, out number ) )
                {
                    if( this.Editor != null )
                        this.Editor.BeginUndoBlock( "set atom number" );
                    Atom atom = (Atom)atoms[0];

                    atom.Number = number;
                    // The atom flag and the canvas flag are both set, so the new number is
                    // actually drawn.
                    atom.DisplayNumber = true;
                    //Disaplay atom numbers on given molecule
                    this.Editor.DrawingPanel.RendererCanvas.DisplayAtomNumber = true;

                    this.Editor.EndUndoBlock();
                }
                // A new dialog is created on every click and disposed here; the renderer refreshes
                // even after Cancel.
                dialog.Close();
                dialog.Dispose();

                this.Editor.Renderer.Refresh();
            }
        }
    }
}
