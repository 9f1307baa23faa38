/*
 * Lists the distinct groups of polygons that can be grown from each polygon by adding, one at a
 * time, a neighbour that shares at least MinBorderLength of border. A group stops growing once its
 * size reaches MaxClusterSize, and it is not extended with a neighbour that would push the
 * combined area over MaxArea. Generate clears the results and starts a depth-first expansion from
 * each polygon in key order. generateClusters records each set once and recurses on one-neighbour
 * extensions of it. Clusters uses its keys as a set, relying on PolygonSet equality and hashing by
 * membership, so a group reached in different orders is stored once.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape
{
    public class HarvestClusterGenerator
    {
        #region Fields

        SortedDictionary<int, Polygon> _polygons;
        /// <summary>
        /// Only the keys matter; every value stored is null, and membership stops a set from being
        /// expanded twice.
        /// </summary>
        Dictionary<PolygonSet, object> _clusters;

        /// <summary>
        /// All three limits default to zero: with MaxClusterSize 0 only single polygons are
        /// recorded, and with MaxArea 0 no polygon of positive area can join a group.
        /// </summary>
        double _maxArea;
        int _minBorderLength;
        int _maxClusterSize;

        /// <summary>
        /// Set to false while Generate runs and left false if the handler cancels the run.
        /// </summary>
        bool _completed;

        #endregion

        #region Constructor

        public HarvestClusterGenerator()
        {
            _completed = true;
            _polygons = new SortedDictionary<int, Polygon>();
            _clusters = new Dictionary<PolygonSet, object>();
        }

        public HarvestClusterGenerator(SortedDictionary<int, Polygon> polygons)
        {
            _completed = true;
            _polygons = polygons;
            _clusters = new Dictionary<PolygonSet, object>();
        }

        #endregion

        #region Properties

        public Dictionary<PolygonSet, object> Clusters
        {
            get { return _clusters; }
        }
        public SortedDictionary<int, Polygon> Polygons
        {
            get { return _polygons; }
            set { _polygons = value; }
        }

        public double MaxArea
        {
            get { return _maxArea; }
            set { _maxArea = value; }
        }
        public int MinBorderLength
        {
            get { return _minBorderLength; }
            set { _minBorderLength = value; }
        }
        public int MaxClusterSize
        {
            get { return _maxClusterSize; }
            set { _maxClusterSize = value; }
        }

        public bool Completed
        {
            get { return _completed; }
        }

        #endregion

        #region Methods

        public void Generate()
        {
            Generate(null);
        }
        public void Generate(CancelEventHandler cancelEventHandler)
        {
            _completed = false;
            // A new dictionary is made on each run, so a Clusters reference taken earlier keeps
            // the earlier results.
            _clusters = new Dictionary<PolygonSet, object>();
            foreach (Polygon polygon in _polygons.Values)
            {
                generateClusters(polygon, new PolygonSet(polygon));
                if (cancelEventHandler != null)
                {
                    CancelEventArgs e = new CancelEventArgs();
                    // The handler is only consulted between starting polygons, not inside the
                    // recursion, so one long expansion cannot be interrupted.
                    cancelEventHandler(this, e);

                    if (e.Cancel)
                    {
                        // Clusters found so far stay in Clusters, and Completed stays false.
                        return;
                    }
                }
            }
            _completed = true;
        }
        private void generateClusters(Polygon p, PolygonSet clstr)
        {
            // A set already present was already expanded from, so skipping it prunes repeated work
            // when the same group is reached by different paths.
            if (!_clusters.ContainsKey(clstr))
            {
                _clusters.Add(clstr, null);

                // The set is recorded before this check, so with MaxClusterSize 3 a three-polygon
                // set is kept but never extended to four.
                if (clstr.Count >= _maxClusterSize)
                    return;

                // Extension is tried from every member, not only from p, so a cluster can grow
                // next to any polygon it already contains.
                foreach (Polygon polygon in clstr)
                {
                    foreach (KeyValuePair<Polygon, int> kvp in polygon.Neighbours)
                    {
                        Polygon n = kvp.Key;
                        if (kvp.Value >= _minBorderLength)
                        {
                            // A copy is extended so that clstr stays unchanged for the remaining
                            // neighbours in these loops.
                            PolygonSet neighbourSet = new PolygonSet(clstr);

                            // Add returns false when n is already a member, which skips neighbours
                            // that lie inside the cluster.
                            if (neighbourSet.Add(n))
                            {
                                // The area is checked after adding: with MaxArea 10, a set of area
                                // 6 plus a neighbour of area 5 gives 11 and is dropped.
                                if (neighbourSet.TotalArea <= _maxArea)
                                {
                                    generateClusters(n, neighbourSet);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
