namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    using System;
    using System.Linq;
    using Teldevex.Heureka.DomainLayer.ProjectHandling;
    using System.ComponentModel;
    using Teldevex.Heureka.BaseLayer.SerializationManagement;
    using System.Runtime.Serialization;
    using Teldevex.Heureka.BaseLayer.ComponentModel;
    using Teldevex.Heureka.DomainLayer.Forest;
    using Teldevex.Heureka.BaseLayer.Utilities;
    using Teldevex.Heureka.BaseLayer.CommandHandling;

    /// <summary>
    /// Six positive reduction factors, an upper and a lower curve for each of pine, spruce and
    /// other species.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(DefaultValueObjectConverter))]
    public class ThinningGuideReductionFactors : UndoablePropertyChangedBase, ISerializable, ICloneable
    {
        private double _pineUpperCurve;
        private double _pineLowerCurve;
        private double _spruceUpperCurve;
        private double _spruceLowerCurve;
        private double _otherUpperCurve;
        private double _otherLowerCurve;

        [DisplayName("Pine Upper Curve")]
        [Description("Reduction factor upper curve pine")]
        [Unit("Factor")]
        /// <summary>
        /// Gets or sets the pineupper.
        /// </summary>
        /// <value>The pineupper.</value>
        public double PineUpper
        {
            get {return this._pineUpperCurve;}
            set {
                // Each setter rejects zero and negative values before ChangeProperty, so a
                // rejected edit is not recorded for undo.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("value", "Reduction factor must be > 0");
                this.ChangeProperty(ref this._pineUpperCurve, value, "PineUpper"); 
            }
        }

        [DisplayName("Pine Lower Curve")]
        [Description("Reduction factor lower curve pine")]
        [Unit("Factor")]
        /// <summary>
        /// Gets or sets the pinelower.
        /// </summary>
        /// <value>The pinelower.</value>
        public double PineLower
        {
            get { return this._pineLowerCurve; }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("value", "Reduction factor must be > 0");
                this.ChangeProperty(ref this._pineLowerCurve, value, "PineLower");
            }
        }

        [DisplayName("Spruce Upper Curve")]
        [Description("Reduction factor upper curve spruce")]
        [Unit("Factor")]
        /// <summary>
        /// Gets or sets the spruceupper.
        /// </summary>
        /// <value>The spruceupper.</value>
        public double SpruceUpper
        {
            get { return this._spruceUpperCurve; }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("value", "Reduction factor must be > 0");
                this.ChangeProperty(ref this._spruceUpperCurve, value, "SpruceUpper");
            }

        }

        [DisplayName("Spruce Lower Curve")]
        [Description("Reduction factor lower curve spruce")]
        [Unit("Factor")]
        /// <summary>
        /// Gets or sets the sprucelower.
        /// </summary>
        /// <value>The sprucelower.</value>
        public double SpruceLower
        {
            get { return this._spruceLowerCurve; }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("value", "Reduction factor must be > 0");
                this.ChangeProperty(ref this._spruceLowerCurve, value, "SpruceLower");
            }
        }

        [DisplayName("Other Upper Curve")]
        [Description("Reduction factor upper curve other species")]
        [Unit("Factor")]
        /// <summary>
        /// Gets or sets the otherupper.
        /// </summary>
        /// <value>The otherupper.</value>
        public double OtherUpper
        {
            get { return this._otherUpperCurve; }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("value", "Reduction factor must be > 0");
                this.ChangeProperty(ref this._otherUpperCurve, value, "OtherUpper");
            }
        }

        [DisplayName("Other Lower Curve")]
        [Description("Reduction factor lower curve other species")]
        [Unit("Factor")]
        /// <summary>
        /// Gets or sets the otherlower.
        /// </summary>
        /// <value>The otherlower.</value>
        public double OtherLower
        {
            get { return this._otherLowerCurve; }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("value", "Reduction factor must be > 0");
                this.ChangeProperty(ref this._otherLowerCurve, value, "OtherLower");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ThinningGuideReductionFactors"/> class.
        /// </summary>
        /// <param name="pineUpperCurve">The pine upper curve.</param>
        /// <param name="pineLowerCurve">The pine lower curve.</param>
        /// <param name="spruceUpperCurve">The spruce upper curve.</param>
        /// <param name="spruceLowerCurve">The spruce lower curve.</param>
        /// <param name="otherUpperCurve">The other upper curve.</param>
        /// <param name="otherLowerCurve">The other lower curve.</param>
        public ThinningGuideReductionFactors(
            double pineUpperCurve, double pineLowerCurve,
            double spruceUpperCurve, double spruceLowerCurve,
            double otherUpperCurve, double otherLowerCurve)
        {
            // The constructor writes the fields directly, bypassing the > 0 checks and change
            // notification, so any value passed in is accepted here.
            this._pineUpperCurve = pineUpperCurve;
            this._pineLowerCurve = pineLowerCurve;
            this._spruceUpperCurve = spruceUpperCurve;
            this._spruceLowerCurve = spruceLowerCurve;
            this._otherUpperCurve = otherUpperCurve;
            this._otherLowerCurve = otherLowerCurve;
        }



        /// <summary>
        /// Initializes a new instance of the <see cref="ThinningGuideReductionFactors" /> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="context">The context.</param>
        public ThinningGuideReductionFactors(SerializationInfo info, StreamingContext context)
        {
            // Values are restored through the public setters via PropertySerializer. A stored
            // value of 0 or less would then throw during loading.
            PropertySerializer.Deserialize(this, info);
        }
    

        #region ISerializable
        /// <summary>
        /// Populates a System.Runtime.Serialization.SerializationInfo with the data
        /// necessary to serialize the target object.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo to 
        /// populate with data.</param>
        /// <param name="context">The destination (see System.Runtime.Serialization.StreamingContext)
        /// for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            PropertySerializer.Serialize(this, info);
        }

        #endregion

        #region Override object methods


        /// <summary>
        /// FxCop wants me to override GetHashCode because I override equals
        /// </summary>
        /// <returns>HashCode combined from all reduction factors</returns>
        public override int GetHashCode()
        {
            // Multiply-and-xor over all six factors, in the same fields Equals compares, so equal
            // instances give equal hashes.
            return ((((_pineUpperCurve.GetHashCode() * 397 ^ _pineLowerCurve.GetHashCode()) * 397 ^ _spruceUpperCurve.GetHashCode()) * 397 ^ _spruceLowerCurve.GetHashCode()) * 397 ^ _otherUpperCurve.GetHashCode()) * 397 ^ _otherLowerCurve.GetHashCode();
        }

        /// <summary>
        /// Compares all reduction factors with those of another instance
        /// </summary>
        /// <param name="other">Object to compare with</param>
        /// <returns>true if equals</returns>
        protected bool Equals(ThinningGuideReductionFactors other)
        {
            // other is not null-checked. The public Equals(object) checks null and type first,
            // then calls this.
            return _pineUpperCurve.Equals(other._pineUpperCurve) && _pineLowerCurve.Equals(other._pineLowerCurve) && _spruceUpperCurve.Equals(other._spruceUpperCurve) && _spruceLowerCurve.Equals(other._spruceLowerCurve) && _otherUpperCurve.Equals(other._otherUpperCurve) && _otherLowerCurve.Equals(other._otherLowerCurve);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact runtime type match is required, so a subclass instance never equals a base
            // instance.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ThinningGuideReductionFactors)obj);
        }

        /// <summary>
        /// Output formatted string
        /// </summary>
        /// <returns>Formatted string</returns>
        public override string ToString()
        {
            return string.Format("{0:N2};{1:N2};{2:N2};{3:N2};{4:N2};{5:N2}",
                this.PineUpper, this.PineLower, this.SpruceUpper, this.SpruceLower,
                this.OtherUpper, this.OtherLower);
        }
        #endregion

        #region ICloceable members
        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>

        public ThinningGuideReductionFactors Clone()
        {
            // Passes through the constructor, which skips validation and notification. That is
            // fine here because the values come from a valid instance.
            return new ThinningGuideReductionFactors(PineUpper, PineLower, SpruceUpper, SpruceLower, OtherUpper, OtherLower);
        }
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

    }
}
