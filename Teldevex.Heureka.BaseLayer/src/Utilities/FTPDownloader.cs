/*
 * Downloads one file from an FTP URL to a local path, reporting percentage progress and allowing
 * cancellation. The file size is fetched once with a separate size request and cached, then used
 * to turn bytes read into a percentage. Cancel sets a flag checked before each 8 KB read, and
 * DownloadFileToPath clears it, so a Cancel issued before that call has no effect. On cancellation
 * the partial file is deleted and DownloadCancelled is raised instead of DownloadFinished.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace Teldevex.Heureka.BaseLayer.Utilities {

  public class FTPDownloader {

    private string _url;

    /// <summary>
    /// Null until the first GetFileSize call, which makes the server request once and then reuses
    /// the result.
    /// </summary>
    private int? _fileSize;
    private bool _cancel;

    public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

    public event EventHandler<EventArgs> DownloadFinished;

    public event EventHandler<EventArgs> DownloadCancelled;



    public FTPDownloader(string url) {
      _url = url;
    }

    public string Url {
      get {
        return _url;
      }
    }

    public int FileSize {
      get {
        return GetFileSize();
      }
    }

    public int GetFileSize() {
      if (!_fileSize.HasValue) {
        var req = (FtpWebRequest)WebRequest.Create(_url);

        req.Method = WebRequestMethods.Ftp.GetFileSize;
        using (var resp = req.GetResponse()) {
          _fileSize = (int)resp.ContentLength;
        }
      }
      return _fileSize.Value;
    }

    public bool DownloadFileToPath(string path) {
      _cancel = false;
      return downloadFileToPath(_url, path);
    }

    public string DownloadFileToTemp() {
      
      var path = Path.GetTempFileName();
      // On cancellation the temp file has already been deleted, so the caller gets null rather
      // than a path.
      if (!DownloadFileToPath(path)) {
        return null;
      }

      return path;
      
    }

    public void Cancel() {
      _cancel = true;
    }

    private Stream getFileStream(string url) {
      var req = (FtpWebRequest)WebRequest.Create(url);

      req.Method = WebRequestMethods.Ftp.DownloadFile;
      var stream = req.GetResponse().GetResponseStream();

      return stream;
    }


    private bool downloadFileToPath(string url, string path) {

      var size = GetFileSize();
      var stream = getFileStream(url);

      if (stream == null) {
        throw new Exception("Could not get response stream");
      }

      var totalRead = 0;
     
      using (stream)
      using (var file = File.Create(path)) {
        var buffer = new byte[8192];
        int read;
        while (!_cancel && (read = stream.Read(buffer, 0, buffer.Length)) > 0) {
          file.Write(buffer, 0, read);
          totalRead += read;
          // For example, 4096 of 16384 bytes gives 0.25, reported as 25 percent.
          var prog = totalRead / (double)size;
          if (ProgressChanged != null) {
            ProgressChanged(this, new ProgressChangedEventArgs((int)(prog * 100), null));
          }
        }
      }

      if (_cancel) {
        File.Delete(path);

        if (DownloadCancelled != null) {
          DownloadCancelled(this, EventArgs.Empty);
        }
      }


      if (!_cancel && DownloadFinished != null) {
        DownloadFinished(this, EventArgs.Empty);
      }

      // True only if the loop ended without the cancel flag being set.
      return !_cancel;
    }

  }

}
