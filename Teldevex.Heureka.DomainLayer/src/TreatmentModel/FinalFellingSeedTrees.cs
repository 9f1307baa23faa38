/*
 * Performs a seed tree final felling and later removes the seed trees. DoFinalFellingSeedTrees
 * picks the species to retain, derives the cutting intensity from a basal area target and calls
 * HuginThinningSimulator. On success it registers a FinalFellingSeedTrees instance as a growth
 * adjuster, holding the removal year. In the period that contains that year, AdjustGrowth sets the
 * residual stems of non-retained seed trees to zero and records a removal treatment.
 */
using System;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    public class FinalFellingSeedTrees : TreatmentUnit.IGrowthAdjuster, ICloneable
    {
        /// <summary>
        /// Calendar year, which can be fractional, in which the seed trees are removed.
        /// </summary>
        private double _removalYear;
        /// <summary>
        /// Its cutting details are reused for the removal treatment.
        /// </summary>
        private Treatment _finalFellingTreatment;
        
        private FinalFellingSeedTrees(double removalYear, int treatmentperiod, Treatment finalFellingTreatment)
        {
            _removalYear = removalYear;
            _finalFellingTreatment = finalFellingTreatment;
        }

        /// <summary>
        /// Performs seed tree felling by calling HuginThinningSimulator
        /// </summary>
        public static bool DoFinalFellingSeedTrees(TreatmentUnit tUnit, TreatmentModelControlTable configuration, Treatment finalFellingTreatment, TreeRetention retention)
        {
            HuginThinningSimulator TS = new HuginThinningSimulator(configuration);
            SpeciesGroupCode retainedSpecies = getRetainedSpecies(tUnit, retention);
            // Intensity is the share of the retained species' basal area to cut.
            double intensity = getIntensity(tUnit, retention, retainedSpecies);
            // On success, the removal year is the unit's year plus the felling's year offset plus
            // the retention's removal time, e.g. 2030 + 2 + 10 = 2042.
            bool success = TS.SeedTreeFinalFelling(tUnit, finalFellingTreatment.CuttingDetails.MinDiameter, intensity, finalFellingTreatment, retainedSpecies);
            //Add growth adjustment if felling is successful
            if (success)
                tUnit.AddGrowthAdjuster(new FinalFellingSeedTrees(tUnit.Year + finalFellingTreatment.YearOffset+retention.RemovalTime, tUnit.CurrentPeriod, finalFellingTreatment));
           
            return success;//Removed from treatment at a later date
        }

        /// <summary>
        /// Example: mean height 20 and ratio 0.25 retain 5; with 20 of the species' basal area, the
        /// intensity is (20 - 5) / 20 = 0.75. If the species has no basal area, the intensity is 0.
        /// </summary>
        private static double getIntensity(TreatmentUnit treatmentUnit, TreeRetention retention, SpeciesGroupCode retainedSpecies)
        {
            double retainedBasalArea = getRetainedBasalArea(treatmentUnit, retention, retainedSpecies);
            double currBasalArea = treatmentUnit.Before.SpeciesBasalArea[retainedSpecies];
            if (currBasalArea >= double.Epsilon)
                return (currBasalArea - retainedBasalArea) / currBasalArea;
            return 0.0;
        }

        /// <summary>
        /// Applicable when the species to retain has at least the retention's minimum basal area
        /// before treatment.
        /// </summary>
        public static bool IsFinalFellingApplicable(TreatmentUnit treatmentUnit, TreeRetention retention)
        {
            return treatmentUnit.Before.SpeciesBasalArea[getRetainedSpecies(treatmentUnit, retention)] >= retention.MinimumRetainedBasalArea;
        }

        /// <summary>
        /// Uses the configured species unless the dominant species is to be retained; in that case
        /// RetainedSpecies is ignored.
        /// </summary>
        private static SpeciesGroupCode getRetainedSpecies(TreatmentUnit treatmentUnit, TreeRetention retention)
        {
            if (retention.RetainDominantSpecies == false)
                return retention.RetainedSpecies;
            return treatmentUnit.Before.DominantSpecies;
        }

        /// <summary>
        /// The retained basal area is the mean height excluding overstorey times
        /// BasalAreaToHgvRatio.
        /// </summary>
        private static double getRetainedBasalArea(TreatmentUnit treatmentUnit, TreeRetention retention, SpeciesGroupCode retainedSpecies)
        {
            return treatmentUnit.Before.MeanHeightExclOverstorey * retention.BasalAreaToHgvRatio;
        }

       

        /// <summary>
        /// Acts only in the period whose half-open span [Year, Year + PeriodLength) contains the
        /// removal year. It returns false on every path.
        /// </summary>
        public bool AdjustGrowth(TreatmentUnit treatmentUnit)
        {

            //Define time span
            double currentTreatmentUnitYear = treatmentUnit.Year;
            if (_removalYear >= currentTreatmentUnitYear && _removalYear < currentTreatmentUnitYear + treatmentUnit.PeriodLength)
            {
       
                // Example: year 2040 and removal year 2042 give an offset of 2 years within the
                // period.
                double removalOffsetYear = _removalYear - currentTreatmentUnitYear;
                Treatment removeSeedTreatment = new Treatment(TreatmentType.RemovalOfSeedTrees, removalOffsetYear, _finalFellingTreatment.CuttingDetails);
                foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
                {
                    bool changedTreeResidual = false;
                    foreach (Tree tree in predictionUnit.Trees.TreesAndIngrownTrees)
                    {
                        // Only seed trees without the Retained type are removed; trees of all
                        // other types stay.
                        if (tree.IsTypeOf(TreeType.SeedTree) && (tree.IsTypeOf(TreeType.Retained) == false))
                        {
                            tree.StemsResidual = 0;
                            changedTreeResidual = true;
                            // Removed trees get a residual category by whether they were valid:
                            // invalid trees stay InvalidTree, others become RemovedTree.
                            tree.TreeCategoryResidual = tree.TreeCategory == TreeCategoryType.InvalidTree ? TreeCategoryType.InvalidTree : TreeCategoryType.RemovedTree;
                        }
                    }
                    // Units with no removed tree are not updated, but the removal treatment is
                    // still added to the treatment unit below.
                    if (changedTreeResidual)
                        predictionUnit.UpdateAfter(removeSeedTreatment, AgeType.EvenAged);
                }

                treatmentUnit.Treatments.Add(removeSeedTreatment);
                treatmentUnit.UpdateAfter();

            }
            return false;
        }//end AdjustGrowth

        public bool BeforeTreatment
        {
            get { return false; }
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
