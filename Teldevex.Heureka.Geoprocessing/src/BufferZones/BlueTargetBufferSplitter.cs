/*
 * Splits stand polygons along blue target buffer zones, emitting per stand either the untouched
 * stand, the whole stand as a border zone, or a parent remainder plus one feature per connected
 * piece of buffered area. ExecuteParallell intersects each precision-reduced stand with every
 * buffer whose envelope meets it and keeps polygonal pieces that reach the minimum area and carry
 * a positive class. mergeAdjacentAndSplitToSinglePolygons unions these pieces, splits the union
 * into single parts and gives each part per-class area percentages and a combined class.
 * CreateNewFeatureSet writes everything into a copy of the stand table schema.
 */
using DotSpatial.Data;
using IGeometry = NetTopologySuite.Geometries.Geometry;
using NetTopologySuite.Geometries;
using NetTopologySuite.Precision;
using Teldevex.Heureka.Geoprocessing.Helpers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Teldevex.Heureka.Geoprocessing.BufferZones
{
    /// <summary>
    ///  Class for the spliting of buffer polygons that is also used by BlueTarget
    /// </summary>
    public class BlueTargetBufferSplitter : BufferSplitter
    {
        private bool _mergeAjacentBuffers;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bufferFeatureSet"></param>
        /// <param name="standPolygons"></param>
        /// <param name="keyField"></param>
        /// <param name="minArea"></param>
        /// <param name="mergeAdjacentBuffers"></param>
        public BlueTargetBufferSplitter(IFeatureSet bufferFeatureSet, IFeatureSet standPolygons, string keyField, double minArea = 10, bool mergeAdjacentBuffers = true)
            : base(bufferFeatureSet, standPolygons, keyField, minArea)
        {
            this._mergeAjacentBuffers = mergeAdjacentBuffers;
        }

        protected override IFeatureSet ExecuteParallell()
        {
            // Buffer geometries are snapped to a 0.000001 grid; each stand gets its own reducer on
            // the same model, so stand and buffer coordinates share one grid.
            PrecisionModel pm = new PrecisionModel(1000000);
            GeometryPrecisionReducer gpr = new GeometryPrecisionReducer(pm);

            // Held as double so the progress percentage below is not computed by integer division.
            double stand_count = (double)_standPolygons.Features.Count;
            double loop_count = 0;

            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

            ParallelOptions po = new ParallelOptions();
            po.CancellationToken = cancellationTokenSource.Token;

            IFeatureList stands = _standPolygons.Features;
            ConcurrentBag<TempFeature> newFeatures = new ConcurrentBag<TempFeature>();

            foreach (IFeature stand in stands)
            {
                double original_stand_area = stand.Geometry.Area;

                GeometryPrecisionReducer gpr2 = new GeometryPrecisionReducer(pm);
                IGeometry stand_geom = gpr2.Reduce(stand.Geometry);
                // Candidates come from envelope overlap only, so the intersection below decides
                // real overlap; a null result means no candidates.
                List<IFeature> overlapping_buffers = _bufferFeatureSet.Select(stand.Geometry.EnvelopeInternal.ToExtent());
                List<TempFeature> all_intersected_polyons = new List<TempFeature>();

                if( overlapping_buffers != null)
                {
                    foreach (IFeature buffer in overlapping_buffers)
                    {
                        IGeometry buffer_geom = gpr.Reduce(buffer.Geometry);

                        IGeometry intersection = polygonalIntersection(stand_geom, buffer_geom);
                        if (intersection != null)
                        {
                            // Intersections that reduce to points or lines, such as buffers that
                            // only touch the stand edge, are ignored.
                            if (intersection.OgcGeometryType == OgcGeometryType.Polygon || intersection.OgcGeometryType == OgcGeometryType.MultiPolygon)
                            {
                                // Area is tested before reduction against _minArea, 10 by default,
                                // so tiny slivers never become pieces.
                                if (intersection.Area >= _minArea)
                                {
                                    intersection = gpr2.Reduce(intersection);

                                    try
                                    {
                                        // getBlueClassValue throws on a non-numeric class cell;
                                        // the catch reports it and skips only this buffer, so the
                                        // stand is still processed.
                                        BlueTargetClassEnum blueTargetClass = getBlueClassValue(buffer);

                                        // Buffers with class None or any non-positive value add no
                                        // piece.
                                        if( blueTargetClass > 0)
                                        {
                                            TempFeature tempFeature = new TempFeature(intersection, stand.Fid, stand.DataRow.ItemArray, BufferType.IsBorderZone, intersection.Area, original_stand_area, blueTargetClass );

                                            all_intersected_polyons.Add(tempFeature);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        NotifyError(ex);
                                    }
                                }
                            }
                        }
                    }
                }

                if (all_intersected_polyons.Count == 0)
                {
                    //Add full original geometry
                    TempFeature tempFeature = new TempFeature(stand, BufferType.NotAffected, stand.Geometry.Area, stand.Geometry.Area, null );
                    newFeatures.Add(tempFeature);
                }
                else
                {
                    IGeometry mergeBufferPolygonThisStand;

                    // Besides the split parts, the out parameter returns the union of all pieces,
                    // which is then cut from the stand to get the parent.
                    IList<TempFeature> final_features = mergeAdjacentAndSplitToSinglePolygons(all_intersected_polyons, out mergeBufferPolygonThisStand);

                    //Difference with original geometry to get the "parent" part
                    IGeometry mergeBufferPolygonThisStandReduced = gpr2.Reduce(mergeBufferPolygonThisStand);
                    IGeometry dif = stand_geom.Difference(mergeBufferPolygonThisStandReduced);

                    //if there is noting left of the area of this stand then add the original stand as IsBorderZone
                    if (Math.Abs(mergeBufferPolygonThisStandReduced.Area - stand_geom.Area) < 0.000001)
                    {
                        TempFeature tempFeature = new TempFeature(stand, BufferType.IsBorderZone, stand.Geometry.Area, stand.Geometry.Area, null);
                        newFeatures.Add(tempFeature);
                    }
                    else
                    {
                        //Add parent
                        TempFeature tempFeature = new TempFeature(dif, stand.Fid, stand.DataRow.ItemArray, BufferType.ParentToBorderZone, dif.Area, original_stand_area, null);
                        newFeatures.Add(tempFeature);

                        //Add the polygons for blue targets
                        foreach(TempFeature f in final_features)
                        {
                            newFeatures.Add(f);
                        }
                    }
                }

                loop_count++;

                // Example: after the 3rd of 8 stands, 100 × 3 / 8 = 37.5, reported as 37.
                NotifyProgessChanged((int)(100.0 * loop_count / stand_count));
            }

            // A ConcurrentBag does not keep insertion order, so output features need not follow
            // stand order.
            IFeatureSet resultFs = CreateNewFeatureSet(newFeatures);
            // Called only after CreateNewFeatureSet has cloned the stand table that the output
            // schema is built from.
            removeTempCol(_standPolygons);

            return resultFs;
        }

        private BlueTargetClassEnum getBlueClassValue(IFeature bf)
        {
            // A blank or whitespace cell means class None, while a non-numeric cell makes
            // int.Parse throw FormatException, which the caller catches.
            if (!string.IsNullOrWhiteSpace(bf.DataRow[BLUETARGETCLASS_FIELD_NAME].ToString()))
            {
                return (BlueTargetClassEnum)int.Parse(bf.DataRow[BLUETARGETCLASS_FIELD_NAME].ToString());
            }

            return BlueTargetClassEnum.None;
        }

        private BlueTargetClassEnum getCommonBlueClass(IDictionary<BlueTargetClassEnum, double> blueTargetClassAreas)
        {
            return getCommonBlueClass2(blueTargetClassAreas);
        }

        /// <summary>
        /// Combines every class whose area exceeds 10% of the total into one flags value. Example:
        /// areas A 50, B 45, C 5 (total 100) give A|B. The dictionary must have a key for every
        /// non-None value, as CreateBlueClassAreaDict builds it, or the indexer throws.
        /// </summary>
        private BlueTargetClassEnum getCommonBlueClass2(IDictionary<BlueTargetClassEnum, double> blueTargetClassAreas)
        {
            double totalArea = blueTargetClassAreas.Values.Sum();
            BlueTargetClassEnum bc = BlueTargetClassEnum.None;
            foreach (BlueTargetClassEnum etype in Enum.GetValues(typeof(BlueTargetClassEnum)))
            {
                if (etype == BlueTargetClassEnum.None)
                    continue;

                // The test is strictly greater, and when the total is zero no class passes, so the
                // result stays None.
                if (blueTargetClassAreas[etype] > 0.1 * totalArea)
                {
                    if (bc == BlueTargetClassEnum.None)
                        bc = etype;
                    else
                        bc |= etype;
                }
            }
            return bc;
        }

        private IList<TempFeature> mergeAdjacentAndSplitToSinglePolygons(IList<TempFeature> tempFeatures, out IGeometry mergeBufferPolygonThisStand)
        {
            // A single piece keeps its geometry as is, even if it has several parts, and gets 100%
            // for its own class.
            if (tempFeatures.Count == 1)
            {
                BlueTargetClassEnum bc = tempFeatures[0].BlueTargetClass.Value;
                tempFeatures[0].BlueClassAreaProp[bc] = 100;
                mergeBufferPolygonThisStand = tempFeatures[0].Geometry;
                return tempFeatures;
            }

            List<TempFeature> newlist = new List<TempFeature>();

            mergeBufferPolygonThisStand = tempFeatures.Count > 1 ? tempFeatures.Select(s => s.Geometry).ToArray().NTSUnion() : tempFeatures[0].Geometry;

            // The first piece supplies the parent Fid, attributes, buffer type and original area
            // for every part; only the class is recomputed per part.
            TempFeature sample = tempFeatures[0];
            int max_loop = mergeBufferPolygonThisStand.NumGeometries;

            for (int i=0; i < max_loop; i++)
            {
                IGeometry g = mergeBufferPolygonThisStand.GetGeometryN(i);
                TempFeature f = new TempFeature(g, sample.ParentFid, sample.ItemArray, sample.BufferType, g.Area, sample.OriginalArea, sample.BlueTargetClass);

                foreach (TempFeature originalTemp in tempFeatures)
                {
                    // Each original piece's overlap with this part is added to its class, so
                    // overlapping pieces of the same class are counted more than once.
                    IGeometry intersection = originalTemp.Geometry.Intersection(g);
                    if (intersection != null)
                    {
                        double  ia = intersection.Area;
                        if( ia > 0)
                            f.BlueClassAreaProp[originalTemp.BlueTargetClass.Value] += ia;
                    }
                }

                f.BlueTargetClass = getCommonBlueClass(f.BlueClassAreaProp);

                double total = f.BlueClassAreaProp.Values.Sum();

                // The keys are copied first so the dictionary is not modified while its own key
                // collection is being enumerated.
                foreach( BlueTargetClassEnum k in f.BlueClassAreaProp.Keys.ToList())
                {
                    // Percentages are rounded to whole numbers and may not sum to 100; three equal
                    // classes give 33 each, 99 in all.
                    f.BlueClassAreaProp[k] = Math.Round( f.BlueClassAreaProp[k] / total * 100 , 0);
                }

                newlist.Add(f);
            }

            return newlist;
        }

        /// <summary>
        /// Builds one zero-area entry per non-None class, the full key set that getCommonBlueClass2
        /// indexes.
        /// </summary>
        public static IDictionary<BlueTargetClassEnum, double> CreateBlueClassAreaDict()
        {
            Dictionary<BlueTargetClassEnum, double> d = new Dictionary<BlueTargetClassEnum, double>();

            foreach( BlueTargetClassEnum v in Enum.GetValues(typeof(BlueTargetClassEnum)))
            {
                if (v == BlueTargetClassEnum.None)
                    continue;

                d.Add(v, 0);
            }

            return d;
        }

        protected override IFeatureSet CreateNewFeatureSet(ConcurrentBag<TempFeature> newFeatures2)
        {
            FeatureSet fs = new FeatureSet()
            {
                // Copy the projection from the original to the new feature
                Projection = _standPolygons.Projection,
                FeatureType = _standPolygons.FeatureType
            };

            // The output starts from a copy of the stand table; each column retyped below must
            // already exist there, since a missing name makes the indexer return null.
            fs.DataTable = _standPolygons.DataTable.CloneDataTable();
            fs.DataTable.Columns[_keyField].DataType = typeof(string); // avdelnings-id must be string
            fs.DataTable.Columns[OBJECTID_FIELD_NAME].DataType = typeof(int);
            fs.DataTable.Columns[PROP_ORIGINAL_AREA_FIELD_NAME].DataType = typeof(double);
            fs.DataTable.Columns[BUFFERTYPE_FIELD_NAME].DataType = typeof(int);
            fs.DataTable.Columns[BLUETARGETCLASS_FIELD_NAME].DataType = typeof(int);

            foreach (TempFeature newFeature in newFeatures2)
            {
                addTempFeatureToFeatureSet(newFeature, fs);
            }

            return fs;
        }
    }
}
