/*
 * The sapling height distribution of a low main layer of the stand register (RIS): stems, species
 * distribution and mean height of the layer give the Weibull height distribution per species that
 * RegenerationSimulatorUsingHeightModel draws saplings from. The model's equations are not in the
 * program, so this class holds only the name its caller uses: it stops with a model error that
 * names the missing model, instead of giving invented heights.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
    public class SaplingHeightDistributionFromRISLayer : ISaplingHeightDistribution
    {
        public SaplingHeightDistributionFromRISLayer(Random random, bool deterministic, double stems,
            SpeciesCollection distribution, double meanHeight, RegenerationType regenerationType)
        {
            throw new HeurekaModelErrorException(string.Format(
                "No sapling heights for a stand register layer of mean height {0}: the layer height distribution model is not available.",
                meanHeight));
        }

        public List<SpeciesGroupCode> SpeciesIncluded { get; set; }
        public Dictionary<SpeciesGroupCode, double> ScaleParameters { get; } = new Dictionary<SpeciesGroupCode, double>();
        public Dictionary<SpeciesGroupCode, double> ShapeParameters { get; } = new Dictionary<SpeciesGroupCode, double>();
        public Dictionary<SpeciesGroupCode, double> MeanHeights { get; } = new Dictionary<SpeciesGroupCode, double>();
        public double MeanAgeMainSpecies { get; set; }
        public ActivationYoungStand Activation { get; }

        public double GetNrOfCurrentTreeSpecies(SpeciesGroupCode speciesGroupCode, double area)
        {
            return 0;
        }
    }
}
