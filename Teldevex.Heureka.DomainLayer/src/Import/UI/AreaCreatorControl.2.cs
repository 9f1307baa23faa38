/*
 * Dialog that creates one new root Area record in the database described by the DBInfo it was
 * built with. On load it fills the sampling type list. Pressing OK builds the row in a fresh
 * dsForest, writes it inside a transaction and closes with DialogResult.OK, after which AreaGuid
 * holds the new record's key. On failure the transaction is rolled back, the reason is shown and
 * the dialog stays open.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Import.UI
{
    public partial class AreaCreatorControl : HeurekaForm
    {
        private DBInfo _dbInfo;
        private Guid _areaGuid;

        public AreaCreatorControl()
        {
            InitializeComponent();
        }
        
        public AreaCreatorControl(DBInfo dbInfo)
        {
            _dbInfo = dbInfo;
            InitializeComponent();
        }

        /// <summary>
        /// Only meaningful after the dialog has closed with DialogResult.OK.
        /// </summary>
        public Guid AreaGuid
        { 
            get { return _areaGuid; }
        }

        /// <summary>
        /// Lists every SamplingType name except Undefined and preselects the second entry, so the
        /// enum needs at least two other names or setting SelectedIndex throws.
        /// </summary>
        private void AreaCreatorControl_Load(object sender, System.EventArgs e)
        {
            samplingTypeComboBox.Items.Clear();
            foreach (var s in Enum.GetNames(typeof(SamplingType)))
            {
                if (s != "Undefined")
                {
                    samplingTypeComboBox.Items.Add(s);
                }
            }
            samplingTypeComboBox.SelectedIndex = 1;
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
            using (var db = DBFactory.GetDB(_dbInfo))
            {
                IDbTransaction trans = null;
                var ds = new dsForest();
                try
                {
                    db.Open();
                    trans = db.BeginTransaction();

                    // The selected name is parsed back to its SamplingType value and stored as an
                    // int; no parent is passed, so the area is created without one.
                    _areaGuid = insertArea(ds, descriptionTextBox.Text, null, Convert.ToInt32(Enum.Parse(typeof(SamplingType), samplingTypeComboBox.SelectedItem.ToString())));

                    // The WHERE 1=0 query returns no rows; it only gives the adapter the AREA
                    // table shape, so Update can write the row added to ds as an insert inside the
                    // same transaction.
                    IDbDataAdapter da = db.BuildDbAdapter(trans, "SELECT * FROM AREA WHERE 1=0");
                    da.Update(ds);

                    trans.Commit();
                    db.Close();

                    DialogResult = DialogResult.OK;

                    Close();
                }
                catch (Exception ex)
                {
                    // trans is still null when Open or BeginTransaction threw, and then there is
                    // nothing to roll back.
                    if (trans != null)
                    {
                        trans.Rollback();
                    }
                    db.Close();
                    MessageBox.Show("Area could not be saved to database. Reason: " + ex.Message, "Insert area failed", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Adds the row to dsTarget only, and nothing reaches the database until the caller runs an
        /// update. Any failure while filling the row is wrapped in InvalidOperationException, whose
        /// message okButton_Click shows to the user.
        /// </summary>
        private Guid insertArea(dsForest dsTarget, string description, Guid? parentAreaGUID, int selectedSamplingType)
        {
            try
            {
                dsForest.AreaRow row = dsTarget.Area.NewAreaRow();
                Guid areaGuid = Guid.NewGuid();
                row.AreaGUID = areaGuid;
                row.Description = description;
                // ParentAreaGUID is left unset when no parent is given.
                if (parentAreaGUID.HasValue)
                {
                    row.ParentAreaGUID = parentAreaGUID.Value;
                }
                row.ImportSource = (int)AreaImportSource.Import_TreE;
                row.HasInventoryYears = false;
                row.IsRoot = true;
                row.SamplingType = selectedSamplingType;
                row.CreatedDate = DateTime.Now;
                row.CreatedBy = Environment.UserName;
                dsTarget.Area.Rows.Add(row);
                return areaGuid;
            }
            catch (Exception ex)
            {
                throw new System.InvalidOperationException("Error inserting data into table Area", ex); 
            }
        }

        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
