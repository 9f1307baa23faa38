/*
 * Computes soil carbon and nitrogen stocks for one treatment unit and period, together with total
 * carbon in living trees, dead wood and soil. The constructor chooses the path: on peat sites soil
 * carbon comes from emission factors and only nitrogen is taken from litter; otherwise both come
 * from summing the decomposition of every period's litter. Period 0 builds the decomposition
 * models, the prediction-unit weights and the starting litter. Later periods build their own
 * litter from biomass change, mortality and harvest, and read the period-0 instance and earlier
 * instances through the results, so those must already be stored in the results before a later
 * period is constructed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Biomass;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.CarbonAndNitrogen
{
    [HelpPage(@"Carbon_and_Nitrogen_Results", HelpPageType.Help)]
    [TreatmentUnitResult(RequiresOtherResults = true
        , TreatmentResult = true
        , Description = @"Carbon and Nitrogen"
        , IncludeInInitialState = true)]
    public class CarbonAndNitrogenData : ICloneable
    {
        #region Fields

        /// <summary>
        /// Soil carbon is split into the remaining initial stock and the net input since the start,
        /// and the stock is their sum; the nitrogen fields below follow the same split.
        /// </summary>
        private double _soilCarbonStock;
        private double _soilCarbonInitial;
        private double _soilCarbonInput;
        private double _totalCarbonStock;
        private double _totalCarbonStockTreesAboveGround;
        private double _totalCarbonStockDeadWood;
        private double _totalCarbonStockTreesBelowGround;
        private double _totalCarbonStockTreeStems;
        private double _soilNitrogenStock;
        private double _soilNitrogenInitial;
        private double _soilNitrogenInput;
        /// <summary>
        /// _period is the absolute period, while _periodIndex is relative to the treatment unit's
        /// start period and is negative for periods before that start.
        /// </summary>
        private int _period;
        private int _periodIndex;
        /// <summary>
        /// Counts five years per planning period plus one. For example, a horizon of 20 periods
        /// gives 101 years.
        /// </summary>
        private int _numYears;
        /// <summary>
        /// Only the initial prognosis assigns these two, so instances for later periods report 0.
        /// </summary>
        private double _css;
        private double _alfa0;
        private TreatmentUnit _treatmentUnit;
        private SoilModelControlTable _setting;
        /// <summary>
        /// These decomposition models are filled only in the period-0 instance; later periods reach
        /// them through that instance instead of rebuilding them.
        /// </summary>
        private Dictionary<Guid, CarbonDecomposition> _savedPredictionUnitCDecomposition;
        private Dictionary<Guid, NitrogenDecomposition> _savedPredictionUnitNDecomposition;
        /// <summary>
        /// Litter produced in this period for each prediction unit. Later periods read it back from
        /// the results when they sum litter over all earlier periods.
        /// </summary>
        private Dictionary<Guid, Litter> _predictionUnitLitter;
        /// <summary>
        /// Built in period 0 from the unit weights and shared by reference with every later
        /// period's instance.
        /// </summary>
        private Dictionary<Guid, double> _predictionUnitWeight;

        #endregion

        #region Constructor

        public CarbonAndNitrogenData(TreatmentUnit treatmentUnit, int period, IList<Result> results)
        {
            _treatmentUnit = treatmentUnit;
            // Soil model settings come from this period's control category, not from the start
            // period's.
            _setting = (SoilModelControlTable) _treatmentUnit.TreatmentControlCategoryArray[period]
                .GetControlTable(typeof(SoilModelControlTable), true);
            _period = period;
            _periodIndex = _period - treatmentUnit.StartPeriod;
            // The merged results are scanned for earlier treatments and indexed by absolute period
            // when earlier litter is collected.
            var allResults = Result.MergeAllResults(treatmentUnit, results);
            _numYears = (treatmentUnit.PlanningHorizon * 5) + 1;
            _predictionUnitLitter = new Dictionary<Guid, Litter>();
            // The flag is true for peat, and it is passed negated. Litter-based soil carbon and
            // the later total-carbon step therefore run only on mineral soils, while nitrogen
            // always comes from litter.
            var calculateCarbon = false; // If Peat is set, calculate emission using emission factors
            if (_treatmentUnit.SiteData.Peat)
            {
                calculateCarbonEmissionInPeatUsingEmissionFactors(results);
                calculateCarbon = true;
            }
            // Period 0 must build the decomposition models first, because every later period reads
            // them from the period-0 result.
            if (_period == 0)
            {
                makeInitialPrognosis(allResults, !calculateCarbon);
            }
            else
            {
                makePrognosis(results, allResults, !calculateCarbon);
            }
        }

        #endregion

        #region Accessors

        // Accessors
        [Description(@"Total carbon in living trees (above and below ground)")]
        [Unit("ton C/ha")]
        [DisplayName("Total Carbon Living Trees")]
        public double TotalCarbonStockTrees =>
            _totalCarbonStockTreesAboveGround + _totalCarbonStockTreesBelowGround;

        /// <summary>
        /// Set only by calculateTotalCarbon, so it stays 0 when a period lies beyond the planning
        /// horizon and is not a peat site.
        /// </summary>
        [Description(@"Total amount of carbon. This equals the sum of soil carobon stock, deadwood carbon, and carbon in total biomass.")]
        [Unit("ton C/ha")]
        [DisplayName("Total Carbon Stock (dead wood, soil, trees, stumps and roots)")]
        public double TotalCarbonStock => _totalCarbonStock;

        [Description("Total carbon in living trees incl tree crown (excl stump and roots)")]
        [Unit("ton C/ha")]
        [DisplayName("Total Carbon Living Trees (excl. stump and roots)")]
        public double TotalCarbonStockTreesAboveGround => _totalCarbonStockTreesAboveGround;

        [Description("Total carbon in living tree stems (excl stump and roots)")]
        [Unit("ton C/ha")]
        [DisplayName("Total Carbon Stems (excl. stump and roots)")]
        public double TotalCarbonStockTreeStems => _totalCarbonStockTreeStems;

        [Description("Total carbon in dead wood.")]
        [Unit("ton C/ha")]
        [DisplayName("Total Carbon Deadwood")]
        public double TotalCarbonStockDeadWood => _totalCarbonStockDeadWood;

        [Description("Total carbon in living stumps and roots.")]
        [Unit("ton C/ha")]
        [DisplayName("Total Carbon Living Stumps and Roots")]
        public double TotalCarbonStockStumpAndRoots => _totalCarbonStockTreesBelowGround;

        /// <summary>
        /// On peat sites this is the emission-factor value; otherwise it is the weighted sum of the
        /// litter decomposition over all prediction units.
        /// </summary>
        [Description("Total amount of soil organic carbon. This equals the sum of SoilCarbonInitial and SoilCarbonInput")]
        [Unit("ton C/ha")]
        [DisplayName("Soil Carbon Stock")]
        public double SoilCarbonStock => _soilCarbonStock;

        [Description("Remaining amount of initial soil organic carbon")]
        [Unit("ton C/ha")]
        [DisplayName("Soil Carbon Initial")]
        public double SoilCarbonInitial => _soilCarbonInitial;

        [Description("Net input of organic carbon to the soil since the start of the simulation")]
        [Unit("ton C/ha")]
        [DisplayName("Soil Carbon Input")]
        public double SoilCarbonInput => _soilCarbonInput;

        [Description(@"Total amount of soil organic nitrogen. This equals the sum of SoilNitrogenInitial and SoilNitrogenInput")]
        [Unit("ton N/ha")]
        [DisplayName("Soil Nitrogen Stock")]
        [NumberOfDecimals(3)]
        public double SoilNitrogenStock => _soilNitrogenStock;

        [Description("Remaining amount of initial soil organic nitrogen")]
        [Unit("ton N/ha")]
        [DisplayName("Soil Nitrogen Initial")]
        [NumberOfDecimals(3)]
        public double SoilNitrogenInitial => _soilNitrogenInitial;

        [Description("Net input of organic nitrogen to the soil since the start of the simulation")]
        [Unit("ton N/ha")]
        [DisplayName("Soil Nitrogen Input")]
        [NumberOfDecimals(4)]
        public double SoilNitrogenInput => _soilNitrogenInput;

        /// <summary>
        /// Returns 0 instead of dividing when the nitrogen stock is zero or negative.
        /// </summary>
        [Description("Carbon to nitrogen ratio in soil")]
        [Unit("ratio")]
        [DisplayName("C:N-ratio in Soil")]
        [NumberOfDecimals(4)]
        public double CarbonNitrogenRatio =>
            _soilNitrogenStock > 0 ? _soilCarbonStock / _soilNitrogenStock : 0;

        [Description("Alfa0")]
        [DisplayName("Model parameter Alfa 0")]
        [NumberOfDecimals(4)]
        public double Alfa0 => _alfa0;

        [Description("Css")]
        [DisplayName("Model parameter Css")]
        [NumberOfDecimals(4)]
        public double Css => _css;

        #endregion

        #region Methods

        /// <summary>
        /// Returns the live dictionary, so any change a caller makes to it also changes this
        /// instance and every later period that reads it.
        /// </summary>
        public Dictionary<Guid, Litter> GetPredictionUnitLitter()
        {
            return _predictionUnitLitter;
        }

        #endregion

        #region Private methods

        private void makePrognosis(IList<Result> results, List<Result> allResults, bool calculateCarbon)
        {
            // When the period lies before the treatment unit's start, the index is negative and
            // the result is fetched from the treatment unit instead of the list.
            var currentResult = _periodIndex >= 0 ? results[_periodIndex] : _treatmentUnit.GetResult(_period);
            var previousResult = _periodIndex > 0
                ? results[_periodIndex - 1]
                : _period > 0
                    ? _treatmentUnit.GetResult(_period - 1)
                    : null;
            // The period-0 result holds the instance that owns the decomposition models and the
            // weights.
            var firstResult = _treatmentUnit.StartPeriod == 0 ? results[0] : _treatmentUnit.GetResult(0);
            CarbonAndNitrogenData calculatedData = null;
            // Fails with an explicit model error when no initial carbon result exists, because
            // nothing here can continue without its models.
            var firstCarbon = (CarbonAndNitrogenData)firstResult.Treatment(GetType())[0];
            if (firstCarbon == null) throw new HeurekaModelErrorException("Initial results has not been set");
            _predictionUnitWeight = firstCarbon._predictionUnitWeight;
            // The previous period's instance supplies each unit's previous litter, which each new
            // Litter builds on.
            calculatedData = (CarbonAndNitrogenData) previousResult.Treatment(GetType())[0];
            // Get harvest determination for prediction units
            ValueData harvest = null;
            var treatment = TreatmentType.None;
            // Only treatments registered in the previous period are scanned. Fellings take priority
            // and also supply the removed biomass. A lighter treatment
            // ends the scan with no harvest data, and the first match wins.
            foreach (var result in new TreatmentResultCollection(allResults, _period - 1, _period - 1))
            {
                if ((result.TreatmentData.Treatment &
                     TreatmentCollection.Felling) > 0)
                {
                    harvest = result.ValueData;
                    treatment = result.TreatmentData.Treatment;
                    break;
                }
                if ((result.TreatmentData.Treatment &
                     (TreatmentType.Cleaning | TreatmentType.Fertilization)) > 0)
                {
                    treatment = result.TreatmentData.Treatment;
                    break;
                }
            }
            // Biomass at the start of this period is compared with biomass before and after
            // treatment in the previous period, which separates growth from removals.
            var currentBiomassData = (BiomassData)currentResult.Before(typeof(BiomassData))[0];
            var preBiomassData = (BiomassData)previousResult.Before(typeof(BiomassData))[0];
            var postBiomassData = (BiomassData)previousResult.After(typeof(BiomassData))[0];
            var mortalityData = (MortalityData)currentResult.Treatment(typeof(MortalityData))[0];
            var lmortalityData = mortalityData.BiomassMortality;
            // When no felling was found, harvest is null and both harvest arguments become null
            // through the null-conditional calls. A unit missing from the previous litter throws
            // when the dictionary is indexed.
            foreach (var unit in _treatmentUnit.PredictionUnits)
            {
                var prevLitter = calculatedData._predictionUnitLitter[unit.PredictionUnitGuid];
                _predictionUnitLitter.Add(unit.PredictionUnitGuid, new Litter(
                    unit, _period,
                    currentBiomassData.GetPredictionUnitBiomass(unit.PredictionUnitGuid),
                    preBiomassData.GetPredictionUnitBiomass(unit.PredictionUnitGuid),
                    postBiomassData.GetPredictionUnitBiomass(unit.PredictionUnitGuid),
                    lmortalityData[unit],
                    harvest?.GetUtilizedPredictionUnitBiomass(unit.PredictionUnitGuid),
                    harvest?.GetHarvestedTopPredictionUnitBiomass(unit.PredictionUnitGuid),
                    prevLitter,
                    treatment));
            }
            // Past the horizon, litter is still recorded for later periods, but the soil and total
            // carbon values stay 0. For example, with start period 0 and a horizon of 20, period
            // 21 returns here.
            if (_period > _treatmentUnit.PlanningHorizon + _treatmentUnit.StartPeriod)
                return;
            // firstCarbon is passed because the decomposition models live only in the period-0
            // instance.
            calculateSoilCarbonAndNitrogen(allResults, firstCarbon, calculateCarbon);
            if (calculateCarbon)
            {
                calculateTotalCarbon(currentResult);
            }
        }

        private void makeInitialPrognosis(List<Result> allResults, bool calculateCarbon)
        {
            // Decomposition series cover the spin-up years and the simulated years. For example,
            // no spin-up and a 20-period horizon give 101 years.
            var numPredYears = _setting.NumberSpinupYears + _numYears;
            _savedPredictionUnitCDecomposition =
                new Dictionary<Guid, CarbonDecomposition>();
            _savedPredictionUnitNDecomposition =
                new Dictionary<Guid, NitrogenDecomposition>();
            foreach (var unit in _treatmentUnit.PredictionUnits)
            {
                var cDecomposition = new CarbonDecomposition(_setting, unit, numPredYears);
                _savedPredictionUnitCDecomposition.Add(unit.PredictionUnitGuid, cDecomposition);
                // The nitrogen model is built from the carbon model of the same unit, so it must
                // be created second.
                var nDecomposition = new NitrogenDecomposition(_setting, unit, numPredYears, cDecomposition);
                _savedPredictionUnitNDecomposition.Add(unit.PredictionUnitGuid, nDecomposition);
                // These values are overwritten for each unit, so the last prediction unit's values
                // are the ones kept.
                _css = cDecomposition.Css;
                _alfa0 = cDecomposition.Alfa0;
            }
            _predictionUnitWeight = new Dictionary<Guid, double>();
            foreach (var unit in _treatmentUnit.PredictionUnits)
            {
                _predictionUnitWeight.Add(unit.PredictionUnitGuid, unit.Weight);
            }
            foreach (var unit in _treatmentUnit.PredictionUnits)
            {
                // Without spin-up each unit starts from a new Litter(1). With spin-up, the spin-up
                // litter becomes the first litter entry, and the soil sum later treats it as
                // initial stock.
                if (_setting.NumberSpinupYears == 0)
                {
                    _predictionUnitLitter.Add(unit.PredictionUnitGuid, new Litter(1));
                }
                else
                {
                    var predLitter = SpinupLitter.GetLitter(unit, _setting.NumberSpinupYears);
                    _predictionUnitLitter.Add(unit.PredictionUnitGuid, predLitter);
                }
            }
            // The instance passes itself as the initial result, since it has just created the
            // decomposition models that the sum reads.
            calculateSoilCarbonAndNitrogen(allResults, this, calculateCarbon);
            if (calculateCarbon)
            {
                calculateTotalCarbon(_treatmentUnit.GetResult(0));
            }
        }

        /// <summary>
        /// Adds up carbon in living trees from this result's biomass, then total carbon including
        /// soil and dead wood. The soil stock must already be set when this runs.
        /// </summary>
        private void calculateTotalCarbon(Result currentResult)
        {
            var currentBiomass = (BiomassData)currentResult.Before(typeof(BiomassData))[0];
            var deadWoodData = (DeadWoodData)currentResult.Before(typeof(DeadWoodData))[0];
            // Calculate carbon stored in live biomass

            _totalCarbonStockTreesBelowGround = 0.0;
            _totalCarbonStockTreeStems = 0.0;
            _totalCarbonStockTreesAboveGround = 0.0;
            // Every species key is visited, and a species that the carbon-fraction switches do not
            // list makes them throw.
            foreach (SpeciesGroupCode sp in SpeciesCollectionBase<double>.Keys)
            {
                // 2019-03-03 Biomass data is ton dry mass/ha
                _totalCarbonStockTreesBelowGround += 0.5 * (currentBiomass.Rootmass[sp] + currentBiomass.RootMediummass[sp]);
                _totalCarbonStockTreeStems += carbonFractionStem(sp) * currentBiomass.Stemmass[sp];
                // Stems are counted here as well as in the stem total, so the stem total is a part
                // of the above-ground figure. For example, 100 t of spruce stem adds 48 t C to
                // both sums, and only the above-ground sum enters the total stock.
                _totalCarbonStockTreesAboveGround +=
                                    carbonFractionBranch(sp)
                                    *
                                    (
                                        currentBiomass.Branchmass[sp] + currentBiomass.DeadBranchmass[sp]
                                    )
                    + carbonFractionNeedle(sp) * currentBiomass.Needlemass[sp]
                    + carbonFractionStem(sp) * currentBiomass.Stemmass[sp]
                    + 0.5 * currentBiomass.Barkmass[sp];
            }
            // The total stock is soil plus dead wood plus living trees above and below ground; the
            // stem total is left out because the above-ground sum already includes it.
            _totalCarbonStock = _soilCarbonStock + deadWoodData.CarbonStore +
                                _totalCarbonStockTreesAboveGround + _totalCarbonStockTreesBelowGround;
            _totalCarbonStockDeadWood = deadWoodData.CarbonStore;
        }
         
        private void calculateCarbonEmissionInPeatUsingEmissionFactors(IList<Result> results)
        {
            // On peat the initial stock is a fixed setting, and the input is the modelled emission
            // with its sign flipped. For example, an initial stock of 500 and an emission of 10
            // give an input of -10 and a stock of 490.
            _soilCarbonInitial = _setting.InitialCarbonStockPeat;
             _soilCarbonInput = -1 * CarbonEmissionModel.CalculateSoilCarbonEmissionInPeat(_treatmentUnit, _setting, _period, _setting.InitialCarbonStockPeat);

            _soilCarbonStock = _soilCarbonInitial + _soilCarbonInput;
            /// calculate total C as well
            var currentResult = _periodIndex >= 0 ? results[_periodIndex] : _treatmentUnit.GetResult(_period);
            // Total carbon is computed here for peat, because the constructor's later total-carbon
            // step runs only for non-peat sites.
            calculateTotalCarbon(currentResult);
        }

        private void calculateSoilCarbonAndNitrogen(IList<Result> results, CarbonAndNitrogenData initialResult, bool calculateCarbon)
        {
            // On peat the carbon fields are not reset, which keeps the emission-factor values set
            // earlier; nitrogen is always recomputed.
            if (calculateCarbon) resetSoilCarbon();
            resetNitrogen();
            if (_predictionUnitWeight.Count > 0)
            {
                var litterData = new List<Dictionary<Guid, Litter>>();
                // Collects each earlier period's litter in period order by reading results[t],
                // which assumes the list is indexed by absolute period. The current period's
                // litter is appended last.
                for (var t = 0; t <= _period - 1; t++)
                {
                    var cAndnData1 = (CarbonAndNitrogenData)results[t].Treatment(GetType())[0];
                    litterData.Add(cAndnData1._predictionUnitLitter);
                }
                litterData.Add(_predictionUnitLitter);
                var predictionUnitCDecomposition = initialResult._savedPredictionUnitCDecomposition;
                var predictionUnitNDecomposition = initialResult._savedPredictionUnitNDecomposition;
                foreach (var predictionUnitGuid in _predictionUnitWeight.Keys)
                {
                    var weight = _predictionUnitWeight[predictionUnitGuid];
                    /// produce list of litter in year order for currrent prediction unit
                    var predictionUnitLitters = litterData.Select(unitLitters => unitLitters[predictionUnitGuid]).ToList();
                    int litterYears = 0;
                    foreach (var litter in predictionUnitLitters)
                    {
                        // The litter years are the total length of all Ln arrays, which sets how
                        // far along the decomposition series the sums are read.
                        litterYears += litter.LitterAmount[Litter.LitterGroup.Ln].Length;
                    }
                    double fromNewLitter, fromPreviousLitter, fromNewLitterC, fromPreviousLitterC;
                    // Takes the last element of the series that GetC0 returns for the final year.
                    // It is counted into both the stock and the initial component.
                    double c0N = predictionUnitNDecomposition[predictionUnitGuid].GetC0(litterYears - 1)[litterYears - 1];
                    fromPreviousLitter = 0.0;
                    fromNewLitterC = 0.0;
                    fromPreviousLitterC = 0.0;
                    /// get carbon / nitrogen from spinup if any
                    if (_setting.NumberSpinupYears > 0)
                    {
                        // With spin-up, the first litter entry is the spin-up litter; its decay
                        // counts as previous litter, which belongs to the initial component, not
                        // to the input.
                        var spinList = new List<Litter>(){predictionUnitLitters[0]};
                        fromPreviousLitter =
                            CarbonPrognosis.GetTotal(predictionUnitNDecomposition[predictionUnitGuid], spinList,
                                _period, litterYears, _setting.NumberSpinupYears);
                        if (calculateCarbon)
                        {
                            fromPreviousLitterC = CarbonPrognosis.GetTotal(predictionUnitCDecomposition[predictionUnitGuid], spinList,
                                _period, litterYears, _setting.NumberSpinupYears);
                            // The spin-up entry is removed on both branches before new litter is
                            // summed, and the year count passed on excludes the spin-up years. For
                            // example, 120 litter years with 100 spin-up years sum new litter over
                            // 20.
                            predictionUnitLitters.RemoveAt(0);
                            // In period 0 there is no new litter yet, since the only entry was the
                            // spin-up litter, so both new-litter sums are 0.
                            fromNewLitterC = _period > 0 ? CarbonPrognosis.GetTotal(predictionUnitCDecomposition[predictionUnitGuid], predictionUnitLitters,
                                _period, litterYears - _setting.NumberSpinupYears) : 0.0;
                        }
                        else
                        {
                            predictionUnitLitters.RemoveAt(0);
                        }
                        fromNewLitter = _period > 0 ? CarbonPrognosis.GetTotal(predictionUnitNDecomposition[predictionUnitGuid], predictionUnitLitters,
                            _period, litterYears - _setting.NumberSpinupYears) : 0.0;
                    }
                    else
                    {
                        // Without spin-up all litter, including period 0's, counts as input.
                        fromNewLitter = CarbonPrognosis.GetTotal(predictionUnitNDecomposition[predictionUnitGuid], predictionUnitLitters,
                            _period, litterYears);
                        if (calculateCarbon)
                        {
                            fromNewLitterC = CarbonPrognosis.GetTotal(predictionUnitCDecomposition[predictionUnitGuid], predictionUnitLitters,
                                _period, litterYears);
                        }
                    }
                    // Each unit's share is scaled by its weight and accumulated, which is why the
                    // reset at the top is required.
                    _soilNitrogenStock += (fromNewLitter + fromPreviousLitter + c0N) * weight;
                    _soilNitrogenInitial += (c0N + fromPreviousLitter) * weight;
                    _soilNitrogenInput += fromNewLitter * weight;
                    if (calculateCarbon)
                    {
                        double c0C2 = predictionUnitCDecomposition[predictionUnitGuid].GetC0(litterYears - 1)[litterYears - 1];
                        _soilCarbonStock += (fromNewLitterC + fromPreviousLitterC + c0C2) * weight;
                        _soilCarbonInitial += (c0C2 + fromPreviousLitterC) * weight;
                        _soilCarbonInput += fromNewLitterC * weight; // is negative
                    }
                }
            }
        }

        /// <summary>
        /// The memberwise copy shares the treatment unit and control table with the original, while
        /// the four dictionaries are passed through CloneHelper.Clone.
        /// </summary>
        public CarbonAndNitrogenData Clone()
        {
            var cnd = (CarbonAndNitrogenData)MemberwiseClone();
            cnd._savedPredictionUnitCDecomposition = CloneHelper.Clone(_savedPredictionUnitCDecomposition);
            cnd._savedPredictionUnitNDecomposition = CloneHelper.Clone(_savedPredictionUnitNDecomposition);
            cnd._predictionUnitLitter = CloneHelper.Clone(_predictionUnitLitter);
            cnd._predictionUnitWeight = CloneHelper.Clone(_predictionUnitWeight);
            return cnd;
        }

        /// <summary>
        /// The untyped interface method forwards to the typed Clone, so both return the same kind
        /// of copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Needed because the soil sums accumulate with +=, and a second call would otherwise add
        /// onto the earlier result.
        /// </summary>
        private void resetSoilCarbon()
        {
            _soilCarbonStock = 0.0;
            _soilCarbonInput = 0.0;
            _soilCarbonInitial = 0.0;
        }

        private void resetNitrogen()
        {
            _soilNitrogenStock = 0.0;
            _soilNitrogenInput = 0.0;
            _soilNitrogenInitial = 0.0;
        }

        //"Carbon content (ton C/ton dry mass)"
        private static double carbonFractionStem(SpeciesGroupCode sp)
        {
            // Stem carbon fraction per species group. Any species outside the listed cases throws,
            // which also stops calculateTotalCarbon's loop over all species keys.
            switch (sp)
            {
                case SpeciesGroupCode.Spruce:
                    return 0.48;

                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    return 0.488;

                case SpeciesGroupCode.Birch:
                case SpeciesGroupCode.Aspen:
                case SpeciesGroupCode.Oak:
                case SpeciesGroupCode.Beech:
                case SpeciesGroupCode.SouthernBroadleaf:
                case SpeciesGroupCode.OtherBroadleaf:
                    return 0.49;

                case SpeciesGroupCode.Unknown:
                    return 0.50;

                default:
                    throw new ArgumentOutOfRangeException(nameof(sp), @"Unsupported SpeciesGroupCode used. Have a new SpecieGroupCode been added?");
            }
        }

        //"Carbon content (ton C/ton dry mass)"
        private static double carbonFractionNeedle(SpeciesGroupCode sp)
        {
            // Needle carbon fraction. Broadleaf groups use the same 0.49 as for stems and
            // branches, and Unknown uses 0.50.
            switch (sp)
            {
                case SpeciesGroupCode.Spruce:
                    return 0.486;

                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    return 0.512;

                case SpeciesGroupCode.Birch:
                case SpeciesGroupCode.Aspen:
                case SpeciesGroupCode.Oak:
                case SpeciesGroupCode.Beech:
                case SpeciesGroupCode.SouthernBroadleaf:
                case SpeciesGroupCode.OtherBroadleaf:
                    return 0.49;

                case SpeciesGroupCode.Unknown:
                    return 0.50;

                default:
                    throw new ArgumentOutOfRangeException(nameof(sp), @"Unsupported SpeciesGroupCode used. Have a new SpecieGroupCode been added?");
            }
        }

        //"Carbon content (ton C/ton dry mass)"
        private static double carbonFractionBranch(SpeciesGroupCode sp)
        {
            // Branch carbon fraction, which is also applied to dead branches in the above-ground
            // sum.
            switch (sp)
            {
                case SpeciesGroupCode.Spruce:
                    return 0.508;
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    return 0.512;

                case SpeciesGroupCode.Birch:
                case SpeciesGroupCode.Aspen:
                case SpeciesGroupCode.Oak:
                case SpeciesGroupCode.Beech:
                case SpeciesGroupCode.SouthernBroadleaf:
                case SpeciesGroupCode.OtherBroadleaf:
                    return 0.49;

                case SpeciesGroupCode.Unknown:
                    return 0.50;

                default:
                    throw new ArgumentOutOfRangeException(nameof(sp), @"Unsupported SpeciesGroupCode used. Have a new SpecieGroupCode been added?");
            }
        }
        #endregion
    }
}
