/*
 * Specializes ResourceEnumConverter for the AggregateType enum, handing its constructor that type
 * and the Properties.Resources resource manager.
 */
using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    class AggregateTypeConverter : ResourceEnumConverter
    {
        public AggregateTypeConverter() : base(typeof(AggregateType), Properties.Resources.ResourceManager)
        {
        }
    }
}
