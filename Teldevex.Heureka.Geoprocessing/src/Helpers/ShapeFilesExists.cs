/*
 * Checks that the .shp, .shx, .dbf and .prj files sharing the given path's directory and base name
 * all exist.
 */
using System.Collections.Generic;
using System.IO;

namespace Teldevex.Heureka.Geoprocessing.Helpers
{
    public static class ShapeFilesExists
    {
        public static string CheckMissingFiles(string fileName)
        {
            var directory = Path.GetDirectoryName(fileName);
            var fileNameOnly = Path.GetFileNameWithoutExtension(fileName);
            fileNameOnly = Path.Combine(directory, fileNameOnly);
            var extensions = new List<string>();
            extensions.Add(".shp");
            extensions.Add(".shx");
            extensions.Add(".dbf");
            extensions.Add(".prj");

            // Returns the full path of the first missing file in this order, or an empty string
            // when all four are present; for example, roads.shp without roads.prj yields the .prj
            // path.
            foreach (var s in extensions)
            {
                var file = fileNameOnly + s;
                if (!File.Exists(file))
                {
                    return file;
                }
            }
            return string.Empty;
        }
    }
}
