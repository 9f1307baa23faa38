/*
 * Fills a HeurekaDataGridView with simulation results for treatment units and lets derived viewers
 * filter those rows by treatment unit, period and forest domain. FillRowResults loads the last
 * selected before, after and treatment property sets, configures the ResultReader, binds the
 * joined result table and stores its column metadata. GetProperty, GetUnit and GetDescription
 * later map a grid column name back to its source property, using the same dictionaries and that
 * metadata. LoadSimulationData fills the toolbar combo boxes, and UpdateFilter turns their
 * selections into a BindingSource filter expression and matching column filter marks. Column
 * lookups return null until ColumnMetaData has been assigned, which FillRowResults does.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ModuleBase.Core;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.ExtensionMethods;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.UI;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.BaseLayer;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class ResultViewerBase : UserControl
    {
    /// <summary>
    /// Each map goes from a selected result property to the species groups it is split by;
    /// FillRowResults reloads all three on every call.
    /// </summary>
    private IDictionary<PropertyInfo, IList<SpeciesGroupCode>> _beforeProperties;
    private IDictionary<PropertyInfo, IList<SpeciesGroupCode>> _afterProperties;
    private IDictionary<PropertyInfo, IList<SpeciesGroupCode>> _treatmentProperties;
    private string _storeName;

    protected IDictionary<PropertyInfo, IList<SpeciesGroupCode>> BeforeProperties
        {
            get { return _beforeProperties; }
            set { _beforeProperties = value; }
        }

    protected IDictionary<PropertyInfo, IList<SpeciesGroupCode>> AfterProperties
        {
            get { return _afterProperties; }
            set { _afterProperties = value; }
        }

    protected IDictionary<PropertyInfo, IList<SpeciesGroupCode>> TreatmentProperties
        {
            get { return _treatmentProperties; }
            set { _treatmentProperties = value; }
        }
    /// <summary>
    /// Metadata for the result columns, taken from the first table in FillRowResults; while it is
    /// null, every column-name lookup returns null.
    /// </summary>
    protected ColumnMetaData[] ColumnMetaData { get; set; }

    protected string StoreName
        {
            get { return _storeName; }
            set { _storeName = value; }
        }

    /// <summary>
    /// Returns an empty string both when no property matches the column and when the property has
    /// no UnitAttribute.
    /// </summary>
    protected string GetUnit(string columnName)
        {
            PropertyInfo property = GetProperty(columnName);
            return GetUnit(property);
        }

    protected string GetUnit(PropertyInfo property)
        {
            if (property != null)
            {
                var unitAttribute = Attribute.GetCustomAttribute(property, typeof(UnitAttribute)) as UnitAttribute;
                if (unitAttribute != null)
                {
                    return unitAttribute.Description;
                }
            }
            return string.Empty;
        }

    /// <summary>
    /// Same lookup as GetUnit, but reads the DescriptionAttribute; the result is empty rather than
    /// null when nothing is found.
    /// </summary>
    protected string GetDescription(string columnName)
        {
            PropertyInfo property = GetProperty(columnName);
            if (property != null)
            {
                var descriptionAttribute = Attribute.GetCustomAttribute(property, typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (descriptionAttribute != null)
                {
                    return descriptionAttribute.Description;
                }
            }
            return string.Empty;
        }

    /// <summary>
    /// The before set is always searched first. If that fails and the name contains "After", only
    /// the after set is tried, and the result is null when no after set exists. Otherwise the
    /// treatment set is searched with no suffix. So a column whose name contains "After" never
    /// reaches the treatment properties.
    /// </summary>
    protected PropertyInfo GetProperty(string columnName)
        {
            var property = GetProperty(columnName , BeforeProperties , "_Before");
            if (property != null)
            {
                return property;
            }
            if (columnName.Contains("After"))
            {
                return AfterProperties != null ? GetProperty(columnName , AfterProperties , "_After") : null;
            }
            return GetProperty(columnName , TreatmentProperties , "");
        }

    /// <summary>
    /// A property matches by prefix first, and then the column name is trimmed back to the bare
    /// property name. Example: "Volume_Pine_Before" with suffix "_Before" loses "_Before", then
    /// loses "_Pine" because Volume has species groups, leaving "Volume".
    /// </summary>
    protected PropertyInfo GetProperty(string columnName, IDictionary<PropertyInfo, IList<SpeciesGroupCode>> properties , string nameAddition)
        {
            // Only ColumnMetaData is checked for null here; the properties map itself is
            // enumerated directly.
            if (ColumnMetaData == null)
            {
                return null;
            }

            foreach (var property in properties.Keys)
            {
                string propertyName = property.Name;
                if (columnName.StartsWith(propertyName))
                {
                    // Treatment columns are passed an empty suffix, so no trailing segment is
                    // removed for them.
                    if (nameAddition.Length > 0)
                    {
                        int i = columnName.LastIndexOf("_");
                        if (i > -1)
                            columnName = columnName.Remove(i);
                    }
                    var speciesGroupsForProperty = properties[property];
                    // A column split by species group carries one more trailing "_segment", which
                    // is removed before comparing.
                    if (speciesGroupsForProperty != null && speciesGroupsForProperty.Count > 0)
                    {
                        int i = columnName.LastIndexOf("_");
                        if (i > -1)
                            columnName = columnName.Remove(i);
                    }
                    // The exact comparison rejects properties that only share a prefix, such as
                    // "Volume" against "VolumeTotal".
                    if (columnName.Equals(property.Name))
                    {
                        return property;
                    }
                }
            }
            return null;
        }

    protected void FillRowResults(HeurekaDataGridView heurekaDataGridView , ResultReader resultReader)
        {
            // Reading the selections for StoreName on each call makes the grid follow the latest
            // choice made in the selection dialog.
            _beforeProperties = SelectAlternativeDialog.GetLastSelectedProperties(TreatmentUnitResultType.Before , StoreName);
            _afterProperties = SelectAlternativeDialog.GetLastSelectedProperties(TreatmentUnitResultType.After , StoreName);
            _treatmentProperties = SelectAlternativeDialog.GetLastSelectedProperties(TreatmentUnitResultType.Treatment , StoreName);
            resultReader.ReadArea = false;
            resultReader.ConvertEnumsToStrings = true;
            resultReader.GetValuesFromLookUpTable = true;
            resultReader.UseDisplayNames = true;
            // Clearing first stops properties from earlier calls from piling up in the reader.
            resultReader.ClearProperties();
            // ForestDomainNo is added as a treatment column when the user did not select it, so
            // that the forest domain filter column exists. It is hidden again after binding.
            var pForestdomainNo = typeof(TreatmentUnit).GetProperty("ForestDomainNo");
            if (pForestdomainNo != null && !TreatmentProperties.ContainsKey(pForestdomainNo))
            {
                resultReader.AddProperty(pForestdomainNo , null , TreatmentUnitResultType.Treatment);
            }
            resultReader.AddProperty(BeforeProperties , TreatmentUnitResultType.Before);
            if (AfterProperties != null)
            {
                resultReader.AddProperty(AfterProperties, TreatmentUnitResultType.After);
            }
            resultReader.AddProperty(TreatmentProperties , TreatmentUnitResultType.Treatment);
            // The reader must actually be a SimulationReader; any other type makes this cast throw
            // InvalidCastException.
            SimulationReader simulationReader = (SimulationReader)resultReader;
            // Joining puts all results in Tables[0], with their metadata in columnMetaData[0],
            // which is all this method reads.
            simulationReader.JoinResultsInOneTable = true;
            ColumnMetaData[][] columnMetaData;
            DataSet result = simulationReader.GetResultDataSet(out columnMetaData);
            ColumnMetaData = columnMetaData[0];
            DataTable prefDataTable = result.Tables[0];
            prefDataTable.FixColumnNames();
            // DataColumnCollection.Remove throws ArgumentException if either column is missing, so
            // the reader must always return both id columns.
            prefDataTable.Columns.Remove("TreatmentUnitGuid");
            prefDataTable.Columns.Remove("ResultGuid");
            // Widths are saved before rebinding and restored afterwards, so the user's column
            // widths survive the regenerated columns.
            heurekaDataGridView.StoreColumnWidths();
            BindingSource bindingSource = new BindingSource
                                              {
                                                  DataSource = prefDataTable,
                                              };
            heurekaDataGridView.DataSource = bindingSource;
            if (pForestdomainNo != null && !TreatmentProperties.ContainsKey(pForestdomainNo))
            {
                // This header must match the column name used in the forest domain condition of
                // getFilter and in the "Forest Domain" search in UpdateFilter.
                DataGridViewColumn col = heurekaDataGridView.Columns["TreatmentUnit Forest Domain"];
                if (col != null)
                    col.Visible = false;
            }
            heurekaDataGridView.RecallColumnWidths();

            // The first two columns are frozen, with column 1 shown first, so they stay visible
            // while scrolling sideways.
            heurekaDataGridView.Columns[1].DisplayIndex = 0;
            heurekaDataGridView.Columns[0].Frozen = true;
            heurekaDataGridView.Columns[1].Frozen = true;
            // The first six grid columns have no metadata, so the index is offset by six. Grid
            // column 8 uses ColumnMetaData[2]. Past the end of the array a default ColumnMetaData
            // is used instead of indexing out of range.
            for (int i = 6; i < heurekaDataGridView.ColumnCount; i++)
            {
                ColumnMetaData metaData = i - 6 < ColumnMetaData.Length ? ColumnMetaData[i-6] : new ColumnMetaData();

                if (!string.IsNullOrWhiteSpace(metaData.CustomName))
                {
                    heurekaDataGridView.Columns[i].HeaderText = metaData.CustomName;
                }

                var descriptionToToolTip = string.Empty;
                // A custom description takes precedence over the property's DescriptionAttribute.
                if (!string.IsNullOrWhiteSpace(metaData.CustomDescription))
                {
                    descriptionToToolTip = metaData.CustomDescription;
                }
                else
                {
                    var descriptionAttribute = metaData.Property?.GetCustomAttribute<DescriptionAttribute>();
                    if (descriptionAttribute != null)
                    {
                        descriptionToToolTip = descriptionAttribute.Description;
                    }
                }

                heurekaDataGridView.Columns[i].ToolTipText = descriptionToToolTip;
                // The column's source property is kept in Tag so it can be reached from the column
                // later.
                heurekaDataGridView.Columns[i].Tag = metaData.Property;
            }
        }

        /// <summary>
        /// Only a BindingSource data source is filtered; any other source leaves the grid
        /// untouched. On a HeurekaDataGridView the same values are also marked as column filters:
        /// period on column 0, description on column 1, and forest domains on the first column
        /// whose name contains "Forest Domain".
        /// </summary>
        protected void UpdateFilter(DataGridView grid, string tUnitDescription, string period, string forestDomains = null)
        {
            if (grid.DataSource != null)
            {
                if (!(grid.DataSource is BindingSource bindingSource))
                    return;

                bindingSource.Filter = getFilter(tUnitDescription, period, forestDomains);

                if (grid is HeurekaDataGridView heurekaDataGridView)
                {
                    heurekaDataGridView.ClearFilters();
                    heurekaDataGridView.SetFilter(0, period);
                    heurekaDataGridView.SetFilter(1, tUnitDescription);
                    int index = indexOfColumn(heurekaDataGridView, col => col.Name.Contains("Forest Domain"));
                    if (index >= 0)
                    {
                        heurekaDataGridView.SetFilter(index, forestDomains);
                    }
                }
            }
        }

        /// <summary>
        /// Gives -1 when no column matches, which UpdateFilter uses to skip the forest domain
        /// filter.
        /// </summary>
        private static Int32 indexOfColumn(DataGridView dataGrid, Func<DataGridViewColumn, Boolean> matcher)
        {
            return dataGrid.Columns.Cast<DataGridViewColumn>().FirstOrDefault(matcher)?.Index ?? -1;
        }

        /// <summary>
        /// Builds a DataView row filter with conditions joined by AND; an empty result clears the
        /// filter. Single quotes are doubled, so O'Brien becomes 'O''Brien'. A period is used only
        /// if it parses as an integer. Example: "Stand 1" and "3" give "description = 'Stand 1' AND
        /// period = 3".
        /// </summary>
        private string getFilter(string tUnitDescription, string selectedPeriod, string forestDomains)
        {
            List<string> conditions = new List<string>();

            if (!string.IsNullOrWhiteSpace(tUnitDescription))
            {
                conditions.Add("description = '" + tUnitDescription.Replace("'", "''") + "'");
            }
            if (!string.IsNullOrWhiteSpace(selectedPeriod) && int.TryParse(selectedPeriod, out int period))
            {
                conditions.Add($"period = {period}");
            }
            if (!string.IsNullOrWhiteSpace(forestDomains))
            {
                // The forest domain text is inserted as given, so the caller must supply a
                // complete parenthesised list in filter expression syntax, such as "(1, 2)".
                conditions.Add("[TreatmentUnit Forest Domain] IN " + forestDomains);
            }
            if (conditions.Count > 0)
            {
                return string.Join(" AND ", conditions);
            }
            return string.Empty;
        }

    protected void LoadSimulationData(ToolStripComboBox treatmentUnitComboBox , ToolStripComboBox periodComboBox , ToolStripComboBox forestDomainComboBox , Simulation currentSimulation = null)
    {
        // The forest domain overload loads the same two combos first and then adds the domain
        // combo.
        LoadSimulationData(treatmentUnitComboBox , periodComboBox , currentSimulation);
        loadForestDomainCombo(forestDomainComboBox , currentSimulation);
    }

    protected void LoadSimulationData(ToolStripComboBox treatmentUnitComboBox , ToolStripComboBox periodComboBox , Simulation currentSimulation = null)
    {
        loadTreatmentUnitCombo(treatmentUnitComboBox , currentSimulation);
        loadPeriodCombo(periodComboBox , currentSimulation);
    }

    private void loadTreatmentUnitCombo(ToolStripComboBox treatmentUnitComboBox , Simulation currentSimulation)
    {
        // In every combo, index 0 is the "all" entry and is selected after each reload, including
        // when there is no simulation.
        treatmentUnitComboBox.Items.Clear();
        treatmentUnitComboBox.Items.Add(Resources.ResultViewerBase_All);
        if (currentSimulation == null)
        {
            treatmentUnitComboBox.SelectedIndex = 0;
            return;
        }
        foreach (DataRow row in currentSimulation.GetTreatmentUnitData().Rows)
        {
            treatmentUnitComboBox.Items.Add(row["Description"]);
        }
        treatmentUnitComboBox.SelectedIndex = 0;
        // The width is adjusted only once the treatment unit descriptions have been added.
        ComboBoxWidthHelper.FixWidth(treatmentUnitComboBox);
    }

    private void loadPeriodCombo(ToolStripComboBox periodComboBox , Simulation currentSimulation)
    {
        periodComboBox.Items.Clear();
        periodComboBox.Items.Add(Resources.ResultViewerBase_All);
        if (currentSimulation == null)
        {
            periodComboBox.SelectedIndex = 0;
            return;
        }
        int lastperiod = currentSimulation.GetLastPeriod();
        // Periods run from 0 through the last period inclusive, so a last period of 5 adds six
        // entries after "All".
        for (int i = 0; i <= lastperiod; i++)
        {
            periodComboBox.Items.Add(i);
        }
        periodComboBox.SelectedIndex = 0;
    }

    private void loadForestDomainCombo(ToolStripComboBox forestDomainComboBox, Simulation currentSimulation)
    {
        forestDomainComboBox.Items.Clear();
        forestDomainComboBox.Items.Add(Resources.ResultViewerBase_All);
        // Index 1 is the multiple-selection entry, so domain names start at index 2, in the order
        // of ForestDomains.
        forestDomainComboBox.Items.Add(Resources.ComboBox_selectMultiple);
        if (currentSimulation == null)
        {
            forestDomainComboBox.SelectedIndex = 0;
            return;
        }
        currentSimulation.ForestDomains.ForEach(kvp => forestDomainComboBox.Items.Add(kvp.Value));
        forestDomainComboBox.SelectedIndex = 0;
    }

    protected void AssignColumnHeaderToolTipText(HeurekaDataGridView heurekaDataGridView)
        {
            // Unlike FillRowResults, the metadata here is aligned with the last grid columns. With
            // 10 columns and 4 entries it covers columns 6 to 9. Every entry's Property must be
            // non-null here, since it is read without a null check.
            for (int i = 0; i < ColumnMetaData.Length; i++)
            {
                ColumnMetaData curColumnMetaData = ColumnMetaData[i];
                int excelPageNoCol = heurekaDataGridView.ColumnCount - ColumnMetaData.Length + i;
                DataGridViewColumn column = heurekaDataGridView.Columns[excelPageNoCol];
                string description = curColumnMetaData.Property.GetCustomAttribute<DescriptionAttribute>()?.Description ?? string.Empty;
                string propertyInfo = description;

                string unit = curColumnMetaData.Property.GetCustomAttribute<UnitAttribute>()?.Description ?? string.Empty;
                // With both values the unit goes on a second line, with only a unit the tooltip is
                // just "Unit: …", and with neither the tooltip is empty.
                if (description.Length > 0 && unit.Length > 0)
                {
                    propertyInfo += $"{System.Environment.NewLine}Unit: {unit}";
                }
                else if (unit.Length > 0)
                {
                    propertyInfo = $"Unit: {unit}";
                }
                column.ToolTipText = propertyInfo;
            }

        }

        /// <summary>
        /// Designer-style setup that only names the control, with layout suspended while it is set.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "ResultViewerBase";
            this.ResumeLayout(false);
        }
    }
}
