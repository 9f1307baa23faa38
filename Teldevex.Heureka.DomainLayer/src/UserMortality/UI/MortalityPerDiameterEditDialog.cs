/*
 * Lets the user edit a UserMortalityDefinition's rows, each pairing species or species groups with
 * diameter classes typed as text such as "10 - 20 cm, 40 - * cm". Two grids, one per species mode,
 * are bound to one BindingList over the definition's rows. A radio pair shows one grid and copies
 * the unbound diameter text to it on every switch. On load, the stored classes are formatted into
 * the visible grid. Cell edits, the sub-dialog and mode switches all rerun the row checks. OK
 * parses each row's text back into the definition only when every row passes.
 */
namespace Teldevex.Heureka.DomainLayer.UserMortality.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using Teldevex.Heureka.BaseLayer.ComponentModel;
    using Teldevex.Heureka.BaseLayer.HeurekaForms;
    using Teldevex.Heureka.DomainLayer.CommonForestModels;
    using Teldevex.Heureka.DomainLayer.Properties;
    using Teldevex.Heureka.DomainLayer.TreatmentModel.UI;
    using Teldevex.Heureka.BaseLayer.HeurekaForms.CheckBoxComboBoxNamespace;

    /// <summary>
    /// Edits the Definition object in place: rows are added, removed and reordered in Definitions
    /// through the BindingList, species choices go through the bound column, and diameter classes
    /// are written only when OK succeeds.
    /// </summary>
    public class MortalityPerDiameterEditDialog : HeurekaForm
    {
        /// <summary>
        /// Wraps definition.Definitions rather than copying it, so adding, removing or moving rows
        /// here changes the definition's own list. Both grids use it as DataSource, so they always
        /// show the same rows in the same order.
        /// </summary>
        private BindingList<UserMortalityDataDefinition> _definitionList;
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
        /// Separator between diameter classes; the parser also accepts ';', which it turns into
        /// this character.
        /// </summary>
        private readonly char Delimiter = ',';
        /// <summary>
        /// Marks an open limit: alone it means the whole range, and before or after '-' it means no
        /// lower or upper bound. The parser drops it, so an empty side becomes 0.
        /// </summary>
        private readonly char Wildcard = '*';

        /// <summary>
        /// Needs a non-null definition. InitializeComponent must run first because loadUI adds the
        /// grids to _gridPanel, and _definitionList must exist before loadUI binds the grids to it.
        /// </summary>
        public MortalityPerDiameterEditDialog(UserMortalityDefinition definition)
        {
            this.InitializeComponent();
            this.Definition = definition;

            this._definitionList = new BindingList<UserMortalityDataDefinition>(definition.Definitions);

            this.loadUI(definition);
        }

        public UserMortalityDefinition Definition { get; private set; }

        /// <summary>
        /// Fills the diameter text only in the grid of the current mode; the other grid gets the
        /// text copied over when the mode radio changes.
        /// </summary>
        private void MortalityPerDiameterEditDialog_Load(object sender, EventArgs e)
        {
            if (Definition.UseSpeciesGroups)
            {
                this.loadDefinitionIntoGrid(this._speciesGroupCodeGrid.DataGrid);
            }
            else
            {
                this.loadDefinitionIntoGrid(this._speciesCodeGrid.DataGrid);
            }
        }

        /// <summary>
        /// Setting the radios last fires the CheckedChanged handler of the matching radio, which
        /// shows one grid, hides the other and sets UseSpeciesGroups to the value it already has.
        /// </summary>
        private void loadUI(UserMortalityDefinition definition)
        {
            this._speciesGroupCodeGrid = new EnumSettingsGrid<SpeciesGroupCode>(false);
            this._speciesCodeGrid = new EnumSettingsGrid<SpeciesCode>(false);
            this._gridPanel.Controls.Add(this._speciesGroupCodeGrid);
            this._gridPanel.Controls.Add(this._speciesCodeGrid);

            this.loadGrid(this._speciesGroupCodeGrid, this.generateSpeciesGroupColumns());
            this.loadGrid(this._speciesCodeGrid, this.generateSpeciesColumns());

            this._speciesGroupRadio.CheckedChanged += this.SpeciesGroupRadioOnCheckedChanged;
            this._speciesRadio.CheckedChanged += this.SpeciesRadioOnCheckedChanged;

            this._speciesGroupRadio.Checked = definition.UseSpeciesGroups;
            this._speciesRadio.Checked = !definition.UseSpeciesGroups;
        }

        /// <summary>
        /// Shared setup for both grids. The lambdas capture the grid argument, so each grid's
        /// buttons act on that grid's own selection while changing the one shared list.
        /// </summary>
        private void loadGrid<T>(EnumSettingsGrid<T> grid, DataGridViewColumn[] dataGridViewColumns) where T : struct, IConvertible
        {
            grid.DataGrid.Columns.AddRange(dataGridViewColumns);
            grid.DataGrid.AutoGenerateColumns = false;
            grid.DataGrid.AllowUserToAddRows = false;
            grid.DataGrid.DataSource = this._definitionList;
            grid.Location = new System.Drawing.Point(0, 0);
            grid.Width = this._gridPanel.Width;
            grid.Height = this._gridPanel.Height;
            grid.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Top;

            grid.RemoveRowFunction = () =>
            {
                foreach (DataGridViewRow row in grid.DataGrid.SelectedRows)
                {
                    this._definitionList.RemoveAt(row.Index);
                }
            };
            grid.AddRowFunction = () => this._definitionList.Add(new UserMortalityDataDefinition());
            // Expects one selected row that is not the first. The row's object is removed and
            // inserted one place higher. Column 1 is not data-bound, so its text would not travel
            // with the object; it is saved first and written back at the new index, and that row
            // is selected again.
            grid.MoveUpFunction = () =>
            {
                int selectedIndex = grid.DataGrid.SelectedRows[0].Index;
                UserMortalityDataDefinition definition = this._definitionList[selectedIndex];
                object dataCell = grid.DataGrid.SelectedRows[0].Cells[1].Value;
                this._definitionList.RemoveAt(selectedIndex);
                this._definitionList.Insert(selectedIndex - 1, definition);
                grid.DataGrid.ClearSelection();
                grid.DataGrid.Rows[selectedIndex - 1].Selected = true;
                grid.DataGrid.Rows[selectedIndex - 1].Cells[1].Value = dataCell;
            };
            // Mirror of MoveUpFunction: expects one selected row that is not the last, and moves
            // it one place lower together with its diameter text.
            grid.MoveDownFunction = () =>
            {
                int selectedIndex = grid.DataGrid.SelectedRows[0].Index;
                UserMortalityDataDefinition definition = this._definitionList[selectedIndex];
                object dataCell = grid.DataGrid.SelectedRows[0].Cells[1].Value;
                this._definitionList.RemoveAt(selectedIndex);
                this._definitionList.Insert(selectedIndex + 1, definition);
                grid.DataGrid.ClearSelection();
                grid.DataGrid.Rows[selectedIndex + 1].Selected = true;
                grid.DataGrid.Rows[selectedIndex + 1].Cells[1].Value = dataCell;
            };

            // Both grids share these handlers; the sender tells which grid raised the event.
            grid.DataGrid.CellClick += this.DataGridOnCellClick;
            grid.DataGrid.CellValueChanged += this.DataGridOnCellValueChanged;
        }

        /// <summary>
        /// Opens the diameter-class sub-dialog from the button column (index 2), seeded with the
        /// row's current text parsed into classes. Header clicks (RowIndex -1) are ignored.
        /// </summary>
        private void DataGridOnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dataGridView = sender as DataGridView;

            if (dataGridView == null || e.RowIndex == -1)
            {
                return;
            }
            
            if (e.ColumnIndex == 2) 
            {
                string diameterClassesString = dataGridView.Rows[e.RowIndex].Cells[1].Value == null
                                                ? string.Empty
                                                : dataGridView.Rows[e.RowIndex].Cells[1].Value.ToString();
                // An empty cell parses to a single open class (0, 0).
                EditDiameterClassesDialog editDiameterClassesDialog = new EditDiameterClassesDialog(this.parseDiameterClasses(diameterClassesString));
                editDiameterClassesDialog.ShowDialog(this);
                if (editDiameterClassesDialog.DialogResult == DialogResult.OK)
                {
                    // The result is written to the same row of both grids so that a later mode
                    // switch keeps it. Writing the cell raises CellValueChanged, which rechecks
                    // all rows.
                    this._speciesGroupCodeGrid.DataGrid.Rows[e.RowIndex].Cells[1].Value =
                        this.getStringFromClasses(editDiameterClassesDialog.DiameterClasses);
                    this._speciesCodeGrid.DataGrid.Rows[e.RowIndex].Cells[1].Value =
                        this.getStringFromClasses(editDiameterClassesDialog.DiameterClasses);
                }

                editDiameterClassesDialog.Dispose();
            }
        }

        /// <summary>
        /// Any value change in either grid revalidates every row so the error marks stay current.
        /// This includes species picks and the copies made on a mode switch.
        /// </summary>
        private void DataGridOnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!(sender is DataGridView))
            {
                return;
            }

            this.verifyAllRows();
        }

        /// <summary>
        /// Acts only when this radio becomes checked, so the unchecking event of the other radio
        /// does nothing. Column 1 is unbound and each grid holds its own copy, so each row's text
        /// is copied from the species grid before the rows are checked against the group lists.
        /// </summary>
        private void SpeciesGroupRadioOnCheckedChanged(object sender, EventArgs eventArgs)
        {
            if (this._speciesGroupRadio.Checked)
            {
                this._speciesGroupCodeGrid.Visible = true;
                this._speciesCodeGrid.Visible = false;

                this.Definition.UseSpeciesGroups = true;

                for (int rowIndex = 0; rowIndex < this._speciesCodeGrid.DataGrid.Rows.Count; rowIndex++)
                {
                    DataGridViewRow speciesRow = this._speciesCodeGrid.DataGrid.Rows[rowIndex];
                    this._speciesGroupCodeGrid.DataGrid[1, rowIndex].Value = speciesRow.Cells[1].Value;
                }

                this.verifyAllRows();
            }
        }

        /// <summary>
        /// Same as the group handler in the other direction. Rows match by index because both grids
        /// show the same list.
        /// </summary>
        private void SpeciesRadioOnCheckedChanged(object sender, EventArgs eventArgs)
        {
            if (this._speciesRadio.Checked)
            {
                this._speciesGroupCodeGrid.Visible = false;
                this._speciesCodeGrid.Visible = true;

                this.Definition.UseSpeciesGroups = false;

                for (int rowIndex = 0; rowIndex < this._speciesGroupCodeGrid.DataGrid.Rows.Count; rowIndex++)
                {
                    DataGridViewRow speciesRow = this._speciesGroupCodeGrid.DataGrid.Rows[rowIndex];
                    this._speciesCodeGrid.DataGrid[1, rowIndex].Value = speciesRow.Cells[1].Value;
                }

                this.verifyAllRows();
            }
        }

        /// <summary>
        /// Column 0 edits a row's SpeciesGroups through a checkbox combo over group values only;
        /// the species version binds Species instead. The column indexes 1 and 2 used elsewhere
        /// depend on this single column coming first.
        /// </summary>
        private DataGridViewColumn[] generateSpeciesGroupColumns()
        {
            List<DataGridViewColumn> columns = new List<DataGridViewColumn>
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
                                                      };

            columns.AddRange(this.generateGeneralColumns());

            return columns.ToArray();
        }

        private DataGridViewColumn[] generateSpeciesColumns()
        {
            List<DataGridViewColumn> columns = new List<DataGridViewColumn>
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
                                                   };

            columns.AddRange(this.generateGeneralColumns());

            return columns.ToArray();
        }

        /// <summary>
        /// Column 1 holds the diameter text and has no DataPropertyName, so it is not bound to the
        /// row object. Column 2 is the Edit button handled in DataGridOnCellClick. A new array is
        /// built on each call because a column object can belong to only one grid.
        /// </summary>
        private DataGridViewColumn[] generateGeneralColumns()
        {
            return new List<DataGridViewColumn>
                                                       {
                                                           new DataGridViewTextBoxColumn
                                                               {
                                                                   Name = "DiameterClasses",
                                                                   HeaderText = Resources.MortalityPerDiameterEditDialog_Diameter_Classes,
                                                                   AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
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

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// DialogResult is set first. On failure it is reset to None, which keeps the modal form
        /// open so the rows can be corrected, and the error icon is shown on the OK button.
        /// </summary>
        private void _okButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;

            if (this.verifyAllRows())
            {
                this.errorProvider1.SetError(this._okButton, string.Empty);
                this.loadClassesIntoDefinition();
                this.Close();
            }
            else
            {
                this.DialogResult = DialogResult.None;
                this.errorProvider1.SetError(this._okButton, Resources.MortalityPerDiameterEditDialog_One_or_more_rows_contains_errors);
            }
        }

        /// <summary>
        /// Checks each model row against the grid row at the same index in the active grid: it
        /// needs at least one species or group for the current mode, then diameter text that
        /// parses. Every row's ErrorText is set or cleared, and all rows are visited even after a
        /// failure, so every bad row is marked. Example: "10-20-30" splits into three limits and
        /// fails.
        /// </summary>
        private bool verifyAllRows()
        {
            bool allRowsOk = true;
            for (int row = 0; row < this.Definition.Definitions.Count; row++)
            {
                UserMortalityDataDefinition definition = this.Definition.Definitions[row];
                DataGridViewRow dataGridRow = this.Definition.UseSpeciesGroups ? this._speciesGroupCodeGrid.DataGrid.Rows[row] : this._speciesCodeGrid.DataGrid.Rows[row];

                if (this.Definition.UseSpeciesGroups && (definition.SpeciesGroups).Count == 0)
                {
                    dataGridRow.ErrorText = Resources.MortalityPerDiameterEditDialog_Min_one_speciesgroup_set;
                    allRowsOk = false;
                }
                else if (!this.Definition.UseSpeciesGroups && (definition.Species).Count == 0)
                {
                    dataGridRow.ErrorText = Resources.MortalityPerDiameterEditDialog_Min_one_species_set;
                    allRowsOk = false;
                }
                else
                {
                    bool parsedOk;
                    string diameterClassString = dataGridRow.Cells[1].Value == null
                                                ? string.Empty
                                                : dataGridRow.Cells[1].Value.ToString();
                    IList<MinMaxInt32> diameterClasses = this.parseDiameterClasses(diameterClassString, out parsedOk);
                    if (!parsedOk)
                    {
                        dataGridRow.ErrorText = Resources.MortalityPerDiameterEditDialog_Diameter_class_data_parse;
                        allRowsOk = false;
                    }
                    else if (diameterClasses.Count == 0)
                    {
                        dataGridRow.ErrorText = Resources.MortalityPerDiameterEditDialog_Min_one_diameter_class;
                        allRowsOk = false;
                    }
                    else
                    {
                        dataGridRow.ErrorText = string.Empty;
                    }
                }
            }

            return allRowsOk;
        }

        /// <summary>
        /// Runs only after verifyAllRows has passed, so every row's text parses. It replaces each
        /// row's DiameterClasses with the parsed list, and text in the inactive grid is ignored.
        /// </summary>
        private void loadClassesIntoDefinition()
        {
            for (int row = 0; row < this.Definition.Definitions.Count; row++)
            {
                UserMortalityDataDefinition definition = this.Definition.Definitions[row];
                DataGridViewRow dataGridRow = this.Definition.UseSpeciesGroups ? this._speciesGroupCodeGrid.DataGrid.Rows[row] : this._speciesCodeGrid.DataGrid.Rows[row];
                string diameterClassString = dataGridRow.Cells[1].Value == null
                                                ? string.Empty
                                                : dataGridRow.Cells[1].Value.ToString();
                definition.DiameterClasses = this.parseDiameterClasses(diameterClassString);
            }
        }

        /// <summary>
        /// The diameter text column is unbound, so the stored classes are formatted into it by
        /// hand, row by row in list order.
        /// </summary>
        private void loadDefinitionIntoGrid(DataGridView grid)
        {
            for (int row = 0; row < this.Definition.Definitions.Count; row++) 
            {
                UserMortalityDataDefinition definition = this.Definition.Definitions[row];

                string classString = this.getStringFromClasses(definition.DiameterClasses);
                grid[1, row].Value = classString;
            }
        }

        /// <summary>
        /// Formats classes in the form the parser reads back. Traces: (10, 20) gives "10 - 20 cm";
        /// (15, 15) gives "15 cm"; (40, 0) gives "40 - * cm"; (0, 30) gives "* - 30 cm"; (30, 10)
        /// is reordered to "10 - 30 cm"; (0, 0) gives " * ". Classes are joined by ", ".
        /// </summary>
        private string getStringFromClasses(IEnumerable<MinMaxInt32> diameterClasses)
        {
            StringBuilder buf = new StringBuilder();

            bool first = true;

            foreach (MinMaxInt32 c in diameterClasses)
            {
                if (!first)
                {
                    buf.Append(this.Delimiter).Append(" ");
                }

                // A Max of 0 means no upper limit, so in that case Min is kept as it is instead of
                // ordering the pair.
                int min = c.Max == 0 ? c.Min : Math.Min(c.Min, c.Max);
                int max = c.Max == 0 ? c.Max : Math.Max(c.Min, c.Max);

                if (c.Min == 0 && c.Max == 0)
                {
                    buf.Append(" " + this.Wildcard + " ");
                    first = false;
                }
                else
                {
                    buf.Append(min == 0 ? this.Wildcard.ToString() : min.ToString());
                    // Equal limits print a single number; the dash part appears for an open top or
                    // a real range.
                    if (max == 0 || max > min)
                    {
                        buf.Append(" - ");
                        buf.Append(max == 0 ? this.Wildcard.ToString() : max.ToString());
                    }

                    buf.Append(" cm");
                    first = false;
                }
            }

            return buf.ToString();
        }

        private IList<MinMaxInt32> parseDiameterClasses(string classData)
        {
            bool parsedOk;
            return this.parseDiameterClasses(classData, out parsedOk);
        }

        /// <summary>
        /// Strips spaces, "cm" and the wildcard, turns ';' into ',', and splits the text into
        /// classes, each "min-max" or a single value. Empty text, including " * " after stripping,
        /// yields one class (0, 0). Examples: "10-20" gives (10, 20), "15" gives (15, 15), "40-"
        /// gives (40, 0), "-30" gives (0, 30) and "30-10" is swapped to (10, 30).
        /// </summary>
        private IList<MinMaxInt32> parseDiameterClasses(string classData, out bool allRowsParsedOk)
        {
            List<MinMaxInt32> diameterClasses = new List<MinMaxInt32>();
            classData = classData.Replace(" ", string.Empty).Replace("cm", string.Empty).Replace(this.Wildcard.ToString(), string.Empty)
                .Replace(';', this.Delimiter);

            bool allParsed = false;

            allRowsParsedOk = true;

            if (string.IsNullOrEmpty(classData))
            {
                diameterClasses.Add(new MinMaxInt32(0, 0));
                return diameterClasses;
            }

            // An empty piece, such as the one after the trailing comma in "10,", gives (0, 0), an
            // open class.
            foreach (string classDef in classData.Split(this.Delimiter))
            {
                string[] limits = classDef.Split('-');

                int limitMin = 0;
                int limitMax = 0;

                // A piece with more than one '-' or with a non-number is skipped and marks the
                // parse as failed, but the good pieces are still returned.
                if (limits.Length > 2)
                {
                    allParsed = true;
                    continue;
                }

                if (limits.Length >= 1)
                {
                    if (string.IsNullOrEmpty(limits[0]))
                    {
                        limitMin = 0;
                    }
                    else if (!int.TryParse(limits[0], out limitMin))
                    {
                        allParsed = true;
                        continue;
                    }
                }

                if (limits.Length == 2)
                {
                    if (string.IsNullOrEmpty(limits[1]))
                    {
                        limitMax = 0;
                    }
                    else if (!int.TryParse(limits[1], out limitMax))
                    {
                        allParsed = true;
                        continue;
                    }
                }
                else
                {
                    limitMax = limitMin;
                }

                // Swaps only when there is an upper limit; a max of 0 means open-ended, so (40, 0)
                // stays as it is.
                if (limitMax > 0 && limitMin > limitMax)
                {
                    int tmpLimit = limitMin;
                    limitMin = limitMax;
                    limitMax = tmpLimit;
                }

                diameterClasses.Add(new MinMaxInt32(limitMin, limitMax));
            }

            // allParsed becomes true when any piece fails, so the out value is its negation.
            allRowsParsedOk = !allParsed;

            return diameterClasses;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed controls and applies localized layout from resources; the grids are
        /// added later in loadUI. Cancel both carries DialogResult.Cancel and is the form's
        /// CancelButton, so Esc closes the dialog as cancelled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MortalityPerDiameterEditDialog));
            this.panel1 = new Panel();
            this._okButton = new Button();
            this._cancelButton = new Button();
            this._speciesRadio = new RadioButton();
            this._speciesGroupRadio = new RadioButton();
            this._gridPanel = new Panel();
            this.errorProvider1 = new ErrorProvider(this.components);
            this.panel2 = new Panel();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)this.errorProvider1).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();

            this.panel1.Controls.Add(this._okButton);
            this.panel1.Controls.Add(this._cancelButton);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";

            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += this._okButton_Click;

            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += this._cancelButton_Click;

            resources.ApplyResources(this._speciesRadio, "_speciesRadio");
            this._speciesRadio.Name = "_speciesRadio";
            this._speciesRadio.TabStop = true;
            this._speciesRadio.UseVisualStyleBackColor = true;

            resources.ApplyResources(this._speciesGroupRadio, "_speciesGroupRadio");
            this._speciesGroupRadio.Name = "_speciesGroupRadio";
            this._speciesGroupRadio.TabStop = true;
            this._speciesGroupRadio.UseVisualStyleBackColor = true;

            resources.ApplyResources(this._gridPanel, "_gridPanel");
            this._gridPanel.Name = "_gridPanel";

            this.errorProvider1.ContainerControl = this;

            this.panel2.Controls.Add(this._speciesGroupRadio);
            this.panel2.Controls.Add(this._speciesRadio);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";

            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._gridPanel);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "MortalityPerDiameterEditDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.Load += this.MortalityPerDiameterEditDialog_Load;
            this.panel1.ResumeLayout(false);
            ((ISupportInitialize)this.errorProvider1).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
