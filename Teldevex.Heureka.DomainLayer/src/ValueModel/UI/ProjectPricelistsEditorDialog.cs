/*
 * The project menu's price list dialog: the price list page of the new-project wizard
 * (ProjectPricelistsEditorControl) on the active project, with Close and Help. The price lists
 * are project items, edited in place and stored with the project.
 */
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
    public class ProjectPricelistsEditorDialog : Teldevex.Heureka.BaseLayer.HeurekaForms.HeurekaForm
    {
        public ProjectPricelistsEditorDialog(IProject project)
        {
            var editor = new ProjectPricelistsEditorControl(project) { Dock = DockStyle.Fill };
            var closeButton = new Button { Text = "Close", Dock = DockStyle.Right };
            var helpButton = new Button { Text = "Help", Dock = DockStyle.Left };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            buttons.Controls.Add(closeButton);
            buttons.Controls.Add(helpButton);
            Controls.Add(editor);
            Controls.Add(buttons);
            Text = "Pricelists";
            Size = new System.Drawing.Size(640, 480);
            closeButton.Click += (s, e) => Close();
            helpButton.Click += (s, e) => HeurekaHelp.ShowHelp(this, Resources.ProjectPricelistsEditorDialog_helpPage);
        }
    }
}
