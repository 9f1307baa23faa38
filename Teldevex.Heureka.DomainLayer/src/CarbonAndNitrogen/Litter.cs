/*
 * Builds yearly litter input for one prediction unit in six litter groups, with every species
 * group pooled into either Pine or Spruce. The main constructor interpolates biomass year by year,
 * moving linearly from the state after the previous period toward the state before the current
 * one. For each year, calculateLitter turns that biomass, plus mortality spread evenly over the
 * period, into turnover litter. In the first year it then adds harvest residues from
 * calculateResidualLitter. After the loop it adds stems that were cut and left in the forest, and
 * any extra dead-wood biomass from the treatment result. Results are kept in _litterAmount as one
 * SpeciesCollection array per group, with one entry per year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;
using Teldevex.Heureka.DomainLayer.Biomass;

namespace Teldevex.Heureka.DomainLayer.CarbonAndNitrogen
{
    public class Litter
    {
        /// <summary>
        /// Every LitterGroup value in ascending value order; initializeLitter and
        /// calculateResidualLitter iterate this list, so every group always gets a key.
        /// </summary>
        public static readonly IList<LitterGroup> LitterGroupList =
            Enum.GetValues(typeof(LitterGroup)).Cast<LitterGroup>().ToList();
        /// <summary>
        /// Only these two groups receive computed litter; each stands for the species groups listed
        /// for it in _speciesIncluded.
        /// </summary>
        public static readonly SpeciesGroupCode[] ModelSpecies = {SpeciesGroupCode.Pine, SpeciesGroupCode.Spruce};

        /// <summary>
        /// Maps each model species to the species groups whose biomass is summed into it; a species
        /// group in neither list contributes to no computed litter group.
        /// </summary>
        private static IDictionary<SpeciesGroupCode, IList<SpeciesGroupCode>> _speciesIncluded =
            new Dictionary<SpeciesGroupCode, IList<SpeciesGroupCode>>
            {
                {
                    SpeciesGroupCode.Pine,
                    new List<SpeciesGroupCode>
                    {
                        SpeciesGroupCode.Pine,
                        SpeciesGroupCode.Contorta,
                        SpeciesGroupCode.Larch,
                        SpeciesGroupCode.Oak,
                        SpeciesGroupCode.Beech,
                        SpeciesGroupCode.SouthernBroadleaf
                    }
                },
                {
                    SpeciesGroupCode.Spruce,
                    new List<SpeciesGroupCode>
                    {
                        SpeciesGroupCode.Spruce,
                        SpeciesGroupCode.Birch,
                        SpeciesGroupCode.Aspen,
                        SpeciesGroupCode.OtherBroadleaf
                    }
                }
            };

        // Share of needle litter that is frass
        private static readonly double[] b = new[] {0d, 0.61, 0.26};

        /// <summary>
        /// Multiplier on the yearly needle litter that gives the yearly frass litter in
        /// calculateLitter; harvest residues use b instead.
        /// </summary>
        private const double a = 1.51;

        public enum LitterGroup
        {
            /// <summary> Needle litter </summary>
            Ln = 0,

            /// <summary> Branch litter </summary>
            Lb = 1,

            /// <summary> Medium sized roots and dead roots </summary>
            Lm = 2,

            /// <summary> Frass </summary>
            Lf = 3,

            /// <summary> Large roots </summary>
            Lc = 4,

            /// <summary> Harvest residuals stump and top </summary>
            Ls = 5
        }

        /// <summary>
        /// Group to per-year litter; index 0 is the first year of the period, and the array length
        /// is the number of simulated years.
        /// </summary>
        private IDictionary<LitterGroup, SpeciesCollection[]> _litterAmount =
            new Dictionary<LitterGroup, SpeciesCollection[]>();

        /// <summary>
        /// Creates empty litter for nbYears years; values below 1 are raised to 1.
        /// </summary>
        public Litter(int nbYears = 1)
        {
            initializeLitter(nbYears);
        }

        /// <summary>
        /// Initializes the Litter array for every litter group.
        /// </summary>
        /// <param name="nbYears">number of years in prediction period. Minimum 1.</param>
        private void initializeLitter(int nbYears = 1)
        {
            // Guarantees at least one year, so the year-0 writes elsewhere never run past the end
            // of the array.
            nbYears = Math.Max(1, nbYears);
            foreach (LitterGroup g in LitterGroupList)
            {
                // Each year gets its own SpeciesCollection, so writes to one year never touch
                // another.
                _litterAmount.Add(g, new SpeciesCollection[nbYears]);
                for (int i = 0; i < nbYears; i++)
                {
                    _litterAmount[g][i] = new SpeciesCollection();
                }
            }
        }

        /// <summary>
        /// Straight assignment of values to litter groups
        /// </summary>
        protected void initialize(SpeciesCollection[] ln, SpeciesCollection[] lb, SpeciesCollection[] lsc,
            SpeciesCollection[] lm,
            SpeciesCollection[] lf, SpeciesCollection[] ls)
        {
            // The arrays are stored as passed, not copied; note that the third parameter, lsc,
            // fills Lc.
            _litterAmount[LitterGroup.Ln] = ln;
            _litterAmount[LitterGroup.Lb] = lb;
            _litterAmount[LitterGroup.Lc] = lsc;
            _litterAmount[LitterGroup.Lm] = lm;
            _litterAmount[LitterGroup.Lf] = lf;
            _litterAmount[LitterGroup.Ls] = ls;
        }

        /// <summary>
        /// Computes all litter for the given period; previousLitter is used only to count the years
        /// it already covered.
        /// </summary>
        public Litter(PredictionUnit predictionUnit, int period, SpeciesCollection[] massesCurrentPeriodBefore,
            SpeciesCollection[] massesPreviousPeriodBefore, SpeciesCollection[] massesPreviousPeriodAfter, 
            PredictionUnitBiomass mortalityMasses, SpeciesCollection[] utilizedMasses, 
            SpeciesCollection harvestedTopMasses, Litter previousLitter, TreatmentType previousTreatment)
        {
            double periodLength = predictionUnit.TreatmentUnit.GetPeriodLength(period);
            // The 0.0001 absorbs floating-point error, so a length of 4.99999 counts as 5 years
            // rather than 4.
            int nbYears = Convert.ToInt32(Math.Truncate(periodLength + 0.0001));
            if (period > 1 && previousLitter != null)
            {
                // Fractional years carry over between periods: with lengths 4.5 and 5.5 and a
                // previous litter of 4 years, truncate(10.0001) − 4 gives 6 years here.
                nbYears = Convert.ToInt32(Math.Truncate(
                    predictionUnit.TreatmentUnit.GetPeriodLength(period - 1) + periodLength + 0.0001)) -
                          previousLitter.Ln.Length;
            }

            // Yearly changes are the whole-period change divided by the period length, not by
            // nbYears.
            double periodLengthInv = 1.0 / periodLength;
            initializeLitter(nbYears);

            // Calculate an average 'meanDiameter' for each year in current period
            double meanDiameter = predictionUnit.Trees.GetBefore(period).MeanDiameterDGV;
            // The starting diameter is the one before the previous period; it rises by diamDiff
            // each simulated year.
            double prevPeriodMeanDiameter = predictionUnit.Trees.GetBefore(period - 1).MeanDiameterDGV;
            double diamDiff = (meanDiameter - prevPeriodMeanDiameter) / periodLength;
            double meanDiamIter = prevPeriodMeanDiameter;

            // masses holds the yearly biomass change per biomass type; its index matches the
            // biomass-type index used in calculateLitter.
            SpeciesCollection[] masses = new SpeciesCollection[massesCurrentPeriodBefore.Length];
            // Yearly biomasses, starting from the biomasses after the previous period.
            SpeciesCollection[] matrix = new SpeciesCollection[massesCurrentPeriodBefore.Length];

            for (int i = 0; i < massesCurrentPeriodBefore.Length; i++)
            {
                // Per biomass type: (before current − after previous) / period length, i.e. the
                // yearly change assuming linear growth.
                SpeciesCollection iterMass = massesCurrentPeriodBefore[i] - massesPreviousPeriodAfter[i];
                iterMass.Multiply(periodLengthInv);
                masses[i] = iterMass;
                // matrix starts at the post-previous-period state and is advanced in place, once
                // per simulated year, by the loop below.
                matrix[i] = massesPreviousPeriodAfter[i].Clone();
            }

            //Add the amount of biomass potentially transformed to litter due to the fact that some extracted stems were 
            // left on the clear-cut area. 
            var dwdData = predictionUnit.TreatmentUnit.GetResult(period).After<DeadWoodData>();
            double[] additionalBiomassDueToTreatment = null;
            if (dwdData != null)
            {

                // Only the first DeadWoodData entry is read; if there is none, or no entry for
                // this unit's Guid, the array stays null and nothing is added.
                DeadWoodData dwdResult = dwdData.FirstOrDefault();
                dwdResult?.AdditionalDecompositionBiomassDueToTreatment?.TryGetValue(predictionUnit.PredictionUnitGuid,
                    out additionalBiomassDueToTreatment);
            }


            // Year k uses previous-after + k × yearly change; with period length 5 and 5 years,
            // year 4 sees 4/5 of the change.
            for (int year = 0; year < nbYears; year++)
            {
                // Must run before the residual step, because it resets Ln, Lb, Lm, Lf and Lc for
                // the year and would erase residues added earlier.
                calculateLitter(predictionUnit.SiteData.Latitude, meanDiamIter, matrix, mortalityMasses, periodLength,
                    year);
                if (year == 0) // <- then this should be calculated only for the first year.
                {
                    // Residues are added when extracted masses are given, or when the previous
                    // treatment matches the listed felling or cleaning types.
                    if (utilizedMasses != null || TreatmentCollection.IsOfTreatmentType(previousTreatment,
                        TreatmentType.Thinning | TreatmentType.FinalFelling | TreatmentType.OtherFelling |
                        TreatmentType.Selection | TreatmentType.FinalFellingSeedTrees |
                        TreatmentType.RemovalOfOverstorey, TreatmentType.Cleaning | TreatmentType.NatureConservationUnderstoreyCleaning))
                    {
                        // calculates the residual litter also when previousTreatment equals Cleaning.
                        calculateResidualLitter(massesPreviousPeriodBefore, massesPreviousPeriodAfter,
                            utilizedMasses, harvestedTopMasses, previousTreatment);
                    }
                }

                // No need to run this last round.
                if (year == nbYears - 1)
                {
                    // Breaking here skips advancing the diameter and biomass past the last
                    // simulated year.
                    break;
                }

                meanDiamIter += diamDiff;

                // Add the yearly biomass change after each year.
                for (int j = 0; j < matrix.Length; j++)
                {
                    // Advances each biomass type by one year's change for the next iteration.
                    matrix[j].Add(masses[j]);
                }
            }

            // Stem leftovers are added to year 0 of Ls, after the loop, since calculateLitter
            // never resets Ls.
            calculateStemsCutNotExtractedLitter(predictionUnit, period);

            // Finally we have to add potential biomass increases due to treatment
            if (additionalBiomassDueToTreatment != null)
            {
                // Array indices 0–3 go to Pine, Spruce, Birch and OtherBroadleaf; the last two are
                // written under their own keys, not pooled into the model species, with the same
                // 0.001 scaling used for mortality.
                _litterAmount[LitterGroup.Lb][0][SpeciesGroupCode.Pine] += additionalBiomassDueToTreatment[0] * 0.001;
                _litterAmount[LitterGroup.Lb][0][SpeciesGroupCode.Spruce] += additionalBiomassDueToTreatment[1] * 0.001;
                _litterAmount[LitterGroup.Lb][0][SpeciesGroupCode.OtherBroadleaf] +=
                    additionalBiomassDueToTreatment[3] * 0.001;
                _litterAmount[LitterGroup.Lb][0][SpeciesGroupCode.Birch] += additionalBiomassDueToTreatment[2] * 0.001;
            }
        }

        /// <summary>
        /// Calculates the litter from stems cut and left in the forest for a PU
        /// </summary>
        /// <param name="period">period of harvest</param>
        private void calculateStemsCutNotExtractedLitter(PredictionUnit predictionUnit, int period)
        {
            var biomassLength = BiomassData.BiomassTypeLength;
            // Only index 0 is filled below; the other entries stay as freshly constructed.
            SpeciesCollection[] leftoverAmount = new SpeciesCollection[biomassLength]; // <- total
            for (int i = 0; i < biomassLength; i++)
            {
                leftoverAmount[i] = new SpeciesCollection();
            }

            // Trees are scaled by the unit's weight times its tree expansion factor before
            // summing.
            double expansionFactor = predictionUnit.Weight * predictionUnit.TreeExpansionFactor;
            foreach (Tree t in predictionUnit.Trees)
            {
                double treeAmount = expansionFactor * t.StemsCutAndLeftInForestAsLitterArray[period];
                // Trees with no cut-and-left amount for this period, or no biomass for it, are
                // skipped.
                if (treeAmount > 0 && t.BiomassArray[period] != null)
                {
                    leftoverAmount[0][t.SpeciesGroup] += treeAmount * t.BiomassArray[period].Stem;
                }
            }

            // Sums are written only into year 0, so the whole period's leftovers land in the first
            // year.
            foreach (SpeciesGroupCode sp in ModelSpecies)
            {
                // Leftovers of every included species group are pooled into Pine or Spruce.
                _litterAmount[LitterGroup.Ls][0][sp] += biomassSum(leftoverAmount[0], _speciesIncluded[sp]) * 0.001;
            }
        }

        /// <summary>
        /// Calculates the residual litter from a PU at a harvest
        /// </summary>
        /// <param name="massesPreviousPeriodBefore">Biomasses for PU at the start of the last year.</param>
        /// <param name="massesPreviousPeriodAfter">Biomasses for PU at the harvest.</param>
        /// <param name="utilizedMasses">Biomasses extracted at harvest.</param>
        private void calculateResidualLitter(SpeciesCollection[] massesPreviousPeriodBefore,
            SpeciesCollection[] massesPreviousPeriodAfter, SpeciesCollection[] utilizedMasses, 
            SpeciesCollection harvestedTopMasses, TreatmentType previousTreatment)
        {
            // A one-year scratch Litter collects the unextracted residues per model species before
            // they are merged into this object's year 0.
            Litter litterResidual = new Litter(1);
            SpeciesCollection lnUtilized = new SpeciesCollection();
            SpeciesCollection lbUtilized = new SpeciesCollection();
            SpeciesCollection lsResidual = new SpeciesCollection();
            SpeciesCollection lcUtilized = new SpeciesCollection();

            // For each model species, residue per group is the before-minus-after biomass at
            // harvest, pooled over its included groups: index 3 feeds Ln, 1 and 2 feed Lb, 6 Lm, 5
            // Lc, and 0 Ls.
            foreach (SpeciesGroupCode sp in ModelSpecies)
            {
                // Create a new litter only containing the unutilized biomasses
                litterResidual._litterAmount[LitterGroup.Ln][0][sp] =
                    biomassDiff(massesPreviousPeriodBefore[3], massesPreviousPeriodAfter[3], _speciesIncluded[sp]);
                litterResidual._litterAmount[LitterGroup.Lb][0][sp] =
                    biomassDiff(massesPreviousPeriodBefore[1], massesPreviousPeriodAfter[1], _speciesIncluded[sp]) +
                    biomassDiff(massesPreviousPeriodBefore[2], massesPreviousPeriodAfter[2], _speciesIncluded[sp]);

                litterResidual._litterAmount[LitterGroup.Lm][0][sp] =
                    biomassDiff(massesPreviousPeriodBefore[6], massesPreviousPeriodAfter[6], _speciesIncluded[sp]);

                // Residual frass is b for the model species times the residual needles, computed
                // before any extracted needles are subtracted.
                litterResidual._litterAmount[LitterGroup.Lf][0][sp] = b[(int) sp] *
                                                                      litterResidual._litterAmount[LitterGroup.Ln][0][sp];

                double topResidualWeight;
                // The exact comparison means only a plain Cleaning value keeps the full stem
                // difference; any other value, including combined flags, keeps 0.1 of it.
                if (previousTreatment == TreatmentType.Cleaning)
                {
                    topResidualWeight = 1.0;
                }
                else
                {
                    topResidualWeight = 0.1;
                }
                
                // Given harvested top masses replace the stem-difference estimate entirely.
                litterResidual._litterAmount[LitterGroup.Ls][0][sp] =
                    harvestedTopMasses == null
                        ? topResidualWeight * biomassDiff(massesPreviousPeriodBefore[0], massesPreviousPeriodAfter[0], _speciesIncluded[sp])
                        : biomassSum(harvestedTopMasses, _speciesIncluded[sp]);

                // Large roots enter as the full before-minus-after difference.
                litterResidual._litterAmount[LitterGroup.Lc][0][sp] = biomassDiff(massesPreviousPeriodBefore[5],
                    massesPreviousPeriodAfter[5], _speciesIncluded[sp]);


                // calculate the amount of biomasses extracted during harvest.
                if (utilizedMasses != null)
                {
                    // Extracted masses are summed with the same index-to-group mapping as the
                    // residues, except that nothing is extracted from Lm or Lf.
                    lnUtilized[sp] = biomassSum(utilizedMasses[3], _speciesIncluded[sp]);
                    lbUtilized[sp] = biomassSum(utilizedMasses[1], _speciesIncluded[sp]) +
                                     biomassSum(utilizedMasses[2], _speciesIncluded[sp]);

                    // Despite its name, lsResidual holds the extracted stem mass, which is
                    // subtracted from Ls below.
                    lsResidual[sp] = biomassSum(utilizedMasses[0], _speciesIncluded[sp]);

                    lcUtilized[sp] = biomassSum(utilizedMasses[5], _speciesIncluded[sp]);
                }
            }

            // Add additional litter
            foreach (LitterGroup lg in LitterGroupList)
            {
                // Every group receives its residue; for example, needles 10 before and 4 after
                // give 6, and with 2 extracted the net year-0 gain is 4.
                this._litterAmount[lg][0] += litterResidual._litterAmount[lg][0];
            }

            // Subtract utilized
            this._litterAmount[LitterGroup.Ln][0] -= lnUtilized;
            // Lm and Lf are never reduced; when utilizedMasses is null these collections are left
            // as freshly constructed.
            this._litterAmount[LitterGroup.Lb][0] -= lbUtilized;
            this._litterAmount[LitterGroup.Lc][0] -= lcUtilized;
            this._litterAmount[LitterGroup.Ls][0] -= lsResidual;
        }

        /// <summary>
        /// Calculates the summed biomass for a list of species from a SpeciesCollection
        /// </summary>
        /// <param name="speciesCollection">biomasses for PU</param>
        /// <param name="species">species</param>
        /// <returns></returns>
        private static double biomassSum(SpeciesCollection speciesCollection, IEnumerable<SpeciesGroupCode> species)
        {
            // An empty species list gives 0.
            return species.Sum(sp => speciesCollection[sp]);
        }

        /// <summary>
        /// Calculate the differences between SpeciesCollections for for a list of species
        /// </summary>
        /// <param name="massBefore">biomasses to subtract from.</param>
        /// <param name="massAfter">biomasses to subtract</param>
        /// <param name="species">species.</param>
        /// <returns>the difference between the sums of biomasses for species.</returns>
        private static double biomassDiff(SpeciesCollection massBefore, SpeciesCollection massAfter,
            IEnumerable<SpeciesGroupCode> species)
        {
            // Per species before minus after, summed; a negative value means biomass rose across
            // the harvest.
            return species.Sum(sp => massBefore[sp] - massAfter[sp]);
        }


        /// <summary>
        /// Overwrites the given year's litter for Ln, Lb, Lm, Lf and Lc of each model species;
        /// masses is the biomass state for that year.
        /// </summary>
        private void calculateLitter(double latitude, double meanDiameter,
            SpeciesCollection[] masses, PredictionUnitBiomass mortality, double prevPeriodLength, int year)
        {
            // At latitude 60, the pine needle ratio is 1.656 − 1.386 = 0.27 and the spruce ratio
            // is 0.489 − 0.378 = 0.111.
            SpeciesCollection ratioNeedleStump = new SpeciesCollection(
                new[] {SpeciesGroupCode.Pine, SpeciesGroupCode.Spruce},
                new[] {1.656 - 0.0231 * latitude, 0.489 - 0.0063 * latitude});
            // The pine ratio falls with mean diameter: at 20 it is 0.0574·exp(−1.928) + 0.00648 ≈
            // 0.0148; spruce is constant.
            SpeciesCollection ratioBranchStump = new SpeciesCollection(
                new[] {SpeciesGroupCode.Pine, SpeciesGroupCode.Spruce},
                new[]
                {
                    0.0574 * Math.Exp(-0.00482 * Math.Pow(meanDiameter, 2)) + 0.00648,
                    0.0125
                });
            double ratioMediumStump = 0.1;

            foreach (SpeciesGroupCode sp in ModelSpecies)
            {
                // The year is zeroed first because the loop below accumulates with +=.
                _litterAmount[LitterGroup.Ln][year][sp] = 0d;
                _litterAmount[LitterGroup.Lb][year][sp] = 0d;
                _litterAmount[LitterGroup.Lm][year][sp] = 0d;
                _litterAmount[LitterGroup.Lf][year][sp] = 0d;
                _litterAmount[LitterGroup.Lc][year][sp] = 0d;

                foreach (SpeciesGroupCode con in _speciesIncluded[sp])
                {
                    // A species group with no living branch mass contributes nothing, including
                    // its mortality terms.
                    if (masses[1][con] <= double.Epsilon)
                    {
                        continue;
                    }

                    // add mortality based on the mean diameter in the stand for every year.
                    _litterAmount[LitterGroup.Ln][year][sp] +=
                        ratioNeedleStump[sp] * masses[3][con] + mortality.Needle[con] * 0.001 / prevPeriodLength;
                    // Turnover of living branches plus dead branches, with branch mortality spread
                    // evenly over the period length.
                    _litterAmount[LitterGroup.Lb][year][sp] +=
                        ratioBranchStump[sp] * (masses[1][con] + masses[2][con]) +
                        (mortality.Branch[con] + mortality.DeadBranch[con]) * 0.001 / prevPeriodLength;

                    _litterAmount[LitterGroup.Lm][year][sp] +=
                        ratioMediumStump * masses[6][con] + mortality.RootMedium[con] * 0.001 / prevPeriodLength;
                    _litterAmount[LitterGroup.Lc][year][sp] +=
                        mortality.RootLarge[con] * 0.001 / prevPeriodLength;
                }

                // Frass follows the summed needle litter of all included groups.
                _litterAmount[LitterGroup.Lf][year][sp] += a * _litterAmount[LitterGroup.Ln][year][sp];
            }
        }

        /// <summary>
        /// Each getter returns the stored array itself, so changes made through it alter this
        /// litter; Ln.Length also sets how many years the next period counts as already covered.
        /// </summary>
        public SpeciesCollection[] Ln
        {
            get { return _litterAmount[LitterGroup.Ln]; }
        }

        public SpeciesCollection[] Lb
        {
            get { return _litterAmount[LitterGroup.Lb]; }
        }

        public SpeciesCollection[] Lc
        {
            get { return _litterAmount[LitterGroup.Lc]; }
        }
        public SpeciesCollection[] Ls
        {
            get { return _litterAmount[LitterGroup.Ls]; }
        }

        public SpeciesCollection[] Lm
        {
            get { return _litterAmount[LitterGroup.Lm]; }
        }

        public SpeciesCollection[] Lf
        {
            get { return _litterAmount[LitterGroup.Lf]; }
        }

        /// <summary>
        /// Exposes the dictionary itself, not a copy.
        /// </summary>
        public IDictionary<LitterGroup, SpeciesCollection[]> LitterAmount
        {
            get { return _litterAmount; }
        }
    }
}
