using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace Teldevex.Heureka.BaseLayer.Compression
{
    /// <summary>
    /// This class cleans generated sql scripts
    /// </summary>
    public class DbScriptManager
    {

        /// <summary>
        /// Path of the script, which is read and then overwritten in place by Clean.
        /// </summary>
        string _ScriptName;

        /// <summary>
        /// This is the constructor, which takes the file name where is the script
        /// </summary>
        /// <param name="ScriptName"></param>
        public DbScriptManager(string ScriptName)
        {
            _ScriptName = ScriptName;
        }

        /// <summary>
        /// This method removes the "print 'Processed" statements, together with the preceding GO line,
        /// from the script and writes the result back to the same file.
        /// </summary>
        public void Clean()
        {
            string _Readd = String.Empty;
            string _PreviousReaded = String.Empty;
            int _LineNumberReaded = 0;
            List<int> _RowsToRemove = new List<int>();
            List<string> _ToWrite = new List<string>();

            // Read and written as ISO-8859-1 so that single-byte characters round-trip unchanged.
            using (StreamReader _Input = new StreamReader(_ScriptName,Encoding.GetEncoding("iso-8859-1")))
            {
                
                try
                {
                    while ((_Readd = _Input.ReadLine()) != null)
                    {
                        // A line is dropped only when it starts with exactly "print 'Processed",
                        // is longer than those 16 characters, and directly follows a line that is
                        // exactly "GO"; any other case or spacing is kept.
                        if (_Readd.Length > 16 && _Readd.Substring(0,16) == "print 'Processed" && _PreviousReaded == "GO")
                        {
                            // Indexes are zero-based positions in _ToWrite, so the GO line sits
                            // one before the current line.
                            _RowsToRemove.Add(_LineNumberReaded - 1);
                            _RowsToRemove.Add(_LineNumberReaded);
                        }

                        _LineNumberReaded++;

                        _ToWrite.Add(_Readd);

                        _PreviousReaded = _Readd;
                    }
                }
                catch(Exception Ex)
                {
                    // The counter holds the number of lines read successfully, which is the
                    // zero-based index of the line that failed.
                    throw new Exception(string.Format("Error occurred at line {0}. See inner exception for more details",_LineNumberReaded),Ex);
                }
            }

            // Removal runs from the end so that earlier indexes stay valid while items are taken
            // out.
            for (int i=_ToWrite.Count - 1;i >= 0;i--)
            {
                if(_RowsToRemove.Contains(i))
                {
                    _ToWrite.RemoveAt(i);
                }
            }

            // The file is deleted and rewritten in append mode; without the delete, the cleaned
            // lines would be added after the old content.
            if (File.Exists(_ScriptName))
            {
                File.Delete(_ScriptName);
            }

            using (StreamWriter _Output = new StreamWriter(_ScriptName, true, Encoding.GetEncoding("ISO-8859-1")))
            {
                for (int i = 0; i < _ToWrite.Count; i++)
                {
                    _Output.WriteLine(_ToWrite[i]);
                }
            }
            
            return;
        }
    }
}
