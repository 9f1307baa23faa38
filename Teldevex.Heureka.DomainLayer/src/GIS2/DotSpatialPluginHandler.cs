/*
 * Where the map's DotSpatial plug-ins are looked for: the Plugins folder beside the program and
 * the folder of each plug-in package (a .zip file in Plugins) once unpacked. Written from the map
 * settings page, which unpacks the packages, then searches these folders, and last the folder the
 * user set, for the web map plug-in.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.GIS2
{
    public static class DotSpatialPluginHandler
    {
        private static string pluginsDirectory
        {
            get { return Path.Combine(Application.StartupPath, "Plugins"); }
        }

        /// <summary>
        /// The Plugins folder first, then its subfolders in name order.
        /// </summary>
        public static IEnumerable<string> PluginDirectories
        {
            get
            {
                var directories = new List<string> { pluginsDirectory };
                if (Directory.Exists(pluginsDirectory))
                {
                    var subdirectories = Directory.GetDirectories(pluginsDirectory);
                    System.Array.Sort(subdirectories, System.StringComparer.OrdinalIgnoreCase);
                    directories.AddRange(subdirectories);
                }
                return directories;
            }
        }

        /// <summary>
        /// Unpacks each plug-in package in the Plugins folder into a folder of its name; a package
        /// already unpacked is left as it is.
        /// </summary>
        public static void ExtractPlugins()
        {
            if (!Directory.Exists(pluginsDirectory))
            {
                return;
            }
            foreach (var package in Directory.GetFiles(pluginsDirectory, "*.zip"))
            {
                var target = Path.Combine(pluginsDirectory, Path.GetFileNameWithoutExtension(package));
                if (!Directory.Exists(target))
                {
                    ZipFile.ExtractToDirectory(package, target);
                }
            }
        }
    }
}
