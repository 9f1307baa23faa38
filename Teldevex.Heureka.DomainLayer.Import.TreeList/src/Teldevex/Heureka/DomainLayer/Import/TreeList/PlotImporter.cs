/*
 * Reads a tabular plot file into the forest dataset one row at a time. ImportFile builds a map
 * from lower-cased header names to plot columns, gets the parsed rows from the base class's
 * GetData, and passes each row to one PlotRowImporter together with the shared reference-unit
 * dictionary, coordinate converter and error summary. A failing row is recorded in the error
 * summary and the loop moves on to the next one. HasHeights tells the caller afterwards whether
 * any row importer reported LastParseHadMeanHeight.
 */
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.GIS;
using Teldevex.Heureka.DomainLayer.Import;
using Teldevex.Heureka.DomainLayer.Import.TreeList;
using Teldevex.Heureka.BaseLayer.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.Import.TreeList
{
    /// <summary>
    /// Importer of information about Plot
    /// </summary>
    public class PlotImporter : TreeListImporterBase
    {
        /// <summary>
        /// Set only by ImportFile; true once any row of the last imported file reported a mean
        /// height, otherwise false.
        /// </summary>
        public bool HasHeights { get; private set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="PlotImporter"/> class.
        /// </summary>
        /// <param name="dsTarget">The ds target.</param>
        public PlotImporter(dsForest dsTarget, CancelEventHandler progressChanged)
            : base(dsTarget, progressChanged)
        {
        }

        /// <summary>
        /// Imports the file
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="referenceUnitDict">The StandName SDB_Name mapping to reference unit UUID</param>
        internal TreeListImporterStatus ImportFile(string filePath, bool useCalculatedSIS, Dictionary<string, Guid> treatmentUnitDict, out Dictionary<string, ReferenceUnitInfo> referenceUnitDict, 
            CoordinateConverter coordinateConv)
        {
            // Reset on each call so the flag covers only this file, because the loop below can
            // only turn it on.
            HasHeights = false;
            // Filled by the row importer as rows go in; the caller gets it on every return path,
            // including cancellation and an early stop.
            referenceUnitDict = new Dictionary<string, ReferenceUnitInfo>();
            // A new summary per call, so errors from an earlier file are not carried over.
            ErrorSummary = new ErrorSummary(filePath, 2);
            PlotRowImporter rowImporter = new PlotRowImporter(Target, treatmentUnitDict, useCalculatedSIS);

            // Keys are lower-cased here; two header spellings, Name and PlotId, both feed the
            // PlotName column.
            Dictionary<string, PlotRowImporter.PlotFile> fileHeaders = new Dictionary<string, PlotRowImporter.PlotFile>()
            {
                { "Name".ToLower(),                     PlotRowImporter.PlotFile.PlotName       },
				{ "Area".ToLower(),                     PlotRowImporter.PlotFile.PlotArea       },
                { "PlotId".ToLower(),                   PlotRowImporter.PlotFile.PlotName       },
                { "LateralWater".ToLower(),             PlotRowImporter.PlotFile.SoilWater      },
                { "CountryCode".ToLower(),              PlotRowImporter.PlotFile.CountyCode      },
                { "TreatmentTypeCode1".ToLower(),       PlotRowImporter.PlotFile.HistoricTreatment1 },
                { "TreatmentTypeCode2".ToLower(),       PlotRowImporter.PlotFile.HistoricTreatment2 },
                { "TreatmentTypeCode3".ToLower(),       PlotRowImporter.PlotFile.HistoricTreatment3 },
                { "TreatmentYear1".ToLower(),           PlotRowImporter.PlotFile.HistoricTreatmentYear1 },
                { "TreatmentYear2".ToLower(),           PlotRowImporter.PlotFile.HistoricTreatmentYear2 },
                { "TreatmentYear3".ToLower(),           PlotRowImporter.PlotFile.HistoricTreatmentYear3 },
                { "Hgv_Pine".ToLower(),                 PlotRowImporter.PlotFile.HgvPine  },
                { "Hgv_Spruce".ToLower(),               PlotRowImporter.PlotFile.HgvSpruce  },
                { "Hgv_Birch".ToLower(),                PlotRowImporter.PlotFile.HgvBirch  },
                { "Hgv_Aspen".ToLower(),                PlotRowImporter.PlotFile.HgvAspen  },
                { "Hgv_Oak".ToLower(),                  PlotRowImporter.PlotFile.HgvOak  },
                { "Hgv_Beech".ToLower(),                PlotRowImporter.PlotFile.HgvBeech  },
                { "Hgv_SouthernBroadleaf".ToLower(),    PlotRowImporter.PlotFile.HgvSouthernBroadleaf  },
                { "Hgv_Contorta".ToLower(),             PlotRowImporter.PlotFile.HgvContorta  },
                { "Hgv_OtherBroadleaf".ToLower(),       PlotRowImporter.PlotFile.HgvOtherBroadleaf  }
            };

            // Passed to GetData as the columns the file must supply.
            var requiredFields = new HashSet<PlotRowImporter.PlotFile>()
            {
                { PlotRowImporter.PlotFile.StandId  },
				{ PlotRowImporter.PlotFile.PlotName },
            };
            // Each entry is one data row as an array of strings; its list index i serves as the
            // row number in error reports.
            List<string[]> linesPlot = GetData(filePath, fileHeaders, requiredFields);
            for (int i = 0; i < linesPlot.Count; i++)
            {
                string[] strings = linesPlot[i];
                try
                {
                    rowImporter.ImportRow(strings, referenceUnitDict, coordinateConv, ErrorSummary, i);
                    // The OR keeps the flag set once true: rows reporting false, true, false leave
                    // HasHeights true.
                    HasHeights = HasHeights || rowImporter.LastParseHadMeanHeight;
                }
                catch (Exception e)
                {
                    // Catch exception for single row import. Try to continue importing the rest of the rows.
                    ErrorSummary.ReportError(e.Message + (e.InnerException != null ? " - " + e.InnerException.Message : ""), i, null);
                }

                // Checked after every row, failed ones included; cancelling returns Cancelled at
                // once, skipping the error check at the end.
                if (cancelled())
                    return TreeListImporterStatus.Cancelled;
                // Stops reading further rows once the summary holds 100 entries, so a badly broken
                // file does not produce an unbounded error list.
                if (ErrorSummary.Count >= 100)
                    break;
            }

            // Any recorded error, even with most rows imported, makes the whole file report Error.
            return ErrorSummary.HasErrors ? TreeListImporterStatus.Error : TreeListImporterStatus.Success;
        }

    }
}
