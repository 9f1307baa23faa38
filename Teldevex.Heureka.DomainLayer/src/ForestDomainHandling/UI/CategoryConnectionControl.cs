/*
 * Edits a forest domain's control category connections in a grid, one row per connection, and
 * writes changes straight into the domain's own connection list through a BindingList wrapper.
 * Column 0 picks the first-generation category and column 1 a list of second-generation
 * categories. When _regvis is set, column 1 is hidden and target-area columns follow from index 2:
 * one per period breakpoint, or a single one. Cell and combo events copy each edit into the row's
 * connection via writeValueToGrid, and Validate then checks area sums, row completeness and
 * duplicates. Every list change, row add or remove and cell value change is reported to the host
 * through OnGridChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
    /// <summary>
    /// A control for editing control category connections.
    /// </summary>
    public class CategoryConnectionControl : UserControl
    {
        #region Member Fields

        /// <summary>
        /// The current project.
        /// </summary>
        private readonly IProject _project;

        /// <summary>
        /// The forest domain.
        /// </summary>
        private readonly ForestDomain _forestDomain;

        /// <summary>
        /// All control categories in the project.
        /// </summary>
        private IDictionary<Guid, ControlCategory> _controlCategories;

        /// <summary>
        /// Control category connections to show.
        /// </summary>
        private readonly BindingList<ControlCategoryConnection> _controlCategoryConnections;

        /// <summary>
        /// Is this a regional visning?
        /// </summary>
        private readonly bool _regvis;

        /// <summary>
        /// Editing per period values?
        /// </summary>
        private readonly bool _perPeriod;
        
        /// <summary>
        /// Columns for those target areas that alternate per period.
        /// The first item in the tuple is always 0. The second is the column itself.
        /// </summary>
        private IList<Tuple<int, DataGridViewColumn>> _areaColumns;

        private IContainer components;
        private Button _removeButton;
        private Button _addButton;
        /// <summary>
        /// The rest of the code relies on this column layout: index 0 is _gen1Column, index 1 is
        /// _gen2Column, and target-area columns start at index 2. Each row's Tag holds the
        /// ControlCategoryConnection that the row edits.
        /// </summary>
        private DataGridView dataGridView1;
        private ErrorProvider errorProvider1;
        private Panel panel1;
        private Button _removePeriodButton;
        private Button _addPeriodButton;
        private ToolTip toolTip1;
        /// <summary>
        /// Items are ControlCategory objects, shown by their Name, with default categories listed
        /// first.
        /// </summary>
        private DataGridViewComboBoxColumn _gen1Column;
        /// <summary>
        /// Item 0 is always the multi-select prompt string and every other item is a
        /// ControlCategoryList, so ComboBox_SelectedIndexChanged treats index 0 as the request to
        /// open the selection dialog.
        /// </summary>
        private DataGridViewComboBoxColumn _gen2Column;

        #endregion Member Fields


        #region Public interface

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="domain">The domain being edited.</param>
        /// <param name="percentagePerPeriod">Should target area be specified per period if it's regional visning?</param>
        public CategoryConnectionControl(ForestDomain domain, bool percentagePerPeriod = false)
        {
            // Must run before anything below, since the grid and the column fields are created
            // here.
            InitializeComponent();

            _forestDomain = domain;
            // The active project is only passed on to the multi-select dialog for the
            // second-generation column.
            _project = Service<IProjectService>.Get().ActiveProject;
            _regvis = ProgramBase.IsRegionalApplication();
            _perPeriod = percentagePerPeriod;

            _areaColumns = new List<Tuple<int, DataGridViewColumn>>();
            // With _regvis the second-generation column is hidden and given a fill weight of 1
            // against 100, so the first column takes nearly all the fill space beside the
            // fixed-width area columns.
            if (_regvis)
            {
                _gen1Column.FillWeight = 100;
                _gen2Column.FillWeight = 1;
                _gen2Column.Visible = false;
                // Per-period mode adds a column per breakpoint, so the first column sizes to its
                // content with a floor of 140 pixels instead of filling.
                if (_perPeriod)
                {
                    // DON'T OVERDO IT, there's little space within the dialog as is.
                    _gen1Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                    _gen1Column.MinimumWidth = 140;
                }
                initTargetAreaColumns();
            }
            else
            {
                _gen1Column.FillWeight = 100;
                _gen2Column.FillWeight = 100;
            }

            // The period buttons are shown only when there are per-period columns to add or
            // remove.
            bool showAddRemPeriodButton = _regvis && _perPeriod;
            _addPeriodButton.Visible = showAddRemPeriodButton;
            _removePeriodButton.Visible = showAddRemPeriodButton;

            // Fetched with ControlCategoryType.ControlCategory. loadData still skips any connection whose
            // category is missing from this dictionary or is not Metod.
            _controlCategories = ControlCategory.GetProjectControlCategories(ControlCategoryType.ControlCategory);

            // BindingList wraps the domain's list rather than copying it, so adding and removing
            // here changes domain.ControlCategoryConnections directly. The ListChanged handler
            // turns each change into OnGridChanged.
            _controlCategoryConnections = new BindingList<ControlCategoryConnection>(domain.ControlCategoryConnections);
            _controlCategoryConnections.ListChanged += onControlCategoryConnectionChanged;

            // Order matters: initCombos needs _controlCategories, and loadData needs the combo
            // items and the area columns to exist before rows are added.
            initEvents();
            initCombos();
            loadData();
        }


        private void initTargetAreaColumns()
        {
            // Old area columns are removed first so that a rebuild after a breakpoint change
            // leaves no stale period columns behind.
            foreach (Tuple<int, DataGridViewColumn> tuple in _areaColumns)
            {
                dataGridView1.Columns.Remove(tuple.Item2);
            }

            _areaColumns.Clear();
            if (_perPeriod) // One column per period.
            {
                // Each breakpoint value becomes a header, so breakpoints 1, 5 and 10 give three
                // columns headed "Per. 1", "Per. 5" and "Per. 10".
                foreach (int period in _forestDomain.PeriodBreakpoints)
                {
                    createAreaColumn(period);
                }
            }
            else // One per season.
            {
                createAreaColumn(0);
            }
        }

        private void createAreaColumn(int period)
        {
            string header = _perPeriod ? "Per. " + period : "Target Area(%)";
            int index = dataGridView1.Columns.Add("targetAreaColumn", header);
            DataGridViewColumn column = dataGridView1.Columns[index];
            int minsize = _perPeriod ? 70 : 110;
            column.ToolTipText = "Area proportion to apply category for within the forest domain";
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            column.MinimumWidth = minsize;
            column.Width = minsize;
            // NullValue 0 makes a cell with no value display as 0 rather than blank.
            column.DefaultCellStyle = new DataGridViewCellStyle
                                      {
                                          Format = "N2",
                                          Alignment = DataGridViewContentAlignment.MiddleRight,
                                          NullValue = 0
            };

            // The order of _areaColumns is the period order, and writeValueToGrid uses a column's
            // position in this list as its index into TargetAreaList.
            _areaColumns.Add(new Tuple<int, DataGridViewColumn>(0, column));
        }

        /// <summary>
        /// Subscribe to needed events.
        /// </summary>
        private void initEvents()
        {
            if (_regvis)
            {
                // Adding or removing a breakpoint changes the number of area columns, so the
                // columns are rebuilt and all rows are reloaded from the connections.
                _forestDomain.PeriodBreakpointsChanged += onPeriodBreakpointsChanged;
            }
        }

        private void onPeriodBreakpointsChanged(object sender, EventArgs e)
        {
            initTargetAreaColumns();
            loadData();
        }

        /// <summary>
        /// Init combo items.
        /// </summary>
        private void initCombos()
        {
            // The vanilla category goes first.
            _gen1Column.Items.Clear();
            _gen1Column.DisplayMember = "Name";
            if (!_regvis)
            {
                _gen1Column.HeaderText = "Generation 1";
            }

            // OrderByDescending on a bool puts categories with Default true before the rest.
            // Within each group the order is the dictionary's enumeration order, since the sort is
            // stable.
            foreach (ControlCategory controlCategory in _controlCategories.Values.OrderByDescending(cc => cc.Default))
            {
                _gen1Column.Items.Add(controlCategory);
            }

            ComboBoxWidthHelper.FixWidth(_gen1Column);
            _gen2Column.Items.Clear();
            _gen2Column.DisplayMember = "Name";
            // The prompt goes in first so it sits at index 0, the index the selection handler
            // checks.
            _gen2Column.Items.Add(Resources.CategoryConnectionDialog_Select_multiple_control_categories);
            foreach (ControlCategory controlCategory in _controlCategories.Values.OrderByDescending(cc => cc.Default))
            {
                // Each single category is offered wrapped in a one-item ControlCategoryList, so
                // every selectable item in this column has the same type.
                _gen2Column.Items.Add(new ControlCategoryList(new [] {controlCategory}));
            }
        }

        /// <summary>
        /// Load data and connection into the grid.
        /// </summary>
        private void loadData()
        {
            // Rebuilds the grid from scratch on construction and after each breakpoint change.
            // Afterwards the grid shows only what the connections hold.
            dataGridView1.Rows.Clear();
            _gen2Column.Visible = !_regvis;

            foreach (ControlCategoryConnection conn in _controlCategoryConnections)
            {
                // Connections whose category guid is unknown, or whose category is not Metod, get
                // no row.
                ControlCategory controlCategory = _controlCategories.ContainsKey(conn.ControlCategoryGuid) ? _controlCategories[conn.ControlCategoryGuid] : null;
                if (controlCategory == null || controlCategory.CategoryType != ControlCategoryType.ControlCategory)
                {
                    continue;
                }

                // categoriesFromGuids drops unknown second-generation guids. The resulting list is
                // matched against existing combo items, so the cell value is an object the combo
                // already holds.
                IList<ControlCategory> gen2Cons = categoriesFromGuids(conn.Generation2CategoriesGuids);
                ControlCategoryList gen2ConList = addControlCategoryListToGen2Combo(gen2Cons);
                int index = dataGridView1.Rows.Add(controlCategory, gen2Cons);
                DataGridViewRow row = dataGridView1.Rows[index];
                foreach (Tuple<int, DataGridViewColumn> tuple in _areaColumns)
                {
                    int column = tuple.Item2.Index;
                    // Area columns start at index 2, so the column index minus 2 is the period
                    // slot. Columns at 2, 3 and 4 read TargetAreaList[0], [1] and [2].
                    row.Cells[column].Value = conn.TargetAreaList[column - 2];
                }

                // The Tag links the row to its connection; every later edit, validation and
                // empty-row check reads the connection through it.
                row.Tag = conn;
                // Column 1 is set to the shared ControlCategoryList instance so that its value is
                // one of the column's items.
                if (row.Cells[1] is DataGridViewComboBoxCell comboBoxCell)
                {
                    comboBoxCell.Value = gen2ConList;
                }
            }

            ComboBoxWidthHelper.FixWidth(_gen2Column);
            validate();
        }

        /// <summary>
        /// Add a new control category combo to the list of options in the
        /// "generation 2" column.
        /// </summary>
        /// <param name="gen2Cons">The items to add.</param>
        /// <param name="combo">An optional combo to add the items to, if it is something different than
        /// the combo from the "Generation 2" column. E.g. when multi select is selected.</param>
        /// <returns>The control category list.</returns>
        private ControlCategoryList addControlCategoryListToGen2Combo(IList<ControlCategory> gen2Cons, ComboBox combo = null)
        {
            ControlCategoryList controlCategoryList = new ControlCategoryList(gen2Cons);

            // Check if there's already an equal list in the combo box...
            ControlCategoryList existinglist = null;
            // Lists are compared by guids regardless of order, so selecting [A, B] when [B, A]
            // already exists reuses the existing item instead of adding a second entry.
            foreach (ControlCategoryList list in _gen2Column.Items.OfType<ControlCategoryList>())
            {
                if (controlCategoryList.Equals(list))
                {
                    existinglist = list;
                    break;
                }
            }
            
            // A new list goes into the column's items and, when given, into the open editing combo
            // too, so the new entry can be selected there while the editor is showing.
            if (existinglist == null)
            {
                _gen2Column.Items.Add(controlCategoryList);
                combo?.Items.Add(controlCategoryList);
                ComboBoxWidthHelper.FixWidth(_gen2Column);
            }
            // A control list equal to the current one, use that instead.
            return existinglist ?? controlCategoryList;
        }

        /// <summary>
        /// Get control categories from guids.
        /// </summary>
        /// <param name="guids">The guids.</param>
        /// <returns>The control categories that match the guids.</returns>
        private IList<ControlCategory> categoriesFromGuids(IEnumerable<Guid> guids)
        {
            // Guids without a matching category are skipped, so the result keeps the input order
            // but can be shorter than the input.
            return guids.Where(g => _controlCategories.ContainsKey(g)).Select(g => _controlCategories[g]).ToList();
        }

        /// <summary>
        /// Add a row.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void _addButton_Click(object sender, EventArgs e)
        {
            // Fail-safe against missing control categories in the project.
            bool exists = _controlCategories.Values.FirstOrDefault(c => c.CategoryType == ControlCategoryType.ControlCategory && c.Default) != null;
            // Rows are added only if at least one default Metod category exists; otherwise the
            // click does nothing.
            if (exists)
            {
                // The grid row starts with empty cells; the connection created below carries the
                // data.
                int index = dataGridView1.Rows.Add();

                // Starts with no category and no second-generation guids. Until the user sets
                // them, validateRow rejects the row when _regvis is not set.
                ControlCategoryConnection conn = new ControlCategoryConnection(null, null, new List<Guid>());
                // Sizes TargetAreaList to the domain's period count, so writeValueToGrid can index
                // it by area-column position.
                conn.SetNumPeriods(_forestDomain.NumberOfPeriodsInConnections);
                // Adding to the BindingList already raises OnGridChanged through ListChanged, and
                // onGridChanged below raises it a second time.
                _controlCategoryConnections.Add(conn);
                dataGridView1.Rows[index].Tag = conn;
                onGridChanged();
            }
        }

        /// <summary>
        /// Remove the selected row.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void _removeButton_Click(object sender, EventArgs e)
        {
            if (dataGridView1.CurrentRow != null)
            {
                // The connection in the row's Tag is looked up in the connection list, since
                // loadData may have skipped connections that get no row.
                int index = dataGridView1.CurrentRow.Index;
                removeConnection(_controlCategoryConnections.IndexOf((ControlCategoryConnection)dataGridView1.CurrentRow.Tag));
                dataGridView1.Rows.RemoveAt(index);
                dataGridView1.ClearSelection();
                onGridChanged();
            }
        }
        
        /// <summary>
        /// Validate a row.
        /// </summary>
        /// <param name="row">Row to validate.</param>
        /// <returns>True if the row is valid or if it doesn't need to be valid before calling <see cref="Validate"/>.</returns>
        private bool validateRow(DataGridViewRow row)
        {
            // With _regvis every row passes here; its check is the per-column target-area sum in
            // Validate.
            if (!_regvis)
            {
                // vanilla: generation2categories cannot be empty in final validation,
                // need to be at least one model being applied! 
                // Regvis: the final target area for the model must be over zero and is validated in the else-branch.
                ControlCategoryConnection conn = row.Tag as ControlCategoryConnection;
                // A row is rejected if it lacks a Tag connection, a first-generation category or
                // at least one second-generation guid.
                if (conn == null || conn.Generation2CategoriesGuids.Count == 0 || conn.ControlCategory == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the validation.
        /// </summary>
        private void validate()
        {
            // Runs Validate only for its side effects and discards both the result and the
            // message. With _regvis this commits any pending cell edit.
            Validate(out _);
        }

        /// <summary>
        /// Raise the grid changed event.
        /// </summary>
        private void onGridChanged()
        {
            OnGridChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event fired on grid changed.
        /// </summary>
        public event EventHandler OnGridChanged;

        /// <summary>
        /// Validate the control.
        /// </summary>
        /// <param name="message">Message if validation failed.</param>
        /// <returns>True if the validation was successful, false otherwise.</returns>
        public bool Validate(out string message)
        {
            message = string.Empty;
            if (_regvis)
            {
                // Commits the cell being edited, so a value still in the text box counts toward
                // the sums below.
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.LeaveControl);
                // Area sums are checked first. With _regvis an empty grid therefore reports the
                // sum message (its sum is 0) rather than the no-rows message.
                foreach (Tuple<int, DataGridViewColumn> tuple in _areaColumns)
                {
                    if (!validateTargetArea(tuple.Item2.Index, out message))
                    {
                        return false;
                    }
                }
            }
            if (dataGridView1.Rows.Count == 0)
            {
                message = Resources.CategoryConnectionControl_One_category_selected;
                return false;
            }
            // All stops at the first failing row, and the message does not say which row failed.
            if (!dataGridView1.Rows.Cast<DataGridViewRow>().All(validateRow))
            {
                message = Resources.CategoryConnectionControl_Error_in_rows;
                return false;
            }

            // With _regvis a category may appear in only one row. Connections with no category are
            // never reported, but their guid is still recorded.
            if (_regvis)
            {
                // Ensure someone did not duplicate the control category (it must not be applied twice).
                HashSet<Guid> applied = new HashSet<Guid>();
                foreach (ControlCategoryConnection connection in _controlCategoryConnections)
                {
                    if (applied.Contains(connection.ControlCategoryGuid) && connection.ControlCategory != null)
                    {
                        message = string.Format(Resources.CategoryConnectionControl_Duplicate_control_category, connection.ControlCategory.Name);
                        return false;
                    }
                    applied.Add(connection.ControlCategoryGuid);
                }
            }
            else
            {
                // Ensure someone did not duplicate the metod control category (it must not be applied twice).
                Dictionary<Guid, ISet<Guid>> metodApplied = new Dictionary<Guid, ISet<Guid>>();
                // Without _regvis, the same first-generation category may appear in several rows
                // as long as their second-generation sets do not overlap. For example, A with [X]
                // followed by A with [Y] passes. A with [X, Y] followed by A with [Y] fails on Y.
                foreach (ControlCategoryConnection connection in _controlCategoryConnections)
                {
                    ISet<Guid> applications;
                    if (metodApplied.TryGetValue(connection.ControlCategoryGuid, out applications) && 
                        connection.ControlCategory != null && connection.Generation2CategoriesGuids.Intersect(applications).Any())
                    {
                        message = string.Format(Resources.CategoryConnectionControl_Duplicate_control_category, connection.ControlCategory.Name);
                        return false;
                    }

                    // The first row for a guid seeds its set, and later rows merge their guids
                    // into it. Each row's overlap is therefore checked against all earlier rows
                    // with that category.
                    if (applications != null)
                    {
                        foreach (Guid guid in connection.Generation2CategoriesGuids)
                        {
                            applications.Add(guid);
                        }
                    }
                    else
                    {
                        metodApplied.Add(connection.ControlCategoryGuid, new HashSet<Guid>(connection.Generation2CategoriesGuids));
                    }
                }
            }
            
            return true;
        }

        /// <summary>
        /// Gets an observable list of the control category connections.
        /// </summary>
        public IList<ControlCategoryConnection> ControlCategoryConnections => _controlCategoryConnections;

        #region Private methods

        /// <summary>
        /// Validate the list of target areas within the given column.
        /// </summary>
        /// <param name="columnIndex">The column to validate the target area of.</param>
        /// <param name="message">Any error message to show.</param>
        /// <returns>True if valid, otherwise false.</returns>
        private bool validateTargetArea(int columnIndex, out string message)
        {
            message = string.Empty;
            double sum = 0d;
            // Cells holding null are skipped and add nothing to the sum.
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                // The percent sign is stripped and a comma becomes a dot, so "12,5%" parses as
                // 12.5 under the invariant culture.
                string val = dataGridView1[columnIndex, i].Value?.ToString().Replace("%", string.Empty).Replace(",", ".");
                if (val != null)
                {
                    double d;
                    // AllowDecimalPoint permits no sign or thousands separator. Text such as "-5"
                    // or "1,000.5" therefore fails to parse and gives the range message, as does
                    // any value above 100.
                    if (!double.TryParse(val, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d) || d < 0 || d > 100)
                    {
                        message = Resources.CategoryConnectionControl_Target_Area_Range;
                        return false;
                    }
                    sum += d;
                }
            }
            // Allows for floating-point rounding: 33.33 + 33.33 + 33.34 passes, while 40 + 50
            // fails with the sum message.
            if (Math.Abs(sum - 100) > 1e-6)
            {
                message = Resources.CategoryConnectionControl_Target_Area_Sum;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handle changes in the combo boxes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // First combo selection events must reset the second option beneath...
            if (dataGridView1.CurrentCell.ColumnIndex == _gen1Column.Index && dataGridView1.CurrentRow != null)
            {
                ControlCategoryConnection currentConn = dataGridView1.CurrentRow.Tag as ControlCategoryConnection;
                // A first-generation pick seeds column 1 with the same category only when the
                // connection has no second-generation guids yet. An existing second-generation
                // choice is left alone.
                if (currentConn != null && currentConn.Generation2CategoriesGuids.Count == 0)
                {
                    DataGridViewComboBoxEditingControl cb = dataGridView1.EditingControl as DataGridViewComboBoxEditingControl;
                    if (cb != null)
                    {
                        ControlCategory controlCategory = (ControlCategory)cb.SelectedItem;
                        ControlCategoryList genList = addControlCategoryListToGen2Combo(new List<ControlCategory>(new[] { controlCategory }));
                        currentConn.Generation2CategoriesGuids.Add(controlCategory.Guid);
                        // The handler is detached while column 1 is set, so this assignment does
                        // not run writeValueToGrid and onGridChanged. The guid was already added
                        // to the connection directly above.
                        dataGridView1.CellValueChanged -= dataGridView1_CellValueChanged;
                        dataGridView1.CurrentRow.Cells[_gen2Column.Index].Value = genList;
                        dataGridView1.CellValueChanged += dataGridView1_CellValueChanged;
                    }
                }
            }

            if (dataGridView1.CurrentCell.ColumnIndex == _gen2Column.Index)
            {
                ComboBox combo = sender as ComboBox;
                // Index 0 is the multi-select prompt, so picking it opens the dialog preselected
                // with the row's current second-generation guids.
                if (combo != null && combo.SelectedIndex == 0)
                {
                    DataGridViewRow currentRow = dataGridView1.CurrentRow;
                    IEnumerable<Guid> ccGuids = null;
                    if (currentRow?.Tag is ControlCategoryConnection connection)
                    {
                        ccGuids = connection.Generation2CategoriesGuids;
                    }
                    // Allow multiple selection within the "generation 2" column.
                    SelectControlCategory selectDialog = new SelectControlCategory(_project, ccGuids, ControlCategoryType.ControlCategory, true);
                    // On OK the chosen categories become a list item, reused if an equal one
                    // exists, and that item is selected in the open combo. Selecting it raises
                    // this handler again with a non-zero index.
                    if (selectDialog.ShowDialog() == DialogResult.OK)
                    {
                        List<ControlCategory> cats = selectDialog.SelectedControlCategories;
                        ControlCategoryList controlCategoryList = addControlCategoryListToGen2Combo(cats, combo);
                        combo.SelectedItem = controlCategoryList;
                    }
                    else
                    {
                        // Restore the previous combo box choice.
                        if (currentRow?.Tag is ControlCategoryConnection connection2)
                        {
                            // On cancel the prompt must not stay selected, so the row's previous
                            // guids are turned back into their list item and selected again.
                            IList<Guid> ccGuids2 = connection2.Generation2CategoriesGuids;
                            ControlCategoryList controlCategoryList = addControlCategoryListToGen2Combo(categoriesFromGuids(ccGuids2), combo);
                            combo.SelectedItem = controlCategoryList;
                        }
                    }
                    selectDialog.Dispose();
                }
            }

            // Every selection, prompt or not, is copied from the editing control into the
            // connection and then validated.
            writeValueToGrid(dataGridView1.CurrentCell.RowIndex, dataGridView1.CurrentCell.ColumnIndex);
            validate();
        }

        /// <summary>
        /// Remove a connection completely (from the DB, not just the grid).
        /// </summary>
        /// <param name="rowindex"></param>
        private void removeConnection(int rowindex)
        {
            // The index is a position in the connection list.
            _controlCategoryConnections.RemoveAt(rowindex);
        }

        /// <summary>
        /// Handle contents of each cell being validated, i.e. ensure a number is inputted (parse).
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Only area columns are touched; other columns pass through unchanged.
            foreach (Tuple<int, DataGridViewColumn> tuple in _areaColumns)
            {
                if (e.ColumnIndex == tuple.Item2.Index)
                {
                    // Validate area numbers only, which must be between 0 and 100.
                    double result;
                    // Unparsable text becomes 0. The number is then passed through HMath.MinMax
                    // with bounds 0 and 100 and written back into the cell. The edit is never
                    // cancelled here.
                    bool parsed = double.TryParse(e.FormattedValue.ToString().Replace("%", string.Empty).Replace(",", "."),
                                                       NumberStyles.AllowDecimalPoint,
                                                       CultureInfo.InvariantCulture,
                                                       out result);

                    result = parsed ? result : 0;
                    result = HMath.MinMax(0, result, 100);
                    ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Value = result;
                    ((DataGridView)sender).RefreshEdit();
                }
            }
        }

        /// <summary>
        /// Handle values being inserted into grid cells, i.e. when it loses focus.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Row index -1 is the header row, which has no Tag connection to write to.
            if (e.RowIndex == -1)
            {
                // Ignore changes in the header row.
                return;
            }

            writeValueToGrid(e.RowIndex, e.ColumnIndex);
            onGridChanged();
        }

        /// <summary>
        /// Copies the editing control's current value into the connection in the row's Tag,
        /// choosing the field by column. It reads the editing control rather than the cell value,
        /// so it only picks up a value while that cell is being edited.
        /// </summary>
        private void writeValueToGrid(int rowIndex, int colIndex)
        {
            ControlCategoryConnection conn = (ControlCategoryConnection)dataGridView1.Rows[rowIndex].Tag;
            if (colIndex == _gen1Column.Index)
            {
                // Only a non-null selection replaces the first-generation category.
                DataGridViewComboBoxEditingControl cb = dataGridView1.EditingControl as DataGridViewComboBoxEditingControl;
                if (cb?.SelectedItem != null)
                {
                    conn.ControlCategory = (ControlCategory)cb.SelectedItem;
                }
            }
            if (colIndex == _gen2Column.Index)
            {
                DataGridViewComboBoxEditingControl cb = dataGridView1.EditingControl as DataGridViewComboBoxEditingControl;
                // The multi-select prompt is a string, not a ControlCategoryList, so selecting it
                // leaves the connection's guids unchanged.
                if (cb?.SelectedItem != null && cb.SelectedItem is ControlCategoryList)
                {
                    conn.Generation2CategoriesGuids = ((ControlCategoryList)cb.SelectedItem).List.Select(cc => cc.Guid).ToList();
                }
            }
            // Position i in _areaColumns maps to TargetAreaList[i]. This agrees with loadData's
            // column index minus 2 as long as the area columns sit in order from index 2.
            for (int i = 0; i < _areaColumns.Count; i++)
            {
                Tuple<int, DataGridViewColumn> tuple = _areaColumns[i];
                if (colIndex == tuple.Item2.Index)
                {
                    DataGridViewTextBoxEditingControl tb = dataGridView1.EditingControl as DataGridViewTextBoxEditingControl;
                    if (tb?.EditingControlFormattedValue != null)
                    {
                        string val = tb.EditingControlFormattedValue.ToString().Replace("%", string.Empty).Replace(",", ".");
                        // Text that does not parse is stored as 0, and no range is applied at this
                        // step.
                        conn.TargetAreaList[i] = double.TryParse(val, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double d) ? d : 0;
                    }
                }
            }
        }

        /// <summary>
        /// Handle changes in the grid.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void dataGridView1_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            validate();
        }

        /// <summary>
        /// Disable/Enable button based on selection.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            // remove button valid if a row is selected (even header).
            bool rowSelected = dataGridView1.CurrentRow != null;
            // The remove button follows CurrentRow, so it is disabled whenever the grid has no
            // current row, for example after the last row is removed.
            _removeButton.Enabled = rowSelected;
        }

        /// <summary>
        /// Add "%" to the target areas.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only data cells in area columns (index 2 and up) with a non-blank value get the
            // percent sign. Headers and the combo columns keep the default formatting.
            if (e.RowIndex < 0 || e.ColumnIndex < 2 || string.IsNullOrWhiteSpace(e.Value?.ToString()))
            {
                return;
            }
            // Setting FormattingApplied makes the grid show e.Value as given, so a value of 25
            // displays as "25%".
            e.Value += "%";
            e.FormattingApplied = true;
        }

        /// <summary>
        /// Handle editing control events, i.e. that the comboBoxes controls keep
        /// their event chains.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            ComboBox combo = e.Control as ComboBox;
            if (combo != null)
            {
                // The grid reuses its editing controls, so the handler is removed before it is
                // added to keep exactly one subscription.
                combo.SelectedIndexChanged -= ComboBox_SelectedIndexChanged;
                combo.SelectedIndexChanged += ComboBox_SelectedIndexChanged;
                return;
            }

            if (e.Control is TextBox tb)
            {
                tb.KeyPress -= InputHelper.KeyPress_ensureDecimal;
                tb.KeyPress += InputHelper.KeyPress_ensureDecimal;
                // The percent sign added by CellFormatting is stripped, so the user edits the bare
                // number.
                tb.Text = tb.Text.Replace("%", string.Empty);
            }
        }

        /// <summary>
        /// Supress grid error dialogue.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        #endregion Private methods

        #endregion Public interface


        /// <summary>
        /// Empty rows are rows in the control category connection grid
        /// that has no data or configuration at all.
        /// Those rows should be erased from the user model
        /// when the user has clicked OK on the dialgoue and
        /// the data is validated, or when a column change is made (regvis).
        /// </summary>
        public void RemoveEmptyRows()
        {
            // Indexes are turned into rows and materialized before any removal, because removing
            // by index would shift the positions of later rows. Each row goes with the connection
            // in its Tag, and each removal raises OnGridChanged through ListChanged.
            foreach (DataGridViewRow row in GetEmptyRows().Select(i => dataGridView1.Rows[i]).ToList())
            {
                _controlCategoryConnections.Remove((ControlCategoryConnection)row.Tag);
                dataGridView1.Rows.Remove(row);
            }
        }

        /// <summary>
        /// Get a set of the indexes of the empty rows.
        /// See <see cref="RemoveEmptyRows"/> for an in-depth defintion of "empty row".
        /// </summary>
        /// <returns>The row indexes of the empty rows that should be removed.</returns>
        private ISet<int> GetEmptyRows()
        {
            HashSet<int> emptyRows = new HashSet<int>();
            // RemoveEmptyRows turns these row indexes into rows before removing any.
            for (int i = 0; i < dataGridView1.RowCount; i++)
            {
                DataGridViewRow row = dataGridView1.Rows[i];
                if (isRowEmpty(row))
                {
                    emptyRows.Add(i);
                }
            }
            return emptyRows;
        }

        private bool isRowEmpty(DataGridViewRow row)
        {
            // A row is never empty if it has a category set or has no connection in its Tag.
            if (!(row.Tag is ControlCategoryConnection connection) || connection.ControlCategory != null)
            {
                return false;
            }

            bool remove = false;
            if (_regvis) // In regvis, the only special aspect of the connection is what target area 
            {           // it had. If all target areas (if more than 1) are vanilla, we can remove it.
                bool remove2 = true;
                // The row is empty only if no area cell parses to a value above 0. For example, 0
                // with a null cell counts as empty, while 0 with 5 does not.
                foreach (Tuple<int, DataGridViewColumn> tuple in _areaColumns)
                {
                    int col = tuple.Item2.Index;
                    if (row.Cells[col].Value != null)
                    {
                        double val;
                        // This parse uses the current culture and default number styles, unlike
                        // the invariant parsing used elsewhere in the control.
                        bool result = double.TryParse(row.Cells[col].Value.ToString(), out val);
                        if (result && val > 0)
                        {
                            remove2 = false;
                            break;
                        }
                    }
                }
                remove = remove2;
            }
            else // ...while in vanilla, generation 2 category list must be empty.
            {
                // Without _regvis only the second-generation list matters, since the category is
                // already known to be null at this point.
                if (connection.Generation2CategoriesGuids.Count == 0)
                {
                    remove = true;
                }
            }
            if (remove)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Event: Add a new period.
        /// </summary>
        /// <param name="sender">.</param>
        /// <param name="e">.</param>
        private void _addPeriodButton_Click(object sender, EventArgs e)
        {
            // Add a breakpoint to the domain. (A breakpoint defines two separate periods!
            // [Breakpoint] [Breakpoint] [Breakpoint]
            //             ^split one into two! ^split two into three!, etc.
            // The breakpoint defines values should take their value at or after the break.
            TextInputDialog textInputDialog = new TextInputDialog(Resources.CategoryConnectionControl_Add_Period_Title, Resources.CategoryConnectionControl_Add_Period_Text, InputHelper.KeyPress_ensureInteger);
            if (textInputDialog.ShowDialog(this) == DialogResult.OK)
            {
                bool result = false;
                // Only a positive integer is accepted; zero, negatives or text show the message.
                // The column rebuild comes from the PeriodBreakpointsChanged handler set up in
                // initEvents, not from this method.
                if (int.TryParse(textInputDialog.InputText, out int input) && input > 0)
                {
                    result = true;
                    _forestDomain.AddPeriodBreakpoint(input);
                }
                if (!result)
                {
                    MessageBox.Show(@"Invalid period");
                }
            }
            textInputDialog.Dispose();
        }

        private void _removePeriodButton_Click(object sender, EventArgs e)
        {
            // At least one period must remain, so the dialog is offered only when there are two or
            // more.
            if (_forestDomain.NumberOfPeriodsInConnections > 1)
            {
                RemovePeriodDialog rpd = new RemovePeriodDialog(_forestDomain);
                rpd.ShowDialog(this);
                rpd.Dispose();
            }
        }

        /// <summary>
        /// Event: Control category connection changed.
        /// </summary>
        /// <param name="sender">.</param>
        /// <param name="listChangedEventArgs">.</param>
        private void onControlCategoryConnectionChanged(object sender, ListChangedEventArgs listChangedEventArgs)
        {
            // Forwards every list change, whether an add, a remove or an item change, as one
            // OnGridChanged.
            onGridChanged();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the error provider and the tool tip, so disposing it disposes them
            // too.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                _forestDomain.PeriodBreakpointsChanged -= onPeriodBreakpointsChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the buttons, the grid and its two combo columns, applies localized layout and
        /// tool tips from the resource file, and wires every event handler used above.
        /// AllowUserToAddRows is false, so rows come only from the add button or loadData.
        /// EditOnEnter opens the combo editor as soon as a cell is entered, which lets
        /// ComboBox_SelectedIndexChanged react to each pick. The constructor overrides the 50/50
        /// fill weights set here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CategoryConnectionControl));
            DataGridViewCellStyle columnHeadersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowHeadersStyle = new DataGridViewCellStyle();
            _removeButton = new Button();
            _addButton = new Button();
            dataGridView1 = new DataGridView();
            errorProvider1 = new ErrorProvider(components);
            panel1 = new Panel();
            _removePeriodButton = new Button();
            _addPeriodButton = new Button();
            toolTip1 = new ToolTip(components);
            _gen1Column = new DataGridViewComboBoxColumn();
            _gen2Column = new DataGridViewComboBoxColumn();
            ((ISupportInitialize)dataGridView1).BeginInit();
            ((ISupportInitialize)errorProvider1).BeginInit();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // _removeButton
            // 
            resources.ApplyResources(_removeButton, "_removeButton");
            errorProvider1.SetError(_removeButton, resources.GetString("_removeButton.Error"));
            errorProvider1.SetIconAlignment(_removeButton, (ErrorIconAlignment)resources.GetObject("_removeButton.IconAlignment"));
            errorProvider1.SetIconPadding(_removeButton, (int)resources.GetObject("_removeButton.IconPadding"));
            _removeButton.Name = "_removeButton";
            toolTip1.SetToolTip(_removeButton, resources.GetString("_removeButton.ToolTip"));
            _removeButton.UseVisualStyleBackColor = true;
            _removeButton.Click += _removeButton_Click;
            // 
            // _addButton
            // 
            resources.ApplyResources(_addButton, "_addButton");
            errorProvider1.SetError(_addButton, resources.GetString("_addButton.Error"));
            errorProvider1.SetIconAlignment(_addButton, (ErrorIconAlignment)resources.GetObject("_addButton.IconAlignment"));
            errorProvider1.SetIconPadding(_addButton, (int)resources.GetObject("_addButton.IconPadding"));
            _addButton.Name = "_addButton";
            toolTip1.SetToolTip(_addButton, resources.GetString("_addButton.ToolTip"));
            _addButton.UseVisualStyleBackColor = true;
            _addButton.Click += _addButton_Click;
            // 
            // dataGridView1
            // 
            resources.ApplyResources(dataGridView1, "dataGridView1");
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToResizeRows = false;
            dataGridView1.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            columnHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersStyle.BackColor = SystemColors.Control;
            columnHeadersStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            columnHeadersStyle.ForeColor = SystemColors.WindowText;
            columnHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            columnHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            columnHeadersStyle.WrapMode = DataGridViewTriState.True;
            dataGridView1.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.Columns.AddRange(new DataGridViewColumn[] { _gen1Column, _gen2Column });
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = SystemColors.Window;
            defaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            defaultCellStyle.ForeColor = SystemColors.ControlText;
            defaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            defaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            dataGridView1.DefaultCellStyle = defaultCellStyle;
            dataGridView1.EditMode = DataGridViewEditMode.EditOnEnter;
            errorProvider1.SetError(dataGridView1, resources.GetString("dataGridView1.Error"));
            errorProvider1.SetIconAlignment(dataGridView1, (ErrorIconAlignment)resources.GetObject("dataGridView1.IconAlignment"));
            errorProvider1.SetIconPadding(dataGridView1, (int)resources.GetObject("dataGridView1.IconPadding"));
            dataGridView1.Name = "dataGridView1";
            rowHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeadersStyle.BackColor = SystemColors.Control;
            rowHeadersStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            rowHeadersStyle.ForeColor = SystemColors.WindowText;
            rowHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            rowHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            rowHeadersStyle.WrapMode = DataGridViewTriState.True;
            dataGridView1.RowHeadersDefaultCellStyle = rowHeadersStyle;
            dataGridView1.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            toolTip1.SetToolTip(dataGridView1, resources.GetString("dataGridView1.ToolTip"));
            dataGridView1.CellFormatting += dataGridView1_CellFormatting;
            dataGridView1.CellValidating += dataGridView1_CellValidating;
            dataGridView1.CellValueChanged += dataGridView1_CellValueChanged;
            dataGridView1.DataError += dataGridView1_DataError;
            dataGridView1.EditingControlShowing += dataGridView1_EditingControlShowing;
            dataGridView1.SelectionChanged += dataGridView1_SelectionChanged;
            dataGridView1.UserDeletedRow += dataGridView1_UserDeletedRow;
            // 
            // errorProvider1
            // 
            errorProvider1.ContainerControl = this;
            resources.ApplyResources(errorProvider1, "errorProvider1");
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.Controls.Add(_removePeriodButton);
            panel1.Controls.Add(_addPeriodButton);
            panel1.Controls.Add(_addButton);
            panel1.Controls.Add(_removeButton);
            errorProvider1.SetError(panel1, resources.GetString("panel1.Error"));
            errorProvider1.SetIconAlignment(panel1, (ErrorIconAlignment)resources.GetObject("panel1.IconAlignment"));
            errorProvider1.SetIconPadding(panel1, (int)resources.GetObject("panel1.IconPadding"));
            panel1.Name = "panel1";
            toolTip1.SetToolTip(panel1, resources.GetString("panel1.ToolTip"));
            // 
            // _removePeriodButton
            // 
            resources.ApplyResources(_removePeriodButton, "_removePeriodButton");
            errorProvider1.SetError(_removePeriodButton, resources.GetString("_removePeriodButton.Error"));
            errorProvider1.SetIconAlignment(_removePeriodButton, (ErrorIconAlignment)resources.GetObject("_removePeriodButton.IconAlignment"));
            errorProvider1.SetIconPadding(_removePeriodButton, (int)resources.GetObject("_removePeriodButton.IconPadding"));
            _removePeriodButton.Image = Resources.delete2;
            _removePeriodButton.Name = "_removePeriodButton";
            toolTip1.SetToolTip(_removePeriodButton, resources.GetString("_removePeriodButton.ToolTip"));
            _removePeriodButton.UseVisualStyleBackColor = true;
            _removePeriodButton.Click += _removePeriodButton_Click;
            // 
            // _addPeriodButton
            // 
            resources.ApplyResources(_addPeriodButton, "_addPeriodButton");
            errorProvider1.SetError(_addPeriodButton, resources.GetString("_addPeriodButton.Error"));
            errorProvider1.SetIconAlignment(_addPeriodButton, (ErrorIconAlignment)resources.GetObject("_addPeriodButton.IconAlignment"));
            errorProvider1.SetIconPadding(_addPeriodButton, (int)resources.GetObject("_addPeriodButton.IconPadding"));
            _addPeriodButton.Image = Resources.add2;
            _addPeriodButton.Name = "_addPeriodButton";
            toolTip1.SetToolTip(_addPeriodButton, resources.GetString("_addPeriodButton.ToolTip"));
            _addPeriodButton.UseVisualStyleBackColor = true;
            _addPeriodButton.Click += _addPeriodButton_Click;
            // 
            // _gen1Column
            // 
            _gen1Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _gen1Column.FillWeight = 50F;
            resources.ApplyResources(_gen1Column, "_gen1Column");
            _gen1Column.Name = "_gen1Column";
            _gen1Column.Resizable = DataGridViewTriState.True;
            // 
            // _gen2Column
            // 
            _gen2Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _gen2Column.FillWeight = 50F;
            resources.ApplyResources(_gen2Column, "_gen2Column");
            _gen2Column.Name = "_gen2Column";
            _gen2Column.Resizable = DataGridViewTriState.True;
            // 
            // CategoryConnectionControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(dataGridView1);
            Controls.Add(panel1);
            errorProvider1.SetError(this, resources.GetString("$this.Error"));
            errorProvider1.SetIconAlignment(this, (ErrorIconAlignment)resources.GetObject("$this.IconAlignment"));
            errorProvider1.SetIconPadding(this, (int)resources.GetObject("$this.IconPadding"));
            Name = "CategoryConnectionControl";
            toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            ((ISupportInitialize)dataGridView1).EndInit();
            ((ISupportInitialize)errorProvider1).EndInit();
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }


        /// <summary>
        /// A comparable list of control categories
        /// </summary>
        private class ControlCategoryList : IEquatable<ControlCategoryList>, IEqualityComparer<ControlCategoryList>
        {
            private readonly IList<ControlCategory> _list;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="list">The list of control categories.</param>
            public ControlCategoryList(IList<ControlCategory> list)
            {
                _list = list;
            }

            /// <summary>
            /// Gets the underlying list.
            /// </summary>
            public IList<ControlCategory> List => _list;

            /// <summary>
            /// To string.
            /// </summary>
            /// <returns>The list rendered to a string.</returns>
            public override string ToString()
            {
                // Returns Name, the same text the combo shows through DisplayMember.
                return Name;
            }

            /// <summary>
            /// The name of this list.
            /// </summary>
            public string Name
            {
                get
                {
                    // One category shows as its bare name, several are joined with ", " and
                    // bracketed as "[A, B]", and an empty list gives an empty string.
                    string result = string.Join(", ", _list.Select(cc => cc.Name));
                    if (_list.Count > 1)
                    {
                        result = "[" + result + "]";
                    }
                    return result;
                }
            }

            /// <summary>
            /// Is this control list equal to the given list? Equality is evaluated through comparing
            /// guids of the control categories.
            /// </summary>
            /// <param name="other">The other.</param>
            /// <returns>True or false.</returns>
            public bool Equals(ControlCategoryList other)
            {
                // Lists of different length are never equal, which also covers a null other.
                if (other == null || _list.Count != other._list.Count)
                {
                    return false;
                }
                // Order is ignored: [A, B] equals [B, A], because each guid in this list only has
                // to appear somewhere in the other list of the same length.
                return _list.All(cc => other._list.Any(ccOther => cc.Guid == ccOther.Guid));
            }

            /// <summary>
            /// Determines whether two lists equals.
            /// </summary>
            /// <param name="x">Instance 1.</param>
            /// <param name="y">Instance 2.</param>
            /// <returns>True or false.</returns>
            public bool Equals(ControlCategoryList x, ControlCategoryList y)
            {
                // Delegates to the instance Equals, so x must not be null.
                return x.Equals(y);
            }

            /// <summary>
            /// Gets the hash code.
            /// </summary>
            /// <param name="obj">The object to hash.</param>
            /// <returns>The hash code.</returns>
            public int GetHashCode(ControlCategoryList obj)
            {
                // The hash joins the guids in list order.
                string info = string.Join("", obj._list.Select(o => o.Guid)); // Use the guids for this!
                return info.GetHashCode();
            }
        }
    }
}
