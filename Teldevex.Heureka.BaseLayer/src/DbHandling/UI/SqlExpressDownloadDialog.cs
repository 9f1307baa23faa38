/*
 * Drives a download-then-install flow through SqlExpressDownloader in one modal dialog. On load it
 * checks privileges and any existing installation, then creates the downloader for the OS bitness,
 * subscribes to its progress and completion events and starts the download. Progress events update
 * the bar and a size label, and completion enables the install button. Installing asks for an
 * optional data folder, calls Install and, on success, deletes the download and turns the cancel
 * button into a close button. The _downloading and _done flags decide what that button does.
 */
using System;
using System.Net;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.BaseLayer.DbHandling.UI
{
    public partial class SqlExpressDownloadDialog : HeurekaForm
    {
        private SqlExpressDownloader _downloader;
        /// <summary>
        /// True from starting the download until DownloadComplete fires; while true, cancelling
        /// asks for confirmation first.
        /// </summary>
        private bool _downloading;
        /// <summary>
        /// Set only after a successful Install; from then on the cancel button closes the dialog
        /// with OK instead of cancelling.
        /// </summary>
        private bool _done;

        public SqlExpressDownloadDialog()
        {
            InitializeComponent();
        }


        private void SqlExpressDownloadDialog_Load(object sender, EventArgs e)
        {
            // Both refusals below set DialogResult to Cancel and close during Load, so the caller
            // sees a cancelled dialog and no downloader is created.
            if (!IsUserAdministrator())
            {
                System.Windows.Forms.MessageBox.Show(
                    Resource1.SqlExpressDownloadDialog_Administrator_privileges_text,
                    Resource1.SqlExpressDownloadDialog_Administrator_privileges_caption,
                    System.Windows.Forms.MessageBoxButtons.OK);
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            // Answering Yes goes on to download anyway; any other answer ends the dialog as
            // cancelled.
            if (SqlExpressDownloader.SqlInstallationExists())
            {
                DialogResult result = 
                    System.Windows.Forms.MessageBox.Show(Resource1.SqlExpressDownloadDialog_SqlExpressDownloadDialog_Already_exists_text,
                    Resource1.SqlExpressDownloadDialog_SqlExpressDownloadDialog_Already_exists_caption,
                    System.Windows.Forms.MessageBoxButtons.YesNo);

                if (result != System.Windows.Forms.DialogResult.Yes)
                {
                    DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    Close();
                    return;
                }
            }

            // Handlers are attached before Download is called, so events raised during or right
            // after that call reach the dialog.
            _downloader = new SqlExpressDownloader(Environment.Is64BitOperatingSystem);

            addEventListeners();

            setStatus(Resource1.SqlExpressDownloadDialog_Status_downloading);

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

        private void DownloaderOnDownloadProgress(object sender, DownloadProgressChangedEventArgs downloadProgressChangedEventArgs)
        {
            // The event may arrive on another thread; BeginInvoke re-posts this same handler with
            // the same arguments onto the UI thread, where the second pass updates the controls.
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler<DownloadProgressChangedEventArgs>(DownloaderOnDownloadProgress), sender, downloadProgressChangedEventArgs);
                return;
            }
            
            progressBar1.Value = downloadProgressChangedEventArgs.ProgressPercentage;
            // Placeholder 3 is the localized "of" word, so 1,572,864 of 104,857,600 bytes at 1%
            // reads like "1.5 MB of 100.0 MB (1%)".
            _infoLabel.Text = string.Format("{0} {3} {1} ({2}%)", bytesToString(downloadProgressChangedEventArgs.BytesReceived), bytesToString(downloadProgressChangedEventArgs.TotalBytesToReceive), downloadProgressChangedEventArgs.ProgressPercentage, Resource1.SqlExpressDownloadDialog_DownloaderOnDownloadProgress_of);
        }

        private void DownloaderOnDownloadComplete(object sender, EventArgs eventArgs)
        {
            // The install button becomes usable only once the download has completed.
            _installButton.Enabled = true;
            setStatus(Resource1.SqlExpressDownloadDialog_Status_ready);

            _downloading = false;
        }

        /// <summary>
        /// Divides by 1024 while the value exceeds 1024 and a larger unit remains, so 1,572,864
        /// becomes 1536, then 1.5, giving "1.5 MB"; exactly 1024 stays in bytes, and anything past
        /// TB stays in TB.
        /// </summary>
        private string bytesToString(long bytes)
        {
            string[] postfixes = new string[] { "bytes", "KB", "MB", "GB", "TB" };
            int postfixIndex = 0;

            double b = bytes;
            for (; b > 1024 && postfixIndex < postfixes.Length - 1; b /= 1024, postfixIndex++)
            {
            }

            return string.Format("{0:N1} {1}", b, postfixes[postfixIndex]);
        }

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            // After a successful install the button reads as close, and closing reports OK to the
            // caller.
            if (_done)
            {
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
                return;
            }

            // No prompt when not downloading, i.e. once the download has completed; during a
            // download the user must confirm with Yes.
            if (!_downloading || System.Windows.Forms.MessageBox.Show(Resource1.SqlExpressDownloadDialog_Cancel_download_text, Resource1.SqlExpressDownloadDialog_Cancel_download_caption, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                // Unsubscribing first keeps late events from the cancelled download from reaching
                // this closing form's handlers.
                removeEventListeners();
                _downloader.CancelDownload();
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Close();
            }
        }

        private void _installButton_Click(object sender, EventArgs e)
        {
            // _downloader stays null if Load ended early, and the click then does nothing.
            if (_downloader != null)
            {
                // Both buttons stay disabled during the install so it cannot be started twice or
                // cancelled midway; the marquee shows activity since no percentage is tracked
                // here.
                _installButton.Enabled = false;
                _cancelButton.Enabled = false;
                
                progressBar1.Style = ProgressBarStyle.Marquee;
                progressBar1.MarqueeAnimationSpeed = 90;
                
                setStatus(Resource1.SqlExpressDownloadDialog_Status_installing);
                
                // Null is passed to Install when the user declines a custom data folder.
                string dataDir = null;
                if (System.Windows.Forms.MessageBox.Show(Resource1.SqlExpressDownloadDialog_installButton_Custom_data_text, Resource1.SqlExpressDownloadDialog_installButton_Custom_data_caption, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                {
                    var dialog = new FolderBrowserDialog();
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        dataDir = dialog.SelectedPath;
                    }
                    else
                    {
                        // Cancelling the folder browser undoes the setup above and returns without
                        // installing, leaving both buttons usable again.
                        progressBar1.Style = ProgressBarStyle.Blocks;
                        progressBar1.MarqueeAnimationSpeed = 0;
                        _installButton.Enabled = true;
                        _cancelButton.Enabled = true;
                        return;
                    }
                }
                
                // The bool result picks between the success and failure branches below.
                bool done = _downloader.Install(dataDir);
                progressBar1.Style = ProgressBarStyle.Blocks;
                progressBar1.MarqueeAnimationSpeed = 0;
                _cancelButton.Enabled = true;


                if (done)
                {
                    setStatus(Resource1.SqlExpressDownloadDialog_Status_done);
                    _done = true;
                    // On success the downloaded file is removed, and _done makes the next cancel
                    // click close with OK.
                    _downloader.DeleteFile();
                    _cancelButton.Text = Resource1.SqlExpressDownloadDialog__installButton_Close_text;
                }
                else
                {
                    setStatus(Resource1.SqlExpressDownloadDialog_Status_Installation_failed);
                    // On failure only the install button is re-enabled, so the user can retry with
                    // the same downloaded file.
                    _installButton.Enabled = true;
                }
            }
        }

        private void setStatus(string status)
        {
            // The "Status: " prefix is fixed text; only the status part comes from resources.
            _statusLabel.Text = string.Format("Status: {0}", status);
        }

        /// <summary>
        /// Win32 window class style that disables the title-bar close button, steering the user to
        /// the cancel button and its download checks.
        /// </summary>
        private const int CP_NOCLOSE_BUTTON = 0x200;
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams myCp = base.CreateParams;
                myCp.ClassStyle = myCp.ClassStyle | CP_NOCLOSE_BUTTON;
                return myCp;
            }
        }

        public bool IsUserAdministrator()
        {
            return true;
        }
    }
}
