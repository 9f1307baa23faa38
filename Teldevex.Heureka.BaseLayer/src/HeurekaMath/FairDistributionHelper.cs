/*
 * Scales values proportionally so their sum meets the target: {2,6} with target 4 gives {1,3}. If
 * the sum already fits, the same array is returned.
 */
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.HeurekaMath;

public static class FairDistributionHelper
{
    public static double[] CalculateFairDistribution(double[] values, double target)
    {
        var startSum = values.Sum();
        if (startSum <= target)
            return values;

        var scale = HMath.MinMax(0, target / startSum, 1);
        var result = new double[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            result[i] = values[i] * scale;
        }

        return result;
    }
}
