/*
 * Holds a basic thinning guide and four variants offset by plus or minus five or ten percent.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{

    public enum IngvarThinningGuideVersion
    {
        Basic,
        PlusTenPercent,
        PlusFivePercent,
        MinusFivePercent,
        MinusTenPercent
    }
}
