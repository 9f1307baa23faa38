/*
 * Cuts each stand polygon along one buffer polygon and returns a new feature set in which every
 * stand is either kept whole or split into a piece inside the buffer and a piece outside it. Each
 * piece is tagged with a BufferType and the share of the stand's original area that it covers.
 * Execute adds working attribute columns to the stand set. ExecuteParallell then turns stands into
 * TempFeature pieces in parallel, and CreateNewFeatureSet groups the pieces by name, merges
 * duplicates and writes the attributes. The working columns are then removed from the input set,
 * and a progress handler can stop the loop by setting Cancel.
 */
#region

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using DotSpatial.Data;
using NetTopologySuite.Geometries;
using IGeometry = NetTopologySuite.Geometries.Geometry;
using NetTopologySuite.Precision;
using NetTopologySuite.Simplify;

using Teldevex.Heureka.BaseLayer.GIS;
using Teldevex.Heureka.Geoprocessing.Helpers;

#endregion

namespace Teldevex.Heureka.Geoprocessing.BufferZones
{
    /// <summary>
    /// ExecuteParallell and CreateNewFeatureSet are virtual, so a subclass can replace the split or
    /// the output building while reusing the column bookkeeping held in _tempColumns.
    /// </summary>
    public class BufferSplitter
    {
        // Static fields
        public const string PROP_ORIGINAL_AREA_FIELD_NAME = "PropOrigArea";
        /// <summary>
        /// Working column names; each is added to the stand table only when absent, and is then
        /// recorded in _tempColumns for later removal.
        /// </summary>
        public const string BUFFERTYPE_FIELD_NAME = "Edgezone";
        public const string OBJECTID_FIELD_NAME = "OID";
        public const string BLUETARGETCLASS_FIELD_NAME = "BlueClass";
        public const string PROP_VO_FIELD_NAME = "PropVO";
        public const string PROP_VS_FIELD_NAME = "PropVS";
        public const string PROP_VF_FIELD_NAME = "PropVF";
        public const string PROP_VG_FIELD_NAME = "PropVG";

        // Events
        public event EventHandler<CustomProgressChangedEventArgs> OnProgressChanged;

        /// <summary>
        /// When no handler is attached, NotifyError throws instead of reporting.
        /// </summary>
        public event EventHandler<ErrorEventArgs> OnError;

        // Fields
        protected readonly IFeatureSet _bufferFeatureSet;
        /// <summary>
        /// Not readonly because the stand table is changed during a run: working columns are added
        /// and then removed again.
        /// </summary>
        protected IFeatureSet _standPolygons;
        protected readonly string _keyField;
        protected double _minArea;
        /// <summary>
        /// Written by NotifyProgessChanged, which runs on the loop's worker threads, and read by
        /// the loop to decide whether to stop.
        /// </summary>
        protected bool _cancellationPending;
        /// <summary>
        /// Holds only the columns this instance added, so removeTempCol leaves columns that already
        /// existed in place.
        /// </summary>
        protected IList<string> _tempColumns = new List<string>();

        // Constructor
        public BufferSplitter(
            IFeatureSet bufferFeatureSet,
            IFeatureSet standPolygons,
            string keyField,
            double minArea = 10.0d)
        {
            _bufferFeatureSet = bufferFeatureSet;
            _standPolygons = standPolygons;
            // The output feature set takes this projection in CreateNewFeatureSet, so the
            // authority code is updated once here.
            _standPolygons.Projection.UpdateAuthorityCodeForKnowCoordinateSystem();
            _keyField = keyField;
            // Compared with NTS Area values, so the value is in squared units of the stand
            // projection.
            _minArea = minArea;
        }

        /// <summary>
        ///     Executes a split on Stand polygons and Buffer zone to get those stand parts represent the buffer zone.
        /// </summary>
        /// <returns></returns>
        public IFeatureSet Execute()
        {
            if (_standPolygons == null)
            {
                throw new Exception("Stand feature set is null");
            }
            // The columns must exist before the split, because CreateNewFeatureSet clones the
            // stand table's schema, including these columns, for the output.
            addTempColsToStandFeatureSet(_standPolygons, _keyField);
            return ExecuteParallell();
        }

