/*
 * Shows a grid with one row per stratum of a Stratification, ordered by stratum number, and lets
 * the user edit each stratum's desired number of samples, the overall desired total and the
 * allocation mode. SetStratification stores the model and calls loadStrata, which rebuilds the
 * grid, the total spinner and the summary; cell edits, allocation and sampling all write to the
 * model and then reload. The _loading flag is shared between loadStrata and the change handlers so
 * that values written during a reload are not treated as user edits.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.UI
{
	/// <summary>
	/// Lists the strata of all domains with their stands, areas, totals and number of stands to
	/// sample, which can be edited. The desired total of sample stands is allocated over the strata
	/// (in proportion to their totals, or optimally by their variance), and the sample stands are
	/// drawn.
	/// </summary>
	public class StrataOverviewControl : UserControl
	{
		private Stratification _stratification;
		/// <summary>
		/// True only while loadStrata fills the controls; both change handlers check it and do
		/// nothing while it is set.
		/// </summary>
		private bool _loading;

		private System.ComponentModel.IContainer components;
		private DataGridView _strataDataGridView;
		private DataGridViewTextBoxColumn _stratumColumn;
		private DataGridViewTextBoxColumn _domainColumn;
		private DataGridViewTextBoxColumn _standsColumn;
		private DataGridViewTextBoxColumn _productiveAreaColumn;
		private DataGridViewTextBoxColumn _totalColumn;
		private DataGridViewTextBoxColumn _desiredNoOfSamplesColumn;
		private DataGridViewTextBoxColumn _sampledStandsColumn;
		private Label _desiredTotalLabel;
		private NumericUpDown _desiredTotalNumericUpDown;
		private Label _allocationLabel;
		private ComboBox _allocationComboBox;
		private Button _allocateButton;
		private Button _sampleStandsButton;
		private Label _summaryLabel;

		public StrataOverviewControl()
		{
			InitializeComponent();
			// The combo holds the AllocationMode values themselves, so _allocateButton_Click can
			// cast SelectedItem straight back, and index 0 makes Proportional the starting choice.
			_allocationComboBox.Items.AddRange(new object[] { Stratification.AllocationMode.Proportional, Stratification.AllocationMode.Optimal });
			_allocationComboBox.SelectedIndex = 0;
		}

		internal void SetStratification(Stratification stratification)
		{
			_stratification = stratification;
			loadStrata();
		}

		private void loadStrata()
		{
			_loading = true;
			try
			{
				_strataDataGridView.Rows.Clear();
				if (_stratification == null)
				{
					return;
				}
				foreach (Stratum stratum in _stratification.Strata.OrderBy(s => s.StratumNo))
				{
					// A NaN total and a null desired count are both shown as empty cells; an empty
					// desired cell is mapped back to null by the cell handler.
					int index = _strataDataGridView.Rows.Add(stratum.StratumNo, stratum.DomainName, stratum.NoOfStands,
						stratum.ProductiveArea.ToString("0.0", CultureInfo.CurrentCulture),
						double.IsNaN(stratum.Total) ? string.Empty : stratum.Total.ToString("0.0", CultureInfo.CurrentCulture),
						stratum.DesiredNoOfSamples.HasValue ? stratum.DesiredNoOfSamples.Value.ToString(CultureInfo.CurrentCulture) : string.Empty,
						stratum.SampledStands.Count);
					DataGridViewRow row = _strataDataGridView.Rows[index];
					// The Stratum is kept in the row's Tag so the cell handler gets it back
					// without a lookup by number.
					row.Tag = stratum;
					row.Cells[_stratumColumn.Index].Style.BackColor = stratum.Color;
				}
				// A null desired total is shown as 0, and the spinner handler turns 0 back into
				// null, so the two agree.
				_desiredTotalNumericUpDown.Value = _stratification.DesiredTotalNoOfSamples ?? 0;
				_summaryLabel.Text = string.Format(CultureInfo.CurrentCulture, "{0} stands in the register, {1} sampled. Total {2:0.0}, expected standard error {3:0.00}",
					_stratification.Stands.Count, _stratification.GetSampledStands().Count, _stratification.Total, _stratification.ExpectedStandardError);
			}
			finally
			{
				_loading = false;
			}
		}

		private void _strataDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			// Ignores header-row events (index -1) and every column but the editable
			// desired-samples one.
			if (_loading || e.RowIndex < 0 || e.ColumnIndex != _desiredNoOfSamplesColumn.Index)
			{
				return;
			}
			DataGridViewRow row = _strataDataGridView.Rows[e.RowIndex];
			Stratum stratum = (Stratum)row.Tag;
			string text = Convert.ToString(row.Cells[e.ColumnIndex].Value).Trim();
			int value;
			// Example: "" sets null and "12" sets 12, but "abc" or "-3" leaves the stratum
			// unchanged, and the reload below puts the old value back in the cell.
			if (text.Length == 0)
			{
				stratum.DesiredNoOfSamples = null;
			}
			else if (int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value) && value >= 0)
			{
				stratum.DesiredNoOfSamples = value;
			}
			// The reload is deferred with BeginInvoke so the rows are not cleared while the grid
			// is still raising its own cell-change event.
			BeginInvoke(new MethodInvoker(loadStrata));
		}

		private void _desiredTotalNumericUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (!_loading && _stratification != null)
			{
				// Example: a spinner value of 40 stores 40, while 0 stores null.
				_stratification.DesiredTotalNoOfSamples = _desiredTotalNumericUpDown.Value > 0 ? (int?)_desiredTotalNumericUpDown.Value : null;
			}
		}

		private void _allocateButton_Click(object sender, EventArgs e)
		{
			if (_stratification == null)
			{
				return;
			}
			_stratification.AllocateNoOfSampleStandsPerStratum((Stratification.AllocationMode)_allocationComboBox.SelectedItem);
			// Reloads so the newly allocated counts per stratum and the new summary are shown.
			loadStrata();
		}

		private void _sampleStandsButton_Click(object sender, EventArgs e)
		{
			if (_stratification == null)
			{
				return;
			}
			string message;
			// Sampling runs only when this check passes; otherwise its message is shown as a
			// warning and nothing changes.
			if (!_stratification.IsSampleStandsPossible(out message))
			{
				MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			_stratification.SampleStands();
			loadStrata();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StrataOverviewControl));
			this._strataDataGridView = new System.Windows.Forms.DataGridView();
			this._stratumColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._domainColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._standsColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._productiveAreaColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._totalColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._desiredNoOfSamplesColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._sampledStandsColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._desiredTotalLabel = new System.Windows.Forms.Label();
			this._desiredTotalNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this._allocationLabel = new System.Windows.Forms.Label();
			this._allocationComboBox = new System.Windows.Forms.ComboBox();
			this._allocateButton = new System.Windows.Forms.Button();
			this._sampleStandsButton = new System.Windows.Forms.Button();
			this._summaryLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this._strataDataGridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._desiredTotalNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// _strataDataGridView
			// 
			this._strataDataGridView.AllowUserToAddRows = false;
			this._strataDataGridView.AllowUserToDeleteRows = false;
			this._strataDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this._strataDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this._strataDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this._stratumColumn,
			this._domainColumn,
			this._standsColumn,
			this._productiveAreaColumn,
			this._totalColumn,
			this._desiredNoOfSamplesColumn,
			this._sampledStandsColumn});
			resources.ApplyResources(this._strataDataGridView, "_strataDataGridView");
			this._strataDataGridView.Name = "_strataDataGridView";
			this._strataDataGridView.RowHeadersVisible = false;
			this._strataDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this._strataDataGridView_CellValueChanged);
			// 
			// _stratumColumn
			// 
			resources.ApplyResources(this._stratumColumn, "_stratumColumn");
			this._stratumColumn.Name = "_stratumColumn";
			this._stratumColumn.ReadOnly = true;
			// 
			// _domainColumn
			// 
			resources.ApplyResources(this._domainColumn, "_domainColumn");
			this._domainColumn.Name = "_domainColumn";
			this._domainColumn.ReadOnly = true;
			// 
			// _standsColumn
			// 
			resources.ApplyResources(this._standsColumn, "_standsColumn");
			this._standsColumn.Name = "_standsColumn";
			this._standsColumn.ReadOnly = true;
			// 
			// _productiveAreaColumn
			// 
			resources.ApplyResources(this._productiveAreaColumn, "_productiveAreaColumn");
			this._productiveAreaColumn.Name = "_productiveAreaColumn";
			this._productiveAreaColumn.ReadOnly = true;
			// 
			// _totalColumn
			// 
			resources.ApplyResources(this._totalColumn, "_totalColumn");
			this._totalColumn.Name = "_totalColumn";
			this._totalColumn.ReadOnly = true;
			// 
			// _desiredNoOfSamplesColumn
			// 
			resources.ApplyResources(this._desiredNoOfSamplesColumn, "_desiredNoOfSamplesColumn");
			this._desiredNoOfSamplesColumn.Name = "_desiredNoOfSamplesColumn";
			// 
			// _sampledStandsColumn
			// 
			resources.ApplyResources(this._sampledStandsColumn, "_sampledStandsColumn");
			this._sampledStandsColumn.Name = "_sampledStandsColumn";
			this._sampledStandsColumn.ReadOnly = true;
			// 
			// _desiredTotalLabel
			// 
			resources.ApplyResources(this._desiredTotalLabel, "_desiredTotalLabel");
			this._desiredTotalLabel.Name = "_desiredTotalLabel";
			// 
			// _desiredTotalNumericUpDown
			// 
			this._desiredTotalNumericUpDown.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
			resources.ApplyResources(this._desiredTotalNumericUpDown, "_desiredTotalNumericUpDown");
			this._desiredTotalNumericUpDown.Name = "_desiredTotalNumericUpDown";
			this._desiredTotalNumericUpDown.ValueChanged += new System.EventHandler(this._desiredTotalNumericUpDown_ValueChanged);
			// 
			// _allocationLabel
			// 
			resources.ApplyResources(this._allocationLabel, "_allocationLabel");
			this._allocationLabel.Name = "_allocationLabel";
			// 
			// _allocationComboBox
			// 
			this._allocationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this._allocationComboBox, "_allocationComboBox");
			this._allocationComboBox.Name = "_allocationComboBox";
			// 
			// _allocateButton
			// 
			resources.ApplyResources(this._allocateButton, "_allocateButton");
			this._allocateButton.Name = "_allocateButton";
			this._allocateButton.UseVisualStyleBackColor = true;
			this._allocateButton.Click += new System.EventHandler(this._allocateButton_Click);
			// 
			// _sampleStandsButton
			// 
			resources.ApplyResources(this._sampleStandsButton, "_sampleStandsButton");
			this._sampleStandsButton.Name = "_sampleStandsButton";
			this._sampleStandsButton.UseVisualStyleBackColor = true;
			this._sampleStandsButton.Click += new System.EventHandler(this._sampleStandsButton_Click);
			// 
			// _summaryLabel
			// 
			resources.ApplyResources(this._summaryLabel, "_summaryLabel");
			this._summaryLabel.Name = "_summaryLabel";
			// 
			// StrataOverviewControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._strataDataGridView);
			this.Controls.Add(this._desiredTotalLabel);
			this.Controls.Add(this._desiredTotalNumericUpDown);
			this.Controls.Add(this._allocationLabel);
			this.Controls.Add(this._allocationComboBox);
			this.Controls.Add(this._allocateButton);
			this.Controls.Add(this._sampleStandsButton);
			this.Controls.Add(this._summaryLabel);
			this.Name = "StrataOverviewControl";
			((System.ComponentModel.ISupportInitialize)(this._strataDataGridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._desiredTotalNumericUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
