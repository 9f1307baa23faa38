/*
 * Lists the two bilberry cover models that RecreationControlTable.BilberryModel chooses between,
 * Bohlin being its declared default; each member's Description attribute gives the text shown for
 * it.
 */
using System.CodeDom.Compiler;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.EcosystemServices
{
    /// <summary>
    /// Bilberry model variants, each named after its model.
    /// </summary>
    public enum BilberryModelType
    {
        [System.ComponentModel.Description("Anna Sample")]
        Bohlin,
        [System.ComponentModel.Description("Erik Example.")]
        Hedwall
    }
}
