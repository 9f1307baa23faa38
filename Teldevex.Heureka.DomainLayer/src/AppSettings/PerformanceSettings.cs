/*
 * Holds the limits that govern forest calculations: how many prediction units to keep and what
 * share of them, how many threads to run, when trees are aggregated, and when the initial stand
 * state is computed. The range-checked properties keep their values in private fields. They reject
 * out-of-range input with ArgumentOutOfRangeException and a localized message, so an invalid value
 * never reaches a field and the previous value survives. The plain flags are auto-properties with
 * no checks. GetNumberOfThreads turns the stored thread limit into the count actually used, and
 * treats 0 as "use every logical processor".
 */
using System;
using System.Linq;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.AppSettings
{
    /// <summary>
    /// Application settings for performance configuration.
    /// </summary>
    public class PerformanceSettings : AppSettingsCategorySimple
    {
        /// <summary>
        /// These are backing fields for the validated properties, written only by their setters
        /// after the range check; the DefaultValue attributes themselves are metadata and assign
        /// nothing.
        /// </summary>
        private int _maxPredUnits;
        private int _maxThreads;
        private int _aggrClassWidth;
        private int _minTreesAggr;

        /// <summary>
        /// These are resource keys for the category headings; several properties share one key, so
        /// they are grouped together.
        /// </summary>
        private const string ReductionOfPredictionUnits = "PerformanceSettings_Category_ReductionOfPredictionUnits";
        private const string MulticoreUtilization = "PerformanceSettings_Category_MulticoreUtilization";
        private const string TreeAggregation = "PerformanceSettings_Category_TreeAggregation";
        private const string InitialStateCategory = "PerformanceSettings_Category_InitialState";
        /// <summary>
        /// Backing field for PredictionUnitProportion, which its setter keeps within 0 to 1.
        /// </summary>
        private double _predUnitProp;

        /// <summary>
        /// Gets the name of the category.
        /// </summary>
        /// <returns>The category name.</returns>
        public override string GetCategoryName()
        {
            return Resources.PerformanceSettings_CategoryName;
        }

        /// <summary>
        /// Gets or sets the the value indicating whether to reduce the number of prediction
        /// units.
        /// </summary>
        [DefaultValue(true)]
        [BaseLayer.Utilities.ResourceCategory(ReductionOfPredictionUnits)]
        [BaseLayer.Utilities.ResourceDisplayName("PerformanceSettings_ReducePredictionUnits")]
        [BaseLayer.Utilities.ResourceDescription("PerformanceSettings_ReducePredictionUnits_Description")]
        public bool ReducePredictionUnits { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of prediction units.
        /// </summary>
        [DefaultValue(20)]
        [BaseLayer.Utilities.ResourceCategory(ReductionOfPredictionUnits)]
        [BaseLayer.Utilities.ResourceDisplayName("PerformanceSettings_MaxPredictionUnits")]
        [BaseLayer.Utilities.ResourceDescription("PerformanceSettings_MaxPredictionUnits_Description")]
        public int MaxPredictionUnits
        {
            get
            {
                return _maxPredUnits;
            }

            set
            {
                // Zero is accepted and only negative counts are refused; for example, -1 throws
                // and the old value stays.
                if (value >= 0)
                {
                    _maxPredUnits = value;
                }
                else
                {
                    // The message comes from the localized resources, and the reported parameter
                    // name is "value".
                    throw new ArgumentOutOfRangeException(nameof(value), Resources.PerformanceSettings_Value_greater_than_or_equal_0);
                }
            }
        }

        /// <summary>
        /// Gets or sets the proportion of the prediction units that are allowed when the
        /// forest is bigger than the previous maximum.
        /// </summary>
        [DefaultValue(1d)]
        [BaseLayer.Utilities.ResourceCategory(ReductionOfPredictionUnits)]
        [BaseLayer.Utilities.ResourceDisplayName("PerformanceSettings_PredictionUnitProportion")]
        [BaseLayer.Utilities.ResourceDescription("PerformanceSettings_PredictionUnitProportion_Description")]
        public double PredictionUnitProportion
        {
            get
            {
                return _predUnitProp;
            }

            set
            {
                // Both ends are inclusive, so 0 and 1 are accepted while 1.01 throws; NaN fails
                // both comparisons and also throws.
                if (value >= 0 && value <= 1)
                {
                    _predUnitProp = value;
                }
                else
                {
                    // This uses its own range message, distinct from the non-negative message of
                    // the integer settings.
                    throw new ArgumentOutOfRangeException(nameof(value), Resources.PerformanceSettings_Value_range_0_1);
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of parallel threads to use.
        /// </summary>
        [DefaultValue(0)]
        [BaseLayer.Utilities.ResourceCategory(MulticoreUtilization)]
        [BaseLayer.Utilities.ResourceDisplayName("PerformanceSettings_MaxNumberOfThreads")]
        [BaseLayer.Utilities.ResourceDescription("PerformanceSettings_MaxNumberOfThreads_Description")]
        public int MaxNumberOfThreads
        {
            get
            {
                return _maxThreads;
            }

            set
            {
                // 0 is allowed and means no explicit limit; GetNumberOfThreads then uses the
                // processor count.
                if (value >= 0)
                {
                    _maxThreads = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(nameof(value), Resources.PerformanceSettings_Value_greater_than_or_equal_0);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether prediction unit aggregation should
        /// be performed.
        /// </summary>
        [DefaultValue(false)]
        [BaseLayer.Utilities.ResourceCategory(ReductionOfPredictionUnits)]
        [BaseLayer.Utilities.ResourceDisplayName("PerformanceSettings_AggregatePUnits")]
        [Browsable(false)]
        public bool AggregatePUnits
        {
            // Always false and read-only; Browsable(false) hides it from property grids, even
            // though its category places it with the prediction unit settings.
            get { return false; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether tree aggregation should be performed.
        /// </summary>
        [DefaultValue(false)]
        [BaseLayer.Utilities.ResourceCategory(TreeAggregation)]
        [BaseLayer.Utilities.ResourceDisplayName("PerformanceSettings_AggregateTrees")]
        [BaseLayer.Utilities.ResourceDescription("PerformanceSettings_AggregateTrees_Description")]
        public bool AggregateTrees { get; set; }

        /// <summary>
        /// Gets or sets the class width in cm used when performing tree aggregation.
        /// </summary>
        [DefaultValue(1)]
        [BaseLayer.Utilities.ResourceCategory(TreeAggregation)]
        [BaseLayer.Utilities.ResourceDisplayName("PerformanceSettings_AggregateClassWidth")]
        [BaseLayer.Utilities.ResourceDescription("PerformanceSettings_AggregateClassWidth_Description")]
        public int AggregateClassWidth
        {
            get
            {
                return _aggrClassWidth;
            }

            set
            {
                // For example, 1 and 5 are accepted, but 0 is refused here, unlike the other
                // integer limits.
                if (value > 0)
                {
                    _aggrClassWidth = value;
                }
                else
                {
                    // Thrown for both 0 and negative widths, with the greater-than-zero message
                    // rather than the non-negative one.
                    throw new ArgumentOutOfRangeException(nameof(value), Resources.PerformanceSettings_Value_greater_than_0);
                }
            }
        }

        /// <summary>
        /// Gets or sets the minimum number of trees a prediction unit must have to be
        /// aggregated.
        /// </summary>
        [DefaultValue(100)]
        [BaseLayer.Utilities.ResourceCategory(TreeAggregation)]
        [BaseLayer.Utilities.ResourceDisplayName("PerformanceSettings_MinTreesToAggregate")]
        [BaseLayer.Utilities.ResourceDescription("PerformanceSettings_MinTreesToAggregate_Description")]
        public int MinTreesToAggregate
        {
            get
            {
                return _minTreesAggr;
            }

            set
            {
                // 0 is accepted; only negative minimums throw.
                if (value >= 0)
                {
                    _minTreesAggr = value;
                }
                else
                {
                    // Same non-negative message as MaxPredictionUnits and MaxNumberOfThreads.
                    throw new ArgumentOutOfRangeException(nameof(value), Resources.PerformanceSettings_Value_greater_than_or_equal_0);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the initial state of the stand should
        /// be calculated upon startup of the simulation. If that is not the case then the
        /// calculation will happen upon displayign the stand view for the first time.
        /// </summary>
        [DefaultValue(true)]
        [BaseLayer.Utilities.ResourceCategory(InitialStateCategory)]
        [BaseLayer.Utilities.ResourceDisplayName("PerformanceSettings_AutoGenerateInitialState")]
        [BaseLayer.Utilities.ResourceDescription("PerformanceSettings_AutoGenerateInitialState_Description")]
        public bool AutoGenerateInitialState { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether stand predictions are done when StandView or GraphicsStandView are shown regardless if stand predictions
        /// are started from a menu.
        /// </summary>
        [DefaultValue(false)]
        [BaseLayer.Utilities.ResourceCategory(InitialStateCategory)]
        [BaseLayer.Utilities.ResourceDisplayName("PerformanceSettings_CalculateWhenVisible")]
        [BaseLayer.Utilities.ResourceDescription("PerformanceSettings_CalculateWhenVisible_Description")]
        public bool CalculateWhenVisible { get; set; }

        /// <summary>
        /// Gets the actual number of threads to be used for parallel computation
        /// tasks.
        /// </summary>
        /// <returns>The actual number of threads to use.</returns>
        public int GetNumberOfThreads()
        {
            // A positive stored limit is used as it is; for example, 4 gives 4 threads even on a
            // 16-core machine.
            if (this.MaxNumberOfThreads != 0)
            {
                return this.MaxNumberOfThreads;
            }

            // Reached only when the limit is 0, because the setter rejects negatives; for example,
            // with 8 logical processors this returns 8, so the result is always at least 1.
            return Environment.ProcessorCount;
        }
    }
}
