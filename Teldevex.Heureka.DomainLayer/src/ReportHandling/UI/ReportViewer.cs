/*
 * A report's page in the report container. DoWork (run by the progress form) reads the report
 * definition's period aggregates from the result: the totals per period of the optimization's
 * chosen alternatives, through OptimizationReader.GetPeriodTotalDataTable, limited to the
 * result's forest domains when it names any. Aggregates whose results the simulation did not keep
 * come back in ExcludedAggregates. DisplayDiagram then shows the totals as the definition's
 * default view: a chart of each aggregate over the period years, a table, or both. The chart's and
 * the table's context menus save the totals to a CSV file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using ZedGraph;

namespace Teldevex.Heureka.DomainLayer.ReportHandling.UI
{
    public class ReportViewer : UserControl, ILongRunningOperation
    {
        private readonly Project _project;
        private readonly ReportResult _result;
        private readonly ReportDefinition _definition;

        public ReportViewer(Project project, ReportResult result, ReportDefinition definition)
        {
            _project = project;
            _result = result;
            _definition = definition;
        }

        /// <summary>The totals read by DoWork: Period, PeriodYear and one column per kept aggregate.</summary>
        public DataTable ReportTable { get; private set; }

        public IList<PeriodAggregate> ExcludedAggregates { get; private set; } = new List<PeriodAggregate>();

        /// <summary>True when the user cancelled the reading.</summary>
        public bool Cancelled { get; private set; }

        public int NumberOfBigSteps => 1;

        public event EventHandler<StatusEventArgs> StatusChanged;
        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;

        /// <summary>
        /// False when the report's global conditions use results that the simulation did not keep;
        /// missingVariables names them.
        /// </summary>
        public bool HasAllGlobalProperties(out IEnumerable<string> missingVariables)
        {
            missingVariables = Enumerable.Empty<string>();
            return !(_result.ResultHeader.GetResultReader() is SimulationReader reader)
                   || reader.SimulationIncludesAllPropertiesForReportDefinition(_definition, out missingVariables);
        }

        public void DoWork()
        {
            StatusChanged?.Invoke(this, new StatusEventArgs(_definition.Name));
            var args = new CancelEventArgs();
            WorkChanged?.Invoke(this, args);
            if (args.Cancel)
            {
                Cancelled = true;
                return;
            }
            if (!(_result.ResultHeader.GetResultReader() is OptimizationReader reader))
                throw new NotSupportedException("A report reads the chosen alternatives of an optimization; " + _result.ResultHeader.DisplayName + " is not one.");
            if (_result.ForestDomains.Count > 0)
                reader.ForestDomainFilter = _result.ForestDomains.Keys.ToList();
            ReportTable = reader.GetPeriodTotalDataTable(_definition.PeriodAggregates.ToArray(), _definition.IncludeOnlyProductiveArea, out var excluded);
            ExcludedAggregates = excluded.ToList();
            args = new CancelEventArgs();
            ProgressChanged?.Invoke(this, args);
            Cancelled = args.Cancel;
        }

        /// <summary>Shows what DoWork read; nothing when it read nothing.</summary>
        public void DisplayDiagram()
        {
            Controls.Clear();
            if (ReportTable == null)
                return;
            var view = _definition.DefaultViewType;
            if (view != ViewType.Table)
                Controls.Add(createGraph());
            if (view != ViewType.Graph)
            {
                var grid = new DataGridView { DataSource = ReportTable, ReadOnly = true, AllowUserToAddRows = false, Dock = DockStyle.Fill, ContextMenuStrip = new ContextMenuStrip() };
                grid.ContextMenuStrip.Items.Add(saveAsCsvItem());
                if (view == ViewType.GraphAndTable)
                {
                    grid.Dock = DockStyle.Bottom;
                    grid.Height = 200;
                }
                Controls.Add(grid);
            }
        }

        private ToolStripMenuItem saveAsCsvItem() => new ToolStripMenuItem("Save as CSV...", null, (s, e) =>
        {
            using (var dialog = new SaveFileDialog { Filter = Properties.Resources.ReportViewer_Csv_files, FileName = _definition.Name })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    saveAsCsv(dialog.FileName);
        });

        /// <summary>The totals as read, a line per period under a line of column names, in the user's list separator.</summary>
        private void saveAsCsv(string fileName)
        {
            string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            File.WriteAllLines(fileName, new[] { string.Join(separator, ReportTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName)) }
                .Concat(ReportTable.Rows.Cast<DataRow>().Select(r => string.Join(separator, r.ItemArray.Select(v => Convert.ToString(v, CultureInfo.CurrentCulture))))));
        }

        private ZedGraphControl createGraph()
        {
            var graph = new ZedGraphControl { Dock = DockStyle.Fill };
            graph.ContextMenuBuilder += (sender, menu, point, state) => menu.Items.Add(saveAsCsvItem());
            var pane = graph.GraphPane;
            pane.Title.Text = string.IsNullOrEmpty(_definition.Header) ? _definition.Name : _definition.Header;
            pane.XAxis.Title.Text = "Year";
            pane.YAxis.Title.Text = _definition.YAxisLabel;
            var chartType = _definition.DefaultChartType;
            pane.BarSettings.Type = chartType == ChartType.StackedBar ? BarType.Stack
                : chartType == ChartType.StackedPercentBar ? BarType.PercentStack : BarType.Cluster;
            var years = ReportTable.Rows.Cast<DataRow>().Select(r => Convert.ToDouble(r["PeriodYear"])).ToArray();
            var colors = new[] { Color.SteelBlue, Color.IndianRed, Color.SeaGreen, Color.DarkOrange, Color.MediumPurple, Color.SaddleBrown, Color.Teal, Color.Gray };
            var columns = ReportTable.Columns.Cast<DataColumn>().Skip(2).ToList();
            for (int i = 0; i < columns.Count; i++)
            {
                var points = new PointPairList();
                for (int row = 0; row < years.Length; row++)
                {
                    var value = ReportTable.Rows[row][columns[i]];
                    points.Add(years[row], value == DBNull.Value ? PointPairBase.Missing : Convert.ToDouble(value));
                }
                var color = colors[i % colors.Length];
                if (chartType == ChartType.Line || chartType == ChartType.Scatter || chartType == ChartType.ConfidenceInterval)
                {
                    var line = pane.AddCurve(columns[i].ColumnName, points, color, SymbolType.Circle);
                    line.Line.IsVisible = chartType != ChartType.Scatter;
                }
                else
                {
                    pane.AddBar(columns[i].ColumnName, points, color);
                }
            }
            graph.AxisChange();
            return graph;
        }
    }
}
