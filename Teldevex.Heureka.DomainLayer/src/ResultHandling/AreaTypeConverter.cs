/*
 * Converts AreaType values to and from display text drawn from the domain layer's resources.
 */
using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    internal class AreaTypeConverter : ResourceEnumConverter
    {
        /// <summary>
        /// Constructor initializes instances of <see cref="AreaTypeConverter"/>.
        /// </summary>
        public AreaTypeConverter()
            : base(typeof(AreaType), Properties.Resources.ResourceManager)
        {
        }
    }
}
