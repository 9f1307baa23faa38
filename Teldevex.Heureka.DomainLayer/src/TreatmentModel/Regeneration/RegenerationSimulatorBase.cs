/*
 * Simulates the regeneration of a forest stand. It reads a regeneration specification, has a
 * derived class build the sapling list, and places the regeneration treatments and sapling state
 * in the right simulation periods. Either SimulateRegeneration overload first sets the shared
 * instance state through InitCommonVariables and detects soil preparation already done in period 0
 * or 1. It then calls the abstract MakeTreeList for each prediction unit and registers a
 * PlantGrowthAdjuster keyed by each unit's activation period. The helpers turn configured years
 * into periods through PeriodHandler and back-fill tree arrays between the regeneration and
 * activation periods by scaling the activation-period state. GetAsinw gives a regression estimate
 * from the coefficient tables, and state such as NoOfPlants, Burnt and GroundPrepared must be set
 * before it is read.
 */
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Biomass;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;
using Teldevex.Heureka.DomainLayer.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using static Teldevex.Heureka.BaseLayer.HeurekaMath.HMath;

#nullable enable

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
    /// <summary>
    /// Abstract base for regeneration simulators: derived classes supply MakeTreeList and
    /// CreateSaplingList, and this class supplies the period arithmetic, tree-array back-filling
    /// and treatment bookkeeping they call. Fields set by InitCommonVariables stay on the instance,
    /// so each SimulateRegeneration call overwrites the previous call's values.
    /// _soilAlreadyPrepared is only ever set to true.
    /// </summary>
    public abstract class RegenerationSimulatorBase : IRegenerationSimulator
    {
        /// <summary>
        /// Copied from the specification in InitCommonVariables and passed by GetAsinw as the
        /// seed-tree term of getRegenerationASINSLH, which divides it by 100.
        /// </summary>
        private double _noOfSeedTrees = 0;
        /// <summary>
        /// Drives the breeding-level draw in GetMainSaplingCalculator and the breeded site-index
        /// recalculation in SimulateRegeneration, so its sequence depends on how many such draws
        /// came before.
        /// </summary>
        private Random _random;
        /// <summary>
        /// Set to true when an existing soil preparation or burning is found in period 0 or 1.
        /// addRegenerationTreatmentsToPredictionUnit then adds no second soil-preparation treatment
        /// even though GroundPrepared is 1.
        /// </summary>
        private bool _soilAlreadyPrepared = false;
        /// <summary>
        /// Length in years of each period, indexed by period number. GetNumberOfYears uses 5 for
        /// any period index outside this list, so an empty list means five-year periods throughout.
        /// </summary>
        private IList<double> _yearsToStartPeriod = new List<double>();

        /// <summary>
        /// The two control-table arguments are not read; the configuration always comes from
        /// production.TrmtModelControlTable through the protected constructor.
        /// </summary>
        public RegenerationSimulatorBase(TreatmentModelControlTable trmtModConfig, Production production, ProductionModelControlTable prodModConfig)
            : this(production)
        {
        }

        /// <summary>
        /// Validates its input before any state is set: a null production, or a production without
        /// a treatment-model control table, throws ArgumentNullException, the latter with the
        /// parameter name "configuration".
        /// </summary>
        protected RegenerationSimulatorBase(Production production)
        {
            if (production == null)
                throw new ArgumentNullException(nameof(production));

            if (production.TrmtModelControlTable == null)
                throw new ArgumentNullException("configuration");

            NoOfPlants = 0;
            Burnt = 0;
            GroundPrepared = 0;
            Configuration = production.TrmtModelControlTable;
            ProductionModel = production;
            // The seed comes from the current project with a salt specific to this class. A zero
            // seed gives default-seeded generators, so runs differ; any other seed is given to
            // both GaussRandom and Random, so a run with the same project seed repeats the same
            // draws.
            int seed = AnalysisArea.GetRandomSeedFromCurrentProject(RandomSeedSalt.RegenerationSimulatorBase);
            if (seed == 0)
            {
                GaussRandom = new GaussRandom();
                _random = new Random();
                return;
            }
            GaussRandom = new GaussRandom(seed);
            _random = new Random(seed);
        }

        /// <summary>
        /// Coefficients of the linear predictor in getRegenerationASINSLH. Index 0 is the intercept
        /// and indexes 1 to 13 multiply the terms in the order they appear in that method's return
        /// expression, so the order of entries must match that expression.
        /// </summary>
        private static readonly double[] _rejuvCoeffASINSLH = new double[14]
        {
      2.01609,
      -0.0163,
      0.1075,
      0.0218,
      0.2702,
      0.7552,
      -0.1275,
      0.15,
      0.15,
      0.203,
      -0.2775,
      0.1596,
      0.1888,
      -0.00619
        };
        /// <summary>
        /// Coefficients of the linear predictor in getPlantationASINSLH: index 0 is the intercept
        /// and indexes 1 to 10 multiply that method's terms in expression order.
        /// </summary>
        private static readonly double[] _plantCoeffASINSLH = new double[11]
        {
      3.107,
      -0.0257,
      0.2597,
      -0.15,
      4.7901,
      0.2,
      0.1141,
      -0.0614,
      -0.3591,
      -0.0675,
      0.076
        };
        /// <summary>
        /// Used by GetAsinw for natural and extensive regeneration: entries 0 to 2 form a quadratic
        /// in half the ASINSLH value, and the last entry scales the Gauss draw on the
        /// non-deterministic path.
        /// </summary>
        private static readonly double[] _rejuvCoeffASINW = new double[4]
        {
      -0.11,
      1.671,
      -0.583,
      0.22
        };
        /// <summary>
        /// Used by GetAsinw for every other regeneration type: entries 0 to 2 form the quadratic in
        /// half the ASINSLH value, and the last entry scales the Gauss draw.
        /// </summary>
        private static readonly double[] _plantCoeffASINW = new double[5]
        {
      -0.058,
      1.38,
      -0.315,
      -0.031,
      0.22
        };

        public int MaxNbTypeTrees { get; set; } = 10;

        protected RegenerationSpecification Specification { get; set; }

        protected IList<TreeAlias> PlantAliases { get; set; }

        /// <summary>
        /// Holds 0 or 1 so it can enter the regression expressions directly as a numeric term; a
        /// value of 1 also makes the soil treatment a Burning rather than a SoilPreparation.
        /// </summary>
        protected int Burnt { get; private set; }

        protected TreatmentModelControlTable Configuration { get; private set; }

        protected Production ProductionModel { get; private set; }

        public bool SaveInitialRegenerationTreatment { get; set; } = false;

        /// <summary>
        /// Holds 0 or 1. It is set from the specification, and SimulateRegeneration can raise it to
        /// 1 when an earlier soil preparation or burning is found; it is used both as a regression
        /// term and to choose the soil treatment.
        /// </summary>
        protected int GroundPrepared { get; private set; }

        protected RegenerationType RegenerationType { get; set; }

        protected TreatmentType RegenerationTreatmentType { get; set; }

        protected SpeciesGroupCode SpeciesToPlant { get; set; }

        /// <summary>
        /// A value of zero or less makes GetMainSaplingCalculator fall back to a fixed plant count,
        /// and getPlantationASINSLH raises any value below 500 to 500.
        /// </summary>
        protected int NoOfPlants { get; set; }

        protected GaussRandom GaussRandom { get; private set; }

        /// <summary>
        /// Optional per-species mean height targets. When null, or when a species has no positive
        /// entry, AdjustTreeHeights scales natural saplings by the common planted-species factor.
        /// </summary>
        protected IDictionary<SpeciesCode, double> TargetHeightsPerSpecies { get; set; }

        /// <summary>
        /// Backed by _yearsToStartPeriod, which applyInterpolation reads directly. Both
        /// SimulateRegeneration overloads replace null with an empty array, so GetNumberOfYears
        /// then uses five years per period.
        /// </summary>
        protected IList<double> YearsToStartPeriod
        {
            get { return _yearsToStartPeriod; }
            set { _yearsToStartPeriod = value; }
        }

        /// <summary>
        /// When false, the growth step in AdjustToActivationPeriod also applies plant damage.
        /// </summary>
        public bool IsInitialRegeneration { get; set; }

        /// <summary>
        /// Builds the sapling growth calculator for the main species. It first decides a breeding
        /// level, then derives an optional production increase from it, and then passes the plant
        /// count and the site-index adjustment factor of the production model to the calculator.
        /// </summary>
        protected SaplingGrowthCalculator GetMainSaplingCalculator(
          Forest.PredictionUnit predictionUnit,
          BreedingSettings breedingSettings)
        {
            double? increasedProduction = new double?();
            BreedingLevel breedingLevel = BreedingLevel.None;
            BreedingSpecification? baseSpecification = null;

            // With null breedingSettings the breeding level stays None and increasedProduction
            // stays null, so the calculator gets no production gain.
            if (breedingSettings != null)
            {
                baseSpecification = breedingSettings.GetBreedingSpecification(this.Configuration, this.SpeciesToPlant);
                // _random is drawn only when breeding is in use and a specification exists, so
                // only those calls advance it.
                if (breedingSettings.UseBreeding && baseSpecification != null)
                    breedingLevel = baseSpecification.GetBreedingLevel(predictionUnit.TreatmentUnit.CurrentPeriod, this._random.NextDouble());
            }
            // A level other than the zero value together with a specification yields a gain: a
            // provenance gain takes the fixed configured value, and any other level asks the
            // specification for the plantation gain in the calendar year of the current period.
            if (breedingLevel != 0 && baseSpecification != null)
            {
                BreedingSpecification breedingSpecification = baseSpecification;
                increasedProduction = new double?(breedingLevel == BreedingLevel.ProvenanceGain ? this.Configuration.BreedingSpecifications.IncreasedProductionProvenance : breedingSpecification.GetIncreasedProductionPlantation(predictionUnit.TreatmentUnit.GetYear(predictionUnit.TreatmentUnit.CurrentPeriod)));
            }
            
            // A NoOfPlants of zero or less is replaced by 1600 so the calculator always gets a
            // positive plant count.
            double noOfPlants = this.NoOfPlants > 0 ? (double)this.NoOfPlants : 1600;

            return new SaplingGrowthCalculator(predictionUnit, predictionUnit.Trees.SaplingsOnly, noOfPlants, this.SpeciesToPlant, increasedProduction, this.ProductionModel.ProdModControlTable.SiteIndexAdjustmentFactor);
        }

        protected void SetCropTreeProbabilityFromResidualValue(Forest.PredictionUnit predictionUnit)
        {
            predictionUnit.Trees.SaplingsOnly.SetCropTreeProbabilityFromResidualValue();
        }

        protected void SetMainSaplingFunctionValues(Forest.PredictionUnit predictionUnit,
                                                    int period,
                                                    SaplingGrowthCalculator calculator)
        {
            // Periods at or beyond MaxPeriod are ignored, so only periods the treatment unit
            // covers receive main-sapling mean height and age.
            if (period >= predictionUnit.TreatmentUnit.MaxPeriod)
                return;

            predictionUnit.SetMainSaplingFunctionMeanHeight(period, calculator.GetMeanHeightStart());
            predictionUnit.SetMainSaplingFunctionMeanAge(period, calculator.GetSpeciesAge());
        }

        /// <summary>
        /// Gets the ASINSLH linear predictor from the natural form for NaturalRegeneration and
        /// Extensive, and from the plantation form otherwise. It then evaluates c0 + c1·x + c2·x²
        /// with x = 0.5·ASINSLH, optionally adds noise, and scales by 200. For example, with the
        /// natural coefficients and ASINSLH 2, x is 1, so -0.11 + 1.671 - 0.583 = 0.978, and the
        /// result is 195.6 on the deterministic path.
        /// </summary>
        public double GetAsinw(Forest.PredictionUnit predictionUnit, bool deterministic)
        {
            var asinw = this._noOfSeedTrees;
            var soilMoisture = predictionUnit.SiteData.SoilMoistCode;
            var burnt = this.Burnt;
            // Becomes the 0/1 extensive term of the natural-regeneration predictor; it is 1 only
            // for RegenerationType.Extensive.
            var extensive = (this.RegenerationType == RegenerationType.Extensive) ? 1 : 0;
            var fyType = this.RegenerationType;
            // The plantation form gets NoOfPlants as a double; zero or small counts are handled
            // inside getPlantationASINSLH rather than here.
            var asin = fyType == RegenerationType.NaturalRegeneration || fyType == RegenerationType.Extensive ?
            this.getRegenerationASINSLH(predictionUnit, asinw, extensive, burnt, GroundPrepared) :
            this.getPlantationASINSLH(predictionUnit, this.RegenerationType, burnt, this.GroundPrepared, (double)this.NoOfPlants);
            var rejuvCoeffAsinw = fyType == RegenerationType.NaturalRegeneration || fyType == RegenerationType.Extensive ?
            RegenerationSimulatorBase._rejuvCoeffASINW :
            RegenerationSimulatorBase._plantCoeffASINW;
            var returnvalue = rejuvCoeffAsinw[0] + rejuvCoeffAsinw[1] * 0.5 * asin + rejuvCoeffAsinw[2] * Math.Pow(0.5 * asin, 2.0);
            // Only the non-deterministic path adds the last coefficient times a Gauss draw. It
            // therefore advances GaussRandom, and the deterministic path leaves it untouched.
            if (!deterministic)
                returnvalue = returnvalue + rejuvCoeffAsinw[rejuvCoeffAsinw.Length - 1] * this.GaussRandom.NextDouble();
            return 200.0 * returnvalue;
        }

        /// <summary>
        /// Linear predictor for planted and sown stands. Altitude is in hundreds and interacts with
        /// the north indicator, the fixed level is a constant 2.5, and the other terms are the
        /// latitude index, the 0/1 flags for ground preparation, burning, sowing and spruce
        /// plantation, the Jonson index, and a spacing derived from plant density.
        /// </summary>
        private double getPlantationASINSLH(
          Forest.PredictionUnit predictionUnit,
          RegenerationType fyType,
          int burnt,
          int groundPrepared,
          double noOfPlants)
        {
            double altitude = predictionUnit.SiteData.Altitude / 100.0;
            int north = predictionUnit.SiteData.PartOfSweden == PartOfSweden.North ? 1 : 0;
            double fixedLevel = 2.5;
            // Worked value: a latitude of 60 gives (666.6 - 605) / 5 = 12.32.
            double latitudeIndex = (predictionUnit.SiteData.Latitude * 11.11 - 605.0) / 5.0;
            double jonsonIndex = Bonitet.GetJonsonIndex(predictionUnit);
            int sown = fyType == RegenerationType.Sown ? 1 : 0;
            int sprucePlantation = fyType == RegenerationType.SprucePlantation ? 1 : 0;
            // A sown stand with one plant or fewer is treated as 2000 plants before the floor
            // below is applied.
            if (sown == 1 && noOfPlants <= 1.0)
                noOfPlants = 2000.0;

            // Plant density is floored at 500 before spacing is taken as 100 / √n. For example,
            // 2500 plants give a spacing of 2.0, while 400 plants are raised to 500 and give about
            // 4.47, so spacing never exceeds about 4.47.
            noOfPlants = Math.Max(noOfPlants, 500.0);
            double spacing = 100.0 / Math.Sqrt(noOfPlants);

            // The latitude term enters as 1/(latitudeIndex + 5), where latitudeIndex is
            // (lat·11.11 - 605)/5. It divides by zero where lat·11.11 equals 580.
            return _plantCoeffASINSLH[0] + _plantCoeffASINSLH[1] * altitude * (double)north + _plantCoeffASINSLH[2] * (double)north + _plantCoeffASINSLH[3] * fixedLevel + _plantCoeffASINSLH[4] * 1.0 / (latitudeIndex + 5.0) + _plantCoeffASINSLH[5] * (double)groundPrepared + _plantCoeffASINSLH[6] * (double)burnt + _plantCoeffASINSLH[7] * jonsonIndex + _plantCoeffASINSLH[8] * spacing + _plantCoeffASINSLH[9] * (double)sown + _plantCoeffASINSLH[10] * (double)sprucePlantation;
        }

        /// <summary>
        /// Linear predictor for natural and extensive regeneration. Its terms, in coefficient
        /// order, are: altitude squared times north, north, latitude index times dry, wet, Gotland,
        /// county group, ground prepared times mesic, ground prepared, burnt, extensive, seed trees
        /// in hundreds, inverse plot area and latitude index. All site flags are 0/1 values read
        /// from predictionUnit.SiteData.
        /// </summary>
        private double getRegenerationASINSLH(
          Forest.PredictionUnit predictionUnit,
          double seedTrees,
          int extensive,
          int burnt,
          int groundPrepared)
        {
            double altitude = predictionUnit.SiteData.Altitude / 100.0;
            int north = predictionUnit.SiteData.PartOfSweden == PartOfSweden.North ? 1 : 0;
            double latitudeIndex = (predictionUnit.SiteData.Latitude * 11.11 - 605.0) / 5.0;
            int dry = predictionUnit.SiteData.SoilMoistCode == SoilMoistureType.Dry ? 1 : 0;
            int wet = predictionUnit.SiteData.SoilMoistCode == SoilMoistureType.Wet ? 1 : 0;
            int gotland = predictionUnit.SiteData.Gotland ? 1 : 0;
            bool inCountyGroup;
            // The six listed counties share one 0/1 indicator; any other county, including an
            // unlisted value, gives 0.
            switch (predictionUnit.SiteData.County)
            {
                case CountyCode.ZJamtland:
                case CountyCode.YAngermanland:
                case CountyCode.YMedelpad:
                case CountyCode.XHalsingland:
                case CountyCode.XGavleborg:
                case CountyCode.S:
                    inCountyGroup = true;
                    break;
                default:
                    inCountyGroup = false;
                    break;
            }
            int countyGroup = inCountyGroup ? 1 : 0;
            int mesic = predictionUnit.SiteData.SoilMoistCode == SoilMoistureType.Mesic ? 1 : 0;
            // Adding 1 keeps the term finite for a plot area of 0, which gives 1.0; a plot area of
            // 1 gives 0.5.
            double inversePlotArea = 1.0 / (predictionUnit.PlotArea + 1.0);
            // Seed trees enter in hundreds, so 50 seed trees contribute 0.5 times the coefficient.
            double seedTreesHundreds = seedTrees / 100.0;
            return _rejuvCoeffASINSLH[0] + _rejuvCoeffASINSLH[1] * altitude * altitude * (double)north + _rejuvCoeffASINSLH[2] * (double)north + _rejuvCoeffASINSLH[3] * latitudeIndex * (double)dry + _rejuvCoeffASINSLH[4] * (double)wet + _rejuvCoeffASINSLH[5] * (double)gotland + _rejuvCoeffASINSLH[6] * (double)countyGroup + _rejuvCoeffASINSLH[7] * (double)groundPrepared * (double)mesic + _rejuvCoeffASINSLH[8] * (double)groundPrepared + _rejuvCoeffASINSLH[9] * (double)burnt + _rejuvCoeffASINSLH[10] * (double)extensive + _rejuvCoeffASINSLH[11] * seedTreesHundreds + _rejuvCoeffASINSLH[12] * inversePlotArea + _rejuvCoeffASINSLH[13] * latitudeIndex;
        }

        /// <summary>
        /// Aligns a young stand's age to the time point of the current period through
        /// YoungStandUtilities. It then compares the aligned mean age of the main species with the
        /// requested one and either postpones the stand five years or grows the saplings to close
        /// the gap.
        /// </summary>
        public Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand.ActivationYoungStand AdjustToActivationPeriod(
          Forest.PredictionUnit predictionUnit,
          double meanAgeMainSpecies,
          double plantAge,
          double regenerationYear,
          double? meanAgeFromInputData)
        {
            // A positive mean age from input data takes over: the regeneration year and plant age
            // are zeroed so they do not shift the alignment. A null value reads as 0 and skips
            // this branch.
            if (meanAgeFromInputData.GetValueOrDefault() > 0.0)
            {
                regenerationYear = 0.0;
                plantAge = 0.0;
            }
            int currentPeriod = predictionUnit.TreatmentUnit.CurrentPeriod;
            ActivationYoungStand activationYoungStand = new YoungStandUtilities(predictionUnit.TreatmentUnit, this.SpeciesToPlant, new double?(), new double?())
            .AdjustAgeToPeriodTimePoint(currentPeriod, regenerationYear, meanAgeMainSpecies, plantAge, meanAgeFromInputData, this.YearsToStartPeriod);
            double ageDifference = activationYoungStand.MeanAgeMainSpecies - meanAgeMainSpecies;

            // If the aligned stand is more than half a year younger than requested, it is
            // postponed by five years and 5 is added to the difference. For example, -3 becomes 2,
            // which the next step then grows; -0.3 causes neither a postponement nor growth.
            if (ageDifference < -0.5)
            {
                ageDifference += 5.0;
                activationYoungStand.PostPone5years();
            }

            // Only a difference above half a year triggers growth. Sapling damage is included only
            // outside initial regeneration.
            if (ageDifference > 0.5)
                this.GrowToTargetAge(predictionUnit, ageDifference, !this.IsInitialRegeneration);
            return activationYoungStand;
        }

        /// <summary>
        /// Recalibrates breast-height ages of saplings not loaded from the database so that their
        /// total age matches meanAgeMainSaplings. A mean age below 1 leaves every sapling
        /// unchanged.
        /// </summary>
        public void AdjustAgeOfMainSaplings(Forest.PredictionUnit predictionUnit, double meanAgeMainSaplings, int agecalibrType = 1)
        {
            if (meanAgeMainSaplings < 1.0)
                return;//Avoid age problems
            foreach (Tree saplings in predictionUnit.Trees.SaplingsOnly)
            {
                if (!saplings.DatabaseOrigin)
                {
                    // Calibration type 1 moves AgeToBH toward the target minus the current AgeBH.
                    // HMath.MinMax is given bounds two years on either side of the old AgeToBH,
                    // and AgeBH then takes the remainder, so AgeToBH + AgeBH equals the target.
                    // For example, a target of 10 with a final AgeToBH of 6 gives an AgeBH of 4.
                    if (agecalibrType == 1)
                    {                        
                        var age = meanAgeMainSaplings;
                        var oldToBh = saplings.AgeToBH;
                        var minToBh = (float)(meanAgeMainSaplings - saplings.AgeBH);

                        // Bounded calibration: restricted the age bunding within +/- 2 years
                        var settingMaximumAgeCalibrationRadius = 2;

                        saplings.AgeToBH = HMath.MinMax(oldToBh - settingMaximumAgeCalibrationRadius, minToBh, oldToBh + settingMaximumAgeCalibrationRadius);
                        saplings.AgeBH = (float)(age - saplings.AgeToBH);
                        saplings.CalculationAgeBH = saplings.AgeBH;//Important that the age used in biomass calculations equals age used in height growth calculatuions
                    }
                    else //Force total age
                    {
                        // Any other calibration type keeps AgeToBH and forces the total age by
                        // setting AgeBH to the target minus AgeToBH; with a target of 10 and
                        // AgeToBH 4, AgeBH becomes 6.
                        var age = (float)(meanAgeMainSaplings - saplings.AgeToBH);
                        saplings.AgeBH = age;
                        saplings.CalculationAgeBH = age; //Important that the age used in biomass calculations equals age used in height growth calculatuions
                    }
                }
            }
        }

        /// <summary>
        /// Scales sapling heights toward a target mean height for the planted species. The common
        /// factor is the target divided by the calculator's start mean height for the planted
        /// species; for example, a target of 2.0 against a model height of 1.6 gives 1.25.
        /// </summary>
        public void AdjustTreeHeights(
          Forest.PredictionUnit predictionUnit,
          double meanHeightMainSpeciesTarget,
          SaplingGrowthCalculator plantCalc)
        {
            // Targets below 1.5 leave all heights unchanged.
            if (meanHeightMainSpeciesTarget < 1.5)
                return;//Avoid negative heights due to adjustment with a factor
            double plantedSpeciesMeanHeight = meanHeightMainSpeciesTarget;
            double plantedSpeciesModelHeight = plantCalc.GetMeanHeightStartPlantedSpecies(this.SpeciesToPlant);
            float heightFactor = (float)(plantedSpeciesMeanHeight / plantedSpeciesModelHeight);
            // Observed group mean heights are captured before any height changes, so the
            // per-species ratios below use pre-adjustment means.
            SpeciesCollection meanHeightsObserved = new SpeciesCollection();
            foreach (SpeciesGroupCode key in SpeciesCollectionBase<double>.KeysWithoutUnknown)
                meanHeightsObserved[key] = plantCalc.GetMeanHeightStart(key);
            //If plants is small, adjust the height as usual
            if (plantedSpeciesModelHeight < 1.5)
                return;
            //Else augment only natural trees using a target value
            foreach (Tree saplings in predictionUnit.Trees.SaplingsOnly)
            {
                double meanTargetHeight;
                // A natural sapling with a positive target for its species is scaled by that
                // target over its species group's observed mean. Every other sapling, planted or
                // without a target, gets the common factor. The target is looked up by Species but
                // the observed mean by SpeciesGroup.
                if (saplings.TreeOrigin.HasFlag(TreeOrigin.Natural) && this.TargetHeightsPerSpecies != null && this.TargetHeightsPerSpecies.TryGetValue(saplings.Species, out meanTargetHeight) && meanTargetHeight > 0.0)
                    saplings.Height *= (float)(meanTargetHeight / meanHeightsObserved[saplings.SpeciesGroup]);
                else
                    saplings.Height *= heightFactor;
            }
        }

        /// <summary>
        /// Adds a tree to pu for each alias, assigns ages, and builds a calculator from the
        /// configured plant count for the main species and site index. It then grows the saplings
        /// to the requested total age, optionally calibrates ages and adjusts heights, and returns
        /// new aliases describing the resulting saplings. pu itself is modified, because the trees
        /// stay in its collection.
        /// </summary>
        public List<TreeAlias> AdjustSaplingsToTargetState(
          Forest.PredictionUnit pu,
          IList<TreeAlias> saplings,
          SpeciesGroupCode mainSpecies,
          double? meanAgeTotal,
          double? meanHeightTarget = null)
        {
            foreach (TreeAlias alias in (IEnumerable<TreeAlias>)saplings)
            {
                Tree tree = alias.CreateTree(pu);//Create copy of existing tree
                pu.Trees.Add(tree);
            }
            new AgeInitializer(this.ProductionModel).AssignAge(pu);
            Tuple<int, double?> numberOfPlantsForSpeciesAndSi = this.Configuration.GetNumberOfPlantsForSpeciesAndSI(mainSpecies, pu.Before.SiteIndex);
            SaplingGrowthCalculator plantCalc = new SaplingGrowthCalculator(pu, pu.Trees.SaplingsOnly, numberOfPlantsForSpeciesAndSi.Item1, mainSpecies, new double?(), 1.0);
            double meanAge = plantCalc.GetAgePlantedSpecies(mainSpecies);

            //Check possible NaNs happens when there are no planted trees! But may happen when there is a problem with site index, for example
            if (meanAge < double.Epsilon)
            {
                // When the planted-species age is zero or below, the age is taken instead from the
                // species group with the largest total stems among the saplings.
                Dictionary<SpeciesGroupCode, double> speciesCount = new Dictionary<SpeciesGroupCode, double>();
                //Find main species
                foreach (Tree t in pu.Trees.SaplingsOnly)
                {
                    if (!speciesCount.ContainsKey(t.SpeciesGroup))
                        speciesCount[t.SpeciesGroup] = 0.0;

                    speciesCount[t.SpeciesGroup] += t.Stems;
                }
                meanAge = plantCalc.GetAgePlantedSpecies(BaseLayer.Utilities.DictionaryExtension.GetKeyWithHighestValue(speciesCount));
            }

            // A null or non-positive target age skips growth. Otherwise the saplings grow by the
            // target minus the current mean age; for example, a target of 8 with a mean age of 5
            // grows them 3 years, and a difference of half a year or less does nothing inside
            // GrowToTargetAge.
            if (meanAgeTotal.HasValue && meanAgeTotal.Value > 0.0)
            {
                double nbYearsToIncrease = (double)meanAgeTotal - meanAge;
                this.GrowToTargetAge(pu, nbYearsToIncrease);
            }
            if (this.ProductionModel.ProdModControlTable.CalibrateAgeYoungStands)
                AgeCalibration.CalibrateSaplingAges(pu, pu.Trees.SaplingsOnly);
            // Heights are adjusted after growth, so the target applies to the grown stand; the
            // calculator's observed means were captured at construction, before growth.
            if (meanHeightTarget.HasValue)
                this.AdjustTreeHeights(pu, (double)meanHeightTarget, plantCalc);
            return pu.Trees.SaplingsOnly.Select (sapling 
                => new TreeAlias(sapling.SpeciesGroup, sapling.Height, sapling.TreeCategory, sapling.TreeType, sapling.TreeOrigin, sapling.Stems, sapling.Species)).ToList();
        }

        /// <summary>
        /// Grows every sapling by nbYears within the current period's slots rather than into a new
        /// period. The production model assigns height growth, and optionally plant damage, then
        /// height growth and nbYears are added to the height and age arrays, and biomass and tree
        /// aggregates are recomputed. Spans of half a year or less are ignored.
        /// </summary>
        public void GrowToTargetAge(
          Forest.PredictionUnit predictionUnit,
          double nbYears,
          bool includeSaplingDamage = false)
        {
            if (nbYears <= 0.5)
                return;
            int currentPeriod = predictionUnit.TreatmentUnit.CurrentPeriod;
            this.ProductionModel.AssignSaplingHeightGrowth(predictionUnit, this.Specification, nbYears);
            if (includeSaplingDamage)
                this.ProductionModel.AssignPlantDamage(predictionUnit, nbYears);
            foreach (Tree saplings in predictionUnit.Trees.SaplingsOnly)
            {
                saplings.HeightArray[currentPeriod] += saplings.HeightGrowth;
                saplings.AgeBHArray[currentPeriod] += (float)nbYears;
                saplings.AgeTotalArray[currentPeriod] += (float)nbYears;
                saplings.CalculationAgeBHArray[currentPeriod] += (float)nbYears;
            }
            // Biomass is reassigned after heights and ages change, so it reflects the grown state;
            // UpdateAfter then refreshes the collection's aggregates.
            this.ProductionModel.AssignBiomass(predictionUnit);
            predictionUnit.Trees.UpdateAfter();
        }

        /// <summary>
        /// Adds the regeneration treatment from the input regenerationTreatment object and then interpolate the tree state until activation period.
        /// </summary>
        /// <remarks></remarks>
        protected RegenerationTreatment AddTreatmentsAndInterpolateStateUntilActivationPeriod(Forest.PredictionUnit predictionUnit, RegenerationTreatment regenerationTreatment, int? plotId, BreedingSettings breedingSettings)
        {
            // The order of these steps matters: the activation period must be known and inside
            // MaxPeriod before state is copied into it, the copy must exist before the
            // interpolation scales from it, the growth differences need the back-filled arrays,
            // and the treatments are added last.
            TreeCollection.InnerTreeCollection saplingTrees = predictionUnit.Trees.SaplingsOnly;
            int currentPeriod = predictionUnit.TreatmentUnit.CurrentPeriod;
            regenerationTreatment = setRegenerationTreatmentYears(predictionUnit, regenerationTreatment, plotId, breedingSettings);
            regenerationTreatment.CalculateActivationPeriod(currentPeriod);
            int activationPeriod = regenerationTreatment.ActivationPeriod;
            // The unit's horizon is extended so the activation period has a slot; for example, a
            // MaxPeriod of 20 and an activation period of 22 raise MaxPeriod to 23.
            if (activationPeriod > predictionUnit.TreatmentUnit.MaxPeriod - 1)
                predictionUnit.TreatmentUnit.IncreaseMaxPeriod(activationPeriod + 1);
            // When activation happens in the current period, the current state already is the
            // activation state, so nothing is copied.
            if (currentPeriod != activationPeriod)
                setTreeValuesInActivationPeriod(predictionUnit, currentPeriod, activationPeriod);
            // int.MaxValue is the marker RegenerationTreatment uses for an unset regeneration
            // period; reaching this point with it throws using the resource message and the
            // treatment unit's description.
            if (regenerationTreatment.RegenerationPeriod == int.MaxValue)
                throw new Exception(string.Format(Resources.RegenerationSimulatorBase_Plantation_period_invalid, (object)predictionUnit.TreatmentUnit.Description));
            applyInterpolation(predictionUnit, activationPeriod, saplingTrees, regenerationTreatment);
            assignGrowth(predictionUnit, activationPeriod, saplingTrees);
            predictionUnit.UpdateAfter(null);
            addRegenerationTreatmentsToPredictionUnit(predictionUnit, regenerationTreatment);
            return regenerationTreatment;
        }

        /// <summary>
        /// Back-fills each period from activation - 1 down to the regeneration period. The total
        /// span is the years from the regeneration to the activation period, minus the regeneration
        /// year offset plus any historic regeneration year, and each period gets its own years
        /// since plantation. For example, with five-year periods, regeneration period 1, activation
        /// period 3 and offset 2, the total is 10 - 2 = 8, period 2 gets 5 - 2 = 3, and period 1
        /// gets 0 - 2 = -2.
        /// </summary>
        private void applyInterpolation(Forest.PredictionUnit predictionUnit, int activationPeriod, TreeCollection.InnerTreeCollection trees, RegenerationTreatment regenerationTreatment)
        {
            int currentPeriod = predictionUnit.TreatmentUnit.CurrentPeriod;
            double totalNoOfYearsToInterpolate = GetNumberOfYears(_yearsToStartPeriod, regenerationTreatment.ActivationPeriod - regenerationTreatment.RegenerationPeriod, regenerationTreatment.RegenerationPeriod);
            totalNoOfYearsToInterpolate -= regenerationTreatment.RegenerationYearOffset;
            totalNoOfYearsToInterpolate += regenerationTreatment.HistoricRegenerationYear.GetValueOrDefault();
            int regenerationPeriod = regenerationTreatment.RegenerationPeriod;
            // An unset regeneration period falls back to the current period, so the loop has a
            // finite lower bound.
            if (regenerationPeriod == int.MaxValue)
                regenerationPeriod = currentPeriod;
            for (int interpolatedPeriod = activationPeriod - 1; interpolatedPeriod >= regenerationPeriod; --interpolatedPeriod)
            {
                double noOfYearsToInterpolatedPeriodFromPlantation = GetNumberOfYears(_yearsToStartPeriod, interpolatedPeriod - regenerationPeriod, regenerationPeriod);
                noOfYearsToInterpolatedPeriodFromPlantation -= regenerationTreatment.RegenerationYearOffset;
                noOfYearsToInterpolatedPeriodFromPlantation += regenerationTreatment.HistoricRegenerationYear.GetValueOrDefault();
                bool currentPeriodContainsPlantationSeason = interpolatedPeriod == regenerationPeriod && regenerationTreatment.HistoricRegenerationYear.GetValueOrDefault() <= 0.0;
                interpolateTrees(trees, activationPeriod, interpolatedPeriod, totalNoOfYearsToInterpolate, noOfYearsToInterpolatedPeriodFromPlantation, currentPeriodContainsPlantationSeason ? TreeCategoryType.WaitingSapling : TreeCategoryType.WaitingSapling, TreeCategoryType.WaitingSapling);
            }
            // A non-negative historic regeneration year passes -1 as the plant period, which makes
            // the clearing step touch no period; otherwise periods 0 up to the regeneration period
            // are cleared.
            int period = regenerationTreatment.HistoricRegenerationYear.HasValue && regenerationTreatment.HistoricRegenerationYear.Value >= 0.0 ? -1 : regenerationPeriod;
            setTreeValuesInPeriodsBeforeActivationPeriod(predictionUnit, period, regenerationTreatment.ActivationPeriod, trees);
        }

        /// <summary>
        /// Fills the soil-preparation and regeneration periods, years and offsets of
        /// regenerationTreatment, counted from the current period. A historic regeneration returns
        /// early, with a plant treatment only when SaveInitialRegenerationTreatment is set.
        /// Otherwise an earlier final felling, if found, replaces both timings, and a plant
        /// treatment is built unless the treatment type is None.
        /// </summary>
        private RegenerationTreatment setRegenerationTreatmentYears(
          Forest.PredictionUnit predictionUnit,
          RegenerationTreatment regenerationTreatment,
          int? plotId,
          BreedingSettings breedingSettings)
        {
            double soilPreparationYear = Configuration.SoilPreparationYear;
            // Extensive regeneration uses its own configured waiting year; every other type uses
            // the general regeneration year.
            double configuredRegenerationYear = RegenerationTreatmentType == TreatmentType.ExtensiveRegeneration ? Configuration.RegenerationYearExtensive : Configuration.RegenerationYear;
            // Each period is the current period plus the period count from getNumberOfPeriods,
            // floored at 0, and the year stored is the period's treatment year plus the remaining
            // offset.
            int numberOfPeriods1 = getNumberOfPeriods(soilPreparationYear, predictionUnit.CurrentPeriod, out double year1, out double yearOffset1);
            regenerationTreatment.SoilPreparationYear = year1 + yearOffset1;
            regenerationTreatment.SoilPreparationYearOffset = yearOffset1;
            regenerationTreatment.SoilPreparationPeriod = Math.Max(0, predictionUnit.CurrentPeriod + numberOfPeriods1);
            int numberOfPeriods2 = getNumberOfPeriods(configuredRegenerationYear, predictionUnit.CurrentPeriod, out double year2, out double yearOffset2);
            regenerationTreatment.RegenerationYear = year2 + yearOffset2;
            regenerationTreatment.RegenerationYearOffset = yearOffset2;
            regenerationTreatment.RegenerationPeriod = Math.Max(0, predictionUnit.CurrentPeriod + numberOfPeriods2);
            double? regenerationYear = regenerationTreatment.HistoricRegenerationYear;
            // With a historic regeneration the timings computed above are kept. A saved initial
            // treatment gets a zero year offset and uses regenerationTreatment.NoOfPlants rather
            // than the NoOfPlants property.
            if (regenerationYear.HasValue)
            {
                if (SaveInitialRegenerationTreatment)
                {
                    Treatment treatment = new Treatment(RegenerationTreatmentType, 0.0, new Treatment.RegenerationTreatmentDetails(RegenerationType, regenerationTreatment.NoOfPlants, SpeciesToPlant, plotId, breedingSettings));
                    double? seedlingAge;
                    if (RegenerationTreatmentType != TreatmentType.Planting)
                    {
                        // Only planting carries a seedling age; for other types the nulled local
                        // provides a null seedling age.
                        regenerationYear = new double?();
                        seedlingAge = regenerationYear;
                    }
                    else
                        seedlingAge = Specification.SeedingAge;
                    treatment.SeedlingAge = seedlingAge;
                    regenerationTreatment.PlantTreatment = treatment;
                }
                return regenerationTreatment;
            }
            int period;
            // If a final felling, with or without seed trees, is among the previous treatments,
            // soil preparation is timed from it; negative periods and years are clamped to 0.
            if (getPeriodAndYearOffset(predictionUnit, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, soilPreparationYear, out period, out double year3, out double yearOffset3))
            {
                regenerationTreatment.SoilPreparationPeriod = Math.Max(0, period);
                regenerationTreatment.SoilPreparationYearOffset = yearOffset3;
                regenerationTreatment.SoilPreparationYear = Math.Max(0.0, year3) + yearOffset3;
            }
            // The regeneration timing is recomputed from the same felling search with the
            // configured regeneration year.
            if (getPeriodAndYearOffset(predictionUnit, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, configuredRegenerationYear, out period, out double year4, out double yearOffset4))
            {
                regenerationTreatment.RegenerationPeriod = Math.Max(0, period);
                regenerationTreatment.RegenerationYearOffset = yearOffset4;
                regenerationTreatment.RegenerationYear = Math.Max(0.0, year4) + yearOffset4;
            }
            // With no treatment type, PlantTreatment is left as it was, which is null on a newly
            // built RegenerationTreatment.
            if (RegenerationTreatmentType == TreatmentType.None)
                return regenerationTreatment;
            // The plant treatment carries the regeneration year offset and the instance's
            // NoOfPlants; only planting gets the specification's seedling age.
            Treatment treatment1 = new Treatment(RegenerationTreatmentType, regenerationTreatment.RegenerationYearOffset, new Treatment.RegenerationTreatmentDetails(RegenerationType, NoOfPlants, SpeciesToPlant, plotId, breedingSettings));
            treatment1.SeedlingAge = RegenerationTreatmentType != TreatmentType.Planting ? new double?() : Specification.SeedingAge;
            regenerationTreatment.PlantTreatment = treatment1;
            return regenerationTreatment;
        }

        /// <summary>
        /// Looks for a previous treatment matching the flags. If none is found it returns false
        /// with all outputs zero. A treatment found in a later period than the current one gives a
        /// negative period, a year of five per period and the full wait as offset; for example,
        /// current period 1 and found period 3 give -2 and -10. Otherwise the wait is counted in
        /// periods from the elapsed period count, and that count is added to the elapsed count.
        /// </summary>
        private bool getPeriodAndYearOffset(
          Forest.PredictionUnit predictionUnit,
          TreatmentType treatment,
          double timeToWait,
          out int period,
          out double year,
          out double yearOffset)
        {
            int outPeriod;
            if (predictionUnit.PreviousTreatments.FindTreatment(treatment, out outPeriod) == null)
            {
                period = 0;
                year = 0.0;
                yearOffset = 0.0;
                return false;
            }
            int numberOfPeriods;
            if (predictionUnit.CurrentPeriod - outPeriod < 0)
            {
                int currentPeriod = predictionUnit.CurrentPeriod;
                period = currentPeriod - outPeriod;
                year = (double)(period * 5);
                yearOffset = timeToWait;
            }
            else
            {
                numberOfPeriods = getNumberOfPeriods(timeToWait, predictionUnit.CurrentPeriod - outPeriod, out year, out yearOffset);
                period = predictionUnit.CurrentPeriod - outPeriod + numberOfPeriods;
            }
            return true;
        }

        /// <summary>
        /// Registers the soil treatment and the plant treatment on the prediction unit, unless the
        /// regeneration is historic and not being saved. In that case both periods are set to
        /// int.MaxValue, which makes AddPlantTreatmentsAndAdjuster skip them and
        /// SimulateRegeneration never pick this treatment as the earliest.
        /// </summary>
        private void addRegenerationTreatmentsToPredictionUnit(
          Forest.PredictionUnit predictionUnit,
          RegenerationTreatment regenerationTreatment)
        {
            if (!regenerationTreatment.HistoricRegenerationYear.HasValue || SaveInitialRegenerationTreatment)
            {
                regenerationTreatment.SoilPreparationTreatments = (IList<Treatment>)new List<Treatment>();
                // Nothing is added when regeneration falls outside the horizon; the soil treatment
                // also needs its own period inside the horizon.
                if (regenerationTreatment.RegenerationPeriod < predictionUnit.TreatmentUnit.MaxPeriod)
                {
                    // Burning takes precedence over scarification when both flags are 1, and the
                    // soil treatment is skipped if preparation was already found in period 0 or 1.
                    TreatmentType treatmentType = this.Burnt == 1 ? TreatmentType.Burning : (this.GroundPrepared == 1 ? TreatmentType.SoilPreparation : TreatmentType.None);
                    if (!this._soilAlreadyPrepared && treatmentType != TreatmentType.None && regenerationTreatment.SoilPreparationPeriod < predictionUnit.TreatmentUnit.MaxPeriod)
                    {
                        Treatment treatment = new Treatment(treatmentType, regenerationTreatment.SoilPreparationYearOffset);
                        predictionUnit.PreviousTreatments.Add(regenerationTreatment.SoilPreparationPeriod, treatment);
                        regenerationTreatment.SoilPreparationTreatments.Add(treatment);
                    }
                    predictionUnit.PreviousTreatments.Add(regenerationTreatment.RegenerationPeriod, regenerationTreatment.PlantTreatment);
                }
            }
            else
            {
                regenerationTreatment.RegenerationPeriod = int.MaxValue;
                regenerationTreatment.SoilPreparationPeriod = int.MaxValue;
            }
        }

        /// <summary>
        /// Clears the periods up to the planting period for saplings not loaded from the database.
        /// In the planting period only stems and categories are reset, keeping the interpolated
        /// height and age; earlier periods are fully zeroed. If the planting period equals the
        /// activation period, the last cleared period is one earlier, and a plant period of -1
        /// clears nothing. For example, plant period 1 and activation period 3 zero period 0 and
        /// reset stems in period 1.
        /// </summary>
        private void setTreeValuesInPeriodsBeforeActivationPeriod(
          Forest.PredictionUnit predictionUnit,
          int plantPeriod,
          int activationPeriod,
          TreeCollection.InnerTreeCollection trees)
        {
            int currentPeriod = predictionUnit.CurrentPeriod;
            int lastPeriod = plantPeriod != activationPeriod ? plantPeriod : plantPeriod - 1;
            for (int index1 = 0; index1 <= lastPeriod && index1 < predictionUnit.TreatmentUnit.MaxPeriod; ++index1)
            {
                TreeCategoryType cat = index1 <= currentPeriod ? TreeCategoryType.WaitingSapling : TreeCategoryType.WaitingSapling;
                TreeCategoryType resCat = index1 < currentPeriod ? TreeCategoryType.WaitingSapling : TreeCategoryType.WaitingSapling;

                for (int index3 = 0; index3 < trees.Count; ++index3)
                {
                    Tree tree = trees[index3];
                    if (!tree.DatabaseOrigin)
                    {
                        if (index1 == plantPeriod)
                        {
                            // In this branch index1 equals plantPeriod, which also equals
                            // lastPeriod, so the stems of the planting period are zeroed without
                            // transferring cut stems.
                            tree.SetStems(lastPeriod, 0.0f, false, Tree.CutStemsDestination.None);
                            tree.TreeCategoryArray[lastPeriod] = cat;
                            tree.TreeCategoryResidualArray[lastPeriod] = resCat;
                        }
                        else if (index1 >= 0 && index1 <= lastPeriod)                            
                            setTreePeriodValuesToZero(index1, tree, cat, resCat);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds diameter and height growth as differences between consecutive periods for
        /// saplings not loaded from the database. The bound min(lastPeriod, MaxPeriod - 1) keeps
        /// index + 1 inside the horizon; for example, activation period 3 with MaxPeriod 20 fills
        /// periods 0 to 2 from periods 1 to 3.
        /// </summary>
        private void assignGrowth(
          Forest.PredictionUnit predictionUnit,
          int lastPeriod,
          TreeCollection.InnerTreeCollection trees)
        {
            for (int index1 = 0; index1 < Math.Min(lastPeriod, predictionUnit.TreatmentUnit.MaxPeriod - 1); ++index1)
            {
                for (int index2 = 0; index2 < trees.Count; ++index2)
                {
                    Tree tree = trees[index2];
                    if (!tree.DatabaseOrigin)
                    {
                        tree.GrowthArray[index1] = tree.DiameterArray[index1 + 1] - tree.DiameterArray[index1];
                        tree.HeightGrowthArray[index1] = tree.HeightArray[index1 + 1] - tree.HeightArray[index1];
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes one period of a tree: volumes, heights, ages, stems, harvest and mortality, and
        /// diameter. Basal area is recomputed after the diameter is zeroed, and the link to a
        /// cutting treatment is cleared.
        /// </summary>
        private void setTreePeriodValuesToZero(
          int period,
          Tree t,
          TreeCategoryType cat,
          TreeCategoryType resCat)
        {
            t.VolumeArray[period] = 0.0f;
            t.HeightArray[period] = 0.0f;
            t.CalculationAgeBHArray[period] = 0.0f;
            t.AgeBHArray[period] = 0.0f;
            t.AgeTotalArray[period] = 0.0f;
            t.SetStems(period, 0.0f, true, Tree.CutStemsDestination.None);
            t.StemsHarvestedArray[period] = 0.0f;
            t.MortalityArray[period] = 0.0f;
            t.WindMortalityArray[period] = 0.0f;
            t.DiameterArray[period] = 0.0f;
            t.UpdateBasalArea(period);
            t.TreeCategoryArray[period] = cat;
            t.TreeCategoryResidualArray[period] = resCat;
            t.SetIndexOfTreatmentThatCutStemsInPeriod(period, new int?());
        }

        /// <summary>
        /// Copies the whole current-period state of each sapling not loaded from the database into
        /// the activation period, which applyInterpolation then scales back from. The category
        /// there is WaitingSapling before and Sapling after, which marks the saplings that
        /// PlantGrowthAdjuster releases at activation.
        /// </summary>
        private void setTreeValuesInActivationPeriod(
          Forest.PredictionUnit predictionUnit,
          int currentPeriod,
          int activationPeriod)
        {
            if (currentPeriod == activationPeriod)
                return;
            // An activation period outside the horizon copies nothing; the caller has already
            // extended MaxPeriod before calling.
            if (activationPeriod >= predictionUnit.TreatmentUnit.MaxPeriod)
                return;
            TreeCollection.InnerTreeCollection saplingsOnly = predictionUnit.Trees.SaplingsOnly;
            if (activationPeriod >= predictionUnit.TreatmentUnit.MaxPeriod)
                predictionUnit.TreatmentUnit.IncreaseMaxPeriod(activationPeriod + 1);
            for (int index = 0; index < saplingsOnly.Count; ++index)
            {
                Tree tree = saplingsOnly[index];
                if (!tree.DatabaseOrigin)
                {
                    tree.VolumeArray[activationPeriod] = tree.VolumeArray[currentPeriod];

                    tree.HeightArray[activationPeriod] = tree.HeightArray[currentPeriod];
                    tree.CalculationAgeBHArray[activationPeriod] = tree.CalculationAgeBHArray[currentPeriod];
                    tree.AgeBHArray[activationPeriod] = tree.AgeBHArray[currentPeriod];
                    tree.AgeTotalArray[activationPeriod] = tree.AgeTotalArray[currentPeriod];
                    tree.MortalityArray[activationPeriod] = tree.MortalityArray[currentPeriod];
                    tree.SetStems(activationPeriod, tree.StemsArray[currentPeriod], false, Tree.CutStemsDestination.None);
                    tree.SetStemsResidual(activationPeriod, tree.StemsResidualArray[currentPeriod], Tree.CutStemsDestination.None);
                    tree.TreeCategoryArray[activationPeriod] = TreeCategoryType.WaitingSapling;
                    tree.TreeCategoryResidualArray[activationPeriod] = TreeCategoryType.Sapling;
                    tree.TreeTypeArray[activationPeriod] = tree.TreeTypeArray[currentPeriod];
                    tree.TreeTypeResidualArray[activationPeriod] = tree.TreeTypeResidualArray[currentPeriod];
                    tree.GrowthArray[activationPeriod] = tree.GrowthArray[currentPeriod];
                    tree.HeightGrowthArray[activationPeriod] = tree.HeightGrowthArray[currentPeriod];
                    tree.DiameterArray[activationPeriod] = tree.DiameterArray[currentPeriod];
                    tree.UpdateBasalArea(activationPeriod);

                    // A clone is stored, so the two periods do not share one biomass object; a
                    // null source leaves the activation period's biomass as it was.
                    if (tree.BiomassArray[currentPeriod] != null)
                        tree.BiomassArray[activationPeriod] = tree.BiomassArray[currentPeriod].Clone();

                    tree.CrownDiameterArray[activationPeriod] = tree.CrownDiameterArray[currentPeriod];
                    tree.CrownLengthArray[activationPeriod] = tree.CrownLengthArray[currentPeriod];
                }
            }
        }

        /// <summary>
        /// Back-fills period i of each non-database tree from its state in activationPeriod.
        /// diameterFactor scales diameter and crown, and heightFactor scales height, volume and
        /// biomass.
        /// </summary>
        private static void interpolateTrees(
          TreeCollection.InnerTreeCollection trees,
          int activationPeriod,
          int i,
          double totalNoOfYearsToInterpolate,
          double noOfYearsToInterpolatedPeriodFromPlantation,
          TreeCategoryType waitCategoryBefore,
          TreeCategoryType waitCategoryAfter)
        {
            // The totals are kept so each tree starts from the caller's spans;
            // totalNoOfYearsToInterpolate is reassigned per tree, and without these copies one
            // tree's planting age would carry into the next.
            double baseTotalNoOfYearsToInterpolate = totalNoOfYearsToInterpolate;
            double baseNoOfYearsFromPlantation = noOfYearsToInterpolatedPeriodFromPlantation;
            for (int i1 = 0; i1 < trees.Count; ++i1)
            {
                Tree tree = trees[i1];
                if (!tree.DatabaseOrigin)
                {
                    float diameterFactor = 0.0f;
                    float heightFactor = 0.0f;
                    float ageWhenPlanted = tree.GetDefaultAgeWhenPlanted();
                    // These two values are the given spans raised by this tree's own planting age.
                    totalNoOfYearsToInterpolate = baseTotalNoOfYearsToInterpolate + ageWhenPlanted;
                    double fromPlantation = baseNoOfYearsFromPlantation + ageWhenPlanted;
                    // The gap in years between period i and the activation period, after both
                    // spans are raised by the planting age.
                    double totalNoOfYearsToInterpolatedPeriod = totalNoOfYearsToInterpolate - fromPlantation;
                    // Three cases set the factors. A tree younger at activation than the whole
                    // span shrinks linearly when it is older than the gap; for example, age 6 and
                    // gap 4 give 1 - 4/6 ≈ 0.33, and a tree no older than the gap keeps factors of
                    // 0. An older tree scales diameter by the share of the span and halves height
                    // every five years of gap. A zero span keeps both factors at 1.
                    if ((double)tree.AgeTotalArray[activationPeriod] < totalNoOfYearsToInterpolate)
                    {
                        if ((double)tree.AgeTotalArray[activationPeriod] > totalNoOfYearsToInterpolatedPeriod)
                        {
                            diameterFactor = 1f - (float)totalNoOfYearsToInterpolatedPeriod / tree.AgeTotalArray[activationPeriod];
                            heightFactor = diameterFactor;
                        }
                    }
                    else if (Math.Abs(totalNoOfYearsToInterpolate) > double.Epsilon)
                    {
                        // Worked example: a span of 10 with 5 years from plantation gives a
                        // diameter factor of 0.5, and the gap of 5 gives a height factor of 1/2¹ =
                        // 0.5.
                        diameterFactor = (float)(fromPlantation / totalNoOfYearsToInterpolate);
                        heightFactor = (float)(1.0 / Math.Pow(2.0, totalNoOfYearsToInterpolatedPeriod / 5.0));
                    }
                    else
                    {
                        diameterFactor = 1f;
                        heightFactor = 1f;
                    }
                    // ageTotal is the tree's total age in period i. A negative value means the tree
                    // did not exist yet, so its height is set to 0. A tree that did exist is never
                    // shorter than its default height when planted.
                    float ageTotal = tree.AgeTotalArray[activationPeriod] - (float)totalNoOfYearsToInterpolatedPeriod;
                    tree.HeightArray[i] = (double)ageTotal < 0.0 ? 0.0f : Math.Max(tree.GetDefaultHeightWhenPlanted(), tree.HeightArray[activationPeriod] * heightFactor);
                    float[] diameterArray = tree.DiameterArray;
                    int index1 = i;
                    float diameter;
                    // Diameter is kept only when the interpolated height reaches 13.0; below that
                    // the diameter in period i is 0.
                    if ((double)tree.HeightArray[i] < 13.0)
                    {
                        diameter = tree.DiameterArray[i] = 0.0f;
                    }
                    else
                    {
                        diameter = tree.DiameterArray[activationPeriod] * diameterFactor;
                    }
                    diameterArray[index1] = diameter;
                    // A height at or near zero gives zero volume; otherwise volume scales with the
                    // height factor.
                    tree.VolumeArray[i] = (double)tree.HeightArray[i] <= float.Epsilon ? 0.0f : tree.VolumeArray[activationPeriod] * heightFactor;
                    // A tree with no height in period i also gets no total age, so height and age
                    // agree on whether it existed.
                    if ((double)tree.HeightArray[i] <= float.Epsilon)
                        ageTotal = 0.0f;
                    // Breast-height and calculation ages are shifted back by the gap with no
                    // clamping here.
                    tree.SetAgeBH(i, tree.AgeBHArray[activationPeriod] - (float)totalNoOfYearsToInterpolatedPeriod);
                    tree.AgeTotalArray[i] = ageTotal;
                    tree.CalculationAgeBHArray[i] = tree.CalculationAgeBHArray[activationPeriod] - (float)totalNoOfYearsToInterpolatedPeriod;
                    tree.TreeCategoryArray[i] = waitCategoryBefore;
                    tree.TreeCategoryResidualArray[i] = waitCategoryAfter;
                    bool transferCutStems = i != activationPeriod;                    
                    // Stems are written to period i + 1 from the activation-period residual stems.
                    // applyInterpolation only passes periods below activationPeriod, so cut stems
                    // are transferred in those calls.
                    tree.SetStems(i + 1, tree.StemsResidualArray[activationPeriod], transferCutStems, Tree.CutStemsDestination.None);
                    tree.TreeCategoryArray[i] = waitCategoryBefore;
                    tree.TreeCategoryResidualArray[i] = waitCategoryAfter;
                    tree.TreeTypeArray[i] = tree.TreeTypeArray[activationPeriod];
                    tree.TreeTypeResidualArray[i] = tree.TreeTypeResidualArray[activationPeriod];
                    tree.MortalityArray[i] = 0.0f;
                    tree.WindMortalityArray[i] = 0.0f;
                    tree.UpdateBasalArea(i);
                    // Every period gets a fresh biomass object whose values are the activation
                    // biomass scaled by the height factor. If the activation biomass is null, the
                    // new object is left as constructed.
                    tree.BiomassArray[i] = new TreeBiomass();
                    if (tree.BiomassArray[activationPeriod] != null)
                    {
                        for (int index2 = 0; index2 < BiomassData.BiomassTypeLength; ++index2)
                            tree.BiomassArray[i].Values[index2] = tree.BiomassArray[activationPeriod].Values[index2] * heightFactor;
                    }
                    // Crown diameter and length scale with the diameter factor, like the stem
                    // diameter.
                    tree.CrownDiameterArray[i] = tree.CrownDiameterArray[activationPeriod] * diameterFactor;
                    tree.CrownLengthArray[i] = tree.CrownLengthArray[activationPeriod] * diameterFactor;
                }
            }
        }

        /// <summary>
        /// Returns the activation period: the current period plus the periods needed for the years
        /// after plantation and the waiting time, which is floored at 0. In period 0 the historic
        /// years are subtracted, and a negative total gives zero periods, so the result is the
        /// current period.
        /// </summary>
        [Obsolete]
        protected int getActivationPeriod(
          double yearsAfterPlantation,
          int waitingTime,
          int currentPeriod,
          double yearsSinceHistoricRegeneration)
        {
            int numberOfPeriods = 0;
            if (waitingTime < 0)
                waitingTime = 0;
            double numberOfYears = yearsAfterPlantation + (double)waitingTime;

            if (currentPeriod == 0)
                numberOfYears -= Math.Max(0.0, yearsSinceHistoricRegeneration);

            if (numberOfYears < 0.0)
            {
                numberOfPeriods = 0;
            }
            else
            {
                double year;
                double yearOffset;
                numberOfPeriods = getNumberOfPeriods(numberOfYears, currentPeriod, out year, out yearOffset);
            }
            return numberOfPeriods + currentPeriod;
        }

        /// <summary>
        /// Counts how many periods past startPeriod a span of numberOfYears ends in, taking the
        /// periods in the order GetPeriods yields them. A negative start throws, and a zero span
        /// returns 0 with zero outputs. The target is the start period's treatment year plus the
        /// span. Each period from the start on is counted until one has Max above the target; that
        /// period's treatment year goes to year and the remainder to yearOffset. If no period
        /// qualifies, every remaining period is counted and both outputs stay 0.
        /// </summary>
        protected static int getNumberOfPeriods(
          double numberOfYears,
          int startPeriod,
          out double year,
          out double yearOffset)
        {
            if (startPeriod < 0)
                throw new ArgumentException("Startperiod needs to be 0 or greater", nameof(startPeriod));
            year = 0.0;
            yearOffset = 0.0;
            if (numberOfYears.Equals(0.0))
                return 0;
            int periodCount = 0;
            double? targetYear = new double?();
            foreach (PeriodRange period in PeriodHandler.GetPeriods())
            {
                // With start period 0 and no target set yet when period 1 is reached, a span
                // shorter than period 1's treatment year stays in period 0 as a pure offset.
                // Otherwise the span itself becomes the target and period 1 is counted at once.
                if (!targetYear.HasValue && startPeriod == 0 && period.Period == 1)
                {
                    if (numberOfYears < period.TreatmentYear)
                    {
                        year = 0.0;
                        yearOffset = numberOfYears;
                        return 0;
                    }
                    targetYear = new double?(numberOfYears);
                    ++periodCount;
                }
                if (!targetYear.HasValue && period.Period == startPeriod)
                    targetYear = new double?(period.TreatmentYear + numberOfYears);
                if (targetYear.HasValue)
                {
                    // Worked example: start period 2 with treatment year 10 and Max 15, period 3
                    // with treatment year 15 and Max 20, and a span of 7 give a target of 17.
                    // Period 2 fails and is counted, and period 3 matches with year 15 and offset
                    // 2, so the result is 1.
                    if (targetYear < period.Max)
                    {
                        year = period.TreatmentYear;
                        yearOffset = targetYear.Value - period.TreatmentYear;
                        break;
                    }
                    ++periodCount;
                }
            }
            return periodCount;
        }

        /// <summary>
        /// Sums the lengths of numberOfPeriods periods starting at startPeriod. Indexes outside the
        /// list count as 5 years, a null list gives 5 per period, and zero or negative period
        /// counts give 0. For example, the list [5, 5, 10] with start 1 and three periods gives 5 +
        /// 10 + 5 = 20.
        /// </summary>
        protected double GetNumberOfYears(
          IList<double> yearsToStartPeriod,
          int numberOfPeriods,
          int startPeriod)
        {
            if (numberOfPeriods == 0)
                return 0.0;
            if (yearsToStartPeriod == null)
                return (double)(numberOfPeriods * 5);
            double numberOfYears = 0.0;
            for (int index = startPeriod; index < startPeriod + numberOfPeriods; ++index)
            {
                if (index >= 0 && index < yearsToStartPeriod.Count)
                    numberOfYears += yearsToStartPeriod[index];
                else
                    numberOfYears += 5.0;
            }
            return numberOfYears;
        }

        /// <summary>
        /// Planting wins if either the explicit treatment or the type derived from the regeneration
        /// type is planting, sowing wins next, and anything else becomes natural regeneration.
        /// </summary>
        protected TreatmentType GetRegerationTreatmentType(
          TreatmentType treatment,
          RegenerationType regenerationType)
        {
            TreatmentType regenerationTreatmentType = RegenerationMethodsConverter.GetTreatmentType(regenerationType);
            if (treatment == TreatmentType.Planting || regenerationTreatmentType == TreatmentType.Planting)
                return TreatmentType.Planting;
            return treatment == TreatmentType.Sowing || regenerationTreatmentType == TreatmentType.Sowing ? TreatmentType.Sowing : TreatmentType.NaturalRegeneration;
        }

        /// <summary>
        /// Maps a regeneration treatment to a tree origin. Planting is containerized, with the
        /// Breeded flag only when there is a breeding level, while sowing always carries both Sown
        /// and Breeded. Natural regeneration and any other type give Natural.
        /// </summary>
        protected TreeOrigin GetTreeOriginFromTreatmentType(
          TreatmentType regenerationTreatmentType,
          BreedingLevel breedingLevel)
        {
            switch (regenerationTreatmentType)
            {
                case TreatmentType.NaturalRegeneration:
                    return TreeOrigin.Natural;
                case TreatmentType.Planting:
                    return breedingLevel == BreedingLevel.None ? TreeOrigin.Containerized : TreeOrigin.Containerized | TreeOrigin.Breeded;
                case TreatmentType.Sowing:
                    return TreeOrigin.Sown | TreeOrigin.Breeded;
                default:
                    return TreeOrigin.Natural;
            }
        }

        /// <summary>
        /// Gives each species key an origin. Under sowing only the sown species is Sown, under
        /// natural regeneration every species is Natural, and under any other type the planted
        /// species is Containerized; every other species is Natural.
        /// </summary>
        protected SpeciesGroupDict<TreeOrigin?> GetTreeOriginForEachSpecies(
          RegenerationType regenerationType,
          SpeciesGroupCode speciesToPlant)
        {
            SpeciesGroupDict<TreeOrigin?> forEachSpecies = new SpeciesGroupDict<TreeOrigin?>();
            foreach (SpeciesGroupCode key in SpeciesCollectionBase<double>.Keys)
            {
                if (regenerationType == RegenerationType.Sown && key == speciesToPlant)
                    forEachSpecies.Add(key, new TreeOrigin?(TreeOrigin.Sown));
                else if (regenerationType == RegenerationType.NaturalRegeneration)
                    forEachSpecies.Add(key, new TreeOrigin?(TreeOrigin.Natural));
                else if (key == speciesToPlant)
                    forEachSpecies.Add(key, new TreeOrigin?(TreeOrigin.Containerized));
                else
                    forEachSpecies.Add(key, new TreeOrigin?(TreeOrigin.Natural));
            }
            return forEachSpecies;
        }

        /// <summary>
        /// Only planting, whether explicit or derived from the regeneration type, has a seedling
        /// age, taken from the containerized age for the species; every other case returns 0.
        /// </summary>
        protected float GetSeedlingAgeWhenPlanted(
          TreatmentType treatment,
          RegenerationType regenerationType,
          SpeciesGroupCode speciesToPlant)
        {
            TreatmentType regenerationTreatmentType = RegenerationMethodsConverter.GetTreatmentType(regenerationType);
            return treatment == TreatmentType.Planting || regenerationTreatmentType == TreatmentType.Planting ? Tree.GetTreeAgeWhenPlanted(TreeOrigin.Containerized, speciesToPlant) : 0.0f;
        }

        /// <summary>
        /// Copies the specification into the shared state read by the estimate, treatment and
        /// sapling helpers. The soil preparation method is turned into the 0/1 Burnt and
        /// GroundPrepared flags, which can't both be 1 here, though SimulateRegeneration may set
        /// both afterwards.
        /// </summary>
        protected virtual void InitCommonVariables(RegenerationSpecification specification)
        {
            SpeciesToPlant = specification.SpeciesToPlant;
            Burnt = specification.SoilPreparationMethod == SoilPreparationTreatmentCode.ControlledBurning ? 1 : 0;
            GroundPrepared = specification.SoilPreparationMethod == SoilPreparationTreatmentCode.SoilScarification ? 1 : 0;
            RegenerationType = RegenerationMethodsConverter.GetRegenerationType(specification.SpeciesToPlant, specification.RegenerationMethod);
            RegenerationTreatmentType = RegenerationMethodsConverter.GetTreatmentType(specification.RegenerationMethod);
            NoOfPlants = specification.NoOfPlants;
            _noOfSeedTrees = specification.NoOfSeedTrees;
            Specification = specification;
        }

        /// <summary>
        /// Adds the soil treatments and then the plant treatment to the treatment unit, updating
        /// each period after its add, but only when the plant period is inside the horizon. The
        /// unset marker int.MaxValue therefore skips the list, which may be null then. The growth
        /// adjuster is added in every case.
        /// </summary>
        protected static void AddPlantTreatmentsAndAdjuster(
          TreatmentUnit treatmentUnit,
          int plantPeriod,
          int soilPrepPeriod,
          IList<Treatment> soilPrepTreatments,
          Treatment plantTreatment,
          Dictionary<Guid, int> activationPeriods)
        {
            if (plantPeriod < treatmentUnit.MaxPeriod)
            {
                foreach (Treatment soilPrepTreatment in (IEnumerable<Treatment>)soilPrepTreatments)
                {
                    treatmentUnit.Treatments.Add(soilPrepPeriod, soilPrepTreatment);
                    treatmentUnit.UpdateTreatment(soilPrepPeriod);
                }
                treatmentUnit.Treatments.Add(plantPeriod, plantTreatment);
                treatmentUnit.UpdateTreatment(plantPeriod);
                treatmentUnit.UpdateAfter();
            }
            RegenerationSimulatorBase.AddAdjuster(treatmentUnit, activationPeriods);
        }

        protected static void AddAdjuster(
          TreatmentUnit treatmentUnit,
          Dictionary<Guid, int> activationPeriods)
        {
            treatmentUnit.AddGrowthAdjuster(new PlantGrowthAdjuster(activationPeriods));
        }

        /// <summary>
        /// Runs regeneration for a whole treatment unit. It initialises shared state, detects soil
        /// preparation already done in period 0 or 1 among the unit's treatments, and optionally
        /// recalculates breeded site index per prediction unit. It then builds tree lists for units
        /// with sapling or tree plots, keeps the treatment with the earliest regeneration period,
        /// and registers that treatment together with one adjuster holding every activation period.
        /// </summary>
        public virtual void SimulateRegeneration(
          TreatmentUnit treatmentUnit,
          RegenerationSpecification specification,
          double meanHeightMainSpecies,
          IList<double> yearsToStartPeriod)
        {
            this.YearsToStartPeriod = yearsToStartPeriod ?? (IList<double>)new double[0];
            // With no prediction units it returns after storing the period lengths and before
            // InitCommonVariables, so the shared state keeps the values of the previous call.
            if (treatmentUnit.PredictionUnits.Count == 0)
                return;
            this.InitCommonVariables(specification);
            if (this.GroundPrepared == 0)
            {
                int period;
                Treatment treatment = treatmentUnit.Treatments.FindTreatment(TreatmentType.SoilPreparation | TreatmentType.Burning, out period);
                // Only a preparation in period 0 or 1 counts; a burning also sets Burnt, so both
                // flags are 1.
                if (treatment != null && period >= 0 && period <= 1)
                {
                    this.GroundPrepared = 1;
                    this._soilAlreadyPrepared = true;
                    if (treatment.TreatmentType == TreatmentType.Burning)
                        this.Burnt = 1;
                }
            }
            RegenerationTreatment regenerationTreatment = new RegenerationTreatment();
            Dictionary<Guid, int> activationPeriods = new Dictionary<Guid, int>();
            foreach (Forest.PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
            {
                if (specification.UseBreeding)
                {
                    BreedingEffectCalculator breedingCalculator = new BreedingEffectCalculator(this.Configuration, this.Specification);
                    predictionUnit.RecalculateSiteIndexBreeded(breedingCalculator, this._random, false);
                }
                if (predictionUnit.Before.PlotType.HasFlag(PlotTypes.Saplings) || predictionUnit.Before.PlotType.HasFlag(PlotTypes.Trees))
                {
                    RegenerationTreatment regeneration = this.MakeTreeList(predictionUnit, specification.Breeding, new double?(meanHeightMainSpecies));
                    // Dictionary.Add throws if two prediction units share an
                    // OriginalPredictionUnitGuid.
                    activationPeriods.Add(predictionUnit.OriginalPredictionUnitGuid, regeneration.ActivationPeriod);
                    // A fresh RegenerationTreatment starts at int.MaxValue, so the first real one
                    // replaces it; the strict comparison keeps the earlier unit on ties.
                    if (regeneration.RegenerationPeriod < regenerationTreatment.RegenerationPeriod)
                        regenerationTreatment = regeneration;
                }
            }
            RegenerationSimulatorBase.AddPlantTreatmentsAndAdjuster(treatmentUnit, regenerationTreatment.RegenerationPeriod, regenerationTreatment.SoilPreparationPeriod, regenerationTreatment.SoilPreparationTreatments, regenerationTreatment.PlantTreatment, activationPeriods);
        }

        /// <summary>
        /// Runs regeneration for one prediction unit. Earlier soil preparation is looked up in the
        /// unit's own previous treatments, and the mean height and age are passed on to
        /// MakeTreeList. This overload adds no treatments to the treatment unit itself, only an
        /// adjuster for this unit's activation period.
        /// </summary>
        public void SimulateRegeneration(
          Forest.PredictionUnit predictionUnit,
          RegenerationSpecification specification,
          IList<double> yearsToStartPeriod,
          double? meanHeightMainSpecies = null,
          double? meanAge = null)
        {
            _yearsToStartPeriod = yearsToStartPeriod ?? new double[0];

            InitCommonVariables(specification);
            if (GroundPrepared == 0)
            {
                int period;
                var preparation = predictionUnit.PreviousTreatments.FindTreatment(TreatmentType.SoilPreparation | TreatmentType.Burning, out period);
                if (preparation != null && period >= 0 && period <= 1)
                {
                    GroundPrepared = 1;
                    _soilAlreadyPrepared = true;
                    if (preparation.TreatmentType == TreatmentType.Burning)
                        Burnt = 1;
                }
            }
            var regenerationTreatment = this.MakeTreeList(predictionUnit, 
                                                          specification.Breeding, 
                                                          meanHeightMainSpecies,
                                                          meanAge);
            var activationPeriods = new Dictionary<Guid, int>()
            {
                {
                    predictionUnit.OriginalPredictionUnitGuid,
                    regenerationTreatment.ActivationPeriod
                }
            };

            predictionUnit.TreatmentUnit.AddGrowthAdjuster(new PlantGrowthAdjuster(activationPeriods));
        }

        /// <summary>
        /// Derived classes build the sapling list and return the regeneration timing; the callers
        /// read its ActivationPeriod, RegenerationPeriod, SoilPreparationPeriod,
        /// SoilPreparationTreatments and PlantTreatment.
        /// </summary>
        protected abstract RegenerationTreatment MakeTreeList(Forest.PredictionUnit predictionUnit,
                                                              BreedingSettings breedingSetting,
                                                              double? meanHeightMainSpecies = null,
                                                              double? meanAgeFromInputData = null);

        /// <summary>
        /// Adds the derived class's saplings to the unit and then assigns ages, diameters, volumes
        /// and biomass. Under natural regeneration, by treatment or by regeneration type, every new
        /// sapling is marked Natural before it is added.
        /// </summary>
        protected void CreateAndInitializeSaplings(Forest.PredictionUnit predictionUnit,
                                                   BreedingSettings breedingSetting)
        {
            IList<Tree> saplingList = CreateSaplingList(predictionUnit, breedingSetting);
            if (RegenerationTreatmentType == TreatmentType.NaturalRegeneration ||
                RegenerationType == RegenerationType.NaturalRegeneration)
            {
                foreach (Tree sapling in saplingList)
                    sapling.TreeOrigin = TreeOrigin.Natural;
            }
            predictionUnit.Trees.AddSaplings(saplingList);

            CalculateSaplingAgesDiametersAndVolumes(predictionUnit, true);
        }

        protected abstract IList<Tree> CreateSaplingList(Forest.PredictionUnit predictionUnit,
                                                         BreedingSettings breedingSettings);

        /// <summary>
        /// Ages are assigned with a breeding calculator built from the current configuration and
        /// specification, so InitCommonVariables must have set Specification first.
        /// </summary>
        protected void CalculateSaplingAges(Forest.PredictionUnit predictionUnit)
        {
            var breedingCalculator = new BreedingEffectCalculator(this.Configuration, this.Specification);
            ProductionModel.AssignSaplingAge(predictionUnit, InitialSource.FromDatabase, breedingCalculator);
        }

        /// <summary>
        /// Ages, when requested, are assigned before diameters, volumes and biomass, which the
        /// production model assigns in that sequence.
        /// </summary>
        protected  void CalculateSaplingAgesDiametersAndVolumes(Forest.PredictionUnit predictionUnit, bool updateAges = true)
        {
            if (updateAges)
            {
                var breedingCalculator = new BreedingEffectCalculator(this.Configuration, this.Specification);
                ProductionModel.AssignSaplingAge(predictionUnit, InitialSource.FromDatabase, breedingCalculator);
            }
            ProductionModel.AssignSaplingDiameter(predictionUnit);
            ProductionModel.AssignPlantVolume(predictionUnit);
            ProductionModel.AssignBiomass(predictionUnit);
        }

        /// <summary>
        /// A growth adjuster that releases waiting saplings in their activation period. For each
        /// prediction unit whose stored activation period equals the current period, every
        /// WaitingSapling becomes a Sapling after treatment and its stems are copied to the
        /// residual when positive. The trees are then re-sorted and updated, and the result is true
        /// if any unit was handled. Clone is a MemberwiseClone, so clones share the
        /// activation-period dictionary.
        /// </summary>
        public class PlantGrowthAdjuster : TreatmentUnit.IGrowthAdjuster, ICloneable
        {
            private readonly Dictionary<Guid, int> _activationPeriods;

            public PlantGrowthAdjuster(Dictionary<Guid, int> activationPeriods)
            {
                _activationPeriods = activationPeriods;
            }

            public bool AdjustGrowth(TreatmentUnit treatmentUnit)
            {
                bool treatmentIsAdded = false;
                foreach (Forest.PredictionUnit predictionUnit in
                treatmentUnit.PredictionUnits)
                {
                    if (_activationPeriods.ContainsKey(predictionUnit.OriginalPredictionUnitGuid) &&
                        _activationPeriods[predictionUnit.OriginalPredictionUnitGuid] == treatmentUnit.CurrentPeriod)
                    {
                        foreach (Tree tree in predictionUnit.Trees)
                        {
                            if (tree.TreeCategory == TreeCategoryType.WaitingSapling)
                            {
                                tree.TreeCategoryResidual = TreeCategoryType.Sapling;
                                if ((double)tree.Stems > 0.0)
                                    tree.StemsResidual = tree.Stems;
                            }
                        }
                        predictionUnit.Trees.Sort(TreeCollection.SortType.After, false);
                        predictionUnit.Trees.UpdateAfter();
                        treatmentIsAdded = true;
                    }
                }
                return treatmentIsAdded;
            }

            /// <summary>
            /// The adjuster reports false here, so it is not marked as one that runs before
            /// treatments.
            /// </summary>
            public bool BeforeTreatment => false;

            public object Clone()
            {
                return this.MemberwiseClone();
            }
        }

        /// <summary>
        /// Carries the timing of one regeneration: periods, years and offsets for soil preparation
        /// and regeneration, the activation period and the treatments to register. int.MaxValue
        /// marks an unset period. The year and offset are computed lazily on first read and cached.
        /// </summary>
        protected class RegenerationTreatment : ICloneable
        {
            /// <summary>
            /// Filled on first read of RegenerationYearOffset; once set, later changes to
            /// HistoricRegenerationYear no longer affect it.
            /// </summary>
            public System.Nullable<double> _regenerationYearOffset;
            private System.Nullable<double> _regenerationYear;
            private readonly double _controlTableRegenerationYear;
            private Forest.PredictionUnit _pu;

            public SpeciesGroupCode SpeciesToPlant { get; set; }

            public int RegenerationPeriod { get; set; }

            public double YearsAfterPlantation { get; set; }

            public int SoilPreparationPeriod { get; set; }

            public double SoilPreparationYear { get; set; }

            public double SoilPreparationYearOffset { get; set; }

            public Treatment PlantTreatment { get; set; }

            public IList<Treatment> SoilPreparationTreatments { get; set; }

            public int ActivationPeriod { get; set; }

            public double? HistoricRegenerationYear { get; set; }

            public float PlantAge { get; set; }

            public int NoOfPlants { get; set; }
            
            /// <summary>
            /// Periods start at int.MaxValue so that any real treatment compares as earlier, and
            /// the activation period starts at 0.
            /// </summary>
            public RegenerationTreatment()
            {
                RegenerationPeriod = int.MaxValue;
                PlantTreatment = (Treatment)null;
                SoilPreparationPeriod = int.MaxValue;
                SoilPreparationTreatments = (IList<Treatment>)null;
                ActivationPeriod = 0;
                HistoricRegenerationYear = new double?();
                _regenerationYear = null;
            }

            public RegenerationTreatment(Forest.PredictionUnit pu, double controlTableRegenerationYear)
              : this()
            {
                _controlTableRegenerationYear = controlTableRegenerationYear;
                _pu = pu;
            }
                     
            public RegenerationTreatment(Forest.PredictionUnit pu, double controlTableRegenerationYear, int numberOfPlants, double yearsAfterPlantation, float plantAge, double? meanAgeFromRegister)
            : this(pu, controlTableRegenerationYear, plantAge, meanAgeFromRegister)
            {
                NoOfPlants = numberOfPlants;
                YearsAfterPlantation = yearsAfterPlantation;
            }

            /// <summary>
            /// Sets the historic regeneration year from the unit's previous treatments or the
            /// register age. A non-negative historic year places regeneration in period 0 at year
            /// 0.
            /// </summary>
            public RegenerationTreatment(Forest.PredictionUnit pu, double controlTableRegenerationYear, float plantAge, double? meanAgeFromRegister)
              : this(pu, controlTableRegenerationYear)
            {
                PlantAge = plantAge;
                SetHistoricRegenerationYear(meanAgeFromRegister, pu.TreatmentUnit.CurrentPeriod);

                var value = HistoricRegenerationYear;
                // The test is true only when a historic year exists and is zero or greater.
                if ((value ?? 0.0) >= 0.0 && value.HasValue)
                {
                    RegenerationPeriod = 0;
                    RegenerationYear = 0.0;
                }
            }

            /// <summary>
            /// Defaults on first read to the offset and is cached, so later offset changes leave it
            /// alone unless it is set directly.
            /// </summary>
            public double RegenerationYear
            {
                get
                {
                    if (!_regenerationYear.HasValue)
                        _regenerationYear = new double?(0.0 + RegenerationYearOffset);
                    return _regenerationYear.Value;
                }
                set
                {
                    _regenerationYear = new double?(value);
                }
            }

            /// <summary>
            /// Defaults to 0 for a historic regeneration and to the control-table year otherwise,
            /// evaluated once on first read.
            /// </summary>
            public double RegenerationYearOffset
            {
                get
                {
                    if (!_regenerationYearOffset.HasValue)
                        _regenerationYearOffset = new double?(GetRegenerationYear(_controlTableRegenerationYear));
                    return _regenerationYearOffset.Value;
                }
                set => _regenerationYearOffset = new double?(value);
            }

            public double GetRegenerationYear(double controlTableRegenerationYear)
            {
                return !HistoricRegenerationYear.HasValue ? controlTableRegenerationYear : 0.0;
            }

            /// <summary>
            /// Sets ActivationPeriod to RegenerationPeriod plus the periods spanned by the years
            /// after plantation plus the regeneration offset. In period 0 any non-negative historic
            /// year is subtracted, and a negative total means activation in the regeneration
            /// period. For example, 3 years plus an offset of 2 with a historic year of 8 gives -3,
            /// so activation falls in the regeneration period.
            /// </summary>
            public void CalculateActivationPeriod(int currentPeriod)
            {
                double numberOfYears = YearsAfterPlantation + RegenerationYearOffset;

                if (currentPeriod == 0)
                {
                    if (HistoricRegenerationYear.HasValue)
                        numberOfYears -= Math.Max(0.0, HistoricRegenerationYear.Value);
                }

                int periodsToActivation;
                if (numberOfYears < 0.0)
                {
                    periodsToActivation = 0;
                }
                else
                {
                    double year;
                    double yearOffset;
                    periodsToActivation = getNumberOfPeriods(numberOfYears, RegenerationPeriod, out year, out yearOffset);
                }
                ActivationPeriod = RegenerationPeriod + periodsToActivation;
            }

            public void SetHistoricRegenerationYear(double? meanAgeFromRegister, int currentPeriod)
            {
                HistoricRegenerationYear = CalculateHistoricRegeneratonYear(meanAgeFromRegister, currentPeriod);
            }

            /// <summary>
            /// A historic year exists only in period 0: a regeneration treatment found among the
            /// previous treatments is preferred, then the register mean age floored at 0; otherwise
            /// the result is null.
            /// </summary>
            public double? CalculateHistoricRegeneratonYear(double? meanAgeFromRegister, int currentPeriod)
            {
                double? historicYear = new double?();

                if (currentPeriod == 0)
                {
                    int historicRegenerationYear = getHistoricRegenerationYear();
                    if (historicRegenerationYear >= 0)
                        historicYear = new double?(historicRegenerationYear);
                    else if (meanAgeFromRegister.HasValue)
                        historicYear = new double?(Math.Max(meanAgeFromRegister.Value, 0.0));
                }
                return historicYear;
            }

            /// <summary>
            /// Finds the period index of a previous regeneration-type treatment. It returns -1 if
            /// none is found, or if a final felling is found at a smaller index. Otherwise the
            /// first regeneration-type treatment at that entry gives period × 5 minus its year
            /// offset, rounded by Convert.ToInt32; for example, period 2 with offset 3 gives 7.
            /// </summary>
            private int getHistoricRegenerationYear()
            {
                TreatmentCollection previousTreatments = _pu.PreviousTreatments;
                int period;
                if ((period = previousTreatments.Find(0, TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration)) >= 0)
                {
                    int futurePeriod = previousTreatments.Find(0, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
                    if (futurePeriod > -1 && period > futurePeriod)
                        return -1;
                    foreach (Treatment treatment in previousTreatments[0 - period])
                    {
                        if ((treatment.TreatmentType & (TreatmentType.NaturalRegeneration | TreatmentType.ExtensiveRegeneration | TreatmentType.Sowing | TreatmentType.Planting)) > TreatmentType.None)
                            return period * 5 - Convert.ToInt32(treatment.YearOffset);
                    }
                }
                return -1;
            }
            
            /// <summary>
            /// MemberwiseClone is shallow, so the copy shares PlantTreatment, the
            /// SoilPreparationTreatments list and the prediction unit with the original.
            /// </summary>
            public RegenerationTreatment Clone()
            {
                return (RegenerationTreatment)MemberwiseClone();
            }
            
            object ICloneable.Clone()
            {
                return Clone();
            }
        }
    }
}
