/*
 * Shows model data as a read-only grid in a dialog: a whole DataSet, a database-backed set, a
 * formula parameter evaluated through a trimmed copy of its model, or one of several parameter
 * kinds whose rows come from a DataTable property or an enumerator. The static Create factory
 * picks the constructor by runtime type, and each constructor except the DataSet one stores its
 * source in a field that SetupDatagrid tests in a fixed order. Enumerator-backed parameters are
 * shown 21 rows at a time through the next-page button, while DataSet tables and DatabaseSet pages
 * are chosen in the combo box, the latter loaded on a BackgroundWorker. Columns holding treatment
 * unit GUIDs are rewritten to descriptions when a lookup dictionary is given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Properties;
using Range = Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Range;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    public class PreviewData : HeurekaForm
    {
        /// <summary>
        /// Source for the DataSet constructor only; its tables are listed by name in the combo box
        /// and bound one at a time.
        /// </summary>
        private readonly DataSet _ds;
        private readonly FormulaParameter _formulaParameter;
        readonly HeurekaParameter _heurekaParameter;
        private readonly HeurekaTreatmentUnitParameter _heurekaTreatmentUnitParameter;
        private readonly CliquesAndClustersParameter _cliquesAndClustersParameter;
        private readonly CommonBorderLengthParameter _commonBorderLengthParameter;
        private readonly StandNeighbourhoodParameter _standNeighbourhoodParameter;
        private readonly CircumferenceParameter _circumferenceParameter;
        readonly DatabaseSet _set;
        /// <summary>
        /// These enumerators survive between next-page clicks, so each click reads on from where
        /// the previous one stopped; they are disposed and set to null once exhausted, on error, or
        /// in Dispose.
        /// </summary>
        IEnumerator<object[]> _heurekaParameterEnumerator;
        IEnumerator<string[]> _formulaParameterEnumerator;
        /// <summary>
        /// _rowCount and _pageSize stay -1 unless a constructor assigns them; the DatabaseSet
        /// constructor uses both to build the page list in initPages.
        /// </summary>
        private readonly int _rowCount = -1 ;
        private int _pageCount = -1;
        private readonly int _pageSize = -1;
        /// <summary>
        /// True only for the DatabaseSet constructor; it switches the combo box between listing
        /// table names and listing page numbers.
        /// </summary>
        readonly bool paging = false;

        /// <summary>
        /// Maps treatment unit GUIDs to descriptions; when null,
        /// mapTreatmentUnitColumnsToDescriptions leaves tables unchanged.
        /// </summary>
        IDictionary<Guid, string> _tUnitDict;

        private IContainer components;
        private DataGridView dataGridView1;
        private ComboBox comboBox1;
        private Label lblRowCount;
        private Label lblCurrentTable;
        private BackgroundWorker bgWorkerLoadData;
        private PictureBox pictureBox1;
        private Button nextPageButton;

        public PreviewData(DataSet ds, IDictionary<Guid,string> tUnitDict)
        {
            InitializeComponent();
            _tUnitDict = tUnitDict;
            pictureBox1.Visible = false;
            _ds = ds;
            // Only the table names are listed here; no table is bound until the user picks one,
            // because SetupDatagrid finds none of its source fields set.
            initDataset();
            SetupDatagrid();
        }

        public PreviewData(CommonBorderLengthParameter p, IDictionary<Guid,string> tUnitDict)
        {
            InitializeComponent();
            _tUnitDict = tUnitDict;
            pictureBox1.Visible = false;
            _commonBorderLengthParameter = p;
            paging = false;
            SetupDatagrid();
            _rowCount = _commonBorderLengthParameter.GetRowCount();
        }
        public PreviewData(StandNeighbourhoodParameter p, IDictionary<Guid,string> tUnitDict)
        {
            InitializeComponent();
            _tUnitDict = tUnitDict;
            pictureBox1.Visible = false;
            _standNeighbourhoodParameter = p;
            paging = false;
            SetupDatagrid();
            _rowCount = _standNeighbourhoodParameter.GetRowCount();
        }

        public PreviewData(CircumferenceParameter p, IDictionary<Guid,string> tUnitDict)
        {
            InitializeComponent();
            _tUnitDict = tUnitDict;
            pictureBox1.Visible = false;
            _circumferenceParameter = p;
            paging = false;
            SetupDatagrid();
            _rowCount = _circumferenceParameter.GetRowCount();
        }

        public PreviewData(CliquesAndClustersParameter p, IDictionary<Guid,string> tUnitDict)
        {
            InitializeComponent();
            _tUnitDict = tUnitDict;
            pictureBox1.Visible = false;
            _cliquesAndClustersParameter = p;
            paging = false;
            SetupDatagrid();
            _rowCount = _cliquesAndClustersParameter.GetRowCount();

        }

        public PreviewData(HeurekaParameter p, IDictionary<Guid,string> tUnitDict)
        {
            InitializeComponent();
            _tUnitDict = tUnitDict;
            pictureBox1.Visible = false;
            // The combo box is hidden because this source pages forward only, through the
            // next-page button; SetupDatagrid loads the first page at once.
            comboBox1.Visible = false;
            nextPageButton.Visible = true;
            _heurekaParameter = p;
            SetupDatagrid();
        }

        public PreviewData(HeurekaTreatmentUnitParameter p, IDictionary<Guid,string> tUnitDict)
        {
            InitializeComponent();
            _tUnitDict = tUnitDict;
            pictureBox1.Visible = false;
            comboBox1.Visible = false;
            // Treatment unit parameters show their whole DataTable in one go, so the next-page
            // button is hidden.
            nextPageButton.Visible = false;
            _heurekaTreatmentUnitParameter = p;
            SetupDatagrid();
        }

        public PreviewData(DatabaseSet s, IDictionary<Guid,string> tUnitDict)
        {
            InitializeComponent();
            _tUnitDict = tUnitDict;
            pictureBox1.Visible = false;
            _set = s;
            paging = true;
            // Data is populated before the row count and page size are read, and initPages runs
            // before SetupDatagrid so the first-page label can show the page total.
            _set.PopulateData();
            _rowCount = _set.GetRowCount();
            _pageSize = _set.GetPageSize();
            initPages();
            SetupDatagrid();
        }

        /// <summary>
        /// Builds a standalone model holding a clone of the parameter, its sets and, through
        /// addMissingItemsToModel, whatever further items the parent model supplies for it to
        /// validate, then adds a print step for the modeling language. Zimpl gets a print statement
        /// appended to the parameter definition and printCommand stays empty; AMPL gets its print
        /// loop in printCommand instead; any other language gets neither. Returns null, with an
        /// empty printCommand, when the parameter has no parent model.
        /// </summary>
        private Model createSubsetModel(FormulaParameter parameter, out string printCommand)
        {
            printCommand = "";
            Model parentModel = parameter.ParentModel;
            if (parentModel == null)
                return null;

            // The copy keeps the parent's modeling language, which selects the print step below,
            // and its simulations.
            Model newModel = new Model(true) {ModelingLanguage = parentModel.ModelingLanguage, Simulations = parentModel.Simulations };

            // Must add dummy objective because the compiled model will fail to validate without objective variable.
            Variable dummyObj = new Variable
                                    {
                                        Name = "DummyObj",
                                        Description = "A dummy objective to make model pass validation",
                                        Objective = true,
                                        RangeType = Range.All,
                                        Definition =
                                            {
                                                Definition = "1;"
                                            }
                                    };
            newModel.AddOrReplaceItem(dummyObj);

            ModelItem newParameter = parameter.Clone(newModel);

            List<Set> sets = parameter.GetSets();
            foreach (var set in sets)
            {
                newModel.AddOrReplaceItem(set.Clone(newModel));
            }

            newModel.AddItem(newParameter);

            // The double cast goes through object so the ModelItem clone can be handled as
            // IFormulaItem and its definition text edited; it throws InvalidCastException if the
            // clone does not implement that interface.
            IFormulaItem formulaParameter = (IFormulaItem)(object)newParameter;

            // Runs while the dummy objective is still present, since it relies on IsValid to
            // decide which items are still missing.
            addMissingItemsToModel(newModel, parentModel);

            // Remove dummy
            newModel.RemoveItem(newModel.GetObjectiveVariable());

            if (newModel.ModelingLanguage == ModelingLanguage.Zimpl)
            {
                if (sets.Count == 0)
                {
                    // With no sets the parameter is a scalar; for parameter p this appends "do
                    // print p;".
                    formulaParameter.Definition.Definition += "\ndo print " + newParameter.Name + ";";
                }
                else
                {
                    StringBuilder setSum = new StringBuilder();
                    StringBuilder indices = new StringBuilder();
                    StringBuilder commaIndices = new StringBuilder();
                    foreach (Set set in sets)
                    {
                        if (setSum.Length != 0)
                            setSum.Append("*");
                        if (indices.Length != 0)
                            indices.Append(",");

                        setSum.Append(set.Name);
                        indices.Append(set.DefaultIndex);
                        commaIndices.Append(set.DefaultIndex + ",\",\",");

                    }
                    // Example: sets A and B with default indices i and j and parameter p give do
                    // forall <i,j> in A*B : print i,",",j,",",p[i,j]; which prints one
                    // comma-separated line per index tuple.
                    formulaParameter.Definition.Definition += string.Format("\ndo forall <{0}> in {1} : print {2}{3}[{4}];", indices, setSum, commaIndices, newParameter.Name, indices);
                }
            }
            else 
            {
                if (newModel.ModelingLanguage == ModelingLanguage.Ampl)
                {
                    if (sets.Count == 0)
                    {
                        // Names are lowercased in the AMPL text; for parameter P this yields
                        // printf "%g\n" ,p; which the caller receives through printCommand.
                        printCommand = "printf \"%g\\n\" ," + newParameter.Name.ToLower() + ";";
                    }
                    else
                    {
                        StringBuilder setSum = new StringBuilder();
                        StringBuilder indices = new StringBuilder();
                        StringBuilder percentS = new StringBuilder();
                        foreach (Set set in sets)
                        {
                            if (setSum.Length != 0)
                                setSum.Append(", ");
                            if (indices.Length != 0)
                                indices.Append(", ");

                            setSum.Append(set.DefaultIndex + " in " + set.Name.ToLower());
                            indices.Append(set.DefaultIndex);
                            percentS.Append("%s,");
                        }
                        // Example: sets A and B with indices i and j and parameter P give for {i
                        // in a, j in b} { printf "%s,%s,%g\n", i, j, p[i, j]; } over two lines, so
                        // each row prints its indices followed by the value.
                        printCommand = string.Format("for {{{0}}} {{" +
                            "\n\tprintf \"{1}%g\\n\", {2}, {3}[{4}];" +
                            "\n}} ", setSum, percentS, indices, newParameter.Name.ToLower(), indices);
                    }
                }
            }

            return newModel;
        }

        /// <summary>
        /// Adds sets and parameters recursively to make model valid for display.
        /// </summary>
        /// <param name="newModel"></param>
        /// <param name="parentModel"></param>
        private static void addMissingItemsToModel(Model newModel, Model parentModel)
        {
            // Stops when the copy already validates, or when the parent itself is invalid and so
            // cannot supply a working item.
            if (newModel.IsValid || !parentModel.IsValid)
                return;

            bool missingItemsAdded = false;
            // Each pass repairs at most one missing identifier: the first invalid formula
            // parameter whose last error names an item or set found in the parent gets that item
            // cloned in, and the loop then breaks.
            foreach (var parameter in newModel.Parameters.OfType<FormulaParameter>())
            {
                if (!parameter.IsValid)
                {
                    string name = parameter.Definition.LastErrorIdentifier;

                    if (!string.IsNullOrEmpty(name))
                    {
                        // Model items are looked up before sets, so a name used by both resolves
                        // to the model item.
                        ModelItem parentModelItem = parentModel.GetModelItem(name)
                                                    ?? parentModel.GetSet(name);

                        if (parentModelItem != null)
                        {
                            // Add missing dependencies (sets).
                            List<Set> sets = parentModelItem.GetSets();
                            // The item's sets are cloned in before the item itself, skipping any
                            // set name the copy already holds.
                            foreach (Set set in sets)
                            {
                                if (newModel.GetModelItem(set.Name) == null)
                                {
                                    newModel.AddOrReplaceItem(set.Clone(newModel));
                                }
                            }

                            ModelItem newItem;
                            // Clone with the same name.
                            newItem = parentModel.GetModelItem(parentModelItem.Name).Clone(newModel);

                            // This should not be the case since we know that the current model is not valid,
                            // which indicates that the model item is missing
                            if (newModel.GetModelItem(newItem.Name) != null)
                                break;

                            // After the addition, dependencies are fixed silently and the model
                            // revalidated so the next pass sees current validity and error
                            // identifiers.
                            newModel.AddItem(newItem);
                            missingItemsAdded = true;
                            newModel.FixDependency(LogLevel.Silent);
                            newModel.Validate();
                            break;
                        }
                    }
                }
            }

            // Recursion continues only after progress, so it ends once the copy validates, nothing
            // more can be found in the parent, or an item would repeat; each pass adds one item
            // not yet in the copy, so the depth is bounded by the parent's item count.
            if (!newModel.IsValid && missingItemsAdded)
            {
                addMissingItemsToModel(newModel, parentModel);
            }
        }


        public PreviewData(FormulaParameter p, IDictionary<Guid,string> tUnitDict)
        {
            string printCommand;
            // The trimmed model is run through the environment's command manager; success is set
            // by the callback and read right after ExecuteCommand, so this depends on the callback
            // having run before that call returns.
            var model = createSubsetModel(p, out printCommand);
            var success = false;
            Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(
                new ExtractFormulaParameterCommand(model, printCommand,
                x => { success = x; })
                );
            // InitializeComponent runs only on success, so on failure the grid and other controls
            // are never created and the constructor ends after the error message.
            if (success)
            {
                InitializeComponent();
                _tUnitDict = tUnitDict;
                pictureBox1.Visible = false;
                comboBox1.Visible = false;
                nextPageButton.Visible = true;
                _formulaParameter = p;
                SetupDatagrid();
                return;
            }

            // On failure the interpreter output is read from preview.csv in the active project's
            // compiled model folder, skipped when PathValidator reports the file open; a null or
            // blank result falls back to the short message.
            string errorsFile = Path.Combine(ModelManager.GetCompiledModelDirectory(Service<IProjectService>.Get().ActiveProject),
                "preview.csv");
            string errors = null;
            if (!PathValidator.IsFileOpen(errorsFile))
            {
                errors = File.ReadAllText(errorsFile);
            }

            MessageBox.Show(string.IsNullOrWhiteSpace(errors) 
                ? "Could not evaluate parameter." 
                : "Could not evaluate parameter. Ensure indices are added to the parameter. \r\nOutput from interpreter:\r\n " + errors, 
                "Parameter evaluation error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Dispatches on the runtime type to the matching constructor, testing types in a fixed
        /// order; HeurekaSet is tested before DatabaseSet and cast to DatabaseSet. tUnitDict may be
        /// null, which turns off GUID-to-description mapping. A type matching none of the checks
        /// raises ArgumentException; a null p matches none and fails at p.GetType() with
        /// NullReferenceException.
        /// </summary>
        public static PreviewData Create(object p, IDictionary<Guid,string> tUnitDict = null)
        {
            if (p is HeurekaParameter)
                return new PreviewData((HeurekaParameter) p, tUnitDict);

            if (p is HeurekaTreatmentUnitParameter)
                return new PreviewData((HeurekaTreatmentUnitParameter) p, tUnitDict);

            if (p is CliquesAndClustersParameter)
                return new PreviewData((CliquesAndClustersParameter) p, tUnitDict);

            if (p is CommonBorderLengthParameter)
                return new PreviewData((CommonBorderLengthParameter) p, tUnitDict);

            if (p is StandNeighbourhoodParameter)
                return new PreviewData((StandNeighbourhoodParameter) p, tUnitDict);

            if (p is CircumferenceParameter)
                return new PreviewData((CircumferenceParameter) p, tUnitDict);

            if (p is HeurekaSet)
                return new PreviewData((DatabaseSet)(HeurekaSet) p, tUnitDict);

            if (p is DatabaseSet)
                return new PreviewData((DatabaseSet) p, tUnitDict);

            if (p is FormulaParameter)
                return new PreviewData((FormulaParameter) p, tUnitDict);


            throw new ArgumentException(string.Format("Can not create PreviewData for: {0}", p.GetType()));
        }

        /// <summary>
        /// Ceiling division of rows by page size: 105 rows with page size 50 give 2 pages plus a
        /// remainder of 5, so 3, and the combo box lists 1, 2, 3. A zero page size is swallowed,
        /// leaving _pageCount at -1 and the list empty.
        /// </summary>
        private void initPages()
        {
            var remainder = 0;
            try
            {
                _pageCount = _rowCount / _pageSize;
                remainder = _rowCount % _pageSize;
            }
            catch (DivideByZeroException)
            {
            }
            if (remainder > 0)
                _pageCount++;

            for (int i = 1; i <= _pageCount; i++)
            {
                comboBox1.Items.Add(i);
            }
        }

        /// <summary>
        /// Fills the combo box with table names in DataSet order; picking one binds that table in
        /// comboBox1_SelectedIndexChanged.
        /// </summary>
        private void initDataset()
        {
            foreach (DataTable dataTable in _ds.Tables)
            {
                comboBox1.Items.Add(dataTable.TableName);
            }
        }

        #region Events

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Without paging the selected item is a table name and is bound straight away, with
            // any error reported in a message box.
            if (!paging)
            {
                string selectedItem = comboBox1.SelectedItem.ToString();
                if (selectedItem != null)
                    try
                    {
                        DataView dv = new DataView(_ds.Tables[selectedItem]);
                        dataGridView1.DataSource = dv;
                        updateRowCount(_ds.Tables[selectedItem].Rows.Count);
                        lblCurrentTable.Text = @"Current table : " + selectedItem;
                        ResizeDatagridColumns();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK,
                                          MessageBoxIcon.Error);
                    }
            }
            else
            {
                string selectedItem = comboBox1.SelectedItem.ToString();
                if (selectedItem == null)
                    return;
                // In paging mode the item is a page number added by initPages; a selection while
                // the worker is still busy is ignored, and the spinner stays visible until
                // RunWorkerCompleted hides it.
                int page = int.Parse(selectedItem);
                if (bgWorkerLoadData.IsBusy)
                    return;
                pictureBox1.Visible = true;
                bgWorkerLoadData.RunWorkerAsync(page);
            }
        }
        #endregion
        #region Functions
        /// <summary>
        /// Binds a table of _ds by name, falling back to the table at index 1 if that lookup
        /// throws; the row count label shows the rows of table index 1 whichever table is bound. It
        /// needs _ds, so it applies only to forms built from a DataSet with at least two tables.
        /// </summary>
        public void SetupDatagrid(string TableName)
        {
            DataView dv = null;
            if (TableName != null || TableName != string.Empty)
            {
                try
                {
                    dv = new DataView(_ds.Tables[TableName]);
                    lblCurrentTable.Text = @"Current table : " + TableName;
                }
                catch(Exception)
                {
                   dv= new DataView(_ds.Tables[1]);
                }
            }
            dataGridView1.DataSource = dv;
            updateRowCount(_ds.Tables[1].Rows.Count);
        }

        /// <summary>
        /// Binds whichever source the constructor stored, testing the fields in a fixed order with
        /// one set per instance. Any exception is shown in an ErrorDialog instead of escaping the
        /// constructor.
        /// </summary>
        private void SetupDatagrid()
        {
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            try
            {
                if (_heurekaParameter != null)
                {
                    // The enumerator is kept in a field so the next-page button can continue it;
                    // the first page is loaded now.
                    _heurekaParameterEnumerator = _heurekaParameter.GetEnumerator();
                    lblCurrentTable.Text = @"Parameter name: " + _heurekaParameter.Name;
                    loadNextHeurekaParameterPage();
                }
                else if(_formulaParameter != null)
                {
                    _formulaParameterEnumerator = _formulaParameter.GetEnumerator();
                    lblCurrentTable.Text = @"Parameter name: " + _formulaParameter.Name;
                    loadNextFormulaParameterPage();
                }
                else if (_heurekaTreatmentUnitParameter != null)
                {
                    var data = getPreviewDataTable(_heurekaTreatmentUnitParameter);
                    if (data == null)
                    {
                        // A null table means the parameter type has no DataTable property of type
                        // DataTable; Abort is set as the dialog result so the caller can tell the
                        // preview failed.
                        MessageBox.Show("Unable to load data for parameter");
                        DialogResult = DialogResult.Abort;
                        return;
                    }

                    dataGridView1.DataSource = data;
                    lblCurrentTable.Text = @"Parameter name: " + _heurekaTreatmentUnitParameter.Name;
                    updateRowCount(data.Rows.Count);
                }
                else if (_cliquesAndClustersParameter != null)
                {
                    dataGridView1.DataSource = getPreviewDataTable(_cliquesAndClustersParameter);
                    updateRowCount(_cliquesAndClustersParameter.GetRowCount());
                    lblCurrentTable.Text = @"Parameter name: " + _cliquesAndClustersParameter.Name;

                }
                else if (_commonBorderLengthParameter != null)
                {
                    dataGridView1.DataSource = getPreviewDataTable(_commonBorderLengthParameter);
                    updateRowCount(_commonBorderLengthParameter.GetRowCount());
                    lblCurrentTable.Text = @"Parameter name: " + _commonBorderLengthParameter.Name;
                }
                else if (_standNeighbourhoodParameter != null)
                {
                    dataGridView1.DataSource = getPreviewDataTable(_standNeighbourhoodParameter);
                    updateRowCount(_standNeighbourhoodParameter.GetRowCount());
                    lblCurrentTable.Text = @"Parameter name: " + _standNeighbourhoodParameter.Name;
                }
                else if (_circumferenceParameter != null)
                {
                    dataGridView1.DataSource = getPreviewDataTable(_circumferenceParameter);
                    updateRowCount(_circumferenceParameter.GetRowCount());
                    lblCurrentTable.Text = @"Parameter name: " + _circumferenceParameter.Name;
                }
                else if (_set != null)
                {
                    // Shows the data loaded by PopulateData in the constructor; the label reads,
                    // for example, "Page 1/3. Rows 50/105" using _pageCount and _rowCount from
                    // initPages.
                    var dt = _set.ParseDataToDataTable();
                    DataView dv = new DataView(dt);
                    dataGridView1.DataSource = dv;
                    lblRowCount.Text = @"Page 1/" + _pageCount + @". Rows " + dt.Rows.Count + @"/" + _rowCount;
                    lblCurrentTable.Text = @"Set name : " + _set.Name;
                    comboBox1.Text = @" - Load page - ";
                }
            }
            catch (Exception ex)
            {
                (new ErrorDialog(ex, true)).ShowDialog();
            }
        }

        /// <summary>
        /// Reads a public instance property named DataTable by reflection, so any parameter type
        /// exposing one works; returns null if there is none or its declared type is not DataTable.
        /// The table the property returns has its treatment unit columns rewritten before it is
        /// returned.
        /// </summary>
        private DataTable getPreviewDataTable(object parameter)
        {
            var prop = parameter.GetType().GetProperty("DataTable");

            if (prop == null || prop.PropertyType != typeof(DataTable))
                return null;

            var table = (DataTable)prop.GetValue(parameter, null);

            mapTreatmentUnitColumnsToDescriptions(table);

            return table;
        }

        /// <summary>
        /// If the table contains a column with treatmentunit or tunit then replace the values in that column with the
        /// corresponding description.
        /// </summary>
        private void mapTreatmentUnitColumnsToDescriptions(DataTable table)
        {
            if (_tUnitDict == null)
                return;

            // Matching ignores case, and a column is rewritten only when its name also contains
            // "guid".
            string[] tunitColumnNames = {"treatmentunit", "tunit"};
            for (int index = 0; index< table.Columns.Count; index++)
            {
                var col = table.Columns[index];
                var colName = col.ColumnName.ToLower();

                if (tunitColumnNames.Any(n=>colName.Contains(n)))
                {
                    int guid;
                    // Replace old with Description column
                    if ((guid = colName.IndexOf("guid")) > -1)
                    {
                        // Example: for TreatmentUnitGuid the lowercased name gives index 13, so
                        // the new column is TreatmentUnit + Description + empty tail,
                        // TreatmentUnitDescription; the lowercased index fits the original name
                        // because both have the same length.
                        string description = col.ColumnName.Substring(0, guid) + "Description" +
                                             col.ColumnName.Substring(guid + 4);
                        var newcol = table.Columns.Add(description, typeof(string));
                        // Moving the new column to this index pushes the GUID column to index + 1,
                        // which is why rows read it there and it is then removed; the loop then
                        // carries on with the column that followed it.
                        newcol.SetOrdinal(index);
                        foreach (DataRow row in table.Rows)
                        {
                            string treatmentName;
                            // Each cell must hold a Guid, and a DBNull or other type throws
                            // InvalidCastException; GUIDs absent from the dictionary are shown as
                            // their string form.
                            Guid id = (Guid)row[index + 1];
                            if (_tUnitDict.TryGetValue(id, out treatmentName))
                            {
                                row[index] = treatmentName;
                            }
                            else
                            {
                                row[index] = row[index + 1].ToString();
                            }
                        }

                        table.Columns.RemoveAt(index + 1);
                    }
                }
            }
        }

        public void ResizeDatagridColumns()
        {
            dataGridView1.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.ColumnHeader);
        }

        /// <summary>
        /// Runs on the worker thread, rebuilding the view from the cliques, border length or set
        /// source and marshalling the binding to the UI thread; the page number is passed back
        /// through e.Result for the label.
        /// </summary>
        private void bgWorkerLoadData_DoWork(object sender, DoWorkEventArgs e)
        {
            int page = int.Parse(e.Argument.ToString());
            DataView dv = null;
            if (_cliquesAndClustersParameter != null)
            {
                dv = new DataView(_cliquesAndClustersParameter.DataTable);
            }
            else if (_commonBorderLengthParameter != null)
            {
                dv = new DataView(_commonBorderLengthParameter.DataTable);
            }
            else if (_set != null)
            {
                // The set's data is populated again here before it is parsed, as in the
                // constructor.
                _set.PopulateData();
                dv = new DataView(_set.ParseDataToDataTable());
            }


            if (dataGridView1.InvokeRequired)
            {
                // Invoke blocks until bindDatasource has run on the grid's thread, so when a
                // thread switch is needed the grid is bound before RunWorkerCompleted fires.
                dataGridView1.Invoke(new InvokeDataGrid(bindDatasource), dv);
            }
            e.Result = page;
        }

        private delegate void InvokeDataGrid(DataView dv);

        private void bindDatasource(DataView dv)
        {
            dataGridView1.DataSource = dv;
            dataGridView1.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells);
        }

        private void bgWorkerLoadData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            pictureBox1.Visible = false;
            // Runs on the UI thread; the spinner is hidden first so it also clears when DoWork
            // threw.
            if (e.Error != null)
            {
                MessageBox.Show(this, e.Error.Message, Application.ProductName, MessageBoxButtons.OK,
                                  MessageBoxIcon.Error);
                return;
            }

            try
            {
                string page = e.Result.ToString();
                if (_set != null)
                {
                    // The row count is taken from parsing the set again rather than from the grid.
                    lblRowCount.Text = @"Page " + page + @"/" + _pageCount + @". Rows " +                                                                           _set.ParseDataToDataTable().Rows.Count + @"/" + _rowCount;
                    lblCurrentTable.Text = @"Set name : " + _set.Name;
                }
            }
            catch (Exception ex)
            {
                (new ErrorDialog(ex, true)).ShowDialog();
            }
        }

        /// <summary>
        /// Continues whichever enumerator-backed source this form holds; other sources ignore the
        /// click.
        /// </summary>
        private void nextPageButton_Click(object sender, EventArgs e)
        {
            if (_heurekaParameter != null)
            {
                loadNextHeurekaParameterPage();
            }
            else if (_formulaParameter != null)
            {
                loadNextFormulaParameterPage();
            }
        }

        /// <summary>
        /// Builds a fresh table with the next page only, so each click replaces the grid rather
        /// than adding to it; columns are the parameter's set names then its own name, all strings.
        /// A page ends after 21 rows because the counter is tested after it is incremented: 50 rows
        /// come as 21, 21 and 8, and the third call hides the button and releases the enumerator.
        /// With exactly 21 rows a second click shows an empty table before hiding the button.
        /// </summary>
        private void loadNextFormulaParameterPage()
        {
            try
            {
                if (_formulaParameterEnumerator == null)
                {
                    // Reached after the enumerator was released; the button is disabled as well.
                    nextPageButton.Enabled = false;
                    return;
                }
                int pageCount = 0;
                DataTable dt = new DataTable();
                List<string> columnNames = _formulaParameter.GetSets().Select(set1 => set1.Name).ToList();
                columnNames.Add(_formulaParameter.Name);

                foreach (var columnName in columnNames)
                    dt.Columns.Add(columnName, typeof(string));

                while (_formulaParameterEnumerator.MoveNext())
                {
                    // The enumerator yields string arrays, taken here as object arrays for
                    // Rows.Add; a null row ends the data just as the end of the enumeration does.
                    object[] row = _formulaParameterEnumerator.Current;
                    if (row == null)
                        break;

                    dt.Rows.Add(row);
                    pageCount++;
                    if (pageCount > 20)
                    {
                        dataGridView1.DataSource = dt;
                        updateRowCount(dt.Rows.Count);
                        return;
                    }
                }
                //Send data to datgrid
                dataGridView1.DataSource = dt;
                updateRowCount(dt.Rows.Count);
                nextPageButton.Visible = false;
                _formulaParameterEnumerator.Dispose();
                _formulaParameterEnumerator = null;

            }
            catch (Exception ex)
            {
                (new ErrorDialog(ex, true)).ShowDialog();
                // On error the enumerator is released and paging stops, so later clicks cannot
                // resume a broken enumeration.
                nextPageButton.Visible = false;
                if (_formulaParameterEnumerator != null) _formulaParameterEnumerator.Dispose();
                _formulaParameterEnumerator = null;
            }
        }
        /// <summary>
        /// Pages exactly like loadNextFormulaParameterPage, 21 rows per call, but the columns copy
        /// the parameter's own column names and data types.
        /// </summary>
        private void loadNextHeurekaParameterPage()
        {
            try
            {
                if (_heurekaParameterEnumerator == null)
                {
                    nextPageButton.Enabled = false;
                    return;
                }
                int pageCount = 0;
                DataTable dt = new DataTable();

                Type enumType = null;
                for (int colI = 0; colI < _heurekaParameter.Columns.Count; colI++)
                {
                    var col = _heurekaParameter.Columns[colI];
                    // Only the last column, the result, is checked for an enum type; when one is
                    // found that column is typed object so it can hold enum values instead of
                    // ints.
                    if (colI == _heurekaParameter.Columns.Count - 1)
                    {
                        // Replace ints with enums
                        if ((enumType = _heurekaParameter.ResultProperty.Property.PropertyType.GetEnumType()) != null)
                        {
                            dt.Columns.Add(col.ColumnName, typeof(object));
                            continue;
                        }
                    }

                    dt.Columns.Add(col.ColumnName, col.DataType);
                }

                while (_heurekaParameterEnumerator.MoveNext())
                {
                    var row = _heurekaParameterEnumerator.Current;

                    if (enumType != null)
                    {
                        // The enumerated row array is changed in place: its last cell must be a
                        // boxed int, which Enum.ToObject turns into the enum value so the grid
                        // shows its name.
                        int enumValue = (int)row[_heurekaParameter.Columns.Count - 1];
                        row[_heurekaParameter.Columns.Count - 1] = Enum.ToObject(enumType, enumValue);
                    }

                    dt.Rows.Add(row);
                    pageCount++;
                    if (pageCount > 20)
                    {
                        dataGridView1.DataSource = dt;
                        updateRowCount(dt.Rows.Count);
                        return;
                    }
                }
                //Send data to datgrid
                dataGridView1.DataSource = dt;
                updateRowCount(dt.Rows.Count);
                nextPageButton.Visible = false;
                _heurekaParameterEnumerator.Dispose();
                _heurekaParameterEnumerator = null;

            }
            catch (Exception ex)
            {
                (new ErrorDialog(ex, true)).ShowDialog();
                nextPageButton.Visible = false;
                if (_heurekaParameterEnumerator != null) _heurekaParameterEnumerator.Dispose();
                _heurekaParameterEnumerator = null;
            }
        }

        /// <summary>
        /// Shows the number of rows currently bound, which for paged parameters is the current page
        /// only.
        /// </summary>
        private void updateRowCount(int count)
        {
            lblRowCount.Text = @"Row count: " + count;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Enumerators are released here too, since the form can be closed while a parameter is
            // only part-way paged.
            if (_heurekaParameterEnumerator != null)
            {
                _heurekaParameterEnumerator.Dispose();
                _heurekaParameterEnumerator = null;
            }
            if (_formulaParameterEnumerator != null)
            {
                _formulaParameterEnumerator.Dispose();
                _formulaParameterEnumerator = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and wires the combo box, background worker and next-page button
        /// handlers, with layout and text taken from the form's resources; the constructors then
        /// set the visibility of the spinner, combo box and button for their source.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PreviewData));
            this.dataGridView1 = new DataGridView();
            this.comboBox1 = new ComboBox();
            this.lblRowCount = new Label();
            this.lblCurrentTable = new Label();
            this.bgWorkerLoadData = new BackgroundWorker();
            this.pictureBox1 = new PictureBox();
            this.nextPageButton = new Button();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.SelectedIndexChanged += new EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // lblRowCount
            // 
            resources.ApplyResources(this.lblRowCount, "lblRowCount");
            this.lblRowCount.Name = "lblRowCount";
            // 
            // lblCurrentTable
            // 
            resources.ApplyResources(this.lblCurrentTable, "lblCurrentTable");
            this.lblCurrentTable.Name = "lblCurrentTable";
            // 
            // bgWorkerLoadData
            // 
            this.bgWorkerLoadData.DoWork += new DoWorkEventHandler(this.bgWorkerLoadData_DoWork);
            this.bgWorkerLoadData.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bgWorkerLoadData_RunWorkerCompleted);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.ajax_loader_trans;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // nextPageButton
            // 
            resources.ApplyResources(this.nextPageButton, "nextPageButton");
            this.nextPageButton.Name = "nextPageButton";
            this.nextPageButton.UseVisualStyleBackColor = true;
            this.nextPageButton.Click += new EventHandler(this.nextPageButton_Click);
            // 
            // PreviewData
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.nextPageButton);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblCurrentTable);
            this.Controls.Add(this.lblRowCount);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.dataGridView1);
            this.Name = "PreviewData";
            ((Crownwood.DotNetMagic.Forms.DotNetMagicForm)this).Style = VisualStyle.Plain;
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
