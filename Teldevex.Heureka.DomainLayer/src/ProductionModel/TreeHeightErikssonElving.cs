/*
 * Eriksson & Elving's height development of dominant trees (heights in decimetres): the height a
 * dominant tree of the species reaches after yearsOfGrowth years from the given age and height.
 * SiteIndexH100 projects dominant heights to the index age with it, CommonForestModelCalculator
 * searches the age of a given H100 with it, and the young stand grows oak and beech saplings with
 * it. The function and its coefficients are not in the program, so this class holds only the
 * name its callers use: it gives no value (NaN) instead of an invented height.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public static class TreeHeightErikssonElving
    {
        public static double MeanHeightDevelopmentDominantTrees(SpeciesGroupCode speciesGroup, double age,
            double height, double yearsOfGrowth)
        {
            return double.NaN;
        }
    }
}
