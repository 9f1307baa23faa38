/*
 * Keeps the rows of a result list that satisfy any of several groups of conditions, where every
 * condition in a group must hold. FilterResults computes each condition's comparison values once:
 * fixed values, a summed and modified variable expression, or a percentage of a species-filtered
 * sum. matchesConditions then runs every group over the rows tagged with their original index.
 * evaluateCondition narrows the rows one condition at a time, reading the entity's values through
 * ResultDatabaseTableMapping and comparing them with DynamicComparator. The rows that survive each
 * group are merged, duplicates are dropped by index, and the result is returned in input order.
 */
using System.Data;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.Persistence.EntityMappings;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.ConditionEvaluation;

public class ConditionPropertyEvaluator {
    // Evaluates entity against dynamic conditions
    public static IList<object> FilterResults(ResultEntity entity, IList<IList<ConditionProperty>> conditionGroups,
        IList<object> values) {
        // With no groups, or only empty groups, every row is returned unchanged, so an empty
        // filter keeps everything rather than nothing.
        if(conditionGroups.Count == 0 || conditionGroups.All(g => g.Count == 0)) return values;

        // Comparison values are computed once per condition here, so a variable or percentage
        // threshold is the same for every row it is tested against.
        var conditionValueGroups = conditionGroups.Select(g => g.Select(
            cp => new ConditionPropertyAndValue(cp, getConditionValues(entity, cp))
        ).ToArray()).ToArray();

        return matchesConditions(entity, conditionValueGroups, values);
    }

    // Checks if entity matches conditions
    private static IList<object> matchesConditions(ResultEntity entity,
        IReadOnlyList<IReadOnlyList<ConditionPropertyAndValue>> conditionValueGroups, IList<object> values) {
        // Each row is paired with its position so a row kept by two groups appears once and input
        // order is restored; if group A keeps rows 0 and 2 and group B keeps 0 and 1, SelectMany
        // gives 0,2,0,1, DistinctBy gives 0,2,1 and OrderBy gives 0,1,2.
        var orderedValues = values.Select((value, i) => new KeyValuePair<int, object>(i, value)).ToList();
        return conditionValueGroups
            .SelectMany(conditions => evaluateCondition(conditions, entity, orderedValues))
            .DistinctBy(kvp => kvp.Key)
            .OrderBy(kvp => kvp.Key)
            .Select(kvp => kvp.Value)
            .ToList();
    }

    /// <summary>
    /// Applies one group as a logical AND: each condition, and each property within it, narrows the
    /// row list in turn, and an empty list ends the group early.
    /// </summary>
    private static IList<KeyValuePair<int, object>> evaluateCondition(
        IReadOnlyList<ConditionPropertyAndValue> conditions, ResultEntity entity,
        IList<KeyValuePair<int, object>> values) {
        foreach((ConditionProperty condition, object[] conditionValues) in conditions) {
            // Evaluate the condition against all provided values and get indexes
            foreach(var prop in condition.Properties) {
                var resultValues = getPropertyValues(entity, prop, condition);

                // Three shapes of result are handled: one value per row filters rows pairwise by
                // position, a single value acts as a pass or fail gate for the whole group, and
                // several values against a single row keep that row if any value matches; with 3
                // rows, values [5, 12, 8] and GreaterThan 10, only the second row survives.
                if(resultValues.Length == values.Count) {
                    // Keep matching values
                    values = values.Zip(resultValues)
                        .Where(v => DynamicComparator.Evaluate(v.Item2, conditionValues, condition.Operator))
                        .Select(v => v.Item1).ToList();
                } else if(resultValues.Length == 1) {
                    // Return nothing if the condition fails
                    if(DynamicComparator.Evaluate(resultValues.Single(), conditionValues, condition.Operator) == false)
                        return [];
                } else if(values.Count == 1) {
                    // Some combinations return nothing if none of results match the condition
                    if(!resultValues.Any(val => DynamicComparator.Evaluate(val, conditionValues, condition.Operator)))
                        return [];
                } else {
                    // Any other count of values cannot be paired with the rows and is rejected.
                    throw new NotSupportedException();
                }

                // Return current results if we cannot possibly match the condition
                if(values.Count == 0)
                    return values;
            }
        }

        return values;
    }

