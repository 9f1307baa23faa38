/*
 * How mortality in set-aside stands is handled after a felling nearby: by the ordinary mortality
 * models, or by the fixed rates of the production model control table.
 */
namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public enum SetAsideMortalityFunction
    {
        MortalityModels,
        FixedMortality
    }
}
