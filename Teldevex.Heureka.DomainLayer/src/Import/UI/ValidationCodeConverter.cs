/*
 * Supplies ResourceEnumConverter with the ValidationCode enum type and the DomainLayer Properties
 * Resources.ResourceManager. The conversion itself happens in that base class.
 */
using System.Diagnostics.CodeAnalysis;

using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.Import.UI {

    public class ValidationCodeConverter : ResourceEnumConverter {

        public ValidationCodeConverter() : base(
                typeof(ValidationCode), Resources.ResourceManager) {
        }
    }
}
