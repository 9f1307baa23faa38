/*
 * Shows one treatment unit's alternative from a simulation or optimization as a read-only grid.
 * The two LoadAlternative overloads store the simulation, optional optimization, unit guid and
 * alternative number in fields. The parameterless LoadAlternative reads those fields, sets up a
 * result reader with the user's last selected variables, and binds the result. Initial-state
 * results are bound as read. All other results go through transposeDataSet, which turns period
 * rows into one row per variable with a column per period; aliases, tooltips and row tags are then
 * applied. Row tags hold each variable's PropertyInfo, which the context-menu help lookup reads
 * back for the row last under the pointer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.Database;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using static Teldevex.Heureka.DomainLayer.Forest.ResultCollection;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public partial class AlternativeViewerControl : ResultViewerBase
    {
        /// <summary>
        /// Set by the LoadAlternative overloads and reread by the parameterless LoadAlternative,
        /// the settings handler and the property dialog. For an optimization it holds
        /// optimization.Simulation, so the null check and the Simulation-type filter still apply.
        /// </summary>
        private ISimulation _currentSimulation;
        /// <summary>
        /// Non-null only when the alternative came from an optimization; it decides which reader is
        /// built and whether the property dialog opens in simulation mode.
        /// </summary>
        private IOptimization _currentOptimization;
        /// <summary>
        /// Filter for a SimulationReader; the guid is also the key for user-defined aliases, where
        /// null or Guid.Empty means no aliases.
        /// </summary>
        private Guid? _currentTreatmentUnitGuid;
        private int? _currentAlternativeNo;

        private bool _setDisplayNameToolTip;
        /// <summary>
        /// Row index from the latest CellMouseEnter, -1 when the pointer entered a header cell;
        /// CurrentRowHelp uses it to pick the row for help.
        /// </summary>
        private int _lastCellRow;



        public AlternativeViewerControl()
        {
            InitializeComponent();
            // Key under which LoadAlternative reads the last selected properties, and which is
            // also given to the property dialog as its StoreIdentifier.
            StoreName = "TPGResults";
            // Rounding is read when the reader is set up, so a change to that setting needs a
            // reload, done in InterfaceSettings_OnPropertyChanged.
            AppSettingsManager.Settings<InterfaceSettings>().PropertyChanged += InterfaceSettings_OnPropertyChanged;
            // Tracks the row under the pointer rather than the selected row, so help follows where
            // the pointer is.
            heurekaDataGridView1.CellMouseEnter += (o, e) =>
                                                   {
                                                       _lastCellRow = e.RowIndex;
                                                   };
            // Puts the help item into the grid's own context menu, whose Opening event then
            // decides whether the item is enabled.
            heurekaDataGridView1.ContextMenuStrip.Items.Add(showHelpToolStripMenuItem);
            heurekaDataGridView1.ContextMenuStrip.Opening += contextMenuStrip1_Opening;
        }

        /// <summary>
        /// Unbinds the grid and disables variable selection but keeps the stored simulation and
        /// alternative, so a rounding-setting change or a call to LoadAlternative() binds that
        /// alternative again.
        /// </summary>
        public void UnloadAlternative()
        {
            heurekaDataGridView1.DataSource = null;
            _selectPropertiesToolStripButton.Enabled = false;
        }

        public void LoadAlternative(ISimulation simulation, Guid? treatmentUnitGuid, int? alternativeNo)
        {
            _currentAlternativeNo = alternativeNo;
            _currentTreatmentUnitGuid = treatmentUnitGuid;
            _currentSimulation = simulation;
            // Clearing the optimization makes the reload build a plain simulation reader instead
            // of an OptimizationReader.
            _currentOptimization = null;
            LoadAlternative();
        }

        public void LoadAlternative(IOptimization optimization, Guid? treatmentUnitGuid, int? alternativeNo)
        {
            _currentAlternativeNo = alternativeNo;
            _currentTreatmentUnitGuid = treatmentUnitGuid;
            // The optimization's simulation is stored too, because LoadAlternative returns early
            // without a simulation and uses its type to choose the filter and the display path.
            _currentSimulation = optimization.Simulation;
            _currentOptimization = optimization;
            LoadAlternative();
        }

        public void LoadAlternative()
        {
            // Nothing has been loaded yet, so the grid and the select button are left as they are.
            if (_currentSimulation == null)
            {
                return;
            }

            _selectPropertiesToolStripButton.Enabled = true;

            // Any failure while reading or shaping the data is shown in an ErrorDialog instead of
            // being thrown, so callers, including the settings handler, never see it.
            try
            {
                // The user's last choice for each result type comes from the store named by
                // StoreName; AfterProperties may be null and is then not added to the reader.
                BeforeProperties = SelectAlternativeDialog.GetLastSelectedProperties(TreatmentUnitResultType.Before, StoreName);
                AfterProperties = SelectAlternativeDialog.GetLastSelectedProperties(TreatmentUnitResultType.After, StoreName);
                TreatmentProperties = SelectAlternativeDialog.GetLastSelectedProperties(TreatmentUnitResultType.Treatment, StoreName);

                ResultReader readerBase;
                if (_currentOptimization != null)
                {
                    var simReader = (OptimizationReader)_currentOptimization.GetResultReader();
                    simReader.IncludeProportionInQuery = false;
                    readerBase = simReader;
                }
                else
                {
                    readerBase = _currentSimulation.GetResultReader();
                }

                // Only a Simulation gets the unit, alternative and period filter; other
                // ISimulation types leave the reader unfiltered.
                if (_currentSimulation is Simulation)
                {
                    ((SimulationReader)readerBase).TreatmentUnitGuid = _currentTreatmentUnitGuid;
                    ((SimulationReader)readerBase).AlternativeNo = _currentAlternativeNo;
                    ((SimulationReader)readerBase).Period = null;  // period = 0 can be a stand or start
                }
                // Enums as strings, lookup values and display names make the values readable, and
                // rounding follows the interface setting at the time of this load.
                readerBase.ReadArea = false;
                readerBase.ConvertEnumsToStrings = true;
                readerBase.GetValuesFromLookUpTable = true;
                readerBase.UseDisplayNames = true;
                readerBase.RoundNumericValues = AppSettingsManager.Settings<InterfaceSettings>().RoundSimulationDecimals;

                readerBase.AddProperty(BeforeProperties, TreatmentUnitResultType.Before);
                if (AfterProperties != null)
                {
                    readerBase.AddProperty(AfterProperties, TreatmentUnitResultType.After);
                }
                readerBase.AddProperty(TreatmentProperties, TreatmentUnitResultType.Treatment);


                // Exact type check, so only InitialState itself, not a subclass, is bound
                // untransposed with the guid column hidden and the first column frozen.
                if (_currentSimulation != null && _currentSimulation.GetType() == typeof(InitialState))
                {
                    var dataSet = readerBase.GetResultDataSet();
                    dataSet.Tables[0].Columns["TreatmentUnitGuid"].ColumnMapping = MappingType.Hidden;
                    heurekaDataGridView1.DataSource = dataSet;
                    heurekaDataGridView1.DataMember = dataSet.Tables[0].TableName;
                    heurekaDataGridView1.Columns[0].Frozen = true;
                }
                else
                {
                    _setDisplayNameToolTip = true;
                    DataSet ds;
                    ColumnMetaData[][] columnMetaData;
                    // Either way the metadata comes back as one array per result table;
                    // transposeDataSet reads entry 0 for the treatment-unit table and entry 1 for
                    // the treatment-result table.
                    if (readerBase is SimulationReader)
                    {
                        ds = ((SimulationReader)readerBase).GetResultDataSet(out columnMetaData);
                    }
                    else
                    {
                        ds = readerBase.GetResultDataSet(out columnMetaData);
                    }

                    // Flattened so grid row i can use entry i below; this lines up as long as
                    // transposeDataSet emits one row per metadata entry, in the same order.
                    ColumnMetaData = columnMetaData.SelectMany(c => c).ToArray();
                    var dt = transposeDataSet(ds, columnMetaData);

                    // Null when there is no unit, project or analysis area, and then the names are
                    // left as read.
                    string[] userDefinedColumnAlias = getColumnAliasFromTreatmentUnit();

                    if (userDefinedColumnAlias != null)
                    {
                        updateColumnNamesWithAlias(userDefinedColumnAlias, dt);
                    }
                    heurekaDataGridView1.StoreColumnWidths();
                    heurekaDataGridView1.DataSource = dt;
                    heurekaDataGridView1.RecallColumnWidths();

                    // Rows past the end of the metadata get an empty ColumnMetaData, so they have
                    // no tooltip and a null tag.
                    for (int i = 0; i < heurekaDataGridView1.Rows.Count; i++)
                    {
                        var rowMetaData = i < ColumnMetaData.Length ? ColumnMetaData[i] : new ColumnMetaData();
                        string toolip = string.Empty;
                        // A custom description wins; otherwise the property's DescriptionAttribute
                        // is used, and with neither the tooltip stays empty.
                        if (!string.IsNullOrWhiteSpace(rowMetaData.CustomDescription))
                        {
                            toolip = rowMetaData.CustomDescription;
                        }
                        else
                        {
                            var descriptionAttribute = rowMetaData.Property?.GetAttribute<DescriptionAttribute>();
                            if (descriptionAttribute != null)
                            {
                                toolip = descriptionAttribute.Description;
                            }
                        }
                        // Cell 1 is the Variable column; the tag holds the PropertyInfo that
                        // CurrentRowHelp reads to find a help page.
                        heurekaDataGridView1.Rows[i].Cells[1].ToolTipText = toolip;
                        heurekaDataGridView1.Rows[i].Tag = rowMetaData.Property;
                    }

                    // Category and Variable stay in view while the period columns scroll.
                    heurekaDataGridView1.Columns[0].Frozen = true;
                    heurekaDataGridView1.Columns[1].Frozen = true;
                }
            }
            catch (Exception ex)
            {
                (new ErrorDialog(ex, true)).ShowDialog();
            }
        }

        /// <summary>
        /// Returns null when no unit is set, the guid is empty, no project is active or the project
        /// has no AnalysisArea; otherwise the aliases stored for this unit in the area's forest
        /// database.
        /// </summary>
        private string[] getColumnAliasFromTreatmentUnit()
        {
            if ((_currentTreatmentUnitGuid == null || _currentTreatmentUnitGuid == Guid.Empty))
            {
                return null;
            }

            var project = ServiceLocator.GetServiceManager().GetService<IProjectService>().ActiveProject;
            if (project == null)
            {
                return null;
            }

            var area = project.GetItem<AnalysisArea>();
            if (area == null)
            {
                return null;
            }

            return StandRegisterColumnAlias.GetAliasesFromDb(area.ForestDb, (Guid)_currentTreatmentUnitGuid);
        }

        /// <summary>
        /// Rewrites first-column text of the form StandObjectData UserDefined plus a number, which
        /// is a 1-based index into columnAlias. For example, StandObjectData UserDefined3 becomes
        /// StandObjectData followed by columnAlias[2]. A suffix that does not parse, an index above
        /// the array length or a null alias leaves the row unchanged.
        /// </summary>
        private void updateColumnNamesWithAlias(string[] columnAlias, DataTable transposedDataTable)
        {
            foreach (DataRow dr in transposedDataTable.Rows)
            {
                string val = dr[0].ToString().Trim();
                if (val.StartsWith("StandObjectData UserDefined"))
                {
                    // 27 is the length of the prefix, so only the trailing number is parsed; the
                    // text was trimmed, so trailing blanks do not stop the parse.
                    if (int.TryParse(val.Substring(27), out int index))
                    {
                        if (index <= columnAlias.Length)
                        {
                            var newValue = columnAlias[index - 1];
                            if (newValue != null)
                            {
                                dr[0] = "StandObjectData " + newValue;
                            }
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Clears alternative content
        /// </summary>
        public void ClearAlternative()
        {
            // Unlike UnloadAlternative, this leaves the select button enabled.
            heurekaDataGridView1.DataSource = null;
        }


        /// <summary>
        /// Builds Category, Variable and Unit columns plus one or more columns per period, and one
        /// row per result variable from the treatment-unit table and then the treatment-result
        /// table. The first table's row count is taken as the number of periods, counted from 0.
        /// </summary>
        private DataTable transposeDataSet(DataSet ds, ColumnMetaData[][] columnMetaData)
        {

            int periodCount = ds.Tables[0].Rows.Count;
            // Ends equal to the total column count, three fixed plus all period columns, and
            // bounds the value loop for treatment-unit rows.
            int diffColumn = 0;

            DataTable dt = new DataTable();
            Dictionary<int, int> periodRowCount = new Dictionary<int, int>();
            DataTable tables = ds.Tables["Treatment result"];
            if (tables != null)
            {
                foreach (DataRow row in tables.Rows)
                {
                    // Rows with a null RowNo, or a RowNo of 0 or less, add no extra column.
                    if (row["RowNo"].Equals(DBNull.Value) == false)
                    {
                        if ((int)row["RowNo"] <= 0)
                        {
                            continue;
                        }

                        int period = (int)row["Period"];
                        if (periodRowCount.ContainsKey(period))
                        {
                            periodRowCount[period] = periodRowCount[period] + 1;
                        }
                        else
                        {
                            // The first counted row of a period starts at 2 and each further one
                            // adds 1; for example, two rows in period 2 give Period 2-1, Period
                            // 2-2 and Period 2-3.
                            periodRowCount.Add(period, 2);
                        }
                    }
                }
            }
            

            dt.Columns.Add("Category");
            dt.Columns.Add("Variable");
            dt.Columns.Add("Unit");
            diffColumn = diffColumn + 3;

            for (int i = 0; i < periodCount; i++)
            {
                // Periods without counted rows keep a single Period i column; a period counted at
                // or beyond periodCount gets no columns.
                if (!periodRowCount.ContainsKey(i))
                {
                    dt.Columns.Add("Period " + i);
                    diffColumn++;
                }
                else
                {
                    // treatment result has more rows for corresponging period
                    periodRowCount.TryGetValue(i, out int count);
                    for (int j = 1; j <= count; j++)
                    {
                        dt.Columns.Add("Period " + i + "-" + j, typeof(string));
                        diffColumn++;
                    }
                }

            }

            var dataTable = ds.Tables["Treatment Units"];
            if (dataTable != null)
            {
                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                    if (dataTable.Columns[i].ColumnName.Equals("PERIOD", StringComparison.OrdinalIgnoreCase) ||
                        dataTable.Columns[i].ColumnName.Equals("RESULTGUID", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    DataRow row = dt.NewRow();
                    var cmd = columnMetaData[0];
                    // Metadata is matched to the table's trailing columns: with 5 columns and 3
                    // entries, column 2 maps to entry 0 and column 4 to entry 2. The leading
                    // columns are therefore expected to be the skipped PERIOD and RESULTGUID ones.
                    var cmd2 = cmd[i - dataTable.Columns.Count + cmd.Length];
                    row["Category"] = getTableName(cmd2.Property.DeclaringType);

                    // A custom name wins over the name derived from the column.
                    row["Variable"] = cmd2.CustomName ?? getVariable(dataTable.Columns[i]);
                    row["Unit"] = GetUnit(cmd2.Property);

                    // j is the output column and p-2 the source row, taken as the period. Each
                    // value goes into the first column of its period; a period with count columns
                    // moves j on by count, leaving the rest empty. Example with period 1 having 3
                    // columns: period 0 goes to column 3, period 1 to column 4, period 2 to column
                    // 7.
                    for (int j = 3, p = 2; p <= dataTable.Rows.Count + 1 && j < diffColumn; p++)
                    {

                        //Value of the treatment unit alternative for the selected variable at this period
                        var val = dataTable.Rows[p - 2][i];
                        {
                            row[j] = val;
                        }

                        if (periodRowCount.ContainsKey(p - 2))
                        {
                            periodRowCount.TryGetValue(p - 2, out int count);
                            j = j + count;
                            continue;
                        }

                        j++;
                    }
                    dt.Rows.Add(row);
                }
            }


            if (tables != null)
            {
                for (int i = 0; i < tables.Columns.Count; i++)
                {
                    if (tables.Columns[i].ColumnName.Equals("PERIOD", StringComparison.OrdinalIgnoreCase) ||
                        tables.Columns[i].ColumnName.Equals("RowNo", StringComparison.OrdinalIgnoreCase) ||
                        tables.Columns[i].ColumnName.Equals("RESULTGUID", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    DataRow row = dt.NewRow();
                    var cmd = columnMetaData[1];
                    // Treatment-result metadata is entry 1, matched to the trailing columns the
                    // same way as above.
                    var cmd2 = cmd[i - tables.Columns.Count + cmd.Length];
                    row["Category"] = getTableName(cmd2.Property.DeclaringType);
                    row["Variable"] = cmd2.CustomName ?? getVariable(tables.Columns[i]);
                    row["Unit"] = GetUnit(cmd2.Property);



                    // Source row j is written to column j+3; when j is also a key in
                    // periodRowCount, the same value is written to count columns starting at j+3.
                    for (int j = 0; j < tables.Rows.Count; j++)
                    {

                        //Value of the treatment unit alternative for the selected variable at this period
                        var val = tables.Rows[j][i];
                        {
                            row[j + 3] = val;
                        }

                        if (periodRowCount.ContainsKey(j))
                        {
                            var count = periodRowCount[j];
                            for (int k = 0; k < count; k++)
                            {
                                row[j + 3 + k] = tables.Rows[j][i];
                            }
                        }
                    }
                    dt.Rows.Add(row);
                }
            }

            return dt;
        }

        /// <summary>
        /// Prefers the type's DescriptionAttribute, then the Description of its
        /// TreatmentUnitResultAttribute, then the bare type name; a null type gives an empty
        /// category.
        /// </summary>
        private string getTableName(Type declaringType)
        {
            //Get the table name from TreatmentUnitResultAttribute
            if (declaringType == null)
            {
                return string.Empty;
            }

            var descriptionAttribute = declaringType.GetCustomAttribute<DescriptionAttribute>();
            if (descriptionAttribute != null)
            {
                return descriptionAttribute.Description;
            }
            else
            {
                var trua = (TreatmentUnitResultAttribute)declaringType.GetCustomAttribute(typeof(TreatmentUnitResultAttribute));
                if (trua?.Description != null)
                {
                    return trua.Description;
                }

                return declaringType.Name;
            }
        }

        /// <summary>
        /// Drops a _Before suffix and then the first space-separated word, so Table Volume_Before
        /// gives Volume; a name without a space is returned whole.
        /// </summary>
        private string getVariable(DataColumn dc)
        {
            string columnName = trimColumnName(dc.ToString());
            string[] columnNameParts = columnName.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (columnNameParts.Length != 2)
            {
                return columnName;
            }
            return columnNameParts[1];
        }

        /// <summary>
        /// The suffix test uses the trimmed name, but removal cuts the untrimmed name from the last
        /// _Before onward, so Volume_Before with a trailing blank still gives Volume.
        /// </summary>
        private string trimColumnName(string columnName)
        {
            if (columnName.Trim().EndsWith("_Before"))
            {
                int ndx = columnName.LastIndexOf("_Before");
                if (ndx >= 0)
                {
                    return columnName.Remove(ndx);
                }
            }

            return columnName;
        }

        private void InterfaceSettings_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only the rounding setting changes what is shown, and a reload happens only once
            // something has been loaded.
            if (propertyChangedEventArgs.PropertyName == nameof(InterfaceSettings.RoundSimulationDecimals) && _currentSimulation != null)
            {
                LoadAlternative();
            }
        }

        private void _selectPropertiesToolStripButton_Click(object sender, EventArgs e)
        {
            // For an optimization _currentSimulation is its Simulation, so the version comes from
            // that simulation's result database; the second constructor flag is whether a version
            // was found.
            var resultDbVersion = DatabaseMaintenance.GetDatabaseVersion(((Simulation)_currentSimulation).SimulationManager.ResultDb.DbInfo.CreateResultContext());
            var isSimulation = _currentOptimization == null;
            var dlg = new SelectAlternativeDialog(true, resultDbVersion != null, isSimulation)
            {
                ResultControl = { UserDefinedColumnAlias = getColumnAliasFromTreatmentUnit() }
            };
            // Single results and user mortality classes are added to the allowed types before the
            // variable list is populated; the aliases above let the dialog show user-defined
            // names.
            dlg.ResultControl.Types |= AllowedTypes.SingleResults | AllowedTypes.IncludeUserMortalityClasses;
            dlg.ResultControl.ResultVariables.Populate();
            dlg.SelectedSimulation = (Simulation)_currentSimulation;
            dlg.StoreIdentifier = StoreName;
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // LoadAlternative reads the selection back with GetLastSelectedProperties under
            // StoreName, the same key given to the dialog.
            LoadAlternative();
        }

        private void copyToolStripButton_Click(object sender, EventArgs e)
        {
            heurekaDataGridView1.CopyAll();
        }
        /// <summary>
        /// Exposes toolStrip1 to the hosting form.
        /// </summary>
        public ToolStrip Toolstrip
        {
            get { return toolStrip1; }
        }

        private void _helpButton_Click(object sender, EventArgs e)
        {
            HeurekaHelp.ShowHeurekaWikiPage(null, "Category:Result_Variables", null);
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            // Help is offered only when the row last under the pointer has a help page.
            showHelpToolStripMenuItem.Enabled = CurrentRowHelp != null;
        }

        private void showHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CurrentRowHelp?.ShowHelpPage();
        }

        /// <summary>
        /// Returns the HelpPageAttribute of a PropertyInfo tag, else the non-inherited attribute on
        /// its declaring type; a Type tag is checked directly. A header row, an out-of-range index
        /// or an untagged row, as in the initial-state view, gives null.
        /// </summary>
        private HelpPageAttribute CurrentRowHelp
        {
            get
            {
                DataGridViewRow row = null;
                if (_lastCellRow >= 0 && _lastCellRow < heurekaDataGridView1.RowCount)
                {
                    row = heurekaDataGridView1.Rows[_lastCellRow];
                }

                var tag = row?.Tag;
                var type = tag as Type;
                if (tag is PropertyInfo pi)
                {
                    var attr = pi.GetAttribute<HelpPageAttribute>();
                    if (attr != null)
                    {
                        return attr;
                    }

                    type = pi.DeclaringType;
                }

                if (type != null)
                {
                    return (HelpPageAttribute)type.GetCustomAttributes(typeof(HelpPageAttribute), false).FirstOrDefault();
                }

                return null;
            }
        }
    }
}
