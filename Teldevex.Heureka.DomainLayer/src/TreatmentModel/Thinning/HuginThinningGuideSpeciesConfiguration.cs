/*
 * The Hugin thinning guide of one species: up to two linear functions for the basal area before
 * thinning and up to two for the basal area after, the lowest of each set applying. The
 * program holds no default coefficients for this guide, so a new configuration starts without
 * functions (the guide then never reaches its upper curve) until coefficients are entered or
 * loaded with the control table.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    /// <summary>
    /// Serialized as one stream: the species as an int, then each array as its length followed by
    /// its elements. The deserialization constructor reads these in the same order.
    /// </summary>
    [Serializable]
    public class HuginThinningGuideSpeciesConfiguration : ICloneable, ISerializable, IEquatable<HuginThinningGuideSpeciesConfiguration>
    {
        /// <summary>
        /// Starts with empty arrays, not null. Clone, Equals, ToString and serialization all
        /// dereference both arrays, so null would throw there.
        /// </summary>
        public HuginThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies species)
            : this(species, new HuginThinningGuideCoefficients[0], new HuginThinningGuideCoefficients[0])
        {
        }

        /// <summary>
        /// The arrays are stored as given, not copied. A caller that later changes an element of
        /// the array it passed also changes this configuration.
        /// </summary>
        public HuginThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies species,
            HuginThinningGuideCoefficients[] coefficientsBefore, HuginThinningGuideCoefficients[] coefficientsAfter)
        {
            Species = species;
            CoefficientsBefore = coefficientsBefore;
            CoefficientsAfter = coefficientsAfter;
        }

        protected HuginThinningGuideSpeciesConfiguration(SerializationInfo info, StreamingContext context)
        {
            using (var sr = SerializationReader.GetReader(info))
            {
                // The int is cast to the enum without a range check, so a stored value that
                // matches no member is kept as it is.
                Species = (BasalAreaCalculatorSpecies)sr.ReadInt32();
                CoefficientsBefore = readCoefficients(sr);
                CoefficientsAfter = readCoefficients(sr);
            }
        }

        public BasalAreaCalculatorSpecies Species { get; set; }

        public HuginThinningGuideCoefficients[] CoefficientsBefore { get; set; }

        public HuginThinningGuideCoefficients[] CoefficientsAfter { get; set; }

        /// <summary>
        /// Reads a count and then that many objects. A count of 0 gives an empty array, which
        /// matches what the species-only constructor creates.
        /// </summary>
        private static HuginThinningGuideCoefficients[] readCoefficients(SerializationReader sr)
        {
            var result = new HuginThinningGuideCoefficients[sr.ReadInt32()];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (HuginThinningGuideCoefficients)sr.ReadObject();
            }
            return result;
        }

        /// <summary>
        /// Writes the length before the elements so that readCoefficients can size its array before
        /// it reads them. A null array throws here.
        /// </summary>
        private static void writeCoefficients(SerializationWriter sw, HuginThinningGuideCoefficients[] coefficients)
        {
            sw.Write(coefficients.Length);
            foreach (var c in coefficients)
            {
                sw.WriteObject(c);
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var sw = SerializationWriter.GetWriter())
            {
                sw.Write((int)Species);
                writeCoefficients(sw, CoefficientsBefore);
                writeCoefficients(sw, CoefficientsAfter);
                sw.AddToInfo(info);
            }
        }

        public HuginThinningGuideSpeciesConfiguration Clone()
        {
            // Clones each coefficient so the copy shares no mutable coefficients with the
            // original. Null entries stay null through the ?. operator.
            return new HuginThinningGuideSpeciesConfiguration(Species,
                CoefficientsBefore.Select(c => c?.Clone()).ToArray(),
                CoefficientsAfter.Select(c => c?.Clone()).ToArray());
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public bool Equals(HuginThinningGuideSpeciesConfiguration other)
        {
            // SequenceEqual compares element by element, in order, using the coefficients'
            // IEquatable Equals. Arrays of different lengths are unequal, and a null array throws
            // ArgumentNullException.
            return other != null && Species == other.Species &&
                   CoefficientsBefore.SequenceEqual(other.CoefficientsBefore) &&
                   CoefficientsAfter.SequenceEqual(other.CoefficientsAfter);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as HuginThinningGuideSpeciesConfiguration);
        }

        public override int GetHashCode()
        {
            // Uses only Species, which Equals also requires to match, so equal configurations hash
            // alike. All configurations of one species share the same hash.
            return Species.GetHashCode();
        }

        public override string ToString()
        {
            // With one before-function of 1, 0.5 and 2 and no after-functions, this gives the
            // species name followed by " Before: [1; 0.5; 2] After: []".
            return new StringBuilder().Append(Species)
                .Append(" Before: [").Append(string.Join("], [", CoefficientsBefore.Select(c => c?.ToString())))
                .Append("] After: [").Append(string.Join("], [", CoefficientsAfter.Select(c => c?.ToString())))
                .Append("]").ToString();
        }
    }
}
