using System;
using System.Windows.Forms;

namespace AllaRia2.UI
{
    /// <summary>
    /// Holds the GetOrgByINN control. Its OrgSelected gives OK with Org set and saved to tab_org,
    /// so the protocol row can refer to it (the control's "НЕ ВЫБРАНО" placeholder included); Back at its first step closes it, which gives Cancel.
    /// </summary>
    public partial class GetOrg : Form
    {
        public Organisation Org;

        public GetOrg()
        {
            InitializeComponent();
            // The control goes back one step on each Back and closes itself at its first step.
            getOrgByINN1.ParentMenu = menuItem1;
        }

        private void getOrgByINN1_OrgSelected(object sender, EventArgs e)
        {
            Org = getOrgByINN1.Org;
            Org.Save();
            DialogResult = DialogResult.OK;
        }

        private void getOrgByINN1_OnClosing(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
