/*
 * Lists stratifications in a read-only grid where one full row can be selected at a time. A
 * hosting designer can supply the StratificationManager through SetManager. Otherwise
 * LoadSampleDesigns fetches one from the service locator, binds the manager's list and rebuilds
 * five columns. SelectedStratification then reads the bound object behind the selected row. The
 * grid stays empty until LoadSampleDesigns is called.
 */
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using System.Data.Common;
using Teldevex.Heureka.BaseLayer.Services;
using MultiLang;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.UI
{
	public class SampleDesignListControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Set either by SetManager or lazily by LoadSampleDesigns, and kept for later reloads.
		/// </summary>
		private StratificationManager _manager;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.DataGridView _dataGridView1;

		public SampleDesignListControl()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Internal method which should only be used when the SDListControl is part
		/// of a SampleDesigner instance. When the SampleDesigner ListView is clicked,
		/// the events will call this method to set a correct StratificationManager
		/// </summary>
		/// <param name="stratificationManager"></param>
		internal void SetManager(StratificationManager stratificationManager)
		{
			_manager = stratificationManager;
		}

		public Stratification SelectedStratification
		{
			get
			{
				// MultiSelect is false and selection is by full row, so at most one row can be
				// selected; null means nothing is selected.
				if(this._dataGridView1.SelectedRows.Count>0)
				{
					return (Stratification)this._dataGridView1.SelectedRows[0].DataBoundItem;
				}
				else
				{
					return null;
				}
			}
		}

		public void LoadSampleDesigns()
		{
			// The service lookup only happens when SetManager was not called before the first
			// load.
			if (_manager == null)
				_manager = (StratificationManager)Service<ISampleDesignService>.Get();
			try
			{
				// Turned off before binding so the grid does not make a column for every property;
				// the columns built below are the only ones shown.
				this._dataGridView1.AutoGenerateColumns = false;
				this._dataGridView1.DataSource = _manager.ListStratifications();
				this._dataGridView1.AllowUserToResizeRows = false;

				// Clearing first lets LoadSampleDesigns be called again without adding duplicate
				// columns.
				this._dataGridView1.Columns.Clear();

				DataGridViewTextBoxColumn descCol = new DataGridViewTextBoxColumn();
				// Description takes the remaining width, while the other columns size to their
				// headers.
				descCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				descCol.DataPropertyName = "Description";
				descCol.HeaderText = LocalizationHelper.ml_string(107, "Description");
				descCol.ReadOnly = true;
				this._dataGridView1.Columns.Add(descCol);

				DataGridViewTextBoxColumn standRegCol = new DataGridViewTextBoxColumn();
				standRegCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
				standRegCol.DataPropertyName = "StandRegisterId";
				standRegCol.HeaderText = LocalizationHelper.ml_string(108, "Stand Register");
				standRegCol.ReadOnly = true;
				this._dataGridView1.Columns.Add(standRegCol);


				DataGridViewCheckBoxColumn lockCol = new DataGridViewCheckBoxColumn();
				lockCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
				lockCol.DataPropertyName = "Locked";
				lockCol.HeaderText = LocalizationHelper.ml_string(109, "Locked");
				lockCol.ReadOnly = true;
				this._dataGridView1.Columns.Add(lockCol);

				DataGridViewTextBoxColumn modDateCol = new DataGridViewTextBoxColumn();
				modDateCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
				modDateCol.DataPropertyName = "ModifiedDate";
				modDateCol.HeaderText = LocalizationHelper.ml_string(110, "Modified Date");
				modDateCol.ReadOnly = true;
				this._dataGridView1.Columns.Add(modDateCol);

				DataGridViewTextBoxColumn modByCol = new DataGridViewTextBoxColumn();
				modByCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
				modByCol.DataPropertyName = "ModifiedBy";
				modByCol.HeaderText = LocalizationHelper.ml_string(111, "Modified By");
				modByCol.ReadOnly = true;
				this._dataGridView1.Columns.Add(modByCol);

			}
			catch (DbException ex)
			{
				//Reset data grid.
				this._dataGridView1.DataSource = null;
				// Only database errors are caught here; the grid is unbound and the error is
				// shown, and any other exception reaches the caller.
				new ErrorDialog(ex, true).ShowDialog();
			}
		}

		/// <summary>
		/// Exposes the inner grid so a host can handle its events or styling.
		/// </summary>
		public DataGridView DataGridView
		{
			get
			{
				return _dataGridView1;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SampleDesignListControl));
			this._dataGridView1 = new System.Windows.Forms.DataGridView();
			((System.ComponentModel.ISupportInitialize)(this._dataGridView1)).BeginInit();
			this.SuspendLayout();
			// 
			// _dataGridView1
			// 
			this._dataGridView1.AllowUserToAddRows = false;
			this._dataGridView1.AllowUserToDeleteRows = false;
			this._dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this._dataGridView1.BackgroundColor = System.Drawing.SystemColors.Control;
			this._dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this._dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			resources.ApplyResources(this._dataGridView1, "_dataGridView1");
			this._dataGridView1.GridColor = System.Drawing.SystemColors.Control;
			this._dataGridView1.MultiSelect = false;
			this._dataGridView1.Name = "_dataGridView1";
			this._dataGridView1.ReadOnly = true;
			this._dataGridView1.RowHeadersVisible = false;
			this._dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			// 
			// SampleDesignListControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._dataGridView1);
			this.Name = "SampleDesignListControl";
			((System.ComponentModel.ISupportInitialize)(this._dataGridView1)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
