using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning {
    public abstract class CleaningSimulator : ICleaningSimulator {
        #region Public methods

        public abstract bool Clean(TreatmentUnit treatmentUnit, double recStem, double yearOffset = 0.0);

        public static bool IsCleaningApplicable(TreatmentUnit treatmentUnit,
            double recStem, double minStemOut, MinMax meanHeight, double minPropWithCleaning) {
            // An OK flag counts as applicable only when the unit also has enough applicable plots.
            // Later steps clear OK when the unit mean height is out of range.
            CleaningGuideStatus status = GetCleaningApplicabilityStatus(treatmentUnit, recStem, minStemOut,
                                                   meanHeight, minPropWithCleaning);
            return (status & CleaningGuideStatus.OK) > 0 &&
                   (status & CleaningGuideStatus.NotEnoughPlots) == 0;
        }

        public static CleaningGuideStatus GetCleaningApplicabilityStatus(TreatmentUnit treatmentUnit,
            double recStem, double minStemOut, MinMax meanHeight, double minPropWithCleaning) {
            CleaningGuideStatus status = CleaningGuideStatus.Unknown;
            // Is the treatment plot a plantation plot?
            if ((treatmentUnit.Before.PlotTypes & PlotTypes.Saplings) == 0) {
                status = status | CleaningGuideStatus.NotSaplingPlot | CleaningGuideStatus.TooOld;
                return status;
            }
            double meanHeightSaplingPlots=0, meanHeightMainSaplingPlots=0;
            status = status |
                             enoughPlots(treatmentUnit, recStem, minStemOut, meanHeight, minPropWithCleaning,
                                         ref meanHeightSaplingPlots, ref meanHeightMainSaplingPlots);

            // This runs after enoughPlots on purpose, so the plot flags are still reported for
            // units reserved for intensive fertilization.
            if (treatmentUnit.IsReservedForIntensiveFertilization()) {
                status |= CleaningGuideStatus.IsReservedForIntensiveFertilization;
                return status;
            }
            // Too low meanheight
            if (System.Math.Max(meanHeightSaplingPlots, meanHeightMainSaplingPlots) < meanHeight.Min) {
                status = (status & (~CleaningGuideStatus.OK)) | CleaningGuideStatus.MeanHeightTooLow;
            }
            // Too high meanheight
            if (System.Math.Min(meanHeightSaplingPlots, meanHeightMainSaplingPlots) > meanHeight.Max) {
                status = (status & (~CleaningGuideStatus.OK)) | CleaningGuideStatus.MeanHeightTooHigh;
            }
            return status;
        }

        /// <summary>
        /// Returns false as soon as any sapling plot still has waiting saplings. Nothing in this
        /// class calls it.
        /// </summary>
        private static bool checkAllSaplingPlotsAreActivated(TreatmentUnit treatmentUnit) {
            // Original Pablo model had a requirement that all plots were appropriate
            // This is likely not because it really made sense but instead as a convenience way to
            // implement the minimal proportion requirement for the dominant species, so we
            // left that out.
            foreach (PredictionUnit pu in treatmentUnit.PredictionUnits) {
                if (pu.Before.PlotType.HasFlag(PlotTypes.Saplings) && pu.Trees.WaitingSaplingsOnly.Count > 0) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the union of plot-level statuses plus a unit verdict. Through the ref parameters
        /// it also gives the weighted mean heights.
        /// </summary>
        private static CleaningGuideStatus enoughPlots(TreatmentUnit tu,
            double recStem, double minStemOut,
            MinMax meanHeight, double minPropWithCleaning, ref double meanHeightSaplingPlots,
            ref double meanHeightMainSaplingPlots) {
            double mApplicablePlots = 0;
            // The denominator counts every non-impediment plot, including non-sapling ones. That
            // share is what gets compared with minPropWithCleaning.
            double mTotalSaplingPlotFactor = 0; // hakmark areas
            meanHeightSaplingPlots = 0;
            meanHeightMainSaplingPlots = 0;
            var status = CleaningGuideStatus.Unknown;
            foreach (PredictionUnit pu in tu.PredictionUnits) {
                if (!(pu.Before.PlotType.HasFlag(PlotTypes.Impediment))) {
                    mTotalSaplingPlotFactor += pu.Weight;
                }

                if (!pu.Before.PlotType.HasFlag(PlotTypes.Saplings)) {
                        status |= CleaningGuideStatus.NotSaplingPlot;
                }
                else {
                    var puStatus = cleaningIsApplicable(pu, recStem, minStemOut, meanHeight);
                    status |= puStatus;
                    // Only plots whose own check passed add their weight.
                    // Heights are summed over the same applicable plots they are divided by.
                    if ((puStatus & CleaningGuideStatus.OK) > 0) {
                        mApplicablePlots += pu.Weight;
                        meanHeightSaplingPlots += pu.Weight*pu.Trees.Before.MeanHeightArithmeticAllSaplings;
                        meanHeightMainSaplingPlots += pu.Weight*pu.Trees.Before.MeanHeightArithmeticSaplings;
                    }
                }
            }
            // If no plot is applicable, return early. This avoids dividing by zero and leaves both
            // mean heights at 0.
            if (mApplicablePlots <= float.Epsilon) {
                status |= CleaningGuideStatus.NotEnoughPlots;
                return status;
            }
            meanHeightSaplingPlots /= mApplicablePlots;
            meanHeightMainSaplingPlots /= mApplicablePlots;

            // For example, applicable weight 0.6 out of 0.8 non-impediment weight gives rel 0.75.
            // That passes when minPropWithCleaning is 0.7.
            double rel = mApplicablePlots/mTotalSaplingPlotFactor;
            status = status | (rel >= minPropWithCleaning ? CleaningGuideStatus.OK : CleaningGuideStatus.NotEnoughPlots);
            return status;
        }

        /// <summary>
        /// Note that we only treat one predictionUnit at a time here - with a view to possibly in the future treat 
        /// plots/plot collections according to plot specific guidelines. At the moment this has a very limited practical use.
        /// </summary>
        /// <param name="pu"></param>
        /// <param name="recStem"></param>
        /// <param name="minStemOut"></param>
        /// <param name="meanHeight"></param>
        /// <returns></returns>
        private static CleaningGuideStatus cleaningIsApplicable(PredictionUnit pu,
            double recStem, double minStemOut, MinMax meanHeight) {
            // Is the treatment plot a plantation plot?
            if (!(pu.Before.PlotType.HasFlag(PlotTypes.Saplings))) {
                return CleaningGuideStatus.NotSaplingPlot;
            }

            double mMeanHeightAll = pu.Trees.Before.MeanHeightArithmeticAllSaplings;
            double mMeanHeight = pu.Trees.Before.MeanHeightArithmeticSaplings;
            // Each plot gets 1 of slack below the minimum and 2 above the maximum. Both height
            // means must fall outside that band before the plot is rejected.
            double margin = 1;
            if (mMeanHeightAll < meanHeight.Min - margin && mMeanHeight < meanHeight.Min - margin) {
                return CleaningGuideStatus.MeanHeightTooLow;
            }

            // MeanHeight too high
            if (mMeanHeightAll > meanHeight.Max + 2 && mMeanHeight > meanHeight.Max + 2) {
                return CleaningGuideStatus.MeanHeightTooHigh;
            }
            // Too few stems
            if (pu.Trees.Before.NoOfSaplings - recStem < minStemOut) {
                return CleaningGuideStatus.NotEnoughStems;
            }
            return CleaningGuideStatus.OK;
        }

        /// <summary>
        /// Records what was cut in this period as one set of details shared by every cleaned plot
        /// and by the unit. The details hold removed stems per species and stem-weighted mean
        /// diameter and height.
        /// </summary>
        protected static void UpdateAfterCleaning(TreatmentUnit treatmentUnit,
            ICollection<PredictionUnit> cleanedPredictionUnits, double recStems, double yearOffset = 0) {
            int period = treatmentUnit.CurrentPeriod;
            SpeciesCollection removedStems = new SpeciesCollection();
            double totalDiameter = 0;
            double totalHeight = 0;
            foreach (var pu in cleanedPredictionUnits) {
                // Stem counts are scaled by plot weight times tree expansion factor, so they sum
                // across plots of different size and share.
                double weight = pu.Weight * pu.TreeExpansionFactor;
                foreach (var tree in pu.Trees) {
                    double s = tree.GetStemsCut(period) * weight;
                    removedStems[tree.SpeciesGroup] += s;
                    totalDiameter += tree.DiameterArray[period] * s;
                    totalHeight += tree.HeightArray[period] * s;
                }
            }
            double sumStems = removedStems.GetTotal();
            // With nothing removed, the means stay 0 instead of dividing by zero.
            if (sumStems > 0) {
                totalDiameter /= sumStems;
                totalHeight /= sumStems;
            }
            var td = new Treatment.CleaningTreatmentDetails(removedStems, totalHeight, totalDiameter);
            double totalTreatedArea = 0;
            foreach (var pu in cleanedPredictionUnits) {
                pu.UpdateAfter(new Treatment(TreatmentType.Cleaning, yearOffset, td));
                totalTreatedArea += pu.Weight;
                var cropTreeProbabilities = new CropTreeProbabilityHugin();
                // Crop tree probabilities are recomputed per plot for the recommended stem count,
                // after the plot has been updated.
                cropTreeProbabilities.SetCropTreeProbabilities(pu.Trees.SaplingsOnly, recStems);
            }
            // The unit gets a treatment record only when at least one plot was cleaned. Its
            // TreatedArea is the summed plot weight.
            if (cleanedPredictionUnits.Count() > 0) {
                var treatment = new Treatment(TreatmentType.Cleaning, yearOffset, td) {
                    TreatedArea = totalTreatedArea
                };
                treatmentUnit.Treatments.Add(treatment);
                treatmentUnit.UpdateAfter();
            }
        }
        #endregion
    }
}
