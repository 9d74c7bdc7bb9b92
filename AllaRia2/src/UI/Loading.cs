/*
 * Shows a splash window sized to seven eighths of the primary screen's working width and 185 px
 * tall, with an icon panel, a status label and a progress bar. Callers store text or a percentage
 * in a field through SetStatus or SetProgress and call Invoke, so a handler on the UI thread
 * copies the value into the control. A percentage that matches a key of progressIcons also places
 * that icon in the next slot of a one- or two-row grid. Each time the form gains focus, ResizeForm
 * adds a caption style through the native window API and centres the window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AllaRia2.UI {
	/// <summary>
	/// Splash form with a status line, a progress bar and a panel of icons. Each icon appears when
	/// progress reaches one of the percentages listed in progressIcons.
	/// </summary>
	public class Loading : Form {
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.ProgressBar prgDownload;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Panel panel1;

		/// <summary> Required designer variable. </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Native calls from the platform's coredll; GetCapture serves only to obtain this form's
		/// window handle in ResizeForm.
		/// </summary>
		[DllImport("coredll")]
		public static extern IntPtr GetCapture();

		[DllImport("coredll")]
		public static extern IntPtr MoveWindow(IntPtr hWnd, int X, int Y, int Width, int Height
			, bool Repaint);

		[DllImport("coredll.dll")]
		public static extern int GetWindowLong(IntPtr hWnd, int nItem);

		[DllImport("coredll.dll")]
		public static extern void SetWindowLong(IntPtr hWnd, int nItem, int nValue);

		public const int GWL_STYLE = (-16);
		public const int GWL_EXSTYLE = (-20);
		public const int GWL_USERDATA = (-21);
		public const int GWL_ID = (-12);

		public const int WS_BORDER = 0x800000; // чёрная граница
		public const int WS_CAPTION = 0xC00000;

		/// <summary>
		/// Number of 44 px icon slots that fit in one row, fixed in the constructor; AddImage wraps
		/// to the second row once this many icons are placed.
		/// </summary>
		private int iconsPerRow;
		/// <summary>
		/// Window size applied by ResizeForm, which replaces the designer ClientSize each time the
		/// form gains focus.
		/// </summary>
		private Size realSize;

		public Loading() {
			InitializeComponent();
			// Keys are the exact percentages that reveal an icon; the eight entries need at least
			// eight images in imageList1 and set the panel size below.
			progressIcons.Add(10, imageList1.Images[0]);
			progressIcons.Add(20, imageList1.Images[1]);
			progressIcons.Add(30, imageList1.Images[2]);
			progressIcons.Add(40, imageList1.Images[3]);
			progressIcons.Add(50, imageList1.Images[4]);
			progressIcons.Add(80, imageList1.Images[5]);
			progressIcons.Add(90, imageList1.Images[6]);
			progressIcons.Add(100, imageList1.Images[7]);

			// Division comes before multiplication, so a 240 px working width gives 240 / 8 * 7 =
			// 210.
			realSize = new Size(Screen.PrimaryScreen.WorkingArea.Width / 8 * 7, 185);

			// With width 210: (210 - 12) / 44 = 4 slots, not more than 8 icons, so two rows: width
			// 8 / 2 * 44 + 10 = 186, height 88, left (210 - 186) / 2 = 12.
			iconsPerRow = (realSize.Width - 12) / 44;
			panel1.Width = iconsPerRow > progressIcons.Count
				? progressIcons.Count * 44 + 10
				: progressIcons.Count / 2 * 44 + 10;
				
			panel1.Height = iconsPerRow > progressIcons.Count ? 44 : 88;
			panel1.Left = (realSize.Width - panel1.Width) / 2;
			panel1.Top = 0;
			GotFocus += Loading_GotFocus;

			// The label starts just under the icon panel and matches the bar's width, which docks
			// to the bottom and so follows the form width.
			lblStatus.Top = panel1.Bottom;
			lblStatus.Left = 0;
			lblStatus.Width = prgDownload.Width;
			lblStatus.TextAlign = ContentAlignment.TopCenter;

			// Each 600 ms tick brings the form to the front again and pumps pending messages.
			timer1.Interval = 600;
			timer1.Tick += timer1_Tick;
			timer1.Enabled = true;

			prgDownload.Minimum = 0;
			prgDownload.Maximum = 100;
			Activate();
		}

		private void timer1_Tick(Object sender, EventArgs e) {
			Activate();
			Application.DoEvents();
		}

		private void Loading_GotFocus(object sender, EventArgs e) {
			ResizeForm();
		}

		private void frmUpdate_GotFocus(object sender, EventArgs e) {
			ResizeForm();
		}

		void SetStatus(object sender, EventArgs e) {
			lblStatus.Text = m_Status;
			Application.DoEvents();
		}

		string m_Status;
		public void SetStatus(string Status) {
			m_Status = Status;
			lblStatus.Invoke(new System.EventHandler(SetStatus));
		}

		private ProgressBar pb1;

		/// <summary>
		/// The bar is created once until DeleteProgressBar. Later calls return the same bar, placed
		/// 10 px above prgDownload with the same width.
		/// </summary>
		public ProgressBar AddProgressBar() {
			if(pb1 == null) {
				pb1 = new ProgressBar();
				pb1.Height = 10;
				pb1.Left = 0;
				// Height 10 at 10 px above prgDownload makes the extra bar sit flush on top of it.
				pb1.Top = prgDownload.Top - 10;
				pb1.Width = prgDownload.Width;
				Controls.Add(pb1);
			}
			return pb1;
		}

		public void DeleteProgressBar() {
			if(pb1 != null) {
				Controls.Remove(pb1);
				// Nulling pb1 makes the next AddProgressBar build a fresh bar.
				pb1 = null;
			}
			Application.DoEvents();
		}

		private Dictionary<int, Image> progressIcons = new Dictionary<int, Image>();

		public void SetProgress(int percent, string message) {
			SetProgress(percent);
			SetStatus(message);
		}

		private int placedIcons;

		/// <summary>
		/// Only an exact key adds an icon, so 45 adds none, and the same key passed twice places a
		/// second icon. prgDownload runs 0..100, so percent must stay in that range.
		/// </summary>
		public void SetProgress(int percent) {
			m_progress = percent;
			prgDownload.Invoke(new System.EventHandler(SetProgress));

			if(progressIcons.ContainsKey(percent)) {
				AddImage(progressIcons[percent]);
			}
		}

		/// <summary>
		/// placedIcons counts the icons placed so far. The first iconsPerRow icons fill the top row.
		/// Later ones go to a second row 49 px down, shifted by half the width difference between the
		/// two rows. With iconsPerRow 4 and 8 icons that shift is 0.
		/// </summary>
		private void AddImage(Image img) {
			PictureBox p = new PictureBox();
			p.BackColor = Color.Transparent;
			p.Size = new Size(32, 32);
			p.Image = img;
			panel1.Controls.Add(p);
			if(placedIcons >= iconsPerRow) {
				p.Left = 44 * (placedIcons - iconsPerRow) + (44 * iconsPerRow - 44 * (progressIcons.Count - iconsPerRow)) / 2;
				p.Top = 44 + 5;
			} else {
				p.Left = 44 * placedIcons;
				p.Top = 5;
			}
			placedIcons++;
			Application.DoEvents();
		}

		private int m_progress;
		private void SetProgress(object sender, EventArgs e) {
			prgDownload.Value = m_progress;
			Application.DoEvents();
		}

		/// <summary>
		/// y adds WorkingArea.Top because the working area may start below the screen's top edge.
		/// Setting Capture makes this form the capture window, so GetCapture returns the handle
		/// that the style change and MoveWindow use.
		/// </summary>
		private void ResizeForm() {
			int x, y;
			x = (Screen.PrimaryScreen.WorkingArea.Width - realSize.Width) / 2;
			y = (Screen.PrimaryScreen.WorkingArea.Height - realSize.Height) / 2 + Screen.PrimaryScreen.WorkingArea.Top;
			
			Capture = true;
			IntPtr hWnd = GetCapture();
			Capture = false;

			// ORs the caption bit into the current style and keeps every other bit.
			SetWindowLong(hWnd, GWL_STYLE, GetWindowLong(hWnd, GWL_STYLE) | WS_CAPTION);

			MoveWindow(hWnd, x, y, realSize.Width, realSize.Height, true);
		}


		/// <summary> Clean up any resources being used. </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				// timer1 is created without the components container, so it is disposed here
				// explicitly.
				timer1.Dispose();
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary> Required method for Designer support - do not modify the contents of this method with the code editor. </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Loading));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.timer1 = new System.Windows.Forms.Timer();
			this.lblStatus = new System.Windows.Forms.Label();
			this.prgDownload = new System.Windows.Forms.ProgressBar();
			this.imageList1 = new System.Windows.Forms.ImageList();
			this.panel1 = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// lblStatus
			// 
			this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lblStatus.Location = new System.Drawing.Point(2, 5);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(0, 30);
			// 
			// prgDownload
			// 
			this.prgDownload.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.prgDownload.Location = new System.Drawing.Point(0, 259);
			this.prgDownload.Name = "prgDownload";
			this.prgDownload.Size = new System.Drawing.Size(240, 9);
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(32, 32);
			this.imageList1.Images.Clear();
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point(32, 44);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(154, 16);
			// 
			// Loading
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.prgDownload);
			this.Controls.Add(this.lblStatus);
			this.Menu = this.mainMenu1;
			this.Name = "Loading";
			this.Text = "Загрузка...";
			this.GotFocus += new System.EventHandler(this.Loading_GotFocus);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
