using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.LowProductive;

namespace Teldevex.Heureka.DomainLayer.ClimateModel
{
    /// <summary>
    /// The climate treatment unit engine.
    /// </summary>
    public class ClimateTreatmentUnitEngine : TreatmentUnitEngine
    {
        /// <summary>
        /// Engine that adds a climate-scenario effect on top of the base treatment unit engine. It
        /// raises the temperature sum each period, can shift site and vegetation indices, and
        /// calibrates growth toward a biomass response by bisection on tree age or basal area.
        /// </summary>
        private ClimateModelControlTable _climateModel;
        private ProductionModelControlTable _prodModControlTable;
        private ClimateScenario _scenario;
        private int _referenceYear;
        private int? _version;
        private Dictionary<SpeciesGroupCode, SpeciesGroupCode> _modelSpeciesMappingDict;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="us"></param>
        public ClimateTreatmentUnitEngine(IControlCategory us) : this(us, null, null, System.DateTime.Now.Year) { }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="us"></param>
        /// <param name="domainCategory"></param>
        public ClimateTreatmentUnitEngine(IControlCategory us, IControlCategory domainCategory) : this(us, domainCategory, null, System.DateTime.Now.Year) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="us">User settings</param>
        /// <param name="domainCategory">Domain category</param>
        /// <param name="dbInfo">Database information</param>
        /// <param name="referenceYear">The reference year</param>
        /// <param name="skipMortalityInAssignment">True to skip mortality assignment - mortality assignment is done elsewhere</param>
        public ClimateTreatmentUnitEngine(IControlCategory us, IControlCategory domainCategory, DBInfo dbInfo, int referenceYear, bool skipMortalityInAssignment = false) : 
            base(us, domainCategory, dbInfo, skipMortalityInAssignment)
        {
            _referenceYear = referenceYear;
            
            // Every precondition is checked here, so a constructed engine always has a climate
            // model, a scenario with a version and a production model control table. Each missing
            // one throws instead of leaving a half-initialized engine.
            _climateModel = (ClimateModelControlTable)us.GetControlTable(typeof(ClimateModelControlTable), true);
            if (_climateModel == null)
            {
                throw new HeurekaModelErrorException("Climate treatment engine cannot be initialized when climate model control table not has been set");
            }

            _scenario = _climateModel.ClimateScenario;
            if (_scenario == null )
            {
                throw new HeurekaModelErrorException("Climate treatment engine cannot be initialized when climate scenario not has been selected");
            }
            // A scenario with no version is treated as version 1. This must run before _version is
            // copied, since later code switches on _version == 1, == 2 and >= 2.
            if ( !_scenario.Version.HasValue ) //for data downloaded before scenario_version was implemented
                _scenario.Version = 1;
            _version = _scenario.Version;
            
            if (!_scenario.IsValid())
            {
                throw new HeurekaModelErrorException("Climate scenario is not valid for current forest database");
            }

            _prodModControlTable = ProductionModel.ProdModControlTable;
            if (_prodModControlTable == null)
            {
                throw new HeurekaModelErrorException("Climate treatment engine cannot be initialized when production model control table not has been set");
            }
            // Age adjustment rescales calculation ages, so it forces biological age. Otherwise the
            // production model's own age setting is kept.
            AgeSetting = _climateModel.ApplyAgeAdjustment
                ? AgeSettingType.Biological
                : _prodModControlTable.AgeSetting;

            //map the different models available to what is available in forest db
            _modelSpeciesMappingDict = new Dictionary<SpeciesGroupCode, SpeciesGroupCode>{
                {SpeciesGroupCode.Pine, SpeciesGroupCode.Pine},
                {SpeciesGroupCode.Contorta, SpeciesGroupCode.Pine},
                {SpeciesGroupCode.Birch, SpeciesGroupCode.Pine},
                {SpeciesGroupCode.Aspen, SpeciesGroupCode.Pine},

                {SpeciesGroupCode.Larch, SpeciesGroupCode.Spruce},
                {SpeciesGroupCode.Spruce, SpeciesGroupCode.Spruce},
                {SpeciesGroupCode.Beech, SpeciesGroupCode.Pine},
                {SpeciesGroupCode.Oak, SpeciesGroupCode.Spruce},
                {SpeciesGroupCode.OtherBroadleaf, SpeciesGroupCode.Spruce},
                {SpeciesGroupCode.SouthernBroadleaf, SpeciesGroupCode.Spruce},
                {SpeciesGroupCode.Unknown, SpeciesGroupCode.Spruce}
            };
        }

