/*
 * Creates zip archives from a folder's files, using one fixed code-page encoding for entry names,
 * the same one Unzipper reads with. The public method hands the work to
 * ZipFile.CreateFromDirectory without the base folder name. The protected one lists every file
 * recursively, derives each entry name by stripping the source folder prefix, and adds only the
 * files the filter accepts.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public class Zipper
    {
        public static Encoding DefaultEncoding { get { return Encoding.GetEncoding(437); } }

        public void ZipDirectory(string directory, string destination, bool overwrite = true)
        {
            // With overwrite false, an existing destination is kept and CreateFromDirectory
            // throws.
            if (overwrite && File.Exists(destination))
            {
                File.Delete(destination);
            }

            ZipFile.CreateFromDirectory(directory, destination, CompressionLevel.Fastest, false, DefaultEncoding);
        }

        protected void ZipDirectory(string directory, string destination, Predicate<string> filter, bool overwrite = true)
        {
            if (String.IsNullOrEmpty(directory))
                throw new ArgumentNullException("directory");
            if (String.IsNullOrEmpty(destination))
                throw new ArgumentNullException("destination");

            var files = Directory.GetFiles(directory, "*", SearchOption.AllDirectories);
            var entryNames = GetEntryNames(files, directory);

            // Create truncates an existing archive; CreateNew throws if the file already exists.
            using (FileStream zipToOpen = new FileStream(destination, overwrite ? FileMode.Create : FileMode.CreateNew))
            {
                using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Create, false, DefaultEncoding))
                {
                    for(int i = 0; i < files.Length; i++)
                    {
                        if (filter(files[i]))
                            archive.CreateEntryFromFile(files[i], entryNames[i]);
                    }
                }
            }
        }
        private string[] GetEntryNames(string[] names, string sourceFolder)
        {
            if (names == null || names.Length == 0)
                return new String[0];

            int folderLen = String.IsNullOrEmpty(sourceFolder) ? 0 : sourceFolder.Length;
            // The separator after the folder is also cut, so for C:\data the file
            // C:\data\sub\a.txt becomes sub\a.txt; this relies on Directory.GetFiles returning
            // paths that start with the folder as given.
            if (folderLen > 0 && sourceFolder[folderLen - 1] != Path.DirectorySeparatorChar && sourceFolder[folderLen - 1] != Path.AltDirectorySeparatorChar)
                folderLen++;
            var result = new String[names.Length];
            for (int i = 0; i < names.Length; ++i)
                result[i] = names[i].Substring(folderLen);
            return result;
        }
    }
}
