/*
 * The basal area levels of one thinning guide for a stand: the level the stand must reach before
 * a thinning (the guide's upper curve) and the level a thinning leaves (its lower curve), m²/ha.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    public interface IBasalAreaCalculator
    {
        double BasalAreaBefore { get; }

        double BasalAreaAfter { get; }
    }
}
