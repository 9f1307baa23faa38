using System.Collections.Generic;
using System.IO;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    public class ProjectAreaSelectorManager
    {
        public ProjectAreaSelectorManager()
        {
        }

        /// <summary>
        /// Returns a list of all the descriptions stored in a file at a given filepath.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public List<string> Read(string path)
        {
            List<string> result = new List<string>();

            string input;

            using (StreamReader sr = new StreamReader(path, true))
            {
                while ((input = sr.ReadLine()) != null)
                {
                    string description = input.Trim();

                    if (description.Length > 0)
                    {
                        result.Add(description);
                    }
                }
            }

            return result;
        }






        /// <summary>
        /// Takes a list of descriptions and writes to them to a file at the given filepath.
        /// </summary>
        /// <param name="descriptions"></param>
        /// <param name="path"></param>
        public void Write(List<string> descriptions, string path)
        {
            FileInfo textFile = new FileInfo(path);

            using (StreamWriter str = textFile.CreateText())
            {
                foreach (string description in descriptions)
                {
                    str.WriteLine(description);
                }

                str.Close();
            }
        }


    }
}