        /// <summary>
        /// Initialize a treatment unit for predictions
        /// </summary>
        /// <param name="tUnit"></param>
        /// <param name="applyTreatmentProposals"></param>
        /// <param name="keepSimulatedTrees"></param>
        public override void Initialize(TreatmentUnit tUnit, bool applyTreatmentProposals = false, bool keepSimulatedTrees = false)
        {
            // Unproductive units get no climate temperature sum and go straight to the base
            // initializer.
            if (!tUnit.IsProductive())
            {
                base.Initialize(tUnit, applyTreatmentProposals, keepSimulatedTrees);
                return;
            }
            
            // Steps are counted in whole 5-year periods from the base year of the scenario
            // version. Example: version 2 with reference year 2024 gives (2024-1960)/5 = 12 steps,
            // using integer division.
            int refBaseYear = _version == 1 ? 1975 : 1960;
            int referenceStep = ( _referenceYear - refBaseYear) / 5;
            
            // A coordinate below 1 counts as missing. GetDts needs the Sweref99 cell, so this
            // fails early with a clear message.
            if ( tUnit.SiteData.CoordinatesRT90.Y < 1 || tUnit.SiteData.CoordinatesSweref99.X < 1)
                throw new ArgumentException(
                    "Cannot calculate temperature change factor for a treatment unit without coordinates");
            
            double dts = this.GetDts(tUnit);

            foreach (PredictionUnit unit in tUnit.PredictionUnits)
            {
                unit.Before.TemperatureSum = unit.SiteData.TemperatureSum + referenceStep * dts;
            }
            
            // keepSimulatedTrees is always passed as false here, whatever the caller asked for.
            base.Initialize(tUnit, applyTreatmentProposals, false);
        }

        /// <summary>
        /// Returns the temperature-sum change per 5-year step for the unit's scenario cell. Version
        /// 2 factors cover 20 steps, so they are scaled down to one step. Example: factor 1.4 gives
        /// 1.02, and with a temperature sum of 1200 the result is 24.
        /// </summary>
        private double GetDts(TreatmentUnit t)
        {
            ScenarioCell cell = _scenario.GetCell(t.SiteData.CoordinatesSweref99.X, t.SiteData.CoordinatesSweref99.Y);
            if (cell == null)
                throw new Exception("Climate cell not loaded");

            double tsChangeFactor = cell.TsChangeFactor;
            if (_version == 2)
            {
                double correctedStepSdts = (tsChangeFactor - 1) / 20;
                tsChangeFactor = 1 + correctedStepSdts;
            }

            return (tsChangeFactor - 1) * t.SiteData.TemperatureSum;
        }

