/*
 * A window that shows a chemical structure renderer control on the left and, on the right, a panel
 * of buttons, a checkbox and a property grid whose selected object is that renderer. Each control
 * lives in a private field behind a property whose setter moves its event handler from the old
 * control to the new one, so InitializeComponent wires every event just by assigning freshly built
 * controls. Clicks are forwarded to renderer methods for opening, copying, printing and
 * previewing. The renderer's StructureChanged event refreshes the type label. The checkbox and the
 * grid's CarbonLabelDisplay row are kept in step in both directions.
 */
using System.Diagnostics;
using Microsoft.VisualBasic.CompilerServices;

namespace DemoRenderer_vb.net
{
    public class RendererDemo : System.Windows.Forms.Form
    {

        /// <summary>
        /// Only ever set to null in the shown code, which is why Dispose checks it before use.
        /// </summary>
        private System.ComponentModel.Container components;
    /// <summary>
    /// Marks the field as reached through the named property; assign through openFileDialog rather
    /// than this field, or the FileOk handler is not moved to the new dialog.
    /// </summary>
    [System.Runtime.CompilerServices.AccessedThroughProperty("openFileDialog")]
    private System.Windows.Forms.OpenFileDialog _openFileDialog;

    [System.Runtime.CompilerServices.AccessedThroughProperty("printDocument")]
    private System.Drawing.Printing.PrintDocument _printDocument;

    [System.Runtime.CompilerServices.AccessedThroughProperty("OpenButton")]
    private System.Windows.Forms.Button _OpenButton;

    [System.Runtime.CompilerServices.AccessedThroughProperty("PreferencesPropertyGrid")]
    private System.Windows.Forms.PropertyGrid _PreferencesPropertyGrid;

    [System.Runtime.CompilerServices.AccessedThroughProperty("rendererControl")]
    private CALSARIX.Draw.Renderer.Renderer _rendererControl;

    [System.Runtime.CompilerServices.AccessedThroughProperty("panel")]
    private System.Windows.Forms.Panel _panel;

        [System.Runtime.CompilerServices.AccessedThroughProperty("CopyToClipboardButton")]
        private System.Windows.Forms.Button _CopyToClipboardButton;

    [System.Runtime.CompilerServices.AccessedThroughProperty("StructureTypeLabel")]
    private System.Windows.Forms.Label _StructureTypeLabel;

    [System.Runtime.CompilerServices.AccessedThroughProperty("PrintPreviewButton")]
    private System.Windows.Forms.Button _PrintPreviewButton;

    [System.Runtime.CompilerServices.AccessedThroughProperty("PrintButton")]
    private System.Windows.Forms.Button _PrintButton;

    [System.Runtime.CompilerServices.AccessedThroughProperty("CopyButton")]
    private System.Windows.Forms.Button _CopyButton;

    [System.Runtime.CompilerServices.AccessedThroughProperty("ExplicitCarbonCheckBox")]
    private System.Windows.Forms.CheckBox _ExplicitCarbonCheckBox;

    /// <summary>
    /// Windows Forms needs a single-threaded apartment on the UI thread for dialogs such as
    /// OpenFileDialog and for clipboard access.
    /// </summary>
    [System.STAThread()]
        public static void Main()
        {
            // Reading Forms.RendererDemo creates the form on first use through Create__Instance__;
            // Application.Run shows it and returns once it is closed.
            System.Windows.Forms.Application.Run(My.MyProject.Forms.RendererDemo);
        }

        /// <summary>
        /// Runs InitializeComponent again, which builds a new set of controls and, through the
        /// property setters, moves every handler onto them.
        /// </summary>
        public void a()
        {
            InitializeComponent();
        }
        public RendererDemo()
            : base()
        {
            // Cleared before InitializeComponent so that Dispose sees either null or a container
            // filled later.
            this.components = null;
            // This call is required by the Windows Form Designer.
            InitializeComponent();

        }
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose (disposing true); base.Dispose
            // still runs in every case so the form and its child controls are released.
            if (disposing & components is not null) components.Dispose();
            base.Dispose(disposing);
        }

    //Required by the Windows Form Designer
        internal virtual System.Windows.Forms.OpenFileDialog openFileDialog
        {
            get
            {
                return _openFileDialog;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // A new delegate is built on each set, yet -= still removes the earlier one,
                // because delegates with the same target and method compare equal.
                var eventHandler = new System.ComponentModel.CancelEventHandler(openFileDialog1_FileOk);
                if (_openFileDialog is not null)
                {
                    _openFileDialog.FileOk -= eventHandler;
                }

                // Unhook, assign, then hook: assigning null only detaches the handler, and
                // assigning the same dialog twice leaves exactly one subscription.
                _openFileDialog = value;
                if (_openFileDialog is not null)
                {
                    _openFileDialog.FileOk += eventHandler;
                }
            }
        }

