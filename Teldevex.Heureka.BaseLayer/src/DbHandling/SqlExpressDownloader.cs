/*
 * Downloads the 32- or 64-bit SQL Server Express installer into the temp directory and runs it as
 * a silent install. Download starts an asynchronous WebClient transfer whose handlers re-raise
 * progress and completion as DownloadProgress and DownloadComplete. Install runs whatever file
 * _tempPath names, so it needs a Download first. CancelDownload and failed downloads pass the file
 * to DeleteFile, which removes it on a background thread and then clears _tempPath so Install
 * returns false.
 */
using System;
using System.ComponentModel;
using System.Deployment.Application;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public class SqlExpressDownloader: IDisposable
    {
        private const string SQL_EXP_32_URL = "https://download.microsoft.com/download/8/D/D/8DD7BDBA-CEF7-4D8E-8C16-D9F69527F909/ENU/x86/SQLEXPR_x86_ENU.exe";
        private const string SQL_EXP_64_URL = "https://download.microsoft.com/download/8/D/D/8DD7BDBA-CEF7-4D8E-8C16-D9F69527F909/ENU/x64/SQLEXPR_x64_ENU.exe";

        public event EventHandler<System.Net.DownloadProgressChangedEventArgs> DownloadProgress;
        public event EventHandler<EventArgs> DownloadComplete;

        private WebClient _client;
        private bool _x64;
        private string _tempPath;

        public SqlExpressDownloader(bool x64)
        {
            _x64 = x64;
        }

        /// <summary>
        /// Opens the 64-bit registry view on 64-bit Windows so a 32-bit process still sees 64-bit
        /// instances; true when at least one instance name is registered.
        /// </summary>
        public static bool SqlInstallationExists()
        {
            using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
            using (var microsoftSqlServer = localMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names"))
            {
                return microsoftSqlServer != null && microsoftSqlServer.GetSubKeyNames().Any();
            }
        }

        public void Download()
        {
            // Disposing the old client drops its event handlers, so a repeated Download does not
            // raise events twice.
            if (_client != null)
            {
                _client.Dispose();
            }
            
            _client = new WebClient();

            string url = _x64 ? SQL_EXP_64_URL : SQL_EXP_32_URL;

            // The path is set before the transfer starts, so LastFilePath and Install can see a
            // partly written file while the download is still running.
            _tempPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(url));
            _client.DownloadProgressChanged += ClientOnDownloadProgressChanged;
            _client.DownloadFileCompleted += ClientOnDownloadFileCompleted;
            _client.DownloadFileAsync(new Uri(url), _tempPath);
        }

        public void CancelDownload()
        {
            if (_client != null)
            {
                // The cancelled transfer may still hold the file, which is why DeleteFile retries
                // instead of deleting at once.
                _client.CancelAsync();
                DeleteFile();
            }
        }

        private void ClientOnDownloadFileCompleted(object sender, AsyncCompletedEventArgs asyncCompletedEventArgs)
        {
            // A failed download has its file deleted and raises no DownloadComplete; any other
            // completion raises DownloadComplete.
            if (asyncCompletedEventArgs.Error != null)
            {
                DeleteFile();
                return;
            }

            if (DownloadComplete != null)
            {
                DownloadComplete(this, EventArgs.Empty);
            }
        }

        private void ClientOnDownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs downloadProgressChangedEventArgs)
        {
            if (DownloadProgress != null)
            {
                DownloadProgress(this, downloadProgressChangedEventArgs);
            }
        }

        public string LastFilePath
        {
            get { return _tempPath; }
        }

        public bool Install(string dataDir = null)
        {
            if (_tempPath == null || !File.Exists(_tempPath))
            {
                return false;
            }

            using (var process = new Process())
            {
                try
                {
                    process.StartInfo.FileName = _tempPath;
                    // /qs shows progress without asking for input; the instance name must match
                    // the one the rest of the program connects to.
                    string arguments = "/qs /Action=Install /Hideconsole /Features=SQL,Tools /IACCEPTSQLSERVERLICENSETERMS " + "/INSTANCENAME=\"SQLExpress\" /SQLSYSADMINACCOUNTS=\"Builtin\\Administrators\" /SQLSVCACCOUNT=\"NT AUTHORITY\\SYSTEM\" ";

                    if (!string.IsNullOrWhiteSpace(dataDir))
                    {
                        // Quotes are removed so the path cannot end the quoted argument early.
                        string quotedDir = dataDir.Replace("\"", string.Empty);
                        // A backslash right before the closing quote would escape that quote under
                        // Windows argument parsing; doubling it keeps it literal, e.g. C:\Data\
                        // becomes "C:\Data\\", which setup reads as C:\Data\.
                        if (quotedDir.EndsWith("\\"))
                        {
                            quotedDir += "\\";
                        }
                        arguments += string.Format("/INSTALLSQLDATADIR=\"{0}\" ", quotedDir);
                    }

                    process.StartInfo.Arguments = arguments;

                    process.StartInfo.UseShellExecute = false;
                    process.Start();
                    // Blocks the calling thread until setup exits.
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        // The log path only tells the user where to look; this code writes no log.
                        MessageBox.Show(string.Format(Resource1.SqlExpressDownloader_Installation_failed_text, Path.Combine(Path.GetTempPath(), "SqlSetup.log")), Resource1.SqlExpressDownloadDialog_Status_Installation_failed, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    MessageBox.Show(Resource1.SqlExpressDownloader_Done_text, Resource1.SqlExpressDownloader_Done_caption, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    return true;
                }
                catch (Exception)
                {
                    // Any exception, such as a failed process start, returns false without a
                    // message.
                    return false;
                }
            }
        }

        public void Dispose()
        {
            if (_client != null)
            {
                _client.Dispose();
            }
        }


        public void DeleteFile()
        {
            // Each call starts its own thread, and the caller does not wait for the delete.
            var deleteThread = new Thread(deleteFileThread);
            deleteThread.Start();
        }

        private void deleteFileThread()
        {
            if (_tempPath == null || !File.Exists(_tempPath))
            {
                return;
            }

            int attempt = 0;
            const int max_attempts = 10;
            // Up to 10 tries one second apart; after the last failure the file stays in place.
            while (attempt++ < max_attempts)
            {
                try
                {
                    // Opening with FileShare.None succeeds only once no other handle holds the
                    // file; an IOException means retry.
                    using (var stream = new FileStream(_tempPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 100))
                    {
                        stream.ReadByte();
                    }
                    File.Delete(_tempPath);
                    _tempPath = null;
                }
                catch (IOException)
                {
                    Thread.Sleep(1000);
                    continue;
                }
                // Reached only after a successful delete, ending the retries.
                break;
            }
        }
    }
}
