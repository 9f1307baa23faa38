/*
 * Holds one species' pair of coefficient sets: one for the basal area before thinning and one for
 * after. The Ingvar guide's calculator evaluates these sets. The species-only constructor fills
 * both sets from built-in values chosen by species, and the other constructors take them as given
 * or from a serialized stream. Equality, ToString, cloning and serialization all cover the species
 * and both sets. Serialization writes the species as an int followed by the before set and then
 * the after set, and the deserializing constructor reads them back in that order.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    [Serializable]
    public class IngvarThinningGuideSpeciesConfiguration : ICloneable, ISerializable, IEquatable<IngvarThinningGuideSpeciesConfiguration>
    {
        private BasalAreaCalculatorSpecies _species;
        private IngvarThinningGuideCoefficients _coefficientsBefore;
        private IngvarThinningGuideCoefficients _coefficientsAfter;


        public BasalAreaCalculatorSpecies Species { get { return _species; } set { _species = value; } }

        public IngvarThinningGuideCoefficients CoefficientsBefore { get { return _coefficientsBefore; } set { _coefficientsBefore = value; } }

        public IngvarThinningGuideCoefficients CoefficientsAfter { get { return _coefficientsAfter; } set { _coefficientsAfter = value; } }

        /// <summary>
        /// Returns false for null or for an object of any other type, and otherwise defers to the
        /// typed comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            var o = obj as IngvarThinningGuideSpeciesConfiguration;
            return o != null && Equals(o);
        }

        /// <summary>
        /// Two configurations are equal when the species match and each coefficient set equals its
        /// counterpart under that set's own Equals.
        /// </summary>
        public bool Equals(IngvarThinningGuideSpeciesConfiguration other)
        {
            return _species == other._species &&
                   CoefficientsBefore.Equals(other.CoefficientsBefore) &&
                   CoefficientsAfter.Equals(other.CoefficientsAfter);
        }

        /// <summary>
        /// Produces text of the form "Species Before: [..] After: [..]", using each coefficient
        /// set's own ToString.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(_species)
                .Append(" Before: ")
                .Append("[").Append(_coefficientsBefore).Append("]")
                .Append(" After: ")
                .Append("[").Append(_coefficientsAfter).Append("]");

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Species that share a curve share coefficient values, but each call builds its own
        /// coefficient objects, so instances do not share them.
        /// </summary>
        public IngvarThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies species)
        {
            _species = species;
            _coefficientsBefore = createBeforeCoefficients(species);
            _coefficientsAfter = createAfterCoefficients(species);
        }

        public IngvarThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies species,
                                                       IngvarThinningGuideCoefficients coefficientsBefore,
                                                       IngvarThinningGuideCoefficients coefficientsAfter )
        {
            _species = species;
            _coefficientsBefore = coefficientsBefore;
            _coefficientsAfter = coefficientsAfter;
        }
        /// <summary>
        /// The read order here must mirror GetObjectData: the species int first, then the before
        /// set, then the after set. Any change to one side must be made on the other.
        /// </summary>
        protected IngvarThinningGuideSpeciesConfiguration(SerializationInfo info, StreamingContext context)
        {
            using (var sr = SerializationReader.GetReader(info))
            {
                _species = (BasalAreaCalculatorSpecies)sr.ReadInt32();
                _coefficientsBefore = (IngvarThinningGuideCoefficients)sr.ReadObject();
                _coefficientsAfter = (IngvarThinningGuideCoefficients)sr.ReadObject();
            }
        }

        /// <summary>
        /// Pine and Contorta share one before set, and spruce, beech, oak and deciduous share
        /// another. Any other species value throws ArgumentOutOfRangeException.
        /// </summary>
        private IngvarThinningGuideCoefficients createBeforeCoefficients(BasalAreaCalculatorSpecies species)
        {
            switch (species)
            {
                case BasalAreaCalculatorSpecies.Pine:
                case BasalAreaCalculatorSpecies.Contorta:
                    // The arguments are, in constructor order, the constant, the site-index
                    // coefficient and the ln dominant-height coefficient.
                    return new IngvarThinningGuideCoefficients(-19.4, 0.42, 14.188);
                case BasalAreaCalculatorSpecies.Spruce:
                case BasalAreaCalculatorSpecies.Beech:
                case BasalAreaCalculatorSpecies.Oak:
                case BasalAreaCalculatorSpecies.Deciduous:
                    return new IngvarThinningGuideCoefficients(-26.3496, 0.240591, 19.28861);
                default:
                    throw new ArgumentOutOfRangeException("Unexpected species for IngvarBasalAreaCalculator");
            }
        }

        /// <summary>
        /// Groups the species exactly as createBeforeCoefficients does, but with smaller values, so
        /// that the after target sits below the before target.
        /// </summary>
        private IngvarThinningGuideCoefficients createAfterCoefficients(BasalAreaCalculatorSpecies species)
        {
            switch (species)
            {
                case BasalAreaCalculatorSpecies.Pine:
                case BasalAreaCalculatorSpecies.Contorta:
                    // Evaluated with site index 24 and dominant height 15 (ln ≈ 2.708), these give
                    // -11.68 + 6.10 + 23.05 ≈ 17.47, against about 29.10 for the pine before set.
                    return new IngvarThinningGuideCoefficients(-11.68, 0.254, 8.513);
                case BasalAreaCalculatorSpecies.Spruce:
                case BasalAreaCalculatorSpecies.Beech:
                case BasalAreaCalculatorSpecies.Oak:
                case BasalAreaCalculatorSpecies.Deciduous:
                    return new IngvarThinningGuideCoefficients(-15.8096764, 0.144355, 11.573168);
                default:
                    throw new ArgumentOutOfRangeException("Unexpected species for IngvarBasalAreaCalculator");
            }
        }
        /// <summary>
        /// MemberwiseClone copies the species. Both coefficient sets are then replaced with their
        /// own clones, so editing the clone's coefficients does not touch the original's.
        /// </summary>
        public IngvarThinningGuideSpeciesConfiguration Clone()
        {
            var clone = (IngvarThinningGuideSpeciesConfiguration)MemberwiseClone();
            clone.CoefficientsBefore = CoefficientsBefore.Clone();
            clone.CoefficientsAfter = CoefficientsAfter.Clone();
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Writes everything through a SerializationWriter and then stores the buffered result in
        /// info through AddToInfo. The deserializing constructor depends on this field order.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var sw = SerializationWriter.GetWriter())
            {
                sw.Write((int)_species);
                sw.WriteObject(_coefficientsBefore);
                sw.WriteObject(_coefficientsAfter);
                sw.AddToInfo(info);
            }
        }
    }
}
