/*
 * Enforced thinning runs over a collection of treatment classes after all areas are known. It
 * keeps picking eligible classes at random and thinning them until the harvested volume reaches a
 * share of a maximum volume, or until no candidates are left. Before the loop, initialize puts
 * each candidate in a cell by age class and RGD class, then sums its adjusted area into that cell.
 * It then scales each cell by the configured share, which turns the matrix into a remaining-area
 * budget per cell. The loop spends that budget as units are thinned, and the method returns the
 * units whose thinning succeeded.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    /// Performs enforced thinning when all areas in the production calculation are calculated and processed.
    /// This so that we have access to all areas when determining how much area to thin. Since executed thinners are
    /// reported away from the main treatment, we need a way of returning the Treatment Units executed for thinning.
    /// </summary>
    public class EnforcedThinning
    {
        private readonly SimulationControlTable _simControlTable;
        private readonly TreatmentUnitEngine _treatmentUnitEngine;
        private readonly IThinningGuide _thinningGuide;
        private readonly EnforcedThinningDistribution _thinningDistribution;
        /// <summary>
        /// Only the outer array is allocated here, and its rows stay null until clearAreaMatrix
        /// runs. The static lengths it uses are set before any instance exists, so the declaration
        /// order of the fields does not matter.
        /// </summary>
        private double[][] _areaMatrix = new double[_ageArrayLength][];
        private readonly Random _random;
        /// <summary>
        /// This field and the next map each candidate to the age and basal-area cell found in
        /// initialize, so the loop can find which budget to charge without classifying the unit
        /// again.
        /// </summary>
        private readonly Dictionary<TreatmentClass, int> _ageClassDictionary = new Dictionary<TreatmentClass, int>();
        private readonly Dictionary<TreatmentClass, int> _baClassDictionary = new Dictionary<TreatmentClass, int>();
        private static readonly int _ageArrayLength = Enum.GetValues(typeof(EnforcedThinningDistribution.AgeClassBoundary)).Length;
        private static readonly int _basalAreaArrayLength = Enum.GetValues(typeof(EnforcedThinningDistribution.BasalAreaClassBoundary)).Length;

        public EnforcedThinning(SimulationControlTable configuration, TreatmentUnitEngine treatmentUnitEngine)
        {
            _simControlTable = configuration;
            _thinningDistribution = configuration.EnforcedThinningShare.Distribution;
            _treatmentUnitEngine = treatmentUnitEngine;
            _thinningGuide = _treatmentUnitEngine.GetThinningGuide();
            // The random source is seeded from the current project under a salt kept for enforced
            // thinning, so the order in which candidates are picked depends on the project and not
            // on the clock.
            _random = AnalysisArea.GetRandomFromCurrentProject(RandomSeedSalt.EnforcedThinning);
        }

        public List<TreatmentUnit> ApplyThinning(TreatmentClassCollection treatmentClassCollection, double maxVolume, ref double totalVolume,
            bool verboseOutput, StringBuilder sbTreated)
        {
            // This is the volume target, for example a maxVolume of 10000 with a MaxProportion of
            // 0.2 gives 2000. totalVolume is passed by ref into ExecuteThinning, and the loop
            // stops once it reaches this target.
            var volumeToReach = maxVolume * _simControlTable.EnforcedThinningShare.MaxProportion;
            var thinnedTreatmentUnits = new List<TreatmentUnit>();
            var availableTreatmentClasses = getAvailableTreatmentClasses(treatmentClassCollection);
            initialize(availableTreatmentClasses);

            // Every pass of the loop removes one candidate, so the loop ends even if no thinning
            // ever succeeds.
            while (totalVolume < volumeToReach && availableTreatmentClasses.Count > 0)
            {
                int rnd = _random.Next(availableTreatmentClasses.Count);
                TreatmentClass treatmentClass = availableTreatmentClasses[rnd];

                // The candidate's volume share is area times standing volume times thinning grade.
                // For example, 2 × 150 × 0.3 gives 90. ThinningGrade is only set in initialize, so
                // initialize has to run before this line.
                double volume = treatmentClass.TreatmentUnit.AdjustedAreaFactor * treatmentClass.TreatmentUnit.Before.Volume * treatmentClass.ThinningGrade;
                if (totalVolume + volume > volumeToReach)
                {
                    // A candidate that would push the total past the target is dropped for good
                    // rather than retried. A smaller one picked later can still fit.
                    availableTreatmentClasses.RemoveAt(rnd);
                    continue;
                }

                int ageClass = _ageClassDictionary[treatmentClass];
                int baClass = _baClassDictionary[treatmentClass];
                // The cell's budget is checked before the area is subtracted. A unit can therefore
                // be thinned while only a little budget is left, and the last unit in a cell can
                // push that cell below zero.
                if (_areaMatrix[ageClass][baClass] > double.Epsilon)
                {
                    if (ThinningPlanner.ExecuteThinning(treatmentClass, _treatmentUnitEngine, _simControlTable.Thinning, ref totalVolume, verboseOutput, sbTreated, enforced: true))
                    {
                        thinnedTreatmentUnits.Add(treatmentClass.TreatmentUnit);
                    }
                    // The area is charged to the cell whether or not ExecuteThinning reported
                    // success.
                    _areaMatrix[ageClass][baClass] -= treatmentClass.TreatmentUnit.AdjustedAreaFactor;
                }
                availableTreatmentClasses.Remove(treatmentClass);
            }

            return thinnedTreatmentUnits;
        }

        /// <summary>
        /// A candidate must be a sample plot of a realization unit with a positive basal-area mean
        /// height, no wind throw and no treatment carried out yet.
        /// </summary>
        private List<TreatmentClass> getAvailableTreatmentClasses(TreatmentClassCollection treatmentClassCollection)
        {
            return treatmentClassCollection.Cast<TreatmentClass>().Where(tc => tc.TreatmentUnit.Before.PlotTypes == PlotTypes.Sample
                && tc.BAMeanHeight > double.Epsilon && tc.TreatmentUnit.TreatmentUnitType == TreatmentUnitType.Realization
                && tc.WindThrownTreatment == WindThrowTreatment.NoWindThrow && tc.ExecutedTreatment == TreatmentType.None).ToList();
        }

        private void initialize(List<TreatmentClass> treatmentClasses)
        {
            var ageUpperLimits = EnforcedThinningDistribution.AgeClassUpperLimits;
            var baUpperLimits = EnforcedThinningDistribution.BasalAreaUpperLimits;
            clearAreaMatrix();
            foreach (TreatmentClass tc in treatmentClasses)
            {
                int ageClass = -1;
                int baClass = -1;
                double domHeight = Production.GetDominantHeight(tc.TreatmentUnit);
                // The thinning guide is one shared object that is reset for each unit.
                // MinValueBeforeThinning and TargetValueAfterThinning are read right after this
                // call, so they apply to the current unit.
                _thinningGuide.SetThinningGuide(tc.TreatmentUnit, domHeight);
                var rgd = ThinningPlanner.GetRGD(tc.TreatmentUnit.Before.BasalArea, _thinningGuide.MinValueBeforeThinning,
                    _thinningGuide.TargetValueAfterThinning);
                tc.ThinningGrade = ThinningGradeFunction.GetEnforcedThinningGrade(_simControlTable, tc.TreatmentUnit.Before.BasalArea, _thinningGuide.MinValueBeforeThinning);
                // A dominant height of 11 m or less always goes to the first age class, whatever
                // the relative age. Taller stands are classed by relative age, starting at index 1
                // and skipping the first limit. For example, a relative age of 0.95 fails 0.5 and
                // 0.9 and passes 1.1, so it gets class 3.
                if (domHeight <= 11)
                {
                    ageClass = 0;
                }
                else
                {
                    for (int i = 1; i < ageUpperLimits.Count; i++)
                    {
                        if (tc.RelativeAge < ageUpperLimits[i])
                        {
                            ageClass = i;
                            break;
                        }
                    }
                }
                // The RGD is matched to the first upper limit it lies below. For example, 0.8
                // fails 0.5 and 0.75 and passes 1, so it gets class 2. The last limit is
                // double.MaxValue, so only NaN or an infinite value would find no class.
                for (int i = 0; i < baUpperLimits.Count; i++)
                {
                    if (rgd < baUpperLimits[i])
                    {
                        baClass = i;
                        break;
                    }
                }

                if (ageClass == -1)
                {
                    throw new HeurekaModelErrorException(string.Format("Could not determine class for relative age {0} for TreatmentUnit '{1}'",
                        tc.RelativeAge.ToString(), tc.TreatmentUnit.Description));
                }
                if (baClass == -1)
                {
                    throw new HeurekaModelErrorException(string.Format("Could not determine class for relative basal area diff (RGD) {0} for TreatmentUnit '{1}'",
                        rgd.ToString(), tc.TreatmentUnit.Description));
                }

                _areaMatrix[ageClass][baClass] += tc.TreatmentUnit.AdjustedAreaFactor;
                _ageClassDictionary.Add(tc, ageClass);
                _baClassDictionary.Add(tc, baClass);
            }
            // The summed area in each cell is multiplied by its configured share. For example, 200
            // area units with a share of 0.10 leave a budget of 20. The distribution matrix must
            // have the same shape as the enum lengths used here.
            for (int i = 0; i < _areaMatrix.Length; i++)
            {
                for (int j = 0; j < _areaMatrix[i].Length; j++)
                {
                    _areaMatrix[i][j] *= _thinningDistribution.Distribution[i][j];
                }
            }
        }

        private void clearAreaMatrix()
        {
            // A fresh matrix is allocated each time, so budgets from an earlier call to
            // ApplyThinning do not carry over.
            _areaMatrix = new double[_ageArrayLength][];
            for (int i = 0; i < _areaMatrix.Length; i++)
            {
                _areaMatrix[i] = new double[_basalAreaArrayLength];
            }
        }
    }
}
