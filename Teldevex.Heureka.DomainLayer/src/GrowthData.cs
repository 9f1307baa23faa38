/*
 * Computes growth results for one treatment unit at one period from the unit's stored results: net
 * and gross volume growth per species, current and mean annual increments, a compound volume
 * growth rate, and basal-area growth of trees that were large in the previous period. The
 * constructor locates the current and previous results in the supplied list and falls back to the
 * treatment unit's own result when the previous period comes before the list. It then runs the
 * calculations in a fixed order, because the mean annual increment reads the annual increments
 * computed just before it. Mean annual increments chain through the GrowthData held in the
 * previous result, so a period's object normally depends on the previous period's having been
 * built first. Clone copies the per-species collections so that the copy can be changed
 * independently.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer
{
    /// <summary>
    /// Result data type for growth.
    /// </summary>
    [TreatmentUnitResult(true, "Growth", RequiresOtherResults = true)]
    [HelpPage("Growth_Results")]
    public class GrowthData : ICloneable
    {
        /// <summary>
        /// All growth fields stay null when the constructor is called for period 0; otherwise
        /// initialize sets them to zero or empty collections before the calculations fill them.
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
        /// <summary>
        /// Sum over all prediction units of basal area change for trees that were living trees of
        /// at least 10 in diameter in the previous period.
        /// </summary>
        private double? _growthLargeTrees;
        /// <summary>
        /// Compound yearly volume growth in percent, or null when either volume is not positive;
        /// the public setter can replace the computed value.
        /// </summary>
        private double? _volumeGrowthPercentage;
        /// <summary>
        /// Not computed by this class; it holds only what is assigned through the setter and
        /// otherwise stays null.
        /// </summary>
        private double? _valueGrowthPercentage;

        /// <summary>
        /// Total gross growth, area corrected.
        /// </summary>
        [Unit("m3sk/ha,period")]
        [Description("Gross growth during last period")]
        [Browsable(false)]
        [NumberOfDecimals(4)]
        public double? GrossGrowthTotal
        {
            // Null for a period-0 object; otherwise the sum over species of gross growth for the
            // period, not divided by period length.
            get { return _grossGrowthTotal; }
        }

        /// <summary>
        /// Total net growth, area corrected.
        /// </summary>
        [Browsable(false)]
        [Unit("m3sk/ha,period")]
        [Description("Net growth during last period")]
        [DisplayName("Growth 5-yrs Net (All species)")]
        [NumberOfDecimals(4)]
        public double? NetGrowthTotal
        {
            get { return _netGrowthTotal; }
        }

        /// <summary>
        /// Total mean annual gross increment, area corrected.
        /// </summary>
        [Unit("m3sk/ha,yr")]
        [Description("Mean annual increment (gross) since start year (Gross MAI)")]
        [DisplayName("MAI Gross (All species)")]
        [NumberOfDecimals(4)]
        public double? MeanAnnualIncrementGrossTotal
        {
            get { return _meanAnnualIncrementGrossTotal; }
        }

        /// <summary>
        /// Total mean annual net increment, area corrected.
        /// </summary>
        [Unit("m3sk/ha,yr")]
        [Description("Mean annual increment since start year (Net MAI)")]
        [DisplayName("MAI Net (All species)")]
        [NumberOfDecimals(4)]
        public double? MeanAnnualIncrementNetTotal
        {
            get { return _meanAnnualIncrementNetTotal; }
        }

        /// <summary>
        /// Total current annual increment, all species, gross
        /// </summary>
        [Unit("m3sk/ha,yr")]
        [Description("Current annual increment (gross) during last period (Gross CAI)")]
        [DisplayName("CAI Gross (All species)")]
        [NumberOfDecimals(4)]
        [MandatoryProperty()]
        public double? AnnualIncrementGrossTotal
        {
            // Equals GrossGrowthTotal times the inverse of the period length, so with a 5-year
            // period and 35 of gross growth it is 7.
            get { return _annualIncrementGrossTotal; }
        }

        /// <summary>
        /// Total current annual increment, all species, net
        /// </summary>
        [Unit("m3sk/ha,yr")]
        [Description("Current annual increment (net) during last period (Net CAI)")]
        [DisplayName("CAI Net (All species)")]
        [NumberOfDecimals(4)]
        [MandatoryProperty()]
        public double? AnnualIncrementNetTotal
        {
            get { return _annualIncrementNetTotal; }
        }

        /// <summary>
        /// Gross growth per species, area corrected.
        /// </summary>
        [Unit("m3sk/ha,period")]
        [Description("Gross growth during last period (per species)")]
        [DisplayName("Growth 5-yrs Gross")]
        [NumberOfDecimals(4)]
        [Browsable(false)]
        public SpeciesCollection GrossGrowth
        {
            get { return _grossGrowth; }
        }

        /// <summary>
        /// Net growth per species, area corrected.
        /// </summary>
        [Unit("m3sk/ha,period")]
        [Description("Net growth during last period")]
        [NumberOfDecimals(4)]
        [Browsable(false)]
        public SpeciesCollection NetGrowth
        {
            get { return _netGrowth; }
        }

        /// <summary>
        /// Mean annual gross increment, per species, area corrected.
        /// </summary>
        [Unit("m3sk/ha,yr")]
        [Description("Mean annual increment since start year (Gross MAI)")]
        [DisplayName("MAI Gross per Species")]
        [NumberOfDecimals(4)]
        public SpeciesCollection MeanAnnualIncrementGross
        {
            get { return _meanAnnualIncrementGross; }
        }

        /// <summary>
        /// Mean annual net increment, per species, area corrected.
        /// </summary>
        [Unit("m3sk/ha,yr")]
        [Description("Mean annual increment since start year (Net MAI)")]
        [DisplayName("MAI Net per Species")]
        [NumberOfDecimals(4)]
        public SpeciesCollection MeanAnnualIncrementNet
        {
            get { return _meanAnnualIncrementNet; }
        }

        /// <summary>
        /// Current annual increment, per species, area corrected.
        /// </summary>
        [Unit("m3sk/ha,yr")]
        [Description("Current annual gross increment during last period (Gross CAI)")]
        [DisplayName("CAI Gross per Species")]
        [NumberOfDecimals(4)]
        public SpeciesCollection AnnualIncrementGross
        {
            get { return _annualIncrementGross; }
        }

        /// <summary>
        /// Current annual net increment, per species, area corrected.
        /// </summary>
        [Unit("m3sk/ha,yr")]
        [Description("Current annual net increment during last period (Net CAI)")]
        [DisplayName("CAI Net per Species")]
        [NumberOfDecimals(4)]
        public SpeciesCollection AnnualIncrementNet
        {
            get { return _annualIncrementNet; }
        }

        /// <summary>
        /// Basal area growth for 5 years, for trees larger than 10 cm in previous period
        /// </summary>
        [Unit("m2/ha")]
        [Description("Basal area growth in m2/ha for 5 years, for trees larger than 10 cm in previous period")]
        [DisplayName("Growth Large Trees")]
        [NumberOfDecimals(4)]
        public double? GrowthLargeTrees
        {
            get { return _growthLargeTrees; }
        }

        /// <summary>
        /// If strategic: Current volume net increment. Tactical: volume net increment (% per year) if no harvesting had been done.
        /// </summary>
        [Unit("% per yr")]
        [Description("If strategic: Current volume net increment. Tactical: volume net increment (% per year) if no harvesting had been done.")]
        [DisplayName("Volume Growth %")]
        [NumberOfDecimals(4)]
        public double? VolumeGrowthPercentage
        {
            get { return _volumeGrowthPercentage; }
            // Assigning here overwrites the rate that calculateVolumeGrowth produced in the
            // constructor.
            set { _volumeGrowthPercentage = value; }
        }

        /// <summary>
        /// Current value increment (% per year) if no treatment.
        /// </summary>
        [Unit("% per yr")]
        [Description("Current value increment (% per year) if no treatment.")]
        [DisplayName("Value Growth %")]
        [NumberOfDecimals(4)]
        public double? ValueGrowthPercentage
        {
            get { return _valueGrowthPercentage; }
            set { _valueGrowthPercentage = value; }
        }

        /// <summary>
        /// Creates the <c>GrowthData</c> object.
        /// </summary>
        /// <param name="treatmentUnit"></param>
        /// <param name="period"></param>
        /// <param name="results"></param>
        public GrowthData(TreatmentUnit treatmentUnit, int period, IList<Result> results)
        {
            // Returning early leaves every SpeciesCollection null, which is why Clone checks each
            // one before copying it.
            if (period == 0) { return; } //is zero at initialization

            initialize();

            // Position of this period inside results, which starts at the unit's StartPeriod; for
            // StartPeriod 3 and period 3 the current index is 0 and the previous index is -1.
            int resultCurrIndex = period - treatmentUnit.StartPeriod;
            int resultPrevIndex = resultCurrIndex - 1;

            // Absolute period number used with treatmentUnit.GetResult and the per-tree arrays,
            // unlike the two list indices above.
            int prevPer = period - 1;

            // Must run before calculateMeanAnnualIncrement, which reads _annualIncrementNet,
            // _annualIncrementGross and their totals set here.
            calculateNetAndGrossGrowth(period, treatmentUnit, resultCurrIndex, results, resultPrevIndex, prevPer);

            calculateMeanAnnualIncrement(period, treatmentUnit, resultPrevIndex, results);


            if (resultPrevIndex < 0)
            {
                // The previous period lies before the list, so a two-element list is built with
                // the previous result at index 0 and the current one at index 1, and indices 1 and
                // 0 are passed to match.
                calculateVolumeGrowth(1, 0, prevPer, new List<Result> { (Result)treatmentUnit.GetResult(prevPer), results[resultCurrIndex] });
            }
            else
            {
                calculateVolumeGrowth(resultCurrIndex, resultPrevIndex, prevPer, results);
            }

            calculateGrowthLargeTrees(period, prevPer, treatmentUnit);
        }

        /// <summary>
        /// Resets every total to 0.0 and every per-species collection to a new empty one, so the
        /// calculations can assign per species and sum from a known start.
        /// </summary>
        private void initialize()
        {
            _netGrowthTotal = 0.0;
            _netGrowth = new SpeciesCollection();

            _grossGrowthTotal = 0.0;
            _grossGrowth = new SpeciesCollection();

            _meanAnnualIncrementGrossTotal = 0.0;
            _meanAnnualIncrementGross = new SpeciesCollection();

            _meanAnnualIncrementNetTotal = 0.0;
            _meanAnnualIncrementNet = new SpeciesCollection();

            _annualIncrementGrossTotal = 0.0;
            _annualIncrementGross = new SpeciesCollection();

            _annualIncrementNetTotal = 0.0;
            _annualIncrementNet = new SpeciesCollection();

            _growthLargeTrees = 0.0;
        }

        /// <summary>
        /// Net growth is the current volume minus what remained of the previous volume after the
        /// previous period's cuts; gross growth adds the volume lost to mortality; both are divided
        /// by the period length to give annual increments. Example for one species: current 120,
        /// previous 100, cuts 10, mortality 5, period length 5 gives net 120 - (100 - 10) = 30,
        /// gross 35, net increment 6 and gross increment 7.
        /// </summary>
        private void calculateNetAndGrossGrowth(int period, TreatmentUnit treatmentUnit, int periodIndex, IList<Result> results, int prevPerIndex, int prevPer)
        {

            //Growth for each species
            SpeciesCollection mortalityResiduals = ((MortalityData)results[periodIndex].Treatment(typeof(MortalityData))[0]).MortalityVolume;
            SpeciesData currVolDataResiduals = (SpeciesData)results[periodIndex].Before(typeof(SpeciesData))[0];
            // When the previous period is not in the list, the treatment unit's own stored result
            // for prevPer is used instead.
            SpeciesData prevVolDataResiduals = (prevPerIndex < 0) ?
                (SpeciesData)treatmentUnit.GetResult(prevPer).Before(typeof(SpeciesData))[0] :
                (SpeciesData)results[prevPerIndex].Before(typeof(SpeciesData))[0];

            TreatmentData[] prevTreatmentDatas = (prevPerIndex < 0) ?
                    treatmentUnit.GetResult(prevPer).Treatment(typeof(TreatmentData)).OfType<TreatmentData>().ToArray() :
                    results[prevPerIndex].Treatment(typeof(TreatmentData)).OfType<TreatmentData>().ToArray();

            // Several treatments can occur in one period, so all their cut volumes are summed per
            // species before being added back.
            SpeciesCollection residualVolumeCuts = new SpeciesCollection();
            foreach (TreatmentData prevTreatmentData in prevTreatmentDatas)
            {
                residualVolumeCuts.Add(prevTreatmentData.VolumeCut);
            }

            double inverseOfPeriodLength = 1.0 / (treatmentUnit.GetPeriodLength(period));

            foreach (SpeciesGroupCode s in SpeciesCollection.Keys)
            {
                _netGrowth[s] = currVolDataResiduals.Volume[s] - (prevVolDataResiduals.Volume[s] - residualVolumeCuts[s]);

                _grossGrowth[s] = _netGrowth[s] + mortalityResiduals[s];

                _annualIncrementNet[s] = _netGrowth[s] * inverseOfPeriodLength;
                _annualIncrementGross[s] = _grossGrowth[s] * inverseOfPeriodLength;
            }

            // Totals are summed from the per-species values after the loop, so they always match
            // the species breakdown.
            _netGrowthTotal = _netGrowth.GetTotal();
            _grossGrowthTotal = _grossGrowth.GetTotal();

            _annualIncrementNetTotal = _netGrowthTotal * inverseOfPeriodLength;
            _annualIncrementGrossTotal = _grossGrowthTotal * inverseOfPeriodLength;

            // A NaN or infinite gross total would spread into every mean increment that chains
            // from this period, so the model stops here with an error.
            if ((double.IsNaN(_grossGrowthTotal.Value)) || (double.IsInfinity(_grossGrowthTotal.Value)))
            {
                throw new HeurekaModelErrorException("Error in GrowthData, invalid gross growth");
            }

        }

        /// <summary>
        /// Computes a running mean: the previous mean annual increment is weighted by elapsedYears
        /// - 1 and the current annual increment added with weight 1, then divided by elapsedYears.
        /// Example: current increment 6, previous mean 4, elapsedYears 3 gives (6 + 4 * 2) / 3 = 14
        /// / 3, about 4.67.
        /// </summary>
        private void calculateMeanAnnualIncrement(int period, TreatmentUnit treatmentUnit, int prevPerIndex, IList<Result> results)
        {
            double meanAnnualIncrementNetTotalPrevious, meanAnnualIncrementGrossTotalPrevious;
            SpeciesCollection meanAnnualIncrementNetPrevious, meanAnnualIncrementGrossPrevious;


            //This indicates if a final felling has occurred, and if so we want to count the number of years since then
            //instead of from the beginning of the data sample
            int idx = treatmentUnit.Treatments.Find(prevPerIndex, Teldevex.Heureka.DomainLayer.CommonForestModels.TreatmentType.FinalFelling | CommonForestModels.TreatmentType.FinalFellingSeedTrees, period, false);

            // With no earlier result in the list, or when idx is 0, the previous mean is taken as
            // zero, so the new mean rests on the current increment alone.
            if (prevPerIndex < 0 || idx == 0)
            {
                meanAnnualIncrementNetTotalPrevious = 0.0;
                meanAnnualIncrementGrossTotalPrevious = 0.0;

                meanAnnualIncrementNetPrevious = new SpeciesCollection();
                meanAnnualIncrementGrossPrevious = new SpeciesCollection();
            }
            else
            {
                GrowthData growthDataPrevious = (GrowthData)((Result)results[prevPerIndex]).Treatment(typeof(GrowthData))[0];

                // The previous GrowthData may be from period 0 with null fields, so null totals
                // and collections are read as zero or empty.
                meanAnnualIncrementNetTotalPrevious = growthDataPrevious.MeanAnnualIncrementNetTotal ?? 0.0;
                meanAnnualIncrementGrossTotalPrevious = growthDataPrevious.MeanAnnualIncrementGrossTotal ?? 0.0;

                meanAnnualIncrementNetPrevious = growthDataPrevious.MeanAnnualIncrementNet ?? new SpeciesCollection();
                meanAnnualIncrementGrossPrevious = growthDataPrevious.MeanAnnualIncrementGross ?? new SpeciesCollection();
            }

            // A negative idx counts from the first period, so the divisor is the period number;
            // otherwise it is idx + 1. With elapsedYears 1 the previous mean has weight 0 and the
            // result equals the current annual increment.
            double elapsedYears = (idx < 0) ? period : idx + 1;
            foreach (SpeciesGroupCode s in SpeciesCollection.Keys)
            {
                _meanAnnualIncrementNet[s] = (_annualIncrementNet[s] + (meanAnnualIncrementNetPrevious[s] * (elapsedYears - 1))) / elapsedYears;
                _meanAnnualIncrementGross[s] = (_annualIncrementGross[s] + (meanAnnualIncrementGrossPrevious[s] * (elapsedYears - 1))) / elapsedYears;
            }

            _meanAnnualIncrementNetTotal = (_annualIncrementNetTotal + (meanAnnualIncrementNetTotalPrevious * (elapsedYears - 1))) / elapsedYears;
            _meanAnnualIncrementGrossTotal = (_annualIncrementGrossTotal + (meanAnnualIncrementGrossTotalPrevious * (elapsedYears - 1))) / elapsedYears;
        }

        /// <summary>
        /// Adds, for each qualifying tree, its basal area change between prevPer and period times
        /// its previous stem count times the prediction unit's weight and tree expansion factor and
        /// 0.0001.
        /// </summary>
        private void calculateGrowthLargeTrees(int period, int prevPer, TreatmentUnit treatmentUnit)
        {
            _growthLargeTrees = 0.0;

            foreach (PredictionUnit pu in treatmentUnit.PredictionUnits)
            {
                double expansionFactor = pu.Weight * pu.TreeExpansionFactor * 0.0001;

                foreach (Tree prevTree in pu.Trees)
                {
                    // Only trees that were in the living tree category and had a diameter of at
                    // least 10 in the previous period are counted, so trees that grow past 10
                    // during this period are left out.
                    if ((prevTree.TreeCategoryResidualArray[prevPer] == CommonForestModels.TreeCategoryType.Tree) && (prevTree.DiameterArray[prevPer] >= 10.0))
                    {
                        _growthLargeTrees += (prevTree.BasalAreaArray[period] - prevTree.BasalAreaArray[prevPer]) * prevTree.StemsArray[prevPer] * expansionFactor;
                    }
                }
            }
        }

        /// <summary>
        /// Gives the compound yearly rate between the previous result's state after treatment and
        /// the current result's state before treatment. Example: volumes 100 and 121 two years
        /// apart give (121 / 100)^(1/2) - 1 = 0.10, stored as 10.
        /// </summary>
        private void calculateVolumeGrowth(int periodIndex, int prevPerIndex, int prevPer, IList<Result> results)
        {
            ForestData currFD = (ForestData)((Result)results[periodIndex]).Before(typeof(ForestData))[0];
            prevPerIndex = prevPerIndex < 0 ? prevPer : prevPerIndex;

            ForestData prevFD = (ForestData)((Result)results[prevPerIndex]).After(typeof(ForestData))[0];

            // Years between the two results, used as the root of the growth ratio so that periods
            // of any length give a yearly rate.
            double timeElapsed = results[periodIndex].Year - results[prevPerIndex].Year;

            // Both volumes must be positive, as a zero previous volume would divide by zero and a
            // zero current volume would give a rate of -100.
            if (prevFD.Volume > 0 && currFD.Volume > 0)
            {
                _volumeGrowthPercentage = Math.Pow(currFD.Volume / prevFD.Volume, 1 / timeElapsed) - 1;
                _volumeGrowthPercentage *= 100;
            }
            else
            {
                _volumeGrowthPercentage = null;
            }
        }


        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone copies the nullable doubles, but each SpeciesCollection is cloned
        /// separately so that changes to the copy do not reach this object; null collections from a
        /// period-0 object stay null.
        /// </summary>
        public GrowthData Clone()
        {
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
        /// Explicit interface implementation so that ICloneable callers get the same copy as the
        /// typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
