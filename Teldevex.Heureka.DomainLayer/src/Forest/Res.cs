/*
 * Describes one result variable as a reflected property, a result type (before, after or
 * treatment) and a list of species groups, and builds display strings and a qualified variable
 * name from them. Instances come from CreateResultProperty, which looks the property up by name
 * (habitat data through DynamicObjectHelper), or from the constructors, which copy the species and
 * cache the declaring type's TreatmentUnitResultAttribute. GetObjectData and the private
 * deserializing constructor must write and read fields in the same order under VERSION. A property
 * that cannot be resolved on read leaves Property null, and ResultPropertyCollection removes such
 * items in its deserialization callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.Reflection;
using Teldevex.Heureka.BaseLayer.Script;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.HabitatModel.DynamicObject;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    [Serializable]
    public class ResultProperty : ISerializable, ICloneable, System.Runtime.Serialization.IDeserializationCallback
    {
        /// <summary>
        /// Null only when deserialization could not resolve the stored property; the public
        /// constructors reject a null property.
        /// </summary>
        PropertyInfo _property = null;

        /// <summary>
        /// Order is kept for display, but Equals ignores it. It stays null after deserialization
        /// when the stream recorded no species list.
        /// </summary>
        List<SpeciesGroupCode> _species = null;
        /// <summary>
        /// Only the After value changes display text (an " After" suffix in ToStringShort).
        /// </summary>
        TreatmentUnitResultType _treatmentUnitResultType = TreatmentUnitResultType.Before;
        /// <summary>
        /// TreatmentUnitResultAttribute of the property's declaring type, looked up once when
        /// Property is known, or null when that type has none.
        /// </summary>
        TreatmentUnitResultAttribute _treatmentUnitResult = null;
        /// <summary>
        /// Filled only by deserialization, so an unresolved variable can still be named in
        /// ToString; the constructors here leave it null.
        /// </summary>
        string _propertyName;

        public PropertyInfo Property
        {
            get
            {
                return _property;
            }
            internal set
            {
                _property = value;
            }
        }
        public string PropertyName
        {
            get
            {
                return _propertyName;
            }
            internal set
            {
                _propertyName = value;
            }
        }

        public IList<SpeciesGroupCode> Species
        {
            get
            {
                return _species;
            }
        }

        public string Unit
        {
            get
            {
                // Returns an empty string rather than null when the property has no UnitAttribute.
                UnitAttribute ua = UnitAttribute.Get(_property);
                if (ua != null)
                {
                    return ua.Description;
                }
                return "";
            }
        }

        /// <summary>
        /// Gets a value indicating whether default values can be set for a variable
        /// </summary>
        public bool DefaultValueAllowed
        {
            get
            {
                // Requires a resolved Property. Nullable types are unwrapped first, so int? and
                // double? count as int and double, while string gives false.
                Type pt = _property.PropertyType;
                Type nullet = Nullable.GetUnderlyingType(pt);
                if (nullet != null)
                {
                    pt = nullet;
                }
                return pt == typeof(double) ||
                  pt == typeof(SpeciesCollection) ||
                  pt == typeof(int) ||
                  pt.IsEnum;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the number of decimals allowed is fixed
        /// </summary>
        public bool NumberOfDecimalsAllowed
        {
            get
            {
                return _property.PropertyType.ConvertNullableToUnderlyingType() == typeof(double);
            }
        }

        public bool HasRows
        {
            get
            {
                // Both flags come from the declaring type's attribute and are false when that type
                // has none.
                return (_treatmentUnitResult != null) && _treatmentUnitResult.MultipleResultRows;
            }
        }

        public bool SingleResult
        {
            get
            {
                return (_treatmentUnitResult != null) && _treatmentUnitResult.SingleResult;
            }
        }

        public TreatmentUnitResultType TreatmentUnitResultType
        {
            get
            {
                return _treatmentUnitResultType;
            }
        }

        public TreatmentUnitResultAttribute TreatmentUnitResult
        {
            get
            {
                return _treatmentUnitResult;
            }
        }

        public string[] VariableNameComponents
        {
            get
            {
                if (_property == null)
                {
                    return null;
                }

                // A null or empty species list yields two components; any species adds a third.
                bool isSpeciesDependent = (_species != null && _species.Count > 0);
                string[] components = new string[2 + (isSpeciesDependent ? 1 : 0)];

                Type resultSource = _property.DeclaringType;
                // The first component is the result source's label: the
                // TreatmentUnitResultAttribute description, else its DescriptionAttribute, else
                // the bare type name.
                TreatmentUnitResultAttribute tuAttributes = (TreatmentUnitResultAttribute)System.Attribute.GetCustomAttribute(resultSource, typeof(TreatmentUnitResultAttribute));
                if (tuAttributes != null)
                {
                    components[0] = tuAttributes.Description;
                }
                else
                {
                    DescriptionAttribute da = (DescriptionAttribute)System.Attribute.GetCustomAttribute(resultSource, typeof(DescriptionAttribute));
                    components[0] = (da == null) ? resultSource.Name : da.Description;
                }
                // Species are left out here because they get their own component below.
                components[1] = ToStringShort(false);
                if (isSpeciesDependent)
                {
                    StringBuilder speciesString = new StringBuilder();
                    bool first = true;
                    foreach (SpeciesGroupCode s in _species)
                    {
                        if (!first)
                        {
                            speciesString.Append(", ");
                        }
                        // Appends the enum's name, not its number, unlike SpeciesString.
                        speciesString.Append(s);
                        first = false;
                    }
                    components[2] = speciesString.ToString();
                }
                return components;
            }
        }

        protected internal ResultProperty()
        {
        }

        public static ResultProperty CreateResultProperty(Type type, string propertyName, params SpeciesGroupCode[] species)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }


            PropertyInfo property = null;
            // Any type whose simple name is HabitatData is routed to the dynamic property lookup,
            // whatever its namespace.
            if (type == typeof(HabitatModel.HabitatData) || type.Name == "HabitatData")
            {
                property = DynamicObjectHelper.GetPropertyInfo(typeof(HabitatModel.HabitatData), propertyName);
            }
            else
            {
                property = type.GetProperty(propertyName);
            }

            if (property == null)
            {
                throw new ArgumentException("Given property name does not exist for the supplied type", "propertyName");
            }

            // The attribute is read from the supplied type, not from the property's declaring
            // type. Before is chosen only when that attribute exists and TreatmentResult is false;
            // a missing attribute or TreatmentResult true gives Treatment.
            TreatmentUnitResultAttribute tuAttributes = (TreatmentUnitResultAttribute)(System.Attribute.GetCustomAttribute(type, typeof(TreatmentUnitResultAttribute)));
            TreatmentUnitResultType rt = (tuAttributes != null) && !tuAttributes.TreatmentResult ? TreatmentUnitResultType.Before : TreatmentUnitResultType.Treatment;
            return new ResultProperty(property, rt, species);
        }

        public ResultProperty(PropertyInfo property, TreatmentUnitResultType resultType, params SpeciesGroupCode[] species)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            // Copies the species into a new list, so later changes to the caller's array are not
            // seen. A null array throws here, because List's constructor rejects null.
            _species = new List<SpeciesGroupCode>(species);
            Property = property;
            _treatmentUnitResultType = resultType;
            _treatmentUnitResult = (TreatmentUnitResultAttribute)System.Attribute.GetCustomAttribute(_property.DeclaringType, typeof(TreatmentUnitResultAttribute));
        }

        public ResultProperty(PropertyInfo property, TreatmentUnitResultType resultType, IList<SpeciesGroupCode> species)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            // Copies the list in the same way as the array overload; Clone relies on this to give
            // the copy its own species list.
            _species = new List<SpeciesGroupCode>(species);
            Property = property;
            _treatmentUnitResultType = resultType;
            _treatmentUnitResult = (TreatmentUnitResultAttribute)System.Attribute.GetCustomAttribute(_property.DeclaringType, typeof(TreatmentUnitResultAttribute));
        }

        private ResultProperty(SerializationInfo info, StreamingContext context)
        {
            // Any stored version other than VERSION is rejected before anything else is read.
            int version = info.GetInt32("Version");
            if (version != VERSION)
            {
                throw new InvalidOperationException("Unexpected version of ResultProperty");
            }

            using (SerializationReader sr = SerializationReader.GetReader(info))
            {
                _treatmentUnitResultType = (TreatmentUnitResultType)sr.ReadInt32();
                bool hasProperty = sr.ReadBoolean();
                if (hasProperty)
                {
                    // GetObjectData writes the declaring type's full name first and the property's
                    // type second. So pType holds the declaring type and declType the property's
                    // type, and GetProperty below matches the name on the declaring type with
                    // declType as its return type.
                    string propertyType = sr.ReadString();
                    string parentType = sr.ReadString();
                    // These names carry no assembly, and a null resolver is passed. A type that
                    // cannot be found gives null, which skips the lookup and leaves Property null.
                    Type pType = Type.GetType(propertyType, null, null);
                    Type declType = Type.GetType(parentType, null, null);
                    // Read whether or not the types resolved, so the reader stays aligned with the
                    // fields that follow and the name remains available for "Missing Variable"
                    // text.
                    PropertyName = sr.ReadString();
                    if ((pType != null) && (declType != null))
                    {
                        if (pType.Name == "HabitatData")
                        {
                            Property = DynamicObjectHelper.GetPropertyInfo(typeof(HabitatModel.HabitatData), PropertyName);
                        }
                        else
                        {
                            Property = pType.GetProperty(PropertyName, declType);
                        }
                        if (_property == null)
                        {
                            // check if name has been changed
                            Property = getPropertyRenamed(pType, PropertyName, declType);
                        }
                        // Corrects the stored result type against the declaring type's current
                        // attribute once a property is found.
                        fixTreatmentUnitResultType();
                    }
                }

                bool hasSpecies = sr.ReadBoolean();
                if (hasSpecies)
                {
                    _species = new List<SpeciesGroupCode>();
                    int sc = sr.ReadInt32();
                    for (int i = 0; i < sc; ++i)
                    {
                        // Species are stored as their integer values and cast back, so changing
                        // enum numbering changes which species an old stream restores.
                        _species.Add((SpeciesGroupCode)sr.ReadInt32());
                    }
                }
            }

            if (_property != null)
            {
                // Cached only when a property was found; otherwise HasRows and SingleResult report
                // false.
                _treatmentUnitResult = (TreatmentUnitResultAttribute)System.Attribute.GetCustomAttribute(_property.DeclaringType, typeof(TreatmentUnitResultAttribute));
            }
        }

        /// <summary>
        /// Looks for an entry-assembly reference with the same simple name and loads it by its full
        /// name; returns null when none matches.
        /// </summary>
        Assembly resolveAssembly(System.Reflection.AssemblyName assemblyName)
        {
            var refs = System.Reflection.Assembly.GetEntryAssembly().GetReferencedAssemblies();
            foreach (AssemblyName r in refs)
            {
                if (assemblyName.Name.Equals(r.Name))
                {
                    return System.Reflection.Assembly.Load(r.FullName);
                }
            }
            return null;
        }

        /// <summary>
        /// Forces Treatment when the declaring type has no TreatmentUnitResultAttribute or its
        /// TreatmentResult is true; otherwise the deserialized value is kept.
        /// </summary>
        void fixTreatmentUnitResultType()
        {
            if (Property != null)
            {
                TreatmentUnitResultAttribute tua = Property.DeclaringType.GetCustomAttribute<TreatmentUnitResultAttribute>();
                if (tua == null || tua.TreatmentResult)
                {
                    _treatmentUnitResultType = TreatmentUnitResultType.Treatment;
                }
            }
        }

        /// <summary>
        /// Maps variables whose declaring type changed. ForestDomainData.ForestDomain becomes
        /// TreatmentUnit.ForestDomainNo, and AlternativeSummaryData.IsSetAside becomes
        /// TreatmentUnit.IsSetAside. In both cases the return type must still match propertyType.
        /// Any other name is looked up on propertyType itself.
        /// </summary>
        PropertyInfo getPropertyRenamed(Type oldType, string propertyName, Type propertyType)
        {
            Type newType = propertyType;
            String newPropertyName = propertyName;

            // ForestDomainData ForestDomain -> TreatmentUnit ForestDomainNo
            if (oldType.Name == "ForestDomainData" && propertyName == "ForestDomain")
            {
                newType = typeof(TreatmentUnit);
                newPropertyName = "ForestDomainNo";
            }

            if (oldType.Name == "AlternativeSummaryData" && propertyName == "IsSetAside")
            {
                newType = typeof(TreatmentUnit);
            }

            if (newType != null)
            {
                return newType.GetProperty(newPropertyName, propertyType);
            }
            return null;
        }

        public override bool Equals(object obj)
        {
            ResultProperty rp = obj as ResultProperty;
            if (rp == null)
            {
                return false;
            }

            // Null properties never compare equal: a null here against a set property fails at
            // once, and two null properties give false through the null-conditional below.
            if (rp._property == null && _property != null)
            {
                return false;
            }
            bool propEquals = rp._property?.Equals(_property) ?? false;
            if (!rp._treatmentUnitResultType.Equals(_treatmentUnitResultType) || !propEquals)
            {
                return false;
            }

            if (rp._species == null && _species != null)
            {
                return false;
            }
            // Species are compared by count and membership, so [A, B] equals [B, A].
            if (!rp._species.Count.Equals(_species.Count))
            {
                return false;
            }
            foreach (SpeciesGroupCode sp in rp._species)
            {
                if (!_species.Contains(sp))
                {
                    return false;
                }
            }
            return true;
        }

        public string SpeciesString()
        {
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (SpeciesGroupCode s in _species)
            {
                if (!first)
                {
                    sb.Append(",");
                }
                sb.Append((int)s);
                first = false;
            }
            return sb.ToString();
        }
        public static SpeciesGroupCode[] FromSpeciesString(string speciesString)
        {
            string[] arr = speciesString.Split(',');
            List<SpeciesGroupCode> retVal = new List<SpeciesGroupCode>();
            foreach (string s in arr)
            {
                // int.TryParse skips entries that are not integers, accepting surrounding spaces.
                // Values outside 0 to SpeciesCollection.Keys.Length minus one are dropped as well.
                // An empty string gives an empty array.
                if (int.TryParse(s, out int i))
                {
                    if (i >= 0 && i < SpeciesCollection.Keys.Length)
                    {
                        retVal.Add((SpeciesGroupCode)i);
                    }
                }
            }
            return retVal.ToArray();
        }

        public override int GetHashCode()
        {
            // Species are left out of the hash, so instances that differ only in species share a
            // hash, while equal instances still hash alike.
            return (_property?.GetHashCode() ?? 0) ^ _treatmentUnitResultType.GetHashCode();
        }

        public override string ToString()
        {
            StringBuilder retVal = new StringBuilder();
            if (_property == null)
            {
                // Unresolved variables show the serialized name instead of throwing.
                return "Missing Variable: " + PropertyName;
            }
            Type t = _property.DeclaringType;
            TreatmentUnitResultAttribute tuAttributes = (TreatmentUnitResultAttribute)System.Attribute.GetCustomAttribute(t, typeof(TreatmentUnitResultAttribute));
            if (tuAttributes != null)
            {
                retVal.Append(tuAttributes.Description);
            }
            else
            {
                DescriptionAttribute da = (DescriptionAttribute)System.Attribute.GetCustomAttribute(t, typeof(DescriptionAttribute));
                retVal.Append((da == null) ? t.Name : da.Description);
            }
            retVal.Append(".");
            // Produces "Source.Short", with species included through the default argument.
            retVal.Append(ToStringShort());
            return retVal.ToString();
        }
        public string ToStringShort(bool includeSpecies = true)
        {
            StringBuilder retVal = new StringBuilder();
            if (_property != null)
            {
                // DisplayNameShortAttribute takes priority over DisplayNameAttribute, and the raw
                // property name is the last fallback.
                DisplayNameShortAttribute ds = (DisplayNameShortAttribute)System.Attribute.GetCustomAttribute(_property, typeof(DisplayNameShortAttribute));
                DisplayNameAttribute dn = (DisplayNameAttribute)System.Attribute.GetCustomAttribute(_property, typeof(DisplayNameAttribute));
                if (ds != null)
                {
                    retVal.Append(ds.Description);
                }
                else if (dn != null)
                {
                    retVal.Append(dn.DisplayName);
                }
                else
                {
                    retVal.Append(_property.Name);
                }
            }
            if (_treatmentUnitResultType == TreatmentUnitResultType.After)
            {
                retVal.Append(" After");
            }
            if (includeSpecies)
            {
                bool first = true;
                // With two species this gives "Name [first, second]". No brackets are added when
                // the list is empty.
                foreach (SpeciesGroupCode ss in _species)
                {
                    if (first)
                    {
                        retVal.Append(" [");
                    }
                    else
                    {
                        retVal.Append(", ");
                    }
                    retVal.Append(ss);
                    first = false;
                }
                if (!first)
                {
                    retVal.Append("]");
                }
            }
            return retVal.ToString();
        }

        public string ToVariableString()
        {
            if (_property == null)
            {
                return "Missing Variable: " + PropertyName;
            }
            // Built from the two or three VariableNameComponents parts.
            return Utilities.QualifiedNameFromComponents(VariableNameComponents);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The version goes in as its own entry so the reader can check it before reading the
            // writer's payload.
            info.AddValue("Version", VERSION);
            using (SerializationWriter w = SerializationWriter.GetWriter())
            {
                w.Write((int)_treatmentUnitResultType);
                w.Write(_property != null);
                if (_property != null)
                {
                    // The order here is declaring type, property type, then name. The
                    // deserializing constructor reads in the same order, so either both must
                    // change or neither.
                    w.Write(_property.DeclaringType.FullName);
                    w.Write(_property.PropertyType.FullName);
                    w.Write(_property.Name);
                }

                // A presence flag lets a null species list survive the round trip as null instead
                // of becoming an empty list.
                w.Write(_species != null);
                if (_species != null)
                {
                    w.Write(_species.Count);
                    foreach (SpeciesGroupCode sc in _species)
                    {
                        w.Write((int)sc);
                    }
                }
                w.AddToInfo(info);
            }
        }

        public object Clone()
        {
            // Passes only property, result type and species. PropertyName is not carried over, and
            // the attribute is looked up again from the property.
            return new ResultProperty(_property, _treatmentUnitResultType, _species);
        }

        public void OnDeserialization(object sender)
        {
        }

        /// <summary>
        /// Written by GetObjectData and required to match exactly on read.
        /// </summary>
        const int VERSION = 1;
    }

    [Serializable]
    public sealed class ResultPropertyCollection : List<ResultProperty>, ISerializable, IDeserializationCallback
    {
        public ResultPropertyCollection() : base()
        {
        }
        public ResultPropertyCollection(IEnumerable<ResultProperty> properties) : base()
        {
            AddRange(properties);
        }
        private ResultPropertyCollection(SerializationInfo info, StreamingContext context)
        {
            // Items are stored as Count plus entries named "Item0", "Item1" and so on, matching
            // GetObjectData.
            int n = info.GetInt32("Count");
            for (int i = 0; i < n; ++i)
            {
                Add((ResultProperty)info.GetValue("Item" + i, typeof(ResultProperty)));
            }
        }

        #region ISerializable Members
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Count", Count);
            for (int i = 0; i < Count; ++i)
            {
                info.AddValue("Item" + i, this[i]);
            }
        }

        /// <summary>
        /// Runs after the whole object graph is deserialized. It then drops items whose property
        /// could not be resolved, walking backwards so that RemoveAt does not shift indices not yet
        /// visited.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            for (int i = Count - 1; i >= 0; --i)
            {
                if (this[i].Property == null)
                {
                    RemoveAt(i);
                }
            }
        }
        #endregion
    }
}
