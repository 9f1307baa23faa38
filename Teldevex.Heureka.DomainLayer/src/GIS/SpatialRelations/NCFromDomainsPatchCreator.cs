/*
 * Evaluates the forest domains of a root area's treatment units and looks up each domain's nature
 * conservation control table. The root area is first added to the areas of a copy of the analysis
 * area made without its selection. Domains that have no settings category are passed over.
 */
namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    using Forest;
    using ForestDomainHandling;
    using NatureConservation;
    using ResultHandling.InitialStateHandling;

    public static class NCFromDomainsPatchCreator
    {
        public static void CreatePatches(AnalysisArea analysisArea, Area rootArea, ForestDomainTemplate domainTemplate)
        {
            // Put it in analysis area for now
            analysisArea.CloneWithoutSelection().Areas.Add(rootArea);

            var treatmentUnitInfos =  rootArea.AllTreatmentUnitInfos;
            var domainsAndUnitinfo = domainTemplate.EvaluateForestDomains(domainTemplate.Project, 
                treatmentUnitInfos, false, null, null); 

            // for each domain
            foreach (var x in domainsAndUnitinfo)
            {
                // find the control table
                var domain = x.Key;
                domain.DomainSettingsCategory?.GetControlTable<NatureConservationControlTable>();
            }
           
        }
    }
}
