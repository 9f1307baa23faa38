using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.HeurekaAPI.Data;

namespace Teldevex.Heureka.HeurekaAPI.Calculators
{
    /// <summary>
    /// Site inde calculator.
    /// </summary>
    public class ApiSiteIndexCalculator
    {
        /// <summary>
        /// Get tgt SI.
        /// </summary>
        /// <param name="compartment">Compartment.</param>
        /// <returns>Site index.</returns>
        public static double GetSisFromSiteVariables(ApiCompartment compartment)
        {
            // A new calculator is made for each call, and the site index comes from the
            // compartment's site data alone.
            var cc = new SiteIndexCalculator();
            return cc.GetSiteIndex(compartment.SiteData, null);
        }


        /// <summary>
        /// Get SI pine to spruce from vars.
        /// </summary>
        /// <param name="siteIndexPine">Pine index.</param>
        /// <param name="siteData">Site data object.</param>
        /// <returns>Spruce SI.</returns>
        public static double FromPineToSpruce(double siteIndexPine, SiteData siteData)
        {
            // Besides the pine index, the conversion uses the latitude, altitude, climate flag,
            // soil moisture code and herb flag from siteData.
            return SiteIndexConversion.ConvertSiteIndexToSpruceFromPine(siteIndexPine, siteData.Latitude, siteData.Altitude,
                   siteData.IsContinentalClimate, siteData.SoilMoistCode, siteData.IsHerb);
        }

        /// <summary>
        /// Get SI spruce to pine from vars.
        /// </summary>
        /// <param name="siteIndexSpruce">Spruce index.</param>
        /// <param name="siteData">Site data object.</param>
        /// <returns>Pine SI.</returns>
        public static double FromSpruceToPine(double siteIndexSpruce, SiteData siteData)
        {
            // Takes the same site variables as the other direction.
            return SiteIndexConversion.ConvertSiteIndexToPineFromSpruce(siteIndexSpruce, siteData.Latitude, siteData.Altitude,
                                              siteData.IsContinentalClimate, siteData.SoilMoistCode, siteData.IsHerb);
        }


        /// <summary>
        /// Get SI from site vars.
        /// </summary>
        /// <param name="siteData">Site data object.</param>
        /// <returns>Site index.</returns>
        public static double GetSisFromSiteVariables(SiteData siteData)
        {
            var cc = new SiteIndexCalculator();
            return cc.GetSiteIndex(siteData, null);
        }

        /// <summary>
        /// Convert SIS to SIH 100.
        /// </summary>
        /// <param name="species">Species</param>
        public static double ConvertToPineOrSpruce(ref SpeciesGroupCode species, double fromSpeciesSiteIndex)
        {
            // The species is passed by reference, so the caller's variable may come back changed
            // to the group the value was converted to.
            return SiteIndexConversion.ConvertToPineOrSpruceFromOther(ref species, fromSpeciesSiteIndex, true);
        }

        /// <summary>
        /// Convert height to SIH100 site index.
        /// </summary>
        /// <param name="dominantSpecies">Dominant species group.</param>
        /// <param name="currentDominantHeight">Current dominant height.</param>
        /// <param name="currentAge">Current age.</param>
        /// <param name="targetAge">Target age.</param>
        /// <returns>Site index.</returns>
        public static double GetSiteIndexFromHeightCurve(SpeciesGroupCode dominantSpecies, double currentDominantHeight, double currentAge, double? targetAge = null)
        {
            // With no target age, the age of reference is left to SiteIndexH100.
            return SiteIndexH100.CalculateSIHFromStandData(dominantSpecies, currentDominantHeight, currentAge, targetAge);
        }
    }
}
