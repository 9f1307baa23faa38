/*
 * Bundles a stand's object data, its trees grouped in nested lists, and a plot type. It also acts
 * as an equality comparer that matches such records by the stand's Guid alone.
 */
using System;
using System.Collections.Generic;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Import
{
    public class SimulatedStandData : IEqualityComparer<SimulatedStandData>
    {
        public StandObjectData StandObjectData { get; private set; }
        public IList<IList<TreeAlias>> Trees { get; private set; }
        public PlotTypes PlotType { get; private set; }

        public Guid StandObjectGuid { get { return this.StandObjectData.Guid; } }
        /// <summary>
        /// Not set by the constructor, so it stays null until assigned.
        /// </summary>
        public IList<Guid> TreatmentUnitGuids { get; set; }

        public SimulatedStandData(StandObjectData standObjectData, IList<IList<TreeAlias>> trees, PlotTypes plotType)
        {
            this.StandObjectData = standObjectData;
            this.Trees = trees;
            this.PlotType = plotType;
        }

        public bool Equals(SimulatedStandData s1, SimulatedStandData s2)
        {
            // Trees, plot type and treatment units are ignored; a null argument or null
            // StandObjectData throws when the Guid is read.
            return s1.StandObjectGuid == s2.StandObjectGuid;
        }

        public int GetHashCode(SimulatedStandData obj)
        {
            // Hashes the same Guid that Equals compares, so records that are equal also hash
            // equally.
            return obj.StandObjectGuid.GetHashCode();
        }
    }
}
