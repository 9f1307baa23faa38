/*
 * Pairs ControlCategory with ControlCategoryEntity for the result database through three property
 * pairs on the builder.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase
{
    internal class ControlCategoryEntityMap:IEntityMap<ControlCategory,ControlCategoryEntity>
    {
        public void Configure(PropertyMapBuilder<ControlCategory, ControlCategoryEntity> map)
        {
            // The domain Guid goes to the entity's SimulationGuid column, not to a column named
            // Guid.
            map.Property(d => d.Guid, e => e.SimulationGuid);
            map.Property(d => d.ControlCategoryNo, e => e.ControlCategoryNo);
            map.Property(d=>d.Name,e=>e.ControlCategoryName);
        }
    }
}
