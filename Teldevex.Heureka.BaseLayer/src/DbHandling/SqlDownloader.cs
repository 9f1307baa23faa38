/*
 * Downloads a 32- or 64-bit SQL Server Express or LocalDB installer into the temp folder and runs
 * it silently. Download picks one of four URLs from the two constructor flags and reuses an
 * already finished file if one is there. Otherwise it downloads asynchronously to a ".part" name,
 * which the completion handler renames, and it reports progress and completion through two events.
 * _tempPath is the shared state: Install, LastFilePath and DeleteFile all act on whatever path the
 * last download step left there.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.DbHandling {
	public class SqlDownloader : IDisposable {
		/// <summary>
		/// The last segment of each URL becomes the local file name in the temp folder.
		/// </summary>
		private const string SQL_EXP_32_URL = "https://download.microsoft.com/download/8/D/D/8DD7BDBA-CEF7-4D8E-8C16-D9F69527F909/ENU/x86/SQLEXPR_x86_ENU.exe";
		private const string SQL_EXP_64_URL = "https://download.microsoft.com/download/8/D/D/8DD7BDBA-CEF7-4D8E-8C16-D9F69527F909/ENU/x64/SQLEXPR_x64_ENU.exe";
		private const string SQL_LOCALDB_64_URL = "https://download.microsoft.com/download/8/D/D/8DD7BDBA-CEF7-4D8E-8C16-D9F69527F909/ENU/x64/SqlLocaLDB.MSI";
		private const string SQL_LOCALDB_32_URL = "https://download.microsoft.com/download/8/D/D/8DD7BDBA-CEF7-4D8E-8C16-D9F69527F909/ENU/x86/SqlLocaLDB.MSI";

		private WebClient _client;
		private bool _x64;
		private bool _localdb;
		/// <summary>
		/// Holds the ".part" path while downloading, the final path once the download is renamed or
		/// reused, and null after DeleteFile removes the file.
		/// </summary>
		private string _tempPath;
		public event EventHandler<ExtDownloadProgressChangedEventArgs> DownloadProgress;
		public event EventHandler<EventArgs> DownloadComplete;

		public SqlDownloader(bool x64, bool localdb) {
			_x64 = x64;
			_localdb = localdb;
		}
		public static bool SqlInstallationExists(bool localdb) {
			// The registry view follows the OS bitness, so a 32-bit process on 64-bit Windows
			// still reads the 64-bit hive.
			using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
			try {
				// For LocalDB, one specific version key must have a CurrentVersion value;
				// otherwise any named instance counts as an installation.
				if (localdb) {
					// localdb
					using (RegistryKey version = localKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\MSSQL11E.LOCALDB\MSSQLServer\CurrentVersion")) {
						return version != null && version.GetValue("CurrentVersion") != null;
					}
				}

				using (RegistryKey instanceNames = localKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names")) {
					return instanceNames != null && instanceNames.GetSubKeyNames().Any();
				}
			} catch {
				// Any registry error is treated as no installation.
				return false;
			}
		}

		public void Download() {
			// Download may be called again; the previous client is disposed before a new one is
			// created.
			if (_client != null) {
				_client.Dispose();
			}

			//Create downloader
			_client = new WebClient();
			string downloadUrl;
			if (_localdb) {
				downloadUrl = _x64 ? SQL_LOCALDB_64_URL : SQL_LOCALDB_32_URL;
			} else {
				downloadUrl = _x64 ? SQL_EXP_64_URL : SQL_EXP_32_URL;
			}
			// For example, 64-bit Express gives "%TEMP%\SQLEXPR_x64_ENU.exe".
			_tempPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(downloadUrl));

			//Check if already downloaded
			if (File.Exists(_tempPath)) {
				long length = new FileInfo(_tempPath).Length;
				var eventArgs = new ExtDownloadProgressChangedEventArgs { ProgressPercentage = 100, BytesReceived = length, TotalBytesToReceive = length };
				onDownloadProgress(eventArgs);
				onDownloadComplete();
				return;
			}

			//Start downloading asynchronously, under a partial name that is renamed when the download has finished
			_tempPath += ".part";
			// The handlers are attached only on this path, so the reuse case above never goes
			// through them.
			_client.DownloadProgressChanged += ClientOnDownloadProgressChanged;
			_client.DownloadFileCompleted += ClientOnDownloadFileCompleted;
			_client.DownloadFileAsync(new Uri(downloadUrl), _tempPath);
		}

		public void CancelDownload() {
			if (_client != null) {
				// Deletion runs on a retrying thread because the client may still hold the ".part"
				// file open after CancelAsync.
				_client.CancelAsync();
				DeleteFile();
			}
		}

		private void ClientOnDownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs asyncCompletedEventArgs) {
			// On error or cancellation the ".part" file is removed and DownloadComplete is not
			// raised.
			if (asyncCompletedEventArgs.Error != null || asyncCompletedEventArgs.Cancelled) {
				try {
					string path = _tempPath;
					if (path != null) File.Delete(path);
				} catch {
				}
				return;
			}
			string partPath = _tempPath;
			// Passing null strips the last extension, so "SQLEXPR_x64_ENU.exe.part" becomes
			// "SQLEXPR_x64_ENU.exe".
			_tempPath = Path.ChangeExtension(partPath, null);
			File.Move(partPath, _tempPath);
			onDownloadComplete();
		}

		private void ClientOnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs downloadProgressChangedEventArgs) {
			var eventArgs = new ExtDownloadProgressChangedEventArgs() {
				BytesReceived = downloadProgressChangedEventArgs.BytesReceived,
				TotalBytesToReceive = downloadProgressChangedEventArgs.TotalBytesToReceive,
				ProgressPercentage = downloadProgressChangedEventArgs.ProgressPercentage
			};
			onDownloadProgress(eventArgs);
		}

		private void onDownloadComplete() {
			if (DownloadComplete != null) {
				DownloadComplete(this, EventArgs.Empty);
			}
		}

		private void onDownloadProgress(ExtDownloadProgressChangedEventArgs downloadProgressChangedEventArgs) {
			if (DownloadProgress != null) {
				DownloadProgress(this, downloadProgressChangedEventArgs);
			}
		}

		public string LastFilePath { get { return _tempPath; } }

		/// <summary>
		/// Returns false without any message if there is no file. Otherwise it blocks until the
		/// installer exits and shows a message box for success, failure or exception.
		/// </summary>
		public bool Install(string dataDir = null) {
			//Check if file exists
			if (_tempPath == null || !File.Exists(_tempPath)) return false;
			using (var sqlInstallProcess = new Process()) {
				try {
					string command;
					if (_localdb) {
						// The LocalDB MSI runs through msiexec with no UI, while the Express
						// executable is started directly with its own setup switches.
						sqlInstallProcess.StartInfo.FileName = "msiexec";
						command = "/i \"" + _tempPath + "\" /qn IACCEPTSQLLOCALDBLICENSETERMS=YES";
					} else {
						sqlInstallProcess.StartInfo.FileName = _tempPath;
						command = " /qs /Action=Install /Hideconsole /Features=SQL,Tools /IACCEPTSQLSERVERLICENSETERMS /INSTANCENAME=\"SQLExpress\" /SQLSYSADMINACCOUNTS=\"Builtin\\Administrators\" /ADDCURRENTUSERASSQLADMIN /SQLSVCACCOUNT=\"NT AUTHORITY\\SYSTEM\" ";
						// The data directory is appended, quoted, only when it is not blank.
						if (!String.IsNullOrWhiteSpace(dataDir)) {
							command += String.Format("/INSTALLSQLDATADIR=\"{0}\" ", dataDir);
						}
					}
					sqlInstallProcess.StartInfo.Arguments = command;
					sqlInstallProcess.StartInfo.UseShellExecute = false;
					sqlInstallProcess.Start();
					sqlInstallProcess.WaitForExit();
					// A nonzero exit code counts as failure, and the message points to a setup log
					// in the temp folder.
					if (sqlInstallProcess.ExitCode != 0) {
						MessageBox.Show(string.Format(Resource1.SqlExpressDownloader_Installation_failed_text, Path.Combine(Path.GetTempPath(), "SqlSetup.log")), Resource1.SqlExpressDownloadDialog_Status_Installation_failed, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					} else {
						string server = _localdb ? "(LOCALDB)" : @"LOCALHOST\SQLEXPRESS";
						MessageBox.Show(string.Format(Resource1.SqlExpressDownloader_Done_text, server), Resource1.SqlExpressDownloader_Done_caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
						return true;
					}
				} catch (Exception e) {
					MessageBox.Show(e.Message, Resource1.SqlExpressDownloadDialog_Status_Installation_failed, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

			}
		}

		public void Dispose() {
			if (_client != null) {
				_client.Dispose();
			}
		}

		/// <summary>
		/// Deletes the downloaded file in a separate thread, retrying up to ten times while the file
		/// is still in use by other read/write operations.
		/// </summary>
		public void DeleteFile() {
			var deleteThread = new Thread(deleteFileThread);
			deleteThread.Start();
		}

		/// <summary>
		/// Opening with FileShare.None throws IOException while another handle is open. It retries
		/// up to ten times, one second apart, so about ten seconds, and then gives up without
		/// deleting.
		/// </summary>
		private void deleteFileThread() {
			//Check if file exists
			if (_tempPath == null || !File.Exists(_tempPath)) return;
			int fileUnlockTries = 0;
			while (fileUnlockTries++ < 10) {
				try {
					//Lock file to check if anyone is accessing it
					using (var fs = new FileStream(_tempPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 100)) {
						fs.ReadByte();
					}
					//No one is accessing it, delete it
					File.Delete(_tempPath);
					// Cleared so LastFilePath and Install see no file afterwards.
					_tempPath = null;
				} catch (IOException) {
					//Wait a second
					Thread.Sleep(1000);
					continue;
				}
				//File deleted, break the loop
				break;
			}
		}
	}
}
