/*
 * Holds one forest stand for display: its boundary feature, a raster built from that boundary,
 * lists of trees, strip roads and prediction units, and the strip-road defaults. Draw paints in
 * layers: the raster, then a red marker triangle, then each polygon's shell and holes in orange
 * shifted so the envelope's lower-left corner sits at the origin, then trees, then strip roads, so
 * later layers cover earlier ones. The selection methods walk the tree or strip-road lists, ask
 * each item whether a SelectionMethod hits it, and change only the state of the items it hits.
 */
using DotSpatial.Data;
using ILinearRing = NetTopologySuite.Geometries.LinearRing;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.BaseLayer.UICommands;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.StandVis.Visual
{
    /// <summary>
    /// Carries the VisualForest that an event concerns to its handlers.
    /// </summary>
    public class VisualForestEventArgs : EventArgs
    {
        private VisualForest _vforest;

        internal VisualForestEventArgs(VisualForest vforest)
        {
            _vforest = vforest;
        }

        public VisualForest VisualForest
        {
            get { return _vforest; }
        }
    }

    public class VisualForest
    {
        VisualTreeCollection _treeList;
        ExtendedBindingList<VisualStripRoad> _stripRoadList;
        VisualPredictionUnitCollection _predictionUnitList;
        IFeature _boundary;
        StandRaster _raster;
        float _stripRoadWidth;
        float _stripRoadAutoDistance;
        float _stripRoadAutoDirection;
        int _rasterCellSize;
        IProgressReporter _progressReporter;

        /// <summary>
        /// Gets or sets the width (in meters) of the strip road.
        /// </summary>
        /// <value>
        /// The width of the strip road.
        /// </value>
        public float StripRoadWidth
        {
            get
            {
                return _stripRoadWidth;
            }
            set 
            {
                // The new width is stored for later use and pushed to every road already in the
                // list; AddStripRoad does not apply it, so a road added afterwards keeps the width
                // it was created with.
                _stripRoadWidth = value;

                // Now change the width of all existing strip roads too.
                foreach (var road in this._stripRoadList)
                {
                    road.Width = _stripRoadWidth;
                }
            }
        }

        /// <summary>
        /// The autodistance (in meter) between strip road lines.
        /// </summary>
        public float StripRoadAutoDistance
        {
            get { return _stripRoadAutoDistance; }
            set { _stripRoadAutoDistance = value; }
        }

        /// <summary>
        /// Gets or sets the strip road auto direction. 0=north, 90=east
        /// </summary>
        /// <value>
        /// The strip road auto direction.
        /// </value>
        public float StripRoadAutoDirection 
        {
            get { return _stripRoadAutoDirection; }
            set { _stripRoadAutoDirection = value; }
        }
 
        /// <summary>
        /// Gets or sets the size (in meters) of the cell in the raster (ingrowth, regeneration, mortality).
        /// </summary>
        /// <value>
        /// The size of the raster cell.
        /// </value>
        public int RasterCellSize
        {
            get
            {
                return _rasterCellSize;
            }
            set 
            {
                // The raster is rebuilt only on a real change, so assigning the current value
                // keeps the existing raster, while any new value replaces it with a freshly built
                // one.
                if (value != _rasterCellSize)
                {
                    _rasterCellSize = value;
                    _raster = new StandRaster(_boundary, _rasterCellSize, _progressReporter);
                }
            }
        }

        /// <summary>
        /// Bounding-box extent of the boundary, not its polygon area: a boundary spanning x 100 to
        /// 300 and y 50 to 150 gives 200 by 100.
        /// </summary>
        public SizeF Size { get { return new SizeF( (float)_boundary.Geometry.EnvelopeInternal.Width, (float)_boundary.Geometry.EnvelopeInternal.Height); } }

        public VisualTreeCollection VisualTrees { get { return _treeList; } }

        public ExtendedBindingList<VisualStripRoad> VisualStripRoads { get { return _stripRoadList; } }

        public VisualPredictionUnitCollection VisualPredictionUnits { get { return _predictionUnitList; } }

        public IFeature PolygonBoundary { get { return _boundary; } }
        
        public StandRaster Raster { get { return _raster; } }

        public VisualForest(
            IFeature boundary,  
            int capacity,
            IProgressReporter progressReporter)
        {
            _progressReporter = progressReporter;
            //standard values at start
            _stripRoadWidth = 4;
            _stripRoadAutoDirection = 45;
            _stripRoadAutoDistance = 25;

            _boundary = boundary;
            // The cell size comes from a new control table and must be set before the raster is
            // built below, which uses it together with the boundary assigned just above.
            _rasterCellSize = (new StandVisControlTable()).IngrowthRasterCellsize;
            _stripRoadList = new ExtendedBindingList<VisualStripRoad>(true);
            _treeList = new VisualTreeCollection(capacity);
            _predictionUnitList = new VisualPredictionUnitCollection();
            _raster = new StandRaster(boundary, _rasterCellSize, _progressReporter);
        }
        
        public void AddStripRoad(VisualStripRoad road)
        {
            _stripRoadList.Add(road);
        }

        public int AddPredictionUnit(VisualPredictionUnit pu)
        {
            // Returns whatever the prediction-unit collection's Add returns.
            return _predictionUnitList.Add(pu);
        }

        public void Draw(Graphics g)
        {
            if (_raster != null)
            {
                _raster.Draw(g);
            }

            // The pen outlines the boundary rings and is disposed once the boundary loop has
            // finished.
            System.Drawing.Pen pen = new Pen(Color.Orange, -1f);
            pen.DashStyle = DashStyle.Solid;
            // Places the marker near the top of the envelope: with height 200 the apex is at (2.5,
            // 194) and the base runs from x 1 to 4 at y 199, giving a triangle 3 wide and 5 tall.
            float hi = (float)(_boundary.Geometry.EnvelopeInternal.Height - 6);
            PointF[] pts = 
            {
                new PointF(2.5f, hi),
                new PointF(4f, hi+5),
                new PointF(1f, hi+5)                
            };
            g.FillPolygon(Brushes.Red, pts);
            

            if (_boundary != null)
            {
                // Every vertex is shifted by the envelope's minimum: with minimum (1200, 800), a
                // vertex at (1250, 830) is drawn at (50, 30).
                var minX = _boundary.Geometry.EnvelopeInternal.MinX;
                var minY = _boundary.Geometry.EnvelopeInternal.MinY;
                for (var i = 0; i < _boundary.Geometry.NumGeometries; i++)
                {
                    // The cast filters out non-polygon parts, so only polygons in the boundary
                    // geometry are outlined.
                    var p = _boundary.Geometry.GetGeometryN(i) as Polygon;
                    if (p != null)
                    {
                        drawList(p.Shell, pen, g, minX, minY);
                        foreach (var hole in p.Holes)
                        {
                            drawList(hole, pen, g, minX, minY);
                        }
                    }
                }
            }

            pen.Dispose();

            // Trees and then strip roads are drawn after the boundary, so they appear above it and
            // roads appear above trees.
            for (var i=0; i<_treeList.Count; i++)
            {
                _treeList[i].Draw(g);
            }

            for (var i=0; i<_stripRoadList.Count; i++)
            {
                _stripRoadList[i].Draw(g);
            }

        }

        private void drawList(ILinearRing ring, Pen pen, Graphics g, double minX, double minY)
        {
            // Each coordinate is moved into the envelope-relative frame and narrowed to float
            // before GDI+ draws the closed outline.
            PointF[] pts = new PointListF(ring.Coordinates
                .Select(c => new PointF((float)(c.X-minX), (float)(c.Y-minY)))
                .ToArray()).ToArray();
            g.DrawPolygon(pen, pts.ToArray());
        }

        //Selecting option...

        public void SetSelectionOfTrees(SelectionMethod selm, bool select)
        {
            // Only trees that TrySelect reports as hit get the given value; all others keep their
            // current state, so repeated calls add to or remove from the existing selection.
            for (var i = 0; i < this.VisualTrees.Count; i++)
            {
                if (this.VisualTrees[i].TrySelect(selm))
                {
                    this.VisualTrees[i].Selected = select;
                }
            }
        }

        public void ToggleSelectionOfTrees(SelectionMethod selm)
        {
            for (var i = 0; i < this.VisualTrees.Count; i++)
            {
                // Hit trees flip their selection individually, so a hit set of mixed selected and
                // unselected trees stays mixed.
                if (this.VisualTrees[i].TrySelect(selm))
                {
                    this.VisualTrees[i].ToggleSelection();
                }
            }
        }

        public void ToggleSelectionOfStripRoads(SelectionMethod selm)
        {
            for (var i = 0; i < this._stripRoadList.Count; i++)
            {
                // Works like the tree toggle but over strip roads.
                if (this._stripRoadList[i].TrySelect(selm))
                {
                    this._stripRoadList[i].ToggleSelection();
                }
            }
        }

        public void SetInfoObject(SelectionMethod selm)
        {
            for (var i = 0; i < this.VisualTrees.Count; i++)
            {
                // Unlike selection, every tree's InfoObject is rewritten on each call: hits become
                // true and all others false, so several trees can carry the flag if the method
                // hits several.
                if (this.VisualTrees[i].TrySelect(selm))
                {
                    this.VisualTrees[i].InfoObject = true;
                }
                else
                {
                    this.VisualTrees[i].InfoObject = false;
                }
            }
        }
        public void ClearInfoObject()
        {
            // Resets the flag on every tree; strip roads are not affected.
            for (var i = 0; i < this.VisualTrees.Count; i++)
            {
                this.VisualTrees[i].InfoObject = false;
            }
        }
    }
}
