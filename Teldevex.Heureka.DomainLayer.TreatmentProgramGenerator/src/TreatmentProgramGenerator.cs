using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.CarbonAndNitrogen;
using Teldevex.Heureka.DomainLayer.ClimateModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.Interpolation;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.NatureConservation;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Checkerboard;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization;
using Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling;
using Teldevex.Heureka.DomainLayer.TreatmentModel.NatureConservation;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    /// <summary>
    /// Instances keep state between calls: the active category, engine, specification history,
    /// generation-2 cache and reserve programs persist, so a generator used for several units
    /// carries its last category forward and keeps reserve programs for every unit it has
    /// processed.
    /// </summary>
    public class TreatmentProgramGenerator
    {
        /// <summary>
        /// Rebuilt by initializeTreatmentEngine whenever the active category or the domain settings
        /// change and both are set; it stays null until then, and
        /// RecreateCheckerboardTreatmentProgram builds it on demand.
        /// </summary>
        private TreatmentUnitEngine _treatmentUnitEngine;
        /// <summary>
        /// _treatmentControlCategory is the active category whose tables are cached below;
        /// _firstGenerationControlCategory is written into every period of the unit by
        /// resetControlCategoriesInTreatmentUnit; _nextGenerationControlCategory becomes active
        /// after final felling and from generation 2; _defaultControlCategory is the fallback in
        /// GenerateDefaultProgramsIfNecessary.
        /// </summary>
        private IControlCategory _treatmentControlCategory, _firstGenerationControlCategory, _nextGenerationControlCategory, _domainSettings, _defaultControlCategory;
        /// <summary>
        /// Both tables are read from the active category by ChangeTreatmentControlTo and stay null
        /// before it is first called, so most methods below need that call first.
        /// </summary>
        private TpgControlTable _tpgControlTable;
        private PlanVisTreatmentControlTable _planVisTreatmentControlTable;
        /// <summary>
        /// Result types stored in every program; the constructor adds MandatoryResultTypes, and
        /// ValueData is removed once a category without a final-felling price list is activated.
        /// </summary>
        private readonly List<Type> _resultTypes;
        /// <summary>
        /// Set by ChangeTreatmentControlTo; when false, sortTreatmentPrograms does not sort and
        /// SetBestProgram marks the first program.
        /// </summary>
        private bool _hasPricelist;
        /// <summary>
        /// Number of periods that matter for results: programs are trimmed to this many results,
        /// program equality and duplicate specifications are judged only within it, and a final
        /// felling at or beyond it closes the generation chain.
        /// </summary>
        private readonly int _planningHorizon;
        /// <summary>
        /// When true the unit first grows half a period (2.5 years for a 5-year period), which also
        /// shifts the age arithmetic in findFirstFinalFelling and the fertilization timing
        /// adjustment.
        /// </summary>
        private readonly bool _periodMidpoint;
        private readonly bool _useTreatmentProposals;
        /// <summary>
        /// Cap on the number of programs kept by generateEvenAgedPrograms and
        /// generateContinuousProgram after sorting.
        /// </summary>
        private readonly int _maxPrograms;
        /// <summary>
        /// Year the simulation starts from; timeSinceHistoricFertilization adds the years between
        /// the unit's date and this year to the time since a historic fertilization.
        /// </summary>
        private readonly double _startYear;
        private readonly DBInfo _forestDb;
        private readonly OutputWindowPane _pane;
        /// <summary>
        /// Result types added to every generator's result list, whatever the caller passes.
        /// </summary>
        public static readonly Type[] MandatoryResultTypes = new Type[] { typeof(ForestDomainData), typeof(TreatmentData) };
        /// <summary>
        /// When set, used in place of any regeneration specification from the control tables, both
        /// at initialization and after final felling.
        /// </summary>
        private RegenerationSpecification _explicitRegenerationSpecification;
        /// <summary>
        /// Stack with one specification per simulated generation: CompleteEvenAgedGeneration pushes
        /// a specification while it is applied and pops it afterwards, and each program copies the
        /// current stack through SetTreatmentSpecificationHistory.
        /// </summary>
        private List<TreatmentSpecification> _treatmentSpecificationHistory;
        private ThinningSpecification _thinningSpecification;
        private ThinningSpecification _selectionSpecification;
        /// <summary>
        /// When true, CompleteEvenAgedGeneration splits first-generation checkerboard units and
        /// applyTreatmentSpecification merges white units with their sibling into one checkerboard
        /// program.
        /// </summary>
        public bool AutoCheckerboardUnitHandling { get; set; } = true;
        /// <summary>
        /// Selects which set of stored proposals on the unit is applied and consulted when deciding
        /// the first allowed action period.
        /// </summary>
        private TreatmentProposalSource _proposalSource = TreatmentProposalSource.StandwiseActivityProposal;
        private bool _removeUnneededResults = true;

        /// <summary>
        /// Stores the settings and builds the result-type list; no category is set here, so
        /// ChangeDomainSettingsTo and ChangeTreatmentControlTo must follow before any generation.
        /// For example, passing only ValueData gives ValueData, ForestDomainData and TreatmentData.
        /// </summary>
        public TreatmentProgramGenerator(bool periodMidpoint, bool treatmentProposals, int planningHorizon,
            int maxPrograms, IEnumerable<Type> resultTypes, DBInfo forestDb,
            IControlCategory defaultControlCategory = null, double? startYear = null)
        {
            // With no start year given, the current calendar year is used.
            _startYear = startYear ?? DateTime.Now.Year;
            _planningHorizon = planningHorizon;
            _maxPrograms = maxPrograms;
            _periodMidpoint = periodMidpoint;
            _useTreatmentProposals = treatmentProposals;
            _forestDb = forestDb;
            _defaultControlCategory = defaultControlCategory;
            _treatmentSpecificationHistory = new List<TreatmentSpecification>();
            // Programs that do not fit into a specification's share in applyTreatmentSpecification
            // are kept here per treatment unit guid and returned by
            // GetReserveProgramsForTreatmentUnit.
            _reservePrograms = new Dictionary<Guid, IList<TreatmentProgram>>();
            if (resultTypes == null) {
                _resultTypes = new List<Type>(MandatoryResultTypes);
            } else {
                _resultTypes = new List<Type>(resultTypes);
                // Mandatory types are appended only when missing, so each appears once.
                foreach (var mandatoryType in MandatoryResultTypes.Where(mandatoryType => !_resultTypes.Contains(mandatoryType))) {
                    _resultTypes.Add(mandatoryType);
                }
            }
            // Messages about fallbacks and missing specifications are written to this pane.
            _pane = OutputWindow.Instance.GetPane("Treatment Program Generation");
            _pane.Activate();
        }
        
        /// <summary>
        /// Runs one continuous-cover generation with a fresh generator that uses no period midpoint
        /// and no treatment proposals. Domain settings and category are set before generation so
        /// the engine and tables exist, and the handler is detached in finally even if generation
        /// throws.
        /// </summary>
        public static IList<TreatmentProgram> GenerateContinuousPrograms(int planningHorizon,
            IList<Type> resultTypes, IControlCategory treatmentControlCategory, IControlCategory domainSettings,
            TreatmentUnit tUnit, int maxAlternatives, DBInfo forestDb, ThinningSpecification selectionSpecification,
            CancelEventHandler programGenerated, bool reset = true)
        {
            // Units consisting only of impediment give no programs and are not simulated.
            if (tUnit.IsImpedimentOnly)
            {
                return new List<TreatmentProgram>();
            }
            var programGenerator = new TreatmentProgramGenerator(false, false, planningHorizon, maxAlternatives, resultTypes, forestDb);
            try {
                if (programGenerated != null) {
                    programGenerator.ProgramGenerated += programGenerated;
                }                
                programGenerator.ChangeDomainSettingsTo(domainSettings);
                // Set directly because resetControlCategoriesInTreatmentUnit reads this field
                // whenever the unit is reset.
                programGenerator._firstGenerationControlCategory = treatmentControlCategory;
                programGenerator.ChangeTreatmentControlTo(treatmentControlCategory);
                // A null selection specification leaves the getter to create one lazily from the
                // active tables.
                programGenerator.SelectionSpecification = selectionSpecification;
                // With reset false the unit keeps its present simulated state instead of being
                // reset and initialized.
                return programGenerator.generateContinuousProgram(tUnit, reset);
            } finally {
                if (programGenerated != null) {
                    programGenerator.ProgramGenerated -= programGenerated;
                }
            }
        }

        /// <summary>
        /// Produces one unmanaged program through a fresh generator limited to one program; unlike
        /// the continuous helper it does not check for impediment-only units.
        /// </summary>
        public static IList<TreatmentProgram> GenerateUnmanagedProgram(int planningHorizon,
            IList<Type> resultTypes, IControlCategory treatmentControlCategory, IControlCategory domainSettings,
            TreatmentUnit tUnit, DBInfo forestDb, CancelEventHandler programGenerated, bool reset = true)
        {
            var programGenerator = new TreatmentProgramGenerator(false, false, planningHorizon, 1, resultTypes, forestDb);
            try { 
                if (programGenerated != null) {
                    programGenerator.ProgramGenerated += programGenerated;
                }
                programGenerator.ChangeDomainSettingsTo(domainSettings);
                programGenerator._firstGenerationControlCategory = treatmentControlCategory;
                programGenerator.ChangeTreatmentControlTo(treatmentControlCategory);
                return programGenerator.generateUnmanagedProgram(tUnit, reset: reset);
            } finally {
                if (programGenerated != null) {
                    programGenerator.ProgramGenerated -= programGenerated;
                }
            }
        }

        /// <summary>
        /// Generates even-aged programs for a unit that may already be partway through its
        /// simulation, starting from its current period and generation instead of resetting it.
        /// Checkerboard splitting is off, and the generation-2 category, when given, becomes the
        /// next-generation category and the active one for units already in generation 2 or later.
        /// </summary>
        public static IList<TreatmentProgram> GenerateEvenAgedTreatmentPrograms(bool removeResultsAfterEndOfPlanningHorizon,
            int planningHorizon, bool periodMidth, IList<Type> resultTypes, IControlCategory treatmentControlCategory,
            IControlCategory domainSettings, TreatmentUnit tUnit, double lowestClearcutAge, int maxAlternatives, RegenerationSpecification explicitRegenerationSpecification,
            DBInfo forestDb, ThinningSpecification thinningSpecification, CancelEventHandler programGenerated, IControlCategory gen2Category = null)
        {
            if (tUnit.IsImpedimentOnly)
            {
                return new List<TreatmentProgram>();
            }
            // Static, so its value is shared by all generators; when it is true
            // applyTreatmentSpecification does not rewind the unit after each specification.
            _singleAlternative = maxAlternatives == 1;
            // Private fields are set through the object initializer right after construction,
            // before any category is active.
            var programGenerator = new TreatmentProgramGenerator(periodMidth, false, planningHorizon, maxAlternatives,
                    resultTypes, forestDb)
                {
                    _removeUnneededResults = removeResultsAfterEndOfPlanningHorizon,
                    _explicitRegenerationSpecification = explicitRegenerationSpecification,
                    ThinningSpecification = thinningSpecification,
                    AutoCheckerboardUnitHandling = false
                };
            try
            {
                // Generation is read from the unit, so a unit already regenerated at least once
                // starts under the generation-2 category.
                var generation2 = tUnit.Generation >= 2;
                programGenerator.ChangeDomainSettingsTo(domainSettings);
                programGenerator._firstGenerationControlCategory = treatmentControlCategory;
                programGenerator.ChangeTreatmentControlTo(generation2 && gen2Category != null ? gen2Category : treatmentControlCategory);                
                // Without a generation-2 category, the same category is used again after final
                // felling.
                programGenerator._nextGenerationControlCategory = gen2Category ?? treatmentControlCategory;
                if (programGenerated != null) {
                    programGenerator.ProgramGenerated += programGenerated;
                }
                var startPeriod = tUnit.CurrentPeriod;
                // initUnit restores the unit to where this call began: if simulation has moved
                // past the start period it rewinds, and at period 0 with plots in a regeneration
                // maturity class it re-initializes. It is also passed to newEvenAgedGeneration in
                // place of a final felling.
                Action initUnit = () =>
                {
                    if (tUnit.CurrentPeriod > startPeriod)
                    {
                        programGenerator.GoToPeriod(tUnit, startPeriod);
                    }
                    else if (tUnit.CurrentPeriod == 0 && TreatmentUnitEngine.HasPlotsWithRegenerationMaturityClass(tUnit))
                    {
                        programGenerator.initializeTreatmentUnit(tUnit);
                    }
                };
                initUnit();
                IList<TreatmentProgram> result;
                // Find searches the unit's treatment history for a final or seed-tree felling; a
                // result of 0 or 1 sends the unit straight into a new generation with initUnit
                // standing in for the felling, while any other result builds specifications for
                // the current stand.
                var treatment = tUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees,
                                                      (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees | TreatmentType.RemovalOfOverstorey), false);
                if (treatment == 0 || treatment == 1)
                {
                    result = programGenerator.newEvenAgedGeneration(tUnit, maxAlternatives, null, initUnit);
                }
                else
                {
                    // Passing true as newGeneration keeps applyTreatmentSpecification from
                    // rewinding the unit after each specification.
                    TreatmentSpecificationCollection treatmentSpecifications =
                        programGenerator.createTreatmentSpecifications(tUnit);
                    result = programGenerator.CompleteEvenAgedGeneration(tUnit, maxAlternatives, treatmentSpecifications, true);
                }
                // Programs that skip a required thinning or cleaning are removed when another
                // program with the same final-felling period has it.
                programGenerator.removeProgramsWithoutThinningIfThereAreProgramsWithThinning(result);
                return result;
            }
            finally
            {
                if (programGenerated != null) {
                    programGenerator.ProgramGenerated -= programGenerated;
                }
            }
        }

        /// <summary>
        /// Generates the full program set for one unit over every control category and its
        /// generation-2 categories. Set-aside units get nature-conservation programs, either one
        /// standalone or one per parent program; non-productive units get one standalone program;
        /// productive units get programs from each category, plus recreated programs for
        /// checkerboard siblings. Programs are grouped by unit guid, because sibling programs
        /// belong to another unit, and each group is sorted or reduced and has a best program
        /// marked. When no category gives a program, an unmanaged program is generated.
        /// </summary>
        public IList<TreatmentProgram> GenerateTreatmentPrograms(TreatmentUnit tUnit,
            ICollection<IControlCategoryPerGeneration> controlCategories, IControlCategory domainSettingsCategory, FellingPrograms parentPrograms = null)
        {
            // A unit counts as a set-aside only when it has a parent unit and is an edge zone or a
            // within-stand set-aside.
            bool isSetAside = tUnit.ParentTreatmentUnitGuid != null && 
                (tUnit.SetAsideType == SetAsideType.EdgeZone || tUnit.SetAsideType == SetAsideType.WithinStand);
            // Nature-conservation rules come from the domain settings, so they are the same for
            // every category in the loop.
            NatureConservationControlTable ncTable = domainSettingsCategory.GetControlTable<NatureConservationControlTable>();
            var treatmentProgramsPerTUnit = new Dictionary<Guid, List<TreatmentProgram>>();
            foreach (var controlCategoryPerGeneration in controlCategories)
            {
                var controlCategoryGeneration1 = controlCategoryPerGeneration.Generation1Category;
                _firstGenerationControlCategory = controlCategoryGeneration1;
                TpgControlTable tpgTable = controlCategoryGeneration1.GetControlTable<TpgControlTable>();
                ProductionModelControlTable oldTable = controlCategoryGeneration1.GetControlTable<ProductionModelControlTable>();
                DeadWoodControlTable dwTable = controlCategoryGeneration1.GetControlTable<DeadWoodControlTable>();
                bool includeDwData = _resultTypes.Contains(typeof(DeadWoodData));
                // Mortality adjustment in set-asides applies when dead-wood decomposition is on
                // and dead-wood results are requested, or when the production model adjusts
                // set-aside mortality.
                bool setAsideMortalityAdjust = (dwTable != null && dwTable.EnableAdditionalDecomposition && includeDwData) || 
                    (oldTable != null && oldTable.AdjustMortalityInSetAsides);
                // A within-stand set-aside follows its parent when the rules make it dependent and
                // either treat it like the parent's first generation or give it its own treatment
                // type; an edge zone follows when it is dependent and has an edge-zone treatment
                // type.
                var firstGenerationNCsetAside = tUnit.SetAsideType == SetAsideType.WithinStand && tpgTable != null &&
                    ncTable.InnerStandDependent && (ncTable.InnerStandTreatAsParentFirstGeneration || ncTable.InnerStandTreatmentType != TreatmentType.None);
                var firstGenerationNCedge = tUnit.SetAsideType == SetAsideType.EdgeZone && tpgTable != null && ncTable.EdgeZoneTreatmentType != TreatmentType.None && ncTable.EdgeZoneDependent;
                // Only when one of these holds is the set-aside simulated against each parent
                // program; otherwise it is simulated alone.
                var doTreatmentProgramCheck = (setAsideMortalityAdjust && tUnit.SetAsideType == SetAsideType.WithinStand) || firstGenerationNCsetAside || firstGenerationNCedge;
                if (isSetAside)
                {
                    // Clearing the parent guid makes the set-aside a standalone unit, so its
                    // single program does not refer to any parent.
                    if (parentPrograms == null || !parentPrograms.Any() || oldTable == null || !doTreatmentProgramCheck)
                    {
                        tUnit.ParentTreatmentUnitGuid = null;
                        addTreatmentProgram(GenerateNCTreatmentProgram(tUnit, controlCategoryGeneration1, domainSettingsCategory));
                    }
                    else
                    {
                        // The set-aside takes the parent programs' forest domain and gets one
                        // program per parent program, each replaying that parent's felling years.
                        tUnit.ForestDomain = parentPrograms.ForestDomain;
                        foreach (var prog in parentPrograms)
                        {
                            addTreatmentProgram(GenerateNCTreatmentProgram(tUnit, prog, domainSettingsCategory));
                        }
                    }
                    // Set-asides never reach the productive path below.
                    continue;
                }
                if (!tUnit.IsProductive())
                {
                    tUnit.ParentTreatmentUnitGuid = null;
                    addTreatmentProgram(GenerateNCTreatmentProgram(tUnit, controlCategoryGeneration1, domainSettingsCategory));
                    continue;
                }
                List<TreatmentProgram> resultsPerCategory = 
                    generateTreatmentProgramsForCategoryPerGeneration(tUnit, controlCategoryPerGeneration, domainSettingsCategory);
                sortTreatmentPrograms(resultsPerCategory);
                foreach (TreatmentProgram tProg in resultsPerCategory)
                {
                    addTreatmentProgram(tProg);
                }
                // Sibling programs are made only for checkerboard management that keeps the two
                // boxes as separate units.
                if (resultsPerCategory.Count <= 0 || _tpgControlTable.ManagementSystem != TreatmentManagement.Checkerboard ||
                    !_tpgControlTable.CheckerboardKeepAsSeparate) continue;
                foreach (var tProg in resultsPerCategory)
                {
                    // The sibling is replayed to follow the program's treatments, then its state
                    // becomes a separate even-aged program that inherits the best-program flag.
                    TreatmentUnit sibling = tProg.TreatmentUnit.CheckerboardSibling;
                    if (sibling == null) continue;
                    RecreateCheckerboardTreatmentProgram(sibling, tProg);
                    TreatmentProgram treatProg = new TreatmentProgram(sibling, _resultTypes, TreatmentManagement.EvenAged);
                    if (tProg.BestProgram) {
                        treatProg.BestProgram = true;
                    }
                    addTreatmentProgram(treatProg);
                }
            }
            // Fallback when every category gave an empty list: one unmanaged program from the
            // active category is added and the substitution is reported.
            if (treatmentProgramsPerTUnit.Values.Sum(l => l.Count) == 0) {
                var programs = generateUnmanagedProgram(tUnit);
                if (programs.Count > 0)
                {
                    foreach (TreatmentProgram p in programs)
                    {
                        addTreatmentProgram(p);
                    }
                    _pane.OutputString(Properties.Resources.TreatmentProgramGenerator_complementaryUnmanagedProgramGeneratedInstead + tUnit.Description);
                }                
            }
            foreach (var list in treatmentProgramsPerTUnit.Values)
            {
                // Lists for ordinary units are sorted by net present value; set-aside lists with
                // more than one program are reduced when all programs are worth the same.
                // Checkerboard lists keep their order.
                if (!isSetAside && list.Count > 0 && list[0].TreatmentUnit.CheckerboardColor == CheckerboardColor.None)
                {
                    sortTreatmentPrograms(list);
                }
                else if (isSetAside && list.Count > 1 && list[0].TreatmentUnit.CheckerboardColor == CheckerboardColor.None)
                {
                    removeRedundantNcPrograms(list);
                }
                // Each non-empty unit list gets a best program marked.
                SetBestProgram(list);
            }
            var result = treatmentProgramsPerTUnit.Values.SelectMany(list => list).ToList();
            // Local helper that appends a program to the list of the unit it belongs to, creating
            // that list on first use.
            void addTreatmentProgram(TreatmentProgram program)
            {
                if (!treatmentProgramsPerTUnit.TryGetValue(program.TreatmentUnitGuid, out var existing))
                {
                    existing = new List<TreatmentProgram>();
                    treatmentProgramsPerTUnit[program.TreatmentUnitGuid] = existing;
                }
                existing.Add(program);
            }
            // Collapses a set-aside's programs to the first one when all share its net present
            // value, so three programs worth 100 each become one, and then detaches the unit from
            // its parent.
            void removeRedundantNcPrograms(ICollection<TreatmentProgram> list)
            {
                if (list.Count < 1 || !isSetAside) return;
                var firstTp = list.First();
                if (list.Skip(1).Any(hx => hx.NetPresentValue != firstTp.NetPresentValue)) return;
                list.Clear();
                list.Add(firstTp);
                tUnit.ParentTreatmentUnitGuid = null;
            }
            
            // Litter is logged from the combined result of all units in this call.
            writeLitterLog(tUnit, result);

            return result;
        }
        
        /// <summary>
        /// Runs one generation search per generation-2 category. A first-generation unit is
        /// simulated with the generation-1 category each time and switches to the generation-2
        /// category after final felling; a unit already in a later generation uses the generation-2
        /// category throughout. An empty Generation2Categories list gives no programs.
        /// </summary>
        private List<TreatmentProgram> generateTreatmentProgramsForCategoryPerGeneration(TreatmentUnit treatmentUnit, IControlCategoryPerGeneration controlCategory, IControlCategory domainSettings) {
            // Period parameters are set up for strategic planning with this generator's midpoint
            // setting before any simulation.
            PeriodHandler.UpdateSimulationParametersStrategic(_periodMidpoint);
            if (treatmentUnit.IsImpedimentOnly) {
                return new List<TreatmentProgram>();
            }
            ChangeDomainSettingsTo(domainSettings);
            List<TreatmentProgram> allResults = new List<TreatmentProgram>();
            foreach (var treatmentControlPerGeneration in controlCategory.Generation2Categories) {
                IControlCategory treatmentControlCategory =  
                    treatmentUnit.Generation == 1 ? controlCategory.Generation1Category : 
                        treatmentControlPerGeneration;
                _nextGenerationControlCategory = treatmentControlPerGeneration;
                var generationResult = generateTreatmentProgramsForTreatmentCategory(treatmentControlCategory, treatmentUnit);
                allResults.AddRange(generationResult);
            }
            return allResults;            
        }
        
        /// <summary>
        /// Fills an empty result in two steps: first with programs from the default category,
        /// unless that category is already one of the generation-1 categories just tried, then, if
        /// still empty, with an unmanaged program. Each step reports the substitution in the output
        /// pane; a non-empty result is left unchanged.
        /// </summary>
        public void GenerateDefaultProgramsIfNecessary(IList<TreatmentProgram> result, 
            ICollection<IControlCategoryPerGeneration> controlCategories, TreatmentUnit treatmentUnit, IControlCategory domainSettings)
        {
            ChangeDomainSettingsTo(domainSettings);
            if (result.Count == 0 && _defaultControlCategory != null) { 
                if (!controlCategories.Select(g => g.Generation1Category).Contains(_defaultControlCategory)) {
                    IList<TreatmentProgram> complementaryResult =
                        generateTreatmentProgramsForTreatmentCategory(_defaultControlCategory, treatmentUnit);
                    if (complementaryResult.Count > 0) {
                        result.AddRange(complementaryResult);
                        _pane.OutputString(Properties.Resources.TreatmentProgramGenerator_complentaryProgramGeneratedInstead + treatmentUnit.Description);
                    }                
                }
            }
            if (result.Count == 0) { 
                result.AddRange(generateUnmanagedProgram(treatmentUnit));
                if (result.Count > 0) {
                    _pane.OutputString(Properties.Resources.TreatmentProgramGenerator_complementaryUnmanagedProgramGeneratedInstead + treatmentUnit.Description);
                }
            }
        }

        /// <summary>
        /// Writes litter data only when litter logging is on, prediction units are not aggregated,
        /// carbon and nitrogen results are requested and the log directory exists.
        /// </summary>
        private void writeLitterLog(TreatmentUnit treatmentUnit, IList<TreatmentProgram> result)
        {
            var settings = AppSettingsManager.Settings<LogFileSettings>();
            if (settings.LogLitter)
            {
                string directory = LitterLogger.GetLitterLogLocation();
                if (!AppSettingsManager.Settings<PerformanceSettings>().AggregatePUnits)
                {
                    if (_resultTypes.Any(t => t == typeof(CarbonAndNitrogenData)))
                    {
                        if (directory != null && Directory.Exists(directory))
                        {
                            LitterLogger.LogLitterFromResults(treatmentUnit, result); 
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Uses the category stored with the parent program, so the set-aside is simulated under
        /// the same category as its parent.
        /// </summary>
        public TreatmentProgram GenerateNCTreatmentProgram(TreatmentUnit treatmentUnit, FellingYears parentProgram, 
            IControlCategory domainSettings)
        {
            return GenerateNCTreatmentProgram(treatmentUnit, parentProgram.ControlCategory, domainSettings, 
                parentProgram);
        }
        
        /// <summary>
        /// Simulates a nature-conservation program as unmanaged growth: the category is cloned and
        /// the clone's TPG table is set to unmanaged. Both generation categories are set to the
        /// clone, and the first program is returned, or null if none was produced.
        /// </summary>
        public TreatmentProgram GenerateNCTreatmentProgram(TreatmentUnit treatmentUnit, IControlCategory controlCategory, 
            IControlCategory domainSettings, FellingYears parentProgram = null)
        {
            PeriodHandler.UpdateSimulationParametersStrategic(_periodMidpoint);
            ChangeDomainSettingsTo(domainSettings);
            IControlCategory cc = controlCategory.Clone();
            ((TpgControlTable)cc.GetControlTable(typeof(TpgControlTable), true)).ManagementSystem = TreatmentManagement.Unmanaged;
            _firstGenerationControlCategory = cc;
            _nextGenerationControlCategory = cc;
            IList<TreatmentProgram> result = generateTreatmentProgramsForTreatmentCategory(cc, treatmentUnit, parentProgram);
            return result.Count > 0 ? result[0] : null;
        }
        
        /// <summary>
        /// Forgets the generation-2 cache so the next first-generation run builds a new one.
        /// </summary>
        private void resetCachedGen2Programs() {
            _cachedGen2Programs = null;
            _currentProgramIndex = 0;
        }
        
        /// <summary>
        /// Writes the first-generation category into every period slot of the unit, falling back to
        /// the active category when none was set; with neither, an exception is thrown.
        /// </summary>
        private void resetControlCategoriesInTreatmentUnit(TreatmentUnit tUnit) 
        {
            if (_firstGenerationControlCategory == null)
            {
                _firstGenerationControlCategory = _treatmentControlCategory;
                if (_firstGenerationControlCategory == null)
                {
                    throw new ApplicationException("First generation control category has not been set");
                }
            }
            for (var i = 0; i < tUnit.TreatmentControlCategoryArray.Length; i++) {
                tUnit.TreatmentControlCategoryArray[i] = _firstGenerationControlCategory;
            }            
        }

        /// <summary>
        /// Activates the category and dispatches on its management system to the unmanaged,
        /// continuous or even-aged generator, with checkerboard using the even-aged path; an
        /// unrecognized system gives an empty array. For even-aged and continuous results, programs
        /// replayed without fertilization are added through saveTreatmentProgram, so ones equal to
        /// an existing program within the horizon are merged.
        /// </summary>
        private IList<TreatmentProgram> generateTreatmentProgramsForTreatmentCategory(IControlCategory treatmentCategory,
            TreatmentUnit treatmentUnit, FellingYears parentProgram = null)
        {
            ChangeTreatmentControlTo(treatmentCategory);
            Func<TreatmentUnit, IList<TreatmentProgram>> func = null;
            switch (_tpgControlTable.ManagementSystem)
            {
                case TreatmentManagement.Unmanaged:
                {
                    func = (tu) => generateUnmanagedProgram(tu, parentProgram);
                    break;
                }
                case TreatmentManagement.Continuous:
                {
                    func = (tu) => generateContinuousProgram(tu);
                    break;
                }
                case TreatmentManagement.EvenAged:
                case TreatmentManagement.Checkerboard:
                {
                    func = generateEvenAgedPrograms;
                    break;
                }
            }
            if (func == null) {
                return new TreatmentProgram[0];
            }
            IList<TreatmentProgram> results = func(treatmentUnit);
            if (new[]{ TreatmentManagement.EvenAged, TreatmentManagement.Continuous }.Contains(_tpgControlTable.ManagementSystem)) {
                foreach (TreatmentProgram program in generateFertilizationlessProgramsIfRequired(results, 
                             treatmentUnit, treatmentCategory, func)) {
                    saveTreatmentProgram(results, program);
                }
            }
            return results;
        }

        /// <summary>
        /// Marks one program as best. With a price list the highest net present value from the
        /// first result's summary wins; equal values keep the earlier program because the test is
        /// strictly greater. A null value also passes the test without changing the running best,
        /// so for values null then 50 the second program wins. Without a price list, or when none
        /// was chosen, the first program is marked.
        /// </summary>
        public void SetBestProgram(IList<TreatmentProgram> result)
        {
            TreatmentProgram bestProgram = null;
            if (result.Count > 0 && _hasPricelist)
            {
                var bestNpv = double.MinValue;
                foreach (var program in result)
                {
                    // The first result is expected to carry an AlternativeSummaryData; the cast
                    // takes the first entry.
                    var npv = ((AlternativeSummaryData) ((object[]) program.Results[0].Treatment(typeof (AlternativeSummaryData)))[0]).NetPresentValue;
                    if (!(npv <= bestNpv))
                    {
                        bestNpv = npv ?? bestNpv;
                        bestProgram = program;
                    }
                }
            }
            if (bestProgram != null)
            {
                bestProgram.BestProgram = true;
            }
            else if (result.Count > 0)
            {
                result[0].BestProgram = true;
            }
        }

        /// <summary>
        /// Builds the set of treatment specifications for the unit's current generation. The
        /// final-felling window comes from stand age or, for stands with volume, from a growth
        /// search that also finds the thinning, selection and cleaning windows; during a
        /// no-fertilization replay the recorded specification for this generation is returned
        /// instead. Unmanaged management is rejected and a missing active category throws.
        /// </summary>
        public TreatmentSpecificationCollection createTreatmentSpecifications(TreatmentUnit tUnit, TreatmentManagement managementSystem = TreatmentManagement.EvenAged, bool useOptimizedGeneration = false, bool useGeneration2Thinning = false) {
            // Saved so the unit can be returned here after the growth search below.
            int startPeriod = tUnit.CurrentPeriod;
            if (_treatmentControlCategory == null)
            {
                var msg = "Treatment specification has not been set. Treatment unit: " + tUnit.Description;
                _pane.OutputString(msg);
                throw new InvalidOperationException(msg);
            }
            if (managementSystem == TreatmentManagement.Unmanaged) {
                var msg = "Treatment specification has not been set. Treatment unit: " + tUnit.Description;
                _pane.OutputString(msg);
                throw new ArgumentOutOfRangeException("managementSystem", "Management system cannot be Unmanaged");
            }
            List<TreatmentSpecificationRange> treatmentSpecificationRanges = new List<TreatmentSpecificationRange>();
            double lowestFinalFellingAge = 0;
            // The age-based final-felling window is computed first; for even-aged stands it may
            // extend the unit's MaxPeriod.
            TreatmentSpecificationRange finalFellingRange = getFinalFellingSpecificationRange(tUnit, managementSystem, out lowestFinalFellingAge);

            // A unit at its first period with plots in a regeneration maturity class is
            // re-initialized before the search.
            if (tUnit.CurrentPeriod == 0 && TreatmentUnitEngine.HasPlotsWithRegenerationMaturityClass(tUnit))
            {
                initializeTreatmentUnit(tUnit);
            }

            if (_recreateProgramWithoutFertilization)
            {
                // The recorded history is indexed from the generation where the replay started;
                // for a replay begun in generation 1, a unit now in generation 2 takes the second
                // recorded specification.
                int index = tUnit.Generation - _recreateProgramStartGeneration;
                return TreatmentSpecificationCollection.CreateSimpleSpecification(tUnit, _recreateProgramSpecification[index]);
            }

            if (useOptimizedGeneration) { 
                // The optimized path reuses the intervals of the last pushed specification.
                TreatmentSpecification priorGenerationTreatmentSpecification = _treatmentSpecificationHistory[_treatmentSpecificationHistory.Count - 1];
                if (priorGenerationTreatmentSpecification.ContainsKey(TreatmentType.FinalFelling)) {
                    int fellingTime = 0;
                    int regenerationTime = 0;
                    if (priorGenerationTreatmentSpecification.ContainsKey(TreatmentType.Cleaning)) {
                        // Intervals come from the previous generation: final felling at 12,
                        // cleaning at 3 and thinning at 7 give fellingTime 9 and regenerationTime
                        // 5; a missing treatment leaves its interval at 0.
                        fellingTime = priorGenerationTreatmentSpecification[TreatmentType.FinalFelling] -
                                      priorGenerationTreatmentSpecification[TreatmentType.Cleaning];
                    }
                    if (priorGenerationTreatmentSpecification.ContainsKey(TreatmentType.Thinning)) {
                        regenerationTime = priorGenerationTreatmentSpecification[TreatmentType.FinalFelling] -
                                           priorGenerationTreatmentSpecification[TreatmentType.Thinning];
                    }
                    TreatmentSpecificationCollection treatmentSpecifications = new TreatmentSpecificationCollection(finalFellingRange,
                        regenerationTime, fellingTime, tUnit, _tpgControlTable.CcWait);
                    foreach (TreatmentSpecification ts in treatmentSpecifications) {
                        ts.EnforcedFirstThinning = priorGenerationTreatmentSpecification.EnforcedFirstThinning;
                    }
                    return treatmentSpecifications;
                }
            }
            else
            {
                // Only stands with standing volume are searched for thinning, selection and
                // cleaning; bare land gets only the final-felling window.
                if (tUnit.Before.Volume > double.Epsilon)
                {
                    int minFirstPeriod = tUnit.CurrentPeriod;
                    TreatmentSpecificationRange thinningRange;
                    int cleaningPeriod;
                    double thinningGradeUncorrected;
                    // When FindTreatment finds a match, the thinning range below is left out of
                    // the specifications.
                    bool hasPlannedFinalFelling =
                        tUnit.Treatments.FindTreatment(tUnit.CurrentPeriod,
                            TreatmentType.Thinning | TreatmentType.Selection, tUnit.CurrentPeriod,
                            TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees) != null;
                    TreatmentSpecificationRange ffRange;
                    findFirstThinningAndCleaning(managementSystem, tUnit, minFirstPeriod, minFirstPeriod,
                        out thinningRange, out cleaningPeriod, out thinningGradeUncorrected, out ffRange);
                    // For even-aged stands, a final-felling window found while growing replaces
                    // the age-based one.
                    if (ffRange != null && managementSystem == TreatmentManagement.EvenAged) {
                        finalFellingRange = ffRange;
                    }

                    // By default both treatments may fall up to the last horizon period. With a
                    // final-felling window ending at 14 and a CcWait of 12 years, the latest
                    // thinning becomes 14 - 3 = 11 when thinnings are allowed, and the latest
                    // cleaning 13.
                    int latestPossibleThin = _planningHorizon - 1;
                    int latestPossibleCleaning = _planningHorizon - 1;
                    if (managementSystem != TreatmentManagement.Continuous && finalFellingRange != null)
                    {
                        if (_tpgControlTable.MaxThinnings > 0) {
                            latestPossibleThin = finalFellingRange.LastPeriod - yearsToPeriods(_tpgControlTable.CcWait);
                        }
                        latestPossibleCleaning = finalFellingRange.LastPeriod - 1;
                    }
                    TreatmentSpecificationRange thinningSpecificationRange;
                    TreatmentSpecificationRange selectionRange;

                    // Even-aged stands add a thinning window and continuous stands a selection
                    // window; checkerboard management adds neither.
                    if (managementSystem != TreatmentManagement.Continuous)
                    {
                        if (managementSystem == TreatmentManagement.EvenAged)
                        {
                            thinningSpecificationRange = getThinningSpecificationRange(managementSystem, tUnit,
                                lowestFinalFellingAge, finalFellingRange, latestPossibleThin,
                                thinningRange, thinningGradeUncorrected, useGeneration2Thinning);
                            if (!hasPlannedFinalFelling && thinningSpecificationRange != null)
                            {
                                treatmentSpecificationRanges.Add(thinningSpecificationRange);
                            }
                        }
                    }
                    else if (thinningRange != null)
                    {
                        selectionRange = getSelectionFellingSpecificationRange(managementSystem, thinningRange.FirstPeriod);
                        if (selectionRange != null)
                        {
                            treatmentSpecificationRanges.Add(selectionRange);
                        }
                    }
                    // Every management system may add a cleaning window; cleaningPeriod is -1 when
                    // the search found none.
                    TreatmentSpecificationRange cleaningSpecificationRange = getCleaningSpecificationRange(latestPossibleCleaning, cleaningPeriod);

                    if (cleaningSpecificationRange != null)
                    {
                        treatmentSpecificationRanges.Add(cleaningSpecificationRange);
                    }
                }                
            }
            // The final-felling window is added last; for continuous management it is null.
            if (finalFellingRange != null) {
                treatmentSpecificationRanges.Add(finalFellingRange);
            }
            // The search grew the unit, so it is returned to the period it started from.
            GoToPeriod(tUnit, startPeriod);
            return new TreatmentSpecificationCollection(treatmentSpecificationRanges.ToArray(), tUnit,
                _tpgControlTable.AlwaysThinning, _tpgControlTable.CcWait);
        }

        /// <summary>
        /// Computes the final-felling window only for even-aged management; other systems get null
        /// and a lowest felling age of 0.
        /// </summary>
        private TreatmentSpecificationRange getFinalFellingSpecificationRange(TreatmentUnit tUnit, TreatmentManagement managementSystem, out double lowestFinalFellingAge) {
            TreatmentSpecificationRange finalFellingRange = null;
            lowestFinalFellingAge = 0;
            if (managementSystem == TreatmentManagement.EvenAged) {
                lowestFinalFellingAge = getLowestFinalFellingAge(tUnit);
                // The final-felling window spans 20% of the configured delay spread, truncated to
                // whole periods; a delay spread of 30 years gives a variation of 6 periods.
                int variation = (int) (0.2 * (_tpgControlTable.CcDelayMax - _tpgControlTable.CcDelayMin));
                int expectedFirstCuttingPeriod = findFirstFinalFelling(tUnit, lowestFinalFellingAge);
                // The unit must simulate at least one period past the latest final-felling
                // candidate; otherwise the range below would be clamped to MaxPeriod - 1 and
                // candidates would be lost.
                if (expectedFirstCuttingPeriod + 1 + variation >= tUnit.MaxPeriod)
                {
                    tUnit.IncreaseMaxPeriod(expectedFirstCuttingPeriod + 1 + variation);
                }
                // Both ends are clamped between the current period and the last simulated period,
                // so the range is never earlier than now and never past MaxPeriod - 1.
                finalFellingRange = new TreatmentSpecificationRange(
                    HMath.MinMax(tUnit.CurrentPeriod, expectedFirstCuttingPeriod, tUnit.MaxPeriod - 1),
                    HMath.MinMax(tUnit.CurrentPeriod, expectedFirstCuttingPeriod + variation, tUnit.MaxPeriod - 1),
                    TreatmentType.FinalFelling);
            }
            return finalFellingRange;
        }

        /// <summary>
        /// Example: a stored minimum age of 60, a mean age of 45, a fertilization interval of 10
        /// and 4 years since fertilization give a rest time of 6 and a result of max(60, 51) = 60.
        /// </summary>
        private double getLowestFinalFellingAge(TreatmentUnit tUnit)
        {
            // A stored minimum final-felling age on the stand wins; the adjusted control-table age
            // is used only when the stand has none.
            double swedenMinAge = tUnit.Before.MinFinalFellingAge ?? MinimumFinalFellingAge.GetAdjustedMinimumFinalFellingAge(
                tUnit, _planVisTreatmentControlTable);
            var elapsedTime = timeSinceHistoricFertilization(tUnit);
            // If a historic fertilization is recent enough to matter, the remaining part of the
            // fertilization interval is added to the stand age, delaying final felling until its
            // effect has run out.
            var restTime = elapsedTime != null
                ? Math.Max(0, _tpgControlTable.FertilizationInterval - elapsedTime.Value)
                : 0;
            return Math.Max(swedenMinAge, tUnit.Before.MeanAgeTotalExclOverstorey + restTime);
        }

        /// <summary>
        /// With a first cleaning at 3, a variation of 2 and a latest allowed period of 4, the
        /// window is 3 to 4; the last argument is false only when cleaning is forced by
        /// AlwaysCleaning.
        /// </summary>
        private TreatmentSpecificationRange getCleaningSpecificationRange(int latestPossibleCleaning, int perCleanFirst) {
            // A negative cleaning period means no cleaning was found; a cleaning after the latest
            // allowed period is also dropped.
            if (perCleanFirst < 0 || perCleanFirst > latestPossibleCleaning) {
                return null;
            }
            return new TreatmentSpecificationRange(perCleanFirst,
                Math.Min(perCleanFirst + _tpgControlTable.CleaningVariation,
                    latestPossibleCleaning), TreatmentType.Cleaning, !_tpgControlTable.AlwaysCleaning);
        }

        
        private int yearsToPeriods(int years)
        {
            // Converts years to whole 5-year periods, rounding up: 12 years gives ceiling(2.4) = 3
            // periods, 10 years gives 2.
            return Convert.ToInt32(Math.Ceiling(years * 0.2));
        }

        /// <summary>
        /// Example: a first thinning at 4, a variation of 3, a guide window ending at 9 and a
        /// latest allowed thinning of 6 give a window of 4 to 6.
        /// </summary>
        private TreatmentSpecificationRange getThinningSpecificationRange(TreatmentManagement managementSystem,
            TreatmentUnit tUnit, double lowestFinalFellingAge, TreatmentSpecificationRange finalFellingSpecification,
            int latestPossibleThin, TreatmentSpecificationRange thinRange, double thinGradeUncorr, bool useGeneration2Thinning)
        {
            if (thinRange == null)
            {
                return null;
            }
            int firstThinning = thinRange.FirstPeriod;
            if (firstThinning < 0 || managementSystem != TreatmentManagement.EvenAged ||
                _tpgControlTable.MaxThinnings <= 0 || firstThinning > latestPossibleThin)
            {
                return null;
            }
            // Automated thinning must end a CcWait gap before the earliest final felling and
            // inside the planning horizon.
            int latestThinningForAutomatedThinning = Math.Min(finalFellingSpecification.FirstPeriod - yearsToPeriods(_tpgControlTable.CcWait), _planningHorizon - 1);
            // The thinning is optional, so alternatives without it remain, when the stand is
            // already old enough for final felling, when the first thinning falls after the
            // automated-thinning limit, or when thinning is not forced.
            var willApplyThinning = tUnit.Before.MeanAgeTotalExclOverstorey >= lowestFinalFellingAge 
                                    || firstThinning > latestThinningForAutomatedThinning || !_tpgControlTable.AlwaysThinning;
            int thinningVariation; 
            if (useGeneration2Thinning && _tpgControlTable.ThinningVariationGeneration2.HasValue) {
                thinningVariation = _tpgControlTable.ThinningVariationGeneration2.Value;
            } else {
                thinningVariation = _tpgControlTable.ThinningVariation;
            }                
            // The last thinning period is the smallest of the guide's thinning window, first
            // thinning plus variation, and the latest thinning allowed before final felling.
            return new TreatmentSpecificationRange(firstThinning,
                Math.Min(thinRange.LastPeriod,
                    Math.Min(firstThinning + thinningVariation, latestPossibleThin)), TreatmentType.Thinning,
                willApplyThinning) {
                EnforcedFirstThinning = thinRange.EnforcedFirstThinning
                };
        }

        /// <summary>
        /// Returns null for a negative first period or any system other than continuous; otherwise
        /// the window spans SelectionVariation periods after the first cutting, so a first cutting
        /// at 2 with variation 3 gives 2 to 5.
        /// </summary>
        private TreatmentSpecificationRange getSelectionFellingSpecificationRange(TreatmentManagement managementSystem,
            int firstCuttingPeriod)
        {
            if (firstCuttingPeriod < 0 || managementSystem != TreatmentManagement.Continuous)
            {
                return null;
            }
            return new TreatmentSpecificationRange(firstCuttingPeriod,
                firstCuttingPeriod + _tpgControlTable.SelectionVariation, TreatmentType.Selection, false);
        }

        /// <summary>
        /// Simulates each unique specification from the unit's current period and collects the
        /// resulting programs, with the program budget shared among the specifications; auto-split
        /// checkerboard units are simulated through their first box. On the first generation-2 pass
        /// the results are reordered by evaluateBestTreatmentSpecifications and cached when every
        /// program would repeat exactly. Needs both domain settings and an active category.
        /// </summary>
        public List<TreatmentProgram> CompleteEvenAgedGeneration(TreatmentUnit tUnit, int maxPrograms,
            TreatmentSpecificationCollection treatmentSpecifications, bool newGeneration, int generation = 1)
        {
            int startPeriod = tUnit.CurrentPeriod;
            // Generation-2 results are cached only on the first generation-2 pass; later passes
            // step through the cache by _currentProgramIndex.
            bool isCachingGeneration2 = generation == 2 && _cachedGen2Programs == null;
            if (_domainSettings == null || _treatmentControlCategory == null)
            {
                throw new InvalidOperationException("Treatment specifications has not been set");
            }
            int noSpecs = trimSpecifications(treatmentSpecifications, out var uniques);            
            // The program budget is shared evenly over the unique specifications, with at least
            // one program each; 10 programs over 3 specifications gives 3 each plus a remainder of
            // 1.
            int variableMaxPrograms = Math.Max(1, maxPrograms / Math.Max(1,noSpecs));
            int remainder = 0;

            // The remainder is handed out only when there are at least as many programs as
            // specifications; with noSpecs 0 the division gives infinity and the check still
            // passes.
            if (maxPrograms / (double) noSpecs >= 1) {
                remainder = maxPrograms % Math.Max(1, noSpecs);
            }

            // Last period of any window in the collection, the starting value for
            // applyTreatmentSpecification's own bookkeeping.
            int lastTreatmentPeriod = treatmentSpecifications.LastTreatmentPeriod;

            // Thinnings already counted against the first-thinning thresholds form the starting
            // count that MaxThinnings is checked against.
            int noOfThinning = ThinningGuideBase.GetNumberOfThinnings(tUnit,
                _planVisTreatmentControlTable.FirstThinningThresholds, tUnit.CurrentPeriod);
            bool hasThinnings = noOfThinning > 0;
            
            int lastThinningTime = tUnit.Treatments.Find(TreatmentType.Thinning | TreatmentType.Selection, (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees | TreatmentType.RemovalOfOverstorey));
            // Find returns how many periods back the last thinning was, so this turns it into an
            // absolute period; -1000 marks "no thinning" and stays far below any real period in
            // the interval checks.
            int lastThinningPeriod = lastThinningTime >= 0
                ? tUnit.CurrentPeriod - lastThinningTime
                : -1000;
            // Passed on as hasFinalFelling, which lets applyTreatmentSpecification close the
            // program when the felling falls at or past the horizon.
            var finalFelling = tUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, tUnit.CurrentPeriod + 1, false) > -1;
            var firstThinningPeriod = int.MaxValue;
            // The earliest thinning over all unique specifications; it stays int.MaxValue when
            // none contains a thinning.
            foreach (var spec in uniques)
            {
                if (spec.TryGetValue(TreatmentType.Thinning, out var d))
                {
                    firstThinningPeriod = Math.Min(firstThinningPeriod, d);
                }
            }
            var table = _treatmentControlCategory.GetControlTable<TpgControlTable>();
            // In later generations that keep the same TPG table, the generation-2 variation limits
            // how late a first thinning may come; otherwise the normal thinning variation is used.
            var lastThinningAllowed = generation >= 2 && table.ThinningVariationGeneration2.HasValue && tUnit.GetTreatmentControlCategory(0).GetControlTable<TpgControlTable>() == _tpgControlTable
                ? firstThinningPeriod + table.ThinningVariationGeneration2.Value
                : firstThinningPeriod + table.ThinningVariation;
            var result = new List<TreatmentProgram>();
            // Auto checkerboard handling splits only first-generation units that are not yet
            // split; the first box carries the simulation.
            var boxes = AutoCheckerboardUnitHandling && generation == 1 && _tpgControlTable.ManagementSystem == TreatmentManagement.Checkerboard && tUnit.CheckerboardSibling == null
                ? CheckerboardAllocator.SplitTreatmentUnit(tUnit, _tpgControlTable.CheckerboardKeepAsSeparate)
                : null;
            var baseBox = boxes != null ? boxes[0] : tUnit;
            
            foreach (TreatmentSpecification ts in uniques) {
                // The specification is pushed only while it is applied so that programs created
                // below record the full chain of generations; it is popped after each pass.
                _treatmentSpecificationHistory.Add(ts);
                // The first remainder specifications get one extra program: 10 programs over 3
                // specifications give shares of 4, 3 and 3.
                applyTreatmentSpecification(startPeriod, baseBox, noOfThinning, hasThinnings, lastThinningPeriod,
                    lastThinningAllowed, ts, lastTreatmentPeriod, finalFelling, result,
                    variableMaxPrograms + (remainder-- > 0 ? 1 : 0), newGeneration, generation);
                // Prediction units merged during the first generation are split again before the
                // next specification starts.
                if (generation == 1) baseBox.ClearMergedPredictionUnits();
                    
                if (checkCancel()) {
                    break;
                }
                _treatmentSpecificationHistory.RemoveAt(_treatmentSpecificationHistory.Count - 1);
                // On passes that reuse the cache, the index moves to the next cached program so
                // newEvenAgedGeneration picks the matching cached history.
                if (!isCachingGeneration2 && generation == 2) {
                    _currentProgramIndex++;
                }
            }
            if (isCachingGeneration2)
            {
                result = evaluateBestTreatmentSpecifications(result, _tpgControlTable);
                // Caching is skipped when any program could turn out differently if simulated
                // again, because the cached specifications would then be reused on stands that
                // grow differently.
                if (isResultCacheable(result))
                {
                    _cachedGen2Programs = new List<TreatmentProgram>(result);
                }
            }
            return result;
        }

        private bool isResultCacheable(IEnumerable<TreatmentProgram> programs)
        {
            foreach (var program in programs)
            {
                bool uncacheable = IsProgramUncacheable(program);
                if (uncacheable) return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when repeating the program's generation-2 specification on another stand
        /// could give other results.
        /// </summary>
        private bool IsProgramUncacheable(TreatmentProgram program)
        {
            bool uncacheable = false;
            var gen2cc = program.Generation2Category;
            var cl = gen2cc.GetControlTable<ClimateModelControlTable>();
            var pmct = gen2cc.GetControlTable<ProductionModelControlTable>();
            var specs = gen2cc.GetControlTable<TreatmentModelControlTable>().BreedingSpecifications.Specifications;
            // Climate response, stochastic simulation, layered ingrowth or mortality, and breeding
            // gains that vary over time all make the outcome depend on more than the
            // specification.
            if (cl.ApplyClimateResponse || !pmct.DeterministicSimulation ||
                !specs.Values.All(spec =>
                {
                    // An empty breeding distribution passes, because All over an empty sequence is
                    // true.
                    var first = spec.BreedingDistribution.FirstOrDefault();
                    return spec.BreedingDistribution.Skip(1).All(breedingDistribution => breedingDistribution.Equals(first));
                }))
            {
                uncacheable = true;
            }

            // Adjustment factors that change over time also make reuse invalid; only constant
            // factors keep programs cacheable.
            if (pmct.AdjustmentFactors.BasalAreaGrowthFactorsSettings.IsConstantOverTime() &&
                pmct.AdjustmentFactors.HeightAdjustmentFactorsSettings.IsConstantOverTime() &&
                pmct.AdjustmentFactors.MortalityFactorSettings.IsConstantOverTime())
            {
            }
            else
            {
                uncacheable = true;
            }
            return uncacheable;
        }

        /// <summary>
        /// Returns only the extra programs; the caller saves them. For each program that used
        /// fertilization where its TPG table asks for a no-fertilization variant, the whole
        /// generation is run again through generateProgramsFunc with fertilization skipped in the
        /// flagged generations.
        /// </summary>
        private IList<TreatmentProgram> generateFertilizationlessProgramsIfRequired(ICollection<TreatmentProgram> programs, TreatmentUnit tUnit, 
            IControlCategory treatmentCategory, Func<TreatmentUnit, IList<TreatmentProgram>> generateProgramsFunc)
        {
            var list = new List<TreatmentProgram>();
            foreach (TreatmentProgram tProg in programs)
            {
                // Each program is checked against the first-generation category because the
                // previous generation may have left a different category active.
                ChangeTreatmentControlTo(_firstGenerationControlCategory);
                if (programContainsFertilizationAndRequiresFertilizationLessProgram(tProg, out var generationsWithoutFertilization))
                {
                    try
                    {
                        _recreateProgramGenerationsWithoutFertilization = generationsWithoutFertilization;
                        _recreateProgramWithoutFertilization = true;
                        // The fertilizationless program replays the same specification history, so
                        // the specification for each generation is taken from it by generation
                        // index in createTreatmentSpecifications.
                        _recreateProgramSpecification = (from TreatmentSpecification t in tProg.TreatmentSpecificationHistory select t).ToList();
                        list.AddRange(generateProgramsFunc(tUnit));
                    }
                    finally
                    {
                        // The recreate flags are cleared in finally; if they stayed set, every
                        // later generation would reuse the old specifications and skip
                        // fertilization.
                        _recreateProgramWithoutFertilization = false;
                        _recreateProgramGenerationsWithoutFertilization = null;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Walks the results in order and collects the generations that contain a fertilization
        /// while their TPG table has GenerateNoFertilizationProgram set. Because currentGeneration
        /// starts at 0, the table is looked up at the first result. Fertilization in generation 1
        /// under such a table and none in generation 2 gives the set {1}.
        /// </summary>
        private bool programContainsFertilizationAndRequiresFertilizationLessProgram(TreatmentProgram program, out ISet<int> generationsWithoutFertilization)
        {
            int currentGeneration = 0;
            bool generateNoFertitlizationProgram = false;
            generationsWithoutFertilization = new HashSet<int>();
            foreach (Result result in program.Results) 
            {
                // The TPG table is looked up again only when the generation changes, because
                // generation 1 and later generations can use different categories.
                if (result.Generation != currentGeneration)
                {
                    currentGeneration = result.Generation;
                    var tpgTable = (currentGeneration == 1 
                        ? program.Generation1Category 
                        : program.Generation2Category)?.GetControlTable<TpgControlTable>();
                    generateNoFertitlizationProgram = tpgTable is { GenerateNoFertilizationProgram: true };
                }
                if (!generateNoFertitlizationProgram) continue;
                if (result.Treatment<TreatmentData>().Any(t => t.Treatment == TreatmentType.Fertilization)) 
                {
                    generationsWithoutFertilization.Add(result.Generation);
                }
            }
            return generationsWithoutFertilization.Any();
        }

        /// <summary>
        /// Example with horizon 20: {thinning 5, final felling 22} and {thinning 5, final felling
        /// 24} both read as {thinning 5, final felling -1}, so the second is marked and the count
        /// is 1.
        /// </summary>
        private int trimSpecifications(TreatmentSpecificationCollection treatmentSpecifications,
            out List<TreatmentSpecification> uniques)
        {
            // Two specifications count as duplicates when every treatment falls at the same
            // period, and periods at or beyond the planning horizon count as absent. Two
            // specifications that differ only after the horizon give identical results inside it.
            HashSet<TreatmentSpecification> repetative = new HashSet<TreatmentSpecification>();
            foreach (TreatmentSpecification ts in treatmentSpecifications)
            {
                if (!repetative.Contains(ts))
                {
                    foreach (TreatmentSpecification other in treatmentSpecifications)
                    {
                        // The reference check keeps a specification from matching itself; the key
                        // union covers treatments present in only one of the pair.
                        if (!repetative.Contains(other) && (object)ts != other && ts.Keys.Union(other.Keys).All(key =>
                        {
                            if (!ts.TryGetValue(key, out var tsValue) || tsValue >= _planningHorizon) tsValue = -1;
                            if (!other.TryGetValue(key, out var otherValue) || otherValue >= _planningHorizon)
                                otherValue = -1;
                            return tsValue == otherValue;
                        }))
                        {
                            repetative.Add(other);
                        }
                    }
                }
            }
            uniques = treatmentSpecifications.Except(repetative).ToList();
            // This returns the count of unique specifications; the first of each duplicate group
            // is kept.
            return treatmentSpecifications.Count - repetative.Count;
        }

        /// <summary>
        /// Simulates one specification from startPeriod: grows period by period, applies its
        /// cleanings and thinnings plus follow-up thinnings, waits for final felling to become
        /// applicable, then fells and either closes the program, starts an unmanaged or continuous
        /// next generation, or recurses into newEvenAgedGeneration. Programs up to
        /// maxProgramsForNextGeneration are saved into result and the rest kept as reserves.
        /// Returns false when cancelled or when final felling is not applicable, and then no
        /// program is made.
        /// </summary>
        private bool applyTreatmentSpecification(int startPeriod, TreatmentUnit tUnit, int noOfThinningsInitial, 
            bool hasThinnings, int lastThinningPeriodInitial, int lastPeriodAllowedForFirstThinning,
            TreatmentSpecification treatmentSpecification, int lastTreatmentPeriod, bool hasFinalFelling, 
            List<TreatmentProgram> result, int maxProgramsForNextGeneration, bool isNewGeneration, 
            int generation = 1)
        {           
            if (generation == 1) {
                // Each first-generation specification starts from the first-generation category
                // and a new engine, so state from a previous specification's later generations
                // does not carry over.
                ChangeTreatmentControlTo(_firstGenerationControlCategory);
                resetControlCategoriesInTreatmentUnit(tUnit);
                initializeTreatmentEngine();
            }
            GoToPeriod(tUnit, startPeriod);
            int noOfThinnings = noOfThinningsInitial;
            int lastThinningPeriod = lastThinningPeriodInitial;

            // Tables are read from the active category, which in later generations is the
            // next-generation category.
            TreatmentModelControlTable tmControlTable = 
                _treatmentControlCategory.GetControlTable<TreatmentModelControlTable>();
            
            int expectedFinalFellingPeriod = treatmentSpecification[TreatmentType.FinalFelling];
            // Seed-tree and shelterwood felling need five extra periods for the remaining trees
            // and the natural regeneration; clear-cut needs one.
            int maxPeriod = expectedFinalFellingPeriod + 1 +
                            (tmControlTable.GetTypeOfFinalFelling(tUnit) == TypeOfFinalFelling.Ordinary
                                ? 0
                                : 5); // Cope with naturally regenerated treatment units
            // MaxPeriod only grows here: a seed-tree felling expected at 12 needs the unit to
            // reach period 18.
            if (tUnit.MaxPeriod < maxPeriod) {
                tUnit.IncreaseMaxPeriod(maxPeriod);
            }
            // When thinnings were done before but this specification plans none, the simulation
            // resumes just after the last thinning so that the follow-up thinnings below keep
            // their spacing.
            bool hasPlannedOrPerformedThinnings = hasThinnings && !treatmentSpecification.ContainsKey(TreatmentType.Thinning);
            if (hasPlannedOrPerformedThinnings && lastThinningPeriod >= 0 && lastThinningPeriod + 1 >= startPeriod) {
                GoToPeriod(tUnit, lastThinningPeriod + 1);
            }
            // The simulation grows period by period up to the expected final felling, applying
            // only treatments scheduled for the current period.
            while (tUnit.CurrentPeriod < expectedFinalFellingPeriod) {
                if (checkCancel()) {
                    return false;
                }

                foreach (TreatmentType t in treatmentSpecification.Keys) {
                    if (treatmentSpecification[t] == tUnit.CurrentPeriod) {
                        switch (t) {
                            case TreatmentType.Cleaning:
                                applyCleaning(tUnit);
                                break;
                            case TreatmentType.Thinning:
                                if (thinningAllowed(tUnit, noOfThinnings, lastThinningPeriod, lastPeriodAllowedForFirstThinning)) {
                                    applyThinning(tUnit, ref noOfThinnings, ref lastThinningPeriod, treatmentSpecification.EnforcedFirstThinning);
                                    hasPlannedOrPerformedThinnings = true;
                                }
                                break;
                        }
                        // Set for every treatment scheduled in this period, whether or not it took
                        // place, which keeps the follow-up thinning below from running in the same
                        // period.
                        lastTreatmentPeriod = tUnit.CurrentPeriod;
                    }
                }
                // Make sure that there is a thinning within the expected rotation time, if felling contains thinning
                var timeToFelling = Math.Abs( tUnit.GetYear(expectedFinalFellingPeriod) - tUnit.GetYear(tUnit.CurrentPeriod) );
                // Once thinning has begun, further thinnings are added whenever nothing else
                // happened this period and the final felling is still at least CcWait years away.
                if (hasPlannedOrPerformedThinnings && lastTreatmentPeriod != tUnit.CurrentPeriod
                                                   && timeToFelling >= _tpgControlTable.CcWait
                                                   && thinningAllowed(tUnit, noOfThinnings, lastThinningPeriod, lastPeriodAllowedForFirstThinning)) {
                    applyThinning(tUnit, ref noOfThinnings, ref lastThinningPeriod);
                }
                grow(tUnit); // Grows tUnit 5 years and does fertilization if intensive fertilization
            }
            if (Applications.ProgramBase.IsStandWise()) {
                // Standwise runs keep growing until final felling is allowed, but give up at
                // period 20 so a stand that never qualifies cannot loop forever.
                while (!isFinalFellingApplicable(tUnit, _tpgControlTable.CcDelayMin, true)) {
                    if (checkCancel()) {
                        return false;
                    }
                    if (tUnit.CurrentPeriod >= 20) {
                        return false;
                    }
                    grow(tUnit);
                }
            } else if (!isFinalFellingApplicable(tUnit, _tpgControlTable.CcDelayMin)) {
                return false;
            }
            // The period where final felling was found allowed; doFinalFelling returns here if the
            // unit was moved.
            int expectedFinalFellingTime = tUnit.CurrentPeriod;       
            // Captured before the branches below may switch the active category, so fertilization
            // planning uses this generation's tables even when doFinalFelling runs under the next
            // generation's category.
            TpgControlTable fertilizationControlTable = _tpgControlTable;
            PlanVisTreatmentControlTable planVisControlTable = _planVisTreatmentControlTable;
            bool extractHarvestResidue = _tpgControlTable.ForestFuelExtractionFinalFelling;
            bool removeSeedTrees = false;
            bool harvestStumps = tmControlTable.Utilization.Stump > 0;

            // Felling step shared by all three endings; newEvenAgedGeneration calls it after
            // activating the next category. It records the felling type on the specification,
            // fells leaving seed or shelterwood trees when the model says so, and plans
            // fertilization unless this generation is being replayed without it.
            void doFinalFelling()
            {
                // doFinalFelling may run after other growth, so it first moves back to the decided
                // felling period.
                if (tUnit.CurrentPeriod != expectedFinalFellingTime) {
                    GoToPeriod(tUnit, expectedFinalFellingTime);
                }
                // The felling type is read from the category active at call time, which may
                // already be the next generation's.
                TypeOfFinalFelling fellingType = ((TreatmentModelControlTable) _treatmentControlCategory.GetControlTable(typeof(TreatmentModelControlTable), true)).GetTypeOfFinalFelling(tUnit);
                treatmentSpecification.FinalFellingType = fellingType;
                if (fellingType == TypeOfFinalFelling.SeedTree || fellingType == TypeOfFinalFelling.Shelterwood) {
                    if (_treatmentUnitEngine.DoFinalFellingSeedTree(tUnit, 
                            new FinalFellingSpecification(_tpgControlTable.ForestFuelExtractionFinalFelling, harvestStumps)
                            {
                                TreeRetention = 
                                    fellingType == TypeOfFinalFelling.SeedTree ?
                                        _planVisTreatmentControlTable.FinalFellingSeedTrees :
                                        _planVisTreatmentControlTable.FinalFellingShelterWood                                    
                            }))
                    {
                        // Seed trees are removed later only when the engine registered a seed-tree
                        // remover growth adjuster.
                        if (tUnit.GetGrowthAdjusters(tUnit.CurrentPeriod).Any(ga => ga.GetType().Name.Contains("SeedTreeRemover")))
                        {
                            removeSeedTrees = true;
                        }
                    }
                }
                else
                {
                    _treatmentUnitEngine.DoFinalFelling(tUnit, 
                        new FinalFellingSpecification(extractHarvestResidue, harvestStumps));
                }
                if (!skipFertilization(generation)) {
                    int firstReplayPeriod = new FertilizationPlanner(this, fertilizationControlTable, planVisControlTable, 
                        _treatmentUnitEngine).ApplyFertilization(tUnit, expectedFinalFellingTime, startPeriod);
                    // Fertilization may be planned before the start period; the start is moved
                    // back so the final GoToPeriod rewinds far enough.
                    if (firstReplayPeriod < startPeriod) startPeriod = firstReplayPeriod;
                }
            }

            // The next generation's management system decides how the unit continues after
            // felling.
            var nextGenTable = _nextGenerationControlCategory.GetControlTable<TpgControlTable>();
            var nextGenTableUnmanaged = nextGenTable != null && nextGenTable.ManagementSystem == TreatmentManagement.Unmanaged;
            var nextGenTableContinuous = nextGenTable != null && nextGenTable.ManagementSystem == TreatmentManagement.Continuous;
            IList<TreatmentProgram> resultsForNewGeneration = null;
            // A final felling at or past the horizon ends the chain: the program is closed here
            // and no new generation is simulated.
            if (hasFinalFelling && tUnit.CurrentPeriod >= _planningHorizon) {
                doFinalFelling();
                if (removeSeedTrees) {
                    // The unit keeps growing until the seed-tree removal has been done, adding
                    // five periods whenever it reaches its simulated limit.
                    while (tUnit.Treatments.Find(TreatmentType.RemovalOfOverstorey, 1, false) < 0) {
                        if (tUnit.MaxPeriod <= tUnit.CurrentPeriod + 1) {
                            tUnit.IncreaseMaxPeriod(tUnit.MaxPeriod + 5);
                        }
                        grow(tUnit);
                    }
                }
                // The program is taken from the unit's state after felling and any seed-tree
                // removal.
                var program = new TreatmentProgram(tUnit, _resultTypes, TreatmentManagement.EvenAged);
                if (AutoCheckerboardUnitHandling && !_tpgControlTable.CheckerboardKeepAsSeparate && tUnit.CheckerboardColor == CheckerboardColor.White) {
                    program = createMergedCheckerboardProgram(tUnit, program);
                }
                program.SetTreatmentSpecificationHistory(_treatmentSpecificationHistory);
                resultsForNewGeneration = new List<TreatmentProgram> { program };
            } else if (nextGenTableContinuous || nextGenTableUnmanaged) {
                // The active category is switched to the next generation's for felling and
                // regeneration and restored afterwards, so later specifications start from this
                // generation's category.
                var tempCC = TreatmentControlCategory;
                ChangeTreatmentControlTo(_nextGenerationControlCategory);
                var tpgTable = _nextGenerationControlCategory.GetControlTable<TpgControlTable>();
                doFinalFelling();
                // Regeneration is simulated for a continuous next generation, and for an unmanaged
                // one only when its table asks to regenerate unmanaged plots.
                if (nextGenTableContinuous || (tpgTable != null && tpgTable.RegenerateUnmanagedPlots)) {
                    var regenSpec = getRegenerationSpecification(tUnit);
                    adjustMaxPeriod(tUnit, regenSpec);
                    simulateRegeneration(tUnit, regenSpec);
                    growUntilLessThanMajorityOfPlotsHaveWaitingTreesOrSaplings(tUnit);
                }
                resultsForNewGeneration = !nextGenTableContinuous
                    ? new List<TreatmentProgram> { newUnmanagedGeneration(tUnit, null) }
                    : newContinuousGeneration(tUnit);
                ChangeTreatmentControlTo(tempCC);
            } else {
                // Even-aged next generation: newEvenAgedGeneration runs doFinalFelling itself and
                // simulates the following generations.
                resultsForNewGeneration = newEvenAgedGeneration(tUnit, maxProgramsForNextGeneration, treatmentSpecification, doFinalFelling, generation);
            }
            if (resultsForNewGeneration != null) {
                int counter = 0;
                // The best programs by net present value fill this specification's share; the rest
                // are kept as reserves for the unit.
                foreach (TreatmentProgram p in resultsForNewGeneration.OrderByDescending(p => p.NetPresentValue)) {
                    if (counter++ < maxProgramsForNextGeneration) {
                        saveTreatmentProgram(result, p);
                    }
                    else
                    {
                        // Reserve programs accumulate per unit across all specifications and calls
                        // of this generator.
                        if (_reservePrograms.TryGetValue(tUnit.TreatmentUnitGuid, out var existing))
                        {
                            existing.Add(p);
                        }
                        else
                        {
                            _reservePrograms[tUnit.TreatmentUnitGuid] = new List<TreatmentProgram> { p };
                        }
                    }
                }
            }
            
            // The unit is rewound so the next specification starts from the same state. A
            // single-alternative run skips this because no other specification follows.
            if (!isNewGeneration && !_singleAlternative)
            {
                GoToPeriod(tUnit, startPeriod);
            }
            
            return true;
        }
        
        /// <summary>
        /// Set by GenerateEvenAgedTreatmentPrograms and read by applyTreatmentSpecification.
        /// </summary>
        private static bool _singleAlternative;
        /// <summary>
        /// Programs from the first generation-2 pass whose specifications may be reused; null when
        /// nothing is cached.
        /// </summary>
        private List<TreatmentProgram> _cachedGen2Programs;
        /// <summary>
        /// Position in _cachedGen2Programs of the program whose history is replayed in later
        /// generations.
        /// </summary>
        private int _currentProgramIndex;
        /// <summary>
        /// True while generateFertilizationlessProgramsIfRequired replays a program;
        /// createTreatmentSpecifications then returns recorded specifications.
        /// </summary>
        private bool _recreateProgramWithoutFertilization;
        private event CancelEventHandler _programGenerated;
        /// <summary>
        /// Generations in which fertilization is skipped during a replay.
        /// </summary>
        private ISet<int> _recreateProgramGenerationsWithoutFertilization;
        /// <summary>
        /// Specification history of the program being replayed, one entry per generation.
        /// </summary>
        private IList<TreatmentSpecification> _recreateProgramSpecification;
        /// <summary>
        /// Generation the unit was in when the replay started, used to index
        /// _recreateProgramSpecification.
        /// </summary>
        private int _recreateProgramStartGeneration;
        private Dictionary<Guid, IList<TreatmentProgram>> _reservePrograms;

        /// <summary>
        /// Raises ProgramGenerated with fresh arguments; any handler that sets Cancel stops
        /// generation, and without handlers the result is false.
        /// </summary>
        private bool checkCancel()
        {
            CancelEventArgs e = new CancelEventArgs();
            _programGenerated?.Invoke(this, e);
            return e.Cancel;
        }

        /// <summary>
        /// The white box's sibling is replayed to follow the program, and both boxes are merged
        /// into one unit whose state forms a checkerboard program.
        /// </summary>
        private TreatmentProgram createMergedCheckerboardProgram(TreatmentUnit tUnit, TreatmentProgram program)
        {
            RecreateCheckerboardTreatmentProgram(tUnit.CheckerboardSibling, program);
            return new TreatmentProgram(CheckerboardAllocator.MergeTreatmentUnits(new[] {tUnit, tUnit.CheckerboardSibling}),
                _resultTypes, TreatmentManagement.Checkerboard);
        }

        /// <summary>
        /// Programs are sorted by soil expectation value, and each pass keeps a program when no
        /// program kept earlier in that pass used the same previous specification with the same
        /// priority-treatment period. Every pass starts with an empty dictionary, so the best
        /// remaining program is kept and the loop ends; all programs end up in the list and the
        /// passes only decide their order. One-generation programs are appended last.
        /// </summary>
        private List<TreatmentProgram> evaluateBestTreatmentSpecifications(IList<TreatmentProgram> programs, TpgControlTable table = null)
        {
            List<TreatmentProgram> temp = new List<TreatmentProgram>(programs);
            List<TreatmentProgram> cachedPrograms = new List<TreatmentProgram>();
            temp.Sort((p1, p2) =>
            {
                var diff = p2.SoilExpectationValue - p1.SoilExpectationValue;
                // Differences smaller than double.Epsilon count as equal; otherwise programs are
                // sorted in descending order of soil expectation value.
                if (Math.Abs(diff) < double.Epsilon) {
                    return 0;
                }
                return diff >= double.Epsilon ? 1 : -1;
            });

            // Programs with one generation cannot be compared on later generations. They are set
            // aside and added at the end.
            var generation2OnlyPrograms = temp.Where(x => x.TreatmentSpecificationHistory.Count <= 1).ToList();
            temp.RemoveAll(x => (x.TreatmentSpecificationHistory.Count <= 1));
            while (temp.Count > 0) {
                var checkDictionary = new Dictionary<TreatmentSpecification, List<int>>(
                    new TreatmentSpecificationComparer());
                // Only generations 1 and 2 are compared. A program is kept when no better program
                // already used the same previous specification with the same priority treatment
                // period.
                for (int i = 1; i < 3; i++) {
                    foreach (var tProg in temp) {
                        if (tProg.TreatmentSpecificationHistory.Count > i) {
                            TreatmentSpecification priorGenerationTS = (TreatmentSpecification)tProg.TreatmentSpecificationHistory[i-1];
                            TreatmentSpecification v1;
                            v1 = tProg.TreatmentSpecificationHistory[i] as TreatmentSpecification;
                            // The table's priority treatment is compared when this generation's
                            // specification contains it; otherwise final felling is compared.
                            TreatmentType treatPriority = table != null && v1.ContainsKey((TreatmentType)table.TreatmentPriority) ? (TreatmentType)table.TreatmentPriority : TreatmentType.FinalFelling;
                            if (checkDictionary.Count == 0 || !checkDictionary.ContainsKey(priorGenerationTS) ||
                                !checkDictionary[priorGenerationTS].Contains(v1[treatPriority])) {
                                cachedPrograms.Add(tProg);
                                // A kept program registers the priority period of every later
                                // generation under its previous specification.
                                for (int j = 1; j < tProg.TreatmentSpecificationHistory.Count; j++) {

                                    priorGenerationTS = (TreatmentSpecification)tProg.TreatmentSpecificationHistory[j-1]; 
                                    v1 = (TreatmentSpecification)tProg.TreatmentSpecificationHistory[j];
                                    if (!checkDictionary.ContainsKey(priorGenerationTS)) {
                                        checkDictionary.Add(priorGenerationTS, new List<int>());
                                    }

                                    if (v1.TryGetValue(treatPriority, out var d)) {
                                        checkDictionary[priorGenerationTS].Add(d);
                                    }
                                }
                            }
                        }
                    }
                }
                foreach (var tProg in cachedPrograms) {
                    temp.Remove(tProg);
                }
            }
            cachedPrograms.AddRange(generation2OnlyPrograms);
            return cachedPrograms;
        }

        private bool thinningAllowed(TreatmentUnit tUnit, int noOfThinnings, int lastThinningPeriod, int lastPeriodAllowedForFirstThinning)
        {
            // When FindTreatment finds no thinning in the span bounded by final or seed-tree
            // fellings, this counts as a first thinning.
            bool isFirstThinning = tUnit.Treatments.FindTreatment(
                tUnit.CurrentPeriod, TreatmentType.Thinning, tUnit.CurrentPeriod + 1, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees) == null;
            bool timeSinceHistoricFert = enoughTimeSinceHistoricFertilization(tUnit);
            // With 5-year periods, a last thinning at period 3 and a current period of 5 give 10
            // years, enough for a minimum interval of 10.
            var yearsSinceLastThinning = tUnit.GetYear(tUnit.CurrentPeriod) - tUnit.GetYear(lastThinningPeriod);
            // A thinning needs a dominant height above 7, fewer thinnings than the maximum, the
            // minimum interval since the last one, and enough time since a historic fertilization.
            // A first thinning must also fall no later than its allowed period.
            return tUnit.Before.DominantHeight > 7 && noOfThinnings < _tpgControlTable.MaxThinnings &&
                   yearsSinceLastThinning >= _tpgControlTable.MinIntervalThinnings &&
                   (isFirstThinning == false || tUnit.CurrentPeriod <= lastPeriodAllowedForFirstThinning) 
                   && timeSinceHistoricFert;
        }

        /// <summary>
        /// Callback used by TpgTreatmentProposalManager to check a proposed thinning. A table flag
        /// can skip the check; otherwise the thinning guide must accept it and thinningAllowed must
        /// pass with the number of past thinnings as the count. The current period is passed as the
        /// first-thinning limit, so that limit never blocks.
        /// </summary>
        private bool proposedThinningAllowed(TreatmentUnit tUnit)
        {
            if (_tpgControlTable.TrmtProposalOverridesThinningCheck) 
            {
                return true;
            }
            var thinGuide = _treatmentUnitEngine.GetThinningGuide(tUnit);
            var thinningTransferTime = tUnit.Treatments.Occurences(TreatmentType.Thinning | TreatmentType.Selection,
                (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees | TreatmentType.RemovalOfOverstorey));
            // Occurences counts thinnings; only when there is at least one is Find used to get how
            // many periods back the last one was.
            var lastThinningPeriod = thinningTransferTime > 0
                ? tUnit.CurrentPeriod - tUnit.Treatments.Find(TreatmentType.Thinning | TreatmentType.Selection, (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees | TreatmentType.RemovalOfOverstorey))
                : -1000;
            var firstThinningPeriod = tUnit.CurrentPeriod;
            return thinGuide.IsThinningApplicable() == ThinningGuideStatus.OK &&
                   thinningAllowed(tUnit, thinningTransferTime, lastThinningPeriod, firstThinningPeriod);
        }

        /// <summary>
        /// True when no historic fertilization constrains the unit or at least
        /// FertilizationInterval years have passed.
        /// </summary>
        public bool enoughTimeSinceHistoricFertilization(TreatmentUnit tUnit)
            {
            var time = timeSinceHistoricFertilization(tUnit);
            return time == null || time >= _tpgControlTable.FertilizationInterval;
        }

        private double? timeSinceHistoricFertilization(TreatmentUnit tUnit)
        {
            // Example: with a start year two years after the unit's date, no midpoint and 3 years
            // since fertilization, the result is 3 + 4 + 2 = 9.
            var yearsFromStart = Math.Max(0, _startYear - tUnit.Date.Year);
            // Half a period, less one year, is added when growth starts at the period midpoint; a
            // full period, less one year, otherwise.
            var adjustment = (_periodMidpoint ? 2.5 : 5) - 1;
            adjustment += yearsFromStart; // Adjust for start year when multiple units in same project are treated for the same forest type. Otherwise, time since history fert can bee too short.
            // The time since fertilization matters only while the unit's year is within one
            // fertilization interval; otherwise null means "no constraint".
            return tUnit.Year < _tpgControlTable.FertilizationInterval
                ? tUnit.Treatments.GetYearsSinceLastTreatment(TreatmentType.Fertilization) + adjustment
                : null;
        }

        /// <summary>
        /// Compares basal area or stem count, as the guide specifies, with a share of the guide's
        /// minimum before thinning: 18 against 0.8 of 20 passes, since 18 is at least 16.
        /// </summary>
        private bool enforcedThinningCriteriaSatisfied(TreatmentUnit tUnit, 
            IThinningGuide thinGuide, double proportionOfThinningCriteria)
        {
            double treeVolume = thinGuide.EnforcedThinningCriteria == EnforcedThinningCriteria.BasalArea
                ? tUnit.Before.BasalAreaExclOverstorey
                : tUnit.Before.NoOfStemsExclOverstorey;
            return treeVolume >= proportionOfThinningCriteria * thinGuide.MinValueBeforeThinning;            
        }

        /// <summary>
        /// Thins with the guide's own intensity, or with the fixed enforced grade for an enforced
        /// first thinning. A clone of the configuration is adjusted and passed to
        /// ThinningSpecification.Update, which changes the shared ThinningSpecification in place.
        /// Returns true and advances both counters only when the engine carried out the thinning.
        /// </summary>
        private bool applyThinning(TreatmentUnit tUnit, ref int noOfThinnings, ref int lastThinningPeriod, bool enforcedFirstThinning=false)
        {
            IThinningGuide thinGuide = _treatmentUnitEngine.GetThinningGuide(tUnit);
            ThinningConfiguration tempConfiguration =  _planVisTreatmentControlTable.ThinningConfigurationManager.ThinningConfiguration.Clone();
            // An enforced first thinning applies only to the first thinning, and only when the
            // basal area or stem count reaches the required proportion of the guide's minimum.
            enforcedFirstThinning &= noOfThinnings == 0 && enforcedThinningCriteriaSatisfied(tUnit, thinGuide, 
                                         _planVisTreatmentControlTable.MinPropOfThinningGuideCriteria);
            // The non-short-circuit | evaluates the guide check even when thinning is enforced.
            if (thinGuide.IsThinningApplicable(true) == ThinningGuideStatus.OK | enforcedFirstThinning) {
                tempConfiguration.UseThinningGuide = true;
                tempConfiguration.ThinningIntensity = -1;
                if (enforcedFirstThinning) {
                    tempConfiguration.UseThinningGuide = false;
                    tempConfiguration.ThinningIntensity = _planVisTreatmentControlTable.EnforceFirstThinningGrade;
                }
                ThinningSpecification.Update(tempConfiguration, _planVisTreatmentControlTable.MaxThinningIntensity,
                    _planVisTreatmentControlTable.MinDiameterThinning, thinGuide, tUnit,
                    _planVisTreatmentControlTable.VaryThinningIntensity, TreatmentType.Thinning);
                ThinningSpecification.ExtractHarvestResidues = _tpgControlTable.ForestFuelExtractionThinning;
                var executed = false;
                if (_treatmentUnitEngine.Thin(tUnit, ThinningSpecification, null, enforcedFirstThinning, false))
                {
                    lastThinningPeriod = tUnit.CurrentPeriod;
                    noOfThinnings++;
                    executed = true;
                }
                return executed;
            }
            return false;
        }
        
        /// <summary>
        /// Cleans to the engine's recommended stem number when cleaning applies; units reserved for
        /// intensive fertilization are cleaned to their own stem target. Returns whether a cleaning
        /// was done.
        /// </summary>
        private bool applyCleaning(TreatmentUnit tUnit)
        {
            // Clean for recstem
            double recStem = _treatmentUnitEngine.GetRecStem(tUnit);
            if (isCleaningApplicable(tUnit, recStem)) { 
                if (tUnit.IsReservedForIntensiveFertilization()) { 
                    return _treatmentUnitEngine.CleanForIntensiveFertilization(tUnit, _planVisTreatmentControlTable.RecStemsAfterCleaningIntensiveFertilization);
                }
                return _treatmentUnitEngine.Clean(tUnit, recStem);
            }
            return false;
        }
        
        /// <summary>
        /// Adds a program unless one equal within the horizon exists, in which case the higher net
        /// present value stays in place. Returns true only when the program was appended, so a
        /// replacement returns false.
        /// </summary>
        private bool saveTreatmentProgram(IList<TreatmentProgram> result, TreatmentProgram newTreatmentProgram)
        {
            int duplicant = -1;
            for (int i = 0; i < result.Count; ++i) {
                // Programs equal within the planning horizon are merged; the one with the higher
                // net present value is kept in place.
                if (TreatmentProgram.AreEqual(newTreatmentProgram, result[i], _planningHorizon)) {
                    duplicant = i;
                    break;
                }
            }

            if (duplicant >= 0) { 
                if (newTreatmentProgram.NetPresentValue > result[duplicant].NetPresentValue)
                {
                    result[duplicant] = newTreatmentProgram;
                }
            } else
            {
                result.Add(newTreatmentProgram);
                return true;
            }

            return false;
        }

       public IControlCategory TreatmentControlCategory => _treatmentControlCategory;
        public bool PeriodMidth => _periodMidpoint;

        /// <summary>
        /// Activates a category of type ControlCategory. The same instance returns at once;
        /// otherwise the PlanVis table is read, the engine rebuilt, the TPG table read and its
        /// rotation age factor copied to the PlanVis table. A category that is not a
        /// ControlCategory, or has no final-felling price list, turns off price-based ranking and
        /// removes ValueData from the result types for the rest of this generator's use.
        /// </summary>
        public void ChangeTreatmentControlTo(IControlCategory treatmentControlCategory)
        {
            if (treatmentControlCategory == null) {
                throw new ArgumentNullException("treatmentControlCategory", "May not be null");
            }
            if (treatmentControlCategory.CategoryType != ControlCategoryType.ControlCategory) {
                throw new ArgumentException("Settings must be of type 'ControlCategoryType.ControlCategory'.");
            }

            // Reassigning the same category returns early, so the engine is not rebuilt and the
            // tables are not re-read.
            if (_treatmentControlCategory == treatmentControlCategory) {
                return;
            }
            _treatmentControlCategory = treatmentControlCategory;
            _planVisTreatmentControlTable = (PlanVisTreatmentControlTable)_treatmentControlCategory.GetControlTable(typeof(PlanVisTreatmentControlTable), true);
            initializeTreatmentEngine();
            _tpgControlTable = (TpgControlTable)_treatmentControlCategory.GetControlTable(typeof(TpgControlTable), true);
            _planVisTreatmentControlTable.RotationAgeAdjustFactor = _tpgControlTable.RotationAgeAdjustFactor;
            var projectControlCategory = _treatmentControlCategory as ControlCategory;
            // Without a final-felling price list, value results are removed and NPV-based sorting
            // and best-program choice are turned off.
            _hasPricelist = projectControlCategory?.GetPricelist(TreatmentType.FinalFelling, false) != null;
            if (!_hasPricelist && _resultTypes.Contains(typeof(ValueData))) {
                _resultTypes.Remove(typeof(ValueData));
            }
        }

        public IControlCategory DomainSettings => _domainSettings;

        /// <summary>
        /// Sets domain settings of the domain-settings type and rebuilds the engine; passing the
        /// same instance does nothing.
        /// </summary>
        public void ChangeDomainSettingsTo(IControlCategory domainSettings)
        {
            if (domainSettings == null)
            {
                throw new ArgumentNullException("domainSettings", "May not be null.");
            }
            if (domainSettings.CategoryType != ControlCategoryType.DomainSettingsCategory)
            {
                throw new ArgumentException("Settings must be of type 'ControlCategoryType.DomainSettingsCategory'.");
            }

            if (_domainSettings == domainSettings) {
                return;
            }
            _domainSettings = domainSettings;
            initializeTreatmentEngine();
        }

        public RegenerationSpecification ExplicitRegenerationSpecification
        {
            get { return _explicitRegenerationSpecification; }
            set
            {
                if (_explicitRegenerationSpecification != value)
                {
                    _explicitRegenerationSpecification = value;
                }
            }
        }

        /// <summary>
        /// Created on first use from the active tables, so it needs ChangeTreatmentControlTo first;
        /// the one instance is then updated by each thinning.
        /// </summary>
        public ThinningSpecification ThinningSpecification {
            get
            {
                if (_thinningSpecification == null)
                {
                    _thinningSpecification = new ThinningSpecification(1.0, _tpgControlTable.ForestFuelExtractionThinning, _planVisTreatmentControlTable.MinDiameterThinning);
                }
                return _thinningSpecification;
            }
            set { _thinningSpecification = value; }
        }

        public TreatmentProposalSource TreatmentProposalSource
        {
            get { return _proposalSource; }
            set { _proposalSource = value; }
        }

        public bool EnforceTreatmentProposalApplication { get; set; }

        public int? ReferenceYearForClimateModel { get; set; }

        /// <summary>
        /// Like ThinningSpecification, created lazily from the active tables, with the selection
        /// felling's fuel extraction setting.
        /// </summary>
        public ThinningSpecification SelectionSpecification
        {
            get
            {
                if (_selectionSpecification == null)
                {
                    _selectionSpecification = new ThinningSpecification(1.0, _tpgControlTable.ForestFuelExtractionSelectionFelling, _planVisTreatmentControlTable.MinDiameterThinning);                    
                }
                return _selectionSpecification;
            }
            set { _selectionSpecification = value; }
        }

        /// <summary>
        /// Returns the unit's reserve programs by descending net present value, or an empty
        /// sequence when it has none.
        /// </summary>
        public IEnumerable<TreatmentProgram> GetReserveProgramsForTreatmentUnit(TreatmentUnit tUnit)
        {
            if (!_reservePrograms.TryGetValue(tUnit.TreatmentUnitGuid, out var tUnitReservePrograms))
            {
                return Enumerable.Empty<TreatmentProgram>();
            }
            var sortedByPv = tUnitReservePrograms
                .OrderByDescending(program => program.NetPresentValue);
            return sortedByPv;
        }

        public bool ManuallyHandleCheckerboardSplit { get; set; }

        public event CancelEventHandler ProgramGenerated
        {
            add => _programGenerated += value;
            remove => _programGenerated -= value;
        }

        /// <summary>
        /// Gives code in the same assembly the active TPG table.
        /// </summary>
        internal TpgControlTable TpgControlTable => _tpgControlTable;

        #region Unmanaged

        /// <summary>
        /// Builds one unmanaged program: the unit gets the active category, is optionally reset and
        /// initialized, takes any applicable proposals, switches to the generation-2 category if
        /// needed and grows to the horizon. Results beyond the horizon are dropped, so 25 results
        /// with a horizon of 20 lose the last 5.
        /// </summary>
        IList<TreatmentProgram> generateUnmanagedProgram(TreatmentUnit tUnit, FellingYears parentProgram = null, bool reset = true)
        {
            tUnit.TreatmentControlCategory = _treatmentControlCategory;
            tUnit.ManagementSystem = TreatmentManagement.Unmanaged;
            if (reset) {
                // Reset the treatment unit
                tUnit.Reset();
                initializeTreatmentUnit(tUnit);
            }
            TpgControlTable tpgControl = _treatmentControlCategory.GetControlTable<TpgControlTable>();
            applyTreatmentProposalsIfApplicable(tUnit, tpgControl);
            checkIfGeneration2AndChangeControlCategory(tUnit);
            if (_recreateProgramWithoutFertilization)
            {
                // During a no-fertilization replay the starting generation is recorded so recorded
                // specifications can be indexed.
                _recreateProgramStartGeneration = tUnit.Generation;
            }
            TreatmentProgram program = newUnmanagedGeneration(tUnit, parentProgram);
            // Results past the planning horizon are cut off.
            int noOfDropped = program.Results.Count - _planningHorizon;
            if (noOfDropped > 0)
            {
                program.Results.RemoveRange(_planningHorizon, noOfDropped);
            }
            return new TreatmentProgram[]{program};
        }
        
        /// <summary>
        /// Grows the unit until it reaches the horizon period, each period either repeating the
        /// parent program's treatments or applying set-aside treatments. The parent is attached to
        /// the unit only while growing.
        /// </summary>
        private TreatmentProgram newUnmanagedGeneration(TreatmentUnit tUnit, FellingYears parentProgram)
        {
            int maximumFirstPeriodToConsider = _planningHorizon - 1;
            tUnit.ParentAreaFellingYears = parentProgram;
            IThinningGuide thinGuide = _treatmentUnitEngine.GetThinningGuide(tUnit);
            SelectionGuide selGuide = _treatmentUnitEngine.GetSelectionGuide(tUnit);
            while (tUnit.CurrentPeriod <= maximumFirstPeriodToConsider)
            {
                if (SetAsideTreatmentHandler.TreatAsParent(tUnit, parentProgram))
                {                    
                    SetAsideTreatmentHandler.PerformSameTreatmentsAsParent(_treatmentUnitEngine,
                        tUnit, parentProgram, _treatmentControlCategory, thinGuide, selGuide);
                }
                else
                {                    
                    SetAsideTreatmentHandler.CheckAndPerformSetAsideTreatments(_treatmentUnitEngine,
                        tUnit, parentProgram, thinGuide, selGuide);
                }                
                _treatmentUnitEngine.Grow(tUnit, true);
            }
            TreatmentProgram currentProgram = new TreatmentProgram(tUnit, _resultTypes, TreatmentManagement.Unmanaged);
            tUnit.ParentAreaFellingYears = null;
            currentProgram.SetTreatmentSpecificationHistory(_treatmentSpecificationHistory);
            return currentProgram;
        }
        #endregion

        #region Continuous Cover

        /// <summary>
        /// Continuous cover forestry: create a new treatment program.
        /// </summary>       
        /// <param name="tUnit">Treatment unit to consider.</param>
        /// <param name="reset">For instance, false when new simulation is performed after poor fellings.</param>
        private IList<TreatmentProgram> generateContinuousProgram(TreatmentUnit tUnit, bool reset = true)
        {
            // Builds continuous programs: optional reset, proposals, generation switch and
            // specifications, then newContinuousGeneration, with the result sorted and cut to
            // _maxPrograms.
            tUnit.ManagementSystem = TreatmentManagement.Continuous;
            if (reset)
            {
                tUnit.TreatmentControlCategory = _treatmentControlCategory;
                tUnit.Reset();
                initializeTreatmentUnit(tUnit);
            }
            TpgControlTable tpgControl = _treatmentControlCategory.GetControlTable<TpgControlTable>();
            bool proposalConsidered = applyTreatmentProposalsIfApplicable(tUnit, tpgControl);
            checkIfGeneration2AndChangeControlCategory(tUnit);
            if (_recreateProgramWithoutFertilization)
            {
                _recreateProgramStartGeneration = tUnit.Generation;
            }
            TreatmentSpecificationCollection treatmentSpecifications = createTreatmentSpecifications(tUnit, TreatmentManagement.Continuous);            
            if (null == treatmentSpecifications) {
                return null;
            }
            // When proposals were considered, the first simulated action is pushed later: a last
            // proposal in period 2 and a last recorded treatment in period 5 give max(3, 1) = 3.
            if (proposalConsidered)
            {
                int minimumActionPeriod = tUnit.CurrentPeriod;
                if (tUnit.TreatmentProposals != null && tUnit.TreatmentProposals.ContainsKey(_proposalSource) && tUnit.TreatmentProposals[_proposalSource].Count > 0) {
                    // Simulated actions may start only after the last proposal year and no earlier
                    // than four periods before the last recorded treatment.
                    int startBasedOnProposal = tUnit.FindPeriod(tUnit.TreatmentProposals[_proposalSource].LastYear) + 1;
                    int startBasedOnHistory = tUnit.Treatments.LastTreatmentPeriod - 4;
                    minimumActionPeriod = Math.Max(startBasedOnProposal, startBasedOnHistory);
                } else if (tUnit.TreatmentProposals == null && tpgControl.TrmtProposalMissingValue == TreatmentProposalMissingValue.NoActivity) {
                    // With no proposals and "expect no activity", nothing is done in the first ten
                    // years.
                    minimumActionPeriod = tUnit.FindPeriod(10) + 1;
                }
                treatmentSpecifications.ForceFirstActionDueToPreviousTreatment(minimumActionPeriod);
            }
            var result = newContinuousGeneration(tUnit, treatmentSpecifications);
            // If nothing was produced but proposals exist, the unit grows to the last horizon
            // period and that state, with the proposed treatments, becomes the only program,
            // labelled even-aged.
            if (result.Count == 0 & proposalConsidered && tUnit.TreatmentProposals != null && tUnit.TreatmentProposals[_proposalSource].Count > 0)
            {
                while (tUnit.CurrentPeriod < _planningHorizon - 1)
                {
                    _treatmentUnitEngine.Grow(tUnit, true);
                }
                result.Add(new TreatmentProgram(tUnit, _resultTypes, TreatmentManagement.EvenAged));
            }
            sortTreatmentPrograms(result, _maxPrograms);
            return result;
        }

        /// <summary>
        /// Create a new program based on a treatmentSpecification containing thinning, selection felling and cleaning instructions in a continuous cover system.
        /// </summary>
        /// <returns>Treatment programs in which at least two selection fellings were performed.</returns>
        private List<TreatmentProgram> newContinuousGeneration(TreatmentUnit tUnit,
            TreatmentSpecificationCollection treatmentSpecifications = null)
        {
            // Specifications are built here when none are passed, as when called after a felling
            // in applyTreatmentSpecification.
            if (treatmentSpecifications == null)
            {
                treatmentSpecifications = createTreatmentSpecifications(tUnit, TreatmentManagement.Continuous);
            }
            if (treatmentSpecifications.Count == 0)
            {
                return new List<TreatmentProgram>();
            }
            int startPeriod = tUnit.CurrentPeriod;
            int firstActionPeriod = treatmentSpecifications.FirstActionPeriod;
            int lastPeriodAllowedForFirstSelection = _planningHorizon - 1;
            List<TreatmentProgram> result = new List<TreatmentProgram>();
            GoToPeriod(tUnit, firstActionPeriod);
            // Past selection fellings are counted from the first action period; with none, -1000
            // keeps the interval check from blocking the first one.
            var thinningTransferTime = tUnit.Treatments.Occurences(TreatmentType.Selection, (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees | TreatmentType.RemovalOfOverstorey));
            bool hasThinnings = thinningTransferTime > 0;
            var lastThinningPeriod = hasThinnings
                ? tUnit.CurrentPeriod - tUnit.Treatments.Find(TreatmentType.Selection, false)
                : -1000;
            foreach (TreatmentSpecification treatmentSpecification in treatmentSpecifications) {
                GoToPeriod(tUnit, firstActionPeriod);
                // Every specification restarts from the first action period with the
                // first-generation category in all periods.
                resetControlCategoriesInTreatmentUnit(tUnit);
                firstActionPeriod = treatmentSpecifications.FirstActionPeriod;
                var lastSelectionPeriod = lastThinningPeriod;
                // If selection fellings were already done and this specification plans none,
                // selection felling continues from the start.
                bool selectionFellingActive = hasThinnings && !treatmentSpecification.ContainsKey(TreatmentType.Selection);
                bool cleaningRequested = treatmentSpecification.ContainsKey(TreatmentType.Cleaning);
                bool selectionFellingRequested = treatmentSpecification.ContainsKey(TreatmentType.Selection);
                while (tUnit.CurrentPeriod <= lastPeriodAllowedForFirstSelection)
                {
                    foreach (TreatmentType t in treatmentSpecification.Keys) {
                        if (treatmentSpecification[t] == tUnit.CurrentPeriod) {
                            switch (t) {
                                case TreatmentType.Cleaning:
                                    // The requested flags are cleared once the treatment takes
                                    // place, so they end true only for treatments that never
                                    // happened.
                                    cleaningRequested &= !applyCleaning(tUnit);
                                    break;
                                case TreatmentType.Selection:
                                    selectionFellingRequested &= !applySelectionFelling(tUnit, ref lastSelectionPeriod, ref thinningTransferTime);
                                    selectionFellingActive = true;
                                    break;
                            }
                        }
                    }
                    // Once selection felling has begun it is tried every period, subject to the
                    // minimum interval.
                    if (selectionFellingActive && tUnit.CurrentPeriod != lastSelectionPeriod)
                    {
                        selectionFellingRequested &= !applySelectionFelling(tUnit, ref lastSelectionPeriod, ref thinningTransferTime);
                    }
                    // The loop stops at the last horizon period without growing past it.
                    if (tUnit.CurrentPeriod == lastPeriodAllowedForFirstSelection)
                    {
                        break;
                    }
                    grow(tUnit);
                }
                // A specification whose requested selection felling, or forced cleaning, never
                // happened is dropped.
                bool requestedTreatmentsMissing = (cleaningRequested && _tpgControlTable.AlwaysCleaning) || selectionFellingRequested;
                if (requestedTreatmentsMissing)
                {
                    continue;
                }
                if (thinningTransferTime < 2) 
                {
                    // At least two selection fellings are needed for a continuous program. Up to
                    // 100 extra steps are tried, extending the simulated length by ten periods
                    // when needed.
                    for(int d = 0; d < 100 && thinningTransferTime <= 1; d++)
                    {
                        if (tUnit.CurrentPeriod + 1 >= tUnit.MaxPeriod)
                        {
                            tUnit.IncreaseMaxPeriod(tUnit.MaxPeriod + 10);
                        }
                        if (!applySelectionFelling(tUnit, ref lastSelectionPeriod, ref thinningTransferTime))
                        {
                            grow(tUnit);
                        }
                    }
                }
                // Programs with at least two selection fellings are kept; fertilization is planned
                // unless skipped for a replay, passing -1 as the final-felling period, and may
                // move the first action period earlier.
                if (thinningTransferTime >= 2) 
                {                    
                    var currentGeneration = tUnit.Generation;
                    if (!skipFertilization(currentGeneration)) {
                        FertilizationPlanner fertPlanner = new FertilizationPlanner(this, _tpgControlTable, _planVisTreatmentControlTable, _treatmentUnitEngine);
                        int firstReplayPeriod = fertPlanner.ApplyFertilization(tUnit, -1, startPeriod);
                        if (firstReplayPeriod < firstActionPeriod)
                        {
                            firstActionPeriod = firstReplayPeriod;
                        }
                    }

                    // The specification is pushed only while the program copies the history, so
                    // the stack is unchanged afterwards.
                    _treatmentSpecificationHistory.Add(treatmentSpecification);
                    TreatmentProgram currentTreatmentProgram = 
                        new TreatmentProgram(tUnit, _resultTypes, TreatmentManagement.Continuous);
                    currentTreatmentProgram.SetTreatmentSpecificationHistory(_treatmentSpecificationHistory);
                    _treatmentSpecificationHistory.RemoveAt(_treatmentSpecificationHistory.Count - 1);

                    var noOfDropped = currentTreatmentProgram.Results.Count - _planningHorizon;
                    if (noOfDropped > 0)
                    {
                        currentTreatmentProgram.Results.RemoveRange(_planningHorizon, noOfDropped);
                    }

                    result.Add(currentTreatmentProgram);
                }
            }
            return result;
        }
        
        /// <summary>
        /// Fells when the minimum interval since the last selection has passed, the selection guide
        /// allows it and the engine performs it, then updates the count and last period. An
        /// interval of 3 with the last selection at 2 and the current period 4 gives 2, too short.
        /// </summary>
        private bool applySelectionFelling(TreatmentUnit tUnit, ref int lastSelectionPeriod, ref int selectionFellingCount)
        {
            SelectionGuide selGuide = _treatmentUnitEngine.GetSelectionGuide(tUnit);
            if (Math.Abs(tUnit.CurrentPeriod - lastSelectionPeriod) >= _tpgControlTable.MinIntervalSelections &&
                selGuide.IsSelectionApplicable() && _treatmentUnitEngine.SelectionFelling(tUnit, SelectionSpecification, selGuide, true))
            {
                selectionFellingCount++;
                lastSelectionPeriod = tUnit.CurrentPeriod;
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only during a no-fertilization replay, for generations that had fertilization in
        /// the replayed program.
        /// </summary>
        private bool skipFertilization(int generation)
        {
            return _recreateProgramWithoutFertilization && _recreateProgramGenerationsWithoutFertilization != null &&
                   _recreateProgramGenerationsWithoutFertilization.Contains(generation);
        }
        #endregion Continuous Cover
        #region Even aged
        /// <summary>
        /// Even aged forestry: create a new treatment program.
        /// </summary>       
        /// <param name="tUnit">Current treatment unit.</param>
        private IList<TreatmentProgram> generateEvenAgedPrograms(TreatmentUnit tUnit)
        {
            // Initialize the treatment unit with the current control system category.
            tUnit.TreatmentControlCategory = _treatmentControlCategory;
            // Runs a full even-aged search: reset and initialize, apply proposals, switch to
            // generation 2 if needed and build specifications, then CompleteEvenAgedGeneration
            // from a cleared history and cache; programs missing required thinning are removed and
            // the result sorted and capped.
            tUnit.ManagementSystem = TreatmentManagement.EvenAged;
            tUnit.Reset();
            initializeTreatmentUnit(tUnit);
            TpgControlTable tpgControl = _treatmentControlCategory.GetControlTable<TpgControlTable>();
            bool proposalConsidered = applyTreatmentProposalsIfApplicable(tUnit, tpgControl);
            checkIfGeneration2AndChangeControlCategory(tUnit);
            if (_recreateProgramWithoutFertilization)
            {
                _recreateProgramStartGeneration = tUnit.Generation;
            }
            TreatmentSpecificationCollection treatmentSpecifications = createTreatmentSpecifications(tUnit);
            if (null == treatmentSpecifications) {
                return null;
            }
            // Same first-action rule as the continuous path, except that the no-activity default
            // applies whenever no proposal for the source is found, even if the unit has other
            // proposals.
            if (proposalConsidered)
            {
                int minimumActionPeriod = tUnit.CurrentPeriod;
                if (tUnit.TreatmentProposals != null && tUnit.TreatmentProposals.ContainsKey(_proposalSource) && tUnit.TreatmentProposals[_proposalSource].Count > 0) {
                    int startBasedOnProposal = tUnit.FindPeriod(tUnit.TreatmentProposals[_proposalSource].LastYear) + 1;
                    int startBasedOnHistory = tUnit.Treatments.LastTreatmentPeriod - 4;
                    minimumActionPeriod = Math.Max(startBasedOnProposal, startBasedOnHistory);
                } else if (tpgControl.TrmtProposalMissingValue == TreatmentProposalMissingValue.NoActivity) {
                    minimumActionPeriod = tUnit.FindPeriod(10) + 1;
                }
                
                treatmentSpecifications.ForceFirstActionDueToPreviousTreatment(minimumActionPeriod);
            }
            // The cache and history are cleared so this generation-1 run does not reuse
            // specifications from an earlier run.
            resetCachedGen2Programs();
            _treatmentSpecificationHistory.Clear();             
            var result = CompleteEvenAgedGeneration(tUnit, _maxPrograms, treatmentSpecifications, false);
            removeProgramsWithoutThinningIfThereAreProgramsWithThinning(result);            
            // If forced thinning gave no program at all, the run is repeated once without forcing
            // thinning and kept to a single program; the flag is then restored.
            if (_tpgControlTable.AlwaysThinning && result.Count == 0)
            {
                _tpgControlTable.AlwaysThinning = false;
                result = CompleteEvenAgedGeneration(tUnit, 1, treatmentSpecifications, false);
                _tpgControlTable.AlwaysThinning = true;
                if (result.Count > 1) {
                    result = result.GetRange(0, 1);
                }
            }
            if (result.Count == 0 & proposalConsidered && tUnit.TreatmentProposals != null && tUnit.TreatmentProposals[_proposalSource].Count > 0)
            {
                // When proposals leave no alternative, the unit just grows to the horizon and the
                // proposed treatments form the only program.
                while (tUnit.CurrentPeriod < _planningHorizon)
                {
                    _treatmentUnitEngine.Grow(tUnit, true);
                }
                result.Add(new TreatmentProgram(tUnit, _resultTypes, TreatmentManagement.EvenAged));
            }
            sortTreatmentPrograms(result, _maxPrograms);
            return result;
        }
        
        /// <summary>
        /// Replays a program's recorded treatments on a checkerboard child, setting the generator's
        /// categories to the program's without reloading tables. The unit grows to each treatment
        /// year; a final felling is delayed until CheckerboardAllocator allows it and later
        /// treatments are shifted by the accumulated delay. Each treatment is applied as a
        /// proposal.
        /// </summary>
        public void RecreateCheckerboardTreatmentProgram(TreatmentUnit tUnit, TreatmentProgram program)
        {
            if (!tUnit.CheckerboardChild) {
                throw new Exception("Treatment unit must be a checkerboard child");
            }
            TreatmentUnit other = tUnit.CheckerboardSibling;
            if (other == null) {
                throw new Exception("Treatment unit does not have a checkerboard sibling");
            }

            IControlCategory cc1 = program.Generation1Category;
            _firstGenerationControlCategory = program.Generation1Category;
            _treatmentControlCategory = program.Generation1Category;
            _nextGenerationControlCategory = program.Generation2Category;
            tUnit.TreatmentControlCategory = cc1;
            if (_treatmentUnitEngine == null) {
                initializeTreatmentEngine();
            }
            tUnit.Reset();
            // The first period with a positive length sets the initialization period length.
            Teldevex.Heureka.DomainLayer.Forest.PeriodRange period = PeriodHandler.GetPeriods().First(p => p.Length > 0);
            double periodLength = period.Length;
            initializeTreatmentUnit(tUnit, periodLength);
            tUnit.LastCheckerboardTreatmentPeriod = -1;
            // Results are indexed by period, so the replay runs up to the program's last result.
            int maximumPossiblePeriod = program.Results.Count;
            TreatmentProposalCollection proposals = new TreatmentProposalCollection(TreatmentProposalSource.TreatmentProgram);
            TpgControlTable tpgTable = cc1.GetControlTable<TpgControlTable>();
            TreatmentModelControlTable tmTable = cc1.GetControlTable<TreatmentModelControlTable>();
            TreatmentProposalManager tProposMan = new TreatmentProposalManager(
                false, 
                false, program.PeriodLengths,
                tpgTable.ForestFuelExtractionThinning, tpgTable.ForestFuelExtractionSelectionFelling, 
                tpgTable.ForestFuelExtractionFinalFelling, 
                tpgTable.ForestFuelExtractionFinalFelling && tmTable.Utilization.Stump > 0);
            // The proposal manager is told not to regenerate after a final felling.
            tProposMan.RegenerateAfterFinalFelling = false;
            ITreatmentProposal appliedProposal = null;
            double timeCompensation = 0;
            for (int p = tUnit.CurrentPeriod; p < maximumPossiblePeriod; p++) {
                tmTable = cc1.GetControlTable<TreatmentModelControlTable>();
                foreach (TreatmentData data in program.Results[p].Treatment<TreatmentData>().Where(t => t.Treatment != TreatmentType.None)) {
                    double treatmentTime = data.Year + timeCompensation;
                    Teldevex.Heureka.DomainLayer.Forest.PeriodRange periodRange = PeriodHandler.GetPeriodForYear(treatmentTime);
                    while (tUnit.CurrentPeriod < periodRange.Period) {
                        // Each growth step uses the program's length for the current period, or
                        // the last length once the unit runs past the recorded lengths.
                        var tempPeriodLength = program.PeriodLengths[Math.Min(program.PeriodLengths.Count - 1, tUnit.CurrentPeriod)];
                        _treatmentUnitEngine.Grow(tUnit, tempPeriodLength, true, true);
                    }
                    var proposal = 
                        TreatmentProposalManager.CreateProposal(
                            new TreatmentInfo(data, tUnit.CurrentPeriod, treatmentTime));
                    if (data.Treatment == TreatmentType.FinalFelling ||
                        data.Treatment == TreatmentType.FinalFellingSeedTrees)
                    {
                        while (!CheckerboardAllocator.CheckerboardFellingApplicable(data.Treatment, p, meanHeight(), tUnit, tmTable, _treatmentUnitEngine)) 
                        {
                            var tempPeriodLength = program.PeriodLengths[Math.Min(program.PeriodLengths.Count - 1, tUnit.CurrentPeriod)];
                            _treatmentUnitEngine.Grow(tUnit, tempPeriodLength, true, true);
                        }
                        // Delays in checkerboard felling pile up, so every later treatment year is
                        // shifted by the delay so far.
                        timeCompensation += tUnit.Year - treatmentTime;
                        proposal.TreatmentYear = tUnit.Year;
                        // After a checkerboard felling, the sibling's category for that period,
                        // when set, is used for the following treatments.
                        if (other.TreatmentControlCategoryArray.Length > tUnit.CurrentPeriod && 
                            other.GetTreatmentControlCategory(tUnit.CurrentPeriod) != null) {
                            cc1 = other.GetTreatmentControlCategory(tUnit.CurrentPeriod);
                        }
                    }
                    proposals.Add(proposal);
                    tProposMan.ApplyProposalToCurrentState(tUnit, proposal, proposals, cc1, 
                        _domainSettings, ref appliedProposal);
                }
            }

            double meanHeight()
            {
                // Past the recorded results the height is set very high so the felling check is
                // not held back by height.
                double? height = tUnit.CurrentPeriod >= program.Results.Count
                    ? 99999
                    : program.Results[tUnit.CurrentPeriod].Before<ForestData>().FirstOrDefault()?.MeanHeightExclOverstorey;
                return height ?? 0;
            }
        }

        /// <summary>
        /// Applies stored proposals when enforced or when both the generator and the table allow
        /// them. With no proposals and LetTpgDecide nothing is done; otherwise the unit is reset
        /// and initialized without midpoint growth before the proposal manager runs. Returns true
        /// when proposals exist or missing proposals mean no activity, telling callers to delay the
        /// first simulated action.
        /// </summary>
        private bool applyTreatmentProposalsIfApplicable(TreatmentUnit tUnit, TpgControlTable tpgControlTable)
        {
            if (!EnforceTreatmentProposalApplication && !(_useTreatmentProposals && tpgControlTable.ApplyTreatmentProposals))
            {
                return false;
            }
            double periodLength = 5;
            // With a period midpoint the first period is half as long, 2.5 instead of 5 years.
            double[] periodLengths = new double[] { _periodMidpoint ? 0.5 * periodLength : periodLength };
            bool hasProposals = tUnit.HasTreatmentProposals(_proposalSource) || tUnit.HasPredictionUnitTreatmentProposals();
            if (!hasProposals && tpgControlTable.TrmtProposalMissingValue == TreatmentProposalMissingValue.LetTpgDecide)
            {
                return false;
            }
            tUnit.Reset();
            bool hasRegenerationProposal =
                (tUnit.HasPredictionUnitTreatmentProposals() && tUnit.PredictionUnits.Any(p => p.RegenerationProposal.HasValue)) ||
                (tUnit.HasTreatmentProposals(_proposalSource) &&
                 tUnit.TreatmentProposals[_proposalSource].Any(p => TreatmentCollection.IsRegeneration(p.TreatmentType)));
            // Empty plots are regenerated automatically only when no proposal already covers
            // regeneration.
            bool regenerateEmptyPlots = !(hasProposals && hasRegenerationProposal);
            initializeTreatmentUnit(tUnit, periodLength, true, hasProposals, regenerateEmptyPlots);
            // If initialization regenerated empty plots in the first period from outside the
            // database, proposals are not applied and only the skipped midpoint growth is made up.
            if (regenerateEmptyPlots &&
                tUnit.Treatments[0].Any(t => TreatmentCollection.IsRegeneration(t.TreatmentType) && !t.DataBaseOrigin))
            {
                if (_periodMidpoint)
                {
                    _treatmentUnitEngine.Grow(tUnit, 0.5 * periodLength, InterpolationMethod.Linear, false, true);
                }
                return false;
            }
            // When application is enforced, proposed thinnings are not checked against the rules.
            bool checkThinning = !EnforceTreatmentProposalApplication;
            new TpgTreatmentProposalManager(tpgControlTable, _planVisTreatmentControlTable, periodLengths.ToList(),
                    initializeTreatmentUnitForProposal, proposedThinningAllowed, checkThinning)
                .ApplyTreatmentProposals(tUnit, _treatmentControlCategory, _nextGenerationControlCategory, _domainSettings, _proposalSource, true);
            checkIfGeneration2AndChangeControlCategory(tUnit);
            // Afterwards the unit grows until fewer than half its plots are waiting, without a
            // forced first step.
            growUntilLessThanMajorityOfPlotsHaveWaitingTreesOrSaplings(tUnit, false, periodLengths);
            return hasProposals || tpgControlTable.TrmtProposalMissingValue == TreatmentProposalMissingValue.NoActivity;
        }

        /// <summary>
        /// After regeneration moves the unit to generation 2 or later, the next-generation category
        /// becomes active both in the generator and on the unit.
        /// </summary>
        private void checkIfGeneration2AndChangeControlCategory(TreatmentUnit tUnit)
        {
            if (_nextGenerationControlCategory != _treatmentControlCategory && tUnit.Generation >= 2)
            {
                ChangeTreatmentControlTo(_nextGenerationControlCategory);
                tUnit.TreatmentControlCategory = _nextGenerationControlCategory;
            }
        }

        /// <summary>
        /// For each program and generation, removes a program lacking a thinning or cleaning its
        /// even-aged category requires, when another program with the same final-felling period has
        /// it. The category is found by number in the active project from the ForestDomainData at
        /// the generation's first period; with no active project nothing is removed.
        /// </summary>
        private void removeProgramsWithoutThinningIfThereAreProgramsWithThinning(IList<TreatmentProgram> programs)
        {
            IProject project = Service<IProjectService>.Get().ActiveProject;
            if (project == null)
            {
                return;
            }
            IProjectItem[] controlCategories = project.GetItems(typeof(ControlCategory));
            var programsToRemove = new List<TreatmentProgram>();
            foreach (TreatmentProgram program in programs)
            {
                for (int generation = 0; generation < program.TreatmentSpecificationHistory.Count; generation++)
                {
                    // A generation starts the period after the previous generation's final
                    // felling; the first generation starts at period 0.
                    int firstPeriod = generation == 0
                        ? 0
                        : ((TreatmentSpecification)program.TreatmentSpecificationHistory[generation - 1])[TreatmentType.FinalFelling] + 1;
                    if (firstPeriod >= program.Results.Count)
                    {
                        break;
                    }
                    object[] domainData = program.Results[firstPeriod].Treatment(typeof(ForestDomainData));
                    if (domainData.Length == 0)
                    {
                        continue;
                    }
                    var forestDomainData = (ForestDomainData)domainData[0];
                    ControlCategory category = controlCategories.Cast<ControlCategory>()
                        .FirstOrDefault(c => c.ControlCategoryNo == forestDomainData.TreatmentControlCategory);
                    if (category == null)
                    {
                        continue;
                    }
                    TpgControlTable tpgTable = category.GetControlTable<TpgControlTable>();
                    if (tpgTable == null || tpgTable.ManagementSystem != TreatmentManagement.EvenAged)
                    {
                        continue;
                    }
                    bool alwaysThinning = tpgTable.AlwaysThinning;
                    bool alwaysCleaning = tpgTable.AlwaysCleaning;
                    if (!alwaysThinning && !alwaysCleaning)
                    {
                        continue;
                    }
                    var treatments = containsThinningOrCleaning(generation, program);
                    // -1 means the program has no specification for this generation.
                    if (treatments.Item3 == -1)
                    {
                        continue;
                    }
                    if ((alwaysThinning && !treatments.Item1) || (alwaysCleaning && !treatments.Item2))
                    {
                        var otherTreatments = containsProgramWithThinningOrCleaning(generation, treatments.Item3,
                            programs.Except(new[] { program }));
                        if ((alwaysThinning && !treatments.Item1 && otherTreatments.Item1) ||
                            (alwaysCleaning && !treatments.Item2 && otherTreatments.Item2))
                        {
                            programsToRemove.Add(program);
                            break;
                        }
                    }
                }
            }
            foreach (var program in programsToRemove)
            {
                programs.Remove(program);
            }
        }

        /// <summary>
        /// Tells whether any of the other programs with the same final-felling period in this
        /// generation has a thinning or a cleaning.
        /// </summary>
        private Tuple<bool, bool> containsProgramWithThinningOrCleaning(int generation, int finalFellingPeriod, IEnumerable<TreatmentProgram> programs)
        {
            bool hasThinning = false;
            bool hasCleaning = false;
            foreach (TreatmentProgram program in programs)
            {
                var treatments = containsThinningOrCleaning(generation, program);
                if (treatments.Item3 == finalFellingPeriod)
                {
                    hasThinning |= treatments.Item1;
                    hasCleaning |= treatments.Item2;
                }
            }
            return new Tuple<bool, bool>(hasThinning, hasCleaning);
        }

        /// <summary>
        /// Scans one generation's periods, from after the previous final felling up to this
        /// generation's final felling, for thinning and cleaning; Item3 is the final-felling
        /// period, or -1 when the program has no specification for the generation.
        /// </summary>
        private Tuple<bool, bool, int> containsThinningOrCleaning(int generation, TreatmentProgram program)
        {
            bool hasThinning = false;
            bool hasCleaning = false;
            int finalFellingPeriod = -1;
            if (generation < program.TreatmentSpecificationHistory.Count)
            {
                int firstPeriod = generation == 0
                    ? 0
                    : ((TreatmentSpecification)program.TreatmentSpecificationHistory[generation - 1])[TreatmentType.FinalFelling] + 1;
                finalFellingPeriod = ((TreatmentSpecification)program.TreatmentSpecificationHistory[generation])[TreatmentType.FinalFelling];
                for (int period = firstPeriod; period <= finalFellingPeriod && period < program.Results.Count; period++)
                {
                    if (!program.Results[period].ContainsTreatment(typeof(TreatmentData)))
                    {
                        continue;
                    }
                    object[] treatmentData = program.Results[period].Treatment(typeof(TreatmentData));
                    foreach (TreatmentData data in treatmentData)
                    {
                        hasThinning |= data.Treatment == TreatmentType.Thinning;
                        hasCleaning |= data.Treatment == TreatmentType.Cleaning;
                    }
                }
            }
            return new Tuple<bool, bool, int>(hasThinning, hasCleaning, finalFellingPeriod);
        }

        /// <summary>
        /// Sorts by descending net present value only with a price list, then drops programs from
        /// the end down to maxPrograms: 7 programs with a maximum of 5 lose the last 2.
        /// </summary>
        private void sortTreatmentPrograms(List<TreatmentProgram> programs, int? maxPrograms = null)
        {
            if (programs.Count <= 0)
            {
                return;
            }
            if (_hasPricelist)
            {
                programs.Sort(CompareTreatmentPrograms);
            }
            if (maxPrograms.HasValue)
            {
                while (programs.Count > maxPrograms.Value)
                {
                    programs.RemoveAt(programs.Count - 1);
                }
            }
        }

        /// <summary>
        /// Generate a new generation of treatment programs based on the current treatment specification term.
        /// </summary>
        /// <param name="tUnit"></param>
        /// <param name="maxPrograms">Maximum number of treatment programs that shall be considered.</param>
        /// <param name="treatmentsForPreviousGeneration">Up to date treatment specification (if already created)</param>
        /// <param name="finalFelling">Action to be performed to do final felling in respective mode.</param>
        private IList<TreatmentProgram> newEvenAgedGeneration(TreatmentUnit tUnit, int maxPrograms, 
            TreatmentSpecification treatmentsForPreviousGeneration, Action finalFelling, int generation = 1)
        {
            // The previous category is kept to compare with the next one: an unchanged category
            // allows repeating the previous specification and the generation-2 thinning variation.
            IControlCategory priorTreatmentCategory = TreatmentControlCategory;
            bool priorCategorySame = priorTreatmentCategory == _nextGenerationControlCategory;
            List<TreatmentProgram> result = new List<TreatmentProgram>();
            ChangeTreatmentControlTo(_nextGenerationControlCategory);
            SpecificationType specType = getSpecificationType(tUnit,
                treatmentsForPreviousGeneration, priorTreatmentCategory,
                _nextGenerationControlCategory, (int)tUnit.Year);

            // Under the intensive policy, a unit that qualifies before felling is reserved, which
            // changes its regeneration and cleaning.
            if (_tpgControlTable.FertilizationPolicy == FertilizationPolicyType.INTENSIVE &&
                IntensiveFertilizer.IsIntensiveFertilizationApplicable(tUnit, _planVisTreatmentControlTable.MinSpruceProportionIntensiveFertilization,
                    _planVisTreatmentControlTable.HeightIntensiveFertilization,
                    _planVisTreatmentControlTable.SiteIndexIntensiveFertilization,
                    _planVisTreatmentControlTable.MinStemsIntensiveFertilization, false, false)
                )
            {
                tUnit.ReserveForIntensiveFertilization();
            }

            // The felling runs after the next category is active; on the call from
            // GenerateEvenAgedTreatmentPrograms it only restores the unit.
            finalFelling.Invoke();
            // With aggregation on, first-generation units with several prediction units are
            // merged; CompleteEvenAgedGeneration splits them again after each specification.
            if (AppSettingsManager.Settings<PerformanceSettings>().AggregatePUnits && generation == 1 && tUnit.PredictionUnits.Count > 1) { 
                tUnit.MergePredictionUnits();
            }
            // MaxPeriod is extended to cover a new rotation, regeneration is simulated and the
            // unit grows until most plots are no longer waiting.
            RegenerationSpecification regenSpec = getRegenerationSpecification(tUnit);
            adjustMaxPeriod(tUnit, regenSpec);
            simulateRegeneration(tUnit, regenSpec);
            growUntilLessThanMajorityOfPlotsHaveWaitingTreesOrSaplings(tUnit);
            TreatmentSpecificationCollection optimizedSpecification = null;            
            var speciesToPlant = regenSpec.SpeciesToPlant;            
            var preBreedingPeriod = int.MaxValue;
            var breedingSpecification = regenSpec.Breeding.GetBreedingSpecification(_planVisTreatmentControlTable, speciesToPlant);
            if (breedingSpecification != null)
            {                
                // Breeding gains are listed per 10-year step; 3 entries cover 30 years.
                preBreedingPeriod = breedingSpecification.BreedingIncreasedProduction.Count * 10;
            }
            
            // A breeding setting in the regeneration specification decides; without one, the
            // PlanVis table's breeding flag is used.
            bool useBreeding = regenSpec.Breeding != null ? regenSpec.UseBreeding : _planVisTreatmentControlTable.UseBreeding;                
            // Use cached programs from generation 2 if they are deterministic and there is not new generation
            if (_cachedGen2Programs != null && specType == SpecificationType.GenerateNew)
            {
                // Cached generation-2 specifications are reused only once the breeding gain no
                // longer changes growth.
                if (!useBreeding || tUnit.Year > Math.Min(preBreedingPeriod, _tpgControlTable.BreedingImprovementHorizon))
                {
                    // In generation 1 all cached generation-2 histories form the candidate
                    // specifications; later generations use only the history of the cached program
                    // being replayed, when it reaches that generation.
                    if (generation == 1) {
                        _currentProgramIndex = 0;
                        optimizedSpecification = new TreatmentSpecificationCollection(_cachedGen2Programs.Select(program => (TreatmentSpecification)program.TreatmentSpecificationHistory[generation]).ToList(), tUnit);
                    } else if (generation > 1 && _cachedGen2Programs.Count > _currentProgramIndex) {
                        int len = _cachedGen2Programs[_currentProgramIndex].TreatmentSpecificationHistory.Count;
                        // Only use cached programs if history is long enough, otherwise generate new programs
                        if (generation < len) {
                            optimizedSpecification = new TreatmentSpecificationCollection((TreatmentSpecification)_cachedGen2Programs[_currentProgramIndex].TreatmentSpecificationHistory[generation], tUnit);
                        }
                    }
                }
            }
            // Use the previous treatment program specification in case of same control category as for previous generation, and there were not thinnings or final fellings
            if (optimizedSpecification == null) { 
                bool includeCleaning = false;
                // Ingrowth is switched off only while specifications are searched and then
                // switched back on, so the search does not change what the real simulation grows.
                _treatmentUnitEngine.DoInGrowth = false;
                // Generation-2 thinning variation is used only when defined and the category has
                // not changed.
                bool useGeneration2Thinning = _tpgControlTable.ThinningVariationGeneration2.HasValue & priorCategorySame;
                optimizedSpecification =
                    specType == SpecificationType.RepeatPreviousGeneration ? 
                    new TreatmentSpecificationCollection(treatmentsForPreviousGeneration, tUnit) :
                    createTreatmentSpecifications(tUnit, TreatmentManagement.EvenAged, includeCleaning, useGeneration2Thinning);
                _treatmentUnitEngine.DoInGrowth = true;
            }            
            if (optimizedSpecification != null)
            {
                // The next generation is simulated from the regenerated unit with the generation
                // increased by one, and its programs are merged into this result.
                var nextIterationTreatmentPrograms = CompleteEvenAgedGeneration(tUnit, maxPrograms, optimizedSpecification, false, generation+1);
                if (nextIterationTreatmentPrograms != null)
                {
                    foreach (TreatmentProgram tp in nextIterationTreatmentPrograms) {
                        saveTreatmentProgram(result, tp);
                    }
                }
            }            
            return result;
        }

        /// <summary>
        /// Share of non-impediment plots that have waiting trees or saplings: 3 waiting plots among
        /// 6 gives 0.5.
        /// </summary>
        private double getFractionOfPlotsWithWaitingSaplingsAndTrees(TreatmentUnit tu)
        {
            // The share counts non-impediment plots only; a unit where every plot is an impediment
            // divides by zero.
            return tu.PredictionUnits.Count(p => p.Trees.WaitingTreesAndWaitingSaplings.Count > 0)
                   / (double) tu.PredictionUnits.Count(p => !p.IsImpediment);
        }

        /// <summary>
        /// Regenerates after felling with a first period of 2.5 or 5 years; units reserved for
        /// intensive fertilization use the height target model of their regeneration method.
        /// </summary>
        private void simulateRegeneration(TreatmentUnit tUnit, RegenerationSpecification regenSpec)
        {
            if (tUnit.IsReservedForIntensiveFertilization())
            {
                RegenerationType method = RegenerationMethodsConverter.GetRegenerationType(regenSpec.SpeciesToPlant, regenSpec.RegenerationMethod);
                _treatmentUnitEngine.SimulateRegenerationForIntensiveFertilization(tUnit, regenSpec, _planVisTreatmentControlTable.HeightTargetRegenerationModels[method], new double[] { _periodMidpoint ? 2.5 : 5 });
            }
            else
            {
                _treatmentUnitEngine.SimulateRegeneration(tUnit, regenSpec, new double[] { _periodMidpoint ? 2.5 : 5 });
            }
        }

        /// <summary>
        /// Extends MaxPeriod to cover the adjusted minimum felling age of the planted species:
        /// current period 10 and an age of 70 give 10 + 14 + 1 = 25.
        /// </summary>
        private void adjustMaxPeriod(TreatmentUnit tUnit, RegenerationSpecification regenSpec)
        {
            int expectedMaxPeriod = tUnit.CurrentPeriod +
                                    (int)(0.2 * MinimumFinalFellingAge.GetAdjustedMinimumFinalFellingAge(
                                        tUnit, _planVisTreatmentControlTable, regenSpec.SpeciesToPlant)) + 1;
            if (tUnit.MaxPeriod < expectedMaxPeriod) {
                tUnit.IncreaseMaxPeriod(expectedMaxPeriod);
            }
        }

        /// <summary>
        /// Every growth step through this helper also checks intensive fertilization.
        /// </summary>
        private void grow(TreatmentUnit tUnit, double years = 5)
        {
            _treatmentUnitEngine.Grow(tUnit, years, true, true);
            checkAndPerformIntensiveFertilization(tUnit);
        }

        /// <summary>
        /// Used after regeneration and initialization. It grows while at least half the plots are
        /// waiting, then tries one more step when more than 20% still wait; the first periods use
        /// initialPeriodLength when given.
        /// </summary>
        private void growUntilLessThanMajorityOfPlotsHaveWaitingTreesOrSaplings(TreatmentUnit tUnit, bool atLeastOneGrow = true, double[] initialPeriodLength = null)
        {
            double fractionOfPlotsWithWaitingSaplingsOrTrees;
            // The non-short-circuit | makes the loop grow at least once when asked to, even if few
            // plots are waiting.
            while ((fractionOfPlotsWithWaitingSaplingsOrTrees = getFractionOfPlotsWithWaitingSaplingsAndTrees(tUnit)) >= 0.5 | atLeastOneGrow)
            {
                atLeastOneGrow = false;
                if (initialPeriodLength != null && tUnit.CurrentPeriod < initialPeriodLength.Length)
                {
                    grow(tUnit, initialPeriodLength[tUnit.CurrentPeriod]);
                }
                else
                {
                    grow(tUnit);
                }
            }
            // Between 20% and 50% waiting plots, one more period is tried and undone unless it
            // brings the share to 20% or less.
            if (fractionOfPlotsWithWaitingSaplingsOrTrees > 0.2) // If more than 20 % but still less than 50 % of plots are waiting 
            {
                var currentPeriod = tUnit.CurrentPeriod;
                grow(tUnit);
                if (getFractionOfPlotsWithWaitingSaplingsAndTrees(tUnit) > 0.2)
                {
                    tUnit.Back(currentPeriod);
                }
            }
        }

        private void checkAndPerformIntensiveFertilization(TreatmentUnit tUnit)
        {
            if (_tpgControlTable.FertilizationPolicy == FertilizationPolicyType.INTENSIVE)
            {
                if (tUnit.IsReservedForIntensiveFertilization() && IntensiveFertilizer.IsIntensiveFertilizationApplicable(tUnit,
                        _planVisTreatmentControlTable.MinSpruceProportionIntensiveFertilization,
                        _planVisTreatmentControlTable.HeightIntensiveFertilization,
                        _planVisTreatmentControlTable.SiteIndexIntensiveFertilization,
                        _planVisTreatmentControlTable.MinStemsIntensiveFertilization, true))
                {
                    // The interval in years is turned into 5-year periods, rounded up: 12 years
                    // gives 3.
                    int s = Math.DivRem(_tpgControlTable.IntensiveFertilizationInterval, 5, out var rem);
                    if (rem > 0) s++;
                    _treatmentUnitEngine.FertilizeIntensive(tUnit, s);
                }
            }
        }

        /// <summary>
        /// Uses the active PlanVis table, which also enables the intensive-fertilization default.
        /// </summary>
        RegenerationSpecification getRegenerationSpecification(TreatmentUnit tUnit)
        {
            return getRegenerationSpecification(tUnit, _planVisTreatmentControlTable);
        }

        /// <summary>
        /// Uses the category's TreatmentModelControlTable; the intensive-fertilization default
        /// applies only when that table is a PlanVisTreatmentControlTable.
        /// </summary>
        RegenerationSpecification getRegenerationSpecification(TreatmentUnit tUnit, IControlCategory cc) 
        {
            TreatmentModelControlTable tmcc = cc.GetControlTable<TreatmentModelControlTable>();
            return getRegenerationSpecification(tUnit, tmcc);
        }
        
        /// <summary>
        /// Get decided regeneration specification (decided in treatment unit dialog).
        /// </summary>
        /// <returns>Regeneration specification decided in treatment unit dialog or for reserved plots the intensive fertilization method (with no. of plants set controltable)). Returns null if none is set.
        /// </returns>
        RegenerationSpecification getRegenerationSpecification(TreatmentUnit tUnit, TreatmentModelControlTable tmcc)
        {
            // Returns the explicit specification if set; else a fixed spruce planting for units
            // reserved for intensive fertilization when tmcc is a PlanVis table; else the table's
            // choice for the unit, which may be null.
            RegenerationSpecification rs = tmcc.GetRegenerationSpecificationForTreatmentUnit(tUnit);

            // An explicit regeneration specification overrides both the dialog choice and the
            // intensive-fertilization default.
            if (_explicitRegenerationSpecification != null)
            {
                return _explicitRegenerationSpecification;
            }

            PlanVisTreatmentControlTable planVisTable = tmcc as PlanVisTreatmentControlTable;

            if (tUnit.IsReservedForIntensiveFertilization() && planVisTable != null) {
                return new RegenerationSpecification(0, planVisTable.NoOfPlantsIntensiveFertilization,
                    RegenerationMethodCode.Planting, SpeciesGroupCode.Spruce, SoilPreparationTreatmentCode.None, false,
                    new BreedingSettings(planVisTable.UseBreedingIntensiveFertilization, null) 
                    );
            }

            return rs;
        }

        /// <summary>
        /// Moves the unit forward in 5-year steps through grow, which also runs intensive
        /// fertilization, or back through Back; periodLength is used only when re-initializing at
        /// period 0.
        /// </summary>
        public void GoToPeriod(TreatmentUnit tUnit, int newPeriod, double periodLength = 5)
        {
            // Period 0 cannot be reached by going back; the unit is re-initialized instead.
            if (0 == newPeriod) {
                initializeTreatmentUnit(tUnit, periodLength);
            } else {
                if (newPeriod > tUnit.CurrentPeriod) {
                    while (tUnit.CurrentPeriod < newPeriod) {
                        // Forward moves stop at the last simulated period, so the unit may end
                        // before newPeriod.
                        if (tUnit.CurrentPeriod >= (tUnit.MaxPeriod - 1)) {
                            break;
                        }
                        grow(tUnit);
                    }
                } else {
                    tUnit.Back(newPeriod);
                }
            }
        }
        
        /// <summary>
        /// Callback for the proposal manager: initializes the unit and regenerates from the stand
        /// object, without the reset, midpoint growth or intensive reservation done by
        /// initializeTreatmentUnit.
        /// </summary>
        private void initializeTreatmentUnitForProposal(TreatmentUnit tUnit)
        {
            RegenerationSpecification regenSpec = _explicitRegenerationSpecification ?? getRegenerationSpecification(tUnit, _treatmentControlCategory);
            double[] periodLength = new double[] { _periodMidpoint ? 2.5 : 5};
            _treatmentUnitEngine.Initialize(tUnit);
            _treatmentUnitEngine.PerformRegenerationFromStandObject(tUnit, regenSpec, periodLength);
        }

        /// <summary>
        /// Initializes the engine state with the regeneration specification, sets the
        /// first-generation category in all periods and reserves for intensive fertilization when
        /// the unit qualifies, then grows half a period and until fewer than half the plots wait,
        /// both skipped when disableMidPointGrowth is set.
        /// </summary>
        private void initializeTreatmentUnit(TreatmentUnit tUnit, double periodLength = 5, bool disableMidPointGrowth = false, bool proposalsApplied = false,
            bool regenerateEmptyPlots = true)
        {
            RegenerationSpecification regenSpec = _explicitRegenerationSpecification ?? getRegenerationSpecification(tUnit, _treatmentControlCategory);            
            double[] periodLengths = new double[] { _periodMidpoint ? 0.5 * periodLength : periodLength };
            
            _treatmentUnitEngine.Initialize(tUnit, regenSpec, periodLengths, regenerateEmptyPlots, proposalsApplied);
            resetControlCategoriesInTreatmentUnit(tUnit);                
            // A reserved unit gets the intensive regeneration specification, which replaces the
            // regeneration just set up.
            if (_tpgControlTable.FertilizationPolicy == FertilizationPolicyType.INTENSIVE &&
                IntensiveFertilizer.IsIntensiveFertilizationApplicable(tUnit, 
                    _planVisTreatmentControlTable.MinSpruceProportionIntensiveFertilization,
                    _planVisTreatmentControlTable.HeightIntensiveFertilization,
                    _planVisTreatmentControlTable.SiteIndexIntensiveFertilization,
                    _planVisTreatmentControlTable.MinStemsIntensiveFertilization, false, true)) {
                
                tUnit.ReserveForIntensiveFertilization();
                regenSpec = getRegenerationSpecification(tUnit, _treatmentControlCategory);
                _treatmentUnitEngine.ReplaceRegenerationWithIntensive(tUnit, regenSpec);
            }
            
            if (_periodMidpoint && !disableMidPointGrowth) { 
                _treatmentUnitEngine.Grow(tUnit, 0.5 * periodLength, InterpolationMethod.Linear, false, true);  
                tUnit.StartPeriod = 0;
            }

            if (!disableMidPointGrowth) { 
                growUntilLessThanMajorityOfPlotsHaveWaitingTreesOrSaplings(tUnit, false);
            }            
        }

        /// <summary>
        /// Both wrappers pass the same PlanVis thresholds; one gives a yes or no, the other the
        /// status flags used in the thinning and cleaning search.
        /// </summary>
        bool isCleaningApplicable(TreatmentUnit tUnit, double recStem)
        {
            return CleaningSimulator.IsCleaningApplicable(tUnit,
                recStem, _planVisTreatmentControlTable.MinStemsCleaned,
                _planVisTreatmentControlTable.MeanHeightCleaning,
                _planVisTreatmentControlTable.MinPropThinnablePlots);
        }

        CleaningGuideStatus getCleaningApplicabilityStatus(TreatmentUnit tUnit, double recStem)
        {
            return CleaningSimulator.GetCleaningApplicabilityStatus(tUnit,
                recStem, _planVisTreatmentControlTable.MinStemsCleaned,
                _planVisTreatmentControlTable.MeanHeightCleaning,
                _planVisTreatmentControlTable.MinPropThinnablePlots);
        }

        /// <summary>
        /// Decides whether the next generation repeats the previous specification or gets a new
        /// search.
        /// </summary>
        private SpecificationType getSpecificationType(TreatmentUnit tUnit, TreatmentSpecification treatmentsForPreviousGeneration, IControlCategory controlCategoryForPreviousGeneration, IControlCategory controlCategoryForNewGeneration, int year)
        {
            if (treatmentsForPreviousGeneration == null)
            {
                return SpecificationType.GenerateNew;
            }
            RegenerationSpecification currentSpec = getRegenerationSpecification(tUnit, controlCategoryForPreviousGeneration);
            RegenerationSpecification newSpec = getRegenerationSpecification(tUnit, controlCategoryForNewGeneration);
            // Breeding changes growth from one generation to the next, so the previous
            // specification is never repeated.
            if (currentSpec.UseBreeding || newSpec.UseBreeding) // When using breeding we won't cache treatment programs
            {
                return SpecificationType.GenerateNew;
            }
            // Even with the same category, a new search is needed when the regeneration kept trees
            // from the previous generation or used periods other than 5 years.
            if (controlCategoryForNewGeneration == controlCategoryForPreviousGeneration
                && treatmentsForPreviousGeneration.RegenerationPeriod > -1
                && (treatmentsForPreviousGeneration.IncludesTreesFromPreviousGeneration
                    || !treatmentsForPreviousGeneration.HasOnly5YearPeriods))
            {
                return SpecificationType.GenerateNew;
            }
            if (controlCategoryForNewGeneration == controlCategoryForPreviousGeneration
                && treatmentsForPreviousGeneration.RegenerationPeriod > -1)
            {
                return SpecificationType.RepeatPreviousGeneration;
            }
            return SpecificationType.GenerateNew;
        }
        #endregion Even aged
        /// <summary>
        /// Builds the engine only when both category and domain settings are set; a
        /// climate-response table selects the climate engine with ReferenceYearForClimateModel or
        /// the current year.
        /// </summary>
        private void initializeTreatmentEngine()
        {
            if (null != _treatmentControlCategory && null != _domainSettings) {
                ClimateModelControlTable climateTable = (ClimateModelControlTable)_treatmentControlCategory.GetControlTable(typeof(ClimateModelControlTable), true);
                _treatmentUnitEngine = !climateTable.ApplyClimateResponse ? 
                    new TreatmentUnitEngine(_treatmentControlCategory, _domainSettings, _forestDb) : 
                    new ClimateTreatmentUnitEngine(_treatmentControlCategory, _domainSettings, _forestDb, ReferenceYearForClimateModel ?? DateTime.Now.Year);
            }
        }

        /// <summary>
        /// Orders nulls first, then programs by descending net present value from the first
        /// result's summary: values 80 and 120 put the 120 program first.
        /// </summary>
        private static int CompareTreatmentPrograms(TreatmentProgram t1, TreatmentProgram t2)
        {
            if (t1 == null)
            {
                if (t2 != null)
                {
                    return -1;
                }
                return 0;
            }
            if(t2 == null)
            {
                return 1;
            }


            AlternativeSummaryData summary1 = (AlternativeSummaryData) ((object[]) t1.Results[0].Treatment(typeof (AlternativeSummaryData)))[0];
            AlternativeSummaryData summary2 = (AlternativeSummaryData) ((object[]) t2.Results[0].Treatment(typeof (AlternativeSummaryData)))[0];
            if (summary1.NetPresentValue > summary2.NetPresentValue)
            {
                return  -1;
            }
            if (summary1.NetPresentValue < summary2.NetPresentValue)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Example without midpoint: current period 0, lowest age 60 and mean age 48 give 0 +
        /// (int)(0.2 × 12) = 2; the result is the latest of that, the current period and the
        /// CcDelayInitial period.
        /// </summary>
        private int findFirstFinalFelling(TreatmentUnit tUnit, double lowestFinalFellingAge) {
            double mholl = _periodMidpoint ? 2.5 : 0.0;
            // Earliest by age: the missing years to the lowest felling age become whole periods,
            // truncated, with half a period added when growth starts at the midpoint.
            int earliestBasedOnStandAge = tUnit.CurrentPeriod + (int)(0.2 * (lowestFinalFellingAge - tUnit.After.MeanAgeTotalExclOverstorey + mholl));
            int earliestBasedOnsCcDelayInitial = PeriodHandler.GetPeriodForYear((double)_tpgControlTable.CcDelayInitial).Period; 
            int earliest = Math.Max(earliestBasedOnStandAge, Math.Max(tUnit.CurrentPeriod, earliestBasedOnsCcDelayInitial));
            
            return earliest;
        }

        /// <summary>
        /// Grows the unit period by period to find where the thinning window opens and closes,
        /// where cleaning first applies and whether final felling becomes possible;
        /// firstCleaningPeriod holds the end of the thinning window. The loop stops once all are
        /// known, or before the last simulated period.
        /// </summary>
        private void findFirstThinningAndCleaning(TreatmentManagement treatmentManagement, TreatmentUnit tUnit, int minThinningPeriod, int minCleaningPeriod, 
            out TreatmentSpecificationRange thinningRange, out int cleaningPeriod, out double thinningGradeUncorrected, 
            out TreatmentSpecificationRange ffRange) {
            
            int? firstThinningPeriod = null;
            int? firstCleaningPeriod = null;
            ffRange = null;
            thinningGradeUncorrected = 0;
            bool thinningFound = false;
            bool cleaningFound = false;
            cleaningPeriod = -1;
            bool enforcedFirstThinning = false;
            // This search grows the unit itself; createTreatmentSpecifications moves it back to
            // the start period afterwards.
            for (int p = tUnit.CurrentPeriod; p < tUnit.MaxPeriod - 1; p++)
            {
                // Find applicable thinnings
                if (firstCleaningPeriod == null && 
                    p >= minThinningPeriod && tUnit.Before.DominantHeight >= Math.Max(7, _planVisTreatmentControlTable.MinHeightThinning)) 
                {
                    if (treatmentManagement == TreatmentManagement.EvenAged)
                    {
                        var guide = _treatmentUnitEngine.GetThinningGuide(tUnit);
                        var status = guide.IsThinningApplicable(true);
                        if (status == ThinningGuideStatus.OK && enoughTimeSinceHistoricFertilization(tUnit))
                        {
                            thinningGradeUncorrected = guide.ThinningIntensityUncorrected;
                            if (!thinningFound)
                            {
                                firstThinningPeriod = p;
                            }
                            thinningFound = true;
                            // A thinning grade at or above the high-priority criterion closes the
                            // thinning window right there.
                            if (thinningGradeUncorrected >= _tpgControlTable.HighPriorityThinningCriteria)
                            {
                                firstCleaningPeriod = p;
                            }
                        }
                        else if ((status & ThinningGuideStatus.DominantHeightTooHighFirstThinning) > 0)
                        {
                            if (!thinningFound && 
                                _planVisTreatmentControlTable.EnforceFirstThinning &&
                                enforcedThinningCriteriaSatisfied(tUnit, guide, _planVisTreatmentControlTable.MinPropOfThinningGuideCriteria))
                            {
                                
                                firstThinningPeriod = setEnforcedFirstThinning(tUnit, p);
                                firstCleaningPeriod = firstThinningPeriod;
                                enforcedFirstThinning = true;
                                thinningFound = true;
                            }                            
                        }
                        else if (thinningFound)
                        {
                            // The thinning window ends the period before the guide stopped being
                            // met.
                            firstCleaningPeriod = p - 1;
                        }
                    }
                    else
                    {
                        // Continuous and checkerboard systems use the selection guide; the first
                        // applicable period opens and closes the window.
                        if (_treatmentUnitEngine.GetSelectionGuide(tUnit).IsSelectionApplicable())
                        {
                            firstThinningPeriod = p;
                            firstCleaningPeriod = p;
                            thinningFound = true;
                        }
                    }
                }
                if (!cleaningFound && p >= minCleaningPeriod) 
                {
                    double recStem = _treatmentUnitEngine.GetRecStem(tUnit);
                    CleaningGuideStatus cleaningStatus = getCleaningApplicabilityStatus(tUnit, recStem);
                    if ((cleaningStatus & CleaningGuideStatus.OK) > 0 && (cleaningStatus & CleaningGuideStatus.NotEnoughPlots) == 0) 
                    {
                        // The cleaning is applied to the simulated unit, so the following growth
                        // reflects it.
                        _treatmentUnitEngine.Clean(tUnit,recStem);
                        cleaningPeriod = p;
                        cleaningFound = true;
                    }
                    // Once a thinning has been found the cleaning search stops.
                    if (thinningFound) 
                    {
                        cleaningFound = true;                        
                    }
                }
                // The final-felling window is computed once, the first time felling is applicable
                // with no minimum delay.
                if (ffRange == null && treatmentManagement == TreatmentManagement.EvenAged && isFinalFellingApplicable(tUnit, 0, true)) 
                {
                    double lowestFinalFellingAge = 0;
                    ffRange = getFinalFellingSpecificationRange(tUnit, treatmentManagement, out lowestFinalFellingAge);
                }
                if ((firstThinningPeriod != null && firstCleaningPeriod != null) &&  cleaningFound && ffRange != null)
                {
                    break;
                }
                _treatmentUnitEngine.Grow(tUnit, true);
            }

            if (firstThinningPeriod != null && firstCleaningPeriod == null) {
                if (ffRange != null) {
                    // An open thinning window is closed a CcWait gap before the end of the
                    // final-felling window.
                    firstCleaningPeriod = ffRange.LastPeriod - yearsToPeriods(_tpgControlTable.CcWait);
                } else {
                    firstCleaningPeriod = tUnit.CurrentPeriod - 1;
                }
            }
            // A window that ends before it starts gives no thinning range.
            thinningRange = firstThinningPeriod != null && firstCleaningPeriod != null && firstCleaningPeriod >= firstThinningPeriod ? 
                new TreatmentSpecificationRange(firstThinningPeriod.Value, firstCleaningPeriod.Value, TreatmentType.Thinning) : 
                null;
            if (thinningRange != null) { 
                thinningRange.EnforcedFirstThinning = enforcedFirstThinning;
            }
        }

        private bool isFinalFellingApplicable(TreatmentUnit tUnit, double minFinalFellingDelayMinYears, bool checkAge = false)
        {
            int d;
            Treatment ft = tUnit.Treatments.FindTreatment(tUnit.CurrentPeriod, TreatmentType.Thinning, tUnit.CurrentPeriod + 1, (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees | TreatmentType.RemovalOfOverstorey), out d);
            // Final felling must wait at least CcWait years after the last thinning, counting the
            // thinning's year offset.
            if (ft != null && tUnit.GetYear(tUnit.CurrentPeriod) - tUnit.GetYear(tUnit.CurrentPeriod - d) - ft.YearOffset < _tpgControlTable.CcWait) {
                return false;
            }

            // The CcDelayInitial year is turned into a period; felling before that period is not
            // allowed.
            if (PeriodHandler.GetPeriodForYear((double)_tpgControlTable.CcDelayInitial).Period > tUnit.CurrentPeriod) {
                return false;
            }

            if (!enoughTimeSinceHistoricFertilization(tUnit)) {
                return false;
            }
            return _treatmentUnitEngine.IsFinalFellingApplicable(tUnit, minFinalFellingDelayMinYears, checkAge);
        }

        private int setEnforcedFirstThinning(TreatmentUnit tUnit, int period)
        {
            // An enforced first thinning moves back one period when the previous period still had
            // regeneration plots.
            if (period > 0 && tUnit.GetAfter(period - 1).PlotTypes.HasFlag(PlotTypes.Saplings)) {
                return period - 1;
            }
            return period;
        }

        private class TreatmentSpecificationComparer : IEqualityComparer<TreatmentSpecification>
        {
            public bool Equals(TreatmentSpecification x, TreatmentSpecification y)
            {
                // Two specifications count as equal when their cleaning, thinning and
                // final-felling periods give the same key string; other treatments are ignored.
                return GetHashCode(x).Equals(GetHashCode(y));
            }

            public int GetHashCode(TreatmentSpecification obj)
            {
                // Example: cleaning 2, thinning 5 and final felling 12 give the key 2-5-12-.
                string key = "";
                if (obj.ContainsKey(TreatmentType.Cleaning))
                {
                    key = key + obj[TreatmentType.Cleaning].ToString() + "-";
                }
                if (obj.ContainsKey(TreatmentType.Thinning))
                {
                    key = key + obj[TreatmentType.Thinning].ToString() + "-";
                }
                if (obj.ContainsKey(TreatmentType.FinalFelling))
                {
                    key = key + obj[TreatmentType.FinalFelling].ToString() + "-";
                }
                return key.GetHashCode();
            }
        }

        /// <summary>
        /// Outcome of getSpecificationType that newEvenAgedGeneration uses to choose between
        /// repeating the previous specification and a new search.
        /// </summary>
        private enum SpecificationType
        {
            RepeatPreviousGeneration,
            BestSaved,
            GenerateNew
        }
    }
}