        /// <summary>
        /// Prognose growth (and other vegetation) from current state to next state, where state(t) and state(t + 1) is the simulation end points in current simulation period).
        /// </summary>
        /// <param name="p"></param>
        protected override void PrognosGrowth(PredictionUnit p)
        {
            // Climate calibration only applies to productive units whose after-state has trees;
            // all others use the base growth.
            if (!p.After.PlotType.HasFlag(PlotTypes.Trees) || !p.TreatmentUnit.IsProductive()) {
                base.PrognosGrowth(p);
                return;
            }

            // Sort trees and assign calculation age:
            p.Trees.Sort(TreeCollection.SortType.After, false);
            p.Trees.UpdateTrees(false);

            // Assign tree growth, mortality and ingrowth:
            TreatmentUnit actualTreatmentUnit = p.TreatmentUnit;
            // Growth is evaluated in a clone holding only this prediction unit, so neighbouring
            // units do not affect the calibration. The finally block always puts the real
            // treatment unit back, even if calibration throws.
            try
            {
                TreatmentUnit noNeighbourTreatmentUnit = p.TreatmentUnit.CloneNoPredictionUnits();
                noNeighbourTreatmentUnit.PredictionUnits.Add(p);
                p.TreatmentUnit = noNeighbourTreatmentUnit;
                double noAdjustmentGrowth = GetGrossGrowth(p);
                double adjustedGrowth = GetAccumulatedGrowthModifier(p) * noAdjustmentGrowth;

                if (_climateModel.ApplyAgeAdjustment)
                {
                    ApplyAgeAdjustment(p, adjustedGrowth);
                }
                else
                {
                    CalibrateBasalArea(p, adjustedGrowth);
                }
            }
            finally
            {
                p.TreatmentUnit = actualTreatmentUnit;
            }

            assignMortality(p);

            PrognosIngrowth(p);
        }

        /// <summary>
        /// Weighted sum of each species' modifier over its share of the stand including overstorey.
        /// Species with no needle biomass contribute 0.
        /// </summary>
        protected virtual double GetAccumulatedGrowthModifier(PredictionUnit p)
        {
            SpeciesCollection gmSpeciesCollection = GetGrowthModifier(p);
            double accumulatedGrowthModifier = 0;
            
            foreach (SpeciesGroupCode species in SpeciesCollection.Keys)
            {
                accumulatedGrowthModifier +=
                    p.Trees.After.SpeciesDistributionInclOverstorey[species] * gmSpeciesCollection[species];
            }

            return accumulatedGrowthModifier;
        }

        /// <summary>
        /// The base advance runs first, so CurrentPeriod already points at the new period when
        /// prevPeriod is taken below.
        /// </summary>
        protected override void CalculateNextPeriod(TreatmentUnit tu, double periodLength)
        {
            base.CalculateNextPeriod(tu, periodLength);

            // If year is more than 100 no climate adjustment should be carried out
            if (tu.Year > 100d)
                return;

            // Effects are expressed per 5 years, so a 10-year period doubles them.
            double changeFactor = periodLength / 5d;
            int prevPeriod = tu.CurrentPeriod - 1;

            double dts = GetDts(tu);
            double dtpermill = dts * 0.001;

            foreach (PredictionUnit pUnit in tu.PredictionUnits)
            {
                pUnit.Before.TemperatureSum += dts * changeFactor;

                double dqts = getQTS(pUnit, prevPeriod);

                if (_climateModel.AdjustSiteIndex)
                {
                    pUnit.Before.SiteIndexManager.SetClimateAdjustedSiteIndex(
                        getAdjustedSiteIndex(pUnit.Before.SiteIndexPine, dtpermill, dqts, changeFactor),
                        getAdjustedSiteIndex(pUnit.Before.SiteIndexSpruce, dtpermill, dqts, changeFactor));

                    pUnit.Before.SiteIndexManager.IncreaseBredSiteIndexWithClimateEffect(
                        getAdjustedSiteIndex(pUnit.Before.SiteIndexBreeded, dtpermill, dqts, changeFactor));
                }

                if (_climateModel.AdjustVegIndex)
                {
                    // The vegetation index moves by 1.24 times the change in squared temperature
                    // sum per 5 years.
                    double dVi = 1.24 * dqts;
                    pUnit.Before.VegetationIndex += dVi * changeFactor;
                }
            }
        }


