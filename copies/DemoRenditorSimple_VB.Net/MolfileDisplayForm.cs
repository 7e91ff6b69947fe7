/*
 * A window whose only content is a label, Molstring, which DemoRenditor fills with molfile text.
 * Closing the window only hides it, so the same instance is reused each time the structure
 * changes.
 */
namespace DemoRenditorSimple_VB.Net {
    public class MolfileDisplayForm : System.Windows.Forms.Form {
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private System.ComponentModel.IContainer components = null;
        
        public MolfileDisplayForm() : 
                base() {
            this.Closing += this.MolfileDisplayForm_Closing;
            //This call is required by the Windows Form Designer.
            this.InitializeComponent();
        }
        
        public System.Windows.Forms.Label Molstring;
        
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent() {
            this.Molstring = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Molstring
            // 
            this.Molstring.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Molstring.Location = new System.Drawing.Point(0, 0);
            this.Molstring.Name = "Molstring";
            this.Molstring.Size = new System.Drawing.Size(243, 227);
            this.Molstring.TabIndex = 0;
            this.Molstring.Text = "no molecule set";
            // 
            // MolfileDisplayForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(243, 227);
            this.Controls.Add(this.Molstring);
            this.Name = "MolfileDisplayForm";
            this.Text = "Molfile Dump";
            this.ResumeLayout(false);
        }
        
        private void MolfileDisplayForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            this.Visible = false;
            // Cancelling the close keeps the form from being disposed, so DemoRenditor's reference
            // stays valid.
            e.Cancel = true;
        }
    }
}
