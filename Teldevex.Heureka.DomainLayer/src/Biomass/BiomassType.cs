/*
 * The biomass fractions of a tree, in the order of BiomassData.BiomassType (TreeBiomass,
 * PredictionUnitBiomass.Values and BiomassData's per-fraction arrays are indexed by either, so the
 * two must agree); Total, the sum of the others, is the last.
 */
namespace Teldevex.Heureka.DomainLayer.Biomass
{
    public enum BiomassType
    {
        Stem,
        Branch,
        DeadBranch,
        Needle,
        Bark,
        StumpAndRoot5mm,
        Root2to5mm,
        Total
    }
}
