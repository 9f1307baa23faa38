/*
 * Simulates regeneration for prediction units: a subclass creates new sapling trees, and the
 * shared code here places them on the period timeline, fills in their earlier periods by scaling
 * back from current values, and schedules burning, soil preparation and planting or sowing
 * treatments. SimulateRegeneration stores the period lengths, reads the specification through
 * InitCommonVariables, then calls the abstract makeTreeList for each unit, whose return value is
 * that unit's activation period. Activation periods are kept by original GUID in a
 * PlantGrowthAdjuster, which turns waiting saplings into saplings when the treatment unit reaches
 * that period. GetAsinw separately evaluates a two-stage regression over site data, with optional
 * Gaussian noise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using static Teldevex.Heureka.DomainLayer.Forest.TreeCollection;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// Subclasses supply makeTreeList. The state fields below are per-call values set by
    /// InitCommonVariables, so an instance holds the values of the last specification it simulated.
    /// </summary>
    public abstract class RegenerationSimulatorBase : IRegenerationSimulator
    {
        /// <summary>
        /// Besides its regression use, a value of 1 makes InterpolateNewTrees add a Burning
        /// treatment in the soil preparation period.
        /// </summary>
        protected int Burnt { get; private set; }
        protected TreatmentModelControlTable Configuration { get; private set; }
        protected Production ProductionModel { get; private set; }
        /// <summary>
        /// Public and settable, but InitCommonVariables overwrites it from the specification on
        /// every SimulateRegeneration call. It becomes the extensive term in the natural
        /// regeneration regression and is stored in the plant treatment details.
        /// </summary>
        public bool Extensive { get; set; }

        /// <summary>
        /// When true, a unit with a historic regeneration still gets a plant treatment at offset 0
        /// plus its soil preparation treatments, instead of having its plant and soil preparation
        /// periods reported as Int32.MaxValue.
        /// </summary>
        public bool SaveInitialRegenerationTreatment { get; set; }

        /// <summary>
        /// Besides its regression use, a value of 1 makes InterpolateNewTrees add a SoilPreparation
        /// treatment in the soil preparation period.
        /// </summary>
        protected int GroundPrepared { get; private set; }

        /// <summary>
        /// Chooses between the natural regeneration and plantation regressions in GetAsinw; derived
        /// by getRegenerationType.
        /// </summary>
        protected RegenerationType RegenerationType { get; set; }

        protected TreatmentType RegenerationTreatmentType { get; set; }

        /// <summary>
        /// Also decides SiteIndexSpecies after makeTreeList: pine and contorta map to pine, every
        /// other species to spruce.
        /// </summary>
        protected SpeciesGroupCode SpeciesToPlant { get; set; }

        /// <summary>
        /// Plant count from the specification; the plantation regression uses it as 100 divided by
        /// its square root.
        /// </summary>
        protected int NoOfPlants { get; private set; }


        /// <summary>
        /// Seed tree count from the specification, used only by the natural regeneration regression
        /// after division by 100.
        /// </summary>
        private double _noOfSeedTrees;

        /// <summary>
        /// Drawn once per SimulateRegeneration(TreatmentUnit, ...) call to pick the breeding level
        /// that all its prediction units share.
        /// </summary>
        private readonly Random _random;

        /// <summary>
        /// Length in years of each coming period, indexed from the current period by the helpers
        /// below; past its end every period counts as 5 years. Replaced on each
        /// SimulateRegeneration call, with an empty array when null is passed.
        /// </summary>
        private IList<double> _yearsToStartPeriod = new List<double>();

        /// <summary>
        /// Source of the normally distributed term that GetAsinw adds when it is not deterministic.
        /// </summary>
        protected GaussRandom GaussRandom { get; private set; }

        protected IList<double> YearsToStartPeriod
        {
            get { return _yearsToStartPeriod; }
            set { _yearsToStartPeriod = value; }
        }

        /// <summary>
        /// Implemented by subclasses to create the sapling trees of one prediction unit. Returns
        /// the period in which they become active and reports, through the out parameters, the
        /// planting and soil preparation periods and treatments that SimulateRegeneration compares
        /// across units.
        /// </summary>
        protected abstract int makeTreeList(PredictionUnit predictionUnit,
                                            BreedingLevel breedingLevel,
                                            out int plantPeriod,
                                            out Treatment plantTreatment,
                                            out int soilPreparationPeriod,
                                            out IList<Treatment> soilPreparationTreatments);


        /// <summary>
        /// Picks the sapling calculator by breeding level. Without breeding it gets no species or
        /// production gain. With provenance gain it gets the configured provenance increase. Every
        /// other level uses the plantation increase for SpeciesToPlant, looked up at the calendar
        /// year of the current period. SpeciesToPlant must already be set by InitCommonVariables.
        /// </summary>
        protected MainSaplingCalculator GetMainSaplingCalculator(PredictionUnit predictionUnit,
                                                                 BreedingLevel breedingLevel)
        {
            switch (breedingLevel)
            {
                case BreedingLevel.None:
                    return new MainSaplingCalculator(predictionUnit,
                                                     predictionUnit.Trees.SaplingsOnly,
                                                     1600);
                case BreedingLevel.ProvenanceGain:
                    {
                        var increasedProduction = Configuration.BreedingSpecifications.IncreasedProductionProvenance;
                        return new MainSaplingCalculator(predictionUnit,
                                                         predictionUnit.Trees.SaplingsOnly,
                                                         1600,
                                                         this.SpeciesToPlant,
                                                         increasedProduction); 
                    }
                default:
                    {
                        var increasedProduction = Configuration.BreedingSpecifications.GetIncreasedProductionPlantation(
                            this.SpeciesToPlant, predictionUnit.TreatmentUnit.GetYear(predictionUnit.TreatmentUnit.CurrentPeriod));
                        return new MainSaplingCalculator(predictionUnit,
                                                         predictionUnit.Trees.SaplingsOnly,
                                                         1600,
                                                         this.SpeciesToPlant,
                                                         increasedProduction); 
                    }
            }
        }


        protected void SetCropTreeProbabilityFromResidualValue(PredictionUnit predictionUnit)
        {
            // Goes through the sapling-only view, so only saplings get their crop tree probability
            // set.
            predictionUnit.Trees.SaplingsOnly.SetCropTreeProbabilityFromResidualValue();
        }


        /// <summary>
        /// Stores the calculator's starting mean height and species age for the period only when
        /// the period lies inside the horizon; a period at or beyond MaxPeriod is ignored without
        /// error.
        /// </summary>
        protected void SetMainSaplingFunctionValues(PredictionUnit predictionUnit, int period, MainSaplingCalculator calculator)
        {
            if (period < predictionUnit.TreatmentUnit.MaxPeriod)
            {
                predictionUnit.SetMainSaplingFunctionMeanHeight(period, calculator.GetMeanHeightStart());
                predictionUnit.SetMainSaplingFunctionMeanAge(period, calculator.GetSpeciesAge());
            }
        }

        /// <summary>
        /// Coefficients indexed by term position in getRegenerationASINSLH, getPlantationASINSLH
        /// and GetAsinw; the last entry of each ASINW array scales the random term.
        /// </summary>
        private static readonly double[] _rejuvCoeffASINSLH = new[] { 2.01609, -0.0163, 0.1075, 0.0218, 0.2702, 0.7552, -0.1275, 0.15, 0.15, 0.203, -0.2775, 0.1596, 0.1888, -0.00619 };
        private static readonly double[] _plantCoeffASINSLH = new[] { 3.107, -0.0257, 0.2597, -0.15, 4.7901, 0.2, 0.1141, -0.0614, -0.3591, -0.0675, 0.076 };
        private static readonly double[] _rejuvCoeffASINW = new[] { -0.11, 1.671, -0.583, 0.22 };
        private static readonly double[] _plantCoeffASINW = new[] { -0.058, 1.38, -0.315, -0.031, 0.22 };

        /// <summary>
        /// Lookup read by getSiteIndexM3SK: the row is chosen from species, region and vegetation
        /// type, and the column from the site index band.
        /// </summary>
        private static readonly double[,] _siteIndexes = { { 1.1, 1.6, 1.19, 2.5, 3.1, 3.7, 4.4, 5.2, 6, 7.1, 0, 0, 0, 0 },
                                                         { 1.1, 1.6, 1.19, 2.5, 3.1, 3.7, 4.4, 5.2, 6, 7.1, 0, 0, 0, 0 },
                                                         { 1.4, 1.9, 2.4, 2.9, 3.6, 4.3, 5.1, 5.9, 6.8, 7.7, 8.8, 0, 0, 0 },
                                                         { 1.4, 2, 2.4, 3, 3.6, 4.2, 4.9, 5.5, 6.3, 7.1, 0, 0, 0, 0 },
                                                         { 1.4, 1.8, 2.3, 2.8, 3.3, 3.8, 4.3, 5, 0, 0, 0, 0, 0, 0 },
                                                         { 0, 0, 0, 3.6, 4.3, 5, 5.8, 6.6, 7.5, 8.4, 9.3, 10.4, 0, 0 },
                                                         { 1.5, 2, 2.6, 3.1, 3.8, 4.5, 5.3, 6.1, 7, 8, 0, 0, 0, 0 },
                                                         { 0, 0, 0, 3.6, 4.4, 5.2, 6, 6.9, 7.9, 9, 10.1, 11.3, 12.6, 13.9 } };

        /// <summary>
        /// Rejects a null configuration or production with ArgumentNullException. Flags start at
        /// zero or false until InitCommonVariables reads a specification.
        /// </summary>
        public RegenerationSimulatorBase(TreatmentModelControlTable configuration, Production production)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            if (production == null)
            {
                throw new ArgumentNullException("production");
            }

            NoOfPlants = 0;
            Burnt = 0;
            Extensive = false;
            GroundPrepared = 0;
            Configuration = configuration;
            this.ProductionModel = production;
            this.GaussRandom = new GaussRandom();
            _random = new Random();
        }

        /// <summary>
        /// Evaluates the first-stage regression, natural or plantation by RegenerationType, to get
        /// lm, then a quadratic in half of lm with the matching second-stage coefficients. Example
        /// with natural coefficients and lm = 2: -0.11 + 1.671 * 1 - 0.583 * 1 = 0.978, returned as
        /// 195.6 when deterministic. Non-deterministic calls add the last coefficient times one
        /// Gaussian draw before the factor 200. Uses the flags and seed tree count left by the last
        /// InitCommonVariables call.
        /// </summary>
        public double GetAsinw(PredictionUnit predictionUnit, bool deterministic)
        {
            double seedTrees = _noOfSeedTrees;
            SoilMoistureType moist = predictionUnit.SiteData.SoilMoistCode;
            // Extensive as a 0/1 term for the natural regeneration regression.
            int extens = Extensive ? 1 : 0;

            // Natural regeneration uses seed trees and extensive management; every other
            // regeneration type uses the plant count and type.
            double lm = RegenerationType == RegenerationType.NaturalRegeneration
                                ? getRegenerationASINSLH(predictionUnit, seedTrees, extens,
                                                         Burnt,
                                                         GroundPrepared)
                                : getPlantationASINSLH(predictionUnit,
                                                       RegenerationType, Burnt, GroundPrepared,
                                                       NoOfPlants);
            double[] coeffASINW = RegenerationType == RegenerationType.NaturalRegeneration ? _rejuvCoeffASINW : _plantCoeffASINW;
            double asinw = coeffASINW[0] + coeffASINW[1] * 0.5 * lm +
                           coeffASINW[2] * Math.Pow(0.5 * lm, 2);
            if (!deterministic)
            {
                // Length - 1 is index 3 for the natural array and index 4 for the plantation
                // array.
                asinw += coeffASINW[coeffASINW.Length - 1] * GaussRandom.nextDouble();
            }

            return 200.0 * asinw;
        }

        /// <summary>
        /// Planting maps by species: pine, contorta and spruce have their own plantation types, and
        /// every other species gets the deciduous plantation type. Sowing maps to Sown. Every other
        /// method, including an unknown one, maps to natural regeneration.
        /// </summary>
        public static RegenerationType getRegenerationType(SpeciesGroupCode speciesToPlant, RegenerationMethodCode regenerationMethod)
        {
            if (regenerationMethod == RegenerationMethodCode.Planting)
            {
                if (speciesToPlant == SpeciesGroupCode.Pine)
                {
                    return RegenerationType.PinePlantation;
                }
                if (speciesToPlant == SpeciesGroupCode.Contorta)
                {
                    return RegenerationType.ContortaPlantation;
                }
                return speciesToPlant == SpeciesGroupCode.Spruce ? RegenerationType.SprucePlantation : RegenerationType.DeciduousPlantation;
            }
            else if (regenerationMethod == RegenerationMethodCode.Sowing)
            {
                return RegenerationType.Sown;
            }
            else
            {
                return RegenerationType.NaturalRegeneration;
            }
        }

        /// <summary>
        /// Same method split as getRegenerationType without the species: any method other than
        /// planting or sowing gives NaturalRegeneration.
        /// </summary>
        public static TreatmentType getTreatmentType(RegenerationMethodCode regenerationMethod)
        {
            switch (regenerationMethod)
            {
                case RegenerationMethodCode.Planting:
                    return TreatmentType.Planting;
                case RegenerationMethodCode.Sowing:
                    return TreatmentType.Sowing;
                default:
                    return TreatmentType.NaturalRegeneration;
            }
        }

        /// <summary>
        /// Places a unit's already created saplings on the timeline and returns their activation
        /// period. At period 0 only, it first looks for a historic regeneration in the treatment
        /// record, or else in the register mean age. Without one, it derives planting and soil
        /// preparation delays from the latest final felling and builds the plant treatment. It then
        /// fills the periods between planting and activation by scaling back from current values,
        /// copies current values into the activation period, zeroes the periods up to planting and
        /// recomputes growth.
        /// </summary>
        protected int InterpolateNewTrees(PredictionUnit predictionUnit,
                                          double yearsAfterPlantation,
                                          int numberOfPlants,
                                          out int plantPeriod,
                                          out Treatment plantTreatment,
                                          out int soilPreparationPeriod,
                                          out IList<Treatment> soilPreparationTreatments,
                                          int? plotId,
                                          BreedingLevel breedingLevel,
                                          double? meanAgeFromRegister = null)
        {
            // Only sapling trees are rewritten, and every loop below skips trees with
            // DatabaseOrigin set, so those trees keep their values.
            var trees = predictionUnit.Trees.SaplingsOnly;
            int currentPeriod = predictionUnit.TreatmentUnit.CurrentPeriod;
            int regenerationYear = Configuration.RegenerationYear;
            var soilPreparationYear = Configuration.SoilPreparationYear;

            // Defaults for a unit with a historic regeneration: plant period 0 and no treatments,
            // unless SaveInitialRegenerationTreatment or the no-history branch changes them.
            plantPeriod = 0;
            soilPreparationPeriod = 0;
            plantTreatment = null;
            soilPreparationTreatments = null;

            // -1 means no historic regeneration. A register mean age is used only when the
            // treatment record gives none, and it is clamped to at least 0, so it always counts as
            // found.
            double yearsSinceHistoricRegeneration = -1;
            if (currentPeriod == 0)
            {
                yearsSinceHistoricRegeneration = getHistoricRegenerationYear(predictionUnit.Treatments);
                if (yearsSinceHistoricRegeneration < 0 && meanAgeFromRegister.HasValue)
                {
                    yearsSinceHistoricRegeneration = Math.Max(meanAgeFromRegister.Value, 0);
                }
            }
            bool historicRegenerationFound = yearsSinceHistoricRegeneration > -1;

            // Years from the treatment unit's current year until planting and soil preparation may
            // start. They stay 0 when no final felling is found or when the waiting time has
            // already passed.
            double waitingInitiatingPlanting = 0;
            double waitingInitiatingSoilPreparation = 0;
            double yearsSincePeriodStartToSoilPrep = 0;

            if (!historicRegenerationFound)
            {
                // Only a non-negative result from Find is used; currentPeriod minus it indexes the
                // period whose treatments are scanned for the first final felling.
                int finalFellingPeriods =
                    predictionUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
                if (finalFellingPeriods >= 0)
                {
                    foreach (Treatment treatment in predictionUnit.Treatments[currentPeriod - finalFellingPeriods])
                    {
                        if ((treatment.TreatmentType &
                             (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees)) > 0)
                        {
                            // Example: a felling that started 2 years before TreatmentUnit.Year,
                            // with RegenerationYear 3, leaves 1 year of waiting for planting. With
                            // SoilPreparationYear 1, the soil preparation wait stays 0 because
                            // that moment has already passed.
                            double offset = treatment.YearOffset;
                            double startOfFinalFelling = predictionUnit.TreatmentUnit.GetYear(
                                currentPeriod - finalFellingPeriods) + offset;
                            double waitingPeriodPlanting = startOfFinalFelling + regenerationYear;
                            if (waitingPeriodPlanting > predictionUnit.TreatmentUnit.Year)
                            {
                                waitingInitiatingPlanting = waitingPeriodPlanting - predictionUnit.TreatmentUnit.Year;
                            }
                            double waitingPeriodSoilPreparation = startOfFinalFelling + soilPreparationYear;
                            if (waitingPeriodSoilPreparation > predictionUnit.TreatmentUnit.Year)
                            {
                                waitingInitiatingSoilPreparation = waitingPeriodSoilPreparation -
                                                                   predictionUnit.TreatmentUnit.Year;
                            }
                            // Only the first matching treatment in that period sets the waiting
                            // times.
                            break;
                        }
                    }
                }

                // Converts the waiting years into whole periods ahead and keeps the leftover years
                // as the treatment's offset within that period. Example with period lengths
                // [3,5,5] from the current period and a 4-year wait: the running sums 3 then 8
                // pass 4 at the second period, so plantAt is 1 and the offset is 4 - 3 = 1 year.
                int plantAt = getNumberOfPeriods(_yearsToStartPeriod, waitingInitiatingPlanting, currentPeriod);
                double yearsSincePeriodStartToPlantation = waitingInitiatingPlanting -
                                                           getNumberOfYears(_yearsToStartPeriod, plantAt, currentPeriod);
                plantTreatment =
                    new Treatment(RegenerationTreatmentType, yearsSincePeriodStartToPlantation,
                                  new Treatment.RegenerationTreatmentDetails(RegenerationType, Extensive, numberOfPlants,
                                                                   SpeciesToPlant, plotId, breedingLevel));
                plantPeriod = currentPeriod + plantAt;

                // Same conversion for soil preparation: soilPreparationPeriod is the absolute
                // period and yearsSincePeriodStartToSoilPrep the offset inside it.
                int soilPrepAt = getNumberOfPeriods(_yearsToStartPeriod, waitingInitiatingSoilPreparation,
                                                    currentPeriod);
                soilPreparationPeriod = currentPeriod + getNumberOfPeriods(_yearsToStartPeriod,
                                                                           waitingInitiatingSoilPreparation,
                                                                           currentPeriod);
                yearsSincePeriodStartToSoilPrep = waitingInitiatingSoilPreparation -
                                                  getNumberOfYears(_yearsToStartPeriod, soilPrepAt, currentPeriod);
            }
            else if (SaveInitialRegenerationTreatment)
            {
                // With a historic regeneration and SaveInitialRegenerationTreatment, the plant
                // treatment is still created, at offset 0 and with plantPeriod left at 0.
                plantTreatment =
                    new Treatment(RegenerationTreatmentType, 0,
                                  new Treatment.RegenerationTreatmentDetails(RegenerationType, Extensive, numberOfPlants,
                                                                   SpeciesToPlant, plotId, breedingLevel));
            }

            // Activation comes yearsAfterPlantation years after planting. Without history the
            // regeneration waiting time is added; with history the years already passed are
            // subtracted inside getActivationPeriod. numberOfYearsToInterpolate is the span from
            // planting to activation, extended by the historic years, and interpolateTrees scales
            // against it as the total.
            int activationPeriod = getActivationPeriod(yearsAfterPlantation, historicRegenerationFound ? 0 : regenerationYear, currentPeriod, Math.Max(0, yearsSinceHistoricRegeneration));
            double numberOfYearsToInterpolate = getNumberOfYears(_yearsToStartPeriod, activationPeriod - plantPeriod, plantPeriod);
            if (historicRegenerationFound)
            {
                numberOfYearsToInterpolate += yearsSinceHistoricRegeneration;
            }

            // Activation is never earlier than planting.
            if (activationPeriod < plantPeriod)
            {
                activationPeriod = plantPeriod;
            }
            // Interpolation stops at the horizon. Periods from min(MaxPeriod, activation) - 1 down
            // to plantPeriod + 1 each get values scaled by their years since planting against the
            // total span. Example with plantPeriod 0, activation 3, equal 5-year periods and no
            // history: the total is 15, and periods 2 and 1 get 10 and 5 years.
            int lastPeriod = Math.Min(predictionUnit.TreatmentUnit.MaxPeriod, activationPeriod);
            for (int i = lastPeriod - 1; i > plantPeriod; i--)
            {
                // Years from planting to period i, plus any historic years, place that period
                // within the span.
                double realNumberOfYearsInterpolated = getNumberOfYears(_yearsToStartPeriod, i - plantPeriod, plantPeriod);
                if (historicRegenerationFound)
                {
                    realNumberOfYearsInterpolated += yearsSinceHistoricRegeneration;
                }
                interpolateTrees(trees, currentPeriod, i, numberOfYearsToInterpolate, realNumberOfYearsInterpolated, TreeCategoryType.WaitingSapling);
            }
            // Copies current-period values into the activation period before period 0 may be
            // overwritten below, since every copy reads from currentPeriod.
            setTreeValuesInActivationPeriod(predictionUnit, currentPeriod, activationPeriod, TreeCategoryType.WaitingSapling, TreeCategoryType.Sapling);

            // At period 0 with a historic regeneration, the current period itself becomes the
            // backdated start point, aged by the historic years. This runs after the copies above
            // because it overwrites the period they read from.
            if (currentPeriod == 0 && historicRegenerationFound)
            {
                double realNumberOfYearsInterpolated = yearsSinceHistoricRegeneration;
                interpolateTrees(trees, currentPeriod, 0, numberOfYearsToInterpolate, realNumberOfYearsInterpolated, TreeCategoryType.WaitingSapling);
            }
            else
            {
                // When planting and activation share a period, zeroing stops one period earlier,
                // so the values just copied into the activation period survive.
                int tempPeriod = plantPeriod;
                if (tempPeriod == activationPeriod)
                {
                    tempPeriod--;
                }
                // The MaxPeriod bound keeps zeroing inside the horizon even when planting lies
                // beyond it.
                for (int i = 0; i <= tempPeriod && i < predictionUnit.TreatmentUnit.MaxPeriod; i++)
                {
                    // Periods up to and including the current one are marked WaitingIncrement, and
                    // later ones Regeneration. For the residual category, the current period
                    // itself already counts as Regeneration.
                    var incrementCat = (i <= currentPeriod) ? TreeCategoryType.WaitingIncrement : TreeCategoryType.Regeneration;
                    var catResidual = (i < currentPeriod) ? TreeCategoryType.WaitingIncrement : TreeCategoryType.Regeneration;
                    for (int j = 0; j < trees.Count; j++)
                    {
                        Tree t = trees[j];
                        if (!t.DatabaseOrigin)
                        {
                            setTreePeriodValuesToZero(i, t, incrementCat, catResidual);
                        }
                    }
                }
            }
            // Growth is recomputed from the newly written diameters and heights before the unit's
            // after-state is refreshed.
            assignGrowth(predictionUnit, lastPeriod, trees);
            predictionUnit.UpdateAfter(null);

            // Soil preparation and plant treatments are added to the prediction unit only when
            // planting falls inside the horizon; otherwise the returned list stays empty. Burning
            // and soil preparation share the same period and offset.
            if (!historicRegenerationFound || SaveInitialRegenerationTreatment)
            {
                soilPreparationTreatments = new List<Treatment>();
                if (plantPeriod < predictionUnit.TreatmentUnit.MaxPeriod)
                {
                    if (Burnt == 1)
                    {
                        var soilPrepTreatment = new Treatment(TreatmentType.Burning, yearsSincePeriodStartToSoilPrep);
                        predictionUnit.Treatments.Add(soilPreparationPeriod, soilPrepTreatment);
                        soilPreparationTreatments.Add(soilPrepTreatment);
                    }

                    if (GroundPrepared == 1)
                    {
                        var groundPrepTreatment = new Treatment(TreatmentType.SoilPreparation, yearsSincePeriodStartToSoilPrep);
                        predictionUnit.Treatments.Add(soilPreparationPeriod, groundPrepTreatment);
                        soilPreparationTreatments.Add(groundPrepTreatment);
                    }

                    predictionUnit.Treatments.Add(plantPeriod, plantTreatment);
                }
            }
            else
            {
                // With a historic regeneration and no saved treatment, Int32.MaxValue marks that
                // this unit has no plant or soil preparation period, so SimulateRegeneration never
                // picks it as the earliest.
                plantPeriod = Int32.MaxValue;
                soilPreparationPeriod = Int32.MaxValue;
            }
            return activationPeriod;
        }

        /// <summary>
        /// Growth in period i is the change from i to i + 1 in diameter and height. The bound
        /// min(lastPeriod, MaxPeriod - 1) keeps i + 1 below MaxPeriod. Example: with lastPeriod 2,
        /// diameters 0, 0, 4 give growth 0 then 4.
        /// </summary>
        private void assignGrowth(PredictionUnit predictionUnit, int lastPeriod, InnerTreeCollection trees)
        {
            for (int i = 0; i < Math.Min(lastPeriod, predictionUnit.TreatmentUnit.MaxPeriod - 1); i++)
            {
                for (int j = 0; j < trees.Count; j++)
                {
                    Tree t = trees[j];
                    if (!t.DatabaseOrigin)
                    {
                        t.GrowthArray[i] = t.DiameterArray[i + 1] - t.DiameterArray[i];
                        t.HeightGrowthArray[i] = t.HeightArray[i + 1] - t.HeightArray[i];
                    }
                }
            }
        }

        /// <summary>
        /// Blanks one period of a tree before planting: size, ages, stems, mortality and diameter
        /// go to zero, basal area is refreshed after the diameter is set, and the given categories
        /// mark the period as waiting or regeneration.
        /// </summary>
        private void setTreePeriodValuesToZero(int period, Tree t, TreeCategoryType cat, TreeCategoryType resCat)
        {
            t.VolumeArray[period] = 0f;
            t.HeightArray[period] = 0f;
            t.CalculationAgeBHArray[period] = 0f;
            t.BiologicalAgeBHArray[period] = 0f;
            t.AgeBHArray[period] = 0f;
            t.SetStems(period, 0f);
            t.SetStemsResidual(period, 0f);
            t.MortalityArray[period] = 0f;
            t.DiameterArray[period] = 0f;
            t.UpdateBasalArea(period);
            t.TreeCategoryArray[period] = cat;
            t.TreeCategoryResidualArray[period] = resCat;
        }

        /// <summary>
        /// Acts only when activation lies inside the horizon. Each tree takes the given wait
        /// category while its residual category is the active one, and residual stems take the full
        /// current stem count.
        /// </summary>
        private void setTreeValuesInActivationPeriod(PredictionUnit predictionUnit, int currentPeriod, int activationPeriod, TreeCategoryType waitCategory, TreeCategoryType category)
        {
            var trees = predictionUnit.Trees.SaplingsOnly;
            if (activationPeriod < predictionUnit.TreatmentUnit.MaxPeriod)
            {
                for (int j = 0; j < trees.Count; j++)
                {
                    Tree t = trees[j];
                    if (!t.DatabaseOrigin)
                    {
                        t.VolumeArray[activationPeriod] = t.VolumeArray[currentPeriod];
                        t.HeightArray[activationPeriod] = t.HeightArray[currentPeriod];
                        t.CalculationAgeBHArray[activationPeriod] = t.CalculationAgeBHArray[currentPeriod];
                        t.BiologicalAgeBHArray[activationPeriod] = t.BiologicalAgeBHArray[currentPeriod];
                        t.AgeBHArray[activationPeriod] = t.AgeBHArray[currentPeriod];
                        t.MortalityArray[activationPeriod] = t.MortalityArray[currentPeriod];
                        t.SetStems(activationPeriod, t.StemsArray[currentPeriod]);
                        t.SetStemsResidual(activationPeriod, t.StemsArray[currentPeriod]);
                        t.TreeCategoryArray[activationPeriod] = waitCategory;
                        t.TreeCategoryResidualArray[activationPeriod] = category;
                        t.TreeTypeArray[activationPeriod] = t.TreeTypeArray[currentPeriod];
                        t.TreeTypeResidualArray[activationPeriod] = t.TreeTypeResidualArray[currentPeriod];
                        t.GrowthArray[activationPeriod] = t.GrowthArray[currentPeriod];
                        t.HeightGrowthArray[activationPeriod] = t.HeightGrowthArray[currentPeriod];
                        t.DiameterArray[activationPeriod] = t.DiameterArray[currentPeriod];
                        t.UpdateBasalArea(activationPeriod);
                    }
                }
            }
        }

        /// <summary>
        /// Backdates period i by shrinking current values, with left = total minus the years to
        /// period i. A tree younger than the total but older than left gets both factors equal to 1
        /// - left/AgeTotal. A tree at least as old as the total gets a height factor of years/total
        /// and a volume factor of 1/2^(left/5). Any other tree gets 0. Example: with total 10 and
        /// the period at 5 years, AgeTotal 8 gives 0.375, while AgeTotal 12 gives 0.5 for both.
        /// </summary>
        private static void interpolateTrees(InnerTreeCollection trees,
                                             int currentPeriod,
                                             int i,
                                             double totalNoOfYearsToInterpolate,
                                             double noOfYearsToInterpolatedPeriod, TreeCategoryType waitCategory)
        {
            var noOfYearsLeft = totalNoOfYearsToInterpolate - noOfYearsToInterpolatedPeriod;

            if (noOfYearsLeft == 0)
            {
                return; // No interpolation to be done!
            }

            for (int j = 0; j < trees.Count; j++)
            {
                Tree t = trees[j];
                if (!t.DatabaseOrigin)
                {
                    float v_fac = 0f;
                    float t_fac = 0f;

                    float tot_time_left = (float)noOfYearsLeft;

                    if (t.AgeTotal < totalNoOfYearsToInterpolate)
                    {
                        if (t.AgeTotal > noOfYearsLeft)
                        {
                            v_fac = 1.0f - tot_time_left / t.AgeTotal;
                            t_fac = v_fac;
                        }
                    }
                    else
                    {
                        v_fac = (float)(noOfYearsToInterpolatedPeriod / totalNoOfYearsToInterpolate);
                        t_fac = (float)(1 / Math.Pow(2, noOfYearsLeft / 5));
                    }

                    t.VolumeArray[i] = t.VolumeArray[currentPeriod] * t_fac;
                    // Ages drop by the remaining years but never below 0.
                    t.BiologicalAgeBHArray[i] = Math.Max(t.BiologicalAgeBHArray[currentPeriod] - tot_time_left, 0f);
                    t.AgeBHArray[i] = Math.Max(t.AgeBHArray[currentPeriod] - tot_time_left, 0f);
                    t.HeightArray[i] = t.HeightArray[currentPeriod] * v_fac;
                    // Diameter and CalculationAgeBH are kept only when the backdated height is 13
                    // or more; shorter trees get 0 for both.
                    if (t.HeightArray[i] >= 13)
                    {
                        t.DiameterArray[i] = t.DiameterArray[currentPeriod] * v_fac;
                        t.CalculationAgeBHArray[i] = Math.Max(t.CalculationAgeBHArray[currentPeriod] - tot_time_left, 0f);
                    }
                    else
                    {
                        t.DiameterArray[i] = 0f;
                        t.CalculationAgeBHArray[i] = 0f;
                    }
                    // Stem count is not scaled: each backdated period keeps the current stems,
                    // with residual stems equal to them and zero mortality.
                    t.SetStems(i, t.StemsArray[currentPeriod]);
                    t.SetStemsResidual(i, t.StemsArray[i]);
                    t.TreeCategoryArray[i] = waitCategory;
                    t.TreeCategoryResidualArray[i] = waitCategory;
                    t.TreeTypeArray[i] = t.TreeTypeArray[currentPeriod];
                    t.TreeTypeResidualArray[i] = t.TreeTypeResidualArray[currentPeriod];
                    t.MortalityArray[i] = 0;
                    t.UpdateBasalArea(i);
                }
            }
        }

        /// <summary>
        /// Converts yearsAfterPlantation plus a non-negative waitingTime, less the historic years
        /// when at period 0, into an absolute period. Example with period lengths [3,5,5,5] from
        /// period 0: 10 + 2 = 12 years, and the sums 3, 8, 13 pass 12 at the third entry, so
        /// activation is period 2. A negative total activates in the current period.
        /// </summary>
        protected int getActivationPeriod(double yearsAfterPlantation, int waitingTime, int currentPeriod, double yearsSinceHistoricRegeneration)
        {
            int activationPeriod = 0;
            if (waitingTime < 0)
            {
                waitingTime = 0;
            }
            double surviveYears = yearsAfterPlantation + waitingTime;
            if (currentPeriod == 0)
            {
                surviveYears -= Math.Max(0, yearsSinceHistoricRegeneration);
            }
            if (surviveYears < 0)
            {
                activationPeriod = 0;
            }
            else
            {
                activationPeriod = getNumberOfPeriods(_yearsToStartPeriod, surviveYears,
                                                      currentPeriod);
            }
            return activationPeriod + currentPeriod;
        }

        /// <summary>
        /// Returns the index, counted from startPeriod, at which the running sum of period lengths
        /// first exceeds numberOfYears; a sum exactly equal counts as a full period. Past the list,
        /// each further period is 5 years, truncated. Examples with [3,5,5] from 0: 6 years give 1,
        /// 8 years give 2, and 20 years give 3 + (int)(7/5) = 4. A start beyond the list gives
        /// numberOfYears / 5 truncated.
        /// </summary>
        protected static int getNumberOfPeriods(IList<double> yearsToStartPeriod, double numberOfYears,
                                                int startPeriod)
        {
            if (startPeriod >= yearsToStartPeriod.Count)
            {
                return (int)(numberOfYears / 5.0);
            }
            double sum = 0;
            int i;
            for (i = startPeriod; i < yearsToStartPeriod.Count; i++)
            {
                sum += yearsToStartPeriod[i];
                if (sum > numberOfYears)
                {
                    return i - startPeriod;
                }
            }
            int numberOfPeriods = Math.Max(0, yearsToStartPeriod.Count - startPeriod) + (int)((numberOfYears - sum) / 5.0);
            return numberOfPeriods;
        }

        /// <summary>
        /// Inverse of getNumberOfPeriods: sums the lengths of numberOfPeriods periods from
        /// startPeriod, using 5 for each period past the list. Examples with [3,5,5] from 0: 2
        /// periods give 8, 5 periods give 23, and zero periods give 0.
        /// </summary>
        protected static double getNumberOfYears(IList<double> yearsToStartPeriod, int numberOfPeriods, int startPeriod)
        {
            if (startPeriod >= yearsToStartPeriod.Count)
            {
                return numberOfPeriods * 5;
            }
            double sum = 0;
            for (int j = startPeriod; j < startPeriod + numberOfPeriods; j++)
            {
                if (j < yearsToStartPeriod.Count)
                {
                    sum += yearsToStartPeriod[j];
                }
                else
                {
                    sum += 5;
                }
            }
            return sum;
        }

        /// <summary>
        /// Returns a year count that the caller uses as time since the last planting, natural
        /// regeneration or sowing found from period 0 in the record. It returns -1 when none is
        /// found, or when a final felling is found at a smaller value than that regeneration.
        /// Find's result is negated to index the record, and the years are the found value times 5
        /// less the treatment's YearOffset. Example: a found value of 2 and an offset of 3 give 7.
        /// </summary>
        private int getHistoricRegenerationYear(TreatmentCollection treatments)
        {
            int regenPeriod =
                treatments.Find(0,
                                TreatmentType.Planting | TreatmentType.NaturalRegeneration |
                                TreatmentType.Sowing);
            if (regenPeriod >= 0)
            {
                int finalFellingPeriods =
                    treatments.Find(0,
                                    TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
                if (finalFellingPeriods > -1 && regenPeriod > finalFellingPeriods)
                {
                    return -1;
                }
                Treatment[] treatmentList = treatments[-regenPeriod];
                foreach (Treatment treatment in treatmentList)
                {
                    if ((treatment.TreatmentType &
                         (TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing)) >
                        0)
                    {
                        int regenerationYear = regenPeriod * 5 - Convert.ToInt32(treatment.YearOffset);
                        return regenerationYear;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Maps the table value from getSiteIndexM3SK to a class from 8 down to 1 by upper bounds.
        /// For example, 3.1 exceeds 2.97 but not 3.93, giving 5; values above 9.24 give 1.
        /// </summary>
        private double getJonsonIndex(PredictionUnit predictionUnit)
        {
            double siteIndex = getSiteIndexM3SK(predictionUnit);
            if (siteIndex > 0 && siteIndex <= 1.57)
            {
                return 8;
            }
            if (siteIndex <= 2.18)
            {
                return 7;
            }
            if (siteIndex <= 2.97)
            {
                return 6;
            }
            if (siteIndex <= 3.93)
            {
                return 5;
            }
            if (siteIndex <= 5.24)
            {
                return 4;
            }
            if (siteIndex <= 6.99)
            {
                return 3;
            }
            return siteIndex <= 9.24 ? 2 : 1;
        }

        /// <summary>
        /// Linear plantation regression over altitude (in the southern section only), section, a
        /// fixed exposition of 2.5, a latitude term, soil preparation, burning, the class from
        /// getJonsonIndex, plant spacing, and sowing and spruce dummies. Example: 2500 plants give
        /// ps = 100 / 50 = 2.
        /// </summary>
        private double getPlantationASINSLH(PredictionUnit predictionUnit,
                                            RegenerationType fyType,
                                            int burnt,
                                            int groundPrepared,
                                            double noOfPlants)
        {
            double height = predictionUnit.SiteData.Altitude / 100;
            int section = predictionUnit.SiteData.PartOfSweden == PartOfSweden.South ? 1 : 0;
            double exposition = 2.5;
            // Example: latitude 60 gives (666.6 - 605) / 5 = 12.32, which enters as 1 / (12.32 +
            // 5).
            double th = (predictionUnit.SiteData.Latitude * 11.11 - 605) / 5.0;
            double jon = getJonsonIndex(predictionUnit);
            int sow = fyType == RegenerationType.Sown ? 1 : 0;
            int spruce = fyType == RegenerationType.SprucePlantation ? 1 : 0;
            double ps = 100 / Math.Sqrt(noOfPlants);
            double asinw = _plantCoeffASINSLH[0]
                           + _plantCoeffASINSLH[1] * height * section
                           + _plantCoeffASINSLH[2] * section
                           + _plantCoeffASINSLH[3] * exposition
                           + _plantCoeffASINSLH[4] * (1 / (th + 5))
                           + _plantCoeffASINSLH[5] * groundPrepared
                           + _plantCoeffASINSLH[6] * burnt
                           + _plantCoeffASINSLH[7] * jon
                           + _plantCoeffASINSLH[8] * ps
                           + _plantCoeffASINSLH[9] * sow
                           + _plantCoeffASINSLH[10] * spruce;

            return asinw;
        }

        /// <summary>
        /// Linear natural regeneration regression. Its terms are altitude squared in the south,
        /// moisture dummies, Gotland, a group of counties, soil preparation with an extra term on
        /// mesic soil, burning, extensive management, seed trees, plot area, and the latitude term,
        /// which is also multiplied by the dry-soil dummy.
        /// </summary>
        private double getRegenerationASINSLH(PredictionUnit predictionUnit,
                                              double seedTrees,
                                              int extensive,
                                              int burnt,
                                              int groundPrepared)
        {
            double height = predictionUnit.SiteData.Altitude / 100;
            int section = predictionUnit.SiteData.PartOfSweden == PartOfSweden.South ? 1 : 0;
            double th = (predictionUnit.SiteData.Latitude * 11.11 - 605) / 5.0;
            int dry = predictionUnit.SiteData.SoilMoistCode == SoilMoistureType.Dry ? 1 : 0;
            int wet = predictionUnit.SiteData.SoilMoistCode == SoilMoistureType.Wet ? 1 : 0;
            int gotland = predictionUnit.SiteData.Gotland ? 1 : 0;
            int trs = predictionUnit.SiteData.County == CountyCode.ZJamtland
                      || predictionUnit.SiteData.County == CountyCode.YAngermanland
                      || predictionUnit.SiteData.County == CountyCode.YMedelpad
                      || predictionUnit.SiteData.County == CountyCode.XHalsingland
                      || predictionUnit.SiteData.County == CountyCode.XGavleborg
                      || predictionUnit.SiteData.County == CountyCode.S ? 1 : 0;
            int mesic = predictionUnit.SiteData.SoilMoistCode == SoilMoistureType.Mesic ? 1 : 0;
            // Example: a plot area of 0 gives 1, and an area of 1 gives 0.5.
            double plotSizeFunction = 1 / (predictionUnit.PlotArea + 1);
            // Seed trees enter in hundreds: 50 becomes 0.5.
            seedTrees /= 100;


            double asinw = _rejuvCoeffASINSLH[0]
                           + _rejuvCoeffASINSLH[1] * height * height * section
                           + _rejuvCoeffASINSLH[2] * section
                           + _rejuvCoeffASINSLH[3] * th * dry
                           + _rejuvCoeffASINSLH[4] * wet
                           + _rejuvCoeffASINSLH[5] * gotland
                           + _rejuvCoeffASINSLH[6] * trs
                           + _rejuvCoeffASINSLH[7] * groundPrepared * mesic
                           + _rejuvCoeffASINSLH[8] * groundPrepared
                           + _rejuvCoeffASINSLH[9] * burnt
                           + _rejuvCoeffASINSLH[10] * extensive
                           + _rejuvCoeffASINSLH[11] * seedTrees
                           + _rejuvCoeffASINSLH[12] * plotSizeFunction
                           + _rejuvCoeffASINSLH[13] * th;

            return asinw;
        }


        /// <summary>
        /// Selects the table row: a pine site index species uses rows 0 to 2, chosen by southern
        /// altitude over 200 and by vegetation type. Other species use rows 3 and 4 in the south, 5
        /// and 6 in the middle, and 7 elsewhere. The column comes from SiteIndex in 2-unit bands
        /// above 11, up to column 13 above 35; for example, 18 gives column 4.
        /// </summary>
        private double getSiteIndexM3SK(PredictionUnit predictionUnit)
        {
            int fn = 0;
            int vs = 0;
            if (predictionUnit.After.SiteIndexSpecies == SpeciesGroupCode.Pine)
            {
                if (predictionUnit.SiteData.PartOfSweden == PartOfSweden.South
                    && predictionUnit.SiteData.Altitude > 200)
                {
                    fn = 0;
                }
                else if (predictionUnit.After.VegetationType >= VegetationType.FellTypeAlpineDryHeatherRock)
                {
                    fn = 1;
                }
                else
                {
                    fn = 2;
                }
            }
            else if (predictionUnit.SiteData.PartOfSweden == PartOfSweden.South)
            {
                if (predictionUnit.After.VegetationType >= VegetationType.DryrOvergangTyp)
                {
                    fn = 3;
                }
                else
                {
                    fn = 4;
                }
            }
            else if (predictionUnit.SiteData.PartOfSweden == PartOfSweden.Middle)
            {
                if (predictionUnit.After.VegetationType >= VegetationType.DryrOvergangTyp)
                {
                    fn = 5;
                }
                else
                {
                    fn = 6;
                }
            }
            else
            {
                fn = 7;
            }

            double si = predictionUnit.After.SiteIndex;
            if (si <= 11)
            {
                vs = 0;
            }
            else if (si <= 13)
            {
                vs = 1;
            }
            else if (si <= 15)
            {
                vs = 2;
            }
            else if (si <= 17)
            {
                vs = 3;
            }
            else if (si <= 19)
            {
                vs = 4;
            }
            else if (si <= 21)
            {
                vs = 5;
            }
            else if (si <= 23)
            {
                vs = 6;
            }
            else if (si <= 25)
            {
                vs = 7;
            }
            else if (si <= 27)
            {
                vs = 8;
            }
            else if (si <= 29)
            {
                vs = 9;
            }
            else if (si <= 31)
            {
                vs = 10;
            }
            else if (si <= 33)
            {
                vs = 11;
            }
            else if (si <= 35)
            {
                vs = 12;
            }
            else
            {
                vs = 13;
            }

            return _siteIndexes[fn, vs];
        }


        /// <summary>
        /// Both SimulateRegeneration overloads call this before makeTreeList, so the fields that
        /// the regressions and InterpolateNewTrees read reflect the current specification.
        /// </summary>
        protected virtual void InitCommonVariables(RegenerationSpecification specification)
        {
            SpeciesToPlant = specification.SpeciesToPlant;
            // Burnt and GroundPrepared are 0/1 flags used directly as regression dummies.
            // GroundPrepared is 1 only when the soil preparation method is soil scarification.
            Burnt = specification.SoilPreparationMethod == SoilPreparationTreatmentCode.ControlledBurning ? 1 : 0;
            GroundPrepared = specification.SoilPreparationMethod == SoilPreparationTreatmentCode.SoilScarification ? 1 : 0;
            // Derived from both species and method, while the treatment type depends on the method
            // alone.
            RegenerationType = getRegenerationType(specification.SpeciesToPlant, specification.RegenerationMethod);
            RegenerationTreatmentType = getTreatmentType(specification.RegenerationMethod);
            NoOfPlants = specification.NoOfPlants;
            Extensive = specification.Extensive;
            _noOfSeedTrees = specification.NoOfSeedTrees;
        }

        /// <summary>
        /// Adds soil preparation and plant treatments to the treatment unit, and refreshes its
        /// after-state, only when the plant period lies inside the horizon; the growth adjuster is
        /// added in every case.
        /// </summary>
        protected static void AddPlantTreatmentsAndAdjuster(TreatmentUnit treatmentUnit, int plantPeriod, int soilPrepPeriod, IList<Treatment> soilPrepTreatments, Treatment plantTreatment, Dictionary<Guid, int> activationPeriods)
        {
            if (plantPeriod < treatmentUnit.MaxPeriod)
            {
                foreach (var soilPrepTreatment in soilPrepTreatments)
                {
                    treatmentUnit.Treatments.Add(soilPrepPeriod, soilPrepTreatment);
                }
                treatmentUnit.Treatments.Add(plantPeriod, plantTreatment);
                treatmentUnit.UpdateAfter();
            }
            AddAdjuster(treatmentUnit, activationPeriods);
        }

        /// <summary>
        /// Each call registers a new adjuster that holds the given dictionary itself.
        /// </summary>
        protected static void AddAdjuster(TreatmentUnit treatmentUnit, Dictionary<Guid, int> activationPeriods)
        {
            treatmentUnit.AddGrowthAdjuster(new PlantGrowthAdjuster(activationPeriods));
        }

        /// <summary>
        /// Simulates every prediction unit of a treatment unit with one breeding level drawn from
        /// the random source. Only Saplings and Trees plot types get trees. Each unit's activation
        /// period is stored by original GUID, and Dictionary.Add throws if two units share one. The
        /// treatments of the unit with the smallest plant period, the first one on ties, are the
        /// ones added to the treatment unit.
        /// </summary>
        public void SimulateRegeneration(TreatmentUnit treatmentUnit,
                                            RegenerationSpecification specification,
                                            IList<double> yearsToStartPeriod)
        {
            // Period lengths are stored before the empty check, so they are replaced even when no
            // unit is simulated.
            _yearsToStartPeriod = yearsToStartPeriod ?? new double[0];
            if (treatmentUnit.PredictionUnits.Count == 0)
            {
                return;
            }

            InitCommonVariables(specification);
            // In this method activationPeriod holds the smallest plant period seen and
            // plantAtPeriod holds that unit's soil preparation period. Int32.MaxValue means none,
            // which AddPlantTreatmentsAndAdjuster treats as outside the horizon.
            int activationPeriod = Int32.MaxValue;
            int plantAtPeriod = activationPeriod;
            IList<Treatment> soilPreparationTreatments = null;
            Treatment plantTreatment = null;
            var activationPeriods = new Dictionary<Guid, int>();
            var breedingLevel = BreedingLevel.None;
            if (Configuration.UseBreeding)
            {
                breedingLevel = Configuration.BreedingSpecifications.GetBreedingLevel(SpeciesToPlant,
                                                                                       treatmentUnit.
                                                                                           CurrentPeriod,
                                                                                       _random.NextDouble());
            }
            for (int i = 0; i < treatmentUnit.PredictionUnits.Count; i++)
            {
                PredictionUnit predictionUnit = treatmentUnit.PredictionUnits[i];
                if (predictionUnit.Before.PlotType == PlotTypes.Saplings ||
                    predictionUnit.Before.PlotType == PlotTypes.Trees)
                {
                    int tempPlantPeriod, tempSoilPrep;
                    IList<Treatment> tempSoilPrepTreatments;
                    Treatment tempPlantTreatment;
                    int tempActivationPeriod = this.makeTreeList(predictionUnit, breedingLevel, out tempPlantPeriod, out tempPlantTreatment, out tempSoilPrep, out tempSoilPrepTreatments);

                    // Set after makeTreeList, so code run inside makeTreeList still sees the
                    // previous site index species.
                    predictionUnit.After.SiteIndexSpecies = (SpeciesToPlant == SpeciesGroupCode.Pine || SpeciesToPlant == SpeciesGroupCode.Contorta) ? SpeciesGroupCode.Pine : SpeciesGroupCode.Spruce;
                    activationPeriods.Add(predictionUnit.OriginalPredictionUnitGuid, tempActivationPeriod);
                    if (tempPlantPeriod < activationPeriod)
                    {
                        activationPeriod = tempPlantPeriod;
                        plantTreatment = tempPlantTreatment;
                        plantAtPeriod = tempSoilPrep;
                        soilPreparationTreatments = tempSoilPrepTreatments;
                    }
                }
            }
            AddPlantTreatmentsAndAdjuster(treatmentUnit, activationPeriod, plantAtPeriod, soilPreparationTreatments, plantTreatment, activationPeriods);
        }

        /// <summary>
        /// Single-unit variant: the caller supplies the breeding level, and only the activation
        /// adjuster is added to the treatment unit.
        /// </summary>
        public void SimulateRegeneration(PredictionUnit predictionUnit,
                                            RegenerationSpecification specification,
                                            IList<double> yearsToStartPeriod,
                                            BreedingLevel breedingLevel)
        {
            _yearsToStartPeriod = yearsToStartPeriod ?? new double[0];
            InitCommonVariables(specification);
            int plantPeriod, plantAtPeriod;
            Treatment plantTreatment;
            IList<Treatment> soilPreparationTreatments;

            int tempActivationPeriod = this.makeTreeList(predictionUnit, breedingLevel, out plantPeriod,
                    out plantTreatment, out plantAtPeriod, out soilPreparationTreatments);

            predictionUnit.After.SiteIndexSpecies = (SpeciesToPlant == SpeciesGroupCode.Pine || SpeciesToPlant == SpeciesGroupCode.Contorta) ? SpeciesGroupCode.Pine : SpeciesGroupCode.Spruce;
            var activationPeriods = new Dictionary<Guid, int>();
            activationPeriods.Add(predictionUnit.OriginalPredictionUnitGuid, tempActivationPeriod);

            predictionUnit.TreatmentUnit.AddGrowthAdjuster(new PlantGrowthAdjuster(activationPeriods));
        }

        #region Nested type: PlantGrowthAdjuster

        /// <summary>
        /// Growth adjuster holding each prediction unit's activation period by original GUID; on
        /// each call it activates the waiting saplings of units whose period has come.
        /// </summary>
        private class PlantGrowthAdjuster : TreatmentUnit.IGrowthAdjuster, ICloneable
        {
            private readonly Dictionary<Guid, int> _activationPeriods;

            public PlantGrowthAdjuster(Dictionary<Guid, int> activationPeriods)
            {
                _activationPeriods = activationPeriods;
            }

            #region IGrowthAdjuster Members

            /// <summary>
            /// For each unit whose recorded activation period equals the treatment unit's current
            /// period, every tree still in the WaitingSapling category gets residual category
            /// Sapling and residual stems equal to its stems. The trees are then re-sorted and the
            /// unit's after-state refreshed. Units not in the dictionary are ignored, and the
            /// result is true if any unit was activated.
            /// </summary>
            public bool AdjustGrowth(TreatmentUnit treatmentUnit)
            {
                bool hasActivatedTrees = false;
                foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
                {
                    if (_activationPeriods.ContainsKey(predictionUnit.OriginalPredictionUnitGuid) && _activationPeriods[predictionUnit.OriginalPredictionUnitGuid] == treatmentUnit.CurrentPeriod)
                    {
                        foreach (Tree t in predictionUnit.Trees)
                        {
                            if (t.TreeCategory == TreeCategoryType.WaitingSapling)
                            {
                                t.TreeCategoryResidual = TreeCategoryType.Sapling;
                                t.StemsResidual = t.Stems;
                            }
                        }
                        predictionUnit.Trees.Sort(Forest.TreeCollection.SortType.After, false);
                        predictionUnit.Trees.UpdateAfter();
                        hasActivatedTrees = true;
                    }
                }
                return hasActivatedTrees;
            }

            public bool BeforeTreatment
            {
                get { return false; }
            }

            /// <summary>
            /// MemberwiseClone copies the dictionary reference, so clones share one activation
            /// dictionary.
            /// </summary>
            public object Clone()
            {
                return MemberwiseClone();
            }

            #endregion
        }

        #endregion
    }
}