    /// <summary>
    /// Builds the right-hand side of each comparison; a Variable expression sums its
    /// ExpressionProperty values (Sum over double? skips nulls) and then applies the modifier, so
    /// values 4 and 6 with Multiplication by 2 give [20]. Percentage operators give one threshold
    /// per property, equal to the species-filtered sum times Percentage divided by 100.
    /// </summary>
    private static object[] getConditionValues(ResultEntity entity, ConditionProperty condition) {
        return condition.ExpressionType switch {
            ExpressionType.Variable => [
                modifyVariableValue(condition)(
                    getPropertyValues(entity, condition.ExpressionProperty).Cast<double?>().Sum())
            ],
            _ when condition.Operator is OperatorType.GreaterThanPercentage or OperatorType.LessThanPercentage
                => condition.Properties.Select(rp => {
                    // The condition's Values are read as species codes here, so the threshold
                    // covers only those species of the property.
                    var prop = new ResultProperty(rp.Property, rp.TreatmentUnitResultType,
                        condition.Values.Cast<SpeciesGroupCode>().ToArray());
                    var val = getPropertyValues(entity, prop).Cast<double?>().Sum();
                    double? percentage = condition.Percentage / 100;
                    return (object)(val * percentage);
                }).ToArray(),
            _ => condition.Values.Cast<object>().ToArray()
        };
    }

    /// <summary>
    /// The modifier is converted before the operator is chosen, so the conversion also happens for
    /// None. An unknown operator throws when the function is built, before any value is modified.
    /// </summary>
    private static Func<double?, double?> modifyVariableValue(ConditionProperty condition) {
        double modifier = Convert.ToDouble(condition.ExpressionModifier);
        return condition.ExpressionOperator switch {
            MathOperator.Unknown => d => d,
            MathOperator.Addition => d => d + modifier,
            MathOperator.Subtraction => d => d - modifier,
            MathOperator.Multiplication => d => d * modifier,
            MathOperator.Division => d => d / modifier,
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    private static object[] getPropertyValues(ResultEntity entity, ResultProperty resultProperty,
        ConditionProperty condition) {
        // Percentage operators compare one summed value, not per-row values; adding the values of
        // each listed species yields a single element, which evaluateCondition treats as a
        // group-wide gate.
        if(condition.Operator is OperatorType.GreaterThanPercentage or OperatorType.LessThanPercentage) {
            if(resultProperty.Property.PropertyType == typeof(SpeciesCollection)) {
                // for specifik species retrieval
                var treeVals = resultProperty.Species.SelectMany(
                    sp => ResultDatabaseTableMapping.GetValuesFromTable(entity, resultProperty.Property, sp));
                return [treeVals.Cast<double?>().Sum()];
            }
            else {
                throw new NotImplementedException();
            }
        }

        // else nested in getPropertyValues(ResultEntity entity, ResultProperty resultProperty) 
        return getPropertyValues(entity, resultProperty);
    }

    /// <summary>
    /// With no species listed, DefaultIfEmpty supplies a single null code so the table is read
    /// once. Otherwise the values for each species are concatenated in species order.
    /// </summary>
    private static object[] getPropertyValues(ResultEntity entity, ResultProperty resultProperty) {
        return resultProperty.Species.Cast<SpeciesGroupCode?>().DefaultIfEmpty().SelectMany(
            sp => ResultDatabaseTableMapping.GetValuesFromTable(entity, resultProperty.Property, sp)
                .ToList()).ToArray();
    }

    /// <summary>
    /// Pairs a condition with its precomputed comparison values; evaluateCondition deconstructs it
    /// positionally in its foreach.
    /// </summary>
    private record ConditionPropertyAndValue(ConditionProperty Condition, object[] Value);
}
