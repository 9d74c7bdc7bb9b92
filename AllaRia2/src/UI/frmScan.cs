/*
 * Reads mark barcodes with a handheld scanner and lists recent check results. On load it gets a
 * scanner from LibUtils, unless running in an emulator, arms it for PDF417 and fills the history.
 * A valid PDF417 starts a MarkRequest kept in the request field; when its first two digits are 19
 * or more, the scanner switches to DataMatrix and the second scan completes the same request.
 * DoScan runs GetMarkInfo on a worker thread while pumping messages, then ShowResult opens
 * frmMarkInfo modally, refreshes the history and rearms PDF417.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AllaRia.ScanLib;
using AllaRia2.BL;
using AllaRia2.Hardware;

namespace AllaRia2.UI {
	public class frmScan : System.Windows.Forms.Form {

		AutoResetEvent waitHandler = new AutoResetEvent(true);

		private System.ComponentModel.IContainer components;

		private MainMenu mainMenu1;
		private ListView listView1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Panel pnlHistory;
		private Panel pnlMessage;
		private ProgressBar msgProgress;
		private Label label1;
		private Label label2;
		private Label msgTitle;
		private TextBox msgBody;

		/// <summary>
		/// Shared by all instances and read once on the first HistoryView, so the list shows only
		/// checks with a higher id, made after that point in this process.
		/// </summary>
		static int last_id = -1;

		public frmScan() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			listView1.View = System.Windows.Forms.View.Details;
			listView1.Columns.Add("Запрос", 40, HorizontalAlignment.Left);
			listView1.Columns.Add("Информация", -2, HorizontalAlignment.Left);

			pnlHistory.Visible = false;
			pnlHistory.Dock = DockStyle.Fill;
			pnlMessage.Visible = false;
			pnlMessage.BringToFront();
			msgProgress.Visible = false;
		}

		#region helper methods

		/// <summary>
		/// Stopping the scanner and detaching the handler before Clear keeps further scans from
		/// reaching this form; setting DialogResult closes a modally shown form.
		/// </summary>
		private void FormExit() {
			if(scanner != null) {
				scanner.Stop();
				scanner.OnScan -= new System.EventHandler<AllaRia.ScanLib.ScanEventArgs>(scanner_OnScan);
				Thread.Sleep(50);
				scanner.Clear();
			}
			HideMsg();
			DialogResult = DialogResult.Cancel;
		}

		private void menuItem2_Click(object sender, System.EventArgs e) {
			FormExit();
		}

		iBarScan scanner;

		public bool auto;

		private void frmScan_Load(object sender, EventArgs e) {
			if(!Program.Info.isEmulator) {
				if(scanner == null) {
					try {
						scanner = LibUtils.GetScanner();

						if(scanner != null) {
							scanner.OnScan += new System.EventHandler<AllaRia.ScanLib.ScanEventArgs>(scanner_OnScan);
						} else {
							MessageBox.Show("Не удалось инициализировать сканер. Сканирование недоступно.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
							// Returning here also skips HistoryView; in an emulator the history is
							// still shown.
							return;
						}
					} catch(Exception) {
						MessageBox.Show("Не удалось инициализировать сканер. Сканирование недоступно.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						return;
					}
				}
				ScanInit(SCANTYPES.PDF417);
			} else {
				MessageBox.Show("Запуск в эмуляторе. Сканирование недоступно.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
			HistoryView();
		}

		/// <summary>
		/// Holds the PDF417 half between the two scans; the DataMatrix branch of scanner_OnScan
		/// writes into it.
		/// </summary>
		MarkRequest request;

		void ShowMsg(string message, string title) {
			msgTitle.Text = title;
			msgBody.Text = message;
			pnlMessage.Visible = true;
			pnlMessage.BringToFront();
		}

		void HideMsg() {
			msgProgress.Visible = false;
			if(msgTimer != null) {
				msgTimer.Dispose();
			}
			msgTimer = null;
			pnlMessage.Hide();
		}


		System.Threading.Timer msgTimer;

		/// <summary>
		/// Runs only after ShowProgress has made the bar visible. The callback fires on a
		/// thread-pool thread, so msgProgressTick marshals itself to the UI thread.
		/// </summary>
		void StartProgress(int interval) {
			if(!msgProgress.Visible)
				return;

			TimerCallback callback = (object c) => { msgProgressTick(); };
			msgTimer = new System.Threading.Timer(callback, null, interval, interval);
		}

		void msgProgressTick() {
			if(msgProgress.InvokeRequired) {
				msgProgress.Invoke((Action)delegate { msgProgressTick(); });
				return;
			}
			// Counts up one per tick and wraps to 0: with maximum 100 and a 300 ms interval, one
			// sweep takes 101 ticks, about 30 s.
			msgProgress.Value = (msgProgress.Value == msgProgress.Maximum)
				? 0
				: msgProgress.Value + 1;
			Application.DoEvents();
		}

		void SetProgress(int value) {
			if(!msgProgress.Visible) return;

			if(msgProgress.InvokeRequired) {
				msgProgress.Invoke((Action)delegate { SetProgress(value); });
				return;
			}
			if(value > msgProgress.Maximum) {
				msgProgress.Maximum = value;
			}
			msgProgress.Value = value;
			Application.DoEvents();
		}

		void ShowProgress(int max) {
			if(msgProgress.InvokeRequired) {
				msgProgress.Invoke((Action)delegate { ShowProgress(max); });
				return;
			}
			msgProgress.Maximum = max;
			msgProgress.Value = msgProgress.Minimum;
			msgProgress.Visible = true;
			Application.DoEvents();
		}

		public void HistoryView() {
			ShowMsg("Загрузка...", "");
			if(last_id < 0) {
				last_id = Program.db.Instance.getMaxCheckId();
			}

			listView1.Visible = false;
			// Only rows with an id above last_id pass FillListView, so pnlHistory shows only when
			// at least one of the 50 rows passes.
			DataTable dt = Program.db.getLastRecords(50);
			FillListView(dt);
			pnlHistory.Visible = listView1.Items.Count > 0;
			pnlHistory.BringToFront();
			HideMsg();
			listView1.Visible = true;
			Application.DoEvents();
		}

		internal void FillListView(DataTable data) {
			listView1.Items.Clear();
			foreach(DataRow row in data.Rows) {
				if((int)(row["id"]) > last_id) {
					string[] entries = { row["id"].ToString(), DisplayReq(row) };
					System.Windows.Forms.ListViewItem li = listView1.Items.Add(new ListViewItem(entries));
					// Statuses Автоном and Неполучен turn the row grey and Ошибка pink; other
					// statuses keep the default colour.
					switch(Convert.ToInt32(row["status"])) {
						case (int)DBWork.checkStatus.Автоном:
						case (int)DBWork.checkStatus.Неполучен:
							li.BackColor = System.Drawing.Color.LightGray;
							break;
						case (int)DBWork.checkStatus.Ошибка:
							li.BackColor = System.Drawing.Color.Pink;
							break;
						default:
							break;
					}
				}
			}
		}

		/// <summary>
		/// With a DataMatrix present, the list shows its first 16 characters when it starts with
		/// "1", otherwise its first 15. Without one, status Получен shows the mark number and other
		/// statuses show PDF417 characters 20..45.
		/// </summary>
		private static string DisplayReq(DataRow row) {
			string dm = row["dm"].ToString();
			if(dm == string.Empty) {
				if(Convert.ToInt32(row["status"]) != (int)DBWork.checkStatus.Получен) {
					// The pdf value needs at least 46 characters, or Substring throws.
					return row["pdf"].ToString().Substring(20, 26);
				} else {
					return getMarkNumToString(Convert.ToInt32(row["nid"]));
				}
			}
			// Takes 7 + 9 = 16 characters for a value starting with "1" and 7 + 8 = 15 otherwise.
			return dm.Substring(0, 7 + (dm.StartsWith("1") ? 9 : 8));
		}

		private static string getMarkNumToString(int nid) {
			DataRow row = Program.db.getMarkNumById(nid);
			// An Added row counts as a failed lookup; otherwise marktype 1, series 2 and number 3
			// give "1-23".
			if(row.RowState == DataRowState.Added) {
				return "Ошибка БД";
			} else {
				return string.Format("{0}-{1}{2}"
					, row["marktype"]
					, row["series"]
					, row["number"]);
			}
		}
		#endregion

		/// <summary>
		/// Every decoder is switched off first, so only the chosen symbology is read within its
		/// length limits; CODE128 and TEST leave all decoders off.
		/// </summary>
		private void ScanInit(SCANTYPES type) {
			scanner.Enable();
			scanner.DisableAllDecoders();
			switch(type) {
				case SCANTYPES.DATAMATRIX:
					scanner.EnableDecoder(SCANTYPES.DATAMATRIX);
					scanner.SetMinLength(SCANTYPES.DATAMATRIX, 15);
					scanner.SetMaxLength(SCANTYPES.DATAMATRIX, 34);
					break;
				case SCANTYPES.PDF417:
					scanner.EnableDecoder(SCANTYPES.PDF417);
					scanner.SetMinLength(SCANTYPES.PDF417, 40);
					scanner.SetMaxLength(SCANTYPES.PDF417, 90);
					break;
				case SCANTYPES.CODE128:
					break;
				case SCANTYPES.TEST:
					break;
			}
			Thread.Sleep(50);
			scanner.Scan();
		}

		private void scanner_OnScan(object sender, ScanEventArgs e) {
			// Only the first entry is examined; a no-read does nothing, and any result other than
			// success throws with the result's name.
			switch(e.ScanDataCollection.First().Result) {
				case AllaRia.ScanLib.Results.E_WIAUSBMGR_NO_READ:
					break;
				case AllaRia.ScanLib.Results.SUCCESS: {
						ScanData resultData = e.ScanDataCollection.First();
						if(resultData.Type == SCANTYPES.PDF417) {
							string msg = MarkHelper.CheckPdfFormat(resultData.Text);
							// On a format error the message is shown and the scanner rearmed, with
							// request left unchanged.
							if(!String.IsNullOrEmpty(msg)) {
								MessageBox.Show(msg);
								scanner.Scan();
								return;
							}
							request = new MarkRequest();
							request.Pdf417 = resultData.Text;
							// Moves the first 8 characters to the end: "F300240022N..." becomes
							// "22N...F3002400".
							if(request.Pdf417.StartsWith("F300240022N")) { // конвертируем старый формат pdf
								request.Pdf417 = request.Pdf417.Substring(8) + "F3002400";
							}
							scanner.Stop();
							// The first two characters must be digits, or Convert throws; below 19
							// the PDF417 alone is sent.
							if(Convert.ToInt32(request.Pdf417.Substring(0, 2)) < 19) {
								DoScan(request);
							} else {
								ScanInit(SCANTYPES.DATAMATRIX);
								ShowMsg("Сканируйте второй ШК", "DataMatrix");
							}
						} else {
							// Any non-PDF417 read counts as the second step, so request must
							// already hold the PDF417.
							string msg = MarkHelper.CheckDMFormat(resultData.Text);
							if(!String.IsNullOrEmpty(msg)) {
								MessageBox.Show(msg);
								scanner.Scan();
								return;
							}
							request.DM = resultData.Text;
							scanner.Stop();
							DoScan(request);
						}
					}
					break;

				default: {
						string errMess = e.ScanDataCollection.First().Result.ToString("g");
						throw new Exception(errMess);
					}
			}
		}

		private void DoScan(MarkRequest request) {
			menuItem2.Enabled = false;
			//Запрос в ФСРАР
			ShowMsg("Производится запрос", "Запрос в ФСРАР");
			ShowProgress(100);
			StartProgress(300);
			// GetMarkInfo must signal request.waitHandler. The loop polls it with a zero timeout
			// and pumps messages, which also lets the progress timer's Invoke calls run on this UI
			// thread.
			Thread thread = new Thread(request.GetMarkInfo);
			thread.Start();
			//используя эту конструкцию мы будем ожидать выполнение потока
			//и не будем зависать в приложении
			while(!request.waitHandler.WaitOne(0, false)) {
				Application.DoEvents();
			}
			HideMsg();
			ShowResult(request);
			if(auto) {
				FormExit();
			} else {
				menuItem2.Enabled = true;
			}
		}

		private void ShowResult(MarkRequest mark) {
			frmMarkInfo frm = new frmMarkInfo(mark);
			frm.auto = auto;
			Hide();
			frm.ShowDialog();
			Show();
			HistoryView();
			ScanInit(SCANTYPES.PDF417);
		}

		private void menuItem1_Click(object sender, System.EventArgs e) {

		}

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.listView1 = new System.Windows.Forms.ListView();
			this.pnlHistory = new System.Windows.Forms.Panel();
			this.pnlMessage = new System.Windows.Forms.Panel();
			this.msgBody = new System.Windows.Forms.TextBox();
			this.msgTitle = new System.Windows.Forms.Label();
			this.msgProgress = new System.Windows.Forms.ProgressBar();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.pnlHistory.SuspendLayout();
			this.pnlMessage.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = " ";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "Назад";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// listView1
			// 
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(100, 100);
			this.listView1.TabIndex = 0;
			// 
			// pnlHistory
			// 
			this.pnlHistory.Controls.Add(this.listView1);
			this.pnlHistory.Location = new System.Drawing.Point(23, 38);
			this.pnlHistory.Name = "pnlHistory";
			this.pnlHistory.Size = new System.Drawing.Size(100, 100);
			// 
			// pnlMessage
			// 
			this.pnlMessage.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.pnlMessage.Controls.Add(this.msgBody);
			this.pnlMessage.Controls.Add(this.msgTitle);
			this.pnlMessage.Controls.Add(this.msgProgress);
			this.pnlMessage.Location = new System.Drawing.Point(36, 86);
			this.pnlMessage.Name = "pnlMessage";
			this.pnlMessage.Size = new System.Drawing.Size(169, 97);
			this.pnlMessage.Visible = false;
			// 
			// msgBody
			// 
			this.msgBody.BackColor = System.Drawing.SystemColors.Info;
			this.msgBody.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.msgBody.Dock = System.Windows.Forms.DockStyle.Fill;
			this.msgBody.ForeColor = System.Drawing.SystemColors.InfoText;
			this.msgBody.Location = new System.Drawing.Point(0, 20);
			this.msgBody.Multiline = true;
			this.msgBody.Name = "msgBody";
			this.msgBody.Size = new System.Drawing.Size(169, 67);
			this.msgBody.TabIndex = 2;
			this.msgBody.Text = "Text";
			this.msgBody.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// msgTitle
			// 
			this.msgTitle.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.msgTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this.msgTitle.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.msgTitle.Location = new System.Drawing.Point(0, 0);
			this.msgTitle.Name = "msgTitle";
			this.msgTitle.Size = new System.Drawing.Size(169, 20);
			this.msgTitle.Text = "title";
			this.msgTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// msgProgress
			// 
			this.msgProgress.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.msgProgress.Location = new System.Drawing.Point(0, 87);
			this.msgProgress.Name = "msgProgress";
			this.msgProgress.Size = new System.Drawing.Size(169, 10);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(27, 210);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(186, 20);
			this.label1.Text = "Готов к работе";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(29, 230);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(182, 20);
			this.label2.Text = "Сканируйте марку";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// frmScan
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pnlMessage);
			this.Controls.Add(this.pnlHistory);
			this.Menu = this.mainMenu1;
			this.Name = "frmScan";
			this.Text = "Сканирование";
			this.Load += new System.EventHandler(this.frmScan_Load);
			this.pnlHistory.ResumeLayout(false);
			this.pnlMessage.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
