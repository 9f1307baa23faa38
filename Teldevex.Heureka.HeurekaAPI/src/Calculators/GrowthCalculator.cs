using System;
using SeasonCalculator = Teldevex.Heureka.DomainLayer.ProductionModel.SeasonCalculator;
using System.Collections.Generic;
using System.Linq;

using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.HeurekaAPI.Helpers;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;

using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;
using Teldevex.Heureka.HeurekaAPI.ConfigurationHandling;
using Teldevex.Heureka.HeurekaAPI.Data;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.HeurekaAPI.Calculators
{
    /// <summary>
    /// This class does calculations of growth, given a set of control parameters.
    /// There are methods to update the state of a stand, using this calculator for growth and updating the state of a compartment accordingly
    /// </summary>
    public class GrowthCalculator : StateCalculatorBase
    {
        /// <summary>
        /// Set only by the price list loaders below; while false, getAfterState attaches no value
        /// data to states after treatment.
        /// </summary>
        private bool _hasPriceList;

        /// <summary>
        /// A null control category and weight 1.0 are passed unchanged to the base calculator.
        /// </summary>
        public GrowthCalculator(IControlCategory controlCategory = null, double heightCalibrationWeight = 1.0) : base(controlCategory, heightCalibrationWeight) { }

        /// <summary>
        /// Calculate growth of one treatment unit
        /// </summary>
        public ApiState GrowStand(ApiCompartment compartment, DateTime toDate)
        {
            // Grows from where the last projection ended, so calls in a row continue one another.
            var fromDate = compartment.CurrentProjectionDate;
            return GrowStand(compartment, fromDate, toDate);
        }


        /// <summary>
        /// Calculate growth of one treatment unit
        /// </summary>
        /// <param name="nbYears">Nb of years to grow. Default 5.</param>
        public ApiState GrowStand(ApiCompartment compartment, int nbYears = 5)
        {
            // The time of day is dropped, so the period is counted in whole dates. For example, 5
            // years from 2010-03-14 ends on 2015-03-14.
            var fromDate = compartment.CurrentProjectionDate.Date;
            var toDate = fromDate.AddYears(nbYears);

            return GrowStand(compartment, fromDate, toDate);
        }

        /// <summary>
        /// Calculate growth of one treatment unit from a specified date
        /// </summary>
        public ApiState GrowStand(ApiCompartment compartment, DateTime fromDate, DateTime toDate) 
        {
            // Handle dates
            if (fromDate == DateTime.MaxValue)
                fromDate = new DateTime();
            // A target that is not later than the start is replaced by start plus five years. The
            // stored projection date takes that same end date.
            var toDtDef = toDate.IsLaterThan(fromDate) ? toDate : fromDate.AddYears(5);

            // This is fetched before Initialize rebuilds the engines. When no state exists for
            // fromDate, the initial state is moved to that date and used instead.
            var state = compartment.GetState(fromDate); // Get state for projection, make sure it exist
            compartment.Initialize(_controlCategory, this.HeightCalibrationWeight); // Create engines

            if (state == null)
            {
                state = compartment.InitialState;
                state.Date = fromDate;
            }

            var engine = compartment.TreatmentUnitEngine;
            var unit = compartment.TreatmentUnitObject;

            // Handle seasons
            int nbSeasons;
            double remaining;
            // Splits the span into whole seasons plus a fractional remainder. Each whole season
            // gets one full growth step below.
            SeasonCalculator.GetPeriodLengths(fromDate, toDtDef, out nbSeasons, out remaining);

            var currentPeriod = unit.CurrentPeriod;
            for (int year = 0; year < nbSeasons; year++)
            {
                engine.Grow(unit);                                     // Do heureka growth same year, whole month-season
            }

            // The target period counts each whole season, and one more for a partial season, so
            // the results are read at the period the unit reached.
            var tgtPeriod = currentPeriod + nbSeasons;
            if (remaining > 0)
            {
                engine.Grow(unit, remaining, true, false);                        // Fraction of season left
                tgtPeriod++;
            }

            // Get data from compartment and heureka grow
            var results = GetHeurekaResults(unit);
            // Copied so that computing the results does not change the layer list of the source
            // state.
            var layers = new List<ApiTreeLayerData>(state.TreeLayers);
            var treeCollectionList = GetTreeCollectionList(unit, compartment.LayerIdIngrownTrees);

            // Calculate db params
            var calcStates = GetPrognosisResultsPerLayer(null, treeCollectionList, layers, tgtPeriod, tgtPeriod, true);

            // Convert calculation state to one state
            var calcState = calcStates.First();

            var stateData = CreateApiStateResult(toDtDef, compartment, calcState, results, tgtPeriod, true);

            // The new state is appended and the projection date is moved forward. Later calls to
            // the overloads without a start date go on from here.
            compartment.ProjectedStates.Add(stateData);
            compartment.CurrentProjectionDate = toDtDef;
            return stateData;
        }

        /// <summary>
        /// Apply and grow with treatments on a compartment
        /// </summary>
        /// <param name="compartment"></param>
        /// <param name="treatments"></param>
        /// <param name="targetYear"></param>
        /// <param name="throwExceptionIfTreatmentCouldNotBePerformed"></param>
        public ApiState GrowStand(ApiCompartment compartment, ICollection<ApiTreatment> treatments, DateTime? targetYear = null, bool throwExceptionIfTreatmentCouldNotBePerformed = false)
        {
            compartment.Initialize(_controlCategory);        // Create engines

            // Collect projection constants
            var pattern = new List<double>();
            // Period lengths are counted from the initial state, not from the current projection
            // date.
            var last = compartment.InitialState.Date;

            // The target year joins the treatment years, and a missing target becomes the default
            // date, which the filter below drops. Union also removes duplicate years, so several
            // treatments in one year add only one period. Dates are taken in the order given.
            var tmpDates = treatments.Select(t => t.TreatmentYear).Union(new[] { targetYear ?? new DateTime() });
            foreach (var dt in tmpDates.Where(d => d != new DateTime()))
            {
                var n = getYearsBetween(last, dt);
                // Long gaps are cut into periods of at most five years. For example, 12.3 years
                // gives 5, 5 and 2.3.
                while (n > 5)
                {
                    pattern.Add(5);
                    n -= 5;
                }
                if (n > 0)
                {
                    pattern.Add(n);
                }
                last = dt;
            }
            // The strategic parameters must be refreshed before the custom period lengths are set.
            PeriodHandler.UpdateSimulationParametersStrategic(false);        // This step takes same time as growth step
            PeriodHandler.UpdateCustomPeriodLengths(pattern);

            // Create proposals
            var proposals = new TreatmentProposalCollection(TreatmentProposalSource.ApiProposal);
            foreach (var apiTreatment in treatments)
            {
                // Every treatment is turned into a proposal up front, including those after the
                // target year, so the manager sees the whole program.
                proposals.Add(createProposal(apiTreatment, compartment.InitialState.Date));
            }

            // Treatment manager
            var tpgControls = this.GetControlTable<TpgControlTable>();
            var trmtControls = this.GetControlTable<TreatmentModelControlTable>();
            var trManager = new TreatmentProposalManager(
                false, true,
                new List<double>(Array.Empty<double>()),
                tpgControls.ForestFuelExtractionThinning,
                tpgControls.ForestFuelExtractionSelectionFelling,
                tpgControls.ForestFuelExtractionFinalFelling,
                tpgControls.ForestFuelExtractionFinalFelling && (trmtControls.Utilization.Stump > 0)
            );
            // Passed by reference to each apply call, so the manager can relate each proposal to
            // the one applied before it.
            ITreatmentProposal last_prop = null;

            // Loop treatments and call treatment manager
            var unit = compartment.TreatmentUnitObject;
            ApiState after = null;
            foreach (var apiTreatment in treatments)
            {
                // Skip max dates
                if (targetYear != null && apiTreatment.TreatmentYear > targetYear) continue;

                // Apply treatment
                var prop = createProposal(apiTreatment, compartment.InitialState.Date);

                // Grow to treatment year if necessary
                if (growToYearIfApplicable(compartment, apiTreatment.TreatmentYear))
                {
                    // Regen settings
                    var treatControls = (TreatmentModelControlTable)_controlCategory.GetControlTable(typeof(TreatmentModelControlTable), true);
                    // The shared regeneration settings are kept here so the finally block can
                    // restore them after this treatment's temporary settings.
                    var originalRegSetting = treatControls?.RegenerationSettingsManager.RegenerationInfos;

                    bool hasRegSettings = originalRegSetting != null;
                    hasRegSettings &= apiTreatment.Treatment.RegenerationDetails != null;

                    try
                    {
                        if (hasRegSettings)
                        {
                            var tmpRegSetting = new List<RegenerationInfo>();
                            // A single entry, not limited by site, that carries the method,
                            // sapling count and species group given for this treatment.
                            tmpRegSetting.Add(new RegenerationInfo(null, null, null, Enumerable.Empty<SoilMoistureType>(), Enumerable.Empty<VegetationType>(),
                                TypeOfFinalFelling.NotSpecified,
                                getRegMethod(apiTreatment.Treatment.RegenerationDetails.RegenerationType),
                                SoilPreparationTreatmentCode.None, apiTreatment.Treatment.RegenerationDetails.NumberOfSaplings,
                                apiTreatment.Treatment.RegenerationDetails.SpeciesGroup, 0));
                            treatControls.RegenerationSettingsManager.RegenerationInfos = tmpRegSetting;
                        }
                        // Call treatment proposal manager
                        trManager.RegenerateAfterFinalFelling = apiTreatment.RegenerateAfterLastFinalFelling;
                        // When this returns false, the code goes on quietly unless the caller
                        // asked for an exception.
                        var succ = trManager.ApplyProposalToCurrentState(unit, prop, proposals, _controlCategory, _domainCategory, ref last_prop);
                        if (!succ && throwExceptionIfTreatmentCouldNotBePerformed)
                        {
                            throw new InvalidOperationException($"Treatment {prop.TreatmentType} could not be performed on treatment unit '{unit.Description}'");
                        }
                    }
                    finally
                    {
                        if (hasRegSettings)
                        {
                            // This restore runs even when applying throws, so later treatments and
                            // calls see the original settings.
                            treatControls.RegenerationSettingsManager.RegenerationInfos = originalRegSetting;
                        }
                    }

                    // The after-treatment state takes the date of the last projected state, and
                    // the description is added to it.
                    after = getAfterState(compartment, apiTreatment.Treatment.TreatmentType);
                    after.Description = "After " + apiTreatment.Treatment.TreatmentType.ToString() + " " + after.Date.ToShortDateString();
                    compartment.ProjectedStates.Add(after);
                }
            }

            if (targetYear != null)
            {
                ApiState afterTrmt;
                // Grows on from the last treatment to the target year. The result replaces the
                // returned state only when growth actually happened.
                growToYearIfApplicable(compartment, targetYear.Value, out afterTrmt);
                if (afterTrmt != null)
                    after = afterTrmt;
            }

            // This is null when no treatment was applied and no growth up to a target took place.
            return after;
        }

        /// <summary>
        /// Get whether forest fuel is extracted at thinning.
        /// </summary>
        /// <returns>True if forest fuel is extracted at thinning.</returns>
        private bool getResThin()
        {
            return this.GetControlTable<TpgControlTable>().ForestFuelExtractionThinning;
        }

        /// <summary>
        /// Rehandle reg methods.
        /// </summary>
        /// <param name="regType">Reg type.</param>
        /// <returns>Heureka reg method.</returns>
        private RegenerationMethodCode getRegMethod(RegenerationType regType)
        {
            // Maps API regeneration types onto the model's regeneration method codes. Any type not
            // listed here falls back to Planting.
            switch (regType)
            {
                case RegenerationType.NaturalGrowth:
                case RegenerationType.Replanting:
                case RegenerationType.ReplantingAndPlow:
                case RegenerationType.SingleTreePlanting:
                    return RegenerationMethodCode.Planting;
                case RegenerationType.MixedRegeneration:
                    return RegenerationMethodCode.SeedTrees;
                case RegenerationType.AbovegroundSeeds:
                    return RegenerationMethodCode.Sowing;
                case RegenerationType.Coppice:
                    return RegenerationMethodCode.Coppice;
            }
            return RegenerationMethodCode.Planting;
        }

        /// <summary>
        /// Create proposal
        /// </summary>
        /// <param name="apiTreatment">api treatment object</param>
        /// <param name="initialDate">Initial date.</param>
        private ITreatmentProposal createProposal(ApiTreatment apiTreatment, DateTime initialDate)
        {
            // Always a positive number of years, whatever order the two dates come in. A treatment
            // before the initial date gives the same offset as one after it.
            var year = getYearsBetween(apiTreatment.TreatmentYear, initialDate);
            var trmt = apiTreatment.Treatment;
            // Without regeneration details the species is Mixed. Thinning intensity defaults to
            // 0.35 when cutting details or the intensity itself are missing.
            var spc = trmt.RegenerationDetails == null ? SpeciesCode.Mixed : SpeciesCodeConverter.GetSpeciesCode(trmt.RegenerationDetails.SpeciesGroup);
            var intens = trmt.CuttingDetails == null ? 0.35 : trmt.CuttingDetails.ThinningIntensity.GetValueOrDefault(0.35);
            return new TreatmentProposal(trmt.TreatmentType, year, spc, ThinningFormType.High, intens);
        }

        /// <summary>
        /// Get tgt years
        /// </summary>
        private double getYearsBetween(DateTime d1, DateTime d2)
        {

            // The span is made positive and counted in 365-day years, so leap days add a little.
            // For example, 730 days gives 2.0, and 731 days gives about 2.003.
            if (d1 > d2) // time between works only with positive values
            {
                return (d1 - d2).TotalDays / 365;
            }
            else if (d2 > d1)
            {
                return (d2 - d1).TotalDays / 365;
            }

            return 0;
        }

        /// <summary>
        /// Get tgt state
        /// </summary>
        /// <param name="compartment">Taget compartment.</param>
        /// <param name="trmt">Treatment type.</param>
        /// <returns>Ret state.</returns>
        private ApiState getAfterState(ApiCompartment compartment, TreatmentType trmt)
        {
            // Calculate after state
            var last = compartment.ProjectedStates.LastOrDefault() ?? compartment.InitialState;
            // With no projected states yet, the initial state is used as the base.
            if (last == null) return null;

            // Initialize runs again before the unit is read, as in the growth overload.
            compartment.Initialize(_controlCategory, this.HeightCalibrationWeight);
            var unit = compartment.TreatmentUnitObject;

            var results = GetHeurekaResults(unit);

            var layers = new List<ApiTreeLayerData>(last.TreeLayers);
            var treeCollectionList = GetTreeCollectionList(unit, compartment.LayerIdIngrownTrees);
            var calcStates = GetPrognosisResultsPerLayer(null, treeCollectionList, layers, unit.CurrentPeriod, null, false);
            var after = CreateApiStateResult(last.Date, compartment, calcStates[0], results, unit.CurrentPeriod, false);

            // Takes the latest recorded treatment of this type. When the same type was applied
            // earlier, the most recent row is the one found.
            var trmtData = unit.Result.Treatment<TreatmentData>().LastOrDefault(s => s.Treatment == trmt);
            var trmtNo = -1;

            if (trmtData != null)
            {
                after.TreatmentData = trmtData;
                trmtNo = trmtData.RowNo;
            }

            // Value data is matched to the treatment by row number, and only after a price list
            // has been loaded.
            if (trmtNo >= 0 && this._hasPriceList)
            {
                // Get value data
                var valueData = unit.Result.Treatment<ValueData>().FirstOrDefault(s => s.RowNo == trmtNo);

                if (valueData != null)
                {
                    after.ValueData = valueData;
                }
            }

            return after;
        }

        /// <summary>
        /// Check if grow to tgt year.
        /// </summary>
        /// <param name="compartment">Tgt compartment.</param>
        /// <param name="date">Date.</param>
        /// <returns>True if up-to-date.</returns>
        private bool growToYearIfApplicable(ApiCompartment compartment, DateTime date)
        {
            ApiState state;
            return growToYearIfApplicable(compartment, date, out state);
        }

        /// <summary>
        /// Check if grow to tgt year.
        /// </summary>
        /// <param name="compartment">Compartment setting.</param>
        /// <param name="date">Date to check.</param>
        /// <param name="state">State.</param>
        /// <returns>True if up-to-date.</returns>
        private bool growToYearIfApplicable(ApiCompartment compartment, DateTime date, out ApiState state)
        {
            // With no projected states yet, the comparison starts from the current projection
            // date.
            var lastDate = (compartment.ProjectedStates.Count == 0) ? compartment.CurrentProjectionDate : compartment.ProjectedStates.Last().Date;
            var tp = date - lastDate;
            state = null;
            if (tp.TotalDays > 0)
            {
                state = GrowStand(compartment, date);
            }
            // True also when the date equals the last date: nothing grows, but the treatment may
            // still be applied.
            return tp.TotalDays >= 0;
        }

        /// <summary>
        /// Add price list.
        /// </summary>
        public void AddDefaultPriceList()
        {
            ApiPricelistManager.LoadDefaultPricelistIntoControlCategory(_controlCategory);
            // Must be set after loading, so that states after treatment pick up value data.
            _hasPriceList = true;
        }

        /// <summary>
        /// Add user price list.
        /// </summary>
        /// <param name="path">Price list path.</param>
        public void AddPriceListFromFile(string path)
        {
            ApiPricelistManager.LoadPricelistIntoControlCategory(path, _controlCategory);
            _hasPriceList = true;
        }

        /// <summary>
        /// Add climate scenario.
        /// </summary>
        /// <param name="path">Climate scenario path.</param>
        public void AddClimateScenario(string path)
        {
            ApiClimateScenarioManager.LoadClimateScenarioIntoControlCategory(path, _controlCategory);
        }
    }
}
