using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using log4net;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Diagram
{
    /// <summary>
    /// One result value: a property, an optional species group and a result type. It is stored by
    /// assembly, type and property name so it can survive a file round trip.
    /// </summary>
    [Serializable]
    public class Column : ISerializable
    {
        private string _friendlyName;
        private string _friendlyNameWithoutResultType;
        private string _tableName;
        private string _columnName;
        private PropertyInfo _property;
        private SpeciesGroupCode? _species;
        private TreatmentUnitResultType _treatmentUnitResultType;
        private bool _useUserDefinedSpeciesGroups;
        private string _unit;

        /// <summary>
        /// to create a column by giving the assembly name, type name and property name
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="typeName"></param>
        /// <param name="propertyName"></param>
        /// <param name="species"></param>
        /// <param name="treatmentUnitResultType"></param>
        /// <param name="useUserDefinedSpeciesGroups"></param>
        /// <returns></returns>
        public static Column Factory(string assemblyName, string typeName, string propertyName, SpeciesGroupCode? species, TreatmentUnitResultType treatmentUnitResultType, bool useUserDefinedSpeciesGroups)
        {
            // Returns null on empty names or anything that cannot be resolved. Null names throw
            // instead.
            if (assemblyName.Length == 0 || typeName.Length == 0 || propertyName.Length == 0) { return null; }
            Assembly lAssembly = Assembly.Load(assemblyName);
            if (lAssembly == null) { return null; }
            Type lType = lAssembly.GetType(typeName, false);
            if (lType == null) { return null; }
            PropertyInfo lProperty = lType.GetProperty(propertyName);
            if (lProperty == null) { return null; }
            return new Column(lProperty, species, treatmentUnitResultType, useUserDefinedSpeciesGroups);
        }

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public Column(SerializationInfo info, StreamingContext context)
        {
            // If the stored names are missing or the property is not found, the column is left
            // with no property and no names.
            if (info == null) { return; }
            List<string> lSerializedInfo = new System.Collections.Generic.List<string>();
            SerializationInfoEnumerator lEnum = info.GetEnumerator();
            while (lEnum.MoveNext()) { lSerializedInfo.Add(lEnum.Name); }
            // Checks that the keys exist first, because GetString throws on a missing key.
            if (lSerializedInfo.Contains("AssemblyName") && lSerializedInfo.Contains("Type") && lSerializedInfo.Contains("Property") && info.GetString("AssemblyName").Length > 0 && info.GetString("Type").Length > 0 && info.GetString("Property").Length > 0)
            {
                Assembly lAssembly = Assembly.Load(info.GetString("AssemblyName"));
                Type lType = lAssembly.GetType(info.GetString("Type"), false);
                PropertyInfo lProperty = lType?.GetProperty(info.GetString("Property"));
                if (lProperty != null)
                {
                    SpeciesGroupCode? lSpecies;
                    if (lSerializedInfo.Contains("Species"))
                    {
                        // Species is optional, so its absence means the column applies to all
                        // species.
                        lSpecies = (SpeciesGroupCode)Enum.Parse(typeof(SpeciesGroupCode), info.GetString("Species"), true);
                    }
                    else
                    {
                        lSpecies = null;
                    }
                    TreatmentUnitResultType lTreatmentUnitResultType = (TreatmentUnitResultType)Enum.Parse(typeof(TreatmentUnitResultType), info.GetString("TreatmentUnitResultType"), true);
                    bool lUseUserDefinedSpeciesGroups = info.GetBoolean("UseUserDefinedSpeciesGroups");
                    this.setColumnContent(lProperty, lSpecies, lTreatmentUnitResultType, lUseUserDefinedSpeciesGroups);
                }
            }
        }

        /// <summary>
        /// To create a column with a new result type different from the original column 
        /// </summary>
        /// <param name="c"></param>
        /// <param name="resultType"></param>
        public Column(Column c, TreatmentUnitResultType resultType)
        {
            // Copies the property and species but takes the new result type, so names and suffixes
            // are recomputed.
            setColumnContent(c.Property, c.Species, resultType, c.UseUserDefinedSpeciesGroups);
        }

        /// <summary>
        /// to create a column with the given parameters
        /// </summary>
        /// <param name="property"></param>
        /// <param name="species"></param>
        /// <param name="treatmentUnitResultType"></param>
        /// <param name="useUserDefinedSpeciesGroups"></param>
        public Column(PropertyInfo property, SpeciesGroupCode? species, TreatmentUnitResultType treatmentUnitResultType, bool useUserDefinedSpeciesGroups)
        {
            setColumnContent(property, species, treatmentUnitResultType, useUserDefinedSpeciesGroups);
        }

        /// <summary>
        /// Derives all display and database names from the arguments. The property must not be
        /// null.
        /// </summary>
        private void setColumnContent(PropertyInfo property, SpeciesGroupCode? species, TreatmentUnitResultType treatmentUnitResultType, bool useUserDefinedSpeciesGroups)
        {
            this._property = property;
            this._species = species;
            this._treatmentUnitResultType = treatmentUnitResultType;
            this._useUserDefinedSpeciesGroups = useUserDefinedSpeciesGroups;

            DescriptionAttribute lDescriptionAttribute = (DescriptionAttribute)property.GetCustomAttribute(typeof(DescriptionAttribute));
            _friendlyName = lDescriptionAttribute != null ? lDescriptionAttribute.Description : property.Name;
            // For example, a property declared on ForestData maps to table RESULT_FORESTDATA.
            _tableName = "RESULT_" + property.DeclaringType.Name.ToUpper();
            _columnName = property.Name;

            string lNameAddition = string.Empty;
            _friendlyNameWithoutResultType = _friendlyName;
            // Only Before and After change the name. Other result types keep the plain property
            // name.
            if (treatmentUnitResultType == TreatmentUnitResultType.Before || treatmentUnitResultType == TreatmentUnitResultType.After)
            {
                _friendlyName += " " + treatmentUnitResultType;
                lNameAddition = "_" + treatmentUnitResultType;
            }
            if (_species.HasValue)
            {
                _friendlyName += " " + this._species;
                _friendlyNameWithoutResultType += " " + this._species;
                // The species comes before the result type. For example, Volume with Pine and
                // After gives Volume_Pine_After.
                lNameAddition = "_" + this._species + lNameAddition;
            }
            _columnName += lNameAddition;

            UnitAttribute lUnitAttribute = (UnitAttribute)property.GetCustomAttribute(typeof(UnitAttribute));
            if (lUnitAttribute != null)
            {
                this._unit = lUnitAttribute.Description;
            }

        }

        /// <summary>
        /// Gets friendly name of the property. If resultType is after or before the result type is appended to
        /// the name. If a species group is defined this is also added to the name.
        /// </summary>
        public string FriendlyName => this._friendlyName;

        /// <summary>
        /// Gets friendly name without result type
        /// </summary>
        public string FriendlyNameWithoutResultType => this._friendlyNameWithoutResultType;

        /// <summary>
        /// Gets the name of table where property is obtained
        /// </summary>
        public string TableName => this._tableName;

        /// <summary>
        /// Gets the column name of table where property is obtained. Generated from result type and species.
        /// Must correspond to database table
        /// </summary>
        public string ColumnName => this._columnName;

        /// <summary>
        /// Gets the property that this column represents
        /// </summary>
        public PropertyInfo Property => this._property;

        /// <summary>
        /// Gets the species group if columns shall be reported per species group
        /// </summary>
        public SpeciesGroupCode? Species => this._species;

        /// <summary>
        /// Gets the time when the property is obtained (before/after)
        /// </summary>
        public TreatmentUnitResultType TreatmentUnitResultType => this._treatmentUnitResultType;

        /// <summary>
        /// Gets if the report shall be performed with user defined species groups
        /// </summary>
        public bool UseUserDefinedSpeciesGroups => this._useUserDefinedSpeciesGroups;

        /// <summary>
        /// Gets the unit of the value
        /// </summary>
        public string Unit => this._unit;

        /// <summary>
        /// Gets
        /// 
        /// True if after results that are not longer supported is included in the results
        /// False for before results
        /// </summary>
        public bool ContainsAfterResultsThatAreNoLongerSupported
        {
            get
            {
                // Before and other result types never count as unsupported.
                if (TreatmentUnitResultType != TreatmentUnitResultType.After) { return false; }

                TreatmentUnitResultAttribute lTreatmentUnitResultAttribute = _property.ReflectedType.GetCustomAttribute<TreatmentUnitResultAttribute>();
                // A type with no attribute is treated as not supporting after results.
                return lTreatmentUnitResultAttribute == null || !lTreatmentUnitResultAttribute.IncludeAfterInAllApplications;
            }
        }

        /// <summary>
        /// Adds serialization information
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) { return; }
            if (_property != null)
            {
                // The full assembly name is stored, and the deserializing constructor loads that
                // assembly by this name.
                info.AddValue("AssemblyName", _property.DeclaringType.Assembly.FullName);
                info.AddValue("Type", _property.DeclaringType.FullName);
                info.AddValue("Property", _property.Name);
            }
            // Enums are stored as text and parsed case-insensitively on load, so renaming an enum
            // member breaks old files.
            info.AddValue("TreatmentUnitResultType", _treatmentUnitResultType.ToString());
            if (_species.HasValue) { info.AddValue("Species", _species.ToString()); }
            // Stored as text. GetBoolean converts it back on load.
            info.AddValue("UseUserDefinedSpeciesGroups", _useUserDefinedSpeciesGroups.ToString());
        }
    }
}
