/*
 * Finds sets of polygons in which every member neighbours every other, by depth-first extension
 * from each seed polygon. It only ever adds a neighbour with a higher Index than the newest
 * member, so each set is built in one order only. A set is kept when it has at least two members
 * and PolygonSet.isSubset does not report it against the cliques found so far.
 */
namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Teldevex.Heureka.BaseLayer.DbHandling;
    using Teldevex.Heureka.DomainLayer.Forest;
    using Teldevex.Heureka.DomainLayer.GIS.Data;

    public class MaximalCliquesGenerator
    {
        private SortedDictionary<int, Polygon> _polygons;
        private List<PolygonSet> _cliques;
        private bool _completed;
        private bool _cliqueDefinedAsCommonPoint;

        public MaximalCliquesGenerator()
        {
            this._completed = true;
            this._polygons = new SortedDictionary<int, Polygon>();
            this._cliques = new List<PolygonSet>();
        }

        public MaximalCliquesGenerator(SortedDictionary<int, Polygon> polygons)
        {
            this._completed = true;
            this._polygons = polygons;
            this._cliques = new List<PolygonSet>();
        }

        public List<PolygonSet> Cliques
        {
            get
            {
                return _cliques;
            }
        }

        public bool Completed
        {
            get
            {
                return this._completed;
            }
        }

        /// <summary>
        /// Borders can be defined as shared lines or shared points. Defines which option to use when 
        /// looking for cliques.
        /// </summary>
        public bool CliquesDefinedAsCommonPoint
        {
            get
            {
                return this._cliqueDefinedAsCommonPoint;
            }
            set
            {
                this._cliqueDefinedAsCommonPoint = value;
            }
        }

        public SortedDictionary<int, Polygon> Polygons
        {
            get
            {
                return this._polygons;
            }
            set
            {
                this._polygons = value;
            }
        }

        public void Generate()
        {
            this.Generate(null);
        }

        public void Generate(CancelEventHandler cancelEventHandler)
        {
            // Results are rebuilt on every call, and cancellation between seeds leaves Completed
            // false with a partial list.
            this._completed = false;
            this._cliques = new List<PolygonSet>();
            foreach (var polygon in this._polygons.Values)
            {
                this.generateCliques(polygon, new PolygonSet(new Polygon[] { polygon }));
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

        /// <summary>
        /// clq is extended and restored in place: each candidate is added, explored and removed
        /// again, so on return it holds the same members it had on entry.
        /// </summary>
        private PolygonSet generateCliques(Polygon c, PolygonSet clq)
        {
            var numPolygons = clq.Count;
            foreach (var nPair in c.Neighbours)
            {
                var n = nPair.Key;
                if (n.Index > c.Index)
                {
                    // Unless point contact is enough, every link to a member needs a non-zero border.
                    if (this._cliqueDefinedAsCommonPoint || nPair.Value != 0)
                    {
                        var possibleClique = true;
                        foreach (var clqPolygon in clq)
                        {
                            if (!n.Neighbours.ContainsKey(clqPolygon) ||
                                (!this._cliqueDefinedAsCommonPoint && n.Neighbours[clqPolygon] == 0))
                            {
                                possibleClique = false;
                                break;
                            }
                        }
                        if (possibleClique)
                        {
                            clq.Add(n);
                            clq = this.generateCliques(n, clq);
                            clq.Remove(n);
                        }
                    }
                }
            }
            // Deeper calls reach this check first, so a larger clique is stored before its subsets
            // are tested. For a triangle 1–2–3, seed 1 adds 2 and then 3 and records {1,2,3},
            // after which {1,2}, {1,3} and, from seed 2, {2,3} arrive here.
            if (numPolygons == clq.Count && clq.Count > 1 && !PolygonSet.isSubset(clq, this._cliques))
            {
                this._cliques.Add(new PolygonSet(clq));
            }
            return clq;
        }
    }
}
