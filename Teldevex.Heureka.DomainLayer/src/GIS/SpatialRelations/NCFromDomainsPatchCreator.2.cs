/*
 * Evaluates a forest domain template against all treatment unit infos of a root area and, for each
 * resulting domain, looks up its nature conservation control table. Before that, the root area is
 * added to a clone of the analysis area made without its selection.
 */
using System.Linq;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.NatureConservation;

namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    public static class NCFromDomainsPatchCreator
    {
        public static void CreatePatches(AnalysisArea analysisArea, Area rootArea, ForestDomainTemplate domainTemplate)
        {
            analysisArea.CloneWithoutSelection().Areas.Add(rootArea);
            TreatmentUnitInfoCollection tUnitCollection = rootArea.AllTreatmentUnitInfos;
            // ToList runs the domain evaluation once, before the loop starts.
            var keyVals = domainTemplate.EvaluateForestDomains(domainTemplate.Project, tUnitCollection).ToList();
            
            foreach (var keyval in keyVals)
            {
                var domain = keyval.Key;
                // The null-conditional yields null when the domain has no settings category.
                var catLayers = domain.DomainSettingsCategory?.GetControlTable<NatureConservationControlTable>();
            }
        }
    }
}
