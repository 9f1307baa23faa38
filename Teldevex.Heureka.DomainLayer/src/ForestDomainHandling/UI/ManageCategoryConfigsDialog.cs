/*
 * Shows imported category configs in a read-only grid and lets the user rename or remove the one
 * selected config. On load, the configs are copied into a BindingList that is bound to the grid.
 * Column auto-generation is off, so only the three designer columns bound to Filename, DisplayName
 * and NumRows appear. Rename and Remove are enabled only while the selected cells lie in exactly
 * one row. Removal updates both the owning ImportedCategoryConfigs and the bound copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI {
	/// <summary>
	/// Form for managing imported category configs; renaming them, and removing them.
	/// </summary>
	public class ManageCategoryConfigsDialog :
	BaseLayer.HeurekaForms.HeurekaForm {
		public ManageCategoryConfigsDialog(ImportedCategoryConfigs configs ) {
			InitializeComponent();

			this._configs = configs;
		}

		/// <summary>
		/// Copy of the configs shown in the grid; grid row indices index straight into this list.
		/// </summary>
		private BindingList<ICategoryConfig> _configList;
		private ImportedCategoryConfigs _configs;

		private IContainer components;
		private DataGridView dataGridView1;
		private Panel panel1;
		private Button _closeButton;
		private Button _removeButton;
		private Button _renameButton;
		private DataGridViewTextBoxColumn _filenameColumn;
		private DataGridViewTextBoxColumn _displayNameColumn;
		private DataGridViewTextBoxColumn _numRowsColumn;

		#region Events

		/// <summary>
		/// Runs on Load rather than in the constructor, so the grid is bound only once the form is
		/// first shown.
		/// </summary>
		private void ManageCategoryConfigsDialog_Load(object sender, EventArgs e) {
			this._configList = new BindingList<ICategoryConfig>();

			foreach( var cfg in this._configs.ConfigurationList ) {
				this._configList.Add(cfg);
			}

			this.dataGridView1.AutoGenerateColumns = false;
			this.dataGridView1.DataSource = this._configList;

			this.updateButtonEnable();
		}

		private void dataGridView1_SelectionChanged(object sender, EventArgs e) {
			this.updateButtonEnable();
		}

		private void updateButtonEnable() {
			bool enable = this.selectedConfig() != null;

			_renameButton.Enabled = enable;
			_removeButton.Enabled = enable;
		}

		private void _renameButton_Click(object sender, EventArgs e) {
			ICategoryConfig selected = this.selectedConfig();
			if( selected != null ) {
				using( BaseLayer.HeurekaForms.TextInputDialog dlg =
					new BaseLayer.HeurekaForms.TextInputDialog(
					Resources.ManageCategoryConfigsDialog_Rename_Title,
					Resources.ManageCategoryConfigsDialog_Rename_Text,
					selected.DisplayName,
					false,
					null) ) {

				if( dlg.ShowDialog(
					this) == DialogResult.OK ) {
					selected.DisplayName = dlg.InputText;

					// Refresh - to show the new display name.
					this.dataGridView1.Refresh();
				}
				}
			}
		}

		/// <summary>
		/// Collects the distinct row indices of the selected cells and stops once a second row
		/// turns up. Cells in rows 2 and 2 give config 2, cells in rows 1 and 3 give null, and no
		/// selection also gives null.
		/// </summary>
		private ICategoryConfig selectedConfig() {
			HashSet<int> selectedIndexList = new HashSet<int>();

			if( this.dataGridView1.SelectedCells.Count > 0 ) {
				foreach( DataGridViewCell cell in this.dataGridView1.SelectedCells ) {
					selectedIndexList.Add(cell.RowIndex);

					if( selectedIndexList.Count > 1 ) {
						break;
					}
				}
			}

			return
				selectedIndexList.Count == 1
				? this._configList[selectedIndexList.First()]
				: null;
		}

		private void _removeButton_Click(object sender, EventArgs e) {
			ICategoryConfig selected = this.selectedConfig();

			if( selected != null ) {
				string text = String.Format(Resources.ManageCategoryConfigsDialog_Remove_Text, selected.DisplayName);

				if( MessageBox.Show(
					text,
					Resources.ManageCategoryConfigsDialog_Remove_Title,
					MessageBoxButtons.YesNo) == DialogResult.Yes ) {
					// The grid lists a copy, so both the source collection and the bound list must
					// drop the config.
					this._configs.RemoveConfig(
						selected);
					this._configList.Remove(
						selected);
				}
			}
		}
		#endregion Events

		protected override void Dispose(bool disposing) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ManageCategoryConfigsDialog));
			this.dataGridView1 = new DataGridView();
			this._filenameColumn = new DataGridViewTextBoxColumn();
			this._displayNameColumn = new DataGridViewTextBoxColumn();
			this._numRowsColumn = new DataGridViewTextBoxColumn();
			this.panel1 = new Panel();
			this._removeButton = new Button();
			this._renameButton = new Button();
			this._closeButton = new Button();
			((ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataGridView1
			// 
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
				this._filenameColumn,
				this._displayNameColumn,
				this._numRowsColumn});
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.SelectionChanged += new EventHandler(this.dataGridView1_SelectionChanged);
			// 
			// _filenameColumn
			// 
			this._filenameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this._filenameColumn.DataPropertyName = "Filename";
			resources.ApplyResources(this._filenameColumn, "_filenameColumn");
			this._filenameColumn.Name = "_filenameColumn";
			this._filenameColumn.ReadOnly = true;
			// 
			// _displayNameColumn
			// 
			this._displayNameColumn.DataPropertyName = "DisplayName";
			this._displayNameColumn.FillWeight = 130F;
			resources.ApplyResources(this._displayNameColumn, "_displayNameColumn");
			this._displayNameColumn.Name = "_displayNameColumn";
			this._displayNameColumn.ReadOnly = true;
			// 
			// _numRowsColumn
			// 
			this._numRowsColumn.DataPropertyName = "NumRows";
			this._numRowsColumn.FillWeight = 60F;
			resources.ApplyResources(this._numRowsColumn, "_numRowsColumn");
			this._numRowsColumn.Name = "_numRowsColumn";
			this._numRowsColumn.ReadOnly = true;
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this._removeButton);
			this.panel1.Controls.Add(this._renameButton);
			this.panel1.Controls.Add(this._closeButton);
			this.panel1.Name = "panel1";
			// 
			// _removeButton
			// 
			resources.ApplyResources(this._removeButton, "_removeButton");
			this._removeButton.Image = Resources.delete2;
			this._removeButton.Name = "_removeButton";
			this._removeButton.UseVisualStyleBackColor = true;
			this._removeButton.Click += new EventHandler(this._removeButton_Click);
			// 
			// _renameButton
			// 
			resources.ApplyResources(this._renameButton, "_renameButton");
			this._renameButton.Name = "_renameButton";
			this._renameButton.UseVisualStyleBackColor = true;
			this._renameButton.Click += new EventHandler(this._renameButton_Click);
			// 
			// _closeButton
			// 
			resources.ApplyResources(this._closeButton, "_closeButton");
			this._closeButton.DialogResult = DialogResult.Cancel;
			this._closeButton.Name = "_closeButton";
			this._closeButton.UseVisualStyleBackColor = true;
			// 
			// ManageCategoryConfigsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this._closeButton;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.dataGridView1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ManageCategoryConfigsDialog";
			this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
			this.Load += new EventHandler(this.ManageCategoryConfigsDialog_Load);
			((ISupportInitialize)(this.dataGridView1)).EndInit();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
