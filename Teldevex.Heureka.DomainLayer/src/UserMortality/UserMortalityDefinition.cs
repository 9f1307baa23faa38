/*
 * The "Mortality per diameter class" setting of the dead wood control table: rows of species (or
 * species groups) with their diameter classes, edited in MortalityPerDiameterEditDialog and written
 * to the result database's USERMORTALITYDEFINITION and USERMORTALITYSPECIES tables by Simulation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.UserMortality
{
    [Serializable]
    public class UserMortalityDefinition : ISerializable, ICloneable
    {
        public UserMortalityDefinition()
        {
            Definitions = new List<UserMortalityDataDefinition>();
            UseSpeciesGroups = true;
        }

        public UserMortalityDefinition(SerializationInfo info, StreamingContext context)
        {
            using (SerializationReader reader = SerializationReader.GetReader(info, null))
            {
                UseSpeciesGroups = reader.ReadBoolean();
                Definitions = reader.ReadList<UserMortalityDataDefinition>();
            }
        }

        /// <summary>
        /// True when the rows name species groups, false when they name single species.
        /// </summary>
        public bool UseSpeciesGroups { get; set; }

        public IList<UserMortalityDataDefinition> Definitions { get; set; }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                writer.Write(UseSpeciesGroups);
                writer.Write<UserMortalityDataDefinition>(Definitions);
                writer.AddToInfo(info, null);
            }
        }

        public UserMortalityDefinition Clone()
        {
            return new UserMortalityDefinition
            {
                UseSpeciesGroups = UseSpeciesGroups,
                Definitions = Definitions.Select(d => d.Clone()).ToList()
            };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public override string ToString()
        {
            return string.Join("; ", Definitions.Select(d => d.ToString(!UseSpeciesGroups)));
        }
    }
}
