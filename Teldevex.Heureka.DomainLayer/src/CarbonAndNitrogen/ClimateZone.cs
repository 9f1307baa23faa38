/*
 * Two zones numbered 1 and 2; a default-initialised ClimateZone is 0, which names neither.
 */
namespace Teldevex.Heureka.DomainLayer.CarbonAndNitrogen
{
    public enum ClimateZone
    {
        Boreal = 1,
        Temperate = 2
    }
}
