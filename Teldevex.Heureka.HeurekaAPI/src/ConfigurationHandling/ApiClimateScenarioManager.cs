/*
 * Loads a climate scenario from a compressed binary file and can install it into a control
 * category. LoadClimateScenario unzips the file into the system temp folder and reads back a file
 * with the same name as the input. It deserializes that file with a BinaryFormatter limited by
 * AllowedTypesBinder and deletes the temp copy afterwards. LoadClimateScenarioIntoControlCategory
 * uses that result and forces it on the category's climate model table.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.ClimateModel;
using Teldevex.Heureka.HeurekaAPI.Helpers;

namespace Teldevex.Heureka.HeurekaAPI.ConfigurationHandling
{
    public static class ApiClimateScenarioManager
    {
        /// <summary>
        /// Static readonly fields are resolved once, when the class is first initialized.
        /// </summary>
        public static readonly string MPI_45_FILE_NAME = PathHelper.GetLocalPath("EmbeddedData\\MPI 4.5.bin");

        public static readonly string MPI_85_FILE_NAME = PathHelper.GetLocalPath("EmbeddedData\\MPI 8.5.bin");

        public static void LoadClimateScenarioIntoControlCategory(string path, IControlCategory cc)
        {
            var climateScenario = LoadClimateScenario(path);
            var climateModelControlTable = (ClimateModelControlTable) cc.GetControlTable(typeof(ClimateModelControlTable), true);

            // If the category yields no climate model table, the scenario is loaded but not
            // applied.
            if (climateModelControlTable != null)
            {
                // Climate response is switched on together with forcing the scenario, so loading a
                // scenario also turns its effect on.
                climateModelControlTable.ApplyClimateResponse = true;
                climateModelControlTable.ForceClimateScenario(climateScenario);
            }
        }
        
        public static ClimateScenario LoadClimateScenario(string path)
        {
            IFormatter formatter = new BinaryFormatter { Binder = new AllowedTypesBinder() };
            var unzipper = new Unzipper();
            var tempFolder = Path.GetTempPath();
            // The unzipped content is expected under the input's own file name in the temp folder.
            // Any other name is not found when the file is opened.
            var tempFilePath = Path.Combine(tempFolder, Path.GetFileName(path));

            try
            {
                unzipper.Unzip(path, tempFolder, true);
                using (var stream = new FileStream(tempFilePath, FileMode.Open, FileAccess.Read))
                {
                    var obj = formatter.Deserialize(stream);
                    // Any other deserialized type is rejected, so callers only ever receive a
                    // ClimateScenario.
                    if (!(obj is ClimateScenario))
                        throw new Exception("The specified file does not contain Climate Scenario data");

                    return (ClimateScenario)obj;
                }
            }
            finally
            {
                // Runs whether deserialization succeeds or throws, so the temp copy does not stay
                // behind.
                File.Delete(tempFilePath);
            }
        }
    }
}
