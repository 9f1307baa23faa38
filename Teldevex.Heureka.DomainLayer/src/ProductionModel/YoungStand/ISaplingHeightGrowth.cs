/*
 * The height growth models of saplings (Nyström single tree, Elfving main stems) as the
 * production model calls them: for all saplings of a prediction unit, or for one sapling, over a
 * period of the given length in years. The regeneration specification, where there is one, tells
 * the model the planted species, number of plants and breeding.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
    public interface ISaplingHeightGrowth
    {
        void AssignSaplingHeightGrowth(PredictionUnit pUnit, RegenerationSpecification regenSpec, double periodLength = 5.0);

        void AssignSaplingHeightGrowth(PredictionUnit pUnit, RegenerationSpecification regenSpec, Tree sapling, double periodLength = 5.0);
    }
}