        /// <summary>
        /// Get the adjusted site index for for a treatment unit after the treatment unit has been calculated to next step
        /// </summary>
        /// <param name="pUnit">a prediction unit</param>
        /// <param name="siteIndexSpecies">Spruce or Pine</param>
        /// <param name="periodLength">the period length that the treatment unit uses in the calculations (in 5 years intervals)</param>
        /// <returns></returns>
        public double GetAdjustedSiteIndex(PredictionUnit pUnit, SpeciesGroupCode siteIndexSpecies, double periodLength)
        {
            double dtpermill = GetDts(pUnit.TreatmentUnit) * 0.001;
            double dqts = getQTS(pUnit, pUnit.TreatmentUnit.CurrentPeriod - 1);
            double changeFactor = periodLength / 5d;

            double siteIndex = 
                siteIndexSpecies == SpeciesGroupCode.Spruce
                    ? pUnit.Before.SiteIndexSpruce
                    : pUnit.Before.SiteIndexPine;

            return getAdjustedSiteIndex(siteIndex, dtpermill, dqts, changeFactor);
        }
        
        /// <summary>
        /// Apply growth and predict next state. But do not advance simulation to next step.
        /// Public for testing purpose only.
        /// </summary>
        /// <param name="p"></param>
        public double GetGrossGrowth(PredictionUnit p) {
            // The period is read before applyGrowth, because growing advances the treatment unit.
            int currentPeriod = p.TreatmentUnit.CurrentPeriod;
            applyGrowth(p);
            return GetGrossGrowth(p, currentPeriod);
        }

        #region climate response model implementations
        /// <summary>
        /// Difference of squared temperature sums in thousands between now and the previous period.
        /// Example: 1.3² - 1.25² = 0.1275.
        /// </summary>
        private double getQTS(PredictionUnit pUnit, int prevPeriod)
        {
            double dtpermill = 0.001 * pUnit.Before.TemperatureSum;
            double dtppermill = 0.001 * pUnit.BeforeArray[prevPeriod].TemperatureSum;
            return Math.Pow(dtpermill, 2) - Math.Pow(dtppermill, 2);
        }

        /// <summary>
        /// Example: with dts 0.024, dQTS 0.1275 and changeFactor 1, the change is 0.528 - 0.273 =
        /// 0.255 added to the site index.
        /// </summary>
        private double getAdjustedSiteIndex(double siteIndex, double dts, double dQTS, double changeFactor)
        {
            double seChange = 21.9947 * dts - 2.1384 * dQTS;
            return siteIndex + seChange * changeFactor;
        }

        /// <summary>
        /// The order matters: growth, then mortality, then the whole-stand and thinning
        /// calibrations, and only then Grow. Grow advances the stored treatment unit rather than
        /// the clone.
        /// </summary>
        private void applyGrowth(PredictionUnit p) {
            TreatmentUnit actualTreatmentUnit = p.TreatmentUnit;

            // Assign tree growth and mortality
            this.ProductionModel.AssignTreeGrowth(p);
            
            assignMortality(p);

            if (!NystromCoefficients.IsLowProductive(p.TreatmentUnit)) {
                CalibrateTreeGrowthWithWholeStandModel(p);
            }

            CalibrateGrowthForThinningEffect(p);

            actualTreatmentUnit.Grow();
        }
        
        public double GetGrossGrowth( PredictionUnit p, int currentPeriod)
        {
            double vt = GetVt(p, currentPeriod);
            double vt1 = GetVt1(p, currentPeriod);
            double mt = GetMt(p, currentPeriod);
            
            return GetGrossGrowth(vt, vt1, mt);
        }
        
        private double GetGrossGrowth(double Vt, double Vt1, double Mt)
        {
            // Gross growth is end state minus start state plus what died in the period.
            return Vt1 - Vt + Mt;
        }

        private double GetVt(PredictionUnit p, int currentPeriod)
        {
            if (_climateModel.AdjustVolume)
                return p.Trees.GetAfter(currentPeriod).Volume;

            return p.Trees.GetAfter(currentPeriod).Biomass.Total;
        }
        private double GetVt1(PredictionUnit p, int currentPeriod)
        {
            if (_climateModel.AdjustVolume)
            {
                AssignHeightAndVolume(p, true);
                return p.Trees.GetBefore(currentPeriod + 1).Volume;
            }

            int nextPeriod = currentPeriod + 1;
            return p.Trees.GetBefore(nextPeriod).Biomass.Total;
        }

