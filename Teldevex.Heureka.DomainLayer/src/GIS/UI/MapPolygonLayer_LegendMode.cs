/*
 * Wraps the layer's LegendSymbolMode in a public read-write property that passes values straight
 * through, adding no logic.
 */
using DotSpatial.Controls;
using DotSpatial.Symbology;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    /// <summary>
    /// DotSpatial polygon map layer that exposes its legend symbol mode
    /// </summary>
    public class MapPolygonLayer_LegendMode : MapPolygonLayer
    {
        public SymbolMode LegendSymbolMode2
        {
            get { return this.LegendSymbolMode; }
            set { this.LegendSymbolMode = value; }
        }
    }
}
