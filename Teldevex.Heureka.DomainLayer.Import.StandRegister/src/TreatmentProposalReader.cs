/*
 * Reads a semicolon-separated ISO-8859-1 file into one string array per line, skipping a first
 * line whose first field is the header AreaLevel2. Rows shorter than the eight
 * TreatmentProposalFileFieldV1 fields are padded with empty strings, so indexing by field always
 * stays in range. Any failure other than HeurekaIOErrorException is wrapped in a model error
 * naming the line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    /// <summary>
    /// The member order matches the column order of a file line, and the importer uses the members
    /// as array indexes.
    /// </summary>
    public enum TreatmentProposalFileFieldV1
    {
        AreaLevel2, AreaLevel3, StandId, Treatment, Year, Species, ThinningForm, ThinningGrade
    }

    public class TreatmentProposalReader
    {
        private readonly char[] DELIMITER_CHARS = { ';' };

        public static readonly int ColCountVersion1 = Enum.GetValues(typeof(TreatmentProposalFileFieldV1)).Length;

        public TreatmentProposalReader()
        {
        }

        public List<string[]> GetData(string filePath)
        {
            using(var sr = new StreamReader(filePath, Encoding.GetEncoding("iso-8859-1")))
                return GetData(sr);
        }

        public List<string[]> GetData(StreamReader sr)
        {
            var data = new List<string[]>();
            int lineNum = 0;
            string line = "";
            try
            {
                while ((line = sr.ReadLine()) != null)
                {
                    lineNum++;
                    var rowData = getRowData(line);
                    // Only the first line can be a header; a later line starting with AreaLevel2
                    // is kept as data.
                    if (lineNum == 1)
                    {
                        var firstColumn = rowData[0];
                        if (firstColumn.Length > 0 && firstColumn.Trim().Equals("AreaLevel2", StringComparison.InvariantCultureIgnoreCase))
                            continue;
                    }
                    data.Add(rowData);
                }
            }
            catch(Heureka.HeurekaIOErrorException)
            {
                throw;
            }
            catch(Exception ex)
            {
                // lineNum is the 1-based number of the line being read when the error occurred.
                throw new Heureka.HeurekaModelErrorException(string.Format("Error occurred at line {0}. See inner exception for more details", lineNum), ex)
                {
                    HelpLink = TreatmentProposalImporter.HelpLink
                };
            }
            return data;
        }

        private string[] getRowData(string line)
        {
            var rowData = line.Split(DELIMITER_CHARS, StringSplitOptions.None);
            if (rowData.Length < ColCountVersion1)
            {
                var diff = ColCountVersion1 - rowData.Length;
                // For example, A;B;S1 splits into 3 fields and gets 5 empty strings appended;
                // longer rows keep their extra fields.
                rowData = rowData.Concat(Enumerable.Repeat(string.Empty, diff)).ToArray();
            }
            return rowData;
        }

    }
}
