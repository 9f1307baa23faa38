using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    /// <summary>
    /// Makes sure that platform specific solver-dlls and executables are copied to the base folder before use
    /// </summary>
    internal static class SolverFilesPlatformSetup
    {
        private static readonly List<String> SolverFiles = new List<string>(){"lpsolve55", "msvcp100", "msvcr100"};
        private static Int32 firstRun = 0;
        private static readonly object syncRoot = new object();
        private const string BaseDir = "UnmanagedCode";
        private const string Extension = ".dll";
        private const string X86Extension = "_x86.dll";
        private const string X64Extension = "_x64.dll";
        /// <summary>
        /// The lock lets only the first caller copy the files. Concurrent
        /// callers wait until that copy has finished.
        /// </summary>
        public static void VerifyFilesAvailable()
        {
            lock (syncRoot)
            {
                if (firstRun == 1) return;
                firstRun = 1;
                SolverFiles.ForEach(verifyFile);
            }
        }

        private static void verifyFile(string fileName)
        {
            // For example, in a 64-bit process, UnmanagedCode\lpsolve55_x64.dll is copied to
            // UnmanagedCode\lpsolve55.dll. BaseDir is resolved against the current directory.
            string platSpecificExtension = Environment.Is64BitProcess ? X64Extension : X86Extension;

            string pathTarget = Path.Combine(BaseDir, fileName + Extension);
            string platSpecificPath = Path.Combine(BaseDir, fileName + platSpecificExtension);
            FileInfo fiTarget = new FileInfo(pathTarget);

            // An existing target is replaced when a platform specific file exists and its contents differ.
            if (! fiTarget.Exists || (File.Exists(platSpecificPath) && ! File.ReadAllBytes(pathTarget).SequenceEqual(File.ReadAllBytes(platSpecificPath))))
            {
                copyFile(platSpecificPath, pathTarget);
            }
        }

        private static void copyFile(string oldPath, string newPath)
        {
            File.Copy(oldPath, newPath, true);
        }
    }
}
