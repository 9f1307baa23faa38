/*
 * Holds how the columns of an imported stand register file map onto StandRegisterImportFileFieldV3
 * fields, together with column aliases, a lookup from V2 fields to column positions, and the names
 * of user-defined columns that were left out. GetIndex looks up a field's column position in
 * ColumnMappings, and ExpandLineToMapping uses a mapping of the same shape to reorder one split
 * file line into an array indexed by the V3 field values.
 */
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    public class ColumnInfo
    {
        /// <summary>
        /// Position i is the file column i; a null entry means that column maps to no field.
        /// </summary>
        public StandRegisterImportFileFieldV3?[] ColumnMappings { get; private set; }
        public string[] ColumnAliases { get; private set; }
        public Dictionary<StandRegisterImportFileFieldV2, int> DGColumns { get; private set; }
        public IList<string> UserDefinedColumnsNotIncluded { get; private set; }

        public ColumnInfo(StandRegisterImportFileFieldV3?[] columnMappings, string[] columnAliases, Dictionary<StandRegisterImportFileFieldV2, int> dgColumns, IList<string> userDefinedNotIncluded = null)
        {
            this.ColumnMappings = columnMappings;
            this.ColumnAliases = columnAliases;
            this.DGColumns = dgColumns;
            // A null argument becomes an empty list, so callers can enumerate this property
            // without a null check.
            this.UserDefinedColumnsNotIncluded = userDefinedNotIncluded ?? new List<string>();
        }

        /// <summary>
        /// Linear search returning the first column mapped to s, or -1 if no column is; null
        /// entries never match.
        /// </summary>
        public int GetIndex(StandRegisterImportFileFieldV3 s)
        {
            for (int i = 0; i < this.ColumnMappings.Length; i++)
            {
                if (this.ColumnMappings[i] == s) return i;
            }
            return -1;
        }

        /// <summary>
        /// Expands a line read from file to SI_StandRegister order
        /// </summary>
        public static string[] ExpandLineToMapping(string[] lineStand, StandRegisterImportFileFieldV3?[] columnMappings)
        {
            // One slot per enum name, indexed by the field's integer value; every slot starts as
            // an empty string so unmapped fields read as "" rather than null.
            string[] ret = new string[System.Enum.GetNames(typeof(StandRegisterImportFileFieldV3)).Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = string.Empty;
            }
            // Stops at the shorter of the mapping and the line, so extra columns are ignored; for
            // example mapping [null, X] with line ["a","b","c"] stores only "b", in X's slot.
            for (int i = 0; i < columnMappings.Length && i < lineStand.Length; i++)
            {
                // Blank values leave the slot empty; if two columns map to the same field, the
                // later non-blank one wins.
                if (columnMappings[i].HasValue && !string.IsNullOrWhiteSpace(lineStand[i]))
                {
                    ret[(int)columnMappings[i].Value] = lineStand[i];
                }
            }
            return ret;
        }
    }
}
