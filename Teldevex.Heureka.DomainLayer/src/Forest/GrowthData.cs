/*
 * Computes a treatment unit's growth for one period by comparing it with the period before. It
 * works out per-species and total net and gross growth, annual and mean annual increments,
 * compound volume growth percentage and basal-area growth of large trees. The constructor runs the
 * steps in a fixed order, because the mean annual increment step reads the annual increments that
 * the growth step has just written. Previous-period values come from the results list, or from the
 * treatment unit itself when the period is its start period. Clone gives copies whose species
 * collections can be changed independently.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Model for grwoth data including MAI values and gross and net growth.
    /// </summary>
    /// <since>4.0</since>
    [TreatmentUnitResult(true, "Growth", RequiresOtherResults=true)]
    [HelpPage("Growth_Results", HelpPageType.Help)]
    public class GrowthData : ICloneable
    {
        #region Private Fields

        /// <summary>
        /// All of these fields stay null when the object is built for period 0. For any other
        /// period, initialize sets the totals to 0 and the collections to empty before the
        /// calculations fill them.
        /// </summary>
        private double? _netGrowthTotal;
        private SpeciesCollection _netGrowth;
        private double? _grossGrowthTotal;
        private SpeciesCollection _grossGrowth;
        private double? _meanAnnualIncrementGrossTotal;
        private SpeciesCollection _meanAnnualIncrementGross;
        private double? _meanAnnualIncrementNetTotal;
        private SpeciesCollection _meanAnnualIncrementNet;
        private double? _annualIncrementGrossTotal;
        private SpeciesCollection _annualIncrementGross;
        private double? _annualIncrementNetTotal;
        private SpeciesCollection _annualIncrementNet;
        private double? _growthLargeTrees;
        private double? _volumeGrowthPercentage;
        private double? _valueGrowthPercentage;

        /// <summary>
        /// Gross growth for current analysis period (double to nullable double?), total.
        /// </summary>
        /// <since>1.5.0.</since> 
        [Unit("m3sk/ha,period")]
        [Description("Gross growth during last period")]
        [Browsable(false)]
        [NumberOfDecimals(4)]
        public double? GrossGrowthTotal { get { return _grossGrowthTotal; } }

        /// <summary>
        /// Net growth for current analysis period (double to nullable double?), total.
        /// </summary>
        /// <since>1.5.0.</since> 
        [Browsable(false)]
        [Unit("m3sk/ha,period")]
        [Description("Net growth during last period")]
        [DisplayName("Growth 5-yrs Net (All species)")]
        [NumberOfDecimals(4)]
        public double? NetGrowthTotal { get { return _netGrowthTotal; } }

        /// <summary>
        /// General way to calculate mean annual increments
        /// </summary>
        /// <since>1.5.0.</since> 
        [Unit("m3sk/ha,yr")]
        [Description("Mean annual increment (gross) since start year (Gross MAI)")]
        [DisplayName("MAI Gross (All species)")]
        [NumberOfDecimals(4)]
        public double? MeanAnnualIncrementGrossTotal { get { return _meanAnnualIncrementGrossTotal; } }

        /// <summary>
        /// General way to calculate mean annual increments
        /// </summary>
        /// <since>1.5.0.</since> 
        [Unit("m3sk/ha,yr")]
        [Description("Mean annual increment since start year (Net MAI)")]
        [DisplayName("MAI Net (All species)")]
        [NumberOfDecimals(4)]
        public double? MeanAnnualIncrementNetTotal { get { return _meanAnnualIncrementNetTotal; } }

        /// <summary>
        /// General way to calculate current annual increments
        /// </summary>
        /// <since>1.5.0.</since> 
        [Unit("m3sk/ha,yr")]
        [Description("Current annual increment (gross) during last period (Gross CAI)")]
        [DisplayName("CAI Gross (All species)")]
        [NumberOfDecimals(4)]
        [MandatoryProperty]
        public double? AnnualIncrementGrossTotal { get { return _annualIncrementGrossTotal; } }

        /// <summary>
        /// General way to calculate current annual increments
        /// </summary>
        /// <since>1.5.0.</since> 
        [Unit("m3sk/ha,yr")]
        [Description("Current annual increment (net) during last period (Net CAI)")]
        [DisplayName("CAI Net (All species)")]
        [NumberOfDecimals(4)]
        [MandatoryProperty]
        public double? AnnualIncrementNetTotal { get { return _annualIncrementNetTotal; } }

        /// <summary>
        /// Gross growth for current analysis period gotten from diameter growth.
        /// </summary>
        /// <since>2.7.0</since>
        [Unit("m3sk/ha,period")]
        [Description("Gross growth during last period (per species)")]
        [DisplayName("Growth 5-yrs Gross")]
        [NumberOfDecimals(4)]
        [Browsable(false)]
        public SpeciesCollection GrossGrowth { get { return _grossGrowth; } }

        /// <summary>
        /// Net growth for current analysis period gotten from diameter growth and mortality.
        /// </summary>
        /// <since>2.7.0</since>
        [Unit("m3sk/ha,period")]
        [Description("Net growth during last period")]
        [NumberOfDecimals(4)]
        [Browsable(false)]
        public SpeciesCollection NetGrowth { get { return _netGrowth; } }

        /// <summary>
        /// General way to calculate mean annual gross increments, for each species.
        /// </summary>
        /// <since>1.5.0.</since> 
        [Unit("m3sk/ha,yr")]
        [Description("Mean annual increment since start year (Gross MAI)")]
        [DisplayName("MAI Gross per Species")]
        [NumberOfDecimals(4)]
        public SpeciesCollection MeanAnnualIncrementGross { get { return _meanAnnualIncrementGross; } }

        /// <summary>
        /// General way to calculate mean annual net increments, for each species.
        /// </summary>
        /// <since>1.5.0.</since>  
        [Unit("m3sk/ha,yr")]
        [Description("Mean annual increment since start year (Net MAI)")]
        [DisplayName("MAI Net per Species")]
        [NumberOfDecimals(4)]
        public SpeciesCollection MeanAnnualIncrementNet { get { return _meanAnnualIncrementNet; } }

        /// <summary>
        /// General way to calculate current annual gross increments, for each species.
        /// </summary>
        /// <since>1.5.0.</since>
        [Unit("m3sk/ha,yr")]
        [Description("Current annual gross increment during last period (Gross CAI)")]
        [DisplayName("CAI Gross per Species")]
        [NumberOfDecimals(4)]
        public SpeciesCollection AnnualIncrementGross { get { return _annualIncrementGross; } }

        /// <summary>
        /// General way to calculate current annual net increments, for each species.
        /// </summary>
        /// <since>1.5.0.</since> 
        [Unit("m3sk/ha,yr")]
        [Description("Current annual net increment during last period (Net CAI)")]
        [DisplayName("CAI Net per Species")]
        [NumberOfDecimals(4)]
        public SpeciesCollection AnnualIncrementNet { get { return _annualIncrementNet; } }

        /// <summary>
        /// Growth in m2/ha for trees larger than 10 cm in previous period.
        /// </summary>
        /// <since>2.4.2.</since> 
        [Unit("m2/ha")]
        [Description("Basal area growth in m2/ha for 5 years, for trees larger than 10 cm in previous period")]
        [DisplayName("Growth Large Trees")]
        [NumberOfDecimals(4)]
        public double? GrowthLargeTrees { get { return _growthLargeTrees; } }

        /// <summary>
        /// Volume growth (%) i.e. Net growth for current period divided by net volume of previous period.
        /// </summary>
        /// <since>2.4.1</since>
        [Unit("% per yr")]
        [Description("If strategic: Current volume net increment. Tactical: volume net increment (% per year) if no harvesting had been done.")]
        [DisplayName("Volume Growth %")]
        [NumberOfDecimals(4)]
        public double? VolumeGrowthPercentage { get { return _volumeGrowthPercentage; } set { _volumeGrowthPercentage = value; } }

        /// <summary>
        /// Value growth (%) i.e. value per year (%) if no treatment (if applicable, otherwise no value).
        /// </summary>
        /// <since>2.4.1</since>
        [Unit("% per yr")]
        [Description("Current value increment (% per year) if no treatment.")]
        [DisplayName("Value Growth %")]
        [NumberOfDecimals(4)]
        public double? ValueGrowthPercentage { get { return _valueGrowthPercentage; } set { _valueGrowthPercentage = value; } }

        #endregion # Private Fields #

        #region Constructors

        /// <summary>
        /// Constructor of Growth data, growth is calculated for each species (in the case there are multiple speciesGroupCode).
        /// </summary>
        /// <remarks> 
        /// Growth calculations are based on current and previous period (does not use all data from the start period).
        /// </remarks>
        /// <since>1.5.0.</since> 
        /// <param name="treatmentUnit">TreatmentUnitEntity to collect dictionary of trees for current calculation.</param>
        /// <param name="period">Calculation Period, towards previous period.</param>
        /// <param name="results">Result for TreatmentUnit for current calculation.</param>
        public GrowthData(TreatmentUnit treatmentUnit, int period, IList<Result> results)
        {
            // Period 0 has no previous period to compare with, so every result stays null. Later
            // periods read such a result as zero mean increment.
            if (period == 0)
                return;

            initialize();
            // Results are indexed from the unit's start period. For example, with StartPeriod 2
            // and period 2, periodIndex is 0 and prevPerIndex is -1. That negative index tells the
            // calculations to take previous data from the treatment unit, using the absolute
            // period prevPer, which is 1 here.
            int periodIndex = period - treatmentUnit.StartPeriod;
            int prevPerIndex = periodIndex - 1;
            int prevPer = period - 1;

            // This order must be kept. calculateMeanAnnualIncrement averages the
            // _annualIncrementNet and _annualIncrementGross values that calculateNetAndGrossGrowth
            // sets here.
            calculateNetAndGrossGrowth(period, treatmentUnit, periodIndex, results, prevPerIndex, prevPer);
            calculateMeanAnnualIncrement(period, treatmentUnit, prevPerIndex, results);
            if (prevPerIndex < 0)
            {
                calculateVolumeGrowth(1, 0, prevPer, new List<Result> { treatmentUnit.GetResult(prevPer), results[periodIndex] });
            }
            else
            {
                calculateVolumeGrowth(periodIndex, prevPerIndex, prevPer, results);
            }

            calculateGrowthLargeTrees(period, prevPer, treatmentUnit);
        }

        private void initialize()
        {
            _netGrowthTotal = 0;
            _netGrowth = new SpeciesCollection();
            _grossGrowthTotal = 0;
            _grossGrowth = new SpeciesCollection();
            _meanAnnualIncrementGrossTotal = 0;
            _meanAnnualIncrementGross = new SpeciesCollection();
            _meanAnnualIncrementNetTotal = 0;
            _meanAnnualIncrementNet = new SpeciesCollection();
            _annualIncrementGrossTotal = 0;
            _annualIncrementGross = new SpeciesCollection();
            _annualIncrementNetTotal = 0;
            _annualIncrementNet = new SpeciesCollection();
            _growthLargeTrees = 0;
        }

        private void calculateNetAndGrossGrowth(int period, TreatmentUnit treatmentUnit, int periodIndex, IList<Result> results, int prevPerIndex, int prevPer)
        {
            // Mortality volume is read from the treatment part of the current result, and species
            // volumes from its before-treatment part. Each takes the first entry of its type.
            var mortalityVol = ((MortalityData)results[periodIndex].Treatment(typeof(MortalityData))[0]).MortalityVolume;

            var speciesData = (SpeciesData)results[periodIndex].Before(typeof(SpeciesData))[0];
            SpeciesData prevSpeciesData = prevPerIndex < 0 ? (SpeciesData)treatmentUnit.GetResult(prevPer).Before(typeof(SpeciesData))[0] : (SpeciesData)results[prevPerIndex].Before(typeof(SpeciesData))[0];

            var unit = (prevPerIndex < 0) ?
               treatmentUnit.GetResult(prevPer).Treatment(typeof(TreatmentData)).OfType<TreatmentData>().ToArray() :
               results[prevPerIndex].Treatment(typeof(TreatmentData)).OfType<TreatmentData>().ToArray();

            // The volume cut by every treatment of the previous period is summed per species. The
            // loop below adds this back onto the previous standing volume, so removals are not
            // counted as lost growth.
            var prevTreatmentCut = new SpeciesCollection();
            foreach (var tr in unit)
                prevTreatmentCut.Add(tr.VolumeCut);

            // This converts a period total into a yearly rate. For example, a 5-year period gives
            // 0.2.
            double combinedIndex = 1.0/treatmentUnit.GetPeriodLength(period);

            foreach (SpeciesGroupCode key in SpeciesCollectionBase<double>.Keys)
            {
                // Worked example for one species: current volume 120, previous volume 100 and cut
                // 10 give net growth 120 - (100 - 10) = 30. Adding mortality of 2 gives gross
                // growth 32. With a 5-year period, net CAI is 6 and gross CAI is 6.4.
                _netGrowth[key] = speciesData.Volume[key] - (prevSpeciesData.Volume[key] - prevTreatmentCut[key]);
                _grossGrowth[key] = _netGrowth[key] + mortalityVol[key];
                _annualIncrementNet[key] = _netGrowth[key] * combinedIndex;
                _annualIncrementGross[key] = _grossGrowth[key] * combinedIndex;
            }

            // The totals are summed from the per-species collections, and total CAI is derived
            // from those sums in the same way as for each species.
            _netGrowthTotal = _netGrowth.GetTotal();
            _grossGrowthTotal = _grossGrowth.GetTotal();
            _annualIncrementNetTotal = _netGrowthTotal * combinedIndex;
            _annualIncrementGrossTotal = _grossGrowthTotal * combinedIndex;

            // Only the gross total is checked. A NaN or infinite value stops the model with an
            // exception instead of flowing into the mean increments and later periods.
            if (Double.IsNaN(_grossGrowthTotal.Value) || Double.IsInfinity(_grossGrowthTotal.Value))
            {
                throw new HeurekaModelErrorException("Error in GrowthData, invalid gross growth");
            }
        }

        private void calculateMeanAnnualIncrement(int period, TreatmentUnit treatmentUnit, int prevPerIndex, IList<Result> results)
        {
            double prevMAINetTotal, prevMAIGrossTotal;
            SpeciesCollection prevMAINet, prevMAIGross;

            // The value returned here for final felling treatments decides how many periods the
            // running mean covers. When it is 0, or when there is no earlier result, the mean
            // restarts from zero.
            var era = treatmentUnit.Treatments.Find(prevPerIndex, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, period, false);

            if (prevPerIndex < 0 || era == 0)
            {
                prevMAINetTotal = 0;
                prevMAIGrossTotal = 0;
                prevMAINet = new SpeciesCollection();
                prevMAIGross = new SpeciesCollection();
            }
            else
            {
                // The previous period's GrowthData is read from the treatment part of its result.
                // Null totals and collections, as left for period 0, are treated as zero, so that
                // period adds nothing to the mean.
                var prevGrowthData = (GrowthData)results[prevPerIndex].Treatment(typeof(GrowthData))[0];
                prevMAINetTotal = prevGrowthData.MeanAnnualIncrementNetTotal.GetValueOrDefault();
                prevMAIGrossTotal = prevGrowthData.MeanAnnualIncrementGrossTotal.GetValueOrDefault();
                prevMAINet = prevGrowthData.MeanAnnualIncrementNet ?? new SpeciesCollection();
                prevMAIGross = prevGrowthData.MeanAnnualIncrementGross ?? new SpeciesCollection();
            }

            // A non-negative era n makes the current period the (n+1)th value in the mean.
            // Otherwise the absolute period number is used as the count.
            double prev_period = era >= 0 ? era+1 : period;

            foreach (SpeciesGroupCode key in SpeciesCollectionBase<double>.Keys)
            {
                // This is a running mean: the new CAI is added to the previous mean weighted by
                // the earlier count. For example, a count of 3, a previous mean of 4 and a CAI of
                // 7 give (7 + 4*2)/3 = 5. With a count of 1 the previous mean has no weight, so
                // the mean equals the CAI.
                _meanAnnualIncrementNet[key] = (_annualIncrementNet[key] + prevMAINet[key] * (prev_period - 1)) / prev_period;
                _meanAnnualIncrementGross[key] = (_annualIncrementGross[key] + prevMAIGross[key] * (prev_period - 1)) / prev_period;
            }

            _meanAnnualIncrementNetTotal = (_annualIncrementNetTotal + prevMAINetTotal * (prev_period - 1)) / prev_period;
            _meanAnnualIncrementGrossTotal = (_annualIncrementGrossTotal + prevMAIGrossTotal * (prev_period - 1)) / prev_period;
        }

        /// <summary>
        /// Sums basal-area growth between the previous and current period over all trees in every
        /// prediction unit. Each tree is weighted by its previous-period stem count and by the
        /// unit's weight, tree expansion factor and the fixed 0.0001 scale.
        /// </summary>
        private void calculateGrowthLargeTrees(int period, int prevPer, TreatmentUnit treatmentUnit)
        {
            _growthLargeTrees = 0;
            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
            {
                double factor = predictionUnit.Weight * predictionUnit.TreeExpansionFactor * 0.0001;
                foreach (Tree tree in predictionUnit.Trees)
                {
                    // Trees are selected by their previous-period state: still category Tree and
                    // diameter at least 10. A tree that reaches 10 only during the period is
                    // therefore excluded. For example, basal-area growth of 0.01, 100 stems and a
                    // factor of 0.0001 add 0.0001.
                    if (tree.TreeCategoryResidualArray[prevPer] == TreeCategoryType.Tree && tree.DiameterArray[prevPer] >= 10)
                        _growthLargeTrees += (tree.BasalAreaArray[period] - tree.BasalAreaArray[prevPer]) * tree.StemsArray[prevPer] * factor;
                }
            }
        }

        /// <summary>
        /// Computes yearly compound volume growth from the current before-treatment volume and the
        /// previous after-treatment volume. It divides by the real year difference between the two
        /// results, not by a nominal period length.
        /// </summary>
        private void calculateVolumeGrowth(int periodIndex, int prevPerIndex, int prevPer, IList<Result> results)
        {
            var forData = (ForestData)results[periodIndex].Before(typeof(ForestData))[0];

            // At the start period the constructor passes the previous period's result from the
            // treatment unit and the current one as a two-item list, so the index is not negative.
            prevPerIndex = (prevPerIndex < 0) ? prevPer : prevPerIndex;//use before broken-year

            var previousForData = (ForestData)results[prevPerIndex].After(typeof(ForestData))[0];//use after broken-year if needed

            double periodLength = results[periodIndex].Year - results[prevPerIndex].Year;//use actual year-difference

            // Worked example: volume 150 after 100 over 5 years gives (1.5)^(1/5) - 1, about
            // 0.0845, so 8.45 % per year. If either volume is zero or negative, the result is null
            // instead of a power of a non-positive ratio.
            if (previousForData.Volume > 0 && forData.Volume > 0)
            {
                _volumeGrowthPercentage = Math.Pow(forData.Volume / previousForData.Volume, 1 / periodLength) - 1;
                _volumeGrowthPercentage *= 100;
            }
            else
            {
                _volumeGrowthPercentage = null;
            }
        }

        #endregion #Constructors#

        #region ICloneable - Clone

        /// <summary>
        /// Clone
        /// </summary>
        /// <since>1.5.0</since>
        /// <returns>non-shallow copy of this object</returns>
        public GrowthData Clone()
        {
            // MemberwiseClone already copies the nullable totals and percentages by value. Each
            // non-null species collection is then cloned, so changing the copy's per-species
            // values leaves this instance unchanged. Null collections, as left for period 0, stay
            // null in the copy.
            GrowthData growthData = (GrowthData)this.MemberwiseClone();
            if (_netGrowth != null)
            {
                growthData._netGrowth = _netGrowth.Clone();
            }
            if (_grossGrowth != null)
            {
                growthData._grossGrowth = _grossGrowth.Clone();
            }
            if (_meanAnnualIncrementNet != null)
            {
                growthData._meanAnnualIncrementNet = _meanAnnualIncrementNet.Clone();
            }
            if (_meanAnnualIncrementGross != null)
            {
                growthData._meanAnnualIncrementGross = _meanAnnualIncrementGross.Clone();
            }
            if (_annualIncrementNet != null)
            {
                growthData._annualIncrementNet = _annualIncrementNet.Clone();
            }
            if (_annualIncrementGross != null)
            {
                growthData._annualIncrementGross = _annualIncrementGross.Clone();
            }

            return growthData;
        }

        /// <summary>
        /// The explicit interface member returns the same deep copy as the typed Clone, so callers
        /// that only know ICloneable get the same behaviour.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion ICloneable - Clone

    }
}
