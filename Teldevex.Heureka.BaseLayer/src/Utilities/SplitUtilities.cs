using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>Helper class used to determine which platform dependent dependencies should be used and where they should be located.</summary>
    public static class PlatformDependencyHandler
    {
        private const string Extension = ".dll";
        private const string X86Extension = "_x86.dll";
        private const string X64Extension = "_x64.dll";

        /// <summary>
        /// Copies the 32 or 64 bit variant of each named library so the plain .dll name matches the
        /// running process.
        /// </summary>
        public static void VerifyFilesAvailable(string path, IEnumerable<string> files, string targetPath = null)
        {
            // The first IOException stops the loop, so files after a locked one are not copied.
            try
            {
                foreach (var file in files)
                {
                    verifyFile(path, file, targetPath);
                }
            }
            catch (IOException)
            {
                //can't copy, dll's is already in use so stop copy
                //fine, they should already be copied...
            }
        }

        private static void verifyFile(string path, string fileName, string targetPath = null)
        {
            var specific = Environment.Is64BitProcess ? X64Extension : X86Extension;
            // Without a target path the copy goes next to the source; "x" in "dir" becomes
            // "dir\x.dll" from "dir\x_x64.dll".
            var targetFilename = Path.Combine(targetPath ?? path, fileName + Extension);
            var specificFilename = Path.Combine(path, fileName + specific);
            copyFile(specificFilename, targetFilename);
        }


        private static void copyFile(string oldPath, string newPath)
        {
            // A missing variant is skipped silently.
            if (File.Exists(oldPath))
            {
                File.Copy(oldPath, newPath, true);
            }
        }
    }

    public static class Splitter
    {
        /// <summary>Split a list into multiple subsets</summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list">The list to split</param>
        /// <param name="chunkSize">Size of the max size of each subset</param>
        /// <returns></returns>
        public static IEnumerable<IList<T>> Split<T>(this IList<T> list, int chunkSize)
        {
            if (chunkSize <= 0)
            {
                throw new System.ArgumentException("Invalid chunk size. Must be > 0", "chunkSize");
            }
            if (list.Count == 0)
            {
                yield break;
            }
            // A list that fits in one chunk is returned itself, not copied, so changes to it show
            // in the result.
            if (list.Count <= chunkSize)
            {
                yield return list;
                yield break;
            }

            int count = 0;
            List<T> newList = new List<T>();
            foreach (var item in list)
            {
                newList.Add(item);
                if (++count >= chunkSize)
                {
                    yield return newList;
                    newList = new List<T>();
                    count = 0;
                }
            }
            if (newList.Count > 0)
            {
                yield return newList;
            }
        }

        /// <summary>Splits an enumeration into smaller subsets, do not use if collection is small!</summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="chunkSize"></param>
        /// <returns></returns>
        public static IEnumerable<IList<T>> Split<T>(this IEnumerable<T> list, int chunkSize)
        {
            if (chunkSize <= 0)
            {
                throw new System.ArgumentException("Invalid chunk size. Must be > 0", "chunkSize");
            }

            int count = 0;
            List<T> newList = new List<T>();
            foreach (var item in list)
            {
                newList.Add(item);
                if (++count >= chunkSize)
                {
                    yield return newList;
                    newList = new List<T>();
                    count = 0;
                }
            }
            if (newList.Count > 0)
            {
                yield return newList;
            }
        }

        /// <summary>Splits a dictionary into smaller subsets, do not use if collection is small!</summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="U"></typeparam>
        /// <param name="dictionary"></param>
        /// <param name="chunkSize"></param>
        /// <returns></returns>
        public static IEnumerable<IDictionary<T,U>> Split<T, U>(this IDictionary<T, U> dictionary, int chunkSize)
        {
            if (chunkSize <= 0)
            {
                throw new System.ArgumentException("Invalid chunk size. Must be > 0", "chunkSize");
            }

            if (dictionary.Count == 0)
            {
                yield break;
            }
            // A dictionary that fits in one chunk is returned as the same instance.
            if (dictionary.Count <= chunkSize)
            {
                yield return dictionary;
                yield break;
            }

            int currCount = 0;
            int maxCount = dictionary.Count;
            while (currCount < maxCount)
            {
                // Each chunk re-skips from the start, so the total cost grows with the square of
                // the entry count.
                yield return dictionary.Skip(currCount).Take(chunkSize).ToDictionary(kv => kv.Key, kv => kv.Value);
                currCount += chunkSize;
            }
        }
    }
}
