/*
 * Maps ForestDomainData onto ForestDomainDataEntity with a single pairing for the treatment
 * control category.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase {
    using static Teldevex.Heureka.BaseLayer.Utilities.Extensions.ValueConversionExtensions;
    internal class ForestDomainDataResultEntityMap : IEntityMap<ForestDomainData, ForestDomainDataEntity> {
        public void Configure(PropertyMapBuilder<ForestDomainData, ForestDomainDataEntity> map) {
            // The value is copied as it stands, with no ToNullableDouble call, unlike the dead
            // wood volumes.
            map.Property( d=>d.TreatmentControlCategory, e=>e.TreatmentControlCategory);
        }
    }
}
