/*
 * Holds one stand's object data together with its per-group tree lists and plot type, and acts as
 * its own equality comparer keyed on the stand object's Guid. Hash-based collections given an
 * instance as comparer treat two entries for the same stand as duplicates.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Import
{
    public class SimulatedStandData : IEqualityComparer<SimulatedStandData>
    {
        public StandObjectData StandObjectData { get; private set; }
        public IList<IList<TreeAlias>> Trees { get; private set; }
        public PlotTypes PlotType { get; private set; }

        /// <summary>
        /// Reads through StandObjectData, so an instance built with a null StandObjectData throws
        /// here and in both comparer methods.
        /// </summary>
        public Guid StandObjectGuid => StandObjectData.Guid;

        public IList<Guid> TreatmentUnitGuids { get; set; }

        public SimulatedStandData(StandObjectData standObjectData, IList<IList<TreeAlias>> trees, PlotTypes plotType)
        {
            this.StandObjectData = standObjectData;
            this.Trees = trees;
            this.PlotType = plotType;
        }

        #region IEqualityComparer<SimulatedStandData> Members

        /// <summary>
        /// Only the stand Guid is compared: instances with different Trees, PlotType or
        /// TreatmentUnitGuids are equal when they share a stand.
        /// </summary>
        public bool Equals(SimulatedStandData s1, SimulatedStandData s2)
        {
            return s1.StandObjectGuid == s2.StandObjectGuid;
        }

        public int GetHashCode(SimulatedStandData obj)
        {
            return obj.StandObjectGuid.GetHashCode();
        }

        #endregion
    }
}
