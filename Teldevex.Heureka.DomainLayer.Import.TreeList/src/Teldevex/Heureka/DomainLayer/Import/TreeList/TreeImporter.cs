/*
 * Imports a tree list file into the target forest dataset in two passes over the rows returned by
 * GetData. The first pass reads only the height column, noting whether any height is positive and
 * the largest value. If that maximum is small for a reference unit's plot type, the user is asked
 * whether heights are in meters, which sets a flag on the row importer. The second pass hands each
 * row to a TreeRowImporter that shares one unit-type map and one error summary, stopping on
 * cancellation or once 100 errors have accumulated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Math = System.Math;

namespace Teldevex.Heureka.DomainLayer.Import.TreeList
{
    public class TreeImporter : TreeListImporterBase
    {
        public TreeImporter(dsForest dsTarget, CancelEventHandler progressChanged)
            : base(dsTarget, progressChanged)
        {
        }

        public TreeListImporterStatus ImportFile(string filePath, Dictionary<string, ReferenceUnitInfo> referenceUnits)
        {
            var lUnitType = new Dictionary<Guid, PlotTypes>();
            var importer = new TreeRowImporter(Target, referenceUnits);

            // The PlotId header maps to the plot name field, and StandId and PlotName are the
            // columns passed to GetData as required.
            Dictionary<string, TreeRowImporter.TreeFile> columnDefinitions = new Dictionary<string, TreeRowImporter.TreeFile>
            {
                { "PlotId".ToLower(), TreeRowImporter.TreeFile.PlotName },
            };
            ISet<TreeRowImporter.TreeFile> requiredColumns = new HashSet<TreeRowImporter.TreeFile>
            {
                TreeRowImporter.TreeFile.StandId,
                TreeRowImporter.TreeFile.PlotName,
            };

            var table = GetData(filePath, columnDefinitions, requiredColumns);
            bool containsHeights = false;
            double maxHeight = 0;
            // The summary is created before the height pass, so height parse errors also count
            // toward the 100-error limit below.
            ErrorSummary = new ErrorSummary(filePath, 2);

            for (int i = 0; i < table.Count; i++)
            {
                var row = table[i];
                // Stays -1 when parsing fails, so a bad value never counts as a positive height.
                float height = -1;

                try
                {
                    CommonFunctions.AssignFloatValue(row[8],
                        x => height = x, -1);
                }
                catch (FormatException e)
                {
                    ErrorSummary.ReportError(e.Message, i, "Height");
                }
                catch (OverflowException e)
                {
                    ErrorSummary.ReportError(e.Message, i, "Height");
                }
                
                containsHeights |= height > 0;
                // Starting from 0 means negative heights never lower the maximum.
                maxHeight = Math.Max(height, maxHeight);
            }

            if (containsHeights)
            {
                foreach (ReferenceUnitInfo reference in referenceUnits.Values)
                {
                    // For example, plot type code 1 with a maximum of 30 prompts, while 60 does
                    // not. Only the first matching reference unit prompts, since each answer other
                    // than Cancel breaks the loop.
                    if ((reference.ReferenceUnitRow.PlotTypeCode == 1 && maxHeight < 50) ||
                        (reference.ReferenceUnitRow.PlotTypeCode == 2 && maxHeight < 15))
                    {
                        DialogResult dialogResult = MessageBox.Show(Resource1.TreeImporter_HeightsInMetersText,
                            Resource1.TreeImporter_HeightsInMetersTitle,
                            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                        if (dialogResult == DialogResult.Cancel)
                            return TreeListImporterStatus.Cancelled;

                        if (dialogResult == DialogResult.No)
                            break;

                        importer.HeightsInMeters = true;
                        break;
                    }
                }
            }

            for (int i = 0; i < table.Count; i++)
            {
                var row = table[i];

                try
                {
                    importer.ImportRow(row, lUnitType, ErrorSummary, i);
                }
                catch (Exception e)
                {
                    // Inner exception text is appended, and no column is given because the failing
                    // field is not known here.
                    ErrorSummary.ReportError(e.Message + (e.InnerException != null ? " - " + e.InnerException.Message : ""), i, null);
                }

                if (cancelled()) return TreeListImporterStatus.Cancelled;
                if (ErrorSummary.Count >= 100) break;
            }

            // Errors from either pass give an Error status, even if the import ran to the end.
            if (ErrorSummary.HasErrors) return TreeListImporterStatus.Error;
            return TreeListImporterStatus.Success;
        }
    }
}
