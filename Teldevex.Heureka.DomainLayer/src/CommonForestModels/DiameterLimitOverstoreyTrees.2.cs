/*
 * Returns 1.8 times the sum of the dominant mean and 8, so 20 gives 50.4; the three-argument
 * overload first gets that mean from MeanDiameterDominantTrees.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
  [Obsolete]
  public static class DiameterLimitOverstoreyTrees
  {
    public static double Calculate(double dominantMean)
    {
      return 1.8 * (dominantMean + 8);
    }

    public static double Calculate(double meanAgeTotal, double fieldEstimatedBasalArea ,double siteIndex)
    {
      return Calculate(MeanDiameterDominantTrees.Calculate(meanAgeTotal, fieldEstimatedBasalArea, siteIndex));
    }
  }
}
