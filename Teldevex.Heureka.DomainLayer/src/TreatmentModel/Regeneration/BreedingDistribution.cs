using System;
using System.Linq;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
    /// <summary>
    /// Distribution of seeds used for breeding purposes
    /// </summary>
    [Serializable]
    public class BreedingDistribution : ICloneable, ISerializable
    {
        /// <summary>
        /// Creates a BreedingDistribution, defaults to 100 % high genetic gain seeds
        /// </summary>
        public BreedingDistribution()
        {
            this.NoBreeding = 0;
            this.ProvenanceGain = 0;
            this.HighGeneticGain = 100;
        }

        /// <summary>
        /// Creates a deep copy of the selected instance
        /// </summary>
        /// <param name="copy"></param>
        public BreedingDistribution(BreedingDistribution copy)
        {
            this.NoBreeding = copy.NoBreeding;
            this.ProvenanceGain = copy.ProvenanceGain;
            this.HighGeneticGain = copy.HighGeneticGain;
        }

        #region ISerializable Members

        private BreedingDistribution(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                int version = 0;
                var names = SerializationHelper.GetSerializedNames(info);
                if (names.Contains("Version"))
                {
                    version = info.GetInt32("Version");
                }
                // Data without a "Version" entry or with a version other than 1 leaves all three
                // fields at 0 rather than at the constructor's 100 % high-gain default.
                if (version != 1)
                {
                    return;
                }

                this.NoBreeding = info.GetInt32("_noBreeding");
                this.ProvenanceGain = info.GetInt32("_provenanceGain");
                this.HighGeneticGain = info.GetInt32("_highGeneticGain");
            }
        }

        /// <summary>
        /// Get serialzation data used for storing the object
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true), SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                // The field names and version are the stored format; changing them breaks reading
                // of existing files through the version check above.
                info.AddValue("Version", 1);
                info.AddValue("_noBreeding", this.NoBreeding, this.NoBreeding.GetType());
                info.AddValue("_provenanceGain", this.ProvenanceGain, this.ProvenanceGain.GetType());
                info.AddValue("_highGeneticGain", this.HighGeneticGain, this.HighGeneticGain.GetType());
            }
        }

        #endregion

        #region IEquatable Members

        public override bool Equals(object obj)
        {
            BreedingDistribution d = obj as BreedingDistribution;
            if (d == null) { return false; }

            // Equality compares the three percentages, and the hash is built from the same three
            // values, so equal instances land in the same hash bucket.
            if (d.NoBreeding.Equals(this.NoBreeding) &&
                d.ProvenanceGain.Equals(this.ProvenanceGain) &&
                d.HighGeneticGain.Equals(this.HighGeneticGain))
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + this.NoBreeding.GetHashCode();
                hash = hash * 31 + this.ProvenanceGain.GetHashCode();
                hash = hash * 31 + this.HighGeneticGain.GetHashCode();
                return hash;
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the percent of no gain seeds (represents natural seeds)
        /// </summary>
        public int NoBreeding { get; set; }

        /// <summary>
        /// Gets or sets the percent of seeds bred for provenance gain
        /// Provenance gain is created by associating the correct provenance breeds towards the planting area/ensuring correct provenance brought from other regions
        /// </summary>
        public int ProvenanceGain { get; set; }

        /// <summary>
        /// Gets or sets the percent of high genetic gain seeds
        /// </summary>
        public int HighGeneticGain { get; set; }

        #region ICloneable Members

        /// <summary>
        /// Demp copy the selected instance
        /// </summary>
        /// <returns></returns>
        public BreedingDistribution Clone()
        {
            // All members are ints, so the copy constructor gives a full independent copy.
            return new BreedingDistribution(this);
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
