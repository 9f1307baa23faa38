/*
 * Holds one comparison of a condition: an operator plus either a literal value, a list of values,
 * or a result property with an optional arithmetic modifier. It keeps a display string of that
 * comparison in step with the data. Every setter that changes what is shown rebuilds the string
 * through updateString, which also asks the owning Condition to refresh its name, so the condition
 * should be assigned before values are set. For Guid-typed conditions, string inputs are parsed
 * into Guid values as they arrive. The object is written and read through versioned custom
 * serialization whose field order must match in both directions, and it can be copied with its
 * value list duplicated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    /// <summary>
    /// Implements ISerializable, so the stored layout is defined by GetObjectData and the private
    /// deserialization constructor rather than by the fields.
    /// </summary>
    [Serializable]
    public class Expression : UndoablePropertyChangedBase, ISerializable, ICloneable
    {
        #region Private members
        /// <summary>
        /// The state of the serialization of the class.
        /// </summary>
        private const int SerializationVersion = 2;

        /// <summary>
        /// Owning condition. Its PropertyType decides Guid parsing, list delimiters and Guid
        /// display, and its UpdateName is called after every string rebuild. It may be null;
        /// updateString and the display helpers check for that.
        /// </summary>
        private Condition _condition;

        /// <summary>
        /// The value of the expression.
        /// </summary>
        private object _valueSimple;

        /// <summary>
        /// Values for list operators such as In and NotIn. The list starts empty rather than null,
        /// and the ValueList setter replaces a null with an empty list.
        /// </summary>
        private List<object> _valueList = new List<object>();

        /// <summary>
        /// The operator of the expression.
        /// </summary>
        private OperatorSimple _operator;

        /// <summary>
        /// Chooses whether the right-hand side is the literal value and list (ExpressionType.Value)
        /// or the result property. Streams older than version 2 always restore as Value.
        /// </summary>
        private ExpressionType _expressionType;

        /// <summary>
        /// Right-hand result property used when the expression type is not Value. When it is null,
        /// no property block is serialized.
        /// </summary>
        private ResultProperty _valueProperty;

        /// <summary>
        /// Arithmetic applied to _valueProperty in the display string; MathOperator.Unknown means
        /// no modifier is shown.
        /// </summary>
        private MathOperator _propertyMathOperator;

        /// <summary>
        /// Operand of _propertyMathOperator. The PropertyModifier setter only lets int or double
        /// values in.
        /// </summary>
        private object _propertyModifier = 0;

        private Type _modifierType = typeof(int);

        /// <summary>
        /// The expression converted into a string. 
        /// </summary>
        private string _asString;
        #endregion Private members

        #region Constructor
        /// <summary>
        /// Builds the display string immediately, so the condition gets an UpdateName call even
        /// though every value is still at its default.
        /// </summary>
        public Expression(Condition condition)
        {
            // Assigned before updateString so the condition can be reached when its name is
            // refreshed.
            _condition = condition;
            updateString();
        }

        /// <summary>
        /// Reads the fields in the same order GetObjectData writes them. The version is 0 when its
        /// entry is missing. Version 0 stores list items as strings, version 1 stores them as
        /// objects, and version 2 adds the expression type and the property block.
        /// </summary>
        private Expression(SerializationInfo info, StreamingContext context)
        {
            int version = 0;
            if (SerializationHelper.GetSerializedNames(info).Contains("Version"))
            {
                version = info.GetInt32("Version");
            }
            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                _operator = (OperatorSimple)reader.ReadInt32();
                // For example, a version 1 stream has no expression-type integer, so the next read
                // is the value flag.
                _expressionType = version < 2 ? ExpressionType.Value : (ExpressionType)reader.ReadInt32();
                if (reader.ReadBoolean())
                {
                    _valueSimple = reader.ReadObject();
                }
                // When this flag is false, the empty list from the field initializer is kept.
                if (reader.ReadBoolean())
                {
                    _valueList = new List<object>();
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        _valueList.Add(version < 1 ? reader.ReadString() : reader.ReadObject());
                    }
                }
                if (version >= 2 && reader.ReadBoolean())
                {
                    _valueProperty = reader.ReadObject() as ResultProperty;
                    _propertyMathOperator = (MathOperator)reader.ReadInt32();
                    _propertyModifier = reader.ReadObject();
                }
            }
            updateString();
        }
        #endregion Constructor

        #region Public methods
        /// <summary>
        /// Returns the cached string, which reflects the last setter call rather than a fresh
        /// build.
        /// </summary>
        public override string ToString()
        {
            return _asString;
        }
        #endregion Public members

        #region Public properties
        [System.ComponentModel.ReadOnly(true)]
        public object ValueSimple
        {
            get { return _valueSimple; }
            // Only for Guid-typed conditions: a string that parses is stored as a Guid, and a
            // string that does not parse is stored unchanged.
            set
            {
                if (Condition.PropertyType == typeof(Guid) && value is string && Guid.TryParse(value.ToString(), out Guid g))
                {
                    _valueSimple = g;
                }
                else
                {
                    _valueSimple = value;
                }
                updateString();
                NotifyPropertyChanged("ValueSimple");
            }
        }

        [System.ComponentModel.ReadOnly(true)]
        public List<object> ValueList
        {
            get { return _valueList; }
            // Copies into a new list, so later changes to the caller's list do not affect this
            // expression. For Guid-typed conditions, strings that parse are stored as Guid and
            // strings that fail to parse are left out. For example, ["a", a valid Guid string]
            // stores one Guid.
            set
            {
                if (value == null)
                {
                    _valueList = new List<object>();
                }
                else
                {
                    _valueList = new List<object>();
                    foreach (object o in value)
                    {
                        if (Condition.PropertyType == typeof(Guid) && o is string)
                        {
                            if (Guid.TryParse(o.ToString(), out Guid g))
                            {
                                _valueList.Add(g);
                            }
                        }
                        else
                        {
                            _valueList.Add(o);
                        }
                    }
                }
                updateString();
                NotifyPropertyChanged("ValueList");
            }
        }

        public OperatorSimple Operator
        {
            get { return _operator; }
            set
            {
                _operator = value;
                updateString();
                NotifyPropertyChanged("Operator");
            }
        }

        public ExpressionType ExpressionType
        {
            get { return _expressionType; }
            set
            {
                _expressionType = value;
                updateString();
                NotifyPropertyChanged("ExpressionType");
            }
        }

        /// <summary>
        /// Unlike the value setters, Condition, ValueProperty, PropertyModifier and
        /// PropertyOperator raise no property-changed notification; they only rebuild the string.
        /// </summary>
        public Condition Condition
        {
            get { return _condition; }
            set
            {
                _condition = value;
                updateString();
            }
        }

        public ResultProperty ValueProperty
        {
            get { return _valueProperty; }
            set
            {
                _valueProperty = value;
                updateString();
            }
        }

        public object PropertyModifier
        {
            get { return _propertyModifier; }
            set
            {
                // Values that are neither int nor double, including null, are ignored, leaving the
                // previous modifier and string untouched.
                if(value is int || value is double)
                {
                    _propertyModifier = value;
                    updateString();
                }
            }
        }

        public Type ModifierType { get { return _modifierType; } }

        public MathOperator PropertyOperator
        {
            get { return _propertyMathOperator; }
            set
            {
                _propertyMathOperator = value;
                updateString();
            }
        }
        #endregion Public properties

        #region Public methods
        /// <summary>
        /// Builds the operator list offered for a property type. Equal and NotEqual are always
        /// present. Ordering operators apply to enums, double, int and SpeciesCollection; In and
        /// NotIn apply to double, int, SpeciesCollection, string and Guid; text matching applies
        /// only to string. SpeciesCollection gets the percentage operators and never the null
        /// checks. For example, a nullable int yields ten operators: Equal, NotEqual, four
        /// comparisons, In, NotIn, IsNull and IsNotNull.
        /// </summary>
        public static List<OperatorSimple> GetValidOperations(Type propertyType, bool nullable)
        {
            List<OperatorSimple> ret = new List<OperatorSimple>();
            ret.Add(OperatorSimple.Equal);
            ret.Add(OperatorSimple.NotEqual);
            if (propertyType.IsEnum || propertyType == typeof(double) 
                || propertyType == typeof(int) || propertyType == typeof(SpeciesCollection))
            {
                ret.Add(OperatorSimple.GreaterThan);
                ret.Add(OperatorSimple.LessThan);
                ret.Add(OperatorSimple.GreaterThanOrEqual);
                ret.Add(OperatorSimple.LessThanOrEqual);
            }
            if(propertyType == typeof(double) || propertyType == typeof(int) || propertyType == typeof(SpeciesCollection) ||
                propertyType == typeof(string) || propertyType == typeof(Guid))
            {
                ret.Add(OperatorSimple.In);
                ret.Add(OperatorSimple.NotIn);
            }
            if (propertyType == typeof(string))
            {
                ret.Add(OperatorSimple.Contains);
                ret.Add(OperatorSimple.BeginsWith);
            }

            if (propertyType == typeof(SpeciesCollection))
            {
                ret.Add(OperatorSimple.EqualPercentage);
                ret.Add(OperatorSimple.NotEqualPercentage);
                ret.Add(OperatorSimple.GreaterThanPercentage);
                ret.Add(OperatorSimple.LessThanPercentage);
            }
            else if (nullable)
            {
                ret.Add(OperatorSimple.IsNull);
                ret.Add(OperatorSimple.IsNotNull);
            }
            return ret;
        }

        /// <summary>
        /// Produces a first human readable string representation of the expression.  
        /// </summary>
        public string constructString(bool fordomain)
        {
            // When fordomain is true and a property right-hand side lists species, the property's
            // DisplayName is shown followed by the species names in brackets. A literal
            // GreaterThanPercentage with value 30 gives "> 30% of".
            StringBuilder sb = new StringBuilder();
            update_AppendOperator(sb);
            // Null checks take no operand, so the string ends after the operator text.
            if (_operator == OperatorSimple.IsNull || _operator == OperatorSimple.IsNotNull)
            {
                return sb.ToString();
            }
            sb.Append(" ");
            if (_expressionType == ExpressionType.Value)
            {
                update_AppendValue(sb);
            }
            else if (fordomain && _valueProperty != null && ValueProperty.Species.Count > 0)
            {
                // Reads the DisplayName attribute from the reflected property. Without one, the
                // text falls back to the same form as the non-domain path.
                System.ComponentModel.DisplayNameAttribute attr = (System.ComponentModel.DisplayNameAttribute)Attribute.GetCustomAttribute(ValueProperty.Property, typeof(System.ComponentModel.DisplayNameAttribute));
                if (attr == null)
                {
                    appendVariable(sb);
                }
                else
                {
                    sb.Append(attr.DisplayName);
                    sb.Append(" [");
                    sb.Append(string.Join(", ", ValueProperty.Species.Select(s => ResourceEnumConverter.ConvertToString(s))));
                    sb.Append("]");
                    appendModifier(sb);
                }
            }
            else
            {
                appendVariable(sb);
            }
            return sb.ToString();
        }

        private void updateString()
        {
            // Always builds the non-domain form, so the cached string never uses DisplayName
            // attributes; the domain form is only available by calling constructString(true).
            _asString = constructString(false);
            if (_condition != null)
            {
                _condition.UpdateName();
            }
        }

        private void appendVariable(StringBuilder sb)
        {
            // StringBuilder.Append(object) uses the property's ToString, and a null property
            // appends nothing.
            sb.Append(_valueProperty);
            appendModifier(sb);
        }

        private void appendModifier(StringBuilder sb)
        {
            // The modifier is printed as the operator text from MathOperatorHelper followed by the
            // modifier's ToString.
            if (_propertyMathOperator != MathOperator.Unknown)
            {
                sb.Append(" ");
                sb.Append(MathOperatorHelper.ToString(_propertyMathOperator));
                sb.Append(" ");
                sb.Append(_propertyModifier.ToString());
            }
        }

        /// <summary>
        /// Appends the single value and then the list in brackets; both can appear. For example, In
        /// with the int list [10, 20] and no single value gives "In  [10 - 20]" with two spaces,
        /// since constructString and this method each add one.
        /// </summary>
        private void update_AppendValue(StringBuilder sb)
        {
            bool guid = Condition != null && Condition.PropertyType == typeof(Guid);
            if (_valueSimple != null)
            {
                // Guid values are shown as the word "Guid" rather than their text.
                sb.Append(guid ? "Guid" : _valueSimple.ToString());
                switch (_operator)
                {
                    case OperatorSimple.EqualPercentage:
                    case OperatorSimple.NotEqualPercentage:
                    case OperatorSimple.GreaterThanPercentage:
                    case OperatorSimple.LessThanPercentage:
                        sb.Append("% of");
                        break;
                }
            }
            if (_valueList != null && _valueList.Count > 0)
            {
                sb.Append(" [");
                if (guid)
                {
                    sb.Append("Guid Collection");
                }
                else
                {
                    addStringList(sb, _valueList);
                }
                sb.Append("]");
            }
        }

        private void update_AppendOperator(StringBuilder sb)
        {
            // Percentage operators share the plain comparison symbol; their "% of" suffix is added
            // by update_AppendValue. Operators not listed here append nothing.
            switch (_operator)
            {
                case OperatorSimple.Equal:
                case OperatorSimple.EqualPercentage:
                    sb.Append("=");
                    break;
                case OperatorSimple.NotEqual:
                case OperatorSimple.NotEqualPercentage:
                    sb.Append("≠");
                    break;
                case OperatorSimple.GreaterThan:
                case OperatorSimple.GreaterThanPercentage:
                    sb.Append(">");
                    break;
                case OperatorSimple.GreaterThanOrEqual:
                    sb.Append("≥");
                    break;
                case OperatorSimple.LessThan:
                case OperatorSimple.LessThanPercentage:
                    sb.Append("<");
                    break;
                case OperatorSimple.LessThanOrEqual:
                    sb.Append("≤");
                    break;
                case OperatorSimple.IsNull:
                    sb.Append("Is Null");
                    break;
                case OperatorSimple.IsNotNull:
                    sb.Append("Is Not Null");
                    break;
                case OperatorSimple.In:
                    sb.Append("In");
                    break;
                case OperatorSimple.NotIn:
                    sb.Append("Not In");
                    break;
                case OperatorSimple.Contains:
                    sb.Append("Contains");
                    break;
                case OperatorSimple.BeginsWith:
                    sb.Append("Begins With");
                    break;
            }
        }

        private void addStringList(StringBuilder sb, List<object> list)
        {
            string delimiter = ", ";
            // The delimiter changes only for In and NotIn with a known condition: "; " for string
            // and Guid types, and " - " for numeric types with exactly two items, shown as a
            // range. Every other case keeps ", ".
            if (_operator == OperatorSimple.In || _operator == OperatorSimple.NotIn)
            {
                if (_condition != null)
                {
                    if (_condition.PropertyType == typeof(string) || _condition.PropertyType == typeof(Guid))
                    {
                        delimiter = "; ";
                    }
                    else if(list.Count == 2)
                    {
                        if ((_condition.PropertyType == typeof(int) || _condition.PropertyType == typeof(float) || _condition.PropertyType == typeof(double)
                            || _condition.PropertyType == typeof(long) || _condition.PropertyType == typeof(decimal)))
                        {
                            delimiter = " - ";
                        }
                    }
                }
            }
            bool first = true;
            foreach (object o in list)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append(delimiter);
                }
                // Enum items are shown through ResourceEnumConverter; everything else uses its
                // ToString.
                if (o is Enum)
                {
                    sb.Append(ResourceEnumConverter.ConvertToString((Enum)o));
                }
                else
                {
                    sb.Append(o);
                }
            }
        }

        /// <summary>
        /// Serializes the information.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The version goes in its own entry so the reader can check for it before opening the
            // stream.
            info.AddValue("Version", SerializationVersion);
            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                writer.Write((int)_operator);
                writer.Write((int)_expressionType);
                // Each optional field is preceded by a presence flag, which the deserialization
                // constructor reads before deciding whether to read the value.
                writer.Write(_valueSimple != null);
                if (_valueSimple != null)
                {
                    writer.WriteObject(_valueSimple);
                }
                writer.Write(_valueList != null);
                if (_valueList != null)
                {
                    writer.Write(_valueList.Count);
                    foreach (object o in _valueList)
                    {
                        writer.WriteObject(o);
                    }
                }
                // The math operator and modifier are written only together with a property,
                // matching the single flag the reader checks.
                writer.Write(_valueProperty != null);
                if(_valueProperty!=null)
                {
                    writer.WriteObject(_valueProperty);
                    writer.Write((int)_propertyMathOperator);
                    writer.WriteObject(_propertyModifier);
                }
                writer.AddToInfo(info);
            }
        }

        public object Clone()
        {
            // MemberwiseClone shares the condition, single value, result property and modifier
            // with the original. Only the list is new, and it holds the same element references.
            Expression copy = (Expression)MemberwiseClone();
            copy._valueList = new List<object>();
            foreach (object o in _valueList)
            {
                copy._valueList.Add(o);
            }
            return copy;
        }

        public object Clone(Condition newCondition)
        {
            Expression copy = (Expression)Clone();
            // Assigns the field directly, so the copy keeps the original's cached string and the
            // new condition's UpdateName is not called.
            copy._condition = newCondition;
            
            return copy;
        }

        #endregion Public methods
    }
}
