/*
 * Describes a project-wizard start option: the icon, name and description come from the project's
 * resources, it adds no default pricelists, custom pages or initialization, does not load from a
 * template, and asks for the pricelist and import-forest pages to be shown.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Properties;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.StandVis
{
    public class RegWiseStart : IProjectStart
    {
        public IEnumerable<Pricelist> GetDefaultPricelists()
        {
            // This one should not have any default pricelists
            return Enumerable.Empty<Pricelist>();
        }

        public void DoCustomInitialization(IProject project)
        {
            // Nothing to do here
        }

        public Image TemplateIcon => Resources.regwise_start;

        public string Name => Resources.RegwiseStart_Name;

        public string Description => Resources.RegwiseStart_Description;

        /// <summary>
        /// Returns false; GetDefaultPricelists supplies nothing that could replace existing
        /// pricelists.
        /// </summary>
        public bool OverwritePricelists => false;

        public bool HasCustomPages => false;

        public bool LoadFromTemplate => false;

        public bool ShowPricelistPage => true;

        public bool ShowImportForestPage => true;

        /// <summary>
        /// Returns a new empty array on each call, matching HasCustomPages being false, so callers
        /// get an empty collection rather than null.
        /// </summary>
        public ICollection<ICustomPage> GetCustomPages(IProject project)
        {
            // We don't show any extra pages
            return new ICustomPage[0];
        }
    }
}
