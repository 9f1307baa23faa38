/*
 * Maps a property's CLR type to a strategy that lists which comparison operators a filter on that
 * property may use and what kind of argument each operator takes. Callers go through GetStrategy
 * with the property type, then ask the returned instance for ValidOperators (or the object-array
 * form) and, once an operator is picked, for its ArgumentType. Each concrete strategy is a private
 * nested class with no state, so the factory is the only way to obtain one, and it builds a new
 * instance on every call. OperatorTypeConverter at the end binds OperatorType to this assembly's
 * resource manager through ResourceEnumConverter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public abstract class OperatorStrategy
    {
        /// <summary>
        /// Enum properties allow the six comparison operators plus In and NotIn.
        /// </summary>
        private class EnumOperatorStrategy : OperatorStrategy
        {
            public override IList<OperatorType> ValidOperators()
            {
                return new []
                {
                    OperatorType.Equal,
                    OperatorType.GreaterThan,
                    OperatorType.GreaterThanOrEqual,
                    OperatorType.LessThan,
                    OperatorType.LessThanOrEqual,
                    OperatorType.NotEqual,
                    OperatorType.In, 
                    OperatorType.NotIn
                };
            }

            /// <summary>
            /// In and NotIn take a set of enum values (MultipleEnum); every other operator takes
            /// one value (SingleEnum).
            /// </summary>
            public override ArgumentType ArgumentType(OperatorType operatorType)
            {
                if (operatorType == OperatorType.In || operatorType == OperatorType.NotIn)
                {
                    return Teldevex.Heureka.DomainLayer.ResultHandling.ArgumentType.MultipleEnum;
                }
                return Teldevex.Heureka.DomainLayer.ResultHandling.ArgumentType.SingleEnum;
            }
        }

        /// <summary>
        /// Numeric properties (double, float, int) share the enum operator list but use numeric
        /// argument kinds.
        /// </summary>
        private class NumericOperatorStrategy : OperatorStrategy
        {
            public override IList<OperatorType> ValidOperators()
            {
                return new []
                {
                    OperatorType.Equal,
                    OperatorType.GreaterThan,
                    OperatorType.GreaterThanOrEqual,
                    OperatorType.LessThan,
                    OperatorType.LessThanOrEqual,
                    OperatorType.NotEqual,
                    OperatorType.In,
                    OperatorType.NotIn
                };
            }

            /// <summary>
            /// In and NotIn map to DoubleNumeric rather than a multiple-value kind; every other
            /// operator maps to SingleNumeric.
            /// </summary>
            public override ArgumentType ArgumentType(OperatorType operatorType)
            {
                if (operatorType == OperatorType.In || operatorType == OperatorType.NotIn)
                {
                    return Teldevex.Heureka.DomainLayer.ResultHandling.ArgumentType.DoubleNumeric;
                }
                return Teldevex.Heureka.DomainLayer.ResultHandling.ArgumentType.SingleNumeric;
            }
        }

        /// <summary>
        /// Species collections add GreaterThanPercentage and LessThanPercentage to the numeric
        /// operator list.
        /// </summary>
        private class SpeciesCollectionOperatorStrategy : OperatorStrategy
        {
            public override IList<OperatorType> ValidOperators()
            {
                return new []
                {
                    OperatorType.Equal,
                    OperatorType.GreaterThan,
                    OperatorType.GreaterThanOrEqual,
                    OperatorType.GreaterThanPercentage,
                    OperatorType.LessThan,
                    OperatorType.LessThanOrEqual,
                    OperatorType.LessThanPercentage,
                    OperatorType.NotEqual,
                    OperatorType.In,
                    OperatorType.NotIn
                };
            }

            /// <summary>
            /// In and NotIn are checked first, then the two percentage operators, with
            /// SingleNumeric as the fallback; for example GreaterThan gives SingleNumeric while
            /// GreaterThanPercentage gives PercentageOf.
            /// </summary>
            public override ArgumentType ArgumentType(OperatorType operatorType)
            {
                if (operatorType == OperatorType.In || operatorType == OperatorType.NotIn)
                {
                    return Teldevex.Heureka.DomainLayer.ResultHandling.ArgumentType.DoubleNumeric;
                }
                else if (operatorType == OperatorType.GreaterThanPercentage || operatorType == OperatorType.LessThanPercentage)
                {
                    return Teldevex.Heureka.DomainLayer.ResultHandling.ArgumentType.PercentageOf;
                }
                return Teldevex.Heureka.DomainLayer.ResultHandling.ArgumentType.SingleNumeric;
            }

        }

        /// <summary>
        /// Booleans allow only equality tests.
        /// </summary>
        private class BoolOperatorStrategy : OperatorStrategy
        {
            public override IList<OperatorType> ValidOperators()
            {
                return new[]
                {
                    OperatorType.Equal,
                    OperatorType.NotEqual,
                };
            }

            /// <summary>
            /// Reports Boolean for any operator passed in, including ones outside ValidOperators.
            /// </summary>
            public override ArgumentType ArgumentType(OperatorType operatorType)
            {
                return Teldevex.Heureka.DomainLayer.ResultHandling.ArgumentType.Boolean;
            }
        }

        /// <summary>
        /// Strings allow Equal, NotEqual and Like, and ArgumentType answers String for any operator
        /// without checking it against that list.
        /// </summary>
        private class StringOperatorStrategy : OperatorStrategy
        {
            public override IList<OperatorType> ValidOperators()
            {
                return new[]
                {
                    OperatorType.Equal,
                    OperatorType.NotEqual,
                    OperatorType.Like
                };
            }

            public override ArgumentType ArgumentType(OperatorType operatorType)
            {
                return Teldevex.Heureka.DomainLayer.ResultHandling.ArgumentType.String;
            }
        }

        /// <summary>
        /// Each override builds a new array per call, so the IList is fixed-size: Add or Remove on
        /// it throws NotSupportedException.
        /// </summary>
        public abstract IList<OperatorType> ValidOperators();

        /// <summary>
        /// None of the strategies checks the operator against ValidOperators, so callers should
        /// pass an operator taken from that list.
        /// </summary>
        public abstract ArgumentType ArgumentType(OperatorType operatorType);

        /// <summary>
        /// Checks run in order: null falls back to the string strategy, then enums,
        /// double/float/int, SpeciesCollection, bool and string. Any other type throws
        /// ArgumentException, including decimal, long and nullable types such as int?, since
        /// typeof(int?) is not typeof(int) and a nullable enum is not itself an enum.
        /// </summary>
        public static OperatorStrategy GetStrategy(Type propertyType)
        {
            if (propertyType == null)
            {
                return new StringOperatorStrategy();
            }

            if (propertyType.IsEnum)
            {
                return new EnumOperatorStrategy();
            }

            if (propertyType == typeof(double) || propertyType == typeof(float) || propertyType == typeof(int))
            {
                return new NumericOperatorStrategy();
            }

            if (propertyType == typeof(SpeciesCollection))
            {
                return new SpeciesCollectionOperatorStrategy();
            }

            if (propertyType == typeof(bool))
            {
                return new BoolOperatorStrategy();
            }

            if (propertyType == typeof(string))
            {
                return new StringOperatorStrategy();
            }

            throw new ArgumentException("Unsupported property type");
        }

        /// <summary>
        /// Boxes each operator value into an object[] for callers that need an untyped array.
        /// </summary>
        public Object[] ValidOperatorsAsArray()
        {
            return ValidOperators().Cast<Object>().ToArray();
        }
    }

    /// <summary>
    /// Passes typeof(OperatorType) and this assembly's resource manager to ResourceEnumConverter,
    /// which does the actual conversion.
    /// </summary>
    class OperatorTypeConverter : ResourceEnumConverter
    {
        public OperatorTypeConverter() : base(typeof(OperatorType), Properties.Resources.ResourceManager) { }
    }
}
