/*
 * Volume model choices with display text. BrandelWithIndicatorVariables is marked
 * Browsable(false), which hides it from property grids that honor that attribute, while Naslund is
 * marked browsable.
 */
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public enum VolumeModelType
    {
        [Description("Brandel Simple")]
        BrandelLesser = 0,
        [Description("Söderberg Formheight")]
        SoderbergFormHeight = 1,
        [Description("Brandel Extended (with indicator variables)")]
        [Browsable(false)]
        BrandelWithIndicatorVariables = 2,
        [Description("Näslund")]
        [Browsable(true)]
        Naslund = 3
    }
}
