/*
 * Models a strip road as a centre polyline with a width and keeps a closed outline polygon built
 * from the two, used for drawing and hit testing. The outline is rebuilt in the constructor and on
 * each assignment of Width or PointList. Selection changes are reported to the owning binding
 * list. A thin ArrayList subclass adds a typed indexer for roads.
 */
using System;
using System.Linq;
using System.Drawing;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.StandVis.Visual
{
    public class VisualStripRoad : SelectableEntity
    {
        /// <summary>
        /// Outline polygon; it stays null until a rebuild sees two or more points, and a later list
        /// with fewer points leaves the previous outline in place.
        /// </summary>
        PointListF _poly;
        PointListF _plist;
        float _width;
        Pen _drawPen;
        ExtendedBindingList<VisualStripRoad> _collection;

        public float Width
        {
            get { return _width; }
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
            this._collection = collection;

            this.RebuildPoly();

            _drawPen = new Pen(Color.Blue, -1.0f);
        }

        #region Draw and select

        public virtual void Draw(Graphics g)
        {
            // Selected roads are outlined in blue and others in red; when there is no outline,
            // nothing is drawn.
            if (base.Selected)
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

        #endregion

        /// <summary>
        /// After the base handling, passes this road to the owning list's Changed method.
        /// </summary>
        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
            _collection.Changed(this);
        }

        public override bool TrySelect(SelectionMethod selm)
        {
            if (selm == null)
                return false;

            bool result = false;

            // Point and rectangle tests run against the outline polygon, All always matches, and a
            // polygon selection or any other type leaves the result false.
            if (selm.type == SelectionMethod.SelectionType.Point)
            {
                result = Teldevex.Heureka.BaseLayer.Geometry2d.Intersect2D.PointInPolygonF(((SelectByPoint)selm).p, _poly);
            }
            else if (selm.type == SelectionMethod.SelectionType.Rectangle)
            {
                result = Teldevex.Heureka.BaseLayer.Geometry2d.Intersect2D.RectanglePolygonF(((SelectByRectangle)selm).rec, _poly);
            }
            else if (selm.type == SelectionMethod.SelectionType.All)
            {
                result = true;
            }

            return result;
        }






        /// <summary>
        /// Offsets each segment by half the width along the normalized (A, B) pair of its line. The
        /// forward pass adds the first offset start, the intersection of each pair of consecutive
        /// offset lines, and the last offset end. The backward pass does the same, walking from the
        /// last point to the first. Example: two points give four outline points, each segment end
        /// offset once per pass.
        /// </summary>
        void RebuildPoly()
        {
            float hwidth = _width / 2.0f;
            int n = _plist.Count;
            if (n > 1)
            {
                // Capacity 2n matches the count when every join exists: per side, two end points
                // plus n - 2 joins.
                _poly = new PointListF(n * 2);
                // A zeroed line marks that no previous segment exists yet, so the first segment of
                // each pass adds no join point.
                GeneralLineF prevlineA = new GeneralLineF(0.0f, 0.0f, 0.0f);



                for (int i = 1; i < n; ++i)
                {
                    int i_1 = i - 1;
                    GeneralLineF lineA = new GeneralLineF(_plist[i_1], _plist[i]);

                    PointF lineNorm = Teldevex.Heureka.BaseLayer.Geometry2d.GeomMath.Normalize(new PointF(lineA.A, lineA.B));

                    PointF p1 = new PointF(_plist[i_1].X + lineNorm.X * hwidth, _plist[i_1].Y + lineNorm.Y * hwidth);
                    PointF p2 = new PointF(_plist[i].X + lineNorm.X * hwidth, _plist[i].Y + lineNorm.Y * hwidth);
                    GeneralLineF lineA2 = new GeneralLineF(p1, p2);

                    if (i == 1)
                        _poly.Add(p1);

                    if (i <= n - 1 && !prevlineA.IsEmpty())
                    {
                        PointF? int1 = prevlineA.PointOfIntersection(lineA2);
                        // A corner whose offset lines yield no intersection contributes no point,
                        // leaving the outline with fewer than 2n points.
                        if (int1.HasValue)
                            _poly.Add(int1.Value);
                    }
                    if (i == n - 1)
                        _poly.Add(p2);

                    prevlineA = lineA2;
                }

                prevlineA = new GeneralLineF(0.0f, 0.0f, 0.0f);
                // Second side: walks the segments from the end back to the start, each line built
                // from its later point to its earlier one, so the outline returns to the first
                // point.
                for (int i = n - 2; i >= 0; --i)
                {
                    int i_1 = i + 1;
                    GeneralLineF lineB = new GeneralLineF(_plist[i_1], _plist[i]);

                    PointF lineNorm = Teldevex.Heureka.BaseLayer.Geometry2d.GeomMath.Normalize(new PointF(lineB.A, lineB.B));

                    PointF p1 = new PointF(_plist[i_1].X + lineNorm.X * hwidth, _plist[i_1].Y + lineNorm.Y * hwidth);
                    PointF p2 = new PointF(_plist[i].X + lineNorm.X * hwidth, _plist[i].Y + lineNorm.Y * hwidth);
                    GeneralLineF lineB2 = new GeneralLineF(p1, p2);

                    if (i == n - 2)
                        _poly.Add(p1);

                    if (i >= 0 && !prevlineA.IsEmpty())
                    {
                        PointF? int1 = prevlineA.PointOfIntersection(lineB2);
                        if (int1.HasValue)
                            _poly.Add(int1.Value);
                    }
                    if (i == 0)
                        _poly.Add(p2);

                    prevlineA = lineB2;
                }
            }
        }

    }


    /// <summary>
    /// An ArrayList that only adds a typed indexer; Add and the other members still accept any
    /// object, and reading a non-road through the indexer throws InvalidCastException. The indexer
    /// hides the base one rather than overriding it, so code holding an ArrayList reference gets
    /// plain objects.
    /// </summary>
    public class VisualStripRoadCollection : System.Collections.ArrayList
    {
        public VisualStripRoadCollection()
        {
        }

        public VisualStripRoadCollection(int capacity)
            : base(capacity)
        {
        }

        public new VisualStripRoad this[int i]
        {
            get { return (VisualStripRoad)base[i]; }
            set { base[i] = value; }
        }
    }
}
