/*
 * Chooses between two model variants; Simple is 0 and so the default value.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.BaseLayer.Services;


namespace Teldevex.Heureka.DomainLayer.Biomass
{
    public enum MarklundModelType
    {
        Simple,
        Advanced
    }

}
