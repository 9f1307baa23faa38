using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.HeurekaAPI.Data
{
    /// <summary>
    /// Maps between the flag-based layer type and the plot type used by the simulator.
    /// </summary>
    public static class LayerTypeConverter
    {
        public static PlotTypes FromApiPlotType(this ApiLayerType layerType)
        {
            // Checks run in this order, so a combined value with Trees is a tree plot even if
            // Saplings is also set.
            if (layerType.HasFlag(ApiLayerType.Trees)) return PlotTypes.TreePlot;
            if (layerType.HasFlag(ApiLayerType.Saplings)) return PlotTypes.SaplingPlot;
            if (layerType.HasFlag(ApiLayerType.IngrownTrees)) return PlotTypes.TreePlot;
            if (layerType.HasFlag(ApiLayerType.Overstorey)) return PlotTypes.TreePlot;
            return PlotTypes.NA;
        }

        public static ApiLayerType ToApiPlotType(this PlotTypes plotType)
        {
            if (plotType == PlotTypes.TreePlot) return ApiLayerType.Trees;
            if (plotType == PlotTypes.SaplingPlot) return ApiLayerType.Saplings;
            // Any plot type other than tree or sapling plot, including NA, maps to Trees.
            return ApiLayerType.Trees;
        }
    }
}
