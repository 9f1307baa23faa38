/*
 * Reads a semicolon-separated scenario file into a list of string arrays, one per line, without
 * converting any field. Each line is split by getRowData, which rejects lines with an unsupported
 * field count, and GetData then drops the first line if it looks like a header. The importer
 * indexes each array by the positions in ScenarioImportFileField.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using Teldevex.Heureka.DomainLayer.ClimateModel.DB;
using Teldevex.Heureka.DomainLayer.ClimateModel;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.DomainLayer.Import.ClimateScenario
{
    /// <summary>
    /// Position of each field in a split line. The member count, twelve, is also the full column
    /// count that getRowData checks against.
    /// </summary>
    public enum ScenarioImportFileField
    {
        CellId = 0,
        CoordinateNorth,
        CoordinateEast,
        TSChangeFactor,
        Species,
        SoilMoisture,
        A,
        B,
        C,
        ACo2,
        BCo2,
        CCo2,
    }

    public class ScenarioReader
    {
        private readonly char[] DELIMITER_CHARS = { ';' };

        public ScenarioReader() { }

        public List<string[]> GetData(string filePath)
        {
            // The file is decoded as ISO-8859-1, the same encoding ScenarioImporter uses.
            using (StreamReader srScenario = new StreamReader(filePath, Encoding.GetEncoding("iso-8859-1")))
            {
                return GetData(srScenario);
            }
        }

        /// <summary>
        /// The reader is not closed here, so the caller owns it. Column-count errors from
        /// getRowData pass through unchanged, and any other failure is wrapped with the current
        /// line number.
        /// </summary>
        public List<string[]> GetData(StreamReader srScenario)
        {
            List<string[]> rowDataFromFile = new List<string[]>();

            // read data from file
            int lineNo = 0;
            string line = "";

            try
            {
                while ((line = srScenario.ReadLine()) != null)
                {
                    lineNo++;
                    // Splitting runs before the header test, so a header line with a wrong field
                    // count still throws.
                    string[] row = getRowData(line, lineNo);
                    
                    // check if NameID column is numeric. If not, ignore row since it is might be a header row
                    if (lineNo == 1)     
                    {
                        Int32 i;
                        string str = row[0];

                        // Only the first line can be skipped. An empty first field keeps the row,
                        // and a numeric one such as "12" keeps it as data.
                        if (str.Length > 0 && !Int32.TryParse(str, out i))
                        {
                            continue;
                        }
                    }

                    
                    rowDataFromFile.Add(row);
                }
            }
            catch (HeurekaIOErrorException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HeurekaModelErrorException(String.Format("Error occurred at line {0}. See inner exception for more details", lineNo), e) { HelpLink = ScenarioImporter.HelpLink };
            }

            return rowDataFromFile;
        }

        private string[] getRowData(string line, int lineNo)
        {
            string[] rowData = line.Split(DELIMITER_CHARS, StringSplitOptions.None);

            // check for wrong number of columns         
            int columns = Enum.GetValues(typeof(ScenarioImportFileField)).Length;
            
            // Accepts exactly 9 fields (no CO2 columns) or 12 or more. For example, 10 or 11
            // fields throw, and fields past the twelfth are kept but never read.
            if ((rowData.Length < columns) && (rowData.Length != 9) )
            {
                throw new HeurekaIOErrorException(String.Format("Error at line {0}, wrong number of columns (expected {1}, got {2})", lineNo, columns, rowData.Length)) { HelpLink = ScenarioImporter.HelpLink };
            }

            return rowData;
        }
    }
}