        protected virtual IFeatureSet ExecuteParallell()
        {
            if (_standPolygons == null)
            {
                throw new Exception("Stand feature set is null");
            }
            // When reached through Execute the columns already exist, so this call adds nothing
            // and _tempColumns keeps the first call's entries.
            addTempColsToStandFeatureSet(_standPolygons, _keyField);
            // A fixed precision model with scale 1000000 rounds coordinates to multiples of
            // 0.000001, for example 12.3456789 to 12.345679, so that stand and buffer are overlaid
            // on the same grid.
            var pm = new NetTopologySuite.Geometries.PrecisionModel(1000000);
            var reducer = new GeometryPrecisionReducer(pm);
            // Held as a double so that the progress division below is done in floating point.
            double totalWork = _standPolygons.Features.Count;
            int currentWork = 0;

            // Only the first buffer feature is used. LINQ First throws InvalidOperationException
            // when the buffer set is empty.
            IFeature bufferFeature = _bufferFeatureSet.Features.First();
            IGeometry bufferNtsGeom = reducer.Reduce(bufferFeature.Geometry);
            var cancellationTokenSource = new CancellationTokenSource();
            var po = new ParallelOptions();
            po.CancellationToken = cancellationTokenSource.Token;

            IFeatureList standFeatures = _standPolygons.Features;

            // A ConcurrentBag because the loop body runs on several threads; the order of the
            // pieces is not the order of the input stands.
            var newFeatures = new ConcurrentBag<TempFeature>();

            System.Threading.Tasks.Parallel.ForEach(standFeatures, po, (f, loopState2) =>
            {
                // Taken from the unreduced geometry, so every proportion is relative to the source
                // area.
                double originalArea = f.Geometry.Area;
                // Each iteration builds its own reducer instead of sharing the one created above
                // across threads.
                var partGeom = new GeometryPrecisionReducer(pm).Reduce(f.Geometry);

                IGeometry intersectionGeom = polygonalIntersection(partGeom, bufferNtsGeom);
                // A stand counts as touched only if the intersection is polygonal and at least
                // _minArea; for example, with minArea 10, an intersection of 4 leaves the whole
                // stand NotAffected.
                if (intersectionGeom != null && (intersectionGeom.OgcGeometryType == OgcGeometryType.Polygon ||
                                                 intersectionGeom.OgcGeometryType == OgcGeometryType.MultiPolygon) &&
                    intersectionGeom.Area >= _minArea)
                {
                    try
                    {
                        var differenceGeom = partGeom.Difference(bufferNtsGeom);
                        // The stand is split only when the outside part exceeds _minArea. With
                        // minArea 10, a stand of 100 with intersection 60 and difference 40 yields
                        // two pieces with proportions 0.6 and 0.4, while intersection 95 and
                        // difference 5 yields one IsBorderZone piece with proportion 1.0.
                        if (differenceGeom.Area > _minArea)
                        {
                            // Both pieces carry the same parent Fid and source attributes; their
                            // different BufferType keeps their names distinct when grouping.
                            var intersectionPiece = new TempFeature(
                                intersectionGeom,
                                f.Fid,
                                f.DataRow.ItemArray,
                                BufferType.IsBorderZone,
                                intersectionGeom.Area,
                                originalArea);
                            newFeatures.Add(intersectionPiece);
                            var differencePiece = new TempFeature(
                                differenceGeom,
                                f.Fid,
                                f.DataRow.ItemArray,
                                BufferType.ParentToBorderZone,
                                differenceGeom.Area,
                                originalArea);
                            newFeatures.Add(differencePiece);
                        }
                        else
                        {
                            // The outside sliver is too small, so the whole stand, with its
                            // original unreduced geometry, becomes a single border-zone piece.
                            var newTempFeaFeature = new TempFeature(
                                f,
                                BufferType.IsBorderZone,
                                f.Geometry.Area,
                                f.Geometry.Area);
                            newFeatures.Add(newTempFeaFeature);
                        }
                    }
                    catch (Exception ex)
                    {
                        // With an OnError handler attached this stand yields no piece. Without
                        // one, NotifyError throws and Parallel.ForEach surfaces the exception as
                        // an AggregateException.
                        NotifyError(ex);
                    }
                }
                else
                {
                    // Original
                    var otherPiece = new TempFeature(f, BufferType.NotAffected, f.Geometry.Area, f.Geometry.Area);
                    newFeatures.Add(otherPiece);
                }
                // currentWork is incremented atomically across parallel iterations.
                int doneWork = Interlocked.Increment(ref currentWork);
                // For example, 3 of 8 stands done gives 37.5, cast to 37. Handlers are called on
                // the worker threads.
                NotifyProgessChanged((int)(100 * doneWork / totalWork));
                if (po.CancellationToken.IsCancellationRequested || _cancellationPending)
                {
                    // Stop starts no new iterations but lets running ones finish; the output is
                    // still built from the pieces collected so far.
                    loopState2.Stop();
                }
                return;
            });

            // The output is built before the working columns are removed, so the cloned table
            // keeps them while the input stand set loses them.
            IFeatureSet newFeatureSet = CreateNewFeatureSet(newFeatures);
            removeTempCol(_standPolygons);
            return newFeatureSet;
        }

