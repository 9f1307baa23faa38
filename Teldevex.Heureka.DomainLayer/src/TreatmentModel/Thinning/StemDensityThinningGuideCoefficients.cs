/*
 * Holds the seven double coefficients of a stem-density thinning guide as settable properties. It
 * offers value equality over all seven, a member-wise clone and one fixed field order shared by
 * ToString, WriteSerializationData and ReadSerializationData. Because every field is a double, a
 * clone is fully independent of its source, so edits to one never show up in the other. The write
 * and read methods must keep the same order, Epsilon through MaxStemsUpperCurve, or a stored set
 * comes back with its values in the wrong properties.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    using System;
    using System.Linq;
    using System.ComponentModel;
    using Teldevex.Heureka.BaseLayer.Utilities;
    using Teldevex.Heureka.BaseLayer.SerializationManagement;
    using System.Runtime.Serialization;

    /// <summary>
    /// ICloneable implemented so HEUREKA won't share the same instance as the project file being loaded.
    /// This is necessary to let the user undo modifications that changes the pine setting.
    /// </summary>
    [Serializable]
    public class StemDensityThinningGuideCoefficients : ICloneable,IEquatable<StemDensityThinningGuideCoefficients>
    {

        #region constructors
        /// <summary>
        /// Parameters come in the order epsilon, delta, beta and then the four curve values, which
        /// matches the order used by serialization and ToString rather than the order in which the
        /// properties are declared.
        /// </summary>
        public StemDensityThinningGuideCoefficients(double epsilon, double delta, double beta, double lowerCurveCoeff, double minStemsLowerCurve, double minStemsUpperCurve, double maxStemsUpperCurve)
        {
            this.Epsilon = epsilon;
            this.Delta = delta;
            this.Beta =beta;
            this.LowerCurveCoeff = lowerCurveCoeff;
            this.MinStemsLowerCurve = minStemsLowerCurve;
            this.MinStemsUpperCurve = minStemsUpperCurve;
            this.MaxStemsUpperCurve = maxStemsUpperCurve;
        }

        #endregion

        /// <summary>
        /// MemberwiseClone copies all seven doubles by value, so the clone shares no state with
        /// this instance.
        /// </summary>
        public StemDensityThinningGuideCoefficients Clone()
        {
            return (StemDensityThinningGuideCoefficients)this.MemberwiseClone();

        }

        /// <summary>
        /// Fixed at 7, the number of coefficient properties; adding one means updating this value,
        /// Equals, ToString and both serialization methods together.
        /// </summary>
        public int NumberOfCoefficients
        {
            get { return 7; }
        }
        [Description("Upper curve parameter Delta in 10000/(Delta^2 * domHeight^2)")]
        public double Delta { get; set; }

        public double Beta { get; set; }

        public double Epsilon { get; set; }

        public double LowerCurveCoeff { get; set; }

        public double MinStemsLowerCurve { get; set; }

        public double MinStemsUpperCurve { get; set; }

        public double MaxStemsUpperCurve { get; set; }

        #region IClonable Members
        object System.ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

    #region Implementation of IEquatable<T>
        /// <summary>
        /// Compares each coefficient with double.Equals, so values must match exactly and NaN
        /// counts as equal to NaN; a null argument gives false.
        /// </summary>
        public bool Equals(StemDensityThinningGuideCoefficients other)
        {
            return other != null
                && this.Epsilon.Equals(other.Epsilon)
                && this.Delta.Equals(other.Delta)
                && this.Beta.Equals(other.Beta)
                && this.LowerCurveCoeff.Equals(other.LowerCurveCoeff)
                && this.MinStemsLowerCurve.Equals(other.MinStemsLowerCurve)
                && this.MinStemsUpperCurve.Equals(other.MinStemsUpperCurve)
                && this.MaxStemsUpperCurve.Equals(other.MaxStemsUpperCurve);
        }

        #endregion

        /// <summary>
        /// Any object that is not of this type, including null, gives false before the typed
        /// comparison runs.
        /// </summary>
        public override bool Equals(object obj)
        {
            StemDensityThinningGuideCoefficients other = obj as StemDensityThinningGuideCoefficients;
            return (other != null) && this.Equals(other);
        }

        /// <summary>
        /// Lists the coefficients in serialization order with a precision chosen per field and a
        /// trailing separator; in a culture that uses a point as decimal separator, an Epsilon of
        /// 0.2 shows as 0.200 and a Beta of 15 as 15.00.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0:N3}; {1:N4}; {2:N2}; {3:N3}; {4:N4}; {5:N4}; {6:N4}; ",
                this.Epsilon, this.Delta, this.Beta, this.LowerCurveCoeff,
                this.MinStemsLowerCurve, this.MinStemsUpperCurve, this.MaxStemsUpperCurve);
        }

        #region Methods supporting IPersist

        /// <summary>
        /// Writes own data to the serialized stream
        /// </summary>
        /// <param name="sw">Open serialization writer</param>
        internal void WriteSerializationData(SerializationWriter sw)
        {
            // This order must mirror ReadSerializationData exactly, since the reader takes the
            // values back purely by position.
            sw.Write(this.Epsilon);
            sw.Write(this.Delta);
            sw.Write(this.Beta);
            sw.Write(this.LowerCurveCoeff);
            sw.Write(this.MinStemsLowerCurve);
            sw.Write(this.MinStemsUpperCurve);
            sw.Write(this.MaxStemsUpperCurve);
        }

        /// <summary>
        /// Reads own data from the serialized stream
        /// </summary>
        /// <param name="sr">Open serialization reader</param>
        internal void ReadSerializationData(SerializationReader sr)
        {
            // Reads seven doubles in the same order they were written and overwrites every
            // coefficient.
            this.Epsilon = sr.ReadDouble();
            this.Delta = sr.ReadDouble();
            this.Beta = sr.ReadDouble();
            this.LowerCurveCoeff = sr.ReadDouble();
            this.MinStemsLowerCurve = sr.ReadDouble();
            this.MinStemsUpperCurve = sr.ReadDouble();
            this.MaxStemsUpperCurve = sr.ReadDouble();
        }

        /// <summary>
        /// Serialization private ctor
        /// </summary>
        /// <param name="info">Serialized infromation</param>
        /// <param name="context">Streaming context of the object. FxCop suggests that I should provide this ctor</param>
        protected StemDensityThinningGuideCoefficients(SerializationInfo info, StreamingContext context)
        {}

        #endregion

    }
}
