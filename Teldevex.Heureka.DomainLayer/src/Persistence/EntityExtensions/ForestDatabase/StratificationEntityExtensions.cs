/*
 * Builds an Entity Framework Core query that eagerly loads a stratification together with its
 * plot-count table, its plot-radius table and its stratification domains. The nested cells, row
 * and column classes, strata and stratum stand objects are loaded with them. Callers apply it to a
 * stratification query before running it, so the whole graph arrives with the stratification
 * instead of needing later separate loads.
 */
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ForestDatabase;

public static class StratificationEntityExtensions
{
    /// <summary>
    /// Returns the same query with include paths attached; nothing runs against the database until
    /// the caller enumerates or materialises the result, and filters can be chained before or
    /// after.
    /// </summary>
    public static IQueryable<StratificationEntity> GetStratificationIncludes(this IQueryable<StratificationEntity> query)
    {
        // Each ThenInclude only reaches one level below the navigation before it, so loading
        // several children of one table means repeating the root Include to start a new branch; an
        // identical path repeated again loads nothing extra, because EF Core merges equal include
        // paths.
        return query
            .Include(strat => strat.NoOfPlotsTable) // StratificationEntity.NoOfPlotsTable 
            .ThenInclude(table => table.ContingencyTableCells) // ContingencyTableEntity.ContingencyTableCells
            .Include(strat => strat.NoOfPlotsTable)
            .ThenInclude(table => table.ColumnClass) // ContingencyTableEntity.ColumnClass
            .Include(strat => strat.NoOfPlotsTable)
            .ThenInclude(table => table.RowClass) // ContingencyTableEntity.RowClass
            .Include(strat => strat.PlotRadiusTable) // StratificationEntity.PlotRadiusTable
            .ThenInclude(table => table.ContingencyTableCells) // ContingencyTableEntity.ContingencyTableCells
            .Include(strat => strat.PlotRadiusTable)
            .ThenInclude(table => table.ContingencyTableCells) // ContingencyTableEntity.ContingencyTableCells
            .Include(strat => strat.PlotRadiusTable)
            .ThenInclude(table => table.ColumnClass) // ContingencyTableEntity.ColumnClass
            .Include(strat => strat.PlotRadiusTable)
            .ThenInclude(table => table.RowClass) // ContingencyTableEntity.RowClass
            .Include(strat => strat.PlotRadiusTable)
            .ThenInclude(table => table.ContingencyTableCells) // ContingencyTableEntity.ContingencyTableCells
            .Include(strat => strat.StratificationDomains) // StratificationEntity.StratificationDomains
            .ThenInclude(domain => domain.Strata) // StratificationDomainEntity.Strata
            .ThenInclude(strata => strata.StratumStandObjects) // StratumEntity.StratumStandObjects
            .Include(strat => strat.StratificationDomains) // StratificationEntity.StratificationDomains
            .ThenInclude(domain => domain.Table) // StratificationDomainEntity.Table
            .ThenInclude(table => table.ColumnClass) // ContingencyTableEntity.ColumnClass
            .Include(strat => strat.StratificationDomains) // StratificationEntity.StratificationDomains
            .ThenInclude(domain => domain.Table) // StratificationDomainEntity.Table
            .ThenInclude(table => table.RowClass) // ContingencyTableEntity.RowClass
            .Include(strat => strat.StratificationDomains) // StratificationEntity.StratificationDomains
            .ThenInclude(domain => domain.Table) // StratificationDomainEntity.Table
            .ThenInclude(table => table.ContingencyTableCells); // ContingencyTableEntity.ContingencyTableCells
    }
}
