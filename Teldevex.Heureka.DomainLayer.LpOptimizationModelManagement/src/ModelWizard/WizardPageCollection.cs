/*
 * Keeps track of the current page in an ordered list of wizard pages and moves between them by
 * page type. Moving forward asks the current page which type comes next and picks the first item
 * with exactly that runtime type. It also stores the current page's type on the target page, so
 * moving back retraces the route actually taken. `CurrentPage` starts null, so `MovePageFirst`
 * must run before `MovePageNext` or `MovePagePrevious` can move; until then they return null.
 * Every successful move updates `PageLocation` and then raises `WizardPageLocationChanged`.
 */
using System;
using System.Collections.ObjectModel;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard
{
    internal class WizardPageCollection : Collection<IWizardPage>
    {
        #region Event

        public delegate void WizardPageLocationChangedEventHandler(WizardPageLocationChangedEventArgs e);

        public class WizardPageLocationChangedEventArgs
        {
            public WizardPageLocation PageLocation { get; set; }
            public int PageIndex { get; set; }
            public int PreviousPageIndex { get; set; }
        }

        public event WizardPageLocationChangedEventHandler WizardPageLocationChanged;

        #endregion

        #region Properties

        public IWizardPage CurrentPage { get; private set; }

        /// <summary>
        /// On an empty collection the indexer throws `ArgumentOutOfRangeException`; `MovePageFirst`
        /// throws in the same way.
        /// </summary>
        public IWizardPage FirstPage
        { get { return this[0]; } }

        public WizardPageLocation PageLocation { get; private set; }

        #endregion

        #region Constructor

        public WizardPageCollection()
        {
            PageLocation = WizardPageLocation.Start;
        }

        #endregion

        #region Public methods
        public IWizardPage MovePageFirst()
        {
            // Before the first move `CurrentPage` is null, so `IndexOf` gives -1 and handlers see
            // `PreviousPageIndex` of -1.
            int previousPageIndex=IndexOf(CurrentPage);

            PageLocation = WizardPageLocation.Start;
            CurrentPage = this[0];
            notifyPageChanged(previousPageIndex);

            return CurrentPage;
        }

        public IWizardPage MovePageNext()
        {
            int? index = null;
            int previousPageIndex;

            if (PageLocation == WizardPageLocation.End
                || CurrentPage == null)
            {
                return null;
            }

            // Find the index of the next page.
            var nextType = CurrentPage.NextPage();

            // Pages match on exact runtime type, not by assignability, and the first match wins,
            // so a second page of the same type is never reached.
            foreach (var page in Items)
            {
                if (page.GetType() == nextType)
                {
                    index = IndexOf(page);
                    // This overwrites any earlier back-link, so going back follows the most recent
                    // forward route.
                    page.PreviousPage = CurrentPage.GetType();
                    break;
                }
            }

            // Did we find the next page?
            if (index == null)
                return null;

            previousPageIndex=IndexOf(CurrentPage);

            // End is decided by calling `NextPage()` on the target page before it is shown, so the
            // answer reflects that page's state at this moment.
            if (this[index.Value].NextPage() == null)
            {
                PageLocation = WizardPageLocation.End;
            }
            else
            {
                PageLocation = WizardPageLocation.Middle;
            }

            CurrentPage = this[index.Value];
            notifyPageChanged(previousPageIndex); 

            return CurrentPage;
        }

        public IWizardPage MovePagePrevious()
        {
            int? index = null;
            int previousPageIndex = IndexOf(CurrentPage);

            if (PageLocation == WizardPageLocation.Start
                || CurrentPage == null)
            {
                return null;
            }


            // Find the index of the previous page.
            Type prevType = CurrentPage.PreviousPage;
            // Special case. Called before move to next page, problem when going back 
            // from first page to wizard page (doesn't work so we return null).
            if (prevType == null)
                    return null; 

            foreach (var page in Items)
            {
                if (page.GetType() == prevType)
                {
                    index = IndexOf(page);
                    break;
                }
            }

            // Did we find the previous page?
            if (index == null)
                return null;

            // Returning to index 0 sets Start, which makes a further `MovePagePrevious` return
            // null.
            if (index == 0)
            {
                PageLocation = WizardPageLocation.Start;
            }
            else
            {
                PageLocation = WizardPageLocation.Middle;
            }

            CurrentPage = this[index.Value];
            notifyPageChanged(previousPageIndex);

            return CurrentPage;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The event is raised only when there are subscribers; `PageIndex` is read after
        /// `CurrentPage` has been updated.
        /// </summary>
        private void notifyPageChanged(int previousPageIndex)
        {
            if (WizardPageLocationChanged != null)
            {
                var e = new WizardPageLocationChangedEventArgs()
                    {
                        PageLocation = PageLocation,
                        PageIndex = IndexOf(CurrentPage),
                        PreviousPageIndex = previousPageIndex
                    };

                WizardPageLocationChanged(e);
            }
        }

        #endregion
    }
}
