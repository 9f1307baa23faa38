/*
 * Plot circles for drawing prediction units, a typed list for them, and small selection helpers: a
 * base that tracks a selected flag and notifies on changes, and selection-method objects tagged
 * with a selection type.
 */
using System.Drawing;
using Teldevex.Heureka.BaseLayer.Geometry2d;

namespace Teldevex.Heureka.DomainLayer.StandVis
{
    public class VisualPredictionUnit
    {
        public CircleF Circle
        {
            get
            {
                return _circ;
            }
        }

        public VisualPredictionUnit(float x, float y, float radius)
        {
            _circ = new CircleF(x, y, radius);
        }
        /// <summary>
        /// Draws the circle's outline; its bounding box starts at the centre minus the radius.
        /// </summary>
        public virtual void Draw(Graphics g)
        {
            g.DrawEllipse(_drawPen, _circ.Center.X - _circ.Radius, _circ.Center.Y - _circ.Radius, _circ.Radius * 2, _circ.Radius * 2);
        }

        private CircleF _circ;
        // A single pen is shared by all plots and reused for every Draw.
        private static readonly Pen _drawPen = new Pen(Color.Black, -1f);
    }

    /// <summary>
    /// The typed indexer casts on read, so items added through the untyped ArrayList methods must
    /// be VisualPredictionUnit.
    /// </summary>
    public class VisualPredictionUnitCollection : System.Collections.ArrayList
    {

        public VisualPredictionUnitCollection() { }
        public VisualPredictionUnitCollection(int capacity) : base(capacity) { }
        public new VisualPredictionUnit this[int i]
        {
            get
            {
                return (VisualPredictionUnit)(base[i]);
            }
            set
            {
                base[i] = value;
            }
        }
    }
/// <summary>
/// Base class for selectable entities on the VisualForest class
/// </summary>
public class SelectableEntity
    {
        virtual protected void OnSelectionChanged() { }
        public SelectableEntity()
        {
            sel = false;
        }
        /// <summary>
        /// The setter notifies only when the value actually changes.
        /// </summary>
        public bool Selected
        {
            get { return sel; }
            set {
                bool prev = sel;
                sel = value;
                if (sel != prev) OnSelectionChanged();
            }
        }
        /// <summary>
        /// Unlike the setter, this always notifies and returns the new state.
        /// </summary>
        public bool ToggleSelection()
        {
            sel = !sel;
            OnSelectionChanged();
            return sel;
        }
        /// <summary>
        /// By default nothing is selectable.
        /// </summary>
        public virtual bool TrySelect(SelectionMethod selm) { return false; }
        private bool sel;
    }

    public class SelectionMethod
    {
        public enum SelectionType{ None,
            All,
            Point,
            Rectangle,
            Polygon
        };

        public SelectionMethod()
        {
            type = SelectionType.None;
        }

        public SelectionType type;
    }
    public class SelectAll : SelectionMethod
    {
        public SelectAll():base()
        {
            type = SelectionType.All;
        }
    }
    public class SelectByPoint : SelectionMethod
    {
        public SelectByPoint(PointF p):base()
        {
            this.p = p;
            type = SelectionType.Point;
        }
        public PointF p;
    }
}
