/*
 * Plans and runs regeneration of treatment units for one period, and supplies static helpers that
 * draw regeneration settings at random. Execute filters the eligible classes through
 * checkConstraints and sorts them by priority. At period 0 it also adds bare nonforest units,
 * whose RegenerationSpecification is first set by CalculateRegenerationAreas. Each scheduled unit
 * may have its species switched under a contorta area cap, tracked as a running sum carried across
 * the loop, then is simulated through TreatmentUnitEngine and marked as planted. The helpers turn
 * a random number into a species, a regeneration method and a soil clearing by checking it against
 * cumulative shares from the control tables, and SoilMoistMapping folds soil moisture types into
 * the three classes 0 to 2 that index areas and targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;


namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    public class RegenerationPlanner : PlannerBase
    {
        /// <summary>
        /// Passed as it stands to every SimulateRegeneration call made by Execute; assigning a List
        /// field keeps a reference to the caller's list, not a copy.
        /// </summary>
        private readonly List<double> _yearsToStartPeriod;

        public RegenerationPlanner(SimulationControlTable configuration, TreatmentUnitEngine treatmentUnitEngine, bool verboseOutput, Random random, List<double> yearsToStartPeriod) : base(configuration, treatmentUnitEngine, verboseOutput, random)
        {
            // The base constructor has already run when this check happens; the cast does not
            // change the null test, and the exception carries no parameter name.
            if (((SimulationControlTable)configuration) == null)
            {
                throw new ArgumentNullException();
            }
            _yearsToStartPeriod = yearsToStartPeriod;
        }

        /// <summary>
        /// Returns true only when the unit is not a prognosis unit, has had a final felling or
        /// precommercial thinning, has executed nothing else this period, is below the plantation
        /// height limit, and has not been regenerated since that felling or thinning.
        /// </summary>
        private bool checkConstraints(TreatmentClass aTClass)
        {
            if (aTClass.TreatmentUnit.TreatmentUnitType == TreatmentUnitType.Prognosis)
            {
                return false;
            }

            // Both flags are passed together, so the latest period of either treatment counts; a
            // negative result is taken to mean neither has been done.
            int lastPeriodPerformingTreatment = aTClass.GetLastPeriod(TreatmentType.FinalFelling | TreatmentType.PreCommercialThinning);
            if (lastPeriodPerformingTreatment < 0)
            {
                return false;
            }

            // ExecutedTreatment is a flag set: a unit that executed some treatment this period
            // qualifies only if that set includes felling or thinning.
            if (aTClass.ExecutedTreatment != TreatmentType.None && (aTClass.ExecutedTreatment & (TreatmentType.FinalFelling | TreatmentType.PreCommercialThinning)) == 0)
            {
                return false;
            }

            // The comparison is >=, so a mean height exactly equal to MaxMeanHeightPlantation
            // already excludes the unit.
            if (aTClass.ArithmeticMeanHeight >= Configuration.MaxMeanHeightPlantation)
            {
                return false;
            }

            // Skip units already regenerated since the last such treatment
            int lastRegenerationPeriod = aTClass.GetLastPeriod(TreatmentCollection.Regeneration);
            // Example: last felling in period 2 and last regeneration in period 2 gives 2 <= 2, so
            // the unit is skipped; a regeneration in period 1 lets it through.
            if (lastRegenerationPeriod >= 0 && lastPeriodPerformingTreatment <= lastRegenerationPeriod)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a new collection holding only the classes that pass checkConstraints and sorts it
        /// by priority; the input sequence is not modified.
        /// </summary>
        public TreatmentClassCollection prioritize(IEnumerable<TreatmentClass> aTClassCollection)
        {
            TreatmentClassCollection treatmentUnitCollection = new TreatmentClassCollection();

            foreach (TreatmentClass aTClass in aTClassCollection)
            {
                if (checkConstraints(aTClass))
                {
                    treatmentUnitCollection.Add(aTClass);
                }
            }

            treatmentUnitCollection.SortByPriority();
            return treatmentUnitCollection;
        }

        /// <summary>
        /// Order matters here: the contorta area total is taken from earlier regeneration records
        /// before the loop, and is then raised after each unit, so units later in priority order
        /// see the contorta area planted by units before them.
        /// </summary>
        public override void Execute(TreatmentClassCollection aTClassCollection)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sbTreated = new StringBuilder();
            // Only units whose TreatmentUnit is eligible reach prioritize; bare land added below
            // skips both the eligibility test and checkConstraints.
            TreatmentClassCollection scheduledClasses
                = prioritize(aTClassCollection.Where(t => (t.TreatmentUnit.IsEligibleForTreatments())));

            // A unit counts as bare land when its site maturity class is Nonforest and it has no
            // PlantGrowthAdjuster among GetGrowthAdjusters(0) and Treatments.Find for regeneration
            // does not return 0.
            bool isBareland(TreatmentClass tc) =>
                !(tc.TreatmentUnit.GetGrowthAdjusters(0).OfType<RegenerationSimulatorBase.PlantGrowthAdjuster>().Any()
                || tc.TreatmentUnit.Treatments.Find(TreatmentCollection.Regeneration) == 0)
                && tc.TreatmentUnit.SiteData.MaturityClass == MaturityClassRISType.Nonforest;

            List<TreatmentClass> bareland = new List<TreatmentClass>();
            // Regenerate barelands at the start period
            if (aTClassCollection.Count > 0 && aTClassCollection[0].TreatmentUnit.CurrentPeriod == 0)
            {
                bareland = aTClassCollection.Where(isBareland).ToList();
                if (bareland.Count > 0)
                {
                    // Area per soil moisture class uses AdjustedAreaFactor; it becomes the base
                    // that regeneration schema shares are multiplied by inside
                    // CalculateRegenerationAreas.
                    var areaPerSite = getAreaPerSoilMoistureClass(bareland);
                    // Sets RegenerationSpecification on every bare land class; the main loop below
                    // reads that property when it simulates them.
                    CalculateRegenerationAreas(bareland, Random, TreatmentModelControlTable, Configuration, areaPerSite);

                    foreach (var tc in bareland)
                    {
                        // Contains keeps a unit from being regenerated twice when it was already
                        // scheduled, though its specification has still just been overwritten
                        // above.
                        if (!scheduledClasses.Contains(tc))
                            scheduledClasses.Add(tc);
                    }
                }
            }

            // Nothing is printed and no prioritizing factors are cleared when no unit is
            // scheduled.
            if (scheduledClasses.Count == 0)
            {
                return;
            }

            double contortaAreaHa = getRegeneratedContortaArea(aTClassCollection);

            foreach (TreatmentClass aTClass in scheduledClasses)
            {
                TreatmentUnit tUnit = aTClass.TreatmentUnit;
                bool reservedIntensFert = tUnit.IsReservedForIntensiveFertilization();
                RegenerationSpecification specification = aTClass.RegenerationSpecification;
                // Must run before the simulation and before addToContortaAreaSum, so that a unit
                // switched away from contorta is neither planted with it nor counted toward the
                // cap.
                changeSpecificationSpeciesIfRequired(specification, tUnit, contortaAreaHa);

                if (reservedIntensFert)
                {
                     // Units reserved for intensive fertilization always use the SprucePlantation
                     // height target model, whatever species the specification holds.
                     TreatmentUnitEngine.SimulateRegenerationForIntensiveFertilization(tUnit, specification, TreatmentModelControlTable.HeightTargetRegenerationModels[RegenerationType.SprucePlantation], _yearsToStartPeriod);
                }
                else
                {
                    TreatmentUnitEngine.SimulateRegeneration(tUnit, specification, _yearsToStartPeriod);
                }

                addToContortaAreaSum(specification, tUnit, ref contortaAreaHa);

                SetPriorityOnExecutedTreatment(TreatmentCollection.Regeneration, tUnit, aTClass.PrioritizingFactor);
                // NewPlantPeriod and the Planting flag are set after the simulation; the flag is
                // OR-ed in, so treatments already executed this period stay recorded.
                aTClass.NewPlantPeriod = aTClass.CurrentPeriod;
                aTClass.ExecutedTreatment |= TreatmentType.Planting;

                if (VerboseOutput)
                {
                    sbTreated.AppendFormat("\t\t{0}", aTClass.TreatmentUnit.Description).AppendLine();
                }
            }
            if (aTClassCollection.Count > 0)
            {
                // Printing happens before ClearPrioritizingFactors, because the verbose listing
                // reads each class's PrioritizingFactor.
                printToOutputWindow(scheduledClasses, sbTreated, sb);
            }

            scheduledClasses.ClearPrioritizingFactors();
        }

        /// <summary>
        /// Switches a contorta specification to another species only when the per-domain limit is
        /// on and adding this unit would reach the limit. Example: limit 100 ha, 80 ha planted,
        /// unit 25 ha gives 100 &gt; 105 false, so the species is redrawn; a 15 ha unit gives 100
        /// &gt; 95 and keeps contorta; 20 ha gives 100 &gt; 100 false and is redrawn.
        /// </summary>
        private void changeSpecificationSpeciesIfRequired(RegenerationSpecification specification, TreatmentUnit tUnit, double contortaAreaHa)
        {
            if (!TreatmentModelControlTable.LimitContortaAreaPerDomain)
            {
                return;
            }

            if (specification.SpeciesToPlant != SpeciesGroupCode.Contorta)
            {
                return;
            }

            if (TreatmentModelControlTable.ContortaAreaLimit > (contortaAreaHa + tUnit.Area))
            {
                return;
            }

            // The redraw uses the Extensive method, for which GetSpeciesToPlant sets the contorta
            // share to zero; site index comes from Before.SiteIndex and soil from the first
            // prediction unit.
            var speciesToPlant = GetSpeciesToPlant(
                    TreatmentModelControlTable,
                    tUnit,
                    RegenerationMethodCode.Extensive,
                    Random.NextDouble(),
                    tUnit.Before.SiteIndex,
                    tUnit.PredictionUnits[0].SiteData.SoilMoistCode);
            if (speciesToPlant == SpeciesGroupCode.Contorta)
            {
                throw new ArgumentException("changeSpecificationSpeciesIfRequired:\nspeciesToPlant cannot be of type SpeciesGroupCode.Contorta");
            }

            // Changes the specification object in place, so the caller's class sees the new
            // species.
            specification.SpeciesToPlant = speciesToPlant;
        }

        /// <summary>
        /// Adds the unit's whole area through the ref argument only when the final species is
        /// contorta; Execute calls it after any species switch.
        /// </summary>
        private static void addToContortaAreaSum(RegenerationSpecification specification, TreatmentUnit tUnit, ref double contortaAreaHa)
        {
            if (specification.SpeciesToPlant != SpeciesGroupCode.Contorta)
            {
                return;
            }

            contortaAreaHa += tUnit.Area;
        }

        /// <summary>
        /// Sums contorta area over all earlier regeneration records of each unit, from any period.
        /// Each record adds TreatedArea times unit area, with a missing TreatedArea counted as 1.
        /// Example: a 10 ha unit with TreatedArea 0.4 adds 4 ha; with no TreatedArea it adds 10 ha.
        /// </summary>
        private double getRegeneratedContortaArea(TreatmentClassCollection treatmentUnitCollection)
        {
            double contortaAreaSum = 0.0d;

            foreach (TreatmentUnit treatmentUnit in treatmentUnitCollection.Select(tc => tc.TreatmentUnit))
            {
                List<Treatment> contortaPlantings = treatmentUnit.Treatments
                    .FindAllTreatmentsOfType(TreatmentCollection.Regeneration)
                    .Where(treatment => treatment.RegenerationDetails.SpeciesGroup == SpeciesGroupCode.Contorta)
                    .ToList();

                if (contortaPlantings.Any())
                {
                    contortaAreaSum += contortaPlantings.Sum(t => t.TreatedArea.GetValueOrDefault(1) * treatmentUnit.Area);
                }
            }

            return contortaAreaSum;
        }

        /// <summary>
        /// Pre-seeds keys 0 to 2 with zero so every class is present even when it has no units,
        /// then adds each unit's AdjustedAreaFactor to its mapped class. Example: Dry 2.0, Mesic
        /// 1.5 and Unknown 0.5 give {0: 2.0, 1: 2.0, 2: 0}.
        /// </summary>
        private IDictionary<int, double> getAreaPerSoilMoistureClass(IEnumerable<TreatmentClass> tuClassClass)
        {
            Dictionary<int, double> result = new Dictionary<int, double>();
            for (int i = 0; i < 3; i++)
            {
                result.Add(i, 0.0);
            }

            foreach (var aTClass in tuClassClass)
            {
                // SoilMoistMapping builds a new dictionary on each call, and a soil code missing
                // from it throws KeyNotFoundException.
                result[SoilMoistMapping()[aTClass.TreatmentUnit.SiteData.SoilMoistCode]] += aTClass.TreatmentUnit.AdjustedAreaFactor;
            }
            return result;
        }

        /// <summary>
        /// Writes a count of scheduled units, plus, in verbose mode, the prioritized list and the
        /// list of regenerated unit descriptions gathered in sbTreated.
        /// </summary>
        private void printToOutputWindow(TreatmentClassCollection scheduledClasses, StringBuilder sbTreated, StringBuilder sb)
        {
            sb.AppendLine("REGENERATION ------------------")
            .AppendFormat("Number of regenerated treatmentunits : {0}", scheduledClasses.Count).AppendLine();

            if (VerboseOutput)
            {
                //print prioritize
                sb.AppendLine("\tPrioritized treatmentunits (highest priority first): ");
                for (int i = 0; i < scheduledClasses.Count; i++)
                {
                    // The column header is written only before the first row, so an empty
                    // collection gets no header.
                    if (i == 0)
                    {
                        sb.AppendLine("\t\tTreatmentUnit\tPriority factor\tArithmetic mean height");
                    }
                    TreatmentClass aTClass = scheduledClasses[i];
                    sb.AppendFormat("\t\t{0}\t{1}\t{2}",
                        aTClass.TreatmentUnit.Description, aTClass.PrioritizingFactor,
                        aTClass.ArithmeticMeanHeight).AppendLine();
                }
                //print treated
                sb.AppendLine("\tRegenerated treatmentunits : ");
                sb.AppendLine(sbTreated.ToString());
            }

            // The pane is activated before writing so the output lands in it.
            Pane.Activate();
            Pane.OutputString(sb.ToString());
        }

        /// <summary>
        /// Runs the same simulation choice as Execute for a unit whose specification is already
        /// given, reading the treatment control table through the engine's ISetting; no constraint
        /// check, contorta cap or priority bookkeeping takes place here.
        /// </summary>
        internal static void ExecutePredefinedRegeneration(TreatmentUnit treatmentUnit, TreatmentUnitEngine treatmentUnitEngine,
            RegenerationSpecification specification, List<double> yearsToStartPeriod)
        {
            var treatmentModelControl = (RegVisTreatmentModelControlTable)
                treatmentUnitEngine.ISetting.GetControlTable(typeof(RegVisTreatmentModelControlTable), true);
            if (treatmentUnit.IsReservedForIntensiveFertilization())
            {
                treatmentUnitEngine.SimulateRegenerationForIntensiveFertilization(treatmentUnit, specification,
                    treatmentModelControl.HeightTargetRegenerationModels[RegenerationType.SprucePlantation],
                    yearsToStartPeriod);
            }
            else
            {
                treatmentUnitEngine.SimulateRegeneration(treatmentUnit, specification, yearsToStartPeriod);
            }
        }

        /// <summary>
        /// Maps the drawn regeneration type to a method code: Extensive to Extensive, natural
        /// regeneration to SeedTrees, Sown to Sowing with the species forced to pine when enough
        /// pine is present and to Extensive otherwise, and every plantation type to Planting.
        /// </summary>
        internal static RegenerationMethodCode GetRegenerationMethod(RegVisTreatmentModelControlTable treatmentModelControl, double random, SoilMoistureType soil, bool enoughPineForSeedTree, ref SpeciesGroupCode speciesToPlant, out RegenerationType regenerationType)
        {
            regenerationType = getRegenerationType(treatmentModelControl, random, soil, enoughPineForSeedTree, ref speciesToPlant);

            if (regenerationType == RegenerationType.Extensive)
            {
                return RegenerationMethodCode.Extensive;
            }
            else if (regenerationType == RegenerationType.NaturalRegeneration)
            {
                return RegenerationMethodCode.SeedTrees;
            }
            else if (regenerationType == RegenerationType.Sown)
            {
                if (enoughPineForSeedTree)
                {
                    speciesToPlant = SpeciesGroupCode.Pine;
                    return RegenerationMethodCode.Sowing;
                }
                else
                {
                    return RegenerationMethodCode.Extensive;
                }
            }
            else
            {
                return RegenerationMethodCode.Planting;
            }
        }

        /// <summary>
        /// Splits [0,1) using the soil's schema shares in cumulative order: planting share, then
        /// seed trees share etta, then sowing share punta. Example with planting 0.5, etta 0.2,
        /// punta 0.1: random 0.9 &gt; 0.8 gives Extensive; 0.75 gives Sown only with enough pine
        /// and species Pine; 0.6 gives natural regeneration; 0.3 gives a plantation by species.
        /// </summary>
        private static RegenerationType getRegenerationType(RegVisTreatmentModelControlTable trntConfig, double random, SoilMoistureType soil, bool enoughPineForSeedTree, ref SpeciesGroupCode speciesToPlant)
        {
            RegenerationType regenerationType;
            double scarificationProb = trntConfig.RegenerationSchema[soil, RegenerationMethodCode.Planting];
            double etta = trntConfig.RegenerationSchema[soil, RegenerationMethodCode.SeedTrees];
            double punta = trntConfig.RegenerationSchema[soil, RegenerationMethodCode.Sowing];

            //regime 3
            if (random > (etta + scarificationProb + punta))
            {
                regenerationType = RegenerationType.Extensive;
            }
            //regime 4
            else if (random > (etta + scarificationProb) && enoughPineForSeedTree && speciesToPlant == SpeciesGroupCode.Pine)
            {
                regenerationType = RegenerationType.Sown;
            }
            //regime 2
            else if (random > scarificationProb && etta > double.Epsilon && random < (etta + scarificationProb))
            {
                regenerationType = RegenerationType.NaturalRegeneration;
            }
            // regime 5a
            else if (speciesToPlant == SpeciesGroupCode.Spruce)
            {
                regenerationType = RegenerationType.SprucePlantation;
            }
            // regime 5b
            else if (speciesToPlant == SpeciesGroupCode.Pine || speciesToPlant == SpeciesGroupCode.MutatedPine)
            {
                regenerationType = RegenerationType.PinePlantation;
            }
            // regime 5c
            else if (speciesToPlant == SpeciesGroupCode.Contorta)
            {
                regenerationType = RegenerationType.ContortaPlantation;
            }
            // regime 5d
            else
            {
                regenerationType = RegenerationType.DeciduousPlantation;
            }

            return regenerationType;
        }

        /// <summary>
        /// A special deciduous dominant species is returned as it stands. Otherwise the four group
        /// weights are read from SpeciesToPlantYoungForest, some are zeroed by method, all are
        /// scaled to sum 1, and random is placed in cumulative bands ordered contorta, pine,
        /// spruce, southern broadleaf. Example with pine 0.4, spruce 0.4, broadleaf 0.2, contorta
        /// 0: random 0.3 gives Pine, 0.7 gives Spruce (0.7 &lt;= 0.8), 0.9 gives SouthernBroadleaf.
        /// </summary>
        internal static SpeciesGroupCode GetSpeciesToPlant(
            RegVisTreatmentModelControlTable trntConfig,
            TreatmentUnit treatmentUnit,
            RegenerationMethodCode? regenCode,
            double random,
            double siteIndex,
            SoilMoistureType soil,
            SpeciesGroupCode? domSpecies = null
            )
        {
            if (domSpecies.HasValue && domSpecies.Value.IsDeciduousSpeciesSpecial())
            {
                return domSpecies.Value;
            }

            SpeciesCollection coll = new SpeciesCollection();
            List<SpeciesGroupCode> specList = new List<SpeciesGroupCode>();
            specList.Add(SpeciesGroupCode.Pine);
            specList.Add(SpeciesGroupCode.Spruce);
            specList.Add(SpeciesGroupCode.SouthernBroadleaf);
            specList.Add(SpeciesGroupCode.Contorta);

            foreach (SpeciesGroupCode sp_grp in specList)
            {
                coll[sp_grp] = trntConfig.SpeciesToPlantYoungForest[soil, siteIndex, sp_grp];
            }
            // A null regenCode compares unequal to both codes, so all four weights are kept.
            if (regenCode == RegenerationMethodCode.Extensive)
            {
                coll[SpeciesGroupCode.Contorta] = 0;
            }
            else if (regenCode == RegenerationMethodCode.Sowing)
            {
                coll[SpeciesGroupCode.Contorta] = 0;
                coll[SpeciesGroupCode.Spruce] = 0;
                coll[SpeciesGroupCode.SouthernBroadleaf] = 0;
            }
            double totalSum = coll.GetTotal();
            // Multiplying by the reciprocal of the total makes the shares sum to 1, which the band
            // bounds below rely on.
            coll.Multiply(1 / totalSum);
            if (coll[SpeciesGroupCode.Contorta] > double.Epsilon && random <= coll[SpeciesGroupCode.Contorta])
            {
                return SpeciesGroupCode.Contorta;
            }
            else if (coll[SpeciesGroupCode.Pine] > double.Epsilon && random <= (coll[SpeciesGroupCode.Pine] + coll[SpeciesGroupCode.Contorta]))
            {
                return SpeciesGroupCode.Pine;
            }
            else if (coll[SpeciesGroupCode.Spruce] > double.Epsilon && random <= (1 - coll[SpeciesGroupCode.SouthernBroadleaf]))
            {
                return SpeciesGroupCode.Spruce;
            }
            else
            {
                return SpeciesGroupCode.SouthernBroadleaf;
            }
        }

        /// <summary>
        /// Turns the two 0/1 outcomes of getClearingMethod into a code, with burning taking
        /// precedence over scarification.
        /// </summary>
        internal static SoilPreparationTreatmentCode GetClearingTreatmentCode(RegVisTreatmentModelControlTable trmtConfig, double random, SoilMoistureType soil, RegenerationType regenerationType)
        {
            int burn;
            int soilPreparation;
            getClearingMethod(trmtConfig, random, soil, regenerationType, out burn, out soilPreparation);
            if (burn == 1)
            {
                return SoilPreparationTreatmentCode.ControlledBurning;
            }
            else if (soilPreparation == 1)
            {
                return SoilPreparationTreatmentCode.SoilScarification;
            }
            else
            {
                return SoilPreparationTreatmentCode.None;
            }
        }

        /// <summary>
        /// Sown and Extensive types read the Sowing column of the scarification table, every other
        /// type reads Planting. Bands use strict &lt;: with burn 0.05 and scarification 0.8, random
        /// 0.03 burns, 0.5 scarifies, 0.9 does nothing, and exactly 0.05 scarifies.
        /// </summary>
        private static void getClearingMethod(RegVisTreatmentModelControlTable trmtConfig, double random, SoilMoistureType soilType, RegenerationType regenerationType, out int burn, out int soilPreparation)
        {
            RegenerationMethodCode method = (regenerationType == RegenerationType.Sown || regenerationType == RegenerationType.Extensive) ? RegenerationMethodCode.Sowing : RegenerationMethodCode.Planting;
            double probBurn = trmtConfig.SoilScarification[soilType, method, SoilPreparationTreatmentCode.ControlledBurning];
            double probSoilPreparation = trmtConfig.SoilScarification[soilType, method, SoilPreparationTreatmentCode.SoilScarification];
            if (random < probBurn)
            {
                burn = 1;
                soilPreparation = 0;
            }
            else if (random < (probBurn + probSoilPreparation))
            {
                burn = 0;
                soilPreparation = 1;
            }
            else
            {
                burn = 0;
                soilPreparation = 0;
            }
        }

        /// <summary>
        /// Only Sowing is checked, against seed-tree final felling applicability for the unit;
        /// every other method passes.
        /// </summary>
        internal static bool CheckRegenerationMethod(TreatmentUnit treatmentUnit, RegenerationMethodCode regenerationMethodCode, RegVisTreatmentModelControlTable treatmentConfiguration)
        {
            bool checkOk;
            switch (regenerationMethodCode)
            {
                case RegenerationMethodCode.Sowing:
                    {
                        checkOk = FinalFellingSeedTrees.IsFinalFellingApplicable(treatmentUnit,
                            treatmentConfiguration.FinalFellingSeedTrees);
                        break;
                    }
                default:
                    {
                        checkOk = true;
                        break;
                    }
            }
            return checkOk;
        }

        /// <summary>
        /// Gives each class a specification so area per soil class and method approaches schema
        /// share times that class's area. Example: planting share 0.3 on the chosen soil type and
        /// 20 area in class 1 gives a target of 6. Units are drawn at random per pass; units left
        /// over get a full random specification at the end.
        /// </summary>
        internal static void CalculateRegenerationAreas(IList<TreatmentClass> treatmentClasses, Random random, RegVisTreatmentModelControlTable trmtConfig, SimulationControlTable simConfig, IDictionary<int, double> regenerationTargetAreaPerSoilMoistureClass)
        {
            // Sowing is placed first and the other enum values follow in enum order, so sowing
            // gets first pick of every soil class.
            List<RegenerationMethodCode> regenerationMethods = new List<RegenerationMethodCode> { RegenerationMethodCode.Sowing };
            foreach (RegenerationMethodCode executableTreatmentCode in Enum.GetValues(typeof(RegenerationMethodCode)))
            {
                if (executableTreatmentCode != RegenerationMethodCode.Sowing)
                {
                    regenerationMethods.Add(executableTreatmentCode);
                }
            }

            // Tuple keys compare by value, so a newly built tuple with the same class and method
            // finds the same entry.
            var targetAreas = new Dictionary<Tuple<int, RegenerationMethodCode>, double>();
            var currentAreas = new Dictionary<Tuple<int, RegenerationMethodCode>, double>();
            for (int soilMoistureClass = 0; soilMoistureClass < 3; soilMoistureClass++)
            {
                foreach (var executableTreatmentCode in regenerationMethods)
                {
                    targetAreas.Add(
                        new Tuple<int, RegenerationMethodCode>(soilMoistureClass, executableTreatmentCode),
                        0);

                    currentAreas.Add(
                        new Tuple<int, RegenerationMethodCode>(soilMoistureClass, executableTreatmentCode),
                        0);
                }
            }
            for (int soilMoistureClass = 0; soilMoistureClass < 3; soilMoistureClass++)
            {
                // Class 1 is reached from several types (Mesic, MesicMoist, Unknown), so the
                // schema row of the single type picked here sets the targets for all of them.
                SoilMoistureType soilType = SoilMoistMapping().First(s => s.Value == soilMoistureClass).Key;
                foreach (var executableTreatmentCode in regenerationMethods)
                {
                    targetAreas[new Tuple<int, RegenerationMethodCode>(soilMoistureClass, executableTreatmentCode)]
                        = trmtConfig.RegenerationSchema[soilType, executableTreatmentCode] * regenerationTargetAreaPerSoilMoistureClass[soilMoistureClass];
                }
            }

            Dictionary<TreatmentClass, bool> hasRegenerationSpecification = new Dictionary<TreatmentClass, bool>();
            List<TreatmentClass>[] tClassesPerSoilMoistClass = new List<TreatmentClass>[4];
            for (int i = 0; i < 3; i++)
            {
                tClassesPerSoilMoistClass[i] = new List<TreatmentClass>();
            }
            foreach (var tuClass in treatmentClasses)
            {
                var s = SoilMoistMapping()[tuClass.TreatmentUnit.SiteData.SoilMoistCode];
                tClassesPerSoilMoistClass[s].Add(tuClass);
                // Dictionary.Add throws if the same class appears twice in the input.
                hasRegenerationSpecification.Add(tuClass, false);
            }
            foreach (var executableTreatmentCode in regenerationMethods)
            {
                var currentRegenerationMethodCode = executableTreatmentCode;
                foreach (int soilMoistureClass in new int[] { 0, 1, 2 })
                {
                    // A pass is skipped when its target is below double.Epsilon or the soil class
                    // has no units.
                    if (targetAreas[new Tuple<int, RegenerationMethodCode>(soilMoistureClass, currentRegenerationMethodCode)] < double.Epsilon
                         || tClassesPerSoilMoistClass[soilMoistureClass].Count() == 0)
                    {
                        continue;
                    }
                    Tuple<int, RegenerationMethodCode> currentKey = new Tuple<int, RegenerationMethodCode>(soilMoistureClass, currentRegenerationMethodCode);
                    // Candidates are the classes of this soil class not yet given a specification
                    // by an earlier pass.
                    var classes = tClassesPerSoilMoistClass[soilMoistureClass].Where(tc => !hasRegenerationSpecification[tc]).ToList();
                    int tCount = classes.Count();

                    // The loop ends when the target is reached, candidates run out, or a unit that
                    // would overshoot is refused by the random test below.
                    while (currentAreas[currentKey] < targetAreas[currentKey] && tCount > 0)
                    {
                        // Next(tCount) picks an index from 0 to tCount - 1, so each remaining
                        // candidate is equally likely.
                        int idx = random.Next(tCount);
                        TreatmentClass tuClass = classes.ElementAt(idx);
                        var speciesToPlant =
                             GetSpeciesToPlant(
                                 trmtConfig,
                                 tuClass.TreatmentUnit,
                                 currentRegenerationMethodCode,
                                 random.NextDouble(),
                                 tuClass.TreatmentUnit.Before.SiteIndex,
                                 tuClass.TreatmentUnit.SiteData.SoilMoistCode,
                                 tuClass.TreatmentUnit.After.RegenerationSpecies);
                        bool ignoreTargetAreaConstraint = false;
                        // Special deciduous species always get normal scarification and bypass the
                        // area target. The reassigned method and key apply to this unit alone; they
                        // are set back to the pass's own after it.
                        if (speciesToPlant.IsDeciduousSpeciesSpecial())
                        {
                            currentRegenerationMethodCode = RegenerationMethodCode.Planting;
                            currentKey = new Tuple<int, RegenerationMethodCode>(soilMoistureClass, currentRegenerationMethodCode);
                            ignoreTargetAreaConstraint = true; // Force assignment
                        }

                        // A sowing specification always plants pine, whatever species was drawn.
                        if (currentRegenerationMethodCode == RegenerationMethodCode.Sowing)
                        {
                            speciesToPlant = SpeciesGroupCode.Pine;
                        }
                        else if (currentRegenerationMethodCode == RegenerationMethodCode.Extensive
                            && speciesToPlant == SpeciesGroupCode.Contorta)
                        {
                            System.Console.WriteLine();
                        }
                        // The unit is removed before the method check, so a unit failing the check
                        // is not drawn again in this pass but stays open for later passes and the
                        // leftover step.
                        classes.Remove(tuClass);
                        tCount = classes.Count();
                        bool regenerationMethodOk = CheckRegenerationMethod(tuClass.TreatmentUnit, currentRegenerationMethodCode, trmtConfig);

                        if (!regenerationMethodOk)
                        {
                            continue;
                        }

                        double f, currentSum, targetSum;
                        f = tuClass.TreatmentUnit.AdjustedAreaFactor;
                        currentSum = currentAreas[currentKey];
                        targetSum = targetAreas[currentKey];
                        
                        // Example: target 6, current 5, area factor 0.5 gives 5.5 <= 6 and is
                        // accepted. With factor 2 the else branch accepts with chance p = (6 - 5)
                        // / 2 = 0.5, which can end at 7, above target; a refusal breaks the pass
                        // and the drawn unit stays without a specification.
                        if (currentSum + f <= targetSum || ignoreTargetAreaConstraint)
                        {
                            currentAreas[currentKey] += tuClass.TreatmentUnit.AdjustedAreaFactor;
                        }
                        else
                        {
                            double p = targetSum > 0
                                ? (targetSum - currentSum) / tuClass.TreatmentUnit.AdjustedAreaFactor
                                : -1;

                            var r = random.NextDouble();
                            if (r <= p)
                            {
                                currentAreas[currentKey] += tuClass.TreatmentUnit.AdjustedAreaFactor;
                            }
                            else
                            {
                                break;
                            }
                        }

                        // The stored specification carries the method of this pass, or Planting
                        // for special deciduous units.
                        tuClass.RegenerationSpecification = getRegenerationSpecificationForGivenRenegerationMethod(
                            tuClass.TreatmentUnit, trmtConfig, simConfig, random, currentRegenerationMethodCode, speciesToPlant);
                        hasRegenerationSpecification[tuClass] = true;
                        // Restores the pass's own method and key after a special deciduous unit
                        // changed them for itself alone.
                        currentRegenerationMethodCode = executableTreatmentCode;
                        currentKey = new Tuple<int, RegenerationMethodCode>(soilMoistureClass, currentRegenerationMethodCode);
                    }
                }
            }

            // Units still without a specification get one from GetRegenerationSpecification, with
            // special deciduous species forced to Planting, and their area is tallied under their
            // soil class and method; keys exist for every enum value of each class 0 to 2.
            foreach (TreatmentClass tuClass in treatmentClasses)
            {
                if (!hasRegenerationSpecification[tuClass])
                {
                    tuClass.RegenerationSpecification = GetRegenerationSpecification(tuClass.TreatmentUnit, trmtConfig, simConfig, random);
                    if (tuClass.RegenerationSpecification.SpeciesToPlant.IsDeciduousSpeciesSpecial())
                    {
                        tuClass.RegenerationSpecification.RegenerationMethod = RegenerationMethodCode.Planting;
                    }
                    Tuple<int, RegenerationMethodCode> currentKey = new Tuple<int, RegenerationMethodCode>(SoilMoistMapping()[tuClass.TreatmentUnit.SiteData.SoilMoistCode], tuClass.RegenerationSpecification.RegenerationMethod);
                    currentAreas[currentKey] += tuClass.TreatmentUnit.AdjustedAreaFactor;
                    hasRegenerationSpecification[tuClass] = true;
                }
            }
        }

        /// <summary>
        /// A unit reserved for intensive fertilization at its current period gets a fixed spruce
        /// planting specification with scarification, plant count and breeding flag from the
        /// simulation table. Otherwise species and method are converted to a regeneration type that
        /// sets the clearing draw, and the plant count comes from the treatment table.
        /// </summary>
        private static RegenerationSpecification getRegenerationSpecificationForGivenRenegerationMethod(TreatmentUnit tUnit, RegVisTreatmentModelControlTable treatmentConfiguration, SimulationControlTable simConfiguration, Random random, RegenerationMethodCode regenerationMethod, SpeciesGroupCode speciesToPlant)
        {
            if (tUnit.ReservedForIntensiveFertilizationAtPeriod(tUnit.CurrentPeriod))
            {
                return new RegenerationSpecification(
                    treatmentConfiguration.NumberOfSeedTrees,
                    simConfiguration.NoOfPlantsIntensiveFertilization,
                    RegenerationMethodCode.Planting,
                    SpeciesGroupCode.Spruce,
                    SoilPreparationTreatmentCode.SoilScarification,
                    false, //ScarificationGreenSpots
                    new BreedingSettings(
                        simConfiguration.UseBreedingIntensiveFertilization,
                        null)
                );
            }

            // Soil here comes from the first prediction unit, while grouping in
            // CalculateRegenerationAreas used the treatment unit's own site data.
            SoilMoistureType soil = tUnit.PredictionUnits[0].SiteData.SoilMoistCode;

            var regenType = RegenerationMethodsConverter
                .GetRegenerationType(speciesToPlant, regenerationMethod);

            var clearing = GetClearingTreatmentCode(treatmentConfiguration, random.NextDouble(), soil, regenType);
            return new RegenerationSpecification(
                treatmentConfiguration.NumberOfSeedTrees,
                treatmentConfiguration.GetNumberOfPlants(tUnit, speciesToPlant),
                regenerationMethod,
                speciesToPlant,
                clearing,
                false, // ScarificationGreenSpots
                new BreedingSettings(
                    treatmentConfiguration.UseBreeding,
                    null)
                );
        }

        /// <summary>
        /// Builds a specification with nothing fixed in advance, drawing three fresh random numbers
        /// for species, method and clearing; the intensive fertilization case returns the same
        /// fixed spruce specification as the method above.
        /// </summary>
        internal static RegenerationSpecification GetRegenerationSpecification(TreatmentUnit tUnit, RegVisTreatmentModelControlTable treatmentConfiguration, SimulationControlTable simConfiguration, Random random)
        {
            if (tUnit.ReservedForIntensiveFertilizationAtPeriod(tUnit.CurrentPeriod))
            {
                return new RegenerationSpecification(
                    treatmentConfiguration.NumberOfSeedTrees,
                    simConfiguration.NoOfPlantsIntensiveFertilization,
                    RegenerationMethodCode.Planting,
                    SpeciesGroupCode.Spruce,
                    SoilPreparationTreatmentCode.SoilScarification,
                    false, //ScarificationGreenSpots
                    new BreedingSettings(
                        simConfiguration.UseBreedingIntensiveFertilization,
                        null)
                );
            }

            SoilMoistureType soil = tUnit.PredictionUnits[0].SiteData.SoilMoistCode;
            double randomNumber = random.NextDouble();
            // This first species draw, with no method, only steers seed-tree eligibility and the
            // method choice below.
            SpeciesGroupCode speciesToPlant =
                GetSpeciesToPlant(treatmentConfiguration, tUnit, null, randomNumber, tUnit.Before.SiteIndexPine, soil, tUnit.Before.DominantSpecies);
            // Seed trees count as possible only when seed-tree final felling applies, the table
            // allows seed trees for the unit, and the drawn species is not special deciduous.
            bool enoughPineForSeedTree = FinalFellingSeedTrees.IsFinalFellingApplicable(tUnit, treatmentConfiguration.FinalFellingSeedTrees) && treatmentConfiguration.IsSeedTreeApplicable(tUnit) && !speciesToPlant.IsDeciduousSpeciesSpecial();
            RegenerationType regenType;

            RegenerationMethodCode som = GetRegenerationMethod(treatmentConfiguration, random.NextDouble(), soil, enoughPineForSeedTree, ref speciesToPlant, out regenType);

            // The species is drawn again with the same randomNumber under the chosen method's
            // limits, replacing the first draw. Under Sowing only pine remains, so the result is
            // Pine; under Extensive a contorta draw moves to another group.
            speciesToPlant = GetSpeciesToPlant(treatmentConfiguration, tUnit, som, randomNumber, tUnit.Before.SiteIndexPine, soil, tUnit.Before.DominantSpecies);
            var clearing = GetClearingTreatmentCode(treatmentConfiguration, random.NextDouble(), soil, regenType);
            return new RegenerationSpecification(
                treatmentConfiguration.NumberOfSeedTrees,
                treatmentConfiguration.GetNumberOfPlants(tUnit, speciesToPlant),
                som,
                speciesToPlant,
                clearing,
                false, // ScarificationGreenSpots
                new BreedingSettings(
                    treatmentConfiguration.UseBreeding,
                    null)
                );
        }

        /// <summary>
        /// Returns a new dictionary on each call: Dry maps to 0; Mesic, MesicMoist and Unknown map
        /// to 1; Moist and Wet map to 2. Any other soil type throws KeyNotFoundException wherever
        /// the code indexes the map with it.
        /// </summary>
        public static IDictionary<SoilMoistureType, int> SoilMoistMapping() => new Dictionary<SoilMoistureType, int>
        {
            {  SoilMoistureType.Dry, 0 },
            {  SoilMoistureType.Mesic, 1 },
            {  SoilMoistureType.MesicMoist, 1 },
            {  SoilMoistureType.Moist, 2 },
            {  SoilMoistureType.Wet, 2 },
            {  SoilMoistureType.Unknown, 1 }
        };
    }
}
