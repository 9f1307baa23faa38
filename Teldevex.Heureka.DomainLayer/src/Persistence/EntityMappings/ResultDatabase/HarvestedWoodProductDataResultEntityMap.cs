/*
 * Pairs each harvested wood product carbon figure on the domain object with its column on the
 * result entity, on a builder that the caller supplies to Configure; every entity value goes
 * through ToNullableDouble.
 */
using System.Linq.Expressions;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase
{
    using HarvestedWoodProducts = Teldevex.Heureka.DomainLayer.HarvestedWoodProducts.HarvestedWoodProducts;

    /// <summary>
    /// Class mapping between HarvestedWoodProducts and result database class HarvestedWoodProductEntity
    /// </summary>
    internal class HarvestedWoodProductDataResultEntityMap : IEntityMap<HarvestedWoodProducts, HarvestedWoodProductEntity>
    {
        public void Configure(PropertyMapBuilder<HarvestedWoodProducts, HarvestedWoodProductEntity> map)
        {
            // StockTotal has its own column, and nothing here computes it from the three stock
            // parts below.
            map.Property(d => d.StockTotal, e => e.StockTotal.ToNullableDouble());
            map.Property(d => d.StockSW, e => e.StockSw.ToNullableDouble());
            map.Property(d => d.StockWBP, e => e.StockWbp.ToNullableDouble());
            map.Property(d => d.StockWP, e => e.StockWp.ToNullableDouble());
            // Inflows map the same way as the stocks, one column per product category.
            map.Property(d => d.InflowSW, e => e.InflowSw.ToNullableDouble());
            map.Property(d => d.InflowWBP, e => e.InflowWbp.ToNullableDouble());
            map.Property(d => d.InflowWP, e => e.InflowWp.ToNullableDouble());
            map.Property(d => d.TotalCO2, e => e.TotalCo2.ToNullableDouble());
        }
    }
}
