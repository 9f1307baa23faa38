/*
 * One row of a tree retention (or high stump) priority list: a species and the smallest diameter
 * (dbh, cm) a tree of that species must have to be chosen. The list's order is the priority.
 */
using System;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.NatureConservation
{
    /// <summary>
    /// Equality, hashing and ToString use only Species and MinDiameter, so two rows with the same
    /// species and smallest diameter count as the same restriction.
    /// </summary>
    [Serializable]
    public class TreeRetentionPriorityRestriction : ICloneable, ISerializable, IEquatable<TreeRetentionPriorityRestriction>
    {
        public TreeRetentionPriorityRestriction(SpeciesCode species, double minDiameter)
        {
            Species = species;
            MinDiameter = minDiameter;
        }

        /// <summary>
        /// Reads the species as an Int32 and then the diameter as a double, in the same order
        /// GetObjectData writes them; changing one order without the other misreads stored lists.
        /// </summary>
        private TreeRetentionPriorityRestriction(SerializationInfo info, StreamingContext context)
        {
            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                Species = (SpeciesCode)reader.ReadInt32();
                MinDiameter = reader.ReadDouble();
            }
        }

        public SpeciesCode Species { get; set; }

        public double MinDiameter { get; set; }

        /// <summary>
        /// Computed from Species on every read, so it is neither stored nor serialised and always
        /// follows the current species.
        /// </summary>
        public SpeciesGroupCode SpeciesGroup => SpeciesCodeConverter.GetSpeciesGroupCode(Species);

        public TreeRetentionPriorityRestriction Clone()
        {
            // The copy gets its own values of both properties, so setting Species or MinDiameter
            // on the clone leaves the original unchanged.
            return (TreeRetentionPriorityRestriction)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                writer.Write((int)Species);
                writer.Write(MinDiameter);
                writer.AddToInfo(info);
            }
        }

        public bool Equals(TreeRetentionPriorityRestriction other)
        {
            // Uses double.Equals rather than ==, so two rows whose diameters are both NaN still
            // compare equal.
            return other != null && Species == other.Species && MinDiameter.Equals(other.MinDiameter);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TreeRetentionPriorityRestriction);
        }

        public override int GetHashCode()
        {
            // Built from the same two values Equals compares, so equal rows give equal hashes.
            return Species.GetHashCode() ^ MinDiameter.GetHashCode();
        }

        public override string ToString()
        {
            // For SpeciesCode.Querqus and 25 this gives "Querqus >= 25 cm"; the number is
            // formatted with the current culture.
            return string.Format("{0} >= {1} cm", Species, MinDiameter);
        }
    }
}
