/*
 * Provides a WinForms control that edits a forest domain's control category connections in a grid,
 * with one row per connection. The grid has a first- and second-generation category combo column,
 * plus target-area percentage columns in regional mode (either one column or one per period
 * breakpoint). The constructor wraps the domain's connection list in a BindingList, fills the
 * combos from the project's stand categories and loads the rows. Each row's Tag holds its
 * ControlCategoryConnection, and edits are copied from the active editing control into that object
 * before OnGridChanged is raised. Validate checks area sums, row completeness and duplicate
 * categories.
 */
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
	public class CategoryConnectionControl : UserControl
	{
		/// <summary>
		/// Used only as the project passed to the SelectControlCategory dialog.
		/// </summary>
		private readonly IProject _project;
		private readonly ForestDomain _forestDomain;
		/// <summary>
		/// Stand control categories of the project, keyed by Guid, used to resolve the Guids stored
		/// in connections.
		/// </summary>
		private IDictionary<Guid, ControlCategory> _controlCategories;
		/// <summary>
		/// Wraps the list returned by domain.ControlCategoryConnections, so adds and removes here
		/// reach that list and raise ListChanged.
		/// </summary>
		private readonly BindingList<ControlCategoryConnection> _controlCategoryConnections;
		private bool _regvis;
		private bool _perPeriod;
		/// <summary>
		/// Target-area columns in creation order; a column's position in this list is the index
		/// into TargetAreaList, and only Item2 is read.
		/// </summary>
		private IList<Tuple<int, DataGridViewColumn>> _areaColumns;

		private IContainer components;
		private Button _removeButton;
		private Button _addButton;
		private DataGridView dataGridView1;
		private ErrorProvider errorProvider1;
		private Panel panel1;
		private Button _removePeriodButton;
		private Button _addPeriodButton;
		private ToolTip toolTip1;
		private DataGridViewComboBoxColumn _gen1Column;
		private DataGridViewComboBoxColumn _gen2Column;

		/// <summary>
		///     Create new instance.
		/// </summary>
		/// <param name="domain">The domain that the category connections are belonging to.</param>
		/// <param name="percentagePerPeriod">Regional applications only: Target area percentage columns for each period.</param>
		public CategoryConnectionControl(ForestDomain domain, bool percentagePerPeriod = false)
		{
			InitializeComponent();

			_forestDomain = domain;
			_project = Service<IProjectService>.Get().ActiveProject;

			_regvis = ProgramBase.IsRegionalApplication();
			_perPeriod = percentagePerPeriod;
			_areaColumns = new List<Tuple<int, DataGridViewColumn>>();


			// In regional mode the second-generation column is shrunk and hidden so the first
			// column takes the width.
			if (_regvis)
			{
				_gen1Column.FillWeight = 100;
				_gen2Column.FillWeight = 1;
				_gen2Column.Visible = false;

				if (_perPeriod)
				{
					//width should be just enough for two columns to fit, a datagrid scrollbar and the left grid bar at default size. 
					_gen1Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
					_gen1Column.MinimumWidth = 140;
				}

				// Area columns are added after the two combo columns, so they start at grid index
				// 2, which loadData and CellFormatting rely on.
				initTargetAreaColumns();
			}
			else
			{
				_gen1Column.FillWeight = 100;
				_gen2Column.FillWeight = 100;
			}

			var showPeriodButtons = _regvis && _perPeriod; //only show per period buttons in regional
			_addPeriodButton.Visible = showPeriodButtons;
			_removePeriodButton.Visible = showPeriodButtons;

			// Categories must be loaded before initCombos and loadData, which both read them.
			_controlCategories = ControlCategory.GetProjectControlCategories(ControlCategoryType.Type_StandCategory);
			_controlCategoryConnections = new BindingList<ControlCategoryConnection>(domain.ControlCategoryConnections);
			_controlCategoryConnections.ListChanged += onControlCategoryConnectionChanged;
			initEvents();
			initCombos();

			loadData();
		}

		/// <summary>
		/// Removes the area columns from any earlier call and rebuilds them, one per period
		/// breakpoint or a single one; for example, breakpoints 1, 5 and 10 give columns at indices
		/// 2, 3 and 4 that map to TargetAreaList[0..2].
		/// </summary>
		private void initTargetAreaColumns()
		{
			foreach (var tuple in _areaColumns)
			{
				dataGridView1.Columns.Remove(tuple.Item2);
			}

			_areaColumns.Clear();

			if (_perPeriod)
			{
				foreach (var periodBreakpoint in _forestDomain.PeriodBreakpoints)
				{
					createAreaColumn(periodBreakpoint);
				}
			}
			else
			{
				createAreaColumn(0);
			}
		}

		private void createAreaColumn(int period)
		{
			// Per-period headers show the breakpoint, e.g. breakpoint 5 gives "Per. 5".
			int idx = dataGridView1.Columns.Add("targetAreaColumn", _perPeriod ? "Per. " + period : "Target Area(%)");
			DataGridViewColumn col = dataGridView1.Columns[idx];
			int defW = _perPeriod ? 70 : 110;
			col.ToolTipText = "Area proportion to apply category for within the forest domain";
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
			col.MinimumWidth = defW;
			col.Width = defW;
			col.DefaultCellStyle = new DataGridViewCellStyle { Format = "N2", Alignment = DataGridViewContentAlignment.MiddleRight, NullValue = 0 }; // NullValue = 0 means if the cell is empty, the "number value" is 0 and the edit control will show "0.00".
			_areaColumns.Add(new Tuple<int, DataGridViewColumn>(0, col));
		}

		private void initEvents()
		{
			//listen for areaChanges
			if (_regvis)
			{
				_forestDomain.PeriodBreakpointsChanged += onPeriodBreakpointsChanged;
			}
		}

		/// <summary>
		/// A breakpoint change alters the number of area columns, so the columns are rebuilt and
		/// all rows are reloaded from the connections.
		/// </summary>
		private void onPeriodBreakpointsChanged(object sender, EventArgs e)
		{
			initTargetAreaColumns();
			loadData();
		}

		private void initCombos()
		{
			_gen1Column.Items.Clear();
			_gen1Column.DisplayMember = "Name";
			if (!_regvis)
			{
				_gen1Column.HeaderText = "Generation 1";
			}
			//make sure the default is first in the list
			var cats = _controlCategories.Values.OrderByDescending(cc => cc.Default);
			foreach (var category in cats)
			{
				_gen1Column.Items.Add(category);
			}
			ComboBoxWidthHelper.FixWidth(_gen1Column);

			_gen2Column.Items.Clear();
			_gen2Column.DisplayMember = "Name";
			// Item 0 is a text prompt rather than a ControlCategoryList; choosing it opens the
			// multi-select dialog in ComboBox_SelectedIndexChanged.
			_gen2Column.Items.Add(Resources.CategoryConnectionDialog_Select_multiple_control_categories);
			//make sure the default is first in the second list
			foreach (var category in _controlCategories.Values.OrderByDescending(cc => cc.Default))
			{
				_gen2Column.Items.Add(new ControlCategoryList(new[] { category }));
			}
		}

		/// <summary>
		/// Rebuilds every row from the connection list; connections whose Guid is not a known stand
		/// category get no row but stay in the list.
		/// </summary>
		private void loadData()
		{
			dataGridView1.Rows.Clear();

			_gen2Column.Visible = !_regvis;

			foreach (var item in _controlCategoryConnections)
			{
				var mainCategory = _controlCategories.ContainsKey(item.ControlCategoryGuid) ? _controlCategories[item.ControlCategoryGuid] : null;
				if (mainCategory != null && mainCategory.CategoryType == ControlCategoryType.Type_StandCategory)
				{
					var gen2Categories = categoriesFromGuids(item.Generation2CategoriesGuids);
					var gen2 = addControlCategoryListToGen2Combo(gen2Categories);

					 // The second cell is replaced below by the ControlCategoryList instance held
					 // in the column's items, so the combo finds its value among them.
					 int i = dataGridView1.Rows.Add(mainCategory, gen2Categories);
					DataGridViewRow row = dataGridView1.Rows[i];
					foreach (var areaColumn in _areaColumns)
					{
						int colIndex= areaColumn.Item2.Index;
						// Area columns follow the two combo columns, so column index minus 2 is
						// the TargetAreaList position, e.g. column 3 reads TargetAreaList[1].
						row.Cells[colIndex].Value = item.TargetAreaList[colIndex - 2];
					}
					row.Tag = item;

					var cell = row.Cells[1] as DataGridViewComboBoxCell;
					if (cell != null)
					{
						cell.Value = gen2;
					}
				}
			}
			// New combinations may have been added to the items while loading, so the dropdown
			// width is recomputed.
			ComboBoxWidthHelper.FixWidth(_gen2Column);
			validate();
		}


		/// <summary>
		/// Returns the item already in the column that holds the same categories in any order (e.g.
		/// [A, B] matches [B, A]); otherwise it adds the new list to the column and, when given, to
		/// the open editing combo, so the cell value is always an item instance.
		/// </summary>
		private ControlCategoryList addControlCategoryListToGen2Combo(IList<ControlCategory> gen2Cons, ComboBox combo = null)
		{
			var gen2 = new ControlCategoryList(gen2Cons);

			ControlCategoryList foundCC = null;

			foreach (var cc in _gen2Column.Items.OfType<ControlCategoryList>())
			{

				if (gen2.Equals(cc))
				{
					foundCC = cc;
					break;
				}
			}

			if (foundCC == null)
			{
				_gen2Column.Items.Add(gen2);
				combo?.Items.Add(gen2);
				ComboBoxWidthHelper.FixWidth(_gen2Column);
			}

			return foundCC ?? gen2;
		}

		private IList<ControlCategory> categoriesFromGuids(IEnumerable<Guid> guids)
		{
			// Guids with no matching project category are dropped.
			return guids.Where(g => _controlCategories.ContainsKey(g)).Select(g => _controlCategories[g]).ToList();
		}

		public event EventHandler OnGridChanged;

		/// <summary>
		/// A row is added only when a default stand category exists; the new connection starts with
		/// no category, no second-generation Guids and the domain's period count.
		/// </summary>
		private void _addButton_Click(object sender, EventArgs e)
		{
			//if we have at least one category of that type
			if (_controlCategories.Values.FirstOrDefault(c => c.CategoryType == ControlCategoryType.Type_StandCategory && c.Default) != null)
			{
				//Add new connection
				int idx = dataGridView1.Rows.Add();
				var cc = new ControlCategoryConnection(null, null, new List<Guid>());
				cc.SetNumPeriods(_forestDomain.NumberOfPeriodsInConnections);
				_controlCategoryConnections.Add(cc);
				dataGridView1.Rows[idx].Tag = cc;

				onGridChanged();
			}
		}

		/// <summary>
		///     The control category connections edited in the grid.
		/// </summary>
		public IList<ControlCategoryConnection> ControlCategoryConnections => _controlCategoryConnections;

		private void _removeButton_Click(object sender, EventArgs e)
		{
			if (dataGridView1.CurrentRow == null)
			{
				return;
			}

			// The connection is removed before the row because removeConnection reads it from the
			// row's Tag at this index.
			var index = dataGridView1.CurrentRow.Index;
			removeConnection(index);
			dataGridView1.Rows.RemoveAt(index);
			dataGridView1.ClearSelection();
			onGridChanged();
		}

		/// <summary>
		/// Outside regional mode a row needs a connection with a category and at least one
		/// second-generation Guid; regional rows always pass here.
		/// </summary>
		private bool validateRow(DataGridViewRow row)
		{
			if (!_regvis)
			{
				var cat = row.Tag as ControlCategoryConnection;
				if (cat == null || cat.Generation2CategoriesGuids.Count == 0 || cat.ControlCategory == null)
				{
					return false;
				}
			}
			return true;
		}

		private void validate()
		{
			// Called for the side effect of Validate, which commits the pending edit in regional
			// mode; the result and message are discarded.
			string s;
			Validate(out s);
		}

		private void onGridChanged()
		{
			OnGridChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		///     Validates the content of the grid.
		/// </summary>
		/// <returns>True if grid is valid.</returns>
		public bool Validate(out string message)
		{
			// Checks run in order and the first failure sets message: area sums, no rows,
			// incomplete rows, then duplicates.
			message = string.Empty;
			if (_regvis)
			{
				// Commits the value being typed so the area sums below see it.
				var context = DataGridViewDataErrorContexts.LeaveControl;
				dataGridView1.CommitEdit(context);
				foreach (var tuple in _areaColumns)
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
			if (!dataGridView1.Rows.Cast<DataGridViewRow>().All(validateRow))
			{
				message = Resources.CategoryConnectionControl_Error_in_rows;
				return false;
			}

			//no duplicate gen1-cats and in regvis,             
			if (_regvis)
			{
				var includedCats = new HashSet<Guid>();
				// Regional mode rejects a first-generation Guid that appears twice, unless the
				// later connection has no category.
				foreach (var item in _controlCategoryConnections)
				{
					if (includedCats.Contains(item.ControlCategoryGuid) && item.ControlCategory != null)
					{
						message = string.Format(Resources.CategoryConnectionControl_Duplicate_control_category, item.ControlCategory.Name);
						return false;
					}
					includedCats.Add(item.ControlCategoryGuid);
				}
			}
			else
			{
				// Outside regional mode the same first-generation category may repeat only with
				// disjoint second-generation sets: A→{X} with A→{Y} passes, while A→{X} with A→{X,
				// Y} fails.
				var mainCat2includedCats = new Dictionary<Guid, ISet<Guid>>();

				foreach (var item in _controlCategoryConnections)
				{
					ISet<Guid> gen2cats;

					if (mainCat2includedCats.TryGetValue(item.ControlCategoryGuid, out gen2cats) && item.ControlCategory != null &&
						 item.Generation2CategoriesGuids.Intersect(gen2cats).Any())
					{
						message = string.Format(Resources.CategoryConnectionControl_Duplicate_control_category, item.ControlCategory.Name);
						return false;
					}

					if (gen2cats != null)
					{
						foreach (var gen2guid in item.Generation2CategoriesGuids)
						{
							gen2cats.Add(gen2guid);
						}
					}
					else
					{
						mainCat2includedCats.Add(item.ControlCategoryGuid, new HashSet<Guid>(item.Generation2CategoriesGuids));
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Sums one area column over all rows; empty cells count as 0 and every value must lie
		/// within 0 to 100.
		/// </summary>
		private bool validateTargetArea(int columnIndex, out string message)
		{
			message = string.Empty;
			double area = 0.0;

			for (int i = 0; i < dataGridView1.Rows.Count; i++)
			{
				// Displayed values carry a "%" and may use a comma, so "12,5%" becomes "12.5"
				// before parsing.
				var val = dataGridView1[columnIndex, i].Value?.ToString().Replace("%", string.Empty).Replace(",", ".");
				if (val != null)
				{
					// Only a decimal point is allowed, so a minus sign or a thousands separator
					// fails to parse and gives the range message.
					if (!double.TryParse(val, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var res) || res < 0.0 || res > 100.0)
					{
						message = Resources.CategoryConnectionControl_Target_Area_Range;
						return false;
					}
					area += res;
				}
			}

			// The sum is rounded to the two decimals shown in the grid before it is compared with
			// 100, so for example 33.33 + 33.33 + 33.34 passes despite floating point rounding.
			if (Math.Abs(Math.Round(area, 2) - 100.0) > double.Epsilon)
			{
				message = Resources.CategoryConnectionControl_Target_Area_Sum;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Runs for every selection change of an editing combo, hooked in
		/// dataGridView1_EditingControlShowing.
		/// </summary>
		private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (dataGridView1.CurrentCell.ColumnIndex == _gen1Column.Index && dataGridView1.CurrentRow != null)
			{

				ControlCategoryConnection ControlCategoryConnection = dataGridView1.CurrentRow.Tag as ControlCategoryConnection;
				// When a first-generation category is picked for a connection with no second
				// generation yet, the same single category becomes its second generation.
				if (ControlCategoryConnection != null && ControlCategoryConnection.Generation2CategoriesGuids.Count == 0)
				{
					var cb = dataGridView1.EditingControl as DataGridViewComboBoxEditingControl;
					if (cb != null)
					{
						var cc = (ControlCategory)cb.SelectedItem;
						var conCat = addControlCategoryListToGen2Combo(new List<ControlCategory> { cc });

						ControlCategoryConnection.Generation2CategoriesGuids.Add(cc.Guid);

						// The handler is detached so that setting the cell does not run
						// dataGridView1_CellValueChanged and raise OnGridChanged for this
						// programmatic value.
						dataGridView1.CellValueChanged -= dataGridView1_CellValueChanged;
						dataGridView1.CurrentRow.Cells[_gen2Column.Index].Value = conCat;
						dataGridView1.CellValueChanged += dataGridView1_CellValueChanged;
					}
				}
			}

			if (dataGridView1.CurrentCell.ColumnIndex == _gen2Column.Index)
			{
				var cb = sender as ComboBox;
				// Index 0 is the multi-select prompt; the dialog starts with the row's current
				// second-generation Guids selected.
				if (cb != null && cb.SelectedIndex == 0)
				{
					var row = dataGridView1.CurrentRow;
					IEnumerable<Guid> gen2guids = null;
					if (row != null && row.Tag is ControlCategoryConnection)
					{
						var cc = (ControlCategoryConnection)row.Tag;
						gen2guids = cc.Generation2CategoriesGuids;
					}
					var d = new SelectControlCategory(_project, gen2guids, ControlCategoryType.Type_StandCategory, true);
					if (d.ShowDialog() == DialogResult.OK)
					{
						var selectedCats = d.SelectedControlCategories;
						var conCat = addControlCategoryListToGen2Combo(selectedCats, cb);
						// Setting SelectedItem moves the index away from 0, so the prompt is never
						// left as the chosen value.
						cb.SelectedItem = conCat;
					}
					else
					{
						// reset combo box value in case nothing selected in new dialog.
						if (row != null && row.Tag is ControlCategoryConnection)
						{
							var cc = (ControlCategoryConnection)row.Tag;
							var cat = cc.Generation2CategoriesGuids;

							// On cancel the combo goes back to the row's current second-generation
							// list.
							var conCat = addControlCategoryListToGen2Combo(categoriesFromGuids(cat), cb);
							cb.SelectedItem = conCat;
						}
					}
					d.Dispose();
				}
			}

			// Copies the current editing value into the row's connection and revalidates.
			writeValueToGrid(dataGridView1.CurrentCell.RowIndex, dataGridView1.CurrentCell.ColumnIndex);
			validate();
		}

		private void removeConnection(int rowindex)
		{
			_controlCategoryConnections.Remove((ControlCategoryConnection)dataGridView1.Rows[rowindex].Tag);
		}

		/*Last correct edit value is still in effect if validatingCell is cancelled */

		private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			//a bit special, we need to since we cannot cancel (then the edit is still in progress but we will not write the inputs
		   foreach (var areaTuple in _areaColumns)
			{
				// Values are not rejected: the cell is overwritten with a parsed value and the
				// edit continues.
				var areaCol = areaTuple.Item2;
				if (e.ColumnIndex == areaCol.Index)
				{
				
					double result;
					// Text that does not parse becomes 0; for example "12,5%" gives 12.5 and "abc"
					// gives 0.
					result = double.TryParse(e.FormattedValue.ToString().Replace("%", string.Empty).Replace(",", "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result) ? result : 0.0;
					// Passed to HMath.MinMax with the bounds 0 and 100, then written back, and
					// RefreshEdit shows it in the editor.
					result = HMath.MinMax(0.0, result, 100.0);
					((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Value = result;
					((DataGridView)sender).RefreshEdit();
				}
			}
		}

		private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			// Header row events have index -1 and carry no connection.
			if (e.RowIndex == -1)
			{
				return;
			}
			writeValueToGrid(e.RowIndex, e.ColumnIndex);
			onGridChanged();
		}

		/// <summary>
		/// Reads from the editing control rather than the cell, because the selected item may not
		/// yet be committed to the cell while editing.
		/// </summary>
		private void writeValueToGrid(int rowIndex, int colIndex)
		{
			ControlCategoryConnection cc = (ControlCategoryConnection)dataGridView1.Rows[rowIndex].Tag;

			if (colIndex == _gen1Column.Index)
			{
				//special editing mode stored the selected value in the editingcontrol. Read from there.
				var ccl = dataGridView1.EditingControl as DataGridViewComboBoxEditingControl;
				if (ccl != null && ccl.SelectedItem != null)
				{
					cc.ControlCategory = (ControlCategory)ccl.SelectedItem;
				}
			}
			 
			if (colIndex == _gen2Column.Index)
			{
				var ccl = dataGridView1.EditingControl as DataGridViewComboBoxEditingControl;
				// The prompt string at item 0 is not a ControlCategoryList, so selecting it
				// changes nothing here.
				if (ccl != null && ccl.SelectedItem != null && ccl.SelectedItem is ControlCategoryList)
				{
					cc.Generation2CategoriesGuids = ((ControlCategoryList)ccl.SelectedItem).List.Select(c => c.Guid).ToList();
				}
			}

			for (int i = 0; i < _areaColumns.Count; i++)
			{
				var tuple = _areaColumns[i];
				if (colIndex == tuple.Item2.Index)
				{
					// Area values are only copied while a text box editor is active; values set on
					// cells directly are not written here.
					var txt = dataGridView1.EditingControl as DataGridViewTextBoxEditingControl;
					if (txt != null && txt.EditingControlFormattedValue != null)
					{
						var area = txt.EditingControlFormattedValue.ToString().Replace("%", string.Empty).Replace(",", ".");
						// This parse uses the invariant culture, like validation; the list index i
						// matches the column's position in _areaColumns.
						cc.TargetAreaList[i] = double.TryParse(area, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double value) ? value : 0.0;
					}
				}
			}
		}

		private void dataGridView1_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
		{
			// Revalidates after a user deletes a row from the grid.
			validate();
		}

		private void dataGridView1_SelectionChanged(object sender, EventArgs e)
		{
			bool rowSelected = dataGridView1.CurrentRow != null;
			// Remove is enabled only while there is a current row.
			_removeButton.Enabled = rowSelected;
		}

		private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			// Only area columns (index 2 and up) with a non-blank value get a "%" appended.
			if (e.RowIndex < 0 || e.ColumnIndex < 2 || string.IsNullOrWhiteSpace(e.Value?.ToString()))
			{
				return;
			}

			e.Value = e.Value?.ToString() + "%";
			e.FormattingApplied = true;
		}

		private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			// The grid reuses editing controls, so the handler is removed before adding to keep a
			// single subscription.
			var combo = e.Control as ComboBox;
			if (combo != null)
			{
				combo.SelectedIndexChanged -= ComboBox_SelectedIndexChanged;
				combo.SelectedIndexChanged += ComboBox_SelectedIndexChanged;
			}

			var tb = e.Control as TextBox;
			if (tb != null)
			{
				// KeyPress is removed before it is added, so a reused text box keeps a single
				// subscription.
				tb.KeyPress -= InputHelper.KeyPress_ensureDecimal;
				tb.KeyPress += InputHelper.KeyPress_ensureDecimal;
				// The "%" added by CellFormatting is removed so the user edits just the number.
				tb.Text = tb.Text.Replace("%", string.Empty);
			}
		}

		/// <summary>
		/// The empty handler stops the grid from showing its default error dialog when a cell value
		/// cannot be used.
		/// </summary>
		private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
		}

		/// <summary>
		/// Removes each row that isRowEmpty reports, together with its connection.
		/// </summary>
		public void RemoveEmptyRows()
		{
			// The grid row indices are turned into row objects before removal, so that
			// removing items does not shift the indices still to be processed.
			var emptyRowIdxToCC = new List<DataGridViewRow>(GetEmptyRows().Select(i => dataGridView1.Rows[i]));
			foreach (var row in emptyRowIdxToCC)
			{
				_controlCategoryConnections.Remove((ControlCategoryConnection)row.Tag);
				dataGridView1.Rows.Remove(row);
			}
		}

		/// <summary>
		/// Returns rowindexes of non-validating rows.
		/// </summary>
		/// <returns>Rowindexes</returns>
		private ISet<int> GetEmptyRows()
		{
			// Collects the indices of rows that isRowEmpty reports as empty.
			var rows = new HashSet<int>();
			for (int i = 0; i < dataGridView1.RowCount; i++)
			{
				DataGridViewRow row = dataGridView1.Rows[i];
				if (isRowEmpty(row))
				{
					rows.Add(i);
				}
			}
			return rows;
		}

		/// <summary>
		/// A row counts as empty only when its connection has no category and, in regional mode, no
		/// area cell above 0, or otherwise no second-generation Guids.
		/// </summary>
		private bool isRowEmpty(DataGridViewRow row)
		{
			var asf = row.Tag as ControlCategoryConnection;

			if (asf != null && asf.ControlCategory == null)
			{
				bool isEmpty = false;
				if (_regvis)
				{
					bool empty = true;
					foreach (var item in _areaColumns)
					{
						var idx = item.Item2.Index;
						if (row.Cells[idx] != null && row.Cells[idx].Value != null)

						{
							// This parse uses the current culture, unlike the invariant parses
							// used for validation and writing.
							var f1 = double.TryParse(row.Cells[idx].Value.ToString(), out double f);
							if (f1 && f > 0)
							{
								empty = false;
								break;
							}
						}
					}
					isEmpty = empty;
				}
				else if (asf.Generation2CategoriesGuids.Count == 0)
				{
					isEmpty = true;
				}

				if (isEmpty)
				{
					return true;
				}
			}
			return false;
		}

		//Normal Dispose-stuff below
		//==========================
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			if (disposing)
			{
				// Detaches from the domain so it no longer calls into the disposed control;
				// removing a handler that was never added does nothing.
				_forestDomain.PeriodBreakpointsChanged -= onPeriodBreakpointsChanged;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls from resources and wires the grid events; _gen1Column and
		/// _gen2Column are added first, so they are columns 0 and 1.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			var resources = new ComponentResourceManager(typeof(CategoryConnectionControl));
			var columnHeaderStyle = new DataGridViewCellStyle();
			var cellStyle = new DataGridViewCellStyle();
			var rowHeaderStyle = new DataGridViewCellStyle();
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
			columnHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			columnHeaderStyle.BackColor = SystemColors.Control;
			columnHeaderStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			columnHeaderStyle.ForeColor = SystemColors.WindowText;
			columnHeaderStyle.SelectionBackColor = SystemColors.Highlight;
			columnHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
			columnHeaderStyle.WrapMode = DataGridViewTriState.True;
			dataGridView1.ColumnHeadersDefaultCellStyle = columnHeaderStyle;
			dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridView1.Columns.AddRange(new DataGridViewColumn[] { _gen1Column, _gen2Column });
			cellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			cellStyle.BackColor = SystemColors.Window;
			cellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			cellStyle.ForeColor = SystemColors.ControlText;
			cellStyle.SelectionBackColor = SystemColors.Highlight;
			cellStyle.SelectionForeColor = SystemColors.HighlightText;
			cellStyle.WrapMode = DataGridViewTriState.False;
			dataGridView1.DefaultCellStyle = cellStyle;
			dataGridView1.EditMode = DataGridViewEditMode.EditOnEnter;
			errorProvider1.SetError(dataGridView1, resources.GetString("dataGridView1.Error"));
			errorProvider1.SetIconAlignment(dataGridView1, (ErrorIconAlignment)resources.GetObject("dataGridView1.IconAlignment"));
			errorProvider1.SetIconPadding(dataGridView1, (int)resources.GetObject("dataGridView1.IconPadding"));
			dataGridView1.Name = "dataGridView1";
			rowHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			rowHeaderStyle.BackColor = SystemColors.Control;
			rowHeaderStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			rowHeaderStyle.ForeColor = SystemColors.WindowText;
			rowHeaderStyle.SelectionBackColor = SystemColors.Highlight;
			rowHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
			rowHeaderStyle.WrapMode = DataGridViewTriState.True;
			dataGridView1.RowHeadersDefaultCellStyle = rowHeaderStyle;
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
		/// One entry of the second-generation combo: a set of categories compared by Guid, shown by
		/// its joined names.
		/// </summary>
		private class ControlCategoryList : IEquatable<ControlCategoryList>, IEqualityComparer<ControlCategoryList>
		{
			private readonly IList<ControlCategory> _list;

			public ControlCategoryList(IList<ControlCategory> list)
			{
				_list = list;
			}

			public IList<ControlCategory> List => _list;

			public override string ToString()
			{
				return Name;
			}

			public string Name
			{
				get
				{
					// Names are joined with ", " and wrapped in brackets when there are two or
					// more, e.g. "[A, B]", while a single one shows as "A".
					var name = string.Join(", ", _list.Select(cc => cc.Name));
					if (_list.Count > 1)
					{
						name = $"[{name}]";
					}
					return name;
				}
			}

			/// <summary>
			/// Equal when both lists have the same count and every Guid of this list appears in the
			/// other, in any order.
			/// </summary>
			public bool Equals(ControlCategoryList other)
			{
				if (other == null || _list.Count != other._list.Count)
				{
					return false;
				}

				// does not matter what order the lists are stored, as long as the size are equal and both contain all control categories
				// of the respective lists.
				return _list.All(cc => other._list.Any(ccOther => cc.Guid == ccOther.Guid));
			}

			public bool Equals(ControlCategoryList x, ControlCategoryList y)
			{
				return x.Equals(y);
			}

			/// <summary>
			/// The hash joins the Guids in their stored order.
			/// </summary>
			public int GetHashCode(ControlCategoryList obj)
			{
				return string.Join("", obj._list.Select(o => o.Guid)).GetHashCode();
			}
		}

		/// <summary>
		/// Opens a dialog that accepts digits only; a positive integer is passed to the domain as a
		/// new breakpoint, and anything else confirmed with OK shows an error.
		/// </summary>
		private void _addPeriodButton_Click(object sender, EventArgs e)
		{
			var d = new TextInputDialog(Resources.CategoryConnectionControl_Add_Period_Title, Resources.CategoryConnectionControl_Add_Period_Text, InputHelper.KeyPress_ensureInteger);
			if (d.ShowDialog(this) == DialogResult.OK)
			{
				bool added = false;
				if (int.TryParse(d.InputText, out int val))
				{
					if (val > 0)
					{
						added = true;
						_forestDomain.AddPeriodBreakpoint(val); 
					} 
				}
				if (!added)
				{
					MessageBox.Show("Invalid period");
				}
			}
			d.Dispose();
		}

		private void _removePeriodButton_Click(object sender, EventArgs e)
		{
			// The dialog is offered only while more than one period remains.
			if (_forestDomain.NumberOfPeriodsInConnections > 1)
			{
				var d = new RemovePeriodDialog(_forestDomain);
				d.ShowDialog(this);
				d.Dispose();
			}
		}


		/// <summary>
		/// Forwards the BindingList's change notifications as OnGridChanged.
		/// </summary>
		private void onControlCategoryConnectionChanged(object sender, ListChangedEventArgs listChangedEventArgs)
		{
			// an object has been added or removed from the ControlCategoryConnections list
			onGridChanged();
		}
	}
}
