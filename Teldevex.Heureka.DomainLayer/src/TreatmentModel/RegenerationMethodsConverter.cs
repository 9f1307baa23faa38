/*
 * Converts between a regeneration type and the pair of regeneration method and species it implies,
 * in both directions. Going from type to method or species depends only on the type, while going
 * back needs both the species and the method. The two directions are not exact inverses, because
 * several inputs collapse to one type.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    public static class RegenerationMethodsConverter
    {

        public static RegenerationMethodCode GetRegenerationMethod(RegenerationType regenerationType)
        {
            switch(regenerationType)
            {
                case RegenerationType.NaturalRegeneration:
                    return RegenerationMethodCode.SeedTrees;
                case RegenerationType.Sown:
                    return RegenerationMethodCode.Sowing;
                case RegenerationType.SprucePlantation:
                case RegenerationType.PinePlantation:
                case RegenerationType.ContortaPlantation:
                case RegenerationType.DeciduousPlantation:
                    return RegenerationMethodCode.Planting;
                // Any other value, including an integer cast to the enum that matches no member,
                // throws instead of falling back to a method.
                default:
                    throw new ArgumentOutOfRangeException("regenerationType");
            }
        }

        public static SpeciesGroupCode GetRegenerationSpecies(RegenerationType regenerationType, SpeciesGroupCode defaultSpecies)
        {
            switch (regenerationType)
            {
                case RegenerationType.SprucePlantation:
                    return SpeciesGroupCode.Spruce;
                case RegenerationType.PinePlantation:
                    return SpeciesGroupCode.Pine;
                case RegenerationType.ContortaPlantation:
                    return SpeciesGroupCode.Contorta;
                case RegenerationType.DeciduousPlantation:
                    return SpeciesGroupCode.Birch;
                // Natural regeneration and sowing carry no species of their own, so the caller's
                // default is returned.
                default:
                    return defaultSpecies;
            }
        }

        public static RegenerationType GetRegenerationType(SpeciesGroupCode speciesToPlant, RegenerationMethodCode regenerationMethod)
        {
            // Any method other than Planting or Sowing yields NaturalRegeneration, which
            // GetRegenerationMethod then maps to SeedTrees.
            if (regenerationMethod == RegenerationMethodCode.Planting)
            {
                if (speciesToPlant == SpeciesGroupCode.Pine) return RegenerationType.PinePlantation;
                if (speciesToPlant == SpeciesGroupCode.Contorta) return RegenerationType.ContortaPlantation;
                if (speciesToPlant == SpeciesGroupCode.Spruce) return RegenerationType.SprucePlantation;
                // Every other species becomes DeciduousPlantation, and GetRegenerationSpecies maps
                // that back to Birch whatever species went in.
                return RegenerationType.DeciduousPlantation;
            }
            else if (regenerationMethod == RegenerationMethodCode.Sowing) return RegenerationType.Sown;
            else return RegenerationType.NaturalRegeneration;
        }
    }
}
