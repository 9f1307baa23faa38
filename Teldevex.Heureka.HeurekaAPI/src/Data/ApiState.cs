/*
 * Holds one snapshot of a compartment's stand at a date and period: a set of tree layers, optional
 * treatment and value data, stand totals and a list of individual trees. Layers enter through
 * AddTreeLayer or AddTreeLayers. These fill in missing layer values, validate the layer and then
 * call UpdateTotals. UpdateTotals recomputes the stand totals from the layers and rebuilds
 * ApiTrees from the compartment's treatment unit. Lookups by id, species or species group never
 * return null and fall back to an EmptyLayer marker. ApiTreatment pairs a domain treatment with
 * its year and sorts by that year.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.HeurekaAPI.Factories;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.HeurekaAPI.Data
{
    /// <summary>
    /// The state is mutable. Its stand totals match the layers only right after UpdateTotals, which
    /// the layer-adding methods call but the property setters do not.
    /// </summary>
    public class ApiState
    {
        /// <summary>
        /// Duplicates are decided by ApiTreeLayerData's own equality. Lookups that take the first
        /// match depend on the set's enumeration order, which a HashSet does not define.
        /// </summary>
        private HashSet<ApiTreeLayerData> _treeLayers;
        private ApiTreeLayerData _ingrownTreesLayer;
        private ApiCompartment _apiCompartment;
        /// <summary>
        /// Generated once per state and used as the id of an internally created ingrown layer, so
        /// IngrownTreesLayerID has a value even before that layer exists.
        /// </summary>
        private Guid _ingrownTreesGuid;

        public DateTime Date { get; set; }

        /// <summary>   Gets or sets the age/Period. </summary>
        ///
        /// <value> The age. </value>
        public int HeurekaPeriod { get; set; }

        public bool Before { get; internal set; }
        public TreatmentData TreatmentData { get; internal set; }
        public ValueData ValueData { get; internal set; }
        public bool HasTreatmentData => TreatmentData != null;
        public bool HasValueData => ValueData != null;
        public bool HasIngrownTreesLayer => _ingrownTreesLayer != null;

        public double MeanAge { get; set; }
        public double BasalAreaHa { get; set; }
        public double VolumeHa { get; set; }
        public double TreesPerHa { get; set; }
        public double MeanHeightAllSpeciesExclOverstorey { get; set; }
        public double MeanDiameterDgvExclOverstorey { get; set; }
        public SpeciesGroupCode MainSpecies { get; set; }
        public string Description { get; set; }

        internal ApiState(ApiCompartment compartment, bool addNewTreeLayer = false)
        {
            this._apiCompartment = compartment;
            // A new state starts as the before-treatment state, and only code inside the assembly
            // can change Before.
            Before = true;
            _treeLayers = new HashSet<ApiTreeLayerData>();
            _ingrownTreesGuid = Guid.NewGuid(); ;
            if (addNewTreeLayer) addIngrownLayerIfNotAdded();
        }

        /// <summary>
        /// These stand values last only until the next UpdateTotals call, which any layer addition
        /// triggers.
        /// </summary>
        internal ApiState(ApiCompartment compartment, double meanAge, double basalareaHa, double treesPerHa, double meanHeightAllSpecies, double dgv, bool addNewTreeLayer = false) : this(compartment, addNewTreeLayer)
        {

            this.MeanAge = meanAge;
            this.BasalAreaHa = basalareaHa;
            this.TreesPerHa = treesPerHa;
            this.MeanHeightAllSpeciesExclOverstorey = meanHeightAllSpecies;
            this.MeanDiameterDgvExclOverstorey = dgv;
        }

        public void UpdateTotals()
        {
            var tmpTreeLayers = _treeLayers;
            // True when at least half the layers are saplings, and also when there are no layers,
            // since 0 >= 0. For example, 1 sapling layer out of 2 gives 1 >= 1, so the flag is
            // true.
            bool AllLayersAreSaplings = _treeLayers.Count(s => s.LayerType == ApiLayerType.Saplings) >= 0.5 * tmpTreeLayers.Count; ;


            this.BasalAreaHa = tmpTreeLayers.Sum(s => s.LayerBasalAreaPerHa ?? 0);
            this.TreesPerHa = tmpTreeLayers.Sum(s => s.LayerStemsPerHa ?? 0);
            // Means are weighted by basal area. Example: layers with 10 and 30 m2/ha at ages 40
            // and 80 give (400 + 2400) / 40 = 70.
            if (AllLayersAreSaplings == false && this.BasalAreaHa > 0)
            {
                this.MeanAge = tmpTreeLayers.Sum(s => ((s.LayerBasalAreaPerHa ?? 0) * s.LayerMeanAge)) / this.BasalAreaHa;
                this.MeanHeightAllSpeciesExclOverstorey = tmpTreeLayers.Sum(s => ((s.LayerBasalAreaPerHa ?? 0) * (s.LayerMeanHeight ?? 0))) / this.BasalAreaHa;
                this.MeanDiameterDgvExclOverstorey = tmpTreeLayers.Sum(s => ((s.LayerBasalAreaPerHa ?? 0) * (s.LayerMeanDiameterDgv ?? 0))) / this.BasalAreaHa;
            }
            else if (TreesPerHa > 0)
            {
                // This fallback covers sapling-heavy stands or stands with zero basal area and
                // weights by stems per hectare instead. Diameter keeps its previous value here. If
                // both totals are zero, all three means keep their previous values.
                this.MeanAge = tmpTreeLayers.Sum(s => ((s.LayerStemsPerHa ?? 0) * s.LayerMeanAge)) / this.TreesPerHa;
                this.MeanHeightAllSpeciesExclOverstorey = tmpTreeLayers.Sum(s => ((s.LayerStemsPerHa ?? 0) * (s.LayerMeanHeight ?? 0))) / this.TreesPerHa;
            }
            // Volume is summed whichever branch above ran.
            this.VolumeHa = tmpTreeLayers.Sum(s => (s.LayerVolumePerHa));

            updateApiTrees();
        }

        private void updateApiTrees()
        {
            // Cleared first, so a compartment without a treatment unit leaves ApiTrees null rather
            // than holding a stale list.
            this.ApiTrees = null;
            if (_apiCompartment.TreatmentUnitObject != null)
            {
                this.ApiTrees = new List<ApiTree>();
                var currentPeriod = _apiCompartment.TreatmentUnitObject.CurrentPeriod;
                // Trees are flagged for remeasuring only when the current period has no
                // treatments, and the same flag goes to the factory for every tree.
                var reMeaureTrees = _apiCompartment.TreatmentUnitObject.Treatments[currentPeriod].Length == 0;
                foreach (var p in _apiCompartment.TreatmentUnitObject.PredictionUnits)
                    foreach (var t in p.Trees)
                    {
                        var tmpTree = HeurekaObjectFactory.CreateApiTree(t, t.LayerId, currentPeriod, reMeaureTrees);
                        // Trees for which the factory returns null are skipped.
                        if(tmpTree != null)
                            this.ApiTrees.Add(tmpTree);
                    }
            }
            
        }

        /// <summary>
        /// Falls back to the constructor-generated guid. An internally created ingrown layer
        /// carries that same guid, but an ingrown layer added through addTreeLayer keeps its own
        /// id.
        /// </summary>
        public Guid IngrownTreesLayerID => _ingrownTreesLayer?.LayerID ?? _ingrownTreesGuid;

        public ApiTreeLayerData IngrownTreesLayer => _ingrownTreesLayer;

        /// <summary>
        /// Each call returns a new read-only snapshot list. The layer objects inside are the stored
        /// ones, so editing them changes this state without refreshing the totals.
        /// </summary>
        public IList<ApiTreeLayerData> TreeLayers => new ReadOnlyCollection<ApiTreeLayerData>(_treeLayers.ToList());

        public IList<ApiTree> ApiTrees { get; set; }

        public void AddTreeLayer(ApiTreeLayerData layer)
        {
            addTreeLayer(layer);
            this.UpdateTotals();
        }

        /// <summary>
        /// A null list is ignored, and totals are recomputed once after all layers are added.
        /// </summary>
        public void AddTreeLayers(IList<ApiTreeLayerData> layers)
        {
            if (layers != null)
            {
                foreach (var s in layers)
                {
                    addTreeLayer(s);
                }
                this.UpdateTotals();
            }
        }

        private void addTreeLayer(ApiTreeLayerData layer)
        {
            if (layer != null)
            {
                // Missing values are derived before validation, so derived stems or basal area
                // count toward layerHasData and the checks below.
                layer.CalculateMissingValues();
                bool layerHasdata = layerHasData(layer);

                // A layer with no positive data at all is accepted without a species code or stem
                // count.
                if (layer.LayerSpeciesCode == 0 && layerHasdata)
                    throw new Exception("Error adding layer. LayerSpeciesCode must be set");

                if (layer.LayerStemsPerHa == 0 && layerHasdata)
                    throw new Exception("Error adding layer. LayerStemsPerHa must be set");

                if (!_treeLayers.Contains(layer))
                    _treeLayers.Add(layer);

                // The most recently added ingrown-type layer becomes the tracked one, and any
                // earlier ingrown layer stays in the set.
                if (layer.LayerType == ApiLayerType.IngrownTrees)
                    _ingrownTreesLayer = layer;

            }
        }

        private bool layerHasData(ApiTreeLayerData layer)
        {
            // Null values compare as false, so a layer counts as having data only when one of
            // these values is present and positive. Diameter is checked through
            // LayerMeanDiameterDg.
            return (layer.LayerStemsPerHa > 0 ||
                   layer.LayerBasalAreaPerHa > 0 ||
                   layer.LayerMeanAge > 0 ||
                   layer.LayerMeanDiameterDg > 0 ||
                   layer.LayerVolumePerHa > 0);
        }

        private void addIngrownLayerIfNotAdded()
        {
            if (_ingrownTreesLayer == null)
            {
                // The default ingrown layer is deciduous and is added straight to the set,
                // skipping CalculateMissingValues and validation.
                _ingrownTreesLayer = new ApiTreeLayerData { LayerSpeciesCode = SpeciesCode.Deciduous, LayerType = ApiLayerType.IngrownTrees };
                _ingrownTreesLayer.SetLayerID(_ingrownTreesGuid);
                _treeLayers.Add(_ingrownTreesLayer);
            }
        }

        public ApiTreeLayerData GetLayer(Guid layerId)
        {
            // Never returns null: an unknown id yields a fresh EmptyLayer, which callers detect
            // with "is EmptyLayer".
            if (_treeLayers.Any(s => s.LayerID == layerId))
                return _treeLayers.FirstOrDefault(s => s.LayerID == layerId);

            return new EmptyLayer();
        }

        public ApiTreeLayerData GetLayer(SpeciesCode speciesCode)
        {
            // 11 CleanedBirch = 10 Birch and 21 CleanedContorta = 20 Contorta
            if (speciesCode == SpeciesCode.CleanedBirch && _treeLayers.All(s => s.LayerSpeciesCode != speciesCode))
            {
                speciesCode = SpeciesCode.Betula;
            }
            // The two swaps run in order. Asking for CleanedBirch with only a Betula layer swaps
            // to Betula, and this check keeps it. With neither layer present it swaps to Betula
            // and back to CleanedBirch, then falls through to EmptyLayer. The contorta pair below
            // works the same way.
            if (speciesCode == SpeciesCode.Betula && _treeLayers.All(s => s.LayerSpeciesCode != speciesCode))
            {
                speciesCode = SpeciesCode.CleanedBirch;
            }
            if (speciesCode == SpeciesCode.CleanedContorta && _treeLayers.All(s => s.LayerSpeciesCode != speciesCode))
            {
                speciesCode = SpeciesCode.PinusContorta;
            }
            if (speciesCode == SpeciesCode.PinusContorta && _treeLayers.All(s => s.LayerSpeciesCode != speciesCode))
            {
                speciesCode = SpeciesCode.CleanedContorta;
            }


            if (_treeLayers.Any(s => s.LayerSpeciesCode == speciesCode))
                return _treeLayers.FirstOrDefault(s => s.LayerSpeciesCode == speciesCode);

            return new EmptyLayer();
        }

        public IList<ApiTreeLayerData> GetLayers(SpeciesCode speciesCode)
        {
            return GetLayers(new List<SpeciesCode>() { speciesCode });
        }
        public IList<ApiTreeLayerData> GetLayers(IList<SpeciesCode> speciesCodes)
        {

            // With no match, or with an empty code list, the result is a one-element list holding
            // an EmptyLayer, so callers can always read index 0.
            if (_treeLayers.Any(s => speciesCodes.Contains(s.LayerSpeciesCode)))
                return _treeLayers.Where(s => speciesCodes.Contains(s.LayerSpeciesCode)).ToList();

            return new List<ApiTreeLayerData>() { new EmptyLayer() };
        }

        public IList<ApiTreeLayerData> GetLayers(IList<SpeciesGroupCode> speciesGroupCodes)
        {
            if (_treeLayers.Any(s => speciesGroupCodes.Contains(s.LayerSpeciesGroupCode)))
                return _treeLayers.Where(s => speciesGroupCodes.Contains(s.LayerSpeciesGroupCode)).ToList();

            return new List<ApiTreeLayerData>() { new EmptyLayer() };
        }

        public override string ToString()
        {
            return Description;
        }

        public ApiTreeLayerData SumLayers(IList<SpeciesCode> speciesCodes)
        {
            var ret = GetLayers(speciesCodes);
            // An EmptyLayer at index 0 means no match and is returned unchanged. Otherwise the
            // matches are folded into element 0 with the layer + operator. With a single match the
            // stored layer itself is returned, so changes to it change this state.
            if (!(ret[0] is EmptyLayer))
            {
                for (int i = 1; i < ret.Count; i++)
                {
                    ret[0] += ret[i];
                }
            }
            return ret[0];
        }

        public ApiTreeLayerData SumLayers(IList<SpeciesGroupCode> speciesGroupCodes)
        {
            var ret = GetLayers(speciesGroupCodes);
            // Same folding as the species-code overload, over layers matched by species group.
            if (!(ret[0] is EmptyLayer))
            {
                for (int i = 1; i < ret.Count; i++)
                {
                    ret[0] += ret[i];
                }
            }
            return ret[0];
        }

        public ApiTreeLayerData SumTrees(IList<SpeciesGroupCode> speciesGroupList)
        {
            // Built from the compartment's individual trees at this state's Date, not from the
            // stored layers, so changes made to this state's layers do not affect the result.
            return new ApiTreeLayerData(_apiCompartment.GetTreeList(this.Date, speciesGroupList), null);
        }

        public ApiTreeLayerData SumTrees(SpeciesGroupCode speciesGroup)
        {
            var speciesGroupList = new List<SpeciesGroupCode> { speciesGroup };
            return new ApiTreeLayerData(_apiCompartment.GetTreeList(this.Date, speciesGroupList), null);
        }

        public ApiState DeepClone()
        {
            // MemberwiseClone copies references, so TreatmentData, ValueData and the ApiTrees list
            // stay shared with the source object.
            var ret = (ApiState)this.MemberwiseClone();
            // The clone keeps its compartment link, so calls on it that reach the compartment,
            // such as UpdateTotals or SumTrees, work as on the source. Layers are deep-copied, and
            // the ingrown layer field points at the clone's copy of that layer.
            ret._apiCompartment = _apiCompartment;
            ret._treeLayers = new HashSet<ApiTreeLayerData>();
            foreach (var s in _treeLayers)
            {
                var layerCopy = s.DeepClone();
                ret._treeLayers.Add(layerCopy);
                // Compared by reference, so the ingrown layer is found by identity whatever layer
                // equality is defined as.
                if (ReferenceEquals(s, _ingrownTreesLayer))
                    ret._ingrownTreesLayer = layerCopy;
            }
            return ret;
        }
    }

    public class ApiTreatment : IComparable<ApiTreatment>
    {
        public DomainLayer.Forest.Treatment Treatment { get; private set; }
        public DateTime TreatmentYear { get; set; }
        public bool RegenerateAfterLastFinalFelling { get; set; }

        /// <summary>
        /// Regeneration after the last final felling is off unless requested.
        /// </summary>
        internal ApiTreatment(DateTime treatmentYear, DomainLayer.Forest.Treatment treatment, bool regenerateAfterFinalFelling = false)
        {
            this.Treatment = treatment;
            this.TreatmentYear = treatmentYear;
            this.RegenerateAfterLastFinalFelling = regenerateAfterFinalFelling;
        }

        public int CompareTo(ApiTreatment obj)
        {
            // Sorting treatments orders them by TreatmentYear, and equal years compare as 0. A
            // null argument throws NullReferenceException when its year is read.
            return TreatmentYear.CompareTo(obj.TreatmentYear);
        }
    }
}
