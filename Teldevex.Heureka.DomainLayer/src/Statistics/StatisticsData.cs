/*
 * Bundles the per-hectare statistics of one treatment unit, for one period and one side of
 * treatment, into a single result object. The constructor builds one volume, age, stem, diameter
 * and height statistics object. Each of these computes its mean, standard error and deviation as
 * it is constructed. The public properties only read those stored values, and the attributes give
 * each property a description, unit and display name. The Statistics list exposes the same five
 * objects so that callers can iterate them, for example to recalculate or to store them.
 */
namespace Teldevex.Heureka.DomainLayer.Statistics
{
	using System.Collections.Generic;
    using System.ComponentModel;
    using Teldevex.Heureka.BaseLayer.Utilities;
    using Teldevex.Heureka.DomainLayer.Forest;

    /// <summary>
	/// Summarized statistics for a Treatment unit. These statistics are calculated
    /// the same way as previous version of Heureka did.
	/// </summary>
    [TreatmentUnitResult(false, "Statistics", IncludeInInitialState = true)]
    [HelpPage("Statistics_Results", HelpPageType.Help)]
    public class StatisticsData
	{


        #region data members

        /// <summary>
        /// Backing field for a <see cref="TreatmentUnit"/> specific instnance of <see cref="VolumeStatistics"/>
        /// </summary>
        private VolumeStatistics _volumeStatistics;

        /// <summary>
        /// Backing field for a <see cref="TreatmentUnit"/> specficc instance of <see cref="AgeStatistics"/>
        /// </summary>
        private AgeStatistics _ageStatistics;

        /// <summary>
        /// Backing field for a <see cref="TreatmentUnit"/> specific instnace of <see cref="StemStatistics"/>
        /// </summary>
        private StemStatistics _stemsStatistics;

        /// <summary>
        /// Backing field for the a <see cref="TreatmentUnit"/> specific instance of <see cref="DiameterStatistics"/>
        /// </summary>
        private DiameterStatistics _diameterStatistics;

        /// <summary>
        /// Backing field for the a <see cref="TreatmentUnit"/> specific instance of <see cref="HeightStatistics"/>
        /// </summary>
        private HeightStatistics _heightStatistics;

        /// <summary>
        /// private field to hold a list over all statistics classes to easily
        /// iterate them, e.g for persisting.
        /// </summary>
        private List<StatisticsBase> _stats;

        #endregion

        #region Constructors


        /// <summary>
        /// Constructor that sets the statistics variables to values in corresponding
        /// <see cref="StatisticsBase"/> derived classes e.g <see cref="HeightStatistics"/>. 
        /// Parameters passed indicate the <see cref="TreatmentUnit"/> the statistics are to be calculated for, which period 
        /// (e.g for up to which period in the simulationof the Tunit) and wheter the statistics is for
        /// pre-treatment or post-treatment.
        /// </summary>
        /// <param name="tUnit">The <see cref="TreatmentUnit"/> to calculate statistics for</param>
        /// <param name="period">The period to calculate statistics for</param>
        /// <param name="before">Wheter the statitics are to be calculated for trees that are before (pre-treatment) or not (after - post-treatment)</param> 
		public StatisticsData(TreatmentUnit tUnit, int period,  bool before)
        {
            // The list is filled after all five objects exist, so a failure in any constructor
            // leaves no partially filled instance.
            _stats = new List<StatisticsBase>();
            // All five calculators receive the same unit, period and flag, so every figure in this
            // result describes the same trees at the same time.
            _volumeStatistics = new VolumeStatistics(tUnit, period, before);
            _ageStatistics = new AgeStatistics(tUnit, period, before);
            _diameterStatistics = new DiameterStatistics(tUnit, period, before);
            _stemsStatistics = new StemStatistics(tUnit, period, before);
            // HeightStatistics computes twice during construction: once in the base constructor
            // and once in its own.
            _heightStatistics = new HeightStatistics(tUnit, period, before);
            // The list order is volume, age, stems, diameter, height. This differs from the
            // construction order above, and anything iterating Statistics sees this order.
            _stats.Add(_volumeStatistics);
            _stats.Add(_ageStatistics);
            _stats.Add(_stemsStatistics);
            _stats.Add(_diameterStatistics);
            _stats.Add(_heightStatistics);
            
        }
        #endregion
        #region properties

