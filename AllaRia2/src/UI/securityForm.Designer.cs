namespace AllaRia2.UI
{
    partial class securityForm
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
            this.label1 = new System.Windows.Forms.Label();
            this.rbPositive = new System.Windows.Forms.RadioButton();
            this.rbNegative = new System.Windows.Forms.RadioButton();
            this.rbNotDone = new System.Windows.Forms.RadioButton();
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
            this.menuItem2.Text = "ОК";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(240, 40);
            this.label1.Text = "Результат проверки детектором спецзащиты:";
            // 
            // rbPositive
            // 
            this.rbPositive.Location = new System.Drawing.Point(10, 50);
            this.rbPositive.Name = "rbPositive";
            this.rbPositive.Size = new System.Drawing.Size(220, 25);
            this.rbPositive.TabIndex = 1;
            this.rbPositive.Text = "Положительное";
            // 
            // rbNegative
            // 
            this.rbNegative.Location = new System.Drawing.Point(10, 80);
            this.rbNegative.Name = "rbNegative";
            this.rbNegative.Size = new System.Drawing.Size(220, 25);
            this.rbNegative.TabIndex = 2;
            this.rbNegative.Text = "Отрицательное";
            // 
            // rbNotDone
            // 
            this.rbNotDone.Checked = true;
            this.rbNotDone.Location = new System.Drawing.Point(10, 110);
            this.rbNotDone.Name = "rbNotDone";
            this.rbNotDone.Size = new System.Drawing.Size(220, 25);
            this.rbNotDone.TabIndex = 3;
            this.rbNotDone.Text = "Не проводилось";
            // 
            // securityForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.rbNotDone);
            this.Controls.Add(this.rbNegative);
            this.Controls.Add(this.rbPositive);
            this.Controls.Add(this.label1);
            this.Menu = this.mainMenu1;
            this.Name = "securityForm";
            this.Text = "Детектор спецзащиты";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rbPositive;
        private System.Windows.Forms.RadioButton rbNegative;
        private System.Windows.Forms.RadioButton rbNotDone;
    }
}
