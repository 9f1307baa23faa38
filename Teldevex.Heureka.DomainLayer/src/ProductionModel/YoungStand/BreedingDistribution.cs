using System;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using System.Runtime.Serialization;
using System.Linq;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using System.Security.Permissions;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
    /// <summary>
    /// Distribution for breeding. See config documnetation for usage.
    /// </summary>
    [Serializable]
    public class BreedingDistribution : ICloneable, ISerializable, IEquatable<BreedingDistribution>
    {
        #region Constructors
        /// <summary>
        /// Initilisies the values to 0, 0, 100.
        /// </summary>
        public BreedingDistribution()
        {
            // The default puts the whole share, 100, in high genetic gain; the three values are
            // integers, so they read as percentages.
            NoBreeding = 0;
            ProvenanceGain = 0;
            HighGeneticGain = 100;
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="copy"></param>
        public BreedingDistribution(BreedingDistribution copy)
        {
            // The copy is a null-reference error if the source is null.
            NoBreeding = copy.NoBreeding;
            ProvenanceGain = copy.ProvenanceGain;
            HighGeneticGain = copy.HighGeneticGain;
        }
        #endregion Constructors

        #region Serialization

        /// <summary>
        /// required constructor for serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        private BreedingDistribution(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                // Data without a Version entry is treated as version 0.
                var version = 0;
                if (SerializationHelper.GetSerializedNames(info).Contains("Version"))
                {
                    version = info.GetInt32("Version");
                }

                switch (version)
                {
                    case 1:
                        {
                            NoBreeding = info.GetInt32("_noBreeding");
                            ProvenanceGain = info.GetInt32("_provenanceGain");
                            HighGeneticGain = info.GetInt32("_highGeneticGain");
                            break;
                        }
                    default:
                        {
                            // Any version other than 1 leaves all three values at 0, not at the 0,
                            // 0, 100 the public constructor gives.
                            return;
                        }
                }
            }
        }
        #endregion Serialization

        #region IEquatable<BreedingDistribution> Members

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other"></param>
        /// <returns>true if the current object is equal to the other parameter; otherwise, false.</returns>
        public bool Equals(BreedingDistribution other)
        {
            if (ReferenceEquals(other, null))
                return false;
            // Two distributions are equal only if all three shares match.
            if (!other.NoBreeding.Equals(this.NoBreeding) || 
                !other.ProvenanceGain.Equals(this.ProvenanceGain) ||
                !other.HighGeneticGain.Equals(this.HighGeneticGain))
                return false;
            else
                return true;

        }
        #endregion

        #region Object Methods
        /// <summary>
        /// Checks if this object is equals the other
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Value indicating equality</returns>
        public override bool Equals(object obj)
        {
            var bd = obj as BreedingDistribution;
            if (bd == null)
            {
                return false;
            }
            return this.Equals(bd);
        }

        /// <summary>
        /// Hashcode to satisfy compiler.
        /// </summary>
        /// <returns>Hashcode for object</returns>
        public override int GetHashCode()
        {
            // The hash is built from the three shares, the same values that Equals compares.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + NoBreeding;
                hash = hash * 31 + ProvenanceGain;
                hash = hash * 31 + HighGeneticGain;
                return hash;
            }
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Fraction of sapling that have no genetically improved seedings
        /// </summary>
        public int NoBreeding
        {
            get;
            set;
        }

        /// <summary>
        /// Fraction of sapling that have seedings from plus-trees
        /// </summary>
        public int ProvenanceGain
        {
            get;
            set;
        }

        /// <summary>
        /// Fraction of sapling that have seedings with high genetic gain
        /// </summary>
        public int HighGeneticGain
        {
            get;
            set;
        }
        #endregion

        #region IClonable relaterade

        /// <summary>
        /// Creates deep copy of the object.
        /// </summary>
        /// <returns>Copy of object</returns>
        public BreedingDistribution Clone()
        {
            // All fields are ints, so the copy constructor gives a fully independent copy.
            BreedingDistribution copy = new BreedingDistribution(this);
            return copy;
        }

        /// <summary>
        /// Creates deep copy of the object.
        /// </summary>
        /// <returns>Copy of object</returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion IClonable relaterade


        #region ISerializable Members

        /// <summary>
        /// Implemented to satisfy compiler.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true),
         SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
				// Version 1 is the only version the deserialization constructor reads; key names
				// must match it.
				info.AddValue("Version", 1);
                info.AddValue("_noBreeding", this.NoBreeding, this.NoBreeding.GetType());
                info.AddValue("_provenanceGain", this.ProvenanceGain, this.ProvenanceGain.GetType());
                info.AddValue("_highGeneticGain", this.HighGeneticGain, this.HighGeneticGain.GetType());
            }
        }
        #endregion ISerializable Members


        public override string ToString()
        {
            // Example: the default instance prints as [0, 0, 100].
            return String.Format("[{0}, {1}, {2}]", NoBreeding, ProvenanceGain, HighGeneticGain);
        }
    }
}
