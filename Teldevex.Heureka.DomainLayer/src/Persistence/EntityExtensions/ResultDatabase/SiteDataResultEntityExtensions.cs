/*
 * Fills an existing site data result row from an in-memory SiteData. The row is keyed by
 * simulation and treatment unit. Numeric site properties are converted with the ToInt and ToFloat
 * helpers, and sapling values are delegated to SetSpeciesValues. The same entity is returned, so
 * the call can be chained.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ResultDatabase;

internal static class SiteDataResultEntityExtensions
{
    /// <summary>
    /// Mutates and returns the passed entity rather than creating a new one.
    /// </summary>
    public static SiteDataResultEntity FromDomain(this SiteDataResultEntity entity, SiteData siteData, Guid simulationGuid, Guid treatmentUnitGuid)
    {
        entity.SimulationGuid = simulationGuid;
        entity.TreatmentUnitGuid = treatmentUnitGuid;
        entity.SiteIndexSpecies = siteData.SiteIndexSpecies.ToInt();
        entity.SiteIndex = siteData.SiteIndex.ToFloat();
        entity.Altitude = siteData.Altitude.ToFloat();
        entity.Climate = siteData.Climate.ToInt();
        entity.County = siteData.County.ToInt();
        entity.Damage = siteData.Damage;
        entity.Ditch = siteData.Ditch;
        entity.GroundLayer = siteData.GroundLayer.ToInt();
        entity.Humidity = siteData.Humidity;
        entity.Latitude = siteData.Latitude.ToFloat();
        entity.MaturityClass = siteData.MaturityClass.ToInt();
        entity.PartOfSweden = siteData.PartOfSweden.ToInt();
        entity.Peat = siteData.Peat;
        entity.Region = siteData.Region.ToInt();
        entity.SoilMoistCode = siteData.SoilMoistCode.ToInt();
        entity.TemperatureSum = siteData.TemperatureSum.ToFloat();
        entity.Texture = siteData.Texture.ToInt();
        entity.VegetationTypeCode = siteData.VegetationTypeCode.ToInt();
        // Bonitet is the only property converted with the nullable helper, so it can stay empty in
        // the row.
        entity.Bonitet = siteData.Bonitet.ToNullableFloat();
        // Sapling species values are written by SetSpeciesValues after the scalar columns.
        entity.SetSpeciesValues(siteData.Saplings);
        return entity;
    }
}
