/*
 * Lists three ways of ranking stands for clearcutting, each member fixed to an explicit integer
 * from 0 to 2.
 */
#region Imports


#endregion

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    #region Clearcut priority enum

    public enum ClearcutPriorityFunction
    {
        VolumeGrowthPercentage = 0,
        GrowthDifferenceToNormalProduction = 1,
        WindthrowRisk = 2
    }

    #endregion // end Clearcut priority enum
}
