/*
 * Holds tuning options for simulation performance: prediction unit reduction, thread count, tree
 * aggregation and initial-state generation. Each property is described through attributes: the
 * resource keys in the constants group properties into categories, and DefaultValue supplies the
 * value shown as default. The numeric setters check their range and throw
 * ArgumentOutOfRangeException with a localized message rather than store a bad value.
 * GetNumberOfThreads turns the thread setting into a usable count.
 */
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.AppSettings;

public class PerformanceSettings : AppSettingsCategorySimple {
    #region Constants
    /// <summary>
    /// Resource keys naming the property grid categories; each key is shared by every property
    /// tagged with it.
    /// </summary>
    private const string ReductionOfPredictionUnits = "PerformanceSettings_Category_ReductionOfPredictionUnits";
    private const string MulticoreUtilization = "PerformanceSettings_Category_MulticoreUtilization";
    private const string TreeAggregation = "PerformanceSettings_Category_TreeAggregation";
    private const string InitialStateCategory = "PerformanceSettings_Category_InitialState";
    #endregion

    /// <summary>
    /// Backing fields for the validated properties; only their setters assign them.
    /// </summary>
    private int _maxPredUnits;
    private int _maxThreads;
    private int _aggrClassWidth;
    private double _predUnitProp;
    private int _minTreesAggr;

    #region Methods
    public override string GetCategoryName() {
        return Resources.PerformanceSettings_CategoryName;
    }
    #endregion

    #region Properties

    #region Prediction units

    [DefaultValue(true)]
    [ResourceCategory(ReductionOfPredictionUnits)]
    [ResourceDisplayName("PerformanceSettings_ReducePredictionUnits")]
    [ResourceDescription("PerformanceSettings_ReducePredictionUnits_Description")]
    public bool ReducePredictionUnits { get; set; }

    [DefaultValue(20)]
    [ResourceCategory(ReductionOfPredictionUnits)]
    [ResourceDisplayName("PerformanceSettings_MaxPredictionUnits")]
    [ResourceDescription("PerformanceSettings_MaxPredictionUnits_Description")]
    public int MaxPredictionUnits {
        get { return _maxPredUnits; }
        set {
            // Zero is accepted, while a negative value throws and leaves the previous value in
            // place.
            if (value >= 0)
                _maxPredUnits = value;
            else
                throw new System.ArgumentOutOfRangeException("value", Resources.PerformanceSettings_Value_greater_than_or_equal_0);
        }
    }

    [DefaultValue(1.0)]
    [ResourceCategory(ReductionOfPredictionUnits)]
    [ResourceDisplayName("PerformanceSettings_PredictionUnitProportion")]
    [ResourceDescription("PerformanceSettings_PredictionUnitProportion_Description")]
    public double PredictionUnitProportion {
        get { return _predUnitProp; }
        set {
            // Both ends are inclusive, so 0.0 and 1.0 are accepted, while NaN fails both
            // comparisons and throws.
            if (value >= 0.0 && value <= 1.0)
                _predUnitProp = value;
            else
                throw new System.ArgumentOutOfRangeException("value", Resources.PerformanceSettings_Value_range_0_1);
        }
    }

    [DefaultValue(0)]
    [ResourceCategory(MulticoreUtilization)]
    [ResourceDisplayName("PerformanceSettings_MaxNumberOfThreads")]
    [ResourceDescription("PerformanceSettings_MaxNumberOfThreads_Description")]
    public int MaxNumberOfThreads {
        get { return _maxThreads; }
        set {
            // Zero is allowed, and GetNumberOfThreads resolves it to the processor count.
            if (value >= 0)
                _maxThreads = value;
            else
                throw new System.ArgumentOutOfRangeException("value", Resources.PerformanceSettings_Value_greater_than_or_equal_0);
        }
    }

    [DefaultValue(false)]
    [ResourceCategory(ReductionOfPredictionUnits)]
    [ResourceDisplayName("PerformanceSettings_AggregatePUnits")]
    [Browsable(false)]
    public bool AggregatePUnits {
        // Always false whatever is stored elsewhere; it has no setter, and Browsable(false) hides
        // it.
        get { return false; }
    }

    #endregion

    #region Trees

    [DefaultValue(false)]
    [ResourceCategory(TreeAggregation)]
    [ResourceDisplayName("PerformanceSettings_AggregateTrees")]
    [ResourceDescription("PerformanceSettings_AggregateTrees_Description")]
    public bool AggregateTrees { get; set; }

    [DefaultValue(1)]
    [ResourceCategory(TreeAggregation)]
    [ResourceDisplayName("PerformanceSettings_AggregateClassWidth")]
    [ResourceDescription("PerformanceSettings_AggregateClassWidth_Description")]
    public int AggregateClassWidth {
        get { return _aggrClassWidth; }
        set {
            // Unlike the other counts, zero is rejected here, so the width must be at least 1.
            if (value > 0)
                _aggrClassWidth = value;
            else
                throw new System.ArgumentOutOfRangeException("value", Resources.PerformanceSettings_Value_greater_than_0);
        }
    }

    [DefaultValue(100)]
    [ResourceCategory(TreeAggregation)]
    [ResourceDisplayName("PerformanceSettings_MinTreesToAggregate")]
    [ResourceDescription("PerformanceSettings_MinTreesToAggregate_Description")]
    public int MinTreesToAggregate {
        get { return _minTreesAggr; }
        set {
            // Zero is accepted; only negative counts throw.
            if (value >= 0)
                _minTreesAggr = value;
            else
                throw new System.ArgumentOutOfRangeException("value", Resources.PerformanceSettings_Value_greater_than_or_equal_0);
        }
    }
    #endregion

    #region Initial state

    [DefaultValue(true)]
    [ResourceCategory(InitialStateCategory)]
    [ResourceDisplayName("PerformanceSettings_AutoGenerateInitialState")]
    [ResourceDescription("PerformanceSettings_AutoGenerateInitialState_Description")]
    public bool AutoGenerateInitialState { get; set; }

    [DefaultValue(false)]
    [ResourceCategory(InitialStateCategory)]
    [ResourceDisplayName("PerformanceSettings_CalculateWhenVisible")]
    [ResourceDescription("PerformanceSettings_CalculateWhenVisible_Description")]
    public bool CalculateWhenVisible { get; set; }

    #endregion

    #endregion

    #region Methods
    public int GetNumberOfThreads() {
        // Example: on a machine with 8 logical processors, a setting of 0 gives 8 and a setting of
        // 4 gives 4. A setting above the processor count is returned as it is.
        return MaxNumberOfThreads == 0 ? System.Environment.ProcessorCount : MaxNumberOfThreads;
    }
    #endregion
}
