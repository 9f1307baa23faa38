/*
 * Finds the habitat models saved by HabitatModel.Save (one "<Name>.HModel" file each in the common
 * HabitatModels directory) and converts between the neighbourhood radius (m) and the circle's area
 * (ha) that the habitat model designer shows side by side. Written from its callers:
 * DynamicObjectHelper, HabitatModel and HabitatModelDesignerControl.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.HabitatModel.Models
{
    public class HabitatModelManager
    {
        private const string HabitatModelDirectoryName = "HabitatModels";
        private const string HabitatModelFileExtension = ".HModel";

        private static string habitatModelDirectory
        {
            get { return AppSettingsManager.Settings<DirectorySettings>().GetCommonSubDirectory(HabitatModelDirectoryName); }
        }

        public static bool HabitatModelExists(string name)
        {
            return File.Exists(Path.Combine(habitatModelDirectory, name + HabitatModelFileExtension));
        }

        /// <summary>
        /// The saved habitat models, in file name order; each gets the path of its file.
        /// </summary>
        public IList<HabitatModel2.Models.HabitatModel> FindAllHabitatModels()
        {
            var models = new List<HabitatModel2.Models.HabitatModel>();
            if (!Directory.Exists(habitatModelDirectory))
            {
                return models;
            }
            var files = Directory.GetFiles(habitatModelDirectory, "*" + HabitatModelFileExtension);
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (var file in files)
            {
                var model = Serializer<HabitatModel2.Models.HabitatModel>.Load(file);
                model.Path = file;
                models.Add(model);
            }
            return models;
        }

        /// <summary>
        /// Area in hectares of a circle with the given radius in metres.
        /// </summary>
        public double CalculateArea(double radius)
        {
            return Math.PI * radius * radius / 10000;
        }

        /// <summary>
        /// Radius in metres of a circle with the given area in hectares.
        /// </summary>
        public double CalculateRadius(double area)
        {
            return Math.Sqrt(area * 10000 / Math.PI);
        }
    }
}
