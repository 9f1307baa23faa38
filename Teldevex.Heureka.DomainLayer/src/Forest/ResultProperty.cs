/*
 * Wraps one reflected property of a result class, with an optional list of species groups and a
 * TreatmentUnitResultType, as a variable that results and rules can refer to. Public constructors
 * and CreateResultProperty resolve the PropertyInfo straight away. Deserialization instead
 * rebuilds it from type and property names and may leave it null, keeping only PropertyName. The
 * class-level TreatmentUnitResultAttribute of the declaring type drives HasRows, SingleResult and
 * the label parts that ToString, ToStringShort, VariableNameComponents and ToVariableString build.
 * GetObjectData and the private deserialization constructor must write and read the same fields in
 * the same order under version 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Runtime.Serialization;
using System.ComponentModel;

using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Reflection;
using Teldevex.Heureka.DomainLayer.HabitatModel.DynamicObject;
using Teldevex.Heureka.BaseLayer.Script;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Something to link a property to the result
    /// </summary>
    [Serializable]
    public class ResultProperty : ISerializable, ICloneable, IDeserializationCallback
    {
        #region Properties
        /// <summary>
        /// Null only when deserialization could not resolve the stored names; members that
        /// dereference it without a check assume a resolved property.
        /// </summary>
        private PropertyInfo _property;
        /// <summary>
        /// Owned by this instance: both public constructors copy the caller's species into a new
        /// list, while deserialization leaves it null when the stream holds no species.
        /// </summary>
        private List<SpeciesGroupCode> _species;
        /// <summary>
        /// Only the deserialization constructor fills this here; the public constructors leave it
        /// null.
        /// </summary>
        private string _propertyName;

        /// <summary>
        /// Reflects the property (Read-Only)
        /// </summary>
        public PropertyInfo Property
        {
            get => _property;
            internal set => _property = value; 
        }

        /// <summary>
        /// The name of the property, also kept when the property could not be resolved during deserialization
        /// </summary>
        public string PropertyName
        {
            get => _propertyName;
            internal set => _propertyName = value;
        }

        /// <summary>
        /// The species that this result property applies to (Read-Only)
        /// </summary>
        public IList<SpeciesGroupCode> Species => _species;

        /// <summary>
        /// The unit for this Result Property, derived from the PropertyInfo model (Read-Only)
        /// </summary>
        public string Unit => UnitAttribute.Get(_property)?.Description ?? string.Empty;

        /// <summary>
        /// Signifies if it is allowed to define a default value for this result property (Read-Only)
        /// </summary>
        public bool DefaultValueAllowed
        {
            // Requires a resolved Property; a Nullable wrapper is removed first, so int? and
            // double? count the same as int and double.
            get
            {
                Type type = _property.PropertyType;
                type = Nullable.GetUnderlyingType(type) ?? type;

                return type == typeof(double) || type == typeof(SpeciesCollection) || type == typeof(int) || type.IsEnum;
            }
        }

        /// <summary>
        /// True only for a double-typed property, compared after ConvertNullableToUnderlyingType,
        /// so int or enum properties allow a default value but no decimals.
        /// </summary>
        public bool NumberOfDecimalsAllowed => _property.PropertyType.ConvertNullableToUnderlyingType() == typeof(double);

        /// <summary>
        /// Does the result involve multiple rows per treatment unit (Read-Only)
        /// </summary>
        public bool HasRows => TreatmentUnitResult?.MultipleResultRows == true;

        /// <summary>
        /// How the result for this property is supposed to be computed
        /// </summary>
        public TreatmentUnitResultType TreatmentUnitResultType { get; private set; }

        /// <summary>
        /// The TreatmentUnitResult attribute that was set on the declaring class
        /// </summary>
        public TreatmentUnitResultAttribute TreatmentUnitResult { get; }

        /// <summary>
        /// Does this Result property only give one result for a stand (Read-Only)
        /// </summary>
        public bool SingleResult => TreatmentUnitResult?.SingleResult == true;

        /// <summary>
        /// Multiple name components for this ResultProperty to human comprehend the context (Read-Only)
        /// </summary>
        public string[] VariableNameComponents
        {
            // Returns two entries, a class label and the short name without species, plus a third
            // with the species names when any are set. For example, two species give three
            // entries, the last being "first, second" with a comma and space between the enum
            // names.
            get
            {
                // We have no reference and can not make a name
                if (_property == null)
                    return null;

                bool hasSpecies = _species != null && _species.Count > 0;
                string[] components = new string[2 + (hasSpecies ? 1 : 0)];

                Type declaringType = _property.DeclaringType;
                TreatmentUnitResultAttribute declaringAttribute = declaringType?.GetCustomAttribute<TreatmentUnitResultAttribute>();

                // The attribute's Description wins; without it the class DescriptionAttribute is
                // used, then the plain class name, which matches the prefix that ToString builds.
                if (declaringAttribute != null)
                {
                    // The description provided
                    components[0] = declaringAttribute.Description;
                }
                else
                {
                    // The description provided / classname
                    components[0] = declaringType?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? declaringType?.Name;
                }

                // The short display name without species
                components[1] = ToStringShort(includeSpecies: false);

                if (hasSpecies)
                {
                    StringBuilder species = new StringBuilder();

                    bool isFirst = true;
                    foreach (SpeciesGroupCode species1 in _species)
                    {
                        if (!isFirst)
                            species.Append(", ");
                        species.Append(species1);
                        isFirst = false;
                    }

                    components[2] = species.ToString();
                }

                return components;
            }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Protected constructor for cloning
        /// </summary>
        protected internal ResultProperty()
            : base()
        {
        }

        /// <summary>
        /// Utility method to create a ResultProperty given a type and a property name. If the associated type has the TreatmentUnitResultType
        /// attribute with a true base result the result will have TreatmentUnitResultType set as Treatment
        /// </summary>
        /// <param name="type">The type on which the property should be found</param>
        /// <param name="propertyName">The name of the property to get</param>
        /// <param name="species">The species to check for</param>
        /// <returns></returns>
        public static ResultProperty CreateResultProperty(Type type, string propertyName, params SpeciesGroupCode[] species)
        {
            // Both checks throw ArgumentNullException before any reflection is attempted.
            ArgumentNullException.ThrowIfNull(type, "type");
            ArgumentNullException.ThrowIfNull(propertyName, "propertyName");

            PropertyInfo propertyInfo;
            // Matching by name as well as by type sends any class named HabitatData to the dynamic
            // lookup, the same rule the deserialization constructor applies to stored names.
            if (type == typeof(HabitatModel.HabitatData) || type.Name == "HabitatData")
            {
                // Special hack
                propertyInfo = DynamicObjectHelper.GetPropertyInfo(typeof(HabitatModel.HabitatData), propertyName);
            }
            else
            {
                // Normal case
                propertyInfo = type.GetProperty(propertyName);
            }

            if (propertyInfo == null)
            {
                throw new ArgumentException("Given property name does not exist for the supplied type", "propertyName");
            }

            TreatmentUnitResultAttribute attribute = type.GetCustomAttribute<TreatmentUnitResultAttribute>();
            // Treatment is chosen when the class has no TreatmentUnitResultAttribute or its
            // TreatmentResult is true; Before only when the attribute exists with
            // TreatmentResult false. The attribute here comes from the passed type, not the
            // declaring type.
            TreatmentUnitResultType resultType = ((attribute?.TreatmentResult == null || attribute.TreatmentResult) ? TreatmentUnitResultType.Treatment : TreatmentUnitResultType.Before);

            return new ResultProperty(propertyInfo, resultType, species);
        }

        /// <summary>
        /// The constructor 
        /// </summary>
        /// <param name="property"></param>
        /// <param name="resultType"></param>
        /// <param name="species"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public ResultProperty(PropertyInfo property, TreatmentUnitResultType resultType, params SpeciesGroupCode[] species)
        {
            // With no species arguments the params array is empty, giving an empty species list; a
            // null array makes the List constructor throw.
            ArgumentNullException.ThrowIfNull(property, "property");

            _species = new List<SpeciesGroupCode>(species);
            _property = property;
            TreatmentUnitResultType = resultType;
            TreatmentUnitResult = _property.DeclaringType?.GetCustomAttribute<TreatmentUnitResultAttribute>();
        }

        /// <summary>
        /// The constructor 
        /// </summary>
        /// <param name="property"></param>
        /// <param name="resultType"></param>
        /// <param name="species"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public ResultProperty(PropertyInfo property, TreatmentUnitResultType resultType, IList<SpeciesGroupCode> species)
        {
            ArgumentNullException.ThrowIfNull(property, "property");

            // The list is copied, so later changes to the caller's list do not reach this
            // instance.
            _species = new List<SpeciesGroupCode>(species);
            _property = property;
            TreatmentUnitResultType = resultType;
            TreatmentUnitResult = _property.DeclaringType?.GetCustomAttribute<TreatmentUnitResultAttribute>();
        }

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        private ResultProperty(SerializationInfo info, StreamingContext context)
        {
            // Only the format written by GetObjectData under version 1 is accepted; any other
            // number stops deserialization with an exception.
            if (info.GetInt32(nameof(Version)) != 1)
            {
                throw new InvalidOperationException("Unexpected version of ResultProperty");
            }

            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                // Reads must follow the write order in GetObjectData exactly: result type,
                // property flag, declaring type name, property type name, property name, species
                // flag, count, codes.
                TreatmentUnitResultType = (TreatmentUnitResultType)reader.ReadInt32();
                if (reader.ReadBoolean())
                {
                    string declaringTypeFullName = reader.ReadString();
                    string propertyTypeFullName = reader.ReadString();

                    Type declaringType = Type.GetType(declaringTypeFullName);
                    Type propertyType = Type.GetType(propertyTypeFullName);
                    // Read before the types are checked, so the name survives for "Missing
                    // Variable" labels even when the property cannot be resolved.
                    PropertyName = reader.ReadString();

                    // When either type name fails to resolve, Property stays null;
                    // ResultPropertyCollection.OnDeserialization later drops such entries.
                    if (declaringType != null && propertyType != null)
                    {
                        if (declaringType.Name == "HabitatData")
                        {
                            // We need to do a lookup
                            Property = DynamicObjectHelper.GetPropertyInfo(typeof(HabitatModel.HabitatData), PropertyName);
                        }
                        else
                        {
                            // Requires both the name and the property type to match, so a property
                            // whose type changed is not found and falls through to the rename
                            // lookup.
                            Property = declaringType.GetProperty(PropertyName, propertyType);
                        }

                        // Well we did not find one, was it renamed?
                        if (_property == null)
                        {
                            Property = this.getPropertyRenamed(declaringType, PropertyName, propertyType);
                        }

                        // If the type has no attribute or an attribute that has its TreatmentResult Property set to true
                        // then the TreatmentUnitResultType should be set to Treatment
                        this.fixTreatmentUnitResultType();

                    }
                }

                if (reader.ReadBoolean())
                {
                    // When the flag is false, _species stays null rather than empty.
                    _species = new List<SpeciesGroupCode>();

                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; ++i)
                    {
                        _species.Add((SpeciesGroupCode)reader.ReadInt32());
                    }
                }

                if (null != _property)
                {
                    // Reapplies the declaring type's attribute, as the public constructors do,
                    // because the attribute object itself is not serialized.
                    TreatmentUnitResult = (TreatmentUnitResultAttribute)Attribute.GetCustomAttribute(_property.DeclaringType, typeof(TreatmentUnitResultAttribute));
                }
            }
        }

        private Assembly resolveAssembly(AssemblyName assemblyName)
        {
            AssemblyName[] assemblyNames = Assembly.GetEntryAssembly().GetReferencedAssemblies();

            foreach (AssemblyName anm in assemblyNames)
            {
                if (assemblyName.Name.Equals(anm.Name))
                {
                    return Assembly.Load(anm.FullName);
                }
            }

            return null;
        }

        /// <summary>
        /// Overrides the stored result type with Treatment when the declaring class has no
        /// TreatmentUnitResultAttribute or has TreatmentResult true; otherwise the stored value is
        /// kept. For example, a stored After on a class without the attribute becomes Treatment.
        /// </summary>
        private void fixTreatmentUnitResultType()
        {
            if (this.Property != null)
            {
                TreatmentUnitResultAttribute attribute = (TreatmentUnitResultAttribute)Attribute.GetCustomAttribute(this.Property.DeclaringType, typeof(TreatmentUnitResultAttribute));

                if (attribute == null || attribute.TreatmentResult)
                {
                    this.TreatmentUnitResultType = TreatmentUnitResultType.Treatment;
                }
            }
        }

        /// <summary>
        /// Maps two moved properties to TreatmentUnit: ForestDomainData.ForestDomain becomes
        /// ForestDomainNo, and AlternativeSummaryData.IsSetAside keeps its name. The lookup still
        /// requires the stored property type, so null comes back if the type differs.
        /// </summary>
        private PropertyInfo getPropertyRenamed(Type oldType, string propertyName, Type propertyType)
        {
            Type newType = propertyType;
            string newPropName = propertyName;

            if (oldType.Name == "ForestDomainData" && propertyName == "ForestDomain")
            {
                // Domain has moved to TreatmentUnit as ForestDomainNo

                newType = typeof(Forest.TreatmentUnit);
                newPropName = "ForestDomainNo";
            }

            if (oldType.Name == "AlternativeSummaryData" && propertyName == "IsSetAside")
            {
                // IsSetAside has moved to TreatmentUnit

                newType = typeof(Forest.TreatmentUnit);

            }

            if (newType != null)
            {
                return newType.GetProperty(newPropName, propertyType);
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region Ovverrides of object
        /// <summary>
        /// The overriden Equals method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Two instances are equal when result type, PropertyInfo and species set agree;
            // species order is ignored, so [A, B] equals [B, A].
            ResultProperty otherProperty = obj as ResultProperty;

            if (otherProperty == null)
            {
                return false;
            }

            if (otherProperty._property == null && _property != null)
            {
                return false;
            }

            // When both properties are null this yields false, so two unresolved instances never
            // compare equal.
            bool propertyEquals = otherProperty._property?.Equals(_property) ?? false;

            if (!otherProperty.TreatmentUnitResultType.Equals(this.TreatmentUnitResultType) || !propertyEquals)
            {
                return false;
            }

            if (otherProperty._species == null && _species != null)
            {
                return false;
            }

            // Yes, not absolutely proper, but good enough for now

            if (!otherProperty._species.Count.Equals(_species.Count))
            {
                return false;
            }

            foreach (SpeciesGroupCode s in otherProperty._species)
            {
                if (!_species.Contains(s))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The Species returned as comma delimited
        /// </summary>
        /// <returns>Species as comma delimited string</returns>
        public string SpeciesString()
        {
            // Writes integer codes separated by plain commas with no spaces, for example "3,7",
            // the form that FromSpeciesString reads back; no species gives an empty string.
            StringBuilder result = new StringBuilder();
            bool first = true;

            foreach (SpeciesGroupCode spc in _species)
            {
                if (!first)
                {
                    result.Append(",");
                }

                result.Append((int)spc);
                first = false;
            }

            return result.ToString();
        }

        /// <summary>
        /// Itterates through a comma delimited string and tries to parse them into valid SpeciesGroupCode. If parsing fails the species will not be returned
        /// </summary>
        /// <param name="speciesString"></param>
        /// <returns></returns>
        public static SpeciesGroupCode[] FromSpeciesString(string speciesString)
        {
            // Empty or unparsable parts are skipped, so "3,x,-1,7" yields codes 3 and 7, provided
            // SpeciesCollection.Keys has more than seven entries. An empty string yields an empty
            // array.
            string[] species = speciesString.Split(',');
            List<SpeciesGroupCode> codes = new List<SpeciesGroupCode>();

            foreach (string s in species)
            {
                int iSpecies;
                bool result = int.TryParse(s, out iSpecies);

                // Keeps only codes that fall within the key range of SpeciesCollection, from zero
                // up to Keys.Length minus one.
                if (result && iSpecies >= 0 && iSpecies < SpeciesCollection.Keys.Length)
                {
                    codes.Add((SpeciesGroupCode)iSpecies);
                }
            }

            return codes.ToArray();
        }

        /// <summary>
        /// The overriden GetHashCode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return HashCode.Combine(TreatmentUnitResultType, _property);
        }

        /// <summary>
        /// The overriden ToString. This is the name used in the Rule Editor
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Produces "<class label>.<short name>", for example "Label.Name After [A, B]", using
            // the same label order as VariableNameComponents.
            StringBuilder result = new StringBuilder();

            if (_property == null)
            {
                return "Missing Variable: " + PropertyName;
            }

            Type type = _property.DeclaringType;
            TreatmentUnitResultAttribute resultTypeAttribute = type?.GetCustomAttribute<TreatmentUnitResultAttribute>();

            // [ResultRecord] - Type name or its Description
            if (resultTypeAttribute != null)
            {
                result.Append(resultTypeAttribute.Description);
            }
            else
            {
                result.Append(type?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? type?.Name);
            }

            result.Append(".");

            // <DisplayNameShort>
            result.Append(this.ToStringShort(includeSpecies: true));

            return result.ToString();
        }

        /// <summary>
        /// Shorter version of the ToString() in the Rule Editor which does not mention which type the property belongs to
        /// </summary>
        /// <returns></returns>
        public string ToStringShort(bool includeSpecies = true)
        {
            // The name is chosen from DisplayNameShort, then DisplayName, then the plain property
            // name. Then " After" is added only for the After result type, and " [A, B]" only when
            // species exist and includeSpecies is true. With no species, no brackets are written.
            StringBuilder result = new StringBuilder();

            // [<DisplayNameShort>]
            if (_property != null)
            {
                DisplayNameShortAttribute descriptor = this._property.GetCustomAttribute<DisplayNameShortAttribute>();
                DisplayNameAttribute displayName = this._property.GetCustomAttribute<DisplayNameAttribute>();

                // [<DisplayNameShort>] - <DisplayNameShort> and <DisplayName> or <PropertyInfo> 
                if (descriptor != null)
                {
                    result.Append(descriptor.Description);
                }
                else if (displayName != null)
                {
                    result.Append(displayName.DisplayName);
                }
                else
                {
                    result.Append(_property.Name);
                }
            }

            // [ After] - <Cut>
            if (TreatmentUnitResultType == TreatmentUnitResultType.After)
            {
                result.Append(" After");
            }

            // [[<Species>,...]] - Each <Species>
            if (includeSpecies)
            {
                bool first = true;
                foreach (SpeciesGroupCode spc in _species)
                {
                    if (first)
                    {
                        result.Append(" [");
                    }
                    else
                    {
                        result.Append(", ");
                    }

                    result.Append(spc);
                    first = false;
                }

                if (!first)
                {
                    result.Append("]");
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// The qualified variable name built from the name components
        /// </summary>
        /// <returns></returns>
        public string ToVariableString()
        {
            if (_property == null)
            {
                return "Missing Variable: " + PropertyName;
            }

            // The components are passed unchanged, including the species entry, so two instances
            // that differ only by species get different qualified names.
            return Teldevex.Heureka.BaseLayer.Script.Utilities.QualifiedNameFromComponents(VariableNameComponents);
        }
        #endregion

        #region ISerializable Member
        /// <summary>
        /// GetObjectData method used to serialize the objects message data to the serialization info.
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The key is the string "Version", and the deserialization constructor rejects any
            // value other than 1.
            info.AddValue(nameof(Version), 1); // Version from 2.63.0 is 1
            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                writer.Write((int)TreatmentUnitResultType);

                writer.Write(_property != null);
                if (_property != null)
                {
                    // Only full type names without assembly names are stored, and the reader
                    // resolves them again with Type.GetType.
                    writer.Write(_property.DeclaringType.FullName);
                    writer.Write(_property.PropertyType.FullName);
                    writer.Write(_property.Name);
                }

                writer.Write(_species != null);
                if (_species != null)
                {
                    writer.Write(_species.Count);

                    foreach (SpeciesGroupCode spc in _species)
                    {
                        writer.Write((int)spc);
                    }
                }

                writer.AddToInfo(info);
            }
        }
        #endregion

        #region ICloneable Member
        /// <summary>
        /// Implementation of ICloneable
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Requires a resolved Property, because the constructor rejects null. The clone shares
            // the PropertyInfo, gets its own copy of the species list, and recomputes
            // TreatmentUnitResult; PropertyName is not carried over.
            return new ResultProperty(Property, TreatmentUnitResultType, Species);
        }
        #endregion

        #region IDeserializationCallback Member
        /// <summary>
        /// Implementation of IDeserializationCallback
        /// </summary>
        /// <param name="sender"></param>
        public void OnDeserialization(object sender)
        {

        }
        #endregion
    }
}
