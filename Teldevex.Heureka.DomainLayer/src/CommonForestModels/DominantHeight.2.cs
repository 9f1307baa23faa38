/*
 * Computes dominant height in two ways and converts a dominant height to total age.
 * CalculateDominantHeight takes the valid trees of each prediction unit in TreeComparer order.
 * These are main-stand or waiting trees that are not overstorey and, when a species is given,
 * match its group. It stops once about 100 stems scaled by TreeExpansionFactor are reached and
 * returns their weighted mean of 0.1 times height. CalculateDominantHeightFromHgv instead applies
 * a log-linear regression to mean height, stems, basal area and spruce share, and only for
 * coniferous dominance. DominantHeightToTotalAge interpolates in a pine, southern spruce or
 * northern spruce table and adds SiteData.AgeToBH.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
  /// <summary>
  /// Calculation of the dominant height
  /// </summary>
  static class DominantHeight
  {

    #region Published methods
    /// <summary>
    /// This function is set up to calculate the theoretical dominant height based on the number of tree stems in the stand.
    /// Top height for the stand calculated with the planting trees as an observation.
    /// </summary>
    /// <param name="treatmentUnit">The treatment unit</param>
    /// <return> The calculated dominant height</return>
    public static double CalculateDominantHeight(TreatmentUnit treatmentUnit)
    {
      // Passes before = true, the unit's CurrentPeriod and the dominant species from
      // treatmentUnit.Before.
      return CalculateDominantHeight(treatmentUnit.Before.DominantSpecies, treatmentUnit.Before, treatmentUnit.PredictionUnits, true, treatmentUnit.CurrentPeriod);
    }

    /// <summary>
    /// validTreesDictionary, which GetValidTrees can build, supplies ready sorted tree lists per
    /// unit, and units missing from it get their lists computed here. A null domSpecies means the
    /// species stored on forestData is used.
    /// </summary>
    public static double CalculateDominantHeight(SpeciesGroupCode? domSpecies, ForestData forestData, PredictionUnitCollection predictionUnits, bool before, int period, Dictionary<PredictionUnit, List<Tree>> validTreesDictionary = null)
    {
      // No basal area outside the overstorey gives 0 without looking at any tree.
      if (forestData.BasalAreaExclOverstorey <= double.Epsilon) return 0;

      SpeciesGroupCode domSp = domSpecies.HasValue ? domSpecies.Value : forestData.DominantSpecies;
      double num = 0;
      double den = 0;
      foreach (PredictionUnit pUnit in predictionUnits)
      {
        List<Tree> validTrees = validTreesDictionary != null && validTreesDictionary.ContainsKey(pUnit) ? validTreesDictionary[pUnit] : getValidTrees(domSp, pUnit, period, before);
        double countStems = 0;
        // Weight enters only the weighted mean. The 100-stem limit below counts stems scaled by
        // TreeExpansionFactor alone, so the same trees are picked whatever the unit weight.
        double expFactor = pUnit.Weight * pUnit.TreeExpansionFactor;
        foreach (Tree t in validTrees)
        {
          // before selects StemsArray, otherwise StemsResidualArray, matching the category arrays
          // used when the trees were picked.
          double nrStems = before ? t.StemsArray[period] : t.StemsResidualArray[period];
          countStems += pUnit.TreeExpansionFactor * nrStems;
          // Worked example: with TreeExpansionFactor 10, Weight 1 and trees of 5 stems and height
          // 200, each tree adds 50 to countStems, so the loop stops after two trees; num = 2 ×
          // 10·5·0.1·200 = 2000, den = 100, and the result is 20.
          num += expFactor * nrStems * 0.1 * t.HeightArray[period];
          den += expFactor * nrStems;
          // The limit is checked after adding, so the tree that crosses 100 is included in full,
          // and the count restarts for every prediction unit.
          if (countStems >= 100)
            break;
        }
      }
      // With no stems at all, den stays 0 and num is still 0, so the method returns 0.
      if (den > 0)
        num /= den;

      return num;
    }
    

    /// <summary>
    /// Get list of valid trees for each predictionUnit in the treatmentUnit
    /// </summary>
    /// <param name="ds"></param>
    /// <param name="treatmentUnit"></param>
    /// <param name="period"></param>
    /// <param name="before"></param>
    /// <returns></returns>
    public static Dictionary<PredictionUnit,List<Tree>> GetValidTrees(SpeciesGroupCode ds, TreatmentUnit treatmentUnit, int period, bool before)
    {
      Dictionary<PredictionUnit, List<Tree>> validTreesDictionary = new Dictionary<PredictionUnit, List<Tree>>();
      foreach (PredictionUnit pUnit in treatmentUnit.PredictionUnits)
      {
        // Dictionary.Add throws if the same prediction unit appears twice in the collection.
        validTreesDictionary.Add(pUnit, getValidTrees(ds, pUnit, period, before));
      }
      return validTreesDictionary;
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Get valid trees for a predictionUnit
    /// TreeValid = (The tree belongs to either the main stand or the waiting group. And it is not an overstory tree).
    /// If the trees dominant species is set, then TreeValid= TreeValid AND does the tree belong to the dominant species group
    /// </summary>
    /// <param name="ds"></param>
    /// <param name="predictionUnit"></param>
    /// <param name="period"></param>
    /// <param name="before"></param>
    /// <returns></returns>
    private static List<Tree> getValidTrees(SpeciesGroupCode ds, PredictionUnit predictionUnit, int period, bool before)
    {
      List<Tree> presModelTrees = new List<Tree>();
      foreach (Tree t in predictionUnit.Trees)
      {
        TreeCategoryType cat = before ? t.TreeCategoryArray[period] : t.TreeCategoryResidualArray[period];
        TreeCategoryType validCategories = TreeCategoryType.Tree | TreeCategoryType.WaitingTree;
        // A tree qualifies if its category for the chosen state has the Tree or WaitingTree flag
        // and IsOverstoreyTree is false for that period and state.
        if ((cat & validCategories) > 0 && !t.IsOverstoreyTree(period, before))
        {
          // Unknown accepts every species; otherwise the group must match, with Pine and Larch
          // treated as interchangeable in both directions.
          if (ds == SpeciesGroupCode.Unknown || t.SpeciesGroup == ds || (t.SpeciesGroup==SpeciesGroupCode.Larch && ds == SpeciesGroupCode.Pine) || t.SpeciesGroup == SpeciesGroupCode.Pine && ds == SpeciesGroupCode.Larch)
            presModelTrees.Add(t);
        }
      }
      // The order from TreeComparer decides which trees fall within the 100-stem limit in
      // CalculateDominantHeight.
      presModelTrees.Sort(new TreeComparer(period, before));
      return presModelTrees;
    }

    /// <summary>
    /// Calculates the dominant height from the mean tree height variable <see cref="ForestData.MeanHeightExclOverstorey"/>
    /// </summary>
    /// <param name="forestData"></param>
    /// <returns></returns>
    public static double? CalculateDominantHeightFromHgv(ForestData forestData)
    {
      double hgv = forestData.MeanHeightExclOverstorey;
      double stemsHa = forestData.NoOfStems;
      double ba = forestData.BasalAreaExclOverstorey;
      // Null when there is no basal area. Saplings plots also yield
      // null.
      if (ba <= double.Epsilon)
        return null;
      
      // Basal area is above epsilon here, so the division is safe.
      double propspruce = forestData.SpeciesBasalAreaExclOverstorey[SpeciesGroupCode.Spruce] / ba;
      // Any plot with the Saplings flag yields null, even when it also has other plot types.
      if((forestData.PlotTypes & PlotTypes.Saplings) == 0)
        return CalculateDominantHeightFromHgv(forestData.DominantSpecies, hgv, ba, stemsHa, propspruce);
      return null;

    }

    public static double? CalculateDominantHeightFromHgv(SpeciesGroupCode dominantSpecies, double hgv, double? basalAreaHa, double? stemsHa, double? propSpruce)
    {
      // Missing inputs get fixed defaults: 1000 stems, basal area 10 and spruce share 0.5.
      if (!stemsHa.HasValue)
        stemsHa = 1000;
      if (!basalAreaHa.HasValue)
        basalAreaHa = 10;
      if (!propSpruce.HasValue)
        propSpruce = 0.5;
     
      // Zero basal area returns null only when hgv exceeds 5.
      if (basalAreaHa <= double.Epsilon && hgv > 5)
        return null;
      // Only coniferous dominant species get a value; any other returns null before the regression
      // runs.
      if (!SpeciesCodeConverter.IsConiferous(dominantSpecies))
        return null;

      double a = propSpruce.Value; //prop spruce

      // logdif is the natural logarithm of the amount added to hgv. It is built from the logs of
      // hgv, stems and basal area, a linear stems term, the spruce share, and a spruce share times
      // log basal area term.
      double logdif = -10.5464 + 2.1086 * Math.Log(hgv) +
                                        1.2239 * Math.Log(stemsHa.Value) -
                                        1.0699 * Math.Log(basalAreaHa.Value) -
                                        0.8673 * a - 0.00012 * stemsHa.Value +
                                        0.3119 * a * Math.Log(basalAreaHa.Value);
      const double sd = 0.041; //mse
      // Adding the constant sd before exponentiation scales the added amount by exp(0.041), about
      // 1.042.
      double HgvDif = Math.Exp(logdif + sd);
      return hgv + HgvDif;
    }

    /// <summary>
    /// Converts a dominant height to the total age using the height development tables
    /// </summary>
    /// <param name="p"></param>
    /// <param name="species"></param>
    /// <param name="domHeight"></param>
    /// <returns></returns>
    public static int DominantHeightToTotalAge(PredictionUnit p, SpeciesGroupCode species, double domHeight)
    {
      // The height is multiplied by ten before it is compared with the integer table entries.
      domHeight *= 10;
      // Species in the Pines set use the pine table; every other species falls through to one of
      // the spruce tables.
      if (SpeciesCodeConverter.Pines.Contains(species))
      {
        // The breeded site index is used when the species is the unit's BreededSpecies.
        // Convert.ToInt32 rounds to the nearest integer, with halves going to even.
        int pineSiteIndex = Convert.ToInt32(p.Before.BreededSpecies == species ? p.Before.SiteIndexBreeded : p.Before.SiteIndexPine);
        // The site index is clamped to 12..32 and mapped to columns 0..10 in steps of two, so 20
        // gives (20-10)/2-1 = 4; an odd value such as 21 shares the column of 20.
        int column = (HMath.MinMax(12, pineSiteIndex, 32) - 10) / 2 - 1;
        int row = 11;
        // row becomes the first of rows 1..10 whose entry exceeds the height. A height at or above
        // all of them keeps row 11 and extrapolates from the last interval.
        for (int i = 1; i < 11; i++)
        {
          if (domHeight < _pineHdom[i, column])
          {
            row = i;
            break;
          }
        }
        // Interpolates linearly in steps of 10 per row, with integer division truncating. Example:
        // in column 4 a height of 10 becomes 100, which first falls below row 2 (102), so age = 20
        // + 10·26/28 = 20 + 9 = 29.
        int age = 10 * row + 10 * (int)(domHeight - _pineHdom[row - 1, column]) / (_pineHdom[row, column] - _pineHdom[row - 1, column]);
        // A height well below the row 0 entry can give a negative age, which is raised to 0 before
        // adding the pine AgeToBH; that pine value is used for every species in the Pines set.
        return Math.Max(0, age) + Convert.ToInt32(p.SiteData.AgeToBH[SpeciesGroupCode.Pine]);
      }

      // Adding 1 to ten times the index before dividing by ten truncates the index plus 0.1, so
      // 23.95 gives 24.05 and then 24.
      int spruceSiteIndex = (int)(((p.Before.BreededSpecies == species ? p.Before.SiteIndexBreeded : p.Before.SiteIndexSpruce) * 10 + 1) / 10);
      // A latitude at or below 60 selects the southern table, and anything above it the northern
      // one.
      if (p.SiteData.Latitude <= 60)
      {
        // The index is clamped to 16..38, giving columns 0..11; 24 gives (24-14)/2-1 = 4.
        int column = (HMath.MinMax(16, spruceSiteIndex, 38) - 14) / 2 - 1;
        int row = 9;
        for (int i = 1; i < 9; i++)
        {
          if (domHeight < _spruceSouthHdom[i, column])
          {
            row = i;
            break;
          }
        }
        int age = 10 * row + 10 * (int)(domHeight - _spruceSouthHdom[row - 1, column]) / (_spruceSouthHdom[row, column] - _spruceSouthHdom[row - 1, column]);
        return Math.Max(0, age) + Convert.ToInt32(p.SiteData.AgeToBH[SpeciesGroupCode.Spruce]);
      }
      else
      {
        // The index is clamped to 8..28, giving columns 0..10; 16 gives (16-6)/2-1 = 4.
        int column = (HMath.MinMax(8, spruceSiteIndex, 28) - 6) / 2 - 1;
        int row = 19;
        for (int i = 1; i < 19; i++)
        {
          if (domHeight < _spruceNorthHdom[i, column])
          {
            row = i;
            break;
          }
        }
        // Unlike the other two tables, this one uses 10·(row-1) as the base age.
        int age = 10 * (row - 1) + 10 * (int)(domHeight - _spruceNorthHdom[row - 1, column]) / (_spruceNorthHdom[row, column] - _spruceNorthHdom[row - 1, column]);
        return Math.Max(0, age) + Convert.ToInt32(p.SiteData.AgeToBH[SpeciesGroupCode.Spruce]);
      }
    }

    /// <summary>
    /// Indexed as [row, column], with the column taken from the clamped pine site index. Entries
    /// rise down each column, which the first-greater search above relies on.
    /// </summary>
    private static int[,] _pineHdom = new int[,]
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

    private static int[,] _spruceSouthHdom = new int[,]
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
      {175, 193, 212, 230, 250, 269, 288, 308, 327, 347, 367, 387}
    };

    private static int[,] _spruceNorthHdom = new int[,]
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

    #endregion

  }
}
