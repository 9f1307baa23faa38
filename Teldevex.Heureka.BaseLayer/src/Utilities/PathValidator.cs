using System.IO;
using System.Security;
using System.Text.RegularExpressions;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>Checks if a path looks valid. Checks if the path has correct length and characters</summary>
    public static class PathValidator
    {
        /// <summary>Checks if a path looks valid. Checks if the path has correct length and characters</summary>
        /// <param name="path"></param>
        /// <param name="errorMessage">If path is not valid an error message is returned</param>
        /// <returns></returns>
        public static bool IsPathValid(string path, out string errorMessage)
        {
            // The out message is always set, empty on success, so callers can show it without a
            // null check.
            errorMessage = "";
            var securityException = false;
            try
            {
                // Constructing a DirectoryInfo runs the framework's own path checks (bad
                // characters, bad format, too long) without touching the disk.
                new DirectoryInfo(path);
            }
            catch (SecurityException)
            {
                // A SecurityException only means the caller may not inspect the path, so the
                // manual checks below stand in for the ones the constructor could not finish.
                securityException = true;
            }
            catch (System.Exception e)
            {
                errorMessage = e.Message;
                return false;
            }

            if (securityException)
            {
                if (path.Length == 0)
                {
                    errorMessage = "Path is empty";
                    return false;
                }
                var invalidPathChars = path.ToCharArray();
                var charsToCheck = new System.Collections.Generic.List<char>();
                charsToCheck.AddRange(Path.GetInvalidPathChars());
                // Wildcards are rejected as well, since they are not in the invalid path character
                // set but cannot name a real directory.
                charsToCheck.AddRange(new[] { '*', '?' });

                foreach (char c in invalidPathChars)
                {
                    if (charsToCheck.Contains(c))
                    {
                        errorMessage = "Invalid characters in path";
                        return false;
                    }
                }
            }       

            // Relative paths are refused even when their characters are valid; the message shows
            // the expected rooted form.
            if (!Path.IsPathRooted(path))
            {
                errorMessage = "Path is not a valid absolute path. Has to be for example C:"+@"\temp";
                return false;
            }

            if (securityException)
            {
                // Accepts either a drive letter path (with Swedish letters allowed as drive
                // letters) or a UNC path starting with two backslashes, and rejects reserved
                // characters after the prefix.
                if (!Regex.IsMatch(path, @"^(([a-zA-Zå-öÅ-Ö]:\\[^/:\*\?<>" + "\"" + @"\|]+)|(\\{2}[^/:\*\?<>" + "\"" + @"\|]+))$"))
                {
                    errorMessage = "Path is not a valid path";
                    return false;
                }
            }
            return true;
        }

        /// <summary>Check if a column name is valid</summary>
        /// <param name="columName"></param>
        /// <param name="errorMessage">If path is not valid an error message is returned</param>
        /// <returns></returns>
        public static bool IsColumnnameValid(string columName, out string errorMessage)
        {
            errorMessage = "";

            // Uses the file name character set, so a path separator in a column name is rejected
            // too.
            var invalidPathChars = columName.ToCharArray();
            var charsToCheck = new System.Collections.Generic.List<char>();
            charsToCheck.AddRange(Path.GetInvalidFileNameChars());

            foreach (char c in invalidPathChars)
            {
                if (charsToCheck.Contains(c))
                {
                    errorMessage = "Columnname contains invalid characters";
                    return false;
                }
            }

            return true;
        }

        /// <summary>Check if a descriptionname is valid</summary>
        /// <param name="descriptionName"></param>
        /// <param name="errorMessage">If path is not valid an error message is returned</param>
        /// <returns></returns>
        public static bool IsDescriptionnameValid(string descriptionName, out string errorMessage)
        {
            errorMessage = "";

            // Same check as for column names, but with two characters taken out of the rejected
            // set below.
            var invalidPathChars = descriptionName.ToCharArray();
            var charsToCheck = new System.Collections.Generic.List<char>();
            charsToCheck.AddRange(Path.GetInvalidFileNameChars());

            int ndx = 0;
            // Character 5 and the pipe are allowed in description names, so both are removed from
            // the rejected set when the platform lists them.
            if (charsToCheck.Contains((char)5))
            {
                ndx = charsToCheck.IndexOf((char)5);
                charsToCheck.RemoveAt(ndx);
            }
            if (charsToCheck.Contains('|'))
            {
                ndx = charsToCheck.IndexOf('|');
                charsToCheck.RemoveAt(ndx);
            }

            foreach (char c in invalidPathChars)
            {
                if (charsToCheck.Contains(c))
                {
                    errorMessage = "Descriptionname contains invalid characters";
                    return false;
                }
            }

            return true;
        }

        /// <summary>Check if a filename is valid</summary>
        /// <param name="filename"> </param>
        /// <param name="errorMessage">If path is not valid an error message is returned</param>
        /// <returns></returns>
        public static bool IsFilenameValid(string filename, out string errorMessage)
        {
            errorMessage = "";
            // Null, empty and whitespace-only names fail here before the FileInfo check, which
            // would otherwise throw on them.
            if (string.IsNullOrWhiteSpace(filename))
            {
                errorMessage = "Filename is missing";
                return false;
            }
            try
            {
                new FileInfo(filename);
            }
            catch (SecurityException)
            {

            }
            catch (System.Exception e)
            {
                errorMessage = e.Message;
                return false;
            }

            var invalidPathChars = filename.ToCharArray();
            var charsToCheck = new System.Collections.Generic.List<char>();
            charsToCheck.AddRange(Path.GetInvalidFileNameChars());

            foreach (char c in invalidPathChars)
            {
                if (charsToCheck.Contains(c))
                {
                    errorMessage = "Filename contains invalid characters";
                    return false;
                }
            }

            return true;
        }

        /// <summary>Check if a filepath is valid</summary>
        /// <param name="filepath"> </param>
        /// <param name="errorMessage">Returns null if filepath is valid</param>
        /// <returns></returns>
        public static bool IsFilepathValid(string filepath, out string errorMessage)
        {
            errorMessage = "";

            try
            {
                // Anything of 260 characters or more is refused up front, matching the classic
                // MAX_PATH limit; the message text itself is returned.
                if (filepath.Length > 259)
                {
                    throw new System.Exception("Path to long (>260 characters).");
                }
                new FileInfo(filepath);
            }
            catch (System.Exception e)
            {
                errorMessage = e.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if a file is open by trying to get full access to it
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static bool IsFileOpen(string filename)
        {
            FileStream fileStream = null;

            try
            {
                // FileShare.None fails whenever any other handle is open on the file, which is the
                // signal used here.
                fileStream =
                    new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (DirectoryNotFoundException)
            {
                return false;
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return false;
        }
    }
}
