namespace Teldevex.Heureka.DomainLayer.CommonForestModels {

    /// <summary>
    /// Contains dictionary of speciesGroup/value pairs. All speciesGroups are always represented in the collection.
    /// If a value for a specific speciesGroup is not defined, a zero value is returned.
    /// </summary>
    public class SpeciesGroupDict : SpeciesGroupDict<double> { }
}
