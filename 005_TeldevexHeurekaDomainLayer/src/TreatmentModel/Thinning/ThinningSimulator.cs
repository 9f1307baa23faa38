using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestProperties;
using Teldevex.Heureka.DomainLayer.SimulationModel;
using Teldevex.Heureka.DomainLayer.TreeListSimulation;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
}
