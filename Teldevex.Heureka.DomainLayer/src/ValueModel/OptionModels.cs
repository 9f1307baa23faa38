/*
 * Groups the enumerations the value model uses as options: forest fuel thinning process steps and
 * fuel fractions, cost and cleaning cost model choices, where a value comes from, and internal
 * default forest fuel thinning systems.
 */
namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    #region ValueModelEnums
   
    /// <summary>
    /// Explicit int values fix each member's number, so the number stays the same if members are
    /// reordered.
    /// </summary>
    public enum ForestFuelThinningProcessTypes
        : int
    {
        Boom = 0,
        Fell = 1,
        Proc = 2,
        Drive = 3
    }

    /// <summary>
    /// Without explicit values members number from 0 in declaration order, so
    /// BranchAboveCuttingEdge is 0 and Bark is 6.
    /// </summary>
    public enum ForestFuelType
       : int
    {
        BranchAboveCuttingEdge,
        BranchUnderCuttingEdge,
        NeedleAboveCuttingEdge,
        NeedleUnderCuttingEdge,
        Top,
        Stump,
        Bark
    }

    public enum CostModelType
       : int
    {
        Indelningspaketet = 0,
        Pritanex = 1
    }

    public enum CleaningCostModelType
        : int
    {
        Fixed = 0,
		Variable = 1
    }


    public enum DataSource
        : int
    {
        DefaultValue = 0,
        Database = 1
    }

    internal enum DefaultForestFuelThinningSystemType
        : int
    {
        TreeSingleRW = 0,
        S2m2FF = 1,
        TreeMultiCorrFF = 2,
        TreeMultiFF = 3,
        TreeMultiRW = 4,
        ContCorrFF = 5

    }

    #endregion
}
