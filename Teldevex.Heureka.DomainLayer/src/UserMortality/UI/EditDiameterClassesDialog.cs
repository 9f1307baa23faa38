/*
 * Shows a modal grid of diameter classes, one row per min/max pair, and hands the edited list back
 * through DiameterClasses. The constructor builds the grid and then fills it from the given
 * classes, turning a 0 bound into an empty cell. DiameterClasses reverses that, so an empty or
 * unparsable cell reads back as 0. Typing is limited by an integer key filter attached to each
 * editing textbox, and cell validation flags bad text through the row's error text. The generate
 * button replaces all rows with the classes produced by GenerateDiameterClassesDialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.TreatmentModel.UI;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Forms;

namespace Teldevex.Heureka.DomainLayer.UserMortality.UI
{
	public class EditDiameterClassesDialog : HeurekaForm
	{
		/// <summary>
		/// Two-column grid with the minimum in column 0 and the maximum in column 1; validateCell
		/// and DiameterClasses rely on those indices.
		/// </summary>
		private EnumSettingsGrid<SpeciesGroupCode> _grid;
		private IContainer components;
		private System.Windows.Forms.Panel panel1;
		private Button _okButton;
		private Button _cancelButton;
		private Panel _gridPanel;
		private Label label1;
		private Button _generateButton;

		public EditDiameterClassesDialog(IEnumerable<MinMaxInt32> diameterClasses)
		{
			InitializeComponent();
			_grid = initGrid();
			_gridPanel.Controls.Add(_grid);

			loadData(diameterClasses, _grid);
		}

		private EnumSettingsGrid<SpeciesGroupCode> initGrid()
		{
			// The user cannot add or delete rows, so the row count changes only through loadData
			// or the generate button.
			var grid = new EnumSettingsGrid<SpeciesGroupCode>(false)
			{
				DataGrid =
				{
					AutoGenerateColumns = false,
					AllowUserToAddRows = false,
					AllowUserToDeleteRows = false,
					AllowUserToOrderColumns = false,
					EditMode = DataGridViewEditMode.EditOnEnter
				},
				Dock = DockStyle.Fill
			};
			grid.DataGrid.Columns.Add(new DataGridViewTextBoxColumn
			{
				HeaderText = Resources.EditDiameterClassesDialog_Minimum_diameter,
				Width = 80
			});
			grid.DataGrid.Columns.Add(new DataGridViewTextBoxColumn
			{
				HeaderText = Resources.EditDiameterClassesDialog_Maximum_diameter,
				Width = 80
			});
			grid.DataGrid.EditingControlShowing += DataGridOnEditingControlShowing;
			grid.DataGrid.CellValidating += DataGridOnCellValidating;

			return grid;
		}

		private void DataGridOnEditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			var senderGrid = sender as DataGridView;
			if (senderGrid == null)
			{
				return;
			}
			var textbox = senderGrid.EditingControl as TextBox;
			if (textbox != null)
			{
				// The grid reuses its editing textbox from cell to cell, so the handler is removed
				// before it is added, which keeps it attached only once.
				textbox.KeyPress -= InputHelper.KeyPress_ensureInteger;
				textbox.KeyPress += InputHelper.KeyPress_ensureInteger;
			}
		}

		private void DataGridOnCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			var senderGrid = sender as DataGridView;
			if (senderGrid == null)
			{
				return;
			}
			validateCell(senderGrid.Rows[e.RowIndex], e.ColumnIndex);
		}

		private void validateCell(DataGridViewRow row, int columnIndex)
		{
			var cell = row.Cells[columnIndex];
			// EditedFormattedValue is the text still being typed, so the check runs before the
			// value is committed; empty text counts as valid and later reads back as 0.
			if (string.IsNullOrEmpty(cell.EditedFormattedValue.ToString()) ||
			    int.TryParse(cell.EditedFormattedValue.ToString(), out var _))
			{
				row.ErrorText = string.Empty;
				return;
			}

			// The error is placed on the whole row, with a message chosen by column.
			if (columnIndex == 0)
			{
				row.ErrorText = Resources.EditDiameterClassesDialog_Invalid_min_value;
			}
			else if (columnIndex == 1)
			{
				row.ErrorText = Resources.EditDiameterClassesDialog_Invalid_max_value;
			}
		}

		private void loadData(IEnumerable<MinMaxInt32> diameterClasses, EnumSettingsGrid<SpeciesGroupCode> grid)
		{
			foreach (var diameterClass in diameterClasses)
			{
				// A 0 bound is shown as an empty cell, e.g. (0, 10) loads as "" and "10".
				string min = diameterClass.Min == 0 ? string.Empty : diameterClass.Min.ToString();
				string max = diameterClass.Max == 0 ? string.Empty : diameterClass.Max.ToString();
				object[] values =
				{
					min, max
				};
				grid.AddRow(values);
			}
		}

		private void _okButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void _cancelButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		public IEnumerable<MinMaxInt32> DiameterClasses
		{
			get
			{
				// Evaluated lazily, so each enumeration reads the grid as it is at that moment.
				foreach (DataGridViewRow row in _grid.DataGrid.Rows)
				{
					int min = 0, max = 0;

					// Cells hold strings from loadData or nullable ints from the generate button,
					// and both go through ToString; a null, empty or unparsable value leaves the
					// bound at 0.
					if (row.Cells[0].Value != null && !string.IsNullOrEmpty(row.Cells[0].Value.ToString()))
					{
						int.TryParse(row.Cells[0].Value.ToString(), out min);
					}
					if (row.Cells[1].Value != null && !string.IsNullOrEmpty(row.Cells[1].Value.ToString()))
					{
						int.TryParse(row.Cells[1].Value.ToString(), out max);
					}
					yield return new MinMaxInt32(min, max);
				}
			}
		}

		private void _generateButton_Click(object sender, EventArgs e)
		{
			using (GenerateDiameterClassesDialog dlg = new GenerateDiameterClassesDialog())
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				// Existing rows are discarded only after the generator closes with OK; cancelling
				// keeps them.
				_grid.DataGrid.Rows.Clear();
				foreach (var minMaxInt32 in dlg.GenerateDiameterClasses())
				{
					// As in loadData, a 0 bound becomes an empty cell, so the generator's
					// open-ended last class, e.g. (30, 0), shows with an empty maximum.
					_grid.AddRow(new object[]
					{
						minMaxInt32.Min == 0 ? (int?)null : minMaxInt32.Min,
						minMaxInt32.Max == 0 ? (int?)null : minMaxInt32.Max
					});
				}
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(EditDiameterClassesDialog));
			panel1 = new Panel();
			_generateButton = new Button();
			_okButton = new Button();
			_cancelButton = new Button();
			_gridPanel = new Panel();
			label1 = new Label();
			panel1.SuspendLayout();
			SuspendLayout();
			// 
			// panel1
			// 
			panel1.Controls.Add(_generateButton);
			panel1.Controls.Add(_okButton);
			panel1.Controls.Add(_cancelButton);
			resources.ApplyResources(panel1, "panel1");
			panel1.Name = "panel1";
			// 
			// _generateButton
			// 
			resources.ApplyResources(_generateButton, "_generateButton");
			_generateButton.Name = "_generateButton";
			_generateButton.UseVisualStyleBackColor = true;
			_generateButton.Click += _generateButton_Click;
			// 
			// _okButton
			// 
			resources.ApplyResources(_okButton, "_okButton");
			_okButton.Name = "_okButton";
			_okButton.UseVisualStyleBackColor = true;
			_okButton.Click += _okButton_Click;
			// 
			// _cancelButton
			// 
			resources.ApplyResources(_cancelButton, "_cancelButton");
			_cancelButton.DialogResult = DialogResult.Cancel;
			_cancelButton.Name = "_cancelButton";
			_cancelButton.UseVisualStyleBackColor = true;
			_cancelButton.Click += _cancelButton_Click;
			// 
			// _gridPanel
			// 
			resources.ApplyResources(_gridPanel, "_gridPanel");
			_gridPanel.Name = "_gridPanel";
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// EditDiameterClassesDialog
			// 
			AcceptButton = _okButton;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = _cancelButton;
			Controls.Add(_gridPanel);
			Controls.Add(label1);
			Controls.Add(panel1);
			Name = "EditDiameterClassesDialog";
			Style = VisualStyle.IDE2005;
			panel1.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();

		}
		#endregion
	}
}
