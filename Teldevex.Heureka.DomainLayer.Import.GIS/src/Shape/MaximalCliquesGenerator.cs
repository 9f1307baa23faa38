/*
 * Searches for groups of polygons in which every pair are neighbours, storing each group of two or
 * more in Cliques. Generate starts a recursive search from each polygon in key order.
 * generateCliques grows one shared PolygonSet in place, adding only a higher-index neighbour that
 * is adjacent to every current member and then removing it again on return. With
 * CliquesDefinedAsCommonPoint false, a border length of zero does not count as adjacency. A set is
 * only recorded if no stored clique already contains it. The cancel handler and the Completed flag
 * work as in the cluster generator: they are checked between starting polygons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape
{
    public class MaximalCliquesGenerator
    {
        #region Fields

        SortedDictionary<int, Polygon> _polygons;
        List<PolygonSet> _cliques;
        bool _completed;
        /// <summary>
        /// Defaults to false, so by default two polygons are adjacent only if their listed border
        /// length is nonzero.
        /// </summary>
        bool _cliqueDefinedAsCommonPoint;

        #endregion

        #region Constructor

        public MaximalCliquesGenerator()
        {
            _completed = true;
            _polygons = new SortedDictionary<int, Polygon>();
            _cliques = new List<PolygonSet>();
        }

        public MaximalCliquesGenerator(SortedDictionary<int, Polygon> polygons)
        {
            _completed = true;
            _polygons = polygons;
            _cliques = new List<PolygonSet>();
        }

        #endregion

        #region Properties

        public List<PolygonSet> Cliques
        {
            get { return _cliques; }
        }
        public bool Completed
        {
            get { return _completed; }
        }

        public bool CliquesDefinedAsCommonPoint
        {
            get { return _cliqueDefinedAsCommonPoint; }
            set { _cliqueDefinedAsCommonPoint = value; }
        }

        public SortedDictionary<int, Polygon> Polygons
        {
            get { return _polygons; }
            set { _polygons = value; }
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
            // Replaced on each run, so a list obtained from Cliques before the run keeps the old
            // results.
            _cliques = new List<PolygonSet>();
            foreach (Polygon polygon in _polygons.Values)
            {
                generateCliques(polygon, new PolygonSet(polygon));
                if (cancelEventHandler != null)
                {
                    CancelEventArgs e = new CancelEventArgs();
                    cancelEventHandler(this, e);

                    if (e.Cancel)
                    {
                        // Cliques found so far remain, and Completed stays false.
                        return;
                    }
                }
            }
            _completed = true;
        }

        /// <summary>
        /// clq is one instance shared by the whole search; each Add is undone by a Remove after the
        /// recursive call, so the caller gets back the same set with the same members.
        /// </summary>
        private PolygonSet generateCliques(Polygon p, PolygonSet clq)
        {
            int tmp = clq.Count;
            foreach (KeyValuePair<Polygon, int> kvp in p.Neighbours)
            {
                Polygon n = kvp.Key;
                // Only higher-index neighbours are taken, so each set is built in increasing index
                // order just once: for mutually adjacent polygons 1, 2 and 3, the search from 1
                // reaches {1,2,3}, and {2,3} from 2 is later skipped as a subset.
                if (n.Index > p.Index)
                {
                    if (_cliqueDefinedAsCommonPoint || kvp.Value != 0)
                    {
                        bool canAdd = true;
                        foreach (Polygon polygon in clq)
                        {
                            // Adjacency is read from n's own neighbour map, so each polygon must
                            // list the members on its side too; a one-sided entry blocks the
                            // addition.
                            if (!n.Neighbours.ContainsKey(polygon)
                                || (!_cliqueDefinedAsCommonPoint && n.Neighbours[polygon] == 0))
                            {
                                canAdd = false;
                                break;
                            }
                        }

                        if (canAdd)
                        {
                            clq.Add(n);
                            clq = generateCliques(n, clq);
                            clq.Remove(n);
                        }
                    }
                }
            }

            if (tmp == clq.Count)
            {
                // Single polygons are never stored as cliques.
                if (clq.Count > 1)
                {
                    // Deeper sets are recorded before their callers return, so a set that was
                    // extended is already contained in a stored clique and is skipped here.
                    if (!PolygonSet.isSubset(clq, _cliques))
                        _cliques.Add(new PolygonSet(clq));
                }
            }

            return clq;
        }

        #endregion
    }
}
