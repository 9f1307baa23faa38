/*
 * Models intensive fertilization of a treatment unit. Fertilize registers an IntensiveFertilizer
 * growth adjuster and books three fertilizations in the current period. After that, AdjustGrowth
 * runs for each period: it books later fertilizations at a fixed interval and raises the pine site
 * index of sapling prediction units. The static checks screen a unit by its site (soil moisture,
 * region and spruce site index), by the state of its saplings after treatment, and by its
 * fertilization and final-felling history. GetTimeGain and IsFertilizedIntensive read the booked
 * treatments back, and AdjustAfterFinalFelling clears results and reverses the site-index raise;
 * each booked fertilization goes both to the unit's treatment list and to every prediction unit's
 * previous treatments.
 */
using System;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using static Teldevex.Heureka.DomainLayer.Forest.Treatment;
using static Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization
{
    public class IntensiveFertilizer : IGrowthAdjuster, ICloneable
    {
        /// <summary>
        /// Period in which intensive fertilization started, set by Fertilize. It serves as the
        /// first fertilization period when none is found, and as the limit in AdjustGrowth on how
        /// many periods after a final felling the adjuster still acts.
        /// </summary>
        private int _firstIntensiveFertPeriod;
        /// <summary>
        /// Interval in five-year periods between fertilizations on sapling plots. The look-back
        /// window in getNextFertilizationPeriod is this plus one, but never less than three.
        /// </summary>
        private readonly int _minIntervalPeriods;

        private IntensiveFertilizer(int firstIntensiveFertPeriod, int minIntervalPeriods)
        {
            this._firstIntensiveFertPeriod = firstIntensiveFertPeriod;
            this._minIntervalPeriods = minIntervalPeriods;
        }

        /// <summary>
        /// Growth time gain from site index; for example, site index 30 gives 0.2412 + 0.0129 × 30
        /// = 0.6282.
        /// </summary>
        private static double getTimeGain(double siteIndex)
        {
            return 0.2412 + 0.0129 * siteIndex;
        }

        /// <summary>
        /// Raise applied to the spruce site index while fertilized; for example, 28 becomes 12.25 +
        /// 0.75 × 28 = 33.25.
        /// </summary>
        private static double getAdjustedSiteIndex(double siteIndex)
        {
            return 12.25 + 0.75 * siteIndex;
        }

        /// <summary>
        /// Exact inverse of getAdjustedSiteIndex, so 33.25 maps back to 28; AdjustAfterFinalFelling
        /// uses it to undo the raise.
        /// </summary>
        private static double getUnadjustedSiteIndex(double siteIndex)
        {
            return (siteIndex - 12.25) / 0.75;
        }

        /// <summary>
        /// Registers the adjuster with the current period as its start, then books fertilizations
        /// at year offsets 0, 2 and 4. All three offsets are under five years, so they stay in the
        /// current period. UpdateAfter is called last so the unit's after-state includes the new
        /// treatments.
        /// </summary>
        public static void Fertilize(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit treatmentUnit, 
            IControlCategory controlCategory, int minIntervalPeriods)
        {
            treatmentUnit.AddGrowthAdjuster(new IntensiveFertilizer(treatmentUnit.CurrentPeriod, minIntervalPeriods));
            for (int i = 0; i < 5; i += 2)
                addTreatments(treatmentUnit, treatmentUnit.CurrentPeriod, (double)i);
            treatmentUnit.UpdateAfter();
        }

        /// <summary>
        /// Returns a growth time multiplier, where 1.0 means no gain. The site-index gain applies
        /// only when the unit has sapling plots, a fertilization is found and its period holds an
        /// intensive one, and the found value is below any found final-felling value.
        /// </summary>
        public static double GetTimeGain(PredictionUnit pUnit)
        {
            Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit tUnit = pUnit.TreatmentUnit;
            if ((tUnit.Before.PlotTypes & PlotTypes.Saplings) == 0)
                return 1.0;

            // Find takes the final-felling types as a second argument, apart from the target type;
            // a negative result means nothing was found.
            int fertPeriod = tUnit.Treatments.Find(TreatmentType.Fertilization, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, false);
            if (fertPeriod < 0)
                return 1.0;

            bool fertilizedIntensive = false;
            // The found value is subtracted from the current period to index the treatment list,
            // and that period is searched for a fertilization flagged intensive.
            foreach (Treatment treatment in tUnit.Treatments[tUnit.CurrentPeriod - fertPeriod])
            {
                if (treatment.TreatmentType == TreatmentType.Fertilization && treatment.FertilizationDetails != null && treatment.FertilizationDetails.Intensive)
                {
                    fertilizedIntensive = true;
                    break;
                }
            }
            if (!fertilizedIntensive)
                return 1.0;

            int finalFellingPeriod = tUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, false);
            // A fertilization value equal to the final-felling value also yields no gain here.
            if (finalFellingPeriod > -1 && fertPeriod >= finalFellingPeriod)
                return 1.0;

            return getTimeGain(pUnit.Before.SiteIndex);
        }

        /// <summary>
        /// Same lookup as GetTimeGain but with no stop types, and with no sapling check. It is
        /// false when no fertilization is found or when the found value is strictly greater than a
        /// found final-felling value; otherwise it is true only if that period holds an intensive
        /// fertilization.
        /// </summary>
        public static bool IsFertilizedIntensive(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit treatmentUnit)
        {
            int fertPeriod = treatmentUnit.Treatments.Find(TreatmentType.Fertilization, false);
            if (fertPeriod < 0)
                return false;

            int cuttingPeriod = treatmentUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, false);
            if (cuttingPeriod >= 0 && fertPeriod > cuttingPeriod)
                return false;

            foreach (Treatment treatment in treatmentUnit.Treatments[treatmentUnit.CurrentPeriod - fertPeriod])
            {
                if (treatment.TreatmentType == TreatmentType.Fertilization && treatment.FertilizationDetails != null && treatment.FertilizationDetails.Intensive)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The value returned by ClearFertilizationsAtFinalFelling starts the loop, and each result
        /// from that period up to the one before the current period is cleared so it gets
        /// recomputed. Then every prediction unit's pine site index is reset. For non-pine
        /// site-index species, the spruce index goes through getUnadjustedSiteIndex, which reverses
        /// the raise made in AdjustGrowth.
        /// </summary>
        internal static void AdjustAfterFinalFelling(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit treatmentUnit)
        {
            int sIndexPeriod;
            for (sIndexPeriod =
                treatmentUnit.Treatments.ClearFertilizationsAtFinalFelling(treatmentUnit.CurrentPeriod, true, 5.0);
                sIndexPeriod < treatmentUnit.CurrentPeriod; ++sIndexPeriod)
                treatmentUnit.GetResult(sIndexPeriod).ClearResultsAfter();
            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
            {
                double pineSindex = predictionUnit.Before.SiteIndexSpecies != SpeciesGroupCode.Pine
                    ? getUnadjustedSiteIndex(predictionUnit.Before.SiteIndexSpruce)
                    : predictionUnit.Before.SiteIndexSpruce;



                predictionUnit.Before.SiteIndexManager.SetClimateAdjustedSiteIndex(predictionUnit.Before.SiteIndexPine, pineSindex);
            }
        }

        /// <summary>
        /// Books a fertilization at an absolute year counted from period zero, splitting it into a
        /// five-year period and an offset within it; for example, year 12 gives period 2 with
        /// offset 2. The same Treatment instance is added to every prediction unit and to the
        /// unit's own list.
        /// </summary>
        private static void addTreatments(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit treatmentUnit, double year)
        {
            int period = 0;
            for (; year >= 5.0; year -= 5.0)
                ++period;
            Treatment treatment = new Treatment(TreatmentType.Fertilization, year, (Treatment.ITreatmentDetails)new FertilizationTreatmentDetails(true));
            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
                predictionUnit.PreviousTreatments.Add(period, treatment);
            treatmentUnit.Treatments.Add(period, treatment);
        }

        /// <summary>
        /// Books a fertilization relative to a start period, moving whole periods until the offset
        /// lies in [0, 5). For example, period 3 with offset 7 becomes period 4, offset 2; offset
        /// -1 becomes period 2, offset 4.
        /// </summary>
        private static void addTreatments(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit treatmentUnit, int period, double yearOffset)
        {
            while (yearOffset >= 5.0)
            {
                yearOffset -= 5.0;
                ++period;
            }
            while (yearOffset < 0.0)
            {
                yearOffset += 5.0;
                --period;
            }
            Treatment treatment = new Treatment(TreatmentType.Fertilization, yearOffset, (Treatment.ITreatmentDetails)new FertilizationTreatmentDetails(true));
            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
                predictionUnit.PreviousTreatments.Add(period, treatment);
            treatmentUnit.Treatments.Add(period, treatment);
        }

        /// <summary>
        /// Wet and dry soils always fail, and in the north moist soils fail as well. The spruce
        /// site index must not exceed the limit for the region; any region other than north and
        /// middle uses the south limit. An index equal to the limit passes.
        /// </summary>
        public static bool CheckSiteRestrictions(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit treatmentUnit,
            IntensiveFertilizationSiteIndexSettings siRestrictions)
        {
            SiteData siteData = treatmentUnit.SiteData;
            ForestData after = treatmentUnit.After;
            if (siteData.SoilMoistCode == SoilMoistureType.Wet || siteData.SoilMoistCode == SoilMoistureType.Dry)
                return false;
            if (siteData.PartOfSweden == PartOfSweden.North)
            {
                if (siteData.SoilMoistCode == SoilMoistureType.Moist)
                    return false;
                if (siteData.SiteIndexSpruce > siRestrictions.North)
                    return false;
            }
            else if (siteData.PartOfSweden == PartOfSweden.Middle)
            {
                if (siteData.SiteIndexSpruce > siRestrictions.Middle)
                    return false;
            }
            else if (siteData.SiteIndexSpruce > siRestrictions.South)
                return false;
            return true;
        }

        /// <summary>
        /// Checks the after-state saplings: at least minStems stems, and spruce stems at least
        /// minPropSpruce of the total (for example, 2000 stems at 0.8 need 1600 spruce). The
        /// main-sapling mean height must lie within meanHeight, with both bounds included.
        /// </summary>
        public static bool CheckStandRestrictions(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit treatmentUnit,
            double minPropSpruce, MinMax meanHeight, double minStems)
        {
            ForestData after = treatmentUnit.After;
            if (after.NoOfStemsSaplings < minStems ||
                after.SpeciesNoOfStemsSaplings[SpeciesGroupCode.Spruce] < after.NoOfStemsSaplings * minPropSpruce)
                return false;
            if (after.MeanHeightMainSaplings < meanHeight.Min || after.MeanHeightMainSaplings > meanHeight.Max)
                return false;
            return true;
        }

        /// <summary>
        /// Uses fixed default limits for site index, spruce share, mean height and stem count, and
        /// does not check treatment history.
        /// </summary>
        public static bool IsIntensiveFertilizationApplicable(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit treatmentUnit)
        {
            return CheckSiteRestrictions(treatmentUnit, new IntensiveFertilizationSiteIndexSettings(26, 30, 34))
                && CheckStandRestrictions(treatmentUnit, 0.8, new MinMax(2, 4), 1500);
        }

        /// <summary>
        /// Runs the checks in order, each only if the previous one passed: the site check always,
        /// the stand check only when checkStandRestrictions is set, and the history check only when
        /// checkTreatments is set.
        /// </summary>
        public static bool IsIntensiveFertilizationApplicable(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit treatmentUnit,
            double minPropSpruce, MinMax meanHeight, IntensiveFertilizationSiteIndexSettings siRestrictions, double minStems,
            bool checkStandRestrictions, bool checkTreatments)
        {
            bool returnValue = CheckSiteRestrictions(treatmentUnit, siRestrictions);
            if (checkStandRestrictions && returnValue)
                returnValue = CheckStandRestrictions(treatmentUnit, minPropSpruce, meanHeight, minStems);
            if (checkTreatments && returnValue)
                returnValue = checkTreatmentRestrictions(treatmentUnit);
            return returnValue;
        }

        /// <summary>
        /// Same as the overload above, except the stand check always runs.
        /// </summary>
        public static bool IsIntensiveFertilizationApplicable(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit treatmentUnit,
                    double minPropSpruce, MinMax meanHeight, IntensiveFertilizationSiteIndexSettings siRestrictions, double minStems,
            bool checkTreatments)
        {
            bool returnValue = CheckSiteRestrictions(treatmentUnit, siRestrictions) && CheckStandRestrictions(treatmentUnit, minPropSpruce, meanHeight, minStems);
            if (checkTreatments && returnValue)
                returnValue = checkTreatmentRestrictions(treatmentUnit);
            return returnValue;
        }

        /// <summary>
        /// Passes when no fertilization is found. If one is found, it passes only when a final
        /// felling is also found with a value below the fertilization's. If no felling is found, it
        /// fails.
        /// </summary>
        public static bool checkTreatmentRestrictions(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit treatmentUnit)
        {
            int fertPeriod = treatmentUnit.Treatments.Find(TreatmentType.Fertilization, false);
            if (fertPeriod < 0)
                return true;
            int endPeriod = treatmentUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, false);
            if (endPeriod < 0)
                return false;
            return endPeriod < fertPeriod;
        }
        /// <summary>
        /// Returns false without booking anything once a found final felling lies more than
        /// _firstIntensiveFertPeriod periods behind the current period. Past the first period, if
        /// the previous period has no fertilization, it books the ones due then and clears results
        /// after that period. It then books every fertilization due now. On sapling plots it first
        /// raises each prediction unit's pine site index, and it returns true only in that case.
        /// </summary>
        public bool AdjustGrowth(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit treatmentUnit)
        {
            int currentPeriod = treatmentUnit.CurrentPeriod;
            int cuttingPeriod = treatmentUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, false);
            if (cuttingPeriod > -1 && currentPeriod - cuttingPeriod > this._firstIntensiveFertPeriod)
                return false;
            if (currentPeriod > this._firstIntensiveFertPeriod)
            {
                if (treatmentUnit.Treatments.Find(currentPeriod - 1, TreatmentType.Fertilization, 1, false) == -1)
                {
                    double yearOffset;
                    // Each pass books one fertilization; the loop ends only when the new bookings
                    // make getNextFertilizationPeriod return a different period.
                    while (this.getNextFertilizationPeriod(treatmentUnit, out yearOffset) == currentPeriod - 1)
                    {
                        addTreatments(treatmentUnit, yearOffset);
                    }
                    treatmentUnit.GetResult(currentPeriod - 1).ClearResultsAfter();
                }
            }
            bool returnValue = false;
            double yearOffset1;
            while (this.getNextFertilizationPeriod(treatmentUnit, out yearOffset1) == currentPeriod)
            {
                if ((treatmentUnit.Before.PlotTypes & PlotTypes.Saplings) > 0)
                {
                    foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
                    {
                        // Non-pine site-index species get their spruce site index raised through
                        // getAdjustedSiteIndex.
                        double pineSindex = predictionUnit.Before.SiteIndexSpecies != SpeciesGroupCode.Pine
                            ? getAdjustedSiteIndex(predictionUnit.Before.SiteIndexSpruce)
                            : predictionUnit.Before.SiteIndexSpruce;



                        predictionUnit.Before.SiteIndexManager.SetClimateAdjustedSiteIndex(predictionUnit.Before.SiteIndexPine, pineSindex);
                    }
                    returnValue = true;
                }
                addTreatments(treatmentUnit, yearOffset1);
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the period of the next due fertilization, with its absolute year as the out
        /// value. If no fertilization is found within the window, the first fertilization period is
        /// used; for example, period 2 gives year 10. Otherwise the year is (current period minus
        /// the returned age value) × 5 plus the treatment's offset, plus the interval on sapling
        /// plots or 2 years on other plots. For example, period 6, age value 2 and offset 1 give
        /// 21; with interval 2 that becomes 31 (period 6), or 23 (period 4) on other plots.
        /// </summary>
        private int getNextFertilizationPeriod(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit tUnit, out double nextFertYear)
        {
            int currentPeriod = tUnit.CurrentPeriod;
            int ageAtTreatment;
            int minIntervalPeriods = Math.Max(3, (this._minIntervalPeriods + 1));
            Treatment treatment = tUnit.Treatments.FindTreatment(currentPeriod, TreatmentType.Fertilization, minIntervalPeriods,
                TreatmentType.Planting | TreatmentType.FinalFelling | TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.FinalFellingSeedTrees | TreatmentType.ExtensiveRegeneration,
                out ageAtTreatment);
            if (treatment == null)
            {
                nextFertYear = (double)this._firstIntensiveFertPeriod * 5.0;
                return this.periodFromYear(nextFertYear);
            }
            double fertAge = (double)(currentPeriod - ageAtTreatment) * 5.0 + treatment.YearOffset;
            if ((tUnit.Before.PlotTypes & PlotTypes.Saplings) > 0)
            {
                nextFertYear = fertAge + (double)this._minIntervalPeriods * 5;
            }
            else
            {
                nextFertYear = fertAge + 2.0;
            }
            return this.periodFromYear(nextFertYear);
        }

        /// <summary>
        /// Truncates to whole five-year periods; for example, year 14.9 gives period 2.
        /// </summary>
        private int periodFromYear(double year)
        {
            return (int)(year / 5.0);
        }

        public bool BeforeTreatment
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// MemberwiseClone copies both int fields, so a clone keeps the same start period and
        /// interval.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
