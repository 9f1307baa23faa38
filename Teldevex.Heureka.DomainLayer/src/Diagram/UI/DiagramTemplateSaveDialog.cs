/*
 * Asks for the name and description a diagram template is saved or copied under. The name is
 * required, and a copy may not take the name of a template that already exists.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ReportHandling;

namespace Teldevex.Heureka.DomainLayer.Diagram.UI
{
    /// <summary>
    /// Validation happens only when the dialog closes with OK, and a failure keeps it open. Callers
    /// should read TemplateName and TemplateDescription after ShowDialog returns OK.
    /// </summary>
    public class DiagramTemplateSaveDialog : HeurekaForm
    {
        private readonly TextBox _nameTextBox = new TextBox { Dock = DockStyle.Top };
        private readonly TextBox _descriptionTextBox = new TextBox { Dock = DockStyle.Fill, Multiline = true };
        /// <summary>
        /// When true, an OK close also rejects a name the diagram manager already reports as
        /// existing.
        /// </summary>
        private readonly bool _copy;

        public DiagramTemplateSaveDialog(IProject project, string name, string description, bool copy)
        {
            _copy = copy;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);
            // Controls are added in reverse of their visual order because WinForms docks the
            // last-added control first. The Fill box goes in first so it only gets the space left
            // over by the labels, the name box and the buttons.
            Controls.Add(_descriptionTextBox);
            Controls.Add(new Label { Text = "Description", Dock = DockStyle.Top });
            Controls.Add(_nameTextBox);
            Controls.Add(new Label { Text = "Name", Dock = DockStyle.Top });
            Controls.Add(buttons);
            // Enter and Esc set DialogResult through these buttons, and both paths reach
            // OnClosing.
            AcceptButton = okButton;
            CancelButton = cancelButton;
            StartPosition = FormStartPosition.CenterParent;
            Text = copy ? "Copy template" : "Save template";
            _nameTextBox.Text = name;
            _descriptionTextBox.Text = description;
        }

        /// <summary>
        /// The name is trimmed, so " Plan A " is saved and checked as "Plan A", and a name of only
        /// spaces counts as empty.
        /// </summary>
        public string TemplateName => _nameTextBox.Text.Trim();

        public string TemplateDescription => _descriptionTextBox.Text;

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Cancel, Esc or the title bar close skips validation entirely.
            if (DialogResult != DialogResult.OK)
            {
                return;
            }
            // An empty name is caught before the existence lookup. A plain save may reuse an
            // existing name.
            string error = TemplateName.Length == 0 ? "Enter a name."
                : _copy && Service<IDiagramManager>.Get().Exists(TemplateName) ? "A template with this name already exists." : null;
            if (error != null)
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Cancelling the close leaves the entered text in place for correction.
                e.Cancel = true;
            }
        }
    }
}
