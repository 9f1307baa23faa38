/*
 * The dialog that SpeciesClassEditor (the species class table's property grid editor) and
 * OpenSpeciesClassEditorCommand open: a SpeciesClassConfigurationEditor on the project's species
 * class table, which it edits in place, and a Close button.
 */
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.Forest.SpeciesClass;

public class SpeciesClassEditorForm : Form
{
    /// <summary>
    /// The table is kept in the default control category only (DefaultCategoryOnly), so the
    /// editor's LoadSetting finds the same table there.
    /// </summary>
    public SpeciesClassEditorForm(Project project, SpeciesClassControlTable table)
    {
        Text = "Species Classes";
        Width = 640;
        Height = 480;
        StartPosition = FormStartPosition.CenterParent;
        var editor = new SpeciesClassConfigurationEditor { Dock = DockStyle.Fill };
        var closeButton = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
        Controls.Add(editor);
        Controls.Add(closeButton);
        AcceptButton = closeButton;
        CancelButton = closeButton;
        editor.LoadSetting(ControlCategory.GetDefault(project, ControlCategoryType.ControlCategory));
    }
}
