/*
 * Tests one reflected property of a data object against an Expression, with an optional list of
 * species groups when that property is a SpeciesCollection. Evaluate receives the property's
 * current value and chooses a static checkConditionX helper. It chooses by the resolved property
 * type or, when the expression compares against another property, by the runtime types of both
 * values. Each helper reads the operator and comparison values from the Expression.
 * initializePropertyType sets _propertyType and _nullable, which Evaluate and the Species getter
 * rely on, and UpdateName rebuilds the cached Name and PropertyDescription strings. The Expression
 * holds a back-reference to its Condition and its PropertyChanged events are forwarded, so Clone
 * and the deserializing constructor re-link both. Persistence is a custom binary stream written by
 * GetObjectData and read back by the private constructor, which also accepts an older object-based
 * layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    /// <summary>
    /// This class is a condition used used for <see cref="Levels.Level"/>, <see cref="FilteringHandling.SearchExpression"/> and reports.
    /// </summary>
    [Serializable]
    public class Condition : UndoablePropertyChangedBase, ISerializable, ICloneable
    {
        /// <summary>
        /// Written as the "Version" entry by GetObjectData; the deserializing constructor reads 2
        /// or more as the name/type layout and anything lower as the older layout that stored the
        /// PropertyInfo as an object.
        /// </summary>
        private const int Version = 2;

        /// <summary>
        /// The guid
        /// </summary>
        private readonly Guid _guid;

        /// <summary>
        /// The property.
        /// </summary>
        private PropertyInfo _property;

        /// <summary>
        /// The property type
        /// </summary>
        private Type _propertyType;

        /// <summary>
        /// The expression.
        /// </summary>
        private Expression _expression;

        /// <summary>
        /// The species
        /// </summary>
        private BindingList<SpeciesGroupCode> _species;

        /// <summary>
        /// Is the property nullable
        /// </summary>
        private bool _nullable;

        /// <summary>
        /// The property description.
        /// </summary>
        private string _propertyDescription;

        /// <summary>
        /// The name.
        /// </summary>
        private string _name;

        /// <summary>
        /// Called when [species_ list changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.ListChangedEventArgs"/> instance containing the event data.</param>
        private void _species_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            // Raised for every add, remove or reset of the species list; Name is not rebuilt here,
            // so it keeps the old species text until UpdateName is called again.
            NotifyPropertyChanged("Species");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Condition"/> class.
        /// </summary>
        public Condition()
            : this(null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Condition" /> class.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="expression">The expression.</param>
        public Condition(PropertyInfo property, Expression expression)
        {
            // The list is created and hooked before anything else so that later additions raise
            // the "Species" notification.
            _species = new BindingList<SpeciesGroupCode>();
            _species.ListChanged += _species_ListChanged;
            _guid = Guid.NewGuid();
            _property = property;
            _expression = expression;
            // Runs before UpdateName and throws ArgumentException for a property type outside the
            // supported set, so such a property cannot be used to build a condition; a null
            // property leaves the type null.
            initializePropertyType(_property);
            // With a null property UpdateName only clears PropertyDescription and leaves _name
            // unset, so Name and ToString return null for a condition built by the parameterless
            // constructor.
            UpdateName();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Condition"/> class.
        /// This constructor is used by for instance the report engine.
        /// </summary>
        /// <param name="guid">The guid.</param>
        /// <param name="property">The property.</param>
        /// <param name="species">The species.</param>
        /// <param name="operatorType">Type of the operator.</param>
        /// <param name="valueSimple">The value simple.</param>
        /// <param name="valueList">The value list.</param>
        public Condition(Guid guid, PropertyInfo property, IList<SpeciesGroupCode> species, OperatorSimple operatorType, object valueSimple, List<object> valueList) : this()
        {
            // The chained parameterless constructor has already created a hooked list and a new
            // guid; this constructor replaces both, and the guid passed in is the one that is
            // kept.
            _species = new BindingList<SpeciesGroupCode>();
            _species.ListChanged += _species_ListChanged;
            _guid = guid;
            _property = property;

            // A null species argument leaves the list empty; duplicates are added as given.
            if (species != null) foreach (SpeciesGroupCode sgc in species) _species.Add(sgc);

            // The new expression gets this condition both through its constructor and through the
            // Condition initializer, so it can reach the owning property while formatting and
            // evaluating.
            _expression = new Expression(this)
                              {
                                  Operator = operatorType,
                                  ValueList = valueList,
                                  ValueSimple = valueSimple,
                                  Condition = this
                              };
            // Forwards every change on the expression as a change of this condition, so listeners
            // of the condition see edits made to its operator or values.
            _expression.PropertyChanged += NotifyPropertyChanged;

            initializePropertyType(_property);
            UpdateName();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the species list exists with its ListChanged
        /// handler before species codes are read into it.
        /// </summary>
        private Condition(SerializationInfo info, StreamingContext context) : this()
        {
            int version;
            try
            {
                // Data written without a "Version" entry makes GetInt32 throw
                // SerializationException, which selects the version 1 reading path.
                version = info.GetInt32("Version");
            }
            catch (SerializationException)
            {
                //Version 1
                version = 1;
            }

            // The reader consumes fields in the exact order GetObjectData writes them: property
            // name, declaring type name, expression, species flag, species count and codes, then
            // guid.
            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                if (version < 2)
                {
                    try
                    {
                        // In the version 1 layout the PropertyInfo itself was the first object in
                        // the stream.
                        _property = reader.ReadObject() as PropertyInfo;
                    }
                    catch (SerializationException e)
                    {
                        // A serialization error whose message mentions "SiteIndex" is mapped to
                        // the SIS property of StandObjectData; any other serialization error
                        // propagates to the caller.
                        if (e.Message.Contains("SiteIndex")) _property = typeof(StandObjectData).GetProperty("SIS");
                        else throw;
                    }
                    catch (InvalidCastException)
                    {
                        // When the first object is not a PropertyInfo, the stream is rewound and
                        // read as a name string followed by a type name string, the same layout
                        // version 2 uses.
                        reader.BaseStream.Position = 0;
                        string name = reader.ReadString();
                        string type = reader.ReadString();
                        Type entityType = Type.GetType(type);
                        // Type.GetType returns null for a type name it cannot resolve, in which
                        // case _property stays null and the condition ends up with no property
                        // type.
                        if (entityType != null) _property = entityType.GetProperty(name);
                    }
                }
                else
                {
                    // Version 2 layout: the property name, then the declaring type's name,
                    // resolved back through reflection.
                    string name = reader.ReadString();
                    string type = reader.ReadString();
                    Type entityType = Type.GetType(type);
                    if (entityType != null) _property = entityType.GetProperty(name);
                }

                // The expression follows the property; it is read as an object and cast, so a
                // stream holding something else yields a null expression.
                _expression = reader.ReadObject() as Expression;
                // A boolean flag precedes the species block; when it is set, a count follows and
                // then that many integer codes cast back to SpeciesGroupCode.
                if (reader.ReadBoolean())
                {
                    int c = reader.ReadInt32();
                    for (int i = 0; i < c; i++) _species.Add((SpeciesGroupCode)reader.ReadInt32());
                }

                // The guid is the last field; a stream that ends before it gives the condition a
                // fresh guid instead of failing.
                _guid = reader.Eof() ? Guid.NewGuid() : reader.ReadGuid();
            }

            // Must run before the enum fix-up below, which reads _propertyType; it also throws
            // ArgumentException if the resolved property has an unsupported type.
            initializePropertyType(_property);

            // Enum values in the list can arrive as strings. Each string naming a defined member
            // is parsed back to the enum, so checkConditionEnum can convert it with
            // Convert.ToInt32. Strings that match no member stay unchanged. A property that no
            // longer resolves leaves no type, and the list as it is.
            if (_propertyType != null && _propertyType.IsEnum)
            {
                for (int i = 0; i < _expression.ValueList.Count; i++)
                {
                    object item = _expression.ValueList[i];
                    // Enum.IsDefined with a string is case-sensitive, so only exact member names
                    // are converted, even though Parse is called with ignoreCase set; a string
                    // differing only in letter case stays a string.
                    if (item is string && Enum.IsDefined(_propertyType, item))
                        _expression.ValueList[i] = Enum.Parse(_propertyType, item.ToString(), true);
                }
            }

            // Re-links the deserialized expression to this instance and forwards its change
            // notifications, as the full constructor does for a newly built expression.
            _expression.Condition = this;
            _expression.PropertyChanged += NotifyPropertyChanged;
            // Name is rebuilt last because it depends on the property, the species and the
            // expression that were all just restored.
            UpdateName();
        }

        /// <summary>
        /// Gets the guid that identifies this condition.
        /// </summary>
        public Guid Guid { get { return _guid; } }

        /// <summary>
        /// Gets or sets the property.
        /// </summary>
        /// <value>The property.</value>
        [ReadOnly(true)]
        public PropertyInfo Property
        {
            get { return _property; }
            set
            {
                // Assigning the same SpeciesCollection property again still refreshes the name and
                // raises the change, so a species edit can be pushed into Name through this
                // setter.
                if (_property != value || _property.PropertyType == typeof(SpeciesCollection))
                {
                    // Runs before the field is replaced, so an unsupported type throws and leaves
                    // the old property and type in place.
                    initializePropertyType(value);

                    PropertyInfo oldValue = _property;
                    _property = value;
                    UpdateName();
                    // The notification carries both the old and the new PropertyInfo for the undo
                    // support of the base class.
                    NotifyPropertyChanged(oldValue, value, "Property");
                }

                // Moving to any property that is not a SpeciesCollection empties the species list,
                // which raises a "Species" notification through ListChanged.
                if (!(_property.PropertyType == typeof(SpeciesCollection))) _species.Clear();
            }
        }
        #region Conditions handling of species 

        /// <summary>
        /// Gets the property type.
        /// </summary>
        /// <value>The type of the property.</value>
        [Browsable(false)]
        public Type PropertyType { get { return _propertyType; } }

        /// <summary>
        /// Determines whether the property value is nullable.
        /// </summary>
        /// <returns>True if property is nullable</returns>
        public bool IsNullable()
        {
            // Set by initializePropertyType: true for a Nullable<T> property and for a string
            // property, false for every other supported type and for no property.
            return _nullable;
        }

        /// <summary>
        /// Gets the species.
        /// </summary>
        /// <value>The species.</value>
        [ReadOnly(true), Browsable(false)]
        public IList<SpeciesGroupCode> Species
        {
            get
            {
                // For non-species properties a new empty list is returned on each call, so items
                // added to it are lost and never reach _species.
                return PropertyType == typeof(SpeciesCollection) ? _species : new List<SpeciesGroupCode>(); //to avoid generating null pointers later on
            }
        }

        /// <summary>
        /// Returns the species configured as a comma separated string.
        /// </summary>
        /// <returns>The species string</returns>
        public string SpeciesString()
        {
            // Builds the codes as integers joined by commas with no spaces, for example codes 1
            // and 3 give "1,3"; an empty list gives an empty string.
            StringBuilder sb = new StringBuilder();
            bool first = true;
            // Reads _species directly, so unlike the Species getter it reports stored species
            // whatever the property type is.
            foreach (SpeciesGroupCode species in _species)
            {
                if (!first) sb.Append(",");
                sb.Append((int)species);
                first = false;
            }
            return sb.ToString();
        }

        #endregion

        #region Expression

        /// <summary>
        /// Gets the expression.
        /// </summary>
        /// <value>The expression.</value>
        [ReadOnly(true)]
        public Expression Expression
        {
            get { return _expression; }
        }

        #endregion
        /// <summary>
        /// Creates a clone of this instance.
        /// </summary>
        /// <returns>The clone.</returns>
        public Condition Clone()
        {
            // MemberwiseClone copies the guid, property, type, nullable flag and cached names, so
            // the clone carries the same Guid as the original.
            Condition retVal = (Condition)MemberwiseClone();
            // The clone gets its own species list holding the same codes, so adding or removing
            // species on one condition does not change the other.
            retVal._species = new BindingList<SpeciesGroupCode>();
            foreach (SpeciesGroupCode species in _species) retVal._species.Add(species);
            // The expression is cloned with the new condition as its owner, so the clone's
            // expression refers back to the clone.
            retVal._expression = (Expression)_expression.Clone(retVal);
            // Detaches the original condition's handler from the cloned expression if it is there
            // and attaches the clone's, so edits to the copied expression notify only the clone.
            retVal._expression.PropertyChanged -= NotifyPropertyChanged;
            retVal._expression.PropertyChanged += retVal.NotifyPropertyChanged;
            return retVal;
        }

        #region Name handling

        /// <summary>
        /// Updates the name of this condition.
        /// </summary>
        public void UpdateName()
        {
            // Without a property both cached strings cannot be built; only the description is
            // cleared and _name keeps its earlier value.
            if (_property == null)
            {
                _propertyDescription = string.Empty;
                return;
            }

            StringBuilder sb = new StringBuilder();

            //Append property display name or property name if not any displayname was found
            DisplayNameAttribute nameAttribute =
                (DisplayNameAttribute)Attribute.GetCustomAttribute(_property, typeof(DisplayNameAttribute));
            // A DisplayNameAttribute on the property takes precedence; otherwise the plain
            // reflected property name is used.
            sb.Append(nameAttribute == null ? _property.Name : nameAttribute.DisplayName);
            // Species are listed only for a SpeciesCollection property with at least one species,
            // each passed through ResourceEnumConverter, so two species give "Name [first,
            // second]".
            if (_species != null && _species.Count > 0 && _property.PropertyType == typeof(SpeciesCollection))
            {
                sb.Append(" [");
                sb.Append(string.Join(", ",
                                      _species.Select(
                                          s => ResourceEnumConverter.ConvertToString(s))));
                sb.Append("]");
            }
            // Captured before the expression text is appended, so PropertyDescription holds only
            // the property name and species part, while Name continues with the operator and
            // values.
            _propertyDescription = sb.ToString();

            sb.Append(" ");

            //Append the expression
            if (_expression != null)
            {
                // The expression supplies its own text for the operator and values; the boolean
                // argument is passed as true for this display form.
                sb.Append(_expression.constructString(true));

                //Append property unit
                switch (_expression.Operator)
                {
                    case OperatorSimple.Equal:
                    case OperatorSimple.NotEqual:
                    case OperatorSimple.GreaterThan:
                    case OperatorSimple.LessThan:
                    case OperatorSimple.LessThanOrEqual:
                    case OperatorSimple.GreaterThanOrEqual:
                        // When the property carries a UnitAttribute, its Description follows the
                        // compared value after a space.
                        UnitAttribute pUnit = UnitAttribute.Get(_property);
                        if (pUnit != null)
                        {
                            sb.Append(" ").Append(pUnit.Description);
                        }
                        break;
                }
            }

            _name = sb.ToString();
        }

        /// <summary>
        /// Gets the name of this condition.
        /// </summary>
        /// <value>The condition name.</value>
        /// <summary>
        /// Gets the display name of this condition.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public string Name { get { return _name; } }

        /// <summary>
        /// Gets the description of the property this condition relates to.  
        /// </summary>
        public string PropertyDescription { get { return _propertyDescription; } }

        #endregion

        #region Execution Logic
        /// <summary>
        /// Evaluates the specified value. If the expression contains a variable the method getValueOfProperty() must be supplied
        /// to provide the value of the property.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="getValueOfProperty">The method to use to get the actual value of the property.</param>
        /// <returns></returns>
        public bool Evaluate(object value, Func<PropertyInfo, IList<SpeciesGroupCode>, object> getValueOfProperty)
        {
            // The operator is read once from this local; the Variable branch below goes back to
            // the Expression property for its other fields.
            Expression localExpression = Expression;
            // A null value only satisfies IsNull on a nullable property; on a non-nullable
            // property it is a model error rather than a false result.
            if (value == null)
            {
                if (_nullable)
                {
                    return localExpression.Operator == OperatorSimple.IsNull;
                }
                else
                {
                    throw new HeurekaModelErrorException("Null value detected for a condition that not was expected to be nullable, condition: " + Name);
                }
            }

            // From here the value is known to be non-null, so IsNull fails and IsNotNull passes
            // before any type handling takes place.
            if (localExpression.Operator == OperatorSimple.IsNull) return false;
            if (localExpression.Operator == OperatorSimple.IsNotNull) return true;

            // A Variable expression compares against another property of the same object, fetched
            // through the getValueOfProperty callback, instead of against a constant.
            if (Expression.ExpressionType == ExpressionType.Variable)
            {
                object expressionPropertyValue;
                bool nullable;

                try
                {
                    // A RowNotInTableException from the callback means the other property has no
                    // data and makes the condition false instead of failing.
                    expressionPropertyValue = getValueOfExpressionProperty(getValueOfProperty, out nullable);
                }
                catch (RowNotInTableException)
                {
                    //no stand data available, return false
                    return false;
                }

                //Floats are converted to doubles before the checks
                if (expressionPropertyValue is float) expressionPropertyValue = Convert.ToDouble((float)expressionPropertyValue);

                // Nullability here comes from the other property's declared type, where only
                // Nullable<T> counts, so a null from a non-Nullable property throws.
                if (expressionPropertyValue == null)
                {
                    if (nullable)
                    {
                        return false;
                    }
                    else
                    {
                        throw new HeurekaModelErrorException("Null value detected for an expression property that not was expected to be nullable, property: " + Expression.ValueProperty.Property);
                    }
                }

                // The species sum is compared with the other property's value after the modifier.
                // This branch converts that value to double, so the other property may supply a
                // number or a SpeciesCollection, which becomes a double total.
                if (value is SpeciesCollection)
                {
                    // Example: the other property returns 200 and the operator is not Unknown, so
                    // MathOperatorHelper.calculate combines 200 with the modifier; the result
                    // replaces ValueSimple as the threshold for the species sum.
                    double d = Convert.ToDouble(expressionPropertyValue);
                    // The modifier is read as a double when it is one, otherwise unboxed as int,
                    // so a modifier of any other boxed type throws InvalidCastException.
                    double modifier = Expression.PropertyModifier is double ? (double)Expression.PropertyModifier : (int)Expression.PropertyModifier;
                    if (Expression.PropertyOperator != MathOperator.Unknown) d = MathOperatorHelper.calculate(d, modifier, Expression.PropertyOperator);
                    return checkConditionSpeciesCollection(this, value, d, getValueOfProperty);
                }

                // Double arithmetic is chosen when either side is a double or when a double
                // modifier is in use, so an int property compared against another int with
                // modifier 1.5 is checked as doubles.
                if (value is double || expressionPropertyValue is double || ((Expression.PropertyOperator != MathOperator.Unknown) && (Expression.PropertyModifier is double)))
                {
                    double d = Convert.ToDouble(expressionPropertyValue);
                    double modifier = Expression.PropertyModifier is double ? (double)Expression.PropertyModifier : (int)Expression.PropertyModifier;
                    if (Expression.PropertyOperator != MathOperator.Unknown) d = MathOperatorHelper.calculate(d, modifier, Expression.PropertyOperator);
                    return checkConditionDouble(this, value, d);
                }

                if (value is DateTime)
                {
                    // The other property's value must be a boxed DateTime here; only its year is
                    // passed through the modifier.
                    DateTime d = (DateTime)expressionPropertyValue;
                    // A double modifier is truncated toward zero by the cast, so 2.9 years becomes
                    // 2.
                    int modifier = Expression.PropertyModifier is int ? (int)Expression.PropertyModifier : (int)(double)Expression.PropertyModifier;
                    // Only the year is modified. Month and day are kept, except that a leap day
                    // becomes 28 February in a computed year that is no leap year.
                    if (Expression.PropertyOperator != MathOperator.Unknown) { int year = MathOperatorHelper.calculate(d.Year, modifier, Expression.PropertyOperator); d = new DateTime(year, d.Month, Math.Min(d.Day, DateTime.DaysInMonth(year, d.Month))); }
                    return checkConditionIComparable(this, value, d);
                }

                {
                    // Reached only when neither side is a double, a SpeciesCollection or a
                    // DateTime; the other value is unboxed as int, and floats were already turned
                    // into doubles above.
                    int i = (int)expressionPropertyValue;
                    int modifier = Expression.PropertyModifier is int ? (int)Expression.PropertyModifier : (int)(double)Expression.PropertyModifier;
                    // Integer arithmetic is used, so the threshold stays an int and
                    // checkConditionInt compares it without any rounding.
                    if (Expression.PropertyOperator != MathOperator.Unknown) i = MathOperatorHelper.calculate(i, modifier, Expression.PropertyOperator);
                    return checkConditionInt(this, value, i);
                }
            }

            // Constant comparisons are chosen by the resolved property type, which for a
            // Nullable<T> property is T.
            if (PropertyType == typeof(SpeciesCollection)) return checkConditionSpeciesCollection(this, value, getValueOfProperty);
            if (PropertyType == typeof(double)) return checkConditionDouble(this, value);
            if (PropertyType == typeof(int)) return checkConditionInt(this, value);
            if (PropertyType == typeof(bool)) return checkConditionBool(this, value);
            if (PropertyType.IsEnum) return checkConditionEnum(this, value);
            // The value is cast directly, so a value of a different runtime type from the property
            // type throws InvalidCastException here.
            if (PropertyType == typeof(string)) return checkConditionString(this, (string)value);
            if (PropertyType == typeof(Guid)) return checkConditionGuid(this, (Guid)value);
            if (PropertyType == typeof(DateTime)) return checkConditionIComparable(this, value);

            // Logs through Domain.writeWarning and evaluates to false instead of throwing.
            Domain.writeWarning("Unsupported type : " + PropertyType.Name + " detected for condition " + ToString() +
                                ", evaluating condition to false");
            return false;
        }

        /// <summary>
        /// Initializes the type of the property.
        /// </summary>
        /// <param name="pInfo"></param>
        private void initializePropertyType(PropertyInfo pInfo)
        {
            // Cleared first so that a previously assigned nullable property does not leave the
            // flag set for the new one.
            _nullable = false;
            if (pInfo == null)
            {
                _propertyType = null;
                return;
            }

            Type type = pInfo.PropertyType;
            // Only Nullable<T> is accepted among generic types: int? resolves to int with
            // _nullable set, while a type such as List<int> throws.
            if (type.IsGenericType)
            {
                var genericTypeDef = type.GetGenericTypeDefinition();
                if (genericTypeDef != typeof(Nullable<>))
                    throw new ArgumentException("Unsupported type " + type.FullName);

                type = type.GetGenericArguments()[0];
                _nullable = true;
            }
            else if (type == typeof(string))
            {
                // Strings have no Nullable wrapper but can hold null, so they are flagged nullable
                // and Evaluate returns the IsNull result for a null string.
                _nullable = true;
            }

            // This list of accepted types is the same set Evaluate dispatches on, so any property
            // that passes here has a matching check method.
            if (type != typeof(double) && type != typeof(int)
                && type != typeof(bool)
                && type != typeof(SpeciesCollection)
                && type != typeof(string)
                && type != typeof(Guid)
                && type != typeof(DateTime)
                && !type.IsEnum
            ) throw new ArgumentException("Unsupported type " + type.FullName);

            _propertyType = type;
        }

        /// <summary>
        /// Checks the condition enum.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static bool checkConditionEnum(Condition condition, object value)
        {
            Expression expression = condition.Expression;

            //Check that the property type is an enum
            Type type = condition.PropertyType;
            if (!type.IsEnum)
                throw new HeurekaModelErrorException("Wrong type supplied for check, expected Enum, condition: " +
                                                     condition);

            //Check if the enum is a FlagsAttribute
            bool isFlaggedEnum = type.GetCustomAttribute<FlagsAttribute>() != null;

            // Convert.ToInt32 turns the boxed enum into its numeric value, so flags can be tested
            // bit by bit below.
            int ivalue = Convert.ToInt32(value);
            // Each list entry is converted the same way; an entry left as a non-numeric string by
            // deserialization makes Convert.ToInt32 throw FormatException.
            List<int> list = expression.ValueList.Select(Convert.ToInt32).ToList();
            switch (expression.Operator)
            {
                case OperatorSimple.Equal:
                    if (isFlaggedEnum)
                    {
                        // For a flags enum, Equal means sharing any bit with any listed value:
                        // value 5 with list {4} gives 5 & 4 = 4, which is true, while list {2}
                        // gives false; a listed 0 never matches.
                        return list.Any(v => (ivalue & v) > 0);
                    }
                    else
                    {
                        // For an ordinary enum, Equal is membership in the list; a miss falls
                        // through to the final false.
                        if (list.Contains(ivalue)) return true;
                    }
                    break;
                case OperatorSimple.NotEqual:
                    if (isFlaggedEnum)
                    {
                        //If no match was found the condition for this hw should is accepted
                        return list.All(v => (ivalue & v) == 0);
                    }
                    else
                    {
                        // For an ordinary enum, NotEqual is absence from the list, so an empty
                        // list also makes it true.
                        if (!list.Contains(ivalue)) return true;
                    }
                    break;
                case OperatorSimple.LessThan:
                case OperatorSimple.GreaterThan:
                case OperatorSimple.LessThanOrEqual:
                case OperatorSimple.GreaterThanOrEqual:
                    int iCondValue;
                    // The ordered operators compare numeric enum values: ValueSimple is used when
                    // set, otherwise the first list entry, and with neither the condition is
                    // false.
                    if (expression.ValueSimple != null)
                    {
                        iCondValue = (int)expression.ValueSimple;
                    }
                    else if (expression.ValueList.Count > 0)
                    {
                        iCondValue = (int)expression.ValueList[0];
                    }
                    else return false;
                   
                    if (expression.Operator == OperatorSimple.LessThan) return ivalue < iCondValue;
                    if (expression.Operator == OperatorSimple.GreaterThan) return ivalue > iCondValue;
                    if (expression.Operator == OperatorSimple.LessThanOrEqual) return ivalue <= iCondValue;
                    return ivalue >= iCondValue;
                default:
                    Domain.writeWarning("Unsupported operator : " + expression.Operator +
                                        " detected for condition " + condition +
                                        ", evaluating condition to false");
                    return false;
            }

            // Reached when Equal or NotEqual on an ordinary enum finds no match.
            return false;
        }


        /// <summary>
        /// Checks the condition bool.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static bool checkConditionBool(Condition condition, object value)
        {
            Expression expression = condition.Expression;

            //Check if the value to compare with is a boolean
            if (condition.PropertyType != typeof(bool))
                throw new HeurekaModelErrorException("Wrong type supplied for check, expected bool, condition: " +
                                                     condition);

            // The value is unboxed directly, so a non-bool value throws InvalidCastException
            // instead of a model error.
            bool boolValue = (bool)value;

            // ValueSimple must hold a boxed bool; any other type, including null, is a model
            // error.
            if (!(expression.ValueSimple is bool))
                throw new HeurekaModelErrorException("Wrong type in Condition, expected bool, condition: " + condition);

            bool boolCondValue = (bool)expression.ValueSimple;


            // Only Equal and NotEqual are meaningful for booleans; any other operator logs a
            // warning and evaluates to false.
            switch (expression.Operator)
            {
                case OperatorSimple.Equal:
                    return boolValue == boolCondValue ? true : false;
                case OperatorSimple.NotEqual:

                    return boolValue != boolCondValue ? true : false;

                default:
                    Domain.writeWarning("Unsupported operator : " + expression.Operator +
                                        " detected for condition " + condition +
                                        ", evaluating condition to false");
                    return false;
            }
        }

        /// <summary>
        /// Checks the condition string.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static bool checkConditionString(Condition condition, string value)
        {
            //Check if the value to compare with is a string
            if (condition.PropertyType != typeof(string))
                throw new HeurekaModelErrorException("Wrong type supplied for check, expected string, condition: " +
                                                     condition);

            Expression expression = condition.Expression;
            // ValueSimple must be a string for Equal and NotEqual; the list-based operators In,
            // NotIn, Contains and BeginsWith take their values from ValueList instead.
            if (!(expression.ValueSimple is string) && expression.Operator != OperatorSimple.In && expression.Operator != OperatorSimple.NotIn && expression.Operator != OperatorSimple.Contains && expression.Operator != OperatorSimple.BeginsWith)
                throw new HeurekaModelErrorException("Wrong type in Condition, expected string, condition: " +
                                                     condition);

            // The tested value is trimmed of whitespace and upper-cased, while each expression
            // value is trimmed of TrimChars before upper-casing, so "'abc'" in the expression
            // matches " Abc " in the data.
            string upperRefString = value.ToUpper().Trim();
            switch (expression.Operator)
            {
                case OperatorSimple.Equal:
                    return IsTrimmedStringEqualUpperRefString((string)expression.ValueSimple, upperRefString);
                case OperatorSimple.NotEqual:
                    return !IsTrimmedStringEqualUpperRefString((string)expression.ValueSimple, upperRefString);
                case OperatorSimple.In:
                    // In and NotIn both return false on an empty list, so NotIn with no values
                    // rejects every string.
                    if (condition.Expression.ValueList.Count < 1) return false;
                    // Cast<string> throws InvalidCastException if the list holds a non-string
                    // entry.
                    return condition.Expression.ValueList.Cast<string>().Any(s => IsTrimmedStringEqualUpperRefString(s, upperRefString));
                case OperatorSimple.NotIn:
                    if (condition.Expression.ValueList.Count < 1) return false;
                    return !condition.Expression.ValueList.Cast<string>().Any(s => IsTrimmedStringEqualUpperRefString(s, upperRefString));
                case OperatorSimple.Contains:
                    if (condition.Expression.ValueList.Count < 1) return false;
                    // Contains and BeginsWith test the original value without trimming or
                    // upper-casing, so they are case-sensitive: value "Pine stand" matches list
                    // {"stand"} but not {"Stand"}.
                    return condition.Expression.ValueList.Cast<string>().Any(value.Contains);
                case OperatorSimple.BeginsWith:
                    if (condition.Expression.ValueList.Count < 1) return false;
                    // String.StartsWith with a single string argument compares using the current
                    // culture, whereas Contains compares ordinally.
                    return condition.Expression.ValueList.Cast<string>().Any(value.StartsWith);
                default:
                    Domain.writeWarning("Unsupported operator : " + expression.Operator +
                                        " detected for condition " + condition +
                                        ", evaluating condition to false");
                    return false;
            }
        }

        /// <summary>
        /// Checks the condition guid.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private bool checkConditionGuid(Condition condition, Guid value)
        {
            //Check if the value to compare with is a Guid
            if (condition.PropertyType != typeof(Guid))
                throw new HeurekaModelErrorException("Wrong type supplied for check, expected Guid, condition: " +
                                                     condition);

            Expression expr = condition.Expression;
            Guid compVal = Guid.Empty;

            // Only the single-value operators need a comparison Guid, taken from a boxed Guid or
            // parsed from the text of ValueSimple; text that does not parse is a model error.
            if (expr.Operator != OperatorSimple.In && expr.Operator != OperatorSimple.NotIn)
            {
                if (expr.ValueSimple is Guid)
                {
                    compVal = (Guid)expr.ValueSimple;
                }
                else
                {
                    if (!Guid.TryParse(expr.ValueSimple.ToString(), out compVal))
                        throw new HeurekaModelErrorException("Wrong type in Condition, expected Guid, condition: " +
                                                             condition);
                }
            }

            switch (expr.Operator)
            {
                case OperatorSimple.Equal:
                    return compVal == value;

                case OperatorSimple.NotEqual:
                    return compVal != value;

                case OperatorSimple.In:

                    // OfType<Guid> skips entries that are not boxed Guids, so a Guid stored as
                    // text never satisfies In and always satisfies NotIn; an empty list makes In
                    // false and NotIn true.
                    return expr.ValueList.OfType<Guid>().Contains(value);

                case OperatorSimple.NotIn:
                    return !expr.ValueList.OfType<Guid>().Contains(value);

                default:
                    Domain.writeWarning("Unsupported operator : " + expr.Operator +
                                        " detected for condition " + condition +
                                        ", evaluating condition to false");
                    return false;
            }

        }

        /// <summary>
        /// Compares using trimmed equals uper ref string.
        /// </summary>
        /// <param name="value">The original string to examine</param>
        /// <param name="upperRefString">The ref string to compare with</param>
        /// <returns>The boolean answer </returns>
        private static bool IsTrimmedStringEqualUpperRefString(string value, string upperRefString)
        {
            // The comparison is an ordinal equality of the trimmed, upper-cased expression value
            // against the already normalized data value; ToUpper uses the current culture on both
            // sides.
            return value.Trim(TrimChars).ToUpper().Equals(upperRefString);
        }

        /// <summary>
        /// Checks the condition int.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static bool checkConditionInt(Condition condition, object value)
        {
            // For a constant comparison the threshold is ValueSimple; the Variable branch of
            // Evaluate calls the three-argument overload with a computed threshold instead.
            return checkConditionInt(condition, value, condition.Expression.ValueSimple);
        }

        /// <summary>
        /// Checks the condition int.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="value">The value.</param>
        /// <param name="conditionValue">The value to compare with.</param>
        /// <returns></returns>
        private static bool checkConditionInt(Condition condition, object value, object conditionValue)
        {
            // Range bounds are stored in ValueList as values turned into text and are parsed with
            // the decimal separator from InputHelper, not the current culture's.
            NumberFormatInfo numberFormatInfo = new NumberFormatInfo { NumberDecimalSeparator = InputHelper.DecimalSeparator };

            Expression expression = condition.Expression;

            //Check if the value to compare with is an int
            if (condition.PropertyType != typeof(int))
                throw new HeurekaModelErrorException("Wrong type supplied for check, expected int, condition: " +
                                                     condition);

            // The threshold stays 0 for In and NotIn, which read their two bounds from ValueList
            // instead.
            int intValue, intCondValue = 0;
            try
            {
                // Convert.ToInt32 rounds a double to the nearest integer with ties to even, so 2.5
                // becomes 2 and 3.5 becomes 4; any conversion failure is reported as a model
                // error.
                intValue = Convert.ToInt32(value);
                if (expression.Operator != OperatorSimple.In && expression.Operator != OperatorSimple.NotIn)
                    intCondValue = Convert.ToInt32(conditionValue);
            }
            catch
            {
                throw new HeurekaModelErrorException("Wrong type in Condition, expected int, condition: " + condition);
            }

            switch (expression.Operator)
            {
                case OperatorSimple.Equal:
                    return intValue == intCondValue ? true : false;
                case OperatorSimple.LessThan:
                    return intValue < intCondValue ? true : false;
                case OperatorSimple.LessThanOrEqual:
                    return intValue <= intCondValue ? true : false;
                case OperatorSimple.NotEqual:
                    return intValue != intCondValue ? true : false;
                case OperatorSimple.GreaterThan:
                    return intValue > intCondValue ? true : false;
                case OperatorSimple.GreaterThanOrEqual:
                    return intValue >= intCondValue ? true : false;
                case OperatorSimple.In:
                    // In needs at least two list entries, used as inclusive bounds: with {10, 20}
                    // the values 10 and 20 pass and 21 fails; fewer than two entries make both In
                    // and NotIn false.
                    if (condition.Expression.ValueList.Count < 2) return false;
                    double from = Double.Parse(condition.Expression.ValueList[0].ToString(), numberFormatInfo),
                           to = Double.Parse(condition.Expression.ValueList[1].ToString(), numberFormatInfo);
                    // The int value is compared against double bounds, so fractional bounds such
                    // as 9.5 to 20.5 include 10 through 20.
                    return (intValue >= from && intValue <= to);
                case OperatorSimple.NotIn:
                    if (condition.Expression.ValueList.Count < 2) return false;
                    from = Double.Parse(condition.Expression.ValueList[0].ToString(), numberFormatInfo);
                    to = Double.Parse(condition.Expression.ValueList[1].ToString(), numberFormatInfo);
                    // NotIn is the exact complement of In on the same two bounds, with both ends
                    // counted as inside.
                    return (intValue < from || intValue > to);
                default:
                    Domain.writeWarning("Unsupported operator : " + expression.Operator +
                                        " detected for condition " + condition +
                                        ", evaluating condition to false");
                    return false;
            }
        }

        /// <summary>
        /// Checks the condition double.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static bool checkConditionDouble(Condition condition, object value)
        {
            // Uses ValueSimple as the threshold for a constant comparison on a double property.
            return checkConditionDouble(condition, value, condition.Expression.ValueSimple);
        }
        /// <summary>
        /// Checks the condition double.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="value">The value.</param>
        /// <param name="conditionValue">The value to compare with.</param>
        /// <returns></returns>
        private static bool checkConditionDouble(Condition condition, object value, object conditionValue)
        {

            NumberFormatInfo numberFormatInfo = new NumberFormatInfo { NumberDecimalSeparator = InputHelper.DecimalSeparator };

            Expression expression = condition.Expression;

            //Check if the value to compare with is a double, or an int that a variable expression compares in double arithmetic
            if (condition.PropertyType != typeof(double) && condition.PropertyType != typeof(int))
                throw new HeurekaModelErrorException("Wrong type supplied for check, expected double, condition: " +
                                                     condition);

            // The threshold stays 0 for In and NotIn, which use the two bounds in ValueList.
            double doubleValue, doubleCondValue = 0;
            try
            {
                // Ints and other convertible values are widened to double; a value or threshold
                // that cannot be converted becomes a model error.
                doubleValue = Convert.ToDouble(value);
                if (expression.Operator != OperatorSimple.In && expression.Operator != OperatorSimple.NotIn)
                    doubleCondValue = Convert.ToDouble(conditionValue);
            }
            catch
            {
                throw new HeurekaModelErrorException("Wrong type in Condition, expected double, condition: " +
                                                     condition);
            }

            switch (expression.Operator)
            {
                case OperatorSimple.Equal:
                case OperatorSimple.EqualPercentage:
                    // Equality is exact, so computed values such as 0.1 + 0.2 do not equal 0.3;
                    // the percentage operators behave like their plain forms here because there is
                    // no species base to scale against.
                    return doubleValue.Equals(doubleCondValue);
                case OperatorSimple.LessThan:
                case OperatorSimple.LessThanPercentage:
                    return doubleValue < doubleCondValue;
                case OperatorSimple.LessThanOrEqual:
                    return doubleValue <= doubleCondValue;
                case OperatorSimple.NotEqual:
                case OperatorSimple.NotEqualPercentage:
                    return !doubleValue.Equals(doubleCondValue);
                case OperatorSimple.GreaterThan:
                case OperatorSimple.GreaterThanPercentage:
                    return doubleValue > doubleCondValue;
                case OperatorSimple.GreaterThanOrEqual:
                    return doubleValue >= doubleCondValue;
                case OperatorSimple.In:
                    // In and NotIn use the first two list entries as inclusive bounds and return
                    // false when fewer than two exist.
                    if (condition.Expression.ValueList.Count < 2) return false;
                    double from = Double.Parse(condition.Expression.ValueList[0].ToString(), numberFormatInfo),
                           to = Double.Parse(condition.Expression.ValueList[1].ToString(), numberFormatInfo);
                    return (doubleValue >= from && doubleValue <= to);
                case OperatorSimple.NotIn:
                    if (condition.Expression.ValueList.Count < 2) return false;
                    from = Double.Parse(condition.Expression.ValueList[0].ToString(), numberFormatInfo);
                    to = Double.Parse(condition.Expression.ValueList[1].ToString(), numberFormatInfo);
                    return (doubleValue < from || doubleValue > to);
                default:
                    Domain.writeWarning("Unsupported operator : " + expression.Operator +
                                        " detected for condition " + condition +
                                        ", evaluating condition to false");
                    return false;
            }
        }



        /// <summary>
        /// Checks the condition species collection.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="value">The value.</param>
        /// <param name="getValueOfProperty"></param>
        /// <returns></returns>
        private static bool checkConditionSpeciesCollection(Condition condition, object value, Func<PropertyInfo, IList<SpeciesGroupCode>, object> getValueOfProperty)
        {
            Expression expr = condition.Expression;
            // For a constant comparison the threshold is ValueSimple; the Variable branch of
            // Evaluate passes a computed double instead.
            return checkConditionSpeciesCollection(condition, value, expr.ValueSimple, getValueOfProperty);
        }

        /// <summary>
        /// Checks the condition species collection.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="value">The value.</param>
        /// <param name="conditionValue">The value to compare with.</param>
        /// <param name="getValueOfProperty">The method to use to get the actual value of the property.</param>
        /// <returns></returns>
        private static bool checkConditionSpeciesCollection(Condition condition, object value, object conditionValue, Func<PropertyInfo, IList<SpeciesGroupCode>, object> getValueOfProperty)
        {
            NumberFormatInfo numberFormatInfo = new NumberFormatInfo { NumberDecimalSeparator = InputHelper.DecimalSeparator };

            Expression expression = condition.Expression;
            Type type = condition.PropertyType;

            // The species chosen on this condition decide which entries of the collection are
            // summed.
            IList<SpeciesGroupCode> selectedSpecies = condition.Species;
            if (type != typeof(SpeciesCollection))
                throw new HeurekaModelErrorException("Wrong type supplied for check, expected SpeciesCollection, condition: " +
                                                     condition);

            // A value of another type throws InvalidCastException on this cast; only a null
            // reference reaches the model error below.
            SpeciesCollection speciesCol = (SpeciesCollection)value;
            if (speciesCol == null)
                throw new HeurekaModelErrorException("Wrong type in Treatment Unit data, expected SpeciesCollection, condition: " + condition);

            double valToCheck = 0;
            // The single-value operators need a boxed double threshold; an int in ValueSimple is
            // rejected as a model error instead of being converted.
            if (expression.Operator != OperatorSimple.In && expression.Operator != OperatorSimple.NotIn)
            {
                if (!(conditionValue is double))
                    throw new HeurekaModelErrorException("Wrong type in Condition, expected double, condition: " +
                                                         condition);
                valToCheck = (double)conditionValue;
            }
            // The sum over the selected species, for example 30 + 20 = 50 for two species; an
            // empty selection gives 0.
            double selectedSum = calculateTotal(selectedSpecies, speciesCol);
            OperatorSimple oper = expression.Operator;
            switch (expression.Operator)
            {
                case OperatorSimple.Equal:
                    // Equality is exact on doubles; a mismatch breaks out to the final false.
                    if (selectedSum.Equals(valToCheck)) return true;
                    break;
                
                
                case OperatorSimple.LessThan:
                    if (selectedSum < valToCheck) return true;
                    break;
                case OperatorSimple.LessThanOrEqual:
                    if (selectedSum <= valToCheck) return true;
                    break;
                
                
                case OperatorSimple.NotEqual:
                    if (!selectedSum.Equals(valToCheck)) return true;
                    break;
                
                
                case OperatorSimple.GreaterThan:
                    if (selectedSum > valToCheck) return true;
                    break;
                case OperatorSimple.GreaterThanOrEqual:
                    if (selectedSum >= valToCheck) return true;
                    break;

                case OperatorSimple.EqualPercentage:
                case OperatorSimple.NotEqualPercentage:
                case OperatorSimple.GreaterThanPercentage:
                case OperatorSimple.LessThanPercentage:
                    //We are receiving a percentage, calculate how much of the total volume this corresponds to
                    List<SpeciesGroupCode> baseSpecies = expression.ValueList.Cast<SpeciesGroupCode>().ToList();

                    //Get the newest SpeciesCollection
                    SpeciesCollection volCol;
                    // With a callback the base collection is fetched again for this property and
                    // the base species; without one, the collection passed in serves as the base.
                    if (getValueOfProperty != null) volCol = (SpeciesCollection)getValueOfProperty(condition.Property, baseSpecies);
                    else volCol = speciesCol;

                    double perc = valToCheck / 100; //Convert percentage value
                    // Example: threshold 25 and a base total of 200 give baseVal 50, so a selected
                    // sum of 60 satisfies GreaterThanPercentage and fails LessThanPercentage.
                    double baseVal = calculateTotal(baseSpecies, volCol) * perc;

                    switch (expression.Operator)
                    {
                        case OperatorSimple.EqualPercentage:
                            if (selectedSum.Equals(baseVal)) return true;
                            break;
                        case OperatorSimple.NotEqualPercentage:
                            if (!selectedSum.Equals(baseVal)) return true;
                            break;
                        case OperatorSimple.GreaterThanPercentage:
                            if (selectedSum > baseVal) return true;
                            break;
                        case OperatorSimple.LessThanPercentage:
                            if (selectedSum < baseVal) return true;
                            break;
                        default:
                            Domain.writeWarning("Unsupported operator : " + expression.Operator +
                                                " detected for condition " + condition +
                                                ", evaluating condition to false");
                            return false;
                    }
                    break;
                case OperatorSimple.In:
                    // In and NotIn treat the first two list entries as inclusive bounds on the
                    // selected sum and return false with fewer than two entries.
                    if (condition.Expression.ValueList.Count < 2) return false;
                    double from = Double.Parse(condition.Expression.ValueList[0].ToString(), numberFormatInfo),
                           to = Double.Parse(condition.Expression.ValueList[1].ToString(), numberFormatInfo);
                    if (selectedSum >= from && selectedSum <= to) return true;
                    break;
                case OperatorSimple.NotIn:
                    if (condition.Expression.ValueList.Count < 2) return false;
                    from = Double.Parse(condition.Expression.ValueList[0].ToString(), numberFormatInfo);
                    to = Double.Parse(condition.Expression.ValueList[1].ToString(), numberFormatInfo);
                    if (selectedSum < from || selectedSum > to) return true;

                    break;
                default:
                    Domain.writeWarning("Unsupported operator : " + expression.Operator +
                                        " detected for condition " + condition +
                                        ", evaluating condition to false");
                    return false;
            }

            // Reached whenever a comparison above does not match.
            return false;
        }

        /// <summary>
        /// Checks the condition generic.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static bool checkConditionIComparable(Condition condition, object value)
        {
            // Used for DateTime properties with ValueSimple as the threshold; the Variable branch
            // of Evaluate passes a year-adjusted DateTime instead.
            return checkConditionIComparable(condition, value, condition.Expression.ValueSimple);
        }

        /// <summary>
        /// Checks the condition generic.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="value">The value.</param>
        /// <param name="conditionValue">The value to compare with.</param>
        /// <returns></returns>
        private static bool checkConditionIComparable(Condition condition, object value, object conditionValue)
        {
            NumberFormatInfo numberFormatInfo = new NumberFormatInfo { NumberDecimalSeparator = InputHelper.DecimalSeparator };

            Expression expression = condition.Expression;

            //Check if the property type is comparable
            Type type = condition.PropertyType;
            // Every type accepted by initializePropertyType implements IComparable, so this guards
            // against other callers.
            if (!typeof(IComparable).IsAssignableFrom(type))
                throw new HeurekaModelErrorException("Wrong type supplied for check, expected IComparable, condition: " +
                                                     condition);

            IComparable iCompValue;
            IComparable iCompCondValue = null;
            try
            {
                // A value or threshold that is not IComparable fails the cast and is reported as a
                // model error.
                iCompValue = (IComparable)value;
                if (expression.Operator != OperatorSimple.In && expression.Operator != OperatorSimple.NotIn)
                    iCompCondValue = (IComparable)conditionValue;
            }
            catch
            {
                throw new HeurekaModelErrorException("Wrong type in Condition, expected IComparable, condition: " +
                                                     condition);
            }

            switch (expression.Operator)
            {
                case OperatorSimple.Equal:
                    // CompareTo on a DateTime throws ArgumentException if the threshold is of
                    // another type, which is not turned into a model error.
                    if (iCompValue.CompareTo(iCompCondValue) == 0) return true;
                    break;
                
                
                case OperatorSimple.LessThan:
                    if (iCompValue.CompareTo(iCompCondValue) < 0) return true;
                    break;
                case OperatorSimple.LessThanOrEqual:
                    if (iCompValue.CompareTo(iCompCondValue) <= 0) return true;
                    break;
                
                
                case OperatorSimple.NotEqual:
                    if (iCompValue.CompareTo(iCompCondValue) != 0) return true;
                    break;
                
                
                case OperatorSimple.GreaterThan:
                    if (iCompValue.CompareTo(iCompCondValue) > 0) return true;
                    break;
                case OperatorSimple.GreaterThanOrEqual:
                    if (iCompValue.CompareTo(iCompCondValue) >= 0) return true;
                    break;
                
                
                case OperatorSimple.In:
                    if (condition.Expression.ValueList.Count < 2) return false;
                    // Range bounds are turned into text and converted back to the runtime type of
                    // the value, so they compare like with like; the number format only affects
                    // numeric types.
                    object from = Convert.ChangeType(condition.Expression.ValueList[0].ToString(), value.GetType(), numberFormatInfo),
                           to =
                               Convert.ChangeType(condition.Expression.ValueList[1].ToString(), value.GetType(),
                                                  numberFormatInfo);
                    // Both bounds are inclusive; NotIn below is the exact complement.
                    return (iCompValue.CompareTo(from) >= 0 && iCompValue.CompareTo(to) <= 0);
                case OperatorSimple.NotIn:
                    if (condition.Expression.ValueList.Count < 2) return false;
                    from = Convert.ChangeType(condition.Expression.ValueList[0].ToString(), value.GetType(), numberFormatInfo);
                    to = Convert.ChangeType(condition.Expression.ValueList[1].ToString(), value.GetType(), numberFormatInfo);
                    return (iCompValue.CompareTo(from) < 0 || iCompValue.CompareTo(to) > 0);
                default:
                    Domain.writeWarning("Unsupported operator : " + expression.Operator +
                                        " detected for condition " + condition +
                                        ", evaluating condition to false");
                    return false;
            }

            // Reached whenever a single-value comparison above does not match.
            return false;
        }

        /// <summary>
        /// Calculates the total of the selected species
        /// </summary>
        /// <param name="selected">The selected.</param>
        /// <param name="col">The col.</param>
        /// <returns></returns>
        private static double calculateTotal(IList<SpeciesGroupCode> selected, SpeciesCollection col)
        {
            // Adds the collection's amount for each selected code; an empty selection sums to 0,
            // and a code listed twice is counted twice.
            return selected.Sum(code => col[code]);
        }

        /// <summary>
        /// Fetches the comparison value for a Variable expression through the caller's callback and
        /// reports whether a null result is allowed.
        /// </summary>
        private object getValueOfExpressionProperty(Func<PropertyInfo, IList<SpeciesGroupCode>, object> getValueOfProperty, out bool nullable)
        {
            // Only a Nullable<T> declared type marks the other property as nullable; a string
            // property does not.
            nullable = false;
            if (Expression.ExpressionType == ExpressionType.Variable)
            {
                Type type = Expression.ValueProperty.Property.PropertyType;
                if (type.IsGenericType)
                {
                    var genericTypeDef = type.GetGenericTypeDefinition();
                    if (genericTypeDef == typeof(Nullable<>))
                    {
                        nullable = true;
                    }
                }
                

                // The callback receives the other property together with the species attached to
                // that side of the expression.
                Object o = getValueOfProperty(Expression.ValueProperty.Property, Expression.ValueProperty.Species);
                if (o is SpeciesCollection)
                {
                    // A SpeciesCollection result is reduced to the total of the other side's
                    // species, so Evaluate always receives a number for it.
                    return calculateTotal(Expression.ValueProperty.Species, o as SpeciesCollection);
                }
                return o;
            }
            // Non-variable expressions have no other property to read and yield null; Evaluate
            // only calls this for Variable expressions.
            return null;
        }
        #endregion

        #region ISerializable Members
        /// <summary>
        /// Gets the object data.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The version entry is stored outside the writer's stream so the deserializing
            // constructor can choose a layout before reading anything else.
            info.AddValue("Version", Version);
            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                // The property is saved as its name followed by its declaring type's name, which
                // the reader resolves back through Type.GetType and GetProperty.
                writer.Write(_property.Name);
                writer.Write(_property.DeclaringType?.ToString() ?? "");
                writer.WriteObject(_expression);
                // The flag is written before the species block, in the order the deserializing
                // constructor reads it.
                writer.Write(_species != null);
                if (_species != null)
                {
                    writer.Write(_species.Count);
                    foreach (SpeciesGroupCode species in _species) writer.Write((int)species);
                }

                // The guid is written last; the reader creates a new guid when the stream ends
                // before this field.
                writer.Write(_guid);

                // The whole binary stream is stored into the SerializationInfo as one entry.
                writer.AddToInfo(info);
            }
        }
        #endregion
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>The clone.</returns>
        object ICloneable.Clone()
        {
            // Returns the typed clone, so the copy gets its own species list and expression just
            // as with a direct Clone call.
            return Clone();
        }

        /// <summary>
        /// Returns unambigous string representation of current object
        /// </summary>
        /// <returns>The string correpolding to the condition</returns>
        public override string ToString()
        {
            // Returns the cached name built by UpdateName; this is the text used when a condition
            // is concatenated into the error and warning messages above.
            return _name;
        }


        /// <summary> Needed to allow trimming of chars which are not actual whitespace </summary>
        private static readonly char[] TrimChars = new[] { ' ', '\'', '"' };
        

       
    }
}
