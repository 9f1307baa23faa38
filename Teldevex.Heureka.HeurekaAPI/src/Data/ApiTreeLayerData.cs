/*
 * Holds one tree layer's stand-level summary: volume, stems, basal area, mean diameters, height,
 * age and biomass. The values can come from explicit figures or be aggregated from a tree list.
 * CalculateMissingValues fills one gap from the others, and the + operator merges two layers.
 * Identity rests only on LayerID: Equals and GetHashCode ignore every measured value. DeepClone
 * keeps the ID, so a clone equals its source, while a sum of layers gets Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreeListSimulation;
using Teldevex.Heureka.HeurekaAPI.Data;

namespace Teldevex.Heureka.HeurekaAPI.Data
{
    public class ApiTreeLayerData
    {
        private ApiCompartment _apiCompartment;
        private SpeciesCode _layerSpeciesCode;

        public double LayerVolumePerHa { get; set; }

        public SpeciesCode LayerSpeciesCode
        {
            get { return _layerSpeciesCode; }
            set { _layerSpeciesCode = value; }
        }
        public SpeciesGroupCode LayerSpeciesGroupCode
        {
            // Derived from the species code on every read; it is never stored.
            get { return SpeciesCodeConverter.GetSpeciesGroupCode(_layerSpeciesCode); }
        }
        public double? LayerMeanDiameterDgv { get; set; }
        public double? LayerMeanDiameterDg { get; set; }
        public double? LayerMeanHeight { get; set; }
        public double? LayerBasalAreaPerHa { get; set; }
        public double? LayerStemsPerHa { get; set; }

        /// <summary>
        /// Each instance gets a new Guid. Only SetLayerID and the + operator replace it.
        /// </summary>
        public Guid LayerID { get; private set; }

        public double LayerMeanAge { get; set; }
        /// <summary>
        /// The explicit-values constructor sets this to the given mean age. The tree-list
        /// constructor leaves it at 0.
        /// </summary>
        public double LayerMeanHeurekaAge { get; set; }

        public ApiBiomass LayerBiomass { get; set; }

        public Distribution DiameterDistributionClass { get; set; }

        public ApiLayerType LayerType { get; set; }

        /// <summary>
        /// All numbers start at zero and the species at LimaMinst. DiameterDistributionClass and
        /// LayerType keep their enum defaults.
        /// </summary>
        public ApiTreeLayerData()
        {
            LayerID = Guid.NewGuid();

            LayerVolumePerHa = 0;
            LayerMeanAge = 0;
            LayerMeanHeurekaAge = 0;
            LayerSpeciesCode = SpeciesCode.LimaMinst;
            LayerMeanDiameterDgv = 0;
            LayerMeanDiameterDg = 0;
            LayerMeanHeight = 0;
            LayerBasalAreaPerHa = 0;
            LayerStemsPerHa = 0;

            LayerBiomass = new ApiBiomass();
        }

        public ApiTreeLayerData(SpeciesCode speciesCode, double meanAge, double meanDiameterDgv, double meanDiameterDg, double meanHeight, double basalAreaPerHa, double stemsPerHa, double volumePerHa, Distribution diameterDistributionClass = Distribution.None, ApiLayerType layerType = ApiLayerType.Trees) : this()
        {
            LayerVolumePerHa = volumePerHa;
            LayerMeanAge = meanAge;
            LayerMeanHeurekaAge = meanAge;
            LayerSpeciesCode = speciesCode;
            LayerMeanDiameterDgv = meanDiameterDgv;
            LayerMeanDiameterDg = meanDiameterDg;
            LayerMeanHeight = meanHeight;
            LayerBasalAreaPerHa = basalAreaPerHa;
            LayerStemsPerHa = stemsPerHa;
            DiameterDistributionClass = diameterDistributionClass;

            LayerBiomass = new ApiBiomass();
            LayerType = layerType;
        }

        public ApiTreeLayerData(IList<ApiTree> allTrees, IList<SpeciesGroupCode> spList = null) : this()
        {
            // A null species-group list keeps every tree. Otherwise only trees whose group is
            // listed are used.
            var trees = spList == null ? allTrees : allTrees.Where(s => spList.Contains(s.SpeciesGroup)).ToList();
            // With no matching trees, the layer keeps the zero defaults from the parameterless
            // constructor.
            if (!trees.Any()) return;

            LayerVolumePerHa = trees.Sum(t => t.StemsPerHa * t.Volume) / 1000;
            LayerStemsPerHa = trees.Sum(t => t.StemsPerHa);
            // Example: 500 stems per ha with per-tree basal area 200 give 500*200/10000 = 10.
            LayerBasalAreaPerHa = (trees.Sum(t => t.StemsPerHa * t.BasalArea) / 10000);
            LayerBiomass = trees.Sum(t => t.Biomass * t.StemsPerHa);

            // With basal area present, diameter, height and age are basal-area-weighted means. Dg
            // comes from basal area and stem count. For example, basal area 10 and 500 stems give
            // sqrt(40/500/π)*100 ≈ 15.96.
            if (LayerBasalAreaPerHa > 0)
            {
                LayerMeanDiameterDg = Math.Sqrt((LayerBasalAreaPerHa.Value * 4) / LayerStemsPerHa.Value / Math.PI) * 100.0;
                LayerMeanDiameterDgv = trees.Sum(t => t.StemsPerHa * t.Diameter * t.BasalArea) / 10000 / LayerBasalAreaPerHa;
                LayerMeanHeight = trees.Sum(t => t.StemsPerHa * t.Height * t.BasalArea) / 10000 / LayerBasalAreaPerHa;
                LayerMeanAge = trees.Sum(t => t.StemsPerHa * t.AgeTotal * t.BasalArea) / 10000 / LayerBasalAreaPerHa.Value;
            }
            else
            {
                // Without basal area, age and height are stem-weighted means and the diameters
                // stay 0. The 0.001 floor prevents division by zero when stems are also 0.
                LayerMeanAge = (trees.Sum(t => t.StemsPerHa * t.AgeTotal)) / (Math.Max(LayerStemsPerHa.Value, 0.001));

                LayerMeanHeight = (trees.Sum(t => t.StemsPerHa * t.Height)) / (Math.Max(LayerStemsPerHa.Value, 0.001));
            }
        }

        /// <summary>
        /// Null values count as 0. At most one of Dg, basal area or stems is filled per call,
        /// because the conditions below exclude each other. An estimated Dg is only used to derive
        /// the other values and is never stored. For example, Dgv 22 with no Dg uses Dg 20 to
        /// compute basal area or stems.
        /// </summary>
        internal void CalculateMissingValues()
        {

            var basalArea = this.LayerBasalAreaPerHa.GetValueOrDefault();
            var stemsPerHa = this.LayerStemsPerHa.GetValueOrDefault();
            var dg = this.LayerMeanDiameterDg.GetValueOrDefault();
            var dgv = this.LayerMeanDiameterDgv.GetValueOrDefault();

            if (dg < double.Epsilon && dgv > double.Epsilon)
                dg = dgv / 1.1; // First guess, deviation could be in an interval centred around 1.1

            // Dg is computed only when both diameters are missing and both basal area and stems
            // are known.
            if (basalArea > 0 && stemsPerHa > 0 && dg < double.Epsilon && dgv < double.Epsilon)
                this.LayerMeanDiameterDg = MeanDiameterConverter.CalculateMeanDiameterDg(basalArea, stemsPerHa);

            if (dg > 0 && stemsPerHa > 0 && basalArea < double.Epsilon)
                this.LayerBasalAreaPerHa = BasalAreaConverter.DiameterToBasalArea(dg) * stemsPerHa * 0.0001;

            if (dg > 0 && basalArea > 0 && stemsPerHa < double.Epsilon)
                this.LayerStemsPerHa = MeanDiameterConverter.CalculateStemsFromDg(basalArea, dg);
        }

        protected bool Equals(ApiTreeLayerData other)
        {
            return Equals(LayerID, other.LayerID);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ApiTreeLayerData) obj);
        }

        public override int GetHashCode()
        {
            return LayerID.GetHashCode();
        }

        internal void SetLayerID(Guid layerId)
        {
            this.LayerID = layerId;
        }

        /// <summary>
        /// Merges y into a shallow copy of x. The copy gets its own biomass object so that x's
        /// biomass is not changed. Species and layer type always come from x. Basal area and stems
        /// are nullable sums, so a null on either side gives null.
        /// </summary>
        public static ApiTreeLayerData operator +(ApiTreeLayerData x, ApiTreeLayerData y)
        {
            var result = (ApiTreeLayerData)x.MemberwiseClone();
            result.LayerBiomass = x.LayerBiomass.Clone();

            // We lose any reference to CompositionStand or HeurekaUnit
            result.LayerID = Guid.Empty;

            result.LayerBiomass += y.LayerBiomass;

            // We do not allow combining different species
            result.LayerSpeciesCode = x.LayerSpeciesCode;
            result.LayerType = x.LayerType;

            result.LayerBasalAreaPerHa = x.LayerBasalAreaPerHa + y.LayerBasalAreaPerHa;
            result.LayerStemsPerHa = x.LayerStemsPerHa + y.LayerStemsPerHa;
            result.LayerVolumePerHa += y.LayerVolumePerHa;

            // A null or zero combined basal area leads to plain averages of age and height, with
            // x's diameters kept. Otherwise every mean is weighted by basal area. For example, x
            // with basal area 10 and height 20 plus y with basal area 30 and height 24 gives
            // (200+720)/40 = 23.
            if (result.LayerBasalAreaPerHa > 0)
            {
                double weightX = x.LayerBasalAreaPerHa.GetValueOrDefault();
                double weightY = y.LayerBasalAreaPerHa.GetValueOrDefault();

                result.LayerMeanAge = (weightX * x.LayerMeanAge + weightY * y.LayerMeanAge) / (weightX + weightY);

                result.LayerMeanDiameterDg =
                    (weightX * x.LayerMeanDiameterDg + weightY * y.LayerMeanDiameterDg) / (weightX + weightY);
                result.LayerMeanDiameterDgv =
                    (weightX * x.LayerMeanDiameterDgv + weightY * y.LayerMeanDiameterDgv) / (weightX + weightY);

                result.LayerMeanHeight = (weightX * x.LayerMeanHeight + weightY * y.LayerMeanHeight) / (weightX + weightY);
            }
            else
            {
                result.LayerMeanAge = (result.LayerMeanAge + y.LayerMeanAge) / 2.0;
                result.LayerMeanHeight = (result.LayerMeanHeight + y.LayerMeanHeight) / 2;   
            }
                
            return result;
        }

        /// <summary>
        /// The copy has its own biomass object but keeps LayerID, so it still equals this layer.
        /// </summary>
        public ApiTreeLayerData DeepClone()
        {
            var result = (ApiTreeLayerData)MemberwiseClone();
            result.LayerBiomass = LayerBiomass.Clone();
            result._apiCompartment = null;

            return result;
        }
    }
}
