/*
 * Turns the RSS items that RssPage passes in into an HTML fragment for the start page. Up to ten
 * items become links, and the first item's own link is fetched as an Atom feed whose entries are
 * inserted as a nested list. The stylesheet heads the output, a link to the FAQ page ends it, and
 * all feed text is HTML-encoded before it goes in.
 */
using System;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI;

public class FaqsFeed : RssPage
{
    /// <summary>
    /// Atom elements live in this namespace, so every lookup below must qualify names with it or it
    /// finds nothing.
    /// </summary>
    private XNamespace _atom = XNamespace.Get("http://www.w3.org/2005/Atom");
    #region Constructors

    public FaqsFeed(WebBrowser webBrowser, string url) : base(webBrowser, url)
    {

    }
    #endregion

    protected override string parseXml(XmlNodeList nodes)
    {
        var sb = new StringBuilder();
        sb.AppendFormat("<head>{0}</head>", Stylesheet);

        var count = 0;
        // With null nodes only the stylesheet head is returned, without the closing FAQ page link.
        if (nodes != null)
        {
            foreach (XmlNode node in nodes)
            {
                if (count >= 10)
                {
                    break;
                }

                var xmlNode = node.SelectSingleNode("title");
                var title = xmlNode != null ? xmlNode.InnerText : "";

                xmlNode = node.SelectSingleNode("link");
                var link = xmlNode != null ? xmlNode.InnerText : "";

                sb.AppendFormat("<p><a href='{0}'>{1}</a><br />",
                                WebUtility.HtmlEncode(link), WebUtility.HtmlEncode(title));

                //load latest faqs messages
                if (count == 0)
                {
                    // Only the first item triggers the extra download, and that download blocks
                    // until it finishes or its retries run out.
                    sb.Append(getUpdateFaqsData(link));
                }

                count++;
            }
            sb.AppendFormat("<font face='arial' size=2><p><b><a href='{0}'>{1}</a></b></p>", Properties.Resources.FaqPageUrl, Properties.Resources.FaqPage_More_News);
        }

        return sb.ToString();
    }

    private string getUpdateFaqsData(string link)
    {
        string faqs = string.Empty;

        var done = false;
        // Tries up to five loads, with i counting 4, 3, 2, 1, 0; any exception is swallowed and
        // the next attempt starts at once, and after five failures an empty string is returned.
        for (var i = 4; !done && i >= 0; i--)
        {
            try
            {
                var xelement = XDocument.Load(link + "?action=feed").Element(_atom + "feed");
                if (xelement != null)
                {
                    var nodes = xelement.Elements(_atom + "entry");
                    faqs = parseFaqsData(nodes);
                }

                // A load that succeeds ends the loop even when it has no feed root, and the result
                // then stays empty.
                done = true;
            }
            catch (Exception)
            {
                // no op
            }
        }

        return faqs;
    }

    private string parseFaqsData(IEnumerable<XElement> nodes)
    {
        var sb = new StringBuilder();

        var count = 0;
        if (nodes != null)
        {
            sb.Append("<ul>");
            foreach (var node in nodes)
            {
                var titleNode = node.Element(_atom + "title");
                var title = titleNode == null ? string.Empty : titleNode.Value;

                // A missing title, link element or href attribute yields an empty string, so the
                // list item is still written.
                var link = node.Element(_atom + "link");
                var url = string.Empty;
                if (link != null)
                {
                    var href = link.Attribute("href");
                    url = href == null ? string.Empty : href.Value;
                }

                sb.AppendFormat("<li><a href='{0}'>{1}</a></li>",
                                WebUtility.HtmlEncode(url), WebUtility.HtmlEncode(title));
                count++;
            }
            sb.Append("</ul>");
        }

        return sb.ToString();
    }
}
