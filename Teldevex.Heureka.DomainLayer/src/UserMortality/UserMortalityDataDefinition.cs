/*
 * Holds a selection of species groups, species and diameter classes, with its own binary
 * serialization, deep cloning and a readable summary. The deserialization constructor reads the
 * three collections back in the order GetObjectData writes them: species groups, then species,
 * then diameter classes. Clone builds new key sets and clones each diameter class, so the copy
 * shares no collection with the original. ToString lists either the species or the groups,
 * followed by the diameter ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Arrays;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.UserMortality
{
    [Serializable]
    public class UserMortalityDataDefinition : ISerializable, ICloneable
    {
        public KeySet<CommonForestModels.SpeciesEnumContainer> SpeciesGroups { get; set; }
        public KeySet<CommonForestModels.SpeciesEnumContainer> Species { get; set; }
        /// <summary>
        /// ToString treats a Min or Max of 0 as an open side of the range.
        /// </summary>
        public IList<MinMaxInt32> DiameterClasses { get; set; }

        /// <summary>
        /// Common constructor
        /// </summary>
        public UserMortalityDataDefinition()
        {
            SpeciesGroups = new KeySet<CommonForestModels.SpeciesEnumContainer>();
            Species = new KeySet<CommonForestModels.SpeciesEnumContainer>();
            DiameterClasses = new List<MinMaxInt32>();
        }

        /// <summary>
        /// Deserialization constructor, typically for internal use to re-content objects
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public UserMortalityDataDefinition(SerializationInfo info, StreamingContext context)
        {
            // The reads must follow the write order in GetObjectData; swapping two reads would
            // load the group list into Species.
            using (SerializationReader reader = SerializationReader.GetReader(info, null))
            {
                SpeciesGroups = new KeySet<CommonForestModels.SpeciesEnumContainer>(reader.ReadList<CommonForestModels.SpeciesEnumContainer>());
                Species = new KeySet<CommonForestModels.SpeciesEnumContainer>(reader.ReadList<CommonForestModels.SpeciesEnumContainer>());
                DiameterClasses = reader.ReadList<MinMaxInt32>();
            }
        }

        #region ISerializable implementation
        #region Serialiser

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                writer.Write<CommonForestModels.SpeciesEnumContainer>(SpeciesGroups);
                writer.Write<CommonForestModels.SpeciesEnumContainer>(Species);
                writer.Write<MinMaxInt32>(DiameterClasses);
                // This comes after all three writes so that the info receives the complete data
                // before the writer is disposed.
                writer.AddToInfo(info, null);
            }
        }
        #endregion

        #endregion

        public UserMortalityDataDefinition Clone()
        {
            // The initializer replaces the empty collections made by the default constructor.
            UserMortalityDataDefinition clone = new UserMortalityDataDefinition() 
            {
                Species = new KeySet<CommonForestModels.SpeciesEnumContainer>(this.Species),
                SpeciesGroups = new KeySet<CommonForestModels.SpeciesEnumContainer>(this.SpeciesGroups),
                DiameterClasses = this.DiameterClasses.Select(dc => dc.Clone()).ToList()
            };
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public override string ToString()
        {
            return ToString(false);
        }
        public string ToString(bool species)
        {
            // When species is true, each name comes from an entry's SpeciesCode in Species;
            // otherwise it comes from SpeciesGroupCode in SpeciesGroups.
            var spColl = (species) ? Species : SpeciesGroups;
            string groups = string.Join(", ", spColl.Select(s => ResourceEnumConverter.ConvertToString((species) ? (Enum)s.SpeciesCode : (Enum)s.SpeciesGroupCode)));
            Func<MinMaxInt32, string> minMaxOperator = (MinMaxInt32 o) =>
            {
                // For example, Min 0 and Max 30 give "<= 30 cm", Min 10 and Max 0 give ">= 10 cm",
                // and Min 10 and Max 30 give "10 - 30 cm".
                if (o.Min == 0 && o.Max == 0)
                {
                    return "of any diameter";
                }
                else if (o.Min == 0)
                {
                    return "<= " + o.Max.ToString() + " cm";
                }
                else if (o.Max == 0)
                {
                    return ">= " + o.Min.ToString() + " cm";
                }
                else
                {
                    return o.Min.ToString() + " - " + o.Max.ToString() + " cm";
                }
            };
            string classes = string.Join(", ", DiameterClasses.Select(minMaxOperator));
            // If both collections are empty, the result is a single space.
            return groups + " " + classes;
        }
    }
}
