/*
 * Defines a volume model that keeps all of TreeVolumeBrandelLesser's behaviour and changes only
 * the model type it sets and the plugin name it reports.
 */
namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public class TreeVolumeBrandelWithIndicatorVariables : TreeVolumeBrandelLesser
    {
        public TreeVolumeBrandelWithIndicatorVariables()
        {
            _modelType = VolumeModelType.BrandelWithIndicatorVariables;

        }

        public override string Name
        {
            get
            {
                return "Brandel With Indicator Variables";
            }
        }
    }

}
