/*
 * Adapts the base age-to-breast-height model to low productive land. Any site index at or below
 * double.Epsilon, whether zero, negative or missing, is replaced with 8. The call is then
 * delegated to the base GetAge together with the site's latitude and altitude. GetYears reads
 * those from the base class's prediction unit, so that unit must be set first, or GetYears throws
 * ApplicationException.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.LowProductive
{
    public class LowProdAgeToBh : AgeToBreastHeightElfving
    {
        private static double getSiteIndex(double siteIndex)
        {
            return siteIndex <= double.Epsilon ? 8 : siteIndex; // For low productive set a low site index if it is missing
        }

        public override double GetAge(SiteData siteData, SpeciesGroupCode species)
        {
            return GetAge(getSiteIndex(siteData.SiteIndex), species, siteData.Latitude, siteData.Altitude);
        }

        public override double GetYears(double siteIndex, SpeciesGroupCode speciesGroupCode)
        {
            if (_pUnit == null) throw new ApplicationException($"{GetType()} is not initialized (Prediction unit is null)");
            siteIndex = getSiteIndex(siteIndex);
            return GetAge(siteIndex, speciesGroupCode, _pUnit.SiteData.Latitude, _pUnit.SiteData.Altitude);
        }
        public override string Name => "Low Production Age to BH";
    }
}
