/*
 * Collects five statistics of one treatment unit, period and treatment state, for volume, age,
 * stems, diameter and height, and exposes them as read-only result values. Each calculator
 * computes everything in its own constructor, so the properties only return stored numbers. The
 * same instances are also offered through the Statistics list, so a caller can run Calculate again
 * on any of them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.DomainLayer.Statistics {
    /// <summary>
    /// Calculates several types of statistics for treatment units
    /// </summary>
    [TreatmentUnitResultAttribute(false, "Statistics", IncludeInInitialState = true)]
    [HelpPageAttribute("Statistics_Results", HelpPageType.HELP)]
    public class StatisticsData {
        /// <summary>
        /// Each calculator field is set once in the constructor and never replaced.
        /// </summary>
        VolumeStatistics _volumeStatistics;
        AgeStatistics _ageStatistics;
        StemStatistics _stemsStatistics;
        DiameterStatistics _diameterStatistics;
        HeightStatistics _heightStatistics;

        /// <summary>
        /// Holds the same five instances as the fields, in the order they are added below.
        /// </summary>
        List<StatisticsBase> _stats;

        /// <summary>
        /// All statistics are computed eagerly here. When before is true, GetBefore summaries and
        /// the non-residual tree arrays are used; when it is false, GetAfter summaries and the
        /// residual arrays are used.
        /// </summary>
        public StatisticsData(TreatmentUnit tUnit, int period, bool before) {
            _stats = new List<StatisticsBase>();
            _volumeStatistics = new VolumeStatistics(tUnit, period, before);
            _ageStatistics = new AgeStatistics(tUnit, period, before);
            _diameterStatistics = new DiameterStatistics(tUnit, period, before);
            _stemsStatistics = new StemStatistics(tUnit, period, before);
            _heightStatistics = new HeightStatistics(tUnit, period, before);

            // The list order (volume, age, stems, diameter, height) differs from the construction
            // order above. Code that indexes Statistics depends on the order of these Add calls.
            _stats.Add(_volumeStatistics);
            _stats.Add(_ageStatistics);
            _stats.Add(_stemsStatistics);
            _stats.Add(_diameterStatistics);
            _stats.Add(_heightStatistics);
        }

        [Description("Standard error of estimated volume "), Teldevex.Heureka.DomainLayer.Forest.Unit("(m3sk/ha)"),
        DisplayName("Volume SE")]
        public double VolumeStdErr {
            get { return _volumeStatistics.StandardError; }
        }
        [Description("Standard deviation of estimated volume "), Teldevex.Heureka.DomainLayer.Forest.Unit("(m3sk/ha)"),
        DisplayName("Volume StDev")]
        public double VolumeStdDev {
            get { return _volumeStatistics.StandardDeviation; }
        }
        [Description("Estimated volume per ha"), Teldevex.Heureka.DomainLayer.Forest.Unit("m3sk/ha"),
        DisplayName("Volume Mean")]
        public double VolumeAvg {
            // Stored when the instance was built; later changes to the trees show only after
            // Calculate is run again on the calculator.
            get { return _volumeStatistics.MeanValue; }
        }

        [Description("Standard error of estimated mean diameter"), Teldevex.Heureka.DomainLayer.Forest.Unit("%"),
        DisplayName("Dgv SE")]
        public double DiameterStdErr {
            // Diameter uses the basal-area-weighted error estimator.
            get { return _diameterStatistics.StandardError; }
        }
        [Description("Standard deviation of estimated mean diameter"), Teldevex.Heureka.DomainLayer.Forest.Unit("%"),
        DisplayName("Dgv StDev")]
        public double DiameterStdDev {
            // Equals the diameter standard error times the square root of the number of prediction
            // units.
            get { return _diameterStatistics.StandardDeviation; }
        }
        [Description("Estimated mean diameter (dgv)"), Teldevex.Heureka.DomainLayer.Forest.Unit("(cm)"),
        DisplayName("Dgv")]
        public double DiameterAvg {
            // Same value as the unit's MeanDiameterDGVAll summary for the chosen period and state.
            get { return _diameterStatistics.MeanValue; }
        }

        [Description("Standard error of estimated mean age "), Teldevex.Heureka.DomainLayer.Forest.Unit("%"),
        DisplayName("Age SE")]
        public double AgeStdErr {
            // Age uses the basal-area-weighted error estimator.
            get { return _ageStatistics.StandardError; }
        }
        [Description("Standard deviation of estimated mean age "), Teldevex.Heureka.DomainLayer.Forest.Unit("(%)"),
        DisplayName("Age StDev")]
        public double AgeStdDev {
            get { return _ageStatistics.StandardDeviation; }
        }
        [Description("Estimated mean age "), Teldevex.Heureka.DomainLayer.Forest.Unit("(yrs)"),
        DisplayName("Age Mean")]
        public double AgeAvg {
            // A basal-area-weighted mean of total tree age over the plots.
            get { return _ageStatistics.MeanValue; }
        }

        [Description("Standard error of estimated stem density "), Teldevex.Heureka.DomainLayer.Forest.Unit("(stems/ha)"),
        DisplayName("Stems SE")]
        public double StemsStdErr {
            // Stems do not override the error estimator, so the plot-area ratio form of the base
            // class applies.
            get { return _stemsStatistics.StandardError; }
        }
        [Description("Standard deviation of estimated stem density "), Teldevex.Heureka.DomainLayer.Forest.Unit("(stems/ha)"),
        DisplayName("Stems StDev")]
        public double StemsStdDev {
            get { return _stemsStatistics.StandardDeviation; }
        }
        [Description("Estimated stem density "), Teldevex.Heureka.DomainLayer.Forest.Unit("(stems/ha)"),
        DisplayName("Stems Mean")]
        public double StemsAvg {
            // Read from the unit's stored NoOfStems summary, not summed from the plots.
            get { return _stemsStatistics.MeanValue; }
        }
        [Description("Standard error of estimated mean height "), Teldevex.Heureka.DomainLayer.Forest.Unit("(dm)"),
        DisplayName("Hgv SE")]
        public double HeightStdErr {
            get { return _heightStatistics.StandardError; }
        }
        [Description("Standard deviation of estimated mean height "), Teldevex.Heureka.DomainLayer.Forest.Unit("(dm)"),
        DisplayName("Hgv StDev")]
        public double HeightStdDev {
            get { return _heightStatistics.StandardDeviation; }
        }
        [Description("Estimated mean height (basal area weighted) "), Teldevex.Heureka.DomainLayer.Forest.Unit("(dm)"),
        DisplayName("Hgv")]
        public double HeightAvg {
            // Same value as the unit's MeanHeightAll summary for the chosen period and state.
            get { return _heightStatistics.MeanValue; }
        }

        /// <summary>
        /// A list with all statistics calculators
        /// </summary>
        [Browsable(false)]
        public List<StatisticsBase> Statistics {
            // Exposes the live calculator instances, so calling Calculate on an entry updates the
            // matching property above.
            get { return _stats; }
        }
    }
}
