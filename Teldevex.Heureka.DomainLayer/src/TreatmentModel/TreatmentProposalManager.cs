namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BaseLayer;
    using BaseLayer.Arrays;
    using BaseLayer.ConfigurationHandling;
    using BaseLayer.EnvironmentHandling;
    using BaseLayer.HeurekaMath;
    using Cleaning;
    using ClimateModel;
    using CommonForestModels;
    using Forest;
    using Forest.Interpolation;
    using NatureConservation;
    using ProductionModel;
    using Regeneration;
    using Thinning;

    /// <summary>
    /// An instance keeps postponement and fertilization state between calls;
    /// ApplyTreatmentProposals resets it, but ApplyProposalToCurrentState does not, so direct calls
    /// see whatever the previous run left.
    /// </summary>
    public class TreatmentProposalManager
    {
        /// <summary>
        /// Output pane named General, used for messages about ignored and postponed final fellings.
        /// </summary>
        private OutputWindowPane _pane;
        // flags for applying treatment proposals
        private readonly bool _applyTreatmentNoneForMissingValues;
        /// <summary>
        /// When true, final fellings skip both the no-stems check in validFinalFelling and the
        /// minimum-age postponement in prepareFinalFelling.
        /// </summary>
        private readonly bool _overrideMinFinalFellingAge;
        /// <summary>
        /// Period lengths in years; index 0 is read to detect a partial first period and as the
        /// step length in growToPeriodMidth, so the list needs at least one entry whenever
        /// _periodMidth is set. The list is also passed to every regeneration simulation.
        /// </summary>
        private readonly IList<double> _periodLengths;
        /// <summary>
        /// True only when the first period length is exactly 2.5 or 0.5; then period 0 is grown by
        /// a partial step, and period-0 proposals are picked by year limits in
        /// applyImmediateTreatmentProposals.
        /// </summary>
        private readonly bool _periodMidth;
        // internal settings
        private double _yearsPostponed;
        /// <summary>
        /// Unit year reached after the last fertilization and its two follow-up growth steps;
        /// growToTreatmentPeriod compares later proposal years with it, stores the difference in
        /// _yearsPostponed and then clears it. Both fields are reset to 0 at each
        /// ApplyTreatmentProposals call.
        /// </summary>
        private double _lastFertEffectYear;
        /// <summary>
        /// True for normal runs; ApplyProposalToCurrentState sets it false for one call, so apply
        /// methods act on the current state without growing and regeneration years are computed
        /// relative to the current year.
        /// </summary>
        private bool _growToTreatmentPeriod = true;

        /// <summary>
        /// Harvest-residue extraction flags for thinning, selection felling and final felling
        /// specifications, stored from the constructor.
        /// </summary>
        private bool _residueThinning;
        private bool _residueSelectionFelling;
        private bool _residueFinalFelling;
        /// <summary>
        /// Optional gate for thinning; when it returns false, applyThinning does not thin, although
        /// the unit has already been grown to the proposal year by then.
        /// </summary>
        private Func<TreatmentUnit, bool> _thinningAllowedDelegate;
        /// <summary>
        /// Source of the most recent non-prediction-unit run; createTreatmentUnitEngine tags each
        /// engine with it.
        /// </summary>
        private TreatmentProposalSource _lastApplyProposalSource;
        /// <summary>
        /// The constructor overwrites this value, with true as the parameter default.
        /// </summary>
        private bool _regenerateAfterLastFelling = false;
        /// <summary>
        /// Stump extraction flag, passed only to ordinary final fellings, not to seed-tree
        /// fellings.
        /// </summary>
        private bool _stumpHarv;
        /// <summary>
        /// periodLengths must not be null, since its Count is read while setting _periodMidth. All
        /// other arguments are stored as given.
        /// </summary>
        public TreatmentProposalManager(bool applyTreatmentNoneForMissingValues,
            bool overrideMinFinalFellingAge, IList<double> periodLengths, bool resThin = false, bool resSel = false, bool resFF = false, bool resStump = false, Func <TreatmentUnit, bool> thinningAllowedDelegate = null,
            bool performRegenerationAfterLastFinalFelling = true)
        {
            _pane = OutputWindow.Instance.GetPane("General");
            _applyTreatmentNoneForMissingValues = applyTreatmentNoneForMissingValues;
            _overrideMinFinalFellingAge = overrideMinFinalFellingAge;
            _thinningAllowedDelegate = thinningAllowedDelegate;
            _periodLengths = periodLengths;
            _regenerateAfterLastFelling = performRegenerationAfterLastFinalFelling;

            // Example: lengths {2.5, 5, 5} or {0.5, 5} set _periodMidth; {5, 5} or an empty list
            // do not. Equals is an exact comparison, so 2.4999 would not count.
            _periodMidth = _periodLengths.Count > 0 && (_periodLengths[0].Equals(2.5) || _periodLengths[0].Equals(0.5));
            _residueThinning = resThin;
            _residueSelectionFelling = resSel;
            _residueFinalFelling = resFF;
            _stumpHarv = resStump;
        }

        /// <summary>
        /// Builds an engine for the given categories and lets it initialize the unit; subclasses
        /// can override this step.
        /// </summary>
        protected virtual void InitializeTreatmentUnit(TreatmentUnit treatmentUnit, IControlCategory ccGen1, IControlCategory domainCategory)
        {
            TreatmentUnitEngine engine = this.createTreatmentUnitEngine(ccGen1, domainCategory);
            engine.Initialize(treatmentUnit);
        }
        #region Misc. properties

        /// <summary>
        /// If true, a complementary regeneration is simulated after a final felling when no later regeneration or felling is proposed
        /// </summary>
        public bool RegenerateAfterFinalFelling
        {
            get { return _regenerateAfterLastFelling; }
            set	{ _regenerateAfterLastFelling = value; }
        }

        /// <summary>
        /// Overridable method that, if provided, can determine a certain age before which a final felling
        /// will be deferred.
        /// </summary>
        protected virtual double GetMinFinalFellingAge(TreatmentUnit treatmentUnit)
        {
            // The base returns 0, so with the default age prepareFinalFelling postpones only when
            // a subclass returns a larger age and the override flag is off.
            return 0;
        }

        #endregion

        #region Applying treatment proposals

        /// <summary>
        /// Applies a collection of treatment proposals to a treatment unit. The source argument specifies
        /// the treatment proposal origin. Currently, either TreatmentProposalSource.StandRegister or
        /// TreatmentProposalSource.Generated. 
        /// </summary>
        /// <param name="treatmentUnit">The treatment unit to apply proposals to.</param>
        /// <param name="cc">The control category to use on the StandRegister proposals.</param>
        /// <param name="source">Which of the treatment proposal collections within the treatment unit to use.</param>
        public void ApplyTreatmentProposals(TreatmentUnit treatmentUnit, IControlCategory cc, IControlCategory domainCategory, TreatmentProposalSource source = TreatmentProposalSource.StandRegister, bool growAfterLastProposal = false)
        {
            // The same category serves both generations.
            this.ApplyTreatmentProposals(treatmentUnit, cc, cc, domainCategory, source, growAfterLastProposal);
        }

        /// <summary>
        /// Applies a collection of treatment proposals to a treatment unit. The source argument specifies
        /// the treatment proposal origin. Currently, either TreatmentProposalSource.StandRegister or
        /// TreatmentProposalSource.Generated. 
        /// </summary>
        /// <param name="treatmentUnit">The treatment unit to apply proposals to.</param>
        /// <param name="ccGen1">The control category to use on the StandRegister proposals for stands in generation 1.</param>
        /// <param name="ccGen2">The control category to use on the StandRegister proposals for stands in generation 2.</param>
        /// <param name="source">Which of the treatment proposal collections within the treatment unit to use.</param>
        public void ApplyTreatmentProposals(TreatmentUnit treatmentUnit, IControlCategory ccGen1, IControlCategory ccGen2, IControlCategory domainCategory, TreatmentProposalSource source = TreatmentProposalSource.StandRegister, bool growAfterLastProposal = false)
        {
            // Postponement and fertilization state from an earlier run must not shift this run's
            // proposals.
            _yearsPostponed = 0;
            _lastFertEffectYear = 0;
            // Every proposal of the chosen source is marked unperformed so a collection can be
            // applied again; the immediate and later phases skip proposals that end up marked
            // performed.
            if (treatmentUnit.TreatmentProposals != null)
            {
                foreach (ITreatmentProposal proposal in treatmentUnit.TreatmentProposals[source])
                {
                    proposal.Performed = false;
                }
            }

            // Prediction-unit proposals take precedence: when present, none of the source's
            // proposals are applied in this call and _lastApplyProposalSource keeps its previous
            // value.
            if (treatmentUnit.HasPredictionUnitTreatmentProposals())
            {
                performLaterPredictionUnitProposals(treatmentUnit, ccGen1, domainCategory, growAfterLastProposal);

                // Records the period reached once all proposals are handled, in both paths.
                treatmentUnit.AfterProposalsStartPeriod = treatmentUnit.CurrentPeriod;
                return;
            }

            _lastApplyProposalSource = source;
            applyImmediateTreatmentProposals(treatmentUnit, ccGen1, domainCategory, source);

            // Runs only while the unit is still in period 0 after the immediate phase, so a unit
            // already moved on by immediate proposals is not grown by the partial step again here.
            if (_periodMidth && treatmentUnit.CurrentPeriod == 0)
            {
                TreatmentUnitEngine engine = createTreatmentUnitEngine(ccGen1, domainCategory);
                growToPeriodMidth(treatmentUnit, engine);
            }

            // apply the rest of the proposals
            applyLaterTreatmentProposals(treatmentUnit, ccGen1, ccGen2, domainCategory, source, growAfterLastProposal);

            // Same bookkeeping as the prediction-unit path above, after the later proposals.
            treatmentUnit.AfterProposalsStartPeriod = treatmentUnit.CurrentPeriod;
        }

        #endregion

        #region Treatment Info values

        /// <summary>
        /// Converts Extension treatment infos to <see cref="ITreatmentProposal"/> objects.
        /// </summary>
        public static TreatmentProposalCollection CreateProposals(IList<TreatmentInfo> treatments)
        {
            // No None proposal is appended and the planning horizon is ignored.
            return CreateProposals(treatments, false, 0);
        }

        /// <summary>
        /// Converts Extension treatment infos to <see cref="ITreatmentProposal"/> objects.
        /// Set <paramref name="includeNoneTreatmentAtMaxPlanningPeriods"/> to true to include
        /// a Treatment "None" (seen as no treatment) at the maximum number of planning periods.
        /// </summary>
        public static TreatmentProposalCollection CreateProposals(IList<TreatmentInfo> treatments,
            bool includeNoneTreatmentAtMaxPlanningPeriods, int planningPeriods)
        {
            // The resulting collection is tagged as Generated.
            TreatmentProposalCollection res = new TreatmentProposalCollection(TreatmentProposalSource.Generated);

            // Example: a first treatment at year 2.5 gives 2.5 - 2 = 0.5 > 0.49, so the first
            // period counts as half length; a year of 3 gives 0. A negative year such as -2.5
            // gives -0.5 and does not count.
            bool initialPeriodLength2h = treatments.Count > 0 && treatments[0].Year - (int) treatments[0].Year > 0.49;

            double lastTreatmentYear = 0;
            // Leading soil-preparation and regeneration entries are dropped; the first entry of
            // any other type (None included) ends this section, and from then on every entry is
            // converted, later regenerations too.
            bool regenerationSection = true;
            foreach (var treatment in treatments)
            {
                if (treatment.Treatment != TreatmentType.SoilPreparation &&
                    !TreatmentCollection.IsRegeneration(treatment.Treatment))
                {
                    regenerationSection = false;
                }
                if (regenerationSection == false)
                {
                    // CreateProposal returns null for None, so a None entry ends the regeneration
                    // section but adds no proposal.
                    ITreatmentProposal tp = CreateProposal(treatment);
                    if (tp != null)
                    {
                        res.Add(tp);
                        // Tracks the latest year among added proposals; with nothing added it
                        // stays 0.
                        lastTreatmentYear = Math.Max(lastTreatmentYear, tp.TreatmentYear);
                    }
                }
            }

            // Example: planningPeriods 4 gives (4 - 1) * 5 = 15, or 12.5 with a half first period.
            // With the last treatment at year 8, a None proposal is added at Math.Max(8, 15 - 5) =
            // 10; with the last treatment at 16 nothing is added.
            double minimumYearToBeCoveredByProposals = (planningPeriods - 1)*5 - (initialPeriodLength2h ? 2.5 : 0.0);
            if (includeNoneTreatmentAtMaxPlanningPeriods && lastTreatmentYear < minimumYearToBeCoveredByProposals)
            {
                res.Add(new TreatmentProposal(TreatmentType.None, Math.Max(lastTreatmentYear, minimumYearToBeCoveredByProposals - 5), SpecialSpecies.SiteIndexSpecies));
            }

            return res;
        }

        /// <summary>
        /// None gives null. Thinnings keep the info's thinning intensity; regenerations take the
        /// info's regeneration species (Unknown when unset), converted to a species code and cast
        /// to SpecialSpecies; final fellings keep the intensity and other types get none. All
        /// non-regeneration proposals use the site-index species.
        /// </summary>
        public static ITreatmentProposal CreateProposal(TreatmentInfo ti)
        {
            if (ti.Treatment == TreatmentType.None)
            {
                return null;
            }

            ITreatmentProposal res;
            if (TreatmentCollection.IsThinning(ti.Treatment))
            {
                double? intensity = ti.ThinningIntensity;
                res = new TreatmentProposal(ti.Treatment, ti.Year, SpecialSpecies.SiteIndexSpecies, null, intensity);
            }
            else if (TreatmentCollection.IsRegeneration(ti.Treatment))
            {
                SpeciesGroupCode speciesGroup = ti.RegenerationSpecies ?? SpeciesGroupCode.Unknown;
                res = new TreatmentProposal(ti.Treatment, ti.Year,
                    (SpecialSpecies)SpeciesCodeConverter.GetSpeciesCode(speciesGroup));
            }
            else
            {
                double? intensity = null;
                if (TreatmentCollection.IsFinalFelling(ti.Treatment))
                {
                    intensity = ti.ThinningIntensity;
                }
                res = new TreatmentProposal(ti.Treatment, ti.Year, SpecialSpecies.SiteIndexSpecies, null, intensity);
            }
            return res;
        }

        /// <summary>
        /// Creates a <see cref="RegenerationSpecification"/> to be used when managing which species to regenerate and how.
        /// </summary>
        /// <param name="treatmentUnit">The current treatment unit. Used to discern current status on the stand.</param>
        /// <param name="regenProposal">The proposal on how to manage regeneration, including which species to regenerate.</param>
        /// <param name="soilPrepProposal">The proposal on how to manage soil preparation, if any.</param>
        /// <param name="controlTable">The control table used for regeneration. Is used to fetch extra information if referenced by table.</param>
        /// <param name="defaultSpecification">A configured regeneration specification, the number of plants may be overridden by the proposals.</param>
        /// <returns>A specification on how to regenerate the treatment unit.</returns>
        public static RegenerationSpecification CreateRegenerationSpecification(TreatmentUnit treatmentUnit, ITreatmentProposal regenProposal, ITreatmentProposal soilPrepProposal, TreatmentModelControlTable controlTable, RegenerationSpecification defaultSpecification)
        {
            // Species choice: an explicit species on the proposal, otherwise the SpecialSpecies
            // rule in getRegenerationSpecies.
            SpeciesGroupCode speciesToPlant = getRegenerationSpecies(regenProposal, treatmentUnit, controlTable);
            int noOfPlants = defaultSpecification.NoOfPlants;
            // Tuple from the control table for the chosen species and the unit's site: Item1
            // serves as the plant-count fallback, Item2 is passed as the specification's last
            // constructor argument.
            var speciesSpecification = controlTable.GetNumberOfPlantsForSpeciesAndSI(speciesToPlant, treatmentUnit);
            // A plant count of zero in the default specification is the case where the control
            // table's count replaces it.
            if (noOfPlants == 0 && (regenProposal.TreatmentType | (TreatmentType.Planting | TreatmentType.ExtensiveRegeneration)) > 0)
            {
                noOfPlants = speciesSpecification.Item1;
            }
            // A regeneration type with no matching method code throws rather than picking a
            // method.
            RegenerationMethodCode? regenerationMethod = RegenerationMethodsConverter.GetRegenerationMethodCode(regenProposal.TreatmentType);
            if (regenerationMethod == null)
            {
                throw new Exception("Regeneration metod not identified");
            }
            // Only SoilPreparation maps to scarification and only Burning to controlled burning;
            // no proposal or any other type gives None.
            SoilPreparationTreatmentCode soilPreparationType = soilPrepProposal == null 
                ? SoilPreparationTreatmentCode.None 
                : soilPrepProposal.TreatmentType == TreatmentType.SoilPreparation
                    ? SoilPreparationTreatmentCode.SoilScarification
                    : soilPrepProposal.TreatmentType == TreatmentType.Burning
                        ? SoilPreparationTreatmentCode.ControlledBurning
                        : SoilPreparationTreatmentCode.None;
            // Seed trees, tree-layer use and breeding come from the default specification; plant
            // count, method, species and soil preparation come from the proposals.
            RegenerationSpecification res = new RegenerationSpecification(defaultSpecification.NoOfSeedTrees, noOfPlants,
                regenerationMethod.Value, speciesToPlant, soilPreparationType, defaultSpecification.UseTreeLayersInPeriod0,
                defaultSpecification.Breeding, speciesSpecification.Item2);

            return res;
        }

        /// <summary>
        /// An explicit species wins; a missing SpecialSpecies or SiteIndexSpecies gives the
        /// site-index species, Auto gives the regeneration species of the before state,
        /// ControlTable gives the control table's choice, and any other value throws.
        /// </summary>
        private static SpeciesGroupCode getRegenerationSpecies(ITreatmentProposal prop, TreatmentUnit tUnit, TreatmentModelControlTable table)
        {
            if (prop.Species != null) //Standard species assignment
                return SpeciesCodeConverter.GetSpeciesGroupCode(prop.Species.Value);
            else if (prop.SpecialSpecies == null || prop.SpecialSpecies == SpecialSpecies.SiteIndexSpecies)
                return tUnit.SiteData.SiteIndexSpecies;
            else if (prop.SpecialSpecies == SpecialSpecies.Auto)
                return tUnit.Before.RegenerationSpecies;
            else if (prop.SpecialSpecies == SpecialSpecies.ControlTable)
            {
                //return regen spec from ctable
                ForestData fData = tUnit.Before;
                SiteData sData = tUnit.SiteData;
                // The first regeneration setting matching site-index species, current regeneration
                // species, site index, soil moisture and vegetation type supplies the species to
                // plant.
                return table.RegenerationSettingsManager.GetFirstMatch(sData.SiteIndexSpecies, fData.RegenerationSpecies, fData.SiteIndex, sData.SoilMoistCode, sData.VegetationTypeCode, table).SpeciesToPlant;
            }
            else
                throw new Exception("No species was set");
        }

        /// <summary>
        /// Specification for the complementary regeneration after a final felling. The control
        /// table supplies it; its method is overridden only when the felling type found in history
        /// differs from the table's current type of final felling.
        /// </summary>
        private RegenerationSpecification getComplementaryRegenerationSpecification(
            TreatmentUnit treatmentUnit, IControlCategory controlCategory, TreatmentType lastFFTreatment)
        {
            TreatmentModelControlTable cc =
                (TreatmentModelControlTable) controlCategory.GetControlTable(typeof (TreatmentModelControlTable), true);
            RegenerationSpecification res =
                cc.GetRegenerationSpecificationForTreatmentUnit(treatmentUnit);

            // Example: the table now says seed trees but history shows an ordinary FinalFelling,
            // so the method becomes Planting; the reverse case gives SeedTrees.
            TypeOfFinalFelling tff = cc.GetTypeOfFinalFelling(treatmentUnit);
            if (lastFFTreatment != ConvertTypeOfFinalFellingToTreatmentType(tff))
            {
                if (lastFFTreatment == TreatmentType.FinalFelling)
                {
                    // NOTE: the only way a seed tree final felling may be replaced at the last felling
                    // is that the control table has changed since the proposal was created.
                    res.RegenerationMethod = RegenerationMethodCode.Planting;
                }
                if (lastFFTreatment == TreatmentType.FinalFellingSeedTrees)
                {
                    // NOTE: the only way a clear cut final felling may be replaced at the last felling
                    // is that the control table has changed since the proposal was created.
                    res.RegenerationMethod = RegenerationMethodCode.SeedTrees;
                }
            }
            return res;
        }

        /// <summary>
        /// Any value other than Ordinary maps to the seed-tree felling.
        /// </summary>
        private TreatmentType ConvertTypeOfFinalFellingToTreatmentType(TypeOfFinalFelling ff)
        {
            return ff == TypeOfFinalFelling.Ordinary ? TreatmentType.FinalFelling : TreatmentType.FinalFellingSeedTrees;
        }

        #endregion

        #region Immediate Proposals

        /// <summary>
        /// Applies period-0 proposals before the regular year-ordered pass: an early overstorey
        /// removal first, then, with a partial first period, proposals up to the year limits and
        /// possibly one more felling or soil preparation.
        /// </summary>
        private void applyImmediateTreatmentProposals(TreatmentUnit treatmentUnit, IControlCategory cc, IControlCategory domainCategory, TreatmentProposalSource source = TreatmentProposalSource.StandRegister)
        {
            // Nothing to do once past period 0, without proposals or without a collection for the
            // source.
            if (treatmentUnit.CurrentPeriod > 0 || treatmentUnit.TreatmentProposals == null ||
                !treatmentUnit.TreatmentProposals.Any())
            {
                return;
            }

            TreatmentProposalCollection tpc;
            if (!treatmentUnit.TreatmentProposals.TryGetValue(source, out tpc))
            {
                return;
            }

            // Earliest overstorey removal by sort key.
            ITreatmentProposal rst = tpc.OrderBy(sortProposal).FirstOrDefault(x => x.TreatmentType == TreatmentType.RemovalOfOverstorey);

            // A seed-tree felling at or before the removal's year takes the removal over when it
            // runs (applyFinalFellingSeedTrees marks it performed), so only a removal without such
            // a felling is configured directly here.
            if (rst != null && !tpc.Any(prop => prop.TreatmentType == TreatmentType.FinalFellingSeedTrees && prop.TreatmentYear <= rst.TreatmentYear))
            {
                applyRemovalOfSeedTrees(treatmentUnit, rst, cc, tpc);
                rst.Performed = true;
            }

            ITreatmentProposal soilPreparationProposal = null;
            bool finalFellingEncountered = false;
            bool soilPreparationEncountered = false;
            // Proposals are taken in the collection's stored order while their year is at most 1,
            // or while they are a ValidTreatments type before year 2.5; TakeWhile stops at the
            // first proposal that fails, leaving later qualifying ones to the next phases.
            if (_periodMidth)
            {
                foreach (ITreatmentProposal proposal in tpc.TakeWhile(
                    proposal =>
                        proposal.TreatmentYear <= 1 ||
                        (((proposal.TreatmentType & ValidTreatments) > 0 && proposal.TreatmentYear < 2.5))))
                {
                    // These two flags decide whether the second immediate pass runs.
                    if (TreatmentCollection.IsFinalFelling(proposal.TreatmentType))
                        finalFellingEncountered = true;
                    if (TreatmentCollection.IsSoilPreparation(proposal.TreatmentType))
                        soilPreparationEncountered = true;

                    if (!proposal.Performed)
                    {
                        // soilPreparationProposal is local to this method, so a soil preparation
                        // taken here only reaches a regeneration applied within this method.
                        applyProposal(treatmentUnit, proposal, tpc, cc, domainCategory, ref soilPreparationProposal);
                    }
                }
            }

            // Second pass, still in period 0 and only after a final felling or soil preparation in
            // the first pass: unperformed proposals, skipping leading ones with year at most 0,
            // applied in stored order.
            if (_periodMidth && (finalFellingEncountered || soilPreparationEncountered) && treatmentUnit.CurrentPeriod == 0)
            {
                foreach (ITreatmentProposal proposal in
                    tpc.Where(p => p.Performed == false).SkipWhile(p => p.TreatmentYear <= 0))
                {
                    // Stops at the first type outside ValidTreatments, which includes None.
                    if ((proposal.TreatmentType & ValidTreatments) <= 0) break; //Only apply treatments that has been explicitly enabled a nd that are not none
                    applyProposal(treatmentUnit, proposal, tpc, cc, domainCategory, ref soilPreparationProposal);
                    // Ends after the first final felling, seed-tree felling or soil preparation of
                    // this pass; whatever remains goes to applyLaterTreatmentProposals.
                    if ((proposal.TreatmentType & (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees |
                                                   TreatmentType.SoilPreparation)) > 0)
                    {
                        //Only accept one FF, one SF and one SiP at period 0. (Thus return now. It is later checked if negative years has been performed or not without treatment)
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Sort key: the year, plus 0.01 for fertilization so it comes after other proposals of the
        /// same year. Example: a thinning and a fertilization both at 10 sort as 10 and 10.01.
        /// OrderBy is stable, so other ties keep collection order.
        /// </summary>
        private double sortProposal(ITreatmentProposal prop)
        {
            return prop.TreatmentYear + (prop.TreatmentType == TreatmentType.Fertilization ? 0.01 : 0);
        }

        /// <summary>
        /// Applies every unperformed proposal of the source in sort order, applies a soil
        /// preparation left at the end, and optionally grows one more step.
        /// </summary>
        private void applyLaterTreatmentProposals(TreatmentUnit treatmentUnit, IControlCategory ccGen1, IControlCategory ccGen2, IControlCategory domainCategory, TreatmentProposalSource source = TreatmentProposalSource.StandRegister, bool growAfterLastProposal = false)
        {
            if (treatmentUnit.TreatmentProposals == null || !treatmentUnit.TreatmentProposals.Any())
            {
                // With no proposals at all and _applyTreatmentNoneForMissingValues set, a None at
                // year 10 grows a stand-register unit forward; other sources, or the flag off,
                // just return.
                if (_applyTreatmentNoneForMissingValues && source == TreatmentProposalSource.StandRegister)
                {
                    applyNoTreatment(treatmentUnit, new TreatmentProposal(TreatmentType.None, 10, SpecialSpecies.SiteIndexSpecies), ccGen1, domainCategory);
                }
                return;
            }

            TreatmentProposalCollection tpc;
            if (!treatmentUnit.TreatmentProposals.TryGetValue(source, out tpc))
            {
                return;
            }

            ITreatmentProposal soilPreparationProposal = null;
            IControlCategory cc = ccGen1;
            // Proposals already performed by the immediate phase are skipped.
            foreach (ITreatmentProposal prop in tpc.Where(p => !p.Performed).OrderBy(sortProposal))
            {
                // Once the unit reaches generation 2, for instance after a regeneration in this
                // loop, cc switches to ccGen2 and keeps it for the rest of the loop and the final
                // steps.
                if (treatmentUnit.Generation >= 2)
                {
                    cc = ccGen2;
                }

                applyProposal(treatmentUnit, prop, tpc, cc, domainCategory, ref soilPreparationProposal);
            }

            // Non-null only when the last proposal applied was a soil preparation or burning,
            // since any other type clears it; it is then applied on its own.
            if (soilPreparationProposal != null)
            {
                applySoilPreparation(treatmentUnit, soilPreparationProposal, cc, domainCategory);
            }
            // Extra growth is skipped when the collection's last treatment is None or
            // Fertilization, since both already grow the unit after acting.
            if (tpc.Any() && growAfterLastProposal)
            {
                if (tpc.LastTreatment == TreatmentType.None)
                {
                    return;
                }

                if (tpc.LastTreatment == TreatmentType.Fertilization)
                {
                    return;
                }

                if (treatmentUnit.Generation >= 2)
                {
                    cc = ccGen2;
                }

                TreatmentUnitEngine engine = createTreatmentUnitEngine(cc, domainCategory);
                engine.Grow(treatmentUnit, calculateBiomass: true);
            }
        }

        /// <summary>
        /// Manually applies the given proposal to the current state of the treatment unit.
        /// </summary>
        /// <param name="treatmentUnit">The treatment unit to be altered.</param>
        /// <param name="treatmentProp">The proposal to apply to the treatment unit.</param>
        /// <param name="collection">The collection of proposals. Will be referenced to check if any moment of regeneration is later on in the proposals.</param>
        /// <param name="controlCategory">The control category to use when applying.</param>
        /// <param name="domainCategory">The domain category.</param>
        /// <param name="soilPreparationProposal">A proposal for soil preparation that will be applied here and only here. Variable may be set to null if another type of treatment has been done.</param>
        /// <returns>True if the proposal is considered applied; otherwise false.</returns>
        public bool ApplyProposalToCurrentState(TreatmentUnit treatmentUnit, ITreatmentProposal treatmentProp,
            TreatmentProposalCollection collection, IControlCategory controlCategory, IControlCategory domainCategory, ref ITreatmentProposal soilPreparationProposal)
        {
            //Setting grow to treatment period to false
            _growToTreatmentPeriod = false;
            // The finally block turns growing back on even if applyProposal throws.
            // _yearsPostponed and _lastFertEffectYear are not reset here.
            try
            {
                return applyProposal(treatmentUnit, treatmentProp, collection,
                    controlCategory, domainCategory,
                    ref soilPreparationProposal);
            }
            finally
            {
                _growToTreatmentPeriod = true;
            }
        }

        /// <summary>
        /// Dispatches on the exact treatment type; a type without a case, such as a combined flag
        /// value, leaves ok false. Soil preparation and burning are only stored and return true, to
        /// be handed to the next regeneration.
        /// </summary>
        private bool applyProposal(TreatmentUnit treatmentUnit, ITreatmentProposal treatmentProp,
            TreatmentProposalCollection collection, IControlCategory cc, IControlCategory domainCategory,
            ref ITreatmentProposal soilPreparationProposal)
        {
            bool ok = false;

            switch (treatmentProp.TreatmentType)
            {
                case TreatmentType.SoilPreparation:
                case TreatmentType.Burning:
                    soilPreparationProposal = treatmentProp;
                    ok = true;
                    break;
                case TreatmentType.Planting:
                case TreatmentType.NaturalRegeneration:
                case TreatmentType.Sowing:
                    ok = applyRegeneration(treatmentUnit, treatmentProp, soilPreparationProposal, cc, domainCategory, collection);
                    // This regeneration consumes the pending soil preparation.
                    soilPreparationProposal = null;
                    break;
                case TreatmentType.Thinning:
                    ok = applyThinning(treatmentUnit, treatmentProp, cc, domainCategory);
                    break;
                case TreatmentType.Selection:
                    ok = applySelection(treatmentUnit, treatmentProp, cc, domainCategory);
                    break;
                case TreatmentType.FinalFelling:
                    ok = applyFinalFelling(treatmentUnit, treatmentProp, cc, domainCategory, collection);
                    break;
                case TreatmentType.FinalFellingSeedTrees:
                    ok = applyFinalFellingSeedTrees(treatmentUnit, treatmentProp, cc, domainCategory, collection);
                    break;
                case TreatmentType.Cleaning:
                    ok = applyCleaning(treatmentUnit, treatmentProp, cc, domainCategory);
                    break;
                case TreatmentType.RemovalOfOverstorey:
                    ok = applyRemovalOfSeedTrees(treatmentUnit, treatmentProp, cc, collection);
                    break;
                case TreatmentType.Fertilization:
                    ok = applyFertilization(treatmentUnit, treatmentProp, cc, domainCategory);
                    break;
                case TreatmentType.None:
                    ok = applyNoTreatment(treatmentUnit, treatmentProp, cc, domainCategory);
                    break;
            }

            // Any other type drops a pending soil preparation, so it reaches a regeneration only
            // when that regeneration directly follows it.
            if ((treatmentProp.TreatmentType & (TreatmentType.SoilPreparation | TreatmentType.Burning)) == 0)
            {
                soilPreparationProposal = null;
            }
            // Performed mirrors the result, so a failed proposal stays unperformed and the later
            // pass can retry it.
            treatmentProp.Performed = ok;
            return ok;
        }

        /// <summary>
        /// Grows the unit to the None proposal's year and one step beyond, so a None marks a period
        /// in which nothing is done.
        /// </summary>
        private bool applyNoTreatment(TreatmentUnit treatmentUnit, ITreatmentProposal proposal, IControlCategory cc, IControlCategory domainCategory)
        {
            if (proposal.TreatmentType != TreatmentType.None)
            {
                return false;
            }

            // A None in an earlier period than the current one returns false and stays
            // unperformed.
            int treatmentPeriod = PeriodHandler.GetPeriodForYear(proposal.TreatmentYear).Period;
            if (treatmentPeriod < treatmentUnit.CurrentPeriod) // HERE proposals on later periods must be performed.
            {
                return false;
            }
            TreatmentUnitEngine engine = createTreatmentUnitEngine(cc, domainCategory);
            // Fertilization waiting is off here, so a None does not create a new postponement.
            growToTreatmentPeriod(treatmentUnit, proposal.TreatmentYear, engine, false);

            // After growing: a partial step at period 0 with a partial first period, otherwise one
            // full step only while the unit year is not past the proposal year plus postponement,
            // 0.0001 absorbing rounding. Example: proposal at 10, no postponement, unit at 10: 10
            // <= 10.0001, so it grows once more.
            if (treatmentUnit.CurrentPeriod == 0 && _periodMidth)
            {
                engine.Grow(treatmentUnit, _periodLengths[0], InterpolationMethod.NonLinear, false, true);
            }
            else if (treatmentUnit.Year <= proposal.TreatmentYear + _yearsPostponed + 0.0001)
            {
                engine.Grow(treatmentUnit, calculateBiomass: true);
            }
            return true;
        }

        /// <summary>
        /// Grows by the first period length with non-linear interpolation, then sets StartPeriod to
        /// 0.
        /// </summary>
        private void growToPeriodMidth(TreatmentUnit treatmentUnit, TreatmentUnitEngine engine)
        {
            engine.Grow(treatmentUnit, _periodLengths[0], InterpolationMethod.NonLinear, false, true);
            treatmentUnit.StartPeriod = 0;
        }

        private bool applyThinning(TreatmentUnit treatmentUnit, ITreatmentProposal proposal, IControlCategory cc, IControlCategory domainCategory)
        {
            if (proposal.TreatmentType != TreatmentType.Thinning)
            {
                return false;
            }

            // Thinning settings from the proposal are written into the clone's control table, not
            // the caller's.
            IControlCategory cc2 = cc.Clone();
            TreatmentModelControlTable treatmentModelControlTable = (TreatmentModelControlTable) cc2.GetControlTable(typeof (TreatmentModelControlTable), true);

            // adjust for thinning height adjustement if applicable
            treatmentModelControlTable.MinHeightThinning = 0;

            // YoungStandNotThinned is read before growing and picks the first-thinning or
            // later-thinning per-species list in setParametersForThinning.
            bool firstThinning = treatmentUnit.Before.YoungStandNotThinned;
            setParametersForThinning(proposal, treatmentModelControlTable, firstThinning);

            // The engine is built from the edited clone, so growth and thinning use the proposal's
            // settings.
            TreatmentUnitEngine treatmentUnitEngine = createTreatmentUnitEngine(cc2, domainCategory);
            growToTreatmentPeriod(treatmentUnit, proposal.TreatmentYear, treatmentUnitEngine);

            ThinningSpecification spec = new ThinningSpecification(proposal.IntensityOrDefault, _residueThinning);
            // A thinning guide is requested only when the proposal has no explicit intensity; the
            // guide's intensity then replaces the default.
            IThinningGuide tg = proposal.ThinningIntensity != null ? null : treatmentUnitEngine.GetThinningGuide(treatmentUnit);
            spec.Update(treatmentModelControlTable, tg,
                treatmentUnit, TreatmentType.Thinning);
            spec.Intensity = tg == null ? proposal.IntensityOrDefault : tg.ThinningIntensity;
            // The delegate is asked after growth; when it refuses, Thin is not called because &&
            // short-circuits, and the proposal counts as not performed.
            return ((_thinningAllowedDelegate == null || _thinningAllowedDelegate.Invoke(treatmentUnit)) && treatmentUnitEngine.Thin(treatmentUnit, spec, null));
        }

        /// <summary>
        /// Unlike thinning, uses the caller's category without cloning and leaves the thinning
        /// parameters unchanged.
        /// </summary>
        private bool applySelection(TreatmentUnit treatmentUnit, ITreatmentProposal proposal, IControlCategory cc, IControlCategory domainCategory)
        {
            if (proposal.TreatmentType != TreatmentType.Selection)
            {
                return false;
            }

            TreatmentUnitEngine treatmentUnitEngine = createTreatmentUnitEngine(cc, domainCategory);
            growToTreatmentPeriod(treatmentUnit, proposal.TreatmentYear, treatmentUnitEngine);

            TreatmentModelControlTable treatmentModelControlTable = (TreatmentModelControlTable) cc.GetControlTable(typeof (TreatmentModelControlTable), true);
            // To a Selection diameter is the secondary condition.
            double minDiameterThinning = treatmentModelControlTable.MinDiameterThinning;

            // The table's minimum thinning diameter goes into the specification.
            ThinningSpecification selectionThinning = new ThinningSpecification(proposal.IntensityOrDefault, _residueSelectionFelling, minDiameterThinning);
            selectionThinning.Update(treatmentModelControlTable, treatmentUnitEngine.GetSelectionGuide(treatmentUnit), treatmentUnit, treatmentModelControlTable.VaryThinningIntensity);
            // Whatever intensity Update set is replaced by the proposal's value, so the proposal
            // decides.
            selectionThinning.Intensity = proposal.IntensityOrDefault;
            return treatmentUnitEngine.SelectionFelling(treatmentUnit, selectionThinning);
        }

        /// <summary>
        /// Checks stems, grows and possibly postpones through prepareFinalFelling, fells, then
        /// optionally adds a complementary regeneration.
        /// </summary>
        private bool applyFinalFelling(TreatmentUnit treatmentUnit, ITreatmentProposal proposal,
                    IControlCategory cc, IControlCategory domainCategory, TreatmentProposalCollection collection)
        {
            if (proposal.TreatmentType != TreatmentType.FinalFelling)
            {
                return false;
            }

            if (!validFinalFelling(treatmentUnit, proposal))
            {
                return false;
            }

            TreatmentUnitEngine engine = prepareFinalFelling(treatmentUnit, proposal, cc, domainCategory);
            // Residue and stump extraction follow the constructor flags.
            bool ok = engine.DoFinalFelling(treatmentUnit, new FinalFelling.FinalFellingSpecification(extractHarvestResidues: _residueFinalFelling, extractStumps: _stumpHarv));

            // The felling result is returned whether or not a complementary regeneration runs.
            if (_regenerateAfterLastFelling)
            {
                performComplementaryRegenerationIfApplicable(treatmentUnit, proposal, cc, collection, engine);
            }

            return ok;
        }

        /// <summary>
        /// Like applyFinalFelling, but with retained seed trees and a removal period taken from a
        /// matching removal proposal or from the table.
        /// </summary>
        private bool applyFinalFellingSeedTrees(TreatmentUnit treatmentUnit, ITreatmentProposal proposal, IControlCategory cc, IControlCategory domainCategory, TreatmentProposalCollection collection)
        {
            if (proposal.TreatmentType != TreatmentType.FinalFellingSeedTrees)
            {
                return false;
            }

            if (!validFinalFelling(treatmentUnit, proposal))
            {
                return false;
            }

            // Retention edits go to the clone's table; the complementary regeneration below still
            // receives the original cc.
            IControlCategory controlCategory2 = cc.Clone();
            TreatmentUnitEngine treatmentUnitEngine = prepareFinalFelling(treatmentUnit, proposal, controlCategory2, domainCategory);
            TreeRetention treeRetention = ((TreatmentModelControlTable)controlCategory2.GetControlTable(typeof(TreatmentModelControlTable), true)).FinalFellingSeedTrees;


            // An explicit species retains that species instead of the dominant one.
            if (proposal.Species != null)
            {
                treeRetention.RetainDominantSpecies = false;
                treeRetention.RetainedSpecies = SpeciesCodeConverter.GetSpeciesGroupCode(proposal.Species.Value);
            }
            // Example: felling at 10 with RemovalTime 15 gives 24.99; a removal proposal at 25
            // matches and RemovalTime becomes 25 - 10 = 15, while one at 30 gives 20. The 0.01
            // lets a removal exactly at the computed year match despite rounding; the first match
            // in collection order is taken and marked performed so it is not applied again.
            double seedTreeRemovalYear = proposal.TreatmentYear + treeRetention.RemovalTime - 0.01;
            ITreatmentProposal removalProp = collection.FirstOrDefault(x => x.TreatmentYear >= seedTreeRemovalYear && x.TreatmentType == TreatmentType.RemovalOfOverstorey);
            if (removalProp != null)
            {
                treeRetention.RemovalTime = removalProp.TreatmentYear - proposal.TreatmentYear;
                removalProp.Performed = true;
            }
            // The removal period is the one closest to the unit's year after growth and
            // postponement plus RemovalTime.
            int pdNumber = PeriodHandler.GetPeriodClosestToTreatmentYear(treatmentUnit.Year + treeRetention.RemovalTime).Period;
            bool ok = treatmentUnitEngine.DoFinalFellingSeedTree(treatmentUnit, new FinalFelling.FinalFellingSpecification(extractHarvestResidues: _residueFinalFelling), removalPeriod: pdNumber);

            if (_regenerateAfterLastFelling)
            {
                performComplementaryRegenerationIfApplicable(treatmentUnit, proposal, cc, collection, treatmentUnitEngine);
            }

            return ok;
        }

        /// <summary>
        /// Rejects a felling only when limits apply and the after state has neither stems outside
        /// the overstorey nor saplings; the rejection is logged and the proposal stays unperformed.
        /// </summary>
        private bool validFinalFelling(TreatmentUnit treatmentUnit, ITreatmentProposal proposal)
        {
            // bypasses minimum final felling age criterium if user chose not to apply limits.
            if (!_overrideMinFinalFellingAge && treatmentUnit.After.NoOfStemsExclOverstorey < double.Epsilon
                && treatmentUnit.After.NoOfStemsSaplings < double.Epsilon)
            {
                _pane.OutputString(string.Format("TreatmentProposal for {0} in period {2} were ignored due to no stems available for treatment. TreatmentUnit: {1}",
                    proposal.TreatmentType.ToString(), treatmentUnit.Description, treatmentUnit.CurrentPeriod.ToString()));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cleans after growing to the proposal year, with an optional single-species cleaning
        /// setup taken from the proposal's species.
        /// </summary>
        private bool applyCleaning(TreatmentUnit treatmentUnit, ITreatmentProposal proposal, IControlCategory controlCategory, IControlCategory domainCategory)
        {
            if (proposal.TreatmentType != TreatmentType.Cleaning)
            {
                return false;
            }

            IControlCategory modifiableControlCategory = controlCategory.Clone();
            HeurekaCleaningConfigurationDictionary cachedCleaningConfiguration = null; // to keep track of any changes
            TreatmentModelControlTable treatmentModelControlTable = modifiableControlCategory.GetControlTable<TreatmentModelControlTable>();
            try
            {
                if (treatmentModelControlTable != null)
                {
                    SpeciesEnumContainer speciesEnumContainer = null;
                    // SpecialSpecies wins over Species: ControlTable keeps the configured setup,
                    // Auto targets the regeneration species and SiteIndexSpecies the site-index
                    // species.
                    if (proposal.SpecialSpecies != null)
                    {
                        switch (proposal.SpecialSpecies.Value)
                        {
                            case SpecialSpecies.ControlTable: break;
                            case SpecialSpecies.Auto: speciesEnumContainer = new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.RegenerationSpecies); break;
                            case SpecialSpecies.SiteIndexSpecies: speciesEnumContainer = new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.SiteIndexSpecies); break;
                        }
                    }
                    else if (proposal.Species != null)
                    {
                        speciesEnumContainer = new SpeciesEnumContainer(proposal.Species.Value);
                    }
                    if (speciesEnumContainer != null)
                    {
                        // A single-species setup with priority 1 and 90 trees after thinning
                        // replaces the table's configuration; only the automatic stem-count
                        // setting and stems after cleaning are copied from the old one.
                        HeurekaCleaningConfigurationDictionary newCleaningConfiguration = new HeurekaCleaningConfigurationDictionary();
                        newCleaningConfiguration.DefaultCleaningConfiguration.Clear();
                        newCleaningConfiguration.DefaultCleaningConfiguration.Add(new HeurekaCleaningSpeciesConfiguration(speciesEnumContainer)
                        {
                            Priority = 1,
                            NumberOfTreesAfterThinning = 90,
                        });
                        newCleaningConfiguration.DefaultCleaningConfiguration.AutomaticNumberOfStems =
                            treatmentModelControlTable.HeurekaCleaningConfiguration.DefaultCleaningConfiguration.AutomaticNumberOfStems;
                        newCleaningConfiguration.DefaultCleaningConfiguration.StemsAfterCleaning =
                            treatmentModelControlTable.HeurekaCleaningConfiguration.DefaultCleaningConfiguration.StemsAfterCleaning;
                        // The old configuration is kept so the finally block can restore it.
                        cachedCleaningConfiguration = treatmentModelControlTable.HeurekaCleaningConfiguration;
                        treatmentModelControlTable.HeurekaCleaningConfiguration = newCleaningConfiguration;
                    }
                }

                // The engine is built while the replacement is in place, so growth, recommended
                // stem count and cleaning all use it.
                TreatmentUnitEngine engine = createTreatmentUnitEngine(modifiableControlCategory, domainCategory);
                growToTreatmentPeriod(treatmentUnit, proposal.TreatmentYear, engine);
                double recStem = engine.GetRecStem(treatmentUnit);
                return engine.Clean(treatmentUnit, recStem);
            }
            finally
            {
                // Restores only when a replacement was made, including when growth or cleaning
                // throws.
                if (cachedCleaningConfiguration != null)
                {
                    treatmentModelControlTable.HeurekaCleaningConfiguration = cachedCleaningConfiguration;
                }
            }
        }

        /// <summary>
        /// Does not grow the unit; timing reaches the simulation as regeneration and
        /// soil-preparation years in the cloned control table.
        /// </summary>
        private bool applyRegeneration(TreatmentUnit treatmentUnit, ITreatmentProposal regenProposal, ITreatmentProposal soilPrepProposal,
            IControlCategory cc, IControlCategory domainCategory, TreatmentProposalCollection collection)
        {
            if (!TreatmentCollection.IsRegeneration(regenProposal.TreatmentType))
            {
                return false;
            }

            // A proposal of another type in the soil-preparation slot rejects the regeneration.
            if (soilPrepProposal != null && !TreatmentCollection.IsSoilPreparation(soilPrepProposal.TreatmentType))
            {
                return false;
            }

            // Find is given regeneration types with the final-felling types as second argument; a
            // result above -1 counts as an existing regeneration, so the proposal is reported and
            // returned as performed without regenerating again.
            if (treatmentUnit.Treatments.Find(TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration,
                TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees) > -1)
            {
                OutputWindow.OutputWarning($"Regeneration treatment proposal ignored due to existing regeneration in treatment unit {treatmentUnit}.");
                return true;
            }

            IControlCategory cc2 = cc.Clone();
            TreatmentUnitEngine treatmentUnitEngine = createTreatmentUnitEngine(cc2, domainCategory);

            TreatmentModelControlTable treatmentModelControlTable = (TreatmentModelControlTable)cc2.GetControlTable(typeof(TreatmentModelControlTable), true);
            RegenerationSpecification conditionalRegenererationSpecification = treatmentModelControlTable.GetRegenerationSpecificationForTreatmentUnit(treatmentUnit); //<- provides breeding values and tree retention

            // Define the exact regen method with tree retention/removal.
            RegenerationSpecification override_global_settings = CreateRegenerationSpecification(treatmentUnit, regenProposal, soilPrepProposal, treatmentModelControlTable, conditionalRegenererationSpecification);

            // If the number of years until the regeneration is set in the proposal we set the offset specifically
            if (_growToTreatmentPeriod==false)
            {
                // Example: unit year 20 and proposal year 23 give an offset of 3.
                override_global_settings.YearOffset = regenProposal.TreatmentYear - treatmentUnit.Year;
            }
            // RegenerationYear and SoilPreparationYear are written into the cloned table before
            // the simulation reads it.
            updateRegenerationYearInControlTable(treatmentModelControlTable, treatmentUnit, regenProposal, soilPrepProposal, collection);
            treatmentUnitEngine.SaveInitialRegenerationTreatment = true;
            treatmentUnitEngine.SimulateRegeneration(treatmentUnit, override_global_settings, _periodLengths);
            return true;
        }
        /// <summary>
        /// Schedules overstorey removal for the period closest to the proposal year without growing
        /// the unit; every removal proposal returns true.
        /// </summary>
        private bool applyRemovalOfSeedTrees(TreatmentUnit treatmentUnit, ITreatmentProposal proposal,
            IControlCategory cc, TreatmentProposalCollection collection)
        {
            if (proposal.TreatmentType != TreatmentType.RemovalOfOverstorey)
            {
                return false;
            }

            double removeYear = proposal.TreatmentYear;
            int removeTime = PeriodHandler.GetPeriodClosestToTreatmentYear(removeYear).Period;

            FinalFelling.OverstoreyRemover.ConfigureRemovalSeedTrees(treatmentUnit, removalPeriod: removeTime, removalYear: removeYear);

            return true;
        }

        private bool applyFertilization(TreatmentUnit treatmentUnit, ITreatmentProposal proposal, IControlCategory cc, IControlCategory domainCategory)
        {
            if (proposal.TreatmentType != TreatmentType.Fertilization)
            {
                return false;
            }

            TreatmentUnitEngine engine = createTreatmentUnitEngine(cc, domainCategory);
            growToTreatmentPeriod(treatmentUnit, proposal.TreatmentYear, engine);
            bool ok = engine.Fertilize(treatmentUnit);
            // Two growth steps follow fertilization; the unit year after them becomes
            // _lastFertEffectYear, and growToTreatmentPeriod postpones any later proposal with an
            // earlier year to it.
            engine.Grow(treatmentUnit, true);
            engine.Grow(treatmentUnit, true);
            _lastFertEffectYear = treatmentUnit.Year;
            return ok;
        }

        /// <summary>
        /// Used for a soil preparation left without a following regeneration: grows toward the
        /// proposal year and records the treatment with its offset from the current unit year, e.g.
        /// unit at 20 and proposal at 22 record 2.
        /// </summary>
        private void applySoilPreparation(TreatmentUnit treatmentUnit, ITreatmentProposal proposal, IControlCategory cc, IControlCategory domainCategory)
        {
            if (proposal.TreatmentType != TreatmentType.SoilPreparation
                && proposal.TreatmentType != TreatmentType.Burning)
            {
                // This method only handles soil preparation (or burning) treatments
                return;
            }

            TreatmentUnitEngine treatmentUnitEngine = createTreatmentUnitEngine(cc, domainCategory);
            growToTreatmentPeriod(treatmentUnit, proposal.TreatmentYear, treatmentUnitEngine);

            double yearOffset = proposal.TreatmentYear - treatmentUnit.Year;
            Treatment t = new Treatment(proposal.TreatmentType, yearOffset);
            treatmentUnit.Treatments.Add(t);
        }
        
        /// <summary>
        /// May apply a none treatment as a regeneration. Handles final fellings. WARNING: Not to be applied for each proposal.
        /// </summary>
        private bool performComplementaryRegenerationIfApplicable(TreatmentUnit treatmentUnit, ITreatmentProposal proposal, 
            IControlCategory cc, TreatmentProposalCollection collection, TreatmentUnitEngine engine)
        {
            //Check history back for previous regeneration
            TreatmentType prevRegenType = TreatmentType.None;
            // Walks from the current period back to 0, taking from each period the first treatment
            // with extensive-regeneration or not-applicable bits; walking only stops once the
            // matched type has a final-felling bit, so otherwise an older period's match replaces
            // a newer one.
            for (int i = treatmentUnit.CurrentPeriod; i >= 0 && ((prevRegenType & (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees)) == 0); i--)
            {
                foreach (var treatment in treatmentUnit.Treatments[i])
                {
                    if ((treatment.TreatmentType & (TreatmentType.ExtensiveRegeneration | TreatmentType.TreatmentNotApplicable)) > 0 ||
                        treatment.TreatmentType.HasFlag(TreatmentType.TreatmentNotApplicable))
                    {
                        prevRegenType = treatment.TreatmentType;
                        break;
                    }
                }
            }
            // No such treatment in history means no complementary regeneration.
            if (prevRegenType == TreatmentType.None)
            {
                return false;
            }
            // A not-applicable entry found for a proposal with extensive-regeneration bits is
            // handled as an ordinary final felling.
            if (prevRegenType == TreatmentType.TreatmentNotApplicable && (TreatmentType.ExtensiveRegeneration & proposal.TreatmentType) > 0)
            {
                prevRegenType = TreatmentType.FinalFelling;
            }
            // Regenerates only when the history type has extensive-regeneration bits, no
            // regeneration proposal lies after this proposal's year, and no final-felling proposal
            // lies at or after it.
            if (((TreatmentType.ExtensiveRegeneration & prevRegenType) > 0) &&
                                !collection.Any(x => x.TreatmentYear > proposal.TreatmentYear && ((TreatmentType.ExtensiveRegeneration & x.TreatmentType) > 0)) &&
                                !collection.Any(y => y.TreatmentYear >= proposal.TreatmentYear && ((TreatmentCollection.FinalFelling & y.TreatmentType) > 0))
                )
            {
                // The history type decides whether the table's regeneration method is overridden.
                var spc = getComplementaryRegenerationSpecification(treatmentUnit, cc, prevRegenType);
                engine.SimulateRegeneration(treatmentUnit, spc, _periodLengths);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses the climate-aware engine when the category's climate table enables climate
        /// response, otherwise the plain engine.
        /// </summary>
        private TreatmentUnitEngine createTreatmentUnitEngine(IControlCategory cc, IControlCategory domainCategory)
        {
            ClimateModelControlTable climateTableManager = (ClimateModelControlTable)cc.GetControlTable(typeof(ClimateModelControlTable), true);
            TreatmentUnitEngine res = climateTableManager.ApplyClimateResponse ? new ClimateTreatmentUnitEngine(cc, domainCategory) : new TreatmentUnitEngine(cc, domainCategory);
            // In the prediction-unit path of ApplyTreatmentProposals the source is not updated
            // beforehand, so those engines carry the previous run's source.
            res.TreatmentProposalSource = _lastApplyProposalSource;
            return res;
        }
        #endregion
        #region Prediction Unit Proposals

        /// <summary>
        /// Runs immediate and deciduous cleanings and every regeneration proposal on the prediction
        /// units, reporting through the out flags whether any cleaning or regeneration was
        /// attempted.
        /// </summary>
        public void PerformImmediatePredictionUnitProposals(TreatmentUnit tUnit, IControlCategory cc, out bool performedCleaning, out bool performedRegeneration)
        {
            performedCleaning = false;
            performedRegeneration = false;
            foreach (PredictionUnit pu in tUnit.PredictionUnits)
            {
                if (pu.CleaningProposal != null)
                {
                    if (pu.CleaningProposal.CleaningDelay == CleaningDelay.Immediate || pu.CleaningProposal.CleaningType == CleaningType.DeciduousCleaning)
                    {
                        // before is true here; |= keeps the flag set once any unit is cleaned.
                        performedCleaning |= cleanPredictionUnit(pu, before:true);
                    }
                }
                if (pu.RegenerationProposal != null)
                {
                    regeneratePredictionUnit(pu, pu.RegenerationProposal.Value, cc);
                    // Set whenever a prediction unit has a regeneration proposal, whatever the
                    // simulation did.
                    performedRegeneration = true;
                }
            }
        }
        /// <returns>If the prediction makes changes these will be true.</returns>
        private bool performLaterPredictionUnitProposals(TreatmentUnit tUnit, IControlCategory cc, IControlCategory domainCategory,
            bool growAfterLastProposal)
        {
            // Track which growth steps have run and whether any cleaning happened at each step.
            bool grownTo5 = false;
            bool grownTo10 = false;
            bool performedCleaningAt5 = false;
            bool performedCleaningAt10 = false;

            TreatmentUnitEngine engine = createTreatmentUnitEngine(cc, domainCategory);
            // The local functions share the engine and flags; growTo5 runs at most once because
            // callers check grownTo5, and growTo10 runs growTo5 first when needed.
            void growTo5()
            {
                if (_periodMidth)
                {
                    growToPeriodMidth(tUnit, engine);
                }
                else
                {
                    engine.Grow(tUnit, calculateBiomass: true);
                }

                grownTo5 = true;
            }
            void growTo10()
            {
                if (!grownTo5)
                {
                    growTo5();
                }

                engine.Grow(tUnit, calculateBiomass: true);
                grownTo10 = true;
            }

            double areaToEncompass = 0;
            // Five-year cleanings, deciduous ones excluded since
            // PerformImmediatePredictionUnitProposals handles them; the unit only grows if at
            // least one such proposal exists.
            foreach (PredictionUnit pu in tUnit.PredictionUnits.Where(p => p.CleaningProposal != null && p.CleaningProposal.CleaningDelay == CleaningDelay.Within5Years && p.CleaningProposal.CleaningType != CleaningType.DeciduousCleaning))
            {
                if (!grownTo5) { growTo5(); }

                if (cleanPredictionUnit(pu, before: false))
                {
                    performedCleaningAt5 = true;
                    // Only cleaned units add their weight to the treated area.
                    areaToEncompass += pu.Weight;
                }
            }

            if (performedCleaningAt5)
            {
                // One combined Cleaning treatment is recorded on the treatment unit for all
                // prediction units cleaned at this step.
                Treatment t = new Treatment(TreatmentType.Cleaning, calculateCleaningDetails(tUnit))
                {
                    TreatedArea = areaToEncompass
                };
                tUnit.Treatments.Add(t);
            }

            areaToEncompass = 0;
            // Same as the five-year step, after growing to the second step.
            foreach (PredictionUnit pu in tUnit.PredictionUnits.Where(p => p.CleaningProposal != null && p.CleaningProposal.CleaningDelay == CleaningDelay.Within10Years && p.CleaningProposal.CleaningType != CleaningType.DeciduousCleaning))
            {
                if (!grownTo10) { growTo10(); }

                if (cleanPredictionUnit(pu, before: false))
                {
                    performedCleaningAt10 = true;
                    areaToEncompass += pu.Weight;
                }
            }

            if (performedCleaningAt10)
            {
                Treatment t = new Treatment(TreatmentType.Cleaning, calculateCleaningDetails(tUnit))
                {
                    TreatedArea = areaToEncompass
                };
                tUnit.Treatments.Add(t);
            }

            // The caller in this class ignores the return value.
            bool ret = performedCleaningAt10 || performedCleaningAt5;
            // Growth after the last proposal happens only if some cleaning was done.
            if ((performedCleaningAt10 || performedCleaningAt5) && growAfterLastProposal)
            {
                engine.Grow(tUnit, calculateBiomass: true);
            }
            return ret;
        }

        /// <summary>
        /// Merges each prediction unit's Cleaning treatment of its current period into
        /// stem-weighted means. Example: unit A cut 100 stems of mean diameter 2 and unit B 300 of
        /// mean diameter 4, giving (200 + 1200) / 400 = 3.5. With nothing cut the means are 0,
        /// avoiding division by zero.
        /// </summary>
        private Treatment.CleaningTreatmentDetails calculateCleaningDetails(TreatmentUnit tUnit)
        {
            SpeciesCollection stemsCut = new SpeciesCollection();
            double weightDividendDiameter = 0;
            double weightDividendHeight = 0;
            foreach (PredictionUnit pu in tUnit.PredictionUnits)
            {
                // Only the first Cleaning treatment per unit and period is counted.
                Treatment puThin = pu.PreviousTreatments[pu.CurrentPeriod].FirstOrDefault(t => t.TreatmentType == TreatmentType.Cleaning);
                if (puThin?.CleaningDetails != null)
                {
                    stemsCut += puThin.CleaningDetails.StemsCut;
                    double puWeights = puThin.CleaningDetails.StemsCut.GetTotal();
                    weightDividendDiameter += puThin.CleaningDetails.ArithmeticMeanDiameterCut * puWeights;
                    weightDividendHeight += puThin.CleaningDetails.ArithmeticMeanHeightCut * puWeights;
                }
            }
            double totalWeight = stemsCut.GetTotal();
            return totalWeight > 0
                ? new Treatment.CleaningTreatmentDetails(stemsCut,
                    weightDividendHeight / totalWeight, weightDividendDiameter / totalWeight)
                : new Treatment.CleaningTreatmentDetails(stemsCut, 0, 0);
        }

        private bool cleanPredictionUnit(PredictionUnit pu, bool before)
        {
            // A new cleaning simulator is created for each call.
            Heureka.DomainLayer.TreatmentModel.Cleaning.IpakCleaningSimulator ipakCleaning = new Heureka.DomainLayer.TreatmentModel.Cleaning.IpakCleaningSimulator();
            bool performedCleaning = ipakCleaning.Clean(pu, before);
            if (performedCleaning)
            {
                (SpeciesCollection stemsCut, double weightDividendDiameter, double weightDividendHeight) = getStemsCut(pu);
                double totalWeight = stemsCut.GetTotal();
                if (totalWeight > 0)
                {
                    weightDividendDiameter/=totalWeight;
                    weightDividendHeight/=totalWeight;
                }
                else
                {
                    weightDividendDiameter = 0;
                    weightDividendHeight = 0;
                }

                // The height mean comes before the diameter mean in the details constructor, as in
                // calculateCleaningDetails.
                pu.PreviousTreatments.Add(new Treatment(TreatmentType.Cleaning, new Treatment.CleaningTreatmentDetails(stemsCut, weightDividendHeight, weightDividendDiameter))
                {
                    TreatedArea = pu.Weight
                });
            }
            return performedCleaning;
        }

        /// <summary>
        /// Returns stems cut per species, scaled by weight times tree expansion factor, and the
        /// stem-weighted sums, not means, of diameter and height at the current period.
        /// </summary>
        private (SpeciesCollection, double,double) getStemsCut(PredictionUnit pu)
        {
            int period = pu.CurrentPeriod;
            SpeciesCollection stemsCut = new SpeciesCollection();
            double weightedDiameter = 0;
            double weightedHeight = 0;
            double extf = pu.Weight * pu.TreeExpansionFactor;
            foreach (Tree tree in pu.Trees)
            {
                double stemsCutOnTree = tree.GetStemsCut(period)*extf;
                stemsCut[tree.SpeciesGroup] += stemsCutOnTree;
                weightedDiameter += tree.DiameterArray[period] * stemsCutOnTree;
                weightedHeight += tree.HeightArray[period] * stemsCutOnTree;
            }
            return (stemsCut, weightedDiameter, weightedHeight);
        }

        /// <summary>
        /// Regenerates one prediction unit from its regeneration type, planting only the part of
        /// the target not covered by existing saplings of the target species.
        /// </summary>
        private void regeneratePredictionUnit(PredictionUnit pu, RegenerationType regenerationType, IControlCategory cc)
        {
            TreatmentModelControlTable cct = cc.GetControlTable<TreatmentModelControlTable>();
            SpeciesGroupCode regenerationSpecies = pu.SiteData.SiteIndexSpecies;
            // Plantation types fix the species; other types keep the site-index species.
            switch (regenerationType)
            {
                case RegenerationType.PinePlantation:
                    regenerationSpecies = SpeciesGroupCode.Pine;
                    break;
                case RegenerationType.SprucePlantation:
                    regenerationSpecies = SpeciesGroupCode.Spruce;
                    break;
                case RegenerationType.ContortaPlantation:
                    regenerationSpecies = SpeciesGroupCode.Contorta;
                    break;
            }
            SiteData sData = pu.SiteData;
            // The first matching regeneration setting is used with soil preparation turned off.
            RegenerationSpecification regenerationSpecification = cct.RegenerationSettingsManager.GetFirstMatch(sData.SiteIndexSpecies,regenerationSpecies, sData.SiteIndex, sData.SoilMoistCode, sData.VegetationTypeCode, cct);
            regenerationSpecification.SoilPreparationMethod = SoilPreparationTreatmentCode.None;
            // Natural regeneration switches the method to seed trees.
            if (regenerationType == RegenerationType.NaturalRegeneration)
            {
                regenerationSpecification.RegenerationMethod = RegenerationMethodCode.SeedTrees;
            }
            // Existing non-secondary saplings of the target species count toward the plant target.
            // Example: 2500 plants in the setting and 400 such saplings leave 2100 to plant;
            // Convert.ToInt32 rounds to nearest, halves to even.
            double saplingsOfTargetSpecies = pu.Trees.SaplingsOnly.
                Where(t => !t.TreeType.HasFlag(TreeType.Secondary) && t.SpeciesGroup == regenerationSpecies).Sum(t => t.Stems) * pu.TreeExpansionFactor;
            regenerationSpecification.NoOfPlants -= Convert.ToInt32(saplingsOfTargetSpecies);
            Production production = new Production(cc);

            // Ids before the simulation identify the trees it adds.
            HashSet<int> treeIdsBefore = new HashSet<int>(pu.Trees.Select(t => t.OriginalId));
            // Existing target saplings or an immediate or deciduous cleaning select the
            // stand-register simulator, which runs only if plants remain; otherwise the
            // height-model simulator runs as an initial regeneration.
            if (saplingsOfTargetSpecies > 0 || (pu.CleaningProposal != null &&
                    (pu.CleaningProposal.CleaningDelay == CleaningDelay.Immediate || pu.CleaningProposal.CleaningType == CleaningType.DeciduousCleaning)))
            {
                RegenerationSimulatorUsingStandRegister regSim = new RegenerationSimulatorUsingStandRegister(production);
                regSim.SaveInitialRegenerationTreatment = false;
                if (regenerationSpecification.NoOfPlants > 0)
                {
                    regSim.SimulateRegenerationFromSpecification(pu, regenerationSpecification, regenerationType, _periodLengths);
                }
            }
            else
            {
                RegenerationSimulatorUsingHeightModel regSim = new RegenerationSimulatorUsingHeightModel(production);
                regSim.SaveInitialRegenerationTreatment = false;
                regSim.IsInitialRegeneration = true;
                regSim.SimulateRegeneration(pu, regenerationSpecification, _periodLengths);
            }

            // New trees get their residual stems, category, type and crop-tree probability copied
            // into the current values.
            foreach (Tree t in pu.Trees)
            {
                if (!treeIdsBefore.Contains(t.OriginalId))
                {
                    t.Stems = t.StemsResidual;
                    t.TreeCategory = t.TreeCategoryResidual;
                    t.TreeType = t.TreeTypeResidual;
                    t.CropTreeProbablity = t.CropTreeProbablityResidual;
                }
            }
        }
        #endregion

        #region Support methods

        /// <summary>
        /// Grows toward the proposal year plus any postponement; nothing happens while growing is
        /// turned off.
        /// </summary>
        private void growToTreatmentPeriod(TreatmentUnit treatmentUnit, double treatmentYear, TreatmentUnitEngine engine, bool waitForFertilization = true)
        {
            if (!_growToTreatmentPeriod)
            {
                return;
            }
            // Example: _lastFertEffectYear 20, proposal at 15, no postponement: 20 > 15, so
            // _yearsPostponed becomes 5 and the target is 20; the fertilization year is cleared so
            // it counts once, while the postponement stays for all later proposals of the run.
            if (waitForFertilization && _lastFertEffectYear > treatmentYear + _yearsPostponed)
            {
                _yearsPostponed = _lastFertEffectYear - treatmentYear;
                _lastFertEffectYear = 0;
            }

            // Growth continues while unit year plus 3 is at most the target, so it stops within 3
            // years before the target. Example: target 10: at year 5, 8 <= 10 grows; at year 10,
            // 13 > 10 stops. The loop relies on each growth step advancing treatmentUnit.Year.
            double fertilizationEffect = 3;
            while (treatmentUnit.Year + fertilizationEffect <= treatmentYear + _yearsPostponed)
            {
                // The first step of a partial first period uses the partial step length.
                if (treatmentUnit.CurrentPeriod == 0 && _periodMidth)
                {
                    growToPeriodMidth(treatmentUnit, engine);
                }
                else
                {
                    engine.Grow(treatmentUnit, calculateBiomass: true);
                }
            }
        }

        // alters the control category with values predetermined by the proposal
        private void setParametersForThinning(ITreatmentProposal proposal, TreatmentModelControlTable cc, bool firstThinning)
        {
            if (proposal.TreatmentType != TreatmentType.Thinning)
            {
                return;
            }

            // Edits the given table's thinning configuration: guide off and intensity from the
            // proposal, and with a thinning form also the model and the per-species shape values.
            ThinningConfiguration thinningConfiguration = cc.ThinningConfigurationManager.ThinningConfiguration;
            ThinningPerSpeciesList cfg = firstThinning ?  thinningConfiguration.ThinningFirst : thinningConfiguration.ThinningLater;
            ThinningFormType? thinningForm = proposal.ThinningForm;
            // The guide is turned off so the proposal's intensity is used.
            thinningConfiguration.UseThinningGuide = false;
            thinningConfiguration.ThinningIntensity = proposal.IntensityOrDefault;

            if (proposal.ThinningForm != null)
            {
                thinningConfiguration.ThinningModel = ThinningModelType.Hugin;
                // An empty per-species list gets one entry keyed to the regeneration species so
                // the form has something to act on.
                if (cfg.IsEmpty)
                {
                    KeySet<SpeciesEnumContainer> speciesKeys = new KeySet<SpeciesEnumContainer>();
                    ((HashSet<SpeciesEnumContainer>)speciesKeys).Add(new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.RegenerationSpecies));
                    cfg.Add(new ThinningPerSpecies(speciesKeys, 90, 0, 0, 0));
                }

                ThinningPerSpecies tpd = null;
                // Low copies the default thinning shape values, High the default selection values,
                // Uniform sets all three values to 0.
                if (thinningForm == ThinningFormType.Low)
                {
                    tpd = ThinningPerSpecies.GetDefaultForThinning();
                }
                else if (thinningForm == ThinningFormType.High)
                {
                    tpd = ThinningPerSpecies.GetDefaultForSelection();
                }
                foreach (ThinningPerSpecies tp in cfg)
                {
                    if (thinningForm == ThinningFormType.Uniform)
                    {
                        tp.AboveBelow = 0;
                        tp.LargestSecondLargest = 0;
                        tp.SecondSmallestSmallest = 0;
                    }
                    else
                    {
                        tp.AboveBelow = tpd.AboveBelow;
                        tp.LargestSecondLargest = tpd.LargestSecondLargest;
                        tp.SecondSmallestSmallest = tpd.SecondSmallestSmallest;
                    }
                }
            }
        }

        /// <summary>
        /// Grows to the proposal year, then keeps growing until the minimum final-felling age is
        /// met, adding the delay to _yearsPostponed.
        /// </summary>
        private TreatmentUnitEngine prepareFinalFelling(TreatmentUnit treatmentUnit, ITreatmentProposal proposal, IControlCategory cc, IControlCategory domainCategory)
        {
            TreatmentUnitEngine treatmentUnitEngine = createTreatmentUnitEngine(cc, domainCategory);

            // grow to "original" final felling year
            growToTreatmentPeriod(treatmentUnit, proposal.TreatmentYear, treatmentUnitEngine);

            // postpone if needed due to "min final felling age" condition
            double minAge = GetMinFinalFellingAge(treatmentUnit);
            // totalYears is the current period's length, halved for a midth period.
            PeriodRange pr = PeriodHandler.GetPeriodRange(treatmentUnit.CurrentPeriod);
            double totalYears = pr.Length*(pr.PeriodMidth ? 0.5 : 1);
            // Example: minimum age 80, mean age 70 and period length 5 give 75 < 80, so the unit
            // grows; if a step raises the mean age to 75, 80 is no longer below 80 and the loop
            // stops with yearOffset 5.
            if (!_overrideMinFinalFellingAge && treatmentUnit.After.MeanAgeTotalExclOverstorey + totalYears < minAge)
            {
                double yearOffset = 0;
                do
                {
                    // A partial first period counts 2.5 years per step, any other step 5.
                    if(_periodMidth && treatmentUnit.CurrentPeriod == 0)
                    {
                        treatmentUnitEngine.Grow(treatmentUnit, _periodLengths[0], InterpolationMethod.Linear, false, true);
                        treatmentUnit.StartPeriod = 0;
                        yearOffset += 2.5;
                    }
                    else
                    {
                        treatmentUnitEngine.Grow(treatmentUnit, calculateBiomass: true);
                        yearOffset +=5;
                    }

                    pr = PeriodHandler.GetPeriodRange(treatmentUnit.CurrentPeriod);
                    totalYears = pr.Length*(pr.PeriodMidth ? 0.5 : 1);
                } while (treatmentUnit.After.MeanAgeTotalExclOverstorey + totalYears < minAge);
                // Added to _yearsPostponed so all later proposals shift by the same delay.
                _yearsPostponed += yearOffset;

                _pane.OutputString(
                    string.Format(
                        "TreatmentProposal for {0} (and subsequent proposals) were postponed due to min final felling age criteria, TreatmentUnit: {1}",
                        proposal.TreatmentType == TreatmentType.FinalFelling
                            ? "FinalFelling"
                            : "FinalFellingSeedTree", treatmentUnit.Description));
            }

            return treatmentUnitEngine;
        }

        // sets regeneration and/or soil preparation year in control table based on proposals
        private void updateRegenerationYearInControlTable(TreatmentModelControlTable cc, TreatmentUnit treatmentUnit,
            ITreatmentProposal regenProposal, ITreatmentProposal soilPrepProposal, TreatmentProposalCollection collection)
        {
            // regenProposal must not be null.
            if (regenProposal == null)
            {
                throw new ArgumentNullException("regenProposal");
            }
            // The value from Find is used as a count of periods back from the current period.
            int fellingPos = treatmentUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
            // Reference year: 0 when growing, -1 as a no-reference marker when not.
            double prevYear = _growToTreatmentPeriod ? 0 : -1;
            // The last proposal in collection order at or before the regeneration year with
            // extensive-regeneration or not-applicable bits is the reference; without one, the
            // year of the recorded felling period plus an offset is used.
            ITreatmentProposal regenPropCandidate = collection.LastOrDefault(x => x.TreatmentYear <= regenProposal.TreatmentYear && ((x.TreatmentType &
                                                                (TreatmentType.ExtensiveRegeneration | TreatmentType.TreatmentNotApplicable)) > 0));
            if (regenPropCandidate != null)
            {
                prevYear = regenPropCandidate.TreatmentYear;
            }
            else if (fellingPos != -1)
            {
                //for continues regeneration use hte automatic setting from past experiences
                double yearOffset = 0;
                for (int i = 0; i < treatmentUnit.Treatments[treatmentUnit.CurrentPeriod - fellingPos].Length; i++)
                {
                    Treatment t = treatmentUnit.Treatments[treatmentUnit.CurrentPeriod - fellingPos][i];
                    // Only extensive regeneration or not-applicable treatments match, so yearOffset
                    // ends up as the offset of the last such treatment in that period.
                    if ((t.TreatmentType & (TreatmentType.ExtensiveRegeneration | TreatmentType.TreatmentNotApplicable)) > 0)
                    {
                        yearOffset = t.YearOffset;
                    }
                }
                // Period year plus the offset of the last matching treatment recorded there.
                prevYear = treatmentUnit.GetYear(treatmentUnit.CurrentPeriod - fellingPos) + yearOffset;
            }

            if (_growToTreatmentPeriod)
            {
                // Example: reference 10, regeneration at 13 and soil preparation at 12 give 3 and
                // 2. Years are truncated after adding 0.1, so 2.95 becomes 3 and 2.85 becomes 2.
                double regenYear = Math.Max(regenProposal.TreatmentYear - prevYear, 0);
                double soilPrepYear = 0;

                if (soilPrepProposal != null)
                {
                    // The soil-preparation offset is combined with 0 and regenYear through
                    // HMath.MinMax.
                    soilPrepYear = HMath.MinMax(0, soilPrepProposal.TreatmentYear - prevYear, regenYear);
                }

                cc.SoilPreparationYear = Convert.ToInt32(Math.Truncate(soilPrepYear + 0.1));
                cc.RegenerationYear = Convert.ToInt32(Math.Truncate(regenYear + 0.1));
            }

            else
            {
                //Proposal of when regeneration happens is added and thus relative to curr year
                if (soilPrepProposal != null)
                {
                    // Without a reference (prevYear -1), regeneration is measured from the soil
                    // preparation and soil preparation sits at 0: soil preparation at 4 and
                    // regeneration at 6 give 0 and 2.
                    double regenYear = Math.Max(0, regenProposal.TreatmentYear - soilPrepProposal.TreatmentYear);
                    double ordinairyYearDif = prevYear >= 0 ? Math.Max(regenProposal.TreatmentYear - prevYear, 0) : regenYear;
                    double soilPrepYear = prevYear >= 0 ? HMath.MinMax(0, soilPrepProposal.TreatmentYear - prevYear, ordinairyYearDif) : 0;

                    cc.SoilPreparationYear = Convert.ToInt32(Math.Truncate(soilPrepYear + 0.1));
                    cc.RegenerationYear = Convert.ToInt32(Math.Truncate(ordinairyYearDif + 0.1));
                }

                else
                {
                    // Without soil preparation and without a reference, regeneration is at offset
                    // 0.
                    double ordinairyYearDif = prevYear >= 0 ? Math.Max(regenProposal.TreatmentYear - prevYear, 0) : 0;
                    cc.SoilPreparationYear = 0;
                    cc.RegenerationYear = Convert.ToInt32(Math.Truncate(ordinairyYearDif + 0.1));
                }


            }

        }
        #endregion

        /// <summary>
        /// Types accepted in the immediate period-0 passes; None is absent, so a None proposal ends
        /// the second pass.
        /// </summary>
        public readonly static TreatmentType ValidTreatments = TreatmentType.Planting |
                                                               TreatmentType.Cleaning |
                                                               TreatmentType.Thinning |
                                                               TreatmentType.FinalFelling |
                                                               TreatmentType.SoilPreparation |
                                                               TreatmentType.Fertilization |
                                                               TreatmentType.Selection |
                                                               TreatmentType.Burning |
                                                               TreatmentType.NaturalRegeneration |
                                                               TreatmentType.Sowing |
                                                               TreatmentType.FinalFellingSeedTrees |
                                                               TreatmentType.RemovalOfOverstorey;
    }
}
