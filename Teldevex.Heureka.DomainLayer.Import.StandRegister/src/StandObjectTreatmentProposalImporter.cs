/*
 * Imports treatment proposals from a file into the stand objects of one stand register. Import
 * shows a ProgressForm around this object, and DoWork runs ImportTreatmentProposals. That method
 * reads the file rows and loads the register and its existing proposals into one dsForest. After
 * confirmation it deletes the existing proposals, then turns each file row into one proposal row
 * per treatment type and writes everything in one transaction. FillRow and its static helpers map
 * fields by position: area level 2, area level 3, stand id, '+'-joined treatments, year, species,
 * thinning form and thinning intensity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;


namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
    {
    /// <summary>
    /// Imports stand object treatment proposals from a file into a stand register.
    /// </summary>
    public class StandObjectTreatmentProposalImporter : Teldevex.Heureka.BaseLayer.ComponentModel.ILongRunningOperation, Teldevex.Heureka.BaseLayer.ComponentModel.IBackgroundOperation
        {
        #region Private fields
        /// <summary>
        /// Set once by the constructor; _dbInfo serves both the adapter's connection and the
        /// ForestManager that loads the register.
        /// </summary>
        private readonly string _sourceFile;
        private readonly DBInfo _dbInfo;
        private readonly DateTime _importTimeStamp;
        private readonly string _userName;
        private readonly int _standRegisterId;
        #endregion

        internal static readonly string HelpLink = "StandObject Treatment Proposal Import Failed";

        /// <summary>
        /// Constructor
        /// </summary>
        public StandObjectTreatmentProposalImporter(string sourceFile, int standRegisterId, DBInfo dbInfo, DateTime importTimeStamp, string userName)
            {
            _sourceFile = sourceFile;
            _standRegisterId = standRegisterId;
            _dbInfo = dbInfo;
            _importTimeStamp = importTimeStamp;
            _userName = userName;
            }

        #region ILongRunningOperation Members

        /// <summary>
        /// Performs the import action
        /// </summary>
        public string[] Import()
            {
            // The form is handed this object as the operation to run. Its dialog result decides
            // the outcome: Cancel marks the import cancelled, and Abort rethrows the form's Error.
            Teldevex.Heureka.BaseLayer.HeurekaForms.ProgressForm pf = new ProgressForm(this);
            var res = pf.ShowDialog();

            if (res == DialogResult.Cancel)
                Cancelled = true;
            if (res == DialogResult.Abort)
                throw pf.Error;
            return this.ErrorRows;
            }

        /// <summary>
        /// Assigned only once the row loop finishes, so it stays null after either cancel path and
        /// Import then returns null.
        /// </summary>
        private string[] ErrorRows { get; set; }

        /// <summary>
        /// Performs the actual import
        /// </summary>
        internal void ImportTreatmentProposals()
            {
            TreatmentProposalReader reader = new TreatmentProposalReader();
            List<string[]> data = reader.GetData(this._sourceFile);

            dsForest ds = new dsForest();

            IDbTransaction transaction = null;
            using (DBBase db = DBFactory.GetDB(this._dbInfo))
                {
                try
                    {
                    db.Open();
                    // The deletion of old proposals, the inserts and the final Update all use this
                    // transaction, so a cancel or failure undoes the deletion too.
                    transaction = db.BeginTransaction(IsolationLevel.ReadCommitted);

                    this.fillStandRegister(ds, this._standRegisterId);
                    // Selects only proposals of stand objects in this register; the id is an int,
                    // so it is formatted into the SQL as a numeric literal.
                    string sql = string.Format("SELECT * FROM STANDOBJECTTREATMENTPROPOSAL WHERE STANDOBJECTGUID IN (SELECT STANDOBJECTGUID FROM STANDOBJECT WHERE STANDREGISTERID = {0})", this._standRegisterId);
                    IDbDataAdapter da = db.BuildDbAdapter(transaction, sql);
                    da.Fill(ds);

                    if (ds.StandObjectTreatmentProposal.Rows.Count > 0)
                        {
                        string text = "Selected standregister already has treatment proposals registered. Registered treatment proposals will be replaced.\r\n\r\nPress OK to continue or Cancel to abort.";
                        DialogResult replaceresult = MessageBox.Show(global::MultiLang.ml.ml_string(171, text), Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

                        // Declining returns before anything is deleted or added; Cancelled lets
                        // Import's caller see the stop.
                        if (replaceresult != DialogResult.OK)
                            {
                            Cancelled = true;
                            return;
                            }

                        // Delete on an unchanged row only marks it Deleted and keeps it in Rows,
                        // so Count stays fixed and the forward index visits every row.
                        for (int i = 0; i < ds.StandObjectTreatmentProposal.Rows.Count; i++)
                            ds.StandObjectTreatmentProposal.Rows[i].Delete();

                        da.Update(ds);
                        // AcceptChanges removes the deleted rows from the table, so the Update at
                        // the end sends only the new proposals.
                        ds.AcceptChanges();
                        }

                    StatusChanged(this, new Teldevex.Heureka.BaseLayer.ComponentModel.StatusEventArgs(global::MultiLang.ml.ml_string(172, "Reading treatment proposal data"), data.Count));

                    // One CancelEventArgs is reused for every row; a handler setting Cancel stops
                    // the loop after the current row and rolls back.
                    CancelEventArgs cea = new CancelEventArgs();
                    List<string> errorRows = new List<string>();
                    foreach (string[] row in data)
                        {
                        // False means no stand object matched, so the stand id is recorded and the
                        // row skipped. A blank stand id throws instead, and the catch rolls back
                        // the whole import.
                        if (!FillRow(ds, row))
                            errorRows.Add(row[2]); //stand id
                        ProgressChanged(this, cea);
                        if (cea.Cancel)
                            {
                            this.Cancelled = true;
                            if (transaction != null)
                                transaction.Rollback();
                            return;
                            }
                        }

                    this.ErrorRows = errorRows.ToArray();
                    StatusChanged(this, new Teldevex.Heureka.BaseLayer.ComponentModel.StatusEventArgs(global::MultiLang.ml.ml_string(125, "Updating database"), 0));
                    da.Update(ds);
                    transaction.Commit();
                    }
                catch (Exception)
                    {
                    // Rolling back before rethrowing leaves the database as it was, even when the
                    // deletion of old proposals was already sent.
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                    }
                finally
                    {
                    db.Close();
                    }
                }
            }

        internal static Boolean FillRow(dsForest ds, string[] data)
            {
            // Several stand objects can match the filter; the first one receives all proposals of
            // this row.
            DataRow[] standObjectRows = getStandObjectRow(ds, data);

            if (!standObjectRows.Any())
                return false;

            // A treatment field such as 'a+b' yields one proposal per distinct type, and they all
            // share this row's species, year and thinning values.
            var treatmentTypes = getTreatmentsForRow(data);
            foreach (var treatmentType in treatmentTypes)
                {
                dsForest.StandObjectTreatmentProposalRow row = ds.StandObjectTreatmentProposal.NewStandObjectTreatmentProposalRow();

                var standObjectRow = (dsForest.StandObjectRow)standObjectRows[0];
                row.StandObjectGuid = standObjectRow.StandObjectGuid;
                row.StandObjectTreatmentProposalGuid = Guid.NewGuid();
                row.TreatmentType = (int)treatmentType;
                // Each setter is passed as a delegate for the CommonFunctions helper to call with
                // the converted value.
                CommonFunctions.AssignEnum(data[5], delegate(int x) {row.Species = x;}, typeof(SpeciesCode), null);
                CommonFunctions.AssignIntValue(data[4], delegate (int x) { row.Year = x; }, null);
                convertThinningForm(data[6], row);
                convertThinningIntensity(data[7], row);

                ds.StandObjectTreatmentProposal.Rows.Add(row);
                }
            return true;
            }

        private static void convertThinningForm(string s, dsForest.StandObjectTreatmentProposalRow row)
            {
            var thinningForm = CommonFunctions.ConvertToThinningFormType(s);
            // An unrecognised form converts to null and leaves the column unset.
            if (thinningForm != null)
                row.ThinningForm = (int)thinningForm;
            }

        private static void convertThinningIntensity(string s, dsForest.StandObjectTreatmentProposalRow row)
            {
            CommonFunctions.AssignFloatValue(s, delegate (float x) { row.ThinningIntensity = x; }, null);
            // Values above 1 are read as percentages: '30' becomes 0.3, while '0.3' and '1' stay
            // as they are. The null check avoids reading an unset column, which a typed row
            // rejects with an exception.
            if (!row.IsThinningIntensityNull() && row.ThinningIntensity > 1) 
                row.ThinningIntensity = row.ThinningIntensity / 100;
            }

        private void fillStandRegister(dsForest ds, int standRegisterId)
            {
            // Fills ds with the register's stand objects, which getStandObjectRow later searches
            // in memory.
            ForestManager forestMan = new ForestManager(this._dbInfo);
            forestMan.FillStandRegister(ds, standRegisterId, true);
            }

        private static DataRow[] getStandObjectRow(dsForest ds, string[] data)
            {
            var areaLevel2 = data[0];
            var areaLevel3 = data[1];
            var standId = data[2];

            // Only the stand id is mandatory; blank area levels are allowed.
            if (String.IsNullOrEmpty(standId.Trim()))
                throw new ApplicationException(global::MultiLang.ml.ml_string(129, "StandId is mandatory."));

            // ISNULL maps null columns to '' so a blank file field matches them. Doubling single
            // quotes keeps a value containing an apostrophe a valid DataTable expression literal.
            var filterAreaLevel2 = string.Format("ISNULL(AreaLevel2, '') = '{0}'", areaLevel2.Trim().Replace("'", "''"));
            var filterAreaLevel3 = string.Format("ISNULL(AreaLevel3, '') = '{0}'", areaLevel3.Trim().Replace("'", "''"));
            var filterStandID = string.Format("StandId = '{0}'", standId.Trim().Replace("'", "''"));

            var filter = filterAreaLevel2 + " AND " + filterAreaLevel3 + " AND " + filterStandID;
            return ds.StandObject.Select(filter);
            }

        private static List<TreatmentType> getTreatmentsForRow(string[] data)
            {
            var s = data[3];
            var sa = s.Split(new[] {'+'});

            List<TreatmentType> treatments = new List<TreatmentType>();
            foreach (var ss in sa)
                {
                var treatment = CommonFunctions.ConvertToTreatmentType(ss);
                // Each declared TreatmentType sharing a bit with the converted segment is added
                // once, so repeated segments add nothing. None is zero and never matches here, so
                // it only appears through the fallback below.
                foreach (TreatmentType t in Enum.GetValues(typeof (TreatmentType)))
                    {
                    if ((t & treatment) > 0 && !treatments.Contains(t))
                        treatments.Add(t);
                    }
                }

            // A row with no recognised treatment still gets one None proposal, so it is never
            // dropped.
            if (treatments.Count == 0)
                treatments.Add(TreatmentType.None);

            return treatments;
            }
        #endregion

        #region ILongRunningOperation Members

        /// <summary>
        /// Gets the number of big steps.
        /// </summary>
        /// <value>The number of big steps.</value>
        public int NumberOfBigSteps
            {
            // The whole import counts as a single big step.
            get { return 1; }
            }

        /// <summary>
        /// Occurs when [status changed].
        /// </summary>
        public event EventHandler<Teldevex.Heureka.BaseLayer.ComponentModel.StatusEventArgs> StatusChanged;

        /// <summary>
        /// Occurs when [progress changed].
        /// </summary>
        public event CancelEventHandler ProgressChanged;

        /// <summary>
        /// Occurs when [work changed].
        /// </summary>
        public event CancelEventHandler WorkChanged;
        #endregion

        #region IBackgroundOperation Members

        /// <summary>
        /// Does the work.
        /// </summary>
        public void DoWork()
            {
            // Runs the full import: reading, optional replacement of existing proposals, row
            // conversion and the commit.
            this.ImportTreatmentProposals();
            }

        /// <summary>
        /// Gets a value indicating whether the opeation has been cancelled.
        /// </summary>
        /// <value><c>true</c> if cancelled; otherwise, <c>false</c>.</value>
        public bool Cancelled { get; private set; }
        #endregion
        }
    }
