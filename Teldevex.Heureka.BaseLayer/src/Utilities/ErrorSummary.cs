/*
 * Collects errors for one file, grouped by message text, and counts every report. Each occurrence
 * may carry a zero-based row and a column name. When printed, rows are shifted by the row offset
 * so they read as line numbers. Clear empties the groups and the count together, which keeps Count
 * consistent with the text that ToString produces.
 */
using System.Collections.Generic;
using System.Text;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
  public class ErrorSummary
  {
    private class Error
    {
      public Error(int row, string columnName)
      {
        Row = row;
        ColumnName = columnName;
      }

      public int Row { get; }
      public string ColumnName { get; }
    }

    private int _rowOffset;
    private int _count;

    private Dictionary<string, List<Error>> _errorGroups = new Dictionary<string, List<Error>>();

    public int Count
    {
      get { return _count; }
    }

    public bool HasErrors
    {
      get { return Count > 0; }
    }

    public string Filename { get; private set; }
    
    public ErrorSummary(string filename, int rowOffset = 1)
    {
      Filename = filename;
      _rowOffset = rowOffset;
    }

    /// <summary>
    /// Row -1 and a null column mean no position. A repeated message adds an occurrence to its
    /// existing group instead of creating a new entry.
    /// </summary>
    public void ReportError(string message, int row = -1, string column = null)
    {
      Error occurrence = new Error(row, column);

      if (!_errorGroups.ContainsKey(message))
        _errorGroups.Add(message, new List<Error>());

      _errorGroups[message].Add(occurrence);
      _count++;
    }

    public void Clear()
    {
      _errorGroups.Clear();
      _count = 0;
    }

    public override string ToString()
    {
      StringBuilder builder = new StringBuilder();

      if (_errorGroups.Count > 0)
      {
        foreach (var pair in _errorGroups)
        {
          if (pair.Value.Count > 1)
          {
            builder.Append(pair.Key);
            builder.AppendLine();

            for (int i = 0; i < pair.Value.Count; i++)
            {
              Error occurrence = pair.Value[i];
              builder.Append(" -");
              occurrenceToString(builder, occurrence);
              builder.AppendLine();
            }
          }
          else
          {
            builder.Append(pair.Key);
            occurrenceToString(builder, pair.Value[0]);
            builder.AppendLine();
          }

          // A blank line separates the groups.
          builder.AppendLine();
        }
      }
      else
      {
        builder.AppendFormat("There were no errors found in file \"{0}\".", Filename);
      }

      return builder.ToString();
    }

    private void occurrenceToString(StringBuilder builder, Error occurrence)
    {
      // A negative row and a blank column name are left out, and with neither of them nothing is
      // appended.
      if (occurrence.Row >= 0 || !string.IsNullOrWhiteSpace(occurrence.ColumnName))
      {
        if (occurrence.Row < 0)
        {
          builder.AppendFormat(" at column {0}", occurrence.ColumnName);
        }
        else if (string.IsNullOrWhiteSpace(occurrence.ColumnName))
        {
          builder.AppendFormat(" at line {0}", (occurrence.Row + _rowOffset));
        }
        else
        {
          builder.AppendFormat(" at line {0}, column {1}", (occurrence.Row + _rowOffset),
            occurrence.ColumnName);
        }
      }
    }
  }
}
