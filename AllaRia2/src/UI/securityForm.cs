using System;
using System.Windows.Forms;

namespace AllaRia2.UI
{
    /// <summary>
    /// Asks for the result of the security-feature detector check that the protocol prints.
    /// Cancel stops the printout.
    /// </summary>
    public partial class securityForm : Form
    {
        /// <summary>
        /// 0 positive, 1 negative, 2 not done (the values Print.GetDetectorRes prints).
        /// </summary>
        public int securPar = 2;

        public securityForm()
        {
            InitializeComponent();
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            securPar = rbPositive.Checked ? 0 : rbNegative.Checked ? 1 : 2;
            DialogResult = DialogResult.OK;
        }
    }
}
