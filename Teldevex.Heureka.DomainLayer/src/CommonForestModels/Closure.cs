/*
 * Closure (sv. slutenhet) of a prediction unit, which ForestData averages over the treatment unit
 * weighted by basal area and the spruce bark beetle risk index weights by. The closure function and
 * its coefficients are not among the program's files, so this class holds only the name its callers use:
 * it gives no value (NaN) instead of an invented one, and the result shows closure as missing.
 */
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public static class Closure
    {
        public static double CalculateClosure(PredictionUnit predictionUnit, int period, bool before,
            TreeCollection.AggregatedValues trees, PredictionUnit.Period predictionUnitPeriod)
        {
            return double.NaN;
        }
    }
}
