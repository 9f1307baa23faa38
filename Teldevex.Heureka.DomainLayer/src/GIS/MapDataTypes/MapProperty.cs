/*
 * Acts as the abstract base for map filter and legend entries, tying a reflected property, an
 * optional species group and a treatment-unit result type to a legend color. Subclasses supply
 * Evaluate, which decides whether a value falls in the entry, and GetText, which labels it.
 * GetUnit reads a unit label for those labels from the property's UnitAttribute. SameProperty,
 * SamePropertyAndColor and Equals compare entries. The ISerializable members store the property by
 * its types and name so that reflection can find it again on load, and subclasses add their own
 * keys after calling the base.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.Reflection;
using System.Drawing;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.HabitatModel;
using Teldevex.Heureka.DomainLayer.HabitatModel.DynamicObject;
using System.ComponentModel;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.GIS.MapDataTypes
{
    [Serializable]
    public abstract class MapProperty :
        ISerializable, ICloneable, 
        IEquatable<MapProperty>
    {
        private Color _imageColor;
        /// <summary>
        /// Not serialized directly; see the serialization constructor. SameProperty and GetUnit
        /// read it without a null test, so it must be set before they are called.
        /// </summary>
        private PropertyInfo _property;
        private SpeciesGroupCode? _species;
        private TreatmentUnitResultType _treatmentUnitResultType;

        # region Abstract methods

        public abstract bool Evaluate(Object value);

        public abstract string GetText();

        #endregion Abstract methods

        #region Properties

        public TreatmentUnitResultType TreatmentUnitResultType
        {
            get { return this._treatmentUnitResultType; }
            set { this._treatmentUnitResultType = value; }
        }

        public bool SameProperty(MapProperty other)
        {
            if (other == null) 
                return false;

            // Any two properties declared on a type named HabitatData count as the same, whatever
            // their treatment-unit result type or species.
            if ((this._property.DeclaringType.Name == "HabitatData") &&
                (other.Property.DeclaringType.Name == "HabitatData"))
                return true;  

            if (this._property.Equals(other._property) &&
                this._treatmentUnitResultType.Equals(other._treatmentUnitResultType))
            {
                // Species rule: both unset is a match, exactly one set is not, and both set
                // compares the two codes.
                if (this._species.HasValue || other._species.HasValue)
                {
                    if (this._species.HasValue && other._species.HasValue)
                        return (this._species.Value.Equals(other._species.Value));

                    return false;
                }

                return true;
            }

            return false;
        }

        public bool SamePropertyAndColor(MapProperty other)
        {
            return this.SameProperty(other) &&
                this._imageColor.Equals(other._imageColor);
        }

        public Color ImageColor
        {
            get { return this._imageColor; }
            set { this._imageColor = value; }
        }

        public PropertyInfo Property
        {
            get { return this._property; }
            set { this._property = value; }
        }

        public SpeciesGroupCode? Species
        {
            get { return this._species; }
            set { this._species = value; }
        }

        #endregion Properties

        /// <summary>
        /// MemberwiseClone copies the runtime type, so this also returns a full subclass copy;
        /// references such as Property are shared.
        /// </summary>
        public MapProperty Clone()
        {
            return (MapProperty)this.MemberwiseClone();
        }

        public string GetUnit()
        {
            UnitAttribute unitAttr = (UnitAttribute)Attribute.GetCustomAttribute(this._property, typeof(UnitAttribute));
            if (unitAttr != null)
                return unitAttr.Description;

            return string.Empty;
        }

        public MapProperty() { }

        protected MapProperty(SerializationInfo info, StreamingContext context)
        {
            // The color travels as its 32-bit ARGB value.
            this._imageColor = Color.FromArgb(info.GetInt32("ImageColor"));

            this._property = null;
            if (info.GetBoolean("PropertyHasValue"))
            {
                // If either type or the property cannot be resolved, Property stays null and the
                // entry loads without it.
                Type declaringType = Type.GetType(info.GetString("DeclaringType"));
                if (declaringType != null)
                {
                    Type propertyType = Type.GetType(info.GetString("PropertyType"));
                    if (propertyType != null)
                    {
                        string propertyName = info.GetString("PropertyName");
                        // HabitatData properties are resolved through DynamicObjectHelper instead
                        // of GetProperty on the declaring type.
                        if (declaringType.Name == "HabitatData")
                        {
                            this._property = DynamicObjectHelper.GetPropertyInfo(typeof(HabitatData), propertyName);
                        }
                        else
                        {
                            this._property = declaringType.GetProperty(propertyName, propertyType);
                        }
                        
                    }
                }
            }

            // Species is written as a flag plus an int code, and the code is written only when the
            // flag is true, so the flag must be read first.
            if (info.GetBoolean("SpeciesHasValue"))
                this._species = (SpeciesGroupCode)info.GetInt32("Species");
            else
                this._species = null;

            this._treatmentUnitResultType = (TreatmentUnitResultType)info.GetInt32("TreatmentUnitResultType");
        }

        /// <summary>
        /// Subclass overrides call this first and then add their own keys; every key written here
        /// is read back by the protected constructor.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ImageColor", this._imageColor.ToArgb());

            info.AddValue("PropertyHasValue", (this._property != null));
            if (this._property != null)
            {
                info.AddValue("DeclaringType", this._property.DeclaringType);
                info.AddValue("PropertyType", this._property.PropertyType);
                info.AddValue("PropertyName", this._property.Name);
            }

            info.AddValue("SpeciesHasValue", this._species.HasValue);
            if (this._species.HasValue)
                info.AddValue("Species", (int)this._species.Value);

            info.AddValue("TreatmentUnitResultType", (int)this._treatmentUnitResultType);
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region IEquatable<MapProperty> Members

        public bool Equals(MapProperty other)
        {
            // SameProperty already compares species except in the HabitatData shortcut, so this
            // extra test only changes the result there. Two HabitatData entries with different
            // species are the same property but are not equal.
            return (other != null) &&
                this.SameProperty(other) &&
                (this._species == other._species);
        }

        #endregion
    }
}
