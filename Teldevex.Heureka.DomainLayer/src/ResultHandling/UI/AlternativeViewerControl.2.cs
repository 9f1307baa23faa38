/*
 * Shows the results of one treatment alternative in a read-only grid. The LoadAlternative
 * overloads that take a simulation or an optimization cache the source, the treatment unit and the
 * alternative number. The parameterless LoadAlternative rebuilds the view from that cache, so the
 * same call also reloads after the property dialog closes or the rounding setting changes. A
 * result reader is set up with the last selected Before, After and Treatment properties. An
 * InitialState result is shown as the reader returns it; any other source is transposed into one
 * row per variable with one column per period. Each transposed row carries its property as Tag and
 * tooltip, and the context menu's help item reads it from the row under the mouse.
 */
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    /// <summary>
    /// Use this control t display a heureka alternative. This control can return the selected properties.
    /// </summary>
    public class AlternativeViewerControl : ResultViewerBase
    {
        // we need to cache the simulation state when there is no standhandling
        private ISimulation _currentSimulation;
        /// <summary>
        /// When set, results are read through the optimization's reader instead of the
        /// simulation's; the simulation overload of LoadAlternative resets it to null.
        /// </summary>
        private IOptimization _currentOptimization;
        /// <summary>
        /// Passed on to the simulation reader and used to look up user-defined column aliases; null
        /// or Guid.Empty means there are no aliases.
        /// </summary>
        private Guid? _currentTreatmentUnitGuid;
        private int? _currentAlternativeNo;
        private bool _setDisplayNameToolTip;
        /// <summary>
        /// Row index of the last cell the mouse entered, which is -1 for the header row;
        /// CurrentRowHelp reads it to decide which row the context menu refers to.
        /// </summary>
        private int _lastCellRow;

        /// <summary>
        /// Child controls created in InitializeComponent; components owns the tooltip and the
        /// context menu strip and is disposed in Dispose.
        /// </summary>
        private IContainer components;
        private ToolTip toolTip1;
        private HeurekaDataGridView heurekaDataGridView1;
        private ToolStrip toolStrip1;
        private ToolStripButton _selectPropertiesToolStripButton;
        private ToolStripButton copyToolStripButton;
        private ToolStripButton _helpButton;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem showHelpToolStripMenuItem;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AlternativeViewerControl()
        {
            // Must run first, because the lines below use the grid and the menu item that it
            // creates.
            InitializeComponent();
            // Key under which the selected result properties are looked up in LoadAlternative and
            // handed to the selection dialog as its StoreIdentifier.
            StoreName = "TPGResults";
            // Subscribes to an application-wide settings object, so Dispose must remove the
            // handler again.
            AppSettingsManager.Settings<InterfaceSettings>().PropertyChanged += InterfaceSettings_OnPropertyChanged;

            // Tracks the hovered row so that CurrentRowHelp can find the row the context menu was
            // opened on.
            heurekaDataGridView1.CellMouseEnter += (o, e) => {_lastCellRow = e.RowIndex;};
            // Puts the help item into the grid's own context menu, and the Opening handler below
            // enables it only when that row has a help page.
            heurekaDataGridView1.ContextMenuStrip.Items.Add(showHelpToolStripMenuItem);
            heurekaDataGridView1.ContextMenuStrip.Opening += contextMenuStrip1_Opening;
        }

        /// <summary>
        /// Unload an alternative. This is done when a user wants to view a whole simulation instead.
        /// </summary>
        public void UnloadAlternative()
        {
            // Unlike ClearAlternative, this also disables property selection, because there is no
            // alternative left to choose properties for.
            heurekaDataGridView1.DataSource = null;
            _selectPropertiesToolStripButton.Enabled = false;
        }

        /// <summary>
        /// Load an alternative from a simulation.
        /// </summary>
        /// <param name="simulation">Simulation to connect to to get the alternative results.</param>
        /// <param name="treatmentUnitGuid">The treatmentunit guid, this can be null if there are no standhandling.</param>
        /// <param name="alternativeNo">The alternativeNo, this can be null if there are no standhandling.</param>
        public void LoadAlternative(ISimulation simulation, Guid? treatmentUnitGuid, int? alternativeNo)
        {
            _currentAlternativeNo = alternativeNo;
            _currentTreatmentUnitGuid = treatmentUnitGuid;
            _currentSimulation = simulation;
            // Cleared so that the parameterless LoadAlternative takes the simulation path and not
            // a previously cached optimization.
            _currentOptimization = null;
            LoadAlternative();
        }

        /// <summary>
        /// Load an alternative from an optimization.
        /// </summary>
        /// <param name="optimization">Optimization to connect to to get the alternative results.</param>
        /// <param name="treatmentUnitGuid">The treatmentunit guid, this can be null if there are no standhandling.</param>
        /// <param name="alternativeNo">The alternativeNo, this can be null if there are no standhandling.</param>
        public void LoadAlternative(IOptimization optimization, Guid? treatmentUnitGuid, int? alternativeNo)
        {
            _currentAlternativeNo = alternativeNo;
            _currentTreatmentUnitGuid = treatmentUnitGuid;
            // The optimization's simulation is cached as well, because the parameterless load
            // returns early without one and checks its type.
            _currentSimulation = optimization.Simulation;
            _currentOptimization = optimization;
            LoadAlternative();
        }


        /// <summary>
        /// Load an alternative. Connect to the alternative with the last cached parameters. Use the LoadAlternative(ISimulation simulation, Guid? treatmentUnitGuid, int? alternativeNo) to intialize
        /// the state of this control for the first time. Then use this method to update the view.
        /// </summary>
        public void LoadAlternative()
        {
            // check for preconditions
            if (_currentSimulation == null) { return; }

            // Enabled before the try block, so the button stays usable even when reading the
            // results fails below.
            _selectPropertiesToolStripButton.Enabled = true;

            // Any exception in this block, including a failed cast, a missing table or a missing
            // column, is shown in an error dialog instead of propagating to the caller.
            try
            {
                // get the last selected properties
                BeforeProperties = SelectAlternativeDialog.GetLastSelectedProperties(TreatmentUnitResultType.Before, StoreName);
                AfterProperties = SelectAlternativeDialog.GetLastSelectedProperties(TreatmentUnitResultType.After, StoreName);
                TreatmentProperties = SelectAlternativeDialog.GetLastSelectedProperties(TreatmentUnitResultType.Treatment, StoreName);

                // Either an OptimizationReader or the simulation's own reader; every option below
                // is set on whichever reader was picked.
                ResultReader resultReader;

                // fetch results from either optimization or simulation
                if (_currentOptimization != null)
                {
                    var optReader = (OptimizationReader)_currentOptimization.GetResultReader();
                    // Turned off for this view before the reader is used like any other
                    // ResultReader.
                    optReader.IncludeProportionInQuery = false;
                    resultReader = optReader;
                }
                else
                {
                    resultReader = _currentSimulation.GetResultReader();
                }

                // stand handling is off
                if (_currentSimulation is Simulation)
                {
                    // The cast only succeeds if the reader is a SimulationReader; otherwise it
                    // throws into the catch block.
                    var simulationReader = (SimulationReader)resultReader;
                    simulationReader.TreatmentUnitGuid = _currentTreatmentUnitGuid;
                    simulationReader.AlternativeNo = _currentAlternativeNo;
                    // Clearing Period leaves the reader unrestricted by period, so the dataset
                    // holds one row per period for the transposition.
                    simulationReader.Period = null;
                }
                // These options are set on every load, so a reload after a settings change picks
                // up the current rounding setting.
                resultReader.ReadArea = false;
                //             - do not read area by default
                resultReader.ConvertEnumsToStrings = true;
                //             - convert enums to string by default
                resultReader.GetValuesFromLookUpTable = true;
                //             - read values from lookup table by default
                resultReader.UseDisplayNames = true;
                //             - this is for levels
                resultReader.RoundNumericValues = AppSettingsManager.Settings<InterfaceSettings>().RoundSimulationDecimals;
                //final settings

                resultReader.AddProperty(BeforeProperties, TreatmentUnitResultType.Before);
                // Only the After set is null-checked; Before and Treatment are passed on as
                // returned.
                if (AfterProperties != null)
                {
                    resultReader.AddProperty(AfterProperties, TreatmentUnitResultType.After);
                }
                resultReader.AddProperty(TreatmentProperties, TreatmentUnitResultType.Treatment);

                // if this is saw the initial state, then show no tooltips and no transposition
                if (_currentSimulation != null && _currentSimulation.GetType() == typeof(InitialState))
                {
                    // Initial state results skip the transposition and the tooltips; the raw first
                    // table is bound directly, with its TreatmentUnitGuid column marked hidden.
                    DataSet ds = resultReader.GetResultDataSet();
                    ds.Tables[0].Columns["TreatmentUnitGuid"].ColumnMapping = MappingType.Hidden;
                    heurekaDataGridView1.DataSource = ds;
                    heurekaDataGridView1.DataMember = ds.Tables[0].TableName;
                    heurekaDataGridView1.Columns[0].Frozen = true;
                }
                else
                {
                    _setDisplayNameToolTip = true;

                    // One metadata array per result table, in table order; transposeDataSet uses
                    // index 0 for Treatment Units and index 1 for Treatment result.
                    ColumnMetaData[][] metaData;
                    DataSet ds;
                    //Handle Simulations (treatmentResult and treatmentUnits table)
                    if (resultReader is SimulationReader simulationReader)
                    {
                        ds = simulationReader.GetResultDataSet(out metaData);
                    }
                    else
                    {
                        ds = resultReader.GetResultDataSet(out metaData);
                    }
                    
                    // Flattened so that the tooltip loop can pair grid row i with metadata entry
                    // i.
                    ColumnMetaData = metaData.SelectMany(c => c).ToArray();
                    var dataTable = transposeDataSet(ds, metaData);
                    var columnAlias = getColumnAliasFromTreatmentUnit();
                    // Aliases replace the generic user-defined names only when a treatment unit is
                    // set and the active project has an analysis area.
                    if(columnAlias != null)
                        updateColumnNamesWithAlias(columnAlias, dataTable);
                    // Widths are stored before the new data source replaces the columns, and
                    // recalled after it.
                    heurekaDataGridView1.StoreColumnWidths();
                    heurekaDataGridView1.DataSource = dataTable;
                    heurekaDataGridView1.RecallColumnWidths();


                    // Rows past the end of the metadata get an empty ColumnMetaData, so the lookup
                    // never indexes out of range and such rows get an empty tooltip and a null
                    // Tag.
                    for (int i = 0; i < heurekaDataGridView1.Rows.Count; i++)
                    {
                        // Set tooltip
                        ColumnMetaData dspColumnMetaData = i < ColumnMetaData.Length ? ColumnMetaData[i] : new ColumnMetaData();
                        string toolTipText = string.Empty;
                        // A custom description wins; otherwise the DescriptionAttribute on the
                        // result property is used, and without either the tooltip stays empty.
                        if (!string.IsNullOrWhiteSpace( dspColumnMetaData.CustomDescription))
                        {
                            toolTipText = dspColumnMetaData.CustomDescription;
                        }
                        else
                        {
                            var tttd = dspColumnMetaData.Property?.GetAttribute<DescriptionAttribute>();
                            if (tttd != null)
                                toolTipText = tttd.Description;
                        }
                        // Cells[1] is the Variable column of the transposed table.
                        heurekaDataGridView1.Rows[i].Cells[1].ToolTipText = toolTipText;
                        // Set value used for introspecting documentation attributes
                        heurekaDataGridView1.Rows[i].Tag = dspColumnMetaData.Property;
                    }
                    // Category and Variable stay visible while the period columns scroll
                    // horizontally.
                    heurekaDataGridView1.Columns[0].Frozen = true;
                    heurekaDataGridView1.Columns[1].Frozen = true;
                }
            }
            catch (Exception e)
            {
                (new ErrorDialog(e, true)).ShowDialog();
            }
        }

        /// <summary>
        /// Returns the user-defined aliases for the cached treatment unit, or null when there is no
        /// unit, no active project or no analysis area; entry n-1 names user-defined column n.
        /// </summary>
        private string[] getColumnAliasFromTreatmentUnit()
        {
            if (_currentTreatmentUnitGuid == null || _currentTreatmentUnitGuid == Guid.Empty)
                return null;
            var project = ServiceManager.Instance.GetService<BaseLayer.Projects.IProjectService>().ActiveProject;
            if (project == null)
                return null;
            var analysisArea = project.GetItem<AnalysisArea>();
            if (analysisArea == null)
                return null;
            return StandRegisterColumnAlias.GetAliasesFromDb(analysisArea.ForestDb, _currentTreatmentUnitGuid.Value);
        }

        private void updateColumnNamesWithAlias(string[] columnAlias, DataTable transposedDataTable)
        {
            //Loop thourgh the first columns in data table and look for userdefined
            foreach (DataRow dr in transposedDataTable.Rows)
            {
                var variable = dr[0].ToString().Trim();
                int userDefinedNo;
                // The prefix is 27 characters, so Substring(27) is the number: "StandObjectData
                // UserDefined3" gives 3 and, with at least three aliases, becomes "StandObjectData
                // " plus alias[2].
                if(variable.StartsWith("StandObjectData UserDefined") && (int.TryParse(variable.Substring(27), out userDefinedNo)))
                    if (userDefinedNo <= columnAlias.Length)
                    {
                        var alias = columnAlias[userDefinedNo - 1];
                        if(alias != null)
                            dr[0] = "StandObjectData " + alias;
                    }
            }
        }

        /// <summary>
        /// Clear this alternative viewer.
        /// </summary>
        public void ClearAlternative()
        {
            // Leaves the select-properties button as it was, unlike UnloadAlternative.
            heurekaDataGridView1.DataSource = null;
            
        }

        /// <summary>
        /// transposes the dataset so you will get an easier-to-read dataset
        /// </summary>
        private DataTable transposeDataSet(DataSet ds, ColumnMetaData[][] columnMetaData)
        {
            // max number of periods in any row
            int maxPeriods = ds.Tables[0].Rows.Count;
            // number of columns added so far
            int columnCount = 0;

            // create a simple tree to get overview of complex simulation
            var simulationTree = new DataTable();

            // Maps a period to the number of sub-columns it needs: the first treatment result row
            // with RowNo above 0 in that period stores 2, and each further one adds 1, so two such
            // rows give columns "Period 2-1" to "Period 2-3".
            Dictionary<int, int> rowNo = new Dictionary<int, int>();

            DataTable treatmentResult = ds.Tables["Treatment result"];
            //if there is a treatment result, then see if there are complex simulation
            if (treatmentResult != null)
            {
                foreach (DataRow dr in treatmentResult.Rows)
                {
                    //if there is a row number, then store it the highest number
                    if (!dr["RowNo"].Equals(DBNull.Value) && (int)dr["RowNo"] > 0)
                    {
                        var comRowPeriod = (int)dr["Period"];

                        if (rowNo.ContainsKey(comRowPeriod))
                        {
                            rowNo[comRowPeriod]++;
                        }
                        else
                        {
                            rowNo.Add(comRowPeriod, 2);
                        }
                    }
                }
            }
            simulationTree.Columns.Add("Category");
            simulationTree.Columns.Add("Variable");
            simulationTree.Columns.Add("Unit");

            // columnCount ends as the total number of columns and bounds the write index in the
            // Treatment Units loop.
            columnCount += 3;

            for (int i = 0; i < maxPeriods; i++)
            {
                //check for complex simulation, if not then just add 1 column
                if (!rowNo.ContainsKey(i))
                {
                    simulationTree.Columns.Add("Period " + i.ToString());
                    columnCount += 1;
                }
                //if there is a complex simulation, then add the number of columns for the periods
                else
                {
                    rowNo.TryGetValue(i, out var count);

                    for (int j = 1; j <= count; j++)
                    {
                        simulationTree.Columns.Add("Period " + i.ToString() + "-" + j.ToString(), typeof(string));
                        columnCount += 1;
                    }
                }
            }

            DataTable treatmentUnits = ds.Tables["Treatment Units"];
            if (treatmentUnits != null)
                for (int i = 0; i < treatmentUnits.Columns.Count; i++)
                {
                    // Period and result identifiers are not variables, so these columns get no
                    // row.
                    if (treatmentUnits.Columns[i].ColumnName == "PERIOD" || treatmentUnits.Columns[i].ColumnName == "RESULTGUID")
                        continue;

                    DataRow dr = simulationTree.NewRow();
                    var columnMetaDatum = columnMetaData[0];
                    // Aligns the metadata to the end of the table's columns: with 10 columns and 8
                    // metadata entries, column 2 maps to entry 0 and column 9 to entry 7.
                    var reflInfo = columnMetaDatum[i - treatmentUnits.Columns.Count + columnMetaDatum.Length];
                    dr["Category"] = getTableName(reflInfo.Property.DeclaringType);
                    dr["Variable"] = reflInfo.CustomName ?? getVariable(treatmentUnits.Columns[i]);
                    dr["Unit"] = GetUnit(reflInfo.Property);

                    // k is the target column and l-2 the source row; a period with sub-columns
                    // gets its value in the first sub-column, and k then skips all of them, so
                    // with rowNo[1] = 3 row 1 fills "Period 1-1" and row 2 starts three columns
                    // later.
                    for (int k = 3, l = 2; l <= treatmentUnits.Rows.Count+1 && k < columnCount; l++)
                    {
                        dr[k] = treatmentUnits.Rows[l - 2][i];

                        if (rowNo.ContainsKey(l - 2))
                        {
                            rowNo.TryGetValue(l - 2, out var count);

                            k += count;
                        }
                        else
                        {
                            k++;
                        }
                    }
                    simulationTree.Rows.Add(dr);
                }

            if (treatmentResult != null)
                for (int i = 0; i < treatmentResult.Columns.Count; i++)
                {
                    // RowNo is skipped here as well, because it only decides how many sub-columns
                    // each period gets.
                    if (treatmentResult.Columns[i].ColumnName == "PERIOD" || treatmentResult.Columns[i].ColumnName == "RowNo" || treatmentResult.Columns[i].ColumnName == "RESULTGUID")
                        continue;

                    DataRow dr = simulationTree.NewRow();
                    var columnMetaDatum = columnMetaData[1];
                    var reflInfo = columnMetaDatum[i - treatmentResult.Columns.Count + columnMetaDatum.Length];
                    dr["Category"] = getTableName(reflInfo.Property.DeclaringType);
                    dr["Variable"] = reflInfo.CustomName ?? getVariable(treatmentResult.Columns[i]);
                    dr["Unit"] = GetUnit(reflInfo.Property);

                    for (int l = 0; l < treatmentResult.Rows.Count; l++)
                    {
                        // Written at l+3; when row index l is a key in rowNo, the same value is
                        // copied into count consecutive columns starting at l+3.
                        dr[l + 3] = treatmentResult.Rows[l][i];
                        if (rowNo.ContainsKey(l))
                        {
                            var count = rowNo[l];
                            for (int j = 0; j < count; j++)
                            {
                                dr[l + 3 + j] = treatmentResult.Rows[l][i];
                            }
                        }
                    }
                    simulationTree.Rows.Add(dr);
                }

            return simulationTree;
        }

        /// <summary>
        /// Category text: the type's Description, else its TreatmentUnitResultAttribute
        /// description, else the bare type name; a null type gives an empty string.
        /// </summary>
        private string getTableName(Type declaringType)
        {
            if (declaringType == null)
            {
                return string.Empty;
            }

            var attr = declaringType.GetCustomAttribute<DescriptionAttribute>();
            if (attr != null)
            {
                return attr.Description;
            }

            return declaringType.GetCustomAttribute<TreatmentUnitResultAttribute>()?.Description ?? declaringType.Name;
        }


        /// <summary>
        /// Drops the "_Before" suffix and the first word, so "StandObjectData Age_Before" gives
        /// "Age"; a name without a space is returned whole.
        /// </summary>
        private string getVariable(DataColumn dc)
        {
            var str = trimColumnName(dc.ToString());

            var res = str.Split(new char[] {' '}, 2, StringSplitOptions.RemoveEmptyEntries);
            if (res.Length != 2)
            {
                return str;
            }
            return res[1];
        }

        private string trimColumnName(string columnName)
        {
            // The check uses the trimmed name but the cut is made on the original, so "Age_Before
            // " also becomes "Age".
            if (columnName.Trim().EndsWith("_Before"))
            {
                int postFixIndex = columnName.LastIndexOf("_Before");
                if (postFixIndex >= 0)
                {
                    return columnName.Remove(postFixIndex);
                }
            }
            return columnName;
        }

        private void InterfaceSettings_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Rounding is read only when the reader is set up, so the view is rebuilt when it
            // changes; nothing is loaded until a simulation is cached.
            if (propertyChangedEventArgs.PropertyName == nameof(InterfaceSettings.RoundSimulationDecimals) &&
                _currentSimulation != null)
            {
                LoadAlternative();
            }
        }


        /// <summary>
        /// Show the dialog to select different result properties.
        /// </summary>
        private void _selectPropertiesToolStripButton_Click(object sender, EventArgs e)
        {
            // The cast requires the cached source to be a Simulation; the dialog only learns
            // whether a result database version was found.
            var resultDBVersion = new ResultDBUpgradeHandler(((Simulation) _currentSimulation).SimulationManager.ResultDb.DBInfo).GetDatabaseVersion();
            bool isSimulation = _currentOptimization == null;
            SelectAlternativeDialog dialog = new SelectAlternativeDialog(true, resultDBVersion != null, isSimulation)
            {
                ResultControl =
                {
                    UserDefinedColumnAlias = getColumnAliasFromTreatmentUnit()
                }
            };
            // Adds single results and user mortality classes to whatever types the dialog already
            // allows.
            dialog.ResultControl.Types |= ResultCollection.AllowedTypes.SingleResults | ResultCollection.AllowedTypes.IncludeUserMortalityClasses;
            dialog.ResultControl.ResultVariables.Populate();
            dialog.SelectedSimulation = (Simulation)_currentSimulation;
            dialog.StoreIdentifier = StoreName;

            // On cancel the current view is kept; on OK the reload reads the last selected
            // properties stored under the same StoreName that the dialog was given.
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            LoadAlternative();
        }

        private void copyToolStripButton_Click(object sender, EventArgs e)
        {
            heurekaDataGridView1.CopyAll();
        }


        /// <summary>
        /// Get access to the toolstrip inside the control.
        /// </summary>
        public ToolStrip Toolstrip => toolStrip1;

        private void _helpButton_Click(object sender, EventArgs e)
        {
            HeurekaHelp.ShowHeurekaWikiPage(null, "Category:Result_Variables");
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            // Enables help only when the row under the mouse resolves to a HelpPageAttribute.
            showHelpToolStripMenuItem.Enabled = CurrentRowHelp != null;
        }

        private void showHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CurrentRowHelp?.ShowHelpPage();
        }

        /// <summary>
        /// Resolves help for the last hovered row: a PropertyInfo Tag uses its own
        /// HelpPageAttribute, else its declaring type's; a Type Tag uses that type's non-inherited
        /// attribute; a header row or no Tag gives null.
        /// </summary>
        private HelpPageAttribute CurrentRowHelp
        {
            get
            {
                DataGridViewRow row = _lastCellRow >= 0 && _lastCellRow < heurekaDataGridView1.RowCount ?
                    heurekaDataGridView1.Rows[_lastCellRow] : null;

                if (row != null)
                {
                    var tagObject = row.Tag;
                    var reflInfoType = tagObject as Type;

                    if (tagObject is PropertyInfo reflInfoProp)
                    {
                        var helpAtt = reflInfoProp.GetAttribute<HelpPageAttribute>();
                        if (helpAtt != null)
                            return helpAtt;
                        reflInfoType = reflInfoProp.DeclaringType;

                    }

                    if (reflInfoType != null)
                    {
                        return reflInfoType.GetCustomAttributes(typeof(HelpPageAttribute), false).FirstOrDefault() as HelpPageAttribute;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Without this, the settings object keeps a reference to the disposed control and
                // can still call LoadAlternative on it.
                AppSettingsManager.Settings<InterfaceSettings>().PropertyChanged -= InterfaceSettings_OnPropertyChanged;
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events; the resource manager applies the localized
        /// text and layout, and the constructor later moves the help item into the grid's context
        /// menu.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AlternativeViewerControl));
            toolTip1 = new ToolTip(components);
            heurekaDataGridView1 = new HeurekaDataGridView();
            toolStrip1 = new ToolStrip();
            _selectPropertiesToolStripButton = new ToolStripButton();
            copyToolStripButton = new ToolStripButton();
            _helpButton = new ToolStripButton();
            contextMenuStrip1 = new ContextMenuStrip(components);
            showHelpToolStripMenuItem = new ToolStripMenuItem();
            ((ISupportInitialize)heurekaDataGridView1).BeginInit();
            toolStrip1.SuspendLayout();
            contextMenuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // heurekaDataGridView1
            // 
            heurekaDataGridView1.AllowUserToAddRows = false;
            heurekaDataGridView1.AllowUserToDeleteRows = false;
            heurekaDataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(heurekaDataGridView1, "heurekaDataGridView1");
            heurekaDataGridView1.Name = "heurekaDataGridView1";
            heurekaDataGridView1.ReadOnly = true;
            // 
            // toolStrip1
            // 
            toolStrip1.Items.AddRange(new ToolStripItem[] { _selectPropertiesToolStripButton, copyToolStripButton, _helpButton });
            resources.ApplyResources(toolStrip1, "toolStrip1");
            toolStrip1.Name = "toolStrip1";
            // 
            // _selectPropertiesToolStripButton
            // 
            resources.ApplyResources(_selectPropertiesToolStripButton, "_selectPropertiesToolStripButton");
            _selectPropertiesToolStripButton.Image = Properties.Resources.table_preferences;
            _selectPropertiesToolStripButton.Name = "_selectPropertiesToolStripButton";
            _selectPropertiesToolStripButton.Click += _selectPropertiesToolStripButton_Click;
            // 
            // copyToolStripButton
            // 
            copyToolStripButton.Image = Properties.Resources.Copy;
            resources.ApplyResources(copyToolStripButton, "copyToolStripButton");
            copyToolStripButton.Name = "copyToolStripButton";
            copyToolStripButton.Click += copyToolStripButton_Click;
            // 
            // _helpButton
            // 
            _helpButton.Alignment = ToolStripItemAlignment.Right;
            _helpButton.Image = Properties.Resources.help;
            resources.ApplyResources(_helpButton, "_helpButton");
            _helpButton.Name = "_helpButton";
            _helpButton.Click += _helpButton_Click;
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { showHelpToolStripMenuItem });
            contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(contextMenuStrip1, "contextMenuStrip1");
            contextMenuStrip1.Opening += contextMenuStrip1_Opening;
            // 
            // showHelpToolStripMenuItem
            // 
            showHelpToolStripMenuItem.Name = "showHelpToolStripMenuItem";
            resources.ApplyResources(showHelpToolStripMenuItem, "showHelpToolStripMenuItem");
            showHelpToolStripMenuItem.Click += showHelpToolStripMenuItem_Click;
            // 
            // AlternativeViewerControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(heurekaDataGridView1);
            Controls.Add(toolStrip1);
            Name = "AlternativeViewerControl";
            ((ISupportInitialize)heurekaDataGridView1).EndInit();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            contextMenuStrip1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
