namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    using System;
    using Teldevex.Heureka.DomainLayer.ProjectHandling;
    using System.ComponentModel;
    using Teldevex.Heureka.BaseLayer.SerializationManagement;
    using System.Runtime.Serialization;
    using Teldevex.Heureka.BaseLayer.ComponentModel;
    using Teldevex.Heureka.DomainLayer.Forest;
    using Teldevex.Heureka.BaseLayer.Utilities;
    using Teldevex.Heureka.BaseLayer.CommandHandling;

    /// <summary>
    /// Stem-count limits (stems/ha) per species group. Stands at or below these limits are treated
    /// as previously thinned when no thinning history exists.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(DefaultValueObjectConverter))]
    public class FirstThinningThresholds : UndoablePropertyChangedBase, ISerializable, IComparable<FirstThinningThresholds>, IEquatable<FirstThinningThresholds>, ICloneable
    {
        private int _pineThreshold;
        private int _spruceThreshold;
        private int _otherThreshold;
        
        [DisplayName("Pine Threshold")]
        [Description("Upper limit (stems/ha) to consider pine stands as previously thinned if thinning history is missing")]
        [Unit("stems/ha")]
        /// <summary>
        /// Gets or sets the pinethreshold.
        /// </summary>
        /// <value>The pinethreshold.</value>
        public int PineThreshold
        {
            get { return this._pineThreshold; }
            set
            {
                // No range check is made. Negative or zero limits are accepted.
                this.ChangeProperty(ref this._pineThreshold, value, "PineThreshold");
            }
        }

        [DisplayName("Spruce Threshold")]
        [Description("Upper limit (stems/ha) to consider spruce stands as previously thinned if thinning history is missing")]
        [Unit("stems/ha")]
        /// <summary>
        /// Gets or sets the sprucethreshold.
        /// </summary>
        /// <value>The sprucethreshold.</value>
        public int SpruceThreshold
        {
            get { return this._spruceThreshold; }
            set
            {
                this.ChangeProperty(ref this._spruceThreshold, value, "SpruceThreshold");
            }
        }
        
        [DisplayName("Other Threshold")]
        [Description("Upper limit (stems/ha) to consider all other stands as previously thinned if thinning history is missing")]
        [Unit("stems/ha")]
        /// <summary>
        /// Gets or sets the otherthreshold.
        /// </summary>
        /// <value>The otherthreshold.</value>
        public int OtherThreshold
        {
            get { return this._otherThreshold; }
            set
            {
                this.ChangeProperty(ref this._otherThreshold, value, "OtherThreshold");
            }

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FirstThinningThresholds"/> class.
        /// </summary>
        /// <param name="pineThreshold">The pine threshold.</param>
        /// <param name="spruceThreshold">The spruce threshold.</param>
        /// <param name="otherThreshold">The other threshold.</param>
        public FirstThinningThresholds(int pineThreshold, int spruceThreshold, int otherThreshold)
        {
            this._pineThreshold = pineThreshold;
            this._spruceThreshold = spruceThreshold;
            this._otherThreshold = otherThreshold;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FirstThinningThresholds" /> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="context">The context.</param>
        public FirstThinningThresholds(SerializationInfo info, StreamingContext context)
        {
            PropertySerializer.Deserialize(this, info);
        }



        #region ISerializable

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            PropertySerializer.Serialize(this, info);
        }
        #endregion

        #region IComparable members
        /// <summary>
        /// Compares the current instance with another object of the same type and
        /// returns an integer that indicates whether the current instance precedes,
        /// follows, or occurs in the same position in the sort order as the other object.
        /// </summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>A 32-bit signed integer that indicates the relative order of the objects being compared.
        /// The return value has the following meanings:
        /// Less than zero This instance precedes obj in the sort order.
        /// Zero This instance occurs in the same position in the sort order as obj.
        /// Greater than zero This instance follows obj in the sort order.
        /// </returns>
        public int CompareTo(FirstThinningThresholds other)
        {
            // Orders by pine first, then spruce, then other. Subtraction can overflow for values
            // of opposite sign far apart, such as int.MinValue against 1, and then gives the wrong
            // sign. Equality checks are not affected.
            if (this.PineThreshold != other.PineThreshold)
                return this.PineThreshold - other.PineThreshold;
            if (this.SpruceThreshold != other.SpruceThreshold)
                return this.SpruceThreshold - other.SpruceThreshold;
            if (this.OtherThreshold != other.OtherThreshold)
                return this.OtherThreshold - other.OtherThreshold;
            return 0;
        }


        #endregion IComparable members

        #region Implementation of IEquatable<T>
        public bool Equals(FirstThinningThresholds other)
        {
            // Equal when all three thresholds match, because CompareTo only returns 0 when every
            // field is equal.
            return other != null && this.CompareTo(other) == 0;
        }

        #endregion

        public override bool Equals(object obj)
        {
            FirstThinningThresholds other = obj as FirstThinningThresholds;
            // GetHashCode is not overridden here, so hashing comes from the base class and may not
            // follow this value equality.
            return other != null && this.Equals(other);
        }

        public override string ToString()
        {
            // Written as "pine;spruce;other", for example "1200;1500;1000".
            return string.Format("{0};{1};{2}", this.PineThreshold, this.SpruceThreshold, this.OtherThreshold);
        }

        #region ICloceable members
        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public FirstThinningThresholds Clone()
        {
            return new FirstThinningThresholds(this.PineThreshold, this.SpruceThreshold, this.OtherThreshold);
        }
        object System.ICloneable.Clone()
        {
            return Clone();
        }
        #endregion
    }
}
