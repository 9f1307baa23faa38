/*
 * Shows and edits one correction factor per species group for a single treatment unit and the
 * correction type chosen in the combo box. On load the combo box is filled from the CorrectionType
 * names, then loadCorrectionFactors rebuilds one label and one NumEdit per species group. Editing
 * any box raises an unsaved flag, and both switching type and closing go through checkForSave to
 * ask whether to save first. Saving deletes the unit's stored rows for the type and bulk-inserts
 * the current box values inside one transaction. _selectedIndex records which type the shown boxes
 * belong to.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;
using System.Drawing;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Database.BulkOperations;
using Microsoft.EntityFrameworkCore;

namespace Teldevex.Heureka.DomainLayer.Import.UI
{
    public partial class CorrectionFactorsControl : Form
    {
        DBInfo _dbInfo;
        Guid _treatmentUnitGuid;
        Dictionary<SpeciesGroupCode, NumEdit> _textBoxes;
        bool _unsavedData;
        /// <summary>
        /// Index of the correction type whose factors the boxes hold; it changes only after
        /// checkForSave allows it, so it can briefly differ from the combo box's SelectedIndex.
        /// </summary>
        int _selectedIndex;
        public CorrectionFactorsControl(DBInfo dbInfo, Guid treatmentUnitGuid)
        {
            _dbInfo = dbInfo;
            _treatmentUnitGuid = treatmentUnitGuid;
            InitializeComponent();
        }

        private void CorrectionFactorsControl_Load(object sender, EventArgs e)
        {
            // Types must load first, because loadCorrectionFactors reads the combo item at
            // _selectedIndex to pick the type.
            loadCorrectionTypes();
            loadCorrectionFactors();
        }

        private void loadCorrectionTypes()
        {
            correctionTypeComboBox.Items.Clear();
            foreach (string item in Enum.GetNames(typeof(CorrectionType)))
            {
                correctionTypeComboBox.Items.Add(item);
            }
            _selectedIndex = 0;
            // This raises SelectedIndexChanged, but _selectedIndex is already 0, so the handler
            // sees no change and neither prompts nor reloads.
            correctionTypeComboBox.SelectedIndex = _selectedIndex;
        }
        private void loadCorrectionFactors()
        {
            const int TBWIDTH = 150;
            const int LABELX = 19;
            int YTB = 26;
            int YLABEL = 26;
            const int DY = 26;
            _textBoxes = new Dictionary<SpeciesGroupCode, NumEdit>();
            // Every species group starts at 1.0, so groups with no stored row still get a box and
            // are saved with that value.
            SpeciesCollection speciesCollection = new SpeciesCollection();
            foreach (SpeciesGroupCode item in SpeciesCollection.Keys)
            {
                speciesCollection[item] = 1.0;
            }

            // The combo item text is the enum name; it is parsed back, ignoring case, and compared
            // as its integer value, which is how CorrectionType is stored.
            int corrType = (int)Enum.Parse(typeof(CorrectionType), correctionTypeComboBox.Items[_selectedIndex].ToString(), true);
            using (ForestDbContext context = _dbInfo.CreateForestContext())
            {
                var _correctionFactors = context.CorrectionFactors.Where(cf => cf.TreatmentUnitGuid == _treatmentUnitGuid && cf.CorrectionType == corrType);
                foreach (var item in _correctionFactors.Select(cf => new { cf.SpeciesGroup, cf.CorrectionFactor }).ToList())
                {
                    // Stored rows override the 1.0 defaults; the stored integer is cast straight
                    // to SpeciesGroupCode.
                    speciesCollection[(SpeciesGroupCode)item.SpeciesGroup] = item.CorrectionFactor;
                }
                
                // Removes and disposes the previous type's labels and boxes; _textBoxes was
                // already replaced, so it holds only the boxes built below.
                for (int i = correctionFactorsGroupBox.Controls.Count - 1; i >= 0; i--)
                    correctionFactorsGroupBox.Controls[i].Dispose();
                correctionFactorsGroupBox.Controls.Clear();
                foreach (SpeciesGroupCode item in SpeciesCollection.Keys)
                {
                    Label lab = new Label();
                    lab.AutoSize = true;
                    lab.Tag = item;
                    lab.Location = new Point(LABELX, YLABEL);
                    lab.Text = item.ToString();
                    correctionFactorsGroupBox.Controls.Add(lab);

                    // Labels sit at x 19 and boxes at x 150, both stepping 26 pixels per row, so
                    // the third group lands at y 78.
                    YLABEL += DY;

                    NumEdit tb = new NumEdit();
                    tb.Size = new Size(40, 20);
                    tb.Tag = item;
                    tb.Location = new Point(TBWIDTH, YTB);
                    tb.InputType = NumEditType.PosNoZeroDouble;
                    tb.Text = speciesCollection[item].ToString();
                    _textBoxes[item] = tb;
                    correctionFactorsGroupBox.Controls.Add(tb);
                    // Attached after Text is set, so filling the box does not count as an edit.
                    tb.TextChanged += tb_TextChanged;
                    YTB += DY;
                }
                _unsavedData = false;
            }
        }

        private void tb_TextChanged(object sender, EventArgs e)
        {
            if (!(sender is NumEdit))
                return;

            _unsavedData = true;
        }

        private void _saveButton_Click(object sender, EventArgs e)
        {
            saveCorrectionFactors();
            DialogResult = _unsavedData ? DialogResult.None : DialogResult.OK;
        }

        private void correctionTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Resetting SelectedIndex after Cancel re-enters this handler; the index then equals
            // _selectedIndex, so no second prompt appears.
            if (((ComboBox)sender).SelectedIndex != _selectedIndex)
            {
                // On Yes the old type is saved before switching; on No its edits are dropped by
                // the reload.
                if (checkForSave() == DialogResult.Cancel)
                {
                    correctionTypeComboBox.SelectedIndex = _selectedIndex;
                    return;
                }
                _selectedIndex = correctionTypeComboBox.SelectedIndex;
                loadCorrectionFactors();
            }
        }

        private void _closeButton_Click(object sender, EventArgs e)
        {
            // The button's own DialogResult has already set the form to Cancel before Click runs;
            // setting None when the user cancels keeps the dialog open.
            if (checkForSave() != DialogResult.Cancel)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.None;
            }

        }
        /// <summary>
        /// Returns No when nothing changed, so callers go on without a prompt; otherwise returns
        /// the user's answer, having saved on Yes, or Cancel when that save fails.
        /// </summary>
        private DialogResult checkForSave()
        {
            if (_unsavedData)
            {
                DialogResult dialogResult = MessageBox.Show(String.Format("Do you want to save changes made to correctiontype {0}?", correctionTypeComboBox.Items[_selectedIndex].ToString()), "Save", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                if (dialogResult == DialogResult.Yes)
                {
                    saveCorrectionFactors();
                    if (_unsavedData)
                        return DialogResult.Cancel;
                }
                return dialogResult;
            }
            return DialogResult.No;
        }
        private void saveCorrectionFactors()
        {
            int corrType;
            _unsavedData = true;
            using (ForestDbContext context = _dbInfo.CreateForestContext())
            {
                using (var tx = context.Database.BeginTransaction())
                {
                    try
                    {
                        corrType = (int)Enum.Parse(typeof(CorrectionType), correctionTypeComboBox.Items[_selectedIndex].ToString(), true);
                        // All of the unit's stored rows for the type are removed;
                        // ExecuteDelete runs at once inside the open transaction, so a later
                        // failure rolls it back too.
                        context.CorrectionFactors.Where(cf => cf.TreatmentUnitGuid == _treatmentUnitGuid && cf.CorrectionType == corrType)
                               .ExecuteDelete();
                        List<CorrectionFactorEntity> corrFacs = createCorrectionFactors();
                        
                        DbBulkOperation.Create(context).BulkInsert(corrFacs);
                        tx.Commit();
                        _unsavedData = false;
                    }
                    catch (Exception ex)
                    {
                        // Rollback also undoes the delete, leaving the stored factors unchanged
                        // while _unsavedData stays true.
                        tx.Rollback();

                        MessageBox.Show("Correction factor could not be saved to database. Reason: " + ex.Message, "Insert correction factor failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }

        }
        /// <summary>
        /// Builds one entity per NumEdit, taking the species group from its Tag; any failure is
        /// rethrown as InvalidOperationException, which saveCorrectionFactors catches and reports.
        /// </summary>
        private List<CorrectionFactorEntity> createCorrectionFactors()
        {
            try
            {
                int corrType = (int)Enum.Parse(typeof(CorrectionType), correctionTypeComboBox.Items[_selectedIndex].ToString(), true);
                List<CorrectionFactorEntity> corrFacs = new List<CorrectionFactorEntity>(_textBoxes.Values.Count);
                foreach (NumEdit tb in _textBoxes.Values)
                {
                    // double.Parse uses the current culture, matching the ToString used when the
                    // box was filled.
                    CorrectionFactorEntity corrFac = new CorrectionFactorEntity
                    {
                        TreatmentUnitGuid = _treatmentUnitGuid,
                        CorrectionType = corrType,
                        SpeciesGroup = (int)tb.Tag,
                        CorrectionFactor = double.Parse(tb.Text)
                    };
                    corrFacs.Add(corrFac);
                }
                return corrFacs;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Error inserting data into table CorrectionFactor", ex);
            }
        }

    }
}
