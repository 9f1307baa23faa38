/*
 * Converts between diameter and basal area using the area of a circle, A = πd²/4, and its inverse
 * d = √(4A/π). For example, d = 0.2 gives A ≈ 0.0314. The extension overloads read one period from
 * a tree's arrays and narrow the result to float.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;

// ReSharper disable once CheckNamespace
namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public static class BasalAreaConverter
    {
        public static double BasalAreaToDiameter(double basalArea)
        {
            return Math.Sqrt((basalArea * 4) / Math.PI);
        }

        public static float BasalAreaToDiameter(this Tree tree, int period)
        {
            return (float)BasalAreaToDiameter(tree.BasalAreaArray[period]);
        }

        public static double DiameterToBasalArea(double diameter)
        {
            return diameter * diameter * Math.PI * 0.25;
        }

        public static float DiameterToBasalArea(this Tree tree, int period)
        {
            return (float)DiameterToBasalArea(tree.DiameterArray[period]);
        }
    }
}
