/*
 * Converts between the API's flag-based layer type and the domain plot type, in both directions,
 * as extension methods. Several API flags collapse onto Trees, so a round trip loses detail:
 * Overstorey maps to Trees and comes back as Trees.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.HeurekaAPI.Data
{
    public static class LayerTypeConverter
    {
        public static PlotTypes FromApiPlotType(this ApiLayerType layerType)
        {
            // Flags are tested in this order, so a value carrying both Trees and Saplings yields
            // Trees.
            if (layerType.HasFlag(ApiLayerType.Trees)) return PlotTypes.Trees;
            if (layerType.HasFlag(ApiLayerType.Saplings)) return PlotTypes.Saplings;
            if (layerType.HasFlag(ApiLayerType.IngrownTrees)) return PlotTypes.Trees;
            if (layerType.HasFlag(ApiLayerType.Overstorey)) return PlotTypes.Trees;
            return PlotTypes.Unknown;
        }

        public static ApiLayerType ToApiPlotType(this PlotTypes plotType)
        {
            if (plotType == PlotTypes.Trees) return ApiLayerType.Trees;
            if (plotType == PlotTypes.Saplings) return ApiLayerType.Saplings;
            // Any plot type other than tree or sapling plot, including Unknown, maps to Trees.
            return ApiLayerType.Trees;
        }
    }
}
