/*
 * Reads stand register rows either from a delimited text file or from the STANDREGISTER and
 * STANDOBJECT database tables, and builds stand description strings. For files, GetData pulls
 * non-empty lines through readNextLineWithData and splits each one with GetStandData. It treats
 * the first data line as a header when it is mostly non-numeric, and derives column mappings from
 * it. For old layouts it merges MapId, StandId and SubStandId into the StandId column.
 * BuildDescription joins constants and the stand id according to a list of StandObjectProperty
 * entries, such as the default list from GetListOfAttributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using MultiLang;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    //Reads files with stand register data, or stand register data from the database.
    public class StandObjectReader
    {
        /// <summary>
        /// A line starting with ten semicolons counts as an empty row, whatever delimiter the
        /// reader was built with.
        /// </summary>
        private const string EmptyLineStartsWith = ";;;;;;;;;;";
        private const int MaxNumberOfRowsWithoutData = 15;
        /// <summary>
        /// Each of these holds the number of members in the matching field enum, i.e. the expected
        /// column count for that file layout.
        /// </summary>
        public static readonly int ColCountVersion1 = Enum.GetValues(typeof (StandRegisterImportFileFieldV1)).Length;
        public static readonly int ColCountVersion2 = Enum.GetValues(typeof (StandRegisterImportFileFieldV2)).Length;
        public static readonly int ColCountVersion3 = Enum.GetValues(typeof (StandRegisterImportFileFieldV3)).Length;
        
        private const char FIELDTYPE_CONSTANT_CHAR = '_';
        private const char FIELDTYPE_INTEGER_CHAR = 'I';
        private char _delimiterChar = ';';

        public StandObjectReader(char delimChar)
        {
            _delimiterChar = delimChar;
        }


        /// <summary>
        /// Reads .csv wih stand register data to a list of tokenized rows.
        /// </summary>
        /// <param name="filePath">Path to file.</param>
        /// <returns></returns>
        public List<string[]> GetData(string filePath)
        {
            ColumnInfo unused;
            return  GetData(filePath, out unused);
        }

        /// <summary>
        /// Returns null only when no encoding is obtained. columnInfo stays null unless the first
        /// data line is detected as a header. Every later line, and a first line that is not a
        /// header, is returned as a token array.
        /// </summary>
        public List<string[]> GetData(string filePath, out ColumnInfo columnInfo, bool checkEncoding = false)
        {
            var returnList = new List<string[]>();
            columnInfo = null;
            var encoding = checkEncoding ? UI.SelectEncodingControl.GetEncoding(filePath) : UI.SelectEncodingControl.DefaultEncoding;
            if (encoding == null) return null;

            using (var sr = new StreamReader(filePath, encoding))
            {
                var lineNo = 0;
                var checkForHeader = true;
                var modifyStandId = false;
                var standIdIndex = -1;
                var mapIdIndex = -1;
                var SubStandIdIndex = -1;

                try
                {
                    string lineStand;
                    while ((lineStand = readNextLineWithData(sr, ref lineNo)) != null)
                    {
                        var standData = GetStandData(lineStand, _delimiterChar);
                        // Only the first line that has data is tested as a header, so a header
                        // placed after blank lines is still found, but a second header line would
                        // be returned as data.
                        if (checkForHeader)
                        {
                            checkForHeader = false;
                            if (isHeaderLine(standData))
                            {
                                //Some old files need {MapId}, {StandId} and {SubStandId} concatenated with space
                                modifyStandId = getModifyStandIdVer1(standData, out standIdIndex, out mapIdIndex, out SubStandIdIndex);
                                columnInfo = StandRegisterColumnMapper.GetColumnMappings(standData);
                                continue;
                            }
                        }

                        if (modifyStandId)
                            modifyStandIdVer1(standData, standIdIndex, mapIdIndex, SubStandIdIndex);

                        returnList.Add(standData);
                    }
                }
                catch (Exception ex)
                {
                    // Wraps any failure with the number of the last line read, counting skipped
                    // empty lines, so the message points at the physical line in the file.
                    throw new Exception(
                        string.Format(LocalizedStrings.ml_string(121, "Error occurred at line {0}. {1}"),
                            lineNo,
                            ex.Message), ex);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Writes the MapId-column, StandId-column and SubStandId-column values, in that order,
        /// into the StandId column, joined by single spaces. Blank parts are skipped, so MapId
        /// "12", StandId "3" and an empty SubStandId give "12 3".
        /// </summary>
        private void modifyStandIdVer1(string[] standData, int standIdIndex, int mapIdIndex, int subStandIdIndex)
        {
            var mapId = standData[standIdIndex].Trim();
            var standId = standData[mapIdIndex].Trim();
            var subStandId = standData[subStandIdIndex].Trim();
            var candidates = new List<string>();
            if (!String.IsNullOrWhiteSpace(standId)) candidates.Add(standId);

            if (!String.IsNullOrWhiteSpace(mapId)) candidates.Add(mapId);

            if (!String.IsNullOrWhiteSpace(subStandId)) candidates.Add(subStandId);

            standData[standIdIndex] = String.Join(" ", candidates);
        }

        /// <summary>
        /// Returns true only once all three header names StandId, SubStandId and MapId are found,
        /// compared trimmed and case-insensitively. On false the out indexes may be partly set, but
        /// the caller then never uses them.
        /// </summary>
        private bool getModifyStandIdVer1(string[] standData, out int standIdIndex, out int mapIdIndex, out int subStandIdIndex)
        {
            var hasStandId = false;
            var hasMapId = false;
            var hasSubStandId = false;

            standIdIndex = -1;
            mapIdIndex = -1;
            subStandIdIndex = -1;

            for (int i = 0; i < standData.Length; i++)
            {
                var data = standData[i].Trim().ToUpper();
                if (data == "STANDID")
                {
                    standIdIndex = i;
                    hasStandId = true;
                }

                if (data == "SUBSTANDID")
                {
                    subStandIdIndex = i;
                    hasSubStandId = true;
                }
                if (data == "MAPID")
                {
                    mapIdIndex = i;
                    hasMapId = true;
                }

                if (hasStandId && hasSubStandId && hasMapId)
                    return true;
            }
            return false;
        }

        private static bool isHeaderLine(string[] standData)
        {
            // A line is a header when more than half its tokens are non-blank and not numeric,
            // with commas read as decimal points. With 7 tokens, 7/2 is 3, so at least 4 text
            // tokens are needed.
            return standData.Count(x => !string.IsNullOrWhiteSpace(x) && !Double.TryParse(x.Replace(',', '.'), NumberStyles.Any, new CultureInfo("en-US"), out _)) > standData.Length/2;
        }

        /// <summary>
        /// lineNo is shared with the caller across calls, while the empty-row count restarts on
        /// each call. After 15 consecutive rows without data it returns null, which ends the file
        /// read even if data follows later.
        /// </summary>
        private static string readNextLineWithData(TextReader reader, ref int lineNo)
        {
            var nRowsWithoutData = 0;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                lineNo++;
                if (lineHasData(line))
                    return line;
                
                // Stop reading when the maximum number of consecutive empty rows has been reached
                if (++nRowsWithoutData >= MaxNumberOfRowsWithoutData)
                    break;
            }
            return null;
        }

        private static bool lineHasData(string line)
        {
            if (string.IsNullOrEmpty(line))
                return false;
            if (line.StartsWith(EmptyLineStartsWith))
                return false;
            return true;
        }

        /// <summary>
        /// The checks run in order and the first match wins. The first check is "speciesuser" in
        /// column 79 (version 3), then "county" in column 9 (version 2), then any token equal to
        /// "layer" (version 3). Only after these does the line length decide: 94 tokens gives 1,
        /// 107 gives 2, and anything else falls back to 3.
        /// </summary>
        internal int getFileVersion(string[] standData)
        {
            /*GisSettingsIdVer3*/
            if (standData.Length > 79)
            {
                string val = standData[79];
                if (!String.IsNullOrEmpty(val) && val.ToLower().Contains("speciesuser"))
                {
                    return 3;
                }
            }
            /*GisSettingsIdVer2*/
            if (standData.Length > 9)
            {
                string val = standData[9];
                if (!String.IsNullOrEmpty(val) && val.ToLower().Contains("county"))
                {
                    return 2;
                }
            }
            if (standData.Any(s => s.Equals("layer", StringComparison.OrdinalIgnoreCase)))
            {
                return 3;
            }
            if (standData.Length == 94)
                return 1;
            
            if (standData.Length == 107)
                return 2;
            
            return 3;
        }

        /// <summary>
        /// Retrieves StandRegister from the database.
        /// </summary>
        public dsForest GetData(int standRegisterId, DBInfo dbInfo, bool includeOverstoreyLayer)
        {
            // The register row is filled first, then its stand objects, into the same dataset.
            if (dbInfo == null)
                throw new HeurekaDBErrorException(LocalizedStrings.ml_string(124, "Database for reading standobject data not set."));

            var ds = new dsForest();
            using (var db = DBFactory.GetDB(dbInfo))
            {
                try
                {
                    db.Open();
                    db.BuildDbAdapter($"SELECT * FROM STANDREGISTER WHERE STANDREGISTERID = {standRegisterId}").Fill(ds);

                    var standObjectQuery = "SELECT * FROM STANDOBJECT ";
                    // With the overstorey layer, child stand objects are included and sort after
                    // their stand by ParentStandObjectGuid. Without it, only rows with no parent
                    // are read.
                    if (includeOverstoreyLayer)
                        standObjectQuery += $"WHERE STANDREGISTERID = {standRegisterId} ORDER BY AreaLevel2, AreaLevel3, StandId, ParentStandObjectGuid";
                    else
                        standObjectQuery += $"WHERE ParentStandObjectGuid IS NULL AND STANDREGISTERID = {standRegisterId} ORDER BY AreaLevel2, AreaLevel3, StandId";
                    
                    db.BuildDbAdapter(standObjectQuery).Fill(ds);
                }
                finally
                {
                    // Closing in finally keeps the connection from staying open when a query or
                    // fill throws.
                    db.Close();
                }
            }
            
            return ds;
        }

        /// <summary>
        /// The values index into the identity array built by BuildDescription, so StandId is
        /// position 0.
        /// </summary>
        private enum IdentityAttribute
        {
            StandId = 0
        }

        /// <summary>
        /// Returns the default attributes a description can use: the stand id, typed as integer
        /// with length 10, and a constant entry.
        /// </summary>
        public static List<StandObjectProperty> GetListOfAttributes()
        {
            var columnList = new List<StandObjectProperty>();

            var colProp = new StandObjectProperty()
            {
                FieldName = IdentityAttribute.StandId.ToString(),
                FieldType = FIELDTYPE_INTEGER_CHAR, 
                FieldLength = 10,
            };
            columnList.Add(colProp);

            colProp = new StandObjectProperty()
            {
                FieldName = "Constant",
                FieldType = FIELDTYPE_CONSTANT_CHAR
            };
            columnList.Add(colProp);

            return columnList;
        }

        /// <summary>
        /// Builds a description string using row in StandObjectIdentity.
        /// </summary>
        public static string BuildDescription(dsForest.StandObjectRow standObjectRow, List<StandObjectProperty> selectedAttributes,
            bool spaceBetweenFields)
        {
            string[] data = new string[] {string.Empty};
            data[0] = standObjectRow.StandId;
            return buildDescription(data, selectedAttributes, spaceBetweenFields);
        }

        /// <summary>
        /// Builds a description string using data parsed from a row in the stand identity file.
        /// </summary>
        public static string BuildDescription(string[] lineData, List<StandObjectProperty> selectedAttributes, bool spaceBetweenFields, ColumnInfo info)
        {
            string[] data = new string[] { string.Empty };
            int idx = info.GetIndex(StandRegisterImportFileFieldV3.StandId);
            // Falls back to column 2 when the column mapping has no StandId index.
            data[0] = lineData[idx == -1 ? 2 : idx ];
            return buildDescription(data, selectedAttributes, spaceBetweenFields);
        }

        /// <summary>
        /// Performs the actual description building.
        /// </summary>
        private static string buildDescription(string[] identityData, List <StandObjectProperty> selectedAttributes,
            bool spaceBetweenFields)
        {
            string description = String.Empty;
            for (int i = 0; i < selectedAttributes.Count; i++)
            {
                StandObjectProperty col = selectedAttributes[i];
                if (col.FieldType == FIELDTYPE_CONSTANT_CHAR) //is a constant
                {
                    description += col.FieldValue;
                }
                else
                {
                    int colNo = (int) Enum.Parse(typeof (IdentityAttribute), col.FieldName, true);
                    string identity = identityData[colNo];
                    description += identity.Trim();
                }
                if (spaceBetweenFields && (i < selectedAttributes.Count - 1))
                {
                    description += " ";
                }
            }

            return description;
        }

        /// <summary>
        /// Splits stand data in tokens
        /// </summary>
        /// <returns>Array of tokens</returns>
        public static string[] GetStandData(string lineStand, char delim)
        {
            return getAllTokens(lineStand, delim).ToArray();
        }

        /// <summary>
        /// Yields parsed tokens for stand data
        /// </summary>
        /// <returns>Sequence of all tokens  in stand data</returns>
        private static IEnumerable<string> getAllTokens(string lineStand, char delim)
        {
            while (lineStand != null)
                yield return getNextToken(ref lineStand, delim);
        }

        /// <summary>
        /// Return the first token in stand data split according to provided delimiter
        /// </summary>
        /// <param name="lineStand">Data representing one stand.</param>
        /// <param name="delim">Delimiter</param>
        /// <returns>Next parsed token</returns>
        private static string getNextToken(ref string lineStand, char delim)
        {
            bool bInString = false;
            string newString = string.Empty;
            int i;
            for (i = 0; i < lineStand.Length; i++)
            {
                if (lineStand[i] == delim && !bInString) //end of field (and end of string)
                    break;
                else if (lineStand[i] == '\"')
                    if (bInString ||
                        lineStand.IndexOf("\"", i + 1) > -1) //opening quote or end quote (only if there another end).
                    {
                        bInString = !bInString;
                        continue;
                    }
                newString += lineStand[i];
            }
            // Reaching the end without a delimiter means this was the last token, so null stops
            // the caller's loop.
            if (i >= lineStand.Length)
                lineStand = null; //done, last delimiter have been reached
            else
                lineStand = lineStand.Substring(i + 1); //remove the first
           
            return newString;
        }
    }

}
