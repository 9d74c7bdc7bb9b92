namespace AllaRia2.UI
{
    partial class Options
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
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.chkPhoto = new System.Windows.Forms.CheckBox();
            this.chkAlcCode = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Отмена";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "Сохранить";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // chkPhoto
            // 
            this.chkPhoto.Location = new System.Drawing.Point(10, 10);
            this.chkPhoto.Name = "chkPhoto";
            this.chkPhoto.Size = new System.Drawing.Size(220, 40);
            this.chkPhoto.TabIndex = 1;
            this.chkPhoto.Text = "Фото при печати протокола";
            // 
            // chkAlcCode
            // 
            this.chkAlcCode.Location = new System.Drawing.Point(10, 55);
            this.chkAlcCode.Name = "chkAlcCode";
            this.chkAlcCode.Size = new System.Drawing.Size(220, 40);
            this.chkAlcCode.TabIndex = 2;
            this.chkAlcCode.Text = "Показывать алк. код";
            // 
            // Options
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.chkAlcCode);
            this.Controls.Add(this.chkPhoto);
            this.Menu = this.mainMenu1;
            this.Name = "Options";
            this.Text = "Настройки";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.CheckBox chkPhoto;
        private System.Windows.Forms.CheckBox chkAlcCode;
    }
}
