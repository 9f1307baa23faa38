/*
 * The site classes that SiteData reads from its vegetation type and climate code
 * (VegetationTypeCode.IsHerb(), Climate.IsMaritime(), ...): SiteSettingsConverter's rules.
 */
namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public static class SiteSettingsExtensions
    {
        public static bool IsHerb(this VegetationType vegetationType) => SiteSettingsConverter.IsHerb(vegetationType);

        public static bool IsRich(this VegetationType vegetationType) => SiteSettingsConverter.IsRich(vegetationType);

        public static bool IsPoor(this VegetationType vegetationType) => SiteSettingsConverter.IsPoor(vegetationType);

        public static bool IsMaritime(this ClimateCode climate) => SiteSettingsConverter.IsMaritime(climate);

        public static bool IsContinentalClimate(this ClimateCode climate) => SiteSettingsConverter.IsContinentalClimate(climate);
    }
}
