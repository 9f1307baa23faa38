/*
 * Checks for and installs a newer build by comparing the executing assembly's version with one
 * read from a remote version list, then downloading the installer that matches the process
 * bitness. Because the installation check returns false, both public entry points take the
 * installer branch. The step count goes out once through StatusChanged before the download starts.
 * Progress goes out through ProgressChanged, whose handlers can cancel the download. DoWork runs
 * the whole update; after a successful download the installer is started and the current process
 * is killed.
 */
using Teldevex.Heureka.BaseLayer.ComponentModel;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.Utilities;

public class ApplicationUpdateHandler : ILongRunningOperation, IBackgroundOperation
{
    private const string VersionXMLUrl = "https://updates.example/publish/MSIVersions.xml";
    private const string MsiLocation = "https://updates.example/publish/MSI/";
    private const string MsiFilename = "Teldevex.Heureka.Setup_{0}.msi";
    private int _clickOnceUpdateProgress;
    private bool _clickOnceUpdateInProgress;

    public event CancelEventHandler ProgressChanged;

    public event CancelEventHandler WorkChanged;

    public bool IsUpdateAvailable(out Version newVersion)
    {
        if (!isClickOnceIntallation())
        {
            return IsUpdateAvailableMSI(out newVersion);
        }
        return IsUpdateAvailableClickOnce(out newVersion);
    }

    private bool isClickOnceIntallation()
    {
        // Always false, so every caller takes the installer branch.
        return false;
    }

    private bool IsUpdateAvailableClickOnce(out Version newVersion)
    {
        newVersion = null;
        return false;
    }

    private bool IsUpdateAvailableMSI(out Version newVersion)
    {
        if (!isClickOnceIntallation())
        {
            // On any failure this is 0.0, which is not greater than a real current version, so no
            // update is reported.
            var latestVersion = getLatestVersionMSI();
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
        {
            updateApplicationClickOnce();
        }
        else
        {
            updateApplicationMSI();
        }
    }

    private void updateApplicationMSI()
    {
        if (isClickOnceIntallation())
        {
            return;
        }
        // Example: a 64-bit process asks for Teldevex.Heureka.Setup_x64.msi in the MSI folder.
        var filename = MsiLocation + string.Format(MsiFilename, getProcessType());
        var fileDownloader = new FileDownloader(filename);
        var fileSize = fileDownloader.FileSize;
        // Announces the number of progress steps, one per 8192 bytes plus one; a 20000-byte file
        // gives 20000/8192+1 = 3.
        this.OnStatusChanged(Resource1.ApplicationUpdateHandler_Downloading_file + Path.GetFileName(filename), (fileSize / 8192) + 1);
        fileDownloader.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(downloader_ProgressChanged);
        var installerPath = fileDownloader.DownloadFileToTemp();
        if (installerPath != null)
        {
            // Shell execution lets the .msi open through its file association; the process is then
            // killed at once so the installer can replace its files.
            Process.Start(new ProcessStartInfo(installerPath) { UseShellExecute = true });
            Process.GetCurrentProcess().Kill();
        }
    }

    private void updateApplicationClickOnce()
    {

    }

    private Version getCurrentVersion()
    {
        return Assembly.GetExecutingAssembly().GetName().Version;
    }

    private Version getLatestVersionMSI()
    {
        using var webClient = new WebClient();
        try
        {
            using var reader = new StreamReader(webClient.OpenRead(VersionXMLUrl));
            var processType = getProcessType();
            var versionXml = reader.ReadToEnd();
            // The +5 skips the opening tag, which is five characters because the process type is
            // always three. If a tag is missing, the length turns negative, Substring throws and
            // the catch yields 0.0.
            int startIndex = versionXml.IndexOf("<" + processType + ">", 0, StringComparison.InvariantCulture) + 5;
            int length = versionXml.IndexOf("</" + processType + ">", 0, StringComparison.InvariantCulture) - startIndex;
            return new Version(versionXml.Substring(startIndex, length));
        }
        catch
        {
            return new Version();
        }
    }

    private string getProcessType()
    {
        if (!Environment.Is64BitProcess)
        {
            return "x86";
        }
        return "x64";
    }

    private void OnStatusChanged(string status, int steps)
    {
        EventHandler<StatusEventArgs> statusChanged = this.StatusChanged;
        if (statusChanged != null)
        {
            var e = new StatusEventArgs(status, steps);
            statusChanged(this, e);
        }
    }

    /// <summary>
    /// Returns true when any subscriber set Cancel; with no subscribers it returns false.
    /// </summary>
    private bool OnProgressChanged()
    {
        var progressChanged = this.ProgressChanged;
        if (progressChanged != null)
        {
            var e = new CancelEventArgs();
            progressChanged(this, e);
            return e.Cancel;
        }
        return false;
    }

    private void downloader_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        bool cancel = this.OnProgressChanged();
        var downloader = (FileDownloader)sender;
        if (cancel)
        {
            downloader.Cancel();
        }
    }

    private void clickOnceUpdate_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
    }

    private void clickOnceUpdate_UpdateCompleted(object sender, AsyncCompletedEventArgs e)
    {
        // Restarts only after a successful update; a cancelled or failed one leaves the
        // application running.
        _clickOnceUpdateInProgress = false;
        if (e.Cancelled || e.Error != null)
            return;
        Application.Restart();
    }

    public void DoWork()
    {
        this.UpdateApplication();
    }

    public int NumberOfBigSteps
    {
        get
        {
            return 1;
        }
    }

    public event EventHandler<StatusEventArgs> StatusChanged;
}
