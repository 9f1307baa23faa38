/*
 * Picks the shape of a biomass response function; Polynomial is 0 and the default.
 */
namespace Teldevex.Heureka.DomainLayer.ClimateModel
{
    public enum BiomassResponseFunctionType
    {
        Polynomial,
        Exponential
    }
}
