/*
 * Attribute that links a class or property to one page, either a help page or a wiki page, and
 * opens it on request. ShowHelpPage branches on PageType and passes PageName to
 * HeurekaHelp.ShowHelp or HeurekaHelp.ShowHeurekaWikiPage, with no owner control. It reads both
 * values through the virtual properties, so a subclass can override them, or change them through
 * the protected setters after construction.
 */
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// Attribute used for calling the correct help page for a class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class HelpPageAttribute : Attribute
    {
        private string _pageName;
        private HelpPageType _pageType;


        public HelpPageAttribute(string pageName, HelpPageType pageType)
        {
            _pageName = pageName;
            _pageType = pageType;
        }

        /// <summary>
        /// Shows the help page
        /// </summary>
        public virtual void ShowHelpPage()
        {
            switch (PageType)
            {
                case HelpPageType.Help:
                    HeurekaHelp.ShowHelp((Control)null, PageName);
                    break;
                case HelpPageType.Wiki:
                    HeurekaHelp.ShowHeurekaWikiPage(null, PageName);
                    break;
                default:
                    // Reached for any HelpPageType value other than Help or Wiki, including values
                    // cast from numbers outside the enum.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public virtual string PageName
        {
            get { return _pageName; }
            protected set { _pageName = value; }
        }

        public virtual HelpPageType PageType
        {
            get { return _pageType; }
            protected set { _pageType = value; }
        }
    }
}
