/*
 * Creates a project through the new project wizard, after the unsaved-changes question on the
 * project open now. The wizard offers the given project starts and forest importers and makes the
 * project it builds the active one.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    public class NewProjectCommand : CommandBase
    {
        private readonly IWin32Window _owner;
        private readonly IEnumerable<IProjectStart> _starts;
        private readonly IEnumerable<IForestImporter> _importers;
        private readonly IProgressReporter _progressReporter;

        public NewProjectCommand(IWin32Window owner, IEnumerable<IProjectStart> starts, IEnumerable<IForestImporter> importers, IProgressReporter progressReporter)
        {
            _owner = owner;
            _starts = starts;
            _importers = importers;
            _progressReporter = progressReporter;
        }

        public override void Do()
        {
            if (!ProjectChecker.CheckForUnsavedChanges())
                return;
            using (var wizard = new NewProjectWizard(_starts, _importers))
            {
                if (wizard.ShowDialog(_owner) == DialogResult.OK)
                    _progressReporter?.Message("Project created");
            }
        }

        public override string GetDescription() => "New project";
    }
}
