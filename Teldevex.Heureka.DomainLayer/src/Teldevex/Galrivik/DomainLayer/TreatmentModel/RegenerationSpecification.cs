/*
 * Holds the settings for regenerating a stand: method, species to plant, soil preparation, plant
 * count, and seed-tree density with an extensive flag. The first constructor takes every value as
 * given. The second derives the seed-tree density from the overstorey trees of a treatment unit
 * when regeneration is natural or extensive, and sets the extensive flag from that density.
 */
using Teldevex.Galrivik.DomainLayer.CommonForestModels;
using Teldevex.Galrivik.DomainLayer.Forest;
using System.Collections.Generic;

namespace Teldevex.Galrivik.DomainLayer.TreatmentModel
{
    public class RegenerationSpecification
    {
        public bool Extensive { get; private set; }
        public double NoOfSeedTrees { get; set; }
        public int NoOfPlants { get; set; }
        /// <summary>
        /// key = plot id, stems = stems to harvest
        /// </summary>
        public Dictionary<System.Guid, int> PlotId { get; set; }

        public RegenerationMethodCode RegenerationMethod { get; private set; }
        public SpeciesGroupCode SpeciesToPlant { get; private set; }
        public SoilPreparationTreatmentCode SoilPreparationMethod { get; private set; }
        public bool UseTreeLayersInPeriod0 { get; private set; }

        public RegenerationSpecification(bool extensive, double noOfSeedTrees, int noOfPlants, RegenerationMethodCode regenerationMethod,
            SpeciesGroupCode speciesToPlant, SoilPreparationTreatmentCode soilPreparationMethod, bool useTreeLayersInPeriod0 = false)
        {
            Extensive = extensive;
            NoOfPlants = noOfPlants;
            NoOfSeedTrees = noOfSeedTrees;
            RegenerationMethod = regenerationMethod;
            SpeciesToPlant = speciesToPlant;
            SoilPreparationMethod = soilPreparationMethod;
            UseTreeLayersInPeriod0 = useTreeLayersInPeriod0;
        }

        public RegenerationSpecification(TreatmentUnit treatmentUnit,  int noOfPlants, RegenerationMethodCode regenerationMethod,
    SpeciesGroupCode speciesToPlant, SoilPreparationTreatmentCode soilPreparationMethod, bool useTreeLayersInPeriod0 = false)
        {
            NoOfPlants = noOfPlants;
            RegenerationMethod = regenerationMethod;
            SpeciesToPlant = speciesToPlant;
            SoilPreparationMethod = soilPreparationMethod;
            UseTreeLayersInPeriod0 = useTreeLayersInPeriod0;

            // Only natural and extensive regeneration derive seed trees from the stand; every
            // other method gets zero seed trees and Extensive false.
            if ((RegenerationMethod == RegenerationMethodCode.Natural) || (RegenerationMethod == RegenerationMethodCode.Extensive))
            {
                double totalNumberOfSeedTreesPerHectar = 0;
                // Galrivik model equation    
                foreach (PredictionUnit p in treatmentUnit.PredictionUnits)
                {
                    double noOfSeedTreesPerSpecies = 0;
                    foreach (Tree tree in p.Trees.TreesOnly)
                    {
                        // No of seedtrees measured as the expansion factor
                        // Count only overstorey trees
                        if ((tree.TreeType & TreeType.Overstorey) > 0)
                        {
                            noOfSeedTreesPerSpecies = noOfSeedTreesPerSpecies + tree.Stems;
                        }
                    }
                    // Each unit's overstorey stem sum is scaled by its weight and expansion
                    // factor; for example two units with 10 stems, weight 0.5 and factor 0.04 each
                    // add 0.2, giving 0.4.
                    totalNumberOfSeedTreesPerHectar = totalNumberOfSeedTreesPerHectar + (noOfSeedTreesPerSpecies * p.Weight
                        * p.TreeExpansionFactor);
                }

                // Below half a seed tree per hectare counts as extensive, so the 0.4 example gives
                // true; a requested Extensive method with 0.5 or more seed trees still yields
                // Extensive false.
                Extensive = totalNumberOfSeedTreesPerHectar < 0.5;
                NoOfSeedTrees = totalNumberOfSeedTreesPerHectar;
            }
            else
            {
                Extensive = false;
                NoOfSeedTrees = 0;
            }
        }
    }
}
