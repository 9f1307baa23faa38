/*
 * Publishes an in-memory forest inventory into the database in one transaction. DoWork calls
 * importData, which opens a connection, starts a ReadCommitted transaction and lets importForest
 * stage every new row in a local dsForest dataset: areas, treatment units, correction factors,
 * reference units and, for each reference unit, trees, dead trees, cells, treatment history, site
 * positions and plants. Only after all rows are staged are they written table by table and
 * committed. A cancel request, an exception, or an import that staged no treatment units or no
 * reference units rolls the transaction back instead. The import report, the area cache and the
 * per-stand plot counts are rebuilt on each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;


using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    /// <summary>
    /// Handles the import of an Inventory object model that describes forest data to the Heureka database
    /// </summary>
    public class InventoryImporter : LongRunningOperationBase
    {
        /// <summary>
        /// Parent of every area level created here; when it is null on entry, importForest creates
        /// a root area and stores its guid, so later calls reuse it.
        /// </summary>
        Guid? _rootAreaGuid;
        string _rootAreaDescription;
        /// <summary>
        /// When true, the stratum number, where one exists, replaces AreaLevel2 as the name of the
        /// second area level.
        /// </summary>
        private bool _useStrataAsAreaLevel;
        private string _nameOfRutdrFile;
        private DBInfo _dbInfo;
        /// <summary>
        /// Holds the count of all treatment units taken at construction, including ones that later
        /// fail validation; it sizes the progress steps and the "of N" in status messages.
        /// </summary>
        private int _checkedTreatmentUnits;
        /// <summary>
        /// Captured once in the constructor, so every Area, TreatmentUnit and ReferenceUnit row
        /// from one importer gets the same CreatedDate.
        /// </summary>
        System.DateTime _importTimeStamp;
        string _userName;
        Inventory _inventory;
        /// <summary>
        /// Caches area guids created during one import. Level-2 names are used as keys directly,
        /// and level-3 keys are "parentGuid/name". This way a name seen again reuses its area
        /// instead of inserting a duplicate.
        /// </summary>
        Dictionary<string, Guid> _standObjectAreaLevelToArea;
        /// <summary>
        /// Maps a stand object guid (the parent guid when a treatment unit has one) to the total
        /// number of reference units under it; calculateAreaFactor divides by this total.
        /// </summary>
        Dictionary<Guid, int> _checkedPlots;
        /// <summary>
        /// Collects counts, names and flags for the caller; it stays null until importData starts,
        /// and a new report is created on every run.
        /// </summary>
        InventoryImportReport _importReport;

        /// <summary>
        /// Initializes a new instance of the InventoryImporter class.
        /// </summary>
        /// <param name="dbInfo">Database connection info</param>
        /// <param name="areaDescription">Area description</param>
        /// <param name="inventory">Inventory object model</param>
        /// <param name="rootAreaGuid">The parent "kluster"</param>
        /// <param name="useStrataAsAreaLevel">If true, the stratification number is used to divide the imported stands into areaLevels</param>
        public InventoryImporter(DBInfo dbInfo, Guid? rootAreaGuid, string areaDescription, Inventory inventory,
            bool useStrataAsAreaLevel, string nameOfRutdrFile)
        {
            // The constructor only stores its inputs; no database work is done until DoWork runs.
            _dbInfo = dbInfo;
            _rootAreaGuid = rootAreaGuid;
            _rootAreaDescription = areaDescription;
            _inventory = inventory;
            _importTimeStamp = DateTime.Now;
            _userName = System.Environment.UserName;

            // The count is fixed here, so treatment units added to the inventory after
            // construction are not reflected in NumberOfBigSteps.
            _checkedTreatmentUnits = _inventory.TreatmentUnits.Count;
            _useStrataAsAreaLevel = useStrataAsAreaLevel;
            _nameOfRutdrFile = nameOfRutdrFile;
        }

        /// <summary>
        /// Gets the number of treatment units with errors.
        /// </summary>
        /// <value>The treatment units with errors.</value>
        public int NumberOfTreatmentUnitsWithErrors
        {
            get
            {
                // Validation runs recursively on every treatment unit each time this property is
                // read, so the cost grows with the size of the inventory.
                int errorCount = 0;
                foreach (InventoryTreatmentUnit treatmentUnit in _inventory.TreatmentUnits)
                {
                    string errForTreatmentUnits;
                    DataState treatmentUnitState = treatmentUnit.IsCheckedAndDataValidRecursive(out errForTreatmentUnits);
                    if (treatmentUnitState == DataState.Error)                        
                    {
                        errorCount++;
                    }                    
                }
                return errorCount;
            }
        }

        /// <summary>
        /// Gets the number of treatment units that hasn't been checked
        /// </summary>
        public int NumberOfUncheckedTreatmentUnits
        {
            get
            {
                // The full recursive validation runs again on each read, the same as in
                // NumberOfTreatmentUnitsWithErrors.
                int numberOfUncheckedTU = 0;
                foreach (InventoryTreatmentUnit treatmentUnit in _inventory.TreatmentUnits)
                {
                    string errForTreatmentUnits;
                    DataState treatmentUnitState = treatmentUnit.IsCheckedAndDataValidRecursive(out errForTreatmentUnits);
                    // Anything other than Checked is counted, so treatment units with errors are
                    // included in this count as well as in NumberOfTreatmentUnitsWithErrors.
                    if (treatmentUnitState != DataState.Checked)
                    {                                            
                        numberOfUncheckedTU++;
                    }
                }
                return numberOfUncheckedTU;
            }
        }
        /// <summary>
        /// "Publish" the Inventory object model into the database
        /// </summary>
        private bool importData()
        {
            // Declared outside the try so the catch block can roll back, but only if
            // BeginTransaction got as far as returning a transaction.
            IDbTransaction trans = null;
            // Created before any database work, so ImportReport is usable even when the import
            // fails or is cancelled.
            _importReport = new InventoryImportReport();
            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                try
                {
                    db.Open();
                    trans = db.BeginTransaction(IsolationLevel.ReadCommitted);

                    // All rows are staged in this dataset first. Nothing reaches the database
                    // until the Update calls after staging has finished.
                    dsForest forestDs = new dsForest(); // local dataset with relations to export to database
                    // These relations are dropped from the local dataset because the parent rows
                    // they point to are not staged here. StandObject rows are never added, and the
                    // root area may already exist only in the database. With the constraints in
                    // place, adding those child rows locally would fail.
                    forestDs.Tables["Treatmentunit"].Constraints.Remove("FK_StandObject_TreatmentUnit");
                    forestDs.Relations.Remove("FK_StandObject_TreatmentUnit");

                    forestDs.Tables["Treatmentunit"].Constraints.Remove("FK_Area_TreatmentUnit");
                    forestDs.Relations.Remove("FK_Area_TreatmentUnit");

                    forestDs.Tables["Area"].Constraints.Remove("AreaArea");
                    forestDs.Relations.Remove("AreaArea");

                    // The "WHERE 1=0" queries return no rows; they only give each adapter its
                    // table's schema. All adapters are bound to the same transaction, so every
                    // write commits or rolls back together.
                    DbDataAdapter areaTableAdapterTarget = db.BuildDbAdapter(trans, "SELECT * FROM Area WHERE 1=0");
                    DbDataAdapter treatmentUnitTableAdapterTarget = db.BuildDbAdapter(trans, "SELECT * FROM TreatmentUnit WHERE 1=0");
                    DbDataAdapter cellTableAdapterTarget = db.BuildDbAdapter(trans, "SELECT * FROM Cell WHERE 1=0");
                    DbDataAdapter deadTreeTableAdapterTarget = db.BuildDbAdapter(trans, "SELECT * FROM DeadTree WHERE 1=0");
                    DbDataAdapter treeTableAdapterTarget = db.BuildDbAdapter(trans, "SELECT * FROM Tree WHERE 1=0");
                    DbDataAdapter referenceUnitTableAdapterTarget = db.BuildDbAdapter(trans, "SELECT * FROM ReferenceUnit WHERE 1=0");
                    DbDataAdapter treatmentHistoryTableAdapterTarget = db.BuildDbAdapter(trans, "SELECT * FROM TreatmentHistory WHERE 1=0");
                    DbDataAdapter sitePositionTableAdapterTarget = db.BuildDbAdapter(trans, "SELECT * FROM SitePosition WHERE 1=0");
                    DbDataAdapter correctionFactorTableAdapterTarget = db.BuildDbAdapter(trans, "SELECT * FROM CorrectionFactor WHERE 1=0");
                    
                    // Filling the dataset also reports progress and may return early when a cancel
                    // request arrives; the check below catches that case.
                    importForest(forestDs);

                    // OnProgressChanged is evaluated first, so it runs even when the counts would
                    // already force a rollback. An import that staged zero treatment units or zero
                    // reference units is rolled back as well, and the method returns false.
                    if (OnProgressChanged() || _importReport.GetItemCount(InventoryImportReport.CountedItems.TreatmentUnits) < 1 
                        || _importReport.GetItemCount(InventoryImportReport.CountedItems.ReferenceUnits) < 1) // a cancel request was received
                    {
                        trans.Rollback();
                        db.Close();
                        return false;
                    }
                    OnStatusChanged("Writing to database", 1);

                    // Tables are written with referenced tables first: Area before TreatmentUnit,
                    // TreatmentUnit and ReferenceUnit before Cell, and Cell before SitePosition.
                    // This way each row's referenced rows are already inserted when it is written.
                    areaTableAdapterTarget.Update(forestDs);
                    treatmentUnitTableAdapterTarget.Update(forestDs);
                    referenceUnitTableAdapterTarget.Update(forestDs);                    

                    cellTableAdapterTarget.Update(forestDs);
                    sitePositionTableAdapterTarget.Update(forestDs);
                    treatmentHistoryTableAdapterTarget.Update(forestDs);
                    treeTableAdapterTarget.Update(forestDs);
                    deadTreeTableAdapterTarget.Update(forestDs);
                    correctionFactorTableAdapterTarget.Update(forestDs);

                    // SuccessfullyFinished is set only after the commit succeeds; every other path
                    // leaves it at its default.
                    trans.Commit();
                    _importReport.SuccessfullyFinished = true;
                    return true;
                }
                catch (Exception e)
                {
                    // The transaction is rolled back before the exception is rethrown with its
                    // original stack; the finally block still closes the connection.
                    if (trans != null)
                    {
                        trans.Rollback();
                    }
                    throw;
                }
                finally
                {
                    db.Close();
                }
            }
        }

        

        /// <summary>
        /// Orchestrates all the insertions of the forest part of the Inventory object model into the database
        /// </summary>
        private void importForest(dsForest dsTarget)
        {
            // Starts at 1 and is increased only for treatment units that pass validation, so the
            // status text reads "Reading treatment unit 1 of N" upward.
            int treatmentUnitReadCount = 1;
            
            // Reset per import so area levels are shared between treatment units of this run only.
            // Level-3 keys include the parent area, so equal level-3 names under different level-2
            // areas map to different areas.
            _standObjectAreaLevelToArea = new Dictionary<string, Guid>();
            // A root area is created only when the caller gave none. Its guid is then kept in the
            // field, so every area level below hangs from it.
            if (!_rootAreaGuid.HasValue)
            {
                _rootAreaGuid = insertArea(dsTarget, _rootAreaDescription, null);
            }
            // Plot totals must be counted before any treatment unit is inserted, because
            // calculateAreaFactor, called from insertTreatmentUnit, looks them up.
            summarizeCheckedPlots();

            // ---insert the list of treatment units
            foreach (InventoryTreatmentUnit treatmentUnit in _inventory.TreatmentUnits)
            {                
                // The area is resolved before the validation check, so area rows can be staged for
                // a treatment unit that is then skipped because of errors.
                Guid areaGuid = getOrInsertAreaGuid(dsTarget, treatmentUnit);

                string errForTreatmentUnits;
                DataState treatmentUnitState = treatmentUnit.IsCheckedAndDataValidRecursive(out errForTreatmentUnits);
                // Units in state Error are skipped entirely, along with all their reference units.
                // Units that are unchecked but not in error are still imported.
                if (treatmentUnitState != DataState.Error)                    
                {
                    OnStatusChanged("Reading treatment unit " + treatmentUnitReadCount++ + " of " + _checkedTreatmentUnits, 1);
                    // Returning here leaves the dataset partly filled; importData sees the same
                    // cancel flag and rolls back.
                    if (OnProgressChanged()) // a cancel request was received
                    {
                        return;
                    }

                    // The treatment unit guid is returned to the caller so the correction factors
                    // and cells below can reference it.
                    Guid treatmentUnitGuid = insertTreatmentUnit(dsTarget, areaGuid, treatmentUnit);
                    insertCorrectionFactors(dsTarget, treatmentUnit, treatmentUnitGuid);

                    // --insert "provyta" under each treatment unit
                    foreach (InventoryReferenceUnit referenceUnit in treatmentUnit.ReferenceUnits)
                    {
                        // A reference unit is imported only if it is not ignored, passes Validate
                        // and has site data. Reusing errForTreatmentUnits as the out parameter
                        // overwrites the treatment unit's message.
                        if (!referenceUnit.IgnorePlot && referenceUnit.Validate(out errForTreatmentUnits) && !referenceUnit.IsSiteDataNull())
                        {
                            Guid referenceUnitGuid = insertReferenceUnit(dsTarget, areaGuid, referenceUnit);
                            insertTrees(dsTarget, referenceUnit, referenceUnitGuid);
                            insertDeadTrees(dsTarget, referenceUnit, referenceUnitGuid);
                            insertTreeSamples(dsTarget, referenceUnit, referenceUnitGuid);
                            // The cell links the reference unit to the treatment unit, and its
                            // guid is needed by insertSitePosition two lines later.
                            Guid cellGuid = insertCell(dsTarget, referenceUnit, referenceUnitGuid, treatmentUnitGuid);
                            insertTreatmentHistory(dsTarget, referenceUnit, referenceUnitGuid);                           
                            insertSitePosition(dsTarget, referenceUnit, cellGuid);
                            // Computed once per reference unit and applied to both main and
                            // secondary plants, so their stem counts are rescaled to the tree plot
                            // area.
                            float saplingAreaToTreeAreaFactor = calculateSaplingAreaToTreeAreaFactor(referenceUnit);
                            insertPlantsMain(dsTarget, referenceUnit, referenceUnitGuid, saplingAreaToTreeAreaFactor);
                            insertPlantsBi(dsTarget, referenceUnit, referenceUnitGuid, saplingAreaToTreeAreaFactor);                                                            
                        }
                    }
                }
            }
        }

        private void insertCorrectionFactors(dsForest dsTarget, InventoryTreatmentUnit treatmentUnit, Guid treatmentUnitGuid)
        {
            // The total is added to the report once per treatment unit, even when it is zero.
            int count = 0;
            foreach (var item in treatmentUnit.CorrectionFactors)
            {
                //Timber
                if (item.CorrectionType == CorrectionType.TreeHeight ||
                   item.CorrectionType == CorrectionType.TreeFormHeight)
                {
                    // Factors within 0.000001 of 1 are skipped as having no effect. For example,
                    // 1.0000005 is not stored, while 0.98 is stored as one row. Other correction
                    // types are never stored.
                    if (!(Math.Abs(item.CorrectionFactor - 1) < 0.000001))
                    {
                        var newRow = dsTarget.CorrectionFactor.NewCorrectionFactorRow();
                        newRow.CorrectionType = (int)item.CorrectionType;
                        newRow.CorrectionFactor = item.CorrectionFactor;
                        newRow.SpeciesGroup = (int)item.SpeciesGroup;
                        newRow.TreatmentUnitGuid = treatmentUnitGuid;

                        dsTarget.CorrectionFactor.Rows.Add(newRow);
                        count++;
                    }
                }
            }
            // The total is added to the report once per treatment unit, even when no row was
            // stored.
            _importReport.IncreaseItemCount(InventoryImportReport.CountedItems.CorrectionFactors, count);
        }

        private void summarizeCheckedPlots()
        {
            // Every reference unit is counted here, including ones that importForest later skips
            // as ignored, invalid or lacking site data.
            _checkedPlots = new Dictionary<Guid, int>();
            foreach (InventoryTreatmentUnit treatmentUnit in _inventory.TreatmentUnits)
            {
                Guid standObjGuid = treatmentUnit.InventoryStandObjectGUID;
                // Treatment units that share a parent stand object are counted together. For
                // example, two units under the same parent with 3 and 5 plots both map to a total
                // of 8.
                if (treatmentUnit.InventoryStandObjectParentGUID != null)
                {
                    standObjGuid = treatmentUnit.InventoryStandObjectParentGUID.Value;
                }
                int plotCount;
                // TryGetValue leaves plotCount at 0 for a guid not yet seen, so the first unit
                // starts its own total.
                _checkedPlots.TryGetValue(standObjGuid, out plotCount);
                plotCount += treatmentUnit.ReferenceUnits.Count;
                _checkedPlots[standObjGuid] = plotCount;
            }
        }

        private int? regenerationConverter(int ipakRegenerationType)
        {
            switch (ipakRegenerationType)
            {
                case 0:
                    return 2; //No need for regeneration as seedlings exist
                case 1:
                    return 4; //Regeneration is needed
                case 2:
                    return 3; //No need for regeneration as seedlings will appear naturally
                case 3:
                    return 9; //No need for regeneration due to large broadleaved trees left after harvest operation
                case 4:
                    return 1; //No need for regeneration as seedlings will be created by site preparation without Planting
                 default:
                    return null;
            }
        }


        /// <summary>
        /// Gets an area guid from a treatment unit, create areas if the NFI values are to be trusted and the area hirearchy doesn't exist
        /// </summary>
        private Guid getOrInsertAreaGuid(dsForest dsTarget, InventoryTreatmentUnit treatmentUnit)
        {
            // The root area is the fallback. A unit whose stand has no stratum stand object is
            // placed directly under the root and creates no area levels.
            Guid areaGuid = _rootAreaGuid.Value;

            if (treatmentUnit.Stand.StratumStandObject == null)
            {
                return areaGuid;
            }
            try
            {
                Guid areaLevel2Guid = Guid.Empty;
                Guid areaLevel3Guid = Guid.Empty;
                string areaLevel2 = treatmentUnit.Stand.StratumStandObject.Stand.AreaLevel2;
                string areaLevel3 = treatmentUnit.Stand.StratumStandObject.Stand.AreaLevel3;
                // The stratum number wins over AreaLevel2 only when both the option is on and a
                // stratum number exists; otherwise the stand's own AreaLevel2 is kept.
                if (_useStrataAsAreaLevel)
                {
                    if (treatmentUnit.Stand?.StratumStandObject?.Stratum?.StratumNo != null)
                    {
                        areaLevel2 = treatmentUnit.Stand?.StratumStandObject?.Stratum?.StratumNo.ToString();
                    }
                }

                // An empty level is skipped, so the area stays at the level above. A null level is
                // not equal to "", so it goes on and is used in a dictionary key; for level 2 this
                // throws and is wrapped below.
                if (areaLevel2 != "")
                {
                    // Each distinct level-2 name creates one area under the root per import; later
                    // units with the same name reuse it through the cache.
                    if (!_standObjectAreaLevelToArea.TryGetValue(areaLevel2, out areaLevel2Guid))
                    {
                        areaLevel2Guid = insertArea(dsTarget, areaLevel2, _rootAreaGuid);
                        _standObjectAreaLevelToArea.Add(areaLevel2, areaLevel2Guid);
                    }
                    areaGuid = areaLevel2Guid;
                }
                if (areaLevel3 != "")
                {
                    // The parent guid is part of the key, so level 3 "North" under level 2 "A" and
                    // level 3 "North" under level 2 "B" become two separate areas.
                    string areaLevel3Key = areaGuid.ToString() + "/" + areaLevel3;
                    if (!_standObjectAreaLevelToArea.TryGetValue(areaLevel3Key, out areaLevel3Guid))
                    {
                        // If level 2 was empty, the level-3 area gets the root area as its parent.
                        areaLevel3Guid = insertArea(dsTarget, areaLevel3, areaGuid);
                        _standObjectAreaLevelToArea.Add(areaLevel3Key, areaLevel3Guid);
                    }
                    areaGuid = areaLevel3Guid;
                }

                return areaGuid;
            }
            catch (Exception e)
            {
                // Any failure here is wrapped with the table name and rethrown, which aborts
                // importData and rolls back the whole transaction.
                throw new InvalidOperationException("Error inserting data into table Area", e);
            }
        }


        /// <summary>
        /// Insert an Area record attached to parentAreaGuid 
        /// </summary>
        private Guid insertArea(dsForest dsTarget, string areaDescription, Guid? parentAreaGuid)
        {
            // The row is only staged in the dataset; it reaches the database when importData runs
            // Update on the Area adapter.
            dsForest.AreaRow areaRow = dsTarget.Area.NewAreaRow();
            Guid areaGuid = Guid.NewGuid();

            areaRow.AreaGUID = areaGuid;
            areaRow.Description = areaDescription;
            // Without a parent, ParentAreaGUID is left unset, and IsRoot is set to true below.
            if (parentAreaGuid != null)
            {
                areaRow.ParentAreaGUID = parentAreaGuid.Value;
            }
            areaRow.ImportSource = (int)ImportCodes.Inventory; // Assume Inventory as import source
            areaRow.HasInventoryYears = false;
            if (parentAreaGuid != null)
            {
                areaRow.IsRoot = false;
            }
            else
            {
                areaRow.IsRoot = true;
            }
            areaRow.SamplingType = (int)SamplingType.Strata;
            areaRow.CreatedDate = _importTimeStamp;
            areaRow.CreatedBy = _userName;

            dsTarget.Area.Rows.Add(areaRow);
            return areaGuid;
        }

        private void insertTreatmentHistory(dsForest dsTarget, InventoryReferenceUnit referenceUnit, Guid referenceUnitGuid)
        {
            try
            {
                // Each of the three checks reads only the first plant or tree record and adds a
                // row only when that value is not null, so a reference unit gets zero to three
                // history rows.
                if (referenceUnit.InventoryReferenceUnitPlants?.Count > 0)
                {
                    addTreatmentHistoryRow(dsTarget, referenceUnitGuid, TreatmentType.Cleaning, referenceUnit.InventoryReferenceUnitPlants[0].LastCleaning);
                }

                if (referenceUnit.InventoryReferenceUnitTrees?.Count > 0)
                {
                    addTreatmentHistoryRow(dsTarget, referenceUnitGuid, TreatmentType.Cleaning, referenceUnit.InventoryReferenceUnitTrees[0].LastCleaning);
                }

                if (referenceUnit.InventoryReferenceUnitTrees?.Count > 0)
                {
                    addTreatmentHistoryRow(dsTarget, referenceUnitGuid, TreatmentType.Thinning, referenceUnit.InventoryReferenceUnitTrees[0].LastThinning);
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Error inserting data into table TreatmentHistory", e);
            }

        }

        private void addTreatmentHistoryRow(dsForest dsTarget, Guid referenceUnitGuid, TreatmentType treatmentType, int? yearsSinceTreatment)
        {
            // A null value means no treatment was recorded, so no row is added. A value of 0 is
            // still stored.
            if (yearsSinceTreatment == null)
            {
                return;
            }
            var newRow = dsTarget.TreatmentHistory.NewTreatmentHistoryRow();
            newRow.ReferenceUnitGUID = referenceUnitGuid;
            newRow.TreatmentHistoryGUID = Guid.NewGuid();
            newRow.TreatmentTypeCode = (int)treatmentType;
            newRow.YearsSinceTreatment = yearsSinceTreatment.Value;

            dsTarget.TreatmentHistory.Rows.Add(newRow);
        }

        /// <summary>
        /// Insert the inventory treatment unit into the database
        /// </summary>
        private Guid insertTreatmentUnit(dsForest dsTarget, Guid areaGuid, InventoryTreatmentUnit inventoryTreatmentUnit)
        {
            try
            {
                dsForest.TreatmentUnitRow treatmentUnitRow = dsTarget.TreatmentUnit.NewTreatmentUnitRow();
                treatmentUnitRow.TreatmentUnitGUID = Guid.NewGuid();
                treatmentUnitRow.AreaGUID = areaGuid;

                // When a split id exists it is appended with surrounding spaces. For example,
                // description "Stand 12" with split 3 becomes "Stand 12 3 ". Without a
                // description, the split id is not stored at all.
                string split = string.Empty;
                if (inventoryTreatmentUnit.SplitId != null)
                {
                    split = " " + inventoryTreatmentUnit.SplitId.ToString() + " ";
                }

                if (inventoryTreatmentUnit.Description != null)
                {
                    treatmentUnitRow.Description = inventoryTreatmentUnit.Description + split;
                }
                // Only the inventory year is known, so the date is fixed at 1 July of that year. A
                // year outside DateTime's range throws, and the exception is wrapped below.
                treatmentUnitRow.Date = new DateTime(inventoryTreatmentUnit.InventoryYear, 7, 1);
                treatmentUnitRow.Area = inventoryTreatmentUnit.Area;
                // Reads _checkedPlots, so summarizeCheckedPlots must have run earlier in this
                // import.
                treatmentUnitRow.AreaFactor = calculateAreaFactor(inventoryTreatmentUnit);
                treatmentUnitRow.CreatedDate = _importTimeStamp;
                if (_userName != null)
                {
                    treatmentUnitRow.CreatedBy = _userName;
                }
                treatmentUnitRow.OwnerType = 0;
                // The stand object guid is stored only when the stand has a stratum stand object;
                // otherwise the column is left unset.
                if (inventoryTreatmentUnit.Stand.StratumStandObject != null)
                {
                    treatmentUnitRow.StandObjectGuid = inventoryTreatmentUnit.Stand.StratumStandObject.Stand.Guid;
                }
                dsTarget.TreatmentUnit.Rows.Add(treatmentUnitRow);

                _importReport.AddReportedTreatmentUnit(inventoryTreatmentUnit.Name);

                _importReport.IncreaseItemCount(InventoryImportReport.CountedItems.TreatmentUnits);
                return treatmentUnitRow.TreatmentUnitGUID;
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Error inserting data into table TreatmentUnit", e);
            }
        }        

        private float calculateAreaFactor(InventoryTreatmentUnit treatmentUnit)
        {
            int plotCountSummarized;
            // The lookup key follows the same rule as summarizeCheckedPlots: the parent guid when
            // present, otherwise the unit's own stand object guid.
            if (treatmentUnit.InventoryStandObjectParentGUID != null)
            {
                plotCountSummarized = _checkedPlots[treatmentUnit.InventoryStandObjectParentGUID.Value];
            }
            else
            {
                plotCountSummarized = _checkedPlots[treatmentUnit.InventoryStandObjectGUID];
            }
            // Returns 0 when the stand has no plots, which also prevents division by zero in the
            // stratum factor.
            if (plotCountSummarized == 0)
            {
                return 0;
            }

            // This is the share of the stand's plots that belong to this treatment unit. For
            // example, 4 of 10 plots gives 0.4.
            double stratumFactor = (double)treatmentUnit.ReferenceUnits.Count / (double)plotCountSummarized;
            double totalInvalidArea = 0;
            double totalArea = 0;
            foreach (InventoryReferenceUnit referenceUnit in treatmentUnit.ReferenceUnits)
            {
                double plotArea = referenceUnit.PlotArea;
                totalInvalidArea += (referenceUnit.ImpedimentFraction ?? 0.0) * plotArea;
                totalArea += plotArea;
            }
            // The plot area that is not impeded; a missing impediment fraction counts as 0.
            double unimpededArea = totalArea - totalInvalidArea;
            // The stratum stand object's representative area is preferred, and the treatment
            // unit's own value is the fallback when that chain is null.
            float representativeArea = (float)(treatmentUnit.Stand?.StratumStandObject?.RepresentativeArea ?? treatmentUnit.RepresentativeArea);
            // The result scales the representative area by the plot share and by the unimpeded
            // fraction. For example, with a share of 0.4, a representative area of 50, and a plot
            // area of 1000 of which 250 is impeded, the factor is 0.4 × 50 × 750 / 1000 = 15.
            return (float)(stratumFactor * representativeArea * unimpededArea / totalArea);
        }

        /// <summary>
        /// Insert the inventory reference unit (as Cell and so on) into the database
        /// </summary>
        private Guid insertCell(dsForest dsTarget, InventoryReferenceUnit inventoryReferenceUnit, Guid referenceUnitGuid, Guid treatmentUnitGuid)
        {
            try
            {
                dsForest.CellRow cellRow = dsTarget.Cell.NewCellRow();
                cellRow.CellGUID = Guid.NewGuid();
                cellRow.TreatmentUnitGUID = treatmentUnitGuid;
                cellRow.ReferenceUnitGUID = referenceUnitGuid;

                // The plot number, as text, serves as the cell's description.
                cellRow.Description = inventoryReferenceUnit.PlotNo.ToString();

                cellRow.CoordinateTypeCode = (int)InventoryCodes.CoordinateType;
                InventoryStandObject s = inventoryReferenceUnit.InventoryTreatmentUnit.Stand;
                // County code comes first from the stratum stand object's stand, then from the
                // plot. If neither exists, the column is left unset.
                if (s?.StratumStandObject?.Stand?.CountyCode != null)
                {
                    cellRow.DirectCountyCode = (int)inventoryReferenceUnit.InventoryTreatmentUnit.Stand.StratumStandObject.Stand.CountyCode.Value;
                }
                else if (inventoryReferenceUnit.Plot != null)
                {
                    cellRow.DirectCountyCode = inventoryReferenceUnit.Plot.CountyCode;
                }

                if (inventoryReferenceUnit.TCoordEast != null)
                {
                    cellRow.GPSEast = inventoryReferenceUnit.TCoordEast.Value;
                }
                if (inventoryReferenceUnit.TCoordNorth != null)
                {
                    cellRow.GpsNorth = inventoryReferenceUnit.TCoordNorth.Value;
                }
            
                dsTarget.Cell.Rows.Add(cellRow);

                return cellRow.CellGUID;
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Error inserting data into table Cell", e);
            }
        }

        /// <summary>
        /// Insert the inventory reference unit into the database
        /// </summary>
        private Guid insertReferenceUnit(dsForest dsTarget, Guid areaGuid, InventoryReferenceUnit inventoryReferenceUnit)
        {
            // importForest already filters out reference units without site data, so this early
            // return with Guid.Empty only matters for other callers. It adds no row and does not
            // count the unit.
            if (inventoryReferenceUnit.IsSiteDataNull())
            {
                return Guid.Empty;
            }

            // The prediction unit is built from a clone of the treatment unit and is used only for
            // the initial ages read on the next lines. Either age stays null when no prediction
            // unit is returned.
            TreatmentUnit tu = inventoryReferenceUnit.InventoryTreatmentUnit.TreatmentUnit.Clone();
            PredictionUnit pu = inventoryReferenceUnit.GetPredictionUnit(tu);
            double? initialAgeTotal = pu?.SiteData.InitialAgeTotal;
            double? initialAgeBH = pu?.Trees.Before.MeanAgeBH;

            dsForest.ReferenceUnitRow forestDbReferenceUnit = dsTarget.ReferenceUnit.NewReferenceUnitRow();

            try
            {
                forestDbReferenceUnit.ReferenceUnitGUID = Guid.NewGuid();

                if (inventoryReferenceUnit.Plot != null)
                {
                    forestDbReferenceUnit.Latitude = inventoryReferenceUnit.Plot.Latitude;                    
                    forestDbReferenceUnit.Altitude = inventoryReferenceUnit.Plot.Altitude;
                }
                if (inventoryReferenceUnit.Plot?.DistanceToCoast != null)
                {
                    forestDbReferenceUnit.DistanceToCoast = inventoryReferenceUnit.Plot.DistanceToCoast.Value;
                }

                List<InventoryReferenceUnitTree> referenceUnitTrees = inventoryReferenceUnit.InventoryReferenceUnitTrees;
                                
                // Only the first tree record is used. Without tree records, EvenAgedCode is 0 and
                // the breast-height age is left for the prediction unit to supply.
                if (referenceUnitTrees?.Count > 0)
                {
                    forestDbReferenceUnit.EvenAgedCode = (int)referenceUnitTrees[0].EvenAgedCode;
                    // A stored breast-height age of 0 is treated as missing, the same as null, so
                    // the sample-tree fallback is used instead.
                    if (referenceUnitTrees[0].MeanAgeBreastHeight != null && referenceUnitTrees[0].MeanAgeBreastHeight != 0.0)
                    {
                        forestDbReferenceUnit.MeanAgeBreastHeight = (float)referenceUnitTrees[0].MeanAgeBreastHeight.Value;
                    }
                    else if (inventoryReferenceUnit.SampleTrees.Any())
                    {
                        // Fallback when no mean breast-height age was given: the average of sample
                        // tree ages, skipping missing ages; 0 when no sample tree has an age.
                        forestDbReferenceUnit.MeanAgeBreastHeight = (float)(inventoryReferenceUnit.SampleTrees.Average(x => x.Age) ?? 0);
                    }
                }
                else
                {
                    forestDbReferenceUnit.EvenAgedCode = 0;
                }

                // The assignment order sets precedence. A predicted breast-height age that is
                // non-null, non-zero and not NaN overwrites the value taken from the tree record
                // above.
                if (initialAgeBH != null && initialAgeBH != 0.0 && !double.IsNaN(initialAgeBH.Value))
                {
                    forestDbReferenceUnit.MeanAgeBreastHeight = (float)initialAgeBH.Value;
                }
                if (initialAgeTotal != null && initialAgeTotal  != 0.0 && !double.IsNaN(initialAgeTotal.Value))
                {
                    forestDbReferenceUnit.MeanAgeTotal = (float)initialAgeTotal.Value;
                }

                List<InventoryReferenceUnitPlant> referenceUnitPlants = inventoryReferenceUnit.InventoryReferenceUnitPlants;

                if (referenceUnitPlants?.Count > 0)
                {
                    // This runs after the predicted total age is assigned, so a plant record's
                    // mean age, when present, overrides the prediction.
                    if (referenceUnitPlants[0].MeanAge != null)
                    {
                        forestDbReferenceUnit.MeanAgeTotal = (float)referenceUnitPlants[0].MeanAge.Value;
                    }

                    if (referenceUnitPlants[0].RegenerationProposal != null)
                    {
                        forestDbReferenceUnit.RegenerationProposal = referenceUnitPlants[0].RegenerationProposal.Value;
                    }

                    if (referenceUnitPlants[0].CleaningProposal != null)
                    {
                        forestDbReferenceUnit.CleaningProposal = referenceUnitPlants[0].CleaningProposal.Value;
                    }
                    
                }

                // As with treatment units, only the year is known, so the date is 1 July of the
                // inventory year.
                forestDbReferenceUnit.Date = new DateTime(inventoryReferenceUnit.InventoryYear, 7, 1);

                // Named properties are copied from the inventory reference unit onto the row. The
                // two-argument calls give the source name first and the differently named target
                // column second.
                PropertyCopier propertyCopier = new PropertyCopier(inventoryReferenceUnit, forestDbReferenceUnit);
                propertyCopier.AddProperty("Damage");                
                propertyCopier.AddProperty("Texture", "TextureCode");                
                propertyCopier.AddProperty("ImpedimentFraction");
                propertyCopier.AddProperty("GroundLayer", "GroundLayerCode");
                propertyCopier.AddProperty("Ditch");
                propertyCopier.AddProperty("DominantSpecies", "DominantSpeciesCode");
                propertyCopier.AddProperty("Peat");
                propertyCopier.AddProperty("VegetationType", "VegetationTypeCode");
                propertyCopier.AddProperty("SoilMoisture", "SoilMoistCode");
                propertyCopier.AddProperty("LateralWaterMovement", "GroundWaterCode");
                propertyCopier.AddProperty("ClimateCode");
                propertyCopier.AddProperty("SiteIndex");
                propertyCopier.AddProperty("SlopeDirection", "SlopeDirectionCode");
                propertyCopier.AddProperty("Slope", "SlopeTypeCode");
                propertyCopier.AddProperty("SoilDepth", "SoilDepthCode");
                
                PropertyCopierReport copyReport = propertyCopier.Copy();

                _importReport.AddReportedReferenceUnit(inventoryReferenceUnit.Name);
                // Each property name in the copy report's DirectDefaultValuesAssigned list is
                // recorded in the import report under this reference unit.
                foreach (string property in copyReport.DirectDefaultValuesAssigned)
                {
                    _importReport.AddReportedReferenceUnitProperty(property);
                }
                
                // This must run after the property copy, because it reads ImpedimentFraction from
                // the row that the copier filled.
                setReferenceUnitPlotAreaAndStems(inventoryReferenceUnit, forestDbReferenceUnit);
             

                // ----- # of small trees
                int smallTreesCodes = 0;
                if (inventoryReferenceUnit.SmallTreesBirch)
                {
                    smallTreesCodes += 4;
                }
                if (inventoryReferenceUnit.SmallTreesPine)
                {
                    smallTreesCodes += 1;
                }
                if (inventoryReferenceUnit.SmallTreesSpruce)
                {
                    smallTreesCodes += 2;
                }
                if (inventoryReferenceUnit.SmallTreesOther)
                {
                    smallTreesCodes += 8;
                }
                forestDbReferenceUnit.SmallTrees = smallTreesCodes;
                forestDbReferenceUnit.Split = false;
                if (inventoryReferenceUnit.Plot?.DistanceToCoast != null)
                {
                    forestDbReferenceUnit.DistanceToCoast = inventoryReferenceUnit.Plot.DistanceToCoast.Value;
                }

                forestDbReferenceUnit.CreatedDate = _importTimeStamp;
                forestDbReferenceUnit.CreatedBy = _userName;
                forestDbReferenceUnit.DataOrigin = (int)InventoryCodes.DataOrigin;
                dsTarget.ReferenceUnit.Rows.Add(forestDbReferenceUnit);

                // ReferenceUnits is counted only after the row is added. importData rolls back
                // when this count stays below 1.
                _importReport.IncreaseItemCount(InventoryImportReport.CountedItems.ReferenceUnits);

            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Error inserting data into table ReferenceUnit", e);
            }

            // The guid is returned so trees, dead trees, treatment history and the cell can all
            // point to this reference unit.
            return forestDbReferenceUnit.ReferenceUnitGUID;
        }

        private void setReferenceUnitPlotAreaAndStems(InventoryReferenceUnit inventoryReferenceUnit, dsForest.ReferenceUnitRow forestDbReferenceUnit)
        {
            // A plot type of 2 maps to GAPPA; every other value, including unknown ones, maps to
            // CIRLULAR.
            if (inventoryReferenceUnit.PlotType == 2)
            {
                forestDbReferenceUnit.PlotTypeCode = (int)ReferenceUnitCodes.PlotType.GAPPA;
            }
            else
            {
                forestDbReferenceUnit.PlotTypeCode = (int)ReferenceUnitCodes.PlotType.CIRLULAR;
            }
            forestDbReferenceUnit.PlotArea = (float)inventoryReferenceUnit.PlotArea;

            // set a totally impeded (= invalid) reference unit to type "not valid"
            if (forestDbReferenceUnit.ImpedimentFraction > 0.9999)
            {
                forestDbReferenceUnit.PlotTypeCode = (int)ReferenceUnitCodes.PlotType.INVALID; ;
            }
        }

        private void insertTreeSamples(dsForest dsTarget, InventoryReferenceUnit referenceUnit, Guid referenceUnitGuid)
        {
        }

        private void insertTrees(dsForest dsTarget, InventoryReferenceUnit referenceUnit, Guid referenceUnitGuid)
        {
            try
            {
                // for each tree, insert a row in Tree table
                foreach (InventoryTree inventoryTree in referenceUnit.Trees)
                {
                    dsForest.TreeRow treeRow = dsTarget.Tree.NewTreeRow();
                    treeRow.TypeCode = (int)inventoryTree.TreeType;
                    treeRow.Stems = (float)1;
                    treeRow.ReferenceUnitGUID = referenceUnitGuid;
                    treeRow.TreeGUID = System.Guid.NewGuid();
                    treeRow.SpeciesCode = (int)inventoryTree.Species;
                    PropertyCopier pc = new PropertyCopier(inventoryTree, treeRow);
                    pc.AddProperty("Species", "SpeciesCode");
                    pc.AddProperty("Diameter");
                    pc.AddProperty("TreeId", "OriginalId");
                    pc.AddProperty("XCoordinate", "GPSEast");
                    pc.AddProperty("YCoordinate", "GPSNorth");                    
                    PropertyCopierReport pcReport = pc.Copy();

                    dsTarget.Tree.Rows.Add(treeRow);
                    _importReport.IncreaseItemCount(InventoryImportReport.CountedItems.Trees);
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Error inserting tree data into table Tree", e);
            }
        }

        private void insertDeadTrees(dsForest dsTarget, InventoryReferenceUnit referenceUnit, Guid referenceUnitGuid)
        {
            try
            {
                // One DeadTree row is added per dead tree, linked to the reference unit. Stems,
                // decay, section diameters and lengths, break height and diameter come through the
                // property copier.
                foreach (InventoryDeadTree inventoryDeadTree in referenceUnit.DeadTrees)
                {
                    dsForest.DeadTreeRow deadTreeRow = dsTarget.DeadTree.NewDeadTreeRow();
                    deadTreeRow.ReferenceUnitGUID = referenceUnitGuid;
                    deadTreeRow.DeadTreeGUID = System.Guid.NewGuid();
                    deadTreeRow.SpeciesCode = (int)inventoryDeadTree.Species;
                    PropertyCopier pc = new PropertyCopier(inventoryDeadTree, deadTreeRow);
                    // The stored position is one higher than the inventory value; for example, 0
                    // becomes 1.
                    deadTreeRow.Position = inventoryDeadTree.Position + 1;
                    pc.AddProperty("Stems");
                    pc.AddProperty("DecayClass");
                    pc.AddProperty("TopDiameter1");
                    pc.AddProperty("TopDiameter2");
                    pc.AddProperty("TopDiameter3");
                    pc.AddProperty("TopDiameter4");
                    pc.AddProperty("PartLength1");
                    pc.AddProperty("PartLength2");
                    pc.AddProperty("PartLength3");
                    pc.AddProperty("PartLength4");
                    pc.AddProperty("HeightToBreak");
                    pc.AddProperty("Diameter");
                    pc.AddProperty("TreeId", "OriginalId");                   

                    PropertyCopierReport pcReport = pc.Copy();

                    dsTarget.DeadTree.Rows.Add(deadTreeRow);
                    _importReport.IncreaseItemCount(InventoryImportReport.CountedItems.DeadTrees);
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Error inserting data into table DeadTree", e);
            }

        }
        

        /// <summary>
        /// Insert the site positions into the database
        /// </summary>
        /// <remarks>
        /// The reason the method is called "position" and the parameter "Position" is
        /// the wording by NFI for this in-data
        /// </remarks>
        private void insertSitePosition(dsForest dsTarget, InventoryReferenceUnit referenceUnit, Guid cellGuid)
        {
            try
            {
                // Site positions hang from the cell rather than the reference unit, so insertCell
                // must run first to supply cellGuid.
                foreach (InventorySitePosition inventoryPosition in referenceUnit.SitePositions)
                {
                    dsForest.SitePositionRow sitePositionRow = dsTarget.SitePosition.NewSitePositionRow();
                    sitePositionRow.CellGUID = cellGuid;
                    sitePositionRow.SitePositionGUID = System.Guid.NewGuid();
                    // A site position without a position type throws on .Value, and the exception
                    // is wrapped below, failing the whole import.
                    sitePositionRow.PositionTypeCode = (int)inventoryPosition.PositionType.Value;
                    sitePositionRow.DirectionCode = 0;
                    dsTarget.SitePosition.Rows.Add(sitePositionRow);
                    //hardcoded 0 for LEFTLOW
                    _importReport.IncreaseItemCount(InventoryImportReport.CountedItems.SitePositions);
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Error inserting data into table SitePosition", e);
            }

        }


        private float calculateSaplingAreaToTreeAreaFactor(InventoryReferenceUnit referenceUnit)
        {
            // The factor stays 1 unless both radii are given and the tree radius is non-zero. In
            // that case, both impediment values are required and missing ones throw.
            if (referenceUnit.PlotRadiusTree != null)
            {
                float plotRadiusTreeSquared = ((float)referenceUnit.PlotRadiusTree.Value) * ((float)referenceUnit.PlotRadiusTree.Value);
                if (plotRadiusTreeSquared > 0)
                {
                    if (referenceUnit.PlotRadiusPlant != null)
                    {
                        float plotRadiusPlantSquared = ((float)referenceUnit.PlotRadiusPlant.Value) * ((float)referenceUnit.PlotRadiusPlant.Value);
                        var vegetationImpediment = referenceUnit.InventoryReferenceUnitPlants?[0]?.Impediment;
                        double? treeImpediment;
                        if (vegetationImpediment != null && (treeImpediment = referenceUnit.ImpedimentFraction) != null)
                        {
                            // The factor is the ratio of unimpeded plot areas. π cancels out, so
                            // squared radii are enough. For example, a tree radius of 10 with tree
                            // impediment 0.2 gives 80, and a plant radius of 5 with no vegetation
                            // impediment gives 25, so the factor is 3.2.
                            double treeArea = plotRadiusTreeSquared * (1.0 - treeImpediment.Value);
                            double vegArea = plotRadiusPlantSquared * (1.0 - vegetationImpediment.Value);
                            return (float)(treeArea / vegArea);
                        }
                        else
                        {
                            // This exception is not wrapped here; it escapes importForest and
                            // makes importData roll back.
                            throw new ArgumentNullException("Impediment or impedimentFraction was not set");
                        }
                    }
                }
            }
            return 1.0f;
        }

        /// <summary>
        /// Insert the main plants into the database
        /// </summary>
        private void insertPlantsMain(dsForest dsTarget, InventoryReferenceUnit referenceUnit, Guid referenceUnitGuid, float saplingAreaToTreeAreaFactor)
        {
            try
            {
                // Main plants are stored as Sapling rows in the Tree table. Their stem count is
                // multiplied by the area factor, so with factor 3.2, 5 stems are stored as 16.
                foreach (InventoryPlantMain inventoryPlantMain in referenceUnit.PlantsMain)
                {
                    dsForest.TreeRow treeRow = dsTarget.Tree.NewTreeRow();
                    treeRow.SpeciesCode = (int)inventoryPlantMain.SpeciesCode;
                    treeRow.TypeCode = (int)TreeType.Sapling;
                    treeRow.ReferenceUnitGUID = referenceUnitGuid;
                    treeRow.OriginalId = inventoryPlantMain.PlantId;
                    if (inventoryPlantMain.Height != null)
                    {
                        treeRow.Height = (float)inventoryPlantMain.Height.Value;
                    }
                    treeRow.TreeGUID = System.Guid.NewGuid();
                    // Multiplying by the area factor expresses the plant count on the same area
                    // basis as the trees of this reference unit.
                    treeRow.Stems = inventoryPlantMain.Stems * saplingAreaToTreeAreaFactor;                    
                    dsTarget.Tree.Rows.Add(treeRow);
                    _importReport.IncreaseItemCount(InventoryImportReport.CountedItems.PlantsMain);
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Error inserting main plant data into table Tree", e);
            }
        }

        /// <summary>
        /// Insert the secondary plants into the database
        /// </summary>
        private void insertPlantsBi(dsForest dsTarget, InventoryReferenceUnit referenceUnit, Guid referenceUnitGuid, float saplingAreaToTreeAreaFactor)
        {
            try
            {
                // Secondary plants are stored as Secondary rows in the Tree table and scaled by
                // the same factor as the main plants.
                foreach (InventoryPlantBi inventoryPlantBi in referenceUnit.PlantsBi)
                {
                    dsForest.TreeRow treeRow = dsTarget.Tree.NewTreeRow();
                    treeRow.SpeciesCode = (int)inventoryPlantBi.SpeciesCode;
                    treeRow.TypeCode = (int)TreeType.Secondary;
                    treeRow.ReferenceUnitGUID = referenceUnitGuid;
                    treeRow.OriginalId = inventoryPlantBi.PlantId;
                    if (inventoryPlantBi.Height != null)
                    {
                        treeRow.Height = (float)inventoryPlantBi.Height.Value;
                    }
                    treeRow.TreeGUID = System.Guid.NewGuid();
                    
                    treeRow.Stems = inventoryPlantBi.Stems * saplingAreaToTreeAreaFactor;                    

                    dsTarget.Tree.Rows.Add(treeRow);
                    _importReport.IncreaseItemCount(InventoryImportReport.CountedItems.PlantsBi);
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Error inserting secondary plant data into table Tree", e);
            }
        }

        /// <summary>
        /// Gets the import report.
        /// </summary>
        /// <value>The import report.</value>
        public InventoryImportReport ImportReport
        {
            // Returns null before the first DoWork; afterwards it reports the latest run,
            // including a cancelled or failed one.
            get
            {
                return _importReport;
            }
        }

        
        [Obsolete]
        private int TreatmentTypeCodeReplace(int typeCode)
        {
            int typeCodeReplace;
            switch (typeCode)
            {
                case 2:
                    typeCodeReplace = (int)TreatmentType.Cleaning;
                    break;

                case 3:
                    typeCodeReplace = (int)TreatmentType.Thinning;
                    break;

                case 6:
                    typeCodeReplace = (int)TreatmentType.SoilPreparation;
                    break;

                    case 9:
                    typeCodeReplace = (int)TreatmentType.Fencing;
                    break;

                default:
                    typeCodeReplace = typeCode;
                    break;
            }


            return typeCodeReplace;
        }
        // BEGIN LongRunningOperationBase implementation 


        /// <summary>
        /// The number of treatment unit plus 1 (the one for writing to database after reading all TUs) is used as number of big steps
        /// </summary>
        public override int NumberOfBigSteps
        {
            get
            {
                // One step is counted per treatment unit read, plus one for the final database
                // write; units in error are counted even though they are not read.
                return _checkedTreatmentUnits + 1;
            }
        }

        /// <summary>
        /// Call to do work asynchronously
        /// </summary>
        public override void DoWork()
        {
            // The boolean result is discarded. Callers read ImportReport.SuccessfullyFinished and
            // UserAbort to learn the outcome, and exceptions propagate from here.
            importData();
        }

        private bool OnProgressChanged()
        {
            // The base method returns true when a cancel has been requested. That result is
            // recorded as UserAbort on the report before being passed on, so a cancel is visible
            // in the report after the rollback.
            bool orgValue = base.OnProgressChanged();
            if (orgValue)
            {
                _importReport.UserAbort = true;
            }
            return orgValue;
        }

        // END LongRunningOperationBase implementation
    }
}
