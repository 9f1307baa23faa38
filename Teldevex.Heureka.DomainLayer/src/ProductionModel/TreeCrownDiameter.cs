/*
 * Computes a tree's crown diameter as a straight-line function of its diameter, with an intercept
 * and slope chosen by species group and by whether latitude is at least 62. In each latitude band,
 * Pine, Contorta and Larch share one coefficient pair, Birch and every unlisted group share
 * another, and Spruce has its own.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    /// <summary>
    /// Calculates tree crown diameter models for various species
    /// </summary>
    public class TreeCrownDiameter
    {

        /// <summary>
        /// Calculates the crown diameter as function of dbh and latitude
        /// </summary>
        public static double CrownDiameter(SpeciesGroupCode speciesGroup, double treeDiameter, double latitude)
        {
            // This starting value is never returned, because both switches have a default case
            // that always assigns a result.
            double crownDiameter = 0;

            // A latitude of exactly 62 uses the northern coefficients; for example, Spruce with
            // treeDiameter 20 gives 13.3 + 0.96 * 20 = 32.5 at latitude 62, but 15.5 + 1.06 * 20 =
            // 36.7 at 61.9.
            if (latitude>=62)
            {
                switch (speciesGroup)
                {
                    case SpeciesGroupCode.Pine:
                        crownDiameter= 8 + 1.19 * treeDiameter;
                        break;
                    case SpeciesGroupCode.Contorta:
                        crownDiameter = 8 + 1.19 * treeDiameter;
                        break;
                    case SpeciesGroupCode.Spruce:
                        crownDiameter = 13.3 + 0.96 * treeDiameter;
                        break;
                    case SpeciesGroupCode.Birch:
                        crownDiameter = 12.2 + 1.40 * treeDiameter;
                        break;
                    case SpeciesGroupCode.Larch:
                        crownDiameter = 8 + 1.19 * treeDiameter;
                        break;
                    // Any species group not listed above falls back to the Birch formula.
                    default:
                        crownDiameter = 12.2 + 1.40 * treeDiameter;
                        break;
                }
            }
            else
            {
                switch (speciesGroup)
                {
                    case SpeciesGroupCode.Pine:
                        crownDiameter = 10.7 + 1.14 * treeDiameter;
                        break;
                    case SpeciesGroupCode.Contorta:
                        crownDiameter = 10.7 + 1.14 * treeDiameter;
                        break;
                    case SpeciesGroupCode.Spruce:
                        crownDiameter = 15.5 + 1.06 * treeDiameter;
                        break;
                    case SpeciesGroupCode.Birch:
                        crownDiameter = 12.8 + 1.51 * treeDiameter;
                        break;
                    case SpeciesGroupCode.Larch:
                        crownDiameter = 10.7 + 1.14 * treeDiameter;
                        break;
                    default:
                        crownDiameter = 12.8 + 1.51 * treeDiameter;
                        break;
                }
            }
            // Inputs are not checked: a zero diameter returns just the intercept (8 for northern
            // Pine), and negative or NaN values pass straight through the formula.
            return crownDiameter;
        }
     }
}
