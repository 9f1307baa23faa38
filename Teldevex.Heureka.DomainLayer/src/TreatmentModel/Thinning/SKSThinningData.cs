/*
 * Holds the six coefficients of the SKS basal-area formula and, per species, the pair of
 * coefficient sets used for the levels before and after thinning. SKSThinningGuideCoefficients
 * extends the Hugin coefficient type with a linear height term and two terms applied only in
 * southern Sweden. It writes these after the base data in its binary serialization.
 * SKSThinningGuideSpeciesConfiguration either builds species defaults or takes caller-supplied
 * sets, deep-copies both sets when cloned, and serializes the species as an integer followed by
 * the two coefficient objects, reading them back in the same order.
 */
using System;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using System.Runtime.Serialization;
using System.Text;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    [Serializable]
    public class SKSThinningGuideCoefficients : HuginThinningGuideCoefficients, ICloneable
    {
        /// <summary>
        /// The SKS calculator multiplies this value by the dominant height itself, while the
        /// inherited CDominantHeight is the one it multiplies by the logarithm of the height.
        /// </summary>
        private double _cDominantHeight2;
        /// <summary>
        /// Both southern terms are added only when the stand lies in southern Sweden; the first is
        /// scaled by site index, the second by site index times dominant height.
        /// </summary>
        private double _cSouthernSwedenSi;
        private double _cSouthernSwedenSiOh;

        /// <summary>
        /// Argument order differs from storage: the linear cDominantHeight goes into
        /// _cDominantHeight2 here while cLnDominantHeight is handed to the base, so callers pass
        /// the linear coefficient third and the logarithmic one fourth.
        /// </summary>
        public SKSThinningGuideCoefficients(double constant, double cSiteIndex, double cDominantHeight, double cLnDominantHeight,
                                            double cSouthernSwedenSi, double cSouthernSwedenSiOh)
            : base(constant, cSiteIndex, cLnDominantHeight)
        {
            _cDominantHeight2 = cDominantHeight;
            _cSouthernSwedenSi = cSouthernSwedenSi;
            _cSouthernSwedenSiOh = cSouthernSwedenSiOh;
        }

        /// <summary>Deserialization constructor called upon object deserialization (from disk or another process).</summary>
        protected SKSThinningGuideCoefficients(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public double CDominantHeight2
        {
            get { return _cDominantHeight2; }
            set { _cDominantHeight2 = value; }
        }

        public double CSouthernSwedenSi
        {
            get { return _cSouthernSwedenSi; }
            set { _cSouthernSwedenSi = value; }
        }

        public double CSouthernSwedenSiOh
        {
            get { return _cSouthernSwedenSiOh; }
            set { _cSouthernSwedenSiOh = value; }
        }


        /// <summary>Create a copy of this SKSThinningGuideCoefficients.</summary>
        public new SKSThinningGuideCoefficients Clone()
        {
            // The cast requires base.Clone to return an object of this runtime type, or it throws
            // InvalidCastException; the three added fields are doubles, so a member-wise copy
            // leaves nothing shared.
            return (SKSThinningGuideCoefficients)base.Clone();
        }

        public override int NumberOfCoefficients
        {
            // Six matches the constructor's six parameters and the six values shown by ToString.
            get { return 6; }
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// double.Equals treats two NaN values as equal, unlike ==, so a set holding NaN still
        /// equals its own copy; the added fields are compared only after the base comparison
        /// passes.
        /// </summary>
        public bool Equals(SKSThinningGuideCoefficients other)
        {
            return base.Equals(other) 
                && _cDominantHeight2.Equals(other.CDominantHeight2)
                && _cSouthernSwedenSi.Equals(other.CSouthernSwedenSi)
                && _cSouthernSwedenSiOh.Equals(other.CSouthernSwedenSiOh);
        }

        public override bool Equals(object obj)
        {
            var other = obj as SKSThinningGuideCoefficients;
            // The as-cast yields null for null or any other type, which short-circuits to false
            // before the typed overload runs.
            return (other != null && Equals(other));
        }

        public override string ToString()
        {
            // N2 rounds to two decimals in the current culture, so small coefficients such as
            // -0.0015 show as zero; the text is for display and cannot rebuild the coefficients.
            return string.Format("{0:N2}; {1:N2}; {2:N2}; {3:N2}; {4:N2}; {5:N2}",
                                    Constant, CSiteIndex, CDominantHeight, 
                                    _cDominantHeight2, _cSouthernSwedenSi, _cSouthernSwedenSiOh);
        }


        protected internal override void WriteSerializationData(SerializationWriter sw)
        {
            // Base data first, then the three SKS doubles; ReadSerializationData must read them in
            // exactly this order, so a change to one method needs the same change to the other.
            base.WriteSerializationData(sw);
            sw.Write(CDominantHeight2);
            sw.Write(CSouthernSwedenSi);
            sw.Write(CSouthernSwedenSiOh);
        }

        protected internal override void ReadSerializationData(SerializationReader sr)
        {
            // Mirrors WriteSerializationData: base first, then the linear height coefficient and
            // the two southern coefficients.
            base.ReadSerializationData(sr);
            CDominantHeight2 = sr.ReadDouble();
            CSouthernSwedenSi = sr.ReadDouble();
            CSouthernSwedenSiOh = sr.ReadDouble();
        }
        
    }

    [Serializable]
    public class SKSThinningGuideSpeciesConfiguration : ICloneable, ISerializable, IEquatable<SKSThinningGuideSpeciesConfiguration>
    {
        /// <summary>
        /// Species chooses the defaults only in the single-argument constructor; changing it later
        /// through the setter does not replace the coefficient sets.
        /// </summary>
        BasalAreaCalculatorSpecies _species;
        SKSThinningGuideCoefficients _coefficientsBefore;
        SKSThinningGuideCoefficients _coefficientsAfter;

        public BasalAreaCalculatorSpecies Species
        {
            get { return _species; }
            set { _species = value; }
        }

        public SKSThinningGuideCoefficients CoefficientsBefore
        {
            get { return _coefficientsBefore; }
            set { _coefficientsBefore = value; }
        }

        public SKSThinningGuideCoefficients CoefficientsAfter
        {
            get { return _coefficientsAfter; }
            set { _coefficientsAfter = value; }
        }

        public override bool Equals(object obj)
        {
            var other = obj as SKSThinningGuideSpeciesConfiguration;
            return (other != null && Equals(other));
        }
        /// <summary>
        /// Both coefficient sets on this instance must be non-null; the object overload is what
        /// filters out a null argument before this runs.
        /// </summary>
        public bool Equals(SKSThinningGuideSpeciesConfiguration other)
        {
            return this._species == other._species
                && this.CoefficientsBefore.Equals(other.CoefficientsBefore)
                && this.CoefficientsAfter.Equals(other.CoefficientsAfter);
        }
        public override string ToString()
        {
            var builder = new StringBuilder();
            // StringBuilder.Append of a null coefficient set appends nothing, which leaves empty
            // brackets in the text.
            builder.Append(_species)
                   .Append(" Before: ")
                   .Append("[").Append(_coefficientsBefore).Append("]")
                   .Append(" After: ")
                   .Append("[").Append(_coefficientsAfter).Append("]");
            return builder.ToString();
        }


        /// <summary>
        /// A species outside the lists below throws ArgumentOutOfRangeException from the first
        /// factory, before either set is assigned.
        /// </summary>
        public SKSThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies species)
        {
            this._species = species;
            _coefficientsBefore = createBeforeCoefficients(species);
            _coefficientsAfter = createAfterCoefficients(species);
        }

        public SKSThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies species,
                                                    SKSThinningGuideCoefficients coefficientsBefore,
                                                    SKSThinningGuideCoefficients coefficientsAfter)
        {
            // The given sets are stored as references without copying, so caller and configuration
            // share them; Clone gives independent copies.
            this._species = species;
            _coefficientsBefore = coefficientsBefore;
            _coefficientsAfter = coefficientsAfter;
        }

        /// <summary>Deserialization constructor called upon object deserialization (from disk or another process).</summary>
        protected SKSThinningGuideSpeciesConfiguration(SerializationInfo info, StreamingContext context)
        {
            // Reads the species as an integer, then the before and after sets, the same order
            // GetObjectData writes.
            using (var sr = SerializationReader.GetReader(info))
            {
                _species = (BasalAreaCalculatorSpecies)sr.ReadInt32();
                _coefficientsBefore = (SKSThinningGuideCoefficients)sr.ReadObject();
                _coefficientsAfter = (SKSThinningGuideCoefficients)sr.ReadObject();
            }
        }

        /// <summary>
        /// With the pine defaults, site index 24 and dominant height 20 (ln ≈ 3.00) give -25.905 +
        /// 12.881 - 1.898 + 45.85 ≈ 30.93 outside southern Sweden. In the south, -0.0506 × 24 -
        /// 0.00154 × 24 × 20 ≈ -1.95 is added, for about 28.97.
        /// </summary>
        private SKSThinningGuideCoefficients createBeforeCoefficients(BasalAreaCalculatorSpecies species)
        {
            switch (species)
            {
                case BasalAreaCalculatorSpecies.Pine:
                case BasalAreaCalculatorSpecies.Contorta:
                    // pine Before formula: Constant, SiteIndex, DomHeight, ln(DomHeight), SoutherSwedenSi*SiteIndex, SoutherSwedenSiOh*SiteIndex*DomHeight;
                    return new SKSThinningGuideCoefficients(
                        -25.90492203, 0.53672045, -0.094893472, 15.30465492, -0.050606076, -0.001537977);

                case BasalAreaCalculatorSpecies.Spruce:
                case BasalAreaCalculatorSpecies.Beech:
                case BasalAreaCalculatorSpecies.Oak:
                    // spruce Before formula: Constant, SiteIndex, DomHeight, ln(DomHeight)
                    return new SKSThinningGuideCoefficients(
                        -43.4675985, 0.1918048, -0.9531249, 30.143285, 0, 0);

                // Deciduous shares the spruce slopes and differs only in a constant about 10.5
                // lower, so its curve runs that much below spruce at every height and site index.
                case BasalAreaCalculatorSpecies.Deciduous:
                    // deciduous Before formula: Constant, SiteIndex, DomHeight, ln(DomHeight)
                    return new SKSThinningGuideCoefficients(
                        -54, 0.1918048, -0.9531249, 30.143285, 0, 0);

                default:
                    throw new ArgumentOutOfRangeException("Unexpected species for SKSBasalAreaCalculator");
            }
        }

        private SKSThinningGuideCoefficients createAfterCoefficients(BasalAreaCalculatorSpecies species)
        {
            switch (species)
            {
                // Pine after thinning has no plain site-index southern term, only the one scaled
                // by site index times height.
                case BasalAreaCalculatorSpecies.Pine:
                case BasalAreaCalculatorSpecies.Contorta:
                    // pine After formula: Constant, SiteIndex, DomHeight, ln(DomHeight), 0, SoutherSwedenSiOh*SiteIndex*DomHeight;
                    return new SKSThinningGuideCoefficients(
                        -17.66501787, 0.368373957, 0.158986599, 9.621388777, 0, -0.003788667);

                case BasalAreaCalculatorSpecies.Spruce:
                case BasalAreaCalculatorSpecies.Beech:
                case BasalAreaCalculatorSpecies.Oak:
                    // spruce After formula: Constant, SiteIndex, DomHeight, ln(DomHeight)
                    return new SKSThinningGuideCoefficients(
                        -24.1296749, 0.1863528, -0.1312119, 15.7701722, 0, 0);

                // As before thinning, deciduous differs from spruce only by a constant about 8.9
                // lower.
                case BasalAreaCalculatorSpecies.Deciduous:
                    // deciduous After formula: Constant, SiteIndex, DomHeight, ln(DomHeight)
                    return new SKSThinningGuideCoefficients(
                        -33, 0.1863528, -0.1312119, 15.7701722, 0, 0);
            
                default:
                    throw new ArgumentOutOfRangeException("Unexpected species for SKSBasalAreaCalculator");
            }
        }

        public SKSThinningGuideSpeciesConfiguration Clone()
        {
            // MemberwiseClone copies the species and the two references; replacing the references
            // with clones of the sets makes the copy independent, and both sets must be non-null
            // here.
            var clone = (SKSThinningGuideSpeciesConfiguration)MemberwiseClone();
            clone.CoefficientsBefore = CoefficientsBefore.Clone();
            clone.CoefficientsAfter = CoefficientsAfter.Clone();
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The buffer is added to info only after all three values are written, inside the
            // using block; the deserialization constructor reads them in the same order.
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
