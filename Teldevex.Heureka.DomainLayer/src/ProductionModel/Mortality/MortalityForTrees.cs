/*
 * Carries a mortality result as a per-tree mortality array plus mortality basal area per species.
 * The constructor stores both references unchanged, and either can be replaced later through the
 * public setters.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Mortality {
    public class MortalityForTrees {
        public double[] TreeMortalities { get; set; }

        public SpeciesCollection MortalityBasalAreaPerSpecies { get; set; }

        /// <summary>
        /// Create object that holds the data
        /// </summary>
        public MortalityForTrees(double[] treeMort, SpeciesCollection mortBaPerSpecies) {
            TreeMortalities = treeMort;
            MortalityBasalAreaPerSpecies = mortBaPerSpecies;
        }
    }
}
