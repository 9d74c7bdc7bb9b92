using System;
using System.Windows.Forms;
using AllaRia2.Infrastructure;
using AllaRia2.Infrastructure.Messaging;

namespace AllaRia2.UI
{
    /// <summary>
    /// The main window. Besides its buttons it listens to the command queue: another program may
    /// ask for one check (CMD_EXECUTE_SCANONE) and is answered when the scan window closes.
    /// </summary>
    public partial class frmStart : Form
    {
        private AllaRiaCommandQueue queue;

        public frmStart()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The queue is created once the window exists, so BeginInvoke from its thread has a handle.
        /// </summary>
        private void frmStart_Load(object sender, EventArgs e)
        {
            queue = new AllaRiaCommandQueue(true);
            queue.CommandRecieved += queue_CommandRecieved;
        }

        private void frmStart_Closed(object sender, EventArgs e)
        {
            if (queue != null)
            {
                queue.Dispose();
                queue = null;
            }
        }

        // Comes from the queue's thread.
        private void queue_CommandRecieved(AllaRiaCommandQueue.AllaRiaCommand msg)
        {
            if (msg.Command == AllaRiaCommandQueue.CMD_EXECUTE_SCANONE)
                BeginInvoke(new EventHandler(ScanOne), this, EventArgs.Empty);
        }

        private void ScanOne(object sender, EventArgs e)
        {
            using (var frm = new frmScan() { auto = true })
                frm.ShowDialog();
            if (queue != null)
                queue.SendScanOneCompleted();
        }

        private void btnScan_Click(object sender, EventArgs e)
        {
            using (var frm = new frmScan())
                frm.ShowDialog();
        }

        private void btnArchive_Click(object sender, EventArgs e)
        {
            using (var frm = new frmArchive())
                frm.ShowDialog();
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            using (var frm = new frmExport())
                frm.ShowDialog();
        }

        private void btnInfo_Click(object sender, EventArgs e)
        {
            try
            {
                MessageBox.Show(Tools.GetSplashInfo(), "Информация");
            }
            catch (Exception ex)
            {
                StartProc.SendError(ex);
            }
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
