/*
 * Opens the species class editor as a modal dialog for a project. Do looks up the project's
 * default control category, takes its species class table, and passes both the project and that
 * table to the editor form.
 */
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

namespace Teldevex.Heureka.DomainLayer.Forest.SpeciesClass
{
    public class OpenSpeciesClassEditorCommand : CommandBase
    {
        private Project _project;

        public OpenSpeciesClassEditorCommand(Project project)
        {
            _project = project;
        }

        public override void Do()
        {
            SpeciesClassEditorForm f = new SpeciesClassEditorForm(_project,
                (SpeciesClassControlTable)ControlCategory.GetDefault(_project, ControlCategoryType.ControlCategory).GetControlTable(
                    typeof(SpeciesClassControlTable), true));
            f.ShowDialog();
        }
    }
}
