/*
 * Reads a bundle of named SQL scripts from a .gzip file: the gzip-compressed JSON list of
 * name/script pairs, in the order the scripts are to run.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;

namespace Teldevex.Heureka.BaseLayer
{
    public static class ScriptCompressionHelper
    {
        public static List<KeyValuePair<string, string>> LoadFromFile(string path)
        {
            using (var file = File.OpenRead(path))
            using (var gzip = new GZipStream(file, CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(reader.ReadToEnd());
            }
        }
    }
}
