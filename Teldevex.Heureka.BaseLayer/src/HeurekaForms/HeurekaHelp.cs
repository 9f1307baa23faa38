/*
 * Opens help site and wiki pages through Help.ShowHelp, building each address from a base URL held
 * in resources plus an encoded page name. Also turns names into capitalised snake case.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public static class HeurekaHelp
    {
        public static string WikiUrl => Resource1.HeurekaWikiUrl;
        public static string HelpUrl => Resource1.HelpFile;

        public static void ShowHelp(Control parent, string link)
        {
            Help.ShowHelp(parent, HelpUrl + UrlEncode(link));
        }

        public static void ShowHelp(Control parent, HelpNavigator navigator)
        {
            Help.ShowHelp(parent, HelpUrl + "Category:User%27s_Guides");
        }

        public static void ShowHeurekaWikiPage(Control parent, string link, string anchor = null)
        {
            // The anchor is added after '#', which UrlEncode leaves unencoded so the page still
            // opens at that section.
            var fullLink = anchor == null ? link : $"{link}#{anchor}";
            Help.ShowHelp(parent, Path.Combine(WikiUrl, UrlEncode(fullLink)));
        }
        
        /// <summary>
        /// Each '#'-separated piece is encoded on its own and the pieces are rejoined, so the
        /// fragment mark survives; "Some Page#Sec 1" becomes "Some+Page#Sec+1".
        /// </summary>
        public static string UrlEncode(string url)
        {
            var parts = url.Split('#');
            return String.Join("#", parts.Select(s => HttpUtility.UrlEncode(s)));
        }

        /// <summary>
        /// Spaces become underscores and characters failing the check below are dropped. The first
        /// character and any character after '_' are made upper case, and '_' is put before an
        /// upper case letter that follows a non-upper one. "helloWorld" gives "Hello_World", and
        /// "my name" gives "My_Name".
        /// </summary>
        public static string CamelCaseToSnakeCase(string camelCaseString)
        {
            string name = string.Empty;
            string refined = camelCaseString.Trim().Replace(" ", "_");
            char previousChar = '_';

            for (int i = 0; i < refined.Length; i ++ )
            {
                char c = refined[i];

                //if is a letter or digit or underscore
                if (!((c >= '0' && c <= '9') || ( c >= 'A' && c <= 'Z' ) || ( c >= 'a' && c <= 'z' ) || c == '_' ))
                {
                    continue;
                }

                if(previousChar == '_')
                {
                    c = char.ToUpper(c);
                }

                if ( i > 0 && char.IsUpper(c) && !char.IsUpper(previousChar) && previousChar != '_' )
                {
                    name += $"_{c}";
                }
                else
                {
                    name += c;
                }

                previousChar = c;
            }

            return name;
        }
    }
}
