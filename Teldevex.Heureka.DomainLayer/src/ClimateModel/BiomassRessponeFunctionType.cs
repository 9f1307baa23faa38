/*
 * Names the two response function forms, polynomial or exponential, that the biomass model can
 * select.
 */
namespace Teldevex.Heureka.DomainLayer.ClimateModel
{
    /// <summary>
    /// Polynomial is 0 and Exponential is 1, so default(BiomassRessponeFunctionType) is Polynomial.
    /// </summary>
    public enum BiomassRessponeFunctionType { Polynomial, Exponential }
}
