/*
 * Computes a site quality value for a treatment unit from its site index, using one of seven fixed
 * coefficient sets. GetSiteQuality returns 0 when the unit has no prediction units. Otherwise
 * getVariables picks a set from the dominant species, PartOfSweden, the vegetation type and the
 * altitude, and a polynomial in the site index is evaluated with that set.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    public class SiteQuality
    {
        #region Static methods
        static double[] _function1 = { -0.57207, 0.22166, 0.0050164, 0.72, 130 };
        static double[] _function2 = { -1.28417, 0.3106, 0.0020048, 0.72, 130 };
        static double[] _function3 = { -0.42289, 0.17735, 0.005058, 0.72, 130 };
        static double[] _function4 = { -0.75761, 0.24393, 0.0014564, 0.7, 100 };
        static double[] _function5 = { -0.59224, 0.21765, 0.0011391, 0.7, 100 };
        static double[] _function6 = { -0.39456, 0.16469, 0.0047191, 0.7, 100 };
        static double[] _function7 = { 0.099227, 0.067873, 0.0066316, 0.7, 100 };
        public static double GetSiteQuality(TreatmentUnit tUnit)
        {
            if (tUnit.PredictionUnits.Count == 0)
                return 0.0;
            var A_sw = tUnit.Before.SiteIndex;
            double[] v = getVariables(tUnit);
            
            // With A the site index and v the chosen set, the result is v0 + v1·A + v2·A²·(v3 +
            // A/v4). For example, with _function4 and A = 24: b = 0.7 + 24/100 = 0.94, and the
            // result is -0.75761 + 5.85432 + 0.0014564·576·0.94 ≈ 5.885.
            double b = v[3] + A_sw / v[4];
            return v[0] + v[1] * A_sw + v[2] * A_sw * A_sw * b;

        }
        #endregion

        #region Private methods
        private SiteQuality() { }
        private static double[] getVariables(TreatmentUnit tUnit)
        {
            // Called through GetSiteQuality, the list is never empty here, because that method
            // returns earlier. The region comes from the first prediction unit, while vegetation
            // and altitude come from the treatment unit's own SiteData.
            if (tUnit.PredictionUnits.Count == 0)
                return null;
            var partOfSweden = tUnit.PredictionUnits[0].SiteData.PartOfSweden;
            var veg = tUnit.SiteData.VegetationTypeCode;
            if (tUnit.Before.DominantSpecies == SpeciesGroupCode.Spruce)
            {
                if (partOfSweden == PartOfSweden.North)
                    return _function1;
                if (partOfSweden == PartOfSweden.South)
                {
                    switch (veg)
                    {
                        case VegetationType.MesicShrub:
                        case VegetationType.DryShrub:
                        case VegetationType.RichShrub:
                        case VegetationType.BlueberrySpruceForest:
                        case VegetationType.BlueberryPineSpruceForest:
                        case VegetationType.StripedClubMossSpruceForest:
                        case VegetationType.FeatherMossSpruceForest:
                        case VegetationType.LichenPineForest:
                        case VegetationType.HerbRichForest:
                            return _function2;
                        default:
                            return _function3;
                    }
                }
                // Spruce in a part other than North or South uses _function4 for the listed
                // vegetation types and _function5 for every other type.
                switch (veg)
                {
                    case VegetationType.MesicShrub:
                    case VegetationType.DryShrub:
                    case VegetationType.RichShrub:
                    case VegetationType.BlueberrySpruceForest:
                    case VegetationType.BlueberryPineSpruceForest:
                    case VegetationType.StripedClubMossSpruceForest:
                    case VegetationType.FeatherMossSpruceForest:
                    case VegetationType.LichenPineForest:
                    case VegetationType.HerbRichForest:
                        return _function4;
                    default:
                        return _function5;
                }
            }
            else
            {
                // For any dominant species other than spruce, North and South share _function6.
                // Elsewhere only an altitude above 200 selects _function7, so an altitude of
                // exactly 200 stays on _function6.
                if ((partOfSweden == PartOfSweden.North) || 
                    (partOfSweden == PartOfSweden.South))
                {
                    return _function6;
                }
                else
                {
                    if (tUnit.SiteData.Altitude > 200)
                    {
                        return _function7;
                    }
                    else
                    {
                        return _function6;
                    }
                }
            }
        }
        #endregion
    }
}
