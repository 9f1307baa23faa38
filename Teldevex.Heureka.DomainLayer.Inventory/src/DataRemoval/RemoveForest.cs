/*
 * Deletes a set of areas, every area below them in the area tree, and the forest data tied to
 * their cells, reference units and treatment units, reporting each step on a progress form and in
 * the General output pane. Remove first collects the area GUIDs through getAreaGuid into a shared
 * field and turns them into a quoted list that is pasted into the SQL text. It then builds four
 * work tables outside any transaction: tmpReferenceUnit, tmpTreatmentUnit,
 * tmpReferenceUnitToDelete and tmpCellToDelete. Next it opens a ReadCommitted transaction, deletes
 * rows keyed by reference unit, cell and treatment unit before the ReferenceUnit, TreatmentUnit
 * and Area rows, drops the work tables and commits. An exception rolls back whatever ran inside
 * the transaction and is shown in an error dialog rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using System.Data;

namespace Teldevex.Heureka.DomainLayer.Inventory.DataRemoval
{
	/// <summary>
	/// Holds the connection settings and the area GUIDs gathered for a removal. Besides the
	/// constructor, Remove is the only public member, and it drives the whole sequence.
	/// </summary>
	public class RemoveForest
    {
        /// <summary>
        /// Assigned at the start of each Remove call. increaseProgress writes to it, so
        /// increaseProgress needs Remove to have set it first.
        /// </summary>
        OutputWindowPane _verbosePane;
        /// <summary>
        /// Connection settings handed to DBFactory.GetDB. Each Remove call creates its own DBBase
        /// from them and disposes it at the end.
        /// </summary>
        DBInfo _dbInfo;
        /// <summary>
        /// Area GUIDs to delete, in the order getAreaGuid found them, with each parent placed
        /// before the children reached through it. The list is never cleared, so a second Remove on
        /// the same instance also includes the GUIDs gathered by the first call.
        /// </summary>
        List<Guid> _listOfAreaToDeleteGuids=new List<Guid>();
        
        /// <summary>
        /// Only stores the settings. No connection is made until Remove runs.
        /// </summary>
        public RemoveForest(DBInfo dbInfo)
		{
            _dbInfo = dbInfo;
        }

        /// <summary>
        /// Runs the whole removal on the calling thread and updates the progress form between SQL
        /// statements. It returns nothing and does not rethrow. Success ends with a Completed! line
        /// in the pane, and failure ends with an ErrorDialog.
        /// </summary>
        public void Remove(Forest.AreaCollection areas)
        {
            // Clears the General pane and brings it forward, so the log shows only this run's
            // timestamped steps.
            _verbosePane = OutputWindow.Instance.GetPane("General");
            _verbosePane.Clear();
            _verbosePane.Activate();

            // Used as CommandTimeout for every statement below. IDbCommand counts this in seconds,
            // so each single statement may run for up to one hour.
            int timeOutTime = 3600;
            // Fills _listOfAreaToDeleteGuids with the chosen areas and all areas beneath them
            // before any SQL text is built from it.
            this.getAreaGuid(areas);

            // Builds the comma-separated list of single-quoted GUIDs that goes inside each IN
            // (...) clause below; for GUIDs g1 and g2 the loop yields 'g1','g2'. The SQL needs at
            // least one GUID here, because an IN list with nothing between its parentheses is not
            // valid SQL.
            StringBuilder _list=new StringBuilder();
            for (int i = 0; i < _listOfAreaToDeleteGuids.Count; i++)
            {
                // Only the first item is written without a leading comma, so the list never starts
                // or ends with a separator.
                if (i == 0)
                    _list.Append("'" + _listOfAreaToDeleteGuids[i].ToString() + "'");
                else
                    _list.Append(",'" + _listOfAreaToDeleteGuids[i].ToString() + "'");
            }
            
            // The using blocks dispose the form and the database object even when the catch block
            // handles an error, so the form also goes away on paths that never reach Hide.
            using (ProgressForm progForm = new ProgressForm())
            { 
                progForm.Show();
                // 34 matches the ticks that follow: 33 increaseProgress calls (three work-table
                // steps, 26 delete steps and four drops) plus the final IncreaseProgress before
                // Hide.
                progForm.InitProgress(34);
                // DBFactory chooses the database implementation from _dbInfo. Every statement in
                // this method, inside or outside the transaction, goes through this one dbBase.
                using (DBBase dbBase = DBFactory.GetDB(_dbInfo))
                {
                    // Stays null while the work tables are built, so a failure in that phase skips
                    // Rollback in the catch block. It gets a value only when the delete phase
                    // begins.
                    IDbTransaction transaction = null;
                    try
                    {
                        // The connection opens once and is reused for all statements. Close is
                        // called explicitly only on the success path.
                        dbBase.Open();

                        // This first step changes only the status text and does not advance the
                        // bar, which is why it is left out of the 34 ticks.
                        progForm.changeStatus("Inserting data into tmpReferenceUnit...");
                        _verbosePane.OutputString(DateTime.Now.ToString() + ": Inserting data into tmpReferenceUnit...");
                        StringBuilder str1 = new StringBuilder();
                        // Each work table is dropped if it is left over from an earlier run, then
                        // recreated, indexed and filled. These statements run through
                        // BuildCommandTextNoParameter before the transaction exists, so a later
                        // Rollback does not undo them.
                        str1.AppendLine(" IF EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLES ");
                        str1.AppendLine("       WHERE TABLE_TYPE='BASE TABLE' AND TABLE_NAME='tmpReferenceUnit') ");
                        str1.AppendLine("           DROP TABLE tmpReferenceUnit ");
                        IDbCommand dbCmd1 = dbBase.BuildCommandTextNoParameter(str1.ToString());
                        dbCmd1.CommandTimeout = timeOutTime;
                        dbCmd1.ExecuteNonQuery();


                        // A single NOT NULL column that holds the reference unit GUIDs found for
                        // the chosen areas.
                        StringBuilder str2 = new StringBuilder();
                        str2.AppendLine(" CREATE TABLE tmpReferenceUnit ");
                        str2.AppendLine("     (ReferenceUnitGUID [uniqueidentifier] NOT NULL) ");
                        IDbCommand dbCmd2 = dbBase.BuildCommandTextNoParameter(str2.ToString());
                        dbCmd2.CommandTimeout = timeOutTime;
                        dbCmd2.ExecuteNonQuery();


                        // A clustered index on the only column serves the IN lookups that later
                        // statements make against this table. The index has the same name as the
                        // table.
                        StringBuilder str6 = new StringBuilder();
                        str6.AppendLine(" CREATE CLUSTERED INDEX tmpReferenceUnit ON tmpReferenceUnit(ReferenceUnitGUID)");
                        IDbCommand dbCmd6 = dbBase.BuildCommandTextNoParameter(str6.ToString());
                        dbCmd6.CommandTimeout = timeOutTime;
                        dbCmd6.ExecuteNonQuery();


                        // Collects each reference unit that has at least one cell in a treatment
                        // unit of the chosen areas. The inner SELECT on Area keeps only those
                        // GUIDs from the list that exist as Area rows.
                        StringBuilder str3 = new StringBuilder();
                        str3.AppendLine(" INSERT INTO tmpReferenceUnit(ReferenceUnitGUID) ");
                        // DISTINCT applies to the selected column whether or not it is in
                        // parentheses, so each reference unit is inserted only once.
                        str3.AppendLine("		SELECT Distinct(Cell.ReferenceUnitGUID) as ReferenceUnitGUID ");
                        str3.AppendLine("      FROM Cell ");
                        str3.AppendLine("		WHERE TreatmentUnitGUID IN ");
                        str3.AppendLine("      ( ");
                        str3.AppendLine("          SELECT TreatmentUnitGUID ");
                        str3.AppendLine("          FROM TreatmentUnit ");
                        str3.AppendLine("          WHERE AreaGuid IN ");
                        str3.AppendLine("          ( ");
                        str3.AppendLine("              SELECT AreaGUID FROM Area WHERE AreaGUID IN ");
                        str3.AppendLine("              ( ");
                        str3.AppendLine(_list.ToString());
                        str3.AppendLine("              ) ");
                        str3.AppendLine("          ) ");
                        str3.AppendLine("      ) ");
                        IDbCommand dbCmd3 = dbBase.BuildCommandTextNoParameter(str3.ToString());
                        dbCmd3.CommandTimeout = timeOutTime;
                        dbCmd3.ExecuteNonQuery();


                        // tmpTreatmentUnit
                        this.increaseProgress("Inserting data into tmpTreatmentUnit...", progForm);
                        // tmpTreatmentUnit goes through the same four steps as tmpReferenceUnit:
                        // drop if present, create, index and fill.
                        StringBuilder str10 = new StringBuilder();
                        str10.AppendLine(" IF EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLES ");
                        str10.AppendLine("       WHERE TABLE_TYPE='BASE TABLE' AND TABLE_NAME='tmpTreatmentUnit') ");
                        str10.AppendLine("           DROP TABLE tmpTreatmentUnit ");
                        IDbCommand dbCmd10 = dbBase.BuildCommandTextNoParameter(str10.ToString());
                        dbCmd10.CommandTimeout = timeOutTime;
                        dbCmd10.ExecuteNonQuery();

                        StringBuilder str11 = new StringBuilder();
                        str11.AppendLine(" CREATE TABLE tmpTreatmentUnit ");
                        str11.AppendLine("    (TreatmentUnitGUID [uniqueidentifier] NOT NULL) ");
                        IDbCommand dbCmd11 = dbBase.BuildCommandTextNoParameter(str11.ToString());
                        dbCmd11.CommandTimeout = timeOutTime;
                        dbCmd11.ExecuteNonQuery();


                        // The index shares the table's name, as with tmpReferenceUnit. It supports
                        // the NOT IN lookups made by the two statements that fill the ToDelete
                        // tables.
                        StringBuilder str12 = new StringBuilder();
                        str12.AppendLine(" CREATE CLUSTERED INDEX tmpTreatmentUnit ON tmpTreatmentUnit(TreatmentUnitGUID) ");
                        IDbCommand dbCmd12 = dbBase.BuildCommandTextNoParameter(str12.ToString());
                        dbCmd12.CommandTimeout = timeOutTime;
                        dbCmd12.ExecuteNonQuery();


                        // Holds treatment units of the chosen areas that have at least one cell. A
                        // treatment unit with no cells never appears here, because the rows come
                        // from Cell.
                        StringBuilder str13 = new StringBuilder();
                        str13.AppendLine(" INSERT INTO tmpTreatmentUnit(TreatmentUnitGUID) ");
                        str13.AppendLine("      SELECT Distinct(Cell.TreatmentUnitGUID) as TreatmentUnitGUID ");
                        str13.AppendLine("      FROM Cell ");
                        str13.AppendLine("      WHERE TreatmentUnitGUID IN ");
                        str13.AppendLine("      ( ");
                        str13.AppendLine("          SELECT TreatmentUnitGUID ");
                        str13.AppendLine("          FROM TreatmentUnit ");
                        str13.AppendLine("          WHERE AreaGuid IN ");
                        str13.AppendLine("          ( ");
                        str13.AppendLine("              SELECT AreaGUID FROM Area WHERE AreaGUID IN ");
                        str13.AppendLine("              ( ");
                        str13.AppendLine(_list.ToString());
                        str13.AppendLine("              ) ");
                        str13.AppendLine("          ) ");
                        str13.AppendLine("      ) ");
                        IDbCommand dbCmd13 = dbBase.BuildCommandTextNoParameter(str13.ToString());
                        dbCmd13.CommandTimeout = timeOutTime;
                        dbCmd13.ExecuteNonQuery();




                        // tmpReferenceUnitToDelete narrows tmpReferenceUnit down to the reference
                        // units that only the chosen areas use.
                        this.increaseProgress("Inserting data into tmpReferenceUnitToDelete...", progForm);
                        StringBuilder str15 = new StringBuilder();
                        str15.AppendLine(" IF EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLES ");
                        str15.AppendLine("       WHERE TABLE_TYPE='BASE TABLE' AND TABLE_NAME='tmpReferenceUnitToDelete') ");
                        str15.AppendLine("           DROP TABLE tmpReferenceUnitToDelete ");
                        IDbCommand dbCmd15 = dbBase.BuildCommandTextNoParameter(str15.ToString());
                        dbCmd15.CommandTimeout = timeOutTime;
                        dbCmd15.ExecuteNonQuery();

                        StringBuilder str2_1 = new StringBuilder();
                        str2_1.AppendLine(" CREATE TABLE tmpReferenceUnitToDelete ");
                        str2_1.AppendLine("     (ReferenceUnitGUID [uniqueidentifier] NOT NULL) ");
                        IDbCommand dbCmd2_1 = dbBase.BuildCommandTextNoParameter(str2_1.ToString());
                        dbCmd2_1.CommandTimeout = timeOutTime;
                        dbCmd2_1.ExecuteNonQuery();


                        StringBuilder str6_1 = new StringBuilder();
                        str6_1.AppendLine(" CREATE CLUSTERED INDEX tmpReferenceUnitToDelete ON tmpReferenceUnitToDelete(ReferenceUnitGUID) ");
                        IDbCommand dbCmd6_1 = dbBase.BuildCommandTextNoParameter(str6_1.ToString());
                        dbCmd6_1.CommandTimeout = timeOutTime;
                        dbCmd6_1.ExecuteNonQuery();


                        // A reference unit qualifies if it is in tmpReferenceUnit and no cell
                        // outside tmpTreatmentUnit uses it. For example, R1 has cells in chosen T1
                        // and unchosen T2, so the NOT IN subquery returns R1 and R1 is kept. R2
                        // has cells only in T1, so it qualifies and its dependent rows are deleted
                        // later.
                        StringBuilder str3_1 = new StringBuilder();
                        str3_1.AppendLine(" INSERT INTO tmpReferenceUnitToDelete(ReferenceUnitGUID) ");
                        str3_1.AppendLine("      SELECT Distinct(ReferenceUnitGUID) ");
                        str3_1.AppendLine("      FROM CELL ");
                        str3_1.AppendLine("      WHERE ");
                        str3_1.AppendLine("      CELL.ReferenceUnitGUID IN ( ");
                        str3_1.AppendLine("          SELECT ReferenceUnitGUID FROM tmpReferenceUnit ");
                        str3_1.AppendLine("      ) ");
                        // The subquery lists the reference units of every cell whose treatment
                        // unit is not among the chosen ones. tmpTreatmentUnit must already be
                        // filled; if it were empty, every cell would match and every reference
                        // unit would be excluded.
                        str3_1.AppendLine("      AND CELL.ReferenceUnitGUID NOT IN ( ");
                        str3_1.AppendLine("          SELECT ReferenceUnitGUID FROM CELL where TreatmentUnitGUID not in (select TreatmentUnitGUID from  tmpTreatmentUnit) ");
                        str3_1.AppendLine("      ) ");
                        IDbCommand dbCmd3_1 = dbBase.BuildCommandTextNoParameter(str3_1.ToString());
                        dbCmd3_1.CommandTimeout = timeOutTime;
                        dbCmd3_1.ExecuteNonQuery();



                        // tmpCellToDelete uses the same filter as tmpReferenceUnitToDelete but
                        // stores cell GUIDs, for the table that is keyed by cell rather than by
                        // reference unit.
                        this.increaseProgress("Inserting data into tmpCellToDelete...", progForm);
                        StringBuilder str21 = new StringBuilder();
                        str21.AppendLine(" IF EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLES ");
                        str21.AppendLine("       WHERE TABLE_TYPE='BASE TABLE' AND TABLE_NAME='tmpCellToDelete') ");
                        str21.AppendLine("           DROP TABLE tmpCellToDelete ");
                        IDbCommand dbCmd21 = dbBase.BuildCommandTextNoParameter(str21.ToString());
                        dbCmd21.CommandTimeout = timeOutTime;
                        dbCmd21.ExecuteNonQuery();

                        StringBuilder str22 = new StringBuilder();
                        str22.AppendLine(" CREATE TABLE tmpCellToDelete ");
                        str22.AppendLine("    (CellGUID [uniqueidentifier] NOT NULL) ");
                        IDbCommand dbCmd22 = dbBase.BuildCommandTextNoParameter(str22.ToString());
                        dbCmd22.CommandTimeout = timeOutTime;
                        dbCmd22.ExecuteNonQuery();


                        StringBuilder str23 = new StringBuilder();
                        str23.AppendLine(" CREATE CLUSTERED INDEX tmpCellToDelete ON tmpCellToDelete(CellGUID) ");
                        IDbCommand dbCmd23 = dbBase.BuildCommandTextNoParameter(str23.ToString());
                        dbCmd23.CommandTimeout = timeOutTime;
                        dbCmd23.ExecuteNonQuery();


                        // Selects every cell of each reference unit that only the chosen areas
                        // use. Cells of a shared reference unit are left out, even when they sit
                        // in a chosen treatment unit.
                        StringBuilder str24 = new StringBuilder();
                        str24.AppendLine(" INSERT INTO tmpCellToDelete(CellGUID) ");
                        str24.AppendLine("      SELECT Distinct(CellGUID) ");
                        str24.AppendLine("      FROM CELL ");
                        str24.AppendLine("      WHERE ");
                        str24.AppendLine("      CELL.ReferenceUnitGUID IN ( ");
                        str24.AppendLine("          SELECT ReferenceUnitGUID FROM tmpReferenceUnit ");
                        str24.AppendLine("      ) ");
                        str24.AppendLine("      AND CELL.ReferenceUnitGUID NOT IN ( ");
                        str24.AppendLine("          SELECT ReferenceUnitGUID FROM CELL where TreatmentUnitGUID not in (select TreatmentUnitGUID from  tmpTreatmentUnit) ");
                        str24.AppendLine("      ) ");
                        IDbCommand dbCmd24 = dbBase.BuildCommandTextNoParameter(str24.ToString());
                        dbCmd24.CommandTimeout = timeOutTime;
                        dbCmd24.ExecuteNonQuery();







                        // From here on every command is built with BuildCommand(transaction, ...),
                        // so the deletes and the final drops are committed or rolled back
                        // together. ReadCommitted means each statement reads only data that other
                        // sessions have committed.
                        transaction = dbBase.BeginTransaction(IsolationLevel.ReadCommitted);



                        // Tree
                        this.increaseProgress("Removing data from Tree...", progForm);
                        // The rows keyed by reference unit go first, from Tree through Species,
                        // and the ReferenceUnit rows themselves go only after SitePosition and
                        // Cell. Each delete reads tmpReferenceUnitToDelete, so reference units
                        // that other areas also use keep all their rows.
                        StringBuilder str4 = new StringBuilder();
                        str4.AppendLine(" DELETE FROM Tree ");
                        str4.AppendLine(" WHERE ReferenceUnitGUID IN ( ");
                        str4.AppendLine("      SELECT ReferenceUnitGUID ");
                        str4.AppendLine("      FROM tmpReferenceUnitToDelete ");
                        str4.AppendLine(" ) ");



                        IDbCommand dbCmd4 = dbBase.BuildCommand(transaction, str4.ToString());
                        dbCmd4.CommandTimeout = timeOutTime;
                        dbCmd4.ExecuteNonQuery();

                        // DeadTree
                        this.increaseProgress("Removing data from DeadTree...", progForm);
                        // Same reference-unit filter as Tree, applied to DeadTree.
                        StringBuilder str5 = new StringBuilder();
                        str5.AppendLine(" DELETE FROM DeadTree ");
                        str5.AppendLine(" WHERE ReferenceUnitGUID IN ( ");
                        str5.AppendLine("      SELECT ReferenceUnitGUID ");
                        str5.AppendLine("      FROM tmpReferenceUnitToDelete ");
                        str5.AppendLine(" ) ");

                        IDbCommand dbCmd5 = dbBase.BuildCommand(transaction, str5.ToString());
                        dbCmd5.CommandTimeout = timeOutTime;
                        dbCmd5.ExecuteNonQuery();

                        // TreatmentHistory
                        this.increaseProgress("Removing data from TreatmentHistory...", progForm);
                        // TreatmentHistory is matched by reference unit here, not by treatment
                        // unit, through the same work table.
                        StringBuilder strTTT = new StringBuilder();
                        strTTT.AppendLine(" DELETE FROM TreatmentHistory ");
                        strTTT.AppendLine(" WHERE ReferenceUnitGUID IN ( ");
                        strTTT.AppendLine("      SELECT ReferenceUnitGUID ");
                        strTTT.AppendLine("      FROM tmpReferenceUnitToDelete ");
                        strTTT.AppendLine(" ) ");

                        IDbCommand dbTTT = dbBase.BuildCommand(transaction, strTTT.ToString());
                        dbTTT.CommandTimeout = timeOutTime;
                        dbTTT.ExecuteNonQuery();

                        // TaxReferenceUnitConverter
                        this.increaseProgress("Removing data from TaxReferenceUnitConverter...", progForm);
                        // TaxReferenceUnitConverter rows go before the ReferenceUnit rows, which
                        // are deleted later in this group.
                        StringBuilder str6_2 = new StringBuilder();
                        str6_2.AppendLine(" DELETE FROM TaxReferenceUnitConverter ");
                        str6_2.AppendLine(" WHERE ReferenceUnitGUID IN ( ");
                        str6_2.AppendLine("      SELECT ReferenceUnitGUID ");
                        str6_2.AppendLine("      FROM tmpReferenceUnitToDelete ");
                        str6_2.AppendLine(" ) ");

                        IDbCommand dbCmd6_2 = dbBase.BuildCommand(transaction, str6_2.ToString());
                        dbCmd6_2.CommandTimeout = timeOutTime;
                        dbCmd6_2.ExecuteNonQuery();

                        // Species
                        this.increaseProgress("Removing data from Species...", progForm);
                        // Species rows are matched by reference unit as well, so species data of a
                        // shared reference unit stays.
                        StringBuilder str7 = new StringBuilder();
                        str7.AppendLine(" DELETE FROM Species ");
                        str7.AppendLine(" WHERE ReferenceUnitGUID IN ( ");
                        str7.AppendLine("      SELECT ReferenceUnitGUID ");
                        str7.AppendLine("      FROM tmpReferenceUnitToDelete ");
                        str7.AppendLine(" ) ");

                        IDbCommand dbCmd7 = dbBase.BuildCommand(transaction, str7.ToString());
                        dbCmd7.CommandTimeout = timeOutTime;
                        dbCmd7.ExecuteNonQuery();


                        // SitePosition
                        this.increaseProgress("Removing data from SitePosition...", progForm);
                        // SitePosition is the only table filtered by cell. tmpCellToDelete was
                        // filled before any delete ran, so the set of matching cells stays fixed
                        // however the other tables change in the meantime.
                        StringBuilder str9 = new StringBuilder();
                        str9.AppendLine(" DELETE FROM SitePosition ");
                        str9.AppendLine(" WHERE CELLGUID IN ( ");
                        str9.AppendLine("      SELECT CELLGUID ");
                        str9.AppendLine("      FROM tmpCellToDelete ");
                        str9.AppendLine(" ) ");

                        IDbCommand dbCmd9 = dbBase.BuildCommand(transaction, str9.ToString());
                        dbCmd9.CommandTimeout = timeOutTime;
                        dbCmd9.ExecuteNonQuery();


                        // Cell
                        this.increaseProgress("Removing data from Cell...", progForm);
                        // Removes cells by reference unit rather than by treatment unit. This
                        // matches exactly the cells listed in tmpCellToDelete, so cells of shared
                        // reference units remain.
                        StringBuilder str8_1 = new StringBuilder();
                        str8_1.AppendLine(" DELETE FROM Cell ");
                        str8_1.AppendLine(" WHERE ReferenceUnitGUID IN ( ");
                        str8_1.AppendLine("      SELECT ReferenceUnitGUID ");
                        str8_1.AppendLine("      FROM tmpReferenceUnitToDelete ");
                        str8_1.AppendLine(" ) ");


                        IDbCommand dbCmd8_1 = dbBase.BuildCommand(transaction, str8_1.ToString());
                        dbCmd8_1.CommandTimeout = timeOutTime;
                        dbCmd8_1.ExecuteNonQuery();

                        // ReferenceUnit
                        this.increaseProgress("Removing data from ReferenceUnit...", progForm);
                        // The ReferenceUnit rows go last in this group, after every table above
                        // that is keyed by reference unit or by cell.
                        StringBuilder str8 = new StringBuilder();
                        str8.AppendLine(" DELETE FROM ReferenceUnit ");
                        str8.AppendLine(" WHERE ReferenceUnitGUID IN ( ");
                        str8.AppendLine("      SELECT ReferenceUnitGUID ");
                        str8.AppendLine("      FROM tmpReferenceUnitToDelete ");
                        str8.AppendLine(" ) ");

                        IDbCommand dbCmd8 = dbBase.BuildCommand(transaction, str8.ToString());
                        dbCmd8.CommandTimeout = timeOutTime;
                        dbCmd8.ExecuteNonQuery();




                        // IpakTreatmentUnit
                        this.increaseProgress("Removing data from IpakTreatmentUnit...", progForm);
                        // From here on the tables are keyed by treatment unit, and the filter
                        // reads TreatmentUnit and Area directly rather than a work table. These
                        // deletes must run while those rows still exist, or the subquery would
                        // match nothing and the rows would stay. The filter covers every treatment
                        // unit of the chosen areas, including ones without cells that
                        // tmpTreatmentUnit leaves out.
                        StringBuilder strBB = new StringBuilder();
                        strBB.AppendLine(" DELETE FROM IpakTreatmentUnit ");
                        strBB.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
                        strBB.AppendLine("      SELECT TreatmentUnitGUID ");
                        strBB.AppendLine("      FROM TreatmentUnit ");
                        strBB.AppendLine("      WHERE AreaGuid IN ");
                        strBB.AppendLine("      ( ");
                        strBB.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
                        strBB.AppendLine(_list.ToString());
                        strBB.AppendLine("          ) ");
                        strBB.AppendLine("      ) ");
                        strBB.AppendLine(" ) ");

                        IDbCommand dbCmdBB = dbBase.BuildCommand(transaction, strBB.ToString());
                        dbCmdBB.CommandTimeout = timeOutTime;
                        dbCmdBB.ExecuteNonQuery();




                        // CorrectionFactor
                        this.increaseProgress("Removing data from CorrectionFactor...", progForm);
                        // Same direct treatment-unit filter as IpakTreatmentUnit, applied to
                        // CorrectionFactor.
                        StringBuilder str10_1 = new StringBuilder();
                        str10_1.AppendLine(" DELETE FROM CorrectionFactor ");
                        str10_1.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
                        str10_1.AppendLine("      SELECT TreatmentUnitGUID ");
                        str10_1.AppendLine("      FROM TreatmentUnit ");
                        str10_1.AppendLine("      WHERE AreaGuid IN ");
                        str10_1.AppendLine("      ( ");
                        str10_1.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
                        str10_1.AppendLine(_list.ToString());
                        str10_1.AppendLine("          ) ");
                        str10_1.AppendLine("      ) ");
                        str10_1.AppendLine(" ) ");

                        IDbCommand dbCmd10_1 = dbBase.BuildCommand(transaction, str10_1.ToString());
                        dbCmd10_1.CommandTimeout = timeOutTime;
                        dbCmd10_1.ExecuteNonQuery();


                        // TreatmentUnitExternalInfo
                        this.increaseProgress("Removing data from TreatmentUnitExternalInfo...", progForm);
                        // TreatmentUnitExternalInfo uses the same nested filter. It has to run
                        // before the TreatmentUnit delete for the reason given at
                        // IpakTreatmentUnit.
                        StringBuilder str11_1 = new StringBuilder();
                        str11_1.AppendLine(" DELETE FROM TreatmentUnitExternalInfo ");
                        str11_1.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
                        str11_1.AppendLine("      SELECT TreatmentUnitGUID ");
                        str11_1.AppendLine("      FROM TreatmentUnit ");
                        str11_1.AppendLine("      WHERE AreaGuid IN ");
                        str11_1.AppendLine("      ( ");
                        str11_1.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
                        str11_1.AppendLine(_list.ToString());
                        str11_1.AppendLine("          ) ");
                        str11_1.AppendLine("      ) ");
                        str11_1.AppendLine(" ) ");

                        IDbCommand dbCmd11_1 = dbBase.BuildCommand(transaction, str11_1.ToString());
                        dbCmd11_1.CommandTimeout = timeOutTime;
                        dbCmd11_1.ExecuteNonQuery();




                        // Gis_Polygon
                        this.increaseProgress("Removing data from GIS_Polygon...", progForm);
                        // The two GIS tables are also matched by treatment unit, so the polygons
                        // of every treatment unit in the chosen areas are removed.
                        StringBuilder str12_1 = new StringBuilder();
                        str12_1.AppendLine(" DELETE FROM GIS_Polygon ");
                        str12_1.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
                        str12_1.AppendLine("      SELECT TreatmentUnitGUID ");
                        str12_1.AppendLine("      FROM TreatmentUnit ");
                        str12_1.AppendLine("      WHERE AreaGuid IN ");
                        str12_1.AppendLine("      ( ");
                        str12_1.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
                        str12_1.AppendLine(_list.ToString());
                        str12_1.AppendLine("          ) ");
                        str12_1.AppendLine("      ) ");
                        str12_1.AppendLine(" ) ");

                        IDbCommand dbCmd12_1 = dbBase.BuildCommand(transaction, str12_1.ToString());
                        dbCmd12_1.CommandTimeout = timeOutTime;
                        dbCmd12_1.ExecuteNonQuery();


                        // GIS_StandPolygons
                        this.increaseProgress("Removing data from GIS_StandPolygons...", progForm);
                        // Same filter as GIS_Polygon, applied to GIS_StandPolygons.
                        StringBuilder str13_1 = new StringBuilder();
                        str13_1.AppendLine(" DELETE FROM GIS_StandPolygons ");
                        str13_1.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
                        str13_1.AppendLine("      SELECT TreatmentUnitGUID ");
                        str13_1.AppendLine("      FROM TreatmentUnit ");
                        str13_1.AppendLine("      WHERE AreaGuid IN ");
                        str13_1.AppendLine("      ( ");
                        str13_1.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
                        str13_1.AppendLine(_list.ToString());
                        str13_1.AppendLine("          ) ");
                        str13_1.AppendLine("      ) ");
                        str13_1.AppendLine(" ) ");

                        IDbCommand dbCmd13_1 = dbBase.BuildCommand(transaction, str13_1.ToString());
                        dbCmd13_1.CommandTimeout = timeOutTime;
                        dbCmd13_1.ExecuteNonQuery();


                        // InitialState_BiomassData
                        this.increaseProgress("Removing data from InitialState_BiomassData...", progForm);
                        // The ten InitialState_ tables from here through
                        // InitialState_CarbonAndNitrogenData all use the same nested filter. A new
                        // table keyed by treatment unit belongs in this group, before the
                        // TreatmentUnit delete.
                        StringBuilder str14_1 = new StringBuilder();
                        str14_1.AppendLine(" DELETE FROM InitialState_BiomassData ");
                        str14_1.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
                        str14_1.AppendLine("      SELECT TreatmentUnitGUID ");
                        str14_1.AppendLine("      FROM TreatmentUnit ");
                        str14_1.AppendLine("      WHERE AreaGuid IN ");
                        str14_1.AppendLine("      ( ");
                        str14_1.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
                        str14_1.AppendLine(_list.ToString());
                        str14_1.AppendLine("          ) ");
                        str14_1.AppendLine("      ) ");
                        str14_1.AppendLine(" ) ");

                        IDbCommand dbCmd14_1 = dbBase.BuildCommand(transaction, str14_1.ToString());
                        dbCmd14_1.CommandTimeout = timeOutTime;
                        dbCmd14_1.ExecuteNonQuery();


                        // InitialState_PredictionUnit
                        this.increaseProgress("Removing data from InitialState_PredictionUnit...", progForm);
                        // Same filter, applied to InitialState_PredictionUnit.
                        StringBuilder str15_1 = new StringBuilder();
                        str15_1.AppendLine(" DELETE FROM InitialState_PredictionUnit ");
                        str15_1.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
                        str15_1.AppendLine("      SELECT TreatmentUnitGUID ");
                        str15_1.AppendLine("      FROM TreatmentUnit ");
                        str15_1.AppendLine("      WHERE AreaGuid IN ");
                        str15_1.AppendLine("      ( ");
                        str15_1.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
                        str15_1.AppendLine(_list.ToString());
                        str15_1.AppendLine("          ) ");
                        str15_1.AppendLine("      ) ");
                        str15_1.AppendLine(" ) ");

                        IDbCommand dbCmd15_1 = dbBase.BuildCommand(transaction, str15_1.ToString());
                        dbCmd15_1.CommandTimeout = timeOutTime;
                        dbCmd15_1.ExecuteNonQuery();



                        // InitialState_TreatmentUnit
                        this.increaseProgress("Removing data from InitialState_TreatmentUnit...", progForm);
                        // InitialState_TreatmentUnit is matched on TreatmentUnitGuid like the
                        // other InitialState_ tables, not on the area.
                        StringBuilder str16_1 = new StringBuilder();
                        str16_1.AppendLine(" DELETE FROM InitialState_TreatmentUnit ");
                        str16_1.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
                        str16_1.AppendLine("      SELECT TreatmentUnitGUID ");
                        str16_1.AppendLine("      FROM TreatmentUnit ");
                        str16_1.AppendLine("      WHERE AreaGuid IN ");
                        str16_1.AppendLine("      ( ");
                        str16_1.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
                        str16_1.AppendLine(_list.ToString());
                        str16_1.AppendLine("          ) ");
                        str16_1.AppendLine("      ) ");
                        str16_1.AppendLine(" ) ");

                        IDbCommand dbCmd16_1 = dbBase.BuildCommand(transaction, str16_1.ToString());
                        dbCmd16_1.CommandTimeout = timeOutTime;
                        dbCmd16_1.ExecuteNonQuery();

                        // InitialState_SpeciesData
                        this.increaseProgress("Removing data from InitialState_SpeciesData...", progForm);
                        // Same filter, applied to InitialState_SpeciesData.
                        StringBuilder str17_1 = new StringBuilder();
                        str17_1.AppendLine(" DELETE FROM InitialState_SpeciesData ");
                        str17_1.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
                        str17_1.AppendLine("      SELECT TreatmentUnitGUID ");
                        str17_1.AppendLine("      FROM TreatmentUnit ");
                        str17_1.AppendLine("      WHERE AreaGuid IN ");
                        str17_1.AppendLine("      ( ");
                        str17_1.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
                        str17_1.AppendLine(_list.ToString());
                        str17_1.AppendLine("          ) ");
                        str17_1.AppendLine("      ) ");
                        str17_1.AppendLine(" ) ");

                        IDbCommand dbCmd17_1 = dbBase.BuildCommand(transaction, str17_1.ToString());
                        dbCmd17_1.CommandTimeout = timeOutTime;
                        dbCmd17_1.ExecuteNonQuery();

                        // InitialState_ForestData
                        this.increaseProgress("Removing data from InitialState_ForestData...", progForm);
                        // Same filter, applied to InitialState_ForestData.
                        StringBuilder str18_1 = new StringBuilder();
                        str18_1.AppendLine(" DELETE FROM InitialState_ForestData ");
                        str18_1.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
                        str18_1.AppendLine("      SELECT TreatmentUnitGUID ");
                        str18_1.AppendLine("      FROM TreatmentUnit ");
                        str18_1.AppendLine("      WHERE AreaGuid IN ");
                        str18_1.AppendLine("      ( ");
                        str18_1.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
                        str18_1.AppendLine(_list.ToString());
                        str18_1.AppendLine("          ) ");
                        str18_1.AppendLine("      ) ");
                        str18_1.AppendLine(" ) ");

                        IDbCommand dbCmd18_1 = dbBase.BuildCommand(transaction, str18_1.ToString());
                        dbCmd18_1.CommandTimeout = timeOutTime;
                        dbCmd18_1.ExecuteNonQuery();

                        // InitialState_SiteData
                        this.increaseProgress("Removing data from InitialState_SiteData...", progForm);
                        // Same filter, applied to InitialState_SiteData.
                        StringBuilder str19_1 = new StringBuilder();
                        str19_1.AppendLine(" DELETE FROM InitialState_SiteData ");
                        str19_1.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
                        str19_1.AppendLine("      SELECT TreatmentUnitGUID ");
                        str19_1.AppendLine("      FROM TreatmentUnit ");
                        str19_1.AppendLine("      WHERE AreaGuid IN ");
                        str19_1.AppendLine("      ( ");
                        str19_1.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
                        str19_1.AppendLine(_list.ToString());
                        str19_1.AppendLine("          ) ");
                        str19_1.AppendLine("      ) ");
                        str19_1.AppendLine(" ) ");

                        IDbCommand dbCmd19_1 = dbBase.BuildCommand(transaction, str19_1.ToString());
                        dbCmd19_1.CommandTimeout = timeOutTime;
                        dbCmd19_1.ExecuteNonQuery();


                        // InitialState_EvenagedData
                        this.increaseProgress("Removing data from InitialState_EvenagedData...", progForm);
                        // Same filter, applied to InitialState_EvenagedData.
                        StringBuilder str20_1 = new StringBuilder();
                        str20_1.AppendLine(" DELETE FROM InitialState_EvenagedData ");
                        str20_1.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
                        str20_1.AppendLine("      SELECT TreatmentUnitGUID ");
                        str20_1.AppendLine("      FROM TreatmentUnit ");
                        str20_1.AppendLine("      WHERE AreaGuid IN ");
                        str20_1.AppendLine("      ( ");
                        str20_1.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
                        str20_1.AppendLine(_list.ToString());
                        str20_1.AppendLine("          ) ");
                        str20_1.AppendLine("      ) ");
                        str20_1.AppendLine(" ) ");

                        IDbCommand dbCmd20_1 = dbBase.BuildCommand(transaction, str20_1.ToString());
                        dbCmd20_1.CommandTimeout = timeOutTime;
                        dbCmd20_1.ExecuteNonQuery();



                        // InitialState_StatisticsData
                        this.increaseProgress("Removing data from InitialState_StatisticsData...", progForm);
                        // Same filter, applied to InitialState_StatisticsData.
                        StringBuilder str21_1 = new StringBuilder();
                        str21_1.AppendLine(" DELETE FROM InitialState_StatisticsData ");
                        str21_1.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
                        str21_1.AppendLine("      SELECT TreatmentUnitGUID ");
                        str21_1.AppendLine("      FROM TreatmentUnit ");
                        str21_1.AppendLine("      WHERE AreaGuid IN ");
                        str21_1.AppendLine("      ( ");
                        str21_1.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
                        str21_1.AppendLine(_list.ToString());
                        str21_1.AppendLine("          ) ");
                        str21_1.AppendLine("      ) ");
                        str21_1.AppendLine(" ) ");

                        IDbCommand dbCmd21_1 = dbBase.BuildCommand(transaction, str21_1.ToString());
                        dbCmd21_1.CommandTimeout = timeOutTime;
                        dbCmd21_1.ExecuteNonQuery();

                        // InitialState_RecreationData
                        this.increaseProgress("Removing data from InitialState_RecreationData...", progForm);
                        // Same filter, applied to InitialState_RecreationData.
                        StringBuilder str22_1 = new StringBuilder();
                        str22_1.AppendLine(" DELETE FROM InitialState_RecreationData ");
                        str22_1.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
                        str22_1.AppendLine("      SELECT TreatmentUnitGUID ");
                        str22_1.AppendLine("      FROM TreatmentUnit ");
                        str22_1.AppendLine("      WHERE AreaGuid IN ");
                        str22_1.AppendLine("      ( ");
                        str22_1.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
                        str22_1.AppendLine(_list.ToString());
                        str22_1.AppendLine("          ) ");
                        str22_1.AppendLine("      ) ");
                        str22_1.AppendLine(" ) ");

                        IDbCommand dbCmd22_1 = dbBase.BuildCommand(transaction, str22_1.ToString());
                        dbCmd22_1.CommandTimeout = timeOutTime;
                        dbCmd22_1.ExecuteNonQuery();


                        // The last of the ten InitialState_ tables, with the same treatment-unit
                        // filter.
                        this.increaseProgress("Removing data from InitialState_CarbonAndNitrogenData...", progForm);
                        StringBuilder strCCC = new StringBuilder();
                        strCCC.AppendLine(" DELETE FROM InitialState_CarbonAndNitrogenData ");
                        strCCC.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
                        strCCC.AppendLine("      SELECT TreatmentUnitGUID ");
                        strCCC.AppendLine("      FROM TreatmentUnit ");
                        strCCC.AppendLine("      WHERE AreaGuid IN ");
                        strCCC.AppendLine("      ( ");
                        strCCC.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
                        strCCC.AppendLine(_list.ToString());
                        strCCC.AppendLine("          ) ");
                        strCCC.AppendLine("      ) ");
                        strCCC.AppendLine(" ) ");

                        IDbCommand dbCCC = dbBase.BuildCommand(transaction, strCCC.ToString());
                        dbCCC.CommandTimeout = timeOutTime;
                        dbCCC.ExecuteNonQuery();


                        // TaxTreatmentUnitConverter is the treatment-unit counterpart of
                        // TaxReferenceUnitConverter and is cleared just before the TreatmentUnit
                        // rows go.
                        this.increaseProgress("Removing data from TaxTreatmentUnitConverter...", progForm);
                        StringBuilder strDDD = new StringBuilder();
                        strDDD.AppendLine(" DELETE FROM TaxTreatmentUnitConverter ");
                        strDDD.AppendLine(" WHERE TreatmentUnitGuid IN ( ");
                        strDDD.AppendLine("      SELECT TreatmentUnitGUID ");
                        strDDD.AppendLine("      FROM TreatmentUnit ");
                        strDDD.AppendLine("      WHERE AreaGuid IN ");
                        strDDD.AppendLine("      ( ");
                        strDDD.AppendLine("          SELECT AreaGUID FROM Area WHERE AreaGUID IN ( ");
                        strDDD.AppendLine(_list.ToString());
                        strDDD.AppendLine("          ) ");
                        strDDD.AppendLine("      ) ");
                        strDDD.AppendLine(" ) ");

                        IDbCommand dbDDD = dbBase.BuildCommand(transaction, strDDD.ToString());
                        dbDDD.CommandTimeout = timeOutTime;
                        dbDDD.ExecuteNonQuery();


                        // TreatmentUnit
                        this.increaseProgress("Removing data from TreatmentUnit...", progForm);
                        // Deletes every treatment unit of the chosen areas. All the treatment-unit
                        // tables above must run before this step, because their filters read
                        // TreatmentUnit. This step in turn reads Area, so it must come before the
                        // Area delete.
                        StringBuilder str23_1 = new StringBuilder();
                        str23_1.AppendLine(" DELETE FROM TreatmentUnit ");
                        str23_1.AppendLine(" WHERE AreaGuid IN ( ");
                        str23_1.AppendLine("  SELECT AreaGUID FROM Area WHERE AreaGUID in ");
                        str23_1.AppendLine("  ( ");
                        str23_1.AppendLine(_list.ToString());
                        str23_1.AppendLine("  ) ");
                        str23_1.AppendLine(" ) ");

                        IDbCommand dbCmd23_1 = dbBase.BuildCommand(transaction, str23_1.ToString());
                        dbCmd23_1.CommandTimeout = timeOutTime;
                        dbCmd23_1.ExecuteNonQuery();

                        // Area
                        this.increaseProgress("Removing data from Area...", progForm);
                        // Walks the list backwards. getAreaGuid puts each parent before the
                        // children reached through it, so for P, C1, C2 the order becomes C2, C1,
                        // P and children are deleted before their parent. One DELETE is issued per
                        // GUID, each inside the transaction.
                        for (int i = _listOfAreaToDeleteGuids.Count - 1; i >= 0; i--)
                        {
                            StringBuilder str14 = new StringBuilder();
                            str14.Append(" DELETE FROM Area ");
                            str14.Append(" WHERE AreaGUID = '");
                            str14.Append(_listOfAreaToDeleteGuids[i].ToString());
                            str14.Append("'");
                            IDbCommand dbCmd14 = dbBase.BuildCommand(transaction, str14.ToString());
                            dbCmd14.CommandTimeout = timeOutTime;
                            dbCmd14.ExecuteNonQuery();
                        }




                        // The drops run inside the transaction. In SQL Server a Rollback also
                        // undoes a DROP TABLE, so after a failure the work tables remain until the
                        // IF EXISTS drop at the start of the next run.
                        this.increaseProgress("Deleting tmpReferenceUnit...", progForm);
                        IDbCommand dbCmd30 = dbBase.BuildCommand(transaction, "DROP TABLE tmpReferenceUnit");
                        dbCmd30.CommandTimeout = timeOutTime;
                        dbCmd30.ExecuteNonQuery();



                        // tmpTreatmentUnit is needed only to fill the two ToDelete tables, but
                        // like the others it is dropped only here.
                        this.increaseProgress("Deleting tmpTreatmentUnit...", progForm);
                        IDbCommand dbCmd31 = dbBase.BuildCommand(transaction, "DROP TABLE tmpTreatmentUnit");
                        dbCmd31.CommandTimeout = timeOutTime;
                        dbCmd31.ExecuteNonQuery();



                        // Dropped after the last delete that reads it, the ReferenceUnit step.
                        this.increaseProgress("Deleting tmpReferenceUnitToDelete...", progForm);
                        IDbCommand dbCmd32 = dbBase.BuildCommand(transaction, "DROP TABLE tmpReferenceUnitToDelete");
                        dbCmd32.CommandTimeout = timeOutTime;
                        dbCmd32.ExecuteNonQuery();


                        // tmpCellToDelete was last read by the SitePosition delete. Its drop is
                        // the 33rd tick.
                        this.increaseProgress("Deleting tmpCellToDelete...", progForm);
                        IDbCommand dbCmd33 = dbBase.BuildCommand(transaction, "DROP TABLE tmpCellToDelete");
                        dbCmd33.CommandTimeout = timeOutTime;
                        dbCmd33.ExecuteNonQuery();



                        // The 34th and final tick fills the bar before the form is hidden.
                        progForm.IncreaseProgress();
                        progForm.Hide();

                        // Commit runs only after every delete and drop has succeeded. An exception
                        // before this line reaches the catch block with the transaction still
                        // open.
                        transaction.Commit();
                        // Clearing the reference means an exception from Close or from the log
                        // line below does not try to roll back a transaction that is already
                        // committed.
                        transaction = null;
                        dbBase.Close();
                        _verbosePane.OutputString(DateTime.Now.ToString() + ": Completed!");
                        

                    }
                    catch (Exception ex)
                    {
                        // Rollback runs only when the transaction was started, that is, when a
                        // delete or drop failed. Work tables created before that point stay in the
                        // database.
                        if (transaction != null)
                        {
                            transaction.Rollback();
                        }
                        // The exception is wrapped with a fixed message and shown modally. Remove
                        // then returns normally, so a caller cannot tell failure from success by
                        // how it returns.
                        new ErrorDialog(new HeurekaDBErrorException("Failed to delete selected area from database", ex)).ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Advances the bar by one, shows the message on the form and appends it with a timestamp
        /// to the pane. It needs Remove to have set _verbosePane first.
        /// </summary>
        private void increaseProgress(string message,ProgressForm progForm)
        {
            progForm.IncreaseProgress();
            progForm.changeStatus(message);
            _verbosePane.OutputString(DateTime.Now + ": " +message);
        }


        /// <summary>
        /// Depth-first walk that adds each area GUID to _listOfAreaToDeleteGuids once, with parents
        /// before the children reached through them. The list doubles as the visited set. Contains
        /// scans the list, so the cost grows with the square of the number of areas.
        /// </summary>
        private void getAreaGuid(Teldevex.Heureka.DomainLayer.Forest.AreaCollection areaCollection)
        {
            foreach (Teldevex.Heureka.DomainLayer.Forest.Area area in areaCollection.AllAreas)
            {
                // A leaf is added only if it is not already present. There is nothing below it to
                // visit.
                if (area.Children.Count == 0)
                {
                    if(!this._listOfAreaToDeleteGuids.Contains(area.AreaGuid))
                    _listOfAreaToDeleteGuids.Add(area.AreaGuid);
                }
                else
                {
                    // An area already in the list is skipped along with its subtree, which was
                    // walked when the area was first added. This prevents duplicates when the same
                    // area is reached both from AllAreas and as a child.
                    if (!this._listOfAreaToDeleteGuids.Contains(area.AreaGuid))
                    {
                        _listOfAreaToDeleteGuids.Add(area.AreaGuid);
                        // Recursion happens only right after the area is added, so each subtree is
                        // walked once, even if an area is reachable by several paths.
                        this.getAreaGuid(area.AllChildren);
                    }
                    else
                        continue;
                }
            }
        }
	}
}