        internal virtual System.Drawing.Printing.PrintDocument printDocument
        {
            get
            {
                return _printDocument;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // No handler is attached, so this setter only stores the value.
                _printDocument = value;
            }
        }

        internal virtual System.Windows.Forms.Button OpenButton
        {
            get
            {
                return _OpenButton;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                var eventHandler = new System.EventHandler(OpenButton_Click);
                if (_OpenButton is not null)
                {
                    _OpenButton.Click -= eventHandler;
                }

                _OpenButton = value;
                if (_OpenButton is not null)
                {
                    _OpenButton.Click += eventHandler;
                }
            }
        }

        internal virtual System.Windows.Forms.PropertyGrid PreferencesPropertyGrid
        {
            get
            {
                return _PreferencesPropertyGrid;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // Grid edits reach Preferences_ValueChanged, which mirrors the carbon label
                // setting into the checkbox.
                var eventHandler = new System.Windows.Forms.PropertyValueChangedEventHandler(Preferences_ValueChanged);
                if (_PreferencesPropertyGrid is not null)
                {
                    _PreferencesPropertyGrid.PropertyValueChanged -= eventHandler;
                }

                _PreferencesPropertyGrid = value;
                if (_PreferencesPropertyGrid is not null)
                {
                    _PreferencesPropertyGrid.PropertyValueChanged += eventHandler;
                }
            }
        }

        internal virtual CALSARIX.Draw.Renderer.Renderer rendererControl
        {
            get
            {
                return _rendererControl;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // The renderer's StructureChanged event drives the structure type label through
                // StructureChanged below.
                var eventHandler = new System.EventHandler(StructureChanged);
                if (_rendererControl is not null)
                {
                    _rendererControl.StructureChanged -= eventHandler;
                }

                _rendererControl = value;
                if (_rendererControl is not null)
                {
                    _rendererControl.StructureChanged += eventHandler;
                }
            }
        }

        internal virtual System.Windows.Forms.Panel panel
        {
            get
            {
                return _panel;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // Plain container with no events, so the setter only stores it.
                _panel = value;
            }
        }

        internal virtual System.Windows.Forms.Button CopyToClipboardButton
        {
            get
            {
                return _CopyToClipboardButton;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                var eventHandler = new System.EventHandler(CopyToClipboard_Click);
                if (_CopyToClipboardButton is not null)
                {
                    _CopyToClipboardButton.Click -= eventHandler;
                }

                _CopyToClipboardButton = value;
                if (_CopyToClipboardButton is not null)
                {
                    _CopyToClipboardButton.Click += eventHandler;
                }
            }
        }

        internal virtual System.Windows.Forms.Label StructureTypeLabel
        {
            get
            {
                return _StructureTypeLabel;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _StructureTypeLabel = value;
            }
        }

        internal virtual System.Windows.Forms.Button PrintPreviewButton
        {
            get
            {
                return _PrintPreviewButton;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                var eventHandler = new System.EventHandler(PrintPreview_Click);
                if (_PrintPreviewButton is not null)
                {
                    _PrintPreviewButton.Click -= eventHandler;
                }

                _PrintPreviewButton = value;
                if (_PrintPreviewButton is not null)
                {
                    _PrintPreviewButton.Click += eventHandler;
                }
            }
        }

        internal virtual System.Windows.Forms.Button PrintButton
        {
            get
            {
                return _PrintButton;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                var eventHandler = new System.EventHandler(Print_Click);
                if (_PrintButton is not null)
                {
                    _PrintButton.Click -= eventHandler;
                }

                _PrintButton = value;
                if (_PrintButton is not null)
                {
                    _PrintButton.Click += eventHandler;
                }
            }
        }

        internal virtual System.Windows.Forms.Button CopyButton
        {
            get
            {
                return _CopyButton;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // No handler is wired to this button, and InitializeComponent never adds it to
                // panel or to the form's Controls.
                _CopyButton = value;
            }
        }

        internal virtual System.Windows.Forms.CheckBox ExplicitCarbonCheckBox
        {
            get
            {
                return _ExplicitCarbonCheckBox;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // Checkbox changes flow into the renderer's Preferences through
                // ExplicitCarbonCheckBox_CheckedChanged.
                var eventHandler = new System.EventHandler(ExplicitCarbonCheckBox_CheckedChanged);
                if (_ExplicitCarbonCheckBox is not null)
                {
                    _ExplicitCarbonCheckBox.CheckedChanged -= eventHandler;
                }

                _ExplicitCarbonCheckBox = value;
                if (_ExplicitCarbonCheckBox is not null)
                {
                    _ExplicitCarbonCheckBox.CheckedChanged += eventHandler;
                }
            }
        }

