/*
 * The cleaning of one group of species in a HeurekaCleaningConfiguration: the species (or the
 * regeneration species) that form the group, how many of its trees per hectare stay after
 * cleaning, and the group's priority among the groups.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.Arrays;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning
{
    [Serializable]
    public class HeurekaCleaningSpeciesConfiguration : ICloneable, ISerializable, IEquatable<HeurekaCleaningSpeciesConfiguration>,
                                                       IThinningConfigurationSpecies
    {
        public HeurekaCleaningSpeciesConfiguration()
        {
            SpeciesSet = new KeySet<SpeciesEnumContainer>();
        }

        public HeurekaCleaningSpeciesConfiguration(SpeciesEnumContainer species)
        {
            SpeciesSet = new KeySet<SpeciesEnumContainer> { species };
        }

        protected HeurekaCleaningSpeciesConfiguration(SerializationInfo info, StreamingContext context)
        {
            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                SpeciesSet = new KeySet<SpeciesEnumContainer>(reader.ReadList<SpeciesEnumContainer>());
                NumberOfTreesAfterThinning = reader.ReadInt32();
                Priority = reader.ReadInt32();
            }
        }

        public KeySet<SpeciesEnumContainer> SpeciesSet { get; set; }

        /// <summary>
        /// Trees per hectare of the group left after cleaning.
        /// </summary>
        public int NumberOfTreesAfterThinning { get; set; }

        /// <summary>
        /// 1 is the group cleaned for first.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// The stems the group keeps, the target its rows are compared by.
        /// </summary>
        public int GetTargetValue => NumberOfTreesAfterThinning;

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                writer.Write<SpeciesEnumContainer>(SpeciesSet);
                writer.Write(NumberOfTreesAfterThinning);
                writer.Write(Priority);
                writer.AddToInfo(info);
            }
        }

        public HeurekaCleaningSpeciesConfiguration Clone()
        {
            return new HeurekaCleaningSpeciesConfiguration
            {
                SpeciesSet = new KeySet<SpeciesEnumContainer>(SpeciesSet),
                NumberOfTreesAfterThinning = NumberOfTreesAfterThinning,
                Priority = Priority
            };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public bool Equals(HeurekaCleaningSpeciesConfiguration other)
        {
            return other != null && SpeciesSet.SetEquals(other.SpeciesSet)
                && NumberOfTreesAfterThinning == other.NumberOfTreesAfterThinning && Priority == other.Priority;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as HeurekaCleaningSpeciesConfiguration);
        }

        public override int GetHashCode()
        {
            return SpeciesSet.Aggregate(Priority, (h, s) => h ^ s.GetHashCode());
        }

        public override string ToString()
        {
            return string.Join(", ", SpeciesSet.Select(s => s.ToString()));
        }
    }
}
