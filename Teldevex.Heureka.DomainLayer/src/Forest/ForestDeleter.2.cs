/*
 * Deletes a set of areas, their descendant areas and the rows that depend on them from the forest
 * database, reporting each step as progress and allowing a cancel between steps. The constructor
 * fixes the area GUID list and a quoted, comma-separated filter string once, and most statements
 * use that string. DoWork first rebuilds four helper tables outside any transaction:
 * tmpReferenceUnit, tmpTreatmentUnit, tmpReferenceUnitToDelete and tmpCellToDelete, each built
 * from the ones before it. Then, inside one ReadCommitted transaction, it deletes dependent rows
 * before the rows their subqueries read, drops the helper tables and commits. Every step goes
 * through increaseProgress, which raises ProgressChanged to ask whether to cancel and
 * StatusChanged to report the step, and a cancel after the transaction has started rolls it back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;

using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.Forest {
    /// <summary>
    /// Class for delete Area and all content form DB AreaGUID
    /// </summary>
    public class ForestDeleter : ILongRunningOperation, IBackgroundOperation {
        /// <summary>
        /// Raised once per step with a step count of 1, and once at the start of DoWork with a
        /// count of 4 for the helper-table phase.
        /// </summary>
        public event EventHandler<StatusEventArgs> StatusChanged;
        /// <summary>
        /// Raised before every step; a handler that sets Cancel stops the run at that step.
        /// </summary>
        public event System.ComponentModel.CancelEventHandler ProgressChanged;
        /// <summary>
        /// Handlers added here are discarded, and the class never raises this event.
        /// </summary>
        public event System.ComponentModel.CancelEventHandler WorkChanged {
            add { }
            remove { }
        }

        /// <summary>
        /// Set at the start of DoWork to the "General" pane; increaseProgress writes to it, so no
        /// step may run before DoWork has set it.
        /// </summary>
        private OutputWindowPane _outputPane;
        /// <summary>
        /// Describes the database that DoWork opens through DBFactory.
        /// </summary>
        private DBInfo _dbInfo;
        /// <summary>
        /// Areas chosen for deletion; read only by the constructor.
        /// </summary>
        private AreaCollection _areas;
        /// <summary>
        /// Asked to remove its loaded areas after a run that committed.
        /// </summary>
        private ForestManager _forestManager;
        /// <summary>
        /// Cancel flag copied from the last ProgressChanged call; the finally block in DoWork rolls
        /// back the open transaction when it is set.
        /// </summary>
        private bool _cancelled;
        private bool _suppressOutputMessages;
        /// <summary>
        /// GUIDs of the selected areas and their descendants, with each parent ahead of its
        /// children, as built by getAreaGuid.
        /// </summary>
        private List<Guid> _listOfAreaToDeleteGuids = new List<Guid>();
        /// <summary>
        /// Quoted, comma-separated GUID list that is placed inside SQL IN (...) clauses, for
        /// example 'g1','g2'.
        /// </summary>
        private StringBuilder _areaFilterString = new StringBuilder();
        /// <summary>
        /// Command timeout in seconds (one hour), applied to every statement this class runs.
        /// </summary>
        private const Int32 _timeOutLimit = 3600;
        /// <summary>
        /// A fixed count that does not depend on how many areas or rows are involved.
        /// </summary>
        public int NumberOfBigSteps {
            get { return 42; }
        }

        /// <summary>
        /// Builds the GUID list and the filter string only once, so later changes to the area
        /// collection do not affect this instance.
        /// </summary>
        internal ForestDeleter(ForestManager forestManager, DBInfo forestDb, AreaCollection areas) {
            _forestManager = forestManager;
            _dbInfo = forestDb;
            _areas = areas;
            _listOfAreaToDeleteGuids = getAreaGuid(_areas);

            for (Int32 a = 0; a < _listOfAreaToDeleteGuids.Count; a++) {

                // The first GUID gets no leading comma, so GUIDs a and b give 'a','b'. With no
                // GUIDs the string stays empty, and the IN lists built from it have nothing
                // between the parentheses.
                if (a == 0) {
                    _areaFilterString.Append("'" + _listOfAreaToDeleteGuids[a].ToString() + "'");
                } else {
                    _areaFilterString.Append(",'" + _listOfAreaToDeleteGuids[a].ToString() + "'");
                }

            }

        }

        /// <summary>
        /// When true, messages are not written to the output pane; StatusChanged is still raised,
        /// and DoWork still clears and activates the pane.
        /// </summary>
        public bool SuppressOutputMessages {
            get { return _suppressOutputMessages; }
            set { _suppressOutputMessages = value; }
        }

        /// <summary>
        /// Function for delete tables form DB
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tx"></param>
        /// <param name="tableName"></param>
        /// <returns>true or false</returns>
        private bool dropTable(DBBase db, IDbTransaction tx, string tableName) {
            // Each delete and drop helper first reports progress and returns false without
            // touching the database if a handler asked to cancel; DoWork then returns at once.
            if (!increaseProgress(String.Format(Properties.Resources.ForestDeleter_msg_Deleting, tableName))) {
                return false;
            }

            // Runs on the transaction that is passed in, while the helper tables it drops were
            // created outside that transaction by the insertInto methods.
            IDbCommand dropTable = db.BuildCommand(tx, String.Format("DROP TABLE {0}", tableName));
            dropTable.CommandTimeout = _timeOutLimit;

            dropTable.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Function for delete form Area
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tx"></param>
        /// <returns>true or false</returns>
        private bool deleteFromArea(DBBase db, IDbTransaction tx) {
            if (!increaseProgress(String.Format(Properties.Resources.ForestDeleter_msg_RemovingDataFrom, "Area"))) {
                return false;
            }

            // Walks the list backwards. getAreaGuid adds each parent before its children, so
            // descendants are deleted before their parent; for the list [P, C1, C2] the order is
            // C2, C1, then P.
            for (Int32 a = (_listOfAreaToDeleteGuids.Count - 1); a >= 0; a--) {

                // Builds one statement per GUID and filters by equality instead of using the
                // shared filter string.
                StringBuilder deleteFromArea = new StringBuilder();
                deleteFromArea.Append(" DELETE FROM Area ");
                deleteFromArea.Append(" WHERE AreaGUID = '");
                deleteFromArea.Append(_listOfAreaToDeleteGuids[a].ToString());
                deleteFromArea.Append("'");

                IDbCommand deleteArea = db.BuildCommand(tx, deleteFromArea.ToString());
                deleteArea.CommandTimeout = _timeOutLimit;

                deleteArea.ExecuteNonQuery();

            }

            return true;
        }

        /// <summary>
        /// Function for delete form TreatmentUnit
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tx"></param>
        /// <returns>true or false</returns>
        private bool deleteFromTreatmenUnit(DBBase db, IDbTransaction tx) {
            if (!increaseProgress(String.Format(Properties.Resources.ForestDeleter_msg_RemovingDataFrom, "TreatmentUnit"))) {
                return false;
            }

            // Matches TreatmentUnit rows directly on the area filter. DoWork runs this after every
            // table whose subquery reads TreatmentUnit, because those subqueries would find
            // nothing once these rows are gone.
            StringBuilder deleteFromTreatmentUnit = new StringBuilder();
            deleteFromTreatmentUnit.AppendLine(" DELETE FROM TreatmentUnit ");
            // AreaGuid is compared with the list built by the constructor, for example WHERE
            // AreaGuid IN ('a','b').
            deleteFromTreatmentUnit.AppendLine(" WHERE AreaGuid IN ( ");
            deleteFromTreatmentUnit.AppendLine(_areaFilterString.ToString());
            deleteFromTreatmentUnit.AppendLine(" ) ");

            IDbCommand deleteTreatmentUnit = db.BuildCommand(tx, deleteFromTreatmentUnit.ToString());
            deleteTreatmentUnit.CommandTimeout = _timeOutLimit;

            deleteTreatmentUnit.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Function for delete from table jone with TreatmentUnit
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tx"></param>
        /// <param name="tableName"></param>
        /// <returns>true or false</returns>
        private bool deleteFromTableJoinedToTreatmentUnit(DBBase db, IDbTransaction tx, string tableName) {
            if (!increaseProgress(String.Format(Properties.Resources.ForestDeleter_msg_RemovingDataFrom, tableName))) {
                return false;
            }

            // Finds rows through TreatmentUnit and Area, so it must run before
            // deleteFromTreatmenUnit and deleteFromArea remove the rows it reads. tableName goes
            // into the statement text exactly as written.
            StringBuilder deleteTable = new StringBuilder();
            deleteTable.AppendFormat(" DELETE FROM {0} ", tableName);
            deleteTable.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
            deleteTable.AppendLine("      SELECT TreatmentUnitGUID ");
            deleteTable.AppendLine("      FROM TreatmentUnit ");
            deleteTable.AppendLine("      WHERE AreaGuid IN ");
            deleteTable.AppendLine("      ( ");
            // The Area lookup keeps only GUIDs still present in Area; Area rows are deleted last,
            // so all selected GUIDs are still there when this runs.
            deleteTable.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
            deleteTable.AppendLine(_areaFilterString.ToString());
            deleteTable.AppendLine("          ) ");
            deleteTable.AppendLine("      ) ");
            deleteTable.AppendLine(" ) ");

            IDbCommand deleteOfTable = db.BuildCommand(tx, deleteTable.ToString());
            deleteOfTable.CommandTimeout = _timeOutLimit;

            deleteOfTable.ExecuteNonQuery();

            return true;
        }


        /// <summary>
        /// Function for delete from TrialSerieTreatment
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tx"></param>
        /// <returns>true or false</returns>
        private bool deleteFromTrialSerieTreatment(DBBase db, IDbTransaction tx) {
            if (!increaseProgress(String.Format(Properties.Resources.ForestDeleter_msg_RemovingDataFrom, "TrialSerieTreatment"))) {
                return false;
            }

            // Reaches TrialSerieTreatment through TrialSerieRevision, TreatmentUnit and Area, so
            // DoWork runs it before TrialSerieRevision is emptied through
            // deleteFromTableJoinedToTreatmentUnit.
            StringBuilder deleteTrialSerieTreatment = new StringBuilder();
            deleteTrialSerieTreatment.AppendLine(" DELETE FROM TrialSerieTreatment ");
            deleteTrialSerieTreatment.AppendLine(" WHERE TrialSerieGuid IN ( ");
            deleteTrialSerieTreatment.AppendLine("      SELECT TrialSerieGuid ");
            deleteTrialSerieTreatment.AppendLine("      FROM TrialSerieRevision ");
            deleteTrialSerieTreatment.AppendLine("          WHERE TreatmentUnitGuid IN ( ");
            deleteTrialSerieTreatment.AppendLine("              SELECT TreatmentUnitGUID ");
            deleteTrialSerieTreatment.AppendLine("              FROM TreatmentUnit ");
            deleteTrialSerieTreatment.AppendLine("              WHERE AreaGuid IN ( ");
            deleteTrialSerieTreatment.AppendLine("                  SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
            deleteTrialSerieTreatment.AppendLine(_areaFilterString.ToString());
            deleteTrialSerieTreatment.AppendLine("               ) ");
            deleteTrialSerieTreatment.AppendLine("          ) ");
            deleteTrialSerieTreatment.AppendLine("      ) ");
            deleteTrialSerieTreatment.AppendLine(" ) ");

            IDbCommand deleteTrtSerieTreatment = db.BuildCommand(tx, deleteTrialSerieTreatment.ToString());
            deleteTrtSerieTreatment.CommandTimeout = _timeOutLimit;

            deleteTrtSerieTreatment.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Function for delete from TrialSerieTree
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tx"></param>
        /// <returns>true or false</returns>
        private bool deleteFromTrialSerieTree(DBBase db, IDbTransaction tx) {
            if (!increaseProgress(String.Format(Properties.Resources.ForestDeleter_msg_RemovingDataFrom, "TrialSeriesTree"))) {
                return false;
            }

            // Uses the same chain as deleteFromTrialSerieTreatment and applies it to
            // TrialSerieTree, so it also has to run before the TrialSerieRevision rows are
            // removed.
            StringBuilder deleteTrialSerieTree = new StringBuilder();
            deleteTrialSerieTree.AppendLine(" DELETE FROM TrialSerieTree ");
            deleteTrialSerieTree.AppendLine(" WHERE TrialSerieGuid IN ( ");
            deleteTrialSerieTree.AppendLine("      SELECT TrialSerieGuid ");
            deleteTrialSerieTree.AppendLine("      FROM TrialSerieRevision ");
            deleteTrialSerieTree.AppendLine("          WHERE TreatmentUnitGuid IN ( ");
            deleteTrialSerieTree.AppendLine("              SELECT TreatmentUnitGUID ");
            deleteTrialSerieTree.AppendLine("              FROM TreatmentUnit ");
            deleteTrialSerieTree.AppendLine("              WHERE AreaGuid IN ( ");
            deleteTrialSerieTree.AppendLine("                  SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
            deleteTrialSerieTree.AppendLine(_areaFilterString.ToString());
            deleteTrialSerieTree.AppendLine("               ) ");
            deleteTrialSerieTree.AppendLine("          ) ");
            deleteTrialSerieTree.AppendLine("      ) ");
            deleteTrialSerieTree.AppendLine(" ) ");

            IDbCommand deleteTrtSerieTree = db.BuildCommand(tx, deleteTrialSerieTree.ToString());
            deleteTrtSerieTree.CommandTimeout = _timeOutLimit;

            deleteTrtSerieTree.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Function for delete from SitePosition
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tx"></param>
        /// <returns>true or false</returns>
        private bool deleteFromSitePosition(DBBase db, IDbTransaction tx) {
            if (!increaseProgress(String.Format(Properties.Resources.ForestDeleter_msg_RemovingDataFrom, "SitePosition"))) {
                return false;
            }

            // Reads tmpCellToDelete, so insertIntoTmpCellToDelete must have run first; it removes
            // the positions of cells whose reference unit is being deleted.
            StringBuilder deleteSitePos = new StringBuilder();
            deleteSitePos.AppendLine(" DELETE FROM SitePosition ");
            deleteSitePos.AppendLine(" WHERE CellGUID IN ( ");
            deleteSitePos.AppendLine("      SELECT CellGUID ");
            deleteSitePos.AppendLine("      FROM tmpCellToDelete ");
            deleteSitePos.AppendLine(" ) ");

            IDbCommand deleteSitePosition = db.BuildCommand(tx, deleteSitePos.ToString());
            deleteSitePosition.CommandTimeout = _timeOutLimit;

            deleteSitePosition.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Function for delete form TreeLayerDistribution
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tx"></param>
        /// <returns>true or false</returns>
        private bool deleteFromTreeLayerDistribution(DBBase db, IDbTransaction tx) {
            if (!increaseProgress(String.Format(Properties.Resources.ForestDeleter_msg_RemovingDataFrom, "TreeLayerDistribution"))) {
                return false;
            }

            // Reads TreeLayer to find the layers of the deleted reference units, so it runs before
            // the reference-unit loop in DoWork removes the TreeLayer rows.
            StringBuilder deleteTreeLyDis = new StringBuilder();
            deleteTreeLyDis.AppendLine(" DELETE FROM TreeLayerDistribution ");
            deleteTreeLyDis.AppendLine(" WHERE TreeLayerGuid IN ");
            deleteTreeLyDis.AppendLine(" ( ");
            deleteTreeLyDis.AppendLine("      SELECT TreeLayerGuid ");
            deleteTreeLyDis.AppendLine("		FROM TreeLayer ");
            deleteTreeLyDis.AppendLine("      WHERE ReferenceUnitGUID IN ( ");
            deleteTreeLyDis.AppendLine("          SELECT ReferenceUnitGUID ");
            deleteTreeLyDis.AppendLine("          FROM tmpReferenceUnitToDelete) ");
            deleteTreeLyDis.AppendLine(" ) ");

            IDbCommand deleteTreeLayerDist = db.BuildCommand(tx, deleteTreeLyDis.ToString());
            deleteTreeLayerDist.CommandTimeout = _timeOutLimit;

            deleteTreeLayerDist.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Function for delete from table jone with ReferenceUnit
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tx"></param>
        /// <param name="tableName"></param>
        /// <returns>true or false</returns>
        private bool deleteFromTableJoinedToReferenceUnit(DBBase db, IDbTransaction tx, string tableName) {
            if (!increaseProgress(String.Format(Properties.Resources.ForestDeleter_msg_RemovingDataFrom, tableName))) {
                return false;
            }

            // Matches rows on tmpReferenceUnitToDelete, so reference units shared with treatment
            // units outside the selection, and the rows tied to them, are kept.
            StringBuilder deleteTable = new StringBuilder();
            deleteTable.AppendFormat(" DELETE FROM {0} ", tableName);
            deleteTable.AppendLine(" WHERE ReferenceUnitGUID IN ( ");
            deleteTable.AppendLine("      SELECT ReferenceUnitGUID ");
            deleteTable.AppendLine("      FROM tmpReferenceUnitToDelete ");
            deleteTable.AppendLine(" ) ");

            IDbCommand deleteReferenceUnit = db.BuildCommand(tx, deleteTable.ToString());
            deleteReferenceUnit.CommandTimeout = _timeOutLimit;

            deleteReferenceUnit.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Create and insert data in tmpCellToDelete
        /// </summary>
        /// <param name="db"></param>
        /// <returns>true or false</returns>
        private bool insertIntoTmpCellToDelete(DBBase db) {
            if (!increaseProgress("Inserting data into tmpCellToDelete...")) {
                return false;
            }

            // Drops any table of this name left by an earlier run, so the CREATE below does not
            // fail on an existing table.
            StringBuilder deleteTmpCellToDelete = new StringBuilder();
            deleteTmpCellToDelete.AppendLine(" IF EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLES ");
            deleteTmpCellToDelete.AppendLine("      WHERE TABLE_TYPE='BASE TABLE' AND TABLE_NAME='tmpCellToDelete') ");
            deleteTmpCellToDelete.AppendLine("          DROP TABLE tmpCellToDelete ");

            // The helper-table commands carry no transaction and run before DoWork begins one, so
            // the rollback does not cover their creation.
            IDbCommand deleteTmpCellToDeleteCmd = db.BuildCommandTextNoParameter(deleteTmpCellToDelete.ToString());
            deleteTmpCellToDeleteCmd.CommandTimeout = _timeOutLimit;
            deleteTmpCellToDeleteCmd.ExecuteNonQuery();


            StringBuilder createTmpCellToDelete = new StringBuilder();
            createTmpCellToDelete.AppendLine(" CREATE TABLE tmpCellToDelete ");
            createTmpCellToDelete.AppendLine("    (CellGUID [uniqueidentifier] NOT NULL) ");

            IDbCommand createTmpCellToDeleteCmd = db.BuildCommandTextNoParameter(createTmpCellToDelete.ToString());
            createTmpCellToDeleteCmd.CommandTimeout = _timeOutLimit;
            createTmpCellToDeleteCmd.ExecuteNonQuery();


            // Puts a clustered index on the single GUID column that later IN (SELECT ...) lookups
            // read.
            StringBuilder createIndexFortmpCellToDelete = new StringBuilder();
            createIndexFortmpCellToDelete.AppendLine(" CREATE CLUSTERED INDEX tmpCellToDelete ON tmpCellToDelete(CellGUID) ");

            IDbCommand createIndexToDeleteCmd = db.BuildCommandTextNoParameter(createIndexFortmpCellToDelete.ToString());
            createIndexToDeleteCmd.CommandTimeout = _timeOutLimit;
            createIndexToDeleteCmd.ExecuteNonQuery();


            // Selects cells whose reference unit is in tmpReferenceUnit and has no cell in a
            // treatment unit outside tmpTreatmentUnit. The filter is the same one
            // insertIntoTmpReferenceUnitToDelete uses, so the cells chosen are all the cells of
            // the reference units being deleted, and all of those cells lie in selected treatment
            // units.
            StringBuilder insertDataInTmpCellToDelete = new StringBuilder();
            insertDataInTmpCellToDelete.AppendLine(" INSERT INTO tmpCellToDelete(CellGUID) ");
            insertDataInTmpCellToDelete.AppendLine("      SELECT Distinct(CellGUID) ");
            insertDataInTmpCellToDelete.AppendLine("      FROM CELL ");
            insertDataInTmpCellToDelete.AppendLine("      WHERE ");
            insertDataInTmpCellToDelete.AppendLine("      CELL.ReferenceUnitGUID IN ( ");
            insertDataInTmpCellToDelete.AppendLine("          SELECT ReferenceUnitGUID FROM tmpReferenceUnit ");
            insertDataInTmpCellToDelete.AppendLine("      ) ");
            insertDataInTmpCellToDelete.AppendLine("      AND CELL.ReferenceUnitGUID NOT IN ( ");
            insertDataInTmpCellToDelete.AppendLine("          SELECT ReferenceUnitGUID FROM CELL where TreatmentUnitGUID not in (select TreatmentUnitGUID from  tmpTreatmentUnit) ");
            insertDataInTmpCellToDelete.AppendLine("      ) ");

            IDbCommand insertCellToDelete = db.BuildCommandTextNoParameter(insertDataInTmpCellToDelete.ToString());
            insertCellToDelete.CommandTimeout = _timeOutLimit;
            insertCellToDelete.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Create and insert data in tmpReferenceUnitToDelete
        /// </summary>
        /// <param name="db"></param>
        /// <returns>true or false</returns>
        private bool insertIntoTmpReferenceUnitToDelete(DBBase db) {
            // Must run after insertIntoTmpReferenceUnit and insertIntoTmpTreatmentUnit, because
            // its insert reads both tables.
            if (!increaseProgress("Inserting data into tmpReferenceUnitToDelete...")) {
                return false;
            }

            StringBuilder deleteTmpReferenceUnit = new StringBuilder();
            deleteTmpReferenceUnit.AppendLine(" IF EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLES ");
            deleteTmpReferenceUnit.AppendLine("      WHERE TABLE_TYPE='BASE TABLE' AND TABLE_NAME='tmpReferenceUnitToDelete') ");
            deleteTmpReferenceUnit.AppendLine("          DROP TABLE tmpReferenceUnitToDelete ");

            IDbCommand deleteTmpReferenceUnitCmd = db.BuildCommandTextNoParameter(deleteTmpReferenceUnit.ToString());
            deleteTmpReferenceUnitCmd.CommandTimeout = _timeOutLimit;
            deleteTmpReferenceUnitCmd.ExecuteNonQuery();


            StringBuilder createTmpReferenceUnitToDelete = new StringBuilder();
            createTmpReferenceUnitToDelete.AppendLine(" CREATE TABLE tmpReferenceUnitToDelete ");
            createTmpReferenceUnitToDelete.AppendLine("    (ReferenceUnitGUID [uniqueidentifier] NOT NULL) ");

            IDbCommand createTmpReferenceUnitToDeleteCmd = db.BuildCommandTextNoParameter(createTmpReferenceUnitToDelete.ToString());
            createTmpReferenceUnitToDeleteCmd.CommandTimeout = _timeOutLimit;
            createTmpReferenceUnitToDeleteCmd.ExecuteNonQuery();


            StringBuilder createIndexFortmpReferenceUnitToDelete = new StringBuilder();
            createIndexFortmpReferenceUnitToDelete.AppendLine(" CREATE CLUSTERED INDEX tmpReferenceUnitToDelete ON tmpReferenceUnitToDelete(ReferenceUnitGUID) ");

            IDbCommand createIndexToDeleteCmd = db.BuildCommandTextNoParameter(createIndexFortmpReferenceUnitToDelete.ToString());
            createIndexToDeleteCmd.CommandTimeout = _timeOutLimit;
            createIndexToDeleteCmd.ExecuteNonQuery();


            // Narrows tmpReferenceUnit to reference units that have no cell outside the selected
            // treatment units. For example, R1 with cells in selected unit A and unselected unit B
            // is left out, while R2 with cells only in A is kept.
            StringBuilder insertDataInTmpReferenceUnitToDelete = new StringBuilder();
            insertDataInTmpReferenceUnitToDelete.AppendLine(" INSERT INTO tmpReferenceUnitToDelete(ReferenceUnitGUID) ");
            insertDataInTmpReferenceUnitToDelete.AppendLine("      SELECT Distinct(ReferenceUnitGUID) ");
            insertDataInTmpReferenceUnitToDelete.AppendLine("      FROM CELL ");
            insertDataInTmpReferenceUnitToDelete.AppendLine("      WHERE ");
            insertDataInTmpReferenceUnitToDelete.AppendLine("      CELL.ReferenceUnitGUID IN ( ");
            insertDataInTmpReferenceUnitToDelete.AppendLine("          SELECT ReferenceUnitGUID FROM tmpReferenceUnit ");
            insertDataInTmpReferenceUnitToDelete.AppendLine("      ) ");
            insertDataInTmpReferenceUnitToDelete.AppendLine("      AND CELL.ReferenceUnitGUID NOT IN ( ");
            insertDataInTmpReferenceUnitToDelete.AppendLine("          SELECT ReferenceUnitGUID FROM CELL where TreatmentUnitGUID not in (select TreatmentUnitGUID from  tmpTreatmentUnit) ");
            insertDataInTmpReferenceUnitToDelete.AppendLine("      ) ");

            IDbCommand insertReferenceUnitToDelete = db.BuildCommandTextNoParameter(insertDataInTmpReferenceUnitToDelete.ToString());
            insertReferenceUnitToDelete.CommandTimeout = _timeOutLimit;
            insertReferenceUnitToDelete.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Create and insert data in tmpTreatmentUnit
        /// </summary>
        /// <param name="db"></param>
        /// <returns>true or false</returns>
        private bool insertIntoTmpTreatmentUnit(DBBase db) {
            if (!increaseProgress("Inserting data into tmpTreatmentUnit...")) {
                return false;
            }

            StringBuilder deleteTmpTreatmentUnit = new StringBuilder();
            deleteTmpTreatmentUnit.AppendLine(" IF EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLES ");
            deleteTmpTreatmentUnit.AppendLine("      WHERE TABLE_TYPE='BASE TABLE' AND TABLE_NAME='tmpTreatmentUnit') ");
            deleteTmpTreatmentUnit.AppendLine("          DROP TABLE tmpTreatmentUnit ");

            IDbCommand deleteTmpTreatmentUnitCmd = db.BuildCommandTextNoParameter(deleteTmpTreatmentUnit.ToString());
            deleteTmpTreatmentUnitCmd.CommandTimeout = _timeOutLimit;
            deleteTmpTreatmentUnitCmd.ExecuteNonQuery();


            StringBuilder createTmpTreatmentUnit = new StringBuilder();
            createTmpTreatmentUnit.AppendLine(" CREATE TABLE tmpTreatmentUnit ");
            createTmpTreatmentUnit.AppendLine("    (TreatmentUnitGUID [uniqueidentifier] NOT NULL) ");

            IDbCommand createTmpTreatmentUnitCmd = db.BuildCommandTextNoParameter(createTmpTreatmentUnit.ToString());
            createTmpTreatmentUnitCmd.CommandTimeout = _timeOutLimit;
            createTmpTreatmentUnitCmd.ExecuteNonQuery();


            StringBuilder createIndexFortmpTreatmentUnit = new StringBuilder();
            createIndexFortmpTreatmentUnit.AppendLine(" CREATE CLUSTERED INDEX tmpTreatmentUnit ON tmpTreatmentUnit(TreatmentUnitGUID) ");

            IDbCommand createIndexToDeleteCmd = db.BuildCommandTextNoParameter(createIndexFortmpTreatmentUnit.ToString());
            createIndexToDeleteCmd.CommandTimeout = _timeOutLimit;
            createIndexToDeleteCmd.ExecuteNonQuery();


            // Collects the distinct treatment unit GUIDs that belong to the selected areas and
            // have at least one Cell row. Treatment units with no cells are not listed, which does
            // not change the later exclusion test, because that test only looks at Cell rows.
            StringBuilder insertDatatmpTreatmentUnit = new StringBuilder();
            insertDatatmpTreatmentUnit.AppendLine(" INSERT INTO tmpTreatmentUnit(TreatmentUnitGUID) ");
            insertDatatmpTreatmentUnit.AppendLine("      SELECT Distinct(Cell.TreatmentUnitGUID) as TreatmentUnitGUID ");
            insertDatatmpTreatmentUnit.AppendLine("      FROM Cell ");
            insertDatatmpTreatmentUnit.AppendLine("      WHERE TreatmentUnitGUID IN ");
            insertDatatmpTreatmentUnit.AppendLine("      ( ");
            insertDatatmpTreatmentUnit.AppendLine("          SELECT TreatmentUnitGUID ");
            insertDatatmpTreatmentUnit.AppendLine("          FROM TreatmentUnit ");
            insertDatatmpTreatmentUnit.AppendLine("          WHERE AreaGuid IN ");
            insertDatatmpTreatmentUnit.AppendLine("          ( ");
            insertDatatmpTreatmentUnit.AppendLine("              SELECT AreaGUID FROM Area WHERE AreaGUID IN ");
            insertDatatmpTreatmentUnit.AppendLine("              ( ");
            insertDatatmpTreatmentUnit.AppendLine(_areaFilterString.ToString());
            insertDatatmpTreatmentUnit.AppendLine("              ) ");
            insertDatatmpTreatmentUnit.AppendLine("          ) ");
            insertDatatmpTreatmentUnit.AppendLine("      ) ");

            IDbCommand insertToTmpTreatmentUnit = db.BuildCommandTextNoParameter(insertDatatmpTreatmentUnit.ToString());
            insertToTmpTreatmentUnit.CommandTimeout = _timeOutLimit;
            insertToTmpTreatmentUnit.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Create and insert data in tmpReferenceUnit
        /// </summary>
        /// <param name="db"></param>
        /// <returns>true or false</returns>
        private bool insertIntoTmpReferenceUnit(DBBase db) {
            if (!increaseProgress("Inserting data into tmpReferenceUnit...")) {
                return false;
            }

            StringBuilder deleteTmpReferenceUnit = new StringBuilder();
            deleteTmpReferenceUnit.AppendLine(" IF EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLES ");
            deleteTmpReferenceUnit.AppendLine("      WHERE TABLE_TYPE='BASE TABLE' AND TABLE_NAME='tmpReferenceUnit') ");
            deleteTmpReferenceUnit.AppendLine("          DROP TABLE tmpReferenceUnit ");

            IDbCommand deleteTmpReferenceUnitCmd = db.BuildCommandTextNoParameter(deleteTmpReferenceUnit.ToString());
            deleteTmpReferenceUnitCmd.CommandTimeout = _timeOutLimit;
            deleteTmpReferenceUnitCmd.ExecuteNonQuery();


            StringBuilder createTmpReferenceUnit = new StringBuilder();
            createTmpReferenceUnit.AppendLine(" CREATE TABLE tmpReferenceUnit ");
            createTmpReferenceUnit.AppendLine("    (ReferenceUnitGUID [uniqueidentifier] NOT NULL) ");

            IDbCommand createTmpReferenceUnitCmd = db.BuildCommandTextNoParameter(createTmpReferenceUnit.ToString());
            createTmpReferenceUnitCmd.CommandTimeout = _timeOutLimit;
            createTmpReferenceUnitCmd.ExecuteNonQuery();


            StringBuilder createIndexFortmpReferenceUnit = new StringBuilder();
            createIndexFortmpReferenceUnit.AppendLine(" CREATE CLUSTERED INDEX tmpReferenceUnit ON tmpReferenceUnit(ReferenceUnitGUID)");

            IDbCommand createIndexToDeleteCmd = db.BuildCommandTextNoParameter(createIndexFortmpReferenceUnit.ToString());
            createIndexToDeleteCmd.CommandTimeout = _timeOutLimit;
            createIndexToDeleteCmd.ExecuteNonQuery();


            // Reference units of every Cell row in the selected areas' treatment units, including
            // those that also have cells elsewhere; insertIntoTmpReferenceUnitToDelete narrows
            // this set later.
            StringBuilder insertDatatmpReferenceUnit = new StringBuilder();
            insertDatatmpReferenceUnit.AppendLine(" INSERT INTO tmpReferenceUnit(ReferenceUnitGUID) ");
            insertDatatmpReferenceUnit.AppendLine(" 		SELECT Distinct(Cell.ReferenceUnitGUID) as ReferenceUnitGUID ");
            insertDatatmpReferenceUnit.AppendLine("      FROM Cell ");
            insertDatatmpReferenceUnit.AppendLine(" 	    WHERE TreatmentUnitGUID IN ");
            insertDatatmpReferenceUnit.AppendLine("      ( ");
            insertDatatmpReferenceUnit.AppendLine("          SELECT TreatmentUnitGUID ");
            insertDatatmpReferenceUnit.AppendLine("          FROM TreatmentUnit ");
            insertDatatmpReferenceUnit.AppendLine("          WHERE AreaGuid IN ");
            insertDatatmpReferenceUnit.AppendLine("          ( ");
            insertDatatmpReferenceUnit.AppendLine("              SELECT AreaGUID FROM Area WHERE AreaGUID IN ");
            insertDatatmpReferenceUnit.AppendLine("              ( ");
            insertDatatmpReferenceUnit.AppendLine(_areaFilterString.ToString());
            insertDatatmpReferenceUnit.AppendLine("              ) ");
            insertDatatmpReferenceUnit.AppendLine("          ) ");
            insertDatatmpReferenceUnit.AppendLine("      ) ");

            IDbCommand insertToTmpReferenceUnit = db.BuildCommandTextNoParameter(insertDatatmpReferenceUnit.ToString());
            insertToTmpReferenceUnit.CommandTimeout = _timeOutLimit;
            insertToTmpReferenceUnit.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Get guid from Area from collection areas
        /// </summary>
        /// <param name="areaCollection"></param>
        /// <returns></returns>
        private List<Guid> getAreaGuid(AreaCollection areaCollection) {

            // Leaves are added directly. A parent not yet listed adds itself and then everything
            // returned for its AllChildren, and an area already listed is skipped. The Contains
            // checks keep an area from being added twice at this level.
            List<Guid> guid = new List<Guid>();

            foreach (Area area in areaCollection.AllAreas) {

                if (area.Children.Count == 0) {

                    if (!guid.Contains(area.AreaGuid)) {
                        guid.Add(area.AreaGuid);
                    }

                } else if (!guid.Contains(area.AreaGuid)) {
                    guid.Add(area.AreaGuid);
                    // The parent goes in before its descendants, which is the order deleteFromArea
                    // relies on when it walks the list backwards.
                    guid.AddRange(getAreaGuid(area.AllChildren));
                } else {
                    continue;
                }

            }

            return guid;
        }

        /// <summary>
        /// Increase progres bar and message
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool increaseProgress(string message) {
            // A cancel returns false before any status is reported, so the step that asked is
            // never shown as started.
            if (OnProgressChanged()) {
                return false;
            }

            // Every step counts as one unit of progress.
            OnStatusChanged(message, 1);
            if (!_suppressOutputMessages) {
                // Needs _outputPane, so DoWork must have set it; each message is prefixed with the
                // local time.
                _outputPane.OutputString(DateTime.Now.ToString() + ": " + message);
            }
            return true;
        }

        /// <summary>
        /// Funtion for check progres
        /// </summary>
        /// <returns></returns>
        private bool OnProgressChanged() {
            // With no subscribers the run cannot be cancelled, and _cancelled keeps its current
            // value.
            if (ProgressChanged != null) {
                // All handlers share this one args object, so the Cancel value left after the last
                // handler decides.
                System.ComponentModel.CancelEventArgs ceg = new System.ComponentModel.CancelEventArgs();
                ProgressChanged(this, ceg);
                // Stored so the finally block in DoWork knows to roll back.
                _cancelled = ceg.Cancel;
                return _cancelled;
            }
            return false;
        }

        /// <summary>
        /// functio for change status
        /// </summary>
        /// <param name="status"></param>
        /// <param name="steps"></param>
        private void OnStatusChanged(string status, int steps) {
            if (StatusChanged != null) {
                StatusChanged(this, new StatusEventArgs(status, steps));
            }
        }

        /// <summary>
        /// Perform dele area form DB
        /// </summary>
        public void DoWork() {
            try {

                // Reset so that a cancel from an earlier run does not trigger a rollback in this
                // one.
                _cancelled = false;

                // The pane is cleared and shown even when output messages are suppressed.
                _outputPane = OutputWindow.Instance.GetPane("General");
                _outputPane.Clear();
                _outputPane.Activate();

                // The using block disposes db on every exit, including the early returns after a
                // cancel.
                using (DBBase db = DBFactory.GetDB(_dbInfo)) {

                    IDbTransaction tx = null;
                    try {

                        db.Open();

                        // Reports four steps for the helper-table phase, on top of the one step
                        // each of its methods reports.
                        OnStatusChanged(Properties.Resources.ForestDeleter_msg_InsertingDataIntoTempTables, 4);

                        // Order matters: tmpReferenceUnit and tmpTreatmentUnit feed the two
                        // ...ToDelete tables, and all four read Cell, which is emptied later. A
                        // cancel here returns with no transaction open and leaves any helper
                        // tables already built; the next run drops and re-creates them.
                        if (!insertIntoTmpReferenceUnit(db)) { return; }

                        if (!insertIntoTmpTreatmentUnit(db)) { return; }

                        if (!insertIntoTmpReferenceUnitToDelete(db)) { return; }

                        if (!insertIntoTmpCellToDelete(db)) { return; }

                        // Everything from here to Commit runs in one transaction, so a failure or
                        // a cancel undoes all of the deletes.
                        tx = db.BeginTransaction(IsolationLevel.ReadCommitted);

                        // Deletes go from the most dependent tables outward. Each statement's
                        // subquery reads TreeLayer, TrialSerieRevision, TreatmentUnit or Area, so
                        // those rows must still exist when it runs.
                        if (!deleteFromTreeLayerDistribution(db, tx)) { return; }

                        if (!deleteFromSitePosition(db, tx)) { return; }

                        if (!deleteFromTrialSerieTree(db, tx)) { return; }

                        if (!deleteFromTrialSerieTreatment(db, tx)) { return; }

                        if (!deleteFromTableJoinedToTreatmentUnit(db, tx, "TrialSerieRevision")) { return; }

                        // ReferenceUnit comes last in this group, after the tables that refer to
                        // it by ReferenceUnitGUID; all of them match on tmpReferenceUnitToDelete,
                        // not on Cell.
                        List<string> tablesWhereDelReferenceUnit = new List<string>();

                        tablesWhereDelReferenceUnit.Add("Tree");
                        tablesWhereDelReferenceUnit.Add("DeadTree");
                        tablesWhereDelReferenceUnit.Add("TreeLayer");
                        tablesWhereDelReferenceUnit.Add("TreatmentHistory");
                        tablesWhereDelReferenceUnit.Add("TaxReferenceUnitConverter");
                        tablesWhereDelReferenceUnit.Add("Species");
                        tablesWhereDelReferenceUnit.Add("Cell");
                        tablesWhereDelReferenceUnit.Add("ReferenceUnit");

                        // A cancel during these steps ends the run.
                        foreach (string tableRefRef in tablesWhereDelReferenceUnit) {
                            if (!deleteFromTableJoinedToReferenceUnit(db, tx, tableRefRef)) { return; }
                        }

                        // Each name becomes InitialState_<name>, for example
                        // InitialState_BiomassData, and its rows are matched by TreatmentUnitGuid
                        // through TreatmentUnit and Area.
                        foreach (string tableName in new List<string>{
                            "BiomassData", "PredictionUnit", "TreatmentUnit", "SpeciesData",
                            "ForestData", "SiteData", "EvenAgedData", "StatisticsData",
                            "RecreationData", "CarbonAndNitrogenData", "DeadWoodData"}) {

                            if (!deleteFromTableJoinedToTreatmentUnit(db, tx, string.Format("InitialState_{0}", tableName))) { return; }
                        }

                        List<string> tablesWhereDelTreatmentUnit = new List<string>();
                        tablesWhereDelTreatmentUnit.Add("IpakTreatmentUnit");
                        tablesWhereDelTreatmentUnit.Add("CorrectionFactor");
                        tablesWhereDelTreatmentUnit.Add("TreatmentUnitExternalInfo");
                        tablesWhereDelTreatmentUnit.Add("GIS_Polygon_New");
                        tablesWhereDelTreatmentUnit.Add("HarvestClusters");
                        tablesWhereDelTreatmentUnit.Add("Cliques");
                        tablesWhereDelTreatmentUnit.Add("TaxTreatmentUnitConverter");

                        foreach (string tableGis in tablesWhereDelTreatmentUnit) {
                            if (!deleteFromTableJoinedToTreatmentUnit(db, tx, tableGis)) { return; }
                        }

                        // TreatmentUnit rows are removed only after every table whose subquery
                        // reads TreatmentUnit.
                        if (!deleteFromTreatmenUnit(db, tx)) { return; }

                        // Area comes last, because every TreatmentUnit-based subquery also reads
                        // Area.
                        if (!deleteFromArea(db, tx)) { return; }

                        // The helper tables are dropped inside the transaction, after the last
                        // statement that reads them.
                        List<string> droptmpTables = new List<string>();
                        droptmpTables.Add("tmpReferenceUnit");
                        droptmpTables.Add("tmpTreatmentUnit");
                        droptmpTables.Add("tmpReferenceUnitToDelete");
                        droptmpTables.Add("tmpCellToDelete");

                        foreach (String nameOfTable in droptmpTables) {
                            if (!dropTable(db, tx, nameOfTable)) { return; }
                        }

                        // Clearing tx marks the transaction as finished, so neither the catch nor
                        // the finally block tries to roll back a committed transaction.
                        tx.Commit();
                        tx = null;
                        db.Close();

                        if (!_suppressOutputMessages) { _outputPane.OutputString(DateTime.Now.ToString() + ": " + Properties.Resources.ForestDeleter_msg_Completed); }


                    } catch (Exception e) {
                        // Any failure rolls back the open transaction and is rethrown wrapped,
                        // with the original kept as the inner exception.
                        if (tx != null) { tx.Rollback(); }
                        throw new HeurekaDBErrorException(Properties.Resources.ForestDeleter_msg_DeleteSelectedAreasFailed, e);
                    } finally {
                        // An early return after a cancel leaves tx open, so this rolls it back and
                        // closes the connection. A cancel before the transaction started leaves tx
                        // null, and there is nothing to roll back.
                        if (tx != null && _cancelled) {
                            tx.Rollback();
                            tx = null;
                            db.Close();
                        }
                    }
                }
                // Reached only after a commit; the early returns on cancel leave the method from
                // inside the using block, and a failure rethrows, so both skip this call.
                _forestManager.RemoveLoadedAreas();
            } catch (DbException e) {
                // Catches a DbException raised in this outer block and rethrows it wrapped, with a
                // help link key set.
                throw new HeurekaDBErrorException(Properties.Resources.ForestDeleter_msg_DeleteSelectedAreasFailed, e) { HelpLink = "Delete_Areas_Failed" };
            }
        }
    }
}