        private void addTempColsToStandFeatureSet(IFeatureSet featureSet, string keyField)
        {
            if (!featureSet.DataTable.Columns.Contains(BUFFERTYPE_FIELD_NAME))
            {
                featureSet.DataTable.Columns.Add(new DataColumn(BUFFERTYPE_FIELD_NAME, typeof(int)));
                _tempColumns.Add(BUFFERTYPE_FIELD_NAME);
            }
            if (!featureSet.DataTable.Columns.Contains(PROP_ORIGINAL_AREA_FIELD_NAME))
            {
                featureSet.DataTable.Columns.Add(new DataColumn(PROP_ORIGINAL_AREA_FIELD_NAME, typeof(double)));
                _tempColumns.Add(PROP_ORIGINAL_AREA_FIELD_NAME);
            }
            if (!featureSet.DataTable.Columns.Contains(OBJECTID_FIELD_NAME))
            {
                featureSet.DataTable.Columns.Add(new DataColumn(OBJECTID_FIELD_NAME, typeof(int)));
                _tempColumns.Add(OBJECTID_FIELD_NAME);
            }
            if (!featureSet.DataTable.Columns.Contains(BLUETARGETCLASS_FIELD_NAME))
            {
                featureSet.DataTable.Columns.Add(new DataColumn(BLUETARGETCLASS_FIELD_NAME, typeof(int)));
                _tempColumns.Add(BLUETARGETCLASS_FIELD_NAME);
            }
            if (!featureSet.DataTable.Columns.Contains(PROP_VO_FIELD_NAME))
            {
                featureSet.DataTable.Columns.Add(new DataColumn(PROP_VO_FIELD_NAME, typeof(int)));
                _tempColumns.Add(PROP_VO_FIELD_NAME);
            }
            if (!featureSet.DataTable.Columns.Contains(PROP_VS_FIELD_NAME))
            {
                featureSet.DataTable.Columns.Add(new DataColumn(PROP_VS_FIELD_NAME, typeof(int)));
                _tempColumns.Add(PROP_VS_FIELD_NAME);
            }
            if (!featureSet.DataTable.Columns.Contains(PROP_VF_FIELD_NAME))
            {
                featureSet.DataTable.Columns.Add(new DataColumn(PROP_VF_FIELD_NAME, typeof(int)));
                _tempColumns.Add(PROP_VF_FIELD_NAME);
            }
            if (!featureSet.DataTable.Columns.Contains(PROP_VG_FIELD_NAME))
            {
                featureSet.DataTable.Columns.Add(new DataColumn(PROP_VG_FIELD_NAME, typeof(int)));
                _tempColumns.Add(PROP_VG_FIELD_NAME);
            }
        }

        /// <summary>
        /// Removes only the columns recorded by addTempColsToStandFeatureSet, then clears the list
        /// so that a second call removes nothing.
        /// </summary>
        protected void removeTempCol(IFeatureSet featureSet)
        {
            foreach (string columnName in _tempColumns)
            {
                featureSet.DataTable.Columns.Remove(columnName);
            }
            _tempColumns.Clear();
        }

