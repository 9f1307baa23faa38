/*
 * Enumerates every connected group that can be grown from each seed polygon by repeatedly adding a
 * neighbour of any member. A neighbour joins only if its shared border is at least
 * MinBorderLength, the total area stays within MaxArea and the group has not yet reached
 * MaxClusterSize. Groups are kept as dictionary keys, so a group reached from several seeds or in
 * several orders is stored once, under PolygonSet's own equality.
 */
namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Teldevex.Heureka.DomainLayer.GIS.Data;
    public class HarvestClusterGenerator
    {
        private SortedDictionary<int, Polygon> _polygons;
        /// <summary>
        /// Used as a set: the keys are the clusters and the values are always null.
        /// </summary>
        private Dictionary<PolygonSet, Object> _clusters;
        private double _maxArea;
        private int _minBorderLength;
        private int _maxClusterSize;
        private bool _completed;

        public HarvestClusterGenerator()
        {
            this._completed = true;
            this._polygons = new SortedDictionary<int, Polygon>();
            this._clusters = new Dictionary<PolygonSet, Object>();
        }

        public HarvestClusterGenerator(SortedDictionary<int, Polygon> polygons)
        {
            this._completed = true;
            this._polygons = polygons;
            this._clusters = new Dictionary<PolygonSet, Object>();
        }

        public Dictionary<PolygonSet, Object> Clusters
        {
            get
            {
                return _clusters;
            }
        }

        public SortedDictionary<int, Polygon> Polygons
        {
            get
            {
                return _polygons;
            }
            set
            {
                this._polygons = value;
            }
        }
        public double MaxArea
        {
            get
            {
                return _maxArea;
            }
            set
            {
                _maxArea = value;
            }
        }

        public int MinBorderLength
        {
            get
            {
                return _minBorderLength;
            }
            set
            {
                _minBorderLength = value;
            }
        }

        public int MaxClusterSize
        {
            get
            {
                return _maxClusterSize;
            }
            set
            {
                _maxClusterSize = value;
            }
        }

        public bool Completed
        {
            get
            {
                return _completed;
            }
        }

        public void Generate()
        {
            this.Generate(null);
        }

        /// <summary>
        /// The cluster dictionary is replaced at the start, which drops earlier results.
        /// Cancellation is checked after each seed and leaves Completed false, with only the
        /// clusters found so far.
        /// </summary>
        public void Generate(CancelEventHandler cancelEventHandler)
        {
            this._completed = false;
            this._clusters = new Dictionary<PolygonSet, Object>();
            foreach (var polygon in this._polygons.Values)
            {
                this.generateClusters(polygon, new PolygonSet(new Polygon[] { polygon }));
                if (cancelEventHandler != null)
                {
                    var args = new CancelEventArgs();
                    cancelEventHandler(this, args);
                    if (args.Cancel)
                    {
                        return;
                    }
                }
            }
            this._completed = true;
        }
        private void generateClusters(Polygon c, PolygonSet clstr)
        {
            // A set already recorded has already been expanded, so returning here avoids exploring
            // the same group twice. The single-polygon seed is recorded without an area check.
            if (this._clusters.ContainsKey(clstr))
            {
                return;
            }
            this._clusters.Add(clstr, null);

            // Sets at the size limit are recorded but not grown further. With MaxClusterSize 2 and
            // A bordering B, seed A records {A} and {A,B}, then seed B records {B} and stops at
            // {B,A} if that equals {A,B}.
            if (clstr.Count >= this._maxClusterSize)
            {
                return;
            }

            foreach (var polygon in clstr)
            {
                foreach (var neighbourPair in polygon.Neighbours)
                {
                    var neighbour = neighbourPair.Key;
                    var sharedBorderLength = neighbourPair.Value;

                    if (sharedBorderLength >= this._minBorderLength)
                    {
                        var newCluster = new PolygonSet(clstr);
                        // The copy keeps clstr unchanged while it is being iterated, and a
                        // neighbour for which Add returns false is not expanded.
                        if (newCluster.Add(neighbour) && newCluster.TotalArea <= this._maxArea)
                        {
                            generateClusters(neighbour, newCluster);
                        }
                    }
                }
            }
        }
    }
}
