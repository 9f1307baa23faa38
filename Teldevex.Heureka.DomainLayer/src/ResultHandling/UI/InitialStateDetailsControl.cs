/*
 * The table page of the initial state: one row per treatment unit (and, in the second table, per
 * prediction unit) with the chosen variables, read through the initial state's reader. The
 * container loads it when an initial state exists and clears it otherwise; the label names the
 * active forest domain template. SelectStandsModeChange is the container's reload hook: nothing
 * in this version's table switches a stand selection mode, so it is not raised here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class InitialStateDetailsControl : UserControl
    {
        private readonly Label _templateLabel = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 20 };
        private readonly ComboBox _tableComboBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly DataGridView _grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
        private DataSet _dataSet;

#pragma warning disable CS0067
        public event EventHandler SelectStandsModeChange;
#pragma warning restore CS0067

        public InitialStateDetailsControl()
        {
            Controls.Add(_grid);
            Controls.Add(_tableComboBox);
            Controls.Add(_templateLabel);
            _tableComboBox.SelectedIndexChanged += (s, e) => _grid.DataSource = _dataSet?.Tables[_tableComboBox.SelectedIndex];
        }

        public void LoadDetails(InitialState initialState, IDictionary<PropertyInfo, IList<SpeciesGroupCode>> properties, ForestDomainTemplate activeTemplate)
        {
            var reader = initialState.GetResultReader();
            reader.AddProperty(properties, TreatmentUnitResultType.Before);
            _dataSet = reader.GetResultDataSet();
            _templateLabel.Text = activeTemplate?.Name ?? string.Empty;
            _tableComboBox.Items.Clear();
            foreach (DataTable table in _dataSet.Tables)
                _tableComboBox.Items.Add(table.TableName);
            if (_tableComboBox.Items.Count > 0)
                _tableComboBox.SelectedIndex = 0;
        }

        public void ClearDetails()
        {
            _dataSet = null;
            _grid.DataSource = null;
            _tableComboBox.Items.Clear();
            _templateLabel.Text = string.Empty;
        }
    }
}
