/*
 * Holds the peat carbon-emission coefficients for the boreal and temperate climate zones, each
 * zone being a rich-soil and poor-soil pair tagged with a Ditched flag. The collection subscribes
 * to each zone object's PropertyChanged and raises the same property name again, so a listener on
 * the collection sees edits made inside either zone. Both classes override GetProperties to
 * replace any DefaultValueAttribute with the matching entry from the default coefficient tables,
 * chosen by Ditched and climate zone, so a property grid compares current values against those
 * defaults. The type converter turns either object into its display string. The collection
 * serializes through PropertySerializer, while each zone object writes its own versioned keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CarbonAndNitrogen;
using static Teldevex.Heureka.DomainLayer.CarbonAndNitrogen.SoilModelControlTable;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    [Serializable]
    [TypeConverter(typeof(CarbonEmissionInPeatCoefficientsConverter))]
    public class CarbonEmissionInPeatCoefficientsCollection : UndoablePropertyChangedBase, ISerializable, IEquatable<CarbonEmissionInPeatCoefficientsCollection>
    {
        private CarbonEmissionInPeatCoefficients _borealClimateZoneCoefficients;
        private CarbonEmissionInPeatCoefficients _temperateClimateZoneCoefficients;

        [Browsable(false)]
        public bool Ditched { get; set; }

        public CarbonEmissionInPeatCoefficientsCollection()
        {
        }

        /// <summary>
        /// Each array must have at least two elements, index 0 being rich soil and index 1 poor
        /// soil; shorter arrays throw IndexOutOfRangeException. Ditched is assigned first so both
        /// zone objects receive the same flag.
        /// </summary>
        public CarbonEmissionInPeatCoefficientsCollection(bool ditched, double[] borealClimateZoneCoefficients, double[] temperateClimateZoneCoefficients)
        {
            Ditched = ditched;
            BorealClimateZoneCoefficients = new CarbonEmissionInPeatCoefficients(Ditched, ClimateZone.Boreal, borealClimateZoneCoefficients[0], borealClimateZoneCoefficients[1]);
            TemperateClimateZoneCoefficients = new CarbonEmissionInPeatCoefficients(Ditched, ClimateZone.Temperate, temperateClimateZoneCoefficients[0], temperateClimateZoneCoefficients[1]);
        }

        [DisplayName("Boreal Climate Zone")]
        [Description("Coefficients for Boreal Climate Zone")]
        [PropertyOrder(10)]
        public CarbonEmissionInPeatCoefficients BorealClimateZoneCoefficients
        {
            get { return _borealClimateZoneCoefficients; }
            // The value must be non-null, because the handler is attached to it after the field is
            // assigned.
            set
            {
                _borealClimateZoneCoefficients = value;
                // The inner property name is raised unchanged, so an edit to either zone's
                // RichSoil reaches collection listeners as "RichSoil", not as the zone property's
                // name.
                value.PropertyChanged += delegate(object o, PropertyChangedEventArgs e) { OnPropertyChanged(e.PropertyName); };
                NotifyPropertyChanged("BorealClimateZoneCoefficients");
            }
        }

        [DisplayName("Temperate Climate Zone")]
        [Description("Coefficients for Temperate Climate Zone")]
        [PropertyOrder(20)]
        public CarbonEmissionInPeatCoefficients TemperateClimateZoneCoefficients
        {
            get { return _temperateClimateZoneCoefficients; }
            set
            {
                _temperateClimateZoneCoefficients = value;
                value.PropertyChanged += delegate (object o, PropertyChangedEventArgs e) { OnPropertyChanged(e.PropertyName); };
                NotifyPropertyChanged("TemperateClimateZoneCoefficients");
            }
        }

        public void OnPropertyChanged(string name)
        {
            NotifyPropertyChanged(name);
        }

        /// <summary>
        /// Maps the Ditched flag and a climate zone to one of four default coefficient objects. Any
        /// climate zone other than Boreal or Temperate throws ArgumentOutOfRangeException.
        /// </summary>
        public static CarbonEmissionInPeatCoefficients GetDefaultCoefficients(bool ditched, ClimateZone climateZone)
        {
            if (ditched)
            {
                switch (climateZone)
                {
                    case ClimateZone.Boreal:
                        return DefaultCarbonEmissionInPeatCoefficients.DefaultDitchedPeatBorealClimateZone;
                    case ClimateZone.Temperate:
                        return DefaultCarbonEmissionInPeatCoefficients.DefaultDitchedPeatTemperateClimateZone;
                    default:
                        throw new ArgumentOutOfRangeException("climateZone", climateZone, null);
                }
            }
            else
            {
                switch (climateZone)
                {
                    case ClimateZone.Boreal:
                        return DefaultCarbonEmissionInPeatCoefficients.DefaultUnditchedPeatBorealClimateZone;
                    case ClimateZone.Temperate:
                        return DefaultCarbonEmissionInPeatCoefficients.DefaultUnditchedPeatTemperateClimateZone;
                    default:
                        throw new ArgumentOutOfRangeException("climateZone", climateZone, null);
                }
            }
        }

        #region Serialization Methods
        /// <summary>
        /// Reads the entries that GetObjectData writes; both sides delegate to PropertySerializer,
        /// so the stored key layout is defined there.
        /// </summary>
        public CarbonEmissionInPeatCoefficientsCollection(SerializationInfo info, StreamingContext context)
        {
            PropertySerializer.Deserialize(this, info);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            PropertySerializer.Serialize(this, info);
        }
        #endregion


        /// <summary>
        /// Clones both zone objects. The initializer runs the property setters, so the new
        /// collection subscribes to its own copies rather than to this instance's objects.
        /// </summary>
        public CarbonEmissionInPeatCoefficientsCollection Clone()
        {
            return new CarbonEmissionInPeatCoefficientsCollection
            {
                Ditched = Ditched,
                BorealClimateZoneCoefficients = BorealClimateZoneCoefficients.Clone(),
                TemperateClimateZoneCoefficients = TemperateClimateZoneCoefficients.Clone()
            };
        }

        #region Equality

        /// <summary>
        /// Compares only the two zone objects, each of which compares its own Ditched flag; the
        /// collection's Ditched property is not compared. This throws if this instance's zone
        /// properties are still unset, as after the parameterless constructor.
        /// </summary>
        public bool Equals(CarbonEmissionInPeatCoefficientsCollection other)
        {
            return other != null && BorealClimateZoneCoefficients.Equals(other.BorealClimateZoneCoefficients) &&
                   TemperateClimateZoneCoefficients.Equals(other.TemperateClimateZoneCoefficients);
        }

        public override bool Equals(object obj)
        {
            // The as-cast yields null for any other type, so Equals then returns false.
            var item = obj as CarbonEmissionInPeatCoefficientsCollection;
            return Equals(item);
        }

        #endregion

        /// <summary>
        /// Produces two lines, boreal first, each in the zone object's tab-separated format.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(BorealClimateZoneCoefficients.ToString())
                .AppendLine(TemperateClimateZoneCoefficients.ToString());
            return sb.ToString();
        }


        public override PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        /// <summary>
        /// Rebuilds the base descriptors. Only the two zone properties are rewritten, getting a
        /// DefaultValueAttribute that holds the default coefficient object for the current Ditched
        /// value and that zone. The attributes filter is applied only to these two; every other
        /// descriptor is passed through unchanged and unfiltered.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var coll = new PropertyDescriptorCollection(new PropertyDescriptor[] { });
            var baseCollDescriptors = base.GetProperties();
            foreach (PropertyDescriptor desc in baseCollDescriptors)
            {
                if (desc.Name == "BorealClimateZoneCoefficients" || desc.Name == "TemperateClimateZoneCoefficients")
                {
                    var climateZone = ClimateZone.Boreal;
                    if (desc.Name == "BorealClimateZoneCoefficients")
                    {
                        climateZone = ClimateZone.Boreal;
                    }
                    else if (desc.Name == "TemperateClimateZoneCoefficients")
                    {
                        climateZone = ClimateZone.Temperate;
                    }
                    else
                    {
                        throw new ArgumentException("climateZone", climateZone.ToString());
                    }

                    var defZone = GetDefaultCoefficients(Ditched, climateZone);

                    // Removes any existing DefaultValueAttribute so that the rebuilt descriptor
                    // carries only the one added below.
                    var propAttr = new List<Attribute>(desc.Attributes.Cast<Attribute>().Where(a => !(a is DefaultValueAttribute)));

                    BrowsableAttribute browse = propAttr.OfType<BrowsableAttribute>().FirstOrDefault();

                    // A zone property marked Browsable(false) is left out of the result entirely.
                    if (browse == null || browse.Browsable == true)
                    {
                        // A property that reflection cannot find on the runtime type is dropped
                        // from the result.
                        PropertyInfo prpInfo = GetType().GetProperty(desc.Name);

                        if (prpInfo != null)
                        {

                            propAttr.Add(new DefaultValueAttribute(defZone));
                            var newAttCol = new AttributeCollection(propAttr.ToArray());

                            if (PropertyAttributesMatchAttributesFilter(attributes, newAttCol))
                            {
                                var aproDesc = new HeurekaPropertyDescriptor(prpInfo, propAttr.ToArray());

                                coll.Add(aproDesc);
                            }
                        }
                    }
                }
                else
                {
                    coll.Add(desc);
                }
            }
            return coll;
        }

    }

    /// <summary>
    /// One climate zone's peat coefficients, one for rich soil and one for poor soil. Ditched and
    /// ClimateZone are hidden, read-only tags that choose which default entry GetProperties
    /// reports.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(CarbonEmissionInPeatCoefficientsConverter))]
    public class CarbonEmissionInPeatCoefficients : UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<CarbonEmissionInPeatCoefficients>
    {
        /// <summary>
        /// Written under the "Version" key with each serialized instance.
        /// </summary>
        private const int Version = 1;
        
        private bool _ditched;
        private ClimateZone _climateZone;
        private double _richSoil;
        private double _poorSoil;

        public CarbonEmissionInPeatCoefficients()
        {
        }

        public CarbonEmissionInPeatCoefficients(bool ditched, ClimateZone climateZone, double richSoil, double poorSoil)
        {
            _ditched = ditched;
            _climateZone = climateZone;
            _richSoil = richSoil;
            _poorSoil = poorSoil;
        }


        /// <summary>
        /// Hidden from the grid, so GetProperties drops this descriptor; its value still chooses
        /// the default table.
        /// </summary>
        [Description("Ditched")]
        [DefaultValue(true)]
        [ReadOnly(true)]
        [Browsable(false)]
        public bool Ditched
        {
            get { return _ditched; }
            set { ChangeProperty(ref _ditched, value, "Ditched"); }
        }


        /// <summary>
        /// Hidden like Ditched; together with it, this selects the default coefficients used by
        /// GetProperties.
        /// </summary>
        [Description("Climate Zone")]
        [DefaultValue(ClimateZone.Boreal)]
        [ReadOnly(true)]
        [Browsable(false)]
        public ClimateZone ClimateZone
        {
            get { return _climateZone; }
            set { ChangeProperty(ref _climateZone, value, "ClimateZone"); }
        }

        [DisplayName("Rich Soil")]
        [Description("Coefficient for rich soil.")]
        public double RichSoil
        {
            get { return _richSoil; }
            set { ChangeProperty(ref _richSoil, value, "RichSoil"); }
        }

        [DisplayName("Poor Soil")]
        [Description("Coefficient for poor soil.")]
        public double PoorSoil
        {
            get { return _poorSoil; }
            set { ChangeProperty(ref _poorSoil, value, "PoorSoil"); }
        }

        public CarbonEmissionInPeatCoefficients Clone()
        {
            return new CarbonEmissionInPeatCoefficients(Ditched, ClimateZone, RichSoil, PoorSoil);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #region Serialization Methods

        /// <summary>
        /// The key strings must match those written by GetObjectData exactly; renaming one makes
        /// earlier stored data unreadable and raises SerializationException.
        /// </summary>
        public CarbonEmissionInPeatCoefficients(SerializationInfo info, StreamingContext context)
        {
            var version = info.GetInt32("Version");
            _ditched = info.GetBoolean("_ditched");
            _climateZone = (ClimateZone)info.GetValue("_climateZone", typeof(ClimateZone));
            _richSoil = info.GetDouble("_richSoil");
            _poorSoil = info.GetDouble("_poorSoil");
        }


        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Version", Version);
            info.AddValue("_ditched", _ditched);
            info.AddValue("_climateZone", _climateZone);
            info.AddValue("_richSoil", _richSoil);
            info.AddValue("_poorSoil", _poorSoil);
        }
        #endregion

        #region Equality

        /// <summary>
        /// double.Equals treats NaN as equal to NaN, unlike ==, so two instances whose RichSoil is
        /// NaN compare equal.
        /// </summary>
        public bool Equals(CarbonEmissionInPeatCoefficients other)
        {
            return other != null && Ditched == other.Ditched && ClimateZone == other.ClimateZone &&
                   RichSoil.Equals(other.RichSoil) && PoorSoil.Equals(other.PoorSoil);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact runtime type match, so an instance of a derived type never equals
            // a base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((CarbonEmissionInPeatCoefficients)obj);
        }

        /// <summary>
        /// Combines the same four fields that Equals compares, using the 397 multiplier in an
        /// unchecked block so that overflow wraps instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Ditched ? 2 : 1;
                hashCode = (hashCode * 397) * (int)ClimateZone;
                hashCode = (hashCode * 397) ^ RichSoil.GetHashCode();
                hashCode = (hashCode * 397) ^ PoorSoil.GetHashCode();
                return hashCode;
            }
        }
        #endregion

        /// <summary>
        /// Tab-separated: zone, Ditched, rich soil, then poor soil.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}\t{1}\t{2}\t{3}", ClimateZone, Ditched, RichSoil, PoorSoil);
        }



        public override PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        /// <summary>
        /// Looks up the default coefficients for this object's own Ditched and zone. For each
        /// browsable descriptor, it reads the same-named property from that default object and
        /// attaches the value as DefaultValueAttribute. For example, RichSoil's descriptor gets the
        /// default entry's RichSoil value. Ditched and ClimateZone are Browsable(false), so they
        /// never appear in the result. An unknown zone makes this method throw.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var defValues = CarbonEmissionInPeatCoefficientsCollection.GetDefaultCoefficients(_ditched, _climateZone); 

            var coll = new PropertyDescriptorCollection(new PropertyDescriptor[] { });
            var baseCollDescriptors = base.GetProperties();
            foreach (PropertyDescriptor desc in baseCollDescriptors)
            {
                // Strips the inherited DefaultValueAttribute, such as Ditched's true, so that only
                // the table-derived default remains.
                var propAttr = new List<Attribute>(desc.Attributes.Cast<Attribute>().Where(a => !(a is DefaultValueAttribute)));
                
                BrowsableAttribute browse = propAttr.OfType<BrowsableAttribute>().FirstOrDefault();

                if (browse == null || browse.Browsable == true)
                {
                    PropertyInfo prpInfo = GetType().GetProperty(desc.Name);

                    if (prpInfo != null)
                    {
                        // The property is read from the default object, not from this instance.
                        var value = prpInfo.GetValue(defValues);
                        propAttr.Add(new DefaultValueAttribute(value));
                        var newAttCol = new AttributeCollection(propAttr.ToArray());

                        if (PropertyAttributesMatchAttributesFilter(attributes, newAttCol))
                        {
                            var aproDesc = new HeurekaPropertyDescriptor(prpInfo, propAttr.ToArray());
                        
                            coll.Add(aproDesc);
                        }
                    }
                }
            }
            return coll;
        }
    }

    /// <summary>
    /// Supplies display strings for the property grid. For a collection, Ditched chooses between
    /// the ditched and unditched display-name helpers. For a zone object, the result is
    /// "RichSoil;PoorSoil"; RichSoil 1.5 and PoorSoil 0.8 give "1.5;0.8". Other conversions fall to
    /// ExpandableObjectConverter, which lets the grid expand the nested properties.
    /// </summary>
    internal class CarbonEmissionInPeatCoefficientsConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(string) && value is CarbonEmissionInPeatCoefficientsCollection)
            {
                var peat = (CarbonEmissionInPeatCoefficientsCollection)value;
                if (peat.Ditched)
                {
                    return DefaultCarbonEmissionInPeatCoefficients.GetDitchedPeatDisplayName(peat);
                }
                return DefaultCarbonEmissionInPeatCoefficients.GetUnditchedPeatDisplayName(peat);
            }
            else if (destType == typeof(string) && value is CarbonEmissionInPeatCoefficients)
            {
                var peat = (CarbonEmissionInPeatCoefficients)value;
                // string.Format uses the current culture, not the culture argument, so under a
                // comma-decimal culture the example becomes "1,5;0,8".
                return string.Format("{0};{1}", peat.RichSoil, peat.PoorSoil);
            }
            return base.ConvertTo(context, culture, value, destType);
        }
    }
}
