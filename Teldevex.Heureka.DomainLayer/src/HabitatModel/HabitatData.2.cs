/*
 * Treats the public properties of type double on HabitatData as species names: GetSpecies collects
 * their names by reflection, and SpeciesExists checks whether a given name is among them.
 */
namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NetTopologySuite.Geometries;
    using Teldevex.Heureka.BaseLayer.Utilities;
    using Teldevex.Heureka.DomainLayer.Forest;

    [TreatmentUnitResult(GeneratedResult = false, TreatmentResult = true, Description = "Habitat Data")]
    [HelpPage("HabitatData_Results", HelpPageType.Help)]
    public class HabitatData
    {
        public HabitatData()
        {
        }

        public static bool SpeciesExists(string species)
        {
            // The list is rebuilt on each call, and the match is exact and case-sensitive.
            return GetSpecies().Contains(species);
        }

        public static List<string> GetSpecies()
        {
            List<string> species = new List<string>();
            foreach (System.Reflection.PropertyInfo prop in typeof(HabitatData).GetProperties())
            {
                // Only properties typed exactly double count; double? and other numeric types are
                // left out.
                if (prop.PropertyType == typeof(double))
                {
                    species.Add(prop.Name);
                }
            }

            return species;
        }
    }
}
