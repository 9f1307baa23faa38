/*
 * Edits a report definition for ReportBuilderDialog: its name, header, y-axis label, chart and view
 * type, the grouping and area flags, the report's global conditions (GlobalConditionsDialog) and
 * its columns, each a period aggregate built in the PeriodAggregateControl below the column list
 * and added, replaced or removed there. IsValid tells the user what is missing: a name and at least
 * one column.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;

namespace Teldevex.Heureka.DomainLayer.ReportHandling.UI
{
    public class ReportBuilderControl : UserControl
    {
        /// <summary>
        /// Each text box fills its cell in the two-column fields table, so the editors widen with
        /// the control while the labels keep their size.
        /// </summary>
        private readonly TextBox _nameTextBox = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox _headerTextBox = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox _yAxisLabelTextBox = new TextBox { Dock = DockStyle.Fill };
        /// <summary>
        /// DropDownList allows no free text, so SelectedItem is one of the enum values, and the
        /// DefaultChartType getter can cast it back to ChartType.
        /// </summary>
        private readonly ComboBox _chartTypeComboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, DataSource = Enum.GetValues(typeof(ChartType)) };
        private readonly ComboBox _viewTypeComboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, DataSource = Enum.GetValues(typeof(ViewType)) };
        private readonly CheckBox _groupByForestDomainCheckBox = new CheckBox { Text = "Group by forest domain", AutoSize = true };
        private readonly CheckBox _showInSameReportCheckBox = new CheckBox { Text = "Show domains in the same report", AutoSize = true };
        private readonly CheckBox _onlyProductiveAreaCheckBox = new CheckBox { Text = "Include only productive area", AutoSize = true };
        private readonly ListBox _columnsListBox = new ListBox { Dock = DockStyle.Fill };
        /// <summary>
        /// The column editor sits below the column list; its current aggregate is what the Add and
        /// Replace buttons take.
        /// </summary>
        private readonly PeriodAggregateControl _periodAggregateControl = new PeriodAggregateControl { Dock = DockStyle.Bottom, ShowUserAlias = true };
        /// <summary>
        /// Starts as an empty list, so GlobalConditions is never null even before
        /// SetReportDefinition runs. editGlobalConditions replaces the reference rather than
        /// changing the list in place.
        /// </summary>
        private IList<IList<ConditionProperty>> _globalConditions = new List<IList<ConditionProperty>>();

        public ReportBuilderControl()
        {
            // With two columns, each addField call fills one row: the label in column 0 and its
            // editor in column 1.
            var fields = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2 };
            addField(fields, "Name", _nameTextBox);
            addField(fields, "Header", _headerTextBox);
            addField(fields, "Y-axis label", _yAxisLabelTextBox);
            addField(fields, "Chart type", _chartTypeComboBox);
            addField(fields, "View type", _viewTypeComboBox);
            var options = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            var globalConditionsButton = new Button { Text = "Global conditions...", AutoSize = true };
            options.Controls.AddRange(new Control[] { _groupByForestDomainCheckBox, _showInSameReportCheckBox, _onlyProductiveAreaCheckBox, globalConditionsButton });
            var columnButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            var addButton = new Button { Text = "Add column", AutoSize = true };
            var replaceButton = new Button { Text = "Replace column", AutoSize = true };
            var removeButton = new Button { Text = "Remove column", AutoSize = true };
            columnButtons.Controls.AddRange(new Control[] { addButton, replaceButton, removeButton });
            // WinForms docks the most recently added control first. Fields therefore takes the top
            // edge, then options below it, then the aggregate editor at the bottom edge with the
            // column buttons above it. The list box, added first, fills whatever space is left.
            Controls.Add(_columnsListBox);
            Controls.Add(columnButtons);
            Controls.Add(_periodAggregateControl);
            Controls.Add(options);
            Controls.Add(fields);

            globalConditionsButton.Click += (s, e) => editGlobalConditions();
            // An index of -1 tells addColumn to append rather than replace.
            addButton.Click += (s, e) => addColumn(-1);
            // SelectedIndex is -1 when no column is selected, so Replace with nothing selected
            // appends just like Add.
            replaceButton.Click += (s, e) => addColumn(_columnsListBox.SelectedIndex);
            removeButton.Click += (s, e) =>
            {
                // Without this check, RemoveAt(-1) would throw when no column is selected.
                if (_columnsListBox.SelectedIndex >= 0)
                {
                    _columnsListBox.Items.RemoveAt(_columnsListBox.SelectedIndex);
                }
            };
            // Selecting a column loads it into the editor, so it can be changed and put back with
            // Replace. A cleared selection gives a null item and leaves the editor as it was.
            _columnsListBox.SelectedIndexChanged += (s, e) =>
            {
                if (_columnsListBox.SelectedItem is PeriodAggregate aggregate)
                {
                    _periodAggregateControl.PeriodAggregate = aggregate;
                }
            };
        }

        /// <summary>
        /// Overwrites every field and the whole column list, so the control shows only the given
        /// definition.
        /// </summary>
        public void SetReportDefinition(ReportDefinition reportDefinition)
        {
            _nameTextBox.Text = reportDefinition.Name;
            _headerTextBox.Text = reportDefinition.Header;
            _yAxisLabelTextBox.Text = reportDefinition.YAxisLabel;
            _chartTypeComboBox.SelectedItem = reportDefinition.DefaultChartType;
            _viewTypeComboBox.SelectedItem = reportDefinition.DefaultViewType;
            _groupByForestDomainCheckBox.Checked = reportDefinition.GroupByForestDomain;
            _showInSameReportCheckBox.Checked = reportDefinition.ShowInSameReport;
            _onlyProductiveAreaCheckBox.Checked = reportDefinition.IncludeOnlyProductiveArea;
            // The definition's own list is kept by reference; a null list becomes an empty one so
            // the dialog and the OK handler can iterate it.
            _globalConditions = reportDefinition.GlobalConditions ?? new List<IList<ConditionProperty>>();
            _columnsListBox.Items.Clear();
            // Columns keep the definition's order, which PeriodAggregates returns unchanged.
            foreach (var aggregate in reportDefinition.PeriodAggregates)
            {
                _columnsListBox.Items.Add(aggregate);
            }
        }

        /// <summary>
        /// Trimmed, so "  Stand  " gives "Stand" and a name of only spaces counts as empty in
        /// IsValid.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ReportName => _nameTextBox.Text.Trim();

        /// <summary>
        /// Unlike ReportName, the header is returned untrimmed.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Header => _headerTextBox.Text;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string YAxisLabel => _yAxisLabelTextBox.Text;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ChartType DefaultChartType => (ChartType)_chartTypeComboBox.SelectedItem;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ViewType DefaultViewType => (ViewType)_viewTypeComboBox.SelectedItem;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool GroupByForestDomain => _groupByForestDomainCheckBox.Checked;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowInSameReport => _showInSameReportCheckBox.Checked;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IncludeOnlyProductiveArea => _onlyProductiveAreaCheckBox.Checked;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<IList<ConditionProperty>> GlobalConditions => _globalConditions;

        /// <summary>
        /// Builds a new list on each call, so changing the returned list does not change the column
        /// list box.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<PeriodAggregate> PeriodAggregates => _columnsListBox.Items.Cast<PeriodAggregate>().ToList();

        /// <summary>
        /// A report needs a name and at least one column; what is missing is shown to the user.
        /// </summary>
        public bool IsValid()
        {
            // The name is checked first, so with an empty name and no columns only the name
            // message appears.
            string error = ReportName.Length == 0 ? "Enter a name for the report."
                : _columnsListBox.Items.Count == 0 ? "Add at least one column to the report." : null;
            if (error != null)
            {
                // The message box is modal and owned by this control; IsValid returns only after
                // the user closes it.
                MessageBox.Show(this, error, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return error == null;
        }

        private static void addField(TableLayoutPanel fields, string label, Control control)
        {
            fields.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        /// <summary>
        /// Adds the aggregate the editor holds as a new column, or puts it in place of the column at
        /// index; an incomplete aggregate gives the editor's reason instead.
        /// </summary>
        private void addColumn(int index)
        {
            // A null aggregate from the editor means it is incomplete; its ErrorText is shown
            // instead.
            var aggregate = _periodAggregateControl.PeriodAggregate;
            if (aggregate == null)
            {
                MessageBox.Show(this, _periodAggregateControl.ErrorText, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (index < 0)
            {
                _columnsListBox.Items.Add(aggregate);
            }
            else
            {
                // Assigning through the indexer keeps the column at the same position in the list.
                _columnsListBox.Items[index] = aggregate;
            }
        }

        private void editGlobalConditions()
        {
            // The dialog starts from the current conditions; using disposes it however it closes.
            using (var dialog = new GlobalConditionsDialog(_globalConditions))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The list is replaced only on OK, so Cancel keeps the previous conditions.
                    _globalConditions = dialog.ConditionProperties;
                }
            }
        }
    }
}
