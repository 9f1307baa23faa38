/*
 * Turns RSS item nodes into an HTML fragment for a web browser page. The fragment is a stylesheet
 * head, then at most ten title links, then a link to the full FAQ page. Only the first item's link
 * is fetched again as an Atom feed, with "?action=feed" appended, and its entries are listed as a
 * bullet list under that item. Every href goes through encodeHref, which blanks anything but
 * absolute http or https URLs, and titles are HTML-encoded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Properties;
using System.Xml;
using System.Xml.Linq;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI {
  public class FaqsFeed : RssPage {
    /// <summary>
    /// Atom elements are namespaced, so lookups must combine this namespace with the element name.
    /// </summary>
    readonly XNamespace atom = "http://www.w3.org/2005/Atom";

    public FaqsFeed(WebBrowser webBrowser, string url) : base(webBrowser, url) { }
   
    protected override string parseXml(XmlNodeList nodes) {
      var sb = new StringBuilder();
      sb.AppendFormat("<head>{0}</head>", Stylesheet);
      var i = 0;
      if (nodes != null) {
        foreach (XmlNode node in nodes) {
          // Caps output at ten items; later nodes are ignored.
          if (i >= 10) break;
          var tmpNode = node.SelectSingleNode("title");
          var title = (tmpNode != null ? tmpNode.InnerText : "");
          tmpNode = node.SelectSingleNode("link");
          var link = (tmpNode != null ? tmpNode.InnerText : "");
          sb.AppendFormat("<p><a href='{0}'>{1}</a><br />", encodeHref(link), WebUtility.HtmlEncode(title));
          if (i == 0) {
            // add results for updated feeds
            sb.Append(getUpdateFaqsData(link));
          }
          ++i;
        }
        // With a null node list only the head is returned, without this footer link.
        sb.AppendFormat("<font face='arial' size=2><p><b><a href='{0}'>{1}</a></b></p>", Resources.FaqPageUrl, Resources.FaqPage_More_News);
      }
      return sb.ToString();
    }
    string getUpdateFaqsData(string link) {
      var res = string.Empty;
      var done = false;
      // Makes up to five attempts (triesLeft 4 down to 0), swallowing every exception. Empty text
      // results if all attempts fail, or if the document has no Atom feed root, which counts as
      // done.
      for (var triesLeft = 4; !done && triesLeft >= 0; triesLeft--) {
        try {
          var feed = XDocument.Load(link + "?action=feed").Element(atom + "feed");
          if (feed != null) {
            var nodes = from el in feed.Elements(atom + "entry") select el;
            res = parseFaqsData(nodes);
          }
          done = true;
        } catch (Exception) {}
      }
      return res;
    }

    string parseFaqsData(IEnumerable<XElement> nodes) {
      var sb = new StringBuilder();
      var i = 0;
      if (nodes != null) {
        sb.Append("<ul>");
        foreach (var node in nodes) {
          // A missing title or link element, or a missing href, yields an empty string rather than
          // skipping the entry.
          var tmpNode = node.Element(atom + "title");
          var title = tmpNode == null ? string.Empty : tmpNode.Value;
          tmpNode = node.Element(atom + "link");
          string link = string.Empty;
          if (tmpNode != null) {
            var tmpAtt = tmpNode.Attribute("href");
            link = tmpAtt == null ? string.Empty : tmpAtt.Value;
          }
          sb.AppendFormat("<li><a href='{0}'>{1}</a></li>", encodeHref(link), WebUtility.HtmlEncode(title));
          ++i;
        }
        sb.Append("</ul>");
      }
      return sb.ToString();
    }

    /// <summary>
    /// Relative links and schemes other than http or https give an empty href, so "javascript:x"
    /// becomes empty. Valid links are HTML-encoded, so "&amp;" in a query becomes "&amp;amp;"
    /// inside the quoted attribute.
    /// </summary>
    private static string encodeHref(string link) {
      Uri uri;
      if (!Uri.TryCreate(link, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
        return string.Empty;
      return WebUtility.HtmlEncode(link);
    }
  }
}
