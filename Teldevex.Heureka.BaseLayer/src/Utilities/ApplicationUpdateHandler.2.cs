using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Deployment.Application;

using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// Check and handle updates of Heureka applications
    /// </summary>
    /// <remarks>
    /// This class can either check for ClickOnce updates of Heureka applications or handle updates by
    /// downloading an MSI file from the website.
    /// </remarks>
    public class ApplicationUpdateHandler : ILongRunningOperation, IBackgroundOperation
    {
        #region Properties and Fields
        //For MSI updates
        private const string VersionXMLUrl = "https://updates.example/publish/MSIVersions.xml";
        private const string MsiLocation = "https://updates.example/publish/MSI/";
        private const string MsiFilename = "Teldevex.Heureka.Setup_{0}.msi";

        // For ClickOnce updates
        private int _clickOnceUpdateProgress;
        private bool _clickOnceUpdateInProgress;

        #endregion Properties and Fields

        

        #region Public methods

        /// <summary>
        /// Check if any updates are available. If true is returned, the version is returned in the out parameter.
        /// </summary>
        /// <param name="newVersion">If available, the new version</param>
        /// <returns>True if there is a new version available, false otherwise.</returns>
        public bool IsUpdateAvailable(out Version newVersion)
        {
            if (!isClickOnceIntallation())
                return IsUpdateAvailableMSI(out newVersion);
            return IsUpdateAvailableClickOnce(out newVersion);
        }

        private bool isClickOnceIntallation()
        {
            return ApplicationDeployment.IsNetworkDeployed;
        }

        private bool IsUpdateAvailableClickOnce(out Version newVersion)
        {
            newVersion = null;
            if (!isClickOnceIntallation())
                return false;

            ApplicationDeployment ad = ApplicationDeployment.CurrentDeployment;
            try
            {
                UpdateCheckInfo info = ad.CheckForDetailedUpdate();
                if (info.UpdateAvailable)
                {
                    newVersion = info.AvailableVersion;
                    return true;
                }
            }
            catch (DeploymentDownloadException)
            {
                // allow the deployment to continue.
            }
            catch (InvalidDeploymentException)
            {
                // allow the deployment to continue.
            }
            catch (InvalidOperationException)
            {
                // allow the deployment to continue.
            }
            return false;
        }

        private bool IsUpdateAvailableMSI(out Version newVersion)
        {
            if (!isClickOnceIntallation())
            {
                Version latestVersion = getLatestVersionMSI();

                if (getCurrentVersion() < latestVersion)
                {
                    newVersion = latestVersion;
                    return true;
                }
            }
            newVersion = null;
            return false;
        }

        public void UpdateApplication()
        {
            if (isClickOnceIntallation())
                updateApplicationClickOnce();
            else
                updateApplicationMSI();
        }

        private void updateApplicationMSI()
        {
            if (isClickOnceIntallation())
                return;

            string filename = MsiLocation + string.Format(MsiFilename, getProcessType());

            //Start downloading
            FileDownloader downloader = new FileDownloader(filename);
            int fileSize = downloader.FileSize;
            OnStatusChanged(Resource1.ApplicationUpdateHandler_Downloading_file + Path.GetFileName(filename), fileSize / 8192 + 1);
            downloader.ProgressChanged += downloader_ProgressChanged;
            string filePath = downloader.DownloadFileToTemp();

            if (filePath != null)
            {
                // Install the new file if the download was successful,
                // start it with the help of explorer (UAC)
                Process.Start(filePath);

                // Close the old version (important to be able to replace the files)
                Process.GetCurrentProcess().Kill();
            }
        }

        private void updateApplicationClickOnce()
        {

            if (!isClickOnceIntallation())
                return;

            ApplicationDeployment ad = ApplicationDeployment.CurrentDeployment;

            _clickOnceUpdateProgress = 0;
            _clickOnceUpdateInProgress = true;
            OnStatusChanged(Resource1.ApplicationUpdateHandler_Downloading_file + $"{ad.UpdatedApplicationFullName} {ad.UpdatedVersion}", 100);

            ad.UpdateProgressChanged += clickOnceUpdate_ProgressChanged;
            ad.UpdateCompleted += clickOnceUpdate_UpdateCompleted;

            ad.UpdateAsync();

            // The updating process is running in its own thread, we have to block to wait for the outcome to ensure that the thread is not 
            // stopped when this method goes out of scope (leading to unpredictable outcome).
            while (_clickOnceUpdateInProgress)
                System.Threading.Thread.Sleep(500);
        }



        #endregion


        #region Private methods

        private Version getCurrentVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version;
        }

        private Version getLatestVersionMSI()
        {
            using (WebClient fileRead = new WebClient())
            try
            {

                using (StreamReader strIn = new StreamReader(fileRead.OpenRead(VersionXMLUrl)))
                {
                    string processType = getProcessType();

                    string strText = strIn.ReadToEnd();
                    int startStr = strText.IndexOf("<" + processType + ">", 0, StringComparison.InvariantCulture) + 5;
                    int length = strText.IndexOf("</" + processType + ">", 0, StringComparison.InvariantCulture) - startStr;
                    return new Version(strText.Substring(startStr, length));
                }

            }
            catch
            {
                // No internet connection or simmilar
                return new Version();
            }
        }

    
        private string getProcessType()
        {
            return Environment.Is64BitProcess ? "x64" : "x86";
        }

        private void downloader_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            bool cancel = OnProgressChanged();

            FileDownloader fileDownloader = (FileDownloader)sender;
            if (cancel)
            {
                // Update cancelled
                fileDownloader.Cancel();
            }
        }

        private void clickOnceUpdate_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // This method bumps up the progress bar one step at a time up to the reported percentage.
            while (e.ProgressPercentage > _clickOnceUpdateProgress)
            {
                _clickOnceUpdateProgress++;
                bool cancel = OnProgressChanged();

                ApplicationDeployment thisAppDependency = (ApplicationDeployment)sender;
                if (cancel)
                {
                    thisAppDependency.UpdateAsyncCancel();
                    _clickOnceUpdateInProgress = false;
                }
            }
        }

        private void clickOnceUpdate_UpdateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // This triggers when the update has been installed, the application is then restarted.
            _clickOnceUpdateInProgress = false;
            if (e.Cancelled || e.Error != null)
                return;
            Application.Restart();
        }

        private void OnStatusChanged(string status, int steps)
        {
            StatusChanged?.Invoke(this, new StatusEventArgs(status, steps));
        }

        private bool OnProgressChanged()
        {
            CancelEventHandler handler = ProgressChanged;
            if (handler != null)
            {
                CancelEventArgs args = new CancelEventArgs();
                handler(this, args);
                return args.Cancel;
            }
            return false;
        }


        #endregion Private methods


        #region ILongRunningOperation Members

        public event CancelEventHandler ProgressChanged;

        public event CancelEventHandler WorkChanged;

        public void DoWork()
        {
            UpdateApplication();
        }


        public int NumberOfBigSteps
        {
            get { return 1; }
        }

        public event EventHandler<StatusEventArgs> StatusChanged;

        #endregion
    }
}
