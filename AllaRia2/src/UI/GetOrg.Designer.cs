namespace AllaRia2.UI
{
    partial class GetOrg
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.getOrgByINN1 = new AllaRia2.Controls.GetOrgByINN();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Назад";
            // 
            // getOrgByINN1
            // 
            this.getOrgByINN1.Name = "getOrgByINN1";
            this.getOrgByINN1.TabIndex = 0;
            this.getOrgByINN1.OrgSelected += new System.EventHandler(this.getOrgByINN1_OrgSelected);
            this.getOrgByINN1.OnClosing += new System.EventHandler(this.getOrgByINN1_OnClosing);
            // 
            // GetOrg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.getOrgByINN1);
            this.Menu = this.mainMenu1;
            this.Name = "GetOrg";
            this.Text = "Организация";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private AllaRia2.Controls.GetOrgByINN getOrgByINN1;
    }
}
