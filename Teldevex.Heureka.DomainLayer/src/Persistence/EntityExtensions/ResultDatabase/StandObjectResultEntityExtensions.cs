/*
 * Fills a result row of a treatment unit's stand register data, keyed by simulation and treatment
 * unit: each shown property of StandObjectData goes to the column of its name, enum codes as their
 * numbers, and the per-species figures (proportion, mean diameter, mean height) through
 * SetSpeciesValues. The same entity is returned, so the call can be chained.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ResultDatabase;

/// <summary>
/// Internal, so only code in this assembly can fill stand result rows this way.
/// </summary>
internal static class StandObjectResultEntityExtensions
{
    /// <summary>
    /// Neither entity nor data is checked for null. Each column named here is overwritten, and any
    /// column not named keeps the value the entity already had.
    /// </summary>
    public static StandObjectResultEntity FromDomain(this StandObjectResultEntity entity, StandObjectData data, Guid simulationGuid, Guid treatmentUnitGuid)
    {
        // The two keys come from the arguments, not from data, so the caller decides which
        // simulation and treatment unit the row belongs to.
        entity.SimulationGuid = simulationGuid;
        entity.TreatmentUnitGuid = treatmentUnitGuid;
        entity.StandId = data.StandId;
        entity.LandUse = data.LandUse.ToInt();
        entity.Date = data.Date;
        entity.MeanAge = data.MeanAge;
        entity.MeanDiameterTotal = data.MeanDiameterTotal;
        entity.QuadraticMeanDiameterTotal = data.QuadraticMeanDiameterTotal;
        entity.MeanHeightTotal = data.MeanHeightTotal;
        // SIS and CalculatedSIS are both copied as given; neither is derived from the other here.
        entity.SIS = data.SIS;
        entity.CalculatedSIS = data.CalculatedSIS;
        entity.SIH = data.SIH;
        entity.SiteIndexManagement = data.SiteIndexManagement;
        entity.ProductiveArea = data.ProductiveArea;
        entity.ImpedimentArea = data.ImpedimentArea;
        entity.NatureConservationArea = data.NatureConservationArea;
        // TotalArea is copied as given, not summed from the productive, impediment and nature
        // conservation areas, so the row holds whatever data holds.
        entity.TotalArea = data.TotalArea;
        entity.Volume = data.Volume;
        entity.VolumeStandardTree = data.VolumeStandardTree;
        entity.CurrentAnnualIncrement = data.CurrentAnnualIncrement;
        entity.Stems = data.Stems;
        entity.BasalArea = data.BasalArea;
        entity.Latitude = data.Latitude;
        entity.Altitude = data.Altitude;
        entity.CoordEast = data.CoordEast;
        entity.CoordNorth = data.CoordNorth;
        // DeadWoodTotal is copied as given, not added up from the five decay classes below.
        entity.DeadWoodTotal = data.DeadWoodTotal;
        entity.DeadWoodDecayClass1 = data.DeadWoodDecayClass1;
        entity.DeadWoodDecayClass2 = data.DeadWoodDecayClass2;
        entity.DeadWoodDecayClass3 = data.DeadWoodDecayClass3;
        entity.DeadWoodDecayClass4 = data.DeadWoodDecayClass4;
        entity.DeadWoodDecayClass5 = data.DeadWoodDecayClass5;
        entity.Slope = data.Slope.ToInt();
        entity.TerrainRoadSlope = data.TerrainRoadSlope.ToInt();
        entity.SlopeDirectionCode = data.SlopeDirectionCode.ToInt();
        entity.Surface = data.Surface.ToInt();
        entity.Layer = data.Layer.ToInt();
        entity.TerrainTransportDistance = data.TerrainTransportDistance;
        entity.LastFinalFellingYear = data.LastFinalFellingYear;
        entity.LastThinningYear = data.LastThinningYear;
        entity.LastFertilizationYear = data.LastFertilizationYear;
        entity.LastRegenerationYear = data.LastRegenerationYear;
        // The ten user-defined values are copied one to one, in order.
        entity.UserDefined1 = data.UserDefined1;
        entity.UserDefined2 = data.UserDefined2;
        entity.UserDefined3 = data.UserDefined3;
        entity.UserDefined4 = data.UserDefined4;
        entity.UserDefined5 = data.UserDefined5;
        entity.UserDefined6 = data.UserDefined6;
        entity.UserDefined7 = data.UserDefined7;
        entity.UserDefined8 = data.UserDefined8;
        entity.UserDefined9 = data.UserDefined9;
        entity.UserDefined10 = data.UserDefined10;
        entity.CloseToCoast = data.CloseToCoast;
        entity.AreaLevel2 = data.AreaLevel2;
        entity.AreaLevel3 = data.AreaLevel3;
        entity.Register = data.Register;
        entity.Ditch = data.Ditch;
        entity.Peat = data.Peat;
        entity.SiteIndexSpecies = data.SiteIndexSpecies.ToInt();
        entity.DiameterType = data.DiameterType.ToInt();
        entity.OwnerType = data.OwnerType.ToInt();
        entity.ManagementClass = data.ManagementClass.ToInt();
        entity.BlueTargetClass = data.BlueTargetClass.ToInt();
        entity.MaturityClass = data.MaturityClass.ToInt();
        entity.EvenAgedCode = data.EvenAgedCode.ToInt();
        entity.CountyCode = data.CountyCode.ToInt();
        entity.ClimateCode = data.ClimateCode.ToInt();
        entity.SoilBearingCapacity = data.SoilBearingCapacity.ToInt();
        entity.SoilMoistCode = data.SoilMoistCode.ToInt();
        entity.VegetationTypeCode = data.VegetationTypeCode.ToInt();
        entity.TextureCode = data.TextureCode.ToInt();
        entity.GroundLayerCode = data.GroundLayerCode.ToInt();
        entity.SoilWaterCode = data.SoilWaterCode.ToInt();
        entity.SoilDepthCode = data.SoilDepthCode.ToInt();
        entity.RegenerationMethod = data.RegenerationMethod.ToInt();
        entity.RegenerationSpecies = data.RegenerationSpecies.ToInt();
        entity.RegenerationBreeded = data.RegenerationBreeded;
        // These three calls pass different per-species figures, and SetSpeciesValues decides which
        // columns each one fills, so a new per-species figure needs its own call here.
        entity.SetSpeciesValues(data.Proportion);
        entity.SetSpeciesValues(data.MeanDiameter);
        entity.SetSpeciesValues(data.MeanHeight);
        entity.RoadId1 = data.RoadId1;
        entity.RoadId2 = data.RoadId2;
        // The user species and its three figures go to their own columns, separate from the
        // per-species calls above; the species is stored as a code number.
        entity.Species_User = data.Species_User.ToInt();
        entity.MeanDiameter_Species_User = data.MeanDiameter_Species_User;
        entity.MeanHeight_Species_User = data.MeanHeight_Species_User;
        entity.Proportion_Species_User = data.Proportion_Species_User;
        entity.SetAsideWithinParentStandObjectGuid = data.SetAsideWithinParentStandObjectGuid;
        // The original site index species and SIS are kept alongside SiteIndexSpecies and SIS, so
        // both the current and the original values are stored.
        entity.SiteIndexSpeciesOriginal = data.SiteIndexSpeciesOriginal.ToInt();
        entity.SISOriginal = data.SISOriginal;
        entity.SetAsideType = data.SetAsideType.ToInt();
        entity.IsNcUnitCreatedDuringImport = data.IsNcUnitCreatedDuringImport;
        entity.NcAreaSplitDuringImport = data.NcAreaSplitDuringImport;
        // Returns the same instance that was passed in, so the call can be chained.
        return entity;
    }
}
