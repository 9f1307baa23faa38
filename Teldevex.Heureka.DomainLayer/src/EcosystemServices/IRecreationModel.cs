/*
 * Computes a recreation value for a treatment unit in one period, before or after treatment; the
 * results list is optional and defaults to null.
 */
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.EcosystemServices
{
    public interface IRecreationModel
    {
        double Calculate(TreatmentUnit tUnit, int period, bool before, IList<Result> results = null);
    }
}
