/*
 * Opens the attached-data dialog when a mouse release lands on a data Sgroup (TYPE "DAT") and
 * fills the dialog from that Sgroup's properties. EditSgroup turns the field description into a
 * readable name and a target, registering unknown fields under FILE. It then reuses or creates a
 * single dialog, refills its field, operator and data controls, and shows it modally. The field
 * combo and currentFieldNames are filled in step, so the combo's selected index addresses the
 * matching DataFieldName.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class EditDataSGroupTool : DataSGroupTool
	{
	    internal static NodeProperty[] toolObjectTypes =
			                             {
					                             CALSARIX.Draw.Chemistry.Sgroup.OTYPE
			                             };

	    public override NodeProperty[] HandledObjectTypes
	    {
	        get { return toolObjectTypes; }
	    }

	    public EditDataSGroupTool(GenericEditorModule editor, Widget w) : base(editor, w)
	    {
	    }

	    /// <summary>
	    /// Returns false after the base handling in every case; the dialog opens only when the
	    /// picked child is a data Sgroup.
	    /// </summary>
	    public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject)
	    {
            base.MouseReleased(e, canvasObject);
            if(childObject is Sgroup)
            {
                var childType = ((Sgroup)childObject).GetStringProperty(Chemistry.Sgroup.TYPE);
                if ("DAT".Equals(childType))
                {
                    sgroup = (Sgroup)childObject;
                    EditSgroup(TheCanvas, sgroup);
                }
            }
	        return false;
	    }
        internal virtual void EditSgroup(Canvas canvas, Sgroup sgroup)
        {
            string fieldDesc = sgroup.GetStringProperty(Chemistry.Sgroup.FIELDDESCRIPTION);
			// A description missing from fieldMappingTable, or mapped to an empty name, falls back
			// to the raw description.
			string readableName = (string)fieldMappingTable[fieldDesc];

			if(readableName == null || readableName.Length <= 0)
				readableName = fieldDesc;

			string unitString = sgroup.GetStringProperty(Chemistry.Sgroup.FIELDUNIT);
            
			string dataString = sgroup.GetStringProperty(Chemistry.Sgroup.DATATEXT);
			string operatorString = sgroup.GetStringProperty(Chemistry.Sgroup.DATAOPERATOR);
			DataFieldName fName = GetFieldName(readableName);

			if(fName != null)
				currentTarget = fName.Target;
			else
			{
				// The readable name is not in the list. The data field has been customized, and is not standard.
				// We use FILE, and the description of the field is in readable name
				currentTarget = FILE;

				// remember this custom field data
				if(fieldDesc != null)
				{
					// The custom field is added to fieldNames with its stored unit, so the field
					// combo filled below can list and select it.
					DataFieldName newDFName = new DataFieldName(fieldDesc, readableName, unitString, currentTarget);
					fieldNames.Add(newDFName);
				}
			}

			// A stored operator not yet offered is appended to OperatorCombos, so the operator
			// combo can show it as selected.
			if(operatorString != null && operatorString != String.Empty && 
				OperatorCombos.IndexOf(operatorString) < 0)
				OperatorCombos.Add(operatorString);

            if ( dialog != null )
            {
                if (dialog.Visible)
                {
                    (Editor.Integrator as Form).Focus();
                    dialog.DialogResult = DialogResult.Cancel; // ends ShowDialog; under Mono, Hide() alone leaves the editor disabled
                    dialog.Hide();
                }
            }
            else
            {
                // Handlers are attached only when the dialog is first created, so reusing the
                // dialog never subscribes them twice.
                dialog = new DataSgroupDialog(Editor.Integrator as CALSARIX.Draw.Editor.DrawApp, "Attached Data");
                dialog.OKButton.Click += new EventHandler(OKButton_Click);
                dialog.FieldCombo.SelectedValueChanged += new System.EventHandler(FieldCombo_SelectedValueChanged);
                dialog.OperatorCombo.SelectedValueChanged += new System.EventHandler(OperatorCombo_SelectedValueChanged);
            }

			// Fill in Field combo box

			dialog.FieldCombo.Items.Clear();

			currentFieldNames.Clear();

			for(int i = 0,sz=fieldNames.Count;i < sz;i++)
			{
				DataFieldName fieldname = (DataFieldName)fieldNames[i];
				// Interning both strings makes this reference comparison behave as an ordinal
				// value comparison of the targets.
				if(string.Intern(fieldname.Target) == string.Intern(currentTarget))
				{
					currentFieldNames.Add(fieldname);
					dialog.FieldCombo.Items.Add(fieldname.ReadableName);
				}
			}

			dialog.FieldCombo.SelectedItem = readableName;

			// Fill in Operator combo box

			dialog.OperatorCombo.Items.Clear();

			for(int i = 0,sz=OperatorCombos.Count;i < sz;i++)
				dialog.OperatorCombo.Items.Add((string)OperatorCombos[i]);

			dialog.OperatorCombo.SelectedItem = operatorString;

			// Fill in the data combo box

			int selectedIndex = dialog.FieldCombo.SelectedIndex;
			
			// Relies on the selected name being present in the combo. If it is not, SelectedIndex
			// is -1 and the stored unit with a free-form field is used.
			DataFieldName dfName = selectedIndex >= 0 ? (DataFieldName)currentFieldNames[selectedIndex] : null; 
			 
			// The unit comes from the field definition when one is selected, and otherwise from
			// the unit stored on the Sgroup.
			dialog.UnitLabel.Text = dfName != null ? dfName.Unit : unitString;

			ArrayList fieldValues = dfName != null ? dfName.Values : null;

			// A field with a list of allowed values shows the data combo. Otherwise the free-text
			// box is shown and selectedData is primed with the stored text.
			if(fieldValues != null)
			{
				dialog.DataCombo.Items.Clear();
				for(int i = 0,sz=fieldValues.Count;i < sz;i++)
					dialog.DataCombo.Items.Add((string)fieldValues[i]);

				dialog.DataCombo.SelectedItem = dataString;
				dialog.DataTextbox.Visible = false;
				dialog.DataCombo.Visible = true;
				dialog.DataCombo.Focus();
			}
			else
			{
				dialog.DataTextbox.Visible = true;
				dialog.DataCombo.Visible = false;
				dialog.DataTextbox.Text = dataString;
				selectedData = dataString;
				dialog.DataTextbox.Focus();      
			}

			dialog.TagCharTextBox.Text = sgroup.DataTagChar;

			// DataAlignment counts from one while the combo index counts from zero, so alignment 3
			// selects index 2. Zero or below selects the first entry.
			if(sgroup.DataAlignment > 0)
				dialog.TagPosCombo.SelectedIndex = sgroup.DataAlignment-1;
			else
				dialog.TagPosCombo.SelectedIndex = 0;

			// Shown modally, owned by the main application window.
			dialog.ShowDialog(Editor.Integrator as CALSARIX.Draw.Editor.DrawApp);
        }
	}
}
