/*
 * Cloneable treatment proposal: type, year, species, thinning form and intensity, a performed flag
 * and a special species.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public interface ITreatmentProposal : ICloneable
    {
        TreatmentType TreatmentType { get; set; }
        double TreatmentYear { get; set; }
        /// <summary>
        /// Nullable members leave a value unset; IntensityOrDefault is a plain double and is
        /// get-only.
        /// </summary>
        SpeciesCode? Species { get; set; }
        ThinningFormType? ThinningForm { get; set; }
        double? ThinningIntensity { get; set; }
        double IntensityOrDefault { get; }
        bool Performed { get; set; }
        SpecialSpecies? SpecialSpecies { get; set; }

    }
}
