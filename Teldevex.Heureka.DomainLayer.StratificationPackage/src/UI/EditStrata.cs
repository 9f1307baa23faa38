/*
 * Shows one domain's contingency table as a grid and lets the user change how its stands are
 * classed and which strata its cells belong to. SetStratification must be called first; it
 * subscribes to the stratification and fills the domain list, and choosing a domain loads it.
 * loadDomain rebuilds the classing controls, the grid and the strata list from the table. Every
 * edit writes to the table, a stratum or a cell first and then calls loadDomain again, so the grid
 * always matches the model. The _loading flag keeps the change handlers from writing back while
 * loadDomain sets the controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.UI
{
	/// <summary>
	/// Forms the strata of one domain at a time. The domain's table classes its stands by two stand
	/// properties (class width and number of classes for each); each cell shows how many stands it
	/// holds, and takes the colour of its stratum. Strata are made and deleted here, and the selected
	/// cells are given to, or taken from, the selected stratum.
	/// </summary>
	public class EditStrata : UserControl
	{
		private Stratification _stratification;
		private StratificationDomain _domain;
		/// <summary>
		/// True only while loadDomain is filling controls, whose change events would otherwise
		/// write the same values back to the table.
		/// </summary>
		private bool _loading;

		private System.ComponentModel.IContainer components;
		private Label _domainLabel;
		private ComboBox _domainComboBox;
		private Label _rowPropertyLabel;
		private ComboBox _rowPropertyComboBox;
		private Label _rowClassWidthLabel;
		private NumericUpDown _rowClassWidthNumericUpDown;
		private Label _rowClassesLabel;
		private NumericUpDown _rowClassesNumericUpDown;
		private Label _columnPropertyLabel;
		private ComboBox _columnPropertyComboBox;
		private Label _columnClassWidthLabel;
		private NumericUpDown _columnClassWidthNumericUpDown;
		private Label _columnClassesLabel;
		private NumericUpDown _columnClassesNumericUpDown;
		private DataGridView _cellsDataGridView;
		private ListBox _strataListBox;
		private Button _newStratumButton;
		private Button _deleteStratumButton;
		private Button _assignCellsButton;
		private Button _clearCellsButton;

		public EditStrata()
		{
			InitializeComponent();
			// The stand properties a table can class stands by: the numeric ones of StandObjectData.
			string[] properties = typeof(StandObjectData).GetProperties()
				.Where(p => p.DeclaringType == typeof(StandObjectData) && isNumeric(p.PropertyType))
				.Select(p => p.Name).OrderBy(n => n).ToArray();
			// Both boxes hold the same property names, and loadDomain selects a table's property
			// by its name.
			_rowPropertyComboBox.Items.AddRange(properties);
			_columnPropertyComboBox.Items.AddRange(properties);
		}

		private static bool isNumeric(Type type)
		{
			Type t = Nullable.GetUnderlyingType(type) ?? type;
			// Only properties declared on StandObjectData itself are offered, not inherited ones,
			// and only those of a numeric type.
			return t == typeof(double) || t == typeof(int) || t == typeof(float);
		}

		internal void SetStratification(Stratification stratification)
		{
			// The old stratification is unsubscribed, so its domain changes no longer reload this
			// control; a null argument fails at the subscription.
			if (_stratification != null)
			{
				_stratification.PropertyChanged -= _stratification_PropertyChanged;
			}
			_stratification = stratification;
			_stratification.PropertyChanged += _stratification_PropertyChanged;
			loadDomains();
		}

		private void _stratification_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender == _stratification && e.PropertyName == "Domains")
			{
				loadDomains();
			}
		}

		/// <summary>
		/// The domains change on the domain page, so the list is read again whenever it may differ.
		/// </summary>
		private void loadDomains()
		{
			// The current domain is saved before the items are cleared, since clearing can change
			// the selection and through it _domain; it is kept when still present, else the first
			// domain, or none.
			StratificationDomain selected = _domain;
			_domainComboBox.Items.Clear();
			foreach (StratificationDomain domain in _stratification.DomainList)
			{
				_domainComboBox.Items.Add(domain);
			}
			_domainComboBox.SelectedItem = _stratification.DomainList.Contains(selected) ? selected : _stratification.DomainList.FirstOrDefault();
		}

		private void _domainComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// When nothing is selected this is null, and loadDomain then only empties the grid and
			// strata list.
			_domain = _domainComboBox.SelectedItem as StratificationDomain;
			loadDomain();
		}

		private void loadDomain()
		{
			// The finally block resets the flag on every exit, including the early return for no
			// domain.
			_loading = true;
			try
			{
				_cellsDataGridView.Rows.Clear();
				_cellsDataGridView.Columns.Clear();
				_strataListBox.DataSource = null;
				if (_domain == null)
				{
					return;
				}
				ContingencyTable table = _domain.Table;
				// Each table value must lie within its control's Minimum and Maximum set in
				// InitializeComponent (at most 20 classes), or setting it throws.
				_rowPropertyComboBox.SelectedItem = table.Row.Property.Property.Name;
				_rowClassWidthNumericUpDown.Value = (decimal)table.Row.ClassWidth;
				_rowClassesNumericUpDown.Value = table.Row.NumberOfClasses;
				_columnPropertyComboBox.SelectedItem = table.Column.Property.Property.Name;
				_columnClassWidthNumericUpDown.Value = (decimal)table.Column.ClassWidth;
				_columnClassesNumericUpDown.Value = table.Column.NumberOfClasses;

				// The grid has one column per column header and one row per row header, and cells
				// are looked up as table[row, column] by header position; sorting is off so grid
				// order stays table order.
				foreach (string header in table.Column.Headers)
				{
					DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
					column.HeaderText = header;
					column.SortMode = DataGridViewColumnSortMode.NotSortable;
					_cellsDataGridView.Columns.Add(column);
				}
				for (int row = 0; row < table.Row.Headers.Count; row++)
				{
					int index = _cellsDataGridView.Rows.Add();
					_cellsDataGridView.Rows[index].HeaderCell.Value = table.Row.Headers[row];
					for (int column = 0; column < table.Column.Headers.Count; column++)
					{
						Cell cell = table[row, column];
						DataGridViewCell gridCell = _cellsDataGridView.Rows[index].Cells[column];
						// A cell with no count shows 0, and the Tag keeps the cell so
						// selectedCells can map the grid selection back to it.
						gridCell.Value = cell.NoOfStands.GetValueOrDefault();
						gridCell.Tag = cell;
						Stratum stratum = cell.Stratum;
						gridCell.Style.BackColor = stratum == null ? SystemColors.Window : stratum.Color;
						gridCell.ToolTipText = stratum == null ? string.Empty : "Stratum " + stratum.StratumNo;
					}
				}
				// The grid selects a cell by default, and clearing that keeps the assign and clear
				// buttons from acting on a cell the user never chose.
				_cellsDataGridView.ClearSelection();
				_strataListBox.DataSource = _domain.StrataList.Where(s => !s.AutoGenerated).ToList();
				_strataListBox.DisplayMember = "StratumNo";
			}
			finally
			{
				_loading = false;
			}
		}

		/// <summary>
		/// One handler serves all six classing controls and the sender decides which table setting
		/// changes; example: raising the row classes from 5 to 6 sets NumberOfClasses to 6 and the
		/// reload shows six rows.
		/// </summary>
		private void classes_ValueChanged(object sender, EventArgs e)
		{
			if (_loading || _domain == null)
			{
				return;
			}
			ContingencyTable table = _domain.Table;
			if (sender == _rowPropertyComboBox)
			{
				table.Row.Property = ResultProperty.CreateResultProperty(typeof(StandObjectData), (string)_rowPropertyComboBox.SelectedItem);
			}
			else if (sender == _rowClassWidthNumericUpDown)
			{
				table.Row.ClassWidth = (double)_rowClassWidthNumericUpDown.Value;
			}
			else if (sender == _rowClassesNumericUpDown)
			{
				table.Row.NumberOfClasses = (int)_rowClassesNumericUpDown.Value;
			}
			else if (sender == _columnPropertyComboBox)
			{
				table.Column.Property = ResultProperty.CreateResultProperty(typeof(StandObjectData), (string)_columnPropertyComboBox.SelectedItem);
			}
			else if (sender == _columnClassWidthNumericUpDown)
			{
				table.Column.ClassWidth = (double)_columnClassWidthNumericUpDown.Value;
			}
			else if (sender == _columnClassesNumericUpDown)
			{
				table.Column.NumberOfClasses = (int)_columnClassesNumericUpDown.Value;
			}
			loadDomain();
		}

		private void _newStratumButton_Click(object sender, EventArgs e)
		{
			if (_domain != null)
			{
				// The list is rebuilt by the reload, so the new stratum is selected only
				// afterwards.
				Stratum stratum = _domain.NewStratum();
				loadDomain();
				_strataListBox.SelectedItem = stratum;
			}
		}

		private void _deleteStratumButton_Click(object sender, EventArgs e)
		{
			Stratum stratum = _strataListBox.SelectedItem as Stratum;
			if (_domain != null && stratum != null)
			{
				_domain.RemoveStratum(stratum);
				loadDomain();
			}
		}

		private IEnumerable<Cell> selectedCells()
		{
			// The selection is copied to a list, and grid cells without a table cell in their Tag
			// are skipped.
			return _cellsDataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.Tag as Cell).Where(c => c != null).ToList();
		}

		private void _assignCellsButton_Click(object sender, EventArgs e)
		{
			Stratum stratum = _strataListBox.SelectedItem as Stratum;
			if (stratum == null)
			{
				return;
			}
			foreach (Cell cell in selectedCells())
			{
				// The cell leaves its old stratum first so it is never held by two; reassigning to
				// the same stratum removes it and adds it back.
				Stratum old = cell.Stratum;
				if (old != null)
				{
					old.RemoveCell(cell);
				}
				// The Stratum setter throws ArgumentException when the stratum's domain is not the
				// table's owner.
				cell.Stratum = stratum;
				stratum.AddCell(cell);
			}
			loadDomain();
		}

		private void _clearCellsButton_Click(object sender, EventArgs e)
		{
			// Cells that have no stratum are skipped.
			foreach (Cell cell in selectedCells())
			{
				Stratum old = cell.Stratum;
				if (old != null)
				{
					cell.Stratum = null;
					old.RemoveCell(cell);
				}
			}
			loadDomain();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_stratification != null)
				{
					// Unsubscribing stops the stratification from calling loadDomain on a disposed
					// control.
					_stratification.PropertyChanged -= _stratification_PropertyChanged;
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditStrata));
			this._domainLabel = new System.Windows.Forms.Label();
			this._domainComboBox = new System.Windows.Forms.ComboBox();
			this._rowPropertyLabel = new System.Windows.Forms.Label();
			this._rowPropertyComboBox = new System.Windows.Forms.ComboBox();
			this._rowClassWidthLabel = new System.Windows.Forms.Label();
			this._rowClassWidthNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this._rowClassesLabel = new System.Windows.Forms.Label();
			this._rowClassesNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this._columnPropertyLabel = new System.Windows.Forms.Label();
			this._columnPropertyComboBox = new System.Windows.Forms.ComboBox();
			this._columnClassWidthLabel = new System.Windows.Forms.Label();
			this._columnClassWidthNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this._columnClassesLabel = new System.Windows.Forms.Label();
			this._columnClassesNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this._cellsDataGridView = new System.Windows.Forms.DataGridView();
			this._strataListBox = new System.Windows.Forms.ListBox();
			this._newStratumButton = new System.Windows.Forms.Button();
			this._deleteStratumButton = new System.Windows.Forms.Button();
			this._assignCellsButton = new System.Windows.Forms.Button();
			this._clearCellsButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this._rowClassWidthNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._rowClassesNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._columnClassWidthNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._columnClassesNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._cellsDataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// _domainLabel
			// 
			resources.ApplyResources(this._domainLabel, "_domainLabel");
			this._domainLabel.Name = "_domainLabel";
			// 
			// _domainComboBox
			// 
			this._domainComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this._domainComboBox, "_domainComboBox");
			this._domainComboBox.Name = "_domainComboBox";
			this._domainComboBox.SelectedIndexChanged += new System.EventHandler(this._domainComboBox_SelectedIndexChanged);
			// 
			// _rowPropertyLabel
			// 
			resources.ApplyResources(this._rowPropertyLabel, "_rowPropertyLabel");
			this._rowPropertyLabel.Name = "_rowPropertyLabel";
			// 
			// _rowPropertyComboBox
			// 
			this._rowPropertyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this._rowPropertyComboBox, "_rowPropertyComboBox");
			this._rowPropertyComboBox.Name = "_rowPropertyComboBox";
			this._rowPropertyComboBox.SelectedIndexChanged += new System.EventHandler(this.classes_ValueChanged);
			// 
			// _rowClassWidthLabel
			// 
			resources.ApplyResources(this._rowClassWidthLabel, "_rowClassWidthLabel");
			this._rowClassWidthLabel.Name = "_rowClassWidthLabel";
			// 
			// _rowClassWidthNumericUpDown
			// 
			this._rowClassWidthNumericUpDown.DecimalPlaces = 1;
			this._rowClassWidthNumericUpDown.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
			this._rowClassWidthNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
			resources.ApplyResources(this._rowClassWidthNumericUpDown, "_rowClassWidthNumericUpDown");
			this._rowClassWidthNumericUpDown.Name = "_rowClassWidthNumericUpDown";
			this._rowClassWidthNumericUpDown.ValueChanged += new System.EventHandler(this.classes_ValueChanged);
			// 
			// _rowClassesLabel
			// 
			resources.ApplyResources(this._rowClassesLabel, "_rowClassesLabel");
			this._rowClassesLabel.Name = "_rowClassesLabel";
			// 
			// _rowClassesNumericUpDown
			// 
			this._rowClassesNumericUpDown.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
			this._rowClassesNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			resources.ApplyResources(this._rowClassesNumericUpDown, "_rowClassesNumericUpDown");
			this._rowClassesNumericUpDown.Name = "_rowClassesNumericUpDown";
			this._rowClassesNumericUpDown.ValueChanged += new System.EventHandler(this.classes_ValueChanged);
			// 
			// _columnPropertyLabel
			// 
			resources.ApplyResources(this._columnPropertyLabel, "_columnPropertyLabel");
			this._columnPropertyLabel.Name = "_columnPropertyLabel";
			// 
			// _columnPropertyComboBox
			// 
			this._columnPropertyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this._columnPropertyComboBox, "_columnPropertyComboBox");
			this._columnPropertyComboBox.Name = "_columnPropertyComboBox";
			this._columnPropertyComboBox.SelectedIndexChanged += new System.EventHandler(this.classes_ValueChanged);
			// 
			// _columnClassWidthLabel
			// 
			resources.ApplyResources(this._columnClassWidthLabel, "_columnClassWidthLabel");
			this._columnClassWidthLabel.Name = "_columnClassWidthLabel";
			// 
			// _columnClassWidthNumericUpDown
			// 
			this._columnClassWidthNumericUpDown.DecimalPlaces = 1;
			this._columnClassWidthNumericUpDown.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
			this._columnClassWidthNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
			resources.ApplyResources(this._columnClassWidthNumericUpDown, "_columnClassWidthNumericUpDown");
			this._columnClassWidthNumericUpDown.Name = "_columnClassWidthNumericUpDown";
			this._columnClassWidthNumericUpDown.ValueChanged += new System.EventHandler(this.classes_ValueChanged);
			// 
			// _columnClassesLabel
			// 
			resources.ApplyResources(this._columnClassesLabel, "_columnClassesLabel");
			this._columnClassesLabel.Name = "_columnClassesLabel";
			// 
			// _columnClassesNumericUpDown
			// 
			this._columnClassesNumericUpDown.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
			this._columnClassesNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			resources.ApplyResources(this._columnClassesNumericUpDown, "_columnClassesNumericUpDown");
			this._columnClassesNumericUpDown.Name = "_columnClassesNumericUpDown";
			this._columnClassesNumericUpDown.ValueChanged += new System.EventHandler(this.classes_ValueChanged);
			// 
			// _cellsDataGridView
			// 
			this._cellsDataGridView.AllowUserToAddRows = false;
			this._cellsDataGridView.AllowUserToDeleteRows = false;
			this._cellsDataGridView.AllowUserToResizeRows = false;
			this._cellsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this._cellsDataGridView.ReadOnly = true;
			this._cellsDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
			resources.ApplyResources(this._cellsDataGridView, "_cellsDataGridView");
			this._cellsDataGridView.Name = "_cellsDataGridView";
			// 
			// _strataListBox
			// 
			resources.ApplyResources(this._strataListBox, "_strataListBox");
			this._strataListBox.Name = "_strataListBox";
			// 
			// _newStratumButton
			// 
			resources.ApplyResources(this._newStratumButton, "_newStratumButton");
			this._newStratumButton.Name = "_newStratumButton";
			this._newStratumButton.UseVisualStyleBackColor = true;
			this._newStratumButton.Click += new System.EventHandler(this._newStratumButton_Click);
			// 
			// _deleteStratumButton
			// 
			resources.ApplyResources(this._deleteStratumButton, "_deleteStratumButton");
			this._deleteStratumButton.Name = "_deleteStratumButton";
			this._deleteStratumButton.UseVisualStyleBackColor = true;
			this._deleteStratumButton.Click += new System.EventHandler(this._deleteStratumButton_Click);
			// 
			// _assignCellsButton
			// 
			resources.ApplyResources(this._assignCellsButton, "_assignCellsButton");
			this._assignCellsButton.Name = "_assignCellsButton";
			this._assignCellsButton.UseVisualStyleBackColor = true;
			this._assignCellsButton.Click += new System.EventHandler(this._assignCellsButton_Click);
			// 
			// _clearCellsButton
			// 
			resources.ApplyResources(this._clearCellsButton, "_clearCellsButton");
			this._clearCellsButton.Name = "_clearCellsButton";
			this._clearCellsButton.UseVisualStyleBackColor = true;
			this._clearCellsButton.Click += new System.EventHandler(this._clearCellsButton_Click);
			// 
			// EditStrata
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._domainLabel);
			this.Controls.Add(this._domainComboBox);
			this.Controls.Add(this._rowPropertyLabel);
			this.Controls.Add(this._rowPropertyComboBox);
			this.Controls.Add(this._rowClassWidthLabel);
			this.Controls.Add(this._rowClassWidthNumericUpDown);
			this.Controls.Add(this._rowClassesLabel);
			this.Controls.Add(this._rowClassesNumericUpDown);
			this.Controls.Add(this._columnPropertyLabel);
			this.Controls.Add(this._columnPropertyComboBox);
			this.Controls.Add(this._columnClassWidthLabel);
			this.Controls.Add(this._columnClassWidthNumericUpDown);
			this.Controls.Add(this._columnClassesLabel);
			this.Controls.Add(this._columnClassesNumericUpDown);
			this.Controls.Add(this._cellsDataGridView);
			this.Controls.Add(this._strataListBox);
			this.Controls.Add(this._newStratumButton);
			this.Controls.Add(this._deleteStratumButton);
			this.Controls.Add(this._assignCellsButton);
			this.Controls.Add(this._clearCellsButton);
			this.Name = "EditStrata";
			((System.ComponentModel.ISupportInitialize)(this._rowClassWidthNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._rowClassesNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._columnClassWidthNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._columnClassesNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._cellsDataGridView)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
