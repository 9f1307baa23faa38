using Teldevex.Heureka.BaseLayer.ComponentModel;

using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling {
    /// <summary>
    /// <seealso cref="ResourceEnumConverter"/>
    /// </summary>
    internal class CategoryAssignmentMethodConverter : ResourceEnumConverter {

        /// <summary>
        /// <seealso cref="ResourceEnumConverter"/>
        /// </summary>
        public CategoryAssignmentMethodConverter() : base(typeof(CategoryAssignmentMethod), Resources.ResourceManager) { }
    }
}
