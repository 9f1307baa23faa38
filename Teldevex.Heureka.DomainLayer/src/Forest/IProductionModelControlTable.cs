/*
 * Internal interface, usable only inside this assembly, with a single read-write MinDiameter
 * value.
 */
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Forest.DB;


namespace Teldevex.Heureka.DomainLayer.Forest
{
    internal interface IProductionModelControlTable
    {
        double MinDiameter { get; set; }
    }


}
