/*
 * Marks a property with a per-species default value, and the same property may carry several of
 * these. Each instance also records whether the value is browsable and whether it shows as a
 * percentage. The constructor always starts with AllSpecies false, so a caller must set it
 * explicitly to cover every species.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class SpeciesAttribute : Attribute
    {
        public SpeciesAttribute(SpeciesGroupCode species, object defaultValue,  bool browsable = true, bool showAsPercentage = false)
        {
            Species = species;
            DefaultValue = defaultValue;
            AllSpecies = false;
            Browsable = browsable;
            // Percentage display is kept only when it is requested and the boxed default is a
            // double or int; a float default such as 0.5f yields false even when true is passed.
            ShowAsPercentage = ((defaultValue is double || defaultValue is int) & showAsPercentage);
        }

        /// <summary>
        /// The default value for the species
        /// </summary>
        public object DefaultValue
        {
            get; set;
        }

        /// <summary>
        /// Toggles all species of the decorated property
        /// </summary>
        public bool AllSpecies
        {
            get;
            set;
        }

        public SpeciesGroupCode Species
        {
            get;
            set;
        }

        public bool Browsable { get; set; }

        public bool ShowAsPercentage { get; set; }
    }
}
