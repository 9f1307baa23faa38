/*
 * Builds a ResourceEnumConverter for HabitatModelType that draws on the DomainLayer
 * Resources.ResourceManager.
 */
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    internal class HabitatModelTypeConverter : ResourceEnumConverter
    {
        public HabitatModelTypeConverter()
            : base(typeof(HabitatModelType), Resources.ResourceManager)
        {
        }
    }
}
