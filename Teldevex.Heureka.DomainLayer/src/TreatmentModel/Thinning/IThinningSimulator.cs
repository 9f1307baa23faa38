/*
 * Declares one operation that thins a treatment unit by a specification, taking an enforced flag
 * and returning a boolean result.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreeListSimulation;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    public interface IThinningSimulator
    {
        bool Thin(TreatmentUnit treatmentUnit, ThinningSpecification specification, bool enforced);
    }
}
