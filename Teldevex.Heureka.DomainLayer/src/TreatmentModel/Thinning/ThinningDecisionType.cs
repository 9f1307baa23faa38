/*
 * Chooses whether a thinning decision is made for the whole stand or per plot.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    public enum ThinningDecisionType
    {
        StandLevel,
        PlotLevel
    }
}
