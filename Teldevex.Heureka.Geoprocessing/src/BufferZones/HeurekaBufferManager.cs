/*
 * Runs the whole buffer-zone job in two steps: it checks and aligns the input layers, then builds
 * a buffer feature set. With a BufferCreator, or a BlueClassBufferCreator when a blue-class layer
 * is present, it builds that set and filters the stands to those listed in the Heureka CSV file.
 * It splits them with BufferSplitter or BlueTargetBufferSplitter and writes both a CSV file and a
 * shapefile with the same base name. The Execute overloads with sender and DoWorkEventArgs match
 * the BackgroundWorker DoWork signature and report success through Result. Progress and errors
 * from the helpers are forwarded through notifyProgessChanged, where a Cancel flag sets
 * _cancellationPending.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using Teldevex.Heureka.Geoprocessing.Helpers;
using DotSpatial.Data;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.BaseLayer.GIS;
using DotSpatial.Projections;

#endregion

namespace Teldevex.Heureka.Geoprocessing.BufferZones
{
    public class HeurekaBufferManager
    {
        private readonly IList<BufferFileItem> _bufferItems;
        private readonly IFeatureSet _standPolygons;
        private readonly string _heurekaCsvFile;
        private readonly string _featureSetkeyField;
        private readonly string _outputDir;
        private readonly double _minArea;
        /// <summary>
        /// Set only in notifyProgessChanged and checked once, after the buffer feature set is
        /// built.
        /// </summary>
        private bool _cancellationPending;
        private DoWorkEventArgs _doWorkEventArgs;
        /// <summary>
        /// The first buffer layer's projection, used as the target when layers or stands differ.
        /// </summary>
        private ProjectionInfo _mapProjection;

        // Events
        public event EventHandler<CustomProgressChangedEventArgs> OnProgressChanged;

        public event EventHandler<ErrorEventArgs> OnError;

        /// <summary>
        /// Set only after a successful save, with the CSV file's directory and base name, for
        /// example stands.csv becomes stands.shp.
        /// </summary>
        public string OutputShapeFileName { get; private set; }

        /// <summary>
        /// Chosen once at construction, so every run of this instance writes to the same name.
        /// </summary>
        public string OutputCsvFileName { get; private set; }

        // Constructor
        public HeurekaBufferManager(
            IList<BufferFileItem> bufferItems,
            IFeatureSet standPolygons,
            string heurekaCsvFile,
            string featureSetkeyField,
            string outputDir = "",
            double minArea = 10.0d)
        {
            _bufferItems = bufferItems;
            foreach (var item in bufferItems)
            {
                // Authority codes are updated before checkBufferInputDataLayers compares the
                // projections.
                item.FeatureSet.Projection.UpdateAuthorityCodeForKnowCoordinateSystem();
            }
            _standPolygons = standPolygons;
            _standPolygons.Projection.UpdateAuthorityCodeForKnowCoordinateSystem();
            _heurekaCsvFile = heurekaCsvFile;
            _featureSetkeyField = featureSetkeyField;

            // The key column is checked up front, so a wrong key fails in the constructor, not
            // during a run.
            if (!_standPolygons.DataTable.Columns.Contains(featureSetkeyField))
            {
                throw new Exception("Key column " + _featureSetkeyField +
                                    " does not exist in shape file "
                                    + _standPolygons.Filename);
            }
            _outputDir = outputDir;

            OutputCsvFileName = FileName.GetFreeFileName(_outputDir, _heurekaCsvFile);
            _minArea = minArea;
        }

        // Methods
        public void Execute()
        {
            Execute(this, new DoWorkEventArgs(0));
        }

        public void ExecuteBlueClass()
        {
            ExecuteBlueClass(this, new DoWorkEventArgs(0));
        }

        // Execute part of Backgroud worker
        public void Execute(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            // If any item is a blue-class layer, the whole run is handed to ExecuteBlueClass.
            if ((BlueClassBufferFileItem)_bufferItems.FirstOrDefault(s => s.IsBlueClassLayer) != null)
            {
                ExecuteBlueClass(this, doWorkEventArgs);
                return;
            }
            try
            {
                _doWorkEventArgs = doWorkEventArgs;
                // A missing file raises an error notice with Cancel set, and the run stops.
                if (!checkBufferInputDataLayers())
                {
                    doWorkEventArgs.Result = false;
                    return;
                }
                // The creator's events go through this manager's handlers, so its errors become
                // progress messages with Cancel set.
                var bufferCreator = new BufferCreator(_bufferItems, _standPolygons);
                bufferCreator.OnProgressChanged += notifyProgessChanged;
                bufferCreator.OnError += notifyErrorOccured;
                IFeatureSet bufferFeatureSet = bufferCreator.Run(BufferCreator.BufferCreatorAlt.Parallell_ver1);
                // On this path Result is left unset, and the reason is reported as a progress
                // message at 100.
                if ((bufferFeatureSet == null) || _cancellationPending)
                {
                    notifyProgessChanged(
                        this,
                        new CustomProgressChangedEventArgs(100, "No intersections found with buffer zones"));
                    return;
                }
                var csvMgr = new HeurekaCsvFileManager(_heurekaCsvFile);
                // The split works only on stands whose key appears in the CSV file's original
                // stand records.
                IFeatureSet forestPolygons = GetForestPolygons(csvMgr, _standPolygons, _featureSetkeyField);
                // Subscribing to OnError means the splitter's NotifyError reports failures and
                // does not throw.
                var splitter = new BufferSplitter(bufferFeatureSet, forestPolygons, _featureSetkeyField, _minArea);
                splitter.OnProgressChanged += notifyProgessChanged;
                splitter.OnError += notifyErrorOccured;
                IFeatureSet outputFeatureSet = splitter.Execute();
                if (outputFeatureSet == null)
                {
                    notifyProgessChanged(
                        this,
                        new CustomProgressChangedEventArgs(100, "No intersections found with buffer zones"));
                    return;
                }
                notifyProgessChanged(this, new CustomProgressChangedEventArgs(100, "Creating new csv-file"));
                // The CSV file is written before the shapefile, and both take their names from
                // OutputCsvFileName.
                csvMgr.CreateNewCsvFile(outputFeatureSet, _featureSetkeyField, OutputCsvFileName);

                string dir = Path.GetDirectoryName(OutputCsvFileName);
                OutputShapeFileName = Path.Combine(dir, Path.GetFileNameWithoutExtension(OutputCsvFileName) + ".shp");
                outputFeatureSet.SaveAs(OutputShapeFileName, true);
                // The feature set is disposed after saving; callers get only the file names.
                outputFeatureSet.Dispose();
                doWorkEventArgs.Result = true;
            }
            catch (Exception ex)
            {
                notifyProgessChanged(this, new CustomProgressChangedEventArgs(0, ex.Message));
                // Any exception in the run ends it with its message as a progress message at 0 and
                // Result false; nothing is rethrown.
                doWorkEventArgs.Result = false;
            }
        }

        // Execute part of Backgroud worker 
        public void ExecuteBlueClass(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            try
            {
                _doWorkEventArgs = doWorkEventArgs;
                if (!checkBufferInputDataLayers())
                {
                    doWorkEventArgs.Result = false;
                    return;
                }
                // Only the first blue-class item is passed to the creator; the other buffer items
                // are not.
                var bufferCreator =
                    new BlueClassBufferCreator(
                        (BlueClassBufferFileItem)_bufferItems.First(s => s.IsBlueClassLayer),
                        _standPolygons);
                bufferCreator.OnProgressChanged += notifyProgessChanged;
                bufferCreator.OnError += notifyErrorOccured;
                IFeatureSet bufferFeatureSet = bufferCreator.Run(BufferCreator.BufferCreatorAlt.Parallell_ver1);
                if ((bufferFeatureSet == null) || _cancellationPending)
                {
                    notifyProgessChanged(
                        this,
                        new CustomProgressChangedEventArgs(100, "No intersections found with buffer zones"));
                    return;
                }
                var csvMgr = new HeurekaCsvFileManager(_heurekaCsvFile);
                IFeatureSet forestPolygons = GetForestPolygons(csvMgr, _standPolygons, _featureSetkeyField);
                var splitter = new BlueTargetBufferSplitter(
                    bufferFeatureSet,
                    forestPolygons,
                    _featureSetkeyField,
                    _minArea,
                    true);
                splitter.OnProgressChanged += notifyProgessChanged;
                splitter.OnError += notifyErrorOccured;
                IFeatureSet outputFeatureSet = splitter.Execute();
                if (outputFeatureSet == null)
                {
                    notifyProgessChanged(
                        this,
                        new CustomProgressChangedEventArgs(100, "No intersections found with buffer zones"));
                    return;
                }
                notifyProgessChanged(this, new CustomProgressChangedEventArgs(100, "Creating new csv-file"));
                csvMgr.CreateNewCsvFile(outputFeatureSet, _featureSetkeyField, OutputCsvFileName);

                string dir = Path.GetDirectoryName(OutputCsvFileName);
                OutputShapeFileName = Path.Combine(dir, Path.GetFileNameWithoutExtension(OutputCsvFileName) + ".shp");
                outputFeatureSet.SaveAs(OutputShapeFileName, true);
                outputFeatureSet.Dispose();
                doWorkEventArgs.Result = true;
                // Only this path reports a final "Done!" message.
                notifyProgessChanged(this, new CustomProgressChangedEventArgs(100, "Done!"));
            }
            catch (Exception ex)
            {
                notifyProgessChanged(this, new CustomProgressChangedEventArgs(0, ex.Message));
                doWorkEventArgs.Result = false;
            }
        }

        private void notifyErrorOccured(object sender, ErrorEventArgs error)
        {
            // Cancel is set so that, when a progress handler is attached, the error also sets
            // _cancellationPending.
            notifyProgessChanged(this, new CustomProgressChangedEventArgs(0, error.GetException().Message) { Cancel = true }); //notify user 
        }

        private void notifyProgessChanged(object sender, CustomProgressChangedEventArgs e)
        {
            // Without a handler nothing is forwarded and Cancel is not read. The same args object
            // is passed on, so a Cancel set by the outer handler is also visible to the creator or
            // splitter that raised the event.
            if (OnProgressChanged != null)
            {
                OnProgressChanged(this, e);
                if (e.Cancel)
                {
                    _cancellationPending = true;
                }
            }
        }

        /// <summary>
        /// Returns clones of the input stands whose key value, as a string, is a key in the CSV
        /// file's original stand records, with the input projection and table schema.
        /// </summary>
        public static IFeatureSet GetForestPolygons(
            HeurekaCsvFileManager heuCsvMgr,
            IFeatureSet inputPolygons,
            string keyField)
        {
            var outputFeatureSet = new FeatureSet(FeatureType.Polygon)
                {
                    Projection = inputPolygons.Projection,
                    DataTable = inputPolygons.DataTable.CloneDataTable()
                };
            Dictionary<string, StandRegisterRecord> primaryStands = heuCsvMgr.OriginalStandRecords;
            foreach (IFeature f in inputPolygons.Features)
            {
                string id = f.DataRow[keyField].ToString();
                if (primaryStands.ContainsKey(id))
                {
                    // The clone is added to the set before its attributes are copied from the
                    // source feature.
                    var newFeature = (IFeature)((ICloneable)f).Clone();
                    outputFeatureSet.Features.Add(newFeature);
                    newFeature.CopyAttributes(f);
                }
            }
            return outputFeatureSet;
        }

        private bool checkBufferInputDataLayers()
        {
            // Check input data layers
            foreach (BufferFileItem item in _bufferItems)
            {
                // Checking stops at the first item with missing files.
                string missingFiles = ShapeFilesExists.CheckMissingFiles(item.FileName);
                if (!string.IsNullOrEmpty(missingFiles))
                {
                    notifyErrorOccured(
                        this,
                        new ErrorEventArgs(new FileNotFoundException("Missing file: " + missingFiles)));
                    return false;
                }
            }

            // Check if buffer layers are in the same map projection
            var layerProjections = new Dictionary<string, ProjectionInfo>();
            // Gathers the distinct Proj4 strings; two layers with the same string count once, and
            // no reprojection happens.
            foreach (BufferFileItem item in _bufferItems)
            {
                ProjectionInfo projection = item.FeatureSet.Projection;
                string projectionString = projection.ToProj4String();
                if (!layerProjections.ContainsKey(projectionString))
                {
                    layerProjections.Add(projectionString, projection);
                }
            }
            // First throws InvalidOperationException when there are no buffer items.
            _mapProjection = _bufferItems.First().FeatureSet.Projection;
            if (layerProjections.Count > 1)
            {
                //Project all buffer dataset to the same map projection
                for (int i = 1; i < _bufferItems.Count; i++)
                {
                    if (_bufferItems[i].FeatureSet.Projection != _mapProjection)
                    {
                        // Reproject is called on the caller's own feature set.
                        _bufferItems[i].FeatureSet.Reproject(_mapProjection);
                    }
                }
            }
            if (_standPolygons != null && _standPolygons.Projection != _mapProjection)
            {
                // The stand polygons are brought to the same projection as the buffer layers,
                // whether or not the layers differed among themselves.
                _standPolygons.Reproject(_mapProjection);
            }
            // After the file checks pass, the method returns true.
            return true;
        }
    }
}
