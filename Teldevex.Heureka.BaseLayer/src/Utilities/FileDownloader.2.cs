/*
 * Downloads one remote file over FTP or HTTP to a local path, reporting percent progress through
 * events and allowing cancellation between buffer reads. The constructor sets FTP mode when the
 * URL starts with "ftp", and that flag picks the request methods for both the size query and the
 * download. The download loop calls GetFileSize first so the percentage has a total, and that size
 * is cached after the first query. Cancel sets a flag that the loop checks before each read; when
 * it is set, the partial file is deleted and DownloadCancelled is raised instead of
 * DownloadFinished. DownloadFileToTemp returns null when the download was cancelled.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// This is meant to be used in between a UserForm and a downloadfile method
    /// This way, we can track the downloadprocess and make updates on the form.
    /// </summary>
    public class FileDownloader
    {
        private string _url;
        /// <summary>
        /// Size in bytes, null until the first GetFileSize call; after that no further size request
        /// is made.
        /// </summary>
        private int? _fileSize = null;
        /// <summary>
        /// Set by Cancel and read by the copy loop; only DownloadFileToPath clears it, so a Cancel
        /// made before a download starts is discarded.
        /// </summary>
        private bool _cancel;
        private bool _ftp;

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<EventArgs> DownloadFinished;
        public event EventHandler<EventArgs> DownloadCancelled;

        public FileDownloader(string url)
        {
            _url = url;
            if (url.StartsWith("ftp"))
                _ftp = true;
        }

        public string Url
        {
            get { return _url; }
        }

        public int FileSize
        {
            // The first read sends a network request; later reads return the cached value.
            get { return GetFileSize(); }
        }

        public int GetFileSize()
        {
            if (!_fileSize.HasValue)
            {
                WebRequest rqFile = WebRequest.Create(_url);
                if (_ftp)
                {
                    rqFile.Method = WebRequestMethods.Ftp.GetFileSize;
                    // For FTP the size query reports the file size as the response's
                    // ContentLength.
                    using (WebResponse rsFile = rqFile.GetResponse())
                        _fileSize = (int)rsFile.ContentLength;
                }
                else
                {
                    // HEAD returns headers only. If no Content-Length header comes back, Get
                    // returns null and int.Parse throws.
                    rqFile.Method = WebRequestMethods.Http.Head;
                    string fileSize;
                    using (WebResponse rsFile = rqFile.GetResponse())
                        fileSize = rsFile.Headers.Get("Content-Length");
                    _fileSize = int.Parse(fileSize);
                }
            }

            return _fileSize.Value;
        }

        public bool DownloadFileToPath(string path)
        {
            // Clearing the flag lets a downloader that was cancelled earlier run again.
            _cancel = false;
            return downloadFileToPath(_url, path);
        }

        public string DownloadFileToTemp()
        {
            // GetTempFileName creates an empty file to reserve a unique name. That file is deleted
            // and the name is reused with the URL's extension, so tmp1A2B.tmp becomes tmp1A2B.gdb
            // for a URL ending in .gdb.
            string tempFile = Path.GetTempFileName();
            File.Delete(tempFile);
            string path = changeExtension(tempFile);
            if (!DownloadFileToPath(path))
                return null;

            return path;
        }

        /// <summary>
        /// Ugly fix to make things work again (e.g. getting gdb sizes to work)
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        string changeExtension(string file)
        {
            // The extension includes the dot; when the URL has none, the temp name ends up with no
            // extension.
            string extension = Path.GetExtension(_url);
            return Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + extension);
        }

        public void Cancel()
        {
            // Takes effect at the loop's next check, so a chunk that is already being written
            // still completes.
            _cancel = true;
        }

        Stream getFileStream(string url)
        {
            WebRequest rqFile = WebRequest.Create(url);
            Stream stFile;
            if (_ftp)
            {
                rqFile.Method = WebRequestMethods.Ftp.DownloadFile;
                stFile = rqFile.GetResponse().GetResponseStream();
            }
            else
            {
                rqFile.Method = WebRequestMethods.Http.Get;
                stFile = rqFile.GetResponse().GetResponseStream();
            }
            return stFile;
        }

        bool downloadFileToPath(string url, string path)
        {
            // The size is fetched before the stream is opened, so a failing size query throws
            // before any local file is created.
            int fileSize = GetFileSize();
            Stream stFile = getFileStream(url);
            if (stFile == null)
                throw new Exception("Could not get response stream");

            int totalBytesRead = 0;
            using (stFile)
            using (FileStream fs = File.Create(path))
            {
                // The file is copied in 8 KB chunks, with one ProgressChanged event per chunk.
                byte[] buffer = new byte[8192];
                int bytesRead;
                while (!_cancel && (bytesRead = stFile.Read(buffer, 0, buffer.Length)) > 0)
                {
                    fs.Write(buffer, 0, bytesRead);
                    totalBytesRead += bytesRead;
                    // For example, 16384 of 65536 bytes gives 0.25, which is reported as 25.
                    double pct = (double)totalBytesRead / (double)fileSize;
                    if (ProgressChanged != null)
                        ProgressChanged(this, new ProgressChangedEventArgs((int)(pct * 100), null));
                }
            }

            // This runs after both using blocks have closed the streams, so the partial file is no
            // longer held open when it is deleted.
            if (_cancel)
            {
                File.Delete(path);
                if (DownloadCancelled != null)
                    DownloadCancelled(this, EventArgs.Empty);
            }

            if (!_cancel && DownloadFinished != null)
                DownloadFinished(this, EventArgs.Empty);

            // False means the download was cancelled; network and file errors throw instead of
            // returning.
            return !_cancel;
        }
    }
}
