/*
 * Fetches an RSS feed on a background worker, hands its item nodes to a subclass's parseXml to get
 * HTML, and writes that HTML into a WebBrowser while a centred loader image is shown.
 * LoadRssContent starts one worker at a time. The worker retries the download, marshals the write
 * onto the browser's thread and sets Success, which the completion handler turns into OnSuccess or
 * OnFail. After a load, link navigation is intercepted: web and mail links open through the shell,
 * and every navigation is cancelled, so the written page stays in place.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    public abstract class RssPage
    {
        public bool Success { get; protected set; }
        private readonly WebBrowser _webBrowser;
        /// <summary>
        /// Default value for Stylesheet, which subclasses can read when they build their HTML.
        /// </summary>
        private const string _defaultStyleSheet =
            "<style type='text/css'>body {font-family:Helvetica,sans-serif;font-size:10pt; overflow:auto; } h1 {display: inline; font-weight:bold; font-size:12pt;} h2 {display: inline; font-weight:bold; font-size:10pt;} .date {display: inline; font-weight:normal; font-size:8pt; color:Gray}</style>";
        protected string Url => _url;
        private readonly string _url;

        public event EventHandler<EventArgs> OnSuccess;
        public event EventHandler<EventArgs> OnFail;
        PictureBox _progress;
        private BackgroundWorker _bw;

        public string Stylesheet { get; set; }

        public RssPage(WebBrowser webBrowser, string url)
        {
            _webBrowser = webBrowser;
            _url = url;
            _webBrowser.AllowNavigation = true;
            _progress = new PictureBox();
            _progress.Image = Teldevex.Heureka.DomainLayer.Properties.Resources.loader;
            _progress.SizeMode = PictureBoxSizeMode.AutoSize;
            updateProgressLocation();
            _webBrowser.Controls.Add(_progress);
            Stylesheet = _defaultStyleSheet;

            // The context-menu block is only attached when a document already exists at
            // construction time.
            if (webBrowser.Document != null)
                webBrowser.Document.ContextMenuShowing += disableContextMenu;

            // Keeps the loader image centred as the browser resizes.
            _webBrowser.Resize += (o, e) =>
            {
                updateProgressLocation();
            };
        }

        private void updateProgressLocation()
        {
            // Centres the image: a 400×300 browser with a 32×32 image places it at (184, 134).
            _progress.Location = new Point((_webBrowser.Width - _progress.Image.Width) / 2, (_webBrowser.Height - _progress.Image.Height) / 2);

        }

        private void disableContextMenu(object sender, HtmlElementEventArgs e)
        {
            e.ReturnValue = false;
        }

        public void LoadRssContent()
        {
            // While a worker is running, further calls do nothing; the completion handler clears
            // the field so a later call reloads.
            if (_bw == null)
            {
                _progress.Visible = true;
                _bw = new BackgroundWorker();
                _bw.DoWork += loadRssContent;
                _bw.RunWorkerAsync();
                _bw.RunWorkerCompleted += BwOnRunWorkerCompleted;
            }
        }

        private void BwOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
        {
            _bw = null;
            // An exception escaping loadRssContent shows up here and forces the failure path.
            if (runWorkerCompletedEventArgs.Error != null)
                Success = false;
            _progress.Visible = false;
            if (Success)
            {
                if (OnSuccess != null)
                    OnSuccess.Invoke(this, EventArgs.Empty);
            }
            else
            {
                if (OnFail != null)
                    OnFail.Invoke(this, EventArgs.Empty);
            }
        }

        private void loadRssContent(object sender, DoWorkEventArgs ev)
        {
            XmlDocument doc = new XmlDocument();

            bool loaded = false;
            // Five attempts, with i running from 4 down to 0, sleeping 400 ms after a failed one.
            for (int i = 4; !loaded && i >= 0; i--)
            {
                try
                {
                    doc.Load(_url);
                    loaded = true;
                }
                catch (Exception)
                {
                    // On the fifth failure, a live browser is blanked and the worker ends as
                    // failed.
                    if (i == 0 && !_webBrowser.IsDisposed)
                    {
                        if (_webBrowser.InvokeRequired)
                            _webBrowser.Invoke(new Action(() => { _webBrowser.DocumentText = string.Empty; }));
                        else
                            _webBrowser.DocumentText = string.Empty;
                        Success = false;
                        return;
                    }

                    Thread.Sleep(400);
                }
            }

            // Reached when the last attempt fails after the browser was disposed, which skips the
            // early return above.
            if (!loaded)
            {
                Success = false;
                return;
            }

            // Only item elements under rss/channel go to parseXml; a feed without them passes an
            // empty list.
            XmlNodeList nodes = doc.SelectNodes("rss/channel/item");
            string documentText = parseXml(nodes);
            if (!_webBrowser.IsDisposed)
            {
                // The worker runs off the UI thread, so the write is invoked on the browser's
                // thread when needed.
                if (_webBrowser.InvokeRequired)
                {
                    _webBrowser.Invoke(new Action(() =>
                    {
                        writeDocumentText(documentText);
                    }));
                }
                else
                {
                    writeDocumentText(documentText);
                }

                // Removing before adding keeps exactly one handler even when content is loaded
                // several times.
                _webBrowser.Navigating -= WebBrowserOnNavigating;
                _webBrowser.Navigating += WebBrowserOnNavigating;
            }

            Success = true;
        }

        private void writeDocumentText(string documentText)
        {
            _webBrowser.Document?.Write(documentText);
        }

        private void WebBrowserOnNavigating(object sender,
            WebBrowserNavigatingEventArgs webBrowserNavigatingEventArgs)
        {
            // Blank-page navigations are cancelled outright.
            if (webBrowserNavigatingEventArgs.Url.AbsoluteUri == "about:blank")
            {
                webBrowserNavigatingEventArgs.Cancel = true;
                return;
            }

            if (!isExternalLink(webBrowserNavigatingEventArgs.Url))
            {
                webBrowserNavigatingEventArgs.Cancel = true;
                return;
            }

            // External links open in the system's default handler instead of the embedded browser.
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.UseShellExecute = true;
            psi.FileName = webBrowserNavigatingEventArgs.Url.AbsoluteUri;
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo = psi;
            p.Start();

            // Cancelled even after the shell launch, so the feed page stays on show.
            webBrowserNavigatingEventArgs.Cancel = true;
        }

        /// <summary>
        /// Accepts only absolute http, https and mailto addresses; relative addresses and other
        /// schemes count as internal and are blocked.
        /// </summary>
        private static bool isExternalLink(Uri url)
        {
            return url != null && url.IsAbsoluteUri
                && (url.Scheme == Uri.UriSchemeHttp
                    || url.Scheme == Uri.UriSchemeHttps
                    || url.Scheme == Uri.UriSchemeMailto);
        }

        /// <summary>
        /// Turns the feed's item nodes into the HTML body written to the browser.
        /// </summary>
        protected abstract string parseXml(XmlNodeList nodes);
    }
}
