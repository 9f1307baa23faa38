/*
 * Specializes ResourceEnumConverter for the AreaType enum, handing its constructor that type and
 * the Properties.Resources resource manager.
 */
using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    class AreaTypeConverter : ResourceEnumConverter
    {
        public AreaTypeConverter() : base(typeof(AreaType), Properties.Resources.ResourceManager)
        {
        }
    }
}