        private double GetMt(PredictionUnit p, int currentPeriod)
        {
            if (_climateModel.AdjustVolume)
            {
                double mt = 0;
                foreach (Tree tree in p.Trees)
                {
                    if (tree.TreeCategoryResidualArray[currentPeriod] == TreeCategoryType.Tree)
                        mt += tree.MortalityArray[currentPeriod] * tree.StemsResidualArray[currentPeriod] *
                              tree.VolumeArray[currentPeriod];
                }
                // Per-tree volumes are divided by 1000 to give cubic metres per hectare.
                mt *= p.TreeExpansionFactor / 1000d; // scaled to represent ha and cubic meter
                return mt;
            }

            {
                double mt = 0;
                foreach (Tree tree in p.Trees)
                {
                    if (tree.TreeCategoryResidualArray[currentPeriod] == TreeCategoryType.Tree)
                        mt += tree.MortalityArray[currentPeriod] * tree.StemsResidualArray[currentPeriod] *
                              tree.GetBiomass(currentPeriod).Total;
                }

                mt *= p.TreeExpansionFactor; // scaled to represent ha 
                return mt;
            }
        }
        

        #endregion

        #region climate response model methods

        /// <summary>
        /// Get a multiplication factor from a biomass response to climate model
        /// </summary>
        /// <param name="p"></param>
        public SpeciesCollection GetGrowthModifier(PredictionUnit p)
        {
            if (p.TreatmentUnit.SiteData.CoordinatesRT90.Y < 1 ||
                p.TreatmentUnit.SiteData.CoordinatesSweref99.X < 1)
                throw new ArgumentException(
                    "Cannot calculate growth modifier for a treatment unit without coordinates");
            
            IDictionary<SpeciesGroupCode, BiomassEffectParameters> effects = _scenario.GetCell(p.TreatmentUnit.SiteData.CoordinatesSweref99.X, p.TreatmentUnit.SiteData.CoordinatesSweref99.Y).GetBiomassEffectParameters(p.SiteData.SoilMoistCode);
            SpeciesCollection gmCollection = new SpeciesCollection();
            SpeciesGroupCode[] keys;
            
            //Since all scenario versions uses the same biomass effect table we only need to switch on the biomass response function used
            if (_version >= 2)
            {
                keys = SpeciesCollection.KeysWithoutUnknown;
                for (int i = 0; i < keys.Length; i++)
                {
                    SpeciesGroupCode species = keys[i];
                    if (p.Trees.After.Biomass.Needle[species] > 0)
                    {
                        double tetaPolyOne = BiomassResponse(species, effects,
                            p.Trees.After.Biomass.Needle[species],
                            p.Trees.After.SpeciesDistributionInclOverstorey[species],
                            BiomassResponseFunctionType.Polynomial);
                        double betaOne = ResponseModifier(species, p.After.VegetationIndex);
                        double alfaOne = ModifiedResponse(tetaPolyOne, betaOne);
                        // Version 2 responses cover 20 steps and are scaled to one. Example: 1.3
                        // becomes 1.015.
                        alfaOne = ((alfaOne - 1) / 20) + 1;

                        double tetaPolyTwo = _climateModel.IncludeCO2Response
                            ? BiomassResponseCarbonDioxide(species, effects,
                                p.Trees.After.Biomass.Needle[species],
                                p.Trees.After.SpeciesDistributionInclOverstorey[species])
                            : 1.0;
                        tetaPolyTwo = ((tetaPolyTwo - 1) / 20) + 1;

                        gmCollection[species] = alfaOne * tetaPolyTwo;
                    }
                    else {
                        // With no needle biomass the modifier is 0, so that species adds nothing
                        // to the weighted sum.
                        gmCollection[species] = 0;
                    }
                }
            } else
            {
                keys = SpeciesCollection.KeysWithoutUnknown;
                for (int i = 0; i < keys.Length; i++)
                {
                    SpeciesGroupCode species = keys[i];
                    if (p.Trees.After.Biomass.Needle[species] > 0)
                    {
                        double tetaExp = BiomassResponse(species, effects,
                            p.Trees.After.Biomass.Needle[species],
                            p.Trees.After.SpeciesDistributionInclOverstorey[species],
                            BiomassResponseFunctionType.Exponential);
                        double betaOne = ResponseModifier(species, p.After.VegetationIndex);
                        gmCollection[species] = ModifiedResponse(tetaExp, betaOne);
                    }
                    else {
                        gmCollection[species] = 0;
                    }
                }
            }


            return gmCollection;
        }

