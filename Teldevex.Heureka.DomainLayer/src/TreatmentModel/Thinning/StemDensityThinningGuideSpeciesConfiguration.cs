/*
 * Pairs a basal-area-calculator species with its thinning-guide coefficients, which are either
 * supplied by the caller or created from built-in defaults chosen by species group. Binary
 * serialization goes through a SerializationWriter that stores the species as an int and then the
 * coefficients object, and the protected constructor reads them back in that same order. Clone
 * copies the species and gives the copy its own coefficients, so editing or undoing changes in one
 * configuration leaves the other untouched.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    using System;
    using System.Linq;
    using System.Text;    
    using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

    [Serializable]
    public class StemDensityThinningGuideSpeciesConfiguration : ICloneable, ISerializable, IEquatable<StemDensityThinningGuideSpeciesConfiguration>
    {
        #region Private class members

        private BasalAreaCalculatorSpecies _species;
        private StemDensityThinningGuideCoefficients _coefficients;
        #endregion
        #region Public properties

        public BasalAreaCalculatorSpecies Species
        {
            get { return _species; }
            set { _species = value; }
        }

        public StemDensityThinningGuideCoefficients Coefficients
        {
            get { return _coefficients; }
            set { _coefficients = value; }
        }

        #endregion

        #region override object methods
        public override bool Equals(object obj)
        {
            StemDensityThinningGuideSpeciesConfiguration other = obj as StemDensityThinningGuideSpeciesConfiguration;
            return other == null ? false : this.Equals(other);
        }

        /// <summary>
        /// Two configurations are equal when their species match and their coefficient sets are
        /// equal by value, not by reference.
        /// </summary>
        public bool Equals(StemDensityThinningGuideSpeciesConfiguration other)
        {
            return other != null
                && this._species.Equals(other._species)
                && this.Coefficients.Equals(other.Coefficients);
        }

        /// <summary>
        /// Produces the species followed by the coefficient text in brackets, for example Pine[...]
        /// for a pine configuration.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_species).Append("[").Append(this.Coefficients).Append("]");
            return sb.ToString();
        }
        #endregion Object overrides

        /// <summary>
        /// Creates a fresh coefficient instance on each call, so two configurations of the same
        /// species never share one; it throws for species outside the two supported groups.
        /// </summary>
        public StemDensityThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies species)
        {
            this._species = species;
            this._coefficients = createCoefficients(species);
        }
        /// <summary>
        /// Stores the given coefficients as they are, without checking them against the species or
        /// copying the object.
        /// </summary>
        public StemDensityThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies species, StemDensityThinningGuideCoefficients coefficients)
        {
            this._species = species;
            this._coefficients = coefficients;
        }
        /// <summary>
        /// Must read the species int first and the coefficients object second, the order in which
        /// GetObjectData writes them.
        /// </summary>
        protected StemDensityThinningGuideSpeciesConfiguration(SerializationInfo info, StreamingContext context)
        {
            using (SerializationReader sr = SerializationReader.GetReader(info))
            {
                this._species=(BasalAreaCalculatorSpecies) sr.ReadInt32();
                this._coefficients = (StemDensityThinningGuideCoefficients) sr.ReadObject(null);
            }
        }

        /// <summary>
        /// Pine, Spruce and Contorta share one default set, and Deciduous, Beech and Oak share
        /// another.
        /// </summary>
        private StemDensityThinningGuideCoefficients createCoefficients(BasalAreaCalculatorSpecies species)
        {
            switch (species)
            {
                case BasalAreaCalculatorSpecies.Pine:
                case BasalAreaCalculatorSpecies.Spruce:
                case BasalAreaCalculatorSpecies.Contorta:
                    return new StemDensityThinningGuideCoefficients(0.200, 0.164000551, 15.0, 0.5, 500.0, 750.0, 2400.0);
                case BasalAreaCalculatorSpecies.Deciduous:
                case BasalAreaCalculatorSpecies.Beech:
                case BasalAreaCalculatorSpecies.Oak:
                    return new StemDensityThinningGuideCoefficients(0.250, 0.1925, 13.0, 0.54, 400.0, 561.0, 1600.0);
                // Any other species value ends here, so the constructor that takes only a species
                // cannot be used for it.
                default:
                    throw new ArgumentOutOfRangeException("Unexpected species for StemDensityBasalAreaCalculator");
            }
        }
        #region IClonable Members
        public StemDensityThinningGuideSpeciesConfiguration Clone()
        {
            StemDensityThinningGuideSpeciesConfiguration clone = (StemDensityThinningGuideSpeciesConfiguration)this.MemberwiseClone();
            // MemberwiseClone alone would leave both objects pointing at the same coefficients;
            // replacing them with a clone keeps edits separate.
            clone.Coefficients = this.Coefficients.Clone();
            return clone;
        }
        object System.ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region ISerializable
        /// <summary>
        /// The writer collects the species and then the coefficients, and AddToInfo stores the
        /// result in info, which the serialization constructor reads back.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (SerializationWriter sw = SerializationWriter.GetWriter())
            {
                sw.Write((int)this._species);
                sw.WriteObject(this._coefficients);
                sw.AddToInfo(info);
            }
        }

        #endregion
    }
}
