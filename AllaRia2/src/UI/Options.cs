using System;
using System.Windows.Forms;
using AllaRia2.BL;

namespace AllaRia2.UI
{
    /// <summary>
    /// Service settings, opened by the code typed in frmExport. Nothing is saved on Cancel.
    /// </summary>
    public partial class Options : Form
    {
        public Options()
        {
            InitializeComponent();
            chkPhoto.Checked = AppSettings.PrintPhoto;
            chkAlcCode.Checked = AppSettings.PrintAlcCode;
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            AppSettings.PrintPhoto = chkPhoto.Checked;
            AppSettings.PrintAlcCode = chkAlcCode.Checked;
            DialogResult = DialogResult.OK;
        }
    }
}
