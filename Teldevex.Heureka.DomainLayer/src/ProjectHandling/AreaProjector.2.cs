/*
 * Projects a forest area to a given date and stores the result as a new area in the database.
 * Every treatment unit is first grown in memory to the projection date, and any supplied treatment
 * proposals that fall on or before that date are applied along the way. One read-committed
 * transaction then copies the area tree, the stand register and its stand objects, reference
 * units, treatment units, cells, trees and, if asked, map polygons, each under fresh GUIDs. Each
 * copy step returns an old-to-new GUID dictionary that later steps use to rewrite foreign keys, so
 * the steps must run in the order Project calls them. Source rows gather in one shared dsForest
 * and new rows in another, and any exception, a user cancel included, rolls the whole transaction
 * back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling {
    /// <summary>
    /// Class that projects an area into the future
    /// </summary>
    public class AreaProjector : ILongRunningOperation, IBackgroundOperation {
        /// <summary>
        /// Chunk size passed to Split whenever a key set becomes IN (...) lists for source queries,
        /// so no single query carries the whole key set.
        /// </summary>
        private const int BLOCKSIZE = 100;

        /// <summary>
        /// Set by DoWork to the GUID of the new root area once Project returns. It keeps its
        /// default Guid.Empty if Project throws.
        /// </summary>
        public Guid AreaProduced;

        private IProject _project;
        private DBBase _db;
        private Area _area;
        private DateTime _date;
        private string _newAreaName;
        /// <summary>
        /// Proposals keyed by treatment unit GUID, or null. Project removes from each collection
        /// every proposal dated after the projection date, so the caller's collections are changed.
        /// projectStandObjects also tests this field for null or empty to decide whether stand
        /// object mean age is aged by elapsed time.
        /// </summary>
        private IDictionary<Guid, TreatmentProposalCollection> _treatmentProposals;
        /// <summary>
        /// When true, step 6 clones the GIS polygons of the copied treatment units.
        /// </summary>
        private bool _copyMaps;
        /// <summary>
        /// When false, the overstorey strategy of the cloned harvest control table is forced to
        /// Leave. When true, the table's own setting is kept.
        /// </summary>
        private bool _removeOverstorey;

        public event EventHandler<StatusEventArgs> StatusChanged;
        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;
        /// <summary>
        /// Becomes true only after a WorkChanged handler has set Cancel at a checkpoint. Project
        /// then throws, and the transaction, if already open, is rolled back.
        /// </summary>
        public bool Cancelled { get; private set; }

        /// <summary>
        /// Only stores the arguments. No work or database access happens until DoWork or Project is
        /// called.
        /// </summary>
        public AreaProjector(IProject project, DBBase db, Area area, DateTime date, string newAreaName, IDictionary<Guid, TreatmentProposalCollection> treatmentProposals, bool copyMaps, bool removeOverstorey) {
            this._project = project;
            this._db = db;
            this._area = area;
            this._date = date;
            this._newAreaName = newAreaName;
            this._treatmentProposals = treatmentProposals;
            this._copyMaps = copyMaps;
            this._removeOverstorey = removeOverstorey;
        }

        /// <summary>
        /// Fixed count of major steps reported to progress displays. It does not change with the
        /// options chosen.
        /// </summary>
        public int NumberOfBigSteps {
            get { return 8; }
        }

        /// <summary>
        /// Entry point for background execution. It runs Project, keeps the new root GUID in
        /// AreaProduced and lets any exception, the cancel exception included, reach the caller.
        /// </summary>
        public void DoWork() {
            AreaProduced = this.Project();
        }

        /// <summary>
        /// Returns the GUID of the new root area. Step 1 grows units in memory before the
        /// transaction is opened, so a cancel at the first checkpoint throws with nothing to roll
        /// back. From the try block onward, every insert shares one transaction that commits only
        /// at the end.
        /// </summary>
        public Guid Project() {
            //Step 1: Project treatment units
            StatusChanged?.Invoke(this, new StatusEventArgs(@"", 0));
            // The harvest category is used through Clone(), and only that clone receives the
            // overstorey setting below. The production category is used as GetDefault returns it.
            var harvestControlCategory = ControlCategory.GetDefault(_project, ControlCategoryType.Harvest).Clone();
            var productionConCat = ControlCategory.GetDefault(_project, ControlCategoryType.Production);

            if(! _removeOverstorey) {
                // The treatment model table is taken from the cloned harvest category, so the
                // Leave strategy applies to every unit grown with this engine.
                var harvestControlTable = (TreatmentModelControlTable)harvestControlCategory.GetControlTable(typeof (TreatmentModelControlTable), overrideIfNoSpecific: true);
                harvestControlTable.RemoveExistingOverstorey = RemoveExistingOverstoreyStrategy.Leave;
            }

            // The forest domain template named "Active" is loaded here; its EvaluateForestDomains
            // groups the area's treatment units by domain.
            var forestDomain = ProjectItemLoader<ForestDomainTemplate>.FindItem(_project, "Active", true);
            
            // setup if user wants to cancel
            var progressChangedArgs = new CancelEventArgs();
            // Raises WorkChanged with one shared CancelEventArgs. If a handler has set Cancel, it
            // marks Cancelled and throws a plain Exception, which inside the try block triggers
            // the rollback and rethrow.
            Func<bool> checkForCancel = () => {
                WorkChanged?.Invoke(this, progressChangedArgs);

                if(progressChangedArgs.Cancel) {
                    Cancelled = true;
                    throw new Exception("Cancelled by user");
                }

                return progressChangedArgs.Cancel;
            };

            var treatmentUnits = _area.AllTreatmentUnitInfos;
            var treatmentUnitsPerForestDomain = forestDomain.EvaluateForestDomains(_project, treatmentUnits, false);
            IDictionary<Guid, ForestDomain> forestDomainPerTreatmentUnitGuid = new Dictionary<Guid, ForestDomain>();

            foreach(var kvp in treatmentUnitsPerForestDomain) {
                foreach(var tu in kvp.Value) {
                    // A unit listed under several domains keeps the first domain met. The
                    // ContainsKey test stops Dictionary.Add from throwing on the later duplicates.
                    if(!forestDomainPerTreatmentUnitGuid.ContainsKey(tu.Guid)) {
                        forestDomainPerTreatmentUnitGuid.Add(tu.Guid, kvp.Key);
                    }
                }
            }

            checkForCancel();
            StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Projecting_treatment_units));

            StormConfigurationHandler.ClearCache();
            TreatmentUnitEngine engine = null;
            engine = new TreatmentUnitEngine(harvestControlCategory, productionConCat);
            PeriodHandler.UpdateSimulationParametersStrategic(false);

            // The engine is initialized for every unit, even those whose current date is already
            // after the projection date and so are not grown.
            foreach(var treatmentUnit in _area.AllTreatmentUnitsEnumerable) {
                var regenerationSpecification = harvestControlCategory.GetControlTable<TreatmentModelControlTable>().GetRegenerationSpecificationForTreatmentUnit(treatmentUnit);
                engine.Initialize(treatmentUnit, regenerationSpecification, new double[1], true, false);

                //Only project if the projection date is not before the treatment unit's current date
                if(!(_date < treatmentUnit.CurrentDate)) {
                    TreatmentProposalCollection treatmentProposals;

                    // Proposals are applied only when a collection exists for this unit's GUID;
                    // without one the unit is just grown.
                    if(_treatmentProposals != null && _treatmentProposals.TryGetValue(treatmentUnit.TreatmentUnitGuid, out treatmentProposals)) {
                        // A proposal is removed when the date of its treatment year's period is
                        // strictly after _date. One whose period date equals _date stays, because
                        // CompareTo must be greater than zero to remove it.
                        treatmentProposals.RemoveAll(item => treatmentUnit.DateForPeriod(item.TreatmentYear).CompareTo(_date) > 0);

                        //Add the proposals to the treatment unit and apply them
                        treatmentUnit.AddTreatmentProposal(TreatmentProposalSource.Generated, treatmentProposals);
                        // A fresh manager is built for each unit that has proposals; it applies
                        // only proposals stored under the Generated source.
                        var manager = new TreatmentProposalManager(false, true, new List<double>(), false,
                                                                   false, false, false, null);
                        manager.ApplyTreatmentProposals(treatmentUnit, harvestControlCategory, productionConCat, TreatmentProposalSource.Generated, false);
                    }

                    // The growth span runs from the unit's current date to the projection date,
                    // adjusted by SeasonCalculator before Grow uses it.
                    var years = SeasonCalculator.GetAdjustedYears(treatmentUnit.CurrentDate, _date);
                    engine.Grow(treatmentUnit, years, true, true);
                    // The Generated proposals added above are taken off the unit after growth. The
                    // null-conditional skips units that have no proposal store.
                    treatmentUnit.TreatmentProposals?.Remove(TreatmentProposalSource.Generated);
                }
            }

            // One user name and one timestamp are taken here and stamped on every row created
            // below, so all new records share the same creation stamp.
            var creationUserName = Environment.UserName;
            var creationDate = DateTime.Now;
            // dsForestSource collects every source table loaded during the copy. dsForestTarget
            // holds the new rows that the adapters write.
            var dsForestSource = new dsForest();
            var dsForestTarget = new dsForest();

            //Step 2: Create a new area
            var tx = _db.BeginTransaction(IsolationLevel.ReadCommitted);

            // Everything from here to Commit runs inside the transaction. Any exception, a user
            // cancel included, reaches the catch, is rolled back and is rethrown.
            try {
                checkForCancel();

                //Write progress
                StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Creating_a_new_area_for_the_projection));
                // duplicateArea fills this map recursively with old-to-new GUIDs for the root area
                // and all its descendants.
                var areaRemapping = new Dictionary<Guid, Guid>();
                // Guid.Empty as parent gives the new root a null parent. _newAreaName becomes its
                // description, and when it is null duplicateArea falls back to the old
                // description.
                var newAreaGuid = duplicateArea(_db, tx, dsForestTarget, _area, Guid.Empty, _newAreaName, areaRemapping, creationDate, creationUserName);

                //CAUTION! Do not forget to change this method when changing Area!!! Also Description and such should be taken care of in a better manner!
                //So copy to a new place...
                foreach(var areaGuids in areaRemapping.Keys.Split(BLOCKSIZE)) {
                    // areaRemapping holds at least the root, so this loop runs at least once. Each
                    // pass loads source AREA rows into dsForestSource, and Update on
                    // dsForestTarget writes the area rows built by duplicateArea.
                    var areaGuidSet = guidStringify(areaGuids);

                    using(var adapter = _db.BuildDbAdapter(tx, $"SELECT * FROM AREA WHERE AREAGUID IN ({areaGuidSet})")) {
                        adapter.Fill(dsForestSource);
                        adapter.Update(dsForestTarget);
                    }
                }

                //Find appropriate stand register id from which to select appropriate stand objects
                int? standRegisterId = null;

                // The first treatment unit that has stand object data supplies the register id.
                // When no unit has any, the id stays null and projectStandObjects returns an empty
                // map.
                foreach(var treatmentUnit in _area.AllTreatmentUnits) {
                    if(treatmentUnit.StandObjectData != null) {
                        standRegisterId = treatmentUnit.StandObjectData.StandRegisterId;
                        break;
                    }
                }

                checkForCancel();

                // The status text names register creation only when a register will be cloned;
                // otherwise an empty status is sent, so progress still advances.
                if(standRegisterId != null) {
                    StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Creating_new_stand_register));
                } else
                    StatusChanged?.Invoke(this, new StatusEventArgs(""));

                //Found a valid stand register to clone
                var standObjectRemapping = projectStandObjects(_db, tx, dsForestSource, dsForestTarget, _area, standRegisterId, _date, creationUserName, creationDate);
                checkForCancel();

                //Step 3: Clone referenceunits
                StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Creating_new_reference_units, 3));
                // Both collections are keyed by reference unit GUID. Dictionary.Add throws if two
                // prediction units share one reference unit, which aborts and rolls back the
                // projection.
                var predictionUnitLookup = new Dictionary<Guid, PredictionUnit>();
                var referenceUnitGuids = new HashSet<Guid>();

                foreach(var treatmentUnit in _area.AllTreatmentUnitsEnumerable) {
                    foreach(var predictionUnit in treatmentUnit.PredictionUnits) {
                        referenceUnitGuids.Add(predictionUnit.ReferenceUnitGuid);
                        predictionUnitLookup.Add(predictionUnit.ReferenceUnitGuid, predictionUnit);
                    }
                }

                // Builds new reference unit rows from the grown prediction units. Its old-to-new
                // map is needed by treatment history, cells and trees below.
                var referenceUnitRemapping = projectReferenceUnits(_db, tx, dsForestSource, dsForestTarget, _date, referenceUnitGuids, predictionUnitLookup, creationUserName, creationDate);
                checkForCancel();

                //Step 4: Clone treatment units
                StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Creating_new_treatment_units));
                // Treatment units need the area, stand object and reference unit maps. The last is
                // used for treatment history rows, which are keyed by reference unit.
                var treatmentUnitRemapping = projectTreatmentUnits(_db, tx, dsForestSource, dsForestTarget, _area, _date, areaRemapping.Keys, areaRemapping, standObjectRemapping, referenceUnitRemapping, creationUserName, creationDate);
                StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Creating_new_cells));
                // Cells reference both a reference unit and a treatment unit, so this must follow
                // steps 3 and 4.
                projectCells(_db, tx, dsForestSource, dsForestTarget, predictionUnitLookup, referenceUnitRemapping, treatmentUnitRemapping);
                checkForCancel();

                //Step 5: Clone trees
                StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Creating_new_trees));
                ISet<string> treatmentUnitsWithWaitingSaplingsSkipped;
                // Trees are written from the grown prediction units. The out set gathers
                // descriptions of units whose waiting saplings were left out.
                projectTrees(_db, tx, dsForestTarget, predictionUnitLookup, referenceUnitRemapping, out treatmentUnitsWithWaitingSaplingsSkipped);

                //Write warning about exclusion of skipped trees
                foreach(string tu in treatmentUnitsWithWaitingSaplingsSkipped) {
                    OutputWindow.OutputWarning(string.Format("The stand '{0}' was initialized with saplings that didn't reach activation age before end of projection. " +
                                               "These saplings will not be saved in the projected stand.", tu));
                }

                //Step 6: Copy tables from "loose" treatmentunits 
                if(_copyMaps) {
                    StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Copying_maps));
                    copyMapsToProjection(_db, tx, dsForestSource, treatmentUnitRemapping);
                } else
                    StatusChanged?.Invoke(this, new StatusEventArgs(""));

                //Step 7: There!
                checkForCancel();
                // Commit happens only after the last cancel check passes. The returned GUID is the
                // new root area's, which DoWork stores in AreaProduced.
                tx.Commit();
                StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Done));
                return newAreaGuid;
            } catch(Exception) {
                // The bare throw rethrows the original exception with its stack trace after the
                // rollback.
                if(tx != null)
                    tx.Rollback();

                throw;
            }
        }

        /// <summary>
        /// Joins GUIDs as quoted, comma-separated literals for an IN clause. Two GUIDs a and b give
        /// 'a','b', and an empty sequence gives an empty string.
        /// </summary>
        private static string guidStringify(IEnumerable<Guid> guids) {
            return string.Join(",", guids.Select(guid => string.Format("'{0}'", guid)));
        }

        /// <summary>
        /// Same output as the other overload, but each item is first mapped to a GUID by
        /// getGuidFunc; cells use it with prediction units.
        /// </summary>
        private static string guidStringify<T>(IEnumerable<T> col, Func<T, Guid> getGuidFunc) {
            return string.Join(",", col.Select(t => string.Format("'{0}'", getGuidFunc(t))));
        }

        /// <summary>
        /// Adds a named parameter, turning null into DBNull.Value, because ADO.NET does not send a
        /// null Value as SQL NULL.
        /// </summary>
        private static void addParameter(IDbCommand command, string name, object value) {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// Copies the reference units named in newReferenceUnitGuids. Each new row starts as a
        /// column copy of the source row. Values from the grown prediction unit and its site data
        /// then overwrite it, and it gets a new GUID. Every loaded source row must have an entry in
        /// predictionUnitLookup, or the indexer throws. Returns the old-to-new reference unit map.
        /// </summary>
        private static Dictionary<Guid, Guid> projectReferenceUnits(DBBase db, IDbTransaction tx, dsForest dsSource, dsForest dsTarget, DateTime date, HashSet<Guid> newReferenceUnitGuids, Dictionary<Guid, PredictionUnit> predictionUnitLookup, string createdBy, DateTime creationDate) {
            //Lookup table from the ipakregion to copy...
            db.BuildDbAdapter(tx, "SELECT * FROM IPAKREGION").Fill(dsSource);

            // IPAKREGION rows are loaded into dsSource only. Removing this constraint from the
            // target table lets new reference unit rows be added without matching region rows in
            // dsTarget. ConstraintCollection.Remove throws if no constraint has that name.
            dsTarget.ReferenceUnit.Constraints.Remove("FK_IpakRegion_ReferenceUnit");
            // The 1=0 query returns no rows. The adapter is kept for the single Update that writes
            // all new rows once the loop finishes.
            var referenceUnitAdapter = db.BuildDbAdapter(tx, "SELECT * FROM REFERENCEUNIT WHERE 1=0");
            referenceUnitAdapter.Fill(dsTarget);

            // Source rows are loaded block by block into dsSource; the loop below then walks all
            // of them together.
            foreach(var newReferenceUnitGuidPart in newReferenceUnitGuids.Split(BLOCKSIZE)) {
                var guidListSql = guidStringify(newReferenceUnitGuidPart);

                using(var adapter = db.BuildDbAdapter(tx, $"SELECT * FROM REFERENCEUNIT WHERE REFERENCEUNITGUID IN ({guidListSql})")) {
                    adapter.Fill(dsSource);
                }
            }

            var remapping = new Dictionary<Guid, Guid>();

            foreach(dsForest.ReferenceUnitRow source in dsSource.ReferenceUnit.Rows) {
                // Throws KeyNotFoundException if a loaded reference unit has no prediction unit in
                // the lookup.
                var pu = predictionUnitLookup[source.ReferenceUnitGUID];
                var si = pu.SiteData;
                var target = (dsForest.ReferenceUnitRow)dsTarget.ReferenceUnit.NewReferenceUnitRow();

                //Start copying and massaging data
                copyProperties(target, source);

                // Values set from here on overwrite the columns just copied. Nullable site values
                // are written only when present; otherwise the source row's value stays.
                target.Altitude = (float)si.Altitude;
                target.CreatedBy = createdBy;
                target.CreatedDate = creationDate;
                target.ClimateCode = (int)si.Climate;

                if(si.Damage.HasValue)
                    target.Damage = (short)si.Damage.Value;

                if(pu.DataOrigin != DataOrigin.Undefined)
                    target.DataOrigin = (int)pu.DataOrigin;

                target.DataTypeCode = (int)pu.DataType;

                if(si.DistanceToCoast.HasValue)
                    target.DistanceToCoast = si.DistanceToCoast.Value;

                target.Ditch = si.Ditch;
                target.DominantSpeciesCode = (int)si.SiteIndexSpecies;
                // Even-aged comes from the first entry of BeforeArray, not from the current
                // period.
                target.EvenAgedCode = (int)pu.BeforeArray[0].EvenAged;

                if(si.FieldEstimatedBasalArea.HasValue)
                    target.FieldEstimatedBasalArea = (float)si.FieldEstimatedBasalArea.Value;

                if(si.GroundLayer.HasValue)
                    target.GroundLayerCode = (int)si.GroundLayer.Value;

                if(si.GroundWater.HasValue)
                    target.GroundWaterCode = (int)si.GroundWater.Value;

                if(si.Humidity.HasValue)
                    target.Humidity = (short)si.Humidity.Value;

                if(si.ImpedimentFraction.HasValue)
                    target.ImpedimentFraction = (float)si.ImpedimentFraction.Value;

                // The reference unit is dated to the projection date, and the mean ages below come
                // from the trees' After state.
                target.Date = date;
                target.Latitude = (float)si.Latitude;
                target.MaturityClassCode = (int)si.MaturityClass;
                target.MeanAgeBreastHeight = (float)pu.Trees.After.MeanAgeBH;
                target.MeanAgeTotal = (float)pu.Trees.After.MeanAgeTotal;

                if(si.InitialMeanHeightArithmetic.HasValue)
                    target.MeanHeightArithmetic = (float)si.InitialMeanHeightArithmetic.Value;

                target.Peat = si.Peat;
                target.PlotArea = (float)pu.PlotArea;
                // The GUID copied from the source is replaced here, before the remapping entry is
                // recorded.
                target.ReferenceUnitGUID = Guid.NewGuid();
                target.PlotTypeCode = (int)pu.After.PlotType;

                if(pu.RegenerationProposal.HasValue)
                    target.RegenerationProposal = (int)pu.RegenerationProposal.Value;

                if(pu.CleaningProposal != null)
                    target.CleaningProposal = pu.CleaningProposal.ToIpakCode();

                if(si.SeedTrees.HasValue)
                    target.SeedTrees = si.SeedTrees.Value;

                // After SiteIndex, SiteIndex2 gets the index of the other main species, rounded to
                // a whole number. A pine-dominant site stores the spruce index, and any other
                // dominant species stores the pine index, so 23.6 becomes 24.
                target.SiteIndex = (float)si.SiteIndex;

                //Guard this for forests that haven't been updated with SQL
                if(si.SiteIndexSpecies == SpeciesGroupCode.Pine)
                    target.SiteIndex2 = (float)Math.Round(si.SiteIndexSpruce, 0);
                else
                    target.SiteIndex2 = (float)Math.Round(si.SiteIndexPine, 0);

                if(si.SiteIndexH.HasValue)
                    target.SiteIndexH = (float)si.SiteIndexH.Value;

                if(si.SlopeDirection.HasValue)
                    target.SlopeDirectionCode = (int)si.SlopeDirection.Value;

                if(si.Slope.HasValue)
                    target.SlopeTypeCode = (int)si.Slope.Value;

                if(si.SoilDepth.HasValue)
                    target.SoilDepthCode = (int)si.SoilDepth.Value;

                target.SoilMoistCode = (int)si.SoilMoistCode;
                target.Split = si.Split;

                if(si.Texture.HasValue)
                    target.TextureCode = (int)si.Texture.Value;

                //Same as FieldEstimatedBasalArea?
                if(si.FieldEstimatedBasalArea.HasValue)
                    target.TotalBasalArea = (float)si.FieldEstimatedBasalArea.Value;

                target.VegetationTypeCode = (int)si.VegetationTypeCode;

                if(si.Surface.HasValue)
                    target.Surface = (int)si.Surface.Value;

                if(si.SoilBearingCapacity.HasValue)
                    target.SoilBearingCapacity = (int)si.SoilBearingCapacity.Value;

                //Add to remapping table and then add the target row
                remapping.Add(source.ReferenceUnitGUID, target.ReferenceUnitGUID);
                // The map is filled before the row is added, and one Update after the loop writes
                // every new row.
                dsTarget.ReferenceUnit.AddReferenceUnitRow(target);
            }

            referenceUnitAdapter.Update(dsTarget);
            return remapping;
        }

        /// <summary>
        /// Builds new treatment unit rows from the in-memory units of the area, not from the loaded
        /// TREATMENTUNIT rows. It then copies their external info, treatment history and neighbour
        /// relations under the remapped keys. Each unit's area must be in areaRemapping, and any
        /// stand object it names must be in standObjectRemapping, or the indexers throw. Returns
        /// the old-to-new treatment unit map.
        /// </summary>
        private static Dictionary<Guid, Guid> projectTreatmentUnits(DBBase db, IDbTransaction tx, dsForest dsSource, dsForest dsTarget, Area area, DateTime date, IEnumerable<Guid> areaGuids, IDictionary<Guid, Guid> areaRemapping, IDictionary<Guid, Guid> standObjectRemapping, IDictionary<Guid, Guid> referenceUnitRemapping, string createdBy, DateTime creationDate) {
            var treatmentUnitAdapter = db.BuildDbAdapter(tx, "SELECT * FROM TREATMENTUNIT WHERE 1=0");
            treatmentUnitAdapter.Fill(dsTarget);

            foreach(var areaGuidArray in areaGuids.Split(BLOCKSIZE)) {
                var areaGuidSql = guidStringify(areaGuidArray);

                using(var adapter = db.BuildDbAdapter(tx, $"SELECT * FROM TREATMENTUNIT WHERE AREAGUID IN ({areaGuidSql})")) {
                    adapter.Fill(dsSource);
                }
            }

            var remapping = new Dictionary<Guid, Guid>();

            //Clone all treatment units from the source
            foreach(var treatmentUnit in area.AllTreatmentUnitsEnumerable) {
                var target = (dsForest.TreatmentUnitRow)dsTarget.TreatmentUnit.NewTreatmentUnitRow();
                target.Area = (float)treatmentUnit.Area;
                target.AreaFactor = (float)treatmentUnit.AreaFactor;
                // Every unit's area has to be in the duplicated area tree; the indexer throws
                // otherwise.
                target.AreaGUID = areaRemapping[treatmentUnit.AreaGuid];
                target.CreatedBy = createdBy;
                target.CreatedDate = creationDate;
                // The new unit takes the projection date only if it has moved past period 0 and
                // that date is later than its own. A unit still at period 0 keeps its date.
                // DateFrom always keeps the original date.
                target.Date = treatmentUnit.CurrentPeriod > 0 && date > treatmentUnit.Date ? date : treatmentUnit.Date;
                target.DateFrom = treatmentUnit.Date;
                target.Description = treatmentUnit.Description;
                target.IsCircular = treatmentUnit.IsCircular;
                target.IsSamplePlot = treatmentUnit.IsSamplePlot;
                target.OwnerType = (int)treatmentUnit.OwnerType;
                target.SetAsideType = (int)treatmentUnit.SetAsideType;

                // The is test is true only for a non-null Guid, so units without a parent leave
                // the column null. The loop after this one points it at the parent's copy.
                if(treatmentUnit.ParentTreatmentUnitGuid is Guid)
                    target.SetAsideWithinTreatmentUnit = (Guid)treatmentUnit.ParentTreatmentUnitGuid;

                // A stand object is linked only when data exists with a non-empty GUID. That GUID
                // must have been cloned by projectStandObjects.
                if(treatmentUnit.StandObjectData != null && treatmentUnit.StandObjectData.Guid != Guid.Empty)
                    target.StandObjectGuid = standObjectRemapping[treatmentUnit.StandObjectData.Guid];

                target.TreatmentUnitGUID = Guid.NewGuid();

                dsTarget.TreatmentUnit.AddTreatmentUnitRow(target);
                remapping.Add(treatmentUnit.TreatmentUnitGuid, target.TreatmentUnitGUID);
            }

            // A set-aside unit is pointed at the copy of its parent unit once every unit has one.
            foreach(dsForest.TreatmentUnitRow target in dsTarget.TreatmentUnit.Rows)
                if(!target.IsNull("SetAsideWithinTreatmentUnit") && remapping.ContainsKey(target.SetAsideWithinTreatmentUnit))
                    target.SetAsideWithinTreatmentUnit = remapping[target.SetAsideWithinTreatmentUnit];

            // Treatment units are written before the external info, history and neighbour rows
            // that refer to them.
            treatmentUnitAdapter.Update(dsTarget);

            //Clone dependent values
            var treatmentUnitExternalInfoAdapter = db.BuildDbAdapter(tx, "SELECT * FROM TREATMENTUNITEXTERNALINFO WHERE 1=0");
            treatmentUnitExternalInfoAdapter.Fill(dsTarget);

            // Neighbour rows are fetched in the same batches. A neighbour GUID outside this area
            // has no copy, so that relation is not carried over further down.
            foreach(var treatmentUnitGuids in remapping.Keys.Split(BLOCKSIZE)) {
                // Both queries use the same block of old treatment unit GUIDs and load into
                // dsSource.
                var treatmentUnitGuidSql = guidStringify(treatmentUnitGuids);

                using(var adapter = db.BuildDbAdapter(tx, $"SELECT * FROM TREATMENTUNITEXTERNALINFO WHERE TREATMENTUNITGUID IN ({treatmentUnitGuidSql})")) {
                    adapter.Fill(dsSource);
                }

                using(
                    var adapter =
                        db.BuildDbAdapter(tx, $"SELECT * FROM TREATMENTUNITNEIGHBOUR WHERE TREATMENTUNITGUID IN ({treatmentUnitGuidSql})")) {
                    adapter.Fill(dsSource);
                }
            }

            // Each external info row is copied whole, then pointed at the new treatment unit.
            foreach(dsForest.TreatmentUnitExternalInfoRow source in dsSource.TreatmentUnitExternalInfo.Rows) {
                var target = (dsForest.TreatmentUnitExternalInfoRow)dsTarget.TreatmentUnitExternalInfo.NewTreatmentUnitExternalInfoRow();
                copyProperties(target, source);
                target.TreatmentUnitGuid = remapping[source.TreatmentUnitGuid];
                dsTarget.TreatmentUnitExternalInfo.AddTreatmentUnitExternalInfoRow(target);
            }

            treatmentUnitExternalInfoAdapter.Update(dsTarget);

            //Treatment history
            var historyAdapter = db.BuildDbAdapter(tx, "SELECT * FROM TREATMENTHISTORY WHERE 1=0");
            historyAdapter.Fill(dsTarget);

            // History rows belong to reference units, so they are fetched with the reference unit
            // map's keys rather than the treatment unit keys.
            foreach(var referenceUnitGuidsArray in referenceUnitRemapping.Keys.Split(BLOCKSIZE)) {
                var referenceUnitGuidSql = guidStringify(referenceUnitGuidsArray);

                using(var adapter = db.BuildDbAdapter(tx, $"SELECT * FROM TREATMENTHISTORY WHERE REFERENCEUNITGUID IN ({referenceUnitGuidSql})")) {
                    adapter.Fill(dsSource);
                }
            }

            // Each copied history row gets a new GUID and the remapped reference unit; all other
            // columns come from copyProperties.
            foreach(dsForest.TreatmentHistoryRow source in dsSource.TreatmentHistory.Rows) {
                var target = dsTarget.TreatmentHistory.NewTreatmentHistoryRow();
                copyProperties(target, source);
                target.ReferenceUnitGUID = referenceUnitRemapping[source.ReferenceUnitGUID];
                target.TreatmentHistoryGUID = Guid.NewGuid();
                dsTarget.TreatmentHistory.AddTreatmentHistoryRow(target);
            }

            historyAdapter.Update(dsTarget);

            //Copy relations (neighbours)
            var treatmentUnitNeighbourAdapter = db.BuildDbAdapter(tx, "SELECT * FROM TREATMENTUNITNEIGHBOUR WHERE 1=0");
            treatmentUnitNeighbourAdapter.Fill(dsTarget);

            // Both ends of a relation are remapped. The source side always maps because rows were
            // fetched by these units' GUIDs.
            foreach(dsForest.TreatmentUnitNeighbourRow source in dsSource.TreatmentUnitNeighbour.Rows) {
                if(!remapping.ContainsKey(source.TreatmentUnitNeighbourGuid))
                    continue;

                var target = dsTarget.TreatmentUnitNeighbour.NewTreatmentUnitNeighbourRow();
                target.TreatmentUnitGuid = remapping[source.TreatmentUnitGuid];
                target.TreatmentUnitNeighbourGuid = remapping[source.TreatmentUnitNeighbourGuid];
                target.CommonBorderLength = source.CommonBorderLength;
                dsTarget.TreatmentUnitNeighbour.AddTreatmentUnitNeighbourRow(target);
            }

            treatmentUnitNeighbourAdapter.Update(dsTarget);

            return remapping;
        }

        /// <summary>
        /// Copies the cells of the prediction units in the lookup, then their site positions. The
        /// source cells are found by CELLGUID equal to the prediction unit GUID, and the new cells
        /// get fresh GUIDs. Every copied cell's reference unit and treatment unit must be present
        /// in the given maps.
        /// </summary>
        private static void projectCells(DBBase db, IDbTransaction tx, dsForest dsSource, dsForest dsTarget, Dictionary<Guid, PredictionUnit> predictionUnitLookup, Dictionary<Guid, Guid> referenceUnitRemapping, Dictionary<Guid, Guid> treatmentUnitRemapping) {
            var cellAdapter = db.BuildDbAdapter(tx, "SELECT * FROM CELL WHERE 1=0");
            cellAdapter.Fill(dsTarget);

            foreach(var predictionUnitGuids in predictionUnitLookup.Values.Split(BLOCKSIZE)) {
                var predictionUnitGuidSql = guidStringify(predictionUnitGuids, p => p.PredictionUnitGuid);

                // CELLGUID is matched against PredictionUnitGuid, so a cell is found only if it
                // shares its prediction unit's GUID.
                using(var adapter = db.BuildDbAdapter(tx, $"SELECT * FROM CELL WHERE CELLGUID IN ({predictionUnitGuidSql})")) {
                    adapter.Fill(dsSource);
                }
            }

            //Create cells for the predictionunits in question
            var remapping = new Dictionary<Guid, Guid>();

            foreach(dsForest.CellRow srcCell in dsSource.Cell.Rows) {
                var target = dsTarget.Cell.NewCellRow();

                target.CellGUID = Guid.NewGuid();
                target.CoordinateTypeCode = srcCell.CoordinateTypeCode;
                target.Description = srcCell.Description;
                target.DirectCountyCode = srcCell.DirectCountyCode;

                // GPS values are copied only when not null, since the typed getters would throw on
                // a null column; the new row keeps null otherwise.
                if(!srcCell.IsGPSEastNull())
                    target.GPSEast = srcCell.GPSEast;

                if(!srcCell.IsGpsNorthNull())
                    target.GpsNorth = srcCell.GpsNorth;

                // Both indexers throw if a loaded cell's reference unit or treatment unit was not
                // copied earlier.
                target.ReferenceUnitGUID = referenceUnitRemapping[srcCell.ReferenceUnitGUID];
                target.TreatmentUnitGUID = treatmentUnitRemapping[srcCell.TreatmentUnitGUID];

                dsTarget.Cell.AddCellRow(target);
                remapping.Add(srcCell.CellGUID, target.CellGUID);
            }

            cellAdapter.Update(dsTarget);

            //Copy the site position tables
            var sitePositionAdapter = db.BuildDbAdapter(tx, "SELECT * FROM SITEPOSITION WHERE 1=0");
            sitePositionAdapter.Fill(dsTarget);
            // The source rows are loaded in blocks for the cells copied above.
            foreach(var cellGuids in remapping.Keys.Split(BLOCKSIZE)) {
                // Parameter names are numbered by position in the block, so three cells give
                // "@cell0, @cell1, @cell2". The loop below sets each value by the same index,
                // keeping names and GUIDs paired.
                var names = cellGuids.Select((cellGuid, i) => "@cell" + i).ToArray();
                var command = db.BuildCommand(tx, $"SELECT * FROM SITEPOSITION WHERE CELLGUID IN ({string.Join(", ", names)})", names);
                for(int i = 0; i < names.Length; i++)
                    ((IDbDataParameter)command.Parameters[i]).Value = cellGuids[i];
                db.BuildDbAdapter(tx, command, false).Fill(dsSource);
            }

            foreach(dsForest.SitePositionRow srcSitePosition in dsSource.SitePosition.Rows) {
                var target = dsTarget.SitePosition.NewSitePositionRow();
                // Site positions are copied column by column and moved to the new cell through the
                // cell map built above.
                target.CellGUID = remapping[srcSitePosition.CellGUID];
                target.DirectionCode = srcSitePosition.DirectionCode;
                target.Distance = srcSitePosition.Distance;
                target.MaturityClassCode = srcSitePosition.MaturityClassCode;
                target.PositionTypeCode = srcSitePosition.PositionTypeCode;
                dsTarget.SitePosition.AddSitePositionRow(target);
            }

            sitePositionAdapter.Update(dsTarget);
        }

        /// <summary>
        /// Writes one TREE row for each tree of each prediction unit that is still standing in its
        /// current period, under the new reference unit. The trees come from the grown in-memory
        /// prediction units, not from database rows. Units whose waiting saplings were left out are
        /// reported by description in the out set.
        /// </summary>
        private static void projectTrees(DBBase db, IDbTransaction tx, dsForest dsTarget, Dictionary<Guid, PredictionUnit> predictionUnitLookup, Dictionary<Guid, Guid> referenceUnitRemapping, out ISet<string> treatmentUnitsWithWaitingSaplingsSkipped) {
            //NOTE: Not adding saplings that are currently initialized with Activation Age over the projection year due to unable to present them in any way
            var treeAdapter = db.BuildDbAdapter(tx, "SELECT * FROM TREE WHERE 1=0");
            treeAdapter.Fill(dsTarget);
            treatmentUnitsWithWaitingSaplingsSkipped = new HashSet<string>();

            foreach(var kvp in predictionUnitLookup) {
                var predictionUnit = kvp.Value;
                // currentPeriod indexes the residual category and plot type arrays below, so all
                // values are taken for the projected state.
                var currentPeriod = predictionUnit.CurrentPeriod;
                var newReferenceUnitGuid = referenceUnitRemapping[predictionUnit.ReferenceUnitGuid];

                foreach(var tree in predictionUnit.Trees) {
                    // A tree is skipped when it has no residual stems, is flagged dead, or fails
                    // the validity check for the current period.
                    if(tree.StemsResidual <= 0 || tree.TreeType.HasFlag(TreeType.Dead) || !tree.IsValidAndNotRemoved(false, currentPeriod)) {
                        continue;
                    }

                    // A tree whose residual category has the WaitingSapling bit in the current
                    // period is left out, and its unit's description is recorded for the warning.
                    if((tree.TreeCategoryResidualArray[currentPeriod] & TreeCategory.WaitingSapling) > 0) {
                        treatmentUnitsWithWaitingSaplingsSkipped.Add(predictionUnit.TreatmentUnit.Description);
                        continue;
                    }

                    var target = dsTarget.Tree.NewTreeRow();
                    target.ReferenceUnitGUID = newReferenceUnitGuid;

                    //Age is only valid for sapling stands
                    if(predictionUnit.BeforeArray[currentPeriod].PlotType.HasFlag(PlotTypes.Trees))
                        target.Age = tree.AgeBH;

                    target.Diameter = tree.Diameter;
                    target.GPSEast = tree.GPSEast;
                    target.GPSNorth = tree.GPSNorth;
                    target.Height = tree.Height;
                    target.OriginalId = tree.OriginalId;
                    target.SpeciesCode = (int)tree.Species;
                    // Stems and type come from the residual values, which are the state after the
                    // current period's treatments; the type is converted to the external format.
                    target.Stems = tree.StemsResidual;
                    target.TreeGUID = Guid.NewGuid();
                    target.TreeOrigin = (int)tree.TreeOrigin;
                    target.TypeCode = (int)Tree.ToExternalFormat(tree.TreeTypeResidual);
                    dsTarget.Tree.AddTreeRow(target);
                }
            }

            // All new trees are written with one Update after both loops.
            treeAdapter.Update(dsTarget);
        }

        /// <summary>
        /// Copies every public readable and writable property from source to destination by
        /// reflection. Names ending in "Row" are skipped, along with Item and ItemArray. If the row
        /// type has an Is&lt;Name&gt;Null method, the value is copied only when that method returns
        /// false, because a typed DataSet getter throws on a null column. Key columns are copied
        /// too, so callers overwrite them afterwards.
        /// </summary>
        private static void copyProperties<T>(T destination, T source) {
            var type = typeof(T);

            foreach(var pi in type.GetProperties()) {
                //Only copy the properties that can be written. Skip the rowerror
                if(!pi.Name.EndsWith("Row") && !pi.Name.Equals("Item") && !pi.Name.Equals("ItemArray") && pi.CanRead && pi.CanWrite) {
                    var isNullMethodName = "Is" + pi.Name + "Null";
                    var mi = type.GetMethod(isNullMethodName);

                    if(mi != null) {
                        if(!(bool)mi.Invoke(source, null)) {
                            pi.SetValue(destination, pi.GetValue(source));
                        }
                    } else {
                        //If no explicit "Is" method exists, add the value since there are no DBNull objects present in this library and it's considered valid
                        pi.SetValue(destination, pi.GetValue(source));
                    }
                }
            }
        }


        /// <summary>
        /// Clone the stand registers used. Possibly subject to updates, depending on how the data can be changed
        /// Currently only supports one single table, but this could also be replaced with a general mechanism
        /// Could be designed similar to XmlIO with entries that define how to write the clones to disk...
        /// </summary>
        private Dictionary<Guid, Guid> projectStandObjects(DBBase db, IDbTransaction tx, dsForest dsSource, dsForest dsTarget, Area area, int? standRegisterId, DateTime projectionDate, string createdBy, DateTime creationDate) {
            var standObjectGuidRemapping = new Dictionary<Guid, Guid>();
            
            if(standRegisterId != null) {
                //Nested table part @ information
                var nintTargetAdapter = db.BuildDbAdapter(tx, "SELECT * FROM STANDREGISTER WHERE 1=0");
                var standRegisterColumnAliasTargetAdapter = db.BuildDbAdapter(tx, "SELECT * FROM STANDREGISTERCOLUMNALIAS WHERE 1=0");
                nintTargetAdapter.Fill(dsTarget);
                standRegisterColumnAliasTargetAdapter.Fill(dsTarget);

                //Clone the stand register entry
                var nintSourceAdapter = db.BuildDbAdapter(tx, $"SELECT * FROM STANDREGISTER WHERE STANDREGISTERID = {standRegisterId}");
                var standRegisterColumnAliasSourceAdapter = db.BuildDbAdapter(tx, $"SELECT * FROM STANDREGISTERCOLUMNALIAS WHERE STANDREGISTERID = {standRegisterId}");

                nintSourceAdapter.Fill(dsSource);
                standRegisterColumnAliasSourceAdapter.Fill(dsSource);

                // Only the first register row is used; if the id matches no row, nothing is
                // cloned.
                if(dsSource.StandRegister.Rows.Count > 0) {
                    var registerRow = (dsForest.StandRegisterRow)dsSource.StandRegister.Rows[0];
                    // Text columns go in as parameters. CreatedDate uses the sortable "s" format,
                    // such as 2000-01-31T13:45:00, and the trailing SELECT @@identity returns the
                    // id of the inserted row.
                    var insertNintStatement
                        = $"INSERT INTO STANDREGISTER (Description, DataUsage, Note, CreatedDate, CreatedBy, Filename, NCUnitsCreated) VALUES (@description, {registerRow.DataUsage}, @note, '{creationDate:s}', @createdBy, '{null}', '{registerRow.NCUnitsCreated}') SELECT @@identity";

                    var insertNintCommand = db.BuildCommand(insertNintStatement);
                    insertNintCommand.Transaction = tx;
                    addParameter(insertNintCommand, "@description", registerRow.Description);
                    addParameter(insertNintCommand, "@note", registerRow.Note);
                    addParameter(insertNintCommand, "@createdBy", createdBy);
                    // ExecuteScalar returns the identity as a numeric value, which Convert.ToInt32
                    // turns into the new register id.
                    int newNint = Convert.ToInt32(insertNintCommand.ExecuteScalar());

                    //Similarly refilled with all new and interesting values
                    nintTargetAdapter = db.BuildDbAdapter(tx, $"SELECT * FROM STANDREGISTER WHERE STANDREGISTERID = {newNint}");
                    nintTargetAdapter.Fill(dsTarget);

                    foreach(dsForest.StandRegisterColumnAliasRow source in dsSource.StandRegisterColumnAlias.Rows) {
                        var target = dsTarget.StandRegisterColumnAlias.NewStandRegisterColumnAliasRow();
                        copyProperties(target, source);
                        // Each alias row keeps the source values but points at the new register
                        // id.
                        target.StandRegisterId = newNint;
                        dsTarget.StandRegisterColumnAlias.AddStandRegisterColumnAliasRow(target);
                    }

                    standRegisterColumnAliasSourceAdapter.Update(dsTarget);

                    var standObjectTargetAdapter = db.BuildDbAdapter(tx, "SELECT * FROM STANDOBJECT WHERE 1=0");
                    standObjectTargetAdapter.Fill(dsTarget);

                    //Read all the stand objects that correspond to the specified stand register id
                    var standObjectSourceAdapter = db.BuildDbAdapter(tx, $"SELECT * FROM STANDOBJECT WHERE STANDREGISTERID = {standRegisterId.Value}");
                    standObjectSourceAdapter.Fill(dsSource);
                    var projectedStandObjectsLookup = new Dictionary<Guid, dsForest.StandObjectRow>();

                    foreach(dsForest.StandObjectRow source in dsSource.StandObject.Rows) {
                        // Time from the source stand object's date to the projection date; used
                        // below to age MeanAge.
                        var deltaDate = projectionDate - source.Date;
                        var target = dsTarget.StandObject.NewStandObjectRow();
                        copyProperties(target, source);

                        //Copy array values too...
                        target.ItemArray = (object[])source.ItemArray.Clone();
                        // After the ItemArray clone every column equals the source row. The
                        // register id, dates and GUID set below are therefore the only differences
                        // until writeNewStandObjectValues runs.
                        target.StandRegisterId = newNint;
                        target.Date = projectionDate;
                        target.CreateDate = creationDate;

                        // Mean age is aged by elapsed time only when no proposals were supplied;
                        // 730 days adds 730 / 365 = 2.0 years.
                        if(_treatmentProposals == null || _treatmentProposals.Count == 0) {
                            target.MeanAge += (deltaDate.TotalDays / 365.0d);
                        }

                        var newGuid = Guid.NewGuid();
                        // At this point target.StandObjectGuid still holds the copied source GUID,
                        // so the map runs from old to new GUID.
                        standObjectGuidRemapping.Add(target.StandObjectGuid, newGuid);
                        target.StandObjectGuid = newGuid;
                        
                        dsTarget.StandObject.AddStandObjectRow(target);  //Just add the row here... 
                        // Keyed by source GUID, so writeNewStandObjectValues can find rows through
                        // the in-memory units' stand object GUIDs.
                        projectedStandObjectsLookup.Add(source.StandObjectGuid, target);
                    }

                    // Projected values are written into the rows before Update, so they are saved
                    // with the inserts. Geometry is copied only after the stand objects exist.
                    writeNewStandObjectValues(projectedStandObjectsLookup, area);
                    standObjectTargetAdapter.Update(dsTarget);
                    copyStandObjectGeometry(db, tx, dsSource, dsTarget, standObjectGuidRemapping);
                }
            }

            return standObjectGuidRemapping;
        }

        /// <summary>
        /// Overwrites each stand object row with the projected state of the treatment unit that
        /// refers to it. The indexer throws if a unit's stand object was not among the cloned rows.
        /// When several units share one stand object, each pass overwrites the plain fields and the
        /// last unit's values remain.
        /// </summary>
        private static void writeNewStandObjectValues(Dictionary<Guid/*So*/, dsForest.StandObjectRow> standObjectRows, Area area) {
            foreach(var tu in area.AllTreatmentUnits) {
                //Stand objects only exist for reached areas that are "forest" in nature
                if(tu.StandObjectData != null) {
                    var so = standObjectRows[tu.StandObjectData.Guid];

                    // Per-species values are read from the first SpeciesData of the unit's After
                    // result.
                    var concreteSpeciesData = tu.Result.After<SpeciesData>().First();
                    var forestData = tu.After;

                    so.Altitude = (float)tu.SiteData.Altitude;
                    so.AreaFactor = (float)tu.AreaFactor;
                    so.BasalArea = (float)forestData.BasalArea;

                    //Compare with before value as well...
                    so.MeanDiameterTotal = Math.Max(forestData.MeanDiameterDGVAll, so.MeanDiameterTotal);

                    // MeanDiameterTotal, MeanAge and MeanHeightTotal only rise. The larger of the
                    // projected and the current row value is kept, so a row age of 40 and a
                    // projected 38.5 stays 40. Sapling plots compare the main sapling age instead
                    // of the total mean age.
                    if(tu.GetPlotTypes().HasFlag(PlotTypes.Saplings)) {
                        //Force selection of mean sapling age to avoid mean age total to choose the age of 50m2 trees when it should be 5 m2 TP
                        so.MeanAge = Math.Max(forestData.MeanAgeMainSaplings, so.MeanAge);
                    } else {
                        so.MeanAge = Math.Max(forestData.MeanAgeTotal, so.MeanAge);
                    }

                    // Height follows the same rule and keeps the larger of projected and existing
                    // values.
                    so.MeanHeightTotal = Math.Max(tu.After.MeanHeightAll, so.MeanHeightTotal);

                    //Year treatment has taken place
                    int currentPeriod = tu.CurrentPeriod;

                    // Find returns -1 when no treatment of that type is recorded, and then the
                    // year column is left as copied. Otherwise the year is the unit's starting
                    // year plus the years GetYear gives for the periods between that treatment and
                    // the current period.
                    int fertIndex = tu.Treatments.Find(TreatmentType.Fertilization);
                    if(fertIndex != -1) {
                        so.LastFertilizationYear = tu.Date.Year + (int)tu.GetYear(currentPeriod - fertIndex);
                    }

                    // The treatment types are combined into one flags value for a single Find
                    // call.
                    int finalFelIndex = tu.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
                    if(finalFelIndex != -1) {
                        so.LastFinalFellingYear = tu.Date.Year + (int)tu.GetYear(currentPeriod - finalFelIndex);
                    }

                    int regenIndex = tu.Treatments.Find(TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration);
                    if(regenIndex != -1) {
                        so.LastRegenerationYear = tu.Date.Year + (int)tu.GetYear(currentPeriod - regenIndex);
                    }

                    int thinningIndex = tu.Treatments.Find(TreatmentType.Thinning);
                    if(thinningIndex != -1) {
                        so.LastThinningYear = tu.Date.Year + (int)tu.GetYear(currentPeriod - thinningIndex);
                    }

                    //So-specific values
                    so.MeanDiameter_Aspen = concreteSpeciesData.MeanDiameter[SpeciesGroupCode.Aspen];
                    // The mean diameter and height columns are each read from the first
                    // SpeciesData by species group.
                    so.MeanDiameter_Beech = concreteSpeciesData.MeanDiameter[SpeciesGroupCode.Beech];
                    so.MeanDiameter_Birch = concreteSpeciesData.MeanDiameter[SpeciesGroupCode.Birch];
                    so.MeanDiameter_Contorta = concreteSpeciesData.MeanDiameter[SpeciesGroupCode.Contorta];
                    so.MeanDiameter_Larch = concreteSpeciesData.MeanDiameter[SpeciesGroupCode.Larch];
                    so.MeanDiameter_Oak = concreteSpeciesData.MeanDiameter[SpeciesGroupCode.Oak];
                    so.MeanDiameter_OtherBroadleaf = concreteSpeciesData.MeanDiameter[SpeciesGroupCode.OtherBroadleaf];
                    so.MeanDiameter_Pine = concreteSpeciesData.MeanDiameter[SpeciesGroupCode.Pine];
                    so.MeanDiameter_SouthernBroadleaf = concreteSpeciesData.MeanDiameter[SpeciesGroupCode.SouthernBroadleaf];
                    so.MeanDiameter_Spruce = concreteSpeciesData.MeanDiameter[SpeciesGroupCode.Spruce];
                    so.MeanHeight_Aspen = concreteSpeciesData.MeanHeight[SpeciesGroupCode.Aspen];
                    so.MeanHeight_Beech = concreteSpeciesData.MeanHeight[SpeciesGroupCode.Beech];
                    so.MeanHeight_Birch = concreteSpeciesData.MeanHeight[SpeciesGroupCode.Birch];
                    so.MeanHeight_Contorta = concreteSpeciesData.MeanHeight[SpeciesGroupCode.Contorta];
                    so.MeanHeight_Larch = concreteSpeciesData.MeanHeight[SpeciesGroupCode.Larch];
                    so.MeanHeight_Oak = concreteSpeciesData.MeanHeight[SpeciesGroupCode.Oak];
                    so.MeanHeight_OtherBroadleaf = concreteSpeciesData.MeanHeight[SpeciesGroupCode.OtherBroadleaf];
                    so.MeanHeight_Pine = concreteSpeciesData.MeanHeight[SpeciesGroupCode.Pine];
                    so.MeanHeight_SouthernBroadleaf = concreteSpeciesData.MeanHeight[SpeciesGroupCode.SouthernBroadleaf];
                    so.MeanHeight_Spruce = concreteSpeciesData.MeanHeight[SpeciesGroupCode.Spruce];
                    so.DiameterType = (int)1; //Actual information regarding diameter type is not available here... (Grundyta eller DGV)

                    //Proportions
                    so.Proportion_Aspen = proportionForSpecies(forestData, concreteSpeciesData, SpeciesGroupCode.Aspen);
                    // Each of the ten species groups gets its share from proportionForSpecies, so
                    // the measure used depends on the plot types.
                    so.Proportion_Beech = proportionForSpecies(forestData, concreteSpeciesData, SpeciesGroupCode.Beech);
                    so.Proportion_Birch = proportionForSpecies(forestData, concreteSpeciesData, SpeciesGroupCode.Birch);
                    so.Proportion_Contorta = proportionForSpecies(forestData, concreteSpeciesData, SpeciesGroupCode.Contorta);
                    so.Proportion_Larch = proportionForSpecies(forestData, concreteSpeciesData, SpeciesGroupCode.Larch);
                    so.Proportion_Oak = proportionForSpecies(forestData, concreteSpeciesData, SpeciesGroupCode.Oak);
                    so.Proportion_OtherBroadleaf = proportionForSpecies(forestData, concreteSpeciesData, SpeciesGroupCode.OtherBroadleaf);
                    so.Proportion_Pine = proportionForSpecies(forestData, concreteSpeciesData, SpeciesGroupCode.Pine);
                    so.Proportion_SouthernBroadleaf = proportionForSpecies(forestData, concreteSpeciesData, SpeciesGroupCode.SouthernBroadleaf);
                    so.Proportion_Spruce = proportionForSpecies(forestData, concreteSpeciesData, SpeciesGroupCode.Spruce);
                }
            }
        }

        /// <summary>
        /// Chooses a basis for the species share. Basal area excluding overstorey is used when the
        /// plot type includes BasalArea and that total is positive. Stem count is used when it
        /// includes Saplings and stems are positive, and volume excluding overstorey otherwise. A
        /// species basal area of 6 out of 20 gives 0.3.
        /// </summary>
        private static float proportionForSpecies(ForestData forestData, SpeciesData speciesData, SpeciesGroupCode speciesGroup) {
            //Select between basal area, stems or volume, depending on the plot type
            if(forestData.PlotTypes.HasFlag(PlotTypes.BasalArea) && forestData.BasalAreaExclOverstorey > 0) {
                return (float)(forestData.SpeciesBasalAreaExclOverstorey[speciesGroup] / forestData.BasalAreaExclOverstorey);
            } else if(forestData.PlotTypes.HasFlag(PlotTypes.Saplings) && forestData.NoOfStems > 0) {
                return (float)(speciesData.NoOfStems[speciesGroup] / forestData.NoOfStems);
            }

            // Zero total volume returns 0 instead of dividing by zero.
            return forestData.VolumeExclOverstorey > 0 ? (float)(speciesData.VolumeExclOverstorey[speciesGroup] / forestData.VolumeExclOverstorey) : 0;
        }

        /// <summary>
        /// Copies the shape and layer rows of every cloned stand object, pointing each copy at its
        /// new stand object. It must run after the stand objects are written, since the new rows
        /// refer to them.
        /// </summary>
        private static void copyStandObjectGeometry(DBBase db, IDbTransaction tx, dsForest dsSource, dsForest dsTarget, Dictionary<Guid, Guid> standObjectRemapping) {
            //Preload adapters to ensure fill operations work
            var soShapeAdapter = db.BuildDbAdapter(tx, "SELECT * FROM STANDOBJECTSHAPE WHERE 1=0");
            var soLayerAdapter = db.BuildDbAdapter(tx, "SELECT * FROM STANDOBJECTLAYER WHERE 1=0");
            soShapeAdapter.Fill(dsTarget);
            soLayerAdapter.Fill(dsTarget);

            //Load the source stand object shapes
            foreach(var soGuids in standObjectRemapping.Keys.Split(BLOCKSIZE)) {
                // Both queries reuse the same block of old stand object GUIDs and load into
                // dsSource.
                var soGuidSql = guidStringify(soGuids);

                using(var adapter = db.BuildDbAdapter(tx, $"SELECT * FROM STANDOBJECTSHAPE WHERE STANDOBJECTGUID IN ({soGuidSql})")) {
                    adapter.Fill(dsSource);
                }

                using(var adapter = db.BuildDbAdapter(tx, $"SELECT * FROM STANDOBJECTLAYER WHERE STANDOBJECTGUID IN ({soGuidSql})")) {
                    adapter.Fill(dsSource);
                }
            }

            //Just copy/update the remapped stand object guids in both layer and shape before writing them...
            foreach(dsForest.StandObjectShapeRow source in dsSource.StandObjectShape.Rows) {
                var target = dsTarget.StandObjectShape.NewStandObjectShapeRow();
                copyProperties(target, source);
                // The indexer cannot miss here, because the rows were loaded by this map's own
                // keys.
                target.StandObjectGuid = standObjectRemapping[source.StandObjectGuid];
                dsTarget.StandObjectShape.AddStandObjectShapeRow(target);
            }

            soShapeAdapter.Update(dsTarget);

            //Same for layers...
            foreach(dsForest.StandObjectLayerRow source in dsSource.StandObjectLayer.Rows) {
                var target = dsTarget.StandObjectLayer.NewStandObjectLayerRow();
                copyProperties(target, source);
                target.StandObjectGuid = standObjectRemapping[source.StandObjectGuid];
                dsTarget.StandObjectLayer.AddStandObjectLayerRow(target);
            }

            soLayerAdapter.Update(dsTarget);
        }

        /// <summary>
        /// Duplicate an area that is visible to the user along with all of its descendants.
        /// Treatment proposals does not matter since these have been taken care of when using the area projector already.
        /// 
        /// CAUTION!!
        /// Remap areas created outside the specified start area preserve their parent id, but have a new guid (should they? Check ReadWrite for how this is done)
        /// </summary>
        private static Guid duplicateArea(DBBase db, IDbTransaction tx, dsForest dsTarget, Area area, Guid parent, string description,  Dictionary<Guid, Guid> areaRemapping, DateTime creationDate, string createdBy) {
            var areaAdapter = db.BuildDbAdapter(tx, "SELECT * FROM AREA WHERE 1=0");
            areaAdapter.Fill(dsTarget);

            var targetRow = (dsForest.AreaRow)dsTarget.Area.NewAreaRow();
            targetRow.AreaGUID = Guid.NewGuid();
            // Only the top call passes a description; children pass null and keep their own.
            targetRow.Description = description ?? area.Description;

            // A missing size is stored as a database null instead of a number.
            if(area.Size != null) {
                targetRow.Area = (float)area.Size;
            } else {
                targetRow.SetAreaNull();
            }

            targetRow.ImportSource = (int)area.ImportSource;
            targetRow.HasInventoryYears = area.HasInventoryYears;
            targetRow.CreatedDate = creationDate;
                  
            if(parent != Guid.Empty) {
                targetRow.ParentAreaGUID = parent;
            } else {
                targetRow.SetParentAreaGUIDNull();
            }

            // IsRoot comes from the source area, not from whether a parent GUID was set above.
            targetRow.IsRoot = area.IsRoot();

            targetRow.SamplingType = (int)area.SamplingTypeCode;
            targetRow.CreatedBy = createdBy;
            dsTarget.Area.Rows.Add(targetRow);
            areaRemapping.Add(area.AreaGuid, targetRow.AreaGUID);

            //Clone the descendants of this area
            foreach(Area childArea in area.Children) {
                // The return value is ignored; each child's entry already lives in areaRemapping.
                duplicateArea(db, tx, dsTarget, childArea, targetRow.AreaGUID, null, areaRemapping, creationDate, createdBy);
            }

            return targetRow.AreaGUID;
        }

        /// <summary>
        /// Copies the code to create the new shape via geometry::STGeomFromText function and simply clones the value
        /// with a new TreatmentUnitGuid
        /// </summary>
        private static void copyMapsToProjection(DBBase db, IDbTransaction tx, dsForest dsSource, Dictionary<Guid, Guid> treatmentUnitRemapping) {
            foreach(var treatmentUnitGuids in treatmentUnitRemapping.Keys.Split(BLOCKSIZE)) {
                var treatmentUnitGuidSql = guidStringify(treatmentUnitGuids);

                using(var adapter = db.BuildDbAdapter(tx, $"SELECT * FROM GIS_POLYGON_NEW WHERE TREATMENTUNITGUID IN ({treatmentUnitGuidSql})")) {
                    adapter.Fill(dsSource);
                }
            }

            // Each group becomes one multi-row INSERT, so the shape parameter list of a statement
            // stays as small as its group.
            foreach(var rows in dsSource.GIS_Polygon_New.Rows.Cast<dsForest.GIS_Polygon_NewRow>().Split(10)) {
                insertShapeClones(db, tx, rows, treatmentUnitRemapping);
            }
        }

        private static void insertShapeClones(DBBase db, IDbTransaction tx, IEnumerable<dsForest.GIS_Polygon_NewRow> rowsToClone, Dictionary<Guid, Guid> treatmentUnitRemapping) {
            var insertStatement = new StringBuilder();
            insertStatement.AppendLine("INSERT INTO Gis_Polygon_New VALUES");
            var shapes = new List<string>();

            Func<dsForest.GIS_Polygon_NewRow, string> concreteInsertCreator = row => {
                var newGuid = treatmentUnitRemapping[row.TreatmentUnitGuid];
                var castObjectId = row.IsObjectIdNull() ? "NULL" : row.ObjectId.ToString();
                // shapes.Count before the Add gives the next index, so parameter names match the
                // list order.
                var shapeParameter = "@shape" + shapes.Count;
                shapes.Add(Convert.ToString(row.Shape));

                return $"('{newGuid}',geometry::STGeomFromText({shapeParameter}, 0), {castObjectId})";
            };

            // string.Join runs the lambda for every row, so the shapes list is full before the
            // parameters are added below.
            insertStatement.Append(string.Join(",", rowsToClone.Select(concreteInsertCreator)));
            var insertCommand = db.BuildCommand(tx, insertStatement.ToString());

            // One parameter is added per shape collected, with names matching those placed in the
            // statement text.
            for(int index = 0; index < shapes.Count; index++)
                addParameter(insertCommand, "@shape" + index, shapes[index]);

            insertCommand.ExecuteNonQuery();
        }
    }
}
