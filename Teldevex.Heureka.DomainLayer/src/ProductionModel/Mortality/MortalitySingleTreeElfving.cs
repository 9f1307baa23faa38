/*
 * Computes Elfving single-tree mortality for the trees of one prediction unit. Stand-level
 * predictors are gathered once per call into fields. Each tree then gets a species-specific linear
 * value, turned into a probability by 1/(1+e^value), so larger values mean lower mortality. Pine,
 * spruce and birch split their equations into a stand part, cached in nullable fields for one
 * call, and a tree part using the capped Bal ratio, diameter and mean age.
 * CalculateMortalitySingleTree clears those caches before recomputing the predictors, so
 * consecutive calls on different units stay independent.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Mortality
{
    /// <summary>
    /// Individual tree mortality model by Elfving, described in Skogsstyrelsens rapport 12:2009
    /// "Markstyrda beståndsbehandlingsprogram", appendix 3: "Modell för individuell tallmortalitet"
    /// </summary>
    public class MortalitySingleTreeElfving : MortalitySingleTreeBase
    {
        public MortalitySingleTreeElfving() : base() { }
        public MortalitySingleTreeElfving(ProductionModelControlTable prodModelControlTable)
            : base(prodModelControlTable)
        {
        }

        public override double[] CalculateMortalitySingleTree(PredictionUnit pUnit, IList<ITree> trees)
        {
            int treesNo = trees.Count;
            // An empty list returns null rather than an empty array.
            if (treesNo == 0) return null;

            // The cached stand parts were built from the previous unit's predictors; without
            // clearing them a later unit would reuse stale values.
            _pinePart = null;
            _sprucePart = null;
            _birchPart = null;

            // Must run before any species function, since they all read the fields it sets.
            this.calculatePredictionUnitVariables(pUnit);

            double[] mortality = new double[treesNo];
            for (int i = 0; i < treesNo; i++)
            {
                ITree aTree = trees[i];
                // Results keep the order of trees; the float from getMortality widens to double.
                mortality[i] = this.getMortality(aTree);
            }

            return mortality;
        }

        /// <summary>
        /// Returns the name of the model
        /// </summary>
        public override string Name
        {
            get { return "Elfving"; }
        }

        /// <summary>
        /// Calculates the morality of a specified tree, depending on the species.
        /// (min = 1/(1+exp(40)) ~ 4E-18, max=1/(1+exp(-40)) ~ 0.9999999999999999999999999999999999999999)
        /// </summary>
        /// <param name="tree">the tree</param>
        /// <returns>mortality probability of the tree, between 0 and 1</returns>
        private float getMortality(ITree tree)
        {
            double value;
            // Any group not listed falls back to the birch equation.
            switch (tree.SpeciesGroup)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Larch:
                    value = this.getPineFunc(tree);  //Larch survival is equal to pine
                    break;

                case SpeciesGroupCode.Contorta:
                    // Doubling the pine value lowers mortality: a pine value of 3 gives about
                    // 0.047, doubled to 6 about 0.0025.
                    value = 2.0 * this.getPineFunc(tree);  //Contorta survival is equal to 2xpine
                    break;

                case SpeciesGroupCode.Spruce:
                    value = this.getSpruceFunc(tree);
                    break;

                case SpeciesGroupCode.Birch:
                    value = this.getBirchFunc(tree);
                    break;

                case SpeciesGroupCode.Aspen:
                    value = this.getAspenFunc(tree);
                    break;

                case SpeciesGroupCode.Oak:           // fall...
                case SpeciesGroupCode.Beech:
                case SpeciesGroupCode.SouthernBroadleaf:
                    value = this.getSouthernBroadleafFunc(tree);
                    break;

                case SpeciesGroupCode.OtherBroadleaf:
                    value = this.getOtherBroadleafFunc(tree);
                    break;
                default:
                    value = this.getBirchFunc(tree);    //As default use birch as morality
                    break;
            }
            // Value 0 gives 0.5 and value 5 about 0.0067; the result is narrowed to float.
            return (float)(1.0 / (1.0 + Math.Exp(value)));
        }

        private double? _pinePart;
        private double getPineFunc(ITree tree)
        {
            // Computed on the first pine, larch or contorta tree of a call and reused for the
            // rest; a nonzero thinning addition lowers it and so raises mortality.
            if (!_pinePart.HasValue)
                _pinePart = 5.5057d - 0.7544d * this._spruceProp - 1.3815d * this._wet 
                    - 0.267d * this._soilMoisture - 0.2021d * this._peat - 0.3159d * this._herbType + 0.4068d * this._thinned2 
                    - 0.36d * this._additionToPineSpruceFunc;
            // Only the capped Bal ratio varies per tree in the pine equation.
            return _pinePart.Value - 0.9254d * this.getBalddgp1(tree);
        }

        private double? _sprucePart;
        private double getSpruceFunc(ITree tree)
        {
            if (!_sprucePart.HasValue)
                _sprucePart = 5.4892d - 0.5338d * this._spruceProp - 1.4598d * this._wet - 0.4963d * this._herbType
                    + 0.2925d * this._thinned20 - 0.2911d * this._thinned2 + 0.0256d * this._sis - 0.36d * this._additionToPineSpruceFunc;
            // Spruce also falls with diameter and with mean age / 100, taken from the overstorey
            // mean for overstorey trees and from the capped non-overstorey mean otherwise.
            return _sprucePart.Value - 0.5312d * this.getBalddgp1(tree) - 0.0201d * tree.Diameter
                - 0.657d * (tree.IsOverstoreyTree() ? this._meanAgeDiv100Overstorey : this._meanAgeDiv100ExclOverstorey);
        }

        private double? _birchPart;
        private double getBirchFunc(ITree tree)
        {
            // Latitude enters as a quadratic in latitude - 50 that peaks where 0.328 =
            // 2·0.0151·(latitude - 50), near latitude 60.9.
            if (!_birchPart.HasValue)
                _birchPart = 3.0519d - 0.7747d * this._wet + 0.3974d * this._thinned20 - 0.178d * this._altDiv100 + 0.3966d * this._basalAreaDivSIS
                    + 0.328d * this._latitudeMin50 - 0.0151d * this._latitudeMin50 * this._latitudeMin50;
            return _birchPart.Value - 0.6463d * this.getBalddgp1(tree) - 0.716d * (tree.IsOverstoreyTree() ? this._meanAgeDiv100Overstorey : this._meanAgeDiv100ExclOverstorey);
        }

        private double getAspenFunc(ITree tree)
        {
            // No cached part for aspen; the same overstorey-dependent age choice as spruce and
            // birch applies.
            return 5.2462d - 0.3946d * this.getBalddgp1(tree) - 1.17d * (tree.IsOverstoreyTree() ? this._meanAgeDiv100Overstorey : this._meanAgeDiv100ExclOverstorey)
                - 0.275 * this._altDiv100;
        }

        private double getSouthernBroadleafFunc(ITree tree)
        {
            // The southern and other broadleaf equations use only the capped Bal ratio and
            // temperature sum / 100.
            return -0.581d - 0.5083d * this.getBalddgp1(tree) + 0.38d * this._tempSumDiv100;
        }

        private double getOtherBroadleafFunc(ITree tree)
        {
            return 0.255d - 0.3375d * this.getBalddgp1(tree) + 0.225d * this._tempSumDiv100;
        }

        private double getBalddgp1(ITree tree)
        {
            // The + 1 keeps a zero diameter finite. Bal 30 and diameter 9 give 3, kept for pine
            // but capped to 2.5 for every other group, including larch and contorta, which use the
            // pine equation.
            double balDivDgp1 = tree.Bal / (tree.Diameter + 1);
            if (tree.SpeciesGroup == SpeciesGroupCode.Pine)
            {
                return (balDivDgp1 < 5) ? balDivDgp1 : 5;
            }
            else
            {
                return (balDivDgp1 < 2.5) ? balDivDgp1 : 2.5;
            }
        }

        #region Variables
        // Spruce proportion
        private double _spruceProp;
        // Vegetaion type code: 0 = dry site "gräs"/"blåbär", 1 = herb site "örtrik, mesotrof mark;högörtsskog, rikkärr;högörtsrik skog, intermediär"
        private int _herbType;
        // latitude -50
        private double _latitudeMin50;
        // meanAgeTotal, max 160
        private double _meanAgeExclOverstorey;
        /// <summary>
        /// Unlike _meanAgeExclOverstorey, not capped at 160.
        /// </summary>
        private double _meanAgeOverstorey;
        // meanAgeTotal/100
        private double _meanAgeDiv100ExclOverstorey;
        private double _meanAgeDiv100Overstorey;
        // site index
        private double _sis;
        // soil moisture: wet=0.3333, otherwise 0
        private double _wet;
        // thinning status <=2
        private int _thinned2;
        // thinning status <=20
        private int _thinned20;
        // soil moisture: wet=3, mesic=2, dry=1
        private int _soilMoisture;
        // basal area/sis basal_area/sis
        private double _basalAreaDivSIS;
        // peat indicator
        private int _peat;
        // altitude/100
        private double _altDiv100;
        // temperature sum/100
        private double _tempSumDiv100;
        // thinning intensity^3 * DG * thinning form, 0 if not thinned within the last 2 periods
        private double _additionToPineSpruceFunc;
        #endregion Variables

        private void calculatePredictionUnitVariables(PredictionUnit pUnit)
        {
            // Passed to the thinning form and intensity lookups below.
            int currPer = pUnit.TreatmentUnit.CurrentPeriod;
            Forest.TreeCollection.AggregatedValues aggTrees = pUnit.Trees.After;
            double basalArea = aggTrees.BasalArea;

            // The spruce share includes overstorey trees.
            this._spruceProp = aggTrees.SpeciesDistributionInclOverstorey[SpeciesGroupCode.Spruce];

            // The enum is compared as an integer: codes up to 8 count as herb type.
            this._herbType = ((int)pUnit.SiteData.VegetationTypeCode <= 8) ? 1 : 0;
            // Only Wet gives 1/3; every other moisture code gives 0.
            this._wet = pUnit.SiteData.SoilMoistCode == SoilMoistureType.Wet ? 1.0 / 3.0 : 0.0;
            // Capped at 160, so the /100 value never exceeds 1.6.
            this._meanAgeExclOverstorey = Math.Min(160.0, aggTrees.MeanAgeTotalExclOverstorey);
            this._meanAgeOverstorey = aggTrees.MeanAgeTotalOverstorey;
            this._meanAgeDiv100ExclOverstorey = this._meanAgeExclOverstorey / 100.0;
            this._meanAgeDiv100Overstorey = this._meanAgeOverstorey / 100.0;
            this._sis = pUnit.After.SiteIndex;
            // Divides by site index; a zero site index yields an infinite or NaN ratio in the
            // birch equation.
            this._basalAreaDivSIS = basalArea / this._sis;

            this._soilMoisture = this.getLocalSoilMoistureCode(pUnit);
            this._peat = pUnit.SiteData.Peat ? 1 : 0;
            this._altDiv100 = pUnit.SiteData.Altitude / 100.0;
            this._tempSumDiv100 = pUnit.After.TemperatureSum / 100.0;
            this._latitudeMin50 = pUnit.SiteData.Latitude - 50.0;
            // _thinned2 and _thinned20 are mutually exclusive: the 2-to-20 check runs only when
            // none was found for arguments 0 and 2.
            bool isThinned2 = pUnit.CheckTreatment(0, 2, TreatmentType.Selection | TreatmentType.Thinning);
            this._thinned2 = isThinned2 ? 1 : 0;
            this._thinned20 = 0;
            if (!isThinned2)
            {
                this._thinned20 = pUnit.CheckTreatment(2, 20, TreatmentType.Selection | TreatmentType.Thinning) ? 1 : 0;
            }
            this._additionToPineSpruceFunc = 0.0;  // special for 'ingen behandling' etc
            // Nonzero only after the 0-to-2 check finds a thinning: intensity cubed times the
            // local named sis, which holds MeanDiameterDG, times form; intensity 0.3, DG 20 and
            // form 1 give 0.54.
            if (isThinned2)
            {
                double sis = aggTrees.MeanDiameterDG;
                double thForm = ThinningDescriptionPredictionUnit.GetThinningForm(pUnit, currPer);
                double thIntensity = ThinningDescriptionPredictionUnit.GetThinningIntensity(pUnit, currPer);
                this._additionToPineSpruceFunc = Math.Pow(thIntensity, 3) * sis * thForm;
            }
        }

        private int getLocalSoilMoistureCode(PredictionUnit pUnit)
        {
            // Values above 2 are lowered by one (3 becomes 2, 4 becomes 3); lower values pass
            // unchanged.
            int soil = (int)pUnit.SiteData.SoilMoistCode;

            return soil > 2 ? soil - 1 : soil;
        }
    }
}
