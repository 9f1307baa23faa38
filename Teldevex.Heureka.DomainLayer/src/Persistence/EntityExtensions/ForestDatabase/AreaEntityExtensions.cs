using System.Linq;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ForestDatabase;

/// <summary>
/// Provides extension methods for AreaEntity, including domain conversion.
/// </summary>
public static class AreaEntityExtensions
{
    /// <summary>
    /// Converts an AreaEntity to its domain representation with additional parameters.
    /// </summary>
    /// <param name="entity">The AreaEntity to convert.</param>
    /// <param name="forestManager">Forest manager to be used by domain Stand.</param>
    /// <param name="maxPeriods">Maximum number of Schedule periods that should be generated.</param>
    /// <returns>A domain representation of the AreaEntity.</returns>
    public static Area ToDomain(this AreaEntity entity, ForestManager forestManager, int maxPeriods)
    {
        // Min and Max enumerate the entity's TreatmentUnits as they stand, so that collection must
        // be non-null and populated before this call.
        var area = new Area(entity, forestManager, maxPeriods, 
            entity.TreatmentUnits.Min(t => t.Date).ToNullableDateTime(),
            entity.TreatmentUnits.Max(t => t.Date).ToNullableDateTime());

        return area;
    }
    
    /// <summary>
    /// Retrieves and converts a single AreaEntity from the database to its domain representation.
    /// </summary>
    /// <param name="areaEntities">The DbSet of AreaEntities to query from.</param>
    /// <param name="areaGuid">The GUID of the area to retrieve.</param>
    /// <param name="forestManager">Forest manager to be used by domain Stand.</param>
    /// <param name="maxPeriods">Maximum number of Schedule periods that should be generated.</param>
    /// <returns>A domain representation of the requested area, or null if the area is not found.</returns>
    public static Area? GetSingleDomainArea(this DbSet<AreaEntity> areaEntities, ForestManager forestManager, int maxPeriods, System.Guid areaGuid)
    {
        // The dates are taken in the projection rather than from the entity, so TreatmentUnits
        // need not be loaded here; FirstOrDefault keeps only the first row if several match.
        var result = areaEntities
            .Where(area => area.AreaGuid == areaGuid)
            .Select(entity => new
            {
                AreaEntity = entity,
                MinDate = entity.TreatmentUnits.Min(t => t.Date).ToNullableDateTime(),
                MaxDate = entity.TreatmentUnits.Max(t => t.Date).ToNullableDateTime()
            })
            .FirstOrDefault();

        // An unknown areaGuid yields null rather than an exception.
        if (result == null) return null;

        return new Area(result.AreaEntity, forestManager, maxPeriods, result.MinDate, result.MaxDate);
    }
}
