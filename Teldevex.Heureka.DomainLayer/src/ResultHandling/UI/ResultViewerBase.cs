/*
 * Fills a results grid with simulation output and lets callers filter its rows by treatment unit,
 * period and forest domain. FillRowResults loads the last saved before, after and treatment
 * property selections for StoreName, sets up the ResultReader and reads one joined table. It then
 * binds that table through a BindingSource and sets column headers and tooltips from the returned
 * column metadata. The three property dictionaries and ColumnMetaData are shared state that
 * GetProperty, GetUnit, GetDescription and AssignColumnHeaderToolTipText read, so FillRowResults
 * must run before them. LoadSimulationData fills the filter combos, and UpdateFilter turns their
 * selections into a BindingSource filter expression and mirrors them as grid filters.
 */
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;


namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class ResultViewerBase : UserControl
    {
        #region Private fields

        /// <summary>
        /// Keys are the properties chosen for output. GetProperty treats a non-empty code list as
        /// meaning each column name for that property carries one extra trailing "_" segment.
        /// </summary>
        private IDictionary<PropertyInfo, IList<SpeciesGroupCode>> _beforeProperties;
        private IDictionary<PropertyInfo, IList<SpeciesGroupCode>> _afterProperties;
        private IDictionary<PropertyInfo, IList<SpeciesGroupCode>> _treatmentProperties;
        /// <summary>
        /// Key passed to SelectAlternativeDialog.GetLastSelectedProperties to choose which saved
        /// selection FillRowResults loads.
        /// </summary>
        private string _storeName;

        #endregion

        #region Properties

        protected IDictionary<PropertyInfo, IList<SpeciesGroupCode>> BeforeProperties
        {
            get
            {
                return _beforeProperties;
            }
            set
            {
                _beforeProperties = value;
            }

        }
        protected IDictionary<PropertyInfo, IList<SpeciesGroupCode>> AfterProperties
        {
            get
            {
                return _afterProperties;
            }
            set
            {
                _afterProperties = value;
            }
        }
        protected IDictionary<PropertyInfo, IList<SpeciesGroupCode>> TreatmentProperties
        {
            get
            {
                return _treatmentProperties;
            }
            set
            {
                _treatmentProperties = value;
            }
        }
        /// <summary>
        /// Set from the first table's metadata in FillRowResults and null before that, which makes
        /// every GetProperty lookup return null.
        /// </summary>
        protected ColumnMetaData[] ColumnMetaData { get; set; }
        protected string StoreName
        {
            get
            {
                return this._storeName;
            }
            set
            {
                this._storeName = value;
            }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Resolves the column to a property through GetProperty, so an unmatched column gives an
        /// empty unit.
        /// </summary>
        protected string GetUnit(string columnName)
        {
            return this.GetUnit(this.GetProperty(columnName));
        }

        protected string GetUnit(PropertyInfo property)
        {
            if (property == null)
            {
                return string.Empty;
            }
            var unitAttribute = property.GetCustomAttribute<Teldevex.Heureka.DomainLayer.Forest.UnitAttribute>();
            if (unitAttribute != null)
            {
                return unitAttribute.Description;
            }

            return string.Empty;
        }


        /// <summary>
        /// Returns the DescriptionAttribute text of the matched property, or an empty string when
        /// the column matches nothing or has no attribute.
        /// </summary>
        protected string GetDescription(string columnName)
        {
            var description = this.GetProperty(columnName)?.GetCustomAttribute<DescriptionAttribute>();
            if (description != null)
            {
                return description.Description;
            }

            return string.Empty;
        }

        /// <summary>
        /// Looks in the before set first and uses the other sets only when that lookup fails; a
        /// name containing "After" searches the after set, and any other name searches the
        /// treatment set with no suffix stripped.
        /// </summary>
        protected PropertyInfo GetProperty(string columnName)
        {
            PropertyInfo beforeProperty = this.GetProperty(columnName, this._beforeProperties, "_Before");
            if (beforeProperty != null)
            {
                return beforeProperty;
            }
            if (columnName.Contains("After"))
            {
                return this._afterProperties != null ? this.GetProperty(columnName, this._afterProperties, "_After") : null;
            }
            return this.GetProperty(columnName, this._treatmentProperties, "");

        }
        /// <summary>
        /// A property matches when the column starts with its name and, after up to two trailing
        /// "_" segments are stripped, equals it exactly. One segment is stripped when nameAddition
        /// is non-empty, whose text itself is never compared, and another when the property has
        /// species group codes. Example: property "Volume" with codes and column "Volume_X_Before"
        /// gives "Volume_X", then "Volume", a match.
        /// </summary>
        protected PropertyInfo GetProperty(string columnName, IDictionary<PropertyInfo,
            IList<SpeciesGroupCode>> properties, string nameAddition)
        {
            if (this.ColumnMetaData == null)
            {
                return null;
            }
            foreach (PropertyInfo property in properties.Keys)
            {
                var propName = property.Name;
                if (columnName.StartsWith(propName))
                {
                    if (nameAddition.Length > 0)
                    {
                        var index = columnName.LastIndexOf("_");
                        if (index > -1)
                        {
                            columnName = columnName.Remove(index);
                        }
                    }

                    if (properties[property]?.Count > 0)
                    {
                        var index = columnName.LastIndexOf("_");
                        if (index > -1)
                        {
                            columnName = columnName.Remove(index);
                        }
                    }

                    if (columnName.Equals(property.Name))
                    {
                        return property;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Rebuilds the grid from scratch on every call, reloading the saved selections so changes
        /// made in SelectAlternativeDialog take effect.
        /// </summary>
        protected void FillRowResults(HeurekaDataGridView heurekaDataGridView, ResultReader resultReader)
        {
            this.BeforeProperties = SelectAlternativeDialog.GetLastSelectedProperties(
          TreatmentUnitResultType.Before, this.StoreName);
            this.AfterProperties = SelectAlternativeDialog.GetLastSelectedProperties(
                TreatmentUnitResultType.After, this.StoreName);
            this.TreatmentProperties = SelectAlternativeDialog.GetLastSelectedProperties(
                TreatmentUnitResultType.Treatment, this.StoreName);
            // Reader options: area is not read, enums and lookup values come back as text, and
            // columns get display names.
            resultReader.ReadArea = false;
            resultReader.ConvertEnumsToStrings = true;
            resultReader.GetValuesFromLookUpTable = true;
            resultReader.UseDisplayNames = true;
            // Clears properties left over from an earlier call, so they don't pile up in the
            // reader.
            resultReader.ClearProperties();
            System.Reflection.PropertyInfo forestDomainNoProperty = typeof(TreatmentUnit).GetProperty("ForestDomainNo");
            // ForestDomainNo is added when the user did not select it, so the forest domain filter
            // always has a column to work on; that column is hidden again after binding.
            if (forestDomainNoProperty != null && !this.TreatmentProperties.ContainsKey(forestDomainNoProperty))
            {
                resultReader.AddProperty(forestDomainNoProperty, null, TreatmentUnitResultType.Treatment);
            }
            resultReader.AddProperty(this.BeforeProperties, TreatmentUnitResultType.Before);
            // The after set may be null and is then skipped; the before and treatment sets are
            // passed without a check.
            if (this.AfterProperties != null)
            {
                resultReader.AddProperty(this.AfterProperties, TreatmentUnitResultType.After);
            }
            resultReader.AddProperty(this.TreatmentProperties, TreatmentUnitResultType.Treatment);
            // JoinResultsInOneTable yields a single table, which is why only Tables[0] and
            // metas[0] are used below.
            var DataReader = (SimulationReader)resultReader;
            DataReader.JoinResultsInOneTable = true;
            
            ColumnMetaData[][] metas;
            var dataSet = DataReader.GetResultDataSet(out metas);
            this.ColumnMetaData = metas[0];

            System.Data.DataTable dataTable = dataSet.Tables[0];
            dataTable.FixColumnNames();
            // DataColumnCollection.Remove(string) throws when the named column is absent, so both
            // guid columns must be in the result.
            dataTable.Columns.Remove("TreatmentUnitGuid");
            dataTable.Columns.Remove("ResultGuid");

            // Widths are saved before rebinding and restored after it, so the regenerated columns
            // keep their earlier widths.
            heurekaDataGridView.StoreColumnWidths();
                                    
            var bindingSource = new BindingSource();
            bindingSource.DataSource = dataTable;            
            heurekaDataGridView.DataSource = bindingSource;

            //if forestDomain is not ForestDomainNo, hide column.
            if (forestDomainNoProperty != null && !this.TreatmentProperties.ContainsKey(forestDomainNoProperty))
            {
                var tuForestDomainColumn = heurekaDataGridView.Columns["TreatmentUnit Forest Domain"];
                if (tuForestDomainColumn != null)
                    tuForestDomainColumn.Visible = false;
            }

            heurekaDataGridView.RecallColumnWidths();

            // Both columns are unfrozen before DisplayIndex changes and frozen again afterwards,
            // which shows column 1 first and keeps both pinned at the left.
            heurekaDataGridView.Columns[0].Frozen = false;
            heurekaDataGridView.Columns[1].Frozen = false;
            heurekaDataGridView.Columns[1].DisplayIndex = 0;
            heurekaDataGridView.Columns[0].Frozen = true;
            heurekaDataGridView.Columns[1].Frozen = true;
           
            // The first six grid columns are taken as having no metadata, so column i uses
            // ColumnMetaData[i - 6]. For example, column 6 uses entry 0, and columns past the end
            // of the metadata get default(ColumnMetaData).
            for (int i = 6; i < heurekaDataGridView.ColumnCount; i++)
            {
                ColumnMetaData metaData = i - 6 < this.ColumnMetaData.Length ? this.ColumnMetaData[i - 6] : default(ColumnMetaData);
                // A custom name replaces the header; otherwise the header from the data column
                // stays.
                if (!string.IsNullOrWhiteSpace(metaData.CustomName))
                {
                    heurekaDataGridView.Columns[i].HeaderText = metaData.CustomName;
                }
                string description = string.Empty;
                // Tooltip order: custom description, then the property's DescriptionAttribute,
                // otherwise empty.
                if (!string.IsNullOrWhiteSpace(metaData.CustomDescription))
                {
                    description = metaData.CustomDescription;
                }
                else
                {
                    var descriptionAttribute = metaData.Property?.GetCustomAttribute<DescriptionAttribute>();
                    if (descriptionAttribute != null)
                    {
                        description = descriptionAttribute.Description;
                    }
                }
                heurekaDataGridView.Columns[i].ToolTipText = description;
                // The property is kept in Tag so later code can get from a column back to its
                // property.
                heurekaDataGridView.Columns[i].Tag = metaData.Property;
            }

            
        }

        /// <summary>
        /// Apply filtering to <see cref="DataGridView.DataSource"/> of <paramref name="grid"/>.
        /// In addition, fill empty columns after last selection group by iterative applying additional filters (parameters).
        /// </summary>
        /// <param name="grid">To filter the <see cref="DataGridView.DataSource"/> on</param>
        /// <param name="tUnitDescription">Filter on description</param>
        /// <param name="period">Filter on period</param>
        /// <param name="forestDomains">Filter on forest domains. Currently has to be a string join of IN (x,y,z,...) in order for the Filter string to be valid.</param>
        protected void UpdateFilter(DataGridView grid, string tUnitDescription, string period, string forestDomains = null)
        {
            // Does nothing when the grid has no data source or it is not a BindingSource.
            if (grid.DataSource != null)
            {
                BindingSource bs = grid.DataSource as BindingSource;
                
                if (bs == null)
                    return;
                // BindingSource.Filter takes DataColumn expression syntax, which getFilter builds.
                bs.Filter = getFilter(tUnitDescription, period, forestDomains);

                var heurekaDataGridView = grid as HeurekaDataGridView;
                if (heurekaDataGridView != null)
                {
                    // Grid-side filters are cleared and set again to match the row filter: grid
                    // column 0 gets the period and column 1 the treatment unit description.
                    heurekaDataGridView.ClearFilters();
                    heurekaDataGridView.SetFilter(0, period);
                    heurekaDataGridView.SetFilter(1, tUnitDescription);
                    // The forest domain column is found by name, and its grid filter is skipped
                    // when no column name contains "Forest Domain".
                    var forestDomainColumnIndex = indexOfColumn(heurekaDataGridView, col => col.Name.Contains("Forest Domain"));
                    if (forestDomainColumnIndex >= 0)
                        heurekaDataGridView.SetFilter(forestDomainColumnIndex, forestDomains);
                }
            }
        }

        /// <summary>
        /// Via linq - select first column that satisfies <paramref name="matcher"/> within <paramref name="dataGrid"/>.
        /// </summary>
        /// <param name="dataGrid">To search first applicable column from</param>
        /// <param name="matcher">Function that returns true/false relevant for every column</param>
        /// <returns>index first column that satisfies <paramref name="matcher"/> within <paramref name="dataGrid"/></returns>
        private static int indexOfColumn(DataGridView dataGrid, Func<DataGridViewColumn, bool> matcher)
        {
            // Returns the collection index, not the display position, which FillRowResults changes
            // for the first two columns. Gives -1 when no column matches.
            var column = dataGrid.Columns.Cast<DataGridViewColumn>().FirstOrDefault(matcher);
            return column?.Index ?? -1;
        }

        /// <summary>
        /// Joins the non-empty clauses with AND. Example: "Stand 1" and "3" give "description =
        /// 'Stand 1' AND period = 3". With no clauses it returns an empty string, which removes
        /// filtering.
        /// </summary>
        private string getFilter(string tUnitDescription, string selectedPeriod, string forestDomains)
        {
            var filters = new List<string>();
            if (!string.IsNullOrWhiteSpace(tUnitDescription))
            {
                // Single quotes are doubled so a description containing an apostrophe stays a
                // valid quoted literal.
                filters.Add($"description = '{tUnitDescription.Replace("'", "''")}'");
            }
            // Period text that does not parse as an integer adds no clause.
            if (!string.IsNullOrWhiteSpace(selectedPeriod) && int.TryParse(selectedPeriod, out int period))
            {
                filters.Add($"period = {period}");
            }
            // Inserted verbatim, so forestDomains must already be a parenthesised list. The column
            // name is bracketed because it contains spaces.
            if (!string.IsNullOrWhiteSpace(forestDomains))
                filters.Add($"[TreatmentUnit Forest Domain] IN {forestDomains}");

            return filters.Count == 0 ? string.Empty : string.Join(" AND ", filters);
        }

        /// <summary>
        /// Fills the treatment unit and period combos, then the forest domain combo.
        /// </summary>
        protected void LoadSimulationData(ToolStripComboBox treatmentUnitComboBox, ToolStripComboBox periodComboBox, ToolStripComboBox forestDomainComboBox, Simulation currentSimulation = null)
        {
            this.LoadSimulationData(treatmentUnitComboBox, periodComboBox, currentSimulation);

            this.loadForestDomainCombo(forestDomainComboBox, currentSimulation);
        }
        protected void LoadSimulationData(ToolStripComboBox treatmentUnitComboBox, ToolStripComboBox periodComboBox, Simulation currentSimulation = null)
        {
            loadTreatmentUnitCombo(treatmentUnitComboBox, currentSimulation);

            loadPeriodCombo(periodComboBox, currentSimulation);
        }

        /// <summary>
        /// The first item is always the ResultViewerBase_All resource and is selected. With no
        /// simulation it is the only item and the width is left unchanged.
        /// </summary>
        private static void loadTreatmentUnitCombo(ToolStripComboBox treatmentUnitComboBox, Simulation currentSimulation)
        {
            treatmentUnitComboBox.Items.Clear();
            treatmentUnitComboBox.Items.Add(Properties.Resources.ResultViewerBase_All);

            if (currentSimulation == null)
            {
                treatmentUnitComboBox.SelectedIndex = 0;
                return;
            }

            // Units without a description are skipped.
            foreach (var tud in currentSimulation.GetTreatmentUnitData().Where(t => t.Description != null))
            {
                treatmentUnitComboBox.Items.Add(tud.Description);
            }
            treatmentUnitComboBox.SelectedIndex = 0;

            ComboBoxWidthHelper.FixWidth(treatmentUnitComboBox);
        }

        private static void loadPeriodCombo(ToolStripComboBox periodComboBox, Simulation currentSimulation)
        {
            periodComboBox.Items.Clear();
            periodComboBox.Items.Add(Properties.Resources.ResultViewerBase_All);

            if (currentSimulation == null)
            {
                periodComboBox.SelectedIndex = 0;
                return;
            }

            // Adds every period from 0 through the last as an int. Example: a last period of 5
            // adds six items after the first one.
            var lastPeriod = currentSimulation.GetLastPeriod();
            for (int i = 0; i <= lastPeriod; i++)
            {
                periodComboBox.Items.Add(i);
            }
            periodComboBox.SelectedIndex = 0;
        }

        private void loadForestDomainCombo(ToolStripComboBox forestDomainComboBox, Simulation currentSimulation)
        {
            forestDomainComboBox.Items.Clear();
            // Two fixed entries come first, so forest domain names start at index 2.
            forestDomainComboBox.Items.Add(Properties.Resources.ResultViewerBase_All);
            forestDomainComboBox.Items.Add(Properties.Resources.ComboBox_selectMultiple);

            if (currentSimulation == null)
            {
                forestDomainComboBox.SelectedIndex = 0;
                return;
            }
            // Only each domain's Value, its display text, goes into the list.
            BaseLayer.Utilities.Extensions.EnumerableAggregationExtension.ForEach(currentSimulation.ForestDomains, kvp => forestDomainComboBox.Items.Add(kvp.Value));
            forestDomainComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Needs FillRowResults to have set ColumnMetaData, and every entry must have a non-null
        /// Property.
        /// </summary>
        protected void AssignColumnHeaderToolTipText(HeurekaDataGridView heurekaDataGridView)
        {
            for (int i = 0; i < this.ColumnMetaData.Length; i++)
            {
                var metaData = this.ColumnMetaData[i];
                // Metadata is aligned to the last columns. Example: with 20 columns and 14
                // entries, entry 0 goes to column 6, the same offset FillRowResults uses.
                var index = heurekaDataGridView.ColumnCount - this.ColumnMetaData.Length + i;
                var column = heurekaDataGridView.Columns[index];
                var description = metaData.Property.GetCustomAttribute<DescriptionAttribute>()?.Description ?? string.Empty;
                string toolTip = description;
                string unit = metaData.Property.GetCustomAttribute<Teldevex.Heureka.DomainLayer.Forest.UnitAttribute>()?.Description ?? string.Empty;
                // With both description and unit, the unit goes on a second line; with only a unit
                // the tooltip is just "Unit: …"; with only a description it is that text.
                if (description.Length > 0 && unit.Length > 0)
                {
                    toolTip += string.Format("\r\nUnit: {0}", unit);
                }
                else if (unit.Length > 0)
                {
                    toolTip = string.Format("Unit: {0}", unit);
                }
                column.ToolTipText = toolTip;
            }
        }
        #endregion

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ResultViewerBase
            // 
            this.Name = "ResultViewerBase";
            this.ResumeLayout(false);

        }
    }
}
