/*
 * Windows Forms dialog that downloads SQL Server Express or LocalDB through SqlDownloader and then
 * runs its installer. On load it checks for an existing installation and stops or asks before
 * starting the download; progress events update the bar and byte counts, and completion enables
 * the install button. Installing blocks on SqlDownloader.Install, optionally after choosing a data
 * folder for Express, and on success deletes the downloaded file and turns the cancel button into
 * a close button. The _downloading and _done flags decide what the cancel button does.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.BaseLayer.DbHandling.UI
{
    public class SqlDownloadDialog : HeurekaForm
    {
        private SqlDownloader _downloader;
        /// <summary>
        /// True from the start of the download until DownloadComplete; while true, cancelling asks
        /// for confirmation.
        /// </summary>
        private bool _downloading;
        /// <summary>
        /// Set after a successful install; the cancel button then closes the dialog with OK.
        /// </summary>
        private bool _done;
        private bool _localDb;
        /// <summary>
        /// OR-ing this class style into the window class disables the title-bar close box, so the
        /// dialog is left only through its buttons.
        /// </summary>
        private const int CP_NOCLOSE_BUTTON = 0x200;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button _installButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.ProgressBar progressBar1;
        private Label _statusLabel;
        private Label _infoLabel;

        public SqlDownloadDialog(bool localdb)
        {
            _localDb = localdb;
            InitializeComponent();
            // Only the LocalDB variant overrides the designer title.
            if (_localDb)
            {
                Text = "Sql LocalDB Installation Helper";
            }
        }

        private void SqlExpressDownloadDialog_Load(object sender, EventArgs e)
        {
            if (!this.IsUserAdministrator())
            {
                MessageBox.Show(Resource1.SqlExpressDownloadDialog_Administrator_privileges_text,
                    Resource1.SqlExpressDownloadDialog_Administrator_privileges_caption, MessageBoxButtons.OK);
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            // For LocalDB an existing install always ends the dialog; for Express the user may
            // choose Yes to download and install again.
            if (SqlDownloader.SqlInstallationExists(_localDb))
            {
                DialogResult dlgResult;
                if (_localDb)
                {
                    MessageBox.Show(Resource1.SqlExpressDownloadDialog_LocalDB_already_installed,
                        "LocalDB", MessageBoxButtons.OK);
                    dlgResult = DialogResult.No;
                }
                else
                {
                    dlgResult = MessageBox.Show(Resource1.SqlExpressDownloadDialog_SqlExpressDownloadDialog_Already_exists_text,
                        Resource1.SqlExpressDownloadDialog_SqlExpressDownloadDialog_Already_exists_caption, MessageBoxButtons.YesNo);
                }
                if (dlgResult != DialogResult.Yes)
                {
                    DialogResult = DialogResult.Cancel;
                    Close();
                    return;
                }
            }

            // The bitness is passed so the downloader can pick the matching package.
            _downloader = new SqlDownloader(Environment.Is64BitOperatingSystem, _localDb);

            addEventListeners();

            setStatus(Resource1.SqlExpressDownloadDialog_Status_downloading);

            // The flag is set right after the call, so the call does not block until the download
            // finishes.
            _downloader.Download();

            _downloading = true;
        }

        private void addEventListeners()
        {
            _downloader.DownloadProgress += DownloaderOnDownloadProgress;
            _downloader.DownloadComplete += DownloaderOnDownloadComplete;
        }

        private void removeEventListeners()
        {
            _downloader.DownloadProgress -= DownloaderOnDownloadProgress;
            _downloader.DownloadComplete -= DownloaderOnDownloadComplete;
        }

        private void DownloaderOnDownloadProgress(
            object sender,
            ExtDownloadProgressChangedEventArgs downloadProgressChangedEventArgs)
        {
            // Progress may arrive off the UI thread; BeginInvoke re-posts the same handler to the
            // form's thread without waiting, and the control updates below run only on that
            // thread.
            if (InvokeRequired)
            {
                this.BeginInvoke(
                    new EventHandler<ExtDownloadProgressChangedEventArgs>(
                        DownloaderOnDownloadProgress), sender, downloadProgressChangedEventArgs);
                return;
            }

            progressBar1.Value = downloadProgressChangedEventArgs.ProgressPercentage;
            // Placeholder order is received, the localized "of" word, total, then percent, e.g.
            // "1.5 MB of 300.0 MB (0%)".
            _infoLabel.Text = String.Format("{0} {3} {1} ({2}%)",
                bytesToString(downloadProgressChangedEventArgs.BytesReceived),
                bytesToString(downloadProgressChangedEventArgs.TotalBytesToReceive),
                downloadProgressChangedEventArgs.ProgressPercentage, Resource1.SqlExpressDownloadDialog_DownloaderOnDownloadProgress_of);
        }


        private void DownloaderOnDownloadComplete(object sender, EventArgs eventArgs)
        {
            // Install becomes available only here, so an install cannot start before the download
            // has completed.
            _installButton.Enabled = true;
            setStatus(Resource1.SqlExpressDownloadDialog_Status_ready);
            _downloading = false;
        }

        private string bytesToString(long bytes)
        {
            var Suffix = new[] { "bytes", "KB", "MB", "GB", "TB" };
            int i;
            double dblBytes = bytes;
            // Divides by 1024 while the value exceeds 1024 and a larger suffix remains: 1,536,000
            // goes to 1500 then 1.46, giving "1.5 MB"; exactly 1024 stays "1,024.0 bytes", and
            // values beyond TB keep the TB suffix.
            for (i = 0; dblBytes > 1024.0 && i < Suffix.Length - 1;
                    dblBytes /= 1024.0, i++)
            {
            }

            return String.Format("{0:N1} {1}", dblBytes, Suffix[i]);
        }

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            if (_done)
            {
                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            // With no download running, for example after it completed but before installing, the
            // dialog closes without asking.
            if (!_downloading || MessageBox.Show(Resource1.SqlExpressDownloadDialog_Cancel_download_text,
                    Resource1.SqlExpressDownloadDialog_Cancel_download_caption,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Handlers are detached before cancelling so no late progress event reaches a
                // closing form.
                removeEventListeners();
                _downloader.CancelDownload();
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        private void _installButton_Click(object sender, EventArgs e)
        {
            if (_downloader != null)
            {
                _installButton.Enabled = false;
                _cancelButton.Enabled = false;
                // Marquee style shows activity while Install runs, since it gives no percentage.
                progressBar1.Style = ProgressBarStyle.Marquee;
                progressBar1.MarqueeAnimationSpeed = 90;
                setStatus(Resource1.SqlExpressDownloadDialog_Status_installing);
                string path = null;
                // Only the Express install offers a custom data folder; LocalDB always passes a
                // null path.
                if (!_localDb)
                {
                    if (MessageBox.Show(Resource1.SqlExpressDownloadDialog_installButton_Custom_data_text,
                        Resource1.SqlExpressDownloadDialog_installButton_Custom_data_caption, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        var dlg = new FolderBrowserDialog();
                        dlg.RootFolder = System.Environment.SpecialFolder.MyComputer;

                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            path = dlg.SelectedPath;
                        }
                        else
                        {
                            // Cancelling the folder choice restores the pre-install UI and returns
                            // without installing.
                            progressBar1.Style = ProgressBarStyle.Blocks;
                            progressBar1.MarqueeAnimationSpeed = 0;
                            _installButton.Enabled = true;
                            _cancelButton.Enabled = true;
                            return;
                        }
                    }
                }
                // A null path is passed when no custom folder was chosen.
                var success = _downloader.Install(path);
                progressBar1.Style = ProgressBarStyle.Blocks;
                progressBar1.MarqueeAnimationSpeed = 0;
                _cancelButton.Enabled = true;
                if (success)
                {
                    setStatus(Resource1.SqlExpressDownloadDialog_Status_done);
                    _done = true;
                    // The downloaded file is deleted only after success, so a failed install can
                    // be retried with the same file.
                    _downloader.DeleteFile();
                    _cancelButton.Text = Resource1.SqlExpressDownloadDialog__installButton_Close_text;
                }
                else
                {
                    setStatus(Resource1.SqlExpressDownloadDialog_Status_Installation_failed);
                    // Re-enabling install allows another attempt; _done stays false, so cancel
                    // still closes with Cancel.
                    _installButton.Enabled = true;
                }
            }
        }

        private void setStatus(string status)
        {
            _statusLabel.Text = String.Format("Status: {0}", status);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams parameters = base.CreateParams;
                parameters.ClassStyle = parameters.ClassStyle | CP_NOCLOSE_BUTTON;
                return parameters;
            }
        }

        public bool IsUserAdministrator()
        {
            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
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
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SqlDownloadDialog";
            this.Style = (Crownwood.DotNetMagic.Common.VisualStyle)2;
            this.Load += new System.EventHandler(this.SqlExpressDownloadDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
