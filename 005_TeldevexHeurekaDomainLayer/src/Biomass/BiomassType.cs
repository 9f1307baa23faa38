/*
 * The biomass fractions of a tree, in the order of the older basic database (TreeBiomass,
 * PredictionUnitBiomass.Values and BiomassData's per-fraction arrays are indexed by it); Total, the
 * sum of the others, is the last.
 */
namespace Teldevex.Heureka.DomainLayer.Biomass
{
    public enum BiomassType
    {
        Bark,
        Branch,
        DeadBranch,
        Needle,
        Stem,
        StumpAndRoot5mm,
        Root2to5mm,
        Total
    }
}
