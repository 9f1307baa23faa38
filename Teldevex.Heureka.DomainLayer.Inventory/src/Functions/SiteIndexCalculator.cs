using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.Inventory.Functions
{
  /// <summary>
  /// Class <c>SiteIndexCalculator</c> implements the method to calculate the site
  /// index of an inventory reference unit using the production model's site index calculation.
  /// </summary>
  public class SiteIndexCalculator : ProductionModel.SiteIndexCalculator
  {
    /// <summary>
    /// Method <c>GetSiteIndex(InventoryReferenceUnit referenceUnit)</c> gets the site index for an inventory
    /// reference unit.
    /// </summary>
    public double GetSiteIndex(InventoryReferenceUnit referenceUnit)
    {
      // Reads referenceUnit.Plot directly, so a null unit or plot throws here even though the
      // check below uses null-conditionals.
      Altitude = referenceUnit.Altitude;
      Latitude = referenceUnit.Plot.Latitude;

      // Region and Gotland stay at their prior values when no county code can be reached through
      // the stand chain.
      if (referenceUnit?.Plot?.Stand?.StratumStandObject?.Stand?.CountyCode != null)
      {
        Region = RegionConverter.ConvertCountyCodeToRegion((CountyCode) referenceUnit.Plot.Stand.StratumStandObject.Stand.CountyCode);
        Gotland = referenceUnit.Plot.Stand.StratumStandObject.Stand.CountyCode == CountyCode.I;
      }

      // Missing optional site attributes fall back to defaults (climate Other, zero depth and slope,
      // "missing"/"unspecified" codes) so the calculation always gets a value.
      ClimateCode = referenceUnit.ClimateCode ?? ClimateCode.Other;
      Ditch = referenceUnit.Ditch;
      SoilDepth = referenceUnit.SoilDepth ?? 0;
      TextureFromDb = referenceUnit.Texture;
      SoilMoistureType = referenceUnit.SoilMoisture ?? SoilMoistureType.Unknown;
      LaterW = referenceUnit.LateralWaterMovement ?? SoilWaterCode.Seldom;
      Slope = referenceUnit.Slope ?? 0;
      Direction = referenceUnit.SlopeDirection ?? SlopeDirection.Other;
      Peat = referenceUnit.Peat;
      GroundLayerType = referenceUnit.GroundLayer ?? GroundLayerType.FreshMoss;
      VegetationTypeCode = referenceUnit.VegetationType ?? VegetationType.Unknown;
      // The same vegetation code is also used as the non-peat vegetation type.
      VegetationTypeNonPeat = VegetationTypeCode;
      // With no dominant species, the species enum's default value is used.
      SiteIndexSpecies = referenceUnit.DominantSpecies.GetValueOrDefault();

      return CalculateSiteIndex();
    }
  }
}
