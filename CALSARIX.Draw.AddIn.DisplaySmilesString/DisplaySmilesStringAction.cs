/*
 * Converts the editor's selection, or the whole structure when nothing is selected, to a SMILES
 * string, adds that string as text to the structure and copies it to the clipboard. Init must run
 * first, because it stores the editor that the other members read.
 */
using System;
using System.Windows.Forms;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.StructureConversion;

namespace CALSARIX.Draw.AddIn.DisplaySmilesString
{
	public class DisplaySmilesStringAction : IAction
	{
		public IEditor editor;

		#region IAction Members

		public virtual void Init(IEditor editor)
		{
			this.editor = editor;
		}

		public virtual void ItemShown(MenuItem menuItem)
		{
			// The menu item is disabled only when the molfile is exactly the empty string.
			menuItem.Enabled = (editor.MolfileString != "");
		}

		public virtual void ActionPerformed(object sender, EventArgs e)
		{
			string molfileString = editor.SelectionAsMolfileString;
			if ((molfileString == null) || (molfileString.Equals(string.Empty)))
				molfileString = editor.MolfileString;
			string smilesString = StructureConverter.MolfileStringToSmilesString(molfileString);
			// A null conversion result shows an error and returns early, so neither the structure
			// nor the clipboard changes.
			if (smilesString == null)
			{
				MessageBox.Show(
					"Could not generate Smiles string.",
					"Error generating Smiles string");
				return;
			}
			editor.AddTextToStructure(smilesString, this);
			Clipboard.SetDataObject(smilesString);
		}

		#endregion
	}
}
