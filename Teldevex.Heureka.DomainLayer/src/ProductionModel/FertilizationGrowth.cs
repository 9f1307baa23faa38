/*
 * The growth effect of a fertilization on a prediction unit (m³/ha): the effect over the first five
 * years (e5), the next five (e6) and in total, from the substance, the amount and the volume
 * increment before the fertilization. Fertilizer scales the volumes after a fertilization to it.
 * The effect functions and their coefficients are not in the program, so this class holds only
 * the name its caller uses: a fertilization stops with a model error that names the missing model,
 * instead of getting an invented effect.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public class FertilizationGrowth
    {
        public double GetTotalGrowthEffect(PredictionUnit predictionUnit, int period, FertilizerSubstance substance,
            double amount, double volumeIncrementBefore, ref double e5, ref double e6)
        {
            throw new HeurekaModelErrorException(string.Format(
                "No fertilization growth effect for {0} in period {1}: the fertilization effect functions are not available.",
                predictionUnit, period));
        }
    }
}
