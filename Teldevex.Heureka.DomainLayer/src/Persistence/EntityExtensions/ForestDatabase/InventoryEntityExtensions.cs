/*
 * Builds one eager-loading query shape for inventories, so that a single query returns each
 * inventory with its stand objects, treatment units, stratification and templates. The public
 * method chains two private helpers and two direct includes. Each helper returns the extended
 * query so the calls compose, and nothing runs until the caller enumerates the result.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ForestDatabase
{
    public static class InventoryEntityExtensions
    {
        /// <summary>
        /// Returns a new query rather than changing the one passed in, so callers must use the
        /// returned value. Filters applied before or after still combine with these includes.
        /// </summary>
        public static IQueryable<InventoryEntity> ConfigureInventoryIncludes(this IQueryable<InventoryEntity> query)
        {
            return query
                .includeStandObjects()
                . includeTreatmentUnits()
                .Include(inv => inv.Stratification)
                .Include(inv => inv.InventoryTemplates);
        }

        private static IQueryable<InventoryEntity> includeStandObjects(this IQueryable<InventoryEntity> query)
        {
            // Each navigation under InventoryStandObjects needs its own Include before its
            // ThenInclude, because ThenInclude only continues the latest path. Repeating the
            // Include does not load the collection twice.
            return query
                .Include(inv => inv.InventoryStandObjects)
                .ThenInclude(iso => iso.InventoryPlots)
                .Include(inv => inv.InventoryStandObjects)
                .ThenInclude(iso => iso.StandObject)
                .Include(inv => inv.InventoryStandObjects)
                .ThenInclude(iso => iso.StratumStandObject);
        }

        private static IQueryable<InventoryEntity> includeTreatmentUnits(this IQueryable<InventoryEntity> query)
        {
            // The same pattern goes one level deeper here. Every reference-unit child collection
            // restarts from InvTreatmentUnits and InvReferenceUnits, so loading another child
            // collection needs another three-step chain.
            return query
                .Include(inv => inv.InvTreatmentUnits)
                .ThenInclude(itu => itu.InvCorrectionFactors)
                .Include(inv => inv.InvTreatmentUnits)
                .ThenInclude(itu => itu.InvReferenceUnits)
                .ThenInclude(iru => iru.InvReferenceUnitPlants)
                .Include(inv => inv.InvTreatmentUnits)
                .ThenInclude(itu => itu.InvReferenceUnits)
                .ThenInclude(iru => iru.InvReferenceUnitSiteData)
                .Include(inv => inv.InvTreatmentUnits)
                .ThenInclude(itu => itu.InvReferenceUnits)
                .ThenInclude(iru => iru.InvReferenceUnitTrees)
                .Include(inv => inv.InvTreatmentUnits)
                .ThenInclude(itu => itu.InvReferenceUnits)
                .ThenInclude(iru => iru.InvSitePositions)
                .Include(inv => inv.InvTreatmentUnits)
                .ThenInclude(itu => itu.InvReferenceUnits)
                .ThenInclude(iru => iru.InvTreatmentHistories)
                .Include(inv => inv.InvTreatmentUnits)
                .ThenInclude(itu => itu.InvReferenceUnits)
                .ThenInclude(iru => iru.InvTreeDeads);
        }
    }
}
