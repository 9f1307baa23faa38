using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.Interpolation;
using Teldevex.Heureka.DomainLayer.Import;
using Teldevex.Heureka.DomainLayer.LandUse;
using Teldevex.Heureka.DomainLayer.NatureConservation;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.LowProductive;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization;
using Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling;
using Teldevex.Heureka.DomainLayer.TreatmentModel.NatureConservation;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using HMath = Teldevex.Heureka.BaseLayer.HeurekaMath.HMath;

namespace Teldevex.Heureka.DomainLayer
{
    /// <summary>
    /// A class that performs transformations of a TreatmentUnit
    /// </summary>
    public class TreatmentUnitEngine
    {
        /// <summary>
        /// Database connection details. When this is non-null and the regeneration model type is
        /// Database, initEngine builds a DatabaseRegenerationSimulator; otherwise it uses the
        /// height-model simulator.
        /// </summary>
        private readonly DBInfo _dbInfo;

        /// <summary>
        /// Configuration holds all input data for performing transformations
        /// </summary>
        private IControlCategory _controlCategory;

        /// <summary>
        /// Configuration holds the domain control table, which holds the data concerning the domain transformation model
        /// </summary>
        private readonly IControlCategory _domainCategory;

        /// <summary>
        /// Some tests need a TreatmentUnitEngine for regeneration, but does not want mortality assignments
        /// </summary>
        private readonly bool _skipMortalityAssignment;

        /// <summary>
        /// Production is an object that calculates growth
        /// </summary>        
        private Production _production;

        /// <summary>
        /// Set regeneration simulator type
        /// </summary>
        private IRegenerationSimulator _plantSimulator;

        /// <summary>
        /// Chosen once in initEngine by createCleaningSimulator: Hugin cleaning when configured,
        /// otherwise Heureka cleaning.
        /// </summary>
        private ICleaningSimulator _cleaningSimulator;
        /// <summary>
        /// Rebuilt from the current thinning configuration at the start of every Thin call, so it
        /// is null until the first thinning.
        /// </summary>
        private IThinningSimulator _thinningSimulator;
        /// <summary>
        /// Chosen once in initEngine from the selection-felling configuration: LOEriksson, Hugin,
        /// or the old Hugin simulator for any other model.
        /// </summary>
        private ThinningSimulatorBase _selectionSimulator;
        /// <summary>
        /// Assigns ages in Initialize, and again there when updateTreesAndSaplings reports that
        /// plots changed from saplings to trees.
        /// </summary>
        private AgeInitializer _ageInitializer;
        private LandUseAssigner _landUseAssigner;
        /// <summary>
        /// Read from the Production object in initEngine, which throws when it is missing, so other
        /// members dereference it without checks.
        /// </summary>
        private TreatmentModelControlTable _trmtModelConfig;
        private ProductionModelControlTable _prodModConfig;
        /// <summary>
        /// Stays null when no domain category is given. Every felling method checks it for null
        /// before it retains trees or creates high stumps.
        /// </summary>
        private NatureConservationControlTable _nvControlTable;
        /// <summary>
        /// Defaults to true and is read and written only through DoInGrowth.
        /// </summary>
        private bool _doIngrowth = true;

        /// <summary>
        /// Chains to the full constructor with no domain category and no database info, and with
        /// mortality assignment enabled. Without a domain category the nature conservation table
        /// stays null, so fellings skip retention and high stumps.
        /// </summary>
        public TreatmentUnitEngine(IControlCategory us)
            : this(us, null, null)
        { }

        /// <summary>
        /// Same as the single-argument form, but a non-null domain category must hold a
        /// NatureConservationControlTable, or initEngine throws.
        /// </summary>
        public TreatmentUnitEngine(IControlCategory us, IControlCategory domainCategory) : this(us, domainCategory, null)
        { }

        /// <summary>
        /// Mortality assignment stays enabled. A non-null dbInfo lets the Database regeneration
        /// model use its database simulator.
        /// </summary>
        public TreatmentUnitEngine(IControlCategory us, IControlCategory domainCategory, DBInfo dbInfo) : this(us, domainCategory, dbInfo, false)
        { }

        public TreatmentUnitEngine(IControlCategory us, IControlCategory domainCategory, DBInfo dbInfo,
            bool skipMortalityAssignment)
        {
            // _dbInfo and _domainCategory must be assigned before initEngine runs, because it
            // reads both to choose the regeneration simulator and to load the nature conservation
            // table.
            _dbInfo = dbInfo;
            _domainCategory = domainCategory;
            initEngine(us);
            _skipMortalityAssignment = skipMortalityAssignment;
            // Proposals are looked up in tu.TreatmentProposals under this key by every proposal
            // helper. Callers can switch it to read another proposal source.
            TreatmentProposalSource = TreatmentProposalSource.StandRegister;
        }

        /// <summary>
        /// A control category holds all control tables for production model and DLL transitions
        /// </summary>
        public IControlCategory ISetting
        {
            get
            {
                // Returns the category that was last passed to initEngine.
                return _controlCategory;
            }
            set
            {
                // Re-runs initEngine, which replaces the Production object, the control tables and
                // the regeneration, cleaning and selection simulators. The domain category and
                // database info stay as they were at construction.
                initEngine(value);
            }
        }

        public IControlCategory DomainSetting
        {
            // Fixed at construction and used only when initEngine loads the nature conservation
            // table.
            get
            {
                return _domainCategory;
            }
        }

        /// <summary>
        /// The current simulation year for the tu
        /// </summary>
        protected AgeSettingType AgeSetting { get; set; }

        /// <summary>
        /// Copied onto the regeneration simulator before each regeneration. In Initialize, a true
        /// value also forces the initial soil preparation and regeneration treatments to be
        /// recorded.
        /// </summary>
        public bool SaveInitialRegenerationTreatment { get; set; }

        /// <summary>
        /// Which treatment proposals should be checked?
        /// </summary>
        public TreatmentProposalSource TreatmentProposalSource { get; set; }

        /// <summary>
        /// Initializes the unit and then regenerates it at the start. Stand-object regeneration
        /// runs first when allowed. Immediate prediction-unit proposals end the method when they
        /// are applied. Otherwise each plot of maturity class up to D2 is regenerated if it has a
        /// regeneration layer or is bare, and the unit-level regeneration treatments are recorded
        /// at the end.
        /// </summary>
        public void Initialize(TreatmentUnit tu, RegenerationSpecification specification, IList<double> yearsToStartPeriod, bool regenerateEmptyPlots = true,
         bool treatmentProposalsApplied = false)
        {
            // treatmentProposalsApplied is passed as keepOverstorey, so when proposals drive the
            // run the configured overstorey removal is not set up.
            Initialize(tu, treatmentProposalsApplied, false);

            var fromStandObject = false;
            // Runs before the proposal branch, so a unit can be regenerated from its stand object
            // and still have its prediction-unit proposals applied.
            if (regenerateFromStandObject(tu, _trmtModelConfig.ConiferCriteria))
            {
                simulateInitialRegenerationFromStandObject(tu, yearsToStartPeriod, specification);
                fromStandObject = true;
            }

            if (treatmentProposalsApplied && tu.HasPredictionUnitTreatmentProposals())
            {
                bool cleanPerformed, regenerationPerformed;

                // The proposals themselves do the cleaning and regeneration here. Afterwards each
                // prediction unit and the unit recompute their before and after state, and the
                // plot-by-plot regeneration below is skipped.
                performImmediatePredictionUnitProposals(tu, yearsToStartPeriod, out cleanPerformed, out regenerationPerformed);
                foreach (var predictionUnit in tu.PredictionUnits)
                {
                    predictionUnit.UpdateBefore();
                    predictionUnit.UpdateAfter(null);
                }

                tu.UpdateBefore();

                return;
            }

            if (fromStandObject)
            {
                // treatment unit regenerated from stand object.
                return;
            }
            
            // getRegenerationSpecificationFromProposal returns null when bare-land proposals are
            // disabled or none match, and then the caller's specification is kept.
            var spec = getRegenerationSpecificationFromProposal(tu, specification);
            if (spec != null) specification = spec;
            
            // Empty plots are regenerated only when the caller allows it, the bare-land weight
            // exceeds MaxBareLandAllowed, and either no proposals are applied or the first
            // proposal is not a regeneration and no None proposal falls in the current period.
            // Example: bare weight 0.3 against a limit of 0.2, with no proposals applied, keeps
            // the flag true.
            regenerateEmptyPlots &= (!treatmentProposalsApplied || (!firstProposalIsRegeneration(tu) && !containsNoneProposal(tu))) &&
                                    getRegenerateEmptyPlots(tu);

            var tuIsRegenerated = false;
            var soilPreparationOccured = false;
            var speciesThatWasPlanted = false;
            var totalWeight = 0.0;
            int? plotId = null;
            // Despite its name, this flag is true when the owning area's import source is TAX; a
            // unit with no owning area gives false.
            var importedFromStandRegister = tu.OwningArea != null && tu.OwningArea.ImportSource == ImportSourceType.TAX;

            foreach (var predictionUnit in tu.PredictionUnits)
            {
                // Only true for the Simulation regeneration model, and only when
                // RegenerationSimulatorUsingHeightModel.RegenerateFromLayer accepts the plot.
                var predictionUnitHasRegenLayer = hasRegenerationLayer(predictionUnit);

                // A fresh specification for each prediction unit, copied from the caller's seed
                // trees, plants, method, species and soil preparation, with breeding disabled.
                // updateRegenerationSpecificationFromHistory can then replace it by ref without
                // altering the shared specification.
                var regenerationSpec = new RegenerationSpecification(specification.NoOfSeedTrees, specification.NoOfPlants,
                    specification.RegenerationMethod, specification.SpeciesToPlant, specification.SoilPreparationMethod, true,
                    new BreedingSettings(false, null), null);

                // True only for a TAX import in the regional application whose treatment unit is
                // A1 bare forest land. Such plots skip regeneration here and only have their
                // existing trees handled further down.
                var isRegenerationImportedTaxUnit =
                    importedFromStandRegister && ProgramBase.IsRegionalApplication() &&
                    predictionUnit.TreatmentUnit.SiteData.MaturityClass == MaturityClassRISType.A1_BareForestland;

                // Relies on the maturity class enum order: only classes at or below D2 are
                // considered for initial regeneration.
                if (predictionUnit.SiteData.MaturityClass <= MaturityClassRISType.D2_FinalFellingAllowed)
                {
                    if (!isRegenerationImportedTaxUnit)
                    {
                        // Bare plots are those that isBareland accepts, for example fewer than 500
                        // stems in classes A1 to A2, or fewer than 10 stems in any class.
                        if (predictionUnitHasRegenLayer || isBareland(predictionUnit))
                        {
                            // Looks for a planting, natural regeneration, sowing or extensive
                            // regeneration within 10 periods back, stopping at a final felling.
                            // plantingPeriod stays negative when none is found, as the later
                            // checks against 0 and -1 assume.
                            Treatment regeneration = predictionUnit.PreviousTreatments.FindTreatment(
                                0, TreatmentType.Planting | TreatmentType.NaturalRegeneration |
                                   TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration, 10,
                                TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees,
                                out var plantingPeriod);

                            // Regeneration from ImportedTAX, regeneration should be forced!
                            var importedForceRegeneration = (plantingPeriod >= 0) | importedFromStandRegister;
                            //Regeneration from ImportedTAX, if final felling has been performed, this is a regeneration felling
                            var finalFelling = predictionUnit.PreviousTreatments.Find(
                                0,
                                TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);

                            // Find returns a negative value when there is no final felling or
                            // seed-tree felling in the history.
                            var hasFinalFelling = finalFelling >= 0;
                            if (importedForceRegeneration)
                            {
                                if (plantingPeriod == -1 & hasFinalFelling)
                                {
                                    // if at projection start year, final felling is indicated, 
                                    // plantingperiod = -1 is reset to final felling, 
                                    // otherwise simulation would be performed from beginning of userdefined first harvest year
                                    plantingPeriod = finalFelling;
                                }
                                if (plantingPeriod > -1) // -1, since from stand register and tax, there is always final felling, even if its -1
                                {
                                    // Recording soil preparation here stops the initial treatments
                                    // from being added at the end, unless
                                    // SaveInitialRegenerationTreatment is set.
                                    soilPreparationOccured = true;
                                    updateRegenerationSpecificationFromHistory(ref regenerationSpec, predictionUnit, plantingPeriod);
                                }
                            }

                            // Only this plot's entry from the caller's PlotId map is carried over.
                            // A plot whose ReferenceUnitGuid is missing keeps a null PlotId. This
                            // runs after the history update because that update replaces the
                            // specification object.
                            if (specification.PlotId != null)
                            {
                                if (specification.PlotId.ContainsKey(predictionUnit.ReferenceUnitGuid))
                                    regenerationSpec.PlotId =
                                        new Dictionary<Guid, int> { { predictionUnit.ReferenceUnitGuid, specification.PlotId[predictionUnit.ReferenceUnitGuid] } };
                            }
                            // Non-short-circuit ORs. Any of a final felling, a forced TAX or
                            // history regeneration, or a regeneration layer makes the plot
                            // regenerate with its history-based specification.
                            bool performRegeneration = hasFinalFelling | importedForceRegeneration | predictionUnitHasRegenLayer;

                            // Plots of a non-productive unit are always skipped. Otherwise a plot
                            // is skipped only when nothing forces regeneration and empty-plot
                            // regeneration is off or the plot is not bare. Example: a bare plot
                            // with regenerateEmptyPlots false and no felling is skipped.
                            if (!predictionUnit.TreatmentUnit.IsProductive() ||
                                (!importedForceRegeneration &&
                                 !performRegeneration &&
                                 (!regenerateEmptyPlots || !isBareland(predictionUnit))))
                            {
                                continue;
                            }

                            // Copied before either branch so the simulator records or omits its
                            // own initial treatment consistently with this engine.
                            _plantSimulator.SaveInitialRegenerationTreatment = SaveInitialRegenerationTreatment;
                            // Reached only by bare plots with empty-plot regeneration enabled.
                            // They are regenerated from the shared specification, not
                            // regenerationSpec, and get no height or age hints.
                            if (!(importedForceRegeneration | performRegeneration))
                            {
                                // The finally block resets IsInitialRegeneration even if the
                                // simulation throws, so later regenerations in the run are not
                                // treated as initial ones.
                                try
                                {
                                    _plantSimulator.IsInitialRegeneration = true;
                                    _plantSimulator.SimulateRegeneration(predictionUnit, specification, yearsToStartPeriod, null, null);
                                }
                                finally
                                {
                                    _plantSimulator.IsInitialRegeneration = false;
                                }
                           }
                            else
                            {
                                // The mean height of the existing saplings is passed as a height
                                // hint only when it is positive; otherwise null is passed.
                                var guideHeightSette = predictionUnit.Trees.Before.MeanHeightArithmeticSaplings;
                                // Holds the mean age of the main saplings. Through
                                // InitialB3MeanAgeTotal it becomes the age hint for the simulator.
                                var mainSpeciesTreeHeight = predictionUnit.Trees.Before.MeanAgeMainSaplings;

                                // set regeneration age to be based upon planting period, seeding period or defaults (specified age or minimum age)
                                // "virtual" imports of TAX-land should be regenerated after felling period
                                if (importedFromStandRegister && ProgramBase.IsRegionalApplication() &&
                                     predictionUnit.TreatmentUnit.SiteData.MaturityClass == MaturityClassRISType.B1_Plantation)
                                {
                                    // Example: plantingPeriod 2, a year offset of 1 and no seeding
                                    // age give 2 × 5 − 1 + 2 = 11.
                                    mainSpeciesTreeHeight = (plantingPeriod * 5.0) - (regeneration?.YearOffset ?? 0.0) + (regenerationSpec.SeedingAge ?? 2);
                                }
                                // Fallback when no age was derived, regeneration is forced and no
                                // planting was found: the plot's total mean age if positive, else
                                // 5.
                                if (mainSpeciesTreeHeight < double.Epsilon && importedForceRegeneration && plantingPeriod == -1)
                                {
                                    mainSpeciesTreeHeight = predictionUnit.Trees.Before.MeanAgeTotal > 0d ? predictionUnit.Trees.Before.MeanAgeTotal : 5;
                                }

                                // Set only once. A later Initialize on the same unit keeps the age
                                // from the first run.
                                if (!predictionUnit.SiteData.InitialB3MeanAgeTotal.HasValue)
                                    predictionUnit.SiteData.InitialB3MeanAgeTotal = mainSpeciesTreeHeight;

                                // With performRegeneration true, small database-origin trees are
                                // removed and larger ones become overstorey only in TreeType, not
                                // in TreeTypeResidual.
                                handleExistingTreesAtInitialRegeneration(performRegeneration, predictionUnit);

                                // Trees added by the simulator are appended, so every index from
                                // this count on is new. The loop below gives those trees their
                                // residual category as the current category.
                                var iNewTree = predictionUnit.Trees.Count;
                                try
                                {
                                    _plantSimulator.IsInitialRegeneration = true;
                                    _plantSimulator.SimulateRegeneration(predictionUnit, regenerationSpec,
                                        yearsToStartPeriod, guideHeightSette > 0d ? guideHeightSette : (double?)null,
                                        predictionUnit.SiteData.InitialB3MeanAgeTotal > 0 ? predictionUnit.SiteData.InitialB3MeanAgeTotal : null);
                                }
                                finally
                                {
                                    _plantSimulator.IsInitialRegeneration = false;
                                }
                                for (var i = iNewTree; i < predictionUnit.Trees.Count; i++)
                                {
                                    predictionUnit.Trees[i].TreeCategory =
                                        predictionUnit.Trees[i].TreeCategoryResidual;
                                }
                            }

                            // Sums the weights of the regenerated plots; the total becomes the
                            // treated area of the initial treatments. Skipped plots add nothing.
                            totalWeight += predictionUnit.Weight;
                            predictionUnit.Trees.UpdateBefore();
                            // For forced or history regeneration, the stored before state of the
                            // current period is replaced with a copy of the after state, so the
                            // period starts from the regenerated stand.
                            if (performRegeneration)
                                predictionUnit.BeforeArray[predictionUnit.TreatmentUnit.CurrentPeriod] =
                                    predictionUnit.After.Clone();
                            // UpdateBefore and UpdateAfter recompute the after data, so the
                            // even-aged flag and species are saved first and restored together
                            // with the Saplings plot type.
                            var evenAged = predictionUnit.After.EvenAged;
                            var speciesToPlant = predictionUnit.After.SiteIndexSpecies;
                            predictionUnit.UpdateBefore();
                            predictionUnit.UpdateAfter(null);
                            predictionUnit.After.PlotType = PlotTypes.Saplings;
                            predictionUnit.After.EvenAged = evenAged;
                            predictionUnit.After.RegenerationSpecies = speciesToPlant;
                            tuIsRegenerated = true;
                            // Only a regeneration layer marks a species as planted. That mark,
                            // like soil preparation, suppresses the initial treatments at the end.
                            if (predictionUnitHasRegenLayer)
                                speciesThatWasPlanted = true;
                            
                            //simple model, when updating specification from history, next here is only use to find plot id (maybe)
                            if (this.Configuration.RegenerationModelType != PlantModelType.Database) continue;
                            // Only the Database model reaches this point. The plot id of the
                            // latest regeneration within one period is kept, and a later plot
                            // overwrites an earlier plot's id.
                            var regYear = predictionUnit.PreviousTreatments.FindTreatment(
                                0, TreatmentType.Planting | TreatmentType.NaturalRegeneration |
                                   TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration, 1,
                                TreatmentType.None);
                            if (regYear == null || regYear.RegenerationDetails == null) continue;
                            if (!regYear.RegenerationDetails.PlotId.HasValue) continue;
                            plotId = regYear.RegenerationDetails.PlotId.Value;
                            continue;
                        }
                    }
                    // Imported TAX bare-land plots are not regenerated. Their small database trees
                    // are removed, the larger ones become overstorey in both TreeType and
                    // TreeTypeResidual, and the plot is updated.
                    if (isRegenerationImportedTaxUnit)
                    {
                        //remove bad, but keep the overstorey
                        handleExistingTreesAtInitialRegeneration(true, predictionUnit);
                        predictionUnit.UpdateBefore();
                        predictionUnit.UpdateAfter(null);
                    }
                }
            }

            // Without any regenerated plot, no treatments are recorded and no sapling-to-tree
            // update runs.
            if (!tuIsRegenerated)
            {
                return;
            }
            // Example: plots regenerated only as bare land, with no layer and no soil preparation
            // from history, get soil preparation and regeneration treatments; a history-based
            // regeneration gets them only when SaveInitialRegenerationTreatment is true.
            if ((!speciesThatWasPlanted && !soilPreparationOccured) || SaveInitialRegenerationTreatment)
            {
                addTreatmentsForInitialRegeneration(tu, specification, plotId, totalWeight);
            }

            tu.UpdateBefore();
            // Converts plots whose regenerated saplings already reach the height threshold to tree
            // plots and assigns ingrowth values.
            updateTreesAndSaplings(tu);
        }

