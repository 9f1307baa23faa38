/*
 * Declares which CarbonAndNitrogenData property pairs with which CarbonAndNitrogenDataEntity
 * column for the result database. Configure registers fifteen pairs on the PropertyMapBuilder it
 * is given, and the builder decides how those pairs are used. Every entity side goes through
 * ToNullableDouble, so all fifteen values share the same conversion.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CarbonAndNitrogen;


namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase
{
    internal class CarbonAndNitrogenDataResultEntityMap:IEntityMap<CarbonAndNitrogenData,CarbonAndNitrogenDataEntity>
    {
        /// <summary>
        /// Only registers pairs and reads or writes no data itself, so a property left out here
        /// gets no pair from this map.
        /// </summary>
        public void Configure(PropertyMapBuilder<CarbonAndNitrogenData, CarbonAndNitrogenDataEntity> map)
        {
            // Tree, dead wood and stump and root stocks come first, each paired with the entity
            // column of the same name.
            map.Property(d=>d.TotalCarbonStockTrees,e=>e.TotalCarbonStockTrees.ToNullableDouble());
            map.Property(d => d.TotalCarbonStock, e => e.TotalCarbonStock.ToNullableDouble());
            map.Property(d => d.TotalCarbonStockTreesAboveGround, e => e.TotalCarbonStockTreesAboveGround.ToNullableDouble());
            map.Property(d => d.TotalCarbonStockTreeStems, e => e.TotalCarbonStockTreeStems.ToNullableDouble());
            map.Property(d => d.TotalCarbonStockDeadWood, e => e.TotalCarbonStockDeadWood.ToNullableDouble());
            map.Property(d => d.TotalCarbonStockStumpAndRoots, e => e.TotalCarbonStockStumpAndRoots.ToNullableDouble());
            // Soil carbon and soil nitrogen each have stock, initial and input values, kept as
            // three separate pairs per element.
            map.Property(d => d.SoilCarbonStock, e => e.SoilCarbonStock.ToNullableDouble());
            map.Property(d => d.SoilCarbonInitial, e => e.SoilCarbonInitial.ToNullableDouble());
            map.Property(d => d.SoilCarbonInput, e => e.SoilCarbonInput.ToNullableDouble());
            map.Property(d => d.SoilNitrogenStock, e => e.SoilNitrogenStock.ToNullableDouble());
            map.Property(d => d.SoilNitrogenInitial, e => e.SoilNitrogenInitial.ToNullableDouble());
            map.Property(d => d.SoilNitrogenInput, e => e.SoilNitrogenInput.ToNullableDouble());
            // The ratio and the last two values are also paired name for name, with no renaming
            // anywhere in this map.
            map.Property(d => d.CarbonNitrogenRatio, e => e.CarbonNitrogenRatio.ToNullableDouble());
            map.Property(d => d.Alfa0, e => e.Alfa0.ToNullableDouble());
            map.Property(d => d.Css, e => e.Css.ToNullableDouble());
        }
    }
}
