/*
 * Turns a treatment unit's tree data into semicolon-separated text. ReadTreeData returns a small
 * table built from the first prediction unit only, with one header row and one row per tree.
 * WriteTreatmentUnitToStream writes a full listing to a StreamWriter: two identifying lines, a
 * blank line and a column header. It then writes one row per tree for every period from 0 through
 * CurrentPeriod of every prediction unit, optionally extended with caller-supplied columns.
 */
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System;
using System.IO;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public static class TreatmentUnitTreeWriter
    {
        public static string ReadTreeData(TreatmentUnit tUnit)
        {
            // One extra slot holds the header, so a unit with 3 trees yields 4 lines; the unit
            // needs at least one prediction unit, or indexing [0] throws.
            string[] data = new string[tUnit.PredictionUnits[0].Trees.Count + 1];
            data[0] = "Stems;AgeTotal;Diameter;Overstorey";

            for (int i = 0; i < tUnit.PredictionUnits[0].Trees.Count; i++)
            {
                var t = tUnit.PredictionUnits[0].Trees[i];
                // The Overstorey column is the IsTypeOf result for the current period over the
                // combined overstorey, retained and seed-tree flags.
                data[i + 1] = string.Format("{0};{1};{2};{3}",t.Stems, t.AgeTotal, t.Diameter, t.IsTypeOf(TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree, tUnit.CurrentPeriod,true));
            }

            return string.Join(Environment.NewLine, data);
        }

        public static void WriteTreatmentUnitToStream(TreatmentUnit tUnit, System.IO.StreamWriter sw, bool truncate, string[] additionalColumns = null, Func<Tree, string[]> additionalData = null)
        {
            sw.WriteLine("Treatment unit;" + tUnit);
            sw.WriteLine("TreatmentUnitGuid;" + tUnit.OriginalTreatmentUnitGuid.ToString());

            // Writes the line break explicitly to leave one blank line between the identifying
            // lines and the column header.
            sw.Write("\r\n");
            var aCol = additionalColumns == null ? String.Empty : string.Join(";", additionalColumns);
            // The extra column names are added to the header only when they join to a non-empty
            // string, matching the extra values appended to each row.
            sw.WriteLine("Period; Year; StandId;PlotName;PlotGuid;PlotArea;PlotWeight;TreeExpFactor;TreeId;Dbh (cm);Species;AgeBh;Height (dm);Volume (dm3);StemsOnPlot;StemsCutOnPlot;StemsPerHa;StemsCutPerHa;TreeCategory;ProbCropTree;Pmort;Damage;Biomass" + (string.IsNullOrEmpty(aCol) ? String.Empty : ";" + aCol));
            foreach (PredictionUnit pu in tUnit.PredictionUnits)            
            {
                // The period loop is inclusive, so a unit at CurrentPeriod 2 writes three rows per
                // tree, for periods 0, 1 and 2; rows are grouped by plot, then period, then tree.
                for (int p = 0; p <= tUnit.CurrentPeriod; p++)
                {
                    foreach (Tree t in pu.Trees)
                    {
                        sw.Write(p.ToString() + ";");
                        sw.Write(tUnit.GetYear(p) + ";");
                        sw.Write(tUnit + ";");
                        sw.Write(pu + ";");
                        sw.Write(pu.PredictionUnitGuid.ToString() + ";");

                        sw.Write(pu.ProductivePlotArea + ";");
                        sw.Write(pu.Weight + ";");
                        sw.Write(pu.TreeExpansionFactor + ";");

                        sw.Write(t.TreeGuid.ToString() + ";");
                        // When truncate is set, each value uses a fixed number of decimals; a null
                        // format gives the default ToString output.
                        sw.Write(t.DiameterArray[p].ToString(truncate ? "0.000" : null) + ";");
                        sw.Write(t.SpeciesGroup + ";");
                        sw.Write(t.AgeBHArray[p].ToString(truncate ? "0" : null) + ";");
                        sw.Write(t.HeightArray[p].ToString(truncate ? "0.0" : null) + ";");
                        sw.Write(t.VolumeArray[p].ToString(truncate ? "0.0" : null) + ";");
                        sw.Write(t.StemsArray[p].ToString(truncate ? "0.000" : null) + ";");
                        sw.Write(t.StemsHarvestedArray[p].ToString(truncate ? "0.000" : null) + ";");
                        // Per-hectare stems scale the plot stems by expansion factor and weight;
                        // for example, factor 10, weight 0.5 and 2 stems give 10.
                        sw.Write((pu.TreeExpansionFactor * pu.Weight * t.StemsArray[p]).ToString(truncate ? "0.0000" : null) + ";");
                        sw.Write((pu.TreeExpansionFactor * pu.Weight * t.StemsHarvestedArray[p]).ToString(truncate ? "0.0000" : null) + ";");
                        sw.Write(t.TreeCategoryArray[p] + ";");
                        sw.Write(t.CropTreeProbablityArray[p].ToString(truncate ? "0.000" : null) + ";");
                        sw.Write(t.MortalityArray[p].ToString(truncate ? "0.0000" : null) + ";");
                        sw.Write(t.DamageDegreeArray[p] + ";");

                        // A missing biomass value is written as the text NULL so that every row
                        // keeps the same column count.
                        if (t.BiomassArray[p] != null)
                            sw.Write(t.BiomassArray[p].Total + ";");
                        else
                            sw.Write("NULL;");

                        if (additionalData != null)
                        {
                            var tmp = additionalData.Invoke(t);
                            // No separator is added before the extra values because the biomass
                            // field already ends with one.
                            sw.Write(string.Join(";", tmp));
                        }

                        sw.Write("\r\n");
                    }
                }
            }

        }

    }
}
