/*
 * Pairs a species with two polynomial coefficient sets, one labelled before and one after
 * thinning. The sets come either from built-in defaults for the species or from the caller.
 * Equality compares the species and both sets by value. Clone deep-copies both sets. Serialization
 * writes the species as an int and then the before and after sets as objects, and the protected
 * constructor reads them back in that same order.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    [Serializable]
    public class PolynomialThinningGuideSpeciesConfiguration : ICloneable, ISerializable, IEquatable<PolynomialThinningGuideSpeciesConfiguration>
    {
        private BasalAreaCalculatorSpecies _species;
        private PolynomialThinningGuideCoefficients _coefficientsBefore;
        private PolynomialThinningGuideCoefficients _coefficientsAfter;

        public BasalAreaCalculatorSpecies Species
        {
            get => _species;
            set => _species = value;
        }

        public PolynomialThinningGuideCoefficients CoefficientsBefore
        {
            get => _coefficientsBefore;
            set => _coefficientsBefore = value;
        }

        public PolynomialThinningGuideCoefficients CoefficientsAfter
        {
            get => _coefficientsAfter;
            set => _coefficientsAfter = value;
        }


        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(PolynomialThinningGuideSpeciesConfiguration other)
        {
            // Species is compared by enum value, while the coefficient sets use their own Equals,
            // which checks the base terms, the site index adjustment and each power coefficient
            // position by position.
            return 
                _species == other.Species &&
                CoefficientsBefore.Equals(other.CoefficientsBefore) &&
                CoefficientsAfter.Equals(other.CoefficientsAfter);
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
            PolynomialThinningGuideSpeciesConfiguration other = obj as PolynomialThinningGuideSpeciesConfiguration;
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
            // Each coefficient set prints its base terms followed by all of its power
            // coefficients, giving text such as "Pine Before: [...] After: [...]".
            StringBuilder ret = new StringBuilder();
            ret.Append(_species).Append(" Before: ").Append("[").Append(_coefficientsBefore).Append("]").
                Append(" After: ").Append("[").Append(_coefficientsAfter).Append("]");
            return ret.ToString();
        }


        /// <summary>
        /// The species is stored first, but the default builders throw ArgumentOutOfRangeException
        /// for any species other than Pine, Contorta, Spruce, Beech, Oak or Deciduous, so
        /// construction fails for such a species.
        /// </summary>
        public PolynomialThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies species)
        {
            _species = species;
            _coefficientsBefore = createBeforeCoefficients(species);
            _coefficientsAfter = createAfterCoefficients(species);
        }

        /// <summary>
        /// The given coefficient instances are stored as references, not copied, so later changes
        /// to them through the caller's variables also show here.
        /// </summary>
        public PolynomialThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies species, PolynomialThinningGuideCoefficients coefficientsBefore, PolynomialThinningGuideCoefficients coefficientsAfter)
        {
            _species = species;
            _coefficientsBefore = coefficientsBefore;
            _coefficientsAfter = coefficientsAfter;
        }


        /// <summary>
        /// The read order must match GetObjectData exactly: an int cast back to the species, then
        /// the before set, then the after set.
        /// </summary>
        protected PolynomialThinningGuideSpeciesConfiguration(SerializationInfo info, StreamingContext context)
        {
            using (SerializationReader sr = SerializationReader.GetReader(info))
            {
                _species = (BasalAreaCalculatorSpecies)sr.ReadInt32();
                _coefficientsBefore = (PolynomialThinningGuideCoefficients)sr.ReadObject();
                _coefficientsAfter = (PolynomialThinningGuideCoefficients)sr.ReadObject();
            }
        }

        /// <summary>
        /// Pine and Contorta share one default set, and Spruce, Beech, Oak and Deciduous share
        /// another. The two sets differ in their site index coefficient (0.5 versus 0.2). Each
        /// default has five power terms whose last value is 0 and a site index adjustment of 0, so
        /// NumberOfCoefficients is the base count plus 5.
        /// </summary>
        private PolynomialThinningGuideCoefficients createBeforeCoefficients(BasalAreaCalculatorSpecies species)
        {
            switch (species)
            {
                case BasalAreaCalculatorSpecies.Pine: case BasalAreaCalculatorSpecies.Contorta:
                    return new PolynomialThinningGuideCoefficients(32.20599892, 0.5, -9.23722234, new[]{1.256798354, -0.074668411, 0.002168028, -0.0000252383, 0}, 0);
                case BasalAreaCalculatorSpecies.Spruce: case BasalAreaCalculatorSpecies.Beech: case BasalAreaCalculatorSpecies.Oak: case BasalAreaCalculatorSpecies.Deciduous:
                    return new PolynomialThinningGuideCoefficients(146.294073, 0.2, -41.31520669, new[]{4.851721868, - 0.262830047, 0.006806974, -0.0000683815, 0}, 0);
                default:
                    throw new ArgumentOutOfRangeException("Unexpected species for PolynomialBasalAreaCalculator");
            }
        }
        /// <summary>
        /// This uses the same species grouping as the before defaults but different constants. For
        /// Pine the constant is 56.60795843 here, against 32.20599892 before thinning.
        /// </summary>
        private PolynomialThinningGuideCoefficients createAfterCoefficients(BasalAreaCalculatorSpecies species)
        {
            switch (species)
            {
                case BasalAreaCalculatorSpecies.Pine: case BasalAreaCalculatorSpecies.Contorta:
                    return new PolynomialThinningGuideCoefficients(56.60795843, 0.5, -18.83478007, new[]{2.379754361, - 0.137362795, 0.003835781, -0.000042203, 0}, 0);
                case BasalAreaCalculatorSpecies.Spruce: case BasalAreaCalculatorSpecies.Beech: case BasalAreaCalculatorSpecies.Oak: case BasalAreaCalculatorSpecies.Deciduous:
                    return new PolynomialThinningGuideCoefficients(67.263793, 0.2, -18.59850048, new[]{2.244936076, - 0.124898477, 0.003397415, -0.0000367381, 0}, 0);
                default:
                    throw new ArgumentOutOfRangeException("Unexpected species for PolynomialBasalAreaCalculator");
            }
        }

        public PolynomialThinningGuideSpeciesConfiguration Clone()
        {
            // MemberwiseClone copies the species value and the two references. Both references are
            // then replaced with deep clones, so editing the clone's coefficient arrays leaves the
            // original untouched.
            PolynomialThinningGuideSpeciesConfiguration clone = (PolynomialThinningGuideSpeciesConfiguration)MemberwiseClone();
            clone.CoefficientsBefore = CoefficientsBefore.Clone();
            clone.CoefficientsAfter = CoefficientsAfter.Clone();
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Called during serialization of this object.
        /// </summary>
        /// <param name="info">A SerializationInfo to store the necessary data.</param>
        /// <param name="context">A StreamingContext that contains the source and destination of the serialized stream.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (SerializationWriter sw = SerializationWriter.GetWriter())
            {
                // The species is written as its underlying int, which the serialization
                // constructor casts back to BasalAreaCalculatorSpecies.
                sw.Write((int)_species);
                sw.WriteObject(_coefficientsBefore);
                sw.WriteObject(_coefficientsAfter);
                // The buffered species and coefficient data are moved into info here, inside the
                // using block, before the writer is disposed.
                sw.AddToInfo(info);
            }
        }
    }
}
