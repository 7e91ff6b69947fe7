/*
 * Shows a chemical object's molfile index and molfile text in a dialog when the tool is invoked on
 * that object, and returns false when it is invoked on no object. Init keeps the editor, and
 * Targets lists the object kinds the tool accepts. The selection callbacks show a message box only
 * while firstTime is set.
 */
using System;
using System.Windows.Forms;

namespace AddInToolExample_VB.Net
{
    internal class DemoTool : CALSARIX.Draw.Interfaces.ITool
    {
        private CALSARIX.Draw.Interfaces.IEditor myEditor;
        /// <summary>
        /// Only ToolUnselected clears this flag, so the select message repeats on each selection
        /// until the tool is first unselected.
        /// </summary>
        private bool firstTime = true;
        /// <summary>
        /// Targets returns this array: atoms, bonds and Sgroups.
        /// </summary>
        private Type[] myObjectArray = { typeof(CALSARIX.Draw.Interfaces.IAtom), typeof(CALSARIX.Draw.Interfaces.IBond), typeof(CALSARIX.Draw.Interfaces.ISgroup) };

        public virtual void Init(CALSARIX.Draw.Interfaces.IEditor editor)
        {
            myEditor = editor;
        }

        public virtual bool ToolInvoked(CALSARIX.Draw.Interfaces.IChemObject chemObject, System.Windows.Forms.MouseEventArgs e)
        {
            if (chemObject != null)
            {
                Console.WriteLine(chemObject.MolfileIndex);
                Dialog1 dialog = new Dialog1();
                // The index goes on the first line, and the molfile text follows on the next
                // lines.
                dialog.TextBox1.Text = "Molfile index: " + chemObject.MolfileIndex.ToString() + Environment.NewLine + CALSARIX.Draw.Utils.DrawUtil.Unix2Dos(chemObject.GetMolfileStringWithCollection("myCollection/myCollection"));
                dialog.ShowDialog();
                return true;
            }
            else
            {
                return false;
            }
        }

        public virtual void ToolSelected()
        {
            // ToolSelected never clears the flag, so ToolUnselected must run before this message
            // stops.
            if (firstTime)
            {
                MessageBox.Show("ToolSelected called");
            }
        }

        public virtual void ToolUnselected()
        {
            if (firstTime)
            {
                MessageBox.Show("ToolUnselected called");
                firstTime = false;
            }
        }

        public virtual System.Type[] Targets
        {
            get
            {
                return myObjectArray;
            }
        }
    }
}
