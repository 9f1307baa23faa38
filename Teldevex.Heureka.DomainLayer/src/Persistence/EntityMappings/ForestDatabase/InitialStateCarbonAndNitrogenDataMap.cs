/*
 * Pairs each carbon and nitrogen value of the domain object with its column in the initial-state
 * table, using one map.Property call per value inside Configure, on the builder the caller passes
 * in. Only TotalCarbonStockTrees goes through ToNullableDouble, and every other column is paired
 * as it stands. A new column whose type differs from its domain property needs the same
 * conversion.
 */
using Teldevex.Heureka.DomainLayer.CarbonAndNitrogen;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ForestDatabase
{
    /// <summary>
    /// Mappning mellan databastabellen InitialState_CarbonAndNitrogenData och klassen CarbonAndNitrogen.CarbonAndNitrogenData
    /// </summary>
    class InitialStateCarbonAndNitrogenDataMap : IEntityMap<CarbonAndNitrogenData, InitialState_CarbonAndNitrogenData>
    {
        /// <summary>
        /// Konfigurerar mappningen mellan CarbonAndNitrogen.CarbonAndNitrogenData och tabellen InitialState_CarbonAndNitrogenData i databasen
        /// </summary>
        public void Configure(PropertyMapBuilder<CarbonAndNitrogenData, InitialState_CarbonAndNitrogenData> map)
        {
            // Soil values come as stock, initial and input triples, first for carbon and then for
            // nitrogen, and each pairs with the column of the same name.
            map.Property(d => d.SoilCarbonStock, e => e.SoilCarbonStock);
            map.Property(d => d.SoilCarbonInitial, e => e.SoilCarbonInitial);
            map.Property(d => d.SoilCarbonInput, e => e.SoilCarbonInput);
            map.Property(d => d.SoilNitrogenStock, e => e.SoilNitrogenStock);
            map.Property(d => d.SoilNitrogenInitial, e => e.SoilNitrogenInitial);
            map.Property(d => d.SoilNitrogenInput, e => e.SoilNitrogenInput);
            map.Property(d => d.TotalCarbonStock, e => e.TotalCarbonStock);
            map.Property(d => d.TotalCarbonStockTreesAboveGround, e => e.TotalCarbonStockTreesAboveGround);
            map.Property(d => d.TotalCarbonStockDeadWood, e => e.TotalCarbonStockDeadWood);
            map.Property(d => d.TotalCarbonStockStumpAndRoots, e => e.TotalCarbonStockStumpAndRoots);
            map.Property(d => d.TotalCarbonStockTreeStems, e => e.TotalCarbonStockTreeStems);
            // This is the one converted column in this map: ToNullableDouble turns the column
            // value into a nullable double before it is paired with the domain property.
            map.Property(d => d.TotalCarbonStockTrees, e => e.TotalCarbonStockTrees.ToNullableDouble());
            map.Property(d => d.CarbonNitrogenRatio, e => e.CarbonNitrogenRatio);
            map.Property(d => d.Css, e => e.Css);
            map.Property(d => d.Alfa0, e => e.Alfa0);
        }
    }
}
