/*
 * Extracts zip archives into a folder. It refuses any entry whose resolved path lands outside that
 * folder and decides once per archive whether existing files are replaced. The boolean overload
 * stores its flag in _overWrite and runs the delegate overload with DefaultOverwriteDelegate,
 * which reads that field back. Entry names are read with Zipper.DefaultEncoding.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public class Unzipper
    {
        /// <summary>
        /// Set by the boolean Unzip overload just before it extracts. When it has never been set,
        /// it reads as false.
        /// </summary>
        private bool? _overWrite;

        /// <summary>
        /// Unzip a file that contains unicode filenames.
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="destination"></param>
        public void Unzip(string filepath, string destination, bool overwrite = false)
        {
            _overWrite = overwrite;
            Unzip(filepath, destination, DefaultOverwriteDelegate);
        }

        /// <summary>
        /// Allows for choosing how to resolve conflicting file names in interactive mode
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="destination"></param>
        /// <param name="overwriteDelegate"></param>
        public void Unzip(string filepath, string destination, Func<bool> overwriteDelegate)
        {
            using (var zipArchive = ZipFile.Open(filepath, ZipArchiveMode.Read, Zipper.DefaultEncoding))
            {
                // Stays null until the first existing target file is met. The delegate is then
                // asked once, and its answer is reused for every later conflict in this archive.
                bool? doOverwrite = default;
                var destinationRoot = GetDestinationRoot(destination);
                foreach (var v in zipArchive.Entries)
                {
                    var outputFile = Path.GetFullPath(Path.Combine(destinationRoot, v.FullName));
                    // destinationRoot ends with a separator, so C:\out\ is no prefix of
                    // C:\outside\a.txt, which is where an entry named ..\outside\a.txt resolves.
                    // Such entries throw. Case is ignored only on Windows.
                    if (!outputFile.StartsWith(destinationRoot, OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                    {
                        throw new IOException($"Zip entry '{v.FullName}' would be extracted outside of the destination directory.");
                    }

                    var writeFile = true;
                    if (File.Exists(outputFile))
                    {
                        if (!doOverwrite.HasValue)
                        {
                            doOverwrite = overwriteDelegate();
                        }
                        writeFile = doOverwrite.Value;
                    }

                    if (writeFile)
                    {
                        // Directory entries, whose Name is empty, only get their directory created.
                        Directory.CreateDirectory(Path.GetDirectoryName(outputFile));
                        if (!string.IsNullOrEmpty(v.Name))
                        {
                            // true is passed because the decision to replace an existing file was
                            // already made above.
                            v.ExtractToFile(outputFile, true);
                        }
                    }
                }
            }
        }

        private string fixEncoding(string str)
        {
            string fixed_str = string.Empty;
            foreach (char ch in str)
            {
                char prev_ch;
                switch ((int)ch)
                {
                    case 143:
                        prev_ch = 'Å';
                        break;
                    case 8224:
                        prev_ch = 'å';
                        break;
                    case 381:
                        prev_ch = 'Ä';
                        break;
                    case 8222:
                        prev_ch = 'ä';
                        break;
                    case 8482:
                        prev_ch = 'Ö';
                        break;
                    case 8221:
                        prev_ch = 'ö';
                        break;
                    default:
                        prev_ch = ch;
                        break;
                }
                fixed_str += prev_ch;
            }
            return fixed_str;
        }

        private bool DefaultOverwriteDelegate() => _overWrite.GetValueOrDefault();

        private static string GetDestinationRoot(string destination)
        {
            // A null or empty destination means the current directory. The root is made absolute
            // and given a trailing separator for the prefix check in Unzip.
            var root = Path.GetFullPath(string.IsNullOrEmpty(destination) ? "." : destination);
            if (!root.EndsWith(Path.DirectorySeparatorChar) && !root.EndsWith(Path.AltDirectorySeparatorChar))
            {
                root += Path.DirectorySeparatorChar;
            }
            return root;
        }

        /// <summary>
        /// Gets the name of all the zip entries
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public string[] GetFileNames(string filepath)
        {
            using (ZipArchive archive = ZipFile.Open(filepath, ZipArchiveMode.Read, Zipper.DefaultEncoding))
            {
                // Name is only the last path segment, so entries in different folders can share a
                // name and directory entries give an empty one.
                return archive.Entries.Select(e => e.Name).ToArray();
            }
        }
    }
}