        private void performImmediatePredictionUnitProposals(TreatmentUnit tu, IList<double> yearsToStartPeriod, out bool cleanPerformed, out bool regenPerformed)
        {
            // A new manager is built on each call with fixed flags and the given years to the
            // start period; it reports through the out flags whether cleaning or regeneration ran.
            var manager = new TreatmentProposalManager(false, false, yearsToStartPeriod, false, false, false, false, null, true);
            manager.PerformImmediatePredictionUnitProposals(tu, _controlCategory, out cleanPerformed, out regenPerformed);
        }

        /// <summary>
        /// Replaces the specification with the first regeneration or final felling entry found
        /// among the previous treatments at 0 − regenerationPeriod. Species and number of saplings
        /// come from the entry's details when set, otherwise from the old specification; for
        /// example a NumberOfSaplings of 0 keeps the old NoOfPlants. Missing details leave the
        /// specification unchanged, and an unknown method throws. The new object carries no PlotId.
        /// </summary>
        private static void updateRegenerationSpecificationFromHistory(ref RegenerationSpecification specification, PredictionUnit p,
            int regenerationPeriod)
        {
            foreach (Treatment t in p.PreviousTreatments[0 - regenerationPeriod])
            {
                if ((t.TreatmentType & (TreatmentCollection.Regeneration | TreatmentType.FinalFelling)) > 0)
                {
                    if (t.RegenerationDetails == null)
                    {
                        // planting without details, pointless!
                        break;
                    }
                    var speciesToPlant = t.RegenerationDetails.SpeciesGroup != SpeciesGroupCode.Unknown
                        ? t.RegenerationDetails.SpeciesGroup
                        : specification.SpeciesToPlant;
                    var noOfPlants = t.RegenerationDetails.NumberOfSaplings > 0
                        ? t.RegenerationDetails.NumberOfSaplings
                        : specification.NoOfPlants;

                    var regMethodCode =
                        RegenerationMethodsConverter.GetRegenerationMethodCode(t.TreatmentType);
                    if (regMethodCode != null)
                    {
                        specification =
                            new RegenerationSpecification(specification.NoOfSeedTrees, noOfPlants, regMethodCode.Value,
                                speciesToPlant,
                                specification.SoilPreparationMethod, true);
                        return;
                    }
                    else
                    {
                    throw new Exception("No regeneration method identified for regeneration specification");
                    }
                }
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not skip the following tree. Only database-origin trees
        /// are touched: those with a diameter below 15 are removed and the rest are flagged as
        /// overstorey, also in TreeTypeResidual when affectBefore is false. Bark thickness is
        /// recalculated only after a removal.
        /// </summary>
        private void handleExistingTreesAtInitialRegeneration(bool affectBefore, PredictionUnit p)
        {
            bool changesOccured = false;
            for (var i = p.Trees.Count - 1; i >= 0; i--)
            {
                var t = p.Trees[i];
                if (t.DatabaseOrigin)
                {
                    if (t.Diameter < 15f)
                    {
                        p.Trees.RemoveAt(i); // virtual imports (e.g mer-tax) of smaller trees should be removed.
                        changesOccured = true;
                    }
                    else
                    {
                        t.TreeType = t.TreeType | TreeType.Overstorey;
                        if (!affectBefore)
                            t.TreeTypeResidual = t.TreeTypeResidual | TreeType.Overstorey;
                    }
                }
            }
            if (changesOccured)
            {
                p.UpdateBefore();
                _production.AssignBarkThickness(p);
            }
        }

        /// <summary>
        /// remove saplings less than 13 m, if in non productive forest  // these can be made ingrowth later instead.
        /// </summary>
        /// <param name="p"></param>
        private static void removeLowSaplingsFromNonproductiveForest(PredictionUnit p)
        {
            // Only units on non-productive forest land lose saplings lower than 13. Land use must
            // be assigned first, which Initialize and PrognosGrowth both do before calling this.
            // The loop runs backwards so removals keep the indexes valid.
            if (p.TreatmentUnit.CurrentLandUseCode != LandUseCode.ForestNonProductive)
                return;

            for (var i = p.Trees.Count - 1; i >= 0; i--)
            {
                var t = p.Trees[i];
                if (t.TreeType.HasFlag(TreeType.Sapling) && t.Height < 13f)
                {
                    p.Trees.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Adds a soil preparation treatment first, as Burning for controlled burning and
        /// SoilPreparation for any other method, unless the method is None. The regeneration
        /// treatment follows with the specification's plants, species, breeding and the plot id.
        /// Both treatments get the summed plot weight as treated area.
        /// </summary>
        private static void addTreatmentsForInitialRegeneration(TreatmentUnit tu, RegenerationSpecification specification, int? plotId, double treatedArea)
        {
            var treatmentType = RegenerationMethodsConverter.GetTreatmentType(specification.RegenerationMethod);
            var regenerationType = RegenerationMethodsConverter.GetRegenerationType(specification.SpeciesToPlant, 
                specification.RegenerationMethod);

            if (specification.SoilPreparationMethod != SoilPreparationTreatmentCode.None)
            {
                TreatmentType soilPreparationTreatmentType =
                    specification.SoilPreparationMethod == SoilPreparationTreatmentCode.ControlledBurning
                        ? TreatmentType.Burning
                        : TreatmentType.SoilPreparation;
                Treatment soilPreparationTreatment = new Treatment(soilPreparationTreatmentType);
                soilPreparationTreatment.TreatedArea = treatedArea;
                tu.Treatments.Add(soilPreparationTreatment);
            }


            Treatment regenerationTreatment =
                new Treatment(treatmentType,
                    new Treatment.RegenerationTreatmentDetails(regenerationType,
                        specification.NoOfPlants, specification.SpeciesToPlant, plotId, specification.Breeding));
            regenerationTreatment.TreatedArea = treatedArea;
            tu.Treatments.Add(regenerationTreatment);
        }

        /// <summary>
        /// Prepares a unit at the start: it resets or rewinds it, then assigns land use, sapling
        /// diameters, ages, growth, heights and volumes, crop-tree values and maturity classes, and
        /// finally configures overstorey removal. Units without prediction units are left
        /// untouched. The order matters: low-sapling removal reads the land use, and maturity
        /// classes read the before aggregates.
        /// </summary>
        public virtual void Initialize(TreatmentUnit tu, bool keepOverstorey = false,
            bool keepSimulatedTrees = false)
        {
            if (tu.PredictionUnits.Count == 0)
            {
                // don't initialize empty treatment units
                return;
            }
            // The unit keeps a reference to the engine's control category. This cast assumes the
            // category is a ControlCategory.
            tu.TreatmentControlCategory = (ControlCategory)_controlCategory;
                        
            tu.ClearGrowthAdjusters();
            if (keepSimulatedTrees)
            {
                // keep all simulated trees
                tu.Back(0);
            }
            else
            {
                tu.Reset();
            }

            // Must run before removeLowSaplingsFromNonproductiveForest, which reads
            // CurrentLandUseCode.
            AssignLandUse(tu);

            foreach (var p in tu.PredictionUnits)
            {
                if (p.Before.PlotType.HasFlag(PlotTypes.Saplings))
                {
                    AssignDiameterToPlants(p);
                }
            }
            // Ages are assigned after sapling diameters and before growth, since growth is
            // computed for the aged trees.
            _ageInitializer.AssignAge(tu);

            foreach (var p in tu.PredictionUnits)
            {
                removeLowSaplingsFromNonproductiveForest(p);
            }

            foreach (var p in tu.PredictionUnits)
            {
                _production.AssignTreeGrowth(p);
            }

            AssignHeightAndVolume(tu);

            Production.AssignInitialCropTreeProbabilitiesAndMainSaplingValues(tu, null);

            // updateTreesAndSaplings returns true only when some plot switched from saplings to
            // trees; those trees then need ages again.
            if (updateTreesAndSaplings(tu))
            {
                _ageInitializer.AssignAge(tu);
            }

            foreach (PredictionUnit p in tu.PredictionUnits)
            {
                // Sapling ages are calibrated only when CalibrateAgeYoungStands is set and the
                // plot is a sapling plot.
                if (_prodModConfig.CalibrateAgeYoungStands &&
                    p.Before.PlotType.HasFlag(PlotTypes.Saplings))
                {
                    AgeCalibration.CalibrateSaplingAges(p, p.Trees.SaplingsOnly);
                }
            }
            // Refreshes the before aggregates that setMaturityClass reads.
            tu.UpdateBefore();
            setMaturityClass(tu);
            
            if (!keepOverstorey) // if importing an sims file from an area/stand register container, keep the values that they originally came with...
            {
                // The table is fetched from the control category again. A Leave strategy means no
                // overstorey removal is configured.
                TreatmentModelControlTable table = (TreatmentModelControlTable)
                    _controlCategory.GetControlTable(typeof(TreatmentModelControlTable), true);

                if (table.RemoveExistingOverstorey != RemoveExistingOverstoreyStrategy.Leave)
                {
                    OverstoreyRemover.ConfigureRemoval(tu, table);
                }
            }
        }

        /// <summary>
        /// Check whether empty plots should be regenerated or left bare
        /// </summary>
        /// <param name="tu"></param>
        /// <returns></returns>
        private bool getRegenerateEmptyPlots(TreatmentUnit tu)
        {
            // Strictly greater: with bare-plot weights summing to 0.25 and MaxBareLandAllowed
            // 0.25, empty plots are not regenerated.
            var bareLandSum = tu.PredictionUnits.Where(isBareland)
                .Sum(p => p.Weight);

            return bareLandSum > _trmtModelConfig.MaxBareLandAllowed;
        }

        /// <summary>
        /// Update specification from user input.
        /// </summary>
        /// <param name="tu"></param>
        /// <param name="specification"></param>
        /// <returns></returns>
        private RegenerationSpecification getRegenerationSpecificationFromProposal(TreatmentUnit tu,
            RegenerationSpecification specification)
        {
            // Returns null when bare-land proposals are disabled. Prediction-unit proposals take
            // precedence over the stand-level proposal.
            if (!_trmtModelConfig.UseBareLandProposal)
            {
                return null;
            }

            var fromPredictionUnits = getRegenerationSpecificationFromProposalsForPredictionUnits(tu, specification);
            if (fromPredictionUnits != null)
            {
                return fromPredictionUnits;
            }

            var fromTreatmentUnit = getRegenerationSpecificationFromProposalForStand(tu, specification);
            return fromTreatmentUnit;
        }

        /// <summary>
        /// Takes method and species from the regeneration type with the largest total weight, with
        /// species derived against the unit's site index species. Seed trees, plants and soil
        /// preparation stay as in the caller's specification. Returns null when no bare plot has a
        /// proposal.
        /// </summary>
        private RegenerationSpecification getRegenerationSpecificationFromProposalsForPredictionUnits(TreatmentUnit tu,
            RegenerationSpecification specification)
        {
            var proposalWithLargestWeight = getRegenerationProposalWithLargestWeight(tu.PredictionUnits);
            RegenerationSpecification regSpecFromProposal = null;
            if (proposalWithLargestWeight != null)
            {
                regSpecFromProposal =
                    new RegenerationSpecification(specification.NoOfSeedTrees, specification.NoOfPlants,
                        RegenerationMethodsConverter.GetRegenerationMethod(proposalWithLargestWeight.Value),
                        RegenerationMethodsConverter.GetRegenerationSpecies(proposalWithLargestWeight.Value,
                            tu.SiteData.SiteIndexSpecies), specification.SoilPreparationMethod);
            }

            return regSpecFromProposal;
        }

        /// <summary>
        /// Requires a regeneration proposal at year 0 and proposals stored under the current
        /// source. The first regeneration or final felling proposal and the first soil preparation
        /// proposal with a year below epsilon are then combined by TreatmentProposalManager.
        /// </summary>
        private RegenerationSpecification getRegenerationSpecificationFromProposalForStand(TreatmentUnit tu,
            RegenerationSpecification specification)
        {
            if (!regenerationProposalExistsPeriod0(tu) || !tu.TreatmentProposals.ContainsKey(TreatmentProposalSource))
            {
                return null;
            }

            var proposals = tu.TreatmentProposals[TreatmentProposalSource];
            var proposal = proposals.FirstOrDefault(x => (x.TreatmentType & (TreatmentCollection.Regeneration | TreatmentType.FinalFelling)) > 0 && x.TreatmentYear < Double.Epsilon) ;
            var soilPreparationProposal = proposals.FirstOrDefault(x => (x.TreatmentType & TreatmentCollection.SoilPreparation) > 0 && x.TreatmentYear < Double.Epsilon);

            var spec = TreatmentProposalManager.CreateRegenerationSpecification(tu, proposal, soilPreparationProposal, _trmtModelConfig,
                specification);
            return spec;
        }

        /// <summary>
        /// Get regeneration proposal for specified prediction units
        /// </summary>
        /// <param name="predictionUnits"></param>
        /// <returns></returns>
        private RegenerationType? getRegenerationProposalWithLargestWeight(PredictionUnitCollection predictionUnits)
        {
            // Sums prediction-unit weights per proposed regeneration type, counting only A1
            // bare-land plots that have a proposal.
            var weightedProposals = new Dictionary<RegenerationType, double>();
            foreach (PredictionUnit predictionUnit in predictionUnits)
            {
                if (predictionUnit.SiteData.MaturityClass == MaturityClassRISType.A1_BareForestland && predictionUnit.RegenerationProposal != null)
                {
                    {
                        RegenerationType regType = predictionUnit.RegenerationProposal.Value;
                        if (weightedProposals.ContainsKey(regType))
                        {
                            weightedProposals[regType] += predictionUnit.Weight;
                        }
                        else
                        {
                            weightedProposals.Add(regType, predictionUnit.Weight);
                        }
                    }
                }
            }
            if (!weightedProposals.Any())
            {
                return null;
            }
            // The >= keeps the pair met first on a tie. Example: spruce plots 0.4 and 0.2 give
            // 0.6, which beats a pine plot of 0.5.
            var max = weightedProposals.Aggregate((kvp1, kvp2) => kvp1.Value >= kvp2.Value ? kvp1 : kvp2);
            return max.Key;
        }

        public static bool HasPlotsWithRegenerationMaturityClass(TreatmentUnit t)
        {
            // True as soon as any prediction unit passes isBareland.
            return t.PredictionUnits.Any(isBareland);
        }

        public static bool IsBareland(TreatmentUnit t)
        {
            // Uses All, so a unit with no prediction units counts as bare land.
            return t.PredictionUnits.All(isBareland);
        }

        private static bool isBareland(PredictionUnit p)
        {
            // Within classes A1 to A2, a TAX import is always bare and other plots are bare below
            // 500 stems excluding the overstorey.
            if (p.SiteData.MaturityClass >= MaturityClassRISType.A1_BareForestland &&
                p.SiteData.MaturityClass <= MaturityClassRISType.A2_ThicketForest)
            {
                if (p.TreatmentUnit.OwningArea != null && p.TreatmentUnit.OwningArea.ImportSource == ImportSourceType.TAX)
                {
                    return true;
                }

                // Example: an A2 plot with 600 stems from a non-TAX source is not bare, while a D1
                // plot with 8 stems is bare through the check below.
                if (p.Trees.After.NoOfStemsExclOverstorey < 500d) return true;
            }
            // objects with less than 10 stems or taxdata
            return p.Trees.After.NoOfStemsExclOverstorey < 10d; //less than 10 stems per hectare - make default forest
        }

        private bool hasRegenerationLayer(PredictionUnit p)
        {
            // Layers are only regenerated under the Simulation model; the Database model always
            // gives false here.
            return _trmtModelConfig.RegenerationModelType == PlantModelType.Simulation &&
                RegenerationSimulatorUsingHeightModel.RegenerateFromLayer(p);
        }

        /// <summary>
        /// Sets MaturityClass for all plots
        /// </summary>
        /// <param name="tu">TreatmentUnit to initialize</param>
        private void setMaturityClass(TreatmentUnit tu)
        {
            // Only plots whose maturity class is still Unknown get one, so imported classes are
            // kept.
            foreach (PredictionUnit p in tu.PredictionUnits)
            {
                if (p.SiteData.MaturityClass == MaturityClassRISType.Unknown)
                {
                    double tMean = p.Trees.Before.MeanAgeTotalExclOverstorey;
                    double nTrees = p.Trees.Before.NoOfSaplings; // N_tree;
                    double hTree = p.Trees.Before.MeanHeightArithmeticSaplings;
                    bool proposalExists = regenerationProposalExistsPeriod0(p);
                    // Example: a sapling plot with mean age 12 and 300 saplings becomes A1, and
                    // with 800 saplings and no year-0 proposal it becomes B1. A year-0
                    // regeneration proposal forces A1 whatever the sapling count.
                    if (p.Before.PlotType.HasFlag(PlotTypes.Saplings) && tMean < 20.0)
                    {
                        p.SiteData.MaturityClass = (nTrees < 500 | proposalExists)
                            ? MaturityClassRISType.A1_BareForestland
                            : MaturityClassRISType.B1_Plantation;
                    }
                    else if (tMean < 40 && nTrees >= 500)
                    {
                        // Reached when the mean age is below 40 and there are at least 500
                        // saplings: mean sapling height below 1.3 gives B2, otherwise B3.
                        p.SiteData.MaturityClass = (hTree < 1.3)
                            ? MaturityClassRISType.B2_YoungStand
                            : MaturityClassRISType.B3_YoungStand;
                    }
                    else
                    {
                        // Everything else is split by the unit's base minimum final felling age:
                        // younger than it gives D1, otherwise D2.
                        p.SiteData.MaturityClass =
                            (tMean <
                             MinimumFinalFellingAge.GetBaseMinimumFinalFellingAge(tu))
                                ? MaturityClassRISType.D1_FinalFellingAgeNotReached
                                : MaturityClassRISType.D2_FinalFellingAllowed;
                    }
                }
            }
        }

        /// <summary>
        /// A proposal on the prediction unit is enough. Otherwise the unit's proposal collection
        /// for the current source decides.
        /// </summary>
        private bool regenerationProposalExistsPeriod0(PredictionUnit p)
        {
            if (p.RegenerationProposal != null)
                return true;
            //Not on the prediction unit? check the treatment unit or the proposal file.
            return regenerationProposalExistsPeriod0(p.TreatmentUnit);
        }
        /// <summary>
        /// True only when a regeneration or final felling proposal has year exactly 0 and no soil
        /// preparation proposal has year 0. No proposals, or none for the current source, give
        /// false.
        /// </summary>
        private bool regenerationProposalExistsPeriod0(TreatmentUnit tu)
        {
            if (tu.TreatmentProposals == null)
            {
                return false;
            }
            if (!tu.TreatmentProposals.ContainsKey(TreatmentProposalSource))
            {
                return false;
            }
            var proposals = tu.TreatmentProposals[TreatmentProposalSource];

            var regenerationExists = proposals.Any(y =>
                (y.TreatmentType & (TreatmentCollection.Regeneration | TreatmentType.FinalFelling)) > 0 &&
                y.TreatmentYear == 0);
            var soilPreparationExists = proposals.Any(y =>
                (y.TreatmentType & TreatmentCollection.SoilPreparation) > 0 && 
                y.TreatmentYear == 0);

            return regenerationExists && (!soilPreparationExists);
        }

        private bool firstProposalIsRegeneration(TreatmentUnit tu)
        {
            if (tu.TreatmentProposals == null)
            {
                return false;
            }
            if (!tu.TreatmentProposals.ContainsKey(TreatmentProposalSource))
            {
                return false;
            }

            // Skips only proposals whose type equals SoilPreparation exactly, so combined flags
            // still count as the first proposal.
            var first = tu.TreatmentProposals[TreatmentProposalSource]
                .FirstOrDefault(x => x.TreatmentType != TreatmentType.SoilPreparation);

            return first != null && TreatmentCollection.IsRegeneration(first.TreatmentType);
        }

        public virtual double GetRecStem(TreatmentUnit tu)
        {
            // Builds a new recommended-stem calculator from the treatment control table on each
            // call.
            var engine = new CleaningRecommendedStem(_trmtModelConfig);
            return engine.GetRecStem(tu);
        }

        /// <summary>
        /// Grow the treatment unit a number of years (less than 5)
        /// </summary>
        /// <param name="tu">The tu to grow</param>
        /// <param name="years">The number of years to grow the tu</param>
        /// <param name="interpolateWaitingSaplings">Should waiting (tending) saplings be interpolated</param>
        /// <param name="interpolateRemovedTrees">Should removed trees (accidentaly removed) by some treatment be interpolated</param>
        public void Grow(TreatmentUnit tu, double years, bool interpolateWaitingSaplings = true, bool interpolateRemovedTrees = true)
        {
            // Consumes the span in five-year steps. Example: 12 years grows two full periods and
            // then a 2-year interpolated step. A value from 4.99 up to 5 grows one full period,
            // and a zero or negative span does nothing.
            while (years > 0)
            {
                if (years < 4.99)
                {
                    Grow(tu, years, InterpolationMethod.NonLinear, interpolateWaitingSaplings, interpolateRemovedTrees);
                }
                else
                {
                    Grow(tu, true);
                }
                years -= 5.0;
            }
        }

        /// <summary>
        /// One full period: growth and mortality, advance to the next period, then heights, volumes
        /// and optionally biomass. The growth adjustment comes next, and fertilization finally
        /// recomputes biomass.
        /// </summary>
        public virtual void Grow(TreatmentUnit tu, bool calculateBiomass = true)
        {
            PrognosGrowth(tu);
            CalculateNextPeriod(tu, 5);
            tu.TreatmentControlCategory = (ControlCategory)_controlCategory;
            AssignHeightAndVolume(tu, calculateBiomass);
            tu.AdjustGrowth(false);
            doFertilizationAdjustment(tu);
        }

        /// <summary>
        /// Grow a tu a number of years less than 5 (full records).
        /// </summary>
        /// <param name="tu">The tu to grow</param>
        /// <param name="years">The number of years to grow the tu, must be less than five and more than 0.</param>
        /// <param name="interpolationMethod">The method to interpolate between positions.</param>
        /// <param name="interpolateWaitingSaplings"> Should waiting saplings be affected by the interpolation.</param>
        /// <param name="interpolateRemovedTrees"> Should accidentaliy removed trees be <added></added> back in?</param>
        public void Grow(TreatmentUnit tu, double years, InterpolationMethod interpolationMethod, bool interpolateWaitingSaplings = true, bool interpolateRemovedTrees = true)
        {
            // Rejects a null unit and spans outside (epsilon, 4.99], which matches what the
            // year-based Grow passes.
            if (tu == null)
            {
                throw new ArgumentNullException("tu");
            }

            if (years < Double.Epsilon || years > 4.99)
            {
                throw new ArgumentException("years", "Period length must be > 0 and < 5 years");
            }

            interpolationMethod = InterpolationMethod.NonLinear;

            switch (interpolationMethod)
            {
                case InterpolationMethod.Linear:
                    growWithLinearInterpolation(tu, years, interpolateWaitingSaplings, interpolateRemovedTrees);
                    break;
                case InterpolationMethod.NonLinear:
                    growWithNonLinearInterpolation(tu, years, interpolateWaitingSaplings, interpolateRemovedTrees);
                    break;
                default:
                    throw new ArgumentException("Interpolation method not implemented");
            }
            // Restores the control category on the unit after interpolation.
            tu.TreatmentControlCategory = (ControlCategory)_controlCategory;
        }

        private void growWithLinearInterpolation(TreatmentUnit t, double years, bool interpolateWaitingSaplings = true, bool interpolateRemovedTrees = true)
        {
            PrognosGrowth(t);
            CalculateNextPeriod(t, years);
            AssignHeight(t, years);
            LinearYearInterpolation.Interpolate(t, (float) years, interpolateWaitingSaplings, interpolateRemovedTrees,
                _production.ContinuousHeightFunction);
            AssignVolume(t);
            AssignBiomass(t);
            t.UpdateBefore();
            t.AdjustGrowth(false);
        }

        /// <summary>
        /// Grows two full periods without growth adjustment, then interpolates to the requested
        /// span. The extra flag is true when the unit is now a tree plot but was not two periods
        /// back, so a sapling-to-tree change during those periods is handled. Volume, biomass and
        /// growth adjustment follow.
        /// </summary>
        private void growWithNonLinearInterpolation(TreatmentUnit tu, double years, bool interpolateWaitingSaplings = true, bool interpolateRemovedTrees = true)
        {
            growWithoutAdjustingGrowth(tu);
            growWithoutAdjustingGrowth(tu);
            PlotTypes currentPlotType = tu.Before.PlotTypes;
            NonLinearYearInterpolation.Interpolate(tu, (float)years, interpolateWaitingSaplings, interpolateRemovedTrees,
                currentPlotType == PlotTypes.Trees && tu.GetBefore(tu.CurrentPeriod - 2).PlotTypes != currentPlotType,
                _production.ContinuousHeightFunction);
            AssignVolume(tu);
            AssignBiomass(tu);
            tu.UpdateBefore();
            tu.AdjustGrowth(false);
        }

        /// <summary>
        /// One full period with heights, volumes and biomass, but without AdjustGrowth or the
        /// fertilization biomass update that the public Grow applies.
        /// </summary>
        private void growWithoutAdjustingGrowth(TreatmentUnit tu)
        {
            PrognosGrowth(tu);
            CalculateNextPeriod(tu, 5);
            AssignHeightAndVolume(tu);
            tu.UpdateBefore();
        }

        /// <summary>
        /// Grows one full period and lets the linear interpolation call back into AssignVolume and
        /// AssignBiomass; biomass is not computed before the interpolation.
        /// </summary>
        public void GrowAndInterpolate5Years(TreatmentUnit tu, bool interpolateWaitingSaplings = true)
        {
            if (tu == null) throw new ArgumentNullException("tu");

            PrognosGrowth(tu);
            CalculateNextPeriod(tu, 5);
            AssignHeight(tu, 5);
            LinearYearInterpolation.Interpolate(tu, AssignVolume, AssignBiomass, interpolateWaitingSaplings);
            tu.AdjustGrowth(false);
        }

        /// <summary>
        /// Checks whether final felling is applicable for current period
        /// </summary>
        /// <param name="tu">The treatment unit</param>
        /// <param name="minFinalFellingDelayMinYears">The maximum delay of the final felling in years</param>
        /// <param name="checkAge">Wheter to check age or not, Defaults to false</param>
        /// <returns>True if final felling is applicable. Else false</returns>
        public bool IsFinalFellingApplicable(TreatmentUnit tu, double minFinalFellingDelayMinYears,
            bool checkAge = false)
        {
            // Uses the unit's current period.
            return IsFinalFellingApplicable(tu, tu.CurrentPeriod, minFinalFellingDelayMinYears, checkAge);
        }

        /// <summary>
        /// Checks whether final felling is applicable for the given period.
        /// </summary>
        /// <param name="tu">The tu that could be felled finally.</param>
        /// <param name="period">The period to check.</param>
        /// <param name="minFinalFellingDelayMinYears">The maximum delay of the final felling in years</param>
        /// <param name="checkAge">Wheter to check age or not, Defaults to false</param>
        /// <returns>Returns true if the tu should be final felled, else false.</returns>
        public bool IsFinalFellingApplicable(TreatmentUnit tu, int period, double minFinalFellingDelayMinYears,
            bool checkAge = false)
        {
            //BASED ON AGE
            if (checkAge)
            {
                // The age check adds to the mean age, excluding overstorey, the years up to the
                // end of the period range, or the full range length when the range is not marked
                // as mid-period.
                ForestData data = tu.GetBefore(period);
                double treeYear = tu.GetYear(period);

                PeriodRange periodRange = PeriodHandler.GetPeriodRange(PeriodHandler.GetPeriods(), period);
                double yearsSinceTreeYear = periodRange.PeriodMidth ? periodRange.Max - treeYear : (double)periodRange.Length;

                var meanAgeWithExtraYears = data.MeanAgeTotalExclOverstorey + yearsSinceTreeYear;
                // Example: mean age 60 plus 5 years gives 65, which is not below a minimum age of
                // 65 with no delay, so the diameter check follows.
                if (meanAgeWithExtraYears < data.MinFinalFellingAge + minFinalFellingDelayMinYears)
                {
                    return false;
                }
            }

            // BASED ON DIAMETER
            foreach (PredictionUnit p in tu.PredictionUnits)
            {
                // Applicable as soon as any prediction unit has a tree reaching
                // MinDiameterFinalFelling in that period. A unit without prediction units gives
                // false.
                if (p.Trees.GetBefore(period).MaxDiameter >= _trmtModelConfig.MinDiameterFinalFelling)
                {
                    return true;
                }
            }
            return false;
        }

        public bool DoFinalFellingSeedTree(
            TreatmentUnit tu,
            FinalFellingSpecification specification,
            bool enforced = false,
            int? removalPeriod = null
            )
        {
            // A specification without tree retention falls back to the configured seed trees.
            TreeRetention seedTrees = specification.TreeRetention ?? Configuration.FinalFellingSeedTrees;

            // some soft checking here
            bool seedTreesApplicable = FinalFellingSeedTrees.IsFinalFellingApplicable(tu, seedTrees);

            // check if seedtrees are applicable, at this point
            if (!seedTreesApplicable)
            {
                // check if final felling is applicable at this point (based on diameter),
                // then do final felling without seed trees.
                return DoFinalFelling(tu, specification);
            }

            // A specification without MinDiameter uses the configured final felling minimum
            // diameter, which is also recorded in the treatment details.
            double minDiameter = (specification.MinDiameter.HasValue)
                ? specification.MinDiameter.Value
                : _trmtModelConfig.MinDiameterFinalFelling;

            // If retained trees should be chosen according to threshold
            if (_nvControlTable != null && _trmtModelConfig != null && _trmtModelConfig.RetainTrees &&
                _trmtModelConfig.TreeRetentionConditionValue > 0)
            {
                // Retained trees are chosen before the felling so the seed-tree felling works on
                // the updated retention flags.
                var allocator = new NatureConservationAllocator(_nvControlTable, _trmtModelConfig);
                allocator.RetainTrees(tu, true, _trmtModelConfig.ShuffleRetentionClasses, true);
            }

            // DEAD WOOD
            if (_nvControlTable != null && _trmtModelConfig != null && _trmtModelConfig.RetainHighStumps &&
                _trmtModelConfig.HighStumpsCount > 0)
            {
                var allocator = new NatureConservationAllocator(_nvControlTable, _trmtModelConfig);
                allocator.CreateHighStumps(tu);
            }

            // STANDARD SPECIFICATION
            Treatment seedTreesTreatment = new Treatment(
                TreatmentType.FinalFellingSeedTrees,
                specification.YearOffset,
                new Treatment.CuttingTreatmentDetails(minDiameter, specification.ExtractHarvestResidues,
                    specification.ExtractStumps, 0, false));
            seedTreesTreatment.Enforced = enforced;

            // CALL OBJECT
            bool treated = FinalFellingSeedTrees.DoFinalFellingSeedTrees(tu, _trmtModelConfig, seedTreesTreatment, seedTrees, removalPeriod);
            // Intensive fertilization is adjusted only when the seed-tree felling was carried out.
            if (treated && IntensiveFertilizer.IsFertilizedIntensive(tu))
            {
                IntensiveFertilizer.AdjustAfterFinalFelling(tu);
            }
            // A TreatmentNotApplicable record marks the failed felling, and the method returns
            // false.
            if (!treated)
            {
                tu.Treatments.Add(new Treatment(TreatmentType.TreatmentNotApplicable));
            }
            return treated;
        }

        public virtual bool DoFinalFelling(TreatmentUnit tu, FinalFellingSpecification specification)
        {
            // Not enforced.
            return DoFinalFelling(tu, specification, false);
        }

        /// <summary>
        /// Final felling for a treatment unit.
        /// </summary>
        /// <param name="tUnit">The unit that final felling applies to.</param>
        /// <param name="extractResidue">Remained residues are extracted from the forest.</param>
        /// <param name="extractStumps">Remained stumps are extracted from the forest.</param>
        public bool DoFinalFellingLeaveNothing(TreatmentUnit tUnit, bool extractResidue, bool extractStumps)
        {
            // Clears every tree of every prediction unit with a minimum diameter of 0, ignoring
            // retention flags. The treatment is added to the unit even when no tree exists. The
            // return value is true when any prediction unit has a tree.
            var hasStand = false;

            var finalFelling = new Treatment(TreatmentType.FinalFelling, 0,
                new Treatment.CuttingTreatmentDetails(0, extractResidue, extractStumps, 0, false));

            foreach (var predictionUnit in tUnit.PredictionUnits)
            {
                var treatmentAssigned = false;
                foreach (var t in predictionUnit.Trees)
                {
                    treatmentAssigned = true;
                    // Every residual stem becomes harvested. Since StemsResidual is zeroed first,
                    // every tree that is not InvalidTree becomes RemovedTree.
                    var stemsResidual = t.StemsResidual;
                    t.StemsResidual = 0;

                    //Set the harvested stems after the final spec to be the stems residual before.
                    t.StemsHarvested = stemsResidual;

                    if (t.TreeCategory == TreeCategoryType.InvalidTree)
                    {
                        t.TreeCategoryResidual = TreeCategoryType.InvalidTree;
                    }
                    else if (t.StemsResidual < double.Epsilon)
                    {
                        t.TreeCategoryResidual = TreeCategoryType.RemovedTree;
                    }
                    else
                    {
                        t.TreeCategoryResidual = t.TreeCategory;
                    }
                }
                // Only prediction units that had trees get their after state updated with the
                // felling.
                if (treatmentAssigned)
                {
                    hasStand = true;
                    predictionUnit.UpdateAfter(finalFelling);
                }
            }
            tUnit.Treatments.Add(finalFelling);
            if (IntensiveFertilizer.IsFertilizedIntensive(tUnit))
            {
                IntensiveFertilizer.AdjustAfterFinalFelling(tUnit);
            }
            tUnit.UpdateAfter();
            return hasStand;
        }

        /// <summary>
        /// Fells every tree not marked as retained. Trees below the minimum diameter are left as
        /// litter, and the rest are harvested, except for the fraction configured to stay as dead
        /// wood. Retention and high stumps are allocated first, so newly retained trees are spared.
        /// The return value is true when at least one tree was felled.
        /// </summary>
        public virtual bool DoFinalFelling(TreatmentUnit tu, FinalFellingSpecification specification, bool enforced)
        {
            var hasStand = false;

            // A specification without MinDiameter falls back to the configured minimum final
            // felling diameter.
            double minDiameter = (specification.MinDiameter.HasValue)
                ? specification.MinDiameter.Value
                : _trmtModelConfig.MinDiameterFinalFelling;


            // If retained trees should be chosen according to threshold
            if (_nvControlTable != null && _trmtModelConfig != null && _trmtModelConfig.RetainTrees && _trmtModelConfig.TreeRetentionConditionValue > 0)
            {
                NatureConservationAllocator allocator = new NatureConservationAllocator(_nvControlTable,
                    _trmtModelConfig);
                allocator.RetainTrees(tu, true, _trmtModelConfig.ShuffleRetentionClasses, true);
            }

            // DEAD WOOD
            if (_nvControlTable != null && _trmtModelConfig.RetainHighStumps && _trmtModelConfig.HighStumpsCount > 0)
            {
                NatureConservationAllocator allocator = new NatureConservationAllocator(_nvControlTable,
                    _trmtModelConfig);
                allocator.CreateHighStumps(tu);
            }

            // Fraction of each felled tree's stems left as dead wood, 0 when the table has none
            // configured.
            float stemsToCutAndLeaveInForest = (float)(_trmtModelConfig?.CutStemsToLeaveInForestAfterFinalFelling ?? 0);
            Treatment finalFelling = new Treatment(TreatmentType.FinalFelling,
                specification.YearOffset,
                new Treatment.CuttingTreatmentDetails(minDiameter, specification.ExtractHarvestResidues, specification.ExtractStumps, 0, false));
            finalFelling.Enforced = enforced;
            foreach (PredictionUnit p in tu.PredictionUnits)
            {
                bool treatmentAssigned = false;
                foreach (Tree t in p.Trees)
                {
                    // Retained trees keep their stems and category and do not count towards
                    // treatmentAssigned.
                    if ((t.TreeTypeResidual & TreeType.Retained) == 0)
                    {
                        treatmentAssigned = true;
                        // Trees below the minimum diameter get all residual stems added to the
                        // litter, and they get no harvest and no high stumps in the current
                        // period.
                        if (t.Diameter < minDiameter)
                        {
                            // Stems below threshold are left as litter
                            t.StemsCutAndLeftInForestAsLitter += t.StemsResidual;
                            t.SetStemsResidual(0, Tree.CutStemsDestination.None);
                            t.StemsHarvested = 0;
                            t.StemsHighStumpArray[tu.CurrentPeriod] = 0;
                        }
                        else
                        {
                            // Example: 100 residual stems with a fraction of 0.1 leave 10 stems as
                            // dead wood and harvest 90.
                            t.StemsCutAndLeftInForestAsDeadwood = t.StemsResidual * stemsToCutAndLeaveInForest;
                            t.StemsHarvested = t.StemsResidual * (1 - stemsToCutAndLeaveInForest);
                            t.SetStemsResidual(0, Tree.CutStemsDestination.None);
                        }
                        // After SetStemsResidual(0), every felled tree that is not InvalidTree
                        // falls into the RemovedTree branch.
                        if (t.TreeCategory == TreeCategoryType.InvalidTree)
                        {
                            t.TreeCategoryResidual = TreeCategoryType.InvalidTree;
                        }
                        else if (t.StemsResidual < Double.Epsilon)
                        {
                            t.TreeCategoryResidual = TreeCategoryType.RemovedTree;
                        }
                        else
                        {
                            t.TreeCategoryResidual = t.TreeCategory;
                        }
                    }
                }
                if (treatmentAssigned)
                {
                    hasStand = true;
                    p.UpdateAfter(finalFelling);
                }
            }

            // A unit where every tree is retained records TreatmentNotApplicable instead of the
            // felling.
            if (hasStand)
            {
                tu.Treatments.Add(finalFelling);
            }
            else
            {
                tu.Treatments.Add(new Treatment(TreatmentType.TreatmentNotApplicable));
            }

            // Runs whether or not anything was felled.
            if (IntensiveFertilizer.IsFertilizedIntensive(tu))
            {
                IntensiveFertilizer.AdjustAfterFinalFelling(tu);
            }
            tu.UpdateAfter();
            return hasStand;
        }

        public virtual void SimulateRegeneration(TreatmentUnit tu, RegenerationSpecification specification, IList<double> yearsToStartPeriod)
        {
            // Copies the flag on every call so that setting it on the engine is enough. The -1
            // argument is passed to the simulator unchanged.
            _plantSimulator.SaveInitialRegenerationTreatment = SaveInitialRegenerationTreatment;
            _plantSimulator.SimulateRegeneration(tu, specification, -1, yearsToStartPeriod);
            tu.UpdateAfter();
        }

        public virtual void SimulateRegenerationForIntensiveFertilization(TreatmentUnit tu, RegenerationSpecification
            specification, double meanHeightMainSpecies, IList<double> yearsToStartPeriod)
        {
            // A new intensive simulator is built for each call around the shared Production
            // object.
            RegenerationSimulatorIntensiveFertilization model = new RegenerationSimulatorIntensiveFertilization(_production);
            model.SimulateRegeneration(tu, specification, meanHeightMainSpecies, yearsToStartPeriod);
        }

        public virtual bool Clean(TreatmentUnit tu, double recStem, double yearOffset = 0D)
        {
            // Uses the simulator chosen in initEngine.
            return _cleaningSimulator.Clean(tu, recStem, yearOffset);
        }

        public virtual bool CleanForIntensiveFertilization(TreatmentUnit tu, double recStem, double yearOffset = 0D)
        {
            // Always uses a new adaptive intensive cleaning instead of the configured cleaning
            // simulator.
            ICleaningSimulator option = new IntensiveAdaptiveCleaning();
            return option.Clean(tu, recStem, yearOffset);
        }

        public SelectionGuide GetSelectionGuide(TreatmentUnit tu)
        {
            // Built fresh for each unit from the treatment control table.
            return new SelectionGuide(tu, _trmtModelConfig);
        }

        public IThinningGuide GetThinningGuide(TreatmentUnit tu)
        {
            // Each guide gets the unit's dominant height before treatment and the minimum thinning
            // diameter. Any type not listed, including the Hugin type, gets the Hugin guide.
            switch (_trmtModelConfig.ThinningGuideType)
            {
                case ThinningGuideType.Polynomial:
                    return new PolynomialThinningGuide(tu, tu.Before.DominantHeight, _trmtModelConfig.MinDiameterThinning,
                        _trmtModelConfig);
                case ThinningGuideType.StemDensity:
                    return new StemDensityThinningGuide(tu, tu.Before.DominantHeight, _trmtModelConfig.MinDiameterThinning,
                        _trmtModelConfig);
                case ThinningGuideType.Logarithmic:
                    return new IngvarThinningGuide(tu, tu.Before.DominantHeight, _trmtModelConfig.MinDiameterThinning, _trmtModelConfig);
                case ThinningGuideType.SKS:
                    return new SKSThinningGuide(tu, tu.Before.DominantHeight, _trmtModelConfig.MinDiameterThinning,
                        _trmtModelConfig);
                case ThinningGuideType.Ingvar:
                    return new IngvarOriginalThinningGuide(tu, tu.Before.DominantHeight, _trmtModelConfig.MinDiameterThinning, _trmtModelConfig);
                default:
                    return new HuginThinningGuide(tu, tu.Before.DominantHeight, _trmtModelConfig.MinDiameterThinning,
                        _trmtModelConfig);
            }
        }

        public IThinningGuide GetThinningGuide()
        {
            // Builds a guide without a unit, using the engine's treatment control table.
            return GetThinningGuide(_trmtModelConfig);
        }

        public static IThinningGuide GetThinningGuide(TreatmentModelControlTable configuration)
        {
            // The unit-free form maps the same types to the same guide classes as the overload
            // with a unit.
            switch (configuration.ThinningGuideType)
            {
                case ThinningGuideType.Polynomial:
                    return new PolynomialThinningGuide(configuration.MinDiameterThinning, configuration);
                case ThinningGuideType.SKS:
                    return new SKSThinningGuide(configuration.MinDiameterThinning, configuration);
                case ThinningGuideType.Logarithmic:
                    return new IngvarThinningGuide(configuration.MinDiameterThinning, configuration);
                case ThinningGuideType.StemDensity:
                    return new StemDensityThinningGuide(configuration.MinDiameterThinning, configuration);
                case ThinningGuideType.Ingvar:
                    return new IngvarOriginalThinningGuide(configuration.MinDiameterThinning, configuration);
                default:
                    return new HuginThinningGuide(configuration.MinDiameterThinning, configuration);
            }
        }

        public virtual bool Thin(TreatmentUnit tu, ThinningSpecification specification, IThinningGuide thinningGuide = null, bool enforced = false, bool updateSpecification = true)
        {
            initializeThinningSimulator();

            if (_nvControlTable != null && _trmtModelConfig.RetainHighStumpsThinning && _trmtModelConfig.HighStumpsCountThinning > 0)
            {
                NatureConservationAllocator allocator = new NatureConservationAllocator(_nvControlTable,
                    _trmtModelConfig);
                allocator.CreateHighStumps(tu, true);
            }

            if (updateSpecification)
            {
                specification.Update(Configuration, thinningGuide ?? GetThinningGuide(tu), tu, TreatmentType.Thinning);
            }

            if (Configuration.ThinningConfigurationManager.ThinningConfiguration.ThinningModel ==
                ThinningModelType.HuginOld ||
                (
                specification.HasAutoGeneratedRows &&
                _thinningSimulator is HuginThinningSimulator))
            {
                HuginOldThinningSimulator oldSimulator = new HuginOldThinningSimulator(Configuration, specification.HuginOldParameters);
                specification.ResetClasses();
                return oldSimulator.Thin(tu, specification, enforced);
            }
            return _thinningSimulator.Thin(tu, specification, enforced);
        }

        public bool Thin(TreatmentUnit tu)
        {
            // A default thinning specification, which Thin then updates from the default thinning
            // guide.
            ThinningSpecification thinSpecification = new ThinningSpecification(1, false, 0, 0);
            return Thin(tu, thinSpecification, null, false, true);
        }

        public bool SelectionFelling(TreatmentUnit tu, ThinningSpecification specification, bool updateSpecification = true)
        {
            // Uses a new selection guide built for the unit.
            return SelectionFelling(tu, specification, GetSelectionGuide(tu), updateSpecification);
        }

        public bool SelectionFelling(TreatmentUnit tu, ThinningSpecification specification, SelectionGuide guide,
            bool updateSpecification = true)
        {
            foreach (PredictionUnit p in tu.PredictionUnits)
            {
                // All retention marks are cleared first so retention is chosen again for this
                // felling. Subtracting the flag only removes it because the Where keeps just the
                // trees that already carry Retained.
                foreach (Tree t in p.Trees.TreesOnly.Where(t => t.IsTypeOf(TreeType.Retained)))
                {
                    //Undo the retention marker on this tree.
                    t.TreeTypeResidual -= TreeType.Retained;
                }
            }

            // If retained trees should be chosen according to threshold
            if (_nvControlTable != null && _trmtModelConfig != null && _trmtModelConfig.RetainTrees && _trmtModelConfig.TreeRetentionConditionValue > 0)
            {
                NatureConservationAllocator allocator = new NatureConservationAllocator(_nvControlTable, 
                    _trmtModelConfig);
                allocator.RetainTrees(tu, false, _trmtModelConfig.ShuffleRetentionClasses, false);
            }
            if (updateSpecification)
            {
                // Updates the specification from the treatment control table and the selection
                // guide.
                specification.Update(_trmtModelConfig, guide, tu, true);
            }

            // Same choice as in Thin, based on the selection-felling configuration and the
            // selection simulator.
            if (Configuration.ThinningConfigurationManager.SelectionFellingConfiguration.ThinningModel ==
                ThinningModelType.HuginOld ||
                (specification.HasAutoGeneratedRows && _selectionSimulator is HuginThinningSimulator))
            {
                HuginOldThinningSimulator oldSimulator = new HuginOldThinningSimulator(Configuration, specification.HuginOldParameters);
                specification.ResetClasses();
                return oldSimulator.SelectionFelling(tu, specification);
            }
            return _selectionSimulator.SelectionFelling(tu, specification);
        }

        public virtual bool Fertilize(TreatmentUnit tu)
        {
            // Passes the age setting that initEngine read from the production model table.
            return Fertilizer.Fertilize(tu, _controlCategory, AgeSetting);
        }

        public virtual void FertilizeIntensive(TreatmentUnit tu, int minIntervalPeriods)
        {
            IntensiveFertilizer.Fertilize(tu, _controlCategory, minIntervalPeriods);
        }

        public bool DoInGrowth
        {
            // Backed by _doIngrowth, which defaults to true.
            get { return _doIngrowth; }
            set { _doIngrowth = value; }
        }

        #region 'Regression Tests'
        /// <summary>
        /// This regenerates the site in certain cases.
        /// </summary>
        /// <param name="tu"></param>
        /// <param name="specification"></param>
        /// <param name="yearsToStartPeriod"></param>
        public void PerformRegenerationFromStandObject(TreatmentUnit tu, RegenerationSpecification specification, IList<double> yearsToStartPeriod)
        {
            // Runs only the stand-object regeneration step of Initialize, with the same conditions
            // and without the initialization around it.
            if (regenerateFromStandObject(tu, _trmtModelConfig.ConiferCriteria))
            {
                simulateInitialRegenerationFromStandObject(tu, yearsToStartPeriod, specification);
            }
        }

        public void ReplaceRegenerationWithIntensive(
            TreatmentUnit tu, RegenerationSpecification regenSpecForIntensive)
        {
            // Acts only at the first period, on units reserved for intensive fertilization that
            // have a planting in the current period.
            if (tu.CurrentPeriod == 0)
            {
                if (tu.IsReservedForIntensiveFertilization() &&
                    tu.Treatments.Find(TreatmentType.Planting, false) == 0)
                {
                    // Initialize forest
                    if (tu.TreatmentControlCategory == null)
                    {
                        tu.TreatmentControlCategory = (ControlCategory)_controlCategory;
                    }
                    // Clear existing data
                    tu.Reset();
                    // Reserve unit for future stand level regeneration
                    tu.ReserveForIntensiveFertilization();
                    // Regenerates with the configured target height for spruce plantations. The
                    // dictionary lookup throws when that type has no entry.
                    SimulateRegenerationForIntensiveFertilization(tu, regenSpecForIntensive,
                        _trmtModelConfig.HeightTargetRegenerationModels[RegenerationType.SprucePlantation], null);
                }
            }
        }

        #endregion

        protected Production ProductionModel
        {
            // Used by PrognosGrowth and the intensive regeneration model; other members use the
            // same object through _production.
            get { return _production; }
            set
            {
                // Rejects null, so the growth code can call it without checks.
                if (value == null)
                    throw new ArgumentNullException();

                _production = value;
            }
        }

        /* Control table getter methods */

        public TreatmentModelControlTable Configuration
        {
            // The treatment model control table read in initEngine.
            get { return _trmtModelConfig; }
        }

        public ProductionModelControlTable ProductionModelConfiguration
        {
            // The production model control table read in initEngine.
            get { return _prodModConfig; }
        }

        protected void AssignHeightAndVolume(TreatmentUnit t, bool calculateBiomass = true)
        {
            // Initial dead-tree volume is assigned only in period 0. Volume and before aggregates
            // are refreshed per prediction unit, and the unit's aggregates at the end.
            foreach (PredictionUnit p in t.PredictionUnits)
            {
                AssignHeightAndVolume(p, calculateBiomass);
                if (t.CurrentPeriod == 0) _production.AssignInitialDeadTreeVolume(p);
                p.Trees.UpdateVolumeBefore();
                p.Trees.UpdateBefore();
            }

            t.UpdateBefore();
        }

        protected void AssignHeight(TreatmentUnit t, double periodLength = 5.0)
        {
            // Passes the period length on, so interpolated steps can grow heights for less than
            // five years.
            foreach (PredictionUnit p in t.PredictionUnits)
            {
                AssignHeight(p, periodLength);
            }
        }

        private void AssignVolume(TreatmentUnit t)
        {
            // Sapling diameters and plant volumes are assigned only to sapling plots or plots that
            // contain saplings.
            foreach (PredictionUnit p in t.PredictionUnits)
            {
                _production.AssignTreeVolume(p);
                if (p.Before.PlotType.HasFlag(PlotTypes.Saplings) || p.Trees.SaplingsOnly.Count > 0)
                {
                    _production.AssignSaplingDiameter(p);
                    _production.AssignPlantVolume(p);
                    p.Trees.UpdateBefore();
                }

                p.Trees.UpdateVolumeBefore();
            }
        }

        private void AssignBiomass(TreatmentUnit t)
        {
            // Crown diameter and crown length are assigned before biomass for the same period.
            foreach (PredictionUnit p in t.PredictionUnits)
            {
                _production.AssignCrownDiameter(p, t.CurrentPeriod);
                _production.AssignCrownLength(p, t.CurrentPeriod);
                _production.AssignBiomass(p, t.CurrentPeriod);
            }
        }

        protected virtual void PrognosGrowth(TreatmentUnit t)
        {
            // The growth adjustment runs before growth only in the first period.
            if (t.CurrentPeriod == 0)
            {
                t.AdjustGrowth(false);
            }

            foreach (PredictionUnit p in t.PredictionUnits)
            {
                PrognosGrowth(p);
            }
        }
        /// <summary>
        /// Computes one period's growth for a plot in order: sort and clean saplings, tree growth,
        /// mortality, then sapling height growth or ingrowth, then calibration. When breeding
        /// applies, growth is also run with the bred site index first, and bred trees are given the
        /// extra basal area growth at the end.
        /// </summary>
        protected virtual void PrognosGrowth(PredictionUnit p)
        {
            // Trees are sorted and updated before growth, after low saplings on non-productive
            // land have been removed.
            p.Trees.Sort(TreeCollection.SortType.After, false);
            removeLowSaplingsFromNonproductiveForest(p);
            p.Trees.UpdateTrees(false);
            bool basalAreaChangeAfterBreeding = false;
            IDictionary<Guid, double> basalAreaForModSiteIndex = null;
            if (p.Trees.Count > 0)
            {
                // Computed before the normal growth, because it runs the growth with the bred site
                // index and is then overwritten by the regular AssignTreeGrowth.
                basalAreaForModSiteIndex = getBasalAreaForModifiedSiteIndex(p);

                ProductionModel.AssignTreeGrowth(p);
                if (basalAreaForModSiteIndex != null && p.Trees.TreesAndIngrownTrees.Count > 0)
                {
                    for (var i = 0; i < p.Trees.Count; i++)
                    {
                        var t = p.Trees[i];
                        if (basalAreaForModSiteIndex.ContainsKey(t.TreeGuid))
                        {
                            // Each map entry becomes the bred basal area minus the normal one.
                            // Example: 0.0040 minus 0.0035 leaves 0.0005 and sets the flag.
                            if ((basalAreaForModSiteIndex[t.TreeGuid] -= getBasalAreaAfterGrowth(t)) > 0)
                            {
                                basalAreaChangeAfterBreeding = true;
                            }
                        }
                    }
                }
            }

            // Mortality is assigned after diameter growth and before sapling growth or ingrowth.
            assignMortality(p);

            // Plots with saplings, or with no trees at all, get sapling height growth and damage.
            // Only tree plots without saplings get ingrowth.
            if (p.Trees.SaplingsOnly.Count > 0 || p.Trees.Count == 0)
            {
                //Create a regenearation specification to pass around with empty values for seed trees and soil-prep.
                RegenerationSpecification spec = null;
                // Looks for a regeneration treatment as far back as the history goes, stopping at
                // any felling. When one is found its details shape the sapling growth; otherwise
                // the specification stays null.
                var initialPlanting = p.TreatmentUnit.Treatments.FindTreatment(p.TreatmentUnit.CurrentPeriod,
                    TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing |
                    TreatmentType.ExtensiveRegeneration,
                    100000,
                    TreatmentType.Thinning | TreatmentType.FinalFelling | TreatmentType.OtherFelling |
                    TreatmentType.Selection | TreatmentType.FinalFellingSeedTrees | TreatmentType.RemovalOfOverstorey);

                if (initialPlanting != null)
                {
                    var breedingSettings = initialPlanting.RegenerationDetails.BreedingSettings;
                    var regenerationDetails = initialPlanting.RegenerationDetails;
                    
                    spec = new RegenerationSpecification(0.0, 
                        regenerationDetails.NumberOfSaplings, 
                        RegenerationMethodCode.Planting, 
                        regenerationDetails.SpeciesGroup, 
                        SoilPreparationTreatmentCode.None, false, breedingSettings, null);
                }

                // Sapling height growth and plant damage are both computed for a five-year period.
                this.ProductionModel.AssignSaplingHeightGrowth(p,spec, 5);
                this.ProductionModel.AssignPlantDamage(p, 5);
            }
            else if (p.After.PlotType.HasFlag(PlotTypes.Trees))
            {
                PrognosIngrowth(p);
            }

            // Adjust tree growth with height difference
            if (!NystromCoefficients.IsLowProductive(p.TreatmentUnit))
            {
                CalibrateTreeGrowthWithWholeStandModel(p);
            }
            CalibrateGrowthForThinningEffect(p);

            // Bred trees with a positive difference get their diameter growth raised so that basal
            // area at diameter plus growth grows by that difference.
            if (basalAreaChangeAfterBreeding)
            {
                for (var i = 0; i < p.Trees.Count; i++)
                {
                    var t = p.Trees[i];
                    double basalAreaGrowth = 0d;
                    basalAreaForModSiteIndex.TryGetValue(t.TreeGuid, out basalAreaGrowth);
                    if (t.Breeded && basalAreaGrowth > 0)
                    {
                        // Example: diameter 20 with growth 1 gives the basal area at 21 plus the
                        // difference, converted back to a diameter; growth becomes that diameter
                        // minus 20.
                        var newDiameter =
                            (float)
                            BasalAreaConverter.BasalAreaToDiameter(
                                BasalAreaConverter.DiameterToBasalArea(t.Diameter + t.Growth) + basalAreaGrowth);
                        t.Growth = newDiameter - t.Diameter;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null unless the plot has trees, a regeneration since the last final felling, and
        /// breeding enabled on that regeneration. Otherwise it maps each tree's GUID to its basal
        /// area after growth computed with the bred site index.
        /// </summary>
        private IDictionary<Guid, double> getBasalAreaForModifiedSiteIndex(PredictionUnit p)
        {
            IDictionary<Guid, double> map = null;
            if (p.Trees.TreesAndIngrownTrees.Count > 0)
            {

                Treatment treatment = p.PreviousTreatments.FindTreatment(
                    p.CurrentPeriod,
                    TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing |
                    TreatmentType.ExtensiveRegeneration,
                    p.PreviousTreatments.Count, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees,
                    out int foundPeriod);
                // foundPeriod is negative when no such regeneration exists, and then no map is
                // built.
                if (foundPeriod >= 0)
                {
                    if (treatment.RegenerationDetails?.BreedingSettings?.UseBreeding ?? false)
                    {
                        map = new Dictionary<Guid, double>();
                        try
                        {
                            // The finally block switches the bred site index off again even when
                            // growth throws, so the normal growth in PrognosGrowth is not
                            // affected.
                            p.After.DoCalculationsWithBreededSiteIndex = true;

                            this.ProductionModel.AssignTreeGrowth(p);
                            if (!NystromCoefficients.IsLowProductive(p.TreatmentUnit))
                            {
                                CalibrateTreeGrowthWithWholeStandModel(p);
                            }
                            CalibrateGrowthForThinningEffect(p);
                            for (var i = 0; i < p.Trees.Count; i++)
                            {
                                var t = p.Trees[i];
                                map[t.TreeGuid] = getBasalAreaAfterGrowth(t);
                            }
                        }
                        finally
                        {
                            p.After.DoCalculationsWithBreededSiteIndex = false;
                        }
                    }

                }
            }

            return map;
        }

        private double getBasalAreaAfterGrowth(Tree t)
        {
            // Basal area at the diameter after this period's growth.
            return BasalAreaConverter.DiameterToBasalArea(t.Diameter + t.Growth);
        }

        protected void CalibrateTreeGrowthWithWholeStandModel(PredictionUnit p)
        {
            // Calibrates only when stand growth is enabled and the plot has basal area and at
            // least one tree.
            if (_production.UseStandGrowth && p.Trees.After.BasalArea > 0 && p.Trees.TreesOnly.Count > 0)
            {
                _production.CalibrateTreeGrowthWithWholeStandModel(p);
            }
        }

        protected void CalibrateGrowthForThinningEffect(PredictionUnit p)
        {
            // Adjusts growth when the thinning effect exceeds 1 or the basal area growth factors
            // differ from their defaults, and only on plots with basal area and trees.
            double plotSeverity = _production.GetThinningEffect(p);
            if (plotSeverity > 1 || !_prodModConfig.AdjustmentFactors.BasalAreaGrowthFactorsSettings.IsDefault())
            {
                if (p.Trees.After.BasalArea > 0 && p.Trees.TreesOnly.Count > 0)
                {
                    Production.AdjustTreeGrowthWithAdjustmentFactors(p, plotSeverity,
                        _prodModConfig.AdjustmentFactors.BasalAreaGrowthFactorsSettings);
                }
            }
        }

        protected void assignMortality(PredictionUnit p)
        {
            // Some tests skip mortality entirely by setting this in the constructor.
            if (_skipMortalityAssignment)
            {
                return;
            }

            if (p.Trees.Count == 0)
            {
                return;
            }

            FellingYears fellingYears = p.TreatmentUnit.ParentAreaFellingYears;
            int currentPeriod = p.TreatmentUnit.CurrentPeriod;
            // Reads the first TreatmentData entry of the current period's result; its
            // storm-felling flag and treatment choose the mortality branch.
            TreatmentData treatmentData =
                (TreatmentData) p.TreatmentUnit.GetResult(currentPeriod).Treatment(typeof (TreatmentData))[0];

            bool stormFellingOccured = treatmentData.StormFellingOccured;
            bool adjustmentPerformedAfterGS10 = false;
            double? timeAfterGS10Status = fellingYears?.YearsSinceFellingTreatment(p.TreatmentUnit.GetYear(p.TreatmentUnit.CurrentPeriod));
            // Fixed set-aside mortality applies only within 10 years after the felling year; the
            // years are truncated, so 3.7 becomes 3. A unit without felling years skips this
            // branch.
            if (_prodModConfig.AdjustMortalityInSetAsides &&
                _prodModConfig.SetAsidesMortalityFunction == SetAsideMortalityFunction.FixedMortality &&
                timeAfterGS10Status != null &&
                timeAfterGS10Status < 10)
            {
                adjustmentPerformedAfterGS10 = true;
                ProductionModel.AssignMortalityExposedNC(p, (int)timeAfterGS10Status.Value);
            }
            else if (stormFellingOccured && !TreatmentCollection.IsThinning(treatmentData.Treatment))
            {
                // A storm without thinning gets storm-felling mortality alone. With thinning, the
                // regular mortality runs first and the storm mortality is added.
                ProductionModel.AssignMortalityStormFelling(p, treatmentData);
            }
            else if (stormFellingOccured && TreatmentCollection.IsThinning(treatmentData.Treatment))
            {
                ProductionModel.AssignMortality(p);
                ProductionModel.AssignMortalityStormFelling(p, treatmentData);
            }
            else
            {
                ProductionModel.AssignMortality(p);
            }

            // Additional mortality is skipped only when the fixed set-aside branch ran.
            if (!adjustmentPerformedAfterGS10 && _prodModConfig.AdditionalMortality)
            {
                ProductionModel.AssignAdditionalMortality(
                    p, yearsFFApplicable(p.TreatmentUnit, _prodModConfig.AdditionalMortalityFFApplicableFactor));
            }
        }

        /// <summary>
        /// Counts how long final felling has been applicable, walking back from the current period
        /// with the age check and a window of MinFinalFellingAge × (factor − 1), for example 80 ×
        /// (1.2 − 1) = 16 years. It returns the current year minus the earliest year in the
        /// unbroken run, 0 when only the current period qualifies, and −1 when the current period
        /// does not.
        /// </summary>
        private double yearsFFApplicable(TreatmentUnit t, double ffAgeFactor)
        {
            int i = t.CurrentPeriod;
            double? lastApplicable = null;
            double? first = null;
            var data = t.GetBefore(i);
            var ffApplicableWindow = data.MinFinalFellingAge.HasValue ? (data.MinFinalFellingAge.Value) * (ffAgeFactor - 1) : 0;
            while (i >= 0 && IsFinalFellingApplicable(t, i, ffApplicableWindow, true))
            {
                var year = t.GetYear(i);
                if (!first.HasValue)
                {
                    first = year;
                }
                lastApplicable = year;
                i--;
            }

            if (!first.HasValue)
            {
                return -1;
            }
            else
            {
                return first.Value - lastApplicable.Value;
            }
        }

        protected void PrognosIngrowth(PredictionUnit p)
        {
            // No ingrowth without an ingrowth model, or when the next period would reach
            // MaxPeriod.
            if (_prodModConfig.IngrowthModel == IngrowthModelType.None ||
                p.TreatmentUnit.CurrentPeriod + 1 >= p.TreatmentUnit.MaxPeriod)
            {
                return;
            }
            // check if the tree unit should have it
            var periodsSinceCleaning =
                p.TreatmentUnit.Treatments.Find(TreatmentType.NatureConservationUnderstoreyCleaning,
                    TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);

            // Ingrowth is skipped for a number of periods after a nature conservation understorey
            // cleaning since the last final felling. Example: PeriodsToExclude 2 blocks it one
            // period after the cleaning. With no such cleaning, Find gives −1 and ingrowth is
            // allowed.
            if ((periodsSinceCleaning == -1 ||
                periodsSinceCleaning >= _trmtModelConfig.UnderstoreyCleaningSettings.PeriodsToExclude))
            {
                var ingrownTrees = _production.GetIngrowth(p);
                if (ingrownTrees != null && ingrownTrees.Count > 0)
                {
                    p.Trees.AddIngrownTrees(ingrownTrees);
                }
            }
        }

        protected virtual void CalculateNextPeriod(TreatmentUnit tu, double periodLength)
        {
            // Advances the unit. Plots that crossed the sapling height threshold are then regrown,
            // and land use, sapling diameters and plot types are refreshed.
            tu.Grow();
            // grow small tu:s path to other plantcategory
            interpolateTreatmentUnitsThatGoFromYoungToEstablishedStand(tu, periodLength);
            AssignLandUse(tu);
            updateTreesAndSaplings(tu);
        }

        protected void AssignLandUse(TreatmentUnit tu)
        {
            // Assigns land use for this single unit at its current period.
            _landUseAssigner.AssignLandUse(new[] { tu }, tu.CurrentPeriod,false);
        }
        /// <summary>
        /// Splits the period of plots whose saplings crossed the height threshold. The part up to
        /// the crossing is interpolated as saplings, the plot becomes a tree plot, and it is grown
        /// again as trees for the rest of the period. The unit is then stepped back one period so
        /// the two growth steps count as one.
        /// </summary>
        private void interpolateTreatmentUnitsThatGoFromYoungToEstablishedStand(TreatmentUnit tu, double periodLength)
        {
            var toGrow = new List<Tuple<PredictionUnit, double>>();
            // Skipped when more than 20% of the non-impediment plots have waiting saplings.
            // Example: 2 of 8 plots gives 0.25.
            if (tu.PredictionUnits.Count(p => p.Trees.WaitingSaplingsOnly.Count > 0) / (double)tu.PredictionUnits.Count(p => !p.IsImpediment) > 0.20)
            {
                return;
            }
            var first = false;
            foreach (var predictionUnit in tu.PredictionUnits.Where(p => p.Before.PlotType.HasFlag(PlotTypes.Saplings)))
            {
                double hSaplingBefore = predictionUnit.Trees.GetBefore(tu.CurrentPeriod - 1).MeanHeightArithmeticSaplings;
                double hSapling = predictionUnit.Trees.Before.MeanHeightArithmeticSaplings;

                if (hSapling >= _prodModConfig.HeightThresholdSaplingToTreePlot)
                {
                    // Fraction of the period needed to reach the threshold. Example: threshold
                    // 1.3, heights 1.0 before and 1.6 now, and a 5-year period give 5 × 0.3 / 0.6
                    // = 2.5 years, leaving 2.5 years of tree growth. The result is clamped to 0 to
                    // the period length.
                    var passedHeight = (periodLength * (_prodModConfig.HeightThresholdSaplingToTreePlot - hSaplingBefore))/ (hSapling - hSaplingBefore);
                    passedHeight = HMath.MinMax(0, passedHeight, periodLength);
                    var regularGrowth = periodLength - passedHeight;

                    AssignDiameterToPlants(predictionUnit);
                    predictionUnit.Trees.UpdateBefore();
                    LinearYearInterpolation.Interpolate(predictionUnit, (float)passedHeight, null);
                    if (predictionUnit.Trees.TreesOnly.Count > 0)
                    {
                        AssignHeight(predictionUnit, passedHeight);
                    }
                    predictionUnit.Before.PlotType = PlotTypes.Trees;
                    predictionUnit.After.PlotType = PlotTypes.Trees;
                    predictionUnit.Trees.ChangeSaplingsToTrees(_prodModConfig.MinDiameter);
                    // Land use is assigned only for the first converted plot.
                    if (!first) // only call land use once!
                    {
                        first = true;
                        AssignLandUse(tu);
                    }
                    // Computes tree growth and ingrowth for the converted plot, to be applied over
                    // the remaining years.
                    PrognosGrowth(predictionUnit); // growth and forcasting ingrowth
                    
                    toGrow.Add(new Tuple<PredictionUnit, double>(predictionUnit, regularGrowth));
                }
            } // step back and grow the others as usual on last period

            if (toGrow.Count > 0)
            {
                // Advances a second time so the remaining years can be interpolated.
                tu.Grow();
                foreach (var pToGo in toGrow)
                {
                    var p = pToGo.Item1;
                    AssignHeightAndVolume(p);
                    LinearYearInterpolation.Interpolate(p, (float)pToGo.Item2, null);
                    // The results of the second step are copied into the previous period, where
                    // they belong.
                    p.BeforeArray[tu.CurrentPeriod - 1] = p.BeforeArray[tu.CurrentPeriod];
                    p.AfterArray[tu.CurrentPeriod - 1] = p.AfterArray[tu.CurrentPeriod];
                    foreach (var t in p.Trees.TreesOnly)
                    {
                        // The earlier mortality is saved because CopyValues overwrites it; it is
                        // combined with the period before's mortality below.
                        var oldMort = t.MortalityArray[tu.CurrentPeriod - 1];
                        t.CopyValues(tu.CurrentPeriod, tu.CurrentPeriod - 1);
                        if (tu.CurrentPeriod >= 2)
                        {
                            // Growth for the period before is recomputed from the copied diameters
                            // and heights, so it ends at the new values.
                            t.GrowthArray[tu.CurrentPeriod - 2] = t.DiameterArray[tu.CurrentPeriod - 1] -
                                                                  t.DiameterArray[tu.CurrentPeriod - 2];
                            t.HeightGrowthArray[tu.CurrentPeriod - 2] = t.HeightArray[tu.CurrentPeriod - 1] -
                                                                        t.HeightArray[tu.CurrentPeriod - 2];
                            t.MortalityArray[tu.CurrentPeriod - 2] =
                                (float)
                                    HMath.CombinedProbability(new[]
                                        { t.MortalityArray[tu.CurrentPeriod - 2], oldMort });
                        }
                    }

                    p.Trees.UpdateBefore();
                    // The current period's stored states are cleared before the unit steps back.
                    p.BeforeArray[tu.CurrentPeriod] = null;
                    p.AfterArray[tu.CurrentPeriod] = null;
                    p.Trees.Sort(TreeCollection.SortType.Before, true);
                    
                }

                // Steps back one period without removing treatments, undoing the extra Grow.
                tu.BackWithoutRemovingTreatments(tu.CurrentPeriod - 1);
            }
        }
        /// <summary>
        /// Refreshes sapling diameters and growth, converts plots whose saplings reached the height
        /// threshold to tree plots, and assigns age, height and growth to ingrown trees. The return
        /// value is true only when some plot changed from saplings to trees.
        /// </summary>
        private bool updateTreesAndSaplings(TreatmentUnit tu)
        {
            var updated = false;
            var changedFromPlatToTrees = false;
            // problem if IUP is not simulated, no sapling at first prognos!
            int currentPeriod = tu.CurrentPeriod;
            bool plots = (tu.GetPlotTypes() & PlotTypes.Saplings) > 0;
            bool waitingSaplingExists = false;
            if (plots)
            {
                foreach (PredictionUnit predictionUnit in tu.PredictionUnits)
                {
                    if (predictionUnit.Trees.WaitingSaplingsOnly.Count > 0)
                    {
                        waitingSaplingExists = true;
                    }
                    if (predictionUnit.Before.PlotType.HasFlag(PlotTypes.Saplings))
                    {
                        AssignDiameterToPlants(predictionUnit);
                        if (currentPeriod > 0)
                        {
                            foreach (Tree sapling in predictionUnit.Trees.SaplingsOnly)
                            {
                                // Sapling diameter growth for the previous period is clamped at 0,
                                // so a smaller newly assigned diameter never gives negative
                                // growth.
                                sapling.GrowthArray[currentPeriod - 1] =
                                    Math.Max(0,
                                        sapling.DiameterArray[currentPeriod] -
                                        sapling.DiameterArray[currentPeriod - 1]);


                            }
                        }

                        predictionUnit.Trees.UpdateBefore();
                        updated = true;
                    }
                }
            }
            // Plot types are computed for every plot but applied only when no plot waits with
            // saplings.
            var newPlotTypes = getNewPlotTypes(tu);
            // Convert none potentially productive plots to tree plots.
            // if final felling is to be performed in the current period, we should treat the plot as
            // a 'wait-for-final-felling-saplings' plot and not change it to Trees.

            if (plots && !waitingSaplingExists)
            {
                // Only sapling plots, or plots of unknown type, whose new type is Trees are
                // converted, with saplings becoming trees at the model's minimum diameter.
                for (var i = 0; i < tu.PredictionUnits.Count; i++)
                {
                    PredictionUnit predictionUnit = tu.PredictionUnits[i];
                    if (newPlotTypes[i].HasFlag(PlotTypes.Trees))
                    {
                        if (predictionUnit.Before.PlotType.HasFlag(PlotTypes.Saplings) ||
                            predictionUnit.Before.PlotType == PlotTypes.Unknown)
                        {
                            predictionUnit.Before.PlotType = PlotTypes.Trees;
                            predictionUnit.After.PlotType = PlotTypes.Trees;
                            predictionUnit.Trees.ChangeSaplingsToTrees(_prodModConfig.MinDiameter);
                            predictionUnit.Trees.UpdateBefore();
                            updated = true;
                            changedFromPlatToTrees = true;
                        }
                    }
                }
            }

            foreach (var predictionUnit in tu.PredictionUnits)
            {
                // Ingrown trees get ages first, then initial heights and growth, with aggregates
                // updated between steps.
                if (predictionUnit.Trees.IngrownTreesOnly.Count > 0)
                {
                    _production.AssignTreeAge(predictionUnit, predictionUnit.Trees.IngrownTreesOnly);
                    predictionUnit.Trees.UpdateBefore();

                    _production.AssignInitialTreeHeights(predictionUnit, predictionUnit.Trees.IngrownTreesOnly);
                    _production.AssignTreeGrowth(predictionUnit, predictionUnit.Trees.IngrownTreesOnly);
                    predictionUnit.Trees.UpdateBefore();
                    updated = true;
                }
            }
            if (updated)
            {
                tu.UpdateBefore();
            }
            // The growth adjustment runs on every call, whether or not anything changed.
            tu.AdjustGrowth(true);
            return changedFromPlatToTrees;
        }

        /// <summary>
        /// Assign diameter to sprouts if they don't already have one.
        /// </summary>
        /// <param name="p"></param>
        protected virtual void AssignDiameterToPlants(PredictionUnit p)
        {
            // Virtual, so derived engines can assign sapling diameters differently.
            _production.AssignSaplingDiameter(p);
        }

        /// <summary>
        /// Heights come first because the volume, bark and crown calculations use them. Plant
        /// volume is computed only where saplings exist, and biomass only when requested.
        /// </summary>
        protected virtual void AssignHeightAndVolume(PredictionUnit p, bool calculateBiomass = true)
        {
            AssignHeight(p);
            _production.AssignTreeVolume(p);
            if (p.Before.PlotType.HasFlag(PlotTypes.Saplings) || p.Trees.SaplingsOnly.Count > 0)
            {
                _production.AssignPlantVolume(p);
            }
            _production.AssignBarkThickness(p);

            if (calculateBiomass)
            {
                _production.AssignCrownDiameter(p, p.TreatmentUnit.CurrentPeriod);
                _production.AssignCrownLength(p, p.TreatmentUnit.CurrentPeriod);
                _production.AssignBiomass(p, p.TreatmentUnit.CurrentPeriod);
            }
        }

        protected void AssignHeight(PredictionUnit p, double periodLength = 5.0)
        {
            // In the first period heights are assigned from scratch to trees and ingrown trees.
            // Later periods grow the existing heights over the given period length.
            if (p.TreatmentUnit.CurrentPeriod == 0)
            {
                // First time height is assigned
                _production.AssignInitialTreeHeights(p, p.Trees.TreesAndIngrownTrees);
            }
            else
            {
                _production.AssignGrowthTreeHeights(p, periodLength);
            }
        }

        /// <summary>
        /// Changing diameter when diameter is recorded the first period, but you are to use a different model
        /// will cause your diameters to jump over a five year period, 
        /// and you will see growth of trees when the model switches.
        /// This fix reassigns the period 1 diameters for trees that were saplings in the second period
        /// assuming the initial model as if it was a sapling in all periods evenly growing towards the actual
        /// value of period 1.
        /// </summary>
        /// <param name="p">The plot in question.</param>
        private void smoothifyDiameterIncreaseAfterModelSwitch(PredictionUnit p)
        {
            TreatmentUnit treatmentUnit = p.TreatmentUnit;
            int secondToLastPeriod = treatmentUnit.CurrentPeriod - 2;

            if (secondToLastPeriod <= 0)
            {
                return;
            }

            if (p.BeforeArray[secondToLastPeriod].PlotType.HasFlag(PlotTypes.Saplings) &&
                p.BeforeArray[treatmentUnit.CurrentPeriod - 1].PlotType.HasFlag(PlotTypes.Trees) &&
                p.BeforeArray[treatmentUnit.CurrentPeriod].PlotType.HasFlag(PlotTypes.Trees))
            {

                PredictionUnit pAsSapling = p.Clone(treatmentUnit);
                foreach (Tree t in pAsSapling.Trees.TreesOnly)
                {
                    t.TreeCategory = TreeCategoryType.Sapling;
                    t.TreeType = TreeType.Sapling;
                }
                pAsSapling.UpdateBefore();
                _production.AssignSaplingDiameter(pAsSapling);

                foreach (Tree t in pAsSapling.Trees.SaplingsOnly)
                {
                    Tree originalTree = p.Trees.Find(t.OriginalId);
                    float middleDiameter = 0.5f * (originalTree.Diameter + t.Diameter);
                    float growthFix = middleDiameter - originalTree.Diameter;
                    originalTree.GrowthArray[treatmentUnit.CurrentPeriod - 1] += growthFix;
                    originalTree.Diameter = middleDiameter;
                }
            }

        }

        /// <summary>
        /// Keyed by prediction unit index. A sapling plot with saplings whose mean height reaches
        /// the threshold is marked Trees; every other plot keeps its current type.
        /// </summary>
        private Dictionary<int, PlotTypes> getNewPlotTypes(TreatmentUnit tu)
        {
            var list = new Dictionary<int, PlotTypes>();
            for (var i = 0; i < tu.PredictionUnits.Count; i++)
            {
                PredictionUnit p = tu.PredictionUnits[i];
                list.Add(i, p.Before.PlotType);
                if (p.Before.PlotType.HasFlag(PlotTypes.Saplings) && p.Trees.Before.NoOfSaplings > Double.Epsilon
                    && p.Trees.Before.MeanHeightArithmeticSaplings >= _prodModConfig.HeightThresholdSaplingToTreePlot)
                {
                    list[i] = PlotTypes.Trees;
                }
            }
            return list;
        }

        /// <summary>
        /// Builds the Production object first, because the treatment and production tables are read
        /// through it. Either missing table throws. A domain category must contain a nature
        /// conservation table. The regeneration, cleaning and selection simulators are then chosen
        /// from the tables, and the age setting is copied.
        /// </summary>
        protected virtual void initEngine(IControlCategory us)
        {
            _production = new Production(us);
            _controlCategory = us;

            _trmtModelConfig = _production.TrmtModelControlTable;
            if (_trmtModelConfig == null)
            {
                throw new ArgumentException("Configuration has not been intialized");
            }

            _prodModConfig = _production.ProdModControlTable;
            if (_prodModConfig == null)
            {
                throw new ArgumentException("Production Model Control Table not defined");
            }

            if (_domainCategory != null)
            {
                _nvControlTable = (NatureConservationControlTable)_domainCategory.GetControlTable(
                    typeof(NatureConservationControlTable), 
                    true);
                if (_nvControlTable == null)
                {
                    throw new ArgumentException("Nature Conservation Control Table not defined");
                }
            }

            // The database simulator needs both the Database model type and a database connection;
            // otherwise the height-model simulator is used.
            if (_trmtModelConfig.RegenerationModelType == PlantModelType.Database && _dbInfo != null)
            {
                _plantSimulator = new DatabaseRegenerationSimulator(_production, _dbInfo);
            }
            else
            {
                _plantSimulator = new RegenerationSimulatorUsingHeightModel(_production);
            }

            // CLEANING
            _cleaningSimulator = createCleaningSimulator(_trmtModelConfig);

            if (_trmtModelConfig.ThinningConfigurationManager.SelectionFellingConfiguration.ThinningModel ==
                ThinningModelType.LOEriksson)
            {
                _selectionSimulator = new HeurekaThinningSimulator(_trmtModelConfig);
            }
            else if (_trmtModelConfig.ThinningConfigurationManager.SelectionFellingConfiguration.ThinningModel ==
                ThinningModelType.Hugin)
            {
                _selectionSimulator = new HuginThinningSimulator(_trmtModelConfig);
            }
            else
            {
                _selectionSimulator = new HuginOldThinningSimulator(_trmtModelConfig);
            }
            _ageInitializer = new AgeInitializer(_production);
            // A land-use assigner built with null arguments, used only for single-unit
            // assignments.
            _landUseAssigner = new LandUseAssigner(null, null, null);
            AgeSetting = _prodModConfig.AgeSetting;
        }

        private void initializeThinningSimulator()
        {
            // Same selection as for selection felling, but read from the thinning configuration.
            if (_trmtModelConfig.ThinningConfigurationManager.ThinningConfiguration.ThinningModel ==
                ThinningModelType.LOEriksson)
            {
                _thinningSimulator = new HeurekaThinningSimulator(_trmtModelConfig);
            }
            else if (_trmtModelConfig.ThinningConfigurationManager.ThinningConfiguration.ThinningModel ==
                ThinningModelType.Hugin)
            {
                _thinningSimulator = new HuginThinningSimulator(_trmtModelConfig);
            }
            else
            {
                _thinningSimulator = new HuginOldThinningSimulator(_trmtModelConfig);
            }
        }

        private bool containsNoneProposal(TreatmentUnit tu)
        {
            if (tu.TreatmentProposals == null)
            {
                return false;
            }
            if (!tu.TreatmentProposals.TryGetValue(TreatmentProposalSource, out var proposalCollection))
            {
                return false;
            }

            // True when a None proposal falls in the unit's current period. Missing proposals give
            // false.
            return proposalCollection.Any(
                proposal => proposal.TreatmentType == TreatmentType.None &&
                            tu.CurrentPeriod == PeriodHandler.GetPeriodForYear(proposal.TreatmentYear).Period
            );
        }

        private ICleaningSimulator createCleaningSimulator(TreatmentModelControlTable configuration)
        {
            // Hugin cleaning when configured; any other type gets Heureka cleaning with a
            // recommended-stem calculator.
            if (configuration.CleaningModelType == CleaningModelType.HuginCleaning)
            {
                return new HuginCleaningSimulator(configuration.DeterministicCleaning);
            }

            var cleaningSettings = configuration.HeurekaCleaningConfiguration;
            var recommendedStem = new CleaningRecommendedStem(configuration);
            return new HeurekaCleaningSimulator(cleaningSettings, recommendedStem, configuration.DeterministicCleaning);
        }

        /// <summary>
        /// Initial stand should be regenerated using the stands stand object (standing object)
        /// </summary>
        /// <param name="tu">The treatment inteded for simulation.</param>
        /// <param name="coniferCriteria">Maximum diameter fo a conifer.</param>
        /// <returns>True if the tu should be regetated in this way, false otherwise.</returns>
        private bool regenerateFromStandObject(TreatmentUnit tu, int coniferCriteria)
        {
            // Only units imported from a stand register with stand object data qualify. The unit
            // must be a sapling plot, the stand object's mean height must be below 2 and its stems
            // above 500, with missing stems counted as 0. No prediction unit may already hold
            // saplings.
            StandObjectData standObject = tu.StandObjectData;
            if (tu.OwningArea != null && tu.OwningArea.ImportSource == ImportSourceType.StandRegister &&
                standObject != null)
            {
                if (!standObject.Guid.Equals(Guid.Empty) &&
                    tu.Before.PlotTypes.HasFlag(PlotTypes.Saplings) &&
                    StandObjectCalculator.CalculateMeanHeight(standObject, coniferCriteria, true) < 2)
                {
                    if (standObject.Stems.GetValueOrDefault(0) > 500)
                    {
                        foreach (PredictionUnit p in tu.PredictionUnits)
                        {
                            if (p.Trees.SaplingsOnly.Count > 0)
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Seeding of initial regeneration using a stands stand object.
        /// </summary>
        /// <param name="tu">The entire tu</param>
        /// <param name="yearsToStartPeriod">The period the simulations starts with.</param>
        /// <param name="spec"></param>
        private void simulateInitialRegenerationFromStandObject(TreatmentUnit tu, IList<double> yearsToStartPeriod, RegenerationSpecification spec = null)
        {
            // The tree count of each prediction unit is recorded before regeneration, so every
            // tree added by the simulator can be found afterwards and given its residual category
            // for the current period.
            RegenerationSimulatorUsingStandRegister model = new RegenerationSimulatorUsingStandRegister(_production);
            var modPlotTypes = tu.PredictionUnits.Select(p => new {pUnit = p, count = p.Trees.Count}).ToList();
            model.IsInitialRegeneration = true;
            model.SimulateRegeneration(tu, spec, -1, yearsToStartPeriod);
            foreach (var modPlot in modPlotTypes)
            {
                for (var i = modPlot.count; i < modPlot.pUnit.Trees.Count; i++)
                {
                    modPlot.pUnit.Trees[i].TreeCategoryArray[tu.CurrentPeriod] =
                        modPlot.pUnit.Trees[i].TreeCategoryResidualArray[tu.CurrentPeriod];
                }
            }

            // Existing database trees are then handled with affectBefore false: small ones are
            // removed and large ones become overstorey in both TreeType and TreeTypeResidual.
            foreach (var pUnit in tu.PredictionUnits)
            {
                handleExistingTreesAtInitialRegeneration(false, pUnit);
                pUnit.UpdateBefore();
                pUnit.UpdateAfter(null);
            }
            tu.UpdateBefore();
        }

        private void doFertilizationAdjustment(TreatmentUnit tu)
        {
            // Biomass is recomputed only when a Fertilizer was among the growth adjusters of the
            // period before the current one.
            if (tu.GetGrowthAdjusters(tu.CurrentPeriod-1).Any(g => g is Fertilizer))
            {
                //update the biomass with
                foreach (var p in tu.PredictionUnits)
                {
                    _production.AssignBiomass(p);
                }
            }
        }
    }
}
