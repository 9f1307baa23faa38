/*
 * How mortality in set-aside stands is handled after a felling nearby: by the ordinary mortality
 * models, by the fixed rates of the production model control table, or limited on the scale of the
 * individual tree (with which the treatment program generator checks a set-aside's first
 * generation against its parent's programs).
 */
namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public enum SetAsideMortalityFunction
    {
        MortalityModels,
        FixedMortality,
        LimitIndividualScale
    }
}
