namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ComponentModel;
    using Teldevex.Heureka.DomainLayer.CommonForestModels;
    using Teldevex.Heureka.DomainLayer.Forest;
    using Teldevex.Heureka.DomainLayer.ProjectHandling;
    using System.Globalization;
    using System.Runtime.Serialization;
    using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
    using Teldevex.Heureka.BaseLayer.ComponentModel;
    using Teldevex.Heureka.BaseLayer.Utilities;
    using Teldevex.Heureka.BaseLayer.CommandHandling;

    /// <summary>
    /// The threshold setting for thinning. When enabled, an area needs at least MinProportion of
    /// its volume in SpeciesGroup to qualify for thinning or selection felling.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(DefaultValueObjectConverter))]
    public class ThinningSpeciesProportionThreshold : UndoablePropertyChangedBase, ISerializable, ICloneable, IEquatable<ThinningSpeciesProportionThreshold>
    {
        private bool _enable;
        private SpeciesGroupCode _speciesGroup;
        private double _minProportion;

        /// <summary>
        /// Initializes a new instance of the <see cref="ThinningSpeciesProportionThreshold"/> class.
        /// </summary>
        /// <param name="enabled">Is the proportion threshold enabled?</param>
        /// <param name="sp">The species used in the check</param>
        /// <param name="minproportion">A min proportion that is required to thin</param>
        public ThinningSpeciesProportionThreshold(bool enabled, SpeciesGroupCode sp, double minproportion)
        {
            // Goes through the property setters, so constructing an instance also raises change
            // notifications.
            this.EnableThreshold = enabled;
            this.SpeciesGroup = sp;
            this.MinProportion = minproportion;
        }

        public ThinningSpeciesProportionThreshold(SerializationInfo info, StreamingContext context)
        {
            // The members are restored by PropertySerializer from the public properties, so
            // renaming a property affects reading existing stored data.
            PropertySerializer.Deserialize(this, info);
        }

        [Description("If enabled, allows a species and a proportion to be set. In order for an area to be thinned or selection felled, the area must have at least the specified proportion of volume of the specified species")]
        [DisplayName("Use Species Proportion Threshold")]
        [DefaultValue(false)]
        [PropertyOrder(10)]
        public bool EnableThreshold
        {
            get { return this._enable; }
            set { this.ChangeProperty(ref this._enable, value, "EnableThreshold"); }
        }

        [Description("Species whose proportion must be larger than the minimum threshold value")]
        [DisplayName("Species")]
        [DefaultValue(SpeciesGroupCode.Spruce)]
        [PropertyOrder(20)]
        [TypeConverter(typeof(FilterEnumConverter<SpeciesGroupCode>))]
        [FilterEnumParams(
            SpeciesGroupCode.Pine,
            SpeciesGroupCode.Spruce,
            SpeciesGroupCode.Birch,
            SpeciesGroupCode.Aspen,
            SpeciesGroupCode.Oak,
            SpeciesGroupCode.Beech,
            SpeciesGroupCode.SouthernBroadleaf,
            SpeciesGroupCode.Contorta,
            SpeciesGroupCode.OtherBroadleaf,
            SpeciesGroupCode.Larch)]
        public SpeciesGroupCode SpeciesGroup
        {
            get { return this._speciesGroup; }
            set { this.ChangeProperty<SpeciesGroupCode>(ref this._speciesGroup, value, "SpeciesGroup"); }
        }

        /// <summary>
        /// Gets or sets the minimum proportion.
        /// </summary>
        /// <value>The minimum proportion of the volume that must be of the specified species for an area to be thinned</value>
        [Description("Minimum proportion of the volume required to be the specified species for an area to be applicable for thinning or selection felling")]
        [DisplayName("Min. Proportion")]
        [DefaultValue(0d)]
        [PropertyOrder(30)]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("%")]
        public double MinProportion
        {
            get
            {
                return this._minProportion;
            }

            set
            {
                // No range check is made. ToString treats the value as a fraction, so 0.3 is shown
                // as 30%.
                this.ChangeProperty(ref this._minProportion, value, "MinProportion");
            }
        }

        /// <summary>
        /// Hides the species and proportion properties when the threshold is not enabled
        /// </summary>
        /// <returns>Names of the properties to hide</returns>
        protected override IList<string> GetPropertyNamesToHide()
        {
            List<string> names = new List<string>();
            // The dependent properties are hidden while the threshold is off. Their values are
            // kept and still serialized.
            if (!this.EnableThreshold)
            {
                names.Add("SpeciesGroup");
                names.Add("MinProportion");
            }
            return names;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the state of this object.
        /// </summary>
        /// <returns>A string with state information from this object</returns>
        public override string ToString()
        {
            List<object> objs = new List<object>();
            SpeciesGroupAllConverter converter = new SpeciesGroupAllConverter();
            objs.Add(this.EnableThreshold);
            objs.Add(converter.ConvertTo(null, CultureInfo.CurrentUICulture, this.SpeciesGroup, typeof(string)));
            // Fraction to whole percent, with Convert's banker's rounding. 0.125 becomes 12 and
            // 0.135 becomes 14.
            objs.Add(Convert.ToInt32(this.MinProportion * 100).ToString() + "%");
            return string.Join(";", objs);
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public ThinningSpeciesProportionThreshold Clone()
        {
            return new ThinningSpeciesProportionThreshold(this.EnableThreshold, this.SpeciesGroup, this.MinProportion);
        }

        /// <summary>
        /// Populates a System.Runtime.Serialization.SerializationInfo with the data necessary to serialize the target object.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo to populate with data.</param>
        /// <param name="context">The destination (see System.Runtime.Serialization.StreamingContext) for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            PropertySerializer.Serialize(this, info);
        }

        /// <summary>
        /// FxCop wants me to override equals because I implement IEquatable
        /// </summary>
        /// <param name="obj">Object to compare with</param>
        /// <returns>true if equals</returns>
        public override bool Equals(object obj)
        {
            return (obj is ThinningSpeciesProportionThreshold) && this.Equals((ThinningSpeciesProportionThreshold)obj);
        }

        /// <summary>
        /// Type safe implementation of IEquatable
        /// </summary>
        /// <param name="other">Object to compare with</param>
        /// <returns>true if equals</returns>
        public bool Equals(ThinningSpeciesProportionThreshold other)
        {
            // EnableThreshold is compared as well. Two instances that differ only in being enabled
            // are not equal.
            return (other != null) && (this.EnableThreshold == other.EnableThreshold) && (this.SpeciesGroup == other.SpeciesGroup) && (this.MinProportion == other.MinProportion);
        }

        /// <summary>
        /// FxCop says I have to implement GetHashCode when I overide Equals so here is a bad implementation
        /// </summary>
        /// <returns>Hashcode</returns>
        public override int GetHashCode()
        {
            // Combines two of the fields that Equals compares, so equal instances hash alike.
            return ((17 * 23) + this.SpeciesGroup.GetHashCode()) * 23 + this.MinProportion.GetHashCode();
        }
    }
}
