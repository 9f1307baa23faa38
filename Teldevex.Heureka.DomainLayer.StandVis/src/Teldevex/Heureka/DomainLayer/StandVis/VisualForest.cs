/*
 * Holds what a stand view shows: trees, strip roads, prediction units, a boundary feature and a
 * raster built from that boundary, and paints them onto a Graphics surface. Draw paints the raster
 * first, then a north marker and the boundary rings, then trees and finally strip roads, so later
 * items cover earlier ones. Boundary coordinates are shifted to the envelope's minimum corner and
 * flipped vertically. The selection methods run a SelectionMethod over every tree or road and
 * change only the items whose TrySelect accepts it. VisualForestEventArgs carries a forest
 * instance for event handlers.
 */
using System;
using System.Linq;
using DotSpatial.Data;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Geometry2d;

namespace Teldevex.Heureka.DomainLayer.StandVis
{
    public class VisualForest
    {
        private VisualTreeCollection _treeList;
        private ExtendedBindingList<VisualStripRoad> _stripRoadList;
        private VisualPredictionUnitCollection _predictionUnitList;
        private IFeature _boundary;
        private StandRaster _raster;
        private float _stripRoadWidth;
        private float _stripRoadAutoDistance;
        private float _stripRoadAutoDirection;
        private int _rasterCellSize;
        private IProgressReporter _progressReporter;

        #region accessors

        public float StripRoadWidth
        {
            get { return _stripRoadWidth; }
            // The new width is copied to each road already in the list; a road added afterwards
            // through AddStripRoad is not changed by this setter.
            set 
            { 
                _stripRoadWidth = value;
                foreach(VisualStripRoad stripRoad in _stripRoadList)
                    stripRoad.Width = _stripRoadWidth;
            }
        }

        public float StripRoadAutoDistance
        {
            get { return _stripRoadAutoDistance; }
            set { _stripRoadAutoDistance = value; }
        }

        public float StripRoadAutoDirection
        {
            get { return _stripRoadAutoDirection; }
            set { _stripRoadAutoDirection = value; }
        }
        public int RasterCellSize
        {
            get { return _rasterCellSize; }
            // An equal value keeps the current raster; any other value replaces it with a new
            // StandRaster built from the same boundary and progress reporter.
            set { 
                //only change if value is actually different
                if (value != _rasterCellSize)
                {
                    _rasterCellSize = value;
                    //just create a new raster
                    _raster = new StandRaster(_boundary,_rasterCellSize ,_progressReporter);
                }
            }
        }

        public System.Drawing.SizeF Size
        {
            // Width and height of the boundary envelope, e.g. an envelope from (100,200) to
            // (150,260) gives a size of 50 by 60.
            get { 
                return new System.Drawing.SizeF(
                    (float)_boundary.Geometry.EnvelopeInternal.Width,
                    (float)_boundary.Geometry.EnvelopeInternal.Height); 
            }
        }

        public VisualTreeCollection VisualTrees
        {
            get { return _treeList; }
        }

        public ExtendedBindingList<VisualStripRoad> VisualStripRoads
        {
            get { return _stripRoadList; }
        }

        public VisualPredictionUnitCollection VisualPredictionUnits
        {
            get { return _predictionUnitList; }
        }

        public IFeature PolygonBoundary
        {
            get { return _boundary; }
        }

        public StandRaster Raster
        {
            get { return _raster; }
        }
        #endregion

        #region constructor
        /// <summary>
        /// Sets strip road defaults of width 4, auto direction 45 and auto distance 25, sizes the
        /// tree collection with capacity, and builds the raster at once from the boundary.
        /// </summary>
        public VisualForest(IFeature boundary, int capacity, IProgressReporter progressReporter)
        {
            _progressReporter = progressReporter;
            _stripRoadWidth = 4f;
            _stripRoadAutoDirection = 45f;
            _stripRoadAutoDistance = 25f;
            _boundary = boundary;
            StandVisControlTable sct=new StandVisControlTable();
            // The field is set directly rather than through RasterCellSize, so the raster is built
            // only once, on the last line of the constructor.
            _rasterCellSize = sct.IngrowthRasterCellsize;
            _stripRoadList = new ExtendedBindingList<VisualStripRoad>(true);
            _treeList = new VisualTreeCollection(capacity);
            _predictionUnitList=new VisualPredictionUnitCollection();
            _raster = new StandRaster(boundary,_rasterCellSize,_progressReporter);
            
        }

        #endregion
        public void AddStripRoad(VisualStripRoad road)
        {
            _stripRoadList.Add(road);
        }

        public int AddPredictionUnit(VisualPredictionUnit pu)
        {
           return  _predictionUnitList.Add(pu);
        }

