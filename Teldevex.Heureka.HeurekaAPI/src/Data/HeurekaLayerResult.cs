/*
 * Holds the aggregated values of one tree layer as a read-only record: the constructor sets every
 * property once, and the private setters keep them fixed afterwards.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.HeurekaAPI.Data
{

    /// <summary>
    /// The aggregated values for a layer
    /// </summary>
    public class HeurekaLayerResult
    {
        public Guid LayerGuid { get; private set; }

        public double MeanTreeDiameterDgv { get; private set; }
        
        public double MeanTreeDiameterDg { get; private set; }

        public double BasalAreaPerHa { get; private set; }

        public double StemsPerHa { get; private set; }

        public double MeanTreeHeight { get; private set; }

        public double VolumePerHa { get; private set; }

        /// <summary>
        /// Initial age and volume are stored next to the current values, so one result carries both
        /// starting and present figures for the layer.
        /// </summary>
        public double InitialHeurekaMeanAge { get; private set; }
    
        public double InitialVolume { get; private set; }

        public double MeanHeurekaAge { get; private set; }

        public double AnnualNetgrowthCAI { get; private set; }

        public ApiBiomass BiomassPerHa { get; private set; }

        public SpeciesCode SpeciesCode { get; private set; }
        
        public ApiLayerType LayerType { get; private set; }

        /// <summary>
        /// Eleven of the parameters are plain doubles taken by position, so swapping two of them,
        /// for example dgv with dg or initialAge with initialVolume, still compiles and silently
        /// stores the wrong values.
        /// </summary>
        public HeurekaLayerResult(Guid layerGuid, double dgv, double dg, double ba, double stems, double height,
                                  double vol, double initialAge, double initialVolume, double meanage, double cai,
                                  ApiBiomass biomass,
                                  SpeciesCode species,
                                  ApiLayerType layerType)
        {
            LayerGuid = layerGuid;

            MeanTreeDiameterDgv = dgv;
            MeanTreeDiameterDg = dg; 
            BasalAreaPerHa = ba;
            StemsPerHa = stems;
            MeanTreeHeight = height; 

            VolumePerHa = vol;
            
            InitialHeurekaMeanAge = initialAge;

            InitialVolume = initialVolume;
            
            MeanHeurekaAge = meanage;

            // The cai argument is stored unchanged as the annual net growth.
            AnnualNetgrowthCAI = cai;

            BiomassPerHa = biomass;

            SpeciesCode = species;

            LayerType = layerType;
        }
    }
}