        /// <summary>
        /// Clones the stand table's schema, including the working columns, and forces their data
        /// types. It groups pieces by Name, so that pieces with the same name become a single
        /// output feature.
        /// </summary>
        protected virtual IFeatureSet CreateNewFeatureSet(ConcurrentBag<TempFeature> newFeatures2)
        {
            var retFeatureSet = new FeatureSet
                {
                    Projection = _standPolygons.Projection,
                    FeatureType = _standPolygons.FeatureType
                };
            retFeatureSet.DataTable = _standPolygons.DataTable.CloneDataTable();
            // The key column is forced to string. The DataColumnCollection indexer returns null
            // for an unknown name, so a missing _keyField fails here.
            retFeatureSet.DataTable.Columns[_keyField].DataType = typeof(string);
            retFeatureSet.DataTable.Columns[OBJECTID_FIELD_NAME].DataType = typeof(int);
            retFeatureSet.DataTable.Columns[PROP_ORIGINAL_AREA_FIELD_NAME].DataType = typeof(double);
            retFeatureSet.DataTable.Columns[BUFFERTYPE_FIELD_NAME].DataType = typeof(int);
            retFeatureSet.DataTable.Columns[BLUETARGETCLASS_FIELD_NAME].DataType = typeof(int);
            retFeatureSet.DataTable.Columns[PROP_VO_FIELD_NAME].DataType = typeof(int);
            retFeatureSet.DataTable.Columns[PROP_VS_FIELD_NAME].DataType = typeof(int);
            retFeatureSet.DataTable.Columns[PROP_VF_FIELD_NAME].DataType = typeof(int);
            retFeatureSet.DataTable.Columns[PROP_VG_FIELD_NAME].DataType = typeof(int);

            //Evaluate parts
            var nameDict = new Dictionary<string, IList<TempFeature>>();
            foreach (var item in newFeatures2)
            {
                if (nameDict.ContainsKey(item.Name))
                {
                    nameDict[item.Name].Add(item);
                }
                else
                {
                    nameDict.Add(item.Name, new List<TempFeature> { item });
                }
            }
            foreach (KeyValuePair<string, IList<TempFeature>> keyValuePair in nameDict)
            {
                // Merge is called on the first item of a group, which changes that item and
                // returns it. For example, pieces with part areas 30 and 20 give one feature with
                // PartArea 50.
                TempFeature feature = keyValuePair.Value.Count > 1
                                          ? keyValuePair.Value[0].Merge(keyValuePair.Value)
                                          : keyValuePair.Value[0];
                // Neither the bag nor the dictionary has a defined order, so the output order, and
                // with it the Fid and OID values, is not tied to the input order.
                addTempFeatureToFeatureSet(feature, retFeatureSet);
            }
            return retFeatureSet;
        }

        protected void addTempFeatureToFeatureSet(TempFeature item, IFeatureSet newFeatureSet)
        {
            IFeature addedFeature = item.CreateFeature();
            newFeatureSet.Features.Add(addedFeature);
            // The source values are copied first; the working columns are then overwritten, so
            // values from the source row in those columns do not survive.
            addedFeature.DataRow.ItemArray = item.ItemArray;
            addedFeature.DataRow[BUFFERTYPE_FIELD_NAME] = (int)item.BufferType;
            addedFeature.DataRow[PROP_ORIGINAL_AREA_FIELD_NAME] = item.PropOfOrignalArea;
            // OID receives the Fid the feature has after it is added to the set.
            addedFeature.DataRow[OBJECTID_FIELD_NAME] = addedFeature.Fid;
            addedFeature.DataRow[BLUETARGETCLASS_FIELD_NAME] = (int)(item.BlueTargetClass ?? BlueTargetClassEnum.None);
            // The dictionary indexer throws KeyNotFoundException if a class is absent, and the int
            // cast truncates the fraction, for example 2.9 to 2.
            addedFeature.DataRow[PROP_VO_FIELD_NAME] = (int)item.BlueClassAreaProp[BlueTargetClassEnum.VO];
            addedFeature.DataRow[PROP_VS_FIELD_NAME] = (int)item.BlueClassAreaProp[BlueTargetClassEnum.VS];
            addedFeature.DataRow[PROP_VF_FIELD_NAME] = (int)item.BlueClassAreaProp[BlueTargetClassEnum.VF];
            addedFeature.DataRow[PROP_VG_FIELD_NAME] = (int)item.BlueClassAreaProp[BlueTargetClassEnum.VG];
        }

        /// <summary>
        /// Intersection of a and b. A GeometryCollection result is turned into polygons with a
        /// zero-distance buffer, which drops its point and line parts.
        /// </summary>
        protected static IGeometry polygonalIntersection(IGeometry a, IGeometry b)
        {
            IGeometry intersection = a.Intersection(b);
            if (intersection != null && intersection.OgcGeometryType == OgcGeometryType.GeometryCollection)
            {
                // A result that is not a collection, such as a LineString where the shapes only
                // touch, is returned unchanged, so callers still check the type.
                intersection = intersection.Buffer(0);
            }
            return intersection;
        }

