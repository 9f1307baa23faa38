/*
 * Attaches a default value to a property, either for one species group or, through the
 * one-argument constructor, for every species group; AllowMultiple lets a property hold several
 * such defaults side by side.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class SpeciesDefaultValueAttribute : Attribute
    {
        SpeciesGroupCode _species;
        object _value;
        bool _allSpecies;

        public SpeciesDefaultValueAttribute(SpeciesGroupCode species, object value)
        {
            _species = species;
            _value   = value;
            _allSpecies = false;
        }

        /// <summary>
        /// Species keeps the default of SpeciesGroupCode here, so AllSpecies, not Species, tells
        /// which groups this value covers.
        /// </summary>
        public SpeciesDefaultValueAttribute(object value)
        {
            _value = value;
            _allSpecies = true;
        }

        public SpeciesGroupCode Species { get => _species; set => _species = value; }
        public object Value { get => _value; set => _value = value; }
        public bool AllSpecies { get => _allSpecies; set => _allSpecies = value; }
    }
}
