/*
 * Service that exposes a replaceable climate database and returns the climate scenarios as domain
 * objects.
 */
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.ClimateModel
{
    public interface IClimateService : IService
    {
        IClimateDb ClimateDb { get; set; }
        IList<ClimateScenario> GetScenarios();
    }
}
