using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.UI
{
	/// <summary>
	/// Edits the cell values of a contingency table (the plot radius or plots per stand of each
	/// class of two stand properties) in a grid: the row classes down the side, the column classes
	/// across the top. A value must lie between MinValue and MaxValue, and be whole unless
	/// AllowDecimals is set; a cell that breaks this shows its error and keeps the old value.
	/// </summary>
	public class MatrixControl : UserControl
	{
		private ContingencyTable _matrix;
		private double _minValue;
		private double _maxValue = double.MaxValue;
		private bool _allowDecimals;

		private System.ComponentModel.IContainer components;
		private DataGridView _dataGridView;

		public MatrixControl()
		{
			InitializeComponent();
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ContingencyTable Matrix
		{
			get { return _matrix; }
			set
			{
				if (_matrix != null)
				{
					_matrix.PropertyChanged -= matrix_PropertyChanged;
				}
				_matrix = value;
				if (_matrix != null)
				{
					_matrix.PropertyChanged += matrix_PropertyChanged;
				}
				loadMatrix();
			}
		}

		public double MinValue
		{
			get { return _minValue; }
			set { _minValue = value; }
		}

		public double MaxValue
		{
			get { return _maxValue; }
			set { _maxValue = value; }
		}

		public bool AllowDecimals
		{
			get { return _allowDecimals; }
			set { _allowDecimals = value; }
		}

		/// <summary>
		/// True when every cell holds a value that the limits allow.
		/// </summary>
		public bool IsValid()
		{
			if (_matrix == null)
			{
				return true;
			}
			foreach (Cell cell in _matrix)
			{
				if (!cell.Value.HasValue || validate(cell.Value.Value) != null)
				{
					return false;
				}
			}
			return true;
		}

		private string validate(double value)
		{
			if (value < _minValue || value > _maxValue)
			{
				return string.Format("The value must lie between {0} and {1}", _minValue, _maxValue);
			}
			if (!_allowDecimals && Math.Abs(value - Math.Round(value)) > double.Epsilon)
			{
				return "The value must be a whole number";
			}
			return null;
		}

		/// <summary>
		/// A new number of classes rebuilds the table's cells, so the grid follows.
		/// </summary>
		private void matrix_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender == _matrix && e.PropertyName == "Cells")
			{
				loadMatrix();
			}
		}

		private void loadMatrix()
		{
			_dataGridView.Rows.Clear();
			_dataGridView.Columns.Clear();
			if (_matrix == null)
			{
				return;
			}

			foreach (string header in _matrix.Column.Headers)
			{
				DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
				column.HeaderText = header;
				column.SortMode = DataGridViewColumnSortMode.NotSortable;
				_dataGridView.Columns.Add(column);
			}
			for (int row = 0; row < _matrix.Row.Headers.Count; row++)
			{
				int index = _dataGridView.Rows.Add();
				_dataGridView.Rows[index].HeaderCell.Value = _matrix.Row.Headers[row];
				for (int column = 0; column < _matrix.Column.Headers.Count; column++)
				{
					double? value = _matrix[row, column].Value;
					_dataGridView.Rows[index].Cells[column].Value = value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
				}
			}
			_dataGridView.AutoResizeRowHeadersWidth(DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders);
		}

		private void _dataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (_matrix == null)
			{
				return;
			}
			string text = Convert.ToString(e.FormattedValue).Trim();
			double value;
			string error = null;
			if (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
			{
				error = "The value must be a number";
			}
			else
			{
				error = validate(value);
			}
			_dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = error ?? string.Empty;
			if (error == null)
			{
				_matrix[e.RowIndex, e.ColumnIndex].Value = value;
			}
			else
			{
				_dataGridView.CancelEdit();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_matrix != null)
				{
					_matrix.PropertyChanged -= matrix_PropertyChanged;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MatrixControl));
			this._dataGridView = new System.Windows.Forms.DataGridView();
			((System.ComponentModel.ISupportInitialize)(this._dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// _dataGridView
			// 
			this._dataGridView.AllowUserToAddRows = false;
			this._dataGridView.AllowUserToDeleteRows = false;
			this._dataGridView.AllowUserToResizeRows = false;
			this._dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this._dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
			resources.ApplyResources(this._dataGridView, "_dataGridView");
			this._dataGridView.Name = "_dataGridView";
			this._dataGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this._dataGridView_CellValidating);
			// 
			// MatrixControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._dataGridView);
			this.Name = "MatrixControl";
			((System.ComponentModel.ISupportInitialize)(this._dataGridView)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
