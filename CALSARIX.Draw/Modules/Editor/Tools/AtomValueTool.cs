/*
 * Popup-menu tool that gives one or more selected atoms a text value: it shows the supplied menu
 * items, then on click opens a dialog and writes the entered text to every atom in the list. The
 * menu step runs UpdateAtoms and skips selections with a reagent fragment or any MultiEndAtom
 * atom. The click step uses the atoms list as it stands, and one dialog instance is kept and
 * reused across clicks.
 */
using System;
using System.Collections;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Modules.Editor.Dialogs;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Tool that lets the user set a text value on
	/// the selected atoms from their popup menu.
	/// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public class AtomValueTool : AtomAnnotationTool
	{
        /// <summary>
        /// Created on the first click and kept afterwards; ValueText is reset before each showing,
        /// so earlier text does not carry over.
        /// </summary>
        private AtomValueDialog dialog;

        public AtomValueTool( GenericEditorModule editor, Widget w )
            : base( editor, w )
		{
		}

        #region popupmenu callback
        public override void AddMenuItemsToPopup( ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas )
        {
            UpdateAtoms();
            bool hasReagentFragment = CheckForReagentFragment();
            // Count > 0 allows several atoms at once, unlike the single-atom number tool.
            if( atoms != null && atoms.Count > 0 && !hasReagentFragment )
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
            if( atoms != null && atoms.Count > 0 )
            {
                if( dialog == null )
                    dialog = new AtomValueDialog( this.Editor.Integrator as System.Windows.Forms.Form, "Atom value" );

                if( atoms.Count == 1 )
                {
                    Atom atom = atoms[0] as Atom;
                    dialog.ValueText = atom.Value;
                }
                else
                {
                    // With several atoms the field starts empty, and OK writes the same text,
                    // possibly empty, to all of them, replacing any differing values.
                    dialog.ValueText = string.Empty;
                }
                if( dialog.ShowDialog( this.Editor.Integrator as DrawApp ) == System.Windows.Forms.DialogResult.OK )
                {
                    // All assignments share one undo block, so a single undo restores every atom.
                    if( this.Editor != null )
                        this.Editor.BeginUndoBlock( "set atom value" );
                    foreach( Atom atom in atoms )
                    {
                        atom.Value = dialog.ValueText;
                    }
                    this.Editor.EndUndoBlock();
                }
                // Refresh runs whether the dialog ended with OK or not.
                this.Editor.Renderer.Refresh();
            }
        }
	}
}
