/*
 * Removes progress messages from a database script file: each line starting with print 'Processed
 * that directly follows a GO line is dropped, together with that GO. Clean reads the whole file
 * into memory as ISO-8859-1 and records the indices to drop. It then removes those lines, deletes
 * the file and writes the remaining lines back in the same encoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.Compression
{
    public class DbScriptManager
    {
        private string _ScriptName;

        public DbScriptManager(string ScriptName)
        {
            _ScriptName = ScriptName;
        }

        public void Clean()
        {
            string line = string.Empty;
            string previousLine = string.Empty;
            int processedRow = 0;

            List<int> linesToDelete = new List<int>();
            List<string> newScript = new List<string>();

            using (StreamReader sr = new StreamReader(_ScriptName, System.Text.Encoding.GetEncoding("iso-8859-1")))
            {
                try
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Requiring a length over 16 keeps Substring from throwing. For example,
                        // if row 4 is GO and row 5 is print 'Processed 500 rows', indices 4 and 5
                        // are marked.
                        if ((line.Length > 16) && (line.Substring(0, 16) == "print 'Processed") && previousLine == "GO")
                        {
                            linesToDelete.Add(processedRow - 1);
                            linesToDelete.Add(processedRow);
                        }

                        processedRow++;
                        newScript.Add(line);
                        previousLine = line;

                    }
                }
                catch (Exception ex)
                {
                    // processedRow counts the lines read successfully, which is the zero-based
                    // index of the line that failed.
                    throw new Exception(string.Format("Error occurred at line {0}. See inner exception for more details", processedRow), ex);
                }

            }

            // Walking backwards means each RemoveAt leaves the indices still to be checked
            // unchanged.
            for (int i = newScript.Count - 1; i >= 0; i--)
            {
                if (linesToDelete.Contains(i))
                {
                    newScript.RemoveAt(i);
                }
            }

            if (File.Exists(_ScriptName))
            {
                File.Delete(_ScriptName);
            }

            // Append mode has no effect here because the file was just deleted, so writing starts
            // from an empty file.
            using (StreamWriter sw = new StreamWriter(_ScriptName, true, System.Text.Encoding.GetEncoding("ISO-8859-1")))
            {
                for (int i = 0; i < newScript.Count; i++)
                {
                    sw.WriteLine(newScript[i]);
                }
            }
        }

    }
}
