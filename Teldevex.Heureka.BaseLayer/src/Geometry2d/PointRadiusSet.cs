using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    /// <summary>
    /// Fixed-capacity list of integer points; the backing array is allocated once and never grows,
    /// so Count never exceeds Capacity.
    /// </summary>
    public class PointList
    {
        System.Drawing.Point[] points;
        int count;
        int maxPoints;
        
        public PointList() {
            points = null;
            count = 0;
            maxPoints = 0;
        }
        
        /// <summary>
        /// Discards any earlier contents and capacity; a list built with the parameterless
        /// constructor cannot hold points until this is called.
        /// </summary>
        public void Create(int maxpnts) {
            maxPoints = maxpnts;
            count = 0;
            points = new System.Drawing.Point[maxPoints];
        }
        
        public PointList(int maxpnts) {
            maxPoints = maxpnts;
            count = 0;
            points = new System.Drawing.Point[maxPoints];
        }
        
        public PointList(System.Drawing.Point[] pnts) {
            // Leaves ten free slots after the copied points so a few Add calls succeed before the
            // list is full, e.g. 5 points give capacity 15.
            maxPoints = pnts.GetLength(0)+10;
            points = new System.Drawing.Point[maxPoints];
            pnts.CopyTo(points,0);
            count = pnts.GetLength(0);
        }
        
        public PointList(PointList poly) {
            // Capacity equals the source count, so the copy is full and Add on it does nothing
            // until a point is removed.
            maxPoints  = poly.Count;
            points = new System.Drawing.Point[maxPoints];
            for (int i = 0; i < poly.Count; i++) {
                points[i] = poly[i];
            }
            count = poly.Count;
        }
        
        /// <summary>
        /// Indexes the backing array directly, so indexes from Count up to Capacity-1 are accepted
        /// and read stale or default points.
        /// </summary>
        public System.Drawing.Point this[int i] {
            get {
                return points[i];
            }
            set {
                points[i] = value;
            } 
        }
        
        /// <summary>
        /// When the list is full the point is dropped without error; callers can detect this only
        /// because the returned count did not increase.
        /// </summary>
        public int Add(System.Drawing.Point p) {
            if (count < maxPoints) {
                points[count] = p;
                count++;
            }
            return count;
        }
        
        /// <summary>
        /// Out-of-range positions are ignored; later points shift down one slot, so removal costs
        /// time proportional to the points after pos.
        /// </summary>
        public void RemoveAt(int pos) {
            if (pos >= count || pos < 0) {
                return;
            }
            for (int i=pos; i < (count-1); i++) {
                points[i] = points[i+1];
            }
            count--;
        }
        
        /// <summary>
        /// Returns a new array of exactly Count points, so changing it does not affect the list.
        /// </summary>
        public System.Drawing.Point[] ToArray() {
            System.Drawing.Point[] pts = new System.Drawing.Point[count];
            for (int i=0; i < count; i++) {
                pts[i] = points[i];
            }
            return pts;
        }
        
        /// <summary>
        /// Only resets the count; the array and capacity are kept and old points stay in the slots
        /// until overwritten.
        /// </summary>
        public void Clear() {
            count = 0;
        }
        
        public int Count {
            get { return count; }
        }
        
        public int Capacity {
            get { return maxPoints; }
        }
    }
    
    //polygon as used by the FileIO classes
    public class PolygonShape
    {
        double _area;
        System.Drawing.RectangleF _bbox;
        /// <summary>
        /// Height, left X and reference Y of the bounding box used by the world/local transforms;
        /// ParsePolygon sets the reference Y to the maximum Y, not the minimum.
        /// </summary>
        double _bboxH;
        double _bboxX;
        double _bboxY;
        PointD _centroid;
        List<PointListD> _vertices;
        /// <summary>
        /// One flag per part, true when the part is treated as a hole; it must stay the same length
        /// as the vertex list because most methods index both with the same part number.
        /// </summary>
        bool[] _isHoleCache = null;
        bool _localSpace = false;

        /// <summary>
        /// Filled only by ComputeArea, which appends, so calling it twice without resetting this
        /// list puts new areas after the old ones.
        /// </summary>
        List<double> _partArea;

        public string TreatmentUnitDescription { get { return _treatmentUnitDescription; }
            set { _treatmentUnitDescription = value; }
        }

        public string AreaDescription { get { return _areaDescription; }
            set { _areaDescription = value; }
        }

        /// <summary>
        /// True if the polygon currently is in local space
        /// </summary>
        public bool IsInLocalSpace { get { return _localSpace; } }

        string _areaDescription = string.Empty;
        string _treatmentUnitDescription = string.Empty;

        /// <summary>
        /// Leaves the hole flags null; both Add overloads create them when a part is appended.
        /// </summary>
        public PolygonShape()
        {
            _vertices = new List<PointListD>();
            _isHoleCache = null;
        }

        public PolygonShape(int numparts)
        {
            Create(numparts);
        }

        public PolygonShape(int numparts, double bbX, double bbY, double bbHeight)
        {
            Create(numparts);

            _bboxX = bbX;
            _bboxY = bbY;
            _bboxH = bbHeight;
        }

        /// <summary>
        /// Copy constructor for polygon (deep copy)
        /// </summary>
        /// <param name="other">Polygon to create the copy from</param>
        public PolygonShape(PolygonShape other)
        {
            // Create sets up one empty part and one hole flag per source part before they are
            // overwritten here; the centroid is not copied.
            Create(other.NumParts);
            for (int i = 0; i < other.NumParts; i++)
            {
                _vertices[i] = new PointListD(other._vertices[i]);
                _isHoleCache[i] = other._isHoleCache[i];
            }
            _localSpace = other._localSpace;
            _bbox = other._bbox;
            _bboxX = other._bboxX;
            _bboxY = other._bboxY;
            _bboxH = other._bboxH;
            _partArea = other._partArea == null ? null : new List<double>(other._partArea);
        }

        public PointD Centroid { get { return _centroid; } set { _centroid = value; } }

        public double Area { get { return _area; } set { _area = value; } }

        /// <summary>
        /// The number of shapes in the polygon
        /// </summary>
        public int NumParts { get { return _vertices.Count; } }

        /// <summary>
        /// Bounding box in world coordinates
        /// </summary>
        public System.Drawing.RectangleF BoundingBox
        {
            get { return _bbox; }
            set
            {
                _bbox = value;
                _bboxX = value.X;
                _bboxY = value.Y;
                _bboxH = value.Height;
            }
        }

        /// <summary>
        /// The id of the polygon. Setter/Getter
        /// </summary>
        public System.Guid Guid { get; set; }

        /// <summary>
        /// Returns the point list of polygon at position p
        /// </summary>
        /// <param name="p">Position in polygon vertices to get point list for. Setter/Getter</param>
        /// <returns>Point list of polygon</returns>
        public PointListD this[int p]
        {
            get { return _vertices[p]; }
            set
            {
                _vertices[p] = value;
            }
        }

        /// <summary>
        /// Add polygon to shape
        /// </summary>
        /// <param name="points">Point list to add</param>
        public void Add(PointListD points)
        {
            // Grows the hole flags with false entries until they match the part count, so a newly
            // added part starts as an outer border.
            _vertices.Add(points);
            if (_isHoleCache == null)
            {
                _isHoleCache = new bool[0];
            }
            var list = _isHoleCache.ToList();
            while (_vertices.Count > list.Count)
            {
                list.Add(false);
            }
            _isHoleCache = list.ToArray();
        }

        /// <summary>
        /// The first part with no points is filled before a new part is appended; a new part gets
        /// a false hole flag.
        /// </summary>
        public void Add(PointD[] points)
        {
            var pos = -1;
            //Search for a point list that has been added but got no points
            if (_vertices.Count > 0) {
                for (var i = 0; i < _vertices.Count; i++) {
                    if (_vertices[i].Count == 0) {
                        pos = i;
                        break;
                    }
                } 
            }

            if (pos > -1) {
                //An empty line already exist, use that instead
                foreach (var point in points) {
                    _vertices[pos].Add(point);
                }
            } else {
                Add(new PointListD(points));
            }
        }

        /// <summary>
        /// Only record types 5 and 15 are parsed as polygons; any other type gives null.
        /// </summary>
        public static PolygonShape CreatePolygonShape(byte[] shapefile, System.Guid guid)
        {
            int type = System.BitConverter.ToInt32(shapefile, 0);
            if (type == 5 || type == 15)
            {
                return ParsePolygon(shapefile, guid);
            }
            return null;
        }

        static PolygonShape ParsePolygon(byte[] shapefile, System.Guid guid)
        {
            PolygonShape ret;

            // The record stores the box as Xmin, Ymin, Xmax, Ymax doubles after the 4-byte type,
            // so X max is at offset 20 and Y min at offset 12.
            double bbox_x_min = System.BitConverter.ToDouble(shapefile, 4);
            double bbox_x_max = System.BitConverter.ToDouble(shapefile, 4 + 2 * 8);

            double bbox_y_min = System.BitConverter.ToDouble(shapefile, 4 + 1 * 8);
            double bbox_y_max = System.BitConverter.ToDouble(shapefile, 4 + 3 * 8);

            int numparts = System.BitConverter.ToInt32(shapefile, 36);
            int numpoints = System.BitConverter.ToInt32(shapefile, 40);

            // The header is 44 bytes, then 4 bytes per part index and 16 bytes per point; long
            // arithmetic keeps large counts from overflowing before the comparison.
            if (numparts < 0 || numpoints < 0 ||
                44L + 4L * numparts + 16L * numpoints > shapefile.Length)
            {
                throw new ArgumentException("Polygon record is shorter than its part and point counts require.", nameof(shapefile));
            }

            // One unit is added to each side, so a box from 0 to 10 gets width and height 11.
            double bbWidth = bbox_x_max - bbox_x_min + 1;
            double bbHeight = bbox_y_max - bbox_y_min + 1;

            int[] parts = new int[numparts];

            for (int i = 0; i < numparts; i++)
            {
                parts[i] = System.BitConverter.ToInt32(shapefile, 44 + 4 * i);
                // Part starts must be ascending and within the point count, so every part range
                // computed below is valid.
                if (parts[i] < 0 || parts[i] > numpoints || (i > 0 && parts[i] < parts[i - 1]))
                {
                    throw new ArgumentException("Polygon record contains an invalid part index.", nameof(shapefile));
                }
            }

            PointD[] points = new PointD[numpoints];

            int offset = 44 + 4 * numparts;
            for (int i = 0; i < numpoints; i++)
            {
                points[i].X = System.BitConverter.ToDouble(shapefile, offset + 16 * i);
                points[i].Y = System.BitConverter.ToDouble(shapefile, offset + 16 * i + 8);
            }

            ret = new PolygonShape(numparts)
            {
                Guid = guid,
                BoundingBox = new System.Drawing.RectangleF((float)(bbox_x_min), (float)(bbox_y_min), (float)(bbWidth), (float)(bbHeight)),
                _partArea = new List<double>(),

                _bboxH = bbHeight,
                _bboxX = bbox_x_min,
                _bboxY = bbox_y_max
            };

            for (int i = 0; i < numparts; i++)
            {
                int start = parts[i];
                int end = numpoints;
                if (i + 1 < numparts)
                {
                    end = parts[i + 1];
                }

                // We assume that vertices in parts are given clockwise and that
                // only the last part is conting. In newer version of the ESRI Shape
                // specificiation  this is not true. In such shape-files all polygons
                // are wound clockwise and a number (hard-coded) of low indexed parts 
                // are outer polygons and all rest are holes.
                ret[i] = new PointListD(end - 1 - start);
                // The last point of each part is skipped because shapefile rings repeat the first
                // point at the end; a part of 5 stored points keeps 4.
                for (int j = start; j < end -1; j++) {
                    ret[i].Add(points[j]);
                }
             }

            // Holes, areas and centroid are computed in local space and only the centroid is moved
            // back by TransformLocalToWorld; this order must be kept.
            ret.TransformWorldToLocal();
            ret.EvaluateHoles();
            ret.ComputeArea();
            ret.ComputeCentroid();
            ret.TransformLocalToWorld();

            return ret;
        }

        /// <summary>
        /// The area of a polygon part
        /// </summary>
        /// <param name="index">Id of the polygon in the shape</param>
        /// <returns>The area of the polygon</returns>
        public double PartArea(int index)
        {
            return _partArea[index];
        }

        /// <summary>
        /// Is polygon a hole or an outer border, i.e. clockwise or counter-clockwise
        /// </summary>
        /// <param name="p">Position of polygon to query</param>
        /// <returns>True if polygon is a hole, false if it's an outer border</returns>
        public bool IsAHole(int p)
        {
            return _isHoleCache[p];
        }

        /// <summary>
        /// Compute the centroid based on a non-triangulating method
        /// </summary>
        [Obsolete]
        public void ComputeCentroid2()
        {
            PointD centroid = new PointD(0, 0);
            double signedArea = 0.0;
            double x0 = 0.0; // Current vertex X
            double y0 = 0.0; // Current vertex Y
            double x1 = 0.0; // Next vertex X
            double y1 = 0.0; // Next vertex Y
            double a = 0.0;  // Partial signed area
            double cx = 0;
            double cy = 0;
            double totalSignedArea = 0;

            PointD[] PartCentroid = new PointD[NumParts];

            for (int p = 0; p < NumParts; p++)
            {
                int v = _vertices[p].Count;  // Number of vertices 
                signedArea = 0.0;
                cx = 0;
                cy = 0;

                for (int i = 0; i < v; i++)
                {
                    int j = (i + 1) % v;
                    x0 = _vertices[p][i].X;
                    x1 = _vertices[p][j].X;
                    y0 = _vertices[p][i].Y;
                    y1 = _vertices[p][j].Y;
                    a = x0 * y1 - x1 * y0;
                    signedArea += a;
                    cx += (x0 + x1) * (a);
                    cy += (y0 + y1) * (a);
                }

                // The sums are reset at the start of each part.
                signedArea *= 0.5;
                cx *= (1.0 / (6.0 * (signedArea)));
                cy *= (1.0 / (6.0 * (signedArea)));

                PartCentroid[p] = centroid;
                
                if (_isHoleCache[p])
                {
                    centroid.X -= cx * _partArea[p];
                    centroid.Y -= cy * _partArea[p];
                    totalSignedArea -= _partArea[p];
                }
                else
                {
                    centroid.X += cx * _partArea[p];
                    centroid.Y += cy * _partArea[p];
                    totalSignedArea += _partArea[p];
                }
            }

            centroid.X /= totalSignedArea;
            centroid.Y /= totalSignedArea;

            Centroid = centroid;
        }

        /// <summary>
        /// Translates the polygon from global to local coordinate to ease computations
        /// </summary>
        /// <param name="circle">Circle to get local space from</param>
        /// <param name="part">Part of the polygon to translate</param>
        public void MakePolygonLocalToCircle(CircleF circle, int part)
        {
            for (int i = 0; i < _vertices[part].Count; i++)
            {
                _vertices[part][i] = new PointD(_vertices[part][i].X - circle.Center.X,
                                                _vertices[part][i].Y - circle.Center.Y);
            }
        }

        /// <summary>
        /// Translates the polygon from circle local coordinates to global coordinates
        /// </summary>
        /// <param name="circle">Circle whose space the polygon is in</param>
        /// <param name="part">Part of the polygon to translate</param>
        public void MakePolygonGlobalFromCircle(CircleF circle, int part)
        {
            for (int i = 0; i < _vertices[part].Count; i++)
            {
                _vertices[part][i] = new PointD(_vertices[part][i].X + circle.Center.X,
                                                _vertices[part][i].Y + circle.Center.Y);
            }
        }

        /// <summary>
        /// Computes the overlap of the circle witht the polygon shape
        /// </summary>
        /// <param name="circle">Circle that is intersected with the polygon</param>
        /// <param name="part">Part of poygon to intersect with</param>
        /// <returns>Area of overlapping area between circle and polygon part</returns>
        public double computeCirclePolygonOverlap(CircleD circle, int part, bool hole)
        {
            double ret = 0;

            PointListD pl = _vertices[part];

            for (int i = 0, c = pl.Count; i < c; i++)
            {
                int ip1 = (i + 1) % c;

                PointD p1 = pl[i];
                PointD p2 = pl[ip1];

                PointD[] triangle = { circle.Center, p1, p2 };

                if (p1 == circle.Center || p2 == circle.Center) continue;

                bool isReversed = GeometryLibrary.IsTriangleReversed(triangle);

                ret += GeometryLibrary.ComputeCircleTriangleOverlap2(triangle, circle) * (isReversed ? 1 : -1);
            }

            // The sign depends on winding, so the result is made non-negative; a zero result stays
            // zero.
            if (!(ret > 0)) // circle - polygon intersection is negative. this implies a polygon clockwise polygon (with reverse ordering)
                ret *= -1;

            return ret;
        }

        /// <summary>
        /// Determines if pnt is contained in the part of the polygon
        /// </summary>
        /// <param name="pnt">Point in question</param>
        /// <param name="part">Part of polygon to test against</param>
        /// <returns>True if point is inside polygon part, false otherwise</returns>
        public bool IsPointInside(PointD pnt, int part)
        {
            bool contained = false;
            bool hole = false;

            // Only the given part is tested, so for a hole part this always returns false.
            bool p = Intersect2D.PointInPolygonD(pnt, _vertices[part]);
            if (_isHoleCache[part])
                hole |= p;
            else
                contained |= p;

            return contained && !hole;
        }

        public void InitializeForTest()
        {
            _partArea = new List<double>();
            this.BoundingBox = new System.Drawing.RectangleF(0, 0, 4, 4);

            EvaluateHoles();
            ComputeArea();
            ComputeCentroid();
        }

        void ComputeArea()
        {
            _area = 0;
            for (int i = 0; i < this.NumParts; i++)
            {
                // Part areas are stored unsigned; the hole flags decide whether they add to or
                // subtract from the total, so EvaluateHoles must run first.
                double area = Math.Abs(GeometryLibrary.ShoelaceAlgorithm(_vertices[i]));
                _partArea.Add(area);

                // _isHoleCache[i] == true => detect inner, false => outer
                if (_isHoleCache[i])
                    _area -= _partArea[i];
                else
                    _area += _partArea[i];
            }
        }

        public void ComputeCentroid() {
            PointD totCentroid = new PointD();
            double totWeight = 0.0;
            for (int i = 0; i < NumParts; i++) {
                double weight;
                PointD centroid = centroidOfPolygon(_vertices[i], out weight);
                // Centroids are weighted by unsigned part area, with holes subtracted, giving the
                // centroid of the shape with holes removed.
                totCentroid.X += centroid.X*weight * (_isHoleCache[i] ? -1 : 1);
                totCentroid.Y += centroid.Y*weight * (_isHoleCache[i] ? -1 : 1);
                totWeight += weight * (_isHoleCache[i] ? -1 : 1);
            }
            // If holes cancel the outer area the divisor is zero and the centroid becomes NaN or
            // infinite.
            totCentroid.X /= totWeight;
            totCentroid.Y /= totWeight;

            this.Centroid = totCentroid;
        }

        PointD centroidOfPolygon(PointListD points, out double area) {
            double Cx = 0.0;
            double Cy = 0.0;
            area = GeometryLibrary.ShoelaceAlgorithm(points);
            for (int i = 0; i < points.Count; i++) {
                int j = (i+1) % points.Count;
                PointD ptI = points[i];
                PointD ptJ = points[j];
                Cx += (ptI.X + ptJ.X) * (ptI.X*ptJ.Y - ptJ.X*ptI.Y);
                Cy += (ptI.Y + ptJ.Y) * (ptI.X*ptJ.Y - ptJ.X*ptI.Y);
            }
            // The signed area is used as the divisor so the part centroid is right for either
            // winding; a part with zero area divides by zero.
            Cx = Cx / (6 * area);
            Cy = Cy / (6 * area);
            area = Math.Abs(area);
            return new PointD(Cx, Cy);
        }

        public void Create(int numparts)
        {
            _vertices = new List<PointListD>();
            _isHoleCache = new bool[numparts];
            for (int i = 0; i < numparts; i++)
            {
                _isHoleCache[i] = false;
                _vertices.Add(new PointListD());
            }
        }

        /// <summary>
        /// Assumes holes are listed right after their outer part; collects the following hole parts
        /// until the next outer part.
        /// </summary>
        public List<int> GetHole(int p)
        {
            List<int> ret = new List<int>();

            if (_isHoleCache[p] == true)
                return ret;

            for (int i = p + 1; i < _isHoleCache.Length; i++)
            {
                if (_isHoleCache[i] == false)
                    break;

                ret.Add(i);
            }

            return ret;
        }

        public void SetHole(int p, bool isHole)
        {
            _isHoleCache[p] = isHole;
        }

        public PointF[] GetBoundingBoxPoints()
        {
            var tl = new System.Drawing.PointF(this.BoundingBox.Left, this.BoundingBox.Y);
            var tr = new System.Drawing.PointF(this.BoundingBox.Right, this.BoundingBox.Y);
            var br = new System.Drawing.PointF(this.BoundingBox.Right, this.BoundingBox.Y + this.BoundingBox.Height);
            var bl = new System.Drawing.PointF(this.BoundingBox.Left, this.BoundingBox.Y + this.BoundingBox.Height);

            return new PointF[] { tl, tr, br, bl };
        }

        /// <summary>
        /// Returns 0 when the circle's square bounds miss the vertex bounds, 4 when all four box
        /// corners lie in the circle, otherwise 1.
        /// </summary>
        public int CheckBoundingBox(CircleD circle)
        {
            double xmin = double.MaxValue;
            double ymin = double.MaxValue;
            double xmax = double.MinValue;
            double ymax = double.MinValue;

            foreach (PointListD pl in _vertices)
            {
                foreach (PointD p in pl)
                {
                    if (p.X < xmin) xmin = p.X;
                    if (p.Y < ymin) ymin = p.Y;
                    if (p.X > xmax) xmax = p.X;
                    if (p.Y > ymax) ymax = p.Y;
                }
            }

            if (circle.Center.X + circle.Radius < xmin ||
                circle.Center.Y + circle.Radius < ymin ||
                circle.Center.X - circle.Radius > xmax ||
                circle.Center.Y - circle.Radius > ymax)
                return 0;

            PointD[] pnts = {new PointD((float)xmin, (float)ymin),
                                   new PointD((float)xmax, (float)ymin),
                                   new PointD((float)xmax, (float)ymax),
                                   new PointD((float)xmin, (float)ymax)};

            return GeometryLibrary.AllPointsInCircle(circle, pnts) ? 4 : 1;
        }

        public int CheckBoundingBox(CircleF circle)
        {
            double xmin = double.MaxValue;
            double ymin = double.MaxValue;
            double xmax = double.MinValue;
            double ymax = double.MinValue;

            foreach (PointListD pl in _vertices)
            {
                foreach (PointD p in pl)
                {
                    if (p.X < xmin) xmin = p.X;
                    if (p.Y < ymin) ymin = p.Y;
                    if (p.X > xmax) xmax = p.X;
                    if (p.Y > ymax) ymax = p.Y;
                }
            }

            if (circle.Center.X + circle.Radius < xmin ||
                circle.Center.Y + circle.Radius < ymin ||
                circle.Center.X - circle.Radius > xmax ||
                circle.Center.Y - circle.Radius > ymax)
                return 0;

            PointF[] pnts = {new PointF((float)xmin, (float)ymin),
                                   new PointF((float)xmax, (float)ymin),
                                   new PointF((float)xmax, (float)ymax),
                                   new PointF((float)xmin, (float)ymax)};

            return GeometryLibrary.AllPointsInCircle(circle, pnts) ? 4 : 1;
        }

        /// <summary>
        /// Computes the percentage of circle C inside this shape using Monte-Carlo sampling.
        /// </summary>
        /// <param name="c">Circle to compute intersection of</param>
        /// <param name="numSamples">Number of sample points to test circle against shape</param>
        /// <returns>Value in the range [0..1] expressing how much if the circle resides inside the shape</returns>
        public float PercentageOfCircleInside(CircleF c, int numSamples)
        {
            float ret;

            // Whole-shape test, so holes count as outside.
            bool centerInside = IsPointInside(new PointD(c.Center.X, c.Center.Y)); ;

            // Check if there is any areas outside the circle
            bool foundIntersecion = false;
            for (int pa = 0; pa < this.NumParts; pa++)
            {
                PointListD points = _vertices[pa];

                int numPoints = points.Count;
                if (numPoints > 1)
                {
                    LineSegmentF line = new LineSegmentF(new PointF((float)points[0].X, (float)points[0].Y), new PointF((float)points[1].X, (float)points[1].Y));
                    // p runs up to numPoints so the last segment closes the ring back to point 0.
                    for (int p = 1; p <= numPoints; p++)
                    {
                        line.P2 = new PointF((float)points[p % numPoints].X, (float)points[p % numPoints].Y);
                        foundIntersecion = Intersect2D.LineSegmentCircleF(line, c);
                        if (foundIntersecion)
                            break;

                        line.P1 = line.P2;
                    }
                }

                if (foundIntersecion) break;
            }

            // No edge meets the circle, so the circle is wholly in or out and the center decides.
            if (!foundIntersecion)
            {
                // no areas outside the circle = 100% or 0% inside circle
                ret = centerInside ? 1.0F : 0.0F;
            }
            else
            {
                if (numSamples < 1)
                    numSamples = 1;

                int inCount = 0;
                // Seeded from the tick count, so repeated calls give slightly different estimates.
                System.Random r = new System.Random(Environment.TickCount);
                PointD testPoint = new PointD(-1, -1);
                for (int i = 0; i < numSamples; i++)
                {
                    double theta = r.NextDouble() * 2 * Math.PI;
                    // Radius is square-root distributed so samples are uniform over the circle area.
                    double range = Math.Sqrt(r.NextDouble()) * c.Radius;

                    testPoint.X = c.Center.X + range * Math.Cos(theta);
                    testPoint.Y = c.Center.Y + range * Math.Sin(theta);

                    if (IsPointInside(testPoint))
                        inCount++;
                }

                ret = inCount / (float)numSamples;
            }

            return ret;
        }

        /// <summary>
        /// Computes the percentage of the rectangle rec inside this shape using Monte-Carlo sampling.
        /// </summary>
        /// <param name="rec">Rectangle to compute intersection of</param>
        /// <param name="numSamples">Number of sample points to test rectangle against shape</param>
        /// <returns>Value in the range [0..1] expressing how much if the rectangle resides inside the shape</returns>
        public float PercentageOfRectangleInside(RectangleF rec, int numSamples)
        {
            float ret = float.NaN;

            // Count the number inside - if rectangle is completely inside, the answer is 1 - if it's
            // completely outside the answer is 0.
            int numInside = 0;
            if (IsPointInside(new PointD(rec.Left, rec.Top)))
                numInside++;

            if (IsPointInside(new PointD(rec.Right, rec.Top)))
                numInside++;

            if (IsPointInside(new PointD(rec.Right, rec.Bottom)))
                numInside++;

            if (IsPointInside(new PointD(rec.Left, rec.Bottom)))
                numInside++;

            // When the number inside is 4, all corners of the rectangle are inside the shape,
            // hence the rectangle is considered to be totally inside the shape. This is a special
            // case where we don't use Monte-Carlo sampling but simply returns 1 as the result.
            bool performMonteCarloSampling = true;
            if (numInside == 4)
            {
                ret = 1.0f;
                performMonteCarloSampling = false;
            }
            else if (numInside == 0)
            {
                // Check if the shape {polygons} intersects the rectangle. 
                // Check if one of the lines intersect the rectangle in case
                // numInside is zero. If an intersection is found we let
                // Monte Carlo sampling base the answer - if no intersection
                // is found the rectangle is considered to be totally outside
                // the shape and we return 0 right away.
                LineSegmentF left = new LineSegmentF(rec.Left, rec.Top, rec.Right, rec.Top);
                LineSegmentF right = new LineSegmentF(rec.Right, rec.Top, rec.Right, rec.Bottom);
                LineSegmentF bottom = new LineSegmentF(rec.Left, rec.Bottom, rec.Right, rec.Bottom);
                LineSegmentF top = new LineSegmentF(rec.Left, rec.Top, rec.Left, rec.Bottom);

                bool foundIntersecion = false;
                for (int pa = 0; pa < this.NumParts; pa++)
                {
                    PointListD points = _vertices[pa];

                    // Parts whose bounds do not overlap the rectangle cannot cross it and are
                    // skipped.
                    if (rec.Left > points.Right) continue;
                    if (rec.Right < points.Left) continue;
                    if (rec.Bottom < points.Top) continue;
                    if (rec.Top > points.Bottom) continue;

                    int numPoints = points.Count;
                    if (numPoints > 1)
                    {
                                
                        LineSegmentF line = new LineSegmentF(new PointF((float)points[0].X, (float)points[0].Y), new PointF((float)points[1].X, (float)points[1].Y));
                        for (int p = 0; p <= numPoints; p++)
                        {
                            line.P2 = new PointF((float)points[p % numPoints].X, (float)points[p % numPoints].Y);
                            foundIntersecion = Intersect2D.LineSegmentRectangleF(line, rec, left, right, bottom, top);
                            if (foundIntersecion)
                                break;

                            line.P1 = line.P2;
                        }
                    }

                    if (foundIntersecion) break;
                }

                if (!foundIntersecion)
                {
                    ret = 0.0f;
                    performMonteCarloSampling = false;
                }
            }

            if (performMonteCarloSampling)
            {
                if (numSamples < 1)
                    numSamples = 1;

                int inCount = 0;
                System.Random r = new System.Random(Environment.TickCount);
                PointD testPoint = new PointD(-1, -1);
                for (int i = 0; i < numSamples; i++)
                {
                    testPoint.X = rec.Left + rec.Width * r.NextDouble();
                    testPoint.Y = rec.Top + rec.Height * r.NextDouble();

                    if (IsPointInside(testPoint))
                        inCount++;
                }

                ret = inCount / (float)numSamples;
            }

            return ret;
        }

        /// <summary>
        /// Determines if the point pnt is inside this polygon shape
        /// </summary>
        /// <param name="pnt">Point to query the interior of the polygon for</param>
        /// <returns>True if point is inside polygon shape, false otherwise</returns>
        public bool IsPointInside(PointD pnt)
        {
            bool contained = false;
            bool hole = false;

            for (int pa = 0; pa < NumParts; pa++)
            {
                bool cont = Intersect2D.PointInPolygonD(pnt, _vertices[pa]);
                if (_isHoleCache[pa])
                    hole |= cont;
                else
                    contained |= cont;
            }

            return contained && !hole;
        }

        public void EvaluateHoles()
        {
            for (int p = 0; p < NumParts; p++)
            {
                PointListD poly1 = _vertices[p];
                for (int pa = 0; pa < NumParts; pa++)
                {
                    if (p == pa) continue;

                    PointListD poly2 = _vertices[pa];

                    // If 80% of the second polygon is within the first it could be a hole, mark it as such
                    if (poly2.Count((t) => Intersect2D.PointInPolygonD(t, poly1)) < 4 * poly2.Count / 5d)
                        continue;

                    // second polygon within first, it is considered to be a hole
                    _isHoleCache[pa] = true;
                }

            }
        }

        /// <summary>
        /// Transforms the polygon from the world space to a local space that simplifies polygon centroid computations
        /// </summary>
        public void TransformWorldToLocal()
        {
            if (_localSpace)
                return;
            
            for (int i = 0; i < NumParts; i++)
            {
                PointListD pts = _vertices[i];
                for (int p = 0; p < pts.Count; p++)
                {
                    // Local space shifts by the box origin and flips Y so it grows downward from
                    // the reference Y.
                    double x = pts[p].X - _bboxX;
                    double y = pts[p].Y - _bboxY;

                    y = _bboxH - y;

                    pts[p] = new PointD(x, y);
                }
            }

            double Cx = Centroid.X - _bboxX;
            double Cy = _bboxH - (Centroid.Y - _bboxY);
            Centroid = new PointD(Cx, Cy);

            _localSpace = true;
        }

        public void TransformWorldToLocalInclBBox()
        {
            if (_localSpace) return;

            for (int i = 0; i < NumParts; i++)
            {
                PointListD pts = _vertices[i];
                for (int p = 0; p < pts.Count; p++)
                {
                    double x = pts[p].X - _bbox.X;
                    double y = pts[p].Y - _bbox.Y;

                    y = _bbox.Height - y;

                    pts[p] = new PointD(x, y);
                }
            }
            // The local box keeps its size but has Y equal to its height, not 0.
            this.BoundingBox = new RectangleF(0, _bbox.Height, _bbox.Width, _bbox.Height);

            _localSpace = true;
        }

        /// <summary>
        /// Transforms the polygon from local space to the world space it originated from
        /// </summary>
        public void TransformLocalToWorld()
        {
            // Also moves the centroid, so the centroid must already be in local space when this
            // runs.
            if (!_localSpace) return;

            for (int i = 0; i < NumParts; i++)
            {
                PointListD pts = _vertices[i];
                for (int p = 0; p < pts.Count; p++)
                {
                    //Affine tranformation
                    double y = _bboxH - pts[p].Y;
                    double x = pts[p].X + _bboxX;

                    y += _bboxY;

                    pts[p] = new PointD(x, y);
                }
            }

            //Finally do the centroid
            double Cy = _bboxH - Centroid.Y;
            double Cx = _bboxX + Centroid.X;
            Cy += _bboxY;
            Centroid = new PointD(Cx, Cy);
            _localSpace = false;
        }

        /// <summary>
        /// Moves vertices only; bounding box and centroid are left unchanged.
        /// </summary>
        public void Translate(double dx, double dy)
        {
            for (int i = 0; i < NumParts; i++)
            {
                PointListD pts = _vertices[i];
                for (int p = 0; p < pts.Count; p++)
                {
                    //Affine tranformation
                    double x = pts[p].X + dx;
                    double y = pts[p].Y + dy;

                    pts[p] = new PointD(x, y);
                }
            }
        }
    }
}
