/*
 * Represents one filter condition that compares an expression over result properties with stored
 * values, a percentage or another result property, using an operator. Public constructors check
 * the operator and value shape, then chain to a private constructor that checks the expression's
 * properties, its operators and its type. The renderers format the expression's property names
 * into SQLFormatExpression, then add the operator and either the values or a variable right-hand
 * side. Accept drives a visitor in a fixed order, ending with one value call chosen by type and
 * operator. Serialization writes version 4, deserialization also reads versions 1 to 3, and Clone
 * skips all validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    /// <summary>
    /// A condition on an expression of result properties
    /// </summary>
    [Serializable]
    public class ConditionProperty : ISerializable, ICloneable
    {
        #region Structure

        /// <summary>
        /// Left-hand side; its Type decides which operators and constructors are accepted and which
        /// visitor call Accept makes.
        /// </summary>
        private readonly ConditionLHSExpression _lhsExpression;
        private readonly OperatorType _operator;
        /// <summary>
        /// One element for single comparisons, two (min, max) for numeric In/NotIn, and any
        /// non-zero count for enum sets or percentage conditions.
        /// </summary>
        private readonly IList<object> _values;
        /// <summary>
        /// Set by the percentage constructor, deserialization (version 2 and later) or Clone;
        /// otherwise null.
        /// </summary>
        private readonly double? _percentage;
        /// <summary>
        /// Variable right-hand side, set only through the public properties; a default
        /// ExpressionType makes the renderers print _values instead.
        /// </summary>
        private ExpressionType _expressionType;
        private ResultProperty _expressionProperty;
        private MathOperator _expressionMathOperator;
        private object _expressionModifier;

        #endregion Structure

        #region Constructors

        /// <summary>
        /// The null type lets the base constructor accept any type IsASupportedType allows;
        /// In/NotIn are rejected because they need a min and max pair.
        /// </summary>
        public ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, double value)
            : this(lhsExpression, operatorType, (Type)null)
        {
            VerifyNotCollectionOperator(operatorType);
            _values = new object[] { value };
        }

        public ConditionProperty(ResultProperty resultProperty, OperatorType operatorType, double value)
            : this(new ConditionLHSExpression(resultProperty), operatorType, (Type)null)
        {
            VerifyNotCollectionOperator(operatorType);
            _values = new object[] { value };
        }

        /// <summary>
        /// Stored as [min, max] so GetMinValue and GetMaxValue can read indices 0 and 1; min is not
        /// checked against max.
        /// </summary>
        public ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, double minValue, double maxValue)
            : this(lhsExpression, operatorType, (Type)null)
        {
            VerifyCollectionOperator(operatorType);
            _values = new object[] { minValue, maxValue };
        }

        /// <summary>
        /// The expression type must be an enum; a null or empty list is rejected after the operator
        /// check.
        /// </summary>
        public ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, IList<object> values)
            : this(lhsExpression, operatorType, typeof(Enum))
        {
            VerifyCollectionOperator(operatorType);
            if (values == null || values.Count == 0)
            {
                throw new ArgumentException("too few values", "values");
            }
            _values = values;
        }

        /// <summary>
        /// The expression type must be exactly SpeciesCollection and the operator one of the two
        /// percentage operators.
        /// </summary>
        public ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, double percentage, IList<object> values)
            : this(lhsExpression, operatorType, typeof(SpeciesCollection))
        {
            if (operatorType != OperatorType.LessThanPercentage && operatorType != OperatorType.GreaterThanPercentage)
            {
                throw new ArgumentOutOfRangeException("operatorType");
            }
            _percentage = percentage;
            if (values.Count == 0)
            {
                throw new ArgumentException("too few values", "values");
            }
            _values = values;
        }

        /// <summary>
        /// Single enum value, so the operator must not be In or NotIn.
        /// </summary>
        public ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, object value)
            : this(lhsExpression, operatorType, typeof(Enum))
        {
            VerifyNotCollectionOperator(operatorType);
            _values = new object[] { value };
        }

        /// <summary>
        /// The expression type must be exactly bool; only the strategy's operator list limits the
        /// operator.
        /// </summary>
        public ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, bool value)
            : this(lhsExpression, operatorType, typeof(bool))
        {
            _values = new object[] { value };
        }

        /// <summary>
        /// Requires an exact string type, which works even though IsASupportedType does not list
        /// string, because the exact-type branch is used.
        /// </summary>
        public ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, string value)
            : this(lhsExpression, operatorType, typeof(string))
        {
            _values = new object[] { value };
        }

        /// <summary>
        /// Checks run in order: no null property, operator allowed by the strategy for the
        /// expression type, then type support. For example, type typeof(Enum) with an int
        /// expression fails the IsEnum check and throws ArgumentException.
        /// </summary>
        private ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, Type type = null)
        {
            if (lhsExpression.ResultProperties.Any(property => property == null))
            {
                throw new ArgumentNullException("property");
            }
            if (!OperatorStrategy.GetStrategy(lhsExpression.Type).ValidOperators().Contains(operatorType))
            {
                throw new ArgumentOutOfRangeException("operatorType");
            }

            bool supported;
            if (type == null)
            {
                supported = IsASupportedType(lhsExpression.Type);
            }
            else if (type == typeof(Enum))
            {
                supported = lhsExpression.Type.IsEnum;
            }
            else
            {
                supported = lhsExpression.Type == type;
            }
            if (!supported)
            {
                throw new ArgumentException("Unsupported property type", "property");
            }

            _lhsExpression = lhsExpression;
            _operator = operatorType;
        }

        /// <summary>
        /// Used only by Clone; assigns the fields as given with no validation.
        /// </summary>
        private ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, IList<object> values, double? percentage)
        {
            _lhsExpression = lhsExpression;
            _operator = operatorType;
            _values = values;
            _percentage = percentage;
        }

        #endregion Constructors

        #region Public Properties

        public IList<object> Values
        {
            get { return _values; }
        }

        public IList<ResultProperty> Properties
        {
            get { return _lhsExpression.ResultProperties; }
        }

        public OperatorType Operator
        {
            get { return _operator; }
        }

        public Type PropertyType
        {
            get { return _lhsExpression.Type; }
        }

        public IEnumerable<Type> DeclaringTypes
        {
            // One entry per result property, so duplicates are kept when several properties share
            // a declaring type.
            get { return _lhsExpression.ResultProperties.Select(property => property.Property.DeclaringType); }
        }

        public double? Percentage
        {
            get { return _percentage; }
        }

        /// <summary>
        /// The expression setters do no validation; Accept and the renderers rely on
        /// ExpressionProperty being set when ExpressionType is non-default.
        /// </summary>
        public ExpressionType ExpressionType
        {
            get { return _expressionType; }
            set { _expressionType = value; }
        }

        public ResultProperty ExpressionProperty
        {
            get { return _expressionProperty; }
            set { _expressionProperty = value; }
        }

        public MathOperator ExpressionOperator
        {
            get { return _expressionMathOperator; }
            set { _expressionMathOperator = value; }
        }

        public object ExpressionModifier
        {
            get { return _expressionModifier; }
            set { _expressionModifier = value; }
        }

        #endregion Public Properties

        #region Methods

        /// <summary>
        /// Returns the stored list itself, so changes to it change this condition.
        /// </summary>
        public IList<object> GetEnumValues()
        {
            if (!PropertyType.IsEnum)
            {
                throw new InvalidOperationException("Condition is not an enum");
            }
            return _values;
        }

        public double GetMinValue()
        {
            // The unboxing cast only succeeds when element 0 is a boxed double, which the numeric
            // constructors store; enum, bool or string values throw InvalidCastException.
            return (double)_values[0];
        }

        public double GetMaxValue()
        {
            // Only numeric or SpeciesCollection conditions built as a range have a second value.
            if (_lhsExpression.Type != typeof(double) && _lhsExpression.Type != typeof(int) && _lhsExpression.Type != typeof(SpeciesCollection))
            {
                throw new InvalidOperationException("Wrong property type");
            }
            if (_operator != OperatorType.In && _operator != OperatorType.NotIn)
            {
                throw new InvalidOperationException("Invalid operator");
            }
            return (double)_values[1];
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // SQLFormatExpression is a composite format string whose placeholders take the
            // property names in order.
            object[] names = _lhsExpression.ResultProperties.Select(property => property.ToString()).ToArray();
            sb.Append(string.Format(_lhsExpression.SQLFormatExpression, names));
            sb.Append(" ").Append(_operator.ToString());
            // A null or zero percentage prints nothing. For example, percentage 30 adds " 30% of"
            // before the values.
            sb.Append(_percentage.GetValueOrDefault() == 0 ? "" : " " + _percentage + "% of");
            sb.Append(" ");
            // Values are joined with ", "; for a range 2 and 8 with one property and format "{0}",
            // the result is "name In 2, 8".
            if (_expressionType == default(ExpressionType))
            {
                addValuesToString(sb, ", ");
            }
            else
            {
                addVariableToString(sb);
            }
            return sb.ToString();
        }

        public string ToStringShort()
        {
            StringBuilder sb = new StringBuilder();
            // Uses the resource-based operator text instead of the enum name, and the percentage
            // appears without "% of".
            string operatorText = ResourceEnumConverter.ConvertToString(_operator);
            object[] names = _lhsExpression.ResultProperties.Select(property => property.ToStringShort(true)).ToArray();
            sb.Append(string.Format(_lhsExpression.SQLFormatExpression, names));
            sb.Append(" ").Append(operatorText);
            sb.Append(_percentage.GetValueOrDefault() == 0 ? "" : " " + _percentage);
            sb.Append(" ");
            // A default ExpressionType means a constant comparison; any other value prints the
            // variable expression instead of _values.
            if (_expressionType == default(ExpressionType))
            {
                addValuesToString(sb, ", ");
            }
            else
            {
                addVariableToString(sb);
            }
            return sb.ToString();
        }

        public string ToStringUnderline()
        {
            StringBuilder sb = new StringBuilder();
            // Commas, brackets and spaces in property names become underscores so the result reads
            // as one token.
            object[] names = _lhsExpression.ResultProperties
                .Select(property => property.ToStringShort(true).Replace(", ", "_").Replace("[", "_").Replace("]", "_").Replace(" ", "_"))
                .ToArray();
            sb.Append(string.Format(_lhsExpression.SQLFormatExpression, names));
            sb.Append("_");
            sb.Append(_operator);
            sb.Append("_");
            if (_expressionType == default(ExpressionType))
            {
                // Values are joined by underscores, so a range 2 and 8 renders as "2_8".
                addValuesToString(sb, "_");
            }
            else
            {
                addVariableToString(sb);
            }
            return sb.ToString();
        }

        internal void Accept(IConditionVisitor visitor)
        {
            // The visitor always gets the expression, operator and expression type first, then at
            // most one value call.
            visitor.VisitLHSExpression(_lhsExpression);
            visitor.VisitOperator(_operator);
            visitor.VisitExpressionType(_expressionType);
            // A variable right-hand side replaces the stored values entirely, so no value call
            // follows it.
            if (_expressionType == ExpressionType.Variable)
            {
                visitor.VisitVariableExpression(_expressionProperty, _expressionMathOperator, _expressionModifier);
                return;
            }
            if (PropertyType == null)
            {
                return;
            }
            // Type checks come before operator checks, so bool, enum and string conditions never
            // reach the numeric branches.
            if (PropertyType == typeof(bool))
            {
                visitor.VisitBool((bool)_values[0]);
                return;
            }
            if (PropertyType.IsEnum)
            {
                // Lets the visitor tell apart enums whose values combine as bit flags.
                bool isFlags = PropertyType.GetCustomAttribute<FlagsAttribute>() != null;
                if (_operator == OperatorType.In || _operator == OperatorType.NotIn)
                {
                    visitor.VisitMultipleEnum(_operator, _values, isFlags);
                    return;
                }
                visitor.VisitSingleEnum(_values[0], isFlags);
                return;
            }
            if (PropertyType == typeof(string))
            {
                visitor.VisitString((string)_values[0]);
                return;
            }
            // Percentage must be tested before In/NotIn; _percentage.Value throws if the condition
            // was built without a percentage.
            if (_operator == OperatorType.LessThanPercentage || _operator == OperatorType.GreaterThanPercentage)
            {
                visitor.VisitPercentageOf(_operator, _percentage.Value, _values);
                return;
            }
            if (_operator == OperatorType.In || _operator == OperatorType.NotIn)
            {
                visitor.VisitDoubleNumericValue(_operator, GetMinValue(), GetMaxValue());
                return;
            }
            // Every remaining case is a single numeric comparison against element 0.
            visitor.VisitSingleNumericValue(GetMinValue());
        }

        /// <summary>
        /// Candidates for the single-number constructors; string is handled separately by exact
        /// type matching.
        /// </summary>
        private static bool IsASupportedType(Type propertyType)
        {
            return propertyType == typeof(int)
                || propertyType == typeof(double)
                || propertyType == typeof(SpeciesCollection)
                || propertyType == typeof(bool)
                || propertyType.IsEnum;
        }

        private void addValuesToString(StringBuilder sb, string separator)
        {
            // Puts the separator between values only, never before the first, and does nothing for
            // an empty list.
            bool first = true;
            foreach (object value in _values)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append(separator);
                }
                sb.Append(value);
            }
        }

        private StringBuilder addVariableToString(StringBuilder sb)
        {
            // Requires _expressionProperty to be set; the math operator and modifier are added
            // only when the operator is non-default.
            sb.Append(_expressionProperty.ToStringShort(true)).Append(" ");
            if (_expressionMathOperator != default(MathOperator))
            {
                sb.Append(MathOperatorHelper.ToString(_expressionMathOperator)).Append(" ");
                sb.Append(_expressionModifier);
            }
            return sb;
        }

        /// <summary>
        /// Range and enum-set constructors accept only In and NotIn.
        /// </summary>
        private static void VerifyCollectionOperator(OperatorType operatorType)
        {
            if (operatorType != OperatorType.In && operatorType != OperatorType.NotIn)
            {
                throw new ArgumentOutOfRangeException("operatorType");
            }
        }

        /// <summary>
        /// Single-value constructors reject In and NotIn, which expect several values.
        /// </summary>
        private static void VerifyNotCollectionOperator(OperatorType operatorType)
        {
            if (operatorType == OperatorType.In || operatorType == OperatorType.NotIn)
            {
                throw new ArgumentOutOfRangeException("operatorType");
            }
        }

        #endregion Methods

        #region ISerializable Members

        /// <summary>
        /// This is the serialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        private ConditionProperty(SerializationInfo info, StreamingContext context)
        {
            // Versions below 1 are rejected; newer fields are read only when the stored version
            // includes them.
            int version = info.GetInt32("Version");
            if (version < 1)
            {
                throw new InvalidOperationException("Unexpected version of ConditionProperty");
            }
            using (SerializationReader r = SerializationReader.GetReader(info))
            {
                if (version < 4)
                {
                    // Versions 1 to 3 stored a single ResultProperty, which is wrapped in a
                    // one-property expression.
                    _lhsExpression = new ConditionLHSExpression((ResultProperty)r.ReadObject());
                }
                else
                {
                    _lhsExpression = (ConditionLHSExpression)r.ReadObject();
                }
                _operator = (OperatorType)r.ReadInt32();
                if (version >= 2)
                {
                    // Stored as a plain double, so a condition saved without a percentage comes
                    // back as 0, which the renderers treat as none.
                    _percentage = r.ReadDouble();
                }
                int count = r.ReadInt32();
                // Values are read back one object each, matching the count written by
                // GetObjectData.
                _values = new object[count];
                for (int i = 0; i < count; i++)
                {
                    _values[i] = r.ReadObject();
                }
                if (version >= 3)
                {
                    // Before version 3, the expression fields keep their defaults, which makes the
                    // condition a constant comparison.
                    _expressionType = (ExpressionType)r.ReadInt32();
                    _expressionProperty = (ResultProperty)r.ReadObject();
                    _expressionMathOperator = (MathOperator)r.ReadInt32();
                    _expressionModifier = r.ReadObject();
                }
            }
        }

        /// <summary>
        /// This is the serialization method
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The write order must match the version 4 branch of the serialization constructor
            // field by field.
            info.AddValue("Version", 4);
            using (SerializationWriter w = SerializationWriter.GetWriter())
            {
                w.WriteObject(_lhsExpression);
                w.Write((int)_operator);
                // A null percentage is written as 0.
                w.Write(_percentage.GetValueOrDefault());
                w.Write(_values.Count);
                foreach (object value in _values)
                {
                    w.WriteObject(value);
                }
                // The expression fields are always written, even when null or default.
                w.Write((int)_expressionType);
                w.WriteObject(_expressionProperty);
                w.Write((int)_expressionMathOperator);
                w.WriteObject(_expressionModifier);
                w.AddToInfo(info);
            }
        }

        #endregion ISerializable Members

        #region ICloneable Members

        public object Clone()
        {
            // The clone shares the same expression and values list as the original, so changing
            // the list from GetEnumValues affects both.
            ConditionProperty clone = new ConditionProperty(_lhsExpression, _operator, _values, _percentage);
            clone._expressionType = _expressionType;
            if (_expressionProperty != null)
            {
                // Only the expression property is cloned; the modifier object is shared between
                // original and clone.
                clone._expressionProperty = (ResultProperty)_expressionProperty.Clone();
            }
            clone._expressionMathOperator = _expressionMathOperator;
            clone._expressionModifier = _expressionModifier;
            return clone;
        }

        #endregion ICloneable Members
    }
}
