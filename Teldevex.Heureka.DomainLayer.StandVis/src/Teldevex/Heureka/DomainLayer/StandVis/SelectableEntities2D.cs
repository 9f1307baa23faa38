/*
 * Provides the 2D selectable shapes of a stand view and a collection that indexes tree shapes by
 * the Tree they represent. Each entity answers TrySelect for a SelectionMethod by switching on its
 * type field and casting to the matching subclass, so the type set in each SelectBy constructor
 * must match its class. A road keeps a polygon built from its centre line and width, and rebuilds
 * it whenever either changes. VisualTreeCollection keeps an ordered list and a Tree-to-visuals map
 * in step, and detaches each removed tree from its cell and prediction unit before raising
 * VisualTreeRemoved.
 */
using System;
using System.Collections;
using System.Drawing;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.StandVis.Visual3D;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.StandVis
{
    public class SelectByRectangle : SelectionMethod
    {
        public RectangleF rec;

        public SelectByRectangle(RectangleF r)
        {
            rec = r;
            // TrySelect implementations pick the rectangle test from this tag and then cast to
            // SelectByRectangle.
            type = SelectionType.Rectangle;
        }
    }

    public class SelectByPolygon : SelectionMethod
    {
        public PointListF poly;

        public SelectByPolygon(PointListF poly)
        {
            this.poly = poly;
            type = SelectionType.Polygon;
        }
    }

    public class VisualStripRoad : SelectableEntity
    {
        /// <summary>
        /// _plist is the centre line; _poly is the outline derived from it by RebuildPoly and is
        /// never set from outside.
        /// </summary>
        PointListF
            _poly,
            _plist;
        float _width;
        Pen _drawPen;
        /// <summary>
        /// Receives a change notification whenever this road's selection state changes.
        /// </summary>
        ExtendedBindingList<VisualStripRoad> _collection;

        public float Width
        {
            get { return _width; }

            // Changing the width rebuilds the outline immediately, so Polygon always reflects the
            // current width.
            set
            {
                _width = value;
                RebuildPoly();
            }
        }

        public PointListF PointList
        {
            get { return _plist; }

            set
            {
                _plist = value;
                RebuildPoly();
            }
        }

        public PointListF Polygon
        {
            get { return _poly; }
        }

        public VisualStripRoad(PointListF plist, float width, ExtendedBindingList<VisualStripRoad> collection)
        {
            _poly = null;
            _plist = plist;
            _width = width;
            _collection = collection;
            RebuildPoly();

            // One pen is reused for every draw; Draw sets its colour each time before drawing.
            _drawPen = new Pen(Color.Blue, -1);
        }

        /// <summary>
        /// Selected roads draw in blue, others in red; nothing is drawn while no polygon has been
        /// built.
        /// </summary>
        public virtual void Draw(System.Drawing.Graphics g)
        {
            if (Selected)
            {
                _drawPen.Color = Color.Blue;
            }
            else
            {
                _drawPen.Color = Color.Red;
            }
            if (_poly != null)
            {
                g.DrawPolygon(_drawPen, _poly.ToArray());
            }
        }

        /// <summary>
        /// The collection passed to the constructor must be non-null by the time the selection
        /// changes.
        /// </summary>
        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
            // send a changed event through the list so that all clients are informed
            // about the selection state change
            _collection.Changed(this);
        }

        /// <summary>
        /// Point and rectangle selections are tested against the outline polygon, All always
        /// selects, and any other type, including Polygon, returns false.
        /// </summary>
        public override bool TrySelect(SelectionMethod selm)
        {
            if (selm == null) return false;
            bool retVal = false;
            if (selm.type == SelectionMethod.SelectionType.Point)
                retVal = Teldevex.Heureka.BaseLayer.Geometry2d.Intersect2D.PointInPolygonF(((SelectByPoint)selm).p, _poly);
            else if (selm.type == SelectionMethod.SelectionType.Rectangle)
                retVal = Teldevex.Heureka.BaseLayer.Geometry2d.Intersect2D.RectanglePolygonF(((SelectByRectangle)selm).rec, _poly);
            else if (selm.type == SelectionMethod.SelectionType.All)
                retVal = true;
            return retVal;
        }

        /// <summary>
        /// Offsets each segment by half the width along the normalised (A, B) of its GeneralLineF,
        /// walking forward for one side and backward for the other, where reversing a segment
        /// reverses that vector. Corners are the intersections of consecutive offset lines, so with
        /// n points and no parallel neighbours the outline has 2n vertices: for 3 points, first
        /// start, one corner, last end, then last start, one corner, first end, giving 6. With
        /// fewer than two points the polygon is left as it was.
        /// </summary>
        private void RebuildPoly()
        {
            float width2 = _width / 2;
            int pCount = _plist.Count;
            if (pCount > 1)
            {
                _poly = new PointListF(pCount * 2);
                // An empty line marks that no previous segment exists yet, so the first segment
                // adds no corner.
                GeneralLineF lastleft = new GeneralLineF(0, 0, 0);
                for (int currentPointNumber = 1; currentPointNumber < pCount; currentPointNumber++)
                {
                    int lastPointNumber = currentPointNumber - 1;
                    GeneralLineF part = new GeneralLineF(_plist[lastPointNumber], _plist[currentPointNumber]);
                    PointF norml = GeomMath.Normalize(new PointF(part.A, part.B));
                    PointF left1 = new PointF(_plist[lastPointNumber].X + norml.X * width2, _plist[lastPointNumber].Y + norml.Y * width2);
                    PointF left2 = new PointF(_plist[currentPointNumber].X + norml.X * width2, _plist[currentPointNumber].Y + norml.Y * width2);
                    GeneralLineF currentleft = new GeneralLineF(left1, left2);
                    if (lastPointNumber == 0) _poly.Add(left1);
                    if ((currentPointNumber <= pCount - 1) && !lastleft.IsEmpty())
                    {
                        PointF? pp = lastleft.PointOfIntersection(currentleft);
                        // Consecutive segments whose offset lines do not intersect add no corner
                        // point.
                        if (pp != null)
                            _poly.Add((PointF)pp);
                    }
                    if (currentPointNumber == pCount - 1) _poly.Add(left2);
                    lastleft = currentleft;
                }

                // Resets so the first segment of the return side also adds no corner.
                lastleft = new GeneralLineF(0, 0, 0);
                // Runs over segments from the last to the first, so these points continue the ring
                // back to the start.
                for (int currentRightPointNumber = pCount - 2; currentRightPointNumber >= 0; currentRightPointNumber--)
                {
                    int lastRightPointNumber = currentRightPointNumber + 1;
                    GeneralLineF partRight = new GeneralLineF(_plist[lastRightPointNumber], _plist[currentRightPointNumber]);
                    PointF normr = GeomMath.Normalize(new PointF(partRight.A, partRight.B));
                    PointF right1 = new PointF(_plist[lastRightPointNumber].X + normr.X * width2, _plist[lastRightPointNumber].Y + normr.Y * width2);
                    PointF right2 = new PointF(_plist[currentRightPointNumber].X + normr.X * width2, _plist[currentRightPointNumber].Y + normr.Y * width2);
                    GeneralLineF currentright = new GeneralLineF(right1, right2);
                    if (currentRightPointNumber == pCount - 2) _poly.Add(right1);
                    if ((currentRightPointNumber >= 0) && !lastleft.IsEmpty())
                    {
                        PointF? pp = lastleft.PointOfIntersection(currentright);
                        if (pp != null)
                            _poly.Add((PointF)pp);
                    }
                    if (currentRightPointNumber == 0) _poly.Add(right2);
                    lastleft = currentright;
                }
            }
        }
    }

    /// <summary>
    /// The indexer casts on get, so an item added as any other type throws when read through it.
    /// </summary>
    public class VisualStripRoadCollection : ArrayList
    {
        public VisualStripRoadCollection() : base() { }
        public VisualStripRoadCollection(int capacity) : base(capacity) { }
        public new VisualStripRoad this[int i]
        {
            get { return (VisualStripRoad)base[i]; }
            set { base[i] = value; }
        }
    }

    /// <summary>
    /// One Tree can have several VisualTree objects, each with its own cell and prediction unit.
    /// </summary>
    public class VisualTree : SelectableEntity
    {

        public VisualTree3D Tree3D
        {
            get { return _t3d; }
        }

        public Tree Tree
        {
            get { return _tree; }
        }

        public Cell Cell
        {
            get { return _cell; }

            set { _cell = value; }
        }

        public PredictionUnit PredictionUnit
        {
            get { return _predictionUnit; }
            set { _predictionUnit = value; }
        }

        public CircleF Crown
        {
            get { return _crown; }

            set { _crown = value; }
        }

        public Color TreeColor
        {
            get { return _drawCol; }
            set { _drawCol = value; }
        }

        public CircleF Stem
        {
            get { return _stem; }

            set { _stem = value; }
        }

        /// <summary>
        /// Shared by every VisualTree of the same Tree, so it does not identify a single visual.
        /// </summary>
        public Guid Id
        {
            get { return _tree.TreeGuid; }
        }

        public bool InfoObject
        {
            get
            {
                return _infoObject;
            }

            set
            {
                _infoObject = value;
            }
        }

        public float X
        {
            get { return _x; }
        }

        public float Y
        {
            get { return _y; }
        }

        VisualTree3D _t3d;
        Tree _tree;
        Cell _cell;
        PredictionUnit _predictionUnit;
        CircleF _crown, _stem;
        float _x, _y;
        Pen _drawPen;
        Color _drawCol;
        bool _infoObject;

        /// <summary>
        /// Stem and crown circles are both centred on (x, y); a non-null cell gets this tree added
        /// to its Trees list here.
        /// </summary>
        public VisualTree(VisualTree3D t3d, Tree t, float x, float y, float crownRadius, float stemRadius, Color col, Cell cell)
        {
            _t3d = t3d;
            _x = x;
            _y = y;
            _tree = t;
            _crown = new CircleF(x, y, crownRadius);
            _stem = new CircleF(x, y, stemRadius);
            _drawCol = col;
            _drawPen = new Pen(col, -1);
            _cell = cell;
            if (_cell != null)
                _cell.Trees.Add(this);
        }

        /// <summary>
        /// Colour precedence is InfoObject red, then selected blue, then the tree's own colour.
        /// </summary>
        public virtual void Draw(System.Drawing.Graphics g)
        {
            if (Selected)
            {
                _drawPen.Color = Color.Blue;
            }
            else
            {
                _drawPen.Color = _drawCol;
            }
            if (InfoObject)
            {
                _drawPen.Color = Color.Red;
            }

            // The stem radius is raised to 0.1 in the stored circle itself, so later selection
            // tests see the raised value too.
            if (_stem.Radius < 0.1f) _stem.Radius = 0.1f;
            // The bounding box is the centre minus the radius with side twice the radius: centre
            // (10, 5) and radius 2 give (8, 3, 4, 4).
            g.DrawEllipse(_drawPen, _stem.Center.X - _stem.Radius, _stem.Center.Y - _stem.Radius, _stem.Radius * 2, _stem.Radius * 2);
            g.FillEllipse(_drawPen.Brush, _stem.Center.X - _stem.Radius, _stem.Center.Y - _stem.Radius, _stem.Radius * 2, _stem.Radius * 2);
            
            // The crown is outlined only, while the stem above is both outlined and filled.
            g.DrawEllipse(_drawPen, _crown.Center.X - _crown.Radius, _crown.Center.Y - _crown.Radius, _crown.Radius * 2, _crown.Radius * 2);
        }

        public override bool TrySelect(SelectionMethod selm)
        {
            if (selm == null) return false;
            bool retVal = false;

            // A click hits a circle at the stem centre with the crown radius but at least 0.3, so
            // a crown of radius 0.1 is still hit within 0.3.
            if (selm.type == SelectionMethod.SelectionType.Point)
                retVal = Teldevex.Heureka.BaseLayer.Geometry2d.Intersect2D.PointInCircleF(((SelectByPoint)selm).p, new CircleF(_stem.Center, Math.Max(_crown.Radius, 0.3f)));
            else if (selm.type == SelectionMethod.SelectionType.Rectangle)
                retVal = Teldevex.Heureka.BaseLayer.Geometry2d.Intersect2D.RectangleCircleF(((SelectByRectangle)selm).rec, _crown);
            else if (selm.type == SelectionMethod.SelectionType.Polygon)
            {
                SelectByPolygon sp = (SelectByPolygon)selm;
                retVal = Teldevex.Heureka.BaseLayer.Geometry2d.Intersect2D.CirclePolygonF(_stem, sp.poly);
            }
            else if (selm.type == SelectionMethod.SelectionType.All)
                retVal = true;
            return retVal;
        }
    }

    public class VisualTreeCollection : IEnumerable
    {
        public class VisualTreeRemovedEventArgs : EventArgs
        {
            private VisualTree _visualTree;
            public VisualTree VisualTree { get { return _visualTree; } }
            public VisualTreeRemovedEventArgs(VisualTree visualTree)
            {
                _visualTree = visualTree;
            }
        }

        /// <summary>
        /// _list keeps insertion order for indexing and enumeration; the map groups the same
        /// objects by Tree, and every method keeps both in step.
        /// </summary>
        private System.Collections.Generic.List<VisualTree> _list;
        private System.Collections.Generic.Dictionary<Tree, System.Collections.Generic.List<VisualTree>> _treeToVisualTree;

        public event EventHandler<VisualTreeRemovedEventArgs> VisualTreeRemoved
        {
            add { _visualTreeRemoved += value; }
            remove { _visualTreeRemoved -= value; }
        }
        /// <summary>
        /// The empty default handler lets the event be raised without a null check.
        /// </summary>
        private event EventHandler<VisualTreeRemovedEventArgs> _visualTreeRemoved = delegate { };

        public VisualTreeCollection(int capacity)
        {
            _list = new System.Collections.Generic.List<VisualTree>(capacity);
            _treeToVisualTree = new System.Collections.Generic.Dictionary<Tree, System.Collections.Generic.List<VisualTree>>(capacity);
        }

        public VisualTree this[int index]
        {
            get
            {
                return _list[index];
            }
        }

        /// <summary>
        /// Retrieves all Visual Representations of a given Tree.
        /// If no Visualtree is available, an empty List is retured.
        /// </summary>
        /// <param name="t">A Tree the VisualTrees of which should be retrieved</param>
        /// <returns>A List of all the visual trees representing the Tree. If no Visual representations are found, an empty list is returned.</returns>
        public System.Collections.Generic.List<VisualTree> getVisualTreeRepresentations(Tree t)
        {
            // When present, the map's own list is returned, so changing it changes the
            // collection's index.
            if (_treeToVisualTree.ContainsKey(t))
                return _treeToVisualTree[t];
            return new System.Collections.Generic.List<VisualTree>();
        }

        /// <summary>
        /// Adds a new element to the Collection
        /// </summary>
        /// <param name="vt">The new VisualTree to be added</param>
        public void Add(VisualTree vt)
        {
            // The first visual of a Tree creates its map entry; later ones append to it.
            if (!_treeToVisualTree.ContainsKey(vt.Tree))
                _treeToVisualTree.Add(vt.Tree, new System.Collections.Generic.List<VisualTree>());
            _treeToVisualTree[vt.Tree].Add(vt);
            _list.Add(vt);
        }

        /// <summary>
        /// Removes a visual Tree from the Collection that is linked to a given Tree.
        /// If there are more than one VisualTrees for a given Tree (possible due to cloning of Cells containing such a visualTree)
        /// only one of the VisualTrees will be removed from the Collection and returned. 
        /// Subsequent calls will retrieve further VisualTrees if present.
        /// </summary>
        /// <param name="t">A Tree thst needs to be removed</param>
        /// <returns>One of the VisualTrees representing the Tree t</returns>
        public VisualTree removeVisualTreeRepresentations(Tree t)
        {
            if (_treeToVisualTree.ContainsKey(t))
            {
                System.Collections.Generic.List<VisualTree> l = _treeToVisualTree[t];
                // The most recently added visual is removed first; the map entry stays even when
                // its list becomes empty.
                if (l.Count > 0)
                {
                    VisualTree vt = l[l.Count - 1];
                    if (vt.Cell != null)
                    {
                        vt.Cell.Trees.Remove(vt);
                        vt.Cell = null;
                    }
                    removeVisualTree(vt);
                    _list.Remove(vt);
                    l.RemoveAt(l.Count - 1);
                    return vt;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Removes all VisualTrees of that given Tree
        /// </summary>
        /// <param name="t">A Tree the Visualtrees of which should be removed.</param>
        /// <returns>A List of all the removed VisualTrees</returns>
        public System.Collections.Generic.IList<VisualTree> RemoveAllVisualTreeRepresentations(Tree t)
        {
            System.Collections.Generic.List<VisualTree> l = new System.Collections.Generic.List<VisualTree>();
            if (_treeToVisualTree.ContainsKey(t))
            {
                // removeVisualTree does not touch the map lists, so iterating this one while
                // removing is allowed.
                foreach (VisualTree vt in _treeToVisualTree[t])
                {
                    removeVisualTree(vt);
                    _list.Remove(vt);
                    l.Add(vt);
                }
                _treeToVisualTree.Remove(t);
            }
            return l;
        }

        /// <summary>
        /// Only detaches vt and raises the event; callers remove it from _list and the map
        /// themselves.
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
                // Copying first means removals from prediction unit tree lists below do not alter
                // the sequence being iterated.
                System.Collections.Generic.List<Tree> treesOfPU = new System.Collections.Generic.List<Tree>();
                foreach (Tree treeOfPU in vt.PredictionUnit.Trees)
                    treesOfPU.Add(treeOfPU);
                // Removes vt's Tree from the prediction unit of every visual of every tree that
                // shared vt's prediction unit.
                foreach (Tree treeOfPU in treesOfPU)
                    if (_treeToVisualTree.ContainsKey(treeOfPU))
                        foreach (VisualTree vtr in _treeToVisualTree[treeOfPU])
                            if (vtr.PredictionUnit != null)
                                vtr.PredictionUnit.Trees.Remove(vt.Tree);
                vt.PredictionUnit = null;
            }
            _visualTreeRemoved(this, new VisualTreeRemovedEventArgs(vt));
        }

        /// <summary>
        /// Every tree is detached and announced through the event before both indexes are emptied.
        /// </summary>
        public void Clear()
        {
            foreach (VisualTree vt in _list)
                removeVisualTree(vt);
            _list.Clear();
            _treeToVisualTree.Clear();
        }

        public void RemoveAt(int index)
        {
            VisualTree vt = this[index];
            removeVisualTree(vt);
            // The Tree of vt must have a map entry, or this lookup throws; the last visual of a
            // Tree removes the whole entry.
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
        /// Same bookkeeping as RemoveAt, but finds vt in _list by search instead of by index.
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

        /// <summary>
        /// Retrieves the count of all the VisualTrees it contains.
        /// </summary>
        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
