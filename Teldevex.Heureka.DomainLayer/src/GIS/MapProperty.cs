/*
 * Base for legend categories bound to one attribute of the map data. A category is identified by a
 * reflected PropertyInfo, an optional species group and a treatment-unit result type, and carries
 * the colour drawn for matching items. Subclasses supply Evaluate, which decides whether an
 * attribute value belongs to the category, and GetText, the legend label, which may use GetUnit.
 * Serialization writes the shared fields, and each subclass constructor calls the protected
 * constructor first and then reads its own keys.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using DotSpatial.Symbology;
using System.ComponentModel;
using System.Reflection;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    /// <summary>
    /// Represents a map property, ie an attribute in the map data for which the map image can be switched between.
    /// On request from a switching mechanism the map legend will be altered to represent the values of that 
    /// map property.
    /// </summary>
    [Serializable]
    abstract public class MapProperty: ISerializable, ICloneable
    {
        private Color _imageColor;
        private PropertyInfo _property;
        /// <summary>
        /// Null means the category is not tied to a species group; SameProperty treats null and set
        /// as different.
        /// </summary>
        private SpeciesGroupCode? _species;
        private TreatmentUnitResultType _treatmentUnitResultType;
        #region Properties
        public TreatmentUnitResultType TreatmentUnitResultType
        {
            get { return _treatmentUnitResultType; }
            set { _treatmentUnitResultType = value; }
        }


        /// <summary>
        /// Check if two are the same, not considering the color
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool SameProperty(MapProperty other)
        {
            // The check requires this instance's Property to be set, so two categories that both
            // lack one are never the same.
            if (other == null)
                return false;

            // compare properties
            if (_property != null && _property.Equals(other._property) && _treatmentUnitResultType.Equals(other._treatmentUnitResultType))
            {
                // compare species, both species must be set, or neither
                if (!_species.HasValue && !other._species.HasValue)
                    return true;

                if (_species.HasValue && other._species.HasValue)
                {
                    return _species.Value.Equals(other._species.Value);
                }
            }

            return false;
        }

        public bool SamePropertyAndColor(MapProperty other)
        {
            // Adds the colour to the identity check, e.g. for telling whether only the colour
            // changed.
            return SameProperty(other) && _imageColor.Equals(other._imageColor);
        }

        public Color ImageColor
        {
            get { return _imageColor; }
            set { _imageColor = value; }
        }

        public PropertyInfo Property
        {
            get { return _property; }
            set { _property = value; }
        }

        public SpeciesGroupCode? Species
        {
            get { return _species; }
            set { _species = value; }
        }


        #endregion // Properties
        #region Instance Methods

        public abstract bool Evaluate(object value);
        public abstract string GetText();

         public MapProperty Clone()
        {
            // MemberwiseClone copies the runtime type, so the result is the concrete subclass with
            // its fields and a shared PropertyInfo.
            return (MapProperty)MemberwiseClone();
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion // ICloneable Members

         public string GetUnit()
         {
             // Expects Property to be set; the unit text is the Description of a UnitAttribute on
             // that property, and an empty string is returned when the attribute is absent.
             UnitAttribute attrib = (UnitAttribute)Attribute.GetCustomAttribute(_property, typeof(UnitAttribute));
             if (attrib != null)
                 return attrib.Description;

             return string.Empty;
         }

        #endregion // Instance Methods
        #region Constructors
        public MapProperty()
        {
        }
        #endregion // Constructors
        #region ISerializable Members

        protected MapProperty(SerializationInfo info, StreamingContext context)
        {
            // Colour is stored as a packed ARGB int and rebuilt from it, so alpha is kept.
            _imageColor = Color.FromArgb(info.GetInt32("ImageColor"));
            _property = null;

            // Property is rebuilt from its declaring type, its property type and its name; if
            // either type or the property itself cannot be found, it stays null.
            if (info.GetBoolean("PropertyHasValue"))
            {
                Type declaringType = Type.GetType(info.GetString("DeclaringType"));

                if (declaringType != null)
                {
                    Type propertyType = Type.GetType(info.GetString("PropertyType"));

                    if (propertyType != null)
                    {
                        string propertyName = info.GetString("PropertyName");
                        _property = declaringType.GetProperty(propertyName, propertyType);
                    }
                }
            }


            // A separate flag is needed because a nullable enum cannot be stored directly as an
            // int.
            if (info.GetBoolean("SpeciesHasValue"))
            {
                _species = (SpeciesGroupCode)info.GetInt32("Species");
            }
            else
            {
                _species = null;
            }

            _treatmentUnitResultType = (TreatmentUnitResultType)info.GetInt32("TreatmentUnitResultType");
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {            
            info.AddValue("ImageColor", _imageColor.ToArgb());

            // The flag is written first so that reading knows whether the property keys exist.
            info.AddValue("PropertyHasValue", _property != null);

            if (_property != null)
            {
                info.AddValue("DeclaringType", _property.DeclaringType);
                info.AddValue("PropertyType", _property.PropertyType);
                info.AddValue("PropertyName", _property.Name);
            }

            info.AddValue("SpeciesHasValue", _species.HasValue);
            if (_species.HasValue)
            {
                info.AddValue("Species", (int)_species.Value);
            }

            // Stored as an int and cast back to the enum in the constructor.
            info.AddValue("TreatmentUnitResultType", (int)_treatmentUnitResultType);
        }

        #endregion
    }
}