        /// <summary>
        /// Get the biomass response in current site conditions
        /// </summary>
        /// <param name="species"></param>
        /// <param name="effects"></param>
        /// <param name="needleMasses"></param>
        /// <param name="speciesProportion"></param>
        /// <param name="funcType"></param>
        /// <returns></returns>
        public double BiomassResponse(SpeciesGroupCode species, IDictionary<SpeciesGroupCode, BiomassEffectParameters> effects, double needleMasses, double speciesProportion, BiomassResponseFunctionType funcType = BiomassResponseFunctionType.Polynomial) {
            
            BiomassEffectParameters abc = effects[_modelSpeciesMappingDict[species]];
            // This factor converts kg/ha to the unit in which SLA is given.
            double foliage = needleMasses * 0.0001;   //Needle masses are stored as kilograms/ha but SLA in the climate model per gram. The above observed in heareka is 1/100 when comparing with the climate model implementation
            double SLA = _climateModel.SLA[_modelSpeciesMappingDict[species]];
            
            // LAI is scaled to the species' own share of the stand. A proportion of 0 with
            // positive needle mass would divide by zero.
            double LAI = (foliage * SLA) / speciesProportion; //divide by species proportion to scale to species .

            //the above observed in heureka is 1/100 when comparing with the climate model implementation. 
            //if LAI is calculated like in the original implementation with foliage/(SLA/10000000) to get  a plausible LAI extra capping probably need to be implemented since the climate response model is made for a relatively low range. (It is definitely not recommended that It is applied outside of its range)
            
            if (funcType == BiomassResponseFunctionType.Polynomial)
            {
                // The polynomial is only evaluated inside its fitted LAI range: 1.5 to 4.5 for
                // pine and 3 to 9 for the others.
                LAI = (_modelSpeciesMappingDict[species] == SpeciesGroupCode.Pine) ? HMath.MinMax(1.5, LAI, 4.5) : HMath.MinMax(3, LAI, 9);
                return abc.a * Math.Pow(LAI, 2) + abc.b * LAI + abc.c;

            }
            return abc.a + abc.b * Math.Exp(-abc.c * LAI);
        }

        /// <summary>
        /// Get the biomass response in current site conditions
        /// </summary>
        /// <param name="species"></param>
        /// <param name="effects"></param>
        /// <param name="needleMasses"></param>
        /// <param name="speciesProportion"></param>
        /// <returns></returns>
        public double BiomassResponseCarbonDioxide(SpeciesGroupCode species, IDictionary<SpeciesGroupCode, BiomassEffectParameters> effects, double needleMasses, double speciesProportion) {
            BiomassEffectParameters p = effects[_modelSpeciesMappingDict[species]];
            double foliage = needleMasses * 0.0001;    //Needle masses are stored as kilograms/ha but SLA in the climate model per gram. The above observed in heareka is 1/100 when comparing with the climate model implementation
            double SLA = _climateModel.SLA[_modelSpeciesMappingDict[species]];
            
            double LAI = (foliage * SLA) / speciesProportion; //divide by species proportion to scale to species .
                      
            //the above observed in heureka is 1/100 when comparing with the climate model implementation. 
            //if LAI is calculated like in the original implementation with foliage/(SLA/10000000) to get  a plausible LAI extra capping probably need to be implemented since the climate response model is made for a relatively low range. (It is definitely not recommended that It is applied outside of its range)
            
            LAI = (_modelSpeciesMappingDict[species] == SpeciesGroupCode.Pine) ? HMath.MinMax(1.5, LAI, 4.5) : HMath.MinMax(3, LAI, 9);
            
            // Without all three CO2 parameters this returns 1, so the response has no effect.
            if (!p.aCarbonDioxide.HasValue || !p.bCarbonDioxide.HasValue || !p.cCarbonDioxide.HasValue)
                return 1.0;
            
            return p.aCarbonDioxide.Value * Math.Pow(LAI, 2) + p.bCarbonDioxide.Value * LAI + p.cCarbonDioxide.Value;
        }

