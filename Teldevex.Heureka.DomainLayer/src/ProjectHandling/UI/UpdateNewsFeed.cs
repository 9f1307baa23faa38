/*
 * Turns the items of an RSS feed into the HTML shown by the base page. The page stylesheet goes in
 * a head element, and up to four items each become a linked heading followed by their description.
 * For the first item only, its link is fetched again as an Atom feed by appending a query string.
 * That feed's entries are inserted as a bulleted list of links right after the item. Link and
 * title text are HTML-encoded, while the description is inserted as given.
 */
namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
    using Teldevex.Heureka.BaseLayer.Services;
    using System;
    using System.Net;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using System.Linq;
    using System.Xml.Linq;
    using System.Collections.Generic;

    public class UpdateNewsFeed : RssPage
    {
        /// <summary>
        /// Namespace for the Atom elements read by getUpdateNewsData and parseUpdateNewsData.
        /// </summary>
        private XNamespace _atom = "http://www.w3.org/2005/Atom";

        public UpdateNewsFeed(WebBrowser webBrowser, string url)
            : base(webBrowser, url)
        {
        }

        protected override string parseXml(XmlNodeList nodes)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<head>{0}</head>", Stylesheet);
            var count = 0;

            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    // Only the first four items are rendered; later ones are ignored.
                    if (count >= 4)
                    {
                        break;
                    }

                    // Since this code is run once for each <item>, these
                    // statements get data from inside the <item> but outside of
                    // the <description>. For example, the blog title.
                    var titleNode = node.SelectSingleNode("title");
                    // A missing child element gives an empty string rather than a failure.
                    var title = titleNode != null ? titleNode.InnerText : "";
                    var linkNode = node.SelectSingleNode("link");
                    var link = linkNode != null ? linkNode.InnerText : "";
                    var descriptionNode = node.SelectSingleNode("description");
                    var description = descriptionNode != null ? descriptionNode.InnerText : "";
                    var pubDateNode = node.SelectSingleNode("pubDate");
                    var strDate = pubDateNode != null ? pubDateNode.InnerText : "";

                    // Parse the publication date.
                    var ci = Service<IEnvironmentService>.Get().CurrentUICulture;
                    DateTime date;
                    DateTime.TryParse(strDate, ci, System.Globalization.DateTimeStyles.None, out date);

                    // Write each result out as an HTML paragraph with its own header (link) and description.
                    sb.AppendFormat("<p><h1><a href='{0}'>{1}</a></h1><br />", WebUtility.HtmlEncode(link), WebUtility.HtmlEncode(title));
                    sb.AppendFormat("<newsDesc>{0}</newsDesc></p>", description);

                    // The Atom entries of the first item are placed directly after that item's
                    // paragraph.
                    if (count == 0)
                    {
                        sb.Append(this.getUpdateNewsData(link));
                    }

                    count++;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Makes up to five load attempts, counting i down from 4 to 0. The loop ends after the
        /// first attempt that throws nothing, even if the document has no feed root, in which case
        /// the result stays empty. If every attempt throws, the empty string is returned and the
        /// page still renders the items.
        /// </summary>
        private string getUpdateNewsData(string link)
        {
            string res = string.Empty;
            bool done = false;
            for (int i = 4; !done && i >= 0; i--)
            {
                try
                {
                    XElement root = XDocument.Load(link + "?action=feed").Element(this._atom + "feed");
                    if (root != null)
                    {
                        IEnumerable<XElement> nodes = root.Elements(this._atom + "entry");
                        res = this.parseUpdateNewsData(nodes);
                    }

                    done = true;
                }
                catch (Exception)
                {
                    // No internet, no feed
                }
            }

            return res;
        }

        /// <summary>
        /// Each entry becomes a list item linking its href attribute to its title, both encoded.
        /// Missing elements give empty strings, and no entries give an empty list.
        /// </summary>
        private string parseUpdateNewsData(IEnumerable<XElement> nodes)
        {
            StringBuilder sb = new StringBuilder();

            var count = 0;
            if (nodes != null)
            {
                sb.Append("<ul>");
                foreach (var node in nodes)
                {
                    XElement x = node.Element(this._atom + "title");
                    var title = x == null ? string.Empty : x.Value;

                    x = node.Element(this._atom + "link");
                    var link = string.Empty;
                    if (x != null)
                    {
                        XAttribute xattr = x.Attribute("href");
                        link = xattr == null ? string.Empty : xattr.Value;
                    }

                    sb.AppendFormat("<li><a href='{0}'>{1}</a></li>", WebUtility.HtmlEncode(link), WebUtility.HtmlEncode(title));

                    count++;
                }

                sb.Append("</ul>");
            }

            return sb.ToString();
        }
    }
}
