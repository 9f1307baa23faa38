/*
 * Marks a property as browsable or not for a single species group; since AllowMultiple is true,
 * one property can carry a separate setting for each group.
 */
namespace Teldevex.Heureka.DomainLayer.Forest
{
    using System;
    using Teldevex.Heureka.DomainLayer.CommonForestModels;

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class SpeciesBrowsableAttribute : Attribute
    {
        public SpeciesBrowsableAttribute(SpeciesGroupCode species, bool browsable)
        {
            this.Species   = species;
            this.Browsable = browsable;
        }

        public SpeciesGroupCode Species { get; set; }
        public bool Browsable { get; set; }
    }
}
