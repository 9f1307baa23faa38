/*
 * Finds maximal cliques among polygons: sets of at least two polygons in which every pair are
 * neighbours. A pair counts only if it shares border length, unless CliquesDefinedAsCommonPoint
 * also admits zero-length contacts. Generate starts a backtracking search from each polygon, and
 * the search extends the current set only with neighbours of higher Index, so each clique is built
 * in one order. A copy of the set is recorded when it is not a subset of a clique already found.
 */
namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations {
    using System.Collections.Generic;
    using System.ComponentModel;

    using Teldevex.Heureka.DomainLayer.GIS.Data;

    public class MaximalCliquesGenerator {
        private SortedDictionary<int, Polygon> _polygons;
        private List<PolygonSet> _cliques;
        private bool _completed;
        private bool _cliqueDefinedAsCommonPoint;

        public MaximalCliquesGenerator() {
            _completed = true;
            _polygons = new SortedDictionary<int, Polygon>();
            _cliques = new List<PolygonSet>();
        }
        
        public MaximalCliquesGenerator(SortedDictionary<int, Polygon> polygons) {
            _completed = true;
            _polygons = polygons;
            _cliques = new List<PolygonSet>();
        }

        public List<PolygonSet> Cliques { get { return _cliques; } }

        public bool Completed {  get { return _completed; } }

        public bool CliquesDefinedAsCommonPoint { get { return _cliqueDefinedAsCommonPoint; } set { _cliqueDefinedAsCommonPoint = value; } }

        public SortedDictionary<int, Polygon> Polygons { get { return _polygons; }
            set { _polygons = value; }
        }
        
        public void Generate() {
            Generate(null);            
        }

        public void Generate(CancelEventHandler cancelEventHandler) {
            _completed = false;
            // Starting a new list discards earlier results; if the handler cancels, Completed
            // stays false.
            _cliques = new List<PolygonSet>();
            foreach (Polygon polygon in _polygons.Values) {
                generateCliques(polygon, new PolygonSet(new Polygon[] { polygon }));
                if (cancelEventHandler != null) {
                    CancelEventArgs e = new CancelEventArgs();
                    cancelEventHandler(this, e);
                    if (e.Cancel)
                        return;
                }
            }
            _completed = true;
        }

        /// <summary>
        /// Mutates clq in place: every Add is paired with a Remove, so clq holds clqSize members
        /// again after the loop, and the same object is returned.
        /// </summary>
        private PolygonSet generateCliques(Polygon p, PolygonSet clq) {
            int clqSize = clq.Count;
            foreach (KeyValuePair<Polygon, int> neighbourInfo in p.Neighbours) {
                Polygon neighbour = neighbourInfo.Key;
                // Example: polygons A, B, C with Index 1, 2, 3 all share lines; from A the search
                // adds B, then C, and records {A, B, C}, while searches starting from B or C can
                // never reach A, so the same clique is not rebuilt in another order.
                if (neighbour.Index > p.Index) {
                    if (_cliqueDefinedAsCommonPoint || (neighbourInfo.Value != 0)) {
                        // A neighbour must be connected to all other polygons in the current clique, to 
                        // become part of it (by a line unless CliquesDefinedAsCommonPoint is set)
                        bool canBeAdded = true;
                        foreach (Polygon polygon in clq) {
                            if (!neighbour.Neighbours.ContainsKey(polygon) ||
                                (!_cliqueDefinedAsCommonPoint && neighbour.Neighbours[polygon] == 0)) {
                                canBeAdded = false;
                                break;
                            }
                        }
                        if (canBeAdded) {
                            clq.Add(neighbour);
                            clq = generateCliques(neighbour, clq);
                            clq.Remove(neighbour);
                        }
                    }
                }
            }
            // Deeper sets are recorded before their caller reaches this point, so isSubset is what
            // keeps {A, B} out once {A, B, C} has been stored.
            if (clqSize == clq.Count) {
                // A new PolygonSet is stored because clq itself keeps changing as the search
                // backtracks.
                if ((clq.Count > 1) && (!PolygonSet.isSubset(clq, _cliques))) {
                    // If non of the neighbours could be added, the clique is maximal,
                    // unless it only contains one polygon.
                    _cliques.Add(new PolygonSet(clq));
                }
            }
            return clq;
        }
    }
}
