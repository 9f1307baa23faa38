/*
 * Lists the stand registers of the active project's forest database in a grid (id, description,
 * created by and date) and returns the rows the user picked. ReloadStandRegisters reads the list
 * again, for instance after registers were deleted. A database that cannot be read shows an error
 * and leaves the list empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    public class SelectStandRegisterControl : UserControl
    {
        public enum ContentMode
        {
            /// <summary>
            /// The stand registers the user may delete: all of the database.
            /// </summary>
            AvailableForDeletion
        }

        private readonly DataGridView _grid;

        public SelectStandRegisterControl()
        {
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                Name = "_grid",
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                MultiSelect = false
            };
            _grid.Columns.Add("StandRegisterId", "Id");
            _grid.Columns.Add("Description", "Description");
            _grid.Columns.Add("CreatedBy", "Created by");
            _grid.Columns.Add("CreatedDate", "Created");
            Controls.Add(_grid);
        }

        public ContentMode Mode { get; set; }

        public bool SelectMultiple
        {
            get { return _grid.MultiSelect; }
            set { _grid.MultiSelect = value; }
        }

        /// <summary>
        /// The picked rows; the first cell of each holds the stand register id.
        /// </summary>
        public IEnumerable<DataGridViewRow> GetSelectedStandRegisterRows()
        {
            return _grid.SelectedRows.Cast<DataGridViewRow>().OrderBy(r => r.Index).ToList();
        }

        public void ReloadStandRegisters()
        {
            _grid.Rows.Clear();
            var analysisArea = Service<IProjectService>.Get().ActiveProject?.GetItem<AnalysisArea>();
            if (analysisArea?.ForestDb == null)
            {
                return;
            }
            try
            {
                foreach (var register in analysisArea.GetForestManager().GetStandRegisters())
                {
                    _grid.Rows.Add(register.StandRegisterId, register.IsDescriptionNull() ? string.Empty : register.Description,
                        register.IsCreatedByNull() ? string.Empty : register.CreatedBy,
                        register.IsCreatedDateNull() ? string.Empty : register.CreatedDate.ToShortDateString());
                }
                _grid.ClearSelection();
            }
            catch (Exception ex)
            {
                MessageBox.Show(Resources.SelectStandRegisterControl_errorMsg_ProblemReadingStandRegister + Environment.NewLine + ex.Message,
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!DesignMode)
            {
                ReloadStandRegisters();
            }
        }
    }
}
