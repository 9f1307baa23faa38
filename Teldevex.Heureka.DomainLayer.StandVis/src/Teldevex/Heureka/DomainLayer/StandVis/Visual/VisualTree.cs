/*
 * Represents forest trees in the 2D stand view as VisualTree objects, each with stem and crown
 * circles, a draw colour and links to a cell and a prediction unit. VisualTreeCollection indexes
 * these objects. One Tree may have several visual trees, so the collection keeps an ordered list
 * and a Tree-to-list map, which Add and the removal methods update together. Every removal path
 * goes through one helper that unhooks the visual tree from its cell and prediction units and then
 * raises VisualTreeRemoved. VisualTreeEventArgs carries change kinds keyed by visual tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using SlimDX;

using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.BaseLayer.Graphics;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.StandVis.Visual
{
    public class VisualTree : SelectableEntity
    {
        Tree _tree;

        public Tree Tree
        {
            get { return _tree; }
        }

        public IDrawable Drawable;

        public Vector3 Position;
        public float Height;
        public float CrownDiameter;
        public float StemDiameter;
        public Color StemColor;

        Cell _cell; 
        public Cell Cell
        {
            get { return _cell; }
            set { _cell = value; }
        }

        PredictionUnit _predictionUnit;
        public PredictionUnit PredictionUnit
        {
            get { return _predictionUnit; }
            set { _predictionUnit = value; }
        }

        CircleF _crown;
        public CircleF Crown
        {
            get { return _crown; }
            set { _crown = value;}
        }

        Color _drawCol;
        public Color TreeColor {
            get { return _drawCol; }
            set { _drawCol = value; }        
        }

        CircleF _stem;
        public CircleF Stem
        {
            get { return _stem; }
            set { _stem = value; }
        }

        public Guid Id
        {
    		get { return _tree.TreeGuid; }
        }

        bool _infoObject;
        public bool InfoObject
        {
            set { _infoObject = value; }
            get { return _infoObject; }
        }

        float _x = 0.0f;
        public float X
        {
            get { return _x; }
        }

        float _y = 0.0f;
        public float Y
        {
            get { return _y; }
        }
        
        Pen _drawPen;

        /// <summary>
        /// Crown and stem are circles with the same centre (x, y). A non-null cell gets this tree
        /// appended to its Trees list here, so construction alone registers the tree in that cell.
        /// </summary>
        public VisualTree(Tree t, float x, float y, float crownRadius, float stemRadius, Color col,  Cell cell)
        {
            _x = x;
            _y = y;

            this._tree = t;
            _crown = new CircleF(x, y, crownRadius);
            _stem = new CircleF(x, y, stemRadius);

            _drawCol = col;
            _drawPen = new Pen(col, -1.0f);

            _cell = cell;
            if (_cell != null)
                _cell.Trees.Add(this);
        }

        Visual3D.VisualTree3D _t3d;
        /// <summary>
        /// The tree's twin in the 3D view, when the viewer shows both.
        /// </summary>
        public Visual3D.VisualTree3D Tree3D
        {
            get { return _t3d; }
        }

        /// <summary>
        /// Chains to the other constructor first, so the cell registration happens before the 3D
        /// counterpart is linked.
        /// </summary>
        public VisualTree(Visual3D.VisualTree3D t3d, Tree t, float x, float y, float crownRadius, float stemRadius, Color col, Cell cell)
            : this(t, x, y, crownRadius, stemRadius, col, cell)
        {
            _t3d = t3d;
        }

        public virtual void Draw(System.Drawing.Graphics g)
        {
            // Colour precedence: an info object is red whatever its selection, a selected tree is
            // blue, and any other tree uses its own colour.
            if (base.Selected)
                _drawPen.Color = Color.Blue;
            else
                _drawPen.Color = _drawCol;
            if (_infoObject)
                _drawPen.Color = Color.Red; 

            // The stem radius is raised to at least 0.1 and stored, so the raised value stays in
            // Stem after drawing.
            if (_stem.Radius < 0.1f)
                _stem.Radius = 0.1f;

            // The stem is outlined and filled with the pen's brush; the crown is only outlined.
            g.DrawEllipse(_drawPen, _stem.Center.X - _stem.Radius, _stem.Center.Y - _stem.Radius, _stem.Radius * 2.0f, _stem.Radius * 2.0f);
            g.FillEllipse(_drawPen.Brush, _stem.Center.X - _stem.Radius, _stem.Center.Y - _stem.Radius, _stem.Radius * 2.0f, _stem.Radius * 2.0f);
            g.DrawEllipse(_drawPen, _crown.Center.X - _crown.Radius, _crown.Center.Y - _crown.Radius, _crown.Radius * 2.0f, _crown.Radius * 2.0f);
        }

        public override bool TrySelect(SelectionMethod selm)
        {
            if (selm == null)
                return false;

            bool result = false;

            // A click hits within the larger of the crown radius and 0.3 around the stem centre,
            // so a crown radius of 0.1 still gives a 0.3 hit circle. Rectangles test the crown,
            // polygons test the stem, and All always matches.
            if (selm.type == SelectionMethod.SelectionType.Point)
            {
                result = Teldevex.Heureka.BaseLayer.Geometry2d.Intersect2D.PointInCircleF(((SelectByPoint)selm).p,
                    new CircleF(_stem.Center, Math.Max(_crown.Radius, 0.3f)));
            }
            else if (selm.type == SelectionMethod.SelectionType.Rectangle)
            {
                result = Teldevex.Heureka.BaseLayer.Geometry2d.Intersect2D.RectangleCircleF(((SelectByRectangle)selm).rec,
                    _crown);
            }
            else if (selm.type == SelectionMethod.SelectionType.Polygon)
            {
                SelectByPolygon selpoly = (SelectByPolygon)selm;
                result = Teldevex.Heureka.BaseLayer.Geometry2d.Intersect2D.CirclePolygonF(_stem, selpoly.poly);
            }
            else if (selm.type == SelectionMethod.SelectionType.All)
            {
                result = true;
            }

            return result;
        }

    }

    /// <summary>
    /// Contains visual representation of trees. A visual tree may be 
    /// used to represent trees on several locations.
    /// </summary>
    public class VisualTreeCollection : System.Collections.Generic.IEnumerable<Teldevex.Heureka.DomainLayer.StandVis.Visual.VisualTree>
    {
        public event EventHandler<VisualTreeRemovedEventArgs> VisualTreeRemoved;
        /// <summary>
        /// Maps each Tree to all of its visual trees; Add creates the entry on first use.
        /// </summary>
        private Dictionary<Tree, List<VisualTree>> _treeToVisualTree;
        /// <summary>
        /// All visual trees in insertion order; it backs the indexer, Count and enumeration.
        /// </summary>
        private List<VisualTree> _list; 
        /// <summary>
        /// Chooses which visual tree TakeVisualTreeFrom removes when a Tree has several.
        /// </summary>
        private Random _random = new Random();

        public VisualTreeCollection(int capacity)
        {
            _list = new List<VisualTree>(capacity);
            _treeToVisualTree = new Dictionary<Tree, List<VisualTree>>(capacity);
        }

        public VisualTree this[int index]
        {
            get{
                return _list[index]; 
            }
        }

        /// <summary>
        /// Returns the collection's own list for a known tree, so changing that list changes the
        /// index; an unknown tree gets a new, unstored empty list.
        /// </summary>
        public List<VisualTree> GetVisualTrees(Tree t)
        {
            if (_treeToVisualTree.ContainsKey(t))
                return _treeToVisualTree[t];
            else
                return new List<VisualTree>();
        }

        public void Add(VisualTree vt)
        {
            if (!_treeToVisualTree.ContainsKey(vt.Tree))
            {
                _treeToVisualTree.Add(vt.Tree, new List<VisualTree>());
            }

            _treeToVisualTree[vt.Tree].Add(vt);
            _list.Add( vt );
        }

        /// <summary>
        /// Removes one randomly chosen visual tree of t and returns it, or returns null when t has
        /// none. The map entry stays even when its list becomes empty.
        /// </summary>
        public VisualTree TakeVisualTreeFrom(Teldevex.Heureka.DomainLayer.Forest.Tree t)
        {
            if (_treeToVisualTree.ContainsKey(t))
            {
                List<VisualTree> wvists = _treeToVisualTree[t];
                if (wvists.Count > 0)
                {
                    int index = _random.Next(0, wvists.Count);
                    VisualTree wvist = wvists[index];
                    if (wvist.Cell != null)
                    {
                        wvist.Cell.Trees.Remove(wvist);
                        wvist.Cell = null;
                    }

                    removeVisualTree(wvist);

                    _list.Remove(wvist);

                    wvists.RemoveAt(index);

                    return wvist;
                }
            }

            //not found
            return null;
        }

        /// <summary>
        /// Removes and returns every visual tree of t, raising VisualTreeRemoved for each, and
        /// drops t's map entry; an unknown tree gives an empty list.
        /// </summary>
        public IList<VisualTree> TakeAllVisualTreesFrom(Tree t)
        {
            List<VisualTree> result = new List<VisualTree>();
            if (_treeToVisualTree.ContainsKey(t))
            {                
                foreach (var wvist in _treeToVisualTree[t])
                {
                    removeVisualTree(wvist);
                    _list.Remove(wvist);
                    result.Add(wvist);
                }
                _treeToVisualTree.Remove(t);                
            }

            return result;
        }

        /// <summary>
        /// Detaches vt from its cell. Then, for each tree in vt's prediction unit, it removes vt's
        /// Tree from the prediction units of that tree's visual trees and clears vt's unit link.
        /// Last it raises VisualTreeRemoved. Updating _list and the map is left to the caller.
        /// </summary>
        private void removeVisualTree(VisualTree vt)
        {
            if (vt.Cell != null)
            {
                vt.Cell.Trees.Remove(vt);
                vt.Cell = null;
            }

            if (vt.PredictionUnit != null)
            {
                // Iterates a copy because the inner loop removes items from prediction unit tree
                // lists, which may include the list being walked.
                foreach (Tree tree in new List<Tree>(vt.PredictionUnit.Trees))
                {
                    if (_treeToVisualTree.ContainsKey(tree))
                    {
                        foreach (VisualTree vt2 in _treeToVisualTree[tree])
                        {
                            if (vt2.PredictionUnit != null)
                                vt2.PredictionUnit.Trees.Remove(vt.Tree);
                        }
                    }
                }

                vt.PredictionUnit = null;
            }

            VisualTreeRemoved?.Invoke(this, new VisualTreeRemovedEventArgs(vt));
        }

        /// <summary>
        /// Raises VisualTreeRemoved once per visual tree before emptying both stores;
        /// removeVisualTree does not touch _list, so enumerating it here is allowed.
        /// </summary>
        public void Clear()
        {
            foreach (var wvist in _list)
            {
                removeVisualTree(wvist);
            }
            _list.Clear();
            _treeToVisualTree.Clear();
        }

        /// <summary>
        /// The visual tree's Tree must have a map entry, or the map indexer throws
        /// KeyNotFoundException. The whole entry is dropped when this is its last visual tree;
        /// otherwise only vt is taken out of it.
        /// </summary>
        public void RemoveAt(int index)
        {
            VisualTree vt = this[index];
            removeVisualTree(vt);

            if (_treeToVisualTree[vt.Tree].Count > 1)
            {
                _treeToVisualTree[vt.Tree].Remove(vt);
            }
            else
            {
                _treeToVisualTree.Remove(vt.Tree);
            }

            _list.RemoveAt(index);
        }

        /// <summary>
        /// Same bookkeeping as RemoveAt, but vt is found in _list by a linear search.
        /// </summary>
        public void Remove(VisualTree vt)
        {
            removeVisualTree(vt);

            if (_treeToVisualTree[vt.Tree].Count > 1)
            {
                _treeToVisualTree[vt.Tree].Remove(vt);
            }
            else
            {
                _treeToVisualTree.Remove(vt.Tree);
            }

            _list.Remove(vt); 
        }



        public int Count
        {
            get { return _list.Count;  }
        }

        #region IEnumerable<VisualTree> Members

        /// <summary>
        /// Enumerates the backing list, so adding or removing during a foreach throws
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator<VisualTree> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion


        /// <summary>
        /// Carries the visual tree that removeVisualTree has just unhooked.
        /// </summary>
        public class VisualTreeRemovedEventArgs : EventArgs
        {
            private VisualTree _visualTree;

            public VisualTree VisualTree
            {
                get { return _visualTree; }
            }

            public VisualTreeRemovedEventArgs( VisualTree visualTree)
            {
                _visualTree = visualTree;
            }
        }
    }


    /// <summary>
    /// Describes changes to one or more visual trees, each mapped to one change kind; a visual tree
    /// appears at most once per event because the trees are dictionary keys.
    /// </summary>
    public class VisualTreeEventArgs : EventArgs
    {
        public enum EventType
        {
            AddedImplicitly,
            RemovedImplicitly,
            Added,
            Removed,
            Modified,
            Died,
        }
        public IDictionary<VisualTree, EventType> Changes;

        public VisualTreeEventArgs(IDictionary<VisualTree, EventType> changes)
        {
            this.Changes = changes;
        }

        /// <summary>
        /// Wraps a single change in a new dictionary.
        /// </summary>
        public VisualTreeEventArgs(EventType type, VisualTree visualTree)
        {
            Changes = new Dictionary<VisualTree, EventType>();
            Changes[visualTree] = type;
        }
    }

}
