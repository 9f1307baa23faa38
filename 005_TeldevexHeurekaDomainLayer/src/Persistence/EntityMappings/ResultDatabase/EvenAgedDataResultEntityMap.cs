/*
 * Registers EvenAgedData against EvenAgedResultEntity as an IEntityMap pairing, with an empty
 * class body and no property pairings of its own.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase {
    using static Teldevex.Heureka.BaseLayer.Utilities.Extensions.ValueConversionExtensions;
    internal class EvenAgedDataResultEntityMap : IEntityMap<EvenAgedData, EvenAgedResultEntity> { }
}
