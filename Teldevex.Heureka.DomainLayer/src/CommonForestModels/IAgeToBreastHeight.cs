/*
 * Plugin contract that is set up for a prediction unit, fills in years on site data, and answers
 * years for a site index and species group. An enum names the two model choices.
 */
using System.CodeDom.Compiler;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public enum AgeToBreastHeightModel
    {
        Tax,
        Elfving
    }

    public interface IAgeToBreastHeight : IPlugin
    {
        void SetupForPredictionUnit(PredictionUnit pUnit);
        void AssignYears(SiteData siteData);
        double GetYears(double siteIndex, SpeciesGroupCode speciesGroupCode);
    }
}
