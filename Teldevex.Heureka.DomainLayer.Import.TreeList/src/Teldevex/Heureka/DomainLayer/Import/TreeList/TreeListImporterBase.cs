using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Import.TreeList
{
    /// <summary>
    /// Base of the tree list importers: the data set the rows go to, the errors of the last file,
    /// the cancel question asked after each row, and the reading of a file whose first line names
    /// its columns.
    /// </summary>
    public abstract class TreeListImporterBase
    {
        private readonly CancelEventHandler _progressChanged;

        protected TreeListImporterBase(dsForest dsTarget, CancelEventHandler progressChanged)
        {
            Target = dsTarget;
            _progressChanged = progressChanged;
        }

        public dsForest Target { get; private set; }

        /// <summary>
        /// The errors of the last file imported.
        /// </summary>
        public ErrorSummary ErrorSummary { get; protected set; }

        /// <summary>
        /// The key of a plot (or a revision) within its stand, as the row importers hand them on.
        /// </summary>
        internal static string Key(string standId, string name)
        {
            return standId.Trim() + "|" + name.Trim();
        }

        /// <summary>
        /// Asks the progress handler whether the user has cancelled; without one the import goes on.
        /// </summary>
        protected bool cancelled()
        {
            if (_progressChanged == null)
                return false;
            CancelEventArgs e = new CancelEventArgs();
            _progressChanged(this, e);
            return e.Cancel;
        }

        /// <summary>
        /// Reads a text file (ISO-8859-1) whose first line holds the column names, the fields
        /// separated by semicolons or tabs. A column is the field headerMap gives its lower-cased
        /// name, else the field of that name; other columns are passed over. Each data line gives
        /// one array indexed by the field's number, with an empty string for the fields the file
        /// lacks; blank lines are passed over. A required field that no column gives throws a
        /// HeurekaIOErrorException naming it.
        /// </summary>
        protected List<string[]> GetData<TField>(string path, IDictionary<string, TField> headerMap, ISet<TField> required)
            where TField : struct, Enum
        {
            string[] lines = File.ReadAllLines(path, Encoding.GetEncoding("iso-8859-1"));
            if (lines.Length == 0)
                throw new HeurekaIOErrorException(string.Format("{0} is empty", Path.GetFileName(path)));

            char separator = lines[0].IndexOf('\t') >= 0 ? '\t' : ';';
            int fieldCount = Enum.GetValues(typeof(TField)).Cast<TField>().Max(f => Convert.ToInt32(f)) + 1;
            string[] headers = lines[0].Split(separator);
            int[] fieldOfColumn = new int[headers.Length];
            HashSet<TField> found = new HashSet<TField>();
            for (int c = 0; c < headers.Length; c++)
            {
                string header = headers[c].Trim().ToLower();
                TField field;
                fieldOfColumn[c] = -1;
                if (headerMap.TryGetValue(header, out field) ||
                    (Enum.TryParse(header, true, out field) && Enum.IsDefined(typeof(TField), field) && !header.All(char.IsDigit)))
                {
                    fieldOfColumn[c] = Convert.ToInt32(field);
                    found.Add(field);
                }
            }

            List<TField> missing = required.Where(f => !found.Contains(f)).ToList();
            if (missing.Count > 0)
                throw new HeurekaIOErrorException(string.Format("{0} lacks the column(s) {1}", Path.GetFileName(path), string.Join(", ", missing)));

            List<string[]> data = new List<string[]>();
            for (int i = 1; i < lines.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(lines[i]))
                    continue;
                string[] values = lines[i].Split(separator);
                string[] row = Enumerable.Repeat(string.Empty, fieldCount).ToArray();
                for (int c = 0; c < values.Length && c < fieldOfColumn.Length; c++)
                {
                    if (fieldOfColumn[c] >= 0)
                        row[fieldOfColumn[c]] = values[c].Trim();
                }
                data.Add(row);
            }
            return data;
        }
    }
}
