/*
 * Collects error messages for one file, grouping occurrences by identical message text, each with
 * an optional row and column. It renders them as a text report. Count is the number of occurrences
 * reported, not of distinct messages.
 */
using System.Collections.Generic;
using System.Text;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public class ErrorSummary
    {
        /// <summary>
        /// Keys are the exact message strings, so messages that differ in any character form
        /// separate groups.
        /// </summary>
        private Dictionary<string, List<Error>> _errorGroups= new Dictionary<string, List<Error>>();
        private int _rowOffset;
        private int _count;

        public int Count => _count;

        public bool HasErrors => Count > 0;

        public string Filename { get; private set; }

        public ErrorSummary(string filename, int rowOffset = 1)
        {
            Filename = filename;
            _rowOffset = rowOffset;
        }

        /// <summary>
        /// A negative row, or a null or whitespace column, leaves that part of the location out of
        /// the report.
        /// </summary>
        public void ReportError(string message, int row = -1, string column = null)
        {
            var occurrence = new Error(row, column);
            
            if (!_errorGroups.ContainsKey(message))
                _errorGroups.Add(message, new List<Error>());
            
            _errorGroups[message].Add(occurrence);

            _count++;
        }

        /// <summary>
        /// Filename and the row offset are kept, so the summary can be reused for the same file.
        /// </summary>
        public void Clear()
        {
            _errorGroups.Clear();
            _count= 0;
        }

        public override string ToString()
        {
            var builder= new StringBuilder();
            if(_errorGroups.Count > 0)
            {
                foreach(var error in _errorGroups)
                {
                    if(error.Value.Count > 1)
                    {
                        builder.Append(error.Key);
                        builder.AppendLine();
                        for (var i = 0; i < error.Value.Count; i++)
                        {
                            var occurrence = error.Value[i];
                            builder.Append(" -");
                            occurrenceToString(builder, occurrence);
                            builder.AppendLine();
                        }
                    }
                    else
                    {
                        builder.Append(error.Key);
                        occurrenceToString(builder, error.Value[0]);
                        builder.AppendLine();
                    }
                    builder.AppendLine();
                }
            }
            else builder.AppendFormat("There were no errors found in file \"{0}\".", Filename);

            return builder.ToString();
        }

        /// <summary>
        /// Appends nothing when row and column are both absent, so a repeated message without
        /// location shows bare ' -' lines.
        /// </summary>
        private void occurrenceToString(StringBuilder builder, Error occurrence)
        {
            if(occurrence.Row >= 0 || !string.IsNullOrWhiteSpace(occurrence.ColumnName))
            {
                if(occurrence.Row < 0)
                    builder.AppendFormat(" at column {0}", occurrence.ColumnName);
                else 
                {
                    if(string.IsNullOrWhiteSpace(occurrence.ColumnName))
                        builder.AppendFormat(" at line {0}", occurrence.Row+_rowOffset);
                    else
                        builder.AppendFormat(" at line {0}, column {1}", occurrence.Row+_rowOffset, occurrence.ColumnName);
                }
            }
        }

        /// <summary>
        /// One immutable occurrence of a message; its row is stored unshifted.
        /// </summary>
        private class Error
        {
            public int Row { get; }
            public string ColumnName { get; }
        
            public Error(int row, string columnName)
            {
                Row = row;
                ColumnName = columnName;
            }
        }
    }
}
