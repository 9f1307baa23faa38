/*
 * Holds one species' stand input: mean age, height and DGV diameter, optional basal area and stems
 * per hectare, and a layer type that defaults to Trees. Either constructor fills both the species
 * code and the species group, deriving the missing one through SpeciesCodeConverter, so the two
 * agree at construction. Later setters can change either one on its own.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.HeurekaAPI.Data
{
    public class ApiSpeciesInputData
    {
        public ApiSpeciesInputData(SpeciesCode species, double meanAge, double meanHeight, double meanDiameterDgv, double? basalAreaHa, double? stemsPerHa, ApiLayerType layerType = ApiLayerType.Trees)
        {
            Species = species;
            SpeciesGroup = SpeciesCodeConverter.GetSpeciesGroupCode(Species);
            MeanAge = meanAge;
            MeanHeight = meanHeight;
            MeanDiameterDgv = meanDiameterDgv;
            StemsPerHa = stemsPerHa;
            BasalAreaPerHa = basalAreaHa;
            LayerType = layerType;
        }

        public ApiSpeciesInputData(SpeciesGroupCode speciesGroup, double meanAge, double meanHeight, double meanDiameterDgv, double? basalAreaHa, double? stemsPerHa, ApiLayerType layerType = ApiLayerType.Trees)
        {
            SpeciesGroup = speciesGroup;
            // Going from a group to a species leaves the converter to decide which single species
            // code stands for the group.
            Species = SpeciesCodeConverter.GetSpeciesCode(SpeciesGroup);
            MeanAge = meanAge;
            MeanHeight = meanHeight;
            MeanDiameterDgv = meanDiameterDgv;
            StemsPerHa = stemsPerHa;
            BasalAreaPerHa = basalAreaHa;
            LayerType = layerType;
        }
        public SpeciesCode Species { get; set; }
        public SpeciesGroupCode SpeciesGroup { get; set; }
        public double MeanAge { get; set; }
        public double? MeanHeight { get; set; }
        public double? MeanDiameterDgv { get; set; }
        public double? StemsPerHa { get; set; }
        public double? BasalAreaPerHa { get; set; }
        public ApiLayerType LayerType { get; set; }

    }
}
