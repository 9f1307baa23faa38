using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreeListSimulation;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
}
