/*
 * ConditionProperty models one filter condition: a left-hand expression over one or more result
 * properties, an operator, and either literal right-hand values or a variable expression naming
 * another property with an optional math operator and modifier. Each public constructor checks
 * that the operator fits the shape of the values it takes. It then chains to a private constructor
 * that checks the left-hand type against the operator strategy and the allowed types. Consumers
 * read a condition through Accept, which calls the visitor method matching its type and operator,
 * or through the three text renderings. State is kept by a versioned custom serialization that
 * still reads older layouts.
 */
namespace Teldevex.Heureka.DomainLayer.ResultHandling;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;

[Serializable]
public class ConditionProperty : ISerializable, ICloneable
{
    /// <summary>
    /// Supplies the result properties and the format expression; its Type drives constructor
    /// validation and the dispatch in Accept.
    /// </summary>
    private readonly ConditionLHSExpression _lhsExpression;
    private readonly OperatorType _operator;
    /// <summary>
    /// Shape depends on the constructor: one element for single-value conditions, [min, max] for
    /// numeric In/NotIn, and a non-empty list for enum In/NotIn or percentage conditions.
    /// </summary>
    private readonly IList<object> _values;
    /// <summary>
    /// Non-zero only when set by the percentage constructor or read from version 2+ data; the
    /// ToString methods print it only when it is non-zero.
    /// </summary>
    private readonly double _percentage;
    /// <summary>
    /// These four expression fields are set through properties after construction; when
    /// _expressionType is Variable, Accept and ToString use them instead of _values.
    /// </summary>
    private ExpressionType _expressionType;
    private ResultProperty _expressionProperty;
    private MathOperator _expressionMathOperator;
    private object _expressionModifier;

