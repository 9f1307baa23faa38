/*
 * Holds the performance options as one settings category: limits on prediction units, a thread
 * cap, tree aggregation and initial-state generation. Each option carries resource keys for its
 * category, display name and description. The numeric setters throw ArgumentOutOfRangeException
 * for out-of-range values and leave the stored value unchanged, so a failed assignment keeps the
 * previous setting. GetNumberOfThreads turns the thread cap into a usable count.
 */
namespace Teldevex.Heureka.DomainLayer.Settings {

    using System.ComponentModel;

    using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
    using Teldevex.Heureka.BaseLayer.Utilities;
    using Teldevex.Heureka.DomainLayer.Properties;
    using System;
    using System.Drawing.Design;

    public class PerformanceSettings : AppSettingsCategorySimple {

        /// <summary>
        /// These backing fields are only assigned in their property setters in this class, so each
        /// holds either a value that its setter accepted or the type default.
        /// </summary>
        private int _maxPredUnits;
        private int _maxThreads;
        private int _aggrClassWidth;
        private int _minTreesAggr;

        public override string GetCategoryName() {
            return Resources.PerformanceSettings_CategoryName;
        }

        #region Reduction of prediction units

        /// <summary>
        /// Resource keys naming the grid categories; they are declared in this region but are also
        /// used by the multicore, tree aggregation and initial-state properties.
        /// </summary>
        private const string ReductionOfPredictionUnits = "PerformanceSettings_Category_ReductionOfPredictionUnits";
        private const string MulticoreUtilization = "PerformanceSettings_Category_MulticoreUtilization";
        private const string TreeAggregation = "PerformanceSettings_Category_TreeAggregation";
        private const string InitialStateCategory = "PerformanceSettings_Category_InitialState";

        [DefaultValue(true)]
        [ResourceCategory(ReductionOfPredictionUnits)]
        [ResourceDisplayName("PerformanceSettings_ReducePredictionUnits")]
        [ResourceDescription("PerformanceSettings_ReducePredictionUnits_Description")]
        public bool ReducePredictionUnits { get; set; }

        /// <summary>
        /// The check is value &gt;= 0, so 0 is a valid setting and -1 throws.
        /// </summary>
        [DefaultValue(20)]
        [ResourceCategory(ReductionOfPredictionUnits)]
        [ResourceDisplayName("PerformanceSettings_MaxPredictionUnits")]
        [ResourceDescription("PerformanceSettings_MaxPredictionUnits_Description")]
        public int MaxPredictionUnits {
            get { return _maxPredUnits; }
            set {
                if (value >= 0)
                    _maxPredUnits = value;
                else
                    throw new ArgumentOutOfRangeException("value",
                        Resources.PerformanceSettings_Value_greater_than_or_equal_0);
            }
        }

        /// <summary>
        /// Backing field for PredictionUnitProportion, kept within 0.0 to 1.0 inclusive by its
        /// setter.
        /// </summary>
        private double _predUnitProp;

        /// <summary>
        /// Both ends of the range are accepted: 0.0 and 1.0 are stored, while -0.01 or 1.01 throws.
        /// </summary>
        [DefaultValue(1.0)]
        [ResourceCategory(ReductionOfPredictionUnits)]
        [ResourceDisplayName("PerformanceSettings_PredictionUnitProportion")]
        [ResourceDescription("PerformanceSettings_PredictionUnitProportion_Description")]
        public double PredictionUnitProportion {
            get { return _predUnitProp; }
            set {
                if (value >= 0.0 && value <= 1.0)
                    _predUnitProp = value;
                else
                    throw new ArgumentOutOfRangeException("value", Resources.PerformanceSettings_Value_range_0_1);
            }
        }
        #endregion

        #region Multicore utilization
        /// <summary>
        /// Zero is a special value: GetNumberOfThreads reads it as no cap and falls back to the
        /// processor count.
        /// </summary>
        [DefaultValue(0)]
        [ResourceCategory(MulticoreUtilization)]
        [ResourceDisplayName("PerformanceSettings_MaxNumberOfThreads")]
        [ResourceDescription("PerformanceSettings_MaxNumberOfThreads_Description")]
        public int MaxNumberOfThreads {
            get { return _maxThreads; }
            set {
                if (value >= 0)
                    _maxThreads = value;
                else
                    throw new ArgumentOutOfRangeException("value", Resources.PerformanceSettings_Value_greater_than_or_equal_0);
            }
        }

        #endregion

        #region Aggregation of prediction units

        /// <summary>
        /// Read-only and always false; Browsable(false) hides it from property grids, and it is
        /// filed under the prediction-unit reduction category.
        /// </summary>
        [DefaultValue(false)]
        [ResourceCategory(ReductionOfPredictionUnits)]
        [ResourceDisplayName("PerformanceSettings_AggregatePUnits")]
        [Browsable(false)]
        public bool AggregatePUnits {
            get {
                return false;
            }
        }
        #endregion

        #region Aggregation of trees

        [DefaultValue(false)]
        [ResourceCategory(TreeAggregation)]
        [ResourceDisplayName("PerformanceSettings_AggregateTrees")]
        [ResourceDescription("PerformanceSettings_AggregateTrees_Description")]
        public bool AggregateTrees { get; set; }

        /// <summary>
        /// Unlike the other integer settings, zero is rejected here because the check is value &gt;
        /// 0, so the smallest accepted width is 1.
        /// </summary>
        [DefaultValue(1)]
        [ResourceCategory(TreeAggregation)]
        [ResourceDisplayName("PerformanceSettings_AggregateClassWidth")]
        [ResourceDescription("PerformanceSettings_AggregateClassWidth_Description")]
        public int AggregateClassWidth {
            get { return _aggrClassWidth; }
            set {
                if (value > 0)
                    _aggrClassWidth = value;
                else
                    throw new ArgumentOutOfRangeException("value", Resources.PerformanceSettings_Value_greater_than_0);
            }
        }

        /// <summary>
        /// Zero is accepted; negative counts throw.
        /// </summary>
        [DefaultValue(100)]
        [ResourceCategory(TreeAggregation)]
        [ResourceDisplayName("PerformanceSettings_MinTreesToAggregate")]
        [ResourceDescription("PerformanceSettings_MinTreesToAggregate_Description")]
        public int MinTreesToAggregate {
            get { return _minTreesAggr; }
            set {
                if (value >= 0)
                    _minTreesAggr = value;
                else
                    throw new ArgumentOutOfRangeException("value", Resources.PerformanceSettings_Value_greater_than_or_equal_0);
            }
        }
        #endregion

        #region Initial state
        [DefaultValue(true)]
        [ResourceCategory(InitialStateCategory)]
        [ResourceDisplayName("PerformanceSettings_AutoGenerateInitialState")]
        [ResourceDescription("PerformanceSettings_AutoGenerateInitialState_Description")]
        public bool AutoGenerateInitialState { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Returns the cap when one is set, otherwise the processor count. Because the setter
        /// blocks negatives, the result is at least 1: a cap of 0 on an 8-processor machine gives
        /// 8, and a cap of 4 gives 4 on any machine.
        /// </summary>
        public int GetNumberOfThreads() {
            // If no max number set, count processors
            if (MaxNumberOfThreads != 0)
                return MaxNumberOfThreads;
            return Environment.ProcessorCount;
        }

        #endregion
    }
}
