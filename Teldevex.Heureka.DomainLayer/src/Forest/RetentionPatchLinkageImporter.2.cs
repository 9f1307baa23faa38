/*
 * Reads a text file of retention patch links, one "child;parent" pair of stand descriptions per
 * line, and records each link on the child treatment unit inside a single database transaction.
 * DoWork resolves both descriptions through findStandWithStandInfo, which loads matching treatment
 * units into one shared dsForest. It then sets the child row's SetAsideWithinTreatmentUnit to the
 * parent GUID. Badly formed or unresolved lines are logged in ErrorList and skipped, while any
 * exception rolls back every change made so far. After DoWork returns, callers read NumberOfLinks,
 * ErrorList and ImportException for the outcome.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.InputHandling;
using Teldevex.Heureka.DomainLayer.InputHandling.PolygonHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using System.Data;
using System.Data.Common;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.Forest.DB.dsForestTableAdapters;

namespace Teldevex.Heureka.DomainLayer.Forest
{
	public class RetentionPatchLinkageImporter : ILongRunningOperation, IBackgroundOperation
	{
        private string _filepath;
        private DBInfo _dbInfo;
        private ForestManager _fm;
        /// <summary>
        /// Separates the child description (first field) from the parent description (second field)
        /// on each input line.
        /// </summary>
        private const char standDelimiter = ';';

        /// <summary>
        /// Counts links set during the current run; it is reset to zero when the import is rolled
        /// back.
        /// </summary>
        public int NumberOfLinks { get; private set; }
        public List<string> ErrorList { get; private set; }
        /// <summary>
        /// Null after a run that committed; otherwise holds the failure message prefixed with the
        /// line being read.
        /// </summary>
        public Exception ImportException { get; private set; }

        public RetentionPatchLinkageImporter(string filepath, DBInfo dbInfo)
        {
            _filepath = filepath;
            _dbInfo = dbInfo;
            // Used by findStandWithStandInfo to load treatment units by description.
            _fm = new ForestManager(_dbInfo);
        }
        #region ILongRunningOperation Members

        public int NumberOfBigSteps { get { return 1; } }

        public event EventHandler<StatusEventArgs> StatusChanged;
        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;
		
		
		#endregion

        public void DoWork()
        {
            ImportException = null;
            IDbTransaction transaction = null;
            NumberOfLinks = 0;
            // A fresh list on each run, so errors from an earlier call are dropped; it is not
            // cleared when an exception aborts the run.
            ErrorList = new List<string>();
            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                int currentLine = 0;
                try
                {
                    db.Open();
                    transaction = db.BeginTransaction(IsolationLevel.ReadCommitted);

                    dsForest ds = new dsForest();
                    // Keys the table by GUID so that loading the same unit again, when a stand
                    // appears on several lines, can merge into its existing row rather than add a
                    // duplicate.
                    ds.TreatmentUnit.PrimaryKey = new DataColumn[] { ds.TreatmentUnit.TreatmentUnitGUIDColumn };
                    // The select returns no rows; the adapter only writes back the modified rows,
                    // inside the same transaction.
                    DbDataAdapter da = db.BuildDbAdapter(transaction, @"SELECT * FROM TREATMENTUNIT WHERE 1=0");
                    string line;
                    using (StreamReader sr = new StreamReader(_filepath))
                    
                    while ((line = sr.ReadLine()) != null)
                    {
                        currentLine++;
                        // read the row
                        string[] token = line.Split(standDelimiter);
                        // A line with no delimiter or with more than one, such as "A;B;C", is
                        // rejected and reading continues.
                        if (token.Count() != 2)
                        {
                            addError(currentLine, "Incorrect format");
                        }
                        else
                        {
                            // An ambiguous description throws here and aborts the whole import,
                            // unlike a missing one, which only adds an error.
                            Guid? childGUID = findStandWithStandInfo(token[0], ds);
                            Guid? parentGUID = findStandWithStandInfo(token[1], ds);
                            if (!childGUID.HasValue)
                            {
                                addNotFoundError(currentLine, token[0]);
                            }
                            if (!parentGUID.HasValue)
                            {
                                addNotFoundError(currentLine, token[1]);
                            }
                            if (childGUID.HasValue && parentGUID.HasValue)
                            {
                                if (childGUID.Value == parentGUID.Value)
                                {
                                    addError(currentLine, "Parent and child can not be the same");
                                }
                                else
                                {
                                    // update stand with set aside reference
                                    var rows = (dsForest.TreatmentUnitRow[])ds.TreatmentUnit.Select(string.Format("TreatmentUnitGuid = \'{0}\'", childGUID));
                                    // A child that was not loaded, or matched more than once, is
                                    // skipped silently without an error entry.
                                    if (rows.Count() == 1)
                                    {
                                        // The link is stored on the child patch's row, pointing at
                                        // the parent stand that contains it.
                                        rows[0].SetAsideWithinTreatmentUnit = parentGUID.Value;
                                        NumberOfLinks++;
                                    }
                                }
                            }
                        }
                    }

                    // Writes back the rows changed above in one batch, then commits; a failure in
                    // either step lands in the catch and undoes everything.
                    da.Update(ds);
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // The transaction is still null when opening the connection or starting the
                    // transaction failed.
                    if (transaction != null) { transaction.Rollback(); }
                    NumberOfLinks = 0;
                    ImportException = new Exception(string.Format("Error on line {0}: {1}", currentLine, ex.Message));
                }
                finally
                {
                    db.Close();
                }
            }
		}

		
		private void addNotFoundError(int row, string standId)
		{
			addError(row, "stand with id " + standId + " could not be found");
		}

		
		private void addError(int row, string error)
		{
			ErrorList.Add(string.Format("Row {0}: {1}", row, error));
		}

		
		/// <summary>
		/// Escapes single quotes so one clause works both as the SQL filter for FillTreatmentUnits
		/// and as a DataTable filter expression; for example O'Hara becomes Description='O''Hara'.
		/// Returns null when no loaded unit matches and throws when more than one does. Because
		/// every lookup fills into the shared dataset, matching runs against all rows loaded so
		/// far.
		/// </summary>
		private Guid? findStandWithStandInfo(string standId, dsForest dsTarget)
		{
			string sqlClause = string.Format("Description='{0}'", standId.Replace("'", "''"));
			_fm.FillTreatmentUnits(dsTarget, "WHERE " + sqlClause);
			dsForest.TreatmentUnitRow[] rows = (dsForest.TreatmentUnitRow[])dsTarget.TreatmentUnit.Select(sqlClause);
			if (!rows.Any())
			{
				return null;
			}
			if (rows.Count() > 1)
			{
				throw new Exception(string.Format("Ambiguous id '{0}'. {1} Treatment Units found with this id", standId, rows.Count()));
			}
			return rows.First().TreatmentUnitGUID;
		}
		
	}
}
