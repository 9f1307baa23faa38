/*
 * Holds the left-hand side of a condition in two forms built from one parse. One is a portable
 * format string whose {n} slots are filled from Placeholders; the other is an SQL format string
 * tied to a list of result properties. Instances come from expression text, from a single result
 * property, or from serialized data written as version 1. Type is derived on every read by
 * promoting the types of the result properties and then of the placeholders, giving null where
 * they do not mix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.Reflection;
using Teldevex.Heureka.BaseLayer.Script;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.Forest {
  [Serializable]
  public class ConditionLHSExpression : ISerializable {
    /// <summary>
    /// The one slot that the single property fills in the SQL form.
    /// </summary>
    private const string _singleVariableExpression = "{0}";

    #region Properties
    public string Expression { get; private set; }

    private IList<object> _placeholders;
    public IList<object> Placeholders {
      get {
        return _placeholders;
      }
    }

    public string SQLFormatExpression { get; private set; }

    public Type Type {
      get {
        return typeForExpression();
      }
    }

    private IList<ResultProperty> _resultProperties;
    public IList<ResultProperty> ResultProperties {
      get {
        return _resultProperties;
      }
    }
    #endregion

    /// <summary>
    /// Leaves Expression, Placeholders and SQLFormatExpression null.
    /// </summary>
    public ConditionLHSExpression() {
      _resultProperties = new List<ResultProperty>();
    }

    public ConditionLHSExpression(string expression, ResultCollection variables) {
      // The same syntax tree feeds both builders, so the portable and SQL forms describe one
      // expression.
      Parser.SyntaxTree tree = Parser.Parse(Lexer.Tokenize(expression));
      Expression = PortableExpressionBuilder.Build(tree, variables, out _placeholders);
      SQLFormatExpression = SQLExpressionBuilder.Build(tree, variables, out _resultProperties);
    }

    public ConditionLHSExpression(ResultProperty resultProperty) {
      Expression = resultProperty.ToVariableString();
      _placeholders = new List<object>();
      SQLFormatExpression = _singleVariableExpression;
      _resultProperties = new List<ResultProperty>();
      ResultProperties.Add(resultProperty);
    }

    /// <summary>
    /// Data without a Version entry, or with a version below 1, produces an empty expression with
    /// empty lists.
    /// </summary>
    public ConditionLHSExpression(SerializationInfo info, StreamingContext context) {
      int version;
      if (!info.TryGetValue<int>("Version", out version)) {
        version = 0;
      }
      if (version >= 1) {
        Expression = info.GetString("Expression");
        _placeholders = info.GetCollection<object>("Placeholders");
        SQLFormatExpression = info.GetString("SQLFormatExpression");
        _resultProperties = info.GetCollection<ResultProperty>("ResultProperties");
      } else {
        Expression = "";
        _placeholders = new List<object>();
        SQLFormatExpression = "";
        _resultProperties = new List<ResultProperty>();
      }
    }

    private string placeholderToString(object obj) {
      if (obj is ResultProperty) {
        return ((ResultProperty)obj).ToVariableString();
      } else {
        return obj.ToString();
      }
    }

    /// <summary>
    /// Expands the slots for display. For example, "{0} * 2" with one ResultProperty placeholder
    /// becomes that property's variable string followed by " * 2".
    /// </summary>
    public override string ToString() {
      string expression = Expression;
      object[] placeholders = Placeholders.Select(placeholder => placeholderToString(placeholder)).ToArray();
      return string.Format(expression, placeholders);
    }

    /// <summary>
    /// Compares only the portable form and the placeholders; the SQL form and result properties are
    /// ignored, which matches GetHashCode.
    /// </summary>
    public override bool Equals(object obj) {
      if (obj is ConditionLHSExpression) {
        ConditionLHSExpression otherExpression = (ConditionLHSExpression)obj;
        return Expression.Equals(otherExpression.Expression) && Placeholders.SequenceEqual(otherExpression.Placeholders);
      } else {
        return false;
      }
    }

    public override int GetHashCode() {
      CompositeHash hash = new CompositeHash();
      hash.AddHashCode(Expression.GetHashCode());
      if (Placeholders != null) {
        foreach (Object obj in Placeholders) {
          hash.AddHashCode(obj.GetHashCode());
        }
      }
      return hash.GetHashCode();
    }

    /// <summary>
    /// Stops at the first null from promotion. An int property followed by a double property gives
    /// double, while an int property followed by an enum placeholder gives null.
    /// </summary>
    private Type typeForExpression() {
      Type type = null;
      // 1. Investigate type of all result properties
      foreach (ResultProperty resultProperty in ResultProperties) {
        Type resultPropertyType = getType(resultProperty);
        type = typePromotion(type, resultPropertyType);
        if (type == null) {
          return null;
        }
      }

      // 2. Investigate type of the placeholdres
      foreach (Object obj in Placeholders) {
        Type objType = obj.GetType();
        type = typePromotion(type, objType);
        if (type == null) {
          return null;
        }
      }
      return type;
    }

    /// <summary>
    /// When there is no previous type, the next type is taken. An int after an enum, a double or
    /// species collection after an enum, any enum after something, or a bool after something gives
    /// null. A double after an int, and a SpeciesCollection after an int or double, take the next
    /// type. Any other pair keeps the previous type, so double followed by int stays double.
    /// </summary>
    private static Type typePromotion(Type previous, Type next) {
      if (previous == null)
        return next;
      // Only nessesary to check on integer, double, species and enums
      if (next == typeof(System.Int32)) {
        // Enums have no addition or multiplication
        if (previous.IsEnum) {
          return null; // Implict conversion not allowed
        }
      } else if (next == typeof(System.Double)) {
        if (previous == typeof(System.Int32)) {
          return next; // Do not promote anything else, result is a double
        } else if (previous.IsEnum) {
          return null; // Implict conversion not allowed
        }
      } else if (next == typeof(SpeciesCollection)) {
        if (previous == typeof(int) || previous == typeof(double)) {
          return next;
        } else if (previous.IsEnum) {
          // enums have no addidtion or multiplication
          return null;
        }
      } else if (next.IsEnum) {
        if (previous != null) {
          return null;
        }
      } else if (next == typeof(System.Boolean) && previous != null) {
        return null;
      }
      return previous;
    }

    private static Type getType(ResultProperty property) {
      if (property == null || property.Property == null) {
        return null;
      }
      // Nullable property types pass through ConvertNullableToUnderlyingType before promotion.
      return property.Property.PropertyType.ConvertNullableToUnderlyingType();
    }

    /// <summary>
    /// Writes Version 1, the layout the serialization constructor reads back.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("Version", 1);
      info.AddValue("Expression", Expression);
      info.AddCollection("Placeholders", _placeholders);
      info.AddValue("SQLFormatExpression", SQLFormatExpression);
      info.AddCollection("ResultProperties", _resultProperties);
    }
  }
}
