/*
 * Shows the current online or offline mode as a coloured label docked at the top: Program.offline
 * picks the pink or green colour and the caption. Clicking the label opens a context menu whose
 * single item switches mode through StartProc.GoOnline. When the mode actually changes,
 * ChangeStatus is raised. Update refreshes the label from any thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AllaRia2.Infrastructure;

namespace AllaRia2
{
    internal class StatusBar : LinkLabel
    {
        private ContextMenu contextMenu1;
        private MenuItem menuItem3;
        public event EventHandler ChangeStatus;

        /// <summary>
        /// The setter discards values, so only this class changes the caption, through base.Text.
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            set
            {}
        }
        
        public StatusBar()
        {
            this.contextMenu1 = new ContextMenu();
            this.menuItem3 = new MenuItem();
        
            this.Dock = DockStyle.Top;
            this.Location = new Point(0, 0);
            this.TextAlign = ContentAlignment.TopCenter;
            
            this.ForeColor = SystemColors.ControlText;
            this.Click += new EventHandler(this.StatusBar_Click); 

            this.ContextMenu = contextMenu1;
            this.contextMenu1.MenuItems.Add(menuItem3);
            this.contextMenu1.Popup += new EventHandler(this.contextMenu1_Popup);
            
            menuItem3.Text = "Режим";
            menuItem3.Click += new EventHandler(menuItem3_Click);

            this.BackColor = Program.offline ? Color.Pink : Color.LightGreen;
            this.Size = new Size(240, 30);
            base.Text = Program.offline ? "Автономный режим" : "Режим он-лайн";
            
            // Sent to the back of the z-order so sibling controls draw over it.
            this.SendToBack();
            this.Validating += new CancelEventHandler(this.StatusBar_Validating);
        }

        private void StatusBar_Validating(object sender, CancelEventArgs e)
        {
            this.Update();
        }

        private void updateStatus(object par)
        {
            this.Update();
        }

        private void contextMenu1_Popup(object sender, EventArgs e)
        {
            // The menu item offers the opposite of the current mode each time the menu opens.
            menuItem3.Text = Program.offline ? "Перейти в он-лайн" : "Автономная работа";
        }
        
        public void Update()
        {
            // Calls from other threads are marshalled to the UI thread through Invoke and rerun
            // there.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    this.Update();
                }));
                
                return;
            }

            base.Text = Program.offline ? "Автономный режим" : "Режим он-лайн";
            this.BackColor = Program.offline ? Color.Pink : Color.LightGreen;
            
            base.Update();
        }
                
        private void menuItem3_Click(object sender, EventArgs e)
        {
            var wasOffline = Program.offline;
            StartProc.GoOnline();

            // Subscribers are notified only when GoOnline actually changed the mode.
            if (wasOffline != Program.offline)
            {
                OnChangeStatus(EventArgs.Empty);
            }

            Update();
        }
        
        public virtual void OnChangeStatus(EventArgs e)
        {
            if (this.ChangeStatus != null)
            {
                this.ChangeStatus(this, e);
            }
        }

        private void StatusBar_Click(object sender, EventArgs e)
        {
            LinkLabel label = (LinkLabel)sender;
            // A click opens the label's context menu at offset 20,20 inside the label.
            label.ContextMenu.Show(label, new Point(20, 20));
        }

        private void ab()
        {
            Update();
        }
    }
}