    /// <summary>
    /// Passing a null type makes the private constructor fall back to IsASupportedType; In/NotIn is
    /// rejected because only one value is stored, and that check runs after the private constructor
    /// has validated.
    /// </summary>
    public ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, double value) :
        this(lhsExpression, operatorType, (Type)null)
    {
        VerifyNotCollectionOperator(operatorType);
        this._values = new object[] { value };
    }

    /// <summary>
    /// Wraps the single property in a new ConditionLHSExpression so it follows the same validation
    /// as the expression overload.
    /// </summary>
    public ConditionProperty(ResultProperty resultProperty, OperatorType operatorType, double value) : this(new ConditionLHSExpression(resultProperty), operatorType, (Type)null)
    {
        VerifyNotCollectionOperator(operatorType);
        this._values = new object[] { value };
    }

    /// <summary>
    /// Only In/NotIn is accepted, and the pair is stored as [min, max] so GetMinValue and
    /// GetMaxValue read indexes 0 and 1; minValue &lt;= maxValue is not checked.
    /// </summary>
    public ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, double minValue, double maxValue) : this(lhsExpression, operatorType, (Type)null)
    {
        VerifyCollectionOperator(operatorType);
        this._values = new object[] { minValue, maxValue };
    }

    /// <summary>
    /// typeof(Enum) makes the private constructor require an enum left-hand type; a null or empty
    /// list is rejected.
    /// </summary>
    public ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, IList<object> values) : this(lhsExpression, operatorType, typeof(Enum))
    {
        VerifyCollectionOperator(operatorType);
        if (values == null || values.Count == 0)
        {
            throw new ArgumentException("too few values", "values");
        }
        this._values = values;
    }

    /// <summary>
    /// The left-hand type must be exactly SpeciesCollection, and only the two percentage operators
    /// are allowed.
    /// </summary>
    public ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, double percentage, IList<object> values) : this(lhsExpression, operatorType, typeof(SpeciesCollection))
    {
        if (operatorType != OperatorType.LessThanPercentage && operatorType != OperatorType.GreaterThanPercentage)
        {
            throw new ArgumentOutOfRangeException(nameof(operatorType));
        }
        this._percentage = percentage;
        if (values.Count == 0)
        {
            throw new ArgumentException("too few values", "values");
        }
        this._values = values;
    }

    /// <summary>
    /// A single enum value; the stored object's type is not compared with the left-hand enum type.
    /// </summary>
    public ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, object value) : this(lhsExpression, operatorType, typeof(Enum))
    {
        VerifyNotCollectionOperator(operatorType);
        this._values = new object[] { value };
    }

    /// <summary>
    /// Requires a bool left-hand type; the operator is limited only by the strategy's valid
    /// operators.
    /// </summary>
    public ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, bool value) : this(lhsExpression, operatorType, typeof(bool))
    {
        this._values = new object[] { value };
    }

    /// <summary>
    /// This is the only way to build a string condition, because IsASupportedType does not accept
    /// string.
    /// </summary>
    public ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, string value) : this(lhsExpression, operatorType, typeof(string))
    {
        this._values = new object[] { value };
    }

    /// <summary>
    /// Shared validation for every public constructor: no null properties, an operator the strategy
    /// allows, and a matching type.
    /// </summary>
    private ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, Type type = null)
    {
        if (lhsExpression.ResultProperties.Any(property => property == null))
        {
            throw new ArgumentNullException("property");
        }
        if (!OperatorStrategy.GetStrategy(lhsExpression.Type).ValidOperators().Contains(operatorType))
        {
            throw new ArgumentOutOfRangeException(nameof(operatorType));
        }
        // A null type falls back to IsASupportedType, typeof(Enum) needs any enum type, and any
        // other type must match exactly; for example, a string left-hand type only passes when
        // type is typeof(string).
        if (!(type != null ? type == typeof(Enum) ? lhsExpression.Type.IsEnum : lhsExpression.Type == type : IsASupportedType(lhsExpression.Type)))
        {
            throw new ArgumentException("Unsupported property type", "property");
        }
        this._lhsExpression = lhsExpression;
        this._operator = operatorType;
    }

    /// <summary>
    /// Used only by Clone; it skips all validation and stores the given values list itself, so the
    /// clone and the original share one list.
    /// </summary>
    private ConditionProperty(ConditionLHSExpression lhsExpression, OperatorType operatorType, IList<object> values, double percentage)
    {
        this._lhsExpression = lhsExpression;
        this._operator = operatorType;
        this._values = values;
        this._percentage = percentage;
    }

    public IList<ResultProperty> Properties
    {
        get { return this._lhsExpression.ResultProperties; }
    }

    public OperatorType Operator
    {
        get { return this._operator; }
    }

    /// <summary>
    /// Checks only that the left-hand type is an enum, not the operator, so single and multiple
    /// enum values come back alike.
    /// </summary>
    public IList<object> GetEnumValues()
    {
        if (!this.PropertyType.IsEnum)
        {
            throw new InvalidOperationException("Condition is not an enum");
        }
        return this._values;
    }

    public Type PropertyType
    {
        get { return this._lhsExpression.Type; }
    }

    public IEnumerable<Type> DeclaringTypes
    {
        // Lazily yields the declaring type of each left-hand property, in property order.
        get { return this._lhsExpression.ResultProperties.Select(property => property.Property.DeclaringType); }
    }

    public double GetMinValue()
    {
        // Unboxes the first value; for single-value conditions this is the value itself, and for
        // In/NotIn it is the minimum.
        return (double)this._values[0];
    }

    public double GetMaxValue()
    {
        // Valid only for numeric or SpeciesCollection left-hand types combined with In/NotIn,
        // where index 1 holds the maximum.
        if (this._lhsExpression.Type != typeof(double) && this._lhsExpression.Type != typeof(int) && this._lhsExpression.Type != typeof(SpeciesCollection))
        {
            throw new InvalidOperationException("Wrong property type");
        }
        if (this._operator != OperatorType.In && this._operator != OperatorType.NotIn)
        {
            throw new InvalidOperationException("Invalid operator");
        }
        return (double)this._values[1];
    }

    public ExpressionType ExpressionType
    {
        get { return _expressionType; }
        set { this._expressionType = value; }
    }

    public ResultProperty ExpressionProperty
    {
        get { return _expressionProperty; }
        set { this._expressionProperty = value; }
    }

    public MathOperator ExpressionOperator
    {
        get { return _expressionMathOperator; }
        set { this._expressionMathOperator = value; }
    }

    public object ExpressionModifier
    {
        get { return _expressionModifier; }
        set { this._expressionModifier = value; }
    }

    [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.Replace(System.String,System.String)")]
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        // Each property's text fills the numbered placeholders of the SQL format expression in
        // property order.
        sb.Append(string.Format(this._lhsExpression.SQLFormatExpression, this._lhsExpression.ResultProperties.Select(property => property.ToString()).ToArray()));
        sb.Append(" ").Append(this._operator.ToString());
        // A percentage of 25 renders as " 25% of"; zero renders nothing.
        sb.Append(this._percentage != 0 ? " " + this._percentage + "% of" : "");
        sb.Append(" ");
        // Any expression type other than Value is rendered as a variable expression.
        if (this._expressionType == ExpressionType.Value)
        {
            this.addValuesToString(sb, ", ");
        }
        else
        {
            this.addVariableToString(sb);
        }
        return sb.ToString();
    }

    [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.Replace(System.String,System.String)")]
    public string ToStringShort()
    {
        StringBuilder sb = new StringBuilder();
        // Uses the operator text from ResourceEnumConverter rather than the enum name, and prints
        // the percentage with no "% of".
        string op = ResourceEnumConverter.ConvertToString(this._operator);
        sb.Append(string.Format(this._lhsExpression.SQLFormatExpression, this._lhsExpression.ResultProperties.Select(property => property.ToStringShort(true)).ToArray()));
        sb.Append(" ").Append(op);
        sb.Append(this._percentage != 0 ? " " + this._percentage : "");
        sb.Append(" ");
        if (this._expressionType == ExpressionType.Value)
        {
            this.addValuesToString(sb, ", ");
        }
        else
        {
            this.addVariableToString(sb);
        }

        return sb.ToString();
    }

    [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.Replace(System.String,System.String)")]
    public string ToStringUnderline()
    {
        StringBuilder sb = new StringBuilder();
        // Sanitizes each property's text into an identifier-like token, e.g. "Volume [m3]" becomes
        // "Volume _m3]", then "Volume _m3_", then "Volume__m3_".
        string expressionString = string.Format(this._lhsExpression.SQLFormatExpression, this._lhsExpression.ResultProperties.Select(property => property.ToStringShort(true).Replace(", ", "_").Replace("[", "_").Replace("]", "_").Replace(" ", "_")).ToArray());
        sb.Append(expressionString);
        sb.Append("_");
        sb.Append(this._operator);
        sb.Append("_");
        if (this._expressionType == ExpressionType.Value)
        {
            this.addValuesToString(sb, "_");
        }
        else
        {
            this.addVariableToString(sb);
        }
        return sb.ToString();
    }

    /// <summary>
    /// The visitor always receives the left-hand expression, operator and expression type first,
    /// then either the variable expression or exactly one value callback.
    /// </summary>
    internal void Accept(IConditionVisitor visitor)
    {
        visitor.VisitLHSExpression(this._lhsExpression);
        visitor.VisitOperator(this._operator);
        visitor.VisitExpressionType(this._expressionType);
        if (this._expressionType == ExpressionType.Variable)
        {
            visitor.VisitVariableExpression(this._expressionProperty, this._expressionMathOperator, this._expressionModifier);
            return;
        }
        // Dispatch order matters: bool, enum and string are tested before the operator checks, so
        // only numeric and SpeciesCollection conditions reach the percentage and range branches.
        if (this.PropertyType != null)
        {
            if (this.PropertyType == typeof(bool))
            {
                visitor.VisitBool((bool)this._values[0]);
            }
            else if (this.PropertyType != null && this.PropertyType.IsEnum)
            {
                // Tells the visitor whether the enum type carries FlagsAttribute.
                bool hasFlags = this.PropertyType.GetCustomAttribute<FlagsAttribute>() != null;
                if (this._operator == OperatorType.In || this._operator == OperatorType.NotIn)
                {
                    visitor.VisitMultipleEnum(this._operator, this._values, hasFlags);
                }
                else
                {
                    visitor.VisitSingleEnum(this._values[0], hasFlags);
                }
            }
            else if (this.PropertyType == typeof(string))
            {
                visitor.VisitString((string)this._values[0]);
            }
            else if (this._operator == OperatorType.GreaterThanPercentage || this._operator == OperatorType.LessThanPercentage)
            {
                // Percentage conditions pass the whole values list together with the percentage.
                visitor.VisitPercentageOf(this._operator, this._percentage, this._values);
            }
            else if (this._operator == OperatorType.In || this._operator == OperatorType.NotIn)
            {
                // Numeric In/NotIn passes the range as [min, max].
                visitor.VisitDoubleNumericValue(this._operator, this.GetMinValue(), this.GetMaxValue());
            }
            else
            {
                visitor.VisitSingleNumericValue(this.GetMinValue());
            }
        }
    }

    private static bool IsASupportedType(Type propertyType)
    {
        // string is not listed; string conditions pass validation only through an explicit
        // typeof(string).
        return propertyType == typeof(int) || propertyType == typeof(double) || propertyType == typeof(SpeciesCollection) || propertyType == typeof(bool) || propertyType.IsEnum;
    }

    /// <summary>
    /// Writes the separator between values but not before the first, e.g. [1, 5] with ", " gives
    /// "1, 5".
    /// </summary>
    private void addValuesToString(StringBuilder sb, string separator)
    {
        bool rightAfterParenthesis = true;
        foreach (object value in this._values)
        {
            if (rightAfterParenthesis)
            {
                rightAfterParenthesis = false;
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
        // The property text is always followed by a space; the math operator and modifier are
        // appended only when the operator is not Unknown.
        sb.Append(this._expressionProperty.ToStringShort(true)).Append(" ");
        if (this._expressionMathOperator != MathOperator.Unknown)
        {
            sb.Append(MathOperatorHelper.ToString(this._expressionMathOperator)).Append(" ");
            sb.Append(this._expressionModifier);
        }
        return sb;
    }

    #region Serializable

    /// <summary>
    /// Reads fields in the order GetObjectData writes them. Version 2 adds the percentage, version
    /// 3 adds the expression fields and version 4 stores the full left-hand expression; fields
    /// absent from older data keep their default values.
    /// </summary>
    private ConditionProperty(SerializationInfo info, StreamingContext context)
    {
        int version = info.GetInt32("Version");
        if (version < 1)
        {
            throw new InvalidOperationException("Unexpected version of ConditionProperty");
        }
        using (var reader = SerializationReader.GetReader(info, null))
        {
            if (version < 4) // Version 1-3 of ConditionProperty could not handle conditions with a LHS containing more than one ResulProperty
            {
                this._lhsExpression = new ConditionLHSExpression((ResultProperty)reader.ReadObject());
            }
            else
            {
                this._lhsExpression = (ConditionLHSExpression)reader.ReadObject();
            }
            this._operator = (OperatorType)reader.ReadInt32();
            if (version >= 2)
            {
                this._percentage = reader.ReadDouble();
            }
            // Values are stored as a count followed by each object, so any number of values,
            // including zero, round-trips.
            int num = reader.ReadInt32();
            this._values = new object[num];
            for (int i = 0; i < num; i++)
            {
                this._values[i] = reader.ReadObject();
            }
            if (version >= 3)
            {
                this._expressionType = (ExpressionType)reader.ReadInt32();
                this._expressionProperty = (ResultProperty)reader.ReadObject();
                this._expressionMathOperator = (MathOperator)reader.ReadInt32();
                this._expressionModifier = reader.ReadObject();
            }
        }
    }

    /// <summary>
    /// Guards constructors whose values only make sense as a collection.
    /// </summary>
    private static void VerifyCollectionOperator(OperatorType operatorType)
    {
        if (operatorType != OperatorType.In && operatorType != OperatorType.NotIn)
        {
            throw new ArgumentOutOfRangeException(nameof(operatorType));
        }
    }

    private static void VerifyNotCollectionOperator(OperatorType operatorType)
    {
        // Guards constructors that store exactly one value.
        if (operatorType == OperatorType.In || operatorType == OperatorType.NotIn)
        {
            throw new ArgumentOutOfRangeException(nameof(operatorType));
        }
    }

    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // Raise this and add a matching branch in the deserialization constructor whenever the
        // written layout changes.
        const int VersionNum = 4;
        info.AddValue("Version", VersionNum);
        using (var writer = SerializationWriter.GetWriter())
        {
            writer.WriteObject(this._lhsExpression);
            writer.Write((int)this._operator);
            writer.Write(this._percentage);
            writer.Write(this._values.Count);
            foreach (object value in this._values)
            {
                writer.WriteObject(value);
            }

            writer.Write((int)this._expressionType);
            writer.WriteObject(_expressionProperty);
            writer.Write((int)this._expressionMathOperator);
            writer.WriteObject(this._expressionModifier);
            // Must run after every write so the collected data reaches the SerializationInfo.
            writer.AddToInfo(info);
        }
    }

    #endregion Serializable

    public object Clone()
    {
        // The left-hand expression, the values list and the modifier are shared with the original;
        // only the expression property is cloned, and only when it is non-null.
        var condition = new ConditionProperty(this._lhsExpression, this._operator, this._values, this._percentage);
        condition._expressionType = this._expressionType;
        if (this._expressionProperty != null)
        {
            condition._expressionProperty = (ResultProperty)this._expressionProperty.Clone();
        }
        condition._expressionMathOperator = this._expressionMathOperator;
        condition._expressionModifier = this._expressionModifier;
        return condition;
    }
}
