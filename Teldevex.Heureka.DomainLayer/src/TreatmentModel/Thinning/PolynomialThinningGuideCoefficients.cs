using System;
using System.Linq;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    /// <summary>
    /// This class contains all the coefficients for a polynomial of the same form as
    /// the original basal area model.
    /// </summary>
    [Serializable]
    public class PolynomialThinningGuideCoefficients : HuginThinningGuideCoefficients, ICloneable, IEquatable<PolynomialThinningGuideCoefficients>
    {
        /// <summary>
        /// Site-index adjustment; every species default sets it to zero.
        /// </summary>
        private double _siAdjustment;
        private double[] _dominantHeightCoefficients;


        public double[] DominantHeightPowerCoefficients
        {
            get => _dominantHeightCoefficients;
            set => _dominantHeightCoefficients = value;
        }

        public double SiteIndexAdjustment
        {
            get => _siAdjustment;
            set => _siAdjustment = value;
        }

        /// <summary>
        /// The array is stored as given, not copied, so later changes by the caller show up in this
        /// instance.
        /// </summary>
        public PolynomialThinningGuideCoefficients(double constant, double cSiteIndex, double cDominantHeight, double[] cDominantHeightsPower, double siAdjustment) : base(constant, cSiteIndex, cDominantHeight)
        {
            _dominantHeightCoefficients = cDominantHeightsPower;
            _siAdjustment = siAdjustment;
        }


        /// <summary>
        /// The polynomial fields are filled by ReadSerializationData rather than here.
        /// </summary>
        protected PolynomialThinningGuideCoefficients(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }


        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(PolynomialThinningGuideCoefficients other)
        {
            // Arrays are compared element by element after the lengths match, so two instances
            // with equal values in separate arrays are equal. Both arrays must be non-null.
            return base.Equals(other) && _siAdjustment.Equals(other._siAdjustment) && _dominantHeightCoefficients.Length == other._dominantHeightCoefficients.Length &&
                !_dominantHeightCoefficients.Where((t, i) => !t.Equals(other._dominantHeightCoefficients[i])).Any();
        }


        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            PolynomialThinningGuideCoefficients other = obj as PolynomialThinningGuideCoefficients;
            return other != null && Equals(other);
        }


        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Every dominant-height power coefficient is included in the text, so for the
            // default Pine array {1.2568, -0.0747, 0.0022, -0.0000252, 0} all five
            // values appear.
            string s = string.Join("; ", _dominantHeightCoefficients.ToList());
            return base.ToString() + "; " + s;
        }

        /// <summary>
        /// The count grows with the array length, so the five-term species defaults add five
        /// coefficients to the base count.
        /// </summary>
        public override int NumberOfCoefficients => base.NumberOfCoefficients + _dominantHeightCoefficients.Length;

        public PolynomialThinningGuideCoefficients Clone()
        {
            PolynomialThinningGuideCoefficients ret = (PolynomialThinningGuideCoefficients)base.Clone();
            // The array is copied so that editing the clone's coefficients never changes this
            // instance; the adjustment is a value type and is copied directly.
            ret._dominantHeightCoefficients = (double[])_dominantHeightCoefficients.Clone();
            ret._siAdjustment = _siAdjustment;
            return ret;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }


        /// <summary>
        /// Implement this method to serialize data. The method is called 
        /// on serialization.
        /// </summary>
        /// <param name="sw">The SerializationWriter to use for writing purposing.</param>
        protected internal override void WriteSerializationData(SerializationWriter sw)
        {
            base.WriteSerializationData(sw);

            // Fields are written after the base data in the order length, array elements,
            // site-index adjustment; ReadSerializationData reads them back in the same order.
            sw.Write(_dominantHeightCoefficients.Length);
            for (int i = 0; i < _dominantHeightCoefficients.Length; i++)
            {
                sw.Write(_dominantHeightCoefficients[i]);
            }
            sw.Write(_siAdjustment);
        }


        /// <summary>
        /// Implement this method to deserialize data. The method is called 
        /// on deserialization.
        /// </summary>
        /// <param name="sr">The SerializationReader to use for reading purpose.</param>
        protected internal override void ReadSerializationData(SerializationReader sr)
        {
            base.ReadSerializationData(sr);

            // The count written ahead of the array sets its length here, so any stream whose array
            // length differs still round-trips; the read order must match the write order exactly.
            int coefficientCount = sr.ReadInt32();
            _dominantHeightCoefficients = new double[coefficientCount];
            for (int i = 0; i < coefficientCount; i++)
            {
                _dominantHeightCoefficients[i] = sr.ReadDouble();
            }
            _siAdjustment = sr.ReadDouble();
        }
    }
}
