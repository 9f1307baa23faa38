/*
 * Looks up the number of years a tree needs to reach breast height from site index, species group
 * and county. Pine-type species read column 0 and spruce and most broadleaves read column 1 of one
 * of seven site-index class tables, whose rows are four county regions. Any other species uses a
 * three-step threshold on site index alone. AssignYears fills SiteData.AgeToBH for every species
 * key. GetYears takes its county from the unit stored by SetupForPredictionUnit, so that call must
 * come first.
 */
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;


namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public sealed class AgeToBreastHeight : IAgeToBreastHeight, IPlugin
    {
        private PredictionUnit _pUnit;
        #region codeFromAgetobh

        /// <summary>
        /// Each class table has four rows, indexed by the value getRegionIndex returns (0 to 3).
        /// Column 0 is read by getPineAgeToBH and column 1 by getSpruceDeciduousAgeToBH.
        /// </summary>
        private static int[][] class1 =
        {
            new[] {8, 8},
            new[] {8, 8},
            new[] {8, 7},
            new[] {8, 7}
        };

        private static int[][] class2 =
        {
            new[] {8, 8},
            new[] {8, 8},
            new[] {8, 7},
            new[] {8, 7}
        };

        private static int[][] class3 =
        {
            new[] {8, 9},
            new[] {8, 9},
            new[] {8, 8},
            new[] {8, 8}
        };

        private static int[][] class4 =
        {
            new[] {11, 11},
            new[] {9, 11},
            new[] {8, 10},
            new[] {8, 9}
        };

        private static int[][] class5 =
        {
            new[] {13, 13},
            new[] {11, 13},
            new[] {10, 12},
            new[] {9, 10}
        };

        private static int[][] class6 =
        {
            new[] {17, 17},
            new[] {15, 17},
            new[] {12, 14},
            new[] {11, 11}
        };

        private static int[][] class7 =
        {
            new[] {22, 25},
            new[] {19, 25},
            new[] {16, 16},
            new[] {12, 12}
        };

        #endregion

        /// <summary>
        /// Contorta reuses the pine lookup with site index raised by 3: 24 becomes 27, which
        /// selects class3 instead of class4. Species groups not listed here fall to
        /// getOtherAgeToBH, which ignores county.
        /// </summary>
        public static double GetAge(double siteIndex, SpeciesGroupCode species, CountyCode county)
        {
            switch (species)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Larch:
                    {
                        return getPineAgeToBH(siteIndex, county);
                    }

                case SpeciesGroupCode.Contorta:
                    return getPineAgeToBH(siteIndex + 3.0, county);

                case SpeciesGroupCode.Spruce:
                case SpeciesGroupCode.Oak:
                case SpeciesGroupCode.Beech:
                case SpeciesGroupCode.SouthernBroadleaf:
                    {
                        return getSpruceDeciduousAgeToBH(siteIndex, county);
                    }

                default:
                    return getOtherAgeToBH(siteIndex);
            }
        }

        /// <summary>
        /// Site index 26 or more gives 5 years, above 17 up to 26 gives 7, and 17 or less gives 10.
        /// For example, 17 gives 10 and 17.5 gives 7.
        /// </summary>
        private static double getOtherAgeToBH(double siteIndex)
        {
            if (siteIndex >= 26)
            {
                return 5;
            }
            if (siteIndex > 17)
            {
                return 7;
            }
            return 10;
        }

        private static double getPineAgeToBH(double siteIndex, CountyCode county)
        {
            int[][] siteIndexClass = getSiteIndexClass(siteIndex);
            int regionIndex = getRegionIndex(county);
            return siteIndexClass[regionIndex][0];
        }

        /// <summary>
        /// Counties not listed here, including any added later, fall to row 3.
        /// </summary>
        private static int getRegionIndex(CountyCode county)
        {
            switch (county)
            {
                case CountyCode.BDLappmark:
                case CountyCode.BDKust:
                case CountyCode.ACLappmark:
                case CountyCode.ACKust:
                case CountyCode.ZJamtland:
                case CountyCode.ZHarjedalen:
                    return 0;

                case CountyCode.YAngermanland:
                case CountyCode.YMedelpad:
                case CountyCode.XHalsingland:
                case CountyCode.XGavleborg:
                case CountyCode.WSalenIdre:
                case CountyCode.W:
                case CountyCode.S:
                case CountyCode.I:
                    return 1;

                case CountyCode.T:
                case CountyCode.U:
                case CountyCode.C:
                case CountyCode.AB:
                case CountyCode.D:
                case CountyCode.E:
                case CountyCode.R:
                case CountyCode.PDalsland:
                case CountyCode.PVastergotland:
                case CountyCode.F:
                case CountyCode.G:
                case CountyCode.H:
                    return 2;

                default:
                    return 3;
            }
        }

        /// <summary>
        /// Each class includes its lower bound: 14 selects class6, below 14 selects class7, 22
        /// selects class4 and 34 or above selects class1. Higher site index therefore maps to a
        /// lower-numbered table.
        /// </summary>
        private static int[][] getSiteIndexClass(double siteIndex)
        {
            if (siteIndex < 14)
                return class7;
            if (siteIndex < 18)
                return class6;
            if (siteIndex < 22)
                return class5;
            if (siteIndex < 26)
                return class4;
            if (siteIndex < 30)
                return class3;
            if (siteIndex < 34)
                return class2;
            return class1;
        }

        private static double getSpruceDeciduousAgeToBH(double siteIndex, CountyCode county)
        {
            int[][] siteIndexClass = getSiteIndexClass(siteIndex);
            int regionIndex = getRegionIndex(county);
            return siteIndexClass[regionIndex][1];
        }

        /// <summary>
        /// Stores the unit so that GetYears can read its county. Until this is called, GetYears
        /// dereferences a null field and throws.
        /// </summary>
        public void SetupForPredictionUnit(PredictionUnit p)
        {
            _pUnit = p;
        }

        public void AssignYears(SiteData siteData)
        {
            // Overwrites the value for every species key, not only species present on the site.
            foreach (SpeciesGroupCode speciesGroupCode in SpeciesCollectionBase<double>.Keys)
            {
                siteData.AgeToBH[speciesGroupCode] = GetAge(siteData.SiteIndex, speciesGroupCode, siteData.County);
            }
        }

        public double GetYears(double siteIndex, SpeciesGroupCode speciesGroupCode)
        {
            return GetAge(siteIndex, speciesGroupCode, _pUnit.SiteData.County);
        }

        public string Name
        {
            get
            {
                return "Default";
            }
        }

    }


}
