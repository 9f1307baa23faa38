// A plain stand-in: the common application layer's ExtendedMainForm offers this importer in the
// new-project wizard, but the harvester simulator's file format and reader are in none of the
// program's files. It shows that,
// is never valid, and imports nothing (README, build/Imports.props).
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard;

namespace Teldevex.Heureka.DomainLayer.Import.HarvesterSimulator
{
    /// <summary>
    /// Stand-in for the harvester simulator import of the new-project wizard.
    /// </summary>
    public class NewProjectHarvesterImporter : IForestImporter
    {
        internal const string NotAvailable = "The harvester simulator import is not available in this version.";

        private Label _control;

        public Control Control => _control;

        public void SetProject(IProject project)
        {
            _control = new Label { Text = NotAvailable };
        }

        public string Name => "Harvester simulator";

        public bool IsValid() => false;

        public bool Import() => false;
    }
}
