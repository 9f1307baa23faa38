using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// Interface to define the properties implemented to make initial adjustments to the standard Model4AM equations.
    /// </summary>
    public interface IModelRegeneration 
    {
        /// <summary>
        /// List of tree species for which parameters were adjusted.
        /// </summary>
        List<SpeciesGroupCode> SpeciesIncluded { get; set; }

        /// <summary>
        /// Dictionary of scale parameters by tree species where SpeciesGroupCode is key.
        /// </summary>
        Dictionary<SpeciesGroupCode, double> ScaleParameters { get; }

        /// <summary>
        /// Dictionary of shape parameters by tree species where SpeciesGroupCode is key.
        /// </summary>
        Dictionary<SpeciesGroupCode, double> ShapeParameters { get; }

        /// <summary>
        /// Return the number of stems of a species in ha in an individual or part of individual tree that calculated from given area of the individual tree.
        /// </summary>
        /// <param name="speciesGroupCode">Tree species by enum</param>
        /// <param name="area">The area of the tree</param>
        /// <returns>The calculated number of stems</returns>
        double GetNrOfCurrentTreeSpecies(SpeciesGroupCode speciesGroupCode, double area);
    }
}
