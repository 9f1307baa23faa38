using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
    /// <summary>
    /// The factors for sapling damages, defining how big parts of trees are damaged (in 0-1).
    /// </summary>
    /// <remarks>
    /// These should not be used directly from applications.
    /// </remarks>
    [Serializable]
    [TypeConverter(typeof(DefaultValueObjectConverter))]
    public class SaplingDamageFactors : UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<SaplingDamageFactors>
    {
        /// <summary>
        /// SaplingDamageFactors constructor
        /// </summary>
        /// <param name="moose">moose damage factor</param>
        /// <param name="vole">vole damage factor</param>
        /// <param name="snowBreak">snow break damage factor</param>
        /// <param name="whip">whip damage factor</param>
        /// <param name="frost">frost factor</param>
        /// <param name="snowBlight">snow blight</param>
        /// <param name="other">other</param>
        public SaplingDamageFactors(double moose, double vole, double snowBreak, double whip, double frost,
                                    double snowBlight, double other)
        {
            // The factors are stored as given without the non-negative check the property setters
            // apply, and no change notification is raised.
            _moose = moose;
            _vole = vole;
            _snowBreak = snowBreak;
            _whip = whip;
            _frost = frost;
            _snowBlight = snowBlight;
            _other = other;
        }

        /// <summary>
        /// SaplingDamageFactors constructor
        /// </summary>
        /// <param name="defaultFactor">factor in [0,1]</param>
        public SaplingDamageFactors(double defaultFactor)
        {
            // Every factor takes the same value; like the other constructor this skips the setter
            // check, so a negative value is stored as is.
            _moose = defaultFactor;
            _vole = defaultFactor;
            _snowBreak = defaultFactor;
            _whip = defaultFactor;
            _frost = defaultFactor;
            _snowBlight = defaultFactor;
            _other = defaultFactor;
        }

        /// <summary>
        /// Each factor defaults to 1.0, matching its DefaultValue attribute; the value is a
        /// multiplier and may exceed 1, so 1.0 leaves a damage level unchanged.
        /// </summary>
        private double _moose = 1.0;

        /// <summary>
        /// Moose damage factor (can be > 1)
        /// </summary>
        [Description("Adjustment factor for moose browsing damages")]
        [DefaultValue(1.0)]
        [PropertyOrder(1)]
        public double Moose
        {
            get { return _moose; }
            set
            {
                // Zero is allowed and removes that damage kind; only negative values are rejected.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Value must be >= 0");
                // The name passed here is the one listeners and undo see, so it must match the
                // property name exactly.
                ChangeProperty(ref _moose, value, "Moose");
            }
        }

        // vole fraction (smågnagare)
        private double _vole = 1.0;

        /// <summary>
        /// Vole damage factor (can be > 1)
        /// </summary>
        [Description("Adjustment factor for vole eating damages")]
        [DefaultValue(1.0)]
        [DisplayName("Vole")]
        [PropertyOrder(2)]
        public double Vole
        {
            get { return _vole; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Value must be >= 0");
                ChangeProperty(ref _vole, value, "Vole");
            }
        }

        // snow break fraction
        private double _snowBreak = 1.0;

        /// <summary>
        /// Snow break damage factor (can be > 1)
        /// </summary>
        [Description("Adjustment factor for snow-break damages")]
        [DefaultValue(1.0)]
        [DisplayName("Snow-break")]
        [PropertyOrder(3)]
        public double Snowbreak
        {
            get { return _snowBreak; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Value must be >= 0");
                // The notified name is "Snowbreak", the property name, not the field name.
                ChangeProperty(ref _snowBreak, value, "Snowbreak");
            }
        }

        private double _snowBlight = 1.0;

        /// <summary>
        /// Snow blight damage factor (can be > 1)
        /// </summary>
        [Description("Adjustment factor for Phacidium infestans damages (snöskytte)")]
        [DefaultValue(1.0)]
        [DisplayName("Snow blight (snöskytte)")]
        [PropertyOrder(4)]
        public double SnowBlight
        {
            get { return _snowBlight; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Value must be >= 0");
                ChangeProperty(ref _snowBlight, value, "SnowBlight");
            }
        }

        // fraction of frost damaged plants
        private double _frost = 1.0;

        /// <summary>
        /// Frost damage factor (can be > 1)
        /// </summary>
        [Description("Adjustment factor frost damages")]
        [DefaultValue(1.0)]
        [DisplayName("Frost")]
        [PropertyOrder(5)]
        public double Frost
        {
            get { return _frost; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Value must be >= 0");
                ChangeProperty(ref _frost, value, "Frost");
            }
        }

        // fraction of whip damaged plants
        private double _whip = 1.0;

        /// <summary>
        /// Whip damage factor (can be > 1)
        /// </summary>
        [Description("Adjustment factor for whip damages (from another tree)")]
        [DefaultValue(1.0)]
        [DisplayName("Whip")]
        [PropertyOrder(6)]
        public double Whip
        {
            get { return _whip; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Value must be >= 0");
                ChangeProperty(ref _whip, value, "Whip");
            }
        }

        private double _other = 1.0;

        /// <summary>
        /// Other damage factor (can be > 1)
        /// </summary>
        [Description("Adjustment factor for other damages")]
        [DefaultValue(1.0)]
        [DisplayName("Other")]
        [PropertyOrder(7)]
        public double Other
        {
            get { return _other; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Value must be >= 0");
                ChangeProperty(ref _other, value, "Other");
            }
        }

        /// <summary>
        /// Sum of all damage factors.
        /// </summary>
        public double GetSum()
        {
            // With all factors at the default 1.0 the sum is 7.0; if SetValue(0.5) has been called
            // it is 3.5.
            return _moose + _vole + _snowBlight + _snowBreak + _whip + _frost + _other;
        }

        public override string ToString()
        {
            // The output order is moose, vole, snow break, snow blight, frost, whip, other, which
            // differs from the constructor order, so this text cannot be fed back positionally
            // into the constructor.
            return string.Format("{0};{1};{2};{3};{4};{5};{6}", _moose, _vole, _snowBreak, _snowBlight, _frost, _whip, _other);
        }

        #region IEquatable<SaplingDamageFactors> Members

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="obj">Object to compare with current instance.</param>
        /// <returns>Value indicating equality.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so a derived instance never equals a base instance
            // even with equal factors.
            if (obj.GetType() != GetType()) return false;
            return Equals((SaplingDamageFactors) obj);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">Object to compare with current instance.</param>
        /// <returns>Value indicating equality.</returns>
        public bool Equals(SaplingDamageFactors other)
        {
            if (ReferenceEquals(null, other)) return false;
            // Exact double comparison is used, so values that differ only by rounding are unequal.
            return _moose.Equals(other._moose) && _vole.Equals(other._vole) && _snowBreak.Equals(other._snowBreak) &&
                   _whip.Equals(other._whip) && _frost.Equals(other._frost) && _snowBlight.Equals(other._snowBlight) &&
                   _other.Equals(other._other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The hash combines the same seven fields that Equals compares, so equal objects
                // get equal hashes; unchecked lets the multiply by 397 wrap instead of throwing.
                int hashCode = _moose.GetHashCode();
                hashCode = (hashCode * 397) ^ _vole.GetHashCode();
                hashCode = (hashCode * 397) ^ _snowBreak.GetHashCode();
                hashCode = (hashCode * 397) ^ _whip.GetHashCode();
                hashCode = (hashCode * 397) ^ _frost.GetHashCode();
                hashCode = (hashCode * 397) ^ _snowBlight.GetHashCode();
                hashCode = (hashCode * 397) ^ _other.GetHashCode();
                return hashCode;
            }
        }

        #endregion

        #region ICloneable Members

        public SaplingDamageFactors Clone()
        {
            // The copy starts with no listeners or undo state of its own, since only the seven
            // values are passed on.
            return new SaplingDamageFactors(_moose, _vole, _snowBreak, _whip, _frost, _snowBlight, _other);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion ICloneable Members

        #region ISerializable Members

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true),
         SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names must stay in step with the deserialization constructor, because
            // renaming one breaks reading stored data.
            info.AddValue("moose", _moose);
            info.AddValue("vole", _vole);
            info.AddValue("snowBreak", _snowBreak);
            info.AddValue("frost", _frost);
            info.AddValue("whip", _whip);
            info.AddValue("snowBlight", _snowBlight);
            info.AddValue("other", _other);
        }

        protected SaplingDamageFactors(SerializationInfo info, StreamingContext context)
        {
            // With a null info the field initializers leave every factor at 1.0.
            if (info != null)
            {
                // GetDouble throws if a key is missing, so data written without all seven keys
                // cannot be read.
                _moose = info.GetDouble("moose");
                _vole = info.GetDouble("vole");
                _snowBreak = info.GetDouble("snowBreak");
                _frost = info.GetDouble("frost");
                _whip = info.GetDouble("whip");
                _snowBlight = info.GetDouble("snowBlight");
                _other = info.GetDouble("other");
            }
        }
        #endregion ISerializable Members



        /// <summary>
        /// Sets all damage factors to the given value.
        /// </summary>
        /// <param name="val"></param>
        public void SetValue(double val)
        {
            // Fields are written directly, so there is no range check, no change notification and
            // no undo entry.
            _moose = val;
            _vole = val;
            _snowBreak = val;
            _whip = val;
            _frost = val;
            _snowBlight = val;
            _other = val;
        }
    }
}
