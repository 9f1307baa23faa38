/*
 * Imports treatment proposals from a semicolon-separated file for all treatment units under a root
 * area, or, through GetProposals, builds them in memory without writing anything. Import hands
 * this operation to a progress form, and DoWork runs ImportTreatmentProposals. That method loads
 * the subtree's treatment units and areas into a dsForest inside one transaction, replaces any
 * existing proposals once the user confirms, and turns each non-empty file row into proposal rows
 * through FillRow before saving and committing. A row is matched to a unit by its stand id and by
 * the descriptions of the unit's area and parent area. Stand ids that matched nothing are returned
 * by Import, and Cancelled records a cancel from the dialog, the confirmation or a progress
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.Data;
using System.Diagnostics;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    public class TreatmentProposalImporter : ILongRunningOperation, IBackgroundOperation
    {
        /// <summary>
        /// TreatmentProposalReader also attaches this value to the model errors it throws for lines
        /// it cannot read.
        /// </summary>
        internal static readonly string HelpLink = "StandObject Treatment Proposal Import Failed";

        public event EventHandler<StatusEventArgs> StatusChanged;
        /// <summary>
        /// Raised once for each non-empty file row during the import; a handler that sets Cancel
        /// stops the import and rolls back the transaction.
        /// </summary>
        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;

        private readonly string _sourceFile;
        private readonly DBInfo _dbInfo;
        private readonly DateTime _importTimeStamp;
        private readonly string _userName;
        /// <summary>
        /// Top of the area subtree; every recursive query below starts its walk here.
        /// </summary>
        private readonly Guid _rootAreaGuid;

        public TreatmentProposalImporter(string sourceFile, Guid rootAreaGuid, DBInfo dbInfo, DateTime importTimeStamp, string userName)
        {
            _sourceFile = sourceFile;
            _rootAreaGuid = rootAreaGuid;
            _dbInfo = dbInfo;
            _importTimeStamp = importTimeStamp;
            _userName = userName;
        }

        /// <summary>
        /// Set by a Cancel result from the progress dialog, by declining the replace warning or by
        /// a progress handler; nothing here resets it.
        /// </summary>
        public bool Cancelled { get; private set; }

        /// <summary>
        /// Run import with progress form.
        /// </summary>
        /// <returns>Stand ids of rows that could not be matched to a treatment unit.</returns>
        public string[] Import()
        {
            ProgressForm progressForm = new ProgressForm(this);
            DialogResult res = progressForm.ShowDialog();
            // Cancel only marks the import cancelled, while Abort means the work failed, and the
            // error the form stored is rethrown here.
            if (res == DialogResult.Cancel)
                Cancelled = true;
            if (res == DialogResult.Abort)
                throw progressForm.Error;

            // ErrorRows is assigned only after every row has been processed, so it is null when
            // the import stopped before that point.
            return ErrorRows;
        }

        private string[] ErrorRows { get; set; }

        /// <summary>
        /// Reads the file and matches its rows to the treatment units under the root area as the
        /// import does, but writes nothing: the proposals of each matched unit, keyed by its guid,
        /// for an area projection. Rows that match no unit are left out.
        /// </summary>
        public IDictionary<Guid, Forest.TreatmentProposalCollection> GetProposals()
        {
            var tempData = new TreatmentProposalReader().GetData(_sourceFile);

            dsForest ds = new dsForest();
            // Without these constraints the treatment unit rows can be filled even though the
            // dataset holds no StandObject rows and the Area rows are loaded only afterwards.
            ds.TreatmentUnit.Constraints.Remove("FK_StandObject_TreatmentUnit");
            ds.TreatmentUnit.Constraints.Remove("FK_Area_TreatmentUnit");
            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                try
                {
                    db.Open();
                    // Both reads run in one transaction, and since nothing is written the commit
                    // only ends it.
                    IDbTransaction tx = db.BeginTransaction(IsolationLevel.ReadCommitted);
                    getTreatmentUnitsInArea(db, tx, ds, _rootAreaGuid);
                    getAreasForTreatmentUnits(db, tx, ds, _rootAreaGuid);
                    tx.Commit();
                }
                finally
                {
                    db.Close();
                }
            }

            // Unmatched rows are simply dropped here, so FillRow's result is not used.
            foreach (var data in tempData.Where(d => !isEmptyRow(d)))
                FillRow(ds, data);

            // The species column holds a species code, or a negative special species as the
            // proposal's constructor reads it.
            return ds.TreatmentProposal.GroupBy(row => row.TreatmentUnitGuid).ToDictionary(g => g.Key, g =>
            {
                var proposals = new Forest.TreatmentProposalCollection();
                foreach (var row in g)
                    proposals.Add(new Forest.TreatmentProposal((TreatmentType)row.TreatmentType, row.Year,
                        row.IsSpeciesNull() ? Forest.SpecialSpecies.SiteIndexSpecies : (Forest.SpecialSpecies)row.Species,
                        row.IsThinningFormNull() ? (ThinningFormType?)null : (ThinningFormType)row.ThinningForm,
                        row.IsThinningIntensityNull() ? (double?)null : row.ThinningIntensity));
                return proposals;
            });
        }

        internal void ImportTreatmentProposals()
        {
            // Read from source file
            var Reader = new TreatmentProposalReader();
            var tempData = Reader.GetData(_sourceFile);

            dsForest ds = new dsForest();

            ds.TreatmentUnit.Constraints.Remove("FK_StandObject_TreatmentUnit");
            ds.TreatmentUnit.Constraints.Remove("FK_Area_TreatmentUnit");

            IDbTransaction tx = null;
            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                try
                {
                    db.Open();
                    tx = db.BeginTransaction(IsolationLevel.ReadCommitted);
                    // get all treatment units within area
                    getTreatmentUnitsInArea(db, tx, ds, _rootAreaGuid);
                    // explicitly get all areas for all treatment units
                    getAreasForTreatmentUnits(db, tx, ds, _rootAreaGuid);
                    // build query
                    var swQuery = new StringBuilder();
                    // The CTE prefix defines rec and the subquery reuses it, giving: with rec as
                    // (...) SELECT * FROM TREATMENTPROPOSAL WHERE TREATMENTUNITGUID IN (unit guids
                    // from rec). The same adapter later writes both the deletions and the new
                    // rows.
                    swQuery.AppendFormat("{0}SELECT * FROM TREATMENTPROPOSAL WHERE TREATMENTUNITGUID IN ({1})",
                        getRecursiveQuery(_rootAreaGuid), getTreatmentUnitGuidsQuery());
                    var reader = db.BuildDbAdapter(tx, swQuery.ToString());
                    reader.Fill(ds);

                    if (ds.TreatmentProposal.Rows.Count > 0)
                    {
                        var swWarning = new StringBuilder();
                        swWarning.Append("Treatment units in selected area already have treatment proposals registered. ");
                        swWarning.Append("Registered treatment proposals will be replaced.\r\n\r\nPress OK to continue or Cancel to abort.");
                        // Cancel is the default button; any answer but OK leaves before anything
                        // has been written.
                        if (MessageBox.Show(global::MultiLang.ml.ml_string(171, swWarning.ToString()), Application.ProductName, MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.OK)
                        {
                            Cancelled = true;
                            return;
                        }
                        foreach (var row in ds.TreatmentProposal.Rows.OfType<dsForest.TreatmentProposalRow>())
                            row.Delete();

                        // The deletions are written inside the transaction and then accepted, so
                        // the removed rows leave the table and the final Update sends only new
                        // rows; a later rollback restores the old proposals.
                        reader.Update(ds);
                        ds.AcceptChanges();
                    }

                    // The count passed to listeners is the number of file rows, blank ones
                    // included.
                    StatusChanged(this, new StatusEventArgs(global::MultiLang.ml.ml_string(172, "Reading treatment proposal data"), tempData.Count));

                    // One CancelEventArgs is shared by every progress event, so once a handler
                    // sets Cancel it stays set.
                    CancelEventArgs e = new CancelEventArgs();
                    var badRows = new HashSet<string>();
                    foreach (var data in tempData)
                    {
                        if (isEmptyRow(data))
                            continue;

                        // data[2] is the StandId field; the set keeps each unmatched stand id
                        // once, in no defined order.
                        if (!FillRow(ds, data))
                            badRows.Add(data[2]);
                        
                        // report progress 
                        ProgressChanged(this, e);
                        if (e.Cancel)
                        {
                            Cancelled = true;
                            // Rolling back also undoes the deletion of existing proposals made
                            // above.
                            if (tx != null)
                                tx.Rollback();
                            return;
                        }
                    }

                    ErrorRows = badRows.ToArray();

                    // Make it safe
                    StatusChanged(this, new StatusEventArgs(global::MultiLang.ml.ml_string(125, "Updating database"), 0));
                    // Inserts every proposal row that FillRow added, through the adapter built for
                    // the TREATMENTPROPOSAL query; the commit below makes the deletions and the
                    // inserts permanent together.
                    reader.Update(ds);

                    // Wrap up
                    tx.Commit();
                }
                catch (Exception)
                {
                    // tx is null when Open or BeginTransaction failed; otherwise every write is
                    // undone before the exception is passed on.
                    if (tx != null)
                        tx.Rollback();
                    throw;
                }
                finally
                {
                    db.Close();
                }
            }
        }

        /// <summary>
        /// A field holding only whitespace counts as content, while a blank file line, which the
        /// reader pads to empty fields, counts as empty.
        /// </summary>
        bool isEmptyRow(string[] data)
        {
            return data.All(string.IsNullOrEmpty);
        }

        /// <summary>
        /// Returns false and adds nothing when no unit matches. Otherwise it adds one proposal row
        /// per treatment type from getTreatmentsForRow, all sharing the unit guid, species, year
        /// and thinning values; for example, a Treatment field whose two tokens map to different
        /// types yields two rows.
        /// </summary>
        internal static bool FillRow(dsForest ds, string[] data)
        {
            var treatmentUnitRows = getTreatmentUnitRow(ds, data);
            if (!treatmentUnitRows.Any())
                return false;

            var treatmentUnitGuid = treatmentUnitRows[0]["TreatmentUnitGuid"].ToString();
            var treatments = getTreatmentsForRow(data);
            foreach (var treatment in treatments)
            {                
                var row = ds.TreatmentProposal.NewTreatmentProposalRow();
                row.TreatmentUnitGuid = new Guid(treatmentUnitGuid);
                row.TreatmentProposalGuid = Guid.NewGuid();
                row.TreatmentType = (int)treatment;
                // Species names are tried first, so Auto, SiteIndexSpecies and ControlTable, in
                // any letter case, never reach the integer parse.
                if (!parseSpecialSpecies(row, data[(int)TreatmentProposalFileFieldV1.Species]))
                {
                    CommonFunctions.AssignIntValue(data[(int)TreatmentProposalFileFieldV1.Species],
                            x => { row.Species = x; }, -1);
                }
                // Only the year part of the parsed value is stored.
                CommonFunctions.AssignYear(data[(int)TreatmentProposalFileFieldV1.Year],
                    x => { row.Year = x.Year; }, null, "Year");

                // Thinning
                convertThinningForm(data[(int)TreatmentProposalFileFieldV1.ThinningForm], row);
                convertThinningIntensity(data[(int)TreatmentProposalFileFieldV1.ThinningGrade], row);

                ds.TreatmentProposal.Rows.Add(row);
            }
            return true;
        }

        /// <summary>
        /// Trims and lower-cases the field before matching; anything else, including an empty
        /// field, returns false and leaves Species untouched.
        /// </summary>
        private static bool parseSpecialSpecies(dsForest.TreatmentProposalRow row, string species)
        {
            switch(species.Trim().ToLowerInvariant())
            {
                case "auto":
                    row.Species = -1;
                    break;

                case "siteindexspecies":
                    row.Species = -2;
                    break;

                case "controltable":
                    row.Species = -3;
                    break;

                default:
                    return false;
            }
            return true;
        }

        private static void convertThinningForm(string s, dsForest.TreatmentProposalRow row)
        {
            // ThinningForm stays null when the text does not convert.
            var value = CommonFunctions.ConvertToThinningFormType(s);
            if (value.HasValue)
                row.ThinningForm = (int)value.Value;
        }

        private static void convertThinningIntensity(string s, dsForest.TreatmentProposalRow row)
        {
            // If AssignFloatValue sets nothing, the column stays null and is not scaled. Exactly 1
            // stays 1, because the test below is strictly greater than.
            CommonFunctions.AssignFloatValue(s, x => { row.ThinningIntensity = x; });

            // If numbers above 1, divide by 100
            // e.g. 30 -> 0.3, but not 1.5
            if (!row.IsThinningIntensityNull() && row.ThinningIntensity > 1)
                row.ThinningIntensity /= 100;
        }

        /// <summary>
        /// The CTE walks down from the root area through ParentAreaGUID and yields the root and all
        /// of its descendant areas. RootGuid stays the root for every row. The guid is written in upper
        /// case, as a SQLite forest database keeps it (SQL Server compares either case).
        /// </summary>
        private string getRecursiveQuery(Guid rootGuid)
        {
            // The text ends right after the CTE's closing parenthesis, so the caller must append a
            // statement that selects from rec.
            return string.Format(@"with rec as
        (
        select  
		t.Description,
		t.AreaGuid as RootGuid,
		t.AreaGuid,
		t.ParentAreaGuid
        from    Area t
        where AreaGuid = '{0}'
        union all
        select  t.Description,
        r.RootGuid as RootGuid,
        t.AreaGuid,
        t.ParentAreaGuid
        from    rec r
        join    Area t
        on      t.ParentAreaGUID = r.AreaGuid
        ) ", rootGuid.ToString().ToUpperInvariant());
        }

        private string getRecursiveQuerySmall(Guid rootGuid)
        {
            // Returns a complete query: the Area rows of the root and of all its descendants, with
            // the Area table's own columns.
            return string.Format(@"with rec as
        (
        select  
		t.*
        from    Area t
		where AreaGUID = '{0}'
        union all
        select  t.*
        from    rec r
        join    Area t
        on      t.ParentAreaGUID = r.AreaGuid
        ) select * from Area where exists (select * from rec where rec.AreaGuid = Area.AreaGUID)", rootGuid.ToString().ToUpperInvariant());
        }

        private string getTreatmentUnitGuidsQuery()
        {
            // Needs the rec CTE from getRecursiveQuery in front of it; the not-null filter drops
            // areas without treatment units, so the left join acts as an inner join.
            return @"select  TreatmentUnit.TreatmentUnitGuid
            from rec
            left join TreatmentUnit on rec.AreaGUID = TreatmentUnit.AreaGuid
            where TreatmentUnitGuid is not null";
        }

        private void getTreatmentUnitsInArea(DBBase db, IDbTransaction tx, dsForest ds, Guid rootAreaGuid)
        {
            // get all treatment units within in area
            var swQuery = new StringBuilder();
            swQuery.Append(getRecursiveQuery(rootAreaGuid));
            // Besides the unit columns, each row carries rec's columns plus AreaLevel2 and
            // AreaLevel3 of the stand object whose parent is the unit's stand object; without such
            // a stand object, AreaLevel2 falls back to the area's description.
            swQuery.Append(@"select  TreatmentUnit.*, rec.*, COALESCE(StandObject.AreaLevel2, rec.Description) as AreaLevel2, StandObject.AreaLevel3
            from rec
            left join TreatmentUnit on rec.AreaGUID = TreatmentUnit.AreaGuid left join StandObject on TreatmentUnit.StandObjectGuid = StandObject.ParentStandObjectGuid
            where TreatmentUnitGuid is not null");
            db.BuildDbAdapter(tx, swQuery.ToString()).Fill(ds);
        }

        private void getAreasForTreatmentUnits(DBBase db, IDbTransaction tx, dsForest ds, Guid rootAreaGuid)
        {
            var swQuery = new StringBuilder();
            swQuery.Append(getRecursiveQuerySmall(rootAreaGuid));
            // Constraints are cleared so that Area rows whose parents lie outside the subtree can
            // be loaded without errors. Mono's Clear refuses a unique constraint that a foreign key
            // still uses, so the foreign keys go first.
            foreach (var foreignKey in ds.Area.Constraints.OfType<ForeignKeyConstraint>().ToList())
                ds.Area.Constraints.Remove(foreignKey);
            ds.Area.Constraints.Clear();
            db.BuildDbAdapter(tx, swQuery.ToString()).Fill(ds);
        }

        private static DataRow[] getTreatmentUnitRow(dsForest ds, string[] data)
        {
            // The path is checked upward from the unit's own area: AreaLevel3 against that area
            // and AreaLevel2 against its parent. A blank level is left out, so the next given
            // level is checked one step lower instead.
            var beståndsdel = data[(int)TreatmentProposalFileFieldV1.AreaLevel2];
            var del = data[(int)TreatmentProposalFileFieldV1.AreaLevel3];
            var beståndsbet = data[(int)TreatmentProposalFileFieldV1.StandId];
            var path = new List<string>();
            if (!string.IsNullOrWhiteSpace(del))
                path.Add(del);
            if (!string.IsNullOrWhiteSpace(beståndsdel))
                path.Add(beståndsdel);

            // Candidates are units whose Description equals the stand id, with quotes doubled for
            // the DataTable filter syntax. For example, the row North;Block 7;S12 accepts unit S12
            // only if its area is described Block 7 and that area's parent North; with both levels
            // blank, the first unit named S12 is taken.
            var beståndssRows = ds.TreatmentUnit.Select(string.Format("Description = '{0}'", beståndsbet.Replace("'", "''"))).OfType<dsForest.TreatmentUnitRow>();
            foreach (var beståndssRow in beståndssRows)
            {
                Guid areaGuid = beståndssRow.AreaGUID;
                bool foundPath = true;
                foreach (var path_elem in path)
                {
                    if (areaGuid == Guid.Empty)
                    {
                        Debug.WriteLine("No path for {0}", path_elem);
                        foundPath = false;
                        break;
                    }

                    // An area missing from ds.Area fails the match, so a unit lying directly in
                    // the root area cannot match a given AreaLevg2...
                    var areaRow = ds.Area.Select(String.Format("AreaGuid = '{0}'", areaGuid)).OfType<dsForest.AreaRow>().FirstOrDefault();
                    if (areaRow == null || areaRow.Description != path_elem)
                    {
                        Debug.WriteLine("Paths differ for {0}", path_elem);
                        foundPath = false;
                        break;
                    }
                    // A root area has no parent: the walk ends at Guid.Empty, as checked above.
                    areaGuid = areaRow.IsParentAreaGUIDNull() ? Guid.Empty : areaRow.ParentAreaGUID;
                }
                if (foundPath)
                {
                    // The first candidate whose path matches wins, so the array never holds more
                    // than one row.
                    return new DataRow[]{ beståndssRow };
                }
            }

            return new DataRow[0];
        }

        private static List<TreatmentType> getTreatmentsForRow(string[] data)
        {
            var s = data[(int)TreatmentProposalFileFieldV1.Treatment];
            // Each token is converted on its own. A value with several bits set adds every enum
            // member sharing a bit, in ascending value order as Enum.GetValues lists them, and a
            // member already added by an earlier token is skipped.
            var splitTreatments = s.Split('+');
            var treatments = new List<TreatmentType>();
            foreach (string splitTreatment in splitTreatments)
            {
                // A trimmed token of 16383 is converted as 16384; every other token is passed on
                // untrimmed.
                var treat = CommonFunctions.ConvertToTreatmentType(splitTreatment.Trim() == "16383" ? "16384" : splitTreatment);
                foreach (TreatmentType treatmentType in Enum.GetValues(typeof(TreatmentType)))
                {
                    if ((treatmentType & treat) > 0 && !treatments.Contains(treatmentType))
                    {
                        treatments.Add(treatmentType);
                    }
                }
            }
            // A field whose tokens match no member still yields one proposal, with treatment type
            // 0.
            if (treatments.Count == 0)
                treatments.Add(0);
            return treatments;
        }

        #region ILongRunningOperationIMplementation

        public int NumberOfBigSteps
        {
            // The whole import counts as a single big step for progress reporting.
            get { return 1; }
        }

        public void DoWork()
        {
            // The result reaches callers only through Cancelled, ErrorRows and exceptions, not
            // through a return value.
            ImportTreatmentProposals();
        }

        #endregion
    }
}
