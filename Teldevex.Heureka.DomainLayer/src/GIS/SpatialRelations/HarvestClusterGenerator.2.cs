/*
 * Enumerates harvest clusters: connected sets of polygons grown from each polygon through
 * neighbours that share at least MinBorderLength of border. A set stops growing once it reaches
 * MaxClusterSize members, and no neighbour is added that would push its total area over MaxArea.
 * Generate seeds a depth-first search from every polygon in Index order and collects each distinct
 * set as a key of Clusters.
 */
namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations {
    using System.Collections.Generic;
    using System.ComponentModel;

    using Teldevex.Heureka.DomainLayer.GIS.Data;

    public class HarvestClusterGenerator { // 150416
        private SortedDictionary<int, Polygon> _polygons;
        /// <summary>
        /// Used as a set: every value is null, and a key already present stops the search from that
        /// set.
        /// </summary>
        private Dictionary<PolygonSet, object> _clusters;
        private double _maxArea;
        private int _minBorderLength;
        private int _maxClusterSize;
        private bool _completed;

        public HarvestClusterGenerator() {
            _completed = true;
            _polygons = new SortedDictionary<int, Polygon>();
            _clusters = new Dictionary<PolygonSet, object>();
        }
        
        public HarvestClusterGenerator(SortedDictionary<int, Polygon> polygons) {
            _completed = true;
            _polygons = polygons;
            _clusters = new Dictionary<PolygonSet, object>();
        }

        public Dictionary<PolygonSet, object> Clusters { get { return _clusters; } }

        public SortedDictionary<int, Polygon> Polygons {
            get { return _polygons; }
            set {_polygons = value;}
        }
        public double MaxArea { get { return _maxArea; } set { _maxArea = value; } }

        public int MinBorderLength { get { return _minBorderLength; } set { _minBorderLength = value; } }

        public int MaxClusterSize { get { return _maxClusterSize; } set { _maxClusterSize = value; } }

        public bool Completed { get { return _completed; } }

        public void Generate() {
            Generate(null);
        }

        public void Generate(CancelEventHandler cancelEventHandler) {
            _completed = false;
            // Replacing the dictionary discards clusters from an earlier run; if the handler
            // cancels, Completed stays false and the partial results remain.
            _clusters = new Dictionary<PolygonSet, object> ();
            foreach (Polygon polygon in _polygons.Values) {
                generateClusters(polygon, new PolygonSet(new Polygon[] { polygon }));
                if (cancelEventHandler != null) {
                    CancelEventArgs e = new CancelEventArgs();
                    cancelEventHandler(this, e);
                    if (e.Cancel)
                        return;
                }
            }
            _completed = true;
        }

        private void generateClusters(Polygon p, PolygonSet clstr) {
            if (!_clusters.ContainsKey(clstr)) {
                // The seed set is recorded without an area check, so a single polygon larger than
                // MaxArea still appears as a cluster.
                _clusters.Add(clstr, null);
                // The size check comes after recording, so sets of exactly MaxClusterSize are kept
                // but not grown; with MaxClusterSize 2 the result holds only single polygons and
                // pairs.
                if (clstr.Count >= _maxClusterSize) {
                    return;
                }
                foreach (Polygon member in clstr) {
                    foreach (KeyValuePair<Polygon, int> neighbourInfo in member.Neighbours) {
                        Polygon neighbour = neighbourInfo.Key;
                        if (neighbourInfo.Value >= _minBorderLength) {
                            // If there is enough borderlength
                            // Try adding the neighbour, check that it was succesfully added
                            // and check that the total area is still not too high.
                            PolygonSet nClstr = new PolygonSet(clstr);
                            // nClstr is a separate set built from clstr, so adding this neighbour
                            // leaves clstr unchanged for the next neighbour tried.
                            if (nClstr.Add(neighbour) && nClstr.TotalArea <= _maxArea) {
                                generateClusters(neighbour, nClstr);
                            }
                        }
                    }
                }
            }
        }
    }
}
