/*
 * A single model choice with value 0, so any default-initialised HeatherModelType already selects
 * it; its Description holds a display name.
 */
using System.CodeDom.Compiler;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.EcosystemServices
{
    public enum HeatherModelType
    {
        [System.ComponentModel.Description("Erik Example")]
        Hedwall
    }
}
