/*
 * Writes the trees of an inventory's checked treatment units to a semicolon-separated text file:
 * one header line, then one row per tree. A TreatmentUnitEngine is built once from the active
 * project's default control category. It is initialised for each checked unit before that unit's
 * prediction units and trees are walked. Rows collect in a StringBuilder and go to the writer in
 * large chunks, and whatever is left is written when the loops end.
 */
using System;
using System.IO;
using System.Text;

using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    /// <summary>
    /// Handle export of inventory tree data to file.
    /// </summary>
    public static class TreeToFileExporter
    {
        /// <summary>
        /// The writer opens with append set to false, so an existing file at fileName is
        /// overwritten. Unchecked treatment units add no rows, so an inventory with none checked
        /// gives a file holding only the header.
        /// </summary>
        public static void SaveToFile(Inventory inventory, String fileName)
        {
            IProjectService projectService = Service<IProjectService>.Get();

            // The engine is created once and reused for every checked unit; its control category
            // is looked up through the project service's active project.
            TreatmentUnitEngine tuEngine = new TreatmentUnitEngine(ControlCategory.GetDefault(projectService.ActiveProject, Teldevex.Heureka.BaseLayer.ConfigurationHandling.ControlCategoryType.ControlCategory));            

            using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.GetEncoding("ISO-8859-1")))
            {
                // write header
                StringBuilder sb = new StringBuilder();

                // Every column name ends with a semicolon, as does every row value below, so
                // header and rows both carry fourteen fields plus a trailing separator and the
                // columns line up.
                sb.Append("TreatmentUnitDescription;");
                sb.Append("TreatmentUnitGUID;");
                sb.Append("PredictionUnitDescription;");
                sb.Append("ReferenceUnitGUID;");
                sb.Append("TreeId;");
                sb.Append("TreeSpecies;");
                sb.Append("TreeAge;");
                sb.Append("TreeAgeToBH;");
                sb.Append("TreeAgeTotal;");
                sb.Append("TreeVolume (dm2);");
                sb.Append("TreeDiameter (cm);");
                sb.Append("TreeHeight (dm);");
                sb.Append("TreeGPSEast;");
                sb.Append("TreeGPSNorth;");

                sw.WriteLine(sb.ToString());
                sb.Clear();

                foreach (InventoryTreatmentUnit inventoryTU in inventory.TreatmentUnits)
                {
                    if (inventoryTU.Checked)
                    {
                        TreatmentUnit tu = inventoryTU.TreatmentUnit;
                        // Called once for each checked unit, with the same two false flags each
                        // time, before that unit's prediction units and trees are read.
                        tuEngine.Initialize(tu, false, false);

                        foreach (PredictionUnit pu in tu.PredictionUnits)
                        {
                            // Each tree gives one row. The prediction unit is written through its
                            // ToString, and the species enum is written as its integer value, not
                            // its name.
                            foreach (Tree t in pu.Trees)
                            {
                                //TreatmentUnitDescription;
                                sb.Append(pu.TreatmentUnit.Description + ";");
                                //TreatmentUnitGUID;
                                sb.Append(pu.TreatmentUnit.TreatmentUnitGuid.ToString() + ";");
                                //PredictionUnitDescription;
                                sb.Append(pu + ";");
                                //ReferenceUnitGUID;
                                sb.Append(pu.ReferenceUnitGuid.ToString() + ";");
                                //TreeId;
                                sb.Append(t.OriginalId.ToString() + ";");
                                //TreeSpecies;
                                sb.Append(Convert.ToInt32(t.Species).ToString() + ";");
                                //TreeAge;
                                sb.Append(t.AgeBH.ToString() + ";");
                                //TreeAgeToBH;
                                sb.Append(t.AgeToBH.ToString() + ";");
                                //TreeAgeTotal;
                                sb.Append(t.AgeTotal.ToString() + ";");
                                //TreeVolume (dm2);
                                sb.Append(t.Volume.ToString() + ";");
                                //TreeDiameter (cm);
                                sb.Append(t.Diameter.ToString() + ";");
                                //TreeHeight (dm);
                                sb.Append(t.Height.ToString() + ";");
                                //TreeGPSEast;
                                sb.Append(t.GPSEast.ToString() + ";");
                                //TreeGPSNorth;
                                sb.Append(t.GPSNorth.ToString() + ";");

                                sb.AppendLine();

                                // The threshold counts characters in the builder, not bytes. Once
                                // it is passed, the text is written out and the builder cleared,
                                // which bounds memory use for large inventories.
                                if (sb.Length > 5000000) // 5Mb
                                {
                                    sw.Write(sb.ToString());
                                    sb.Clear();
                                }
                            }
                        }
                    }
                }
                // Writes the rows still below the threshold; without this the last chunk, or the
                // whole body of a small export, would never reach the file.
                sw.Write(sb.ToString());
            }
        }
    }
}
