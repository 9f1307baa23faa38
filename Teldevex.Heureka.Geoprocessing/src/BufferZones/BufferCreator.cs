/*
 * Builds one merged buffer-zone polygon from the features of several layers. Run picks the serial
 * or parallel path. Each path asks getBufferFeatures for the candidate features of every
 * BufferFileItem, which preselects them by attribute filter and, when stand polygons are given, by
 * the widened stand extent. It then keeps the features within the item's buffer width of the
 * stands, buffers each one by that width (or clones it at width zero) and unions everything into a
 * single feature. The serial path raises OnProgressChanged before each feature and returns null
 * when a handler sets Cancel; both paths also return null when no feature survives.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NetTopologySuite.Geometries;
using IGeometry = NetTopologySuite.Geometries.Geometry;
using Teldevex.Heureka.BaseLayer.GIS;
using Teldevex.Heureka.Geoprocessing.Helpers;
using DotSpatial.Data;

namespace Teldevex.Heureka.Geoprocessing.BufferZones
{

    public class BufferCreator
    {

        #region Fields

        /// <summary>
        /// Input layers in the order given. The result's projection is taken from the first item's
        /// FeatureSet, so the list needs at least one item whose feature set can be opened.
        /// </summary>
        private readonly IList<BufferFileItem> _bufferFileItems;
        private const int NB_QUADRANTS = 5;
        /// <summary>
        /// _total and _current feed the Progress property; only the parallel path sets _total, as
        /// the sum of preselected feature counts.
        /// </summary>
        private double _total;
        private int _current;
        /// <summary>
        /// A token source for the parallel run; its token reaches Parallel.ForEach through
        /// ParallelOptions.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Optional stand polygons. When null, neither the extent preselection nor the distance
        /// test is applied, and every (filtered) feature of each layer is buffered.
        /// </summary>
        private IFeatureSet _standPolygons;
        /// <summary>
        /// Mirrors the Cancel flag of the last progress event args returned by a handler.
        /// </summary>
        private bool _cancellationPending;

        #endregion

        #region Events

        public event EventHandler<CustomProgressChangedEventArgs> OnProgressChanged;

        public event EventHandler<System.IO.ErrorEventArgs> OnError;

        #endregion


        /// <summary>
        /// Wraps the single item in a one-element list and delegates to the list constructor.
        /// </summary>
        protected BufferCreator(BufferFileItem bufferFileItem, IFeatureSet standPolygons) : this(new List<BufferFileItem>() { bufferFileItem }, standPolygons)
        {
        }

        public BufferCreator(IList<BufferFileItem> bufferFileItems, IFeatureSet standPolygons)
        {
            _bufferFileItems = bufferFileItems;
            _standPolygons = standPolygons;

            // The null-conditional call skips the projection update when no stand polygons are
            // given.
            _standPolygons?.Projection.UpdateAuthorityCodeForKnowCoordinateSystem();
        }

        /// <summary>
        /// Create the merged bufferzones
        /// </summary>
        /// <returns>Bufferzone polygon feature set</returns>
        public virtual IFeatureSet Run(BufferCreatorAlt? version = BufferCreatorAlt.Seriell)
        {
            // version is nullable: null, CascadeAlgorithm and BlueTargetClass match neither branch
            // and fall through to return null.
            if (version == BufferCreatorAlt.Parallell_ver1)
            {
                return createMergeBufferParallell();
            }
            if (version == BufferCreatorAlt.Seriell)
            {
                return createMergeBufferSerial();
            }
            return null;
        }

        /// <summary>
        /// Raise the OnError event
        /// </summary>
        /// <param name="ex">exception to report</param>
        private void notifyError(Exception ex)
        {
            // Handlers are optional; with none attached the exception is not reported anywhere.
            if (OnError != null)
            {
                OnError(this, new System.IO.ErrorEventArgs(ex));
            }
        }

        /// <summary>
        /// Create the merged bufferzones
        /// </summary>
        /// <returns>Bufferzone polygon feature set</returns>
        private IFeatureSet createMergeBufferParallell()
        {
            // A new token source is created on each call, so the token used by this run belongs to
            // it alone.
            _cts = new CancellationTokenSource();
            var po = new ParallelOptions();
            po.CancellationToken = _cts.Token;

            // A concurrent dictionary is used because the inner Parallel.For adds results from
            // many threads at once.
            var resultsDictionary = new ConcurrentDictionary<Tuple<int, int>, IFeature>();

            #region Find the total of features to be processed

            _total = 0;

            // Feature lists and widths are keyed by the item's index j, so null items leave gaps
            // while keeping later keys aligned with the list. For example, items [A, null, B] give
            // keys 0 and 2.
            var inputs = new Dictionary<int, IList<IFeature>>();
            var bufferDistance = new Dictionary<int, double>();

            for (int j = 0; j < _bufferFileItems.Count; j++)
            {
                if (_bufferFileItems[j] != null)
                {
                    var bufferFileItem = _bufferFileItems[j];
                    var bufferFeatures = getBufferFeatures(bufferFileItem);
                    inputs.Add(j, bufferFeatures);
                    bufferDistance.Add(j, bufferFileItem.BufferWidth);
                    // _total counts preselected features, not every feature of the layer.
                    _total += bufferFeatures.Count;
                }
            }

            #endregion

            _current = 0;

            // Like the serial path, this path applies the IsWithinDistanceOf test against the
            // stands after the extent preselection in getBufferFeatures.
            Parallel.ForEach(inputs, po, (item, loopState) =>
            {
                var count = item.Value.Count;
                var distance = bufferDistance[item.Key];

                // Each layer's features run in a nested parallel loop. A feature outside the
                // distance is skipped by a bare return from the lambda.
                Parallel.For(0, count, i =>
                {
                    var feature = item.Value[i];
                    if (_standPolygons != null && !feature.IsWithinDistanceOf(_standPolygons, distance)) return;
                    var geometry = distance > 0 ? feature.NTSBuffer(distance) : (IFeature)feature.Clone();
                    // The results are keyed by layer and Fid, since Fids restart in each layer, so
                    // features of different layers sharing an Fid are all kept.
                    resultsDictionary.TryAdd(Tuple.Create(item.Key, feature.Fid), geometry);
                });

                // Cancellation is checked only after a layer's inner loop has finished, so a layer
                // already running completes before Stop prevents further layers from starting.
                if (po.CancellationToken.IsCancellationRequested == true)
                {
                    loopState.Stop();
                }

                if (_cancellationPending)
                {
                    loopState.Stop();
                }
            });


            // Null when no feature passed the distance test, or every layer had no candidates.
            if (resultsDictionary.Count == 0) return null;

            var featureSet = new FeatureSet(FeatureType.Polygon)
            {
                Projection = _bufferFileItems[0].FeatureSet.Projection
            };
            // Dictionary enumeration order is unspecified, so the buffers enter the set in no
            // fixed order before the union.
            foreach (IFeature feature in resultsDictionary.Values)
            {
                featureSet.Features.Add(feature);
            }

            // The union replaces the individual buffers, leaving a set with exactly one feature.
            var unionFeature = featureSet.NTSUnion();
            featureSet.Features.Clear();
            featureSet.Features.Add(unionFeature);
            return featureSet;
        }

        /// <summary>
        /// Create the merged bufferzones
        /// using Parallel.ForEach
        /// NOT USED!
        /// </summary>
        /// <returns>Bufferzone polygon feature set</returns>
        [Obsolete]
        private IFeatureSet createMergeBufferParallell2()
        {
            object lockObject = new object();

            foreach (var fileItem in _bufferFileItems)
            {
                _total += fileItem.FeatureSet.Features.Count;
            }
            _current = 0;

            IFeature targetFeature = null;

            foreach (var fileItem in _bufferFileItems)
            {
                if (fileItem.FeatureSet != null)
                {
                    var bufferItems = getBufferFeatures(fileItem);
                    var bufferWidth = fileItem.BufferWidth;

                    var emptyFeature = new Func<IFeature>(() => null);

                    Parallel.ForEach(bufferItems, 
                                     emptyFeature,
                                    (feature, loopState2, partialResult) =>
                                    {
                                        return bufferWidth > 0
                                                   ? feature.NTSBuffer(bufferWidth)
                                                   : (IFeature)feature.Clone(); 
                                    },
                                    (partialResult) =>
                                    {
                                        lock (lockObject)
                                        {
                                            if (targetFeature == null)
                                            {
                                                targetFeature = partialResult;
                                            }
                                            else
                                            {
                                                targetFeature.Geometry =
                                                    targetFeature.Geometry.Union(partialResult.Geometry);
                                            }
                                        }
                        
                                    }
                    );
                }
            }

            var featureSet = new FeatureSet(FeatureType.Polygon)
            {
                Projection = _bufferFileItems[0].FeatureSet.Projection
            };
            featureSet.Features.Add(targetFeature);

            return featureSet;
        }


        /// <summary>
        /// Create the merged bufferzones
        /// using foreach loop
        /// </summary>
        /// <returns>Bufferzone polygon feature set</returns>
        private IFeatureSet createMergeBufferSerial()
        {
            // The percentage denominator is the full feature count of every layer, taken before
            // any filtering or extent preselection.
            double total = 0;
            foreach (BufferFileItem bfi in _bufferFileItems)
            {
                total += bfi.FeatureSet.Features.Count;
            }

            var projectionInfo = _bufferFileItems.First().FeatureSet.Projection;
            var bufferFeatureSetTmp = new FeatureSet(FeatureType.Polygon) { Projection = projectionInfo };

            double current = 0;
            foreach (var bufferFileItem in _bufferFileItems)
            {
                var bufferItems = getBufferFeatures(bufferFileItem);
                var bufferWidth = bufferFileItem.BufferWidth;
                foreach (IFeature feature in bufferItems)
                {
                    // Progress is reported before current is incremented, so each report gives the
                    // share already passed. With total 4, the reports are 0, 25, 50 and 75.
                    notifyProgessChanged((int)(100 * current / total));
                    if (_cancellationPending)
                    {
                        // Cancelling discards all buffers made so far and returns null rather than
                        // a partial result.
                        return null;
                    }
                    current++;

                    if (_standPolygons == null || feature.IsWithinDistanceOf(_standPolygons, bufferWidth))
                    {
                        // At a width of 0 or below, a clone is added so the layer's own feature
                        // object is not placed into the temporary set.
                        var g = bufferWidth > 0
                                    ? feature.NTSBuffer(bufferWidth)
                                    : (IFeature)feature.Clone();
                        bufferFeatureSetTmp.Features.Add(g);
                    }
                }
            }

            if (bufferFeatureSetTmp.Features.Count == 0)
            {
                return null;
            }

            var result = bufferFeatureSetTmp.NTSUnion();

            // The temporary set, which already carries the projection, is reused as the returned
            // one-feature set.
            bufferFeatureSetTmp.Features.Clear();
            bufferFeatureSetTmp.Features.Add(result);
            return bufferFeatureSetTmp;

        }

        /// <summary>
        /// Returns one layer's candidate features: all of them, or those matching FilterExpression,
        /// narrowed when stands exist to those meeting the widened stand extent. Only the emptiness
        /// of FilterExpression decides filtering; UseFilter is not consulted.
        /// </summary>
        private IList<IFeature> getBufferFeatures(BufferFileItem bufferItem)
        {
            var featureSet = bufferItem.FeatureSet;
            var filterExpression = bufferItem.FilterExpression;

            var extent = featureSet.Extent;
            var clip = false; 
            if (_standPolygons != null)
            {
                // The stand extent is recomputed from the current stand features before it is
                // widened.
                _standPolygons.UpdateExtent();
                extent = _standPolygons.Extent;
                // The margin is 50 map units, or the buffer width when that is larger. For example,
                // with a small width a 100 by 100 stand extent becomes 200 by 200, widened by 50 on every side.
                extent.ExpandBy(Math.Max(50, bufferItem.BufferWidth));  //if to close to the buffer, the buffer will not cover the standpolygon
                clip = true;
            }

            if (string.IsNullOrEmpty(filterExpression))
            {
                if (!clip) return bufferItem.FeatureSet.Features.ToList();
                // Without a filter, the feature set's own spatial Select applies the extent; with
                // a filter, the envelope test below does it.
                return bufferItem.FeatureSet.Select(extent).ToList();
            }

            var bufferItems = bufferItem.FeatureSet.SelectByAttribute(filterExpression);
            if (!clip) return bufferItems;
            // This is a coarse envelope test only. The exact distance test happens in the
            // callers.
            return bufferItems.Where(f => extent.Intersects(f.Geometry.EnvelopeInternal)).ToList();
        }

        #region Static support methods

        
        /// <summary>
        /// Unions by buffering a geometry collection of all the features by distance; at 0 the
        /// overlapping parts merge into one geometry. geoms[0] supplies the factory, so an empty
        /// set throws IndexOutOfRangeException.
        /// </summary>
        public static IGeometry UnionUsingBufferOp(IFeatureSet featureSet,double distance = 0)
        {
            IGeometry[] geoms = featureSet.Features.Select(s => s.Geometry).ToArray();
            return geoms[0].Factory.CreateGeometryCollection(geoms).Buffer(distance);
        }

        /// <summary>
        /// Same buffer-based union for a plain list of geometries, which also needs at least one
        /// element.
        /// </summary>
        public static IGeometry UnionUsingBufferOp(IList<IGeometry> geometries, double distance = 0)
        {
            IGeometry[] geoms = geometries.ToArray();
            return geoms[0].Factory.CreateGeometryCollection(geoms).Buffer(distance);
        }

        /// <summary>
        /// Pairwise union in feature order, starting from a copy so the first feature's geometry is
        /// left untouched; the set needs at least one feature.
        /// </summary>
        public static IGeometry UnionUsingStandardMethod(IFeatureSet featureSet)
        {
            var featureList = featureSet.Features;
            IGeometry result = featureSet.Features[0].Geometry.Copy();

            for (int i = 1; i < featureList.Count; i++)
            {
                IFeature feature = featureList[i];
                result = result.Union(feature.Geometry);
            }

            return result;
        }




        #endregion

        /// <summary>
        /// Current process progress value between 0 - 100.
        /// Using during 'long running' OnProgressChanged event.
        /// </summary>
        public double Progress
        {
            get
            {
                // Returns 0 when nothing is counted, avoiding a division by zero. For example,
                // _current 3 of _total 12 gives 25.0.
                return _total != 0 ? 100.0 * _current / _total : 0.0;
            }
        }

        /// <summary>
        /// Raise the OnProgressChanged event
        /// </summary>
        /// <param name="progressPercentage">Progrss value indicating length/progress for the current process</param>
        private void notifyProgessChanged(int progressPercentage)
        {
            // _cancellationPending changes only when a handler is attached; with none, a run
            // cannot be cancelled this way.
            if (OnProgressChanged != null)
            {
                var p = new CustomProgressChangedEventArgs(progressPercentage, "Creating bufferzones...");
                OnProgressChanged(this, p);
                // Every report overwrites the flag, so it reflects only the most recent handler's
                // answer.
                _cancellationPending = p.Cancel;
            }
        }


        /// <summary>
        /// Run handles only Parallell_ver1 and Seriell; the other values make it return null.
        /// </summary>
        public enum BufferCreatorAlt
        {
            Parallell_ver1,
            Seriell,
            CascadeAlgorithm,
            BlueTargetClass
        }
    }
}
