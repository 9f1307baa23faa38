/*
 * Defines a project-start option for the project wizard: its icon, name and description come from
 * the Mcda resources, and every other member opts out. It supplies no pricelists, does no
 * initialization, and all five boolean flags return false, so it asks for no template loading,
 * custom pages, pricelist page or forest-import page.
 */
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard;
using Teldevex.Heureka.DomainLayer.ValueModel;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.StandVis
{
    public class PlanEvalStart : IProjectStart
    {

        #region IProjectStart Members

        public IEnumerable<Pricelist> GetDefaultPricelists()
        {
            // Returns an empty sequence rather than null, so callers can enumerate it without a
            // null check.
            return Enumerable.Empty<Pricelist>();
        }

        public void DoCustomInitialization(IProject project)
        {
        }

        public System.Drawing.Image TemplateIcon
        {
            get { return Mcda.Properties.Resources.planeval_start; }
        }

        public string Name
        {
            get { return Mcda.Properties.Resources.PlanevalStart_Name; }
        }

        public string Description
        {
            get { return Mcda.Properties.Resources.PlanevalStart_Description; }
        }

        public bool OverwritePricelists
        {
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
            get { return false; }
        }

        public bool ShowImportForestPage
        {
            get { return false; }
        }

        /// <summary>
        /// The project argument is ignored; a new empty array is returned on each call, which
        /// matches HasCustomPages returning false.
        /// </summary>
        public ICollection<ICustomPage> GetCustomPages(IProject project)
        {
            return new ICustomPage[]{};
        }

        #endregion
    }
}
