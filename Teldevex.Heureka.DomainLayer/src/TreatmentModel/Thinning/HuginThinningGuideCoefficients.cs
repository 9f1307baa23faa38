/*
 * One linear thinning-guide function: basal area = CSiteIndex * site index + CDominantHeight *
 * (dominant height term) + Constant. The Hugin guide uses 10 times the dominant height; the
 * logarithmic, polynomial and SKS guides derive from this class and add their own terms. The
 * serialized form is written by WriteSerializationData, which the subclasses extend in order.
 */
using System;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    /// <summary>
    /// Value object for the three coefficients, with value equality and cloning. It serializes as
    /// one ordered stream through SerializationWriter rather than as named entries, so the stored
    /// data is positional and its order is what keeps old data readable.
    /// </summary>
    [Serializable]
    public class HuginThinningGuideCoefficients : ICloneable, ISerializable, IEquatable<HuginThinningGuideCoefficients>
    {
        public HuginThinningGuideCoefficients(double constant, double cSiteIndex, double cDominantHeight)
        {
            Constant = constant;
            CSiteIndex = cSiteIndex;
            CDominantHeight = cDominantHeight;
        }

        /// <summary>
        /// Reading goes through the virtual ReadSerializationData, so a subclass override runs
        /// here, before the subclass constructor body. An override must read its values in the same
        /// order that its WriteSerializationData writes them.
        /// </summary>
        protected HuginThinningGuideCoefficients(SerializationInfo info, StreamingContext context)
        {
            using (var reader = SerializationReader.GetReader(info))
            {
                ReadSerializationData(reader);
            }
        }

        public double Constant { get; set; }

        public double CSiteIndex { get; set; }

        public double CDominantHeight { get; set; }

        /// <summary>
        /// Subclasses that add terms override this count.
        /// </summary>
        public virtual int NumberOfCoefficients => 3;

        /// <summary>
        /// MemberwiseClone keeps the runtime type, so cloning a subclass instance returns that
        /// subclass. The three coefficients are doubles, so the copy shares nothing with the
        /// original through them.
        /// </summary>
        public HuginThinningGuideCoefficients Clone()
        {
            return (HuginThinningGuideCoefficients)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public bool Equals(HuginThinningGuideCoefficients other)
        {
            // Compares the three coefficients with double.Equals, so two NaN values count as
            // equal, unlike the == operator.
            return other != null && Constant.Equals(other.Constant) && CSiteIndex.Equals(other.CSiteIndex) &&
                   CDominantHeight.Equals(other.CDominantHeight);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as HuginThinningGuideCoefficients);
        }

        public override int GetHashCode()
        {
            // Hashes the same three fields that Equals compares, so equal instances always get
            // equal hashes.
            return Constant.GetHashCode() ^ CSiteIndex.GetHashCode() ^ CDominantHeight.GetHashCode();
        }

        public override string ToString()
        {
            // The doubles are formatted with the current culture. For example, 1.5, 0.2 and 3 give
            // "1.5; 0.2; 3", or "1,5; 0,2; 3" where the comma is the decimal separator.
            return string.Format("{0}; {1}; {2}", Constant, CSiteIndex, CDominantHeight);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var writer = SerializationWriter.GetWriter())
            {
                WriteSerializationData(writer);
                writer.AddToInfo(info);
            }
        }

        /// <summary>
        /// Writes Constant, then CSiteIndex, then CDominantHeight. ReadSerializationData reads them
        /// back in exactly this order, so changing one method requires the same change in the
        /// other.
        /// </summary>
        protected internal virtual void WriteSerializationData(SerializationWriter sw)
        {
            sw.Write(Constant);
            sw.Write(CSiteIndex);
            sw.Write(CDominantHeight);
        }

        protected internal virtual void ReadSerializationData(SerializationReader sr)
        {
            Constant = sr.ReadDouble();
            CSiteIndex = sr.ReadDouble();
            CDominantHeight = sr.ReadDouble();
        }
    }
}
