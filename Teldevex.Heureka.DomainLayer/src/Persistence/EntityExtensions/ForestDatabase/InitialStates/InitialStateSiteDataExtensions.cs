/*
 * Copies the site conditions of a whole treatment unit into an InitialState_SiteData record,
 * filling the passed entity in place and returning it for chaining. The fields match the site
 * block of the prediction-unit mapping but are read from treatmentUnit.SiteData. Saplings are the
 * only per-species values stored here.
 */
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ForestDatabase.InitialStates
{
    internal static class InitialStateSiteDataExtensions
    {
        /// <summary>
        /// Creates a <see cref="InitialState_SiteData"/> table from the given <see cref="TreatmentUnit"/>
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="treatmentUnit"></param>
        public static InitialState_SiteData FromDomainObject(this InitialState_SiteData entity, TreatmentUnit treatmentUnit)
        {
            // Only the treatment unit guid is set as a key, because no prediction unit takes part
            // at this level.
            entity.TreatmentUnitGuid = treatmentUnit.TreatmentUnitGuid;

            entity.SiteIndex = treatmentUnit.SiteData.SiteIndex;
            entity.SiteIndexSpecies = treatmentUnit.SiteData.SiteIndexSpecies.ToInt();
            entity.SiteIndexPine = treatmentUnit.SiteData.SiteIndexPine;
            entity.SiteIndexSpruce = treatmentUnit.SiteData.SiteIndexSpruce;
            entity.Altitude = treatmentUnit.SiteData.Altitude;
            entity.Climate = treatmentUnit.SiteData.Climate.ToInt();
            entity.County = treatmentUnit.SiteData.County.ToInt();
            entity.Damage = treatmentUnit.SiteData.Damage;
            entity.Ditch = treatmentUnit.SiteData.Ditch;
            entity.Humidity = treatmentUnit.SiteData.Humidity;
            entity.Latitude = treatmentUnit.SiteData.Latitude;
            entity.MaturityClass = treatmentUnit.SiteData.MaturityClass.ToInt();
            entity.PartOfSweden = treatmentUnit.SiteData.PartOfSweden.ToInt();
            // Region goes through a null-conditional call, so a missing region is stored as null.
            entity.Region = treatmentUnit.SiteData.Region?.ToInt();
            entity.TemperatureSum = treatmentUnit.SiteData.TemperatureSum;
            entity.VegetationTypeCode = treatmentUnit.SiteData.VegetationTypeCode.ToInt();

            // SoilMoistCode and the other coded values are stored as the result of ToInt.
            entity.SoilMoistCode = treatmentUnit.SiteData.SoilMoistCode.ToInt();
            entity.Peat = treatmentUnit.SiteData.Peat;

            entity.Texture = treatmentUnit.SiteData.Texture.ToInt();
            entity.Bonitet = treatmentUnit.SiteData.Bonitet;
            entity.GroundLayer = treatmentUnit.SiteData.GroundLayer.ToInt();
            entity.RegenerationSpecies = treatmentUnit.SiteData.RegenerationSpecies.ToInt();

            // As in the prediction-unit mapping, the string repeats the source expression passed
            // beside it.
            entity.SetSpeciesValues(treatmentUnit.SiteData.Saplings, "treatmentUnit.SiteData.Saplings");

            return entity;
        }
    }
}
