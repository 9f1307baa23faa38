/*
 * Lets the user edit a UserMortalityDefinition as rows of species (or species groups) with
 * diameter classes, and writes the result back into that same object. Two grids share one binding
 * list that wraps Definition.Definitions, and a pair of radio buttons picks which grid is shown
 * and sets UseSpeciesGroups. The diameter class column is not data bound. Its text is filled on
 * Load, edited by typing or through EditDiameterClassesDialog, copied between the grids on a mode
 * switch, checked by verifyAllRows after every cell change, and parsed back into DiameterClasses
 * only when OK passes validation. Text and classes convert through getStringFromClasses and
 * parseDiameterClasses, which share the comma delimiter and the asterisk wildcard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.HeurekaForms.ControlPanel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.UI;
using Teldevex.Heureka.Utility;

namespace Teldevex.Heureka.DomainLayer.UserMortality.UI
{
	/// <summary>
	/// Dialog for editing mortality per diameter definitions
	/// </summary>
	public class MortalityPerDiameterEditDialog : HeurekaForm
	{
		/// <summary>
		/// Wraps Definition.Definitions rather than copying it, so adding, removing or moving rows
		/// in either grid changes the definition's own list, and grid row ix matches
		/// Definitions[ix].
		/// </summary>
		private BindingList<UserMortalityDataDefinition> _definitionList;
		/// <summary>
		/// Edited in place: UseSpeciesGroups changes as soon as a radio button is switched, while
		/// DiameterClasses change only on a validated OK.
		/// </summary>
		public UserMortalityDefinition Definition { get; private set; }

		/// <summary>
		/// Both grids bind to _definitionList, and only the one matching UseSpeciesGroups is
		/// visible; each keeps its own unbound diameter text in column 1.
		/// </summary>
		private EnumSettingsGrid<SpeciesGroupCode> _speciesGroupCodeGrid;
		private EnumSettingsGrid<SpeciesCode> _speciesCodeGrid;

		private IContainer components;
		private Panel panel1;
		private Panel _gridPanel;
		private Button _okButton;
		private Button _cancelButton;
		private RadioButton _speciesRadio;
		private RadioButton _speciesGroupRadio;
		private ErrorProvider errorProvider1;
		private Panel panel2;

		/// <summary>
		/// Used both to write and to read the diameter text, so formatting and parsing agree on
		/// these characters.
		/// </summary>
		private readonly char Delimiter = ',';
		private readonly char Wildcard = '*';

		/// <summary>
		/// Definition and _definitionList must be set before loadUI, because loadGrid binds the
		/// list and setting the radio buttons runs handlers that read and write Definition.
		/// </summary>
		public MortalityPerDiameterEditDialog(UserMortalityDefinition definition)
		{
			InitializeComponent();
			Definition = definition;
			_definitionList = new BindingList<UserMortalityDataDefinition>(definition.Definitions);
			loadUI(definition);
		}

		/// <summary>
		/// Column 1 has no DataPropertyName, so its text is written here from each definition's
		/// DiameterClasses, and only into the grid for the current mode.
		/// </summary>
		private void MortalityPerDiameterEditDialog_Load(object sender, EventArgs e)
		{
			if (Definition.UseSpeciesGroups)
			{
				loadDefinitionIntoGrid(_speciesGroupCodeGrid.DataGrid);
			}
			else
			{
				loadDefinitionIntoGrid(_speciesCodeGrid.DataGrid);
			}
		}

		/// <summary>
		/// Load stuff into ui
		/// </summary>
		/// <param name="definition"></param>
		private void loadUI(UserMortalityDefinition definition)
		{
			// Both grids are created and bound up front; switching mode only toggles their
			// visibility and copies the diameter text.
			_speciesGroupCodeGrid = new EnumSettingsGrid<SpeciesGroupCode>(false);
			_speciesCodeGrid = new EnumSettingsGrid<SpeciesCode>(false);
			_gridPanel.Controls.Add(_speciesGroupCodeGrid);
			_gridPanel.Controls.Add(_speciesCodeGrid);
			loadGrid(_speciesGroupCodeGrid, generateSpeciesGroupColumns());
			loadGrid(_speciesCodeGrid, generateSpeciesColumns());

			// The handlers are attached before Checked is set, so the assignments below run the
			// handler of the radio button that becomes checked, which shows its grid.
			_speciesGroupRadio.CheckedChanged += SpeciesGroupRadioOnCheckedChanged;
			_speciesRadio.CheckedChanged += SpeciesRadioOnCheckedChanged;

			_speciesGroupRadio.Checked = definition.UseSpeciesGroups;
			_speciesRadio.Checked = !definition.UseSpeciesGroups;
		}

		/// <summary>
		/// Setup the various grids for species/species group etc.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="grid"></param>
		/// <param name="dataGridViewColumns"></param>
		private void loadGrid<T>(EnumSettingsGrid<T> grid, DataGridViewColumn[] dataGridViewColumns) where T: struct, IConvertible
		{
			// With AutoGenerateColumns off only the given columns exist, so the indices are fixed:
			// 0 species, 1 diameter text, 2 edit button. With AllowUserToAddRows off there is no
			// placeholder row, so the grid row count equals the list count that verifyAllRows and
			// loadClassesIntoDefinition index by.
			grid.DataGrid.Columns.AddRange(dataGridViewColumns);
			grid.DataGrid.AutoGenerateColumns = false;
			grid.DataGrid.AllowUserToAddRows = false;
			grid.DataGrid.DataSource = _definitionList;
			grid.Location = new System.Drawing.Point(0, 0);
			grid.Width = _gridPanel.Width;
			grid.Height = _gridPanel.Height;
			grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			// Add functions for remove, add and moving up and down
			grid.RemoveRowFunction = () =>
				{
					// Each selected row's item is removed from the shared list, which removes it
					// from Definition.Definitions and from both grids.
					foreach (DataGridViewRow row in grid.DataGrid.SelectedRows)
					{
						_definitionList.RemoveAt(row.Index);
					}
				};
			grid.AddRowFunction = () => _definitionList.Add(new UserMortalityDataDefinition());
			// Requires a selected row below the first one, since its item is reinserted at idx -
			// 1. For idx 3 the item moves to position 2, then row 2 is selected and receives the
			// diameter text read before the move.
			grid.MoveUpFunction = () =>
				{
					int idx = grid.DataGrid.SelectedRows[0].Index;
					UserMortalityDataDefinition swap = _definitionList[idx];
					// If we're dealing with a cell which has unapplied changes, we need to grab it to apply the swap.
					// Not that pretty really...
					object updatedValue = grid.DataGrid.SelectedRows[0].Cells[1].Value;
					_definitionList.RemoveAt(idx);
					_definitionList.Insert(idx - 1, swap);
					grid.DataGrid.ClearSelection();
					grid.DataGrid.Rows[idx - 1].Selected = true;
					grid.DataGrid.Rows[idx - 1].Cells[1].Value = updatedValue;
				};
			// Mirror of the move up. It requires a selected row above the last one, since the item
			// is reinserted at idx + 1.
			grid.MoveDownFunction = () =>
				{
					int idx = grid.DataGrid.SelectedRows[0].Index;
					UserMortalityDataDefinition swap = _definitionList[idx];
					// If we're dealing with a cell which has unapplied changes, we need to grab it to apply the swap.
					// Not that pretty really...
					object updatedValue = grid.DataGrid.SelectedRows[0].Cells[1].Value;
					_definitionList.RemoveAt(idx);
					_definitionList.Insert(idx + 1, swap);
					grid.DataGrid.ClearSelection();
					grid.DataGrid.Rows[idx + 1].Selected = true;
					grid.DataGrid.Rows[idx + 1].Cells[1].Value = updatedValue;
				};

			grid.DataGrid.CellClick += DataGridOnCellClick;
			grid.DataGrid.CellValueChanged += DataGridOnCellValueChanged;
		}

		void DataGridOnCellClick(object sender, DataGridViewCellEventArgs e)
		{
			// A RowIndex of -1 is the header row, which has no item to edit.
			DataGridView dataGridView = sender as DataGridView;
			if (dataGridView == null || e.RowIndex == -1)
			{
				return;
			}
			if (e.ColumnIndex == 2) // edit text in diameter class
			{                
                string value = dataGridView.Rows[e.RowIndex].Cells[1].Value == null ?  string.Empty : dataGridView.Rows[e.RowIndex].Cells[1].Value.ToString();
				// The row's text is parsed into classes for the dialog, and pieces that do not
				// parse are dropped, so the dialog opens with the pieces that did parse.
				EditDiameterClassesDialog dialog = new EditDiameterClassesDialog(parseDiameterClasses(value));
				dialog.ShowDialog(this);
				if (dialog.DialogResult == DialogResult.OK)
				{
					// The result goes into the same row of both grids, so it survives a mode
					// switch. Setting the value raises CellValueChanged, which revalidates.
					_speciesGroupCodeGrid.DataGrid.Rows[e.RowIndex].Cells[1].Value = getStringFromClasses(dialog.DiameterClasses);
				    _speciesCodeGrid.DataGrid.Rows[e.RowIndex].Cells[1].Value = getStringFromClasses(dialog.DiameterClasses);
				}
				dialog.Dispose();
			}
		}

		private void DataGridOnCellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (!(sender is DataGridView)) return;
			// Any edit, to the species or to the diameter text, revalidates every row so that the
			// error marks stay current.
			verifyAllRows();
		}

		/// <summary>
		/// Shows the species group grid on check change
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		private void SpeciesGroupRadioOnCheckedChanged(object sender, EventArgs eventArgs)
		{
			if (_speciesGroupRadio.Checked)
			{
				_speciesGroupCodeGrid.Visible = true;
				_speciesCodeGrid.Visible = false;
				// Switched to species group
				Definition.UseSpeciesGroups = true;
				// The diameter column is unbound, so column 1 is copied row by row from the
				// species grid into the group grid. UseSpeciesGroups is already true, so
				// verifyAllRows then checks the grid now shown.
				for (int rowIndex = 0; rowIndex < _speciesCodeGrid.DataGrid.Rows.Count; rowIndex++)
				{
				    DataGridViewRow speciesGroupRow = _speciesCodeGrid.DataGrid.Rows[rowIndex];
				    _speciesGroupCodeGrid.DataGrid[1, rowIndex].Value = speciesGroupRow.Cells[1].Value;
				}
                
				verifyAllRows();
			}
		}

		/// <summary>
		/// Shows the species grid on check change
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		private void SpeciesRadioOnCheckedChanged(object sender, EventArgs eventArgs)
		{
			if (_speciesRadio.Checked)
			{
				_speciesGroupCodeGrid.Visible = false;
				_speciesCodeGrid.Visible = true;
				// Switched to species 
				Definition.UseSpeciesGroups = false;
                // The same copy in the other direction, into the species grid that is now shown.
                for (int rowIndex = 0; rowIndex < _speciesGroupCodeGrid.DataGrid.Rows.Count; rowIndex++)
                {
                    DataGridViewRow speciesRow = _speciesGroupCodeGrid.DataGrid.Rows[rowIndex];
                    _speciesCodeGrid.DataGrid[1, rowIndex].Value = speciesRow.Cells[1].Value;
                }

				verifyAllRows();
			}
		}

		/// <summary>
		/// Definition of the columns in the species group grid
		/// </summary>
		/// <returns></returns>
		private DataGridViewColumn[] generateSpeciesGroupColumns()
		{
			// Column 0 binds to each item's SpeciesGroups list, and the general columns follow at
			// indices 1 and 2.
			return new List<DataGridViewColumn>
				       {
				       	new CheckBoxComboBoxColumn<SpeciesEnumContainer>
				       		{
				       			ValueMember = "SpeciesGroupCode",
				       			Items = SpeciesEnumContainer.GetSpeciesGroupEnumsOnly(),
				       			DisplayMember = "Name",
				       			DataPropertyName = "SpeciesGroups",
				       			Name = "Species",
				       			HeaderText = Resources.MortalityPerDiameterEditDialog_Species,
				       			Width = 140
				       		}                       		
				       }
					.Concat(generateGeneralColumns()).ToArray();
		}
		/// <summary>
		/// Definition of the columns in the species grid
		/// </summary>
		/// <returns></returns>
		private DataGridViewColumn[] generateSpeciesColumns()
		{
			// Column 0 binds to each item's Species list, which verifyAllRows checks when species
			// groups are not used.
			return new List<DataGridViewColumn>
				       {
				       	new CheckBoxComboBoxColumn<SpeciesEnumContainer>
				       		{
				       			ValueMember = "SpeciesCode",
				       			Items = SpeciesEnumContainer.GetSpeciesEnumsOnly(),
				       			DisplayMember = "Name",
				       			DataPropertyName = "Species",
				       			Name = "Species",
				       			HeaderText = Resources.MortalityPerDiameterEditDialog_Species,
				       			Width = 140
				       		}                       		
				       }
					.Concat(generateGeneralColumns()).ToArray();
		}

		private DataGridViewColumn[] generateGeneralColumns()
		{
			return new List<DataGridViewColumn>
				       {
				       	// Diameter class column
				       	new DataGridViewTextBoxColumn
				       		{
				       			// Column 1 is plain text with no DataPropertyName, so code fills
				       			// and reads it. The button column that follows is index 2, which
				       			// DataGridOnCellClick reacts to.
				       			Name = "DiameterClasses",
				       			HeaderText = Resources.MortalityPerDiameterEditDialog_Diameter_Classes,
				       			AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
				       		},
				       	new DataGridViewButtonColumn
				       		{
				       			Name = "DiameterClassButton",
				       			Text = Resources.MortalityPerDiameterEditDialog_Edit,
				       			UseColumnTextForButtonValue = true,
				       			HeaderText = string.Empty,
				       			AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells
				       		}                    
				       }.ToArray();
		}

		/// <summary>
		/// Foucs dialog, give it back to caller
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _cancelButton_Click(object sender, EventArgs e)
		{
			// Row adds, removes, moves and mode switches have already gone into Definition. Only
			// the diameter text is not written back.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void _okButton_Click(object sender, EventArgs e)
		{
			// DialogResult is set before validation. On failure it is put back to None so the
			// modal dialog stays open, and on success the classes are written back before Close.
			DialogResult = DialogResult.OK;
			if (verifyAllRows())
			{
				errorProvider1.SetError(_okButton, string.Empty);
				// Load cells into classes
				loadClassesIntoDefinition();
				Close();
			}
			else
			{
				DialogResult = DialogResult.None;
				errorProvider1.SetError(_okButton, Resources.MortalityPerDiameterEditDialog_One_or_more_rows_contains_errors);
			}
		}

		/// <summary>
		/// Sets an error text on each failing row of the active grid and returns false if any row
		/// fails. A row fails when no species or species group is set for the mode, or when a
		/// diameter piece does not parse. Empty text parses to a single any-diameter class and
		/// passes.
		/// </summary>
		private bool verifyAllRows()
		{
			bool okAllRows = true;
			for (int ix = 0; ix < Definition.Definitions.Count; ix++)
			{
				UserMortalityDataDefinition data = Definition.Definitions[ix];
				// Relies on the grid having exactly one row per definition, in the same order.
				DataGridViewRow row = Definition.UseSpeciesGroups ? _speciesGroupCodeGrid.DataGrid.Rows[ix] : _speciesCodeGrid.DataGrid.Rows[ix];
				if (Definition.UseSpeciesGroups && data.SpeciesGroups.Count == 0)
				{
					row.ErrorText = Resources.MortalityPerDiameterEditDialog_Min_one_speciesgroup_set;
					okAllRows = false;
				}
				else if (!Definition.UseSpeciesGroups && data.Species.Count == 0)
				{
					row.ErrorText = Resources.MortalityPerDiameterEditDialog_Min_one_species_set;
					okAllRows = false;
				}               
				else
				{
				    string value = row.Cells[1].Value == null ? string.Empty : row.Cells[1].Value.ToString();
					IList<MinMaxInt32> diameterClasses = parseDiameterClasses(value, out bool success);
				    if (!success)
				    {
				        row.ErrorText = Resources.MortalityPerDiameterEditDialog_Diameter_class_data_parse;
				        okAllRows = false;
				    }
				    else if (diameterClasses.Count == 0)
				    {
				        row.ErrorText = Resources.MortalityPerDiameterEditDialog_Min_one_diameter_class;
				        okAllRows = false;
				    }
				    else
				    {
				        row.ErrorText = string.Empty;
				    }
				}
			}
			return okAllRows;
		}

		/// <summary>
		/// Load classes from grid into Definitions
		/// </summary>
		private void loadClassesIntoDefinition()
		{
			// Runs only after verifyAllRows returned true, so each text parses with no dropped
			// pieces, and the parsed list replaces DiameterClasses.
			for (int ix = 0; ix < Definition.Definitions.Count; ix++)
			{
				UserMortalityDataDefinition data = Definition.Definitions[ix];
				DataGridViewRow row = Definition.UseSpeciesGroups ? _speciesGroupCodeGrid.DataGrid.Rows[ix] : _speciesCodeGrid.DataGrid.Rows[ix];
			    string value = row.Cells[1].Value == null ? string.Empty : row.Cells[1].Value.ToString();
				data.DiameterClasses = parseDiameterClasses(value);
			}            
		}

		/// <summary>
		/// Turn the diameter classes in a string representation on the form
		/// </summary>
		/// <param name="grid"></param>
		private void loadDefinitionIntoGrid(DataGridView grid)
		{
			for (int ix = 0; ix < Definition.Definitions.Count; ix++)
			{
				UserMortalityDataDefinition data = Definition.Definitions[ix];
				string diameterClasses = getStringFromClasses(data.DiameterClasses);
				grid[1, ix].Value = diameterClasses;
			}
		}


		/// <summary>
		/// Get a new diameter class string from a bunch of diameter classes
		/// </summary>
		/// <param name="diameterClasses"></param>
		/// <returns></returns>
		private string getStringFromClasses(IEnumerable<MinMaxInt32> diameterClasses)
		{
			StringBuilder sb = new StringBuilder();
			bool first = true;
			foreach (MinMaxInt32 diameterClass in diameterClasses)
			{
				if (!first) sb.Append(Delimiter).Append(" ");
				// A Max of 0 means no upper limit and is kept as is. Otherwise the smaller value
				// goes first, so (15, 10) prints as "10 - 15 cm".
				int min = diameterClass.Max == 0 ? diameterClass.Min : Math.Min(diameterClass.Min, diameterClass.Max);
				int max = diameterClass.Max == 0 ? diameterClass.Max : Math.Max(diameterClass.Min, diameterClass.Max);

				// (0, 0) gives " * ", (0, 20) gives "* - 20 cm", (30, 0) gives "30 - * cm" and
				// (25, 25) gives "25 cm". Classes are joined with ", ".
				if (diameterClass.Min == 0 && diameterClass.Max == 0)
				{
					sb.Append(" " + Wildcard + " ");
					first = false;
				}
				else
				{
					sb.Append(min == 0 ? Wildcard.ToString() : min.ToString());
					if (max == 0 || max > min)
					{
						sb.Append(" - ");
						sb.Append(max == 0 ? Wildcard.ToString() : max.ToString());
					}
					sb.Append(" cm");
					first = false;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Parse a string into diameter limits, discard illegal limits
		/// </summary>
		/// <param name="classData">Class delimited by comma, minimum and maximum delimited by minus</param>
		/// <returns></returns>
		private IList<MinMaxInt32> parseDiameterClasses(string classData)
		{
			return parseDiameterClasses(classData, out bool _);
		}

		/// <summary>
		/// Spaces, "cm" and the wildcard are stripped first, and ';' is accepted as a delimiter, so
		/// "30 - * cm" becomes "30-" and "* - 20 cm" becomes "-20".
		/// </summary>
		private IList<MinMaxInt32> parseDiameterClasses(string classData, out bool allRowsParsedOk)
		{
			List<MinMaxInt32> classes = new List<MinMaxInt32>();
			classData = classData.Replace(" ", string.Empty);
			classData = classData.Replace("cm", string.Empty);
			classData = classData.Replace(Wildcard.ToString(), string.Empty);
			classData = classData.Replace(';', Delimiter);
			bool failed = false;
			allRowsParsedOk = true;
            // Text that is empty after stripping, such as " * ", becomes one (0, 0) class, meaning
            // any diameter, and counts as parsed.
            if (string.IsNullOrEmpty(classData))
			{
				classes.Add(new MinMaxInt32(0, 0));
				return classes;
			}
			string[] classStrings = classData.Split(new[] { Delimiter });
			foreach (string classString in classStrings)
			{
				// A piece with more than one '-' or with a non-number fails. It is skipped, the
				// other pieces are still returned, and allRowsParsedOk ends false. "-20" gives (0,
				// 20) and "30-" gives (30, 0).
				string[] minMax = classString.Split(new[] { '-' });
				int min = 0;
				int max = 0;
				if (minMax.Length > 2)
				{
					failed = true;
					continue;
				}
				if (minMax.Length >= 1)
				{
					if (string.IsNullOrEmpty(minMax[0]))
					{
						min = 0;
					}
					else if (!int.TryParse(minMax[0], out min))
					{
						failed = true;
						continue;
					}
				}
				if (minMax.Length == 2)
				{
					if (string.IsNullOrEmpty(minMax[1]))
					{
						max = 0;
					}
					else if (!int.TryParse(minMax[1], out max))
					{
						failed = true;
						continue;
					}
				}
                else
                {
                    // A single number makes a one-value class, so "25" gives (25, 25). An empty
                    // piece, such as the one after the trailing comma in "10-15,", gives (0, 0).
                    max = min;
                }

                // Reversed limits are swapped, so "15-10" gives (10, 15). A max of 0 stays as the
                // open upper limit, so "30-" keeps (30, 0).
                if (max > 0 && min > max)
				{
					int tmp = min;
					min = max;
					max = tmp;
				}
				classes.Add(new MinMaxInt32(min, max));
			}
			allRowsParsedOk = !failed;
			return classes;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: panel1 holds OK and Cancel, panel2 holds the radio buttons, and
		/// _gridPanel receives the grids in loadUI. AcceptButton and CancelButton map Enter and
		/// Escape to the two buttons, and Load runs MortalityPerDiameterEditDialog_Load.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MortalityPerDiameterEditDialog));
			panel1 = new Panel();
			_okButton = new Button();
			_cancelButton = new Button();
			_speciesRadio = new RadioButton();
			_speciesGroupRadio = new RadioButton();
			_gridPanel = new Panel();
			errorProvider1 = new ErrorProvider(components);
			panel2 = new Panel();
			panel1.SuspendLayout();
			((ISupportInitialize)errorProvider1).BeginInit();
			panel2.SuspendLayout();
			SuspendLayout();
			// 
			// panel1
			// 
			panel1.Controls.Add(_okButton);
			panel1.Controls.Add(_cancelButton);
			resources.ApplyResources(panel1, "panel1");
			panel1.Name = "panel1";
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
			// _speciesRadio
			// 
			resources.ApplyResources(_speciesRadio, "_speciesRadio");
			_speciesRadio.Name = "_speciesRadio";
			_speciesRadio.TabStop = true;
			_speciesRadio.UseVisualStyleBackColor = true;
			// 
			// _speciesGroupRadio
			// 
			resources.ApplyResources(_speciesGroupRadio, "_speciesGroupRadio");
			_speciesGroupRadio.Name = "_speciesGroupRadio";
			_speciesGroupRadio.TabStop = true;
			_speciesGroupRadio.UseVisualStyleBackColor = true;
			// 
			// _gridPanel
			// 
			resources.ApplyResources(_gridPanel, "_gridPanel");
			_gridPanel.Name = "_gridPanel";
			// 
			// errorProvider1
			// 
			errorProvider1.ContainerControl = this;
			// 
			// panel2
			// 
			panel2.Controls.Add(_speciesGroupRadio);
			panel2.Controls.Add(_speciesRadio);
			resources.ApplyResources(panel2, "panel2");
			panel2.Name = "panel2";
			// 
			// MortalityPerDiameterEditDialog
			// 
			AcceptButton = _okButton;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = _cancelButton;
			Controls.Add(_gridPanel);
			Controls.Add(panel2);
			Controls.Add(panel1);
			Name = "MortalityPerDiameterEditDialog";
			Style = VisualStyle.Office2003;
			Load += MortalityPerDiameterEditDialog_Load;
			panel1.ResumeLayout(false);
			((ISupportInitialize)errorProvider1).EndInit();
			panel2.ResumeLayout(false);
			panel2.PerformLayout();
			ResumeLayout(false);
		}
	}
}
