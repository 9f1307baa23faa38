/*
 * Marks a class or property with a help page name and says whether that page opens in the help or
 * on the wiki. ShowHelpPage dispatches on that kind through HeurekaHelp.
 */
using System;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
  public class HelpPageAttribute : Attribute
  {
    private string _pageName;
    private HelpPageType _pageType;

    /// <summary>
    /// A page of the help.
    /// </summary>
    public HelpPageAttribute(string pageName) : this(pageName, HelpPageType.Help)
    {
    }

    public HelpPageAttribute(string pageName, HelpPageType pageType)
    {
      _pageName = pageName;
      _pageType = pageType;
    }

    public virtual void ShowHelpPage()
    {
      switch (PageType)
      {
        case HelpPageType.Help:
          HeurekaHelp.ShowHelp(null, PageName);
          break;
        case HelpPageType.Wiki:
          HeurekaHelp.ShowHeurekaWikiPage(null, PageName);
          break;
        default:
          // Any HelpPageType value other than Help or Wiki throws, so a new page kind needs its
          // own case here.
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// The members are virtual with protected setters, so derived attributes can supply the page
    /// name and kind that ShowHelpPage uses.
    /// </summary>
    public virtual string PageName { get { return _pageName; } protected set { _pageName = value; } }
    public virtual HelpPageType PageType { get { return _pageType; } protected set { _pageType = value; } }
  }
}
