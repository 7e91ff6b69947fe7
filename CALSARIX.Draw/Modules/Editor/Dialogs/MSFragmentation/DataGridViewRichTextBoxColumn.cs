/*
 * A grid column whose cells all come from a DataGridViewRichTextBoxCell template. The constructor
 * supplies one, and the CellTemplate setter turns away any other cell type.
 */
using System;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Dialogs.MSFragmentation
{
    public class DataGridViewRichTextBoxColumn : DataGridViewColumn
    {
        public DataGridViewRichTextBoxColumn()
          : base(new DataGridViewRichTextBoxCell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // A null value also fails this test, so it throws instead of clearing the
                // template.
                if (!(value is DataGridViewRichTextBoxCell))
                {
                    throw new InvalidCastException("CellTemplate must be a DataGridViewRichTextBoxCell");
                }
                base.CellTemplate = value;
            }
        }
    }
}
