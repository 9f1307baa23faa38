/*
 * Pairs the four recreation values on RecreationData with the same-named columns of the stored
 * start-state recreation record. Each pair is registered once through the builder passed to
 * Configure.
 */
using Teldevex.Heureka.DomainLayer.EcosystemServices;
using Model = Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ForestDatabase
{
    class InitialStateRecreationDataMap : IEntityMap<RecreationData, Model.InitialState_RecreationData>
    {
        public void Configure(PropertyMapBuilder<RecreationData, Model.InitialState_RecreationData> map)
        {
            // Each domain value is cast to double?, so every pair has the same nullable double
            // type on its domain side.
            map.Property(d => (double?)d.RecreationIndex, e => e.RecreationIndex);
            map.Property(d => (double?)d.BilBerryCover, e => e.BilBerryCover);
            map.Property(d => (double?)d.CowberryCover, e => e.CowberryCover);
            map.Property(d => (double?)d.HeatherCover, e => e.HeatherCover);
        }
    }
}
