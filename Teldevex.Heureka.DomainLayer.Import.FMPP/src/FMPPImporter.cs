/*
 * DoWork fills one dsForest in three steps, matching NumberOfBigSteps: it loads the IpakRegion
 * rows, reads YTOR.DAT through FMPPImporterYtor and reads PTFI.DAT through FMPPImporterPtfi, then
 * save writes the tables. The dataset and the sis dictionary filled by the YTOR reader are handed
 * on to the PTFI reader, so the order of the readers matters. Both readers are given a callback
 * that sets e.Cancel from OnProgressChanged. If either reader returns true, DoWork returns and
 * nothing is saved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Import.FMPP
{
    /// <summary>
    /// The FMPP import that ImportFromFMPPControl runs in a ProgressForm: YTOR.DAT gives the areas,
    /// treatment units, plots and trees, PTFI.DAT (when present) the height correction factors, and
    /// all of it is written to the forest database in one transaction.
    /// </summary>
    public class FMPPImporter : LongRunningOperationBase
    {
        /// <summary>
        /// Written parents first.
        /// </summary>
        private static readonly string[] TargetTables =
            { "Area", "TreatmentUnit", "ReferenceUnit", "TreatmentHistory", "Cell", "Tree", "DeadTree", "CorrectionFactor" };

        private readonly DBInfo _dbInfo;
        private readonly HeightInitModelType _heightModel;
        private readonly string _inputFolder;
        private readonly string _description;
        private readonly Guid? _parentAreaGuid;
        private readonly int _county;
        private readonly int _samplingType;

        /// <summary>
        /// Raised when PTFI.DAT cannot be read; the plots are still written unless a handler sets
        /// Cancel.
        /// </summary>
        public event EventHandler<ErrorEventArgs> ErrorOccured;

        public FMPPImporter(DBInfo dbInfo, HeightInitModelType heightModel, string inputFolder, string description,
            Guid? parentAreaGuid, int county, int samplingType)
        {
            _dbInfo = dbInfo;
            _heightModel = heightModel;
            _inputFolder = inputFolder;
            _description = description;
            _parentAreaGuid = parentAreaGuid;
            _county = county;
            _samplingType = samplingType;
        }

        /// <summary>
        /// The area that the import created for the description; set once YTOR.DAT is read.
        /// </summary>
        public Guid RootAreaGuid { get; private set; }

        public override int NumberOfBigSteps
        {
            get { return 3; }
        }

        public override void DoWork()
        {
            // Taken once so that both readers get the same time stamp and user name.
            DateTime importTimeStamp = DateTime.Now;
            string userName = Environment.UserName;
            var config = new FMPPImportConfigParameters(_inputFolder);

            dsForest ds = new dsForest();
            // A chosen parent area already lives in the database.
            if (_parentAreaGuid != null)
            {
                // A parent area that is absent from the dataset would otherwise break this
                // self-relation when the new root area refers to it.
                ds.Tables["Area"].Constraints.Remove("AreaArea");
                ds.Relations.Remove("AreaArea");
            }
            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                db.Open();
                // IpakRegion is loaded before either reader runs and is not among the saved
                // tables. The connection is closed again right away.
                db.BuildDbAdapter("SELECT * FROM IpakRegion").Fill(ds.IpakRegion);
                db.Close();
            }

            var sis = new Dictionary<string, double>();
            var plotAreas = new Dictionary<string, double>();

            // The file's line count sets the progress range for this step, so the file is read
            // once here just to count its lines.
            OnStatusChanged("Reading YTOR.DAT", File.ReadAllLines(Path.Combine(_inputFolder, "YTOR.DAT")).Length);
            var ytor = new FMPPImporterYtor(_dbInfo, importTimeStamp, userName, config);
            // A true result ends DoWork before any save, and RootAreaGuid stays unset.
            if (ytor.ReadFileYtor(ds, Path.Combine(_inputFolder, "YTOR.DAT"), _description, _parentAreaGuid, _county,
                _samplingType, sis, plotAreas, (s, e) => e.Cancel = OnProgressChanged()))
            {
                return;
            }
            RootAreaGuid = ytor.RootAreaGuid;

            // PTFI.DAT is optional. Without it, no correction factors are added.
            string ptfiFile = Path.Combine(_inputFolder, "PTFI.DAT");
            if (File.Exists(ptfiFile))
            {
                OnStatusChanged("Reading PTFI.DAT", File.ReadAllLines(ptfiFile).Length);
                try
                {
                    var ptfi = new FMPPImporterPtfi(_heightModel, importTimeStamp, userName, config);
                    if (ptfi.ReadFile(ds, ptfiFile, sis, (s, e) => e.Cancel = OnProgressChanged()))
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // The message is followed by the inner exception's message, when there is one.
                    var args = new ErrorEventArgs(ex.Message + (ex.InnerException != null ? " " + ex.InnerException.Message : ""));
                    ErrorOccured?.Invoke(this, args);
                    if (args.Cancel)
                    {
                        throw;
                    }
                    // Any factors read before the failure are dropped, so the other tables are
                    // still saved without correction factors.
                    ds.CorrectionFactor.Clear();
                }
            }

            // The progress range is one step per target table, advanced once per table in save.
            OnStatusChanged("Saving", TargetTables.Length);
            save(ds);
        }

        private void save(dsForest ds)
        {
            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                db.Open();
                // All tables are written in one transaction, so a failure leaves none of them
                // changed.
                IDbTransaction trans = db.BeginTransaction(IsolationLevel.ReadCommitted);
                try
                {
                    foreach (string table in TargetTables)
                    {
                        // WHERE 1=0 returns no rows. The query only gives the adapter its table
                        // shape, and Update writes the dataset's changed rows for that table.
                        db.BuildDbAdapter(trans, "SELECT * FROM " + table + " WHERE 1=0").Update(ds, table);
                        OnProgressChanged();
                    }
                    trans.Commit();
                }
                catch
                {
                    // The rollback happens before the rethrow, so the caller sees the original
                    // exception.
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    db.Close();
                }
            }
        }
    }
}
