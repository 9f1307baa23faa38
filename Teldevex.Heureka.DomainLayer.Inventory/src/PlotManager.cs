/*
 * Runs one of three plot operations on an inventory as a long-running operation whose action is
 * fixed at construction; DoWork dispatches to it and then saves the inventory. Import reads a
 * semicolon file of plot positions, then validates every line and groups it by stand before
 * changing anything. It requires every inventory stand to be present and then replaces each
 * stand's plots. Export writes one line per stand with its stratum, representative area and plot
 * count. Auto-generation replaces each stand's plots with numbered plots that have no coordinates.
 * Progress goes through OnStatusChanged and OnProgressChanged, where a true return means cancel.
 */
namespace Teldevex.Heureka.DomainLayer.Inventory
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using Teldevex.Heureka.BaseLayer.ComponentModel;
    using Teldevex.Heureka.BaseLayer.Utilities;
    using Teldevex.Heureka.DomainLayer.Forest;
    using Teldevex.Heureka.DomainLayer.StratificationPackage;


    public class PlotManager : LongRunningOperationBase
    {
        public enum PlotManagerAction { Import, Export, AutoGenerate };

        private Inventory _inventory;
        private PlotManagerAction _action;
        private string _filename;
        /// <summary>
        /// Set when an import or auto-generate stops on a cancellation request.
        /// </summary>
        private bool _cancelled;

        public PlotManager(Inventory inventory, PlotManagerAction action, string filename)
        {
            if (inventory == null) throw new ArgumentNullException("inventory");
            _inventory = inventory;

            _action = action;

            // Auto-generation needs no file, so its filename is not checked and is stored as
            // given.
            if (_action != PlotManagerAction.AutoGenerate)
            {
                string errorMessage;
                if (!PathValidator.IsFilepathValid(filename, out errorMessage))
                {
                    throw new ArgumentException(errorMessage, "filename");
                }
            }

            _filename = filename;
        }

        public void ImportFromFile()
        {
            // Plots read from the file, grouped by stand in file order as {plotId, east, north};
            // no stand is changed until the whole file has been read and checked.
            Dictionary<InventoryStandObject, List<object[]>> stands = new Dictionary<InventoryStandObject, List<object[]>>();
            int rowNumber = 0;

            OnStatusChanged("Importing file...", 1);

            // Coordinates are read with a comma as decimal separator regardless of the current
            // culture.
            NumberFormatInfo numberFormatInformation = new NumberFormatInfo();
            numberFormatInformation.NumberDecimalSeparator = ",";

            using (StreamReader streamReader = new StreamReader(_filename, Encoding.GetEncoding("ISO-8859-1")))
            {
                while (!streamReader.EndOfStream)
                {
                    // Counts every line from 1 for error messages; no header line is skipped, so
                    // the first line must already be data.
                    rowNumber++;
                    string[] rowData = streamReader.ReadLine().Split(';');
                    // Each line must be
                    // InventoryGuid;AreaLevel2;AreaLevel3;StandId;PlotId;East;North, a layout
                    // different from the one ExportToFile writes. An empty line splits into one
                    // field and fails here.
                    if (rowData.Length != 7)
                    {
                        throw new HeurekaIOErrorException("Wrong number of fields detected in plot file in row " + rowNumber.ToString() + ", expected 7 fields");
                    }
                    // A malformed guid throws FormatException from the Guid constructor rather
                    // than HeurekaIOErrorException.
                    Guid inventoryGUID = new Guid(rowData[0]);
                    if (!inventoryGUID.Equals(_inventory.InventoryGuid))
                    {
                        throw new HeurekaIOErrorException("Wrong Inventory detected in row " + rowNumber.ToString());
                    }

                    string areaLevel2 = rowData[1];
                    string areaLevel3 = rowData[2];
                    string standId = rowData[3];
                    // The two area strings and the stand id together identify the stand; a line
                    // for a stand outside this inventory stops the import.
                    InventoryStandObject inventoryStandObject = _inventory.GetStand(areaLevel2, areaLevel3, standId);
                    if (inventoryStandObject == null)
                    {
                        throw new HeurekaIOErrorException("Stand in row " + rowNumber.ToString() + " is not found in this inventory");
                    }

                    int plotId;
                    if (!int.TryParse(rowData[4], out plotId))
                    {
                        throw new HeurekaIOErrorException("Plot in row " + rowNumber.ToString() + " has invalid format of plotnr");
                    }

                    double east;
                    if (!double.TryParse(rowData[5], NumberStyles.Any, numberFormatInformation, out east))
                    {
                        throw new HeurekaIOErrorException("Plot in row " + rowNumber.ToString() + " has invalid format of east coordinate");
                    }
                    double north;
                    if (!double.TryParse(rowData[6], NumberStyles.Any, numberFormatInformation, out north))
                    {
                        throw new HeurekaIOErrorException("Plot in row " + rowNumber.ToString() + " has invalid format of north coordinate");
                    }

                    if (!stands.ContainsKey(inventoryStandObject))
                    {
                        stands.Add(inventoryStandObject, new List<object[]>());
                    }

                    // Duplicate plot ids for one stand are not checked, and every one is kept.
                    stands[inventoryStandObject].Add(new object[] { plotId, east, north });
                }
            }

            OnStatusChanged("Checking stands...", _inventory.Stands.Count);
            // Every stand of the inventory needs at least one line in the file, otherwise the
            // import stops before any plots are replaced.
            foreach (InventoryStandObject stand in _inventory.Stands)
            {
                if (!stands.ContainsKey(stand))
                {
                    throw new HeurekaIOErrorException("One or more stands is missing in the plot file, first missing stand: " + stand.StratumStandObject.Stand.ToString());
                }
                if (OnProgressChanged()) { _cancelled = true; return; }
            }

            OnStatusChanged(global::MultiLang.ml.ml_string(120, "Creating plots..."), _inventory.Stands.Count);
            foreach (InventoryStandObject stand in stands.Keys)
            {
                // Plots is a live wrapper over the list that RemovePlot edits, so a copy is
                // enumerated instead.
                foreach (InventoryPlot plot in new List<InventoryPlot>(stand.Plots))
                {
                    stand.RemovePlot(plot);
                }
                foreach (object[] plotData in stands[stand])
                {
                    // Values are unboxed as the exact types they were stored with (int, double,
                    // double); any other type would throw InvalidCastException.
                    InventoryPlot inventoryPlot = InventoryPlot.NewInventoryPlot(stand, (int)plotData[0], (double)plotData[1], (double)plotData[2]);
                    stand.AddPlot(inventoryPlot);
                }

                // Returning here leaves earlier stands replaced and later ones unchanged, with
                // State and PlotFileName not updated. DoWork then skips the save.
                if (OnProgressChanged()) { _cancelled = true; return; }
            }
            _inventory.State = InventoryState.ReadyForInventory;
            _inventory.PlotFileName = _filename;
        }

        public void ExportToFile()
        {
            try
            {
                OnStatusChanged(global::MultiLang.ml.ml_string(121, "Exporting..."), _inventory.Stands.Count);

                // The file is deleted first because the writer below opens in append mode; without
                // this, old content would stay above the new lines.
                if (File.Exists(_filename)) File.Delete(_filename);

                using (StreamWriter streamWriter = new StreamWriter(_filename, true, Encoding.GetEncoding("ISO-8859-1")))
                {
                    // Each data line holds the stand's location ids, stratum number,
                    // representative area and required plot count. RepresentativeArea is formatted
                    // in the current culture, unlike the fixed comma used on import.
                    streamWriter.WriteLine("InventoryGuid;AreaLevel2;AreaLevel3;StandId;StratumNo;RepresentativeArea;PlotCount;");

                    foreach (InventoryStandObject inventoryStandObject in _inventory.Stands)
                    {

                        StratumStandObject stratumStandObject = inventoryStandObject.StratumStandObject;
                        StandObjectData standObjectData = stratumStandObject.Stand;
                        streamWriter.WriteLine(_inventory.InventoryGuid.ToString() + ";"
                                               + standObjectData.AreaLevel2 + ";"
                                               + standObjectData.AreaLevel3 + ";"
                                               + standObjectData.StandId + ";"
                                               + stratumStandObject.Stratum.StratumNo.ToString() + ";"
                                               + stratumStandObject.Stratum.RepresentativeArea.ToString() + ";"
                                               + stratumStandObject.PlotCount.ToString());
                        // Cancelling returns without setting PlotFileName or _cancelled, so DoWork
                        // still saves.
                        if (OnProgressChanged()) return;
                    }
                }
                _inventory.PlotFileName = _filename;
            }
            catch
            {
                // Any exception in the try, whether from I/O or not, surfaces as this one, naming
                // only the file.
                throw new HeurekaIOErrorException("Error writing file: " + _filename);
            }
        }

        public void AutoGeneratePlots()
        {
            OnStatusChanged(global::MultiLang.ml.ml_string(122, "Auto generating plots..."), _inventory.Stands.Count);
            foreach (InventoryStandObject inventoryStandObject in _inventory.Stands)
            {
                foreach (InventoryPlot plot in new List<InventoryPlot>(inventoryStandObject.Plots))
                {
                    inventoryStandObject.RemovePlot(plot);
                }
                // PlotCount is the number of plots the stratum stand object asks for; with 0 the
                // stand is left with none.
                int plotCount = inventoryStandObject.StratumStandObject.PlotCount;
                for (int i = 0; i < plotCount; i++)
                {
                    // Ids run from 1 to PlotCount with no coordinates, so GetPlotSpacing later
                    // falls back to area-based spacing for these stands.
                    InventoryPlot inventoryPlot = InventoryPlot.NewInventoryPlot(inventoryStandObject, i + 1, null, null);
                    inventoryStandObject.AddPlot(inventoryPlot);
                }

                if (OnProgressChanged()) { _cancelled = true; return; }
            }
            // PlotFileName is left unchanged by auto-generation.
            _inventory.State = InventoryState.ReadyForInventory;
        }



        #region ILongRunningOperation Members


        public override int NumberOfBigSteps
        {
            get
            {
                // One step per status message each action issues, including the Saving step in
                // DoWork: import has four (reading, checking, creating, saving), while export and
                // auto-generate have two each.
                switch (_action)
                {
                    case PlotManagerAction.Import:
                        return 4;
                    case PlotManagerAction.Export:
                        return 2;
                    case PlotManagerAction.AutoGenerate:
                        return 2;
                    default:
                        return 1;
                }
            }
        }

        public override void DoWork()
        {
            // Reset so a cancellation from an earlier run of this instance does not block saving.
            _cancelled = false;
            switch (_action)
            {
                case PlotManagerAction.Import:
                    ImportFromFile();
                    break;

                case PlotManagerAction.Export:
                    ExportToFile();
                    break;

                case PlotManagerAction.AutoGenerate:
                    AutoGeneratePlots();
                    break;
            }

            // Runs after every action, except after an import or auto-generate that returned
            // early on cancellation.
            if (_cancelled) return;
            OnStatusChanged(global::MultiLang.ml.ml_string(119, "Saving..."), 1);
            _inventory.Save();
        }

        #endregion
    }
}
