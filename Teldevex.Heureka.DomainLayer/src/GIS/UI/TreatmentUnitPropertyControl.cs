/*
 * The map's treatment unit page (new, written from LegendAndToolBoxControl, which builds it with
 * its title, and from the TreatmentUnitPropertyControl_ texts of the resources): a two-column
 * table of variable and value for the stand selected on the map, as its forest database holds it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    public class TreatmentUnitPropertyControl : UserControl
    {
        private readonly DataGridView _grid;

        public TreatmentUnitPropertyControl(string title)
        {
            Text = title;
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            _grid.Columns.Add("Variable", Properties.Resources.TreatmentUnitPropertyControl_ColumnHeaderVariable);
            _grid.Columns.Add("Value", Properties.Resources.TreatmentUnitPropertyControl_ColumneHeaderValue);
            Controls.Add(_grid);
        }

        /// <summary>
        /// Shows the stand the map settings hold as selected, or nothing when none is.
        /// </summary>
        public void RefreshProperty(MapSettings mapSettings)
        {
            _grid.Rows.Clear();
            if (mapSettings?.SelectedTreatmentUnit == null || mapSettings.AnalysisArea == null)
                return;
            TreatmentUnitInfo info = new ForestManager(mapSettings.AnalysisArea.ForestDb)
                .GetTreatmentUnitInfos(new[] { mapSettings.SelectedTreatmentUnit.Value }).FirstOrDefault();
            if (info == null)
                return;
            _grid.Rows.Add(Properties.Resources.TreatmentUnitPropertyControl_RowNameTuDesc, info.Description);
            _grid.Rows.Add(Properties.Resources.TreatmentUnitPropertyControl_RowNameAreaFactor, info.AdjustedAreaFactor);
            _grid.Rows.Add(Properties.Resources.TreatmentUnitPropertyControl_RowNameInventoryYear, info.Date.Year);
        }
    }
}
