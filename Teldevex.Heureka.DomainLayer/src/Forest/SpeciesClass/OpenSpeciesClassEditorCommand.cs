/*
 * Opens a modal species class editor on the species class table of the project's default Normal
 * control category.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.Forest.SpeciesClass;

/// <summary>
/// Command to open the species class editor
/// </summary>
public class OpenSpeciesClassEditorCommand : CommandBase
{
    private Project _project;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="project">the project</param>
    public OpenSpeciesClassEditorCommand(Project project)
    {
        _project = project;
    }

    /// <summary>
    /// Open the default species class editor config dialog.
    /// </summary>
    public override void Do()
    {
        // The table is cast directly, so any other returned type throws InvalidCastException;
        // ShowDialog then blocks until the user closes the editor.
        SpeciesClassEditorForm editor = new SpeciesClassEditorForm(_project, (SpeciesClassControlTable)ControlCategory.GetDefault(_project, ControlCategoryType.ControlCategory).GetControlTable(typeof(SpeciesClassControlTable), true));
        editor.ShowDialog();
    }
}