        /// <summary>
        /// Gets an estimate of the Volume standard error
        /// </summary>
        [Description("Standard error of estimated volume ")]
        [Teldevex.Heureka.DomainLayer.Forest.Unit("(m3sk/ha)")]
        [DisplayName("Volume SE")]
        public double VolumeStdErr
        {
            get
            {
                // Returns the value stored at construction, so later changes to the trees only
                // show up here after Calculate is called on the object in Statistics.
                return _volumeStatistics.StandardError;
            }
        }

        /// <summary>
        /// Gets an estimate of the Volume standard deviation
        /// </summary>
        [Description("Standard deviation of estimated volume ")]
        [Teldevex.Heureka.DomainLayer.Forest.Unit("(m3sk/ha)")]
        [DisplayName("Volume StDev")]
        public double VolumeStdDev
        {
            get
            {
                // Derived as standard error × √(number of prediction units), so it is 0 whenever
                // the unit has at most one prediction unit.
                return _volumeStatistics.StandardDeviation;
            }
        }

        /// <summary>
        /// Gets an estimate of the mean Volume in the treatment unit
        /// </summary>
        [Description("Estimated volume per ha")]
        [Teldevex.Heureka.DomainLayer.Forest.Unit("m3sk/ha")]
        [DisplayName("Volume Mean")]
        public double VolumeAvg
        {
            get
            {
                // Comes from the treatment unit's before or after volume summary, not from summing
                // prediction units.
                return _volumeStatistics.MeanValue;
            }
        }

        /// <summary>
        /// Gets an estimate of the basal area weighted mean diamter standard error
        /// </summary>
        [Description("Standard error of estimated mean diameter")]
        [Teldevex.Heureka.DomainLayer.Forest.Unit("%")]
        [DisplayName("Dgv SE")]
        public double DiameterStdErr
        {
            get
            {
                // Produced by the basal area weighted ratio estimator, whose denominator is summed
                // basal area rather than area.
                return _diameterStatistics.StandardError;
            }
        }

        /// <summary>
        /// Gets an estimate of the basal area weighted mean diameter standard deviation
        /// </summary>
        [Description("Standard deviation of estimated mean diameter")]
        [Teldevex.Heureka.DomainLayer.Forest.Unit("%")]
        [DisplayName("Dgv StDev")]
        public double DiameterStdDev
        {
            get
            {
                // Equals DiameterStdErr × √n, with n the number of prediction units.
                return _diameterStatistics.StandardDeviation;
            }
        }

        /// <summary>
        /// Gets an estimate of the basal area weighted mean diameter
        /// </summary>
        [Description("Estimated mean diameter (dgv)")]
        [Teldevex.Heureka.DomainLayer.Forest.Unit("(cm)")]
        [DisplayName("Dgv")]
        public double DiameterAvg
        {
            get
            {
                // Read from the treatment unit's MeanDiameterDGVAll for the chosen period and side
                // of treatment.
                return _diameterStatistics.MeanValue;
            }
        }

        /// <summary>
        /// Gets an estimate of the age standard error
        /// </summary>
        [Description("Standard error of estimated mean age ")]
        [Teldevex.Heureka.DomainLayer.Forest.Unit("%")]
        [DisplayName("Age SE")]
        public double AgeStdErr
        {
            get
            {
                // Comes from AgeStatistics. It is only as current as the last Calculate call on
                // that object.
                return _ageStatistics.StandardError;
            }
        }

