/*
 * Shows the report text of one simulation (its settings, databases, analysis area, forest domains,
 * price lists and changed control tables, as SimulationReportWriter wrote it) read-only, and copies
 * it to the clipboard on request; a simulation without one says there is no report data.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class SimulationReportControl : UserControl
    {
        private readonly TextBox _reportTextBox = new TextBox
        {
            Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false,
            Font = new Font(FontFamily.GenericMonospace, 9F)
        };

        public SimulationReportControl(Simulation simulation)
        {
            Controls.Add(_reportTextBox);
            _reportTextBox.Text = string.IsNullOrEmpty(simulation.ReportData) ? Properties.Resources.SimulationReportControl_No_report_data
                : simulation.ReportData.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        }

        /// <summary>
        /// Leaves no text selected, with the caret at the start.
        /// </summary>
        public void DeselectAll()
        {
            _reportTextBox.Select(0, 0);
        }

        public void CopyContentsToClipboard()
        {
            if (_reportTextBox.TextLength > 0)
            {
                Clipboard.SetText(_reportTextBox.Text);
            }
        }
    }
}
