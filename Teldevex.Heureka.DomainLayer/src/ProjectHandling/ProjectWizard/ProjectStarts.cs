using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard
{
    /// <summary>
    /// The wizard's template start: the chosen template file (price lists, control categories,
    /// forest domain templates, result configuration) is copied into the new project once the
    /// database page has created it; the forest is imported as for a blank project, and the price
    /// lists it brought are shown on the price list page.
    /// </summary>
    public class LoadFromTemplateStart : IProjectStart
    {
        public IEnumerable<Pricelist> GetDefaultPricelists()
        {
            return Enumerable.Empty<Pricelist>();
        }

        public ICollection<ICustomPage> GetCustomPages(IProject project)
        {
            return new ICustomPage[0];
        }

        public void DoCustomInitialization(IProject project)
        {
        }

        public Image TemplateIcon => null;

        public string Name => Resources.LoadFromTemplateStart_Name;

        public string Description => Resources.LoadFromTemplateStart_Description;

        public bool OverwritePricelists => false;

        public bool HasCustomPages => false;

        public bool LoadFromTemplate => true;

        // The wizard enables Finish only on entering its last page: the forest import page, which
        // drops the importer page after it when none is chosen, is never the last.
        public bool ShowPricelistPage => true;

        public bool ShowImportForestPage => true;
    }

    /// <summary>
    /// The wizard's blank start: a new project whose forest is imported and whose price lists are
    /// edited on the wizard's own pages.
    /// </summary>
    public class BlankProjectStart : IProjectStart
    {
        public IEnumerable<Pricelist> GetDefaultPricelists()
        {
            return Enumerable.Empty<Pricelist>();
        }

        public ICollection<ICustomPage> GetCustomPages(IProject project)
        {
            return new ICustomPage[0];
        }

        public void DoCustomInitialization(IProject project)
        {
        }

        public Image TemplateIcon => null;

        public string Name => "Blank project";

        public string Description => "Start a new project and import its forest.";

        public bool OverwritePricelists => false;

        public bool HasCustomPages => false;

        public bool LoadFromTemplate => false;

        public bool ShowPricelistPage => true;

        public bool ShowImportForestPage => true;
    }
}
