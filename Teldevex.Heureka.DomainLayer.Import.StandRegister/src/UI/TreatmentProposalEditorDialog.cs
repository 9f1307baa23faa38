/*
 * Lets the user view, add, edit and delete the treatment proposals of one treatment unit in the
 * forest database of the active project's analysis area. The constructor checks that database,
 * opens a connection to it that stays open, and fills the combos. Load checks that the proposal
 * table exists, opens a ReadCommitted transaction and loads every proposal into the typed dataset
 * through an adapter. It then fills the top-level area combo. Choosing an area loads its treatment
 * units, and choosing a unit binds the grid to a sorted view of that unit's proposals. Edits stay
 * in the dataset until OK validates the rows, sends the changes through the adapter and commits;
 * the connection is closed when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.Properties;
using MultiLang;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister.UI
{
    public class TreatmentProposalEditorDialog : HeurekaForm
    {
        #region Fields

        /// <summary>
        /// Connection info of the analysis area's forest database; used for the long-lived _db and
        /// for the short-lived connections opened in fillAreaList and fillTreatmentUnitCombo.
        /// </summary>
        private readonly DBInfo _dbInfo;
        /// <summary>
        /// Opened in the constructor and kept open for the dialog's lifetime, since the transaction
        /// and adapter run on it; closed in FormClosing.
        /// </summary>
        private readonly DBBase _db;
        /// <summary>
        /// Holds the top-level areas and the proposals loaded from the database; the grid binds to
        /// views of its TreatmentProposal table, so every edit, addition and deletion stays in
        /// memory until OK.
        /// </summary>
        private readonly dsForest _dsForest;
        /// <summary>
        /// Built on SELECT * in fillTreatmentProposals; its Update on OK writes each added,
        /// modified and deleted proposal row. It stays null if Load closed the dialog early.
        /// </summary>
        private IDbDataAdapter _dataAdapter;
        /// <summary>
        /// Begun in Load and committed only by a successful OK.
        /// </summary>
        private IDbTransaction _transaction;
        /// <summary>
        /// Set by OK; while set, updateButtonErrorMessage keeps the OK button's error icon in step
        /// with the rows' errors, and it is cleared once no row has an error.
        /// </summary>
        private bool _okPressed;
        /// <summary>
        /// Hand-off from CellParsing to CellEndEdit: true only right after typed intensity text was
        /// parsed, so CellEndEdit rescales only a freshly typed value.
        /// </summary>
        private bool _thinningIntensityParsed;
        /// <summary>
        /// Treatments whose proposals carry a species; drives the species combo's visibility, the
        /// species cell's enabled state and the clearing of species for other treatments.
        /// </summary>
        private static readonly TreatmentType[] speciesTreatments = new[]
        {
            TreatmentType.Planting,
            TreatmentType.Sowing,
            TreatmentType.FinalFelling,
            TreatmentType.Thinning,
        };

        #endregion

        #region Constructors

        /// <summary>
        /// Throws before any connection is opened when there is no analysis area or its forest
        /// database has no known provider.
        /// </summary>
        public TreatmentProposalEditorDialog()
        {
            InitializeComponent();

            // make sure an analysis area is selected and that it is connected to a forest database
            var aa = (AnalysisArea)Service<IProjectService>.Get().ActiveProject.GetItem(typeof(AnalysisArea));
            if (aa == null || aa.ForestDb == null || aa.ForestDb.Provider == BaseLayer.Database.Common.DbProvider.Unknown)
            {
                throw new HeurekaConfigurationErrorException(LocalizedStrings.ml_string(89, "Forest database not set"));
            }

            // Key filters for the Add inputs; isAddProposalInputValid still parses both texts
            // before Add is enabled.
            _yearTextBox.KeyPress += InputHelper.KeyPress_ensureInteger;
            _thinningIntensityTextBox.KeyPress += InputHelper.KeyPress_ensureDecimal;
            // Intensity is stored as a fraction, so P2 shows a stored 0.25 as 25.00 percent.
            ThinningIntensityColumn.DefaultCellStyle.Format = "P2";
            // The grid shows only its designer columns, bound by DataPropertyName; otherwise
            // binding a view would add a column for every table field, such as the guids.
            dataGridView1.AutoGenerateColumns = false;

            // Each fill method gives the Add panel's combo and the matching grid column the same
            // items, so a code stored in a row resolves to the same name the user picked.
            fillTreatmentTypeCombo();
            fillSpeciesCombo();
            fillThinningFormCombo();

            // The connection opened here is the one the transaction in fillTreatmentProposals runs
            // on.
            this._dbInfo = aa.ForestDb;
            this._db = DBFactory.GetDB(_dbInfo);
            this._db.Open();

            // Stays empty until Load fills it.
            this._dsForest = new dsForest();
        }
        #endregion

        #region Methods

        /// <summary>
        /// TreatmentType is used as flags: a value is listed when it is zero or negative, or shares
        /// a bit with ValidTreatments. For example, if ValidTreatments were Thinning |
        /// FinalFelling, only those two and any value at or below zero would be listed.
        /// </summary>
        private void fillTreatmentTypeCombo()
        {
            _treatmentCombo.Items.Clear();
            _treatmentCombo.DisplayMember = "Name";
            _treatmentCombo.ValueMember = "Value";
            TreatmentType validTreatments = TreatmentProposalManager.ValidTreatments;
            foreach (TreatmentType treatment in Enum.GetValues(typeof(TreatmentType)))
            {
                if (treatment <= 0 || (treatment & validTreatments) != 0)
                {
                    var treatmentStr = ResourceEnumConverter.ConvertToString(treatment);
                    var entry = new EnumNameValueItem<int>((int)treatment, treatmentStr);
                    _treatmentCombo.Items.Add(entry);
                }
            }

            ComboBoxWidthHelper.FixWidth(_treatmentCombo);

            // The grid column gets the same filtered list; a row holding a type not in it is
            // reported by dataGridView1_DataError as an invalid treatment type.
            TreatmentTypeColumn.Items.Clear();
            TreatmentTypeColumn.DisplayMember = "Name";
            TreatmentTypeColumn.ValueMember = "Value";
            foreach (TreatmentType treatment in Enum.GetValues(typeof(TreatmentType)))
            {
                if (treatment <= 0 || (treatment & validTreatments) != 0)
                {
                    var treatmentStr = ResourceEnumConverter.ConvertToString(treatment);
                    var entry = new EnumNameValueItem<int>((int)treatment, treatmentStr);
                    TreatmentTypeColumn.Items.Add(entry);
                }
            }

            ComboBoxWidthHelper.FixWidth(TreatmentTypeColumn);
        }

        /// <summary>
        /// Both species lists start with the two codes -1 and -2, which are stored in the row as
        /// they stand, and then hold every SpeciesCode unfiltered.
        /// </summary>
        private void fillSpeciesCombo()
        {
            _speciesComboBox.Items.Clear();
            _speciesComboBox.DisplayMember = "Name";
            _speciesComboBox.ValueMember = "Value";
            // automatically have the correct species used
            _speciesComboBox.Items.Add(new EnumNameValueItem<int>(-1, Resources.TreatmentProposalEditorDialog_Auto));
            // clear the proposal species and use base trees species
            _speciesComboBox.Items.Add(new EnumNameValueItem<int>(-2, Resources.TreatmentProposalEditorDialog_Site_Index_Species));
            foreach (SpeciesCode species in Enum.GetValues(typeof(SpeciesCode)))
            {
                string formattedSpecies = ResourceEnumConverter.ConvertToString(species);
                var entry = new EnumNameValueItem<int>((int) species, formattedSpecies);
                _speciesComboBox.Items.Add(entry);
            }

            ComboBoxWidthHelper.FixWidth(_speciesComboBox);

            // The grid column needs the same entries, including -1 and -2, so CellFormatting can
            // turn any stored species code into its name.
            SpeciesColumn.Items.Clear();
            SpeciesColumn.DisplayMember = "Name";
            SpeciesColumn.ValueMember = "Value";
            // automatically have the correct species used
            SpeciesColumn.Items.Add(new EnumNameValueItem<int>(-1, Resources.TreatmentProposalEditorDialog_Auto));
            // clear the proposal species and use base trees species
            SpeciesColumn.Items.Add(new EnumNameValueItem<int>(-2, Resources.TreatmentProposalEditorDialog_Site_Index_Species));
            foreach (SpeciesCode species in Enum.GetValues(typeof(SpeciesCode)))
            {
                string formattedSpecies = ResourceEnumConverter.ConvertToString(species);
                var entry = new EnumNameValueItem<int>((int)species, formattedSpecies);
                SpeciesColumn.Items.Add(entry);
            }

            ComboBoxWidthHelper.FixWidth(SpeciesColumn);
        }

        /// <summary>
        /// The first entry's value is DBNull; choosing it stores a null thinning form, and
        /// _addButton_Click recognises it by its EnumNameValueItem&lt;DBNull&gt; type.
        /// </summary>
        private void fillThinningFormCombo()
        {
            _thinningFormComboBox.Items.Clear();
            _thinningFormComboBox.DisplayMember = "Name";
            _thinningFormComboBox.ValueMember = "Value";
            _thinningFormComboBox.Items.Add(new EnumNameValueItem<DBNull>(DBNull.Value, Resources.TreatmentProposalEditorDialog_Use_control_table));
            foreach (ThinningFormType thinningForm in Enum.GetValues(typeof(ThinningFormType)))
            {
                string formattedThinning = ResourceEnumConverter.ConvertToString(thinningForm);
                var entry = new EnumNameValueItem<int>((int) thinningForm, formattedThinning);
                _thinningFormComboBox.Items.Add(entry);
            }

            ComboBoxWidthHelper.FixWidth(_thinningFormComboBox);

            ThinningFormColumn.Items.Clear();
            ThinningFormColumn.DisplayMember = "Name";
            ThinningFormColumn.ValueMember = "Value";
            // In the grid, a null ThinningForm value matches this DBNull entry, so the cell shows
            // its text rather than a blank.
            ThinningFormColumn.Items.Add(new EnumNameValueItem<DBNull>(DBNull.Value, Resources.TreatmentProposalEditorDialog_Use_control_table));
            foreach (ThinningFormType thinningForm in Enum.GetValues(typeof(ThinningFormType)))
            {
                string formattedThinning = ResourceEnumConverter.ConvertToString(thinningForm);
                var entry = new EnumNameValueItem<int>((int)thinningForm, formattedThinning);
                ThinningFormColumn.Items.Add(entry);
            }

            ComboBoxWidthHelper.FixWidth(ThinningFormColumn);
        }

        /// <summary>
        /// Uses its own ForestManager connection and loads only root areas, those without a parent,
        /// into dsForest.Area.
        /// </summary>
        private void fillAreaList()
        {
            ForestManager forestManager = new ForestManager(_dbInfo);
            var condition = "WHERE ParentAreaGUID IS NULL";
            forestManager.FillAreas(this._dsForest, condition);
        }

        /// <summary>
        /// Binding a non-empty table selects its first row, which runs
        /// _areaNodeComboBox_SelectedIndexChanged and loads that area's treatment units.
        /// </summary>
        private void fillAreaCombo()
        {
            _areaNodeComboBox.DisplayMember = "Description";
            _areaNodeComboBox.ValueMember = "AreaGUID";
            _areaNodeComboBox.DataSource = _dsForest.Area;
            ComboBoxWidthHelper.FixWidth(_areaNodeComboBox);
        }

        /// <summary>
        /// The transaction opened here stays open while the dialog is up; the adapter is built on
        /// it, so both Fill and the later Update run inside it.
        /// </summary>
        private void fillTreatmentProposals()
        {
            _transaction = _db.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

            // remove constraint and relation to treatment unit table
            this._dsForest.TreatmentProposal.Constraints.Remove("FK_TreatmentUnit_TreatmentProposal");
            // Only proposals are loaded, not treatment units, so the foreign key to TreatmentUnit
            // is dropped first; with it in place, proposal rows without a matching unit row in the
            // dataset would break the constraint.
            this._dsForest.Relations.Remove("FK_TreatmentUnit_TreatmentProposal");

            // Loads every proposal in the database, not just those of one unit; the unit filter is
            // applied in memory when the grid is bound.
            this._dataAdapter = _db.BuildDbAdapter(this._transaction, "SELECT * FROM TREATMENTPROPOSAL");
            this._dataAdapter.Fill(this._dsForest);
        }

        /// <summary>
        /// Returns false after showing an error when the TreatmentProposal table is missing, so
        /// Load can close the dialog before any transaction is opened. SQL Server is asked through
        /// information_schema; other providers go through their ConnectionValidator.
        /// </summary>
        private bool ensureTreatmentProposalTableExists()
        {
            bool exists;
            if (_dbInfo.Provider == BaseLayer.Database.Common.DbProvider.MsSql)
            {
                var command = _db.BuildDbCommand("select case when exists(select * from information_schema.tables where table_name = 'TreatmentProposal') then 1 else 0 end;");
                command.Connection = _db.Connection;
                // ExecuteScalar returns a boxed int here because the CASE yields the literals 1 and 0.
                exists = (int)command.ExecuteScalar() == 1;
            }
            else
            {
                // The other engines keep their tables elsewhere; their connection validator knows where.
                exists = BaseLayer.Database.ConnectionValidation.ConnectionValidator.Create(_dbInfo.Provider, _dbInfo.ConnectionString)
                    .IsValid(new[] { "TreatmentProposal" }, false);
            }
            if (!exists)
            {
                MessageBox.Show("Forest database is missing the required tables for this operation. Consider updating the database.",
                    "Required tables not found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        #endregion

        #region Events

        ///////////////////////////////////////////////////
        private void _okButton_Click(object sender, System.EventArgs e)
        {
            // Set before validating so the updateButtonErrorMessage call inside ValidateGrid puts
            // an error on the OK button when a row is invalid.
            this._okPressed = true;
            // On a failed check nothing is written, the transaction stays open and the dialog
            // stays up for corrections.
            if (ValidateGrid())
            {
                // Update sends one command per changed row according to its row state, and the
                // commit then makes them permanent.
                this._dataAdapter.Update(this._dsForest);
                this._transaction.Commit();
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        ///////////////////////////////////////////////////
        private void TreatmentProposalDialog_Load(object sender, System.EventArgs e)
        {
            // Checked before anything else so a missing table closes the dialog without a
            // transaction or adapter.
            if (!ensureTreatmentProposalTableExists())
            {
                this.Close();
                return;
            }

            try
            {
                // The finally block restores the cursor even if a fill throws.
                Cursor.Current = Cursors.WaitCursor;
                // Proposals are loaded first because binding the area combo can select a unit and
                // bind the grid, which reads them.
                fillTreatmentProposals();
                fillAreaList();
                fillAreaCombo();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        ///////////////////////////////////////////////////
        private void helpButtonClicked(object sender, CancelEventArgs e)
        {
            HeurekaHelp.ShowHelp(this, Resources.TreatmentProposalEditorDialog_helpUrl);
        }

        ///////////////////////////////////////////////////
        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Header cells and cells with no value are left to the grid's own formatting.
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value == null)
            {
                return;
            }

            // A row without a treatment type gets no enabling or blanking.
            if (dataGridView1.Rows[e.RowIndex].Cells[TreatmentTypeColumn.Index].Value is DBNull)
            {
                return;
            }

            if (e.ColumnIndex == SpeciesColumn.Index)
            {
                // The species cell is editable only for the treatments in speciesTreatments; for
                // any other it is blanked, greyed out and read-only.
                var enabled = speciesTreatments.Contains((TreatmentType)dataGridView1.Rows[e.RowIndex].Cells[TreatmentTypeColumn.Index].Value);

                if (!enabled)
                {
                    e.Value = string.Empty;
                }

                setCellEnabled(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex], enabled);
            }

            if (e.ColumnIndex == ThinningIntensityColumn.Index || e.ColumnIndex == ThinningFormColumn.Index)
            {
                // Thinning form and intensity only apply to Thinning; for any other
                // treatment the cells are greyed out and read-only.
                var enabled = (TreatmentType)(dataGridView1.Rows[e.RowIndex].Cells[TreatmentTypeColumn.Index].Value) == TreatmentType.Thinning;
                setCellEnabled(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex], enabled);
                if (!enabled)
                {
                    e.Value = string.Empty;
                }
            }

            // A code is shown by the name of its item in the column, as its DisplayMember and
            // ValueMember say (Mono's combo cells show the code itself).
            var column = dataGridView1.Columns[e.ColumnIndex] as DataGridViewComboBoxColumn;
            // Looks for the column item whose ValueMember property equals the cell value; Equals
            // compares boxed values, so a stored -2 finds the site index species entry and a
            // DBNull finds the control-table entry. A cell already blanked above matches no item
            // and stays blank.
            var item = column?.Items.Cast<object>().FirstOrDefault(i => Equals(TypeDescriptor.GetProperties(i)[column.ValueMember].GetValue(i), e.Value));
            if (item != null)
            {
                // FormattingApplied tells the grid the value is final display text.
                e.Value = TypeDescriptor.GetProperties(item)[column.DisplayMember].GetValue(item);
                e.FormattingApplied = true;
            }
        }

        /// <summary>
        /// Greys a cell and makes it read-only, or gives it the window colour and makes it
        /// editable; CellFormatting calls it each time the cell is formatted, so the state follows
        /// the row's current treatment type.
        /// </summary>
        private void setCellEnabled(DataGridViewCell plantCell, bool enabled)
        {
            plantCell.Style.BackColor = enabled ? SystemColors.Window : plantCell.Style.BackColor = Color.LightGray;
            plantCell.ReadOnly = !enabled;
        }

        /// <summary>
        /// When the treatment type changes, clears the fields that do not apply to the new type, so
        /// the saved row keeps no stale data. For example, Thinning changed to Planting nulls form
        /// and intensity but keeps the species.
        /// </summary>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }

            // Rows not backed by a TreatmentProposalRow are ignored.
            if (!(((DataRowView)dataGridView1.Rows[e.RowIndex].DataBoundItem).Row is dsForest.TreatmentProposalRow row))
            {
                return;
            }

            if (e.ColumnIndex == TreatmentTypeColumn.Index)
            {
                TreatmentType treatmentType = (TreatmentType) row.TreatmentType;
                if (treatmentType != TreatmentType.Thinning)
                {
                    row.SetThinningFormNull();
                    row.SetThinningIntensityNull();
                }

                if (!speciesTreatments.Contains(treatmentType))
                {
                    row.SetSpeciesNull();
                }
            }

            // Repaints the grid so CellFormatting reassesses which cells of the changed row are
            // enabled.
            dataGridView1.Refresh();
        }

        private void TreatmentProposalEditorDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close, OK or Cancel; only OK commits the transaction.
            _db.Close();
        }

        #endregion

        private void _treatmentCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A cleared selection leaves the Add panel as it is.
            if (_treatmentCombo.SelectedItem == null)
            {
                return;
            }

            // Visibility is updated first because it also resets the species, form and intensity
            // inputs that updateAddButton then checks.
            updateAddProposalControlVisibility();
            updateAddButton();
        }

        private void _yearTextBox_TextChanged(object sender, EventArgs e)
        {
            updateAddButton();
        }

        private void _speciesComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            updateAddButton();
        }

        private void _thinningFormComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            updateAddButton();
        }

        private void _thinningIntensityTextBox_TextChanged(object sender, EventArgs e)
        {
            updateAddButton();
        }

        private void _addButton_Click(object sender, EventArgs e)
        {
            // Input is checked again here, so the casts and int.Parse below see only validated
            // values.
            if (!isAddProposalInputValid())
            {
                return;
            }

            var treatmentType = (TreatmentType)((EnumNameValueItem<int>) _treatmentCombo.SelectedItem).Value;
            // The unit combo's value is a Guid because fillTreatmentUnitCombo types that column as
            // Guid.
            var treatmentUnitGuid = (Guid)_treatmentUnitComboBox.SelectedValue;

            var row = _dsForest.TreatmentProposal.NewTreatmentProposalRow();
            row.TreatmentProposalGuid = Guid.NewGuid();
            row.TreatmentUnitGuid = treatmentUnitGuid;
            row.TreatmentType = (int)treatmentType;
            row.Year = int.Parse(_yearTextBox.Text);
            // Thinning form and intensity are set only for a thinning; other treatments leave them
            // unset.
            if (treatmentType == TreatmentType.Thinning)
            {
                // The control-table entry stores a null form.
                if (_thinningFormComboBox.SelectedItem is EnumNameValueItem<DBNull>)
                {
                    row.SetThinningFormNull();
                }
                else
                {
                    row.ThinningForm = ((EnumNameValueItem<int>) _thinningFormComboBox.SelectedItem).Value;
                }

                if (string.IsNullOrEmpty(_thinningIntensityTextBox.Text))
                {
                    row.SetThinningIntensityNull();
                }
                else
                {
                    // Entered as a percentage, stored as a fraction: "25" becomes 0.25.
                    row.ThinningIntensity = float.Parse(_thinningIntensityTextBox.Text) / 100.0f;
                }
            }

            // A chosen -1 or -2 is stored as the species code itself.
            if (speciesTreatments.Contains(treatmentType))
            {
                if (_speciesComboBox.SelectedItem == null)
                {
                    row.SetSpeciesNull();
                }
                else
                {
                    int species = ((EnumNameValueItem<int>)_speciesComboBox.SelectedItem).Value;
                    row.Species = species;
                }
            }

            // The new row goes into the table the grid's view is built on; nothing is written to
            // the database until OK.
            this._dsForest.TreatmentProposal.AddTreatmentProposalRow(row);
        }

        /// <summary>
        /// Puts a message on the grid row that matches the failing column and sets Cancel.
        /// </summary>
        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            var grid = (DataGridView) sender;

            if (e.ColumnIndex == TreatmentTypeColumn.Index)
            {
                grid.Rows[e.RowIndex].ErrorText = "Invalid treatment type";
            }
            else if (e.ColumnIndex == SpeciesColumn.Index)
            {
                grid.Rows[e.RowIndex].ErrorText = "Invalid species";
            }
            else
            {
                grid.Rows[e.RowIndex].ErrorText = "Incorrect format";
            }

            e.Cancel = true;
        }

        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            // Remove is enabled only while at least one row is selected.
            _removeButton.Enabled = dataGridView1.SelectedRows.Count > 0;
        }

        private void _removeButton_Click(object sender, System.EventArgs e)
        {
            foreach (DataGridViewRow row in dataGridView1.SelectedRows)
            {
                // The current cell is moved off a row before its data is deleted, so the grid is
                // not left positioned on a deleted row.
                if (row == dataGridView1.CurrentRow)
                {
                    dataGridView1.CurrentCell = null;
                }

                // Deleting the bound row's DataRow drops it from the view, and so from the grid,
                // and the adapter sends a DELETE on OK (Mono's grid removes only its own row).
                ((DataRowView)row.DataBoundItem).Delete();
            }
        }

        /// <summary>
        /// Checks the row being left but never cancels, so the user can move on from an invalid
        /// row; the error shows as row error text and, after OK, on the OK button.
        /// </summary>
        private void dataGridView1_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            ValidateRow(e.RowIndex);
            updateButtonErrorMessage();
        }

        /// <summary>
        /// &amp;= keeps checking after a failure, so every row's error text is refreshed before the
        /// OK button's error is updated.
        /// </summary>
        private bool ValidateGrid()
        {
            bool result = true;
            for (int index = 0; index < dataGridView1.Rows.Count; ++index)
            {
                result &= ValidateRow(index);
            }

            updateButtonErrorMessage();
            return result;
        }

        /// <summary>
        /// Only the thinning intensity is checked: a null value passes, text that is not a float
        /// fails, and a value outside 0 to 1 fails. For example, 0.25 passes and 1.5 fails.
        /// </summary>
        private bool ValidateRow(int rowIndex)
        {
            bool result = true;
            var gridRow = dataGridView1.Rows[rowIndex];

            dsForest.TreatmentProposalRow row;
            try
            {
                row = ((DataRowView)gridRow.DataBoundItem).Row as dsForest.TreatmentProposalRow;
            }
            catch (IndexOutOfRangeException)
            {
                // A row whose bound data cannot be reached counts as invalid.
                return false;
            }

            if (row == null)
            {
                return false;
            }

            if (row.TreatmentType == (int) TreatmentType.Thinning)
            {
                var thinningIntensityCell = gridRow.Cells[ThinningIntensityColumn.Index];
                if (!(thinningIntensityCell.Value is DBNull))
                {
                    // Parses the text of the stored value, so a stored 0.25 is read back as 0.25.
                    var thinningIntensityValid = float.TryParse(thinningIntensityCell.Value.ToString(), out var thinningIntensity);
                    if (!thinningIntensityValid)
                    {
                        gridRow.ErrorText = "Thinning intensity must be set for this treatment";
                        result = false;
                    }
                    else if (thinningIntensity < 0.0f || thinningIntensity > 1.0f)
                    {
                        gridRow.ErrorText = "Thinning intensity must be a value between 0 and 100";
                        result = false;
                    }
                }
            }

            if (result)
            {
                // Clears a previous error only when the row passed every check.
                gridRow.ErrorText = string.Empty;
            }

            return result;
        }

        private void updateButtonErrorMessage()
        {
            // Does nothing until OK has been pressed, so errors are not shown on the OK button
            // while the user is still editing.
            if (!this._okPressed)
            {
                return;
            }

            var result = true;
            foreach (DataGridViewRow gridRow in dataGridView1.Rows)
            {
                result &= string.IsNullOrEmpty(gridRow.ErrorText);
            }

            // One row with error text is enough to flag the OK button; once every row is clear,
            // the flag resets and later edits stop updating the button.
            errorProvider1.SetError(_okButton, result ? string.Empty : "Settings contain errors");
            if (result)
            {
                this._okPressed = false;
            }
        }

        private void _areaNodeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Unbinds the grid first so it never shows the previous area's proposals; choosing a
            // unit rebinds it.
            dataGridView1.DataSource = null;

            // Any selected value other than a Guid leaves the unit combo as it was.
            if (_areaNodeComboBox.SelectedItem == null || !(_areaNodeComboBox.SelectedValue is Guid))
            {
                return;
            }

            var areaGuid = (Guid) _areaNodeComboBox.SelectedValue;
            fillTreatmentUnitCombo(areaGuid);
        }

        private void _treatmentUnitComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no unit chosen the grid is disabled and unbound.
            dataGridView1.Enabled = _treatmentUnitComboBox.SelectedValue != null;
            if (_treatmentUnitComboBox.SelectedValue == null)
            {
                dataGridView1.DataSource = null;
                return;
            }

            var tuGuid = (Guid)_treatmentUnitComboBox.SelectedValue;

            // ensure full species info if shown since we may not always fill in the species. Also fill species to -2.
            foreach (var row in _dsForest.TreatmentProposal.Where(x => x.RowState != DataRowState.Deleted && x.TreatmentUnitGuid == tuGuid).ToList())
            {
                // Only a null species on a species treatment becomes -2, the site index species
                // entry, so the cell shows that name rather than an unmatched blank.
                if (row.IsSpeciesNull() && speciesTreatments.Contains((TreatmentType) row.TreatmentType))
                {
                    row.Species = -2;
                }
            }

            // Deleted rows are skipped because their field values cannot be read.
            var proposals = _dsForest.TreatmentProposal.Where(x => x.RowState != DataRowState.Deleted && x.TreatmentUnitGuid == tuGuid);
            try
            {
                // Sorted by sortProposal: a fertilization in 2025 gets key 2025.01 and so comes
                // after a thinning in 2025 (2025.0) and before anything in 2026.
                this.dataGridView1.DataSource = proposals.OrderBy(p => sortProposal(p)).AsDataView();
            }
            catch (PlatformNotSupportedException)
            {
                // Mono's LINQ to DataSet makes no such view; a view of the table gives the same rows in the
                // same order (sortProposal: by year, a fertilization last within its year).
                if (!_dsForest.TreatmentProposal.Columns.Contains("SortKey"))
                {
                    // Added only once, and gives the same key as sortProposal without the
                    // deleted-row case.
                    _dsForest.TreatmentProposal.Columns.Add("SortKey", typeof(double), "Year + IIF(TreatmentType = " + (int)TreatmentType.Fertilization + ", 0.01, 0)");
                }
                // Filters on the unit's guid text; CurrentRows leaves out deleted rows.
                this.dataGridView1.DataSource = new DataView(_dsForest.TreatmentProposal, "TreatmentUnitGuid = '" + tuGuid + "'", "SortKey", DataViewRowState.CurrentRows);
            }
            catch (InvalidOperationException)
            {
                MessageBox.Show("Invalid operation exception", "Invalid operation", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns the row's year, plus 0.01 for a fertilization; a deleted row returns 0.
        /// </summary>
        private double sortProposal(dsForest.TreatmentProposalRow prop)
        {
            if (prop.RowState == DataRowState.Deleted)
            {
                return 0;
            }

            // Within a year fertilization comes last, as the proposals are applied
            return prop.Year + (prop.TreatmentType == (int) TreatmentType.Fertilization ? 0.01 : 0);
        }

        /// <summary>
        /// Shows the thinning inputs only for Thinning and the species inputs only for species
        /// treatments. It resets all three inputs on every change of treatment, so a species
        /// treatment keeps Add disabled until a species is chosen again.
        /// </summary>
        private void updateAddProposalControlVisibility()
        {
            var treatmentType = (TreatmentType)((EnumNameValueItem<int>) _treatmentCombo.SelectedItem).Value;
            var showHarvest = treatmentType == TreatmentType.Thinning;
            _thinFormLabel.Visible = showHarvest;
            _thinIntLabel.Visible = showHarvest;
            _thinningFormComboBox.Visible = showHarvest;
            _thinningIntensityTextBox.Visible = showHarvest;

            _thinningFormComboBox.SelectedIndex = -1;
            _speciesComboBox.SelectedIndex = -1;
            _thinningIntensityTextBox.Text = string.Empty;

            var showSpecies = speciesTreatments.Contains(treatmentType);
            _speciesLabel.Visible = showSpecies;
            _speciesComboBox.Visible = showSpecies;
        }

        private void updateAddButton()
        {
            _addButton.Enabled = isAddProposalInputValid();
        }

        /// <summary>
        /// Checks unit, treatment, year, species and the thinning inputs in that order, and each
        /// failure writes its message on the Add button. Only the thinning branch can fail twice,
        /// and the later message wins: no form plus an intensity of 150 shows the range message.
        /// </summary>
        private bool isAddProposalInputValid()
        {
            bool result = true;
            if (_treatmentUnitComboBox.SelectedValue == null || !(_treatmentUnitComboBox.SelectedValue is Guid))
            {
                errorProvider1.SetError(_addButton, "Invalid treatment unit selected");
                result = false;
            }
            else if (_treatmentCombo.SelectedItem == null)
            {
                errorProvider1.SetError(_addButton, "No treatment selected");
                result = false;
            }
            else
            {
                // Any integer is accepted as a year.
                if (!int.TryParse(_yearTextBox.Text, out var year))
                {
                    errorProvider1.SetError(_addButton, "Invalid year");
                    result = false;
                }
                else if (speciesTreatments.Contains((TreatmentType) ((EnumNameValueItem<int>) _treatmentCombo.SelectedItem).Value) && _speciesComboBox.SelectedItem == null)
                {
                    errorProvider1.SetError(_addButton, "Invalid species");
                    result = false;
                }
                else if (((EnumNameValueItem<int>) _treatmentCombo.SelectedItem).Value == (int) TreatmentType.Thinning)
                {
                    // For Thinning the thinning form combo must have an entry selected,
                    // and "use control table" counts as one, while an empty intensity is allowed.
                    if (_thinningFormComboBox.SelectedItem == null)
                    {
                        errorProvider1.SetError(_addButton, "Thinning form must be selected");
                        result = false;
                    }

                    // Here the intensity is a percentage from 0 to 100; _addButton_Click turns it
                    // into the fraction the grid and ValidateRow use.
                    if (!string.IsNullOrEmpty(_thinningIntensityTextBox.Text))
                    {
                        var thinningSet = float.TryParse(_thinningIntensityTextBox.Text, out var thinningIntensity);
                        if (!thinningSet)
                        {
                            errorProvider1.SetError(_addButton, "Invalid thinning intensity");
                            result = false;
                        }
                        else if (thinningIntensity < 0.0f || thinningIntensity > 100.0f)
                        {
                            errorProvider1.SetError(_addButton, "Thinning intensity out of range. Should be entered as a value between 0 and 100");
                            result = false;
                        }
                    }
                }
            }

            if (result)
            {
                errorProvider1.SetError(_addButton, string.Empty);
            }

            return result;
        }

        /// <summary>
        /// Loads every treatment unit in the hierarchy under the chosen area over a separate
        /// short-lived connection, outside the dialog's transaction, and binds them to the unit
        /// combo.
        /// </summary>
        private void fillTreatmentUnitCombo(Guid areaGuid)
        {
            // The area guid goes into the query upper-cased and in single quotes, followed by the
            // column list to select.
            string sqlCmdText = TreatmentUnit.SqlTreatmentUnitsInHierarchyFunction +
                                string.Format(TreatmentUnit.SqlTreatmentUnitsInHierarchyQuery,
                                    '\'' + areaGuid.ToString().ToUpperInvariant() + '\'', "TreatmentUnit.TreatmentUnitGUID, TreatmentUnit.Description, Area.Description as AreaDescription");

            var tu = new DataTable();
            // A SQLite forest database keeps a Guid as upper-case text (SQL Server compares either case),
            // which the typed column reads back as the Guid the unit combo's value is taken as.
            tu.Columns.Add("TreatmentUnitGUID", typeof(Guid));
            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                db.Open();
                System.Data.Common.DbCommand cmd = db.BuildDbCommand(sqlCmdText);
                var adapter = db.BuildDbAdapter(null, cmd, true);
                adapter.Fill(tu);
                db.Close();
            }

            var formattedNameCol = new DataColumn("FormattedName");
            // For example, area "North" and unit "Stand 7" give "[North] - Stand 7".
            formattedNameCol.Expression = "'[' + AreaDescription + '] - ' + Description";
            tu.Columns.Add(formattedNameCol);
            tu.DefaultView.Sort = "AreaDescription, Description";

            _treatmentUnitComboBox.DisplayMember = "FormattedName";
            _treatmentUnitComboBox.ValueMember = "TreatmentUnitGUID";

            // Binding the view selects a unit, which runs
            // _treatmentUnitComboBox_SelectedIndexChanged and binds the grid.
            _treatmentUnitComboBox.DataSource = tu.DefaultView;
            ComboBoxWidthHelper.FixWidth(_treatmentUnitComboBox);
        }

        /// <summary>
        /// A freshly typed intensity above 0.9999 is taken as a percentage and divided by 100: "25"
        /// becomes 0.25 and "1" becomes 0.01, while "0.5" stays 0.5, that is 50 percent.
        /// </summary>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == ThinningIntensityColumn.Index)
            {
                var cellValue = dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                // The flag is read and reset at once, so a later edit that was not parsed in
                // CellParsing is not rescaled.
                var parsed = _thinningIntensityParsed;
                _thinningIntensityParsed = false;
                if (parsed && cellValue is float f)
                {
                    if (f > 0.9999)
                    {
                        dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = f / 100.0f;
                    }
                }
            }

            // Validation runs after any rescaling, so the 0 to 1 range check sees the stored
            // fraction.
            ValidateRow(e.RowIndex);
            updateButtonErrorMessage();
        }

        /// <summary>
        /// Handles only the intensity column. Blank text is passed on as null without
        /// ParsingApplied, and the flag stays false.
        /// </summary>
        private void dataGridView1_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            if (e.ColumnIndex != ThinningIntensityColumn.Index)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(e.Value.ToString()))
            {
                e.Value = null;
                return;
            }

            // Removing the percent sign lets both "25" and the P2 display text "25.00 %" parse to
            // 25, which CellEndEdit then turns into 0.25.
            e.Value = float.Parse(e.Value.ToString().Replace("%", "").Trim());
            e.ParsingApplied = true;
            _thinningIntensityParsed = true;
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.ComboBox _treatmentCombo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox _yearTextBox;
        private System.Windows.Forms.Button _addButton;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox _speciesComboBox;
        private System.Windows.Forms.Label _speciesLabel;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.TextBox _thinningIntensityTextBox;
        private System.Windows.Forms.Label _thinIntLabel;
        private System.Windows.Forms.Label _thinFormLabel;
        private System.Windows.Forms.Button _removeButton;
        private System.Windows.Forms.ComboBox _thinningFormComboBox;
        private System.Windows.Forms.GroupBox treatmentUnitBox;
        private System.Windows.Forms.ComboBox _areaNodeComboBox;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.ComboBox _treatmentUnitComboBox;
        /// <summary>
        /// Shows the Add panel's input errors on the Add button and, after OK, the grid's errors on
        /// the OK button.
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn YearColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn TreatmentTypeColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn SpeciesColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn ThinningFormColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ThinningIntensityColumn;

        /// <summary>
        /// components owns the tooltip and the error provider created in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires every event handler used above. The grid does not allow
        /// user-added rows, so new proposals come only from the Add button, and Cancel closes with
        /// DialogResult.Cancel without committing.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TreatmentProposalEditorDialog));
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this._treatmentCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this._yearTextBox = new System.Windows.Forms.TextBox();
            this._addButton = new System.Windows.Forms.Button();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.YearColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TreatmentTypeColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.SpeciesColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ThinningFormColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ThinningIntensityColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._thinningFormComboBox = new System.Windows.Forms.ComboBox();
            this._thinningIntensityTextBox = new System.Windows.Forms.TextBox();
            this._thinIntLabel = new System.Windows.Forms.Label();
            this._thinFormLabel = new System.Windows.Forms.Label();
            this._speciesComboBox = new System.Windows.Forms.ComboBox();
            this._speciesLabel = new System.Windows.Forms.Label();
            this._cancelButton = new System.Windows.Forms.Button();
            this._removeButton = new System.Windows.Forms.Button();
            this.treatmentUnitBox = new System.Windows.Forms.GroupBox();
            this._areaNodeComboBox = new System.Windows.Forms.ComboBox();
            this.label20 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this._treatmentUnitComboBox = new System.Windows.Forms.ComboBox();
            this._okButton = new System.Windows.Forms.Button();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.treatmentUnitBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // openFileDialog1
            // 
            resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
            // 
            // _treatmentCombo
            // 
            this._treatmentCombo.FormattingEnabled = true;
            resources.ApplyResources(this._treatmentCombo, "_treatmentCombo");
            this._treatmentCombo.Name = "_treatmentCombo";
            this._treatmentCombo.SelectedIndexChanged += new System.EventHandler(this._treatmentCombo_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _yearTextBox
            // 
            resources.ApplyResources(this._yearTextBox, "_yearTextBox");
            this._yearTextBox.Name = "_yearTextBox";
            this._yearTextBox.TextChanged += new System.EventHandler(this._yearTextBox_TextChanged);
            // 
            // _addButton
            // 
            resources.ApplyResources(this._addButton, "_addButton");
            this._addButton.Name = "_addButton";
            this._addButton.UseVisualStyleBackColor = true;
            this._addButton.Click += new System.EventHandler(this._addButton_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.YearColumn,
            this.TreatmentTypeColumn,
            this.SpeciesColumn,
            this.ThinningFormColumn,
            this.ThinningIntensityColumn});
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            this.dataGridView1.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView1_CellFormatting);
            this.dataGridView1.CellParsing += new System.Windows.Forms.DataGridViewCellParsingEventHandler(this.dataGridView1_CellParsing);
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
            this.dataGridView1.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_RowValidating);
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // YearColumn
            // 
            this.YearColumn.DataPropertyName = "Year";
            resources.ApplyResources(this.YearColumn, "YearColumn");
            this.YearColumn.Name = "YearColumn";
            this.YearColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // TreatmentTypeColumn
            // 
            this.TreatmentTypeColumn.DataPropertyName = "TreatmentType";
            resources.ApplyResources(this.TreatmentTypeColumn, "TreatmentTypeColumn");
            this.TreatmentTypeColumn.Name = "TreatmentTypeColumn";
            this.TreatmentTypeColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // SpeciesColumn
            // 
            this.SpeciesColumn.DataPropertyName = "Species";
            resources.ApplyResources(this.SpeciesColumn, "SpeciesColumn");
            this.SpeciesColumn.Name = "SpeciesColumn";
            // 
            // ThinningFormColumn
            // 
            this.ThinningFormColumn.DataPropertyName = "ThinningForm";
            resources.ApplyResources(this.ThinningFormColumn, "ThinningFormColumn");
            this.ThinningFormColumn.Name = "ThinningFormColumn";
            this.ThinningFormColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // ThinningIntensityColumn
            // 
            this.ThinningIntensityColumn.DataPropertyName = "ThinningIntensity";
            resources.ApplyResources(this.ThinningIntensityColumn, "ThinningIntensityColumn");
            this.ThinningIntensityColumn.Name = "ThinningIntensityColumn";
            this.ThinningIntensityColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._thinningFormComboBox);
            this.groupBox1.Controls.Add(this._thinningIntensityTextBox);
            this.groupBox1.Controls.Add(this._thinIntLabel);
            this.groupBox1.Controls.Add(this._thinFormLabel);
            this.groupBox1.Controls.Add(this._speciesComboBox);
            this.groupBox1.Controls.Add(this._speciesLabel);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this._treatmentCombo);
            this.groupBox1.Controls.Add(this._addButton);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this._yearTextBox);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _thinningFormComboBox
            // 
            this._thinningFormComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._thinningFormComboBox, "_thinningFormComboBox");
            this._thinningFormComboBox.Name = "_thinningFormComboBox";
            this._thinningFormComboBox.SelectedIndexChanged += new System.EventHandler(this._thinningFormComboBox_SelectedIndexChanged);
            // 
            // _thinningIntensityTextBox
            // 
            resources.ApplyResources(this._thinningIntensityTextBox, "_thinningIntensityTextBox");
            this._thinningIntensityTextBox.Name = "_thinningIntensityTextBox";
            this._thinningIntensityTextBox.TextChanged += new System.EventHandler(this._thinningIntensityTextBox_TextChanged);
            // 
            // _thinIntLabel
            // 
            resources.ApplyResources(this._thinIntLabel, "_thinIntLabel");
            this._thinIntLabel.Name = "_thinIntLabel";
            // 
            // _thinFormLabel
            // 
            resources.ApplyResources(this._thinFormLabel, "_thinFormLabel");
            this._thinFormLabel.Name = "_thinFormLabel";
            // 
            // _speciesComboBox
            // 
            this._speciesComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._speciesComboBox, "_speciesComboBox");
            this._speciesComboBox.Name = "_speciesComboBox";
            this._speciesComboBox.SelectedIndexChanged += new System.EventHandler(this._speciesComboBox_SelectedIndexChanged);
            // 
            // _speciesLabel
            // 
            resources.ApplyResources(this._speciesLabel, "_speciesLabel");
            this._speciesLabel.Name = "_speciesLabel";
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // _removeButton
            // 
            resources.ApplyResources(this._removeButton, "_removeButton");
            this._removeButton.Name = "_removeButton";
            this._removeButton.UseVisualStyleBackColor = true;
            this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
            // 
            // treatmentUnitBox
            // 
            this.treatmentUnitBox.Controls.Add(this._areaNodeComboBox);
            this.treatmentUnitBox.Controls.Add(this.label20);
            this.treatmentUnitBox.Controls.Add(this.label17);
            this.treatmentUnitBox.Controls.Add(this._treatmentUnitComboBox);
            resources.ApplyResources(this.treatmentUnitBox, "treatmentUnitBox");
            this.treatmentUnitBox.Name = "treatmentUnitBox";
            this.treatmentUnitBox.TabStop = false;
            // 
            // _areaNodeComboBox
            // 
            this._areaNodeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._areaNodeComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._areaNodeComboBox, "_areaNodeComboBox");
            this._areaNodeComboBox.Name = "_areaNodeComboBox";
            this._areaNodeComboBox.SelectedIndexChanged += new System.EventHandler(this._areaNodeComboBox_SelectedIndexChanged);
            // 
            // label20
            // 
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // _treatmentUnitComboBox
            // 
            this._treatmentUnitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._treatmentUnitComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._treatmentUnitComboBox, "_treatmentUnitComboBox");
            this._treatmentUnitComboBox.Name = "_treatmentUnitComboBox";
            this._treatmentUnitComboBox.SelectedIndexChanged += new System.EventHandler(this._treatmentUnitComboBox_SelectedIndexChanged);
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.DataPropertyName = "Ordning";
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.DataPropertyName = "ColumnName";
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.DataPropertyName = "ColumnType";
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            this.dataGridViewTextBoxColumn3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // errorProvider1
            // 
            // No BlinkRate 0: Mono's ErrorProvider takes it as its timer's interval, which must be
            // positive; NeverBlink keeps the icon still all the same.
            this.errorProvider1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProvider1.ContainerControl = this;
            // 
            // TreatmentProposalEditorDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._okButton);
            this.Controls.Add(this.treatmentUnitBox);
            this.Controls.Add(this._removeButton);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.dataGridView1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TreatmentProposalEditorDialog";
            ((Crownwood.DotNetMagic.Forms.DotNetMagicForm)this).Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.helpButtonClicked);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TreatmentProposalEditorDialog_FormClosing);
            this.Load += new System.EventHandler(this.TreatmentProposalDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.treatmentUnitBox.ResumeLayout(false);
            this.treatmentUnitBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
