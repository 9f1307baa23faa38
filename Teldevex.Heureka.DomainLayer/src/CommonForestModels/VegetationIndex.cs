/*
 * Maps a VegetationType to a numeric vegetation index by using the enum's integer value as a
 * position in a fixed table.
 */
using System.ComponentModel.Design;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public static class VegetationIndex
    {
        /// <summary>
        /// The table has 19 entries, so the order must match the enum values named in the trailing
        /// comments. The float literals widen to double exactly because each is an exact binary
        /// fraction.
        /// </summary>
        private static double[] vegCodes = new double[]
        {
            0, // LingonBilberryCodes.Bilberry = 0,
            4, // LingonBilberryCodes.Lingonberry = 1,
            2.5f, // LingonBilberryCodes.Both = 2, // No Low Bush:es
            2f, // LingonBilberryCodes.NotDominantFieldLayer = 3,
            3f, // LingonBilberryCodes.NotDominantBoth = 4,
            2.5f, // LingonBilberryCodes.NotDominantLingonberry = 5,

            2f, // LowBushCodes.Bilberry = 6;
            3f, // LowBushCodes.Lingonberry = 7;
            2.5f, // LowBushCodes.Both = 8;

            1.5f, // LowBushGroundCodes.Herbs = 9;

            -3f, // LowBushFieldLayerGroundType.Moist = 10;
            -3f, // LowBushFieldLayerGroundType.Dry = 11;
            1, // LowBushFieldLayerGroundType.CrowberryOnHeath = 12;

            0, // HeathForest = 13,
            -.5, // GroundVegetation.Willow = 14,
            -3, // GroundVegetation.RedGrass = 15,
            -5, // GroundVegetation.TussocksBlueberryShoots = 16,
            -.5, // GroundVegetation.RhodedendronBlueberry = 17,
            -1, // GroundVegetation.RhodedendronRedGrass = 18,
        };

        public static double GetVegetationIndex(VegetationType vegetationType)
        {
            // A value outside 0 to 18 throws IndexOutOfRangeException.
            return vegCodes[(int) vegetationType];
        }
    }
}
