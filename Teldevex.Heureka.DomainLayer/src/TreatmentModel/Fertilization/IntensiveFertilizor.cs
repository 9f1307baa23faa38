/*
 * Applies intensive fertilization to a treatment unit and keeps it going in later periods through
 * a growth adjuster, which also raises site index once the plot holds saplings. Fertilize
 * registers a new adjuster tied to the current period and schedules fertilizations at year offsets
 * 0, 2 and 4. AdjustGrowth then works from the unit's CurrentPeriod and continues the series from
 * the largest offset of the previous period. Static checks decide eligibility from site, stand and
 * treatment history, while GetTimeGain and IsFertilizedIntensive read the recorded treatments.
 * AdjustAfterFinalFelling removes the fertilizations and applies the inverse site-index formula.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization {

    using Teldevex.Heureka.DomainLayer.Forest;

    using System;
    using Teldevex.Heureka.DomainLayer.CommonForestModels;
    using Teldevex.Heureka.BaseLayer.ComponentModel;
    using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

    /// <summary>
    /// Each instance holds its own period state, so every call to Fertilize adds a fresh adjuster
    /// for that unit.
    /// </summary>
    public class IntensiveFertilizor: TreatmentUnit.IGrowthAdjuster, ICloneable {

        /// <summary>
        /// The constructor is private, so instances come only from Fertilize; Int32.MaxValue marks
        /// the adjuster as not yet activated, which keeps the nextPeriod &gt;= _activationPeriod
        /// branch of AdjustGrowth closed.
        /// </summary>
        private IntensiveFertilizor(int fertilizationPeriod) {
            _fertilizationPeriod = fertilizationPeriod;
            _activationPeriod = Int32.MaxValue;
        }

        /// <summary>
        /// Linear in site index; site index 30 gives 0.2412 + 0.387 = 0.6282.
        /// </summary>
        private static double getTimeGain(double siteIndex) {
            return 0.2412 + 0.0129 * siteIndex;
        }

        /// <summary>
        /// Undone by getUnadjustedSiteIndex: 30 becomes 12.25 + 22.5 = 34.75, and (34.75 - 12.25) /
        /// 0.75 gives 30 back.
        /// </summary>
        private static double getAdjustedSiteIndex(double siteIndex) {
            return 12.25 + 0.75 * siteIndex;
        }

        private static double getUnadjustedSiteIndex(double siteIndex) {
            return (siteIndex - 12.25) / 0.75;
        }

        /// <summary>
        /// Apply intensive fertilization for the stand 
        /// </summary>
        /// <param name="treatmentUnit"></param>
        /// <param name="controlCategory"></param>
        public static void Fertilize(Forest.TreatmentUnit treatmentUnit, IControlCategory controlCategory) {
            // Add growth modifier
            treatmentUnit.AddGrowthAdjuster(new IntensiveFertilizor(treatmentUnit.CurrentPeriod));
            // Offsets 0, 2 and 4; AdjustGrowth later reads the largest of these, 4, to continue
            // the series.
            for (int i = 0; i < 5; i += 2) {
                addTreatments(treatmentUnit, treatmentUnit.CurrentPeriod, i);
            }
            // Apply updates to all future periods
            treatmentUnit.UpdateAfter();
        }

        /// <summary>
        /// Returns 1.0 unless the unit's Before state has saplings, an intensive fertilization sits
        /// in period CurrentPeriod minus the found index, and no final felling is found at an index
        /// at or below that fertilization's; only then is the site-index-based gain returned.
        /// </summary>
        public static double GetTimeGain(PredictionUnit pUnit) {
            TreatmentUnit tu = pUnit.TreatmentUnit;
            if ((tu.Before.PlotTypes & PlotTypes.Saplings) == 0) {
                return 1.0;
            }
            int iFert = tu.Treatments.Find(TreatmentType.Fertilization, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, false);
            if (iFert < 0) { // No fertilization treatment
                return 1.0;
            }
            bool intensive = false;
            foreach (Treatment t in tu.Treatments[tu.CurrentPeriod - iFert]) {
                if (t.TreatmentType == TreatmentType.Fertilization) {
                    if (t.FertilizationDetails != null && t.FertilizationDetails.Intensive) {
                        intensive = true;
                        break;
                    }
                }
            }
            if (!intensive) {
                return 1.0;
            }
            int iFellingTreatment = tu.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, false);
            // Equal indexes also count, so a felling found at the same index as the fertilization
            // cancels the gain.
            if (iFellingTreatment > -1 && iFert >= iFellingTreatment) {
                return 1.0;
            }
            return getTimeGain(pUnit.Before.SiteIndex);
        }

        /// <summary>
        /// This is the same search as in GetTimeGain but without the sapling check; here only a
        /// fertilization index strictly greater than the felling index rules it out.
        /// </summary>
        public static bool IsFertilizedIntensive(TreatmentUnit treatmentUnit) {
            int iFertilization = treatmentUnit.Treatments.Find(TreatmentType.Fertilization, false);
            if (iFertilization < 0) {
                return false;
            }
            int iFinalFelling = treatmentUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, false);
            if (iFinalFelling >= 0 && iFertilization > iFinalFelling) {
                return false;
            }
            // Check fertilization in previous period
            foreach (Treatment t in treatmentUnit.Treatments[treatmentUnit.CurrentPeriod - iFertilization]) {
                if (t.TreatmentType == TreatmentType.Fertilization) {
                    if (t.FertilizationDetails != null && t.FertilizationDetails.Intensive) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes all fertilization at last final felling
        /// </summary>
        /// <param name="treatmentUnit"></param>
        internal static void AdjustAfterFinalFelling(Forest.TreatmentUnit treatmentUnit) {
            // The returned period starts the range of periods, up to but not including the current
            // one, whose later results are cleared.
            int iPeriod = treatmentUnit.Treatments.ClearFertilizationsAtFinalFelling(treatmentUnit.CurrentPeriod, true, 5.0);
            for (int i = iPeriod; i < treatmentUnit.CurrentPeriod; i++) {
                treatmentUnit.GetResult(i).ClearResultsAfter();
            }
            // The After site index is recomputed from the Before value by the inverse formula, so
            // a raised 34.75 becomes 30.
            foreach (PredictionUnit pUnit in treatmentUnit.PredictionUnits) {
                pUnit.After.SiteIndex = getUnadjustedSiteIndex(pUnit.Before.SiteIndex);
            }
        }

        /// <summary>
        /// Restores fertilizations into the period before currentPeriod, continuing from the
        /// largest fertilization offset two periods back, and then clears the results after that
        /// period.
        /// </summary>
        private static void addPreviouslyRemovedFertilizations(Forest.TreatmentUnit treatmentUnit, int currentPeriod) {
            double fert = 0.0;
            foreach (Treatment t in treatmentUnit.Treatments[currentPeriod - 2]) {
                if (t.TreatmentType == TreatmentType.Fertilization) {
                    if (t.YearOffset > fert)
                        fert = t.YearOffset;
                }
            }
            // The offset is shifted back by 5 so that new offsets continue from it: a largest
            // offset of 4 becomes -1, which gives 4 in the sapling branch or 1 and 3 in the other.
            // A largest offset of 0 is left at 0, which gives 5, or 2 and 4.
            if (fert > 0.0)
                fert -= 5;
            if (((int)treatmentUnit.GetBefore(treatmentUnit.CurrentPeriod - 1).PlotTypes & (int)PlotTypes.Saplings) > 0) {
                // Only in plot with QMD saplings                
                addTreatments(treatmentUnit, currentPeriod - 1, fert + 5);
            }
            else {
                // Previous period was not QMD sapling, add fertilization of deciduous and pine
                for (double i = fert + 2; i < (4.9); i += 2) {
                    addTreatments(treatmentUnit, currentPeriod - 1, i);
                }
            }
            // Clear results after
            treatmentUnit.GetResult(currentPeriod - 1).ClearResultsAfter();
        }

        /// <summary>
        /// One Treatment object is created, and that same instance is added to every prediction
        /// unit's PreviousTreatments and to the unit's own Treatments for the period.
        /// </summary>
        private static void addTreatments(Forest.TreatmentUnit treatmentUnit, int period, double yearOffset) {
            Treatment fert = new Treatment(TreatmentType.Fertilization, yearOffset,
                new Treatment.FertilizationTreatmentDetails(true));
            foreach (PredictionUnit pUnit in treatmentUnit.PredictionUnits) {
                pUnit.PreviousTreatments.Add(period, fert);
            }
            treatmentUnit.Treatments.Add(period, fert);
        }

        /// <summary>
        /// Uses the unit's soil data and the spruce site index of its After state. Wet or dry soil
        /// always fails, and moist soil fails only in the north. The spruce site index must not
        /// exceed the limit for the unit's region, and any region other than North and Middle uses
        /// the South limit.
        /// </summary>
        public static bool CheckSiteRestrictions(Forest.TreatmentUnit treatmentUnit, IntensiveFertilizationSiteIndexSettings siRestrictions) {
            SiteData siteData = treatmentUnit.SiteData;
            ForestData trtStats = treatmentUnit.After;
            // Site restrictions
            if (siteData.SoilMoistCode == SoilMoistureType.Wet || siteData.SoilMoistCode == SoilMoistureType.Dry)
                return false;
            if (siteData.PartOfSweden == PartOfSweden.North) {
                if (siteData.SoilMoistCode == SoilMoistureType.Moist)
                    return false;

                if (trtStats.SiteIndexSpruce > siRestrictions.North)
                    return false;
            }
            else {
                if (siteData.PartOfSweden == PartOfSweden.Middle) {
                    if (trtStats.SiteIndexSpruce > siRestrictions.Middle)
                        return false;
                }
                else {
                    if (trtStats.SiteIndexSpruce > siRestrictions.South)
                        return false;
                }
            }
            return true;
        }

        public static bool CheckStandRestrictions(Forest.TreatmentUnit treatmentUnit,
            double minPropSpruce, MinMax meanHeight, double minStems) {
            // Works on the sapling statistics of the After state; with 2000 sapling stems and
            // minPropSpruce 0.8, at least 1600 must be spruce, and the height bounds are
            // inclusive, so 2.0 and 4.0 both pass.
            ForestData trtStats = treatmentUnit.After;
            // Stand restrictions
            if (trtStats.NoOfStemsSaplings < minStems)
                return false;
            if (trtStats.SpeciesNoOfStemsSaplings[SpeciesGroupCode.Spruce] < trtStats.NoOfStemsSaplings * minPropSpruce)
                return false;
            if (trtStats.MeanHeightMainSaplings < meanHeight.Min || trtStats.MeanHeightMainSaplings > meanHeight.Max)
                return false;
            return true;
        }

        /// <summary>
        /// Uses fixed limits (80 percent spruce, mean height 2 to 4, at least 1500 sapling stems)
        /// and does not check treatment history.
        /// </summary>
        public static bool IsIntensiveFertilizationApplicable(Forest.TreatmentUnit treatmentUnit) {
            return CheckSiteRestrictions(treatmentUnit, new IntensiveFertilizationSiteIndexSettings(26, 30, 34)) &&
                   CheckStandRestrictions(treatmentUnit, 0.8, new MinMax(2.0, 4.0), 1500.0);
        }

        /// <summary>
        /// Site restrictions are always checked; the stand and treatment checks are optional and
        /// run only while the result is still true.
        /// </summary>
        public static bool IsIntensiveFertilizationApplicable(Forest.TreatmentUnit treatmentUnit,
            double minPropSpruce, MinMax meanHeight, IntensiveFertilizationSiteIndexSettings siRestrictions,
            double minStems, bool checkStandRestrictions, bool checkTreatments) {
            bool applicable = CheckSiteRestrictions(treatmentUnit, siRestrictions);

            if (checkStandRestrictions && applicable)
                applicable = CheckStandRestrictions(treatmentUnit, minPropSpruce, meanHeight, minStems);

            if (checkTreatments && applicable)
                applicable = checkTreatmentRestrictions(treatmentUnit);

            return applicable;
        }

        /// <summary>
        /// Same as the previous overload, except that the stand restrictions are always checked.
        /// </summary>
        public static bool IsIntensiveFertilizationApplicable(Forest.TreatmentUnit treatmentUnit,
            double minPropSpruce, MinMax meanHeight, IntensiveFertilizationSiteIndexSettings siRestrictions,
            double minStems, bool checkTreatments) {
            bool applicable = CheckSiteRestrictions(treatmentUnit, siRestrictions) &&
                CheckStandRestrictions(treatmentUnit, minPropSpruce, meanHeight, minStems);

            if (checkTreatments && applicable)
                applicable = checkTreatmentRestrictions(treatmentUnit);

            return applicable;

        }

        /// <summary>
        /// True when no fertilization is found, false when one is found but no final felling is,
        /// and otherwise true only if the felling index is below the fertilization index.
        /// </summary>
        public static bool checkTreatmentRestrictions(Heureka.DomainLayer.Forest.TreatmentUnit treatmentUnit) {
            // No fertilization
            int iFertilization = treatmentUnit.Treatments.Find(TreatmentType.Fertilization, false);
            if (iFertilization < 0) {
                return true;
            }
            int iFinalFelling = treatmentUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, false);
            if (iFinalFelling < 0) {
                return false;
            }

            return iFinalFelling < iFertilization;
        }

        /// <summary>
        /// The period in which Fertilize was applied; nothing new is added until CurrentPeriod
        /// passes it.
        /// </summary>
        private int _fertilizationPeriod;
        /// <summary>
        /// The period in which the site-index raise was applied, or Int32.MaxValue while the
        /// adjuster is inactive.
        /// </summary>
        private int _activationPeriod;

        /// <summary>
        /// Method used by grouth engine to adjust growth before grow is calculated
        /// </summary>
        /// <param name="treatmentUnit"></param>
        /// <returns></returns>
        public bool AdjustGrowth(Forest.TreatmentUnit treatmentUnit) {
            int nextPeriod = treatmentUnit.CurrentPeriod;
            bool applyUpdates = false;
            // Check if there is a final felling in plot
            int iTreatment = treatmentUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, false);
            // Once a final felling is found, the adjuster stops adding treatments as soon as
            // nextPeriod minus the felling index exceeds the fertilization period.
            if (iTreatment > -1) {
                // Abbort if final felling has occured before next period
                if (nextPeriod - iTreatment > _fertilizationPeriod)
                    return applyUpdates;
            }
            // Correct fertilization to ensure fertilization for each year of setting "fertilizationPeriod"
            if (nextPeriod > _fertilizationPeriod && treatmentUnit.Treatments.Find(nextPeriod - 1, TreatmentType.Fertilization, 1, false) == -1) {
                // Runs when no fertilization is found in the previous period, so the series is
                // rebuilt there before lastFert is read from it below.
                addPreviouslyRemovedFertilizations(treatmentUnit, nextPeriod);
            }
            // Find last fertilization year offset
            double lastFert = 0;
            if (nextPeriod > 0) {
                foreach (Treatment t in treatmentUnit.Treatments[(nextPeriod - 1)]) {
                    if (t.TreatmentType == TreatmentType.Fertilization) {
                        if (t.YearOffset > lastFert)
                            lastFert = t.YearOffset;
                    }
                }
            }
            // The same shift as in addPreviouslyRemovedFertilizations: a last offset of 4 becomes
            // -1, so a single fertilization lands at 4 and the two-year series at 1 and 3.
            if (lastFert > 0)
                lastFert -= 5;
            // Check activation period
            if (nextPeriod < _activationPeriod && nextPeriod > _fertilizationPeriod) {
                // Activation period
                if (((int)treatmentUnit.Before.PlotTypes & (int)PlotTypes.Saplings) > 0) {
                    // Activate
                    _activationPeriod = nextPeriod;
                    // Activation raises each prediction unit's Before site index once; later
                    // periods go to the else-if branch and add only one fertilization each.
                    foreach (PredictionUnit p in treatmentUnit.PredictionUnits) {
                        p.Before.SiteIndex = getAdjustedSiteIndex(p.Before.SiteIndex);
                    }
                    addTreatments(treatmentUnit, nextPeriod, lastFert + 5);
                    applyUpdates = true;
                }
                else {
                    // Without saplings the adjuster stays inactive and this period gets the
                    // two-year series instead, and the sapling check runs again in the next
                    // period.
                    _activationPeriod = Int32.MaxValue;
                    for (double i = lastFert + 2; i < (4.9); i += 2) {
                        addTreatments(treatmentUnit, nextPeriod, i);
                    }
                }
            }
            else if (nextPeriod >= _activationPeriod) {
                // Period set before this period, apply current fertilization
                addTreatments(treatmentUnit, nextPeriod, lastFert + 5);
            }
            // True only in the activation period; every other path returns false.
            return applyUpdates;
        }

        public bool BeforeTreatment {
            get { return true; }
        }

        #region ICloneable Members

        /// <summary>
        /// Makes a shallow copy; both fields are ints, so the copy's activation state changes
        /// independently of the original's.
        /// </summary>
        public object Clone() {
            return MemberwiseClone();
        }

        #endregion
    }
}
