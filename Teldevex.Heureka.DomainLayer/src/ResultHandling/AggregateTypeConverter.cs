/*
 * Converts AggregateType values to and from display text taken from the domain layer's resources.
 */
using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    internal class AggregateTypeConverter : ResourceEnumConverter
    {
        /// <summary>
        /// Constructor initializes instances of <see cref="AggregateTypeConverter"/>.
        /// </summary>
        public AggregateTypeConverter()
            : base(typeof(AggregateType), Properties.Resources.ResourceManager)
        {
        }
    }
}
