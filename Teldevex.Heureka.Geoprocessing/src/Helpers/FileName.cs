/*
 * Picks an output path that does not yet exist: first the given name, then a name with a "_buffer"
 * suffix, then numbered variants of it.
 */
using System.IO;

namespace Teldevex.Heureka.Geoprocessing.Helpers
{
    public static class FileName
    {
        public static string GetFreeFileName(string outputdir, string fileName)
        {
            if (!File.Exists(fileName))
            {
                return fileName;
            }

            string extension = Path.GetExtension(fileName);
            // Suffixed names go into outputdir only when it is non-empty and exists; otherwise
            // they sit beside the input file.
            string baseFileName = string.IsNullOrEmpty(outputdir) || !Directory.Exists(outputdir) ? Path.GetDirectoryName(fileName) : outputdir;
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            string newFileName = string.Format("{0}_buffer{1}", fileNameWithoutExtension, extension);

            newFileName = Path.Combine(baseFileName, newFileName);

            if (!File.Exists(newFileName))
            {
                return newFileName;
            }

            // Numbering starts at 1, so for roads.shp this tries roads_buffer(1).shp, then
            // roads_buffer(2).shp, and so on until a free name turns up.
            var i = 1;
            do
            {
                newFileName = string.Format("{0}_buffer({1}){2}", fileNameWithoutExtension, i++, extension);
                newFileName = Path.Combine(baseFileName, newFileName);
            } while (File.Exists(newFileName));

            return newFileName;
        }
    }
}
