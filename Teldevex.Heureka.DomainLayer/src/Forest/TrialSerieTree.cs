/*
 * Records one tree in a trial-series revision: its id in the reference unit, the harvested
 * proportion and whether it is dead, all copied straight from the entity row.
 */
using System;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Trial series by tree, can be selection of trees in prediction unit or harvest event.
    /// </summary>
    public class TrialSerieTree : ICloneable
    {
        public TrialSerieTree() 
        {
        
        }

        internal TrialSerieTree(TrialSerieTreeEntity row)
        {
            this.TreeId = row.TreeId;
            this.HarvestProportion = row.HarvestProportion;
            this.IsDead = row.IsDead;
        }

        /// <summary>
        /// The tree id in referens unit
        /// </summary>
        public int TreeId { get; set; }

        /// <summary>
        /// The harvested proportion of the tree
        /// </summary>
        public double HarvestProportion { get; set; }

        /// <summary>
        /// Tree is dead if this is true
        /// </summary>
        public bool IsDead { get; set; }

        internal TrialSerieTree Clone()
        {
            // All properties are value types, so the memberwise copy shares nothing with the
            // original.
            TrialSerieTree result = (TrialSerieTree)MemberwiseClone();

            return result;
        }

        object ICloneable.Clone() => Clone();
    }
}
