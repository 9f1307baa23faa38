using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Biomass
{
    /// <summary>
    /// Helperclass used to convert biomass of one species to another.
    /// The biomass is scaled with the density of the species relative to the density of birch.
    /// </summary>
    internal class BiomassConversionFactors
    {
        /// <summary>
        /// Wood densities per species. Betula must stay in the table because every factor divides
        /// by it; without it the lookup throws KeyNotFoundException. For example, PopulusTremula
        /// gives 400/650 ≈ 0.615 and CarpinusBetulus gives 900/650 ≈ 1.385.
        /// </summary>
        static readonly IDictionary<SpeciesCode, double> density = new Dictionary<SpeciesCode, double>() {
            { SpeciesCode.AlnusGlutinosa, 540.0 },
            { SpeciesCode.AlnusIncana, 540.0 },
            { SpeciesCode.UlmusGlabra, 690.0 },
            { SpeciesCode.FraxinusExcelsior, 680.0 },
            { SpeciesCode.PopulusTremula, 400.0 },
            { SpeciesCode.CarpinusBetulus, 900.0 },

            { SpeciesCode.Betula ,650.0 },
            { SpeciesCode.BetulaPendula, 650.0 },
            { SpeciesCode.BetulaPubescens ,650.0 },

            { SpeciesCode.FagusSylvatica, 725.0 },
            { SpeciesCode.Querqus, 750.0 },
            { SpeciesCode.PrunusAvium, 600.0 },

            { SpeciesCode.LarixSibirica, 580.0 },
            { SpeciesCode.AcerPlatanoides, 600.0 },
            { SpeciesCode.AcerPseudoplatanus, 600.0 },
            { SpeciesCode.SalixCaprea, 530.0 },

            { SpeciesCode.SorbusAria, 720.0 },
            { SpeciesCode.SorbusAucuparia, 600.0 },

            { SpeciesCode.SouthernBroadleaf, 600.0 },
            { SpeciesCode.OtherBroadleaf, 600.0 },
            { SpeciesCode.OtherBroadleafExcludingAspen, 600.0 },
            { SpeciesCode.OtherBroadleafIncludingAspen , 400.0 }
        };

        /// <summary>
        /// Reurns a multiplier for biomass function between species and Betula. Returns 1 if factor is not known
        /// </summary>
        /// <param name="s">Species used</param>
        /// <returns>Multiplier used</returns>
        public static double BiomassConversionFactor(SpeciesCode s)
        {
            // Species not listed here, such as the conifers, get 1.0 and are left unscaled.
            if (density.ContainsKey(s))
            {
                return density[s] / density[SpeciesCode.Betula];
            }
            else
                return 1.0;
        }

        /// <summary>
        /// Reurns a multiplier for biomass function between spGroup and Betula. Returns 1 if factor is not known
        /// </summary>
        /// <param name="spGroup">Species group used</param>
        /// <returns>Multiplier used</returns>
        public static double BiomassConversionFactor(SpeciesGroupCode spGroup)
        {
            // The group is first mapped to one species code, so the whole group shares that
            // species' factor.
            SpeciesCode s = SpeciesCodeConverter.GetSpeciesCode(spGroup);
            if (density.ContainsKey(s))
            {
                return density[s] / density[SpeciesCode.Betula];
            }
            else
                return 1.0;
        }

    }
}
