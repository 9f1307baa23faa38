/*
 * Which age the growth models count with: the trees' chronological age, or a biological age
 * adjusted for the site (the climate model switches to it when it adjusts ages).
 */
namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public enum AgeSettingType
    {
        Chronological,
        Biological
    }
}
