/*
 * Provides a project-start option whose name, description and icon come from embedded resources
 * and which adds nothing to a new project: it has no default pricelists, no custom pages, no
 * template loading and no custom initialization, while still showing the pricelist and
 * forest-import pages.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.DomainLayer.StandVis.Properties;
 

namespace Teldevex.Heureka.DomainLayer.StandVis
{
    public class StandwiseStart : IProjectStart
    {
        #region IProjectStart Members

        /// <summary>
        /// Returns an empty sequence rather than null, so callers can enumerate it without a check.
        /// </summary>
        public IEnumerable<Pricelist> GetDefaultPricelists()
        {
            return Enumerable.Empty<Pricelist>();
        }

        public void DoCustomInitialization(IProject project)
        { }

        public Image TemplateIcon
        {
            get { return Resources.standwise_start; }
        }

        public string Name
        {
            get { return Resources.StandwiseStart_Name; }
        }

        public string Description
        {
            get { return Resources.StandwiseStart_Description; }
        }

        public bool OverwritePricelists { 
            get { return false; }
        }

        public bool HasCustomPages
        {
            get { return false; }
        }

        public bool LoadFromTemplate
        {
            get { return false; }
        }

        public bool ShowPricelistPage
        {
            get { return true; }
        }

        public bool ShowImportForestPage
        {
            get { return true; }
        }

        /// <summary>
        /// Builds a new empty array on each call and ignores the project, which agrees with
        /// HasCustomPages returning false.
        /// </summary>
        public ICollection<ICustomPage> GetCustomPages(IProject project)
        {
            return new ICustomPage[] { };
        }

        #endregion
    }
}
