/*
 * Lists the forest-fuel fractions a tree yields and, for this assembly only, the default system
 * types used when thinning for forest fuel.
 */
using Teldevex.Heureka.DomainLayer.HarvestResultModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Harvest;
using Teldevex.Heureka.DomainLayer.TreatmentModel.ForestFuels;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Harvest.Drive;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Harvest.Fell;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Harvest.Proc;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    /// <summary>
    /// Branches and needles each appear twice, once for each side of the cutting edge, beside top,
    /// stump and bark.
    /// </summary>
    public enum ForestFuelType
    {
        BranchAboveCuttingEdge,
        BranchUnderCuttingEdge,
        NeedleAboveCuttingEdge,
        NeedleUnderCuttingEdge,
        Top,
        Stump,
        Bark
    }
    /// <summary>
    /// Members take the values 0 to 5 in declaration order, so reordering them changes their
    /// numbers.
    /// </summary>
    internal enum DefaultForestFuelThinningSystemType
    {
        TreeSingleRW,
        S2m2FF,
        TreeMultiCorrFF,
        TreeMultiFF,
        TreeMultiRW,
        ContCorrFF
    }

}