        /// <summary>
        /// Mapping vegetation index to a linear 0 - 1 scale
        /// </summary>
        /// <param name="species"></param>
        /// <param name="vix"></param>
        /// <returns></returns>
        public double ResponseModifier(SpeciesGroupCode species, double vix) {
            SpeciesGroupCode responseModelSpecies = _modelSpeciesMappingDict[species];
            
            double c0 = _climateModel.C0[responseModelSpecies];
            double vixmin = _climateModel.VIXmin[responseModelSpecies];
            double vixmax = _climateModel.VIXmax[responseModelSpecies];
            // Linear in vix: it equals c0 at vixmin and 1 at vixmax, and is not clamped outside
            // that range.
            return c0 + ((vix - vixmin) * (1 - c0) / (vixmax - vixmin));
        }

        /// <summary>
        /// Multiplication factor we get when mapping vegetation index to relevant a and b parameters in the climate response model. (Usually between 1 and a)
        /// </summary>
        /// <param name="alfa"></param>
        /// <param name="beta"></param>
        /// <returns></returns>
        public double ModifiedResponse(double alfa, double beta) {
            return  1 + (alfa - 1) * beta;
        }
        #endregion

        #region growth calibration methods

        private void ApplyAgeAdjustment(PredictionUnit p, double targetGrowth)
        {
            TreatmentUnit tu = p.TreatmentUnit;
            // The period is rewound, and re-set on every pass, so each trial regrows from the same
            // starting state.
            int currentPeriod = tu.CurrentPeriod - 1;
            double targetVtChange = 0.0001 * targetGrowth; // Convert from Mg/ha/year to Mg/ha/5 year.
            double vt = GetVt(p, currentPeriod);
            double mt = GetMt(p, currentPeriod);

            int nTrees = p.Trees.Valid.Count;
            Tree[] trees = new Tree[nTrees];
            for (int i = 0; i < nTrees; ++i)
            {
                trees[i] = p.Trees.Valid[i];
            }
            double treatmentUnitAge = p.Trees.GetAfter(currentPeriod).MeanAgeTotal;
            var ages = new double[nTrees];
            for (int i = 0; i < nTrees; ++i)
            {
                ages[i] = trees[i].GetCalculationAgeTotal(currentPeriod);
            }

            // The bisection searches mean ages within ±20% of the stand mean, limited to 8–300
            // years.
            double minMeanAge = Math.Max(treatmentUnitAge * 0.8, 8);
            double maxMeanAge = Math.Min(treatmentUnitAge * 1.2, 300);
            bool finished = false;
            while (!finished)
            {
                tu.CurrentPeriod = currentPeriod;
                double meanAge = 0.5 * (minMeanAge + maxMeanAge);
                
                double ageFactor = meanAge / treatmentUnitAge;
                for (int i = 0; i < nTrees; ++i)
                {
                    Tree tree = trees[i];
                    double calculationAgeTotal = ages[i] * ageFactor;
                    
                    // Check if resulting age is too far away from total age. In such case, used adjusted calculation age.
                    tree.CalculationAgeBHArray[currentPeriod] = (float) calculationAgeTotal - tree.AgeToBH;
                    
                    // A calculation age is never allowed below 80% of the tree's breast-height
                    // age.
                    if (tree.CalculationAgeBHArray[currentPeriod] < 0.8 * tree.AgeBHArray[currentPeriod]) {
                        tree.CalculationAgeBHArray[currentPeriod] = 0.8f * tree.AgeBHArray[currentPeriod];
                    }
                }
                p.Trees.UpdateAfter();
                applyGrowth(p);
                p.Trees.UpdateBefore();

                double vt1 = GetVt1(p, currentPeriod);
                double growthError = GetGrossGrowth(vt, vt1, mt) - targetGrowth;
                // Growth that is too high raises the age floor, because older trees grow slower.
                // The loop stops when growth is within the tolerance or the age interval is
                // narrower than 0.001.
                if (growthError > targetVtChange) {
                    minMeanAge = meanAge;
                } else if (growthError < -targetVtChange) {
                    maxMeanAge = meanAge;
                } else {
                    finished = true;
                }

                if (maxMeanAge - minMeanAge < 0.001) {
                    finished = true;
                }
            }
        }

