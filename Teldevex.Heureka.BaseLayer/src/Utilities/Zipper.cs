/*
 * Packs a folder into a zip file, either whole through ZipFile.CreateFromDirectory or file by file
 * through a filter. Entry names are written with DefaultEncoding, which Unzipper also uses to read
 * them. Entry paths are relative to the packed folder, and the folder itself is not stored as a
 * top-level entry.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public class Zipper
    {
        public static Encoding DefaultEncoding
        {
            get
            {
                // https://learn.microsoft.com/en-us/dotnet/core/compatibility/core-libraries/6.0/system-text-encoding-extendedascii
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                // The provider is registered on every access before the encoding is fetched, so
                // callers need no setup call first.
                return Encoding.GetEncoding(437);
            }               
        }

        /// <summary>
        /// Zip the directory into the search path. The overwrite will delete a zip file
        /// if it already exist.
        /// </summary>
        public void ZipDirectory(string directory, string destination, bool overwrite = true)
        {
            // When overwrite is false, an existing destination is left in place and
            // CreateFromDirectory throws because the file already exists.
            if (overwrite && File.Exists(destination))
            {
                File.Delete(destination);
            }
            // Uses the fastest compression level. false leaves out the base directory, so entries
            // are relative to it.
            ZipFile.CreateFromDirectory(directory, destination, CompressionLevel.Fastest, false, DefaultEncoding);
        }

        /// <summary>
        /// Zip the directory into the search path.
        /// </summary>
        /// <param name="directory">directory to pack</param>
        /// <param name="destination">zipped file name</param>
        /// <param name="filter">search the directory to find all files to zip</param>
        /// <param name="overwrite">overwrite previous zipped file if it exists</param>
        protected void ZipDirectory(string directory, string destination, Predicate<string> filter, bool overwrite = true)
        {
            if (string.IsNullOrEmpty(directory))
            {
                throw new ArgumentNullException(nameof(directory));
            }
            if (string.IsNullOrEmpty(destination))
            {
                throw new ArgumentNullException(nameof(destination));
            }

            // All files under directory are listed first. nameList and entryNames stay
            // index-aligned, and the filter receives the full path. The FileStream below uses
            // FileMode.Create, which truncates an existing zip, when overwrite is set. Otherwise
            // it uses CreateNew, which throws if the file exists.
            string[] nameList = Directory.GetFiles(directory, "*", SearchOption.AllDirectories);

            var entryNames = GetEntryNames(nameList, directory);

            // Create and open a new zip file
            using (var zipStream = new FileStream(destination, overwrite ? FileMode.Create : FileMode.CreateNew))
            using (var archive = new ZipArchive(zipStream, ZipArchiveMode.Create, false, DefaultEncoding))
            {
                for (int i = 0; i < nameList.Length; i++)
                {
                    if (filter(nameList[i]))
                    {
                        archive.CreateEntryFromFile(nameList[i], entryNames[i]);
                    }
                }
            }
        }

        /// <summary>
        /// returns the relative entry name for each entry (copy from ZipFile)
        /// </summary>
        private string[] GetEntryNames(string[] names, string sourceFolder)
        {
            if (names == null || names.Length == 0)
            {
                return new string[0];
            }

            // prefixLength is the folder's length, plus one for the separator when the folder has no
            // trailing one. For example, C:\data with the file C:\data\sub\a.txt gives prefixLength 8 and
            // the entry sub\a.txt.
            int prefixLength = (string.IsNullOrEmpty(sourceFolder)) ? 0 : sourceFolder.Length;
            if (prefixLength > 0 && sourceFolder[prefixLength - 1] != Path.DirectorySeparatorChar && sourceFolder[prefixLength - 1] != Path.AltDirectorySeparatorChar)
            {
                prefixLength++;
            }

            string[] entryNames = new string[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                // Every name starts with sourceFolder as given, because the names come from
                // Directory.GetFiles on that same path.
                entryNames[i] = names[i].Substring(prefixLength);
            }
            return entryNames;
        }
    }
}