        /// <summary>
        /// Only the message is carried into the thrown exception; the original type and stack trace
        /// are not.
        /// </summary>
        protected void NotifyError(Exception ex)
        {
            if (OnError != null)
            {
                OnError(this, new ErrorEventArgs(ex));
                return;
            }

            //Error event not registered - rethrow
            throw new Exception(ex.Message);
        }

        protected void NotifyProgessChanged(int progressPercentage)
        {
            if (OnProgressChanged != null)
            {
                var progessEvent = new CustomProgressChangedEventArgs(progressPercentage, "Clipping...");
                OnProgressChanged(this, progessEvent);
                // Overwritten with each event's Cancel, so a later event whose handler leaves
                // Cancel false clears a request made earlier; without a handler the flag is
                // untouched.
                _cancellationPending = progessEvent.Cancel;
            }
        }

        /// <summary>
        /// One output piece: its geometry, parent Fid, copied attribute values, classification and
        /// the areas used for its proportion.
        /// </summary>
        protected class TempFeature
        {
            #region Constructors

            public TempFeature(
                IFeature feature,
                BufferType bufferType,
                double partArea,
                double originalArea,
                BlueTargetClassEnum? blueTargetClass = null)
                : this(
                    feature.Geometry,
                    feature.Fid,
                    feature.DataRow.ItemArray,
                    bufferType,
                    partArea,
                    originalArea,
                    blueTargetClass)
            {
            }

            public TempFeature(
                IGeometry geometry,
                int parentFid,
                object[] sourceItemArray,
                BufferType bufferType,
                double partArea,
                double originalArea,
                BlueTargetClassEnum? blueTargetClass = null)
            {
                OriginalArea = originalArea;
                Geometry = geometry.Factory.CreateGeometry(geometry);
                ParentFid = parentFid;
                BufferType = bufferType;
                BlueTargetClass = blueTargetClass;
                PartArea = partArea;
                // A new array, so changes to the piece's values do not alter the source row's
                // array; the elements themselves are shared references.
                ItemArray = new object[sourceItemArray.Length];
                for (int i = 0; i < sourceItemArray.Length; i++)
                {
                    ItemArray[i] = sourceItemArray[i];
                }
                // For example, Fid 12, IsBorderZone and no blue class give
                // "12_Buff_IsBorderZone_Blue_None". Pieces with equal names are merged in
                // CreateNewFeatureSet.
                Name = ParentFid + "_Buff_" + BufferType + "_Blue_" +
                       (BlueTargetClass ?? BlueTargetClassEnum.None);
                // addTempFeatureToFeatureSet reads the VO, VS, VF and VG entries of this
                // dictionary.
                BlueClassAreaProp = BlueTargetBufferSplitter.CreateBlueClassAreaDict();
            }

            #endregion

            public double OriginalArea { get; }

            #region Properties

            public IGeometry Geometry { get; set; }

            public int ParentFid { get; set; }

            public BufferType BufferType { get; set; }

            public BlueTargetClassEnum? BlueTargetClass { get; set; }

            public double PartArea { get; set; }

            public object[] ItemArray { get; set; }

            public double PropOfOrignalArea
            {
                // For example, 25 / 100 gives 0.25. Because this is a double division, an
                // OriginalArea of 0 yields infinity or NaN instead of throwing.
                get { return PartArea / OriginalArea; }
            }

            public string Name { get; }

            public IFeature CreateFeature()
            {
                // The feature gets only the geometry; its attributes are filled by
                // addTempFeatureToFeatureSet after it is added to a set.
                return new Feature(Geometry);
            }

            public IDictionary<BlueTargetClassEnum, double> BlueClassAreaProp { get; set; }

            #endregion

            #region public methods

            public TempFeature Merge(IList<TempFeature> features)
            {
                // The union is made with a zero-distance buffer. PartArea then becomes the sum of
                // the part areas of all items. Overlapping inputs are therefore counted twice.
                Geometry = BufferCreator
                    .UnionUsingBufferOp(features.Select(s => s.Geometry).ToList(), 0);
                PartArea = features.Sum(f => f.PartArea);
                // Only Geometry and PartArea change; BufferType, ItemArray, OriginalArea and Name
                // stay those of this instance.
                return this;
            }

            #endregion
        }
    }
}