        /// <summary>
        /// Gets an estimate of the age standard deviation
        /// </summary>
        [Description("Standard deviation of estimated mean age ")]
        [Teldevex.Heureka.DomainLayer.Forest.Unit("(%)")]
        [DisplayName("Age StDev")]
        public double AgeStdDev
        {
            get
            {
                // Like the other deviations, this is the age standard error scaled by the square
                // root of the prediction unit count.
                return _ageStatistics.StandardDeviation;
            }
        }

        /// <summary>
        /// Gets an estimate of the basal area weighted mean age
        /// </summary>
        [Description("Estimated mean age ")]
        [Teldevex.Heureka.DomainLayer.Forest.Unit("(yrs)")]
        [DisplayName("Age Mean")]
        public double AgeAvg
        {
            get
            {
                // Returns the mean computed by AgeStatistics when this instance was created.
                return _ageStatistics.MeanValue;
            }
        }

        /// <summary>
        /// Gets estimates for the stem standard error
        /// </summary>
        [Description("Standard error of estimated stem density ")]
        [Teldevex.Heureka.DomainLayer.Forest.Unit("(stems/ha)")]
        [DisplayName("Stems SE")]
        public double StemsStdErr
        {
            get
            {
                // Uses the default area-based estimator: the spread of stems per hectare ×
                // productive area around the mean, divided by total productive area.
                return _stemsStatistics.StandardError;
            }
        }

        /// <summary>
        /// Gets estimates for the std deviation of no stems
        /// </summary>
        [Description("Standard deviation of estimated stem density ")]
        [Teldevex.Heureka.DomainLayer.Forest.Unit("(stems/ha)")]
        [DisplayName("Stems StDev")]
        public double StemsStdDev
        {
            get
            {
                // Stem standard error × √n. For example, 30 stems/ha with 4 prediction units gives
                // 60.
                return _stemsStatistics.StandardDeviation;
            }
        }

        /// <summary>
        /// Gets an estimate of the Mean number of stems, e.g the aggregate number of trees
        /// per hectare
        /// </summary>
        [Description("Estimated stem density ")]
        [Teldevex.Heureka.DomainLayer.Forest.Unit("(stems/ha)")]
        [DisplayName("Stems Mean")]
        public double StemsAvg
        {
            get
            {
                // Taken from the treatment unit's before or after NoOfStems summary.
                return _stemsStatistics.MeanValue;
            }
        }


        /// <summary>
        /// Gets estimates for the height standard error
        /// </summary>
        [Description("Standard error of estimated mean height ")]
        [Teldevex.Heureka.DomainLayer.Forest.Unit("(dm)")]
        [DisplayName("Hgv SE")]
        public double HeightStdErr
        {
            get
            {
                // Computed with basal area as the weight, like the diameter error.
                return _heightStatistics.StandardError;
            }
        }

        /// <summary>
        /// Gets estimates for the standard deviation of (basal area weighted) mean height
        /// </summary>
        [Description("Standard deviation of estimated mean height ")]
        [Teldevex.Heureka.DomainLayer.Forest.Unit("(dm)")]
        [DisplayName("Hgv StDev")]
        public double HeightStdDev
        {
            get
            {
                // Height standard error × √n. It is zero with a single prediction unit.
                return _heightStatistics.StandardDeviation;
            }
        }

        /// <summary>
        /// Gets the estimate for the mean height of the trees in the treatment unit (basal area weighted)
        /// </summary>
        [Description("Estimated mean height (basal area weighted) ")]
        [Teldevex.Heureka.DomainLayer.Forest.Unit("(dm)")]
        [DisplayName("Hgv")]
        public double HeightAvg
        {
            get
            {
                // Read from the treatment unit's MeanHeightAll summary for the chosen period.
                return _heightStatistics.MeanValue;
            }
        }

        /// <summary>
        /// Expose the full list of statistics for easy calculation and access
        /// </summary>
        [Browsable(false)]
        public List<StatisticsBase> Statistics
        {
            get
            {
                // Returns the internal list itself, so adding or removing entries through this
                // property changes this instance. Recalculating an entry updates the matching
                // property above.
                return _stats;
            }
        }
        #endregion
    }
}