        private void CalibrateBasalArea(PredictionUnit p, double targetGrowth)
        {
            int currentPeriod = p.TreatmentUnit.CurrentPeriod - 1;
            int nextPeriod = currentPeriod + 1;
            double targetGrowthInM3 = 0.001 * targetGrowth; // Convert from Mg/ha/year to M3/ha/5 year.
            double vt = GetVt(p, currentPeriod);
            double mt = GetMt(p, currentPeriod);

            int nTrees = p.Trees.Valid.Count;
            Tree[] trees = new Tree[nTrees];
            for (int i = 0; i < nTrees; ++i)
            {
                trees[i] = p.Trees.Valid[i];
            }
            double treatmentUnitBasalArea = p.Trees.GetBefore(nextPeriod).BasalArea;
            var basalAreas = new double[nTrees];
            for (int i = 0; i < nTrees; ++i)
            {
                basalAreas[i] = trees[i].BasalAreaArray[nextPeriod];
            }

            // Bisection on basal area within ±20% of the stand value, limited to 1–100. Growth
            // that is too high lowers the upper bound.
            double minBasalArea = Math.Max(treatmentUnitBasalArea * 0.8, 1);
            double maxBasalArea = Math.Min(treatmentUnitBasalArea * 1.2, 100);
            double basalArea = treatmentUnitBasalArea;
            
            bool finished = false;
            while (!finished)
            {
                // Find gross growth:
                double vt1 = GetVt1(p, currentPeriod);
                double targetVtChange = GetGrossGrowth(vt, vt1, mt) - targetGrowth;
                
                if (targetVtChange > targetGrowthInM3) {
                    maxBasalArea = basalArea;
                } else if (targetVtChange < -targetGrowthInM3) {
                    minBasalArea = basalArea;
                } else {
                    finished = true;
                }

                if (maxBasalArea - minBasalArea < 0.001) {
                    finished = true;
                }

                if (!finished)
                {
                    basalArea = 0.5 * (minBasalArea + maxBasalArea);
                    double ageFactor = basalArea / treatmentUnitBasalArea;
                    for (int i = 0; i < nTrees; ++i)
                    {
                        Tree tree = trees[i];
                        tree.BasalAreaArray[nextPeriod] = (float) (basalAreas[i] * ageFactor);
                        // The diameter is taken from the basal area: d = 2√(BA/π), and 1.7724539
                        // is √π.
                        tree.DiameterArray[nextPeriod] = (float) (2 * Math.Sqrt((float) tree.BasalAreaArray[nextPeriod]) / 1.7724539041519165);
                    }
                    foreach (Tree tree in trees)
                    {
                        // Diameter growth is kept consistent with the rescaled next-period
                        // diameter.
                        tree.GrowthArray[currentPeriod] = tree.DiameterArray[nextPeriod] - tree.DiameterArray[currentPeriod];
                    }

                    p.Trees.UpdateBefore();
                }
            }
        }       

        #endregion
    }
}
