/*
 * Holds ten numeric settings for a total harvest level calculation and presents them for editing
 * in a property grid. Every setter hands its field by reference, the new value and a property name
 * to the base class's ChangeProperty. Copies are made through the copy constructor, which both
 * Clone methods use. Custom serialization writes all ten values and reads them back, tolerating
 * streams that lack the last two entries. Equality and hashing cover all ten fields.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Design;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Properties;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    /// Because the class implements ISerializable, the formatter calls GetObjectData and the
    /// private serialization constructor rather than copying fields itself. The Editor attribute
    /// binds a custom UITypeEditor for property grid editing.
    /// </summary>
    [Serializable]
    [Editor(typeof(TotalHarvestLevelConfigurationEditor), typeof(UITypeEditor))]
    public class TotalHarvestLevelConfiguration : UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<TotalHarvestLevelConfiguration>
    {
        private double _alfa;
        private double _beta;
        private double _gamma;
        private double _delta;
        private double _epsilon;
        private double _R10Percentage;
        private double _R09Percentage;
        private double _R07Percentage;
        /// <summary>
        /// Starts at 1.0, both in the default constructor and when a deserialized stream has no
        /// entry for it.
        /// </summary>
        private double _harvestLevelFactor;
        /// <summary>
        /// Starts at 0.95 and is shown through PercentTypeConverter, like the three area
        /// percentages.
        /// </summary>
        private double _firstPeriodGrowthAdjust;

        /// <summary>
        /// These starting values match each property's DefaultValue attribute, so a designer treats
        /// a fresh instance as unchanged and reset restores these numbers.
        /// </summary>
        public TotalHarvestLevelConfiguration()
        {
            _alfa = 0;
            _beta = 0;
            _gamma = 0;
            _delta = 0;
            _epsilon = 0;
            _R10Percentage = 0;
            _R09Percentage = 0;
            _R07Percentage = 0;
            _harvestLevelFactor = 1.0;
            _firstPeriodGrowthAdjust = 0.95;
        }

        /// <summary>
        /// Assigns the fields directly, so no ChangeProperty call is made for the new object. A
        /// null original throws NullReferenceException. Every field is a double, so the copy shares
        /// no state with the original.
        /// </summary>
        public TotalHarvestLevelConfiguration(TotalHarvestLevelConfiguration original)
        {
            this._alfa = original.Alfa;
            this._beta = original.Beta;
            this._gamma = original.Gamma;
            this._delta = original.Delta;
            this._epsilon = original.Epsilon;
            this._R10Percentage = original.R10Percentage;
            this._R09Percentage = original.R09Percentage;
            this._R07Percentage = original.R07Percentage;
            this._harvestLevelFactor = original.HarvestLevelFactor;
            this._firstPeriodGrowthAdjust = original.FirstPeriodGrowthAdjustFactor;
        }

        /// <summary>
        /// Chaining to this() puts the defaults in place first, so any value not read below keeps
        /// its default.
        /// </summary>
        private TotalHarvestLevelConfiguration(SerializationInfo info, StreamingContext context)
            :this()
        {
            // A null info leaves the instance with the default values.
            if (info != null)
            {
                // The first eight entries are required: GetValue throws SerializationException
                // when a name is missing.
                _alfa = (double)info.GetValue("_alfa", typeof(double));
                _beta = (double)info.GetValue("_beta", typeof(double));
                _gamma = (double)info.GetValue("_gamma", typeof(double));
                _delta = (double)info.GetValue("_delta", typeof(double));
                _epsilon = (double)info.GetValue("_epsilon", typeof(double));
                _R10Percentage = (double)info.GetValue("_R10Percentage", typeof(double));
                _R09Percentage = (double)info.GetValue("_R09Percentage", typeof(double));
                _R07Percentage = (double)info.GetValue("_R07Percentage", typeof(double));

                // SerializationInfo has no lookup that tests whether a name exists, so the entries
                // are scanned to see which optional values are present before calling GetValue.
                bool hasHarvestLevelFactor = false;
                bool hasFirstPeriodGrowthAdjust = false;
                SerializationInfoEnumerator enumerator = info.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current.Name == "_harvestLevelFactor")
                    {
                        hasHarvestLevelFactor = true;
                    }
                    else if (enumerator.Current.Name == "_firstPeriodGrowthAdjust")
                    {
                        hasFirstPeriodGrowthAdjust = true;
                    }
                }
                // For example, a stream holding only the eight required entries yields
                // HarvestLevelFactor 1.0 and FirstPeriodGrowthAdjustFactor 0.95. Here the 1.0 is
                // set explicitly, while the 0.95 below comes from this().
                _harvestLevelFactor = (hasHarvestLevelFactor)
                    ? (double)info.GetValue("_harvestLevelFactor", typeof(double))
                    : 1.0;
                if (hasFirstPeriodGrowthAdjust)
                {
                    _firstPeriodGrowthAdjust = (double)info.GetValue("_firstPeriodGrowthAdjust", typeof(double));
                }
            }
        }

        #region properties

        /// <summary>
        /// The DefaultValue is written as 0d so that it is a double and compares equal to the
        /// property's value. An int 0 would never match, and the property would always appear
        /// modified.
        /// </summary>
        [Description("Alfa")]
        [DefaultValue(0d)]
        public double Alfa
        {
            get { return _alfa; }
            set
            {
                ChangeProperty(ref this._alfa, value, "Alfa");
            }
        }

        [Description("Beta")]
        [DefaultValue(0d)]
        public double Beta
        {
            get { return _beta; }
            set
            {
                ChangeProperty(ref this._beta, value, "Beta");
            }
        }

        [Description("Gamma")]
        [DefaultValue(0d)]
        public double Gamma
        {
            get { return _gamma; }
            set
            {
                ChangeProperty(ref this._gamma, value, "Gamma");
            }
        }

        [Description("Delta")]
        [DefaultValue(0d)]
        public double Delta
        {
            get { return _delta; }
            set
            {
                ChangeProperty(ref this._delta, value, "Delta");
            }
        }

        [Description("Epsilon")]
        [DefaultValue(0d)]
        public double Epsilon
        {
            get { return _epsilon; }
            set
            {
                ChangeProperty(ref this._epsilon, value, "Epsilon");
            }
        }
        /// <summary>
        /// PercentTypeConverter governs how this value is displayed and parsed in the grid. The
        /// stored field holds whatever value the converter produces.
        /// </summary>
        [Description("Area with Relative Age 1.0 (%)")]
        [DefaultValue(0d)]
        [TypeConverter(typeof(PercentTypeConverter))]
        public double R10Percentage
        {
            get { return _R10Percentage; }
            set
            {
                ChangeProperty(ref this._R10Percentage, value, "R10Percentage");
            }
        }

        [Description("Area with Relative Age 0.9 (%)")]
        [DefaultValue(0d)]
        [TypeConverter(typeof(PercentTypeConverter))]
        public double R09Percentage
        {
            get { return _R09Percentage; }
            set
            {
                ChangeProperty(ref this._R09Percentage, value, "R09Percentage");
            }
        }

        [Description("Area with Relative Age 0.7 (%)")]
        [DefaultValue(0d)]
        [TypeConverter(typeof(PercentTypeConverter))]
        public double R07Percentage
        {
            get { return _R07Percentage; }
            set
            {
                ChangeProperty(ref this._R07Percentage, value, "R07Percentage");
            }
        }

        [Description("Harvest Level Factor")]
        [DefaultValue(1.0)]
        public double HarvestLevelFactor
        {
            get { return _harvestLevelFactor; }
            set
            {
                ChangeProperty(ref this._harvestLevelFactor, value, "HarvestLevelFactor");
            }
        }

        [Description("Harvest Level Factor")]
        [DefaultValue(0.95)]
        [TypeConverter(typeof(PercentTypeConverter))]
        public double FirstPeriodGrowthAdjustFactor
        {
            // The name passed to ChangeProperty is "FirstPeriodGrowthAdjustFactor", while the
            // serialization key is "_firstPeriodGrowthAdjust". Renaming either one must not change
            // the other.
            get { return _firstPeriodGrowthAdjust; }
            set
            {
                ChangeProperty(ref this._firstPeriodGrowthAdjust, value, "FirstPeriodGrowthAdjustFactor");
            }
        }

        #endregion properties

        #region methods

        /// <summary>
        /// Returns a resource string instead of the values, so a collapsed property grid cell shows
        /// that text.
        /// </summary>
        public override string ToString()
        {
            return Resources.ControlTableNestedPropertyText_Click_to_Edit;
        }

        #endregion

        #region ICloneable

        /// <summary>
        /// The typed copy is produced through the copy constructor.
        /// </summary>
        public TotalHarvestLevelConfiguration Clone()
        {
            return new TotalHarvestLevelConfiguration(this);
        }

        /// <summary>
        /// Satisfies ICloneable by returning the same typed copy as an object.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        #region ISerializable

        /// <summary>
        /// Each key here must match the name the serialization constructor reads. Renaming a key
        /// makes old streams fail for the eight required values, or fall back to defaults for the
        /// two optional ones.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // With a null info, nothing is written.
            if (info != null)
            {
                info.AddValue("_alfa", _alfa, typeof(double));
                info.AddValue("_beta", _beta, typeof(double));
                info.AddValue("_gamma", _gamma, typeof(double));
                info.AddValue("_delta", _delta, typeof(double));
                info.AddValue("_epsilon", _epsilon, typeof(double));
                info.AddValue("_R10Percentage", _R10Percentage, typeof(double));
                info.AddValue("_R09Percentage", _R09Percentage, typeof(double));
                info.AddValue("_R07Percentage", _R07Percentage, typeof(double));
                info.AddValue("_harvestLevelFactor", _harvestLevelFactor, typeof(double));
                info.AddValue("_firstPeriodGrowthAdjust", _firstPeriodGrowthAdjust, typeof(double));
            }
        }

        #endregion
        #region IEquatable

        /// <summary>
        /// Compares all ten fields exactly with double.Equals. There is no tolerance, so 0.1+0.2
        /// and 0.3 differ, and NaN equals NaN, unlike with ==.
        /// </summary>
        public bool Equals(TotalHarvestLevelConfiguration other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return _alfa.Equals(other._alfa) && _beta.Equals(other._beta) && _gamma.Equals(other._gamma) &&
                   _delta.Equals(other._delta) && _epsilon.Equals(other._epsilon) &&
                   _R10Percentage.Equals(other._R10Percentage) && _R09Percentage.Equals(other._R09Percentage) &&
                   _R07Percentage.Equals(other._R07Percentage) &&
                   _harvestLevelFactor.Equals(other._harvestLevelFactor) && _firstPeriodGrowthAdjust.Equals(other._firstPeriodGrowthAdjust);
        }

        /// <summary>
        /// The exact type check means an instance of a derived class never equals an instance of
        /// this class, even when every field matches.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return Equals((TotalHarvestLevelConfiguration)obj);
        }

        /// <summary>
        /// Combines all ten fields in declaration order, so instances that are equal under Equals
        /// get the same hash. The fields are mutable, so the hash changes when any property is set,
        /// and an instance must not be changed while it is a key in a hashed collection.
        /// </summary>
        public override int GetHashCode()
        {

            // Unchecked lets the repeated multiply by 397 wrap around instead of throwing
            // OverflowException.
            unchecked
            {
                var hashCode = _alfa.GetHashCode();
                hashCode = (hashCode * 397) ^ _beta.GetHashCode();
                hashCode = (hashCode * 397) ^ _gamma.GetHashCode();
                hashCode = (hashCode * 397) ^ _delta.GetHashCode();
                hashCode = (hashCode * 397) ^ _epsilon.GetHashCode();
                hashCode = (hashCode * 397) ^ _R10Percentage.GetHashCode();
                hashCode = (hashCode * 397) ^ _R09Percentage.GetHashCode();
                hashCode = (hashCode * 397) ^ _R07Percentage.GetHashCode();
                hashCode = (hashCode * 397) ^ _harvestLevelFactor.GetHashCode();
                hashCode = (hashCode * 397) ^ _firstPeriodGrowthAdjust.GetHashCode();
                return hashCode;
            }
        }
        #endregion
    }
}
