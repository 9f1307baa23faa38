/*
 * Gives the Hugin coefficient type its own type name for the Ingvar species configurations.
 * Construction, cloning and serialization all pass straight through to the base class, and Clone
 * casts the copy returned by the base class back to this type.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    [Serializable]
    public class IngvarThinningGuideCoefficients : HuginThinningGuideCoefficients, ICloneable
    {
        public IngvarThinningGuideCoefficients(double constant, double cSiteIndex, double cLnDominantHeight)
            : base(constant, cSiteIndex, cLnDominantHeight)
        { }

        protected IngvarThinningGuideCoefficients(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        /// <summary>
        /// Hides the base Clone so that callers receive this type without casting.
        /// </summary>
        public new IngvarThinningGuideCoefficients Clone()
        {
            return (IngvarThinningGuideCoefficients)base.Clone();
        }

        /// <summary>
        /// Routes the untyped ICloneable call to the typed Clone, so both paths return the same
        /// copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        protected internal override void WriteSerializationData(SerializationWriter sw)
        {
            base.WriteSerializationData(sw);
        }

        protected internal override void ReadSerializationData(SerializationReader sr)
        {
            base.ReadSerializationData(sr);
        }
    }
}