        /// <summary>
        /// Controls are created before any property is set, which matters because the grid's
        /// SelectedObject reads rendererControl and would get null if the renderer were created
        /// later. Layout is suspended on the panel and the form while positions and sizes are set
        /// and resumed at the end without forcing an immediate layout pass.
        /// </summary>
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            openFileDialog = new System.Windows.Forms.OpenFileDialog();
            printDocument = new System.Drawing.Printing.PrintDocument();
            OpenButton = new System.Windows.Forms.Button();
            PreferencesPropertyGrid = new System.Windows.Forms.PropertyGrid();
            rendererControl = new CALSARIX.Draw.Renderer.Renderer();
            panel = new System.Windows.Forms.Panel();
            ExplicitCarbonCheckBox = new System.Windows.Forms.CheckBox();
            CopyToClipboardButton = new System.Windows.Forms.Button();
            StructureTypeLabel = new System.Windows.Forms.Label();
            PrintPreviewButton = new System.Windows.Forms.Button();
            PrintButton = new System.Windows.Forms.Button();
            CopyButton = new System.Windows.Forms.Button();
            panel.SuspendLayout();
            SuspendLayout();
            // 
            // openFileDialog
            // 
            openFileDialog.Filter = "mol files (*.mol)|*.mol|rxn files (*.rxn)|*.rxn|SMILES files (*.smi)|*.smi|Sketch" + " files (*.skc)|*.skc|All structure files (*.mol *.rxn *.smi *.skc)|*.m" + "ol;*.rxn;*.smi;*.skc";
            // 
            // OpenButton
            // 
            OpenButton.Location = new System.Drawing.Point(8, 0);
            OpenButton.Name = "OpenButton";
            OpenButton.Size = new System.Drawing.Size(112, 28);
            OpenButton.TabIndex = 2;
            OpenButton.Text = "Open File";
            // 
            // PreferencesPropertyGrid
            // 
            PreferencesPropertyGrid.CommandsVisibleIfAvailable = true;
            PreferencesPropertyGrid.LargeButtons = false;
            PreferencesPropertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
            PreferencesPropertyGrid.Location = new System.Drawing.Point(7, 90);
            PreferencesPropertyGrid.Name = "PreferencesPropertyGrid";
            PreferencesPropertyGrid.SelectedObject = rendererControl;
            PreferencesPropertyGrid.Size = new System.Drawing.Size(273, 395);
            PreferencesPropertyGrid.TabIndex = 4;
            PreferencesPropertyGrid.Text = "Render Properties";
            PreferencesPropertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
            PreferencesPropertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // rendererControl
            // 
            rendererControl.ChimeString = null;
            rendererControl.FileName = null;
            rendererControl.HighlightInfo = null;
            rendererControl.Location = new System.Drawing.Point(8, 9);
            rendererControl.Molecule = null;
            rendererControl.Name = "rendererControl";
            rendererControl.Size = new System.Drawing.Size(388, 476);
            rendererControl.SmilesString = null;
            rendererControl.TabIndex = 5;
            // 
            // panel
            // 
            panel.Controls.Add(ExplicitCarbonCheckBox);
            panel.Controls.Add(CopyToClipboardButton);
            panel.Controls.Add(StructureTypeLabel);
            panel.Controls.Add(PrintPreviewButton);
            panel.Controls.Add(PrintButton);
            panel.Controls.Add(PreferencesPropertyGrid);
            panel.Controls.Add(OpenButton);
            panel.Location = new System.Drawing.Point(401, 0);
            panel.Name = "panel";
            panel.Size = new System.Drawing.Size(280, 492);
            panel.TabIndex = 6;
            // 
            // ExplicitCarbonCheckBox
            // 
            ExplicitCarbonCheckBox.Location = new System.Drawing.Point(144, 8);
            ExplicitCarbonCheckBox.Name = "ExplicitCarbonCheckBox";
            ExplicitCarbonCheckBox.Size = new System.Drawing.Size(136, 24);
            ExplicitCarbonCheckBox.TabIndex = 11;
            ExplicitCarbonCheckBox.Text = "Draw Explicit Carbon";
            // 
            // CopyToClipboardButton
            // 
            CopyToClipboardButton.Location = new System.Drawing.Point(16, 32);
            CopyToClipboardButton.Name = "CopyToClipboardButton";
            CopyToClipboardButton.Size = new System.Drawing.Size(104, 23);
            CopyToClipboardButton.TabIndex = 10;
            CopyToClipboardButton.Text = "Copy to Clipboard";
            // 
            // StructureTypeLabel
            // 
            StructureTypeLabel.BackColor = System.Drawing.SystemColors.Control;
            StructureTypeLabel.Location = new System.Drawing.Point(160, 40);
            StructureTypeLabel.Name = "StructureTypeLabel";
            StructureTypeLabel.Size = new System.Drawing.Size(112, 40);
            StructureTypeLabel.TabIndex = 9;
            StructureTypeLabel.Text = "Structure Type: No Data Set";
            StructureTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            StructureTypeLabel.UseMnemonic = false;
            // 
            // PrintPreviewButton
            // 
            PrintPreviewButton.Location = new System.Drawing.Point(72, 64);
            PrintPreviewButton.Name = "PrintPreviewButton";
            PrintPreviewButton.Size = new System.Drawing.Size(80, 20);
            PrintPreviewButton.TabIndex = 8;
            PrintPreviewButton.Text = "Print Preview";
            // 
            // PrintButton
            // 
            PrintButton.Location = new System.Drawing.Point(8, 64);
            PrintButton.Name = "PrintButton";
            PrintButton.Size = new System.Drawing.Size(54, 20);
            PrintButton.TabIndex = 7;
            PrintButton.Text = "Print";
            // 
            // CopyButton
            // 
            CopyButton.Location = new System.Drawing.Point(0, 0);
            CopyButton.Name = "CopyButton";
            CopyButton.TabIndex = 0;
            // 
            // RendererDemo
            // 
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            ClientSize = new System.Drawing.Size(680, 490);
            Controls.Add(panel);
            Controls.Add(rendererControl);
            Name = "RendererDemo";
            Text = "DemoRenderer - VB.Net";
            panel.ResumeLayout(false);
            ResumeLayout(false);
        }

        private void OpenButton_Click(object sender, System.EventArgs e)
        {
            // The dialog is modal; FileOk fires only when the user confirms a file, so a cancelled
            // dialog leaves the renderer unchanged.
            openFileDialog.ShowDialog();
        }

        private void openFileDialog1_FileOk(object sender, global::System.ComponentModel.CancelEventArgs e)
        {
            // The confirmed path is handed to the renderer's FileName property; the filter above
            // limits the choices to .mol, .rxn, .smi and .skc files unless the user types another
            // name.
            rendererControl.FileName = openFileDialog.FileName;
        }

        private void CopyToClipboard_Click(object sender, System.EventArgs e)
        {
            // Copying is left entirely to the renderer's own CopyToClipboard method.
            rendererControl.CopyToClipboard();
        }

        private void Print_Click(object sender, System.EventArgs e)
        {
            // Printing goes through the renderer's DoPrint; the form's printDocument field is not
            // used here.
            rendererControl.DoPrint();
        }

        private void PrintPreview_Click(object sender, System.EventArgs e)
        {
            rendererControl.DoPrintPreview();
        }

        /// <summary>
        /// Fires only for edits made in the grid, not for changes the code makes to Preferences
        /// directly.
        /// </summary>
        private void Preferences_ValueChanged(object sender, global::System.Windows.Forms.PropertyValueChangedEventArgs e)
        {
            // CompareString with false does a case-sensitive match on the row label. Setting
            // Checked raises CheckedChanged only when the value differs, which writes the same
            // value back to Preferences and refreshes the grid; since Refresh raises no
            // PropertyValueChanged, the exchange stops there.
            if (Operators.CompareString(e.ChangedItem.Label, "CarbonLabelDisplay", false) == 0) ExplicitCarbonCheckBox.Checked = rendererControl.Preferences.CarbonLabelDisplay;
        }

        private void StructureChanged(object sender, System.EventArgs e)
        {
            string strStructureType;

            // Reaction is tested first, so a structure for which both IsReaction and IsMolecule
            // hold is labelled Reaction.
            if (rendererControl.IsReaction)
            {
                strStructureType = "Reaction";
            }
            else if (rendererControl.IsMolecule)
            {
                strStructureType = "Molecule";
            }
            else
            {
                // Matches the label's initial text, so the label reads the same before any file is
                // loaded.
                strStructureType = "No Data Set";
            }

            // For a loaded molecule this gives "Structure Type: Molecule".
            StructureTypeLabel.Text = "Structure Type: " + strStructureType;
        }

        private void ExplicitCarbonCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // Writing to Preferences directly does not update the grid, so the Refresh below is
            // needed for the CarbonLabelDisplay row to show the new value.
            rendererControl.Preferences.CarbonLabelDisplay = ExplicitCarbonCheckBox.Checked;
            PreferencesPropertyGrid.Refresh();
        }

        }
}
