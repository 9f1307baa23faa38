/*
 * Writes the per-period state of trees in treatment units to a semicolon-separated CSV log. The
 * first call on an instance picks a timestamped file name and writes a header row. Later calls on
 * the same instance append only data rows to that same file. For each treatment unit, prediction
 * unit and requested period up to the unit's current period, one row is written per tree. Rows can
 * be filtered by species and can skip removed or invalid trees.
 */
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public class TreatmentUnitLogger
    {
        /// <summary>
        /// Empty until the first log call; once set, every later call on this instance appends to
        /// the same file.
        /// </summary>
        private string _fileName;

        public void LogTreesInTreatmentUnitsToFile(
            IEnumerable<TreatmentUnit> treatmentUnits, IList<int> periods,
            ISet<SpeciesGroupCode> species, bool onlyActiveTrees = true)
        {
            // Read before generateFileName sets the field, so it records whether this is the first
            // call and therefore whether the header row is needed.
            var isFileNameGenerated = string.IsNullOrEmpty(_fileName);
            if (isFileNameGenerated) generateFileName();

            // Append mode creates the file if it is absent and otherwise writes at its end;
            // disposing the writer flushes its large buffer before the stream closes.
            using (var file = new FileStream(_fileName, FileMode.Append, FileAccess.Write))
            {
                using (var writer = new StreamWriter(file, Encoding.UTF8, 1000000))
                {
                    if (isFileNameGenerated) buildHeaders(writer);

                    addTreeRows(writer, treatmentUnits, periods, species, onlyActiveTrees);
                }
            }
        }

        private void generateFileName()
        {
            if (string.IsNullOrEmpty(_fileName))
            {
                var treeLogDir = AppSettingsManager.Settings<LogFileSettings>().TreeLogDirectory;
                // A blank or whitespace-only tree log setting falls back to the "Log" subdirectory
                // of the common directory, which is created if missing.
                var logDir = string.IsNullOrWhiteSpace(treeLogDir)
                    ? AppSettingsManager.Settings<DirectorySettings>().GetCommonSubDirectory("Log")
                    : treeLogDir;
                if (!Directory.Exists(logDir)) Directory.CreateDirectory(logDir);
                // Local time to the second, giving names of the form
                // TreatmentUnitLog_yyyy-MM-dd_HHmmss.csv.
                var stamp = System.DateTime.Now.ToString("yyyy-MM-dd_HHmmss");
                _fileName = Path.Combine(logDir, $"TreatmentUnitLog_{stamp}.csv");
            }
        }

        /// <summary>
        /// Each column name is followed by a semicolon, including the last, so rows end with a
        /// trailing separator; the column order must match the writes in addTreeRows.
        /// </summary>
        private static void buildHeaders(StreamWriter writer)
        {
            writer.Write("AreaLevel;");
            writer.Write("TU Desc;");
            writer.Write("TU Area Factor (ha);");
            writer.Write("Mean Height (excl os, m);");
            writer.Write("Plot Desc;");
            writer.Write("Plot Area (m2);");
            writer.Write("Plot Productive Area (m2);");
            writer.Write("Period;");
            writer.Write("Year;");
            writer.Write("Tree Guid;");
            writer.Write("Original Id;");
            writer.Write("Species;");
            writer.Write("Diameter (cm);");
            writer.Write("Age BH;");
            writer.Write("Age Tot;");
            writer.Write("Calculation Age Tot;");
            writer.Write("Height (dm);");
            writer.Write("Volume/stem/plot area (dm3);");
            writer.Write("Stems/plot area;");
            writer.Write("Biomass Total/stem/plot area (kg DM);");
            writer.Write("Biomass Stem;");
            writer.Write("Biomass Bark;");
            writer.Write("Biomass Living Branches;");
            writer.Write("Biomass Dead Branches;");
            writer.Write("Biomass Foliage;");
            writer.Write("Biomass StumpAndCoarseRoots;");
            writer.Write("Biomass Roots_2_5mm;");
            writer.Write("TreeCategory;");
            writer.WriteLine();
        }

        private static void addTreeRows(
            StreamWriter writer, IEnumerable<TreatmentUnit> treatmentUnits,
            IList<int> periods, ISet<SpeciesGroupCode> species,
            bool onlyActiveTrees)
        {
            foreach (var unit in treatmentUnits)
            foreach (var pu in unit.PredictionUnits)
            foreach (var period in periods)
                if (period <= unit.CurrentPeriod)
                    foreach (var tree in pu.Trees)
                    {
                        // A null or empty species set means every species is written; otherwise
                        // only trees whose SpeciesGroup is in the set are written.
                        if (species != null && species.Count > 0 && !species.Contains(tree.SpeciesGroup)) continue;

                        var category = tree.TreeCategoryArray[period];
                        // A bitwise test: the tree is skipped for this period if either the
                        // Removed or Invalid flag is set; with onlyActiveTrees false, every tree
                        // is written.
                        if (onlyActiveTrees && (category & (TreeCategoryType.RemovedTree |
                                                            TreeCategoryType.InvalidTree)) != 0) continue;

                        writer.Write(unit.OwningAreaDescription + ";");
                        writer.Write(unit.Description + ";");
                        // Numbers are turned into text through string concatenation, so their
                        // format, including the decimal separator, follows the current culture.
                        writer.Write(unit.AreaFactor + ";");
                        writer.Write(unit.GetBefore(period).MeanHeightExclOverstorey + ";");
                        writer.Write(pu.SiteData.Description + ";");
                        writer.Write(pu.PlotArea + ";");
                        writer.Write(pu.ProductivePlotArea + ";");
                        writer.Write(period + ";");
                        writer.Write(unit.GetYear(period) + ";");
                        writer.Write(tree.OriginalTreeGuid + ";");
                        writer.Write(tree.OriginalId + ";");
                        writer.Write(tree.Species + ";");
                        writer.Write(tree.DiameterArray[period] + ";");
                        writer.Write(tree.AgeBHArray[period] + ";");
                        writer.Write(tree.AgeTotalArray[period] + ";");
                        writer.Write(tree.GetCalculationAgeTotal(period) + ";");
                        writer.Write(tree.HeightArray[period] + ";");
                        writer.Write(tree.VolumeArray[period] + ";");
                        writer.Write(tree.StemsArray[period] + ";");
                        // When the period's biomass entry is null, each biomass column is written
                        // as 0 instead of left blank.
                        writer.Write((tree.BiomassArray[period]?.Total ?? 0) + ";");
                        writer.Write((tree.BiomassArray[period]?.Stem ?? 0) + ";");
                        writer.Write((tree.BiomassArray[period]?.Bark ?? 0) + ";");
                        writer.Write((tree.BiomassArray[period]?.Branch ?? 0) + ";");
                        writer.Write((tree.BiomassArray[period]?.DeadBranch ?? 0) + ";");
                        writer.Write((tree.BiomassArray[period]?.Needle ?? 0) + ";");
                        writer.Write((tree.BiomassArray[period]?.StumpAndRoot5mm ?? 0) + ";");
                        writer.Write((tree.BiomassArray[period]?.Root2to5mm ?? 0) + ";");
                        // The same per-period category used by the filter above is written as the
                        // last column.
                        writer.Write(tree.TreeCategoryArray[period] + ";");
                        writer.WriteLine();
                    }
        }
    }
}
