/*
 * Copies the starting condition of one prediction unit into an InitialState_PredictionUnit record,
 * identified by its own guid and by the guid of the treatment unit that owns it. The single
 * extension method fills the given entity in place and returns it, so a caller can write new
 * InitialState_PredictionUnit().FromDomainObjects(treatmentUnit, predictionUnit) in one
 * expression. Site values come from the prediction unit's SiteData, stand statistics come from its
 * Trees.Before state, and per-species series are handed to SetSpeciesValues.
 */
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ForestDatabase.InitialStates
{
    internal static class InitialStatePredictionUnitExtensions
    {
        /// <summary>
        /// Creates the initial state prediction unit entity from the given domain objects
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="treatmentUnit"></param>
        /// <param name="predictionUnit"></param>
        public static InitialState_PredictionUnit FromDomainObjects(this InitialState_PredictionUnit entity, TreatmentUnit treatmentUnit, PredictionUnit predictionUnit)
        {
            // General
            entity.TreatmentUnitGuid = treatmentUnit.TreatmentUnitGuid;
            // Both guids are set, which links the record to its treatment unit as well as naming
            // the prediction unit itself.
            entity.PredictionUnitGuid = predictionUnit.PredictionUnitGuid;
            entity.PredictionUnit = predictionUnit.SiteData.Description;

            // Site fields are read from the prediction unit's own SiteData rather than the
            // treatment unit's, so each sub-area stores its own values. Coded values are stored as
            // the result of ToInt.
            entity.SiteIndex = predictionUnit.SiteData.SiteIndex;
            entity.SiteIndexSpecies = predictionUnit.SiteData.SiteIndexSpecies.ToInt();
            entity.SiteIndexPine = predictionUnit.SiteData.SiteIndexPine;
            entity.SiteIndexSpruce = predictionUnit.SiteData.SiteIndexSpruce;
            entity.Altitude = predictionUnit.SiteData.Altitude;
            entity.Climate = predictionUnit.SiteData.Climate.ToInt();
            entity.County = predictionUnit.SiteData.County.ToInt();
            entity.Damage = predictionUnit.SiteData.Damage;
            entity.Ditch = predictionUnit.SiteData.Ditch;
            entity.Humidity = predictionUnit.SiteData.Humidity;
            entity.Latitude = predictionUnit.SiteData.Latitude;
            entity.MaturityClass = predictionUnit.SiteData.MaturityClass.ToInt();
            entity.PartOfSweden = predictionUnit.SiteData.PartOfSweden.ToInt();
            entity.Region = predictionUnit.SiteData.Region.ToInt();
            entity.TemperatureSum = predictionUnit.SiteData.TemperatureSum;
            entity.VegetationTypeCode = predictionUnit.SiteData.VegetationTypeCode.ToInt();

            // Before States
            entity.MeanDiameterDG = predictionUnit.Trees.Before.MeanDiameterDG;
            // All stand statistics are taken from Trees.Before; no other tree state is read in
            // this method.
            entity.MeanDiameterArithmetic = predictionUnit.Trees.Before.MeanDiameterArithmetic;
            entity.NoOfStems = predictionUnit.Trees.Before.NoOfStems;
            entity.BasalArea = predictionUnit.Trees.Before.BasalArea;
            // The column is named TotalBasalAreaSqr, while its source property is BasalAreaSqr.
            entity.TotalBasalAreaSqr = predictionUnit.Trees.Before.BasalAreaSqr;
            entity.MeanDiameterDGV = predictionUnit.Trees.Before.MeanDiameterDGV;
            entity.MaxDiameter = predictionUnit.Trees.Before.MaxDiameter;
            entity.Volume = predictionUnit.Trees.Before.Volume;
            entity.MeanAgeTotal = predictionUnit.Trees.Before.MeanAgeTotal;

            entity.SoilMoistCode = predictionUnit.SiteData.SoilMoistCode.ToInt();
            entity.Peat = predictionUnit.SiteData.Peat;
            entity.MeanDiameterDGVOverstorey = predictionUnit.Trees.Before.MeanDiameterDGVOverstorey;
            entity.MeanDiameterDGOverstorey = predictionUnit.Trees.Before.MeanDiameterDGOverstorey;
            // Because of the null-conditional call, a missing Texture is stored as null instead of
            // being passed to ToInt.
            entity.Texture = predictionUnit.SiteData.Texture?.ToInt();
            entity.Bonitet = predictionUnit.SiteData.Bonitet;
            entity.GroundLayer = predictionUnit.SiteData.GroundLayer.ToInt();
            entity.RegenerationSpecies = predictionUnit.SiteData.RegenerationSpecies.ToInt();
            entity.MaxDiameterExclOverstorey = predictionUnit.Trees.Before.MaxDiameterExclOverstorey;

            // Each per-species collection is passed with a string that repeats its source
            // expression word for word. If a source property is renamed, the matching string
            // should be changed with it.
            entity.SetSpeciesValues(predictionUnit.SiteData.Saplings, "predictionUnit.SiteData.Saplings");
            entity.SetSpeciesValues(predictionUnit.Trees.Before.SpeciesBasalArea, "predictionUnit.Trees.Before.SpeciesBasalArea");
            entity.SetSpeciesValues(predictionUnit.Trees.Before.SpeciesVolume, "predictionUnit.Trees.Before.SpeciesVolume");
            entity.SetSpeciesValues(predictionUnit.Trees.Before.SpeciesNoOfStems, "predictionUnit.Trees.Before.SpeciesNoOfStems");
            entity.SetSpeciesValues(predictionUnit.Trees.Before.SpeciesMeanHeightOverstorey, "predictionUnit.Trees.Before.SpeciesMeanHeightOverstorey");
            entity.SetSpeciesValues(predictionUnit.Trees.Before.SpeciesMeanHeightExclOverstorey, "predictionUnit.Trees.Before.SpeciesMeanHeightExclOverstorey");

            return entity;
        }
    }
}
