/*
 * Lets the user view and edit correction factors per species group for one treatment unit, one
 * correction type at a time. On load the combo box is filled with the CorrectionType names, and
 * loadCorrectionFactors reads the stored rows for the selected type and rebuilds one label and one
 * numeric box per species group. Editing any box sets _unsavedData, which checkForSave consults
 * before the type is switched or the form is closed. Saving replaces all rows for the current unit
 * and type inside one transaction, and _selectedIndex must stay in step with the type whose
 * factors are shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Data.Common;

using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Import.UI
{
	public partial class CorrectionFactorsControl : System.Windows.Forms.Form
	{
		//	Data members
		private DBInfo _dbInfo;
        private Guid _treatmentUnitGuid;
		/// <summary>
		/// Maps each species group to its edit box; it is rebuilt on every load and read by
		/// insertCorrectionFactors to produce the rows to save.
		/// </summary>
		private Dictionary<SpeciesGroupCode, NumEdit> _textBoxes;
		/// <summary>
		/// Set once any box is edited or when a save fails; cleared by a completed load or save.
		/// </summary>
		private bool _unsavedData = false;
		/// <summary>
		/// Index of the correction type whose factors are on screen; the SelectedIndexChanged
		/// handler compares against it to tell a real switch from its own revert.
		/// </summary>
		private int _selectedIndex = 0;

        public CorrectionFactorsControl( DBInfo dbInfo, Guid treatmentUnitGuid)
		{
			_dbInfo = dbInfo;
            _treatmentUnitGuid = treatmentUnitGuid;
			InitializeComponent();
		}

		private void CorrectionFactorsControl_Load(object sender, System.EventArgs e) 
		{
			// Types must be loaded first, because loadCorrectionFactors reads the type name at
			// _selectedIndex from the combo box items.
			loadCorrectionTypes();
			loadCorrectionFactors();
		}


		/// <summary>
		/// Load available correction types from enumeration CorrectionType
		/// into combobox correctionTypeComboBox 
		/// </summary>
		private void loadCorrectionTypes()
		{
			correctionTypeComboBox.Items.Clear();

			String[] correctionNames = Enum.GetNames(typeof(CorrectionType));
			foreach (String s in correctionNames)
				correctionTypeComboBox.Items.Add(s);
			
			// Setting SelectedIndex raises SelectedIndexChanged, but because _selectedIndex
			// already equals it the handler does nothing, so the factors are loaded only once by
			// the Load handler.
			_selectedIndex = 0;						// Select default correction type
			correctionTypeComboBox.SelectedIndex = _selectedIndex;    
		}


		private void loadCorrectionFactors() 
		{
            const int x1 = 150;			// Start para textboxar
            const int x2 = 19;			// Start för lablar
            int y1 = 26;
            int y2 = 26;
			int yMove = 26;

			_textBoxes = new Dictionary<SpeciesGroupCode, NumEdit>();
			SpeciesCollection factors = new SpeciesCollection();
            // Every species group starts at 1.0, so a group with no stored row shows 1.0 and is
            // written as 1.0 on save.
            foreach (SpeciesGroupCode spc in SpeciesCollectionBase<double>.Keys)
            {
                factors[spc] = 1.0;
            }

            DataTable dtCorrFactor = new DataTable();
			using (DBBase db = DBFactory.GetDB(_dbInfo))
			{
				db.Open();

				// The combo box holds enum names, so the name at _selectedIndex is parsed back to
				// its CorrectionType value for the query.
				int corrType = (int)Enum.Parse(typeof(CorrectionType), correctionTypeComboBox.Items[_selectedIndex].ToString(), true);
				string sql = string.Format("SELECT TreatmentUnitGuid, CorrectionType, SpeciesGroup, CorrectionFactor FROM CorrectionFactor WHERE TreatmentUnitGuid = '{0}' AND CorrectionType = {1}",
					_treatmentUnitGuid, corrType);

                DbCommand cmd = db.BuildDbCommand(sql);
                db.BuildDbAdapter(null, cmd).Fill(dtCorrFactor);

                db.Close();
			}

			foreach (DataRow rw in dtCorrFactor.Rows)
			{
                // Stored values overwrite the 1.0 defaults for the groups that have a row.
                factors[(SpeciesGroupCode)rw["SpeciesGroup"]] = (double)rw["CorrectionFactor"];
			}

			// Controls from the previous correction type are disposed in reverse order, because
			// disposing a child removes it from the collection and a forward loop would skip
			// items.
			for (int i = correctionFactorsGroupBox.Controls.Count - 1; i >= 0; i--)
				correctionFactorsGroupBox.Controls[i].Dispose();
			correctionFactorsGroupBox.Controls.Clear();

            // Labels and boxes form two columns, each row 26 pixels lower than the last: the first
            // group sits at y 26, the second at 52, and so on.
            foreach (SpeciesGroupCode spc in SpeciesCollectionBase<double>.Keys)
			{
				Label lbl = new Label();
				lbl.AutoSize = true;
				lbl.Tag = spc;
                lbl.Location = new System.Drawing.Point(x2, y2);
                lbl.Text = spc.ToString();
				correctionFactorsGroupBox.Controls.Add(lbl);
				y2 += yMove;

				NumEdit txtAtTheRisk = new NumEdit();
                txtAtTheRisk.Size = new System.Drawing.Size(40, 20);
				txtAtTheRisk.Tag = spc;
                txtAtTheRisk.Location = new System.Drawing.Point(x1, y1);
				txtAtTheRisk.InputType = NumEditType.Decimal;
                // Formatted with the current culture, which matches the double.Parse used when
                // saving.
                txtAtTheRisk.Text = factors[spc].ToString();

				_textBoxes[spc] = txtAtTheRisk;

				correctionFactorsGroupBox.Controls.Add(txtAtTheRisk);
                // The handler is attached after Text is set, so showing the stored value does not
                // mark the data as unsaved.
                txtAtTheRisk.TextChanged += new EventHandler(tb_TextChanged);

				y1 += yMove;
			}

			_unsavedData = false;
		}

		private void tb_TextChanged(System.Object sender, System.EventArgs e)
		{
			// Check sender type
			NumEdit box = sender as NumEdit;
			if (box == null)
				return;

			_unsavedData = true;
		}

		private void _saveButton_Click(object sender, System.EventArgs e) 
		{
			saveCorrectionFactors();
            // A failed save leaves _unsavedData true, so the form stays open with None; a
            // successful save closes it with OK.
            this.DialogResult = _unsavedData ? DialogResult.None : DialogResult.OK;
		}

		private void correctionTypeComboBox_SelectedIndexChanged(object sender, System.EventArgs e) 
		{
			ComboBox cbox = (ComboBox) sender;
			// Skips the event that fires when this handler restores the previous index below.
			if (cbox.SelectedIndex != _selectedIndex) 
			{
				// Cancel, including a failed save after Yes, puts the combo box back; Yes, No and
				// Ignore go on, and the reload discards any unsaved edits of the old type.
				if (checkForSave() == DialogResult.Cancel) 
				{
					correctionTypeComboBox.SelectedIndex = _selectedIndex;
					return;
				}

				_selectedIndex = correctionTypeComboBox.SelectedIndex;
				loadCorrectionFactors();
			}
		}

		private void _closeButton_Click(object sender, System.EventArgs e) 
		{
			// None keeps the form open when the user cancels or the save fails; otherwise Cancel
			// closes it.
			if (checkForSave() == DialogResult.Cancel)
            {
                this.DialogResult = DialogResult.None;
            }
			else
			{
                this.DialogResult = DialogResult.Cancel;
            }
		}

        /// <summary>
        /// Returns Ignore when nothing has changed, otherwise the user's Yes, No or Cancel; on Yes
        /// the factors are saved before returning, and Cancel is returned if that save fails.
        /// </summary>
        private DialogResult checkForSave() 
		{
			// No unsaved data, return Ignore
			if (_unsavedData == false)
				return DialogResult.Ignore;

			DialogResult result = MessageBox.Show(
				String.Format("Do you want to save changes made to correctiontype {0}?", 
				correctionTypeComboBox.Items[_selectedIndex].ToString()), 
				"Save", 
				MessageBoxButtons.YesNoCancel, 
				MessageBoxIcon.Warning);

			if ( result == DialogResult.Yes)
			{
				saveCorrectionFactors();
				// The save failed and left the data unsaved, so Cancel makes the caller keep the
				// current type or keep the form open.
				if (_unsavedData)
					result = DialogResult.Cancel;
			}

			return result;
		}

		private void saveCorrectionFactors() 
		{
			IDbTransaction trans = null;
			using (DBBase db = DBFactory.GetDB(_dbInfo))
			{
				dsForest dsTarget = new dsForest();

				try
				{
					db.Open();
					trans = db.BeginTransaction(IsolationLevel.ReadCommitted);

					string sql = String.Format("SELECT * FROM AREA WHERE IMPORTSOURCE = {0}", 4);
					db.BuildDbAdapter(trans, sql).Fill(dsTarget);

                    sql = String.Format("SELECT * FROM TREATMENTUNIT WHERE TreatmentUnitGuid = '{0}'", _treatmentUnitGuid.ToString());
					db.BuildDbAdapter(trans, sql).Fill(dsTarget);

					int corrType = (int)Enum.Parse(typeof(CorrectionType), correctionTypeComboBox.Items[_selectedIndex].ToString(), true);
					sql = string.Format("SELECT * FROM CORRECTIONFACTOR WHERE TreatmentUnitGuid = '{0}' AND CorrectionType = {1}",
						_treatmentUnitGuid.ToString(), corrType);

					DbDataAdapter da = db.BuildDbAdapter(trans, sql);
					da.Fill(dsTarget);

					// Every existing row for this unit and type is marked deleted, and the adapter
					// sends those deletes before any new rows are added, so the table ends with
					// one row per edit box.
					for (int i = 0; i < dsTarget.CorrectionFactor.Rows.Count; i++)
						dsTarget.CorrectionFactor.Rows[i].Delete();
					da.Update(dsTarget);
					
					// Accepting the changes drops the deleted rows from the dataset, so the second
					// Update sends only the inserts.
					dsTarget.AcceptChanges();

					insertCorrectionFactors(dsTarget);
					da.Update(dsTarget);

					trans.Commit();
					db.Close();

					_unsavedData = false;
				}
				catch( Exception e )
				{
					// trans is still null if Open or BeginTransaction threw, so there is nothing
					// to roll back.
					if (trans != null)
						trans.Rollback();
					db.Close();

					// Kept true so that _saveButton_Click keeps the form open and checkForSave
					// returns Cancel.
					_unsavedData = true;

					MessageBox.Show("Correction factor could not be saved to database. Reason: " + e.Message , "Insert correction factor failed", MessageBoxButtons.OK, MessageBoxIcon.Exclamation );	
				}
			}

		}


		/// <param name="dsTarget"></param>
		private void insertCorrectionFactors(dsForest dsTarget) 
		{
            // A parse failure, such as a box with empty text, is wrapped in an
            // InvalidOperationException, which saveCorrectionFactors catches before rolling back
            // the deletes it already sent.
            try
            {
                int corrType = (int)Enum.Parse(typeof(CorrectionType), correctionTypeComboBox.Items[_selectedIndex].ToString(), true);

                foreach (NumEdit tbox in _textBoxes.Values)
                {
                    dsForest.CorrectionFactorRow row = dsTarget.CorrectionFactor.NewCorrectionFactorRow();
                    row.TreatmentUnitGuid = _treatmentUnitGuid;
                    row.CorrectionType = corrType;
                    // The Tag holds the box's SpeciesGroupCode, set when the boxes were built, and
                    // is cast to int for the column.
                    row.SpeciesGroup = (int)tbox.Tag;
                    row.CorrectionFactor = double.Parse(tbox.Text);
                    dsTarget.CorrectionFactor.Rows.Add(row);
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Error inserting data into table CorrectionFactor", e);
            }
		}
    }
}
