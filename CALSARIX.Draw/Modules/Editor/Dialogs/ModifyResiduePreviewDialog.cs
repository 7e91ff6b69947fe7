/*
 * Displays a single molecule in a renderer that fills a fixed-size preview window with a Cancel
 * button. Callers construct the form, then pass molfile text to AddMolecule to draw it.
 */
using System;
using System.Windows.Forms;


using CALSARIX.Draw.Renderer;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	public class ModifyResiduePreviewDialog : System.Windows.Forms.Form
	{
      private System.ComponentModel.IContainer components;
      private CALSARIX.Draw.Renderer.Renderer _Renderer;
      private System.Windows.Forms.Button _CancelButton;
		


      public ModifyResiduePreviewDialog()
      {
         InitializeComponent();         
      }

      public void AddMolecule(string molfilestring)
      {  
         _Renderer.Preferences.ShowSequenceView = false;

         _Renderer.MolfileString = molfilestring;

         // Forces an immediate repaint, so the new structure appears even if the dialog is already
         // visible.
         _Renderer.Refresh();
      }

      private void _CancelButton_Click(object sender, System.EventArgs e)
      {
         // The button is also the form's CancelButton, so pressing Escape reaches this handler
         // too.
         Close();
      }

      protected override void Dispose( bool disposing )
      {
         if(disposing && components != null ) 
         {
            components.Dispose();
         }
         base.Dispose( disposing );
      }

      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModifyResiduePreviewDialog));
         this._Renderer = new CALSARIX.Draw.Renderer.Renderer();
         this._CancelButton = new System.Windows.Forms.Button();
         this.SuspendLayout();
         // 
         // _Renderer
         // 
         this._Renderer.AutoSizeStructure = true;
         this._Renderer.BinHexSketch = resources.GetString("_Renderer.BinHexSketch");
         this._Renderer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
         this._Renderer.ChimeString = null;
         this._Renderer.CopyingEnabled = true;
         this._Renderer.DisplayOnEmpty = "No Structure to Display";
         this._Renderer.Dock = System.Windows.Forms.DockStyle.Fill;
         this._Renderer.FileName = null;
         this._Renderer.HighlightInfo = "";
         this._Renderer.IsBitmapFromOLE = false;
         this._Renderer.Location = new System.Drawing.Point(0, 0);
         this._Renderer.MolfileString = "";
         this._Renderer.Name = "_Renderer";
         this._Renderer.PastingEnabled = false;
         this._Renderer.PreferencesFileName = "default.xml";
         this._Renderer.RendererBorderStyle = System.Windows.Forms.ButtonBorderStyle.Inset;
         this._Renderer.Size = new System.Drawing.Size(233, 200);
         this._Renderer.SketchString = resources.GetString("_Renderer.SketchString");
         this._Renderer.SmilesString = "";
         this._Renderer.TabIndex = 0;
         this._Renderer.ToolTipText = "";
         this._Renderer.URLEncodedMolfileString = "";
         // 
         // _CancelButton
         // 
         this._CancelButton.Location = new System.Drawing.Point(146, 165);
         this._CancelButton.Name = "_CancelButton";
         this._CancelButton.Size = new System.Drawing.Size(75, 23);
         this._CancelButton.TabIndex = 1;
         this._CancelButton.Text = "Cancel";
         this._CancelButton.UseVisualStyleBackColor = true;
         this._CancelButton.Click += new System.EventHandler(this._CancelButton_Click);
         // 
         // ModifyResiduePreviewDialog
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this._CancelButton;
         this.ClientSize = new System.Drawing.Size(233, 200);
         this.Controls.Add(this._Renderer);
         this.Controls.Add(this._CancelButton);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "ModifyResiduePreviewDialog";
         this.ShowIcon = false;
         this.ShowInTaskbar = false;
         this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "Preview...";
         this.ResumeLayout(false);

      }
	}
}
