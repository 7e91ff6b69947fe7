/*
 * Shows a dialog after a CIP naming calculation times out and lets the user pick at most one
 * follow-up choice. Each check box handler disables the other two boxes while its own box is
 * checked, and copies its checked state into a public field. The caller reads these fields once
 * the dialog closes through OK or Cancel.
 */
using System;
using System.Windows.Forms;

#pragma warning disable 1591
namespace CALSARIX.Draw.Rendering
{
    public partial class CIPTimeOutDialog : Form
    {
        #region Construction/Destruction

        public CIPTimeOutDialog()
        {
            InitializeComponent();
            // This must run after InitializeComponent, which creates the image list; index 0 is
            // its only image.
            _InfoIconPictureBox.Image = _ImageList.Images[0];
        }

        #endregion Construction/Destruction

        #region Public Properties

        /// <summary>
        /// These fields start false and change only in the check box handlers below.
        /// </summary>
        public bool rememberMyChoice;               // True if the user checks the Disable checkbox
        public bool remSessionChoice;               // True if the user checks the Session checkbox
        public bool reRunCalculation;               // True if the user checks the Re-run Calc checkbox

        #endregion

        #region Form Callbacks

        /// <summary>
        /// Checking this box disables the other two, so only one choice can be checked at a time;
        /// unchecking it re-enables them.
        /// </summary>
        private void _disableSessionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (_disableSessionCheckBox.Checked)
            {
                _disableCheckBox.Enabled = false;
                _rerunCheckBox.Enabled = false;
            }
            else
            {
                _disableCheckBox.Enabled = true;
                _rerunCheckBox.Enabled = true;
            }
            remSessionChoice = _disableSessionCheckBox.Checked;
        }

        private void _disableCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (_disableCheckBox.Checked)
            {
                _disableSessionCheckBox.Enabled = false;
                _rerunCheckBox.Enabled = false;
            }
            else
            {
                _disableSessionCheckBox.Enabled = true;
                _rerunCheckBox.Enabled = true;
            }
            rememberMyChoice = _disableCheckBox.Checked;
        }

        private void _rerunCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (_rerunCheckBox.Checked)
            {
                _disableCheckBox.Enabled = false;
                _disableSessionCheckBox.Enabled = false;
            }
            else
            {
                _disableCheckBox.Enabled = true;
                _disableSessionCheckBox.Enabled = true;
            }
            reRunCalculation = _rerunCheckBox.Checked;
        }
        #endregion Form Callbacks
    }
}
