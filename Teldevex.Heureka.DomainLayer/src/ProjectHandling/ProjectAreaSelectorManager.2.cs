using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    /// <summary>
    /// Tools for previewing or creating project area selectors.
    /// </summary>
    public class ProjectAreaSelectorManager
    {
        public ProjectAreaSelectorManager()
        {
        }

        /// <summary>
        /// Read the lines from an area selector file and return the lines.
        /// </summary>
        public List<string> Read(string path)
        {
            // Blank and whitespace-only lines are dropped and every kept line is trimmed, so an
            // empty file gives an empty list.
            List<string> sections = new List<string>();
            // The reader detects the encoding from a byte order mark and falls back to UTF-8 when
            // there is none.
            using (StreamReader sr = new StreamReader(path, true))
            {
                string s;
                while ((s = sr.ReadLine()) != null)
                {
                    string tmp = s.Trim();
                    if (tmp.Length > 0)
                    {
                        sections.Add(tmp);
                    }
                }
            }
            return sections;
        }

        /// <summary>
        /// Write a selector file with each of the strings on its own line.
        /// </summary>
        public void Write(List<string> descriptions, string path)
        {
            FileInfo file = new FileInfo(path);
            // CreateText truncates an existing file, so the selector is always rewritten in full.
            using (StreamWriter sw = file.CreateText())
            {
                foreach (string desc in descriptions)
                {
                    sw.WriteLine(desc);
                }
                sw.Close();
            }
        }

    }
}
