/*
 * Treats every public double property of HabitatData as a habitat species, found by reflection,
 * and checks species names against that list.
 */
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.HabitatModel;


[TreatmentUnitResult(Description = "Habitat Data", GeneratedResult = false, TreatmentResult = true)]
[HelpPage("HabitatData_Results", HelpPageType.Help)]
public class HabitatData
{
    public HabitatData() { }

    public static bool SpeciesExists(string species)
    {
        // Exact, case-sensitive match against property names; the list is rebuilt by reflection on
        // every call.
        return GetSpecies().Contains(species);
    }
    
    public static List<string> GetSpecies()
    {
        var list = new List<string>();
        var properties = typeof(HabitatData).GetProperties();
        foreach (var p in properties)
        {
            if (p.PropertyType == typeof(double))
                list.Add(p.Name);
        }
        return list;
    }
}
