/*
 * Finds a named file by trying a list of directories in order and returning the first combined
 * path that exists. If none exists, it throws a FileNotFoundException that lists every directory
 * tried. A path set through SetLocalPath is tried first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Teldevex.Heureka.HeurekaAPI.Helpers {
    public static class PathHelper {
        private static string _customPath = string.Empty;

        private static readonly string[] Locations = {
            @"HKEY_LOCAL_MACHINE\SOFTWARE\TELDEVEX\Heureka API",
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\TELDEVEX\Heureka API"
        };

        public static string GetLocalPath(string file) {
            //sökväg i registry för installationen enligt ovan
            var paths = new List<string>();
            paths.Add(_customPath);
            // Missing registry keys drop out here because GetValue returns null for an absent key.
            paths.AddRange(Locations.Select(r => Microsoft.Win32.Registry.GetValue(r, "Path", null))
                .Cast<string>().Where(p => p != null));

            //directory för Assembly
            paths.Add(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            //sökväg för AppDomain
            paths.Add(AppDomain.CurrentDomain.BaseDirectory);

            foreach (var path in paths) {
                var path1 = Path.Combine(path, file);
                if (File.Exists(path1)) {
                    return path1;
                }
            }
            throw new FileNotFoundException("File '" + file + "' not found. Searched paths: \n" + string.Join("\n", paths) + " ");
        }


        /// <summary>
        /// Ser till att GetLocalPath kollar i denna path först
        /// </summary>
        public static void SetLocalPath(string path) {
            // Affects only lookups made afterwards. HeurekaZones resolves its shapefile paths
            // once, so this must run before that class is first used.
            _customPath = path;
        }
    }
}
