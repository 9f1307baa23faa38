/*
 * Renders an RSS item list as an HTML fragment for a WinForms browser control, through the
 * protected parseXml override of RssPage. Items are ordered by their pubDate, parsed with the
 * current UI culture, newest first. At most six items are written, and the loop stops at the first
 * item whose date cannot be parsed or is more than 100 whole days old. A "more news" link built
 * from the feed URL closes the fragment.
 */
using System;
using System.Linq;
using System.Text;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using System.Xml;
using System.Globalization;

using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    public class SHaNewsFeed: RssPage
    {
        /// <param name="webBrowser"></param>
        /// <param name="url"></param>
        public SHaNewsFeed(System.Windows.Forms.WebBrowser webBrowser, string url) 
            : base(webBrowser, url)  
        {
            // This ORs TLS 1.2 into the process-wide protocol flags and keeps any already set, so
            // every later connection in the process is affected.
            System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
        }

        /// <param name="nodes"></param>
        /// <returns></returns>
        protected override string parseXml(XmlNodeList nodes)
        {
            // Render HTML from returned RSS node-list
            StringBuilder output = new StringBuilder();
            output.AppendFormat("<head>{0}</head>", Stylesheet);

            int itemc = 0;
            if (nodes != null)
            {
                CultureInfo culture = Service<IEnvironmentService>.Get().CurrentUICulture;
                foreach( XmlNode child in nodes.Cast<XmlNode>().OrderBy(node =>
                {
                    // The sort key is the age in days, so smaller means newer and future dates
                    // sort first. Items without a parsable date get double.MaxValue and sort last.
                    if (DateTime.TryParse(node.SelectSingleNode("pubDate")?.InnerText ?? "",
                        culture, DateTimeStyles.None, out var date))
                        return (DateTime.Today - date).TotalDays;
                    return double.MaxValue;
                }))
                {
					// Only six items are rendered at most.
					if (itemc >= 6)
						break;

					XmlNode node = child.SelectSingleNode("title");
					string title = node != null ? node.InnerText : "";
					node = child.SelectSingleNode("link");
					string link = node != null ? node.InnerText : "";
					node = child.SelectSingleNode("description");
					string description = node != null ? node.InnerText : "";
					node = child.SelectSingleNode("pubDate");
					// Undated items sort last, so once one is reached, all remaining items are
					// undated too.
					if (!DateTime.TryParse(node != null ? node.InnerText : "", culture, DateTimeStyles.None, out var pubDate))
						break;
					var days = DateTime.Today - pubDate;
					// This counts whole days, so an item 100.5 days old is kept and one 101 days
					// old ends the loop. Since the items are sorted, the rest are older still.
					if (days.Days > 100)
						break;

					// A feed link that is not an absolute http or https URI becomes an empty href.
					output.AppendFormat("<p><a href='{0}'>{1}</a><br/>",
						System.Net.WebUtility.HtmlEncode(WebLinkOrEmpty(link)),
						System.Net.WebUtility.HtmlEncode(title));
					output.AppendFormat("{0}&nbsp;&nbsp;(<i>Publicerad {1}</i>)</p>",
						description, pubDate.ToShortDateString());
					itemc++;
				}
            }

            output.AppendFormat("<font face='arial' size=2><p><b><a href='{0}'>{1}</a></b></p>",
                Url.Substring(0, Url.IndexOf('?')), Properties.Resources.RssPage_More_News);

            return output.ToString();
        }

        private static string WebLinkOrEmpty(string link)
        {
            // Relative links such as "news/1" and other schemes such as "mailto:" return "".
            if (Uri.TryCreate(link.Trim(), UriKind.Absolute, out var uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return uri.AbsoluteUri;
            return "";
        }
    }
}
