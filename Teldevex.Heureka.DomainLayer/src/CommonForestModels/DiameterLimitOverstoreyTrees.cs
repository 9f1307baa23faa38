/*
 * Computes a circumference limit for overstorey trees from the mean diameter of dominant trees.
 * That diameter is either given directly or first estimated from mean total age, basal area and
 * site index. The class is marked Obsolete, so callers get a compiler warning.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels;

/// <summary>
/// Methods for calculating diameter limit for overstorey trees.
/// </summary>
[Obsolete]
public static class DiameterLimitOverstoreyTrees
{
    /// <summary>
    /// Calculates the circumference limit for overstorey trees, also called advanced regeneration, based on dominant
    /// trees diameter measured in centimeters.
    /// </summary>
    /// <param name="dominantMean">Diameter of dominant trees.</param>
    /// <returns>The circumference limit for overstorey trees.</returns>
    public static double Calculate(double dominantMean)
    {
        // Linear in the dominant mean: for example 20 gives 1.8 × (20 + 8) = 50.4.
        return 1.8 * (dominantMean + 8d);
    }

    /// <summary>
    /// Calculates the circumference limit for overstorey trees, also called advanced regeneration, based on dominant
    /// trees diameter measured in centimeters, mean age of dominant trees, basal area and sites index.
    /// </summary>
    /// <param name="meanAgeTotal">Mean age of dominant trees.</param>
    /// <param name="fieldEstimatedBasalArea">Basal area.</param>
    /// <param name="siteIndex">Site index.</param>
    /// <returns>The circumference limit for overstorey trees.</returns>
    public static double Calculate(double meanAgeTotal, double fieldEstimatedBasalArea, double siteIndex)
    {
        // The estimate from MeanDiameterDominantTrees is passed to the one-argument overload, so
        // both overloads share one formula.
        double dominantMean = MeanDiameterDominantTrees.Calculate(meanAgeTotal, fieldEstimatedBasalArea, siteIndex);
        return Calculate(dominantMean);
    }
}