        public void Draw(System.Drawing.Graphics g)
        {

            // The raster is painted first so that the boundary, trees and roads appear over it.
            if (_raster != null)
            {
                _raster.Draw(g);
            }

            // A negative width is passed straight to the pen. The pen is disposed once the
            // boundary rings are drawn.
            System.Drawing.Pen polyPen = new System.Drawing.Pen(System.Drawing.Color.Orange, -1);
            polyPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;

            // Places a small red triangle near the bottom-left of the drawing area, tip upward;
            // with an envelope height of 60 the tip is at (2.5, 54) and the base corners at (4,
            // 59) and (1, 59).
            float diff = (float)_boundary.Geometry.EnvelopeInternal.Height - 6;
            System.Drawing.PointF[] northPointer ={
                                               new System.Drawing.PointF(2.5f, diff),
                                               new System.Drawing.PointF(4, diff + 5),
                                               new System.Drawing.PointF(1, diff + 5)
                                           };
            g.FillPolygon(System.Drawing.Brushes.Red, northPointer);

            if (_boundary != null)
            {
                //translate the boundary to its origin
                double minX = _boundary.Geometry.EnvelopeInternal.MinX;
                double minY = _boundary.Geometry.EnvelopeInternal.MinY;

                //iterate through the boundary collection in case we have more than one geometry, i.e. shapefile import?
                for (int i = 0; i < _boundary.Geometry.NumGeometries; i++)
                {
                    NetTopologySuite.Geometries.Polygon polygon = _boundary.Geometry.GetGeometryN(i) as NetTopologySuite.Geometries.Polygon;
                    if (polygon != null)
                    {
                        // The outer shell and every hole are drawn with the same orange pen.
                        drawList(polygon.Shell, polyPen, g, minX, minY);
                        //now draw the interior rings
                        foreach (NetTopologySuite.Geometries.LinearRing hole in polygon.Holes)
                            drawList(hole, polyPen, g, minX, minY);
                    }
                }
            }

            polyPen.Dispose();

            //iterate through our list of trees and draw them
            for (int i = 0; i < _treeList.Count; i++)
            {
                _treeList[i].Draw(g);
            }

            //and our roads
            for (int i = 0; i < _stripRoadList.Count; i++)
            {
                _stripRoadList[i].Draw(g);
            }
        }
        /// <summary>
        /// Moves each ring coordinate to the envelope origin and flips Y against the envelope
        /// height so larger Y values appear higher on screen; with min (100,200) and height 60, the
        /// point (120,250) becomes (20, 10).
        /// </summary>
        private void drawList(NetTopologySuite.Geometries.LinearRing ring, System.Drawing.Pen pen, System.Drawing.Graphics g, double minX, double minY)
        {
            NetTopologySuite.Geometries.Coordinate[] pnts = ring.Coordinates;

            System.Drawing.PointF[] plist =
                new PointListF(pnts.Select(c => new System.Drawing.PointF(
                            (float)(c.X - minX),
                            (float)(_boundary.Geometry.EnvelopeInternal.Height - (c.Y - minY)))).ToArray()).ToArray();
           
            g.DrawPolygon(pen, plist.ToArray());
        }




        /// <summary>
        /// Trees whose TrySelect rejects the method keep their current Selected value; only
        /// matching trees receive select.
        /// </summary>
        public void SetSelectionOfTrees(SelectionMethod selm, bool select)
        {
            for (int i = 0; i < _treeList.Count; i++)
            {
                if (_treeList[i].TrySelect(selm)) 
                    _treeList[i].Selected = select;
            }
        }

        /// <summary>
        /// Each matching tree flips its own state, so a mixed group stays mixed rather than
        /// becoming all selected or all cleared.
        /// </summary>
        public void ToggleSelectionOfTrees(SelectionMethod selm)
        {
            for (int i = 0; i < _treeList.Count; i++)
            {
                if (_treeList[i].TrySelect(selm))
                    _treeList[i].ToggleSelection();
            }
        }

        /// <summary>
        /// Works like ToggleSelectionOfTrees but over the strip road list.
        /// </summary>
        public void ToggleSelectionOfStripRoads(SelectionMethod selm)
        {
            for (int i = 0; i < _stripRoadList.Count; i++)
            {
                if (_stripRoadList[i].TrySelect(selm))
                    _stripRoadList[i].ToggleSelection();
            }
        }

        /// <summary>
        /// Every tree is written, so a tree that was the info object before but no longer matches
        /// has the flag cleared; several matching trees can all be flagged.
        /// </summary>
        public void SetInfoObject(SelectionMethod selm)
        {
            for (int i = 0; i < _treeList.Count; i++)
            {
                if (_treeList[i].TrySelect(selm))
                    _treeList[i].InfoObject = true;
                else
                    _treeList[i].InfoObject = false;
            }
        }

        /// <summary>
        /// Clears the info flag on every tree without testing any selection.
        /// </summary>
        public void ClearInfoObject()
        {
            for (int i = 0; i < _treeList.Count; i++)
            {
                _treeList[i].InfoObject = false;
            }
        }

    }

    /// <summary>
    /// The constructor is internal, so only code in this assembly can create these arguments.
    /// </summary>
    public class VisualForestEventArgs : EventArgs
    {
        private VisualForest _vforest;
        internal VisualForestEventArgs(VisualForest vforest)
        {
            _vforest = vforest;
        }

        public VisualForest VisualForest { get { return _vforest; } }
    }
}
