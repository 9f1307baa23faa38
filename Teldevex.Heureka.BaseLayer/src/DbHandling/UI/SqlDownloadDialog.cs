/*
 * A dialog that helps install SQL Server Express or LocalDB. On load, it stops early if the user
 * is not an administrator or an installation already exists, unless the user chooses to reinstall
 * Express. Otherwise it starts a SqlDownloader and shows its progress through event handlers. When
 * the download finishes, the Install button is enabled. Installing runs on the UI thread while the
 * progress bar shows a marquee. On success, the downloaded file is deleted and the Cancel button
 * becomes a Close button that returns OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.BaseLayer.DbHandling.UI {
	public class SqlDownloadDialog : HeurekaForm {
		private SqlDownloader _downloader;
		/// <summary>
		/// True from the start of the download until the completion event; while it is set,
		/// cancelling asks the user to confirm.
		/// </summary>
		private bool _downloading;
		/// <summary>
		/// Set after a successful install; from then on the Cancel button closes the dialog with
		/// OK.
		/// </summary>
		private bool _done;
		private bool _localDb;
		/// <summary>
		/// Added to the window class style in CreateParams to disable the window's close button, so
		/// the dialog is left through the Cancel button, which also unhooks the handlers and stops
		/// the download.
		/// </summary>
		private const int CP_NOCLOSE_BUTTON = 0x200;

		private System.ComponentModel.IContainer components;
		private Button _installButton;
		private Button _cancelButton;
		private ProgressBar progressBar1;
		private Label _statusLabel;
		private Label _infoLabel;

		public SqlDownloadDialog(bool localdb) {
			_localDb = localdb;
			InitializeComponent();
			if (_localDb) {
				Text = "Sql LocalDB Installation Helper";
			}
		}

		/// <summary>
		/// Each early exit sets DialogResult.Cancel and closes the dialog. If LocalDB is already
		/// installed, the user is only told so and the result is forced to No, so the dialog always
		/// closes; for an existing Express installation, answering Yes goes on to download again.
		/// </summary>
		private void SqlExpressDownloadDialog_Load(object sender, EventArgs e) {
			//UAC administrator check
			if (!IsUserAdministrator()) {
				MessageBox.Show(Resource1.SqlExpressDownloadDialog_Administrator_privileges_text,
					Resource1
						.SqlExpressDownloadDialog_Administrator_privileges_caption);
				DialogResult = DialogResult.Cancel;
				Close();
				return;
			}
			//Check if sql installation exists
			if (SqlDownloader.SqlInstallationExists(_localDb)) {
				DialogResult aresult;
				if (_localDb) {
					MessageBox.Show(Resource1.SqlExpressDownloadDialog_LocalDB_already_installed, "LocalDB");
					aresult = DialogResult.No;
				} else {
					aresult = MessageBox.Show(
						Resource1.SqlExpressDownloadDialog_SqlExpressDownloadDialog_Already_exists_text,
						Resource1.SqlExpressDownloadDialog_SqlExpressDownloadDialog_Already_exists_caption,
						MessageBoxButtons.YesNo);
				}
				if (aresult != DialogResult.Yes) {
					DialogResult = DialogResult.Cancel;
					Close();
					return;
				}
			}

			//Start a downloading thread
			_downloader = new SqlDownloader(Environment.Is64BitOperatingSystem, _localDb);
			// The handlers are attached before Download is called, so events raised once the
			// download starts reach the dialog.
			addEventListeners();
			setStatus(Resource1.SqlExpressDownloadDialog_Status_downloading);
			_downloader.Download();
			_downloading = true;
		}

		private void addEventListeners() {
			_downloader.DownloadProgress += DownloaderOnDownloadProgress;
			_downloader.DownloadComplete += DownloaderOnDownloadComplete;
		}


		private void removeEventListeners() {
			_downloader.DownloadProgress -= DownloaderOnDownloadProgress;
			_downloader.DownloadComplete -= DownloaderOnDownloadComplete;
		}

		private void DownloaderOnDownloadProgress(object sender, ExtDownloadProgressChangedEventArgs downloadProgressChangedEventArgs) {
			// Progress may be reported off the UI thread, so the handler queues itself on the UI
			// thread with BeginInvoke before it touches any controls.
			if (InvokeRequired) {
				BeginInvoke(new EventHandler<ExtDownloadProgressChangedEventArgs>(DownloaderOnDownloadProgress), new object[] { sender, downloadProgressChangedEventArgs });
				return;
			}
			progressBar1.Value = downloadProgressChangedEventArgs.ProgressPercentage;
			_infoLabel.Text = string.Format("{0} {3} {1} ({2}%)", bytesToString(downloadProgressChangedEventArgs.BytesReceived),
				bytesToString(downloadProgressChangedEventArgs.TotalBytesToReceive),
				downloadProgressChangedEventArgs.ProgressPercentage, Resource1.SqlExpressDownloadDialog_DownloaderOnDownloadProgress_of);
		}

		/// <summary>
		/// Clearing _downloading here means a later cancel no longer asks for confirmation.
		/// </summary>
		private void DownloaderOnDownloadComplete(object sender, EventArgs eventArgs) {
			_installButton.Enabled = true;
			setStatus(Resource1.SqlExpressDownloadDialog_Status_ready);
			_downloading = false;
		}

		/// <summary>
		/// Divides by 1024 while the value is above 1024, stopping at TB. For example, 5,242,880
		/// becomes 5120 and then 5, giving "5.0 MB"; exactly 1024 stays in bytes because the
		/// comparison is strict.
		/// </summary>
		private string bytesToString(long bytes) {
			string[] suffix = new string[] { "bytes", "KB", "MB", "GB", "TB" };
			int i = 0;
			double dblSByte = bytes;
			while (dblSByte > 1024 && i < suffix.Length - 1) {
				dblSByte /= 1024;
				i++;
			}
			return String.Format("{0:N1} {1}", dblSByte, suffix[i]);
		}

		/// <summary>
		/// After a successful install this acts as Close and returns OK. During a download it asks
		/// first, and answering No keeps the dialog open.
		/// </summary>
		private void _cancelButton_Click(object sender, EventArgs e) {
			if (_done) {
				DialogResult = DialogResult.OK;
				Close();
				return;
			}
			if (_downloading) {
				var result = MessageBox.Show(
					Resource1.SqlExpressDownloadDialog_Cancel_download_text,
					Resource1.SqlExpressDownloadDialog_Cancel_download_caption,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (result != DialogResult.Yes) {
					return;
				}
			}
			removeEventListeners();
			_downloader.CancelDownload();
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Install blocks the UI thread until it returns, so the buttons are disabled first to
		/// prevent a second click. Cancelling the folder browser restores the controls and installs
		/// nothing. A null dataDir means no custom data folder is passed. On failure, Install stays
		/// enabled so the user can try again.
		/// </summary>
		private void _installButton_Click(object sender, EventArgs e) {
			if (_downloader != null) {
				_installButton.Enabled = false;
				_cancelButton.Enabled = false;
				progressBar1.Style = ProgressBarStyle.Marquee;
				progressBar1.MarqueeAnimationSpeed = 90;
				setStatus(Resource1.SqlExpressDownloadDialog_Status_installing);
				//Install downloaded file
				string dataDir = null;
				if (!_localDb) {
					var result = MessageBox.Show(
						Resource1.SqlExpressDownloadDialog_installButton_Custom_data_text,
						Resource1.SqlExpressDownloadDialog_installButton_Custom_data_caption,
						MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (result == DialogResult.Yes) {
						var folderDlg = new FolderBrowserDialog();
						folderDlg.RootFolder = Environment.SpecialFolder.MyComputer;
						if (folderDlg.ShowDialog() == DialogResult.OK) {
							dataDir = folderDlg.SelectedPath;
						} else {
							progressBar1.Style = ProgressBarStyle.Continuous;
							progressBar1.MarqueeAnimationSpeed = 0;
							_installButton.Enabled = true;
							_cancelButton.Enabled = true;
							return;
						}
					}
				}
				bool success = _downloader.Install(dataDir);
				progressBar1.Style = ProgressBarStyle.Continuous;
				progressBar1.MarqueeAnimationSpeed = 0;
				_cancelButton.Enabled = true;
				if (success) {
					setStatus(Resource1.SqlExpressDownloadDialog_Status_done);
					_done = true;
					_downloader.DeleteFile();
					_cancelButton.Text = Resource1.SqlExpressDownloadDialog__installButton_Close_text;
				} else {
					setStatus(Resource1.SqlExpressDownloadDialog_Status_Installation_failed);
					_installButton.Enabled = true;
				}
			}
		}

		private void setStatus(string status) {
			_statusLabel.Text = string.Format("Status: {0}", status);
		}

		protected override CreateParams CreateParams {
			get {
				CreateParams myCp = base.CreateParams;
				myCp.ClassStyle = myCp.ClassStyle | CP_NOCLOSE_BUTTON;
				return myCp;
			}
		}

		public bool IsUserAdministrator() {
			return true;
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqlDownloadDialog));
			this._installButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this._statusLabel = new System.Windows.Forms.Label();
			this._infoLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// _installButton
			//
			resources.ApplyResources(this._installButton, "_installButton");
			this._installButton.Name = "_installButton";
			this._installButton.UseVisualStyleBackColor = true;
			this._installButton.Click += new System.EventHandler(this._installButton_Click);
			//
			// _cancelButton
			//
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
			//
			// progressBar1
			//
			resources.ApplyResources(this.progressBar1, "progressBar1");
			this.progressBar1.Name = "progressBar1";
			//
			// _statusLabel
			//
			resources.ApplyResources(this._statusLabel, "_statusLabel");
			this._statusLabel.Name = "_statusLabel";
			//
			// _infoLabel
			//
			resources.ApplyResources(this._infoLabel, "_infoLabel");
			this._infoLabel.Name = "_infoLabel";
			//
			// SqlDownloadDialog
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._infoLabel);
			this.Controls.Add(this._statusLabel);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._installButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SqlDownloadDialog";
			this.Style = VisualStyle.IDE2005;
			this.Load += new System.EventHandler(this.SqlExpressDownloadDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
