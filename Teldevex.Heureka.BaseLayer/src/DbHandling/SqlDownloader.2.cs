/*
 * Downloads a SQL Server Express or LocalDB installer, 32- or 64-bit, into the temp folder,
 * reports progress through events and runs the installer silently. Download picks the URL from the
 * two constructor flags, reuses a finished file if one exists, and otherwise downloads to a
 * ".part" file that is renamed on success; LastFilePath and Install then use that path.
 * CancelDownload and failed downloads hand the file to DeleteFile, which deletes it on its own
 * thread with retries. _fileLock and _pendingDelete let a newer Download or DeleteFile call off an
 * older pending delete. SqlInstallationExists checks the registry and needs no instance.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Net;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Microsoft.Win32;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public class SqlDownloader : IDisposable
    {
        /// <summary>
        /// Download chooses among these four by _localdb first, then _x64.
        /// </summary>
        private const string SQL_EXP_32_URL =
            "https://download.microsoft.com/download/8/D/D/8DD7BDBA-CEF7-4D8E-8C16-D9F69527F909/ENU/x86/SQLEXPR_x86_ENU.exe";

        private const string SQL_EXP_64_URL =
            "https://download.microsoft.com/download/8/D/D/8DD7BDBA-CEF7-4D8E-8C16-D9F69527F909/ENU/x64/SQLEXPR_x64_ENU.exe";

        private const string SQL_LOCALDB_64_URL =
            "https://download.microsoft.com/download/8/D/D/8DD7BDBA-CEF7-4D8E-8C16-D9F69527F909/ENU/x64/SqlLocaLDB.MSI";

        private const string SQL_LOCALDB_32_URL =
            "https://download.microsoft.com/download/8/D/D/8DD7BDBA-CEF7-4D8E-8C16-D9F69527F909/ENU/x86/SqlLocaLDB.MSI";

        /// <summary>
        /// Replaced by a new WebClient on every Download; Dispose releases the current one.
        /// </summary>
        private WebClient _client;

        private readonly bool _x64;
        private readonly bool _localdb;
        /// <summary>
        /// The ".part" path while a download runs, the installer's path after success or reuse, and
        /// null once deleteFileThread has deleted that file.
        /// </summary>
        private string _tempPath;
        /// <summary>
        /// The path a delete thread is allowed to remove; a delete thread gives up when this no
        /// longer equals the path it read.
        /// </summary>
        private string _pendingDelete;
        private readonly object _fileLock = new object();

        public event EventHandler<ExtDownloadProgressChangedEventArgs> DownloadProgress;
        public event EventHandler<EventArgs> DownloadComplete;

        public SqlDownloader(bool x64, bool localdb)
        {
            _x64 = x64;
            _localdb = localdb;
        }

        public static bool SqlInstallationExists(bool localdb)
        {
            // Uses the view matching the OS bitness, so a 32-bit process on 64-bit Windows still
            // reads the 64-bit SQL Server keys.
            var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            try
            {
                if (localdb)
                {
                    // LocalDB counts as installed only when this key exists and has a
                    // CurrentVersion value.
                    using (var localDb = hklm.OpenSubKey(
                        @"SOFTWARE\Microsoft\Microsoft SQL Server\MSSQL11E.LOCALDB\MSSQLServer\CurrentVersion"))
                        return localDb != null && localDb.GetValue("CurrentVersion") != null;
                }
                else
                {
                    // Any subkey under Instance Names counts as an installed instance.
                    using (var instances = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names"))
                        return instances != null && instances.GetSubKeyNames().Any();
                }
            }
            catch
            {
                // Any registry error, such as denied access, is reported as "not installed".
                return false;
            }
            finally
            {
                // Runs after the return value is computed, so the base key is released on every
                // path.
                hklm.Dispose();
            }
        }

        /// <summary>
        /// Downloads installer from Microsoft to temp directory.
        /// </summary>
        public void Download()
        {
            _client?.Dispose();
            _client = new WebClient();
            // Clearing this calls off a delete still pending for an earlier file, whether its
            // thread has not yet started or is waiting between retries.
            lock (_fileLock) _pendingDelete = null;

            string downloadUrl;
            if (_localdb)
                downloadUrl = _x64 ? SQL_LOCALDB_64_URL : SQL_LOCALDB_32_URL;
            else
                downloadUrl = _x64 ? SQL_EXP_64_URL : SQL_EXP_32_URL;

            // For example, the x64 Express URL gives "<temp>\SQLEXPR_x64_ENU.exe".
            _tempPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(downloadUrl));

            // An earlier file with the same name is a finished download, as a download runs under a
            // partial name until it has finished; it is reused, and both events fire synchronously
            // on the calling thread.
            if (File.Exists(_tempPath))
            {
                // The reused file is reported as 100% done, with its length as both received and
                // total bytes.
                var length = new FileInfo(_tempPath).Length;
                var downloadProgressChangedEventArgs = new ExtDownloadProgressChangedEventArgs
                {
                    ProgressPercentage = 100, BytesReceived = length, TotalBytesToReceive = length
                };
                onDownloadProgress(downloadProgressChangedEventArgs);
                onDownloadComplete();
                return;
            }

            // For example "SQLEXPR_x64_ENU.exe.part"; it stays under this name until
            // ClientOnDownloadFileCompleted renames it.
            _tempPath += ".part";
            // The handlers go on the fresh client, so each fires only for this download.
            _client.DownloadProgressChanged += ClientOnDownloadProgressChanged;
            _client.DownloadFileCompleted += ClientOnDownloadFileCompleted;
            // Completion also fires on error or cancel; DownloadComplete is raised only on
            // success, after the partial file is renamed to the installer's name.
            _client.DownloadFileAsync(new Uri(downloadUrl), _tempPath);
        }

        /// <summary>
        /// Gets the file path of the last downloaded setup file.
        /// </summary>
        public string LastFilePath
        {
            // This can be the ".part" path during a download, or null after DeleteFile has removed
            // the file.
            get => _tempPath;
        }

        /// <summary>
        /// Cancels the download.
        /// </summary>
        public void CancelDownload()
        {
            if (_client != null)
            {
                _client.CancelAsync();
                // DeleteFile captures the ".part" path now; its thread retries while the WebClient
                // still holds the file open.
                DeleteFile();
            }
        }

        private void ClientOnDownloadFileCompleted(object sender, AsyncCompletedEventArgs asyncCompletedEventArgs)
        {
            // A cancelled download is skipped here because CancelDownload has already asked for
            // the delete.
            if (asyncCompletedEventArgs.Error != null && !asyncCompletedEventArgs.Cancelled) DeleteFile();
            if (asyncCompletedEventArgs.Cancelled || asyncCompletedEventArgs.Error != null) return;
            string partPath = _tempPath;
            // Removes only the last extension, so "SQLEXPR_x64_ENU.exe.part" becomes
            // "SQLEXPR_x64_ENU.exe".
            _tempPath = Path.ChangeExtension(partPath, null);
            File.Move(partPath, _tempPath);
            // Raised after the rename, so handlers reading LastFilePath get the final installer
            // path.
            onDownloadComplete();
        }

        private void ClientOnDownloadProgressChanged(object sender,
            DownloadProgressChangedEventArgs downloadProgressChangedEventArgs)
        {
            // Copies the WebClient values into the event type that this class exposes, the same
            // type used for the reused-file case.
            var extDownloadProgressChangedEventArgs = new ExtDownloadProgressChangedEventArgs
            {
                BytesReceived = downloadProgressChangedEventArgs.BytesReceived,
                TotalBytesToReceive = downloadProgressChangedEventArgs.TotalBytesToReceive,
                ProgressPercentage = downloadProgressChangedEventArgs.ProgressPercentage
            };
            onDownloadProgress(extDownloadProgressChangedEventArgs);
        }

        private void onDownloadComplete()
        {
            if (DownloadComplete != null) DownloadComplete(this, EventArgs.Empty);
        }

        private void onDownloadProgress(ExtDownloadProgressChangedEventArgs downloadProgressChangedEventArgs)
        {
            if (DownloadProgress != null) DownloadProgress(this, downloadProgressChangedEventArgs);
        }

        /// <summary>
        /// Installers the SQL Server Express that are last downloaded.
        /// </summary>
        /// <returns>true if there was no error while installing</returns>
        public bool Install(string dataDir = null)
        {
            // Returns false when no Download has set a path, or when the file is gone, for example
            // after DeleteFile.
            if (_tempPath == null) return false;
            if (!File.Exists(_tempPath)) return false;

            using (var process = new Process())
            {
                try
                {
                    string arguments;
                    if (_localdb)
                    {
                        process.StartInfo.FileName = "msiexec";
                        // LocalDB is installed as an MSI through msiexec with no UI (/qn), and
                        // dataDir is not used on this path.
                        arguments = "/i \"" + _tempPath + "\" /qn IACCEPTSQLLOCALDBLICENSETERMS=YES";
                    }
                    else
                    {
                        process.StartInfo.FileName = _tempPath;
                        // Express runs its own setup with /qs and installs the SQL and Tools
                        // features as instance "SQLExpress".
                        arguments =
                            @" /qs /Action=Install /Hideconsole /Features=SQL,Tools /IACCEPTSQLSERVERLICENSETERMS /INSTANCENAME=""SQLExpress"" /SQLSYSADMINACCOUNTS=""Builtin\Administrators"" /ADDCURRENTUSERASSQLADMIN /SQLSVCACCOUNT=""NT AUTHORITY\SYSTEM"" ";

                        if (!String.IsNullOrWhiteSpace(dataDir))
                        {
                            // Quotes are stripped so the value stays within its own quotes; for
                            // example C:\"Data" becomes C:\Data.
                            arguments += string.Format("/INSTALLSQLDATADIR=\"{0}\" ", dataDir.Replace("\"", string.Empty));
                        }
                    }

                    process.StartInfo.Arguments = arguments;
                    process.StartInfo.UseShellExecute = false;
                    process.Start();
                    // Blocks the calling thread until the installer exits.
                    process.WaitForExit();

                    if (process.ExitCode != 0)
                    {
                        // A non-zero exit code is shown with the path of SqlSetup.log in the temp
                        // folder.
                        MessageBox.Show(string.Format(
                                Resource1.SqlExpressDownloader_Installation_failed_text,
                                Path.Combine(Path.GetTempPath(), "SqlSetup.log")),
                            Resource1.SqlExpressDownloadDialog_Status_Installation_failed, MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return false;
                    }

                    // Names the instance that the success message tells the user to connect to.
                    string textInstance = _localdb ? "(LOCALDB)" : "LOCALHOST\\SQLEXPRESS";
                    MessageBox.Show(string.Format(Resource1.SqlExpressDownloader_Done_text, textInstance),
                        Resource1.SqlExpressDownloader_Done_caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Resource1.SqlExpressDownloadDialog_Status_Installation_failed,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Any exception, such as a failed Process.Start, is shown to the user and
                    // reported as false.
                    return false;
                }
            }
        }

        /// <summary>
        /// Cleans up the resources used by this instance of SqlDownloader.
        /// </summary>
        public void Dispose()
        {
            // Releases only the WebClient; the downloaded file is left in place.
            if (_client != null)
                _client.Dispose();
        }

        public void DeleteFile()
        {
            // Records the current path under the lock, then starts a new thread for each call and
            // returns at once.
            lock (_fileLock) _pendingDelete = _tempPath;
            var t = new Thread(deleteFileThread);
            t.Start();
        }

        private void deleteFileThread()
        {
            string path;
            // The path is read once; a later change to _pendingDelete aborts this thread rather
            // than redirecting it.
            lock (_fileLock) path = _pendingDelete;
            if (path == null) return;
            if (!File.Exists(path)) return;
            int i = 0;
            // Up to 10 attempts with about one second between them.
            while (i++ < 10)
            {
                try
                {
                    lock (_fileLock)
                    {
                        if (_pendingDelete != path) return;
                        // Opening with FileShare.None succeeds only when no other handle is open,
                        // such as the WebClient's; otherwise it throws IOException and the loop
                        // retries.
                        using (var fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite,
                                   FileShare.None, 100))
                        {
                            fs.ReadByte();
                        }

                        File.Delete(path);
                        _pendingDelete = null;
                        // Clears _tempPath only if it still points at the deleted file, so the
                        // path of a newer download is kept.
                        if (_tempPath == path) _tempPath = null;
                        return;
                    }
                }
                catch (IOException)
                {
                    // The exception has already left the lock block, so the lock is not held while
                    // sleeping.
                    Thread.Sleep(1000);
                }
            }
        }
    }
}
