/*
 * Contract for regeneration models that give per-species-group scale and shape parameters for the
 * selected species groups and a current tree count for a species group over an area.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
    public interface IModelRegeneration
    {
        List<SpeciesGroupCode> SpeciesIncluded { get; set; }
        Dictionary<SpeciesGroupCode, double> ScaleParameters { get; }
        Dictionary<SpeciesGroupCode, double> ShapeParameters { get; }
        double GetNrOfCurrentTreeSpecies(SpeciesGroupCode speciesGroupCode, double area);
    }
}
