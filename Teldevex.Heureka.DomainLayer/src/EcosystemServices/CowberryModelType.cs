/*
 * Two model choices whose Description attributes hold display names that differ from the member
 * names; the first is 0 and the default.
 */
using System.CodeDom.Compiler;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.EcosystemServices
{
    public enum CowberryModelType
    {
        [System.ComponentModel.Description("Anna Sample")]
        Bohlin,
        [System.ComponentModel.Description("Erik Example")]
        Hedwall
    }
}
