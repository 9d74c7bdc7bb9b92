namespace AllaRia2.UI
{
    partial class frmStart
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
            this.statusBar1 = new AllaRia2.StatusBar();
            this.btnScan = new System.Windows.Forms.Button();
            this.btnArchive = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.btnInfo = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Выход";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // btnScan
            // 
            this.btnScan.Location = new System.Drawing.Point(20, 45);
            this.btnScan.Name = "btnScan";
            this.btnScan.Size = new System.Drawing.Size(200, 40);
            this.btnScan.TabIndex = 1;
            this.btnScan.Text = "Проверка марки";
            this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
            // 
            // btnArchive
            // 
            this.btnArchive.Location = new System.Drawing.Point(20, 100);
            this.btnArchive.Name = "btnArchive";
            this.btnArchive.Size = new System.Drawing.Size(200, 40);
            this.btnArchive.TabIndex = 2;
            this.btnArchive.Text = "Архив";
            this.btnArchive.Click += new System.EventHandler(this.btnArchive_Click);
            // 
            // btnExport
            // 
            this.btnExport.Location = new System.Drawing.Point(20, 155);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(200, 40);
            this.btnExport.TabIndex = 3;
            this.btnExport.Text = "Выгрузка";
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnInfo
            // 
            this.btnInfo.Location = new System.Drawing.Point(20, 210);
            this.btnInfo.Name = "btnInfo";
            this.btnInfo.Size = new System.Drawing.Size(200, 40);
            this.btnInfo.TabIndex = 4;
            this.btnInfo.Text = "Информация";
            this.btnInfo.Click += new System.EventHandler(this.btnInfo_Click);
            // 
            // frmStart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.btnInfo);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.btnArchive);
            this.Controls.Add(this.btnScan);
            this.Controls.Add(this.statusBar1);
            this.Menu = this.mainMenu1;
            this.Name = "frmStart";
            this.Text = "AllaRia";
            this.Load += new System.EventHandler(this.frmStart_Load);
            this.Closed += new System.EventHandler(this.frmStart_Closed);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private AllaRia2.StatusBar statusBar1;
        private System.Windows.Forms.Button btnScan;
        private System.Windows.Forms.Button btnArchive;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.Button btnInfo;
    }
}
