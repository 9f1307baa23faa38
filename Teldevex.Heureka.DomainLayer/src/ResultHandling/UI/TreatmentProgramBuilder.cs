/*
 * Flattens treatment result records into a DataTable with one row per alternative. Each row has a
 * category summary column, an optional NPV column and one string column per period from 0 to the
 * highest period seen. Records are read in order, and a new row starts whenever the alternative
 * number changes, so input must be grouped by alternative. Categories are gathered per period
 * while a row fills, and BuildTreatmentCategory turns them into the summary text just before the
 * row is added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ResultDatabase;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public static class TreatmentProgramBuilder
    {
        public static DataTable BuildTreatmentPrograms(IList<TreatmentResultData> treatmentData, bool includeNpv)
        {
            var table = new DataTable("TreatmentProgram");
            // Enumerable.Max throws on an empty list, so at least one record is required; the
            // period columns run from 0 up to this value.
            var maxPeriod =
                treatmentData.Select(td => td.Period).Max();
            table.Columns.Add("Treatment category", typeof(string));
            table.Columns.Add("Alt No", typeof(int));
            if (includeNpv)
                table.Columns.Add("NPV", typeof(int));
            
            for (var i = 0; i <= maxPeriod; i++)
                table.Columns.Add(@i.ToString(), typeof(string));

            DataRow newRow = null;
            SortedDictionary<int, string> treatmentCategories = null;
            var prevAlt = -1;
            var maxDiff = new int[maxPeriod + 1];
            var curPeriodCount = new int[maxPeriod + 1];
            foreach (var result in treatmentData)
            {
                var altNo = result.AlternativeNo;
                // A change of alternative closes the previous row, so an alternative that
                // reappears later without being adjacent gets a second row.
                if (altNo != prevAlt || newRow == null)
                {
                    if (newRow != null)
                    {
                        BuildTreatmentCategory(newRow, treatmentCategories);
                        table.Rows.Add(newRow);
                    }
                    prevAlt = altNo;
                    newRow = table.NewRow();
                    treatmentCategories = new SortedDictionary<int, string>();
                    newRow["Alt No"] = altNo;
                    if (includeNpv)
                    {
                        // NPV is taken from the first record of the alternative only, and the int
                        // cast drops any fractional part.
                        if (!result.NetPresentValue.HasValue)
                            newRow["NPV"] = DBNull.Value;
                        else newRow["NPV"] = (int)result.NetPresentValue.Value;
                        
                    }
                    for (var i = 0; i <= maxPeriod; i++)
                    {
                        // X marks a period with no treatment and stays in any period that no
                        // record of this alternative touches.
                        newRow[@i.ToString()] = "X";
                        if (curPeriodCount[i] > maxDiff[i])
                            maxDiff[i] = curPeriodCount[i];
                    }
                    curPeriodCount = new int[maxPeriod + 1];
                }
                var period = result.Period;
                // Only the first category name seen for a period is kept; later records for that
                // period cannot change it.
                if (!treatmentCategories.ContainsKey(period))
                {
                    treatmentCategories[period] = result.ControlCategoryName;
                }
                var treatmentAbbr =
                    ((TreatmentAbbreviations) result.Treatment).ToString().Replace("None", "");
                // A None treatment leaves an empty cell, which the next treatment overwrites.
                // Otherwise treatments build up separated by spaces, so treatments abbreviated A
                // and then B give "A B".
                if (newRow[@period.ToString()].ToString() == "X" || newRow[@period.ToString()].Equals(string.Empty))
                    newRow[@period.ToString()] = treatmentAbbr;
                else
                {
                    newRow[@period.ToString()] = newRow[@period.ToString()] + " " + treatmentAbbr;
                    curPeriodCount[period] += 1;
                }
            }
            if (newRow == null)
                return table;
            BuildTreatmentCategory(newRow, treatmentCategories);
            table.Rows.Add(newRow);
            return table;
        }

        /// <summary>
        /// Merges runs of equal category over ascending periods into "Name (start-end)" parts
        /// joined by commas, so {0:A,1:A,2:B,3:B} gives "A (0-1), B (2-3)". The range of the last
        /// run is left out when that run starts at period 0, so {0:A,1:A} gives just "A". Gaps
        /// between periods do not split a run, and an empty dictionary leaves the cell unset.
        /// </summary>
        private static void BuildTreatmentCategory(DataRow newRow, SortedDictionary<int, string> treatmentCategories)
        {
            var sb = new StringBuilder();
            string recordCategory = null;
            var recordStartPeriod = 0;
            var recordEndPeriod = 0;
            foreach (var period in treatmentCategories.Keys)
            {
                var category = treatmentCategories[period];
                if (category != recordCategory)
                {
                    if (recordCategory != null)
                    {
                        sb.Append($"{recordCategory} ({recordStartPeriod}-{recordEndPeriod}), ");
                    }
                    recordCategory = category;
                    recordStartPeriod = period;
                }
                recordEndPeriod = period;
            }
            if (recordCategory == null)
                return;
            sb.Append($"{recordCategory}");
            if (recordStartPeriod > 0)
                sb.Append($" ({recordStartPeriod}-{recordEndPeriod})");
            newRow["Treatment category"] = sb.ToString();
        }
    }
}
