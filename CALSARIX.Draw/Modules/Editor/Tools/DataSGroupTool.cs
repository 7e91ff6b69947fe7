using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>A data field offered for data S-groups (from a &lt;fieldname&gt; element).</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DataFieldName
    {
        public string Name, ReadableName, Unit, Target;
        /// <summary>The allowed values, or null for free text.</summary>
        public ArrayList Values;

        public DataFieldName(string name, string readableName, string unit, string target)
        {
            Name = name; ReadableName = readableName; Unit = unit; Target = target ?? string.Empty;
        }

        public void AddListValue(string value)
        {
            if (Values == null) Values = new ArrayList();
            Values.Add(value);
        }
    }

    /// <summary>
    /// Base of the tools that edit data S-groups through DataSgroupDialog: the data fields,
    /// their readable names and the query operators (read from the tool's XML children and shared
    /// among the tools), and the dialog's handlers.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class DataSGroupTool : EditorTool
    {
        public const string FILE = SimpleDataSGroupTool.FILE;

        internal Sgroup sgroup;
        internal DataSgroupDialog dialog;
        internal ArrayList fieldNames = new ArrayList();
        internal ArrayList currentFieldNames = new ArrayList();
        internal Hashtable fieldMappingTable = new Hashtable();
        internal ArrayList OperatorCombos = new ArrayList();
        internal string currentTarget = string.Empty;
        internal string selectedData = string.Empty;
        private readonly Widget toolWidget;
        private bool widgetInit;

        protected DataSGroupTool(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            toolWidget = w;
        }

        /// <summary>Reads the fieldname/listvalue/operator children of the tool's element once.</summary>
        public void InitWidget()
        {
            if (widgetInit || toolWidget == null) return;
            widgetInit = true;
            ArrayList children = toolWidget.GetChildrenOfType(Node.XML_CHILD_ORDER);
            if (children == null) return;
            foreach (Widget child in children)
            {
                if (child.TypeName == SimpleDataSGroupTool.FIELDNAME)
                {
                    DataFieldName f = new DataFieldName(child.GetAttributeValue(SimpleDataSGroupTool.NAME), child.GetAttributeValue(SimpleDataSGroupTool.READABLENAME),
                                                        child.GetAttributeValue(SimpleDataSGroupTool.UNIT), child.GetAttributeValue(SimpleDataSGroupTool.TARGET));
                    fieldNames.Add(f);
                    fieldMappingTable[f.Name] = f.ReadableName;
                    fieldMappingTable[f.ReadableName] = f.Name;
                    ArrayList values = child.GetChildrenOfType(Node.XML_CHILD_ORDER);
                    if (values != null)
                        foreach (Widget v in values)
                            if (v.TypeName == SimpleDataSGroupTool.LISTVALUE) f.AddListValue(v.GetAttributeValue(SimpleDataSGroupTool.VALUE));
                }
                else if (child.TypeName == SimpleDataSGroupTool.OPERATOR)
                    OperatorCombos.Add(child.GetAttributeValue(SimpleDataSGroupTool.VALUE));
            }
        }

        /// <summary>The other tool shares this tool's lists (later additions are seen by both).</summary>
        public virtual void CopyFieldNamesTo(DataSGroupTool anotherToolInstance)
        {
            anotherToolInstance.fieldNames = fieldNames;
            anotherToolInstance.fieldMappingTable = fieldMappingTable;
            anotherToolInstance.OperatorCombos = OperatorCombos;
        }

        internal DataFieldName GetFieldName(string readableName)
        {
            foreach (DataFieldName f in fieldNames)
                if (string.Equals(f.ReadableName, readableName)) return f;
            return null;
        }

        private DataFieldName SelectedField
        {
            get
            {
                int i = dialog.FieldCombo.SelectedIndex;
                return i >= 0 && i < currentFieldNames.Count ? (DataFieldName)currentFieldNames[i] : null;
            }
        }

        /// <summary>Shows the unit of the chosen field, and its value list or the free-text box.</summary>
        internal void FieldCombo_SelectedValueChanged(object sender, EventArgs e)
        {
            DataFieldName f = SelectedField;
            if (f == null) return;
            dialog.UnitLabel.Text = f.Unit;
            bool hasValueList = f.Values != null;
            if (hasValueList)
            {
                dialog.DataCombo.Items.Clear();
                foreach (string v in f.Values) dialog.DataCombo.Items.Add(v);
            }
            dialog.DataCombo.Visible = hasValueList;
            dialog.DataTextbox.Visible = !hasValueList;
        }

        /// <summary>The operator is read when OK is pressed; choosing one only keeps the data box in view.</summary>
        internal void OperatorCombo_SelectedValueChanged(object sender, EventArgs e)
        {
            if (dialog.DataTextbox.Visible) dialog.DataTextbox.Focus(); else dialog.DataCombo.Focus();
        }

        /// <summary>Writes the dialog's field, operator, data and tag into the S-group (one undo step).</summary>
        internal void OKButton_Click(object sender, EventArgs e)
        {
            if (sgroup != null)
            {
                DataFieldName f = SelectedField;
                Editor.BeginUndoBlock("edit data sgroup properties");
                if (f != null)
                {
                    sgroup.FieldDescription = f.Name ?? f.ReadableName;
                    sgroup.FieldUnit = f.Unit;
                }
                selectedData = dialog.DataTextbox.Visible ? dialog.DataTextbox.Text : dialog.DataCombo.SelectedItem as string;
                sgroup.DataText = selectedData ?? string.Empty;
                sgroup.DataOperator = dialog.OperatorCombo.SelectedItem as string;
                sgroup.DataTagChar = dialog.TagCharTextBox.Text;
                sgroup.DataAlignment = dialog.TagPosCombo.SelectedIndex + 1;
                if (sgroup.DataTagChar.Length > 0) sgroup.CreateTagData(); else sgroup.RemoveTagData();
                Editor.EndUndoBlock();
                Editor.Renderer.ValidateAllObjects();
                Editor.Renderer.Refresh();
            }
            dialog.DialogResult = DialogResult.OK;
            dialog.Hide();
        }
    }
}
