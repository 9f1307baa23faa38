using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    /// <summary>
    /// Maps the header row of a stand register file to the register's fields. A header cell names
    /// its field either by the field's name (StandId, ProportionPine ...) or by the short name that
    /// StandRegisterFileCreator writes (ProdArea, DG, PropPine ...), in any case. Cells that name no
    /// field are kept as candidates for the user defined variables.
    /// </summary>
    public static class StandRegisterColumnMapper
    {
        private static readonly string[] _shortNames = StandRegisterFileCreator.CreateHeaderRow().Split(';');

        public static ColumnInfo GetColumnMappings(string[] header)
        {
            var mappings = new StandRegisterImportFileFieldV3?[header.Length];
            var aliases = new string[header.Length];
            var gridColumns = new Dictionary<StandRegisterImportFileFieldV2, int>();
            var notIncluded = new List<string>();

            for (int i = 0; i < header.Length; i++)
            {
                var name = header[i].Trim();
                aliases[i] = name;
                if (name.Length == 0)
                {
                    continue;
                }

                var field = findField(name);
                if (field == null)
                {
                    notIncluded.Add(name);
                    continue;
                }

                mappings[i] = field;
                // The first column naming a field is the one the grid shows.
                StandRegisterImportFileFieldV2 v2;
                if (Enum.TryParse(field.Value.ToString(), out v2) && !gridColumns.ContainsKey(v2))
                {
                    gridColumns[v2] = i;
                }
            }

            return new ColumnInfo(mappings, aliases, gridColumns, notIncluded);
        }

        private static StandRegisterImportFileFieldV3? findField(string name)
        {
            foreach (StandRegisterImportFileFieldV3 field in Enum.GetValues(typeof(StandRegisterImportFileFieldV3)))
            {
                if (string.Equals(field.ToString(), name, StringComparison.OrdinalIgnoreCase))
                {
                    return field;
                }
            }

            int index = Array.FindIndex(_shortNames, s => string.Equals(s, name, StringComparison.OrdinalIgnoreCase));
            if (index >= 0 && Enum.IsDefined(typeof(StandRegisterImportFileFieldV3), index))
            {
                return (StandRegisterImportFileFieldV3)index;
            }

            return null;
        }
    }
}
