/*
 * Defines selection shapes for the stand view: a point, a rectangle and a polygon. Each
 * constructor sets the inherited type tag to match its shape. TrySelect implementations switch on
 * that tag and then cast, so a tag that disagrees with the subclass would throw
 * InvalidCastException.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;
using System.Drawing;

namespace Teldevex.Heureka.DomainLayer.StandVis.Visual
{
    public class SelectByPoint : SelectionMethod
    {
        public PointF p;

        public SelectByPoint(PointF p)
        {
            this.p = p;
            type = SelectionType.Point;
        }
    }

    public class SelectByRectangle : SelectionMethod
    {
        public RectangleF rec;

        public SelectByRectangle(RectangleF r)
        {
            rec = r;
            type = SelectionType.Rectangle;
        }
    }

    public class SelectByPolygon : SelectionMethod
    {
        public Teldevex.Heureka.BaseLayer.Geometry2d.PointListF poly;

        public SelectByPolygon(Teldevex.Heureka.BaseLayer.Geometry2d.PointListF poly)
        {
            this.poly = poly;
            type = SelectionType.Polygon;
        }
    }
}
