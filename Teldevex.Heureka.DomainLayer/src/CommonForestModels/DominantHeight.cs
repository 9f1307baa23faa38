/*
 * Estimates stand dominant height and converts it to total age. CalculateDominantHeight averages
 * heights of the first trees in each prediction unit's sorted valid-tree list until about 100
 * expanded stems are reached. GetValidTrees lets callers build those lists once and pass them in.
 * CalculateDominantHeightFromHgv instead adds a regression-based difference to mean height for
 * conifer stands. DominantHeightToTotalAge interpolates age in site-index tables and adds age to
 * breast height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels;

internal static class DominantHeight
{
    public static double CalculateDominantHeight(TreatmentUnit treatmentUnit)
    {
        return CalculateDominantHeight(treatmentUnit.Before.DominantSpecies, treatmentUnit.Before, treatmentUnit.PredictionUnits, true,  treatmentUnit.CurrentPeriod);
    }

    public static double CalculateDominantHeight(SpeciesGroupCode? domSpecies, ForestData forestData, PredictionUnitCollection predictionUnits, bool before, int period, Dictionary<PredictionUnit, List<Tree>>? validTreesDictionary = null)
    {
        // With no basal area outside overstorey, 0 is returned before any trees are read.
        if (forestData.BasalAreaExclOverstorey <= Double.Epsilon)
            return 0;

        SpeciesGroupCode dominantSpecies = domSpecies.HasValue ? domSpecies.Value : forestData.DominantSpecies;

        double pS = 0;
        double pD = 0;

        foreach (PredictionUnit predictionUnit in predictionUnits)
        {
            // A list precomputed by GetValidTrees is used when present for this unit; otherwise
            // the list is built and sorted here.
            List<Tree> td = (validTreesDictionary != null && validTreesDictionary.ContainsKey(predictionUnit))
                                ? validTreesDictionary[predictionUnit]
                                : getValidTrees(dominantSpecies, predictionUnit, period, before);
            double expansion = 0;
            double tu_area = predictionUnit.Weight * predictionUnit.TreeExpansionFactor;
            foreach (Tree t in td)
            {
                double stems = before
                                   ? t.StemsArray[period]
                                   : t.StemsResidualArray[period];
                expansion += predictionUnit.TreeExpansionFactor * stems;
                // Height is scaled by 0.1, the inverse of the ×10 applied in
                // DominantHeightToTotalAge.
                pS += tu_area * stems * 0.1 * t.HeightArray[period];
                pD += tu_area * stems;
                // The break comes after the tree is added, so the tree that crosses 100 counts in
                // full. Example: Weight 1, TreeExpansionFactor 2 and trees of 30 stems give
                // expansion 60 and then 120. Two trees are used, and the result is 0.1 × their
                // mean height.
                if (expansion >= 100)
                    break;
            }
        }

        // With no stems, pS stays 0 and is returned as 0.
        if (pD > 0)
        {
            pS /= pD;
        }

        return pS;
    }

    public static Dictionary<PredictionUnit, List<Tree>> GetValidTrees(SpeciesGroupCode ds, TreatmentUnit treatmentUnit, int period, bool before)
    {
        Dictionary<PredictionUnit, List<Tree>> result = new Dictionary<PredictionUnit, List<Tree>>();

        foreach (PredictionUnit p in treatmentUnit.PredictionUnits)
        {
            result.Add(p, getValidTrees(ds, p, period, before));
        }

        return result;
    }

    private static List<Tree> getValidTrees(SpeciesGroupCode ds, PredictionUnit predictionUnit, int period, bool before)
    {
        List<Tree> validTrees = new List<Tree>();

        foreach (Tree t in predictionUnit.Trees)
        {
            TreeCategoryType tc = before
                                      ? t.TreeCategoryArray[period]
                                      : t.TreeCategoryResidualArray[period];
            // A tree qualifies if its category for the chosen period and state has the Tree or
            // WaitingTree bit and it is not an overstorey tree.
            TreeCategoryType validCateogry = TreeCategoryType.Tree | TreeCategoryType.WaitingTree;
            if ((tc & validCateogry) != 0 && !t.IsOverstoreyTree(period, before))
            {
                // None accepts every species; pine and larch count as one group in either
                // direction.
                if (ds == SpeciesGroupCode.Unknown || t.SpeciesGroup == ds
                    || ((t.SpeciesGroup == SpeciesGroupCode.Larch && ds == SpeciesGroupCode.Pine) || (t.SpeciesGroup == SpeciesGroupCode.Pine && ds == SpeciesGroupCode.Larch)))
                {
                    validTrees.Add(t);
                }
            }
        }
        // TreeComparer sets which trees come first and so which fall within the 100-stem limit.
        validTrees.Sort(new TreeComparer(period, before));

        return validTrees;
    }

    public static double? CalculateDominantHeightFromHgv(ForestData forestData)
    {
        double hgv = forestData.MeanHeightExclOverstorey;
        double stemsHa = forestData.NoOfStems;
        double basalAreaHa = forestData.BasalAreaExclOverstorey;
        
        if (basalAreaHa <= Double.Epsilon)
            return null;

        double propSpruce = forestData.SpeciesBasalAreaExclOverstorey[SpeciesGroupCode.Spruce] / basalAreaHa;

        // Saplings plots get null.
        if ((forestData.PlotTypes & PlotTypes.Saplings) == 0)
        {
            return CalculateDominantHeightFromHgv(forestData.DominantSpecies, hgv, basalAreaHa, stemsHa, propSpruce);
        }
        return null;
    }

    public static double? CalculateDominantHeightFromHgv(SpeciesGroupCode dominantSpecies, double hgv, double? basalAreaHa, double? stemsHa, double? propSpruce)
    {
        // Missing inputs default to 1000 stems, basal area 10 and spruce proportion 0.5.
        stemsHa ??= 1000;
        basalAreaHa ??= 10;
        propSpruce ??= 0.5;

        if (basalAreaHa <= Double.Epsilon && hgv > 5.0)
            return null;

        if (!SpeciesCodeConverter.IsConiferous(dominantSpecies))
            return null;

        double bv = propSpruce.Value;
        double hgvLn = -10.5464 + 2.1086 * Math.Log(hgv) + 1.2239 * Math.Log(stemsHa.Value) - 1.0699 * Math.Log(basalAreaHa.Value) - 0.8673 * bv - 0.00012 * stemsHa.Value + 0.3119 * bv * Math.Log(basalAreaHa.Value);
        double rSe = 0.041;

        // hgvLn is the log of the difference between dominant and mean height, raised by rSe
        // before Math.Exp. Since Exp is positive, the result always exceeds hgv.
        double dif = Math.Exp(hgvLn + rSe);
        return hgv + dif;
    }

    public static int DominantHeightToTotalAge(PredictionUnit p, SpeciesGroupCode species, double domHeight)
    {
        int age;
        domHeight *= 10; // To get dm

        if (SpeciesCodeConverter.Pines.Contains(species))
        {
            // The breeded site index applies when the species is the breeded one. Convert.ToInt32
            // rounds to nearest, ties to even.
            int si = Convert.ToInt32(p.Before.BreededSpecies == species ? p.Before.SiteIndexBreeded : p.Before.SiteIndexPine);
            // Clamped to 12–32 and mapped to columns 0–10: 12→0, 24→6, 32→10. Odd values share the
            // column below, e.g. 13→0.
            si = (HMath.MinMax(12, si, 32) - 10) / 2 - 1;

            int i;
            //find interval
            int siIntV = 11;
            // Finds the first row from 1 to 10 above domHeight; if none is, rows 10 and 11 are
            // used.
            for (i = 1; i < 11; i++)
            {
                if (domHeight < _pineHdom[i, si])
                {
                    siIntV = i;
                    break;
                }
            }

            // This uses integer division. Example: site index 24 (column 6) and 15 m give 150 dm,
            // below row 3 (157). The age is then 30 + (10 × (150 − 129)) / 28 = 37.
            int intDec = 10 * siIntV + 10 * (int)(domHeight - _pineHdom[siIntV - 1, si]) / (_pineHdom[siIntV, si] - _pineHdom[siIntV - 1, si]);

            age = intDec;
            // Heights below row 0 make the difference negative; Max keeps the age at 0 or more.
            age = Math.Max(0, age);
            return age + Convert.ToInt32(p.SiteData.AgeToBH[SpeciesGroupCode.Pine]);

        }
        else
        {
            // Adding 0.1 before truncation rounds values just under a whole number up: 23.95 gives
            // 24, while 23.5 gives 23.
            int siSpr = (int)(((p.Before.BreededSpecies == species ? p.Before.SiteIndexBreeded : p.Before.SiteIndexSpruce) * 10.0 + 1.0) / 10.0);

            if (p.SiteData.Latitude <= 60.0)
            {
                //southern
                siSpr = (HMath.MinMax(16, siSpr, 38) - 14) / 2 - 1;
                
                //find interval
                const int siSnTotV = 9;
                int siSnIntV;
                // Searches rows 1 to 8; if none is above domHeight, the loop ends at 9 and rows 8
                // and 9 are used.
                for (siSnIntV = 1; siSnIntV < siSnTotV; siSnIntV++)
                {
                    if (domHeight < _spruceSouthHdom[siSnIntV, siSpr])
                    {
                        break;
                    }
                }


                int intDec = 10 * siSnIntV + 10 * (int)(domHeight - _spruceSouthHdom[siSnIntV - 1, siSpr]) / (_spruceSouthHdom[siSnIntV, siSpr] - _spruceSouthHdom[siSnIntV - 1, siSpr]);
                age = intDec;
                age = Math.Max(0, age);

                return age + Convert.ToInt32(p.SiteData.AgeToBH[SpeciesGroupCode.Spruce]);
            }


            // Northern latitudes: clamped to 8–28 and mapped to columns 0–10, e.g. 18→5.
            siSpr = (HMath.MinMax(8, siSpr, 28) - 6) / 2 - 1;

            //find interval
            int siNoIntR = 19;
            for (int i = 1; i < 19; i++)
            {
                if (domHeight < _spruceNorthHdom[i, siSpr])
                {
                    siNoIntR = i;
                    break;
                }
            }

            // Here the base is 10 × (row − 1), so the lower row r gives 10 × r.
            int intDec2 = 10 * (siNoIntR - 1) + 10 * (int)(domHeight - _spruceNorthHdom[siNoIntR - 1, siSpr]) / (_spruceNorthHdom[siNoIntR, siSpr] - _spruceNorthHdom[siNoIntR - 1, siSpr]);
            age = intDec2;
            age = Math.Max(0, age);
            // Every non-pine species uses the spruce age to breast height.
            return age + Convert.ToInt32(p.SiteData.AgeToBH[SpeciesGroupCode.Spruce]);

        }

    }



    /// <summary>
    /// Pine heights in dm: 12 rows searched by height, 11 site-index columns.
    /// </summary>
    private static int[,] _pineHdom =
        {
            {27, 30, 34, 39, 44, 49, 55, 62, 69, 77, 85},
            {42, 49, 57, 65, 74, 84, 95, 107, 119, 132, 146},
            {58, 67, 78, 89, 102, 115, 129, 144, 160, 176, 194},
            {72, 84, 97, 110, 125, 141, 157, 174, 192, 211, 230},
            {86, 99, 114, 129, 145, 162, 180, 199, 218, 238, 259},
            {98, 112, 128, 145, 162, 181, 199, 219, 239, 259, 280},
            {109, 124, 141, 158, 177, 196, 215, 235, 255, 276, 296},
            {119, 135, 152, 170, 189, 208, 228, 248, 268, 288, 309},
            {128, 144, 162, 180, 199, 219, 238, 258, 278, 298, 318},
            {135, 152, 171, 189, 208, 227, 247, 266, 286, 305, 325},
            {143, 160, 178, 196, 215, 234, 253, 273, 292, 311, 330},
            {149, 166, 184, 203, 221, 240, 259, 278, 297, 316, 334}
        };
    
    /// <summary>
    /// Southern spruce heights in dm: 10 rows and 12 columns, of which only columns 0–10 can be
    /// selected.
    /// </summary>
    private static int[,] _spruceSouthHdom =
        {
            {28, 32, 36, 40, 45, 50, 55, 60, 66, 71, 77, 83},
            {48, 55, 63, 72, 81, 90, 100, 110, 120, 131, 141, 152},
            {68, 79, 90, 102, 114, 127, 140, 154, 168, 182, 196, 209},
            {88, 101, 115, 129, 144, 160, 175, 191, 207, 224, 240, 256},
            {106, 121, 137, 153, 170, 187, 204, 222, 239, 257, 275, 293},
            {123, 140, 157, 173, 192, 210, 228, 247, 265, 285, 303, 322},
            {138, 156, 173, 191, 210, 229, 248, 267, 286, 306, 325, 345},
            {152, 170, 188, 206, 226, 245, 264, 284, 303, 323, 343, 362},
            {164, 182, 201, 219, 239, 258, 277, 297, 316, 337, 356, 376},
            {175, 193, 212, 230, 250, 269, 288, 308, 327, 347, 367, 387},
        };
    
    /// <summary>
    /// Northern spruce heights in dm: 20 rows, 11 site-index columns.
    /// </summary>
    private static int[,] _spruceNorthHdom =
        {
            {17, 19, 21, 24, 27, 30, 35, 40, 47, 54, 62},
            {24, 28, 34, 39, 46, 53, 62, 71, 82, 94, 107},
            {33, 40, 48, 56, 66, 76, 88, 100, 114, 129, 145},
            {42, 52, 62, 73, 85, 98, 112, 127, 143, 160, 178},
            {52, 64, 77, 90, 104, 119, 134, 151, 168, 187, 205},
            {62, 76, 91, 106, 121, 137, 154, 172, 190, 209, 228},
            {72, 88, 104, 120, 137, 154, 172, 190, 209, 229, 248},
            {81, 99, 116, 134, 151, 169, 188, 206, 226, 245, 264},
            {90, 109, 128, 146, 164, 183, 201, 220, 240, 259, 278},
            {99, 119, 138, 157, 176, 195, 213, 232, 252, 271, 290},
            {107, 128, 148, 167, 186, 205, 224, 243, 262, 281, 299},
            {114, 136, 157, 176, 195, 214, 233, 252, 271, 289, 307},
            {122, 144, 165, 184, 204, 223, 241, 260, 278, 296, 314},
            {128, 151, 172, 192, 211, 230, 248, 266, 285, 302, 320},
            {134, 157, 178, 198, 217, 236, 254, 272, 290, 308, 324},
            {140, 163, 184, 204, 223, 242, 260, 277, 295, 312, 328},
            {145, 168, 190, 209, 228, 246, 264, 282, 299, 316, 332},
            {150, 173, 195, 214, 233, 251, 268, 285, 302, 319, 335},
            {154, 178, 199, 218, 237, 254, 272, 288, 305, 321, 337},
            {159, 182, 203, 222, 240, 258, 275, 291, 307, 323, 339}
        };
}
