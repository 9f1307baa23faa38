/*
 * Builds a DataTable with one row per reference unit of an inventory, holding site, basal area,
 * volume, age, dead-tree and biomass figures read from that unit's prediction unit.
 * GetResultsTable walks every treatment unit, re-initializes one shared TreatmentUnitEngine on it,
 * and then turns each reference unit's prediction unit into a row. initDataTable fixes the column
 * order that the Rows.Add call must follow value for value. The private Calc helpers sum over the
 * trees or dead trees of a single prediction unit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.Inventory.SummaryInventory
{
  public static class CorrectionFactorSummary
  {
    /// <summary>
    /// Reference units without a prediction unit are skipped, so the table can hold fewer rows than
    /// there are reference units; an inventory with no treatment units returns the table with
    /// columns only.
    /// </summary>
    public static DataTable GetResultsTable(Inventory inventory)
    {
      DataTable resultTable = initDataTable();
      // One engine, built from the active project's default control category, serves all treatment
      // units, and Initialize is called on each treatment unit before its reference units are
      // read.
      TreatmentUnitEngine tue = new TreatmentUnitEngine(ControlCategory.GetDefault(Service<IProjectService>.Get().ActiveProject, ControlCategoryType.ControlCategory));

      foreach (InventoryTreatmentUnit item in inventory.TreatmentUnits)
      {
        TreatmentUnit treatmentUnit = item.TreatmentUnit;
        tue.Initialize(treatmentUnit, false, false);

        foreach (InventoryReferenceUnit refUnit in item.ReferenceUnits)
        {
          PredictionUnit predUnit = refUnit.GetPredictionUnit(treatmentUnit);
          if (predUnit == null)
            continue;

          string tuId = treatmentUnit.Description;
          int plotId = refUnit.PlotNo;
          float coordX = predUnit.SiteData.CoordinatesSweref99.X;
          float coordY = predUnit.SiteData.CoordinatesSweref99.Y;
          double? impProc = predUnit.SiteData.ImpedimentFraction;
          // Site index, basal area, diameter, height and volume are rounded to two decimals, ages
          // and dead-tree volumes to one, and stems per hectare to a whole number.
          double h100Pine = Math.Round(predUnit.SiteData.SiteIndexPine, 2);
          double h100Spruce = Math.Round(predUnit.SiteData.SiteIndexSpruce, 2);
          double bastallTot = Math.Round(predUnit.Trees.Before.BasalArea, 2);
          double bastallOver = Math.Round(predUnit.Trees.Before.BasalAreaOverstorey, 2);
          double bastallExOver = Math.Round(predUnit.Trees.Before.BasalAreaExclOverstorey, 2);
          double meanDiamBasalArea = Math.Round(CalcMeanDiameterBasalArea(predUnit), 2);
          double meanHeightBasalArea = Math.Round(CalcMeanHeightBasalArea(predUnit), 2);
          double stemsHa = Math.Round(predUnit.Trees.Before.NoOfStems, 0);

          SpeciesCollection speciesVol = predUnit.Trees.Before.SpeciesVolume;
          double volTot = Math.Round(predUnit.Trees.Before.Volume, 2);
          double volPine = Math.Round(speciesVol[SpeciesGroupCode.Pine], 2);
          double volSpruce = Math.Round(speciesVol[SpeciesGroupCode.Spruce], 2);
          double volBirch = Math.Round(speciesVol[SpeciesGroupCode.Birch], 2);
          // "Leaf" groups every broadleaf group but birch; each species group is rounded
          // before summing, so the total can differ from rounding the sum.
          double volLeaf = Math.Round(speciesVol[SpeciesGroupCode.Aspen], 2) + Math.Round(speciesVol[SpeciesGroupCode.Oak], 2)
            + Math.Round(speciesVol[SpeciesGroupCode.Beech], 2) + Math.Round(speciesVol[SpeciesGroupCode.SouthernBroadleaf], 2)
            + Math.Round(speciesVol[SpeciesGroupCode.OtherBroadleaf], 2);
          double volContorta = Math.Round(speciesVol[SpeciesGroupCode.Contorta], 2);

          double meanAgeInclOver = Math.Round(predUnit.Trees.Before.MeanAgeTotal, 1);
          double meanAgeExclOver = Math.Round(predUnit.Trees.Before.MeanAgeTotalExclOverstorey, 1);
          double meanAgeBrhInclOver = Math.Round(predUnit.Trees.Before.MeanAgeBH, 1);
          double meanAgeBrhExclOver = Math.Round(predUnit.Trees.Before.MeanAgeBHExclOverstorey, 1);

          // Each dead-tree group is rounded to one decimal before summing, so the total equals the
          // sum of the group columns: two groups of 0.04 give 0.0 + 0.0 = 0.0, not the 0.1 that
          // rounding 0.08 would give.
          double volDeadTreesTot = Math.Round(CalcVolDeadTrees(predUnit.DeadTrees, SpeciesGroupCode.Pine), 1)
            + Math.Round(CalcVolDeadTrees(predUnit.DeadTrees, SpeciesGroupCode.Spruce), 1)
            + Math.Round(CalcVolDeadTrees(predUnit.DeadTrees, SpeciesGroupCode.Birch), 1)
            + Math.Round(CalcVolDeadTreesLeaf(predUnit.DeadTrees), 1)
            + Math.Round(CalcVolDeadTrees(predUnit.DeadTrees, SpeciesGroupCode.Contorta), 1);
          // Each call rescans the whole dead-tree list for one species group, so the list is
          // walked again for every column.
          double volDeatTreePine = Math.Round(CalcVolDeadTrees(predUnit.DeadTrees, SpeciesGroupCode.Pine), 1);
          double volDeatTreeSpruce = Math.Round(CalcVolDeadTrees(predUnit.DeadTrees, SpeciesGroupCode.Spruce), 1);
          double volDeatTreeBirch = Math.Round(CalcVolDeadTrees(predUnit.DeadTrees, SpeciesGroupCode.Birch), 1);
          // Here each broadleaf group is rounded on its own, while the total above rounds the
          // combined broadleaf sum from CalcVolDeadTreesLeaf once: aspen 0.04 and oak 0.04 give
          // 0.0 in this column but add 0.1 to the total.
          double volDeatTreeLeaf = Math.Round(CalcVolDeadTrees(predUnit.DeadTrees, SpeciesGroupCode.Aspen), 1)
            + Math.Round(CalcVolDeadTrees(predUnit.DeadTrees, SpeciesGroupCode.Oak), 1)
            + Math.Round(CalcVolDeadTrees(predUnit.DeadTrees, SpeciesGroupCode.Beech), 1)
            + Math.Round(CalcVolDeadTrees(predUnit.DeadTrees, SpeciesGroupCode.SouthernBroadleaf), 1)
            + Math.Round(CalcVolDeadTrees(predUnit.DeadTrees, SpeciesGroupCode.OtherBroadleaf), 1);
          double volDeatTreeContorta = Math.Round(CalcVolDeadTrees(predUnit.DeadTrees, SpeciesGroupCode.Contorta), 1);

          // The first element of the Before result is cast to BiomassData, and the collections for
          // this prediction unit are looked up by its Guid. At least two collections must come
          // back, or indexing throws; a Before result that is not an object array with BiomassData
          // first makes the cast throw.
          SpeciesCollection[] results = ((Biomass.BiomassData)((object[])treatmentUnit.Result.Before(typeof(Biomass.BiomassData)))[0])
            .GetPredictionUnitBiomass(predUnit.PredictionUnitGuid);
          // Pine, spruce, birch, leaf and contorta add collections 0 and 1.
          double bioPine = Math.Round(results[0][SpeciesGroupCode.Pine] + results[1][SpeciesGroupCode.Pine], 2);
          double bioSpruce = Math.Round(results[0][SpeciesGroupCode.Spruce] + results[1][SpeciesGroupCode.Spruce], 2);
          double bioBirch = Math.Round(results[0][SpeciesGroupCode.Birch] + results[1][SpeciesGroupCode.Birch], 2);
          // Unlike the dead-tree leaf column, the ten broadleaf values are summed first and
          // rounded once.
          double bioLeaf = Math.Round(results[0][SpeciesGroupCode.Aspen] + results[1][SpeciesGroupCode.Aspen]
            + results[0][SpeciesGroupCode.Oak] + results[1][SpeciesGroupCode.Oak]
            + results[0][SpeciesGroupCode.Beech] + results[1][SpeciesGroupCode.Beech]
            + results[0][SpeciesGroupCode.SouthernBroadleaf] + results[1][SpeciesGroupCode.SouthernBroadleaf]
            + results[0][SpeciesGroupCode.OtherBroadleaf] + results[1][SpeciesGroupCode.OtherBroadleaf], 2);
          double bioContorta = Math.Round(results[0][SpeciesGroupCode.Contorta] + results[1][SpeciesGroupCode.Contorta], 2);

          // The 34 values must stay in exactly the order of initDataTable's 34 columns, because
          // Rows.Add assigns them by position.
          resultTable.Rows.Add(tuId, plotId, coordX, coordY, impProc, h100Pine, h100Spruce, bastallTot, bastallOver,
            bastallExOver, meanDiamBasalArea, meanHeightBasalArea, stemsHa, volTot, volPine, volSpruce, volBirch,
            volLeaf, volContorta, meanAgeInclOver, meanAgeExclOver, meanAgeBrhInclOver, meanAgeBrhExclOver,
            volDeadTreesTot, volDeatTreePine, volDeatTreeSpruce, volDeatTreeBirch, volDeatTreeLeaf,
            volDeatTreeContorta, bioPine, bioSpruce, bioBirch, bioLeaf, bioContorta);
        }
      }

      return resultTable;
    }

    /// <summary>
    /// PlotID is int, the coordinates are float, TuID is string and every other column is double,
    /// matching the types of the values added per row.
    /// </summary>
    private static DataTable initDataTable()
    {
      var resultTable = new DataTable()
        {Columns = {
        {"TuID", typeof(string)},
        {"PlotID", typeof(int)},
        {"CoordX", typeof(float)},
        {"CoordY", typeof(float)},
        {"ImpProc", typeof(double)},
        {"H100 Pine", typeof(double)},
        {"H100 Spruce", typeof(double)},
        {"BasalArea - Total", typeof(double)},
        {"BasalArea - Overstorey", typeof(double)},
        {"BasalArea - Excl. Overstorey", typeof(double)},
        {"MeanDiameter (DGV)", typeof(double)},
        {"MeanHeight (HGV)", typeof(double)},
        {"Stems/ha", typeof(double)},

        {"Vol - Tot", typeof(double)},
        {"Vol - Pine", typeof(double)},
        {"Vol - Spruce", typeof(double)},
        {"Vol - Birch", typeof(double)},
        {"Vol - Leaf", typeof(double)},
        {"Vol - Contorta", typeof(double)},

        {"MeanAgeTotalInclOverstorey", typeof(double)},
        {"MeanAgeTotalExclOverstorey", typeof(double)},
        {"MeanAgeBRHInclOverstorey", typeof(double)},
        {"MeanAgeBRHExclOverstorey", typeof(double)},
        {"VolDeadTrees - Tot", typeof(double)},
        {"VolDeadTrees - Pine", typeof(double)},
        {"VolDeadTrees - Spruce", typeof(double)},
        {"VolDeadTrees - Birch", typeof(double)},
        {"VolDeadTrees - Leaf", typeof(double)},
        {"VolDeadTrees - Contorta", typeof(double)},
        {"Biomass - Pine", typeof(double)},
        {"Biomass - Spruce", typeof(double)},
        {"Biomass - Birch", typeof(double)},
        {"Biomass - Leaf", typeof(double)},
        {"Biomass - Contorta", typeof(double)}
      }
        };

      return resultTable;
    }

    /// <summary>
    /// Basal-area-weighted mean height, sum(g·n·h) / sum(g·n). Trees with g 0.02, n 100, h 20 and g
    /// 0.01, n 200, h 14 both weigh 2, so (40 + 28) / 4 = 17. With no trees this is 0/0, so NaN,
    /// and Math.Round keeps it NaN.
    /// </summary>
    private static double CalcMeanHeightBasalArea(PredictionUnit pu)
    {
      double hxG = 0, G = 0;
      foreach (var tree in pu.Trees)
      {
        hxG += (tree.BasalArea * (double)tree.Stems * (double)tree.Height);
        G += (tree.BasalArea * (double)tree.Stems);
      }

      return hxG / G;
    }

    /// <summary>
    /// The same weighting as CalcMeanHeightBasalArea, applied to diameter, with the same NaN result
    /// when there are no trees.
    /// </summary>
    private static double CalcMeanDiameterBasalArea(PredictionUnit pu)
    {
      double dxG = 0, G = 0;
      foreach (var tree in pu.Trees)
      {
        dxG += (tree.BasalArea * (double)tree.Stems * (double)tree.Diameter);
        G += (tree.BasalArea * (double)tree.Stems);
      }

      return dxG / G;
    }

    /// <summary>
    /// Sums the volumes of the dead trees in one species group, each divided by 1000; an empty list
    /// or a group with no trees gives 0.
    /// </summary>
    private static double CalcVolDeadTrees(List<DeadTree> deadTrees, SpeciesGroupCode species)
    {
      double vol = 0;
      foreach (DeadTree item in deadTrees)
      {
        if (item.SpeciesGroup == species)
          vol += item.Volume/1000f;
      }
      return vol;
    }

    /// <summary>
    /// Takes the same five broadleaf groups, birch excluded, that make up the live-volume leaf
    /// column, and scales each volume by 1000 as CalcVolDeadTrees does.
    /// </summary>
    private static double CalcVolDeadTreesLeaf(List<DeadTree> deadTrees)
    {
      double vol = 0;
      foreach (DeadTree item in deadTrees)
      {
        if (item.SpeciesGroup == SpeciesGroupCode.Aspen
          || item.SpeciesGroup == SpeciesGroupCode.Oak
          || item.SpeciesGroup == SpeciesGroupCode.Beech
          || item.SpeciesGroup == SpeciesGroupCode.SouthernBroadleaf
          || item.SpeciesGroup == SpeciesGroupCode.OtherBroadleaf)
          vol += item.Volume/1000f;
      }
      return vol;
    }
  }
}
