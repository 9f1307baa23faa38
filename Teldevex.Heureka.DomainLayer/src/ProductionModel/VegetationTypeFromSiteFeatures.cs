/*
 * Picks a default vegetation type from a lookup table. Site index is banded into one of seven
 * rows, and the soil moisture value selects the column.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public static class VegetationTypeFromSiteFeatures
    {
        /// <summary>
        /// The default classification scheme for vegetation type is based on 
        /// site productivity and soil moisture condition
        /// </summary>
        /// <param name="siteIndex"></param>
        /// <param name="soilMoisture"></param>
        /// <returns></returns>
        public static VegetationType GetDefaultVegetationType(double siteIndex, SoilMoistureType soilMoisture)
        {
            // The bands are 4 wide, running from 16 up to 36. For example, a site index of 30
            // reaches the ">= 28" test and becomes level 4, while anything below 16 becomes level
            // 0.
            int siteLevel;
            if (siteIndex >= 36.0) siteLevel = 6;
            else if (siteIndex >= 32.0) siteLevel = 5;
            else if (siteIndex >= 28.0) siteLevel = 4;
            else if (siteIndex >= 24.0) siteLevel = 3;
            else if (siteIndex >= 20.0) siteLevel = 2;
            else if (siteIndex >= 16.0) siteLevel = 1;
            else siteLevel = 0;
            
            // The soil moisture enum value minus 1 gives the column, so values 1 to 5 map to
            // columns 0 to 4; any other value throws IndexOutOfRangeException.
            return DefaultVegetationType[siteLevel][(int)soilMoisture - 1];
        }

        #region private variables

        /// <summary>
        /// There are seven rows for site levels 0 to 6, from lowest to highest site index. Each row
        /// has five columns, one per soil moisture value 1 to 5.
        /// </summary>
        static readonly VegetationType[][] DefaultVegetationType = { 
            new VegetationType[] {VegetationType.Crowberry, VegetationType.Bilberry, VegetationType.Bilberry, VegetationType.Bilberry, VegetationType.SedgeLow},
            new VegetationType[] {VegetationType.Lingonberry, VegetationType.Bilberry, VegetationType.Bilberry, VegetationType.Bilberry, VegetationType.SedgeLow}, 
            new VegetationType[] {VegetationType.Bilberry, VegetationType.Bilberry, VegetationType.Bilberry, VegetationType.Bilberry, VegetationType.Bilberry}, 
            new VegetationType[] {VegetationType.Bilberry, VegetationType.Bilberry, VegetationType.Bilberry, VegetationType.Bilberry, VegetationType.GrassBroad}, 
            new VegetationType[] {VegetationType.GrassThin, VegetationType.GrassThin, VegetationType.GrassBroad, VegetationType.HerbLow, VegetationType.HerbLow}, 
            new VegetationType[] {VegetationType.HerbLow, VegetationType.HerbLow, VegetationType.HerbHigh, VegetationType.HerbHigh, VegetationType.HerbHigh}, 
            new VegetationType[] {VegetationType.HerbHigh, VegetationType.HerbHigh, VegetationType.HerbHigh, VegetationType.HerbHigh, VegetationType.HerbHigh} };
        #endregion
    }
}
