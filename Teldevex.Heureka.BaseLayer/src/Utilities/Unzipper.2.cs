/*
 * Extracts zip archives into a folder, reading entry names with Zipper's fixed encoding. Each
 * entry's path is combined with the destination, and the entry is skipped if its full path falls
 * outside the destination root. The overwrite decision for existing files is made at most once per
 * call, on the first conflict, and reused for the rest of the archive. The bool overload stores
 * its flag in a field that the default delegate reads, so calls on one instance share that state.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public class Unzipper
    {
        private bool? _overWrite;

        public void Unzip(string filepath, string destination, bool overwrite = false)
        {
            _overWrite = overwrite;
            // Passes the private method as the delegate, so the flag just stored decides every
            // conflict.
            Unzip(filepath, destination, DefaultOverwriteDelegate);
        }

        public void Unzip(string filepath, string destination, Func<bool> overwriteDelegate)
        {
            using (var archive = ZipFile.Open(filepath, ZipArchiveMode.Read, Zipper.DefaultEncoding))
            {
                bool? overwrite = null;
                var destinationRoot = getFolderRoot(destination);
                foreach (var entry in archive.Entries)
                {
                    var newFilePath = Path.Combine(destination, entry.FullName);
                    // Full paths are compared case-insensitively against the root, which ends in a
                    // separator; an entry such as ..\x.txt resolves above the destination and is
                    // left out without notice.
                    if (!Path.GetFullPath(newFilePath).StartsWith(destinationRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    var canOverwrite = true;
                    if (File.Exists(newFilePath))
                    {
                        //only ask once.
                        if (overwrite == null)
                        {
                            // The delegate runs only when a file already exists, so an archive
                            // with no conflicts never calls it.
                            overwrite = overwriteDelegate();
                        }
                        canOverwrite = overwrite.Value;
                    }
                    // New files are always written; existing ones are written only when the cached
                    // answer is true.
                    if (canOverwrite)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(newFilePath));
                        // Folder entries, whose Name is empty, only get their directory created.
                        if (!string.IsNullOrEmpty(entry.Name))
                        {
                            ZipFileExtensions.ExtractToFile(entry, newFilePath, true);
                        }
                    }
                }
            }
        }
    
        private string fixEncoding(string str)
        {
            var result = string.Empty;
            string s = str;
            foreach (char t in s)
            {
                int ch = t;
                switch (ch)
                {
                    case 143:
                        result += 'Å';
                        break;
                    case 8224:
                        result += 'å';
                        break;
                    case 381:
                        result += 'Ä';
                        break;
                    case 8222:
                        result += 'ä';
                        break;
                    case 8482:
                        result += 'Ö';
                        break;
                    case 8221:
                        result += 'ö';
                        break;
                    default:
                        result += t;
                        break;
                }
            }
            return result;
        }

        private static string getFolderRoot(string folder)
        {
            // An empty destination resolves against the current directory, and the added trailing
            // separator keeps a sibling such as C:\out2 from matching a root of C:\out.
            var root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return root;
        }

        private bool DefaultOverwriteDelegate()
        {
            return _overWrite ?? false;
        }

        public string[] GetFileNames(string filepath)
        {
            using (var archive = ZipFile.Open(filepath, ZipArchiveMode.Read, Zipper.DefaultEncoding))
            {
                // Name is the last path segment, so folder entries give empty strings and files in
                // different folders can repeat.
                return archive.Entries.Select(e => e.Name).ToArray();
            }
        }
    }
}
