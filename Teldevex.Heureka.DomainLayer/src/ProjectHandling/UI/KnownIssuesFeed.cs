/*
 * The start page's known-issues pane: the items of the known-issues RSS feed as a list of links,
 * each with its publication date, under the page's stylesheet.
 */
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    public class KnownIssuesFeed : RssPage
    {
        public KnownIssuesFeed(WebBrowser webBrowser, string url)
            : base(webBrowser, url)
        {
        }

        protected override string parseXml(XmlNodeList nodes)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("<head>{0}</head>", Stylesheet);
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    string title = node.SelectSingleNode("title")?.InnerText ?? "";
                    string link = node.SelectSingleNode("link")?.InnerText ?? "";
                    string date = node.SelectSingleNode("pubDate")?.InnerText ?? "";
                    sb.AppendFormat("<p><a href='{0}'>{1}</a> <span class='date'>{2}</span></p>",
                        WebUtility.HtmlEncode(link), WebUtility.HtmlEncode(title), WebUtility.HtmlEncode(date));
                }
            }
            return sb.ToString();
        }
    }
}
