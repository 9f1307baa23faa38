/*
 * Adds one StandRegisterColumnAlias row to a dsForest dataset from ten user-defined column aliases
 * for a stand register. FillDataSet hands off to fillAliasTable, which drops any array that is not
 * exactly ten long and trims and truncates each alias in the caller's array.
 * insertStandRegisterColumnAlias then maps entry i to UserDefined(i+1)Alias and adds the row.
 */
using Teldevex.Heureka.DomainLayer.Forest.DB;
using System;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    /// <summary>
    /// Class for importing stand register column aliases
    /// </summary>
    public static class StandRegisterColumnAliasImporter
    {
        #region Methods
        internal static void FillDataSet(dsForest dsTarget, string[] columnAliases, int standRegisterId)
        {
            fillAliasTable(dsTarget, columnAliases, standRegisterId);
        }

        private static void fillAliasTable(dsForest dsTarget, string[] columnAliases, int standRegisterId)
        {
            // A null or wrongly sized array adds no row and raises no error.
            if (columnAliases == null || columnAliases.Length != 10)
                return;

            // After the length check, this loop always covers all ten entries.
            for (int index = 0; index < Math.Min(10, columnAliases.Length); index++)
            {
                string columnAlias = columnAliases[index];
                // Each alias is trimmed, then cut to 50 characters and trimmed again, so "  Height
                // " becomes "Height" and a 60-character alias keeps its first 50 characters
                // without trailing spaces.
                if (!string.IsNullOrEmpty(columnAlias))
                    columnAliases[index] = columnAlias.Trim().Length >= 50 ? columnAlias.Trim().Substring(0, 50).Trim() : columnAlias.Trim();
            }


            insertStandRegisterColumnAlias(dsTarget, standRegisterId, columnAliases);
        }

        private static void insertStandRegisterColumnAlias(dsForest dsTarget, int standRegisterId, string[] aliasList)
        {
            dsForest.StandRegisterColumnAliasRow row = dsTarget.StandRegisterColumnAlias.NewStandRegisterColumnAliasRow();

            row.StandRegisterId = standRegisterId;
            // Entries that are empty or whitespace-only are skipped, so their alias columns keep
            // the row's default value.
            if (!string.IsNullOrWhiteSpace(aliasList[0]))
                row.UserDefined1Alias = aliasList[0];

            if (!string.IsNullOrWhiteSpace(aliasList[1]))
                row.UserDefined2Alias = aliasList[1];

            if (!string.IsNullOrWhiteSpace(aliasList[2]))
                row.UserDefined3Alias = aliasList[2];

            if (!string.IsNullOrWhiteSpace(aliasList[3]))
                row.UserDefined4Alias = aliasList[3];

            if (!string.IsNullOrWhiteSpace(aliasList[4]))
                row.UserDefined5Alias = aliasList[4];

            if (!string.IsNullOrWhiteSpace(aliasList[5]))
                row.UserDefined6Alias = aliasList[5];

            if (!string.IsNullOrWhiteSpace(aliasList[6]))
                row.UserDefined7Alias = aliasList[6];

            if (!string.IsNullOrWhiteSpace(aliasList[7]))
                row.UserDefined8Alias = aliasList[7];

            if (!string.IsNullOrWhiteSpace(aliasList[8]))
                row.UserDefined9Alias = aliasList[8];

            if (!string.IsNullOrWhiteSpace(aliasList[9]))
                row.UserDefined10Alias = aliasList[9];


            dsTarget.StandRegisterColumnAlias.Rows.Add(row);

        }


        #endregion


    }

}
