/*
 * Downloads one resource over FTP or HTTP into a local file, copying 8 KB chunks and raising
 * ProgressChanged with a whole percentage after each chunk. The total size comes from a separate
 * size or HEAD request and is cached. The download reads the size before opening the data stream,
 * so progress can be computed. Cancel sets a flag that the copy loop checks before every read; a
 * cancelled run deletes the partial file and raises DownloadCancelled instead of DownloadFinished.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
  /// <summary>
  /// Downloads file from a given URL.
  /// </summary>
  public class FileDownloader
  {
    #region members

    private string _url;
    private int? _fileSize;
    /// <summary>
    /// _ftp is fixed by the constructor; _cancel is written by Cancel and read by the copy loop
    /// between chunks.
    /// </summary>
    private bool _cancel, _ftp;

    #endregion members

    #region constructor

    public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
    public event EventHandler<EventArgs> DownloadFinished;
    public event EventHandler<EventArgs> DownloadCancelled;

    public FileDownloader(string url)
    {
      _url = url;

      // The prefix test is case-sensitive, so only URLs starting with lowercase "ftp" use the FTP
      // request methods; every other URL takes the HTTP path.
      if (url.StartsWith("ftp"))
        _ftp = true;
    }

    #endregion constructor

    #region properties

    public string Url
    {
      get { return _url; }
    }

    public int FileSize
    {
      get
      {
        return GetFileSize();
      }
    }

    #endregion properties

    #region methods

    public int GetFileSize()
    {
      // The size is cached after the first successful request; if the request throws, _fileSize
      // stays null and the next call asks again.
      if (_fileSize == null)
      {
        // create http web request
        WebRequest request = WebRequest.Create(_url);

        if (_ftp)
        {
          request.Method = WebRequestMethods.Ftp.GetFileSize;
          using (WebResponse response = request.GetResponse())
            _fileSize = (int)response.ContentLength;
        }
        else
        {
          request.Method = "HEAD";
          string size;
          using (WebResponse response = request.GetResponse())
            size = response.Headers.Get("Content-Length");
          // int.Parse throws when the server sends no Content-Length header, since Get then
          // returns null.
          _fileSize = int.Parse(size);
        }
      }

      return _fileSize.Value;
    }

    /// <summary>
    /// Downloads the file to the specified location.
    /// </summary>
    /// <param name="path"></param>
    public bool DownloadFileToPath(string path)
    {
      // Clearing the flag lets a downloader that was cancelled before run again.
      _cancel = false;
      return downloadFileToPath(_url, path);
    }

    /// <summary>
    /// Downloads the file to a random location and returns the location of it as a string.
    /// </summary>
    /// <returns></returns>
    public string DownloadFileToTemp()
    {
      string temp_path = Path.GetTempFileName();
      File.Delete(temp_path);
      // GetTempFileName creates an empty file, which is removed so only its unique name is reused
      // with the URL's extension: a URL ending in report.zip and a temp file tmp5.tmp give
      // tmp5.zip.
      string unchecked_url_path = changeExtension(temp_path);

      if (!DownloadFileToPath(unchecked_url_path))
        return null;

      return unchecked_url_path;
    }

    private string changeExtension(string file)
    {
      string ext = Path.GetExtension(_url);
      return Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + ext);
    }

    /// <summary>
    /// Cancel any active downloads
    /// </summary>
    public void Cancel()
    {
      _cancel = true;
    }

    #endregion methods

    #region private

    private Stream getFileStream(string url)
    {
      Stream response;
      // create http web request
      WebRequest request = WebRequest.Create(url);

      if (_ftp)
      {
        request.Method = WebRequestMethods.Ftp.DownloadFile;
        response = request.GetResponse().GetResponseStream();
      }
      else
      {
        request.Method = WebRequestMethods.Http.Get;
        response = request.GetResponse().GetResponseStream();
      }

      return response;
    }

    private bool downloadFileToPath(string url, string path)
    {
      //get file size
      int fileSize = GetFileSize();
      
      Stream fileStream = getFileStream(url);

      if (fileStream == null)
        throw new Exception("Could not get response stream");

      int bytesDownloaded = 0;
      // download the file
      using (fileStream)
      using (FileStream fs = File.Create(path))
      {
        byte[] buffer = new byte[8192]; // 8K at a time.
        int byteCount;

        // The flag is checked before each read, so after Cancel the loop stops once the chunk in
        // hand is written.
        while (!_cancel && (byteCount = fileStream.Read(buffer, 0, buffer.Length)) > 0)
        {
          fs.Write(buffer, 0, byteCount);
          bytesDownloaded += byteCount;

          // event stuff
          double progress = (double)bytesDownloaded / fileSize;
          // Progress is bytes so far over the cached size: 16384 of 65536 bytes gives 0.25,
          // reported as 25.
          if (ProgressChanged != null)
            ProgressChanged(this, new ProgressChangedEventArgs((int)(progress * 100), null));
        }
      }

      if (_cancel)
      {
        File.Delete(path);

        if (DownloadCancelled != null)
          DownloadCancelled(this, EventArgs.Empty);
      }

      // event stuff
      if (!_cancel && DownloadFinished != null)
        DownloadFinished(this, EventArgs.Empty);

      return !_cancel;
    }

    #endregion private
  }
}
